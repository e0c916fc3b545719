/*
 * Holds a shot generator's settings as a protobuf message: an enable flag, four byte-string
 * waveforms with one slot per camera, and optional start and stop timestamps. InternalWriteTo,
 * CalculateSize and InternalMergeFrom all key on the same wire tags, so a change to one must be
 * mirrored in the other two. Fields at their default (false, empty bytes, null timestamp) are
 * skipped on write, hash and merge, so a default value and an absent one look the same. Tags not
 * declared here are kept in _unknownFields on read and written back out after the known fields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torbenia.G3Ls {

  /// <summary>
  /// Mutable message class; each instance owns its two Timestamp sub-messages, which the copy
  /// constructor clones, while waveform byte strings are shared because ByteString is immutable.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed class ShotGeneratorConfiguration : pb::IMessage<ShotGeneratorConfiguration>
      , pb::IBufferMessage
   {
    /// <summary>
    /// Single shared parser; its factory builds a fresh empty instance for each parse, so parsed
    /// messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<ShotGeneratorConfiguration> _parser = new pb::MessageParser<ShotGeneratorConfiguration>(() => new ShotGeneratorConfiguration());
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in; every use below checks for null
    /// first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ShotGeneratorConfiguration> Parser { get { return _parser; } }

    /// <summary>
    /// Resolves this type's schema as entry 22 of the message list in the file descriptor from
    /// TorbeniaG3LsCoreReflection; the index has to follow that descriptor's declaration order.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[22]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ShotGeneratorConfiguration() {
    }

    /// <summary>
    /// Copy constructor behind Clone: the bool and the ByteStrings are assigned directly, whereas
    /// each non-null Timestamp is cloned so that editing the copy's timestamps leaves the source
    /// untouched.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ShotGeneratorConfiguration(ShotGeneratorConfiguration other) : this() {
      enabled_ = other.enabled_;
      cam1Waveform_ = other.cam1Waveform_;
      cam2Waveform_ = other.cam2Waveform_;
      cam3Waveform_ = other.cam3Waveform_;
      cam4Waveform_ = other.cam4Waveform_;
      startTimestamp_ = other.startTimestamp_ != null ? other.startTimestamp_.Clone() : null;
      stopTimestamp_ = other.stopTimestamp_ != null ? other.stopTimestamp_.Clone() : null;
      // Unknown fields are copied too, so the clone serialises to the same bytes as the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ShotGeneratorConfiguration Clone() {
      return new ShotGeneratorConfiguration(this);
    }

    /// <summary>Field number for the "enabled" field.</summary>
    public const int EnabledFieldNumber = 2;
    /// <summary>
    /// Defaults to false, and false is never written, so a reader cannot tell an explicit false
    /// from an absent field.
    /// </summary>
    private bool enabled_;
    /// <summary>
    /// Enables if sending waveforms
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Enabled {
      get { return enabled_; }
      set {
        enabled_ = value;
      }
    }

    /// <summary>Field number for the "cam1_Waveform" field.</summary>
    public const int Cam1WaveformFieldNumber = 4;
    /// <summary>
    /// Starts as ByteString.Empty rather than null, which lets the size, write, hash and merge code
    /// test Length without a null check.
    /// </summary>
    private pb::ByteString cam1Waveform_ = pb::ByteString.Empty;
    /// <summary>
    /// Allows the Ls-Gun to send waveforms, one per default cam
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Cam1Waveform {
      get { return cam1Waveform_; }
      set {
        // CheckNotNull throws on null, so clearing a waveform means assigning ByteString.Empty.
        cam1Waveform_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cam2_Waveform" field.</summary>
    public const int Cam2WaveformFieldNumber = 6;
    /// <summary>
    /// Same contract as Cam1Waveform: never null, and empty means not sent.
    /// </summary>
    private pb::ByteString cam2Waveform_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Cam2Waveform {
      get { return cam2Waveform_; }
      set {
        cam2Waveform_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cam3_Waveform" field.</summary>
    public const int Cam3WaveformFieldNumber = 8;
    private pb::ByteString cam3Waveform_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Cam3Waveform {
      get { return cam3Waveform_; }
      set {
        cam3Waveform_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cam4_Waveform" field.</summary>
    public const int Cam4WaveformFieldNumber = 10;
    private pb::ByteString cam4Waveform_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Cam4Waveform {
      get { return cam4Waveform_; }
      set {
        cam4Waveform_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "startTimestamp" field.</summary>
    public const int StartTimestampFieldNumber = 12;
    /// <summary>
    /// Null means unset; unlike the waveforms there is no empty default, and the field is written
    /// whenever it is non-null, even when the timestamp holds zero seconds and nanos.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp startTimestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp StartTimestamp {
      get { return startTimestamp_; }
      set {
        // Accepts null without a check, which is how a caller removes the start time.
        startTimestamp_ = value;
      }
    }

    /// <summary>Field number for the "stopTimestamp" field.</summary>
    public const int StopTimestampFieldNumber = 14;
    /// <summary>
    /// Null marks this field unset, as for StartTimestamp.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp stopTimestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp StopTimestamp {
      get { return stopTimestamp_; }
      set {
        stopTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ShotGeneratorConfiguration);
    }

    /// <summary>
    /// Compares field by field: ByteString's != compares contents, and object.Equals treats two
    /// null timestamps as equal and one null as different. Unknown fields count too, so messages
    /// differing only in unrecognised data are not equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ShotGeneratorConfiguration other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Enabled != other.Enabled) return false;
      if (Cam1Waveform != other.Cam1Waveform) return false;
      if (Cam2Waveform != other.Cam2Waveform) return false;
      if (Cam3Waveform != other.Cam3Waveform) return false;
      if (Cam4Waveform != other.Cam4Waveform) return false;
      if (!object.Equals(StartTimestamp, other.StartTimestamp)) return false;
      if (!object.Equals(StopTimestamp, other.StopTimestamp)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts from 1 and XORs in only non-default fields, so messages that Equals finds equal
      // hash the same.
      int hash = 1;
      if (Enabled != false) hash ^= Enabled.GetHashCode();
      if (Cam1Waveform.Length != 0) hash ^= Cam1Waveform.GetHashCode();
      if (Cam2Waveform.Length != 0) hash ^= Cam2Waveform.GetHashCode();
      if (Cam3Waveform.Length != 0) hash ^= Cam3Waveform.GetHashCode();
      if (Cam4Waveform.Length != 0) hash ^= Cam4Waveform.GetHashCode();
      if (startTimestamp_ != null) hash ^= StartTimestamp.GetHashCode();
      if (stopTimestamp_ != null) hash ^= StopTimestamp.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text for logs and debugging, not as the wire format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the buffer-based path, which ends in InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is the field number shifted left three bits, ORed with the wire type: Enabled is
      // field 2 with varint type 0, so 2 << 3 = 16.
      if (Enabled != false) {
        output.WriteRawTag(16);
        output.WriteBool(Enabled);
      }
      if (Cam1Waveform.Length != 0) {
        // Field 4 with length-delimited type 2 gives 4 << 3 | 2 = 34; WriteBytes then emits a
        // length prefix followed by the bytes.
        output.WriteRawTag(34);
        output.WriteBytes(Cam1Waveform);
      }
      if (Cam2Waveform.Length != 0) {
        output.WriteRawTag(50);
        output.WriteBytes(Cam2Waveform);
      }
      if (Cam3Waveform.Length != 0) {
        output.WriteRawTag(66);
        output.WriteBytes(Cam3Waveform);
      }
      if (Cam4Waveform.Length != 0) {
        output.WriteRawTag(82);
        output.WriteBytes(Cam4Waveform);
      }
      if (startTimestamp_ != null) {
        // Field 12, type 2, gives 98; WriteMessage writes the timestamp's size before its own
        // fields, nesting it as a length-delimited value.
        output.WriteRawTag(98);
        output.WriteMessage(StartTimestamp);
      }
      if (stopTimestamp_ != null) {
        output.WriteRawTag(114);
        output.WriteMessage(StopTimestamp);
      }
      // Unknown fields go last, after the known fields in ascending field-number order.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must agree byte for byte with InternalWriteTo; every tag here is below 128 and so takes one
    /// varint byte.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Enabled != false) {
        // One tag byte plus one byte for the value, which can only be true (varint 1) here since
        // false is skipped.
        size += 1 + 1;
      }
      if (Cam1Waveform.Length != 0) {
        // ComputeBytesSize counts the varint length prefix plus the payload: a 200-byte waveform
        // needs a two-byte prefix, so 1 + 2 + 200 = 203.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Cam1Waveform);
      }
      if (Cam2Waveform.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Cam2Waveform);
      }
      if (Cam3Waveform.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Cam3Waveform);
      }
      if (Cam4Waveform.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Cam4Waveform);
      }
      if (startTimestamp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StartTimestamp);
      }
      if (stopTimestamp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StopTimestamp);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A scalar or waveform in other overwrites this one only when it is non-default, so merging
    /// can never reset Enabled to false or clear a waveform; a null other is ignored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ShotGeneratorConfiguration other) {
      if (other == null) {
        return;
      }
      if (other.Enabled != false) {
        Enabled = other.Enabled;
      }
      if (other.Cam1Waveform.Length != 0) {
        Cam1Waveform = other.Cam1Waveform;
      }
      if (other.Cam2Waveform.Length != 0) {
        Cam2Waveform = other.Cam2Waveform;
      }
      if (other.Cam3Waveform.Length != 0) {
        Cam3Waveform = other.Cam3Waveform;
      }
      if (other.Cam4Waveform.Length != 0) {
        Cam4Waveform = other.Cam4Waveform;
      }
      if (other.startTimestamp_ != null) {
        // Timestamps are merged into this object's instance, created first if absent, rather than
        // replaced; Timestamp merging copies only non-zero parts, so merging seconds 5, nanos 0
        // into seconds 3, nanos 7 gives seconds 5, nanos 7.
        if (startTimestamp_ == null) {
          StartTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        StartTimestamp.MergeFrom(other.StartTimestamp);
      }
      if (other.stopTimestamp_ != null) {
        if (stopTimestamp_ == null) {
          StopTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        StopTimestamp.MergeFrom(other.StopTimestamp);
      }
      // Adds other's unknown fields to this one's set, creating the set if needed.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Delegates to the buffer-based reader, which calls InternalMergeFrom.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at end of input, ending the loop; values merge into the current state,
      // so parsing into a non-empty instance overlays it rather than starting fresh.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed, including a known field number arriving with a different wire
            // type, is stored as an unknown field instead of failing.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            Enabled = input.ReadBool();
            break;
          }
          case 34: {
            // A repeated tag replaces the earlier waveform, so the last occurrence in the stream
            // wins.
            Cam1Waveform = input.ReadBytes();
            break;
          }
          case 50: {
            Cam2Waveform = input.ReadBytes();
            break;
          }
          case 66: {
            Cam3Waveform = input.ReadBytes();
            break;
          }
          case 82: {
            Cam4Waveform = input.ReadBytes();
            break;
          }
          case 98: {
            // A repeated timestamp tag merges into the instance created by the first one instead
            // of replacing it.
            if (startTimestamp_ == null) {
              StartTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(StartTimestamp);
            break;
          }
          case 114: {
            if (stopTimestamp_ == null) {
              StopTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(StopTimestamp);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
