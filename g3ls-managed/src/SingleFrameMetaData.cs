#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torbenia.G3Ls {
#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed class SingleFrameMetaData : pb::IMessage<SingleFrameMetaData>, pb::IBufferMessage {
  /// <summary>
  /// The factory yields an empty instance, which the parser then fills through MergeFrom. It is
  /// static, so every caller shares one parser.
  /// </summary>
  private static readonly pb::MessageParser<SingleFrameMetaData> _parser = new pb::MessageParser<SingleFrameMetaData>(() => new SingleFrameMetaData());
  /// <summary>
  /// Stays null until an unrecognized tag is read or merged in, so messages with no unknown data
  /// carry no extra set.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<SingleFrameMetaData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Returns the entry at position 7 of the message types listed by the reflection class, so it
    // depends on that list's order.
    get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[7]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// A tag is the field number times 8 plus the wire type. So field 4 packed (type 2) gives 34, and
  /// unpacked (type 0) gives 32.
  /// </summary>
  public const int FrameMetaDataFieldNumber = 4;
  /// <summary>
  /// Built with tag 34, so the list is always written packed. For example, {1, 200} becomes tag 34,
  /// length 3, then one byte for 1 and two for 200: five bytes in all.
  /// </summary>
  private static readonly pb::FieldCodec<uint> _repeated_frameMetaData_codec
      = pb::FieldCodec.ForUInt32(34);
  /// <summary>
  /// Readonly, with only a getter exposed, so callers change the list in place rather than
  /// replacing it.
  /// </summary>
  private readonly pbc::RepeatedField<uint> frameMetaData_ = new pbc::RepeatedField<uint>();

  /// <summary>
  /// The scalar fields use even numbers 6 to 20, all varint, so their tags are number × 8: 6 → 48
  /// and 14 → 112.
  /// </summary>
  public const int FrameNumberFieldNumber = 6;
  private uint frameNumber_;

  public const int TriggerFrameFieldNumber = 8;
  private uint triggerFrame_;

  public const int StartPixelFieldNumber = 10;
  private uint startPixel_;

  public const int StopPixelFieldNumber = 12;
  private uint stopPixel_;

  public const int LongestRunFieldNumber = 14;
  private uint longestRun_;

  /// <summary>
  /// Fields 16 and up have tags of 128 or more, which need two varint bytes. That is why their
  /// write and size code differs from that of fields 6 to 14.
  /// </summary>
  public const int PixelsSetFieldNumber = 16;
  private uint pixelsSet_;

  public const int ConfigFieldNumber = 18;
  private uint config_;

  public const int FirstActiveFrameFieldNumber = 20;
  private uint firstActiveFrame_;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public SingleFrameMetaData() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public SingleFrameMetaData(SingleFrameMetaData other) : this() {
    // The list is cloned so the copy and the source never share one RepeatedField, and edits to
    // one leave the other alone.
    frameMetaData_ = other.frameMetaData_.Clone();
    frameNumber_ = other.frameNumber_;
    triggerFrame_ = other.triggerFrame_;
    startPixel_ = other.startPixel_;
    stopPixel_ = other.stopPixel_;
    longestRun_ = other.longestRun_;
    pixelsSet_ = other.pixelsSet_;
    config_ = other.config_;
    firstActiveFrame_ = other.firstActiveFrame_;
    // The unknown fields are cloned too, so both objects can be merged into independently.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public SingleFrameMetaData Clone() {
    return new SingleFrameMetaData(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<uint> FrameMetaData {
    get { return frameMetaData_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint FrameNumber {
    // The setter takes any uint without checks. Setting 0 makes the field read as unset for
    // writing, merging and hashing.
    get { return frameNumber_; }
    set {
      frameNumber_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint TriggerFrame {
    get { return triggerFrame_; }
    set {
      triggerFrame_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint StartPixel {
    get { return startPixel_; }
    set {
      startPixel_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint StopPixel {
    get { return stopPixel_; }
    set {
      stopPixel_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint LongestRun {
    get { return longestRun_; }
    set {
      longestRun_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint PixelsSet {
    get { return pixelsSet_; }
    set {
      pixelsSet_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint Config {
    get { return config_; }
    set {
      config_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public uint FirstActiveFrame {
    get { return firstActiveFrame_; }
    set {
      firstActiveFrame_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // The as-cast yields null for any other type, and the typed overload returns false for null.
    return Equals(other as SingleFrameMetaData);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(SingleFrameMetaData other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // RepeatedField equality compares count and each element in order, so {1, 2} and {2, 1}
    // differ.
    if(!frameMetaData_.Equals(other.frameMetaData_)) return false;
    if (FrameNumber != other.FrameNumber) return false;
    if (TriggerFrame != other.TriggerFrame) return false;
    if (StartPixel != other.StartPixel) return false;
    if (StopPixel != other.StopPixel) return false;
    if (LongestRun != other.LongestRun) return false;
    if (PixelsSet != other.PixelsSet) return false;
    if (Config != other.Config) return false;
    if (FirstActiveFrame != other.FirstActiveFrame) return false;
    // Unknown fields count as well: two messages with the same known values but different retained
    // unknown data are unequal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // The list's hash is always mixed in, even when the list is empty.
    hash ^= frameMetaData_.GetHashCode();
    // Zero fields are skipped, which matches Equals, since zero is the default value.
    if (FrameNumber != 0) hash ^= FrameNumber.GetHashCode();
    if (TriggerFrame != 0) hash ^= TriggerFrame.GetHashCode();
    if (StartPixel != 0) hash ^= StartPixel.GetHashCode();
    if (StopPixel != 0) hash ^= StopPixel.GetHashCode();
    if (LongestRun != 0) hash ^= LongestRun.GetHashCode();
    if (PixelsSet != 0) hash ^= PixelsSet.GetHashCode();
    if (Config != 0) hash ^= Config.GetHashCode();
    if (FirstActiveFrame != 0) hash ^= FirstActiveFrame.GetHashCode();
    // XOR ignores field order. For example, StartPixel = StopPixel = 5 cancel out, giving the same
    // hash as both at 0. Equality still tells them apart.
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Produces JSON text meant for logs and debugging.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands the message to the buffer-based writer, which calls InternalWriteTo below.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Writes nothing for an empty list, otherwise one packed block with tag 34.
    frameMetaData_.WriteTo(ref output, _repeated_frameMetaData_codec);
    if (FrameNumber != 0) {
      // 48 is field 6 with varint wire type. Only nonzero values are written.
      output.WriteRawTag(48);
      output.WriteUInt32(FrameNumber);
    }
    if (TriggerFrame != 0) {
      output.WriteRawTag(64);
      output.WriteUInt32(TriggerFrame);
    }
    if (StartPixel != 0) {
      output.WriteRawTag(80);
      output.WriteUInt32(StartPixel);
    }
    if (StopPixel != 0) {
      output.WriteRawTag(96);
      output.WriteUInt32(StopPixel);
    }
    if (LongestRun != 0) {
      output.WriteRawTag(112);
      output.WriteUInt32(LongestRun);
    }
    if (PixelsSet != 0) {
      // The bytes 128, 1 are the two-byte varint for tag 128 (field 16). The order matches
      // InternalMergeFrom's case 128.
      output.WriteRawTag(128, 1);
      output.WriteUInt32(PixelsSet);
    }
    if (Config != 0) {
      output.WriteRawTag(144, 1);
      output.WriteUInt32(Config);
    }
    if (FirstActiveFrame != 0) {
      output.WriteRawTag(160, 1);
      output.WriteUInt32(FirstActiveFrame);
    }
    if (_unknownFields != null) {
      // Retained unknown fields go after all known fields, so a round trip may reorder bytes
      // relative to the input.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    // The codec adds tag, length prefix and element bytes, returning 0 for an empty list.
    size += frameMetaData_.CalculateSize(_repeated_frameMetaData_codec);
    if (FrameNumber != 0) {
      // The 1 is the single tag byte for fields 6 to 14. The rest is the varint length of the
      // value.
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(FrameNumber);
    }
    if (TriggerFrame != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TriggerFrame);
    }
    if (StartPixel != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(StartPixel);
    }
    if (StopPixel != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(StopPixel);
    }
    if (LongestRun != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(LongestRun);
    }
    if (PixelsSet != 0) {
      // Two tag bytes here. For example, PixelsSet = 300 encodes as 172, 2, giving 2 + 2 = 4
      // bytes.
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(PixelsSet);
    }
    if (Config != 0) {
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(Config);
    }
    if (FirstActiveFrame != 0) {
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(FirstActiveFrame);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(SingleFrameMetaData other) {
    // A null source is a no-op, not an error.
    if (other == null) {
      return;
    }
    // The list is appended, not replaced, so merging twice doubles its entries.
    frameMetaData_.Add(other.frameMetaData_);
    // A zero in the source cannot overwrite a nonzero value here, because zero means unset.
    if (other.FrameNumber != 0) {
      FrameNumber = other.FrameNumber;
    }
    if (other.TriggerFrame != 0) {
      TriggerFrame = other.TriggerFrame;
    }
    if (other.StartPixel != 0) {
      StartPixel = other.StartPixel;
    }
    if (other.StopPixel != 0) {
      StopPixel = other.StopPixel;
    }
    if (other.LongestRun != 0) {
      LongestRun = other.LongestRun;
    }
    if (other.PixelsSet != 0) {
      PixelsSet = other.PixelsSet;
    }
    if (other.Config != 0) {
      Config = other.Config;
    }
    if (other.FirstActiveFrame != 0) {
      FirstActiveFrame = other.FirstActiveFrame;
    }
    // Merges the source's unknown fields into this message's set, creating one if needed.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Delegates to the buffer-based parser, which calls InternalMergeFrom.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at end of input, which ends the loop. Fields may arrive in any order.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognized tags are stored rather than dropped, so InternalWriteTo can emit them
          // again.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        // Both packed (34) and unpacked (32) encodings of field 4 are accepted and appended to the
        // list.
        case 34:
        case 32: {
          frameMetaData_.AddEntriesFrom(ref input, _repeated_frameMetaData_codec);
          break;
        }
        case 48: {
          // Assignment means that if a tag repeats in the input, the last value read wins.
          FrameNumber = input.ReadUInt32();
          break;
        }
        case 64: {
          TriggerFrame = input.ReadUInt32();
          break;
        }
        case 80: {
          StartPixel = input.ReadUInt32();
          break;
        }
        case 96: {
          StopPixel = input.ReadUInt32();
          break;
        }
        case 112: {
          LongestRun = input.ReadUInt32();
          break;
        }
        // ReadTag decodes the two wire bytes 128, 1 into the single value 128, so one case
        // suffices.
        case 128: {
          PixelsSet = input.ReadUInt32();
          break;
        }
        case 144: {
          Config = input.ReadUInt32();
          break;
        }
        case 160: {
          FirstActiveFrame = input.ReadUInt32();
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code
