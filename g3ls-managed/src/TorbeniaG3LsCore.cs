/*
 * Defines two protocol buffer message types for the Google.Protobuf runtime. One holds a single
 * camera's record: camera selection, baseline data, raw bytes and a list of per-frame metadata.
 * The other holds a shot result plus a list of those camera records. Each type parses through its
 * static Parser or MergeFrom(CodedInputStream), which lead into the InternalMergeFrom tag loop,
 * and writes through WriteTo into InternalWriteTo. CalculateSize tests the same conditions as
 * InternalWriteTo, so sizes and bytes agree. Scalars at their default value are skipped by
 * writing, sizing, hashing and message merging alike.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torbenia.G3Ls {

  #region Messages
  /// <summary>
  /// Implementing IBufferMessage lets the runtime write and parse this type through span-based
  /// contexts, which are routed into InternalWriteTo and InternalMergeFrom.
  /// </summary>
  public sealed class DetailedCameraData : pb::IMessage<DetailedCameraData>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory lambda gives each parse a fresh, empty instance that the input is then merged
    /// into, so parsed messages never start with shared state.
    /// </summary>
    private static readonly pb::MessageParser<DetailedCameraData> _parser = new pb::MessageParser<DetailedCameraData>(() => new DetailedCameraData());
    /// <summary>
    /// Stays null until a field with an unrecognised tag is read, then collects such fields so that
    /// clone, merge, equality, hashing and writing all carry them along.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<DetailedCameraData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 12 is this message's position in the shared descriptor's message list, and it must
      // match that list for reflection to describe this type.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DetailedCameraData() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DetailedCameraData(DetailedCameraData other) : this() {
      // Enum values and the immutable ByteString can be assigned directly, while the nested
      // message and the list are cloned so the copy can change them without touching the original.
      cameraSelection_ = other.cameraSelection_;
      baselineData_ = other.baselineData_ != null ? other.baselineData_.Clone() : null;
      rawRingBufferLines_ = other.rawRingBufferLines_;
      // Clone gives the copy its own list, so adding to or removing from it leaves the source's
      // list as it was.
      metadata_ = other.metadata_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DetailedCameraData Clone() {
      return new DetailedCameraData(this);
    }

    /// <summary>Field number for the "camera_selection" field.</summary>
    public const int CameraSelectionFieldNumber = 2;
    /// <summary>
    /// Camera1 is the value that writing, sizing, hashing and merging all treat as not set.
    /// </summary>
    private global::Torbenia.G3Ls.CameraSelection cameraSelection_ = global::Torbenia.G3Ls.CameraSelection.Camera1;
    ///<summary>
    /// Selects which camera the data  refers to
    ///</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.CameraSelection CameraSelection {
      get { return cameraSelection_; }
      set {
        cameraSelection_ = value;
      }
    }

    /// <summary>Field number for the "baseline_data" field.</summary>
    public const int BaselineDataFieldNumber = 4;
    private global::Torbenia.G3Ls.BaselineData baselineData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.BaselineData BaselineData {
      get { return baselineData_; }
      set {
        baselineData_ = value;
      }
    }

    /// <summary>Field number for the "raw_ring_buffer_lines" field.</summary>
    public const int RawRingBufferLinesFieldNumber = 6;
    /// <summary>
    /// Starts as the empty ByteString, and the setter's CheckNotNull throws on null, so the Length
    /// checks below never see null.
    /// </summary>
    private pb::ByteString rawRingBufferLines_ = pb::ByteString.Empty;
    ///<summary>
    /// Raw buffer used for protocol development 
    ///</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::ByteString RawRingBufferLines {
      get { return rawRingBufferLines_; }
      set {
        rawRingBufferLines_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "metadata" field.</summary>
    public const int MetadataFieldNumber = 8;
    /// <summary>
    /// Tag 66 is field 8 shifted left three bits (64) plus wire type 2 for length-delimited, so
    /// each metadata entry goes out as its own tagged, length-prefixed message.
    /// </summary>
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.SingleFrameMetaData> _repeated_metadata_codec
        = pb::FieldCodec.ForMessage(66, global::Torbenia.G3Ls.SingleFrameMetaData.Parser);
    /// <summary>
    /// Read-only with no setter: callers change the list in place and can never replace it or make
    /// it null.
    /// </summary>
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> metadata_ = new pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> Metadata {
      get { return metadata_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, and the typed overload returns false for null.
      return Equals(other as DetailedCameraData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(DetailedCameraData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CameraSelection != other.CameraSelection) return false;
      if (!object.Equals(BaselineData, other.BaselineData)) return false;
      // ByteString inequality compares content, not reference.
      if (RawRingBufferLines != other.RawRingBufferLines) return false;
      // RepeatedField equality compares elements pairwise in order, so the same entries in a
      // different order are unequal.
      if(!metadata_.Equals(other.metadata_)) return false;
      // Unknown fields take part too, so two messages with equal known fields but different
      // unrecognised data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only fields that differ from their defaults, so it skips the same
      // fields that serialization skips.
      int hash = 1;
      if (CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) hash ^= CameraSelection.GetHashCode();
      if (baselineData_ != null) hash ^= BaselineData.GetHashCode();
      if (RawRingBufferLines.Length != 0) hash ^= RawRingBufferLines.GetHashCode();
      hash ^= metadata_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON for debugging output.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Routes into InternalWriteTo through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Proto3 omits fields at their default value, so Camera1 is never written. A
      // reader therefore cannot tell "unknown" apart from "not sent".
      if (CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        // Tag 16 is field 2 shifted left three bits with wire type 0, the varint encoding used for
        // enums.
        output.WriteRawTag(16);
        output.WriteEnum((int) CameraSelection);
      }
      if (baselineData_ != null) {
        // Tag 34 is field 4 shifted left three bits (32) plus wire type 2, and WriteMessage puts
        // the nested message's length before its bytes.
        output.WriteRawTag(34);
        output.WriteMessage(BaselineData);
      }
      if (RawRingBufferLines.Length != 0) {
        // Tag 50 is field 6 shifted left three bits (48) plus wire type 2.
        output.WriteRawTag(50);
        output.WriteBytes(RawRingBufferLines);
      }
      // Writes each entry with tag 66, and an empty list writes nothing.
      metadata_.WriteTo(ref output, _repeated_metadata_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Each leading 1 counts the tag byte, since every tag here is below 128 and fits in one
      // varint byte.
      int size = 0;
      if (CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        // An enum value of 5 costs 1 + 1 = 2 bytes, while a negative value is sign-extended and
        // costs 1 + 10 = 11.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CameraSelection);
      }
      if (baselineData_ != null) {
        // ComputeMessageSize counts the length prefix plus the nested size, so a 200-byte
        // BaselineData costs 1 + 2 + 200 = 203, because 200 needs a two-byte varint.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BaselineData);
      }
      if (RawRingBufferLines.Length != 0) {
        // Raw bytes of length 10 cost 1 + 1 + 10 = 12.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(RawRingBufferLines);
      }
      size += metadata_.CalculateSize(_repeated_metadata_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      // Must match what InternalWriteTo emits, since an enclosing message writes this value as the
      // length prefix.
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(DetailedCameraData other) {
      // Merging from null is a no-op.
      if (other == null) {
        return;
      }
      // A Camera1 in other is skipped, so it cannot reset a non-default selection already held
      // here.
      if (other.CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        CameraSelection = other.CameraSelection;
      }
      if (other.baselineData_ != null) {
        // Creates an empty instance first when none is held, then merges field by field rather
        // than replacing the whole nested message.
        if (baselineData_ == null) {
          BaselineData = new global::Torbenia.G3Ls.BaselineData();
        }
        BaselineData.MergeFrom(other.BaselineData);
      }
      if (other.RawRingBufferLines.Length != 0) {
        // Non-empty bytes replace the current value; they are not appended.
        RawRingBufferLines = other.RawRingBufferLines;
      }
      // Entries are appended, so merging the same source twice doubles the list.
      metadata_.Add(other.metadata_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Routes into InternalMergeFrom through the IBufferMessage interface.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current nested message's limit, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not listed lands here, including a known field number sent with another wire
            // type: field 2 as tag 18 (2 shifted left three bits, plus 2) is kept as unknown data.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            // The cast keeps any integer read, including values with no named enum member, and a
            // later occurrence overwrites an earlier one.
            CameraSelection = (global::Torbenia.G3Ls.CameraSelection) input.ReadEnum();
            break;
          }
          case 34: {
            // A repeated occurrence of field 4 merges into the existing instance rather than
            // replacing it.
            if (baselineData_ == null) {
              BaselineData = new global::Torbenia.G3Ls.BaselineData();
            }
            input.ReadMessage(BaselineData);
            break;
          }
          case 50: {
            // The last occurrence wins.
            RawRingBufferLines = input.ReadBytes();
            break;
          }
          case 66: {
            // Adds one entry for each tag-66 occurrence read.
            metadata_.AddEntriesFrom(ref input, _repeated_metadata_codec);
            break;
          }
        }
      }
    }

  }

  ///<summary>
  ///** Shot result and its message *
  ///Contains detailed shot data
  ///</summary>
  public sealed class DetailedShotData : pb::IMessage<DetailedShotData>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Each parse starts from a new, empty DetailedShotData.
    /// </summary>
    private static readonly pb::MessageParser<DetailedShotData> _parser = new pb::MessageParser<DetailedShotData>(() => new DetailedShotData());
    /// <summary>
    /// Null until a field with an unrecognised tag is read.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<DetailedShotData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 13 must match this message's position in the shared descriptor's message list.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DetailedShotData() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DetailedShotData(DetailedShotData other) : this() {
      // The result enum is assigned directly, and the camera list is cloned into a new list owned
      // by the copy.
      detailedShotResult_ = other.detailedShotResult_;
      detailedCameraData_ = other.detailedCameraData_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DetailedShotData Clone() {
      return new DetailedShotData(this);
    }

    /// <summary>Field number for the "detailed_shot_result" field.</summary>
    public const int DetailedShotResultFieldNumber = 2;
    /// <summary>
    /// SuccessfulShot is the zero value of DetailedShotResult. It is therefore the default, and it is
    /// never written on the wire.
    /// </summary>
    private global::Torbenia.G3Ls.DetailedShotResult detailedShotResult_ = global::Torbenia.G3Ls.DetailedShotResult.SuccessfulShot;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.DetailedShotResult DetailedShotResult {
      get { return detailedShotResult_; }
      set {
        detailedShotResult_ = value;
      }
    }

    /// <summary>Field number for the "detailed_camera_data" field.</summary>
    public const int DetailedCameraDataFieldNumber = 4;
    /// <summary>
    /// Tag 34 is field 4 shifted left three bits plus wire type 2. The same tag value inside
    /// DetailedCameraData means baseline data, because tags are scoped to their own message.
    /// </summary>
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.DetailedCameraData> _repeated_detailedCameraData_codec
        = pb::FieldCodec.ForMessage(34, global::Torbenia.G3Ls.DetailedCameraData.Parser);
    /// <summary>
    /// Read-only and never null; callers add camera records to this list in place.
    /// </summary>
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.DetailedCameraData> detailedCameraData_ = new pbc::RepeatedField<global::Torbenia.G3Ls.DetailedCameraData>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Torbenia.G3Ls.DetailedCameraData> DetailedCameraData {
      get { return detailedCameraData_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as DetailedShotData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(DetailedShotData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (DetailedShotResult != other.DetailedShotResult) return false;
      // Camera records are compared pairwise in order through each record's own Equals.
      if(!detailedCameraData_.Equals(other.detailedCameraData_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The default result adds nothing to the hash, which matches its omission from the wire.
      if (DetailedShotResult != global::Torbenia.G3Ls.DetailedShotResult.SuccessfulShot) hash ^= DetailedShotResult.GetHashCode();
      hash ^= detailedCameraData_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A successful shot serializes with no result field at all. Only non-SuccessfulShot codes take
      // bytes.
      if (DetailedShotResult != global::Torbenia.G3Ls.DetailedShotResult.SuccessfulShot) {
        output.WriteRawTag(16);
        output.WriteEnum((int) DetailedShotResult);
      }
      // Each camera record is written as tag 34, a length, and that record's own serialized
      // fields, and an empty list writes nothing.
      detailedCameraData_.WriteTo(ref output, _repeated_detailedCameraData_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (DetailedShotResult != global::Torbenia.G3Ls.DetailedShotResult.SuccessfulShot) {
        // A result code of 3 costs 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) DetailedShotResult);
      }
      // Sums the tag byte, length prefix and size of each record, so records of 5 and 130 bytes
      // give (1 + 1 + 5) + (1 + 2 + 130) = 140.
      size += detailedCameraData_.CalculateSize(_repeated_detailedCameraData_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(DetailedShotData other) {
      if (other == null) {
        return;
      }
      // A SuccessfulShot result in other cannot overwrite a failure code already held here, because
      // SuccessfulShot is the default and is skipped.
      if (other.DetailedShotResult != global::Torbenia.G3Ls.DetailedShotResult.SuccessfulShot) {
        DetailedShotResult = other.DetailedShotResult;
      }
      // Camera records from other are appended after the existing ones.
      detailedCameraData_.Add(other.detailedCameraData_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            // Unlike merging from another message, an explicitly encoded zero read here does reset
            // the result to SuccessfulShot, because the last occurrence on the wire wins.
            DetailedShotResult = (global::Torbenia.G3Ls.DetailedShotResult) input.ReadEnum();
            break;
          }
          case 34: {
            // Each tag-34 occurrence is parsed by DetailedCameraData.Parser and added as a new
            // record.
            detailedCameraData_.AddEntriesFrom(ref input, _repeated_detailedCameraData_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
