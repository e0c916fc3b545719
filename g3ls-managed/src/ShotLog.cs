/*
 * Models two protocol buffer messages and their binary wire handling: ShotLog holds a shot number,
 * a sense event, an optional nested G3lsShot, a list of log strings and four per-camera lists of
 * SingleFrameMetaData, while CombinedShotData holds at most one of a CameraEvent, PlaneEvent,
 * G3lsShot or ShotLog. Writing goes from WriteTo into InternalWriteTo, and CalculateSize must
 * count exactly the bytes that method emits. Reading goes from Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom, which dispatches on each wire tag and keeps
 * unrecognised ones in _unknownFields so they are written back out. CombinedShotData stores its
 * member in one object slot plus a case enum that the getters check.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torbenia.G3Ls {

#region Messages
/// <summary>
///  ShotLog message format. 
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGenerated]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed partial class ShotLog : pb::IMessage<ShotLog>
    , pb::IBufferMessage
{
  /// <summary>
  /// The shared parser creates an empty ShotLog through the default constructor and fills it
  /// through the merge path, so parsing input onto a fresh instance and merging it yield the same
  /// result.
  /// </summary>
  private static readonly pb::MessageParser<ShotLog> _parser = new pb::MessageParser<ShotLog>(() => new ShotLog());
  /// <summary>
  /// Holds fields read from input whose tags InternalMergeFrom does not recognise. It stays null
  /// until one is seen, and is then written, sized, compared and hashed along with the known
  /// fields, so such data survives a parse-and-write round trip.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<ShotLog> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 8 picks this message's entry from the reflection descriptor's message list, so it has
    // to match ShotLog's position in that list.
    get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[8]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ShotLog() {
    // OnConstruction is a partial method; without an implementation, C# drops the call, and
    // construction does nothing beyond the field initialisers.
    OnConstruction();
  }

  partial void OnConstruction();

  /// <summary>
  /// Scalars are assigned, Shot is cloned only when present so a null stays null, and each repeated
  /// list and the unknown fields are cloned into their own containers, so adding to or clearing the
  /// copy's lists leaves the source's lists unchanged.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ShotLog(ShotLog other) : this() {
    shotNumber_ = other.shotNumber_;
    senseEvent_ = other.senseEvent_;
    shot_ = other.shot_ != null ? other.shot_.Clone() : null;
    shotLogMessages_ = other.shotLogMessages_.Clone();
    cam1RingBufferMetadata_ = other.cam1RingBufferMetadata_.Clone();
    cam2RingBufferMetadata_ = other.cam2RingBufferMetadata_.Clone();
    cam3RingBufferMetadata_ = other.cam3RingBufferMetadata_.Clone();
    cam4RingBufferMetadata_ = other.cam4RingBufferMetadata_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ShotLog Clone() {
    return new ShotLog(this);
  }

  /// <summary>Field number for the "ShotNumber" field.</summary>
  public const int ShotNumberFieldNumber = 2;
  /// <summary>
  /// Zero is the default: InternalWriteTo and CalculateSize skip a zero and MergeFrom does not copy
  /// one, so a value set to 0 and a value never set look the same on the wire.
  /// </summary>
  private int shotNumber_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int ShotNumber {
    get { return shotNumber_; }
    set {
      shotNumber_ = value;
    }
  }

  /// <summary>Field number for the "SenseEvent" field.</summary>
  public const int SenseEventFieldNumber = 4;
  /// <summary>
  /// Same zero rule as ShotNumber; written with tag 32, which is field 4 shifted left three bits
  /// with wire type 0 (varint).
  /// </summary>
  private int senseEvent_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int SenseEvent {
    get { return senseEvent_; }
    set {
      senseEvent_ = value;
    }
  }

  /// <summary>Field number for the "Shot" field.</summary>
  public const int ShotFieldNumber = 6;
  /// <summary>
  /// Nested shot, where null means absent; it is written with tag 50 (6*8+2, length-delimited) only
  /// when non-null, and a second occurrence on input merges into it instead of replacing it.
  /// </summary>
  private global::Torbenia.G3Ls.G3lsShot shot_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Torbenia.G3Ls.G3lsShot Shot {
    get { return shot_; }
    set {
      shot_ = value;
    }
  }

  /// <summary>Field number for the "ShotLogMessages" field.</summary>
  public const int ShotLogMessagesFieldNumber = 8;
  /// <summary>
  /// Codec for the repeated strings; 66 is field 8 times eight plus wire type 2, and it must equal
  /// the case label in InternalMergeFrom or these entries would be read back as unknown fields.
  /// </summary>
  private static readonly pb::FieldCodec<string> _repeated_shotLogMessages_codec
      = pb::FieldCodec.ForString(66);
  /// <summary>
  /// The list is readonly and has no setter: callers add to or clear the list returned by
  /// ShotLogMessages but cannot replace it, and because it is never null, Equals, GetHashCode and
  /// the writers use it without null checks.
  /// </summary>
  private readonly pbc::RepeatedField<string> shotLogMessages_ = new pbc::RepeatedField<string>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<string> ShotLogMessages {
    get { return shotLogMessages_; }
  }

  /// <summary>Field number for the "cam1RingBufferMetadata" field.</summary>
  public const int Cam1RingBufferMetadataFieldNumber = 10;
  /// <summary>
  /// Tag 82 is 10*8+2; each frame-metadata element is written as its own length-delimited entry
  /// under this tag and parsed back through SingleFrameMetaData.Parser.
  /// </summary>
  private static readonly pb::FieldCodec<global::Torbenia.G3Ls.SingleFrameMetaData> _repeated_cam1RingBufferMetadata_codec
      = pb::FieldCodec.ForMessage(82, global::Torbenia.G3Ls.SingleFrameMetaData.Parser);
  private readonly pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> cam1RingBufferMetadata_ = new pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> Cam1RingBufferMetadata {
    get { return cam1RingBufferMetadata_; }
  }

  /// <summary>Field number for the "cam2RingBufferMetadata" field.</summary>
  public const int Cam2RingBufferMetadataFieldNumber = 12;
  /// <summary>
  /// Same scheme for field 12: 12*8+2 = 98.
  /// </summary>
  private static readonly pb::FieldCodec<global::Torbenia.G3Ls.SingleFrameMetaData> _repeated_cam2RingBufferMetadata_codec
      = pb::FieldCodec.ForMessage(98, global::Torbenia.G3Ls.SingleFrameMetaData.Parser);
  private readonly pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> cam2RingBufferMetadata_ = new pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> Cam2RingBufferMetadata {
    get { return cam2RingBufferMetadata_; }
  }

  /// <summary>Field number for the "cam3RingBufferMetadata" field.</summary>
  public const int Cam3RingBufferMetadataFieldNumber = 14;
  /// <summary>
  /// Same scheme for field 14: 14*8+2 = 114.
  /// </summary>
  private static readonly pb::FieldCodec<global::Torbenia.G3Ls.SingleFrameMetaData> _repeated_cam3RingBufferMetadata_codec
      = pb::FieldCodec.ForMessage(114, global::Torbenia.G3Ls.SingleFrameMetaData.Parser);
  private readonly pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> cam3RingBufferMetadata_ = new pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> Cam3RingBufferMetadata {
    get { return cam3RingBufferMetadata_; }
  }

  /// <summary>Field number for the "cam4RingBufferMetadata" field.</summary>
  public const int Cam4RingBufferMetadataFieldNumber = 16;
  /// <summary>
  /// Field 16 gives 16*8+2 = 130, which is above 127, so this tag encodes as a two-byte varint
  /// (0x82 0x01) and the codec counts two tag bytes per element, unlike the one-byte tags of the
  /// other fields.
  /// </summary>
  private static readonly pb::FieldCodec<global::Torbenia.G3Ls.SingleFrameMetaData> _repeated_cam4RingBufferMetadata_codec
      = pb::FieldCodec.ForMessage(130, global::Torbenia.G3Ls.SingleFrameMetaData.Parser);
  private readonly pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> cam4RingBufferMetadata_ = new pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<global::Torbenia.G3Ls.SingleFrameMetaData> Cam4RingBufferMetadata {
    get { return cam4RingBufferMetadata_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // A non-ShotLog argument becomes null through the as cast, and the typed overload treats null
    // as unequal.
    return Equals(other as ShotLog);
  }

  /// <summary>
  /// Compares field by field and returns at the first difference. Shot goes through object.Equals,
  /// so two nulls match. The lists compare element by element, and unknown fields count too, so two
  /// logs that differ only in unrecognised input are not equal.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(ShotLog other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (ShotNumber != other.ShotNumber) return false;
    if (SenseEvent != other.SenseEvent) return false;
    if (!object.Equals(Shot, other.Shot)) return false;
    if(!shotLogMessages_.Equals(other.shotLogMessages_)) return false;
    if(!cam1RingBufferMetadata_.Equals(other.cam1RingBufferMetadata_)) return false;
    if(!cam2RingBufferMetadata_.Equals(other.cam2RingBufferMetadata_)) return false;
    if(!cam3RingBufferMetadata_.Equals(other.cam3RingBufferMetadata_)) return false;
    if(!cam4RingBufferMetadata_.Equals(other.cam4RingBufferMetadata_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in each present value, skipping zero scalars and a null Shot to mirror
    // what gets written, while the lists always contribute. Since int hashes are the values
    // themselves, ShotNumber 3 with SenseEvent 5 hashes the same as 5 with 3; Equals still tells
    // them apart.
    int hash = 1;
    if (ShotNumber != 0) hash ^= ShotNumber.GetHashCode();
    if (SenseEvent != 0) hash ^= SenseEvent.GetHashCode();
    if (shot_ != null) hash ^= Shot.GetHashCode();
    hash ^= shotLogMessages_.GetHashCode();
    hash ^= cam1RingBufferMetadata_.GetHashCode();
    hash ^= cam2RingBufferMetadata_.GetHashCode();
    hash ^= cam3RingBufferMetadata_.GetHashCode();
    hash ^= cam4RingBufferMetadata_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Renders the message as JSON text for logging and debugging, not for the binary format.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Public entry point; the stream calls back into InternalWriteTo below.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Fields go out in field-number order, each scalar as a one-byte tag and a varint. Example:
    // ShotNumber 300 writes 16, then 0xAC 0x02, which is three bytes, matching 1 +
    // ComputeInt32Size(300) = 1 + 2 in CalculateSize.
    if (ShotNumber != 0) {
      output.WriteRawTag(16);
      output.WriteInt32(ShotNumber);
    }
    if (SenseEvent != 0) {
      output.WriteRawTag(32);
      output.WriteInt32(SenseEvent);
    }
    // Writes the tag, then the nested message's length prefix and bytes; the length comes from
    // G3lsShot's own size calculation.
    if (shot_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(Shot);
    }
    // Each repeated field writes one tagged entry per element through its codec, and nothing when
    // the list is empty.
    shotLogMessages_.WriteTo(ref output, _repeated_shotLogMessages_codec);
    cam1RingBufferMetadata_.WriteTo(ref output, _repeated_cam1RingBufferMetadata_codec);
    cam2RingBufferMetadata_.WriteTo(ref output, _repeated_cam2RingBufferMetadata_codec);
    cam3RingBufferMetadata_.WriteTo(ref output, _repeated_cam3RingBufferMetadata_codec);
    cam4RingBufferMetadata_.WriteTo(ref output, _repeated_cam4RingBufferMetadata_codec);
    // Unknown fields are appended after all known fields.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Must add up exactly what InternalWriteTo emits, under the same skip rules, because the value
    // becomes this message's length prefix when it is nested inside another. The leading 1 is the
    // one-byte tag for fields 2, 4 and 6, and a negative int32 counts as ten bytes because it is
    // sign-extended to 64 bits.
    int size = 0;
    if (ShotNumber != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ShotNumber);
    }
    if (SenseEvent != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(SenseEvent);
    }
    if (shot_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Shot);
    }
    size += shotLogMessages_.CalculateSize(_repeated_shotLogMessages_codec);
    size += cam1RingBufferMetadata_.CalculateSize(_repeated_cam1RingBufferMetadata_codec);
    size += cam2RingBufferMetadata_.CalculateSize(_repeated_cam2RingBufferMetadata_codec);
    size += cam3RingBufferMetadata_.CalculateSize(_repeated_cam3RingBufferMetadata_codec);
    size += cam4RingBufferMetadata_.CalculateSize(_repeated_cam4RingBufferMetadata_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(ShotLog other) {
    // A null source is a no-op rather than an error.
    if (other == null) {
      return;
    }
    // Nonzero scalars in the source overwrite, and zeros leave this value alone. Example: if this
    // ShotNumber is 5 and the source is 0, it stays 5; if the source is 7, it becomes 7.
    if (other.ShotNumber != 0) {
      ShotNumber = other.ShotNumber;
    }
    if (other.SenseEvent != 0) {
      SenseEvent = other.SenseEvent;
    }
    // The source's Shot is merged field by field into this one, with an empty G3lsShot created
    // first when none exists, so values set here survive where the source's shot has defaults.
    if (other.shot_ != null) {
      if (shot_ == null) {
        Shot = new global::Torbenia.G3Ls.G3lsShot();
      }
      Shot.MergeFrom(other.Shot);
    }
    // Repeated fields append the source's elements after this message's. Example: merging a log
    // with two messages into one with three gives five, with the source's two at the end.
    shotLogMessages_.Add(other.shotLogMessages_);
    cam1RingBufferMetadata_.Add(other.cam1RingBufferMetadata_);
    cam2RingBufferMetadata_.Add(other.cam2RingBufferMetadata_);
    cam3RingBufferMetadata_.Add(other.cam3RingBufferMetadata_);
    cam4RingBufferMetadata_.Add(other.cam4RingBufferMetadata_);
    // Unknown fields from the source are merged into this message's set.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Reads into this existing instance, so fields already set are overwritten or appended to as
    // InternalMergeFrom does, not reset first.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    // Loops until ReadTag returns 0 at the end of the input or of the enclosing nested message.
    // Each tag is the field number times eight plus the wire type, which fixes the case labels
    // below.
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Any tag not listed, including a known field number arriving with a different wire
          // type, is kept as an unknown field instead of being rejected.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 16: {
          // A repeated occurrence of a scalar tag overwrites the earlier value, so the last one in
          // the input wins.
          ShotNumber = input.ReadInt32();
          break;
        }
        case 32: {
          SenseEvent = input.ReadInt32();
          break;
        }
        case 50: {
          // A second Shot entry merges into the existing object instead of replacing it, matching
          // MergeFrom(ShotLog).
          if (shot_ == null) {
            Shot = new global::Torbenia.G3Ls.G3lsShot();
          }
          input.ReadMessage(Shot);
          break;
        }
        case 66: {
          // Each occurrence appends one string, so the list keeps input order.
          shotLogMessages_.AddEntriesFrom(ref input, _repeated_shotLogMessages_codec);
          break;
        }
        case 82: {
          // Each occurrence appends one parsed SingleFrameMetaData to that camera's list; the same
          // applies to the cases for tags 98, 114 and 130.
          cam1RingBufferMetadata_.AddEntriesFrom(ref input, _repeated_cam1RingBufferMetadata_codec);
          break;
        }
        case 98: {
          cam2RingBufferMetadata_.AddEntriesFrom(ref input, _repeated_cam2RingBufferMetadata_codec);
          break;
        }
        case 114: {
          cam3RingBufferMetadata_.AddEntriesFrom(ref input, _repeated_cam3RingBufferMetadata_codec);
          break;
        }
        case 130: {
          cam4RingBufferMetadata_.AddEntriesFrom(ref input, _repeated_cam4RingBufferMetadata_codec);
          break;
        }
      }
    }
  }
}

/// <summary>
///  Combined ShotLog message. 
///  Serves as a container holding one of a `CameraEvent`, a `PlaneEvent`, a `G3lsShot` or a `ShotLog`,
///  combined with a `oneof`.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGenerated]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed partial class CombinedShotData : pb::IMessage<CombinedShotData>
    , pb::IBufferMessage
{
  /// <summary>
  /// Builds an empty CombinedShotData and merges input into it, as ShotLog's parser does.
  /// </summary>
  private static readonly pb::MessageParser<CombinedShotData> _parser = new pb::MessageParser<CombinedShotData>(() => new CombinedShotData());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<CombinedShotData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 9 selects this message's descriptor entry and must match its position in that list.
    get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[9]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public CombinedShotData() {
    OnConstruction();
  }

  partial void OnConstruction();

  /// <summary>
  /// Only the active member is cloned, through its setter, which also sets the case. With None,
  /// nothing is assigned, so the copy holds only the cloned unknown fields.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public CombinedShotData(CombinedShotData other) : this() {
    switch (other.ShotDataCase) {
      case ShotDataOneofCase.CameraEvent:
        CameraEvent = other.CameraEvent.Clone();
        break;
      case ShotDataOneofCase.PlaneEvent:
        PlaneEvent = other.PlaneEvent.Clone();
        break;
      case ShotDataOneofCase.G3LsShot:
        G3LsShot = other.G3LsShot.Clone();
        break;
      case ShotDataOneofCase.ShotLog:
        ShotLog = other.ShotLog.Clone();
        break;
    }

    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public CombinedShotData Clone() {
    return new CombinedShotData(this);
  }

  /// <summary>Field number for the "CameraEvent" field.</summary>
  public const int CameraEventFieldNumber = 2;
  /// <summary>
  /// The getter returns the shared slot only when the case is CameraEvent, and null otherwise. The
  /// setter stores into the same slot and sets the case, so assigning any member drops whatever was
  /// held before, and assigning null clears the case to None even when another member was active.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Torbenia.G3Ls.CameraEvent CameraEvent {
    get { return shotDataCase_ == ShotDataOneofCase.CameraEvent ? (global::Torbenia.G3Ls.CameraEvent) shotData_ : null; }
    set {
      shotData_ = value;
      shotDataCase_ = value == null ? ShotDataOneofCase.None : ShotDataOneofCase.CameraEvent;
    }
  }

  /// <summary>Field number for the "PlaneEvent" field.</summary>
  public const int PlaneEventFieldNumber = 4;
  /// <summary>
  /// Same slot-and-case scheme as CameraEvent, with case PlaneEvent and field 4.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Torbenia.G3Ls.PlaneEvent PlaneEvent {
    get { return shotDataCase_ == ShotDataOneofCase.PlaneEvent ? (global::Torbenia.G3Ls.PlaneEvent) shotData_ : null; }
    set {
      shotData_ = value;
      shotDataCase_ = value == null ? ShotDataOneofCase.None : ShotDataOneofCase.PlaneEvent;
    }
  }

  /// <summary>Field number for the "G3LsShot" field.</summary>
  public const int G3LsShotFieldNumber = 6;
  /// <summary>
  /// Same scheme with case G3LsShot and field 6.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Torbenia.G3Ls.G3lsShot G3LsShot {
    get { return shotDataCase_ == ShotDataOneofCase.G3LsShot ? (global::Torbenia.G3Ls.G3lsShot) shotData_ : null; }
    set {
      shotData_ = value;
      shotDataCase_ = value == null ? ShotDataOneofCase.None : ShotDataOneofCase.G3LsShot;
    }
  }

  /// <summary>Field number for the "ShotLog" field.</summary>
  public const int ShotLogFieldNumber = 8;
  /// <summary>
  /// Same scheme with case ShotLog and field 8; the member type is the ShotLog message defined
  /// above.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Torbenia.G3Ls.ShotLog ShotLog {
    get { return shotDataCase_ == ShotDataOneofCase.ShotLog ? (global::Torbenia.G3Ls.ShotLog) shotData_ : null; }
    set {
      shotData_ = value;
      shotDataCase_ = value == null ? ShotDataOneofCase.None : ShotDataOneofCase.ShotLog;
    }
  }

  /// <summary>
  /// Single storage slot for whichever member is active, typed object and cast back in each getter;
  /// only shotDataCase_ tells which type it holds.
  /// </summary>
  private object shotData_;
  /// <summary>Enum of possible cases for the "ShotData" oneof.</summary>
  public enum ShotDataOneofCase {
    /// <summary>
    /// The enum values equal the member field numbers, and None is 0, meaning no member is set;
    /// GetHashCode mixes the value in as an int.
    /// </summary>
    None = 0,
    CameraEvent = 2,
    PlaneEvent = 4,
    G3LsShot = 6,
    ShotLog = 8,
  }
  /// <summary>
  /// Starts at None, so a fresh message holds nothing and every member getter returns null.
  /// </summary>
  private ShotDataOneofCase shotDataCase_ = ShotDataOneofCase.None;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ShotDataOneofCase ShotDataCase {
    get { return shotDataCase_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearShotData() {
    // Resets both the case and the stored reference, so the slot keeps no stale object.
    shotDataCase_ = ShotDataOneofCase.None;
    shotData_ = null;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as CombinedShotData);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(CombinedShotData other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Inactive getters return null, so when two messages hold different members, the first getter
    // that is non-null on one side and null on the other already returns false.
    if (!object.Equals(CameraEvent, other.CameraEvent)) return false;
    if (!object.Equals(PlaneEvent, other.PlaneEvent)) return false;
    if (!object.Equals(G3LsShot, other.G3LsShot)) return false;
    if (!object.Equals(ShotLog, other.ShotLog)) return false;
    if (ShotDataCase != other.ShotDataCase) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Only the active member's hash is mixed in, followed by the case value; an empty message with
    // no unknown fields hashes to 1 ^ 0 = 1.
    int hash = 1;
    if (shotDataCase_ == ShotDataOneofCase.CameraEvent) hash ^= CameraEvent.GetHashCode();
    if (shotDataCase_ == ShotDataOneofCase.PlaneEvent) hash ^= PlaneEvent.GetHashCode();
    if (shotDataCase_ == ShotDataOneofCase.G3LsShot) hash ^= G3LsShot.GetHashCode();
    if (shotDataCase_ == ShotDataOneofCase.ShotLog) hash ^= ShotLog.GetHashCode();
    hash ^= (int) shotDataCase_;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // At most one branch matches the case, so at most one member is written, with tag 18, 34, 50
    // or 66 (field*8+2). A None message with no unknown fields writes zero bytes.
    if (shotDataCase_ == ShotDataOneofCase.CameraEvent) {
      output.WriteRawTag(18);
      output.WriteMessage(CameraEvent);
    }
    if (shotDataCase_ == ShotDataOneofCase.PlaneEvent) {
      output.WriteRawTag(34);
      output.WriteMessage(PlaneEvent);
    }
    if (shotDataCase_ == ShotDataOneofCase.G3LsShot) {
      output.WriteRawTag(50);
      output.WriteMessage(G3LsShot);
    }
    if (shotDataCase_ == ShotDataOneofCase.ShotLog) {
      output.WriteRawTag(66);
      output.WriteMessage(ShotLog);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Uses the same branches as InternalWriteTo: one tag byte plus the member's length prefix and
    // body.
    int size = 0;
    if (shotDataCase_ == ShotDataOneofCase.CameraEvent) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(CameraEvent);
    }
    if (shotDataCase_ == ShotDataOneofCase.PlaneEvent) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(PlaneEvent);
    }
    if (shotDataCase_ == ShotDataOneofCase.G3LsShot) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(G3LsShot);
    }
    if (shotDataCase_ == ShotDataOneofCase.ShotLog) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(ShotLog);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(CombinedShotData other) {
    // A null source is ignored.
    if (other == null) {
      return;
    }
    // When the source holds the same member as this message, the two merge field by field. When it
    // holds a different one, the getter here returns null, so a fresh instance is created and its
    // setter switches the case, discarding this message's previous member. A source with None
    // leaves the member untouched.
    switch (other.ShotDataCase) {
      case ShotDataOneofCase.CameraEvent:
        if (CameraEvent == null) {
          CameraEvent = new global::Torbenia.G3Ls.CameraEvent();
        }
        CameraEvent.MergeFrom(other.CameraEvent);
        break;
      case ShotDataOneofCase.PlaneEvent:
        if (PlaneEvent == null) {
          PlaneEvent = new global::Torbenia.G3Ls.PlaneEvent();
        }
        PlaneEvent.MergeFrom(other.PlaneEvent);
        break;
      case ShotDataOneofCase.G3LsShot:
        if (G3LsShot == null) {
          G3LsShot = new global::Torbenia.G3Ls.G3lsShot();
        }
        G3LsShot.MergeFrom(other.G3LsShot);
        break;
      case ShotDataOneofCase.ShotLog:
        if (ShotLog == null) {
          ShotLog = new global::Torbenia.G3Ls.ShotLog();
        }
        ShotLog.MergeFrom(other.ShotLog);
        break;
    }

    // Unknown fields are merged whatever the case.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Merges input into this instance through InternalMergeFrom.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // Ends when ReadTag returns 0; unrecognised tags fall to the default case and are kept.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 18: {
          // The builder is first filled from the current CameraEvent, but only when that is the
          // active member, then read from input and stored through the setter. A second
          // CameraEvent entry therefore merges into the first, while an entry for another member
          // replaces it, so the last member tag in the input decides the case.
          global::Torbenia.G3Ls.CameraEvent subBuilder = new global::Torbenia.G3Ls.CameraEvent();
          if (shotDataCase_ == ShotDataOneofCase.CameraEvent) {
            subBuilder.MergeFrom(CameraEvent);
          }
          input.ReadMessage(subBuilder);
          CameraEvent = subBuilder;
          break;
        }
        case 34: {
          // Same merge-or-replace handling for PlaneEvent, tag 34 = 4*8+2.
          global::Torbenia.G3Ls.PlaneEvent subBuilder = new global::Torbenia.G3Ls.PlaneEvent();
          if (shotDataCase_ == ShotDataOneofCase.PlaneEvent) {
            subBuilder.MergeFrom(PlaneEvent);
          }
          input.ReadMessage(subBuilder);
          PlaneEvent = subBuilder;
          break;
        }
        case 50: {
          // Same handling for G3LsShot, tag 50 = 6*8+2.
          global::Torbenia.G3Ls.G3lsShot subBuilder = new global::Torbenia.G3Ls.G3lsShot();
          if (shotDataCase_ == ShotDataOneofCase.G3LsShot) {
            subBuilder.MergeFrom(G3LsShot);
          }
          input.ReadMessage(subBuilder);
          G3LsShot = subBuilder;
          break;
        }
        case 66: {
          // Same handling for a nested ShotLog, tag 66 = 8*8+2; its own InternalMergeFrom parses
          // the contents.
          global::Torbenia.G3Ls.ShotLog subBuilder = new global::Torbenia.G3Ls.ShotLog();
          if (shotDataCase_ == ShotDataOneofCase.ShotLog) {
            subBuilder.MergeFrom(ShotLog);
          }
          input.ReadMessage(subBuilder);
          ShotLog = subBuilder;
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code
