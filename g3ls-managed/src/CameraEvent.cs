/*
 * Holds one camera event (a timestamp, a camera choice, frame and pixel counters and a list of
 * per-frame metadata messages) and converts it to and from the protobuf binary wire format.
 * Parsing starts from an empty instance made by Parser and fills it through InternalMergeFrom;
 * writing goes through WriteTo into InternalWriteTo. CalculateSize must predict exactly the bytes
 * InternalWriteTo emits, because length prefixes for this message come from it. Clone, Equals,
 * GetHashCode and MergeFrom each cover all eleven fields plus the set of unrecognised fields, so
 * adding a field means updating every one of them.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using sys = global::System;
using scg = global::System.Collections.Generic;
namespace Torbenia.G3Ls {

  /// <summary>
  /// Message whose fields are written in ascending field number and skipped when they hold their
  /// default value (zero, Camera1 or a null Timestamp). A field set to its default therefore cannot be
  /// told apart from one never set.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class CameraEvent : pb::IMessage<CameraEvent>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory gives each parse a fresh, empty instance for InternalMergeFrom
    /// to fill.
    /// </summary>
    private static readonly pb::MessageParser<CameraEvent> _parser = new pb::MessageParser<CameraEvent>(() => new CameraEvent());
    /// <summary>
    /// Holds fields whose tags this message does not recognise. It stays null until one is read or
    /// merged, and it is written after the known fields so they survive a read-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CameraEvent> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up position 14 in the file descriptor's message list, so that position has to match
      // where this message is declared among the file's messages.
      get { return Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CameraEvent() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CameraEvent(CameraEvent other) : this() {
      // Timestamp is a mutable message, so it is cloned rather than shared; otherwise changing the
      // copy's Timestamp would change the source. The remaining scalars are value types.
      timestamp_ = other.timestamp_ != null ? other.timestamp_.Clone() : null;
      cameraSelection_ = other.cameraSelection_;
      frameCount_ = other.frameCount_;
      startPixel_ = other.startPixel_;
      stopPixel_ = other.stopPixel_;
      scanCount_ = other.scanCount_;
      firstActiveFrame_ = other.firstActiveFrame_;
      firstMaxRunFrame_ = other.firstMaxRunFrame_;
      lastMaxRunFrame_ = other.lastMaxRunFrame_;
      maxRunValue_ = other.maxRunValue_;
      metadata_ = other.metadata_.Clone();
      // Unrecognised fields are copied too, so the copy keeps them when it is written out.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CameraEvent Clone() {
      // Goes through the copy constructor, so the result does not share this instance's Timestamp.
      return new CameraEvent(this);
    }

    /// <summary>Field number for the "timestamp" field.</summary>
    public const int TimestampFieldNumber = 2;
    /// <summary>
    /// A non-null Timestamp is always written, even one whose own fields are all zero, so its
    /// presence survives a round trip as a null or non-null value.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp timestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Timestamp {
      get { return timestamp_; }
      set {
        timestamp_ = value;
      }
    }

    /// <summary>Field number for the "camera_selection" field.</summary>
    public const int CameraSelectionFieldNumber = 4;
    private global::Torbenia.G3Ls.CameraSelection cameraSelection_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Torbenia.G3Ls.CameraSelection CameraSelection {
      get { return cameraSelection_; }
      set {
        cameraSelection_ = value;
      }
    }

    /// <summary>Field number for the "frame_count" field.</summary>
    public const int FrameCountFieldNumber = 6;
    /// <summary>
    /// Unsigned and written with WriteUInt32. A value of 300 costs one tag byte plus two varint
    /// bytes, 3 in all.
    /// </summary>
    private uint frameCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint FrameCount {
      get { return frameCount_; }
      set {
        frameCount_ = value;
      }
    }

    /// <summary>Field number for the "start_pixel" field.</summary>
    public const int StartPixelFieldNumber = 10;
    /// <summary>
    /// A negative value here, as in the other int32 fields, is sign-extended to 64 bits and costs
    /// ten varint bytes, so -1 makes this field eleven bytes with its tag.
    /// </summary>
    private int startPixel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int StartPixel {
      get { return startPixel_; }
      set {
        startPixel_ = value;
      }
    }

    /// <summary>Field number for the "stop_pixel" field.</summary>
    public const int StopPixelFieldNumber = 12;
    private int stopPixel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int StopPixel {
      get { return stopPixel_; }
      set {
        stopPixel_ = value;
      }
    }

    /// <summary>Field number for the "scan_count" field.</summary>
    public const int ScanCountFieldNumber = 14;
    private int scanCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ScanCount {
      get { return scanCount_; }
      set {
        scanCount_ = value;
      }
    }

    /// <summary>Field number for the "first_active_frame" field.</summary>
    public const int FirstActiveFrameFieldNumber = 16;
    /// <summary>
    /// Field numbers from 16 upward need a two-byte tag, which is why this field and the three
    /// after it use two tag bytes in InternalWriteTo and CalculateSize.
    /// </summary>
    private int firstActiveFrame_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int FirstActiveFrame {
      get { return firstActiveFrame_; }
      set {
        firstActiveFrame_ = value;
      }
    }

    /// <summary>Field number for the "first_max_run_frame" field.</summary>
    public const int FirstMaxRunFrameFieldNumber = 18;
    private int firstMaxRunFrame_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int FirstMaxRunFrame {
      get { return firstMaxRunFrame_; }
      set {
        firstMaxRunFrame_ = value;
      }
    }

    /// <summary>Field number for the "last_max_run_frame" field.</summary>
    public const int LastMaxRunFrameFieldNumber = 20;
    private int lastMaxRunFrame_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int LastMaxRunFrame {
      get { return lastMaxRunFrame_; }
      set {
        lastMaxRunFrame_ = value;
      }
    }

    /// <summary>Field number for the "max_run_value" field.</summary>
    public const int MaxRunValueFieldNumber = 22;
    private int maxRunValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int MaxRunValue {
      get { return maxRunValue_; }
      set {
        maxRunValue_ = value;
      }
    }

    /// <summary>Field number for the "metadata" field.</summary>
    public const int MetadataFieldNumber = 50;
    /// <summary>
    /// Tag 402 is field 50 shifted left three bits plus wire type 2 (length-delimited): 50*8+2 =
    /// 402, written as the varint bytes 0x92 0x03 before each element.
    /// </summary>
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.SingleFrameMetaData> _repeated_metadata_codec
        = pb::FieldCodec.ForMessage(402, global::Torbenia.G3Ls.SingleFrameMetaData.Parser);
    /// <summary>
    /// Readonly and exposed without a setter, so callers change the list in place; an empty list is
    /// the default and writes nothing.
    /// </summary>
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> metadata_ = new pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> Metadata {
      get { return metadata_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CameraEvent);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CameraEvent other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Static object.Equals treats two null Timestamps as equal and one null as unequal before it
      // compares contents.
      if (!object.Equals(Timestamp, other.Timestamp)) return false;
      if (CameraSelection != other.CameraSelection) return false;
      if (FrameCount != other.FrameCount) return false;
      if (StartPixel != other.StartPixel) return false;
      if (StopPixel != other.StopPixel) return false;
      if (ScanCount != other.ScanCount) return false;
      if (FirstActiveFrame != other.FirstActiveFrame) return false;
      if (FirstMaxRunFrame != other.FirstMaxRunFrame) return false;
      if (LastMaxRunFrame != other.LastMaxRunFrame) return false;
      if (MaxRunValue != other.MaxRunValue) return false;
      // The lists are compared element by element in order, so the same metadata in a different
      // order makes the messages unequal.
      if(!metadata_.Equals(other.metadata_)) return false;
      // Unrecognised fields take part too, so two messages that differ only in unknown input are
      // not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the non-default fields, so an all-default message hashes to 1
      // XOR the empty list's hash.
      int hash = 1;
      if (timestamp_ != null) hash ^= Timestamp.GetHashCode();
      if (CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) hash ^= CameraSelection.GetHashCode();
      if (FrameCount != 0) hash ^= FrameCount.GetHashCode();
      if (StartPixel != 0) hash ^= StartPixel.GetHashCode();
      if (StopPixel != 0) hash ^= StopPixel.GetHashCode();
      if (ScanCount != 0) hash ^= ScanCount.GetHashCode();
      if (FirstActiveFrame != 0) hash ^= FirstActiveFrame.GetHashCode();
      if (FirstMaxRunFrame != 0) hash ^= FirstMaxRunFrame.GetHashCode();
      if (LastMaxRunFrame != 0) hash ^= LastMaxRunFrame.GetHashCode();
      if (MaxRunValue != 0) hash ^= MaxRunValue.GetHashCode();
      hash ^= metadata_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to InternalWriteTo through the library's buffer writer.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (timestamp_ != null) {
        // 18 is field 2 times 8 plus wire type 2 (length-delimited); WriteMessage then writes the
        // Timestamp's length followed by its bytes.
        output.WriteRawTag(18);
        output.WriteMessage(Timestamp);
      }
      if (CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        // 32 is field 4 times 8 plus wire type 0 (varint). The other one-byte tags follow the same
        // rule, such as 48 for field 6 and 112 for field 14.
        output.WriteRawTag(32);
        output.WriteEnum((int) CameraSelection);
      }
      if (FrameCount != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(FrameCount);
      }
      if (StartPixel != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(StartPixel);
      }
      if (StopPixel != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(StopPixel);
      }
      if (ScanCount != 0) {
        output.WriteRawTag(112);
        output.WriteInt32(ScanCount);
      }
      if (FirstActiveFrame != 0) {
        // Field 16 gives tag 16*8 = 128, which does not fit in one varint byte, so it is written
        // as the two bytes 128, 1. The 144, 160 and 176 below are fields 18, 20 and 22 encoded the
        // same way.
        output.WriteRawTag(128, 1);
        output.WriteInt32(FirstActiveFrame);
      }
      if (FirstMaxRunFrame != 0) {
        output.WriteRawTag(144, 1);
        output.WriteInt32(FirstMaxRunFrame);
      }
      if (LastMaxRunFrame != 0) {
        output.WriteRawTag(160, 1);
        output.WriteInt32(LastMaxRunFrame);
      }
      if (MaxRunValue != 0) {
        output.WriteRawTag(176, 1);
        output.WriteInt32(MaxRunValue);
      }
      // Metadata comes after the scalars because field 50 is the highest number; each element gets
      // its own tag and length prefix.
      metadata_.WriteTo(ref output, _repeated_metadata_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Uses the same default checks as InternalWriteTo so both agree byte for byte; for example,
      // ScanCount 300 adds 1 + 2 = 3.
      int size = 0;
      if (timestamp_ != null) {
        // The 1 is the tag byte; ComputeMessageSize counts the Timestamp's length prefix as well
        // as its body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Timestamp);
      }
      if (CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CameraSelection);
      }
      if (FrameCount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(FrameCount);
      }
      if (StartPixel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(StartPixel);
      }
      if (StopPixel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(StopPixel);
      }
      if (ScanCount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ScanCount);
      }
      if (FirstActiveFrame != 0) {
        // Two tag bytes for fields 16 and above, matching the two-byte tags in InternalWriteTo.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(FirstActiveFrame);
      }
      if (FirstMaxRunFrame != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(FirstMaxRunFrame);
      }
      if (LastMaxRunFrame != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(LastMaxRunFrame);
      }
      if (MaxRunValue != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(MaxRunValue);
      }
      size += metadata_.CalculateSize(_repeated_metadata_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CameraEvent other) {
      if (other == null) {
        return;
      }
      // Timestamp is merged into the existing instance rather than replaced, so Timestamp fields
      // that are zero in other keep their values here.
      if (other.timestamp_ != null) {
        if (timestamp_ == null) {
          Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Timestamp.MergeFrom(other.Timestamp);
      }
      // Scalars are copied only when other holds a non-default value, so other can never reset a
      // field here to 0 or Camera1; merging FrameCount 0 into 7 leaves 7.
      if (other.CameraSelection != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        CameraSelection = other.CameraSelection;
      }
      if (other.FrameCount != 0) {
        FrameCount = other.FrameCount;
      }
      if (other.StartPixel != 0) {
        StartPixel = other.StartPixel;
      }
      if (other.StopPixel != 0) {
        StopPixel = other.StopPixel;
      }
      if (other.ScanCount != 0) {
        ScanCount = other.ScanCount;
      }
      if (other.FirstActiveFrame != 0) {
        FirstActiveFrame = other.FirstActiveFrame;
      }
      if (other.FirstMaxRunFrame != 0) {
        FirstMaxRunFrame = other.FirstMaxRunFrame;
      }
      if (other.LastMaxRunFrame != 0) {
        LastMaxRunFrame = other.LastMaxRunFrame;
      }
      if (other.MaxRunValue != 0) {
        MaxRunValue = other.MaxRunValue;
      }
      // Appends other's entries after this message's own, so merging the same source twice doubles
      // the list.
      metadata_.Add(other.metadata_);
      // Combines both sets of unrecognised fields so neither side's are lost.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands off to InternalMergeFrom through the library's buffer reader.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag returns 0, which marks the end of the input or of the current
      // length-limited message.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags not listed below are kept in _unknownFields rather than dropped. This includes
            // a known field number sent with another wire type: field 6 as length-delimited gives
            // tag 50, not 48.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 18: {
            // A repeated Timestamp field in the input merges into the instance already read
            // instead of replacing it.
            if (timestamp_ == null) {
              Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Timestamp);
            break;
          }
          case 32: {
            // Any integer read is stored, including one with no named CameraSelection member, and
            // InternalWriteTo writes it back unchanged unless it equals Camera1.
            CameraSelection = (global::Torbenia.G3Ls.CameraSelection) input.ReadEnum();
            break;
          }
          case 48: {
            // A later occurrence of the same scalar tag overwrites the earlier one, so the last
            // value in the input wins; the same holds for the cases below.
            FrameCount = input.ReadUInt32();
            break;
          }
          case 80: {
            StartPixel = input.ReadInt32();
            break;
          }
          case 96: {
            StopPixel = input.ReadInt32();
            break;
          }
          case 112: {
            ScanCount = input.ReadInt32();
            break;
          }
          case 128: {
            FirstActiveFrame = input.ReadInt32();
            break;
          }
          case 144: {
            FirstMaxRunFrame = input.ReadInt32();
            break;
          }
          case 160: {
            LastMaxRunFrame = input.ReadInt32();
            break;
          }
          case 176: {
            MaxRunValue = input.ReadInt32();
            break;
          }
          case 402: {
            // Each occurrence of tag 402 adds one SingleFrameMetaData parsed by the codec.
            // Occurrences need not be adjacent, and all of them are kept in input order.
            metadata_.AddEntriesFrom(ref input, _repeated_metadata_codec);
            break;
          }
        }
      }
    }
  }
}
