/*
 * Holds a protocol buffer message with two enum fields (camera selection and data-generator mode),
 * three unsigned integer fields (start pixel, stop pixel, trigger threshold) and four boolean
 * enable flags, and can copy, compare, hash, size, serialize and parse it. Writing runs from
 * WriteTo into InternalWriteTo, and reading runs from Parser or MergeFrom(CodedInputStream) into
 * InternalMergeFrom. Both paths use the same tag values, and CalculateSize must predict the
 * written bytes exactly. Serialization, hashing and message merging skip any field at its default,
 * while Equals and wire parsing handle every value. Bytes with unrecognized tags are kept in
 * _unknownFields and written back out, so they survive a parse-and-write round trip.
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
  /// --------------------------------------------
  /// Cmaera Configuration 
  /// --------------------------------------------
  /// </summary>
  public sealed partial class CameraConfiguration : pb::IMessage<CameraConfiguration>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory hands the parser a fresh default instance, so every parse starts from Camera1,
    /// zeros, false and DataIn before the input is merged in.
    /// </summary>
    private static readonly pb::MessageParser<CameraConfiguration> _parser = new pb::MessageParser<CameraConfiguration>(() => new CameraConfiguration());
    /// <summary>
    /// Stays null until an unrecognized field is read or merged in. Every use either checks for
    /// null or goes through an UnknownFieldSet static helper that takes null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CameraConfiguration> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The descriptor is found by its position in the file's message list, so index 21 only holds
      // while this message keeps its place in the schema's declaration order.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[21]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // The interface member just forwards to the static Descriptor, so both return the same
      // object.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CameraConfiguration() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CameraConfiguration(CameraConfiguration other) : this() {
      // Every field is an enum, uint or bool, so plain assignment gives an independent copy. Only
      // the unknown-field set is cloned, so the two messages never share it.
      cameraSelect_ = other.cameraSelect_;
      startPixel_ = other.startPixel_;
      stopPixel_ = other.stopPixel_;
      triggerThreshold_ = other.triggerThreshold_;
      truncateEnabled_ = other.truncateEnabled_;
      comparatorEnabled_ = other.comparatorEnabled_;
      endOfLineInterruptEnabled_ = other.endOfLineInterruptEnabled_;
      triggerInterruptEnabled_ = other.triggerInterruptEnabled_;
      dataGeneratorConfiguration_ = other.dataGeneratorConfiguration_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CameraConfiguration Clone() {
      // Produces a deep copy through the copy constructor; later changes to either message do not
      // affect the other.
      return new CameraConfiguration(this);
    }

    /// <summary>Field number for the "cameraSelect" field.</summary>
    public const int CameraSelectFieldNumber = 2;
    /// <summary>
    /// Camera1 is the default and is treated as "not set" for serialization, hashing and merging.
    /// </summary>
    private global::Torbenia.G3Ls.CameraSelection cameraSelect_ = global::Torbenia.G3Ls.CameraSelection.Camera1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Torbenia.G3Ls.CameraSelection CameraSelect {
      get { return cameraSelect_; }
      set {
        cameraSelect_ = value;
      }
    }

    /// <summary>Field number for the "startPixel" field.</summary>
    public const int StartPixelFieldNumber = 4;
    private uint startPixel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint StartPixel {
      get { return startPixel_; }
      set {
        startPixel_ = value;
      }
    }

    /// <summary>Field number for the "stopPixel" field.</summary>
    public const int StopPixelFieldNumber = 6;
    private uint stopPixel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint StopPixel {
      get { return stopPixel_; }
      set {
        stopPixel_ = value;
      }
    }

    /// <summary>Field number for the "triggerThreshold" field.</summary>
    public const int TriggerThresholdFieldNumber = 8;
    private uint triggerThreshold_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint TriggerThreshold {
      get { return triggerThreshold_; }
      set {
        triggerThreshold_ = value;
      }
    }

    /// <summary>Field number for the "truncateEnabled" field.</summary>
    public const int TruncateEnabledFieldNumber = 10;
    private bool truncateEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool TruncateEnabled {
      get { return truncateEnabled_; }
      set {
        truncateEnabled_ = value;
      }
    }

    /// <summary>Field number for the "comparatorEnabled" field.</summary>
    public const int ComparatorEnabledFieldNumber = 12;
    private bool comparatorEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ComparatorEnabled {
      get { return comparatorEnabled_; }
      set {
        comparatorEnabled_ = value;
      }
    }

    /// <summary>Field number for the "endOfLineInterruptEnabled" field.</summary>
    public const int EndOfLineInterruptEnabledFieldNumber = 14;
    private bool endOfLineInterruptEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool EndOfLineInterruptEnabled {
      get { return endOfLineInterruptEnabled_; }
      set {
        endOfLineInterruptEnabled_ = value;
      }
    }

    /// <summary>Field number for the "triggerInterruptEnabled" field.</summary>
    public const int TriggerInterruptEnabledFieldNumber = 16;
    private bool triggerInterruptEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool TriggerInterruptEnabled {
      get { return triggerInterruptEnabled_; }
      set {
        triggerInterruptEnabled_ = value;
      }
    }

    /// <summary>Field number for the "dataGeneratorConfiguration" field.</summary>
    public const int DataGeneratorConfigurationFieldNumber = 18;
    /// <summary>
    /// DataIn is the default and, like Camera1, is never written and never overrides a value on
    /// merge.
    /// </summary>
    private global::Torbenia.G3Ls.DataGeneratorConfiguration dataGeneratorConfiguration_ = global::Torbenia.G3Ls.DataGeneratorConfiguration.DataIn;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Torbenia.G3Ls.DataGeneratorConfiguration DataGeneratorConfiguration {
      get { return dataGeneratorConfiguration_; }
      set {
        dataGeneratorConfiguration_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The `as` cast turns a null argument or any other type into null, and the typed overload
      // then returns false.
      return Equals(other as CameraConfiguration);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CameraConfiguration other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Every field is compared by value, defaults included. Two messages that differ only in
      // Camera1 against Camera2 are therefore unequal, even though Camera1 is never written.
      if (CameraSelect != other.CameraSelect) return false;
      if (StartPixel != other.StartPixel) return false;
      if (StopPixel != other.StopPixel) return false;
      if (TriggerThreshold != other.TriggerThreshold) return false;
      if (TruncateEnabled != other.TruncateEnabled) return false;
      if (ComparatorEnabled != other.ComparatorEnabled) return false;
      if (EndOfLineInterruptEnabled != other.EndOfLineInterruptEnabled) return false;
      if (TriggerInterruptEnabled != other.TriggerInterruptEnabled) return false;
      if (DataGeneratorConfiguration != other.DataGeneratorConfiguration) return false;
      // The static object.Equals treats two null sets as equal and exactly one null set as
      // unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in the hash of each non-default field. Fields at their
      // default leave it unchanged, so equal messages always hash alike.
      int hash = 1;
      if (CameraSelect != global::Torbenia.G3Ls.CameraSelection.Camera1) hash ^= CameraSelect.GetHashCode();
      if (StartPixel != 0) hash ^= StartPixel.GetHashCode();
      if (StopPixel != 0) hash ^= StopPixel.GetHashCode();
      if (TriggerThreshold != 0) hash ^= TriggerThreshold.GetHashCode();
      if (TruncateEnabled != false) hash ^= TruncateEnabled.GetHashCode();
      if (ComparatorEnabled != false) hash ^= ComparatorEnabled.GetHashCode();
      if (EndOfLineInterruptEnabled != false) hash ^= EndOfLineInterruptEnabled.GetHashCode();
      if (TriggerInterruptEnabled != false) hash ^= TriggerInterruptEnabled.GetHashCode();
      if (DataGeneratorConfiguration != global::Torbenia.G3Ls.DataGeneratorConfiguration.DataIn) hash ^= DataGeneratorConfiguration.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as diagnostic JSON for logging and debugging. Use WriteTo for actual
      // transfer.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo through the IBufferMessage interface, so
      // all encoding logic lives there.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each field is written only when it differs from its default (Camera1, 0, false, DataIn),
      // so an all-default message serializes to zero bytes, and a reader cannot tell an explicit
      // default from an absent field.
      if (CameraSelect != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        // A tag is (field number << 3) | wire type. Field 2 with varint wire type 0 gives 2 × 8 +
        // 0 = 16. The enum is then written as the varint of its integer value.
        output.WriteRawTag(16);
        output.WriteEnum((int) CameraSelect);
      }
      if (StartPixel != 0) {
        output.WriteRawTag(32);
        output.WriteUInt32(StartPixel);
      }
      if (StopPixel != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(StopPixel);
      }
      if (TriggerThreshold != 0) {
        output.WriteRawTag(64);
        output.WriteUInt32(TriggerThreshold);
      }
      if (TruncateEnabled != false) {
        output.WriteRawTag(80);
        output.WriteBool(TruncateEnabled);
      }
      if (ComparatorEnabled != false) {
        output.WriteRawTag(96);
        output.WriteBool(ComparatorEnabled);
      }
      if (EndOfLineInterruptEnabled != false) {
        output.WriteRawTag(112);
        output.WriteBool(EndOfLineInterruptEnabled);
      }
      if (TriggerInterruptEnabled != false) {
        // Field 16 gives 16 × 8 = 128. That exceeds the 127 that fits in one varint byte, so the
        // tag takes two bytes, 128 and 1, which is why CalculateSize counts 2 for it.
        output.WriteRawTag(128, 1);
        output.WriteBool(TriggerInterruptEnabled);
      }
      if (DataGeneratorConfiguration != global::Torbenia.G3Ls.DataGeneratorConfiguration.DataIn) {
        // Field 18 gives 18 × 8 = 144, which is encoded as the two varint bytes 144 and 1.
        output.WriteRawTag(144, 1);
        output.WriteEnum((int) DataGeneratorConfiguration);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones in the order they were read, so a
        // re-serialized message can differ in field order from its input.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The size adds tag bytes plus value bytes for each non-default field. For example,
      // StartPixel = 300 adds 1 + 2 = 3, because 300 needs two varint bytes, while a StopPixel of
      // 0 adds nothing.
      int size = 0;
      if (CameraSelect != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CameraSelect);
      }
      if (StartPixel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(StartPixel);
      }
      if (StopPixel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(StopPixel);
      }
      if (TriggerThreshold != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TriggerThreshold);
      }
      if (TruncateEnabled != false) {
        // A one-byte tag plus a bool, which is always encoded as the single varint byte 1 when
        // true.
        size += 1 + 1;
      }
      if (ComparatorEnabled != false) {
        size += 1 + 1;
      }
      if (EndOfLineInterruptEnabled != false) {
        size += 1 + 1;
      }
      if (TriggerInterruptEnabled != false) {
        // The tag for field 16 takes two bytes, as in InternalWriteTo, plus one byte for the bool.
        size += 2 + 1;
      }
      if (DataGeneratorConfiguration != global::Torbenia.G3Ls.DataGeneratorConfiguration.DataIn) {
        // The tag for field 18 also takes two bytes, and the enum takes as many varint bytes as
        // its integer value needs.
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) DataGeneratorConfiguration);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CameraConfiguration other) {
      // Merging from null is a no-op and leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Merging copies only non-default values, so merging can never reset a field to Camera1, 0,
      // false or DataIn; set the property directly to clear one.
      if (other.CameraSelect != global::Torbenia.G3Ls.CameraSelection.Camera1) {
        CameraSelect = other.CameraSelect;
      }
      if (other.StartPixel != 0) {
        StartPixel = other.StartPixel;
      }
      if (other.StopPixel != 0) {
        StopPixel = other.StopPixel;
      }
      if (other.TriggerThreshold != 0) {
        TriggerThreshold = other.TriggerThreshold;
      }
      if (other.TruncateEnabled != false) {
        TruncateEnabled = other.TruncateEnabled;
      }
      if (other.ComparatorEnabled != false) {
        ComparatorEnabled = other.ComparatorEnabled;
      }
      if (other.EndOfLineInterruptEnabled != false) {
        EndOfLineInterruptEnabled = other.EndOfLineInterruptEnabled;
      }
      if (other.TriggerInterruptEnabled != false) {
        TriggerInterruptEnabled = other.TriggerInterruptEnabled;
      }
      if (other.DataGeneratorConfiguration != global::Torbenia.G3Ls.DataGeneratorConfiguration.DataIn) {
        DataGeneratorConfiguration = other.DataGeneratorConfiguration;
      }
      // The static helper accepts null on either side. Unknown fields from other are added to this
      // message's set rather than replacing it.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage dispatches to InternalMergeFrom. Fields already set on this message are
      // kept unless the input carries them, so reuse a message only if that is wanted.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 once the input or the current length limit is exhausted, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not listed below lands here, including other field numbers and known field
            // numbers sent with a different wire type. The raw field is kept rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            // The cast does not check the value, so a number outside CameraSelection's named
            // members is stored and later written back unchanged.
            CameraSelect = (global::Torbenia.G3Ls.CameraSelection) input.ReadEnum();
            break;
          }
          case 32: {
            // Unlike MergeFrom(CameraConfiguration), an explicit zero read from the input does
            // overwrite the current value. If a field appears twice, the later value wins.
            StartPixel = input.ReadUInt32();
            break;
          }
          case 48: {
            StopPixel = input.ReadUInt32();
            break;
          }
          case 64: {
            TriggerThreshold = input.ReadUInt32();
            break;
          }
          case 80: {
            TruncateEnabled = input.ReadBool();
            break;
          }
          case 96: {
            ComparatorEnabled = input.ReadBool();
            break;
          }
          case 112: {
            EndOfLineInterruptEnabled = input.ReadBool();
            break;
          }
          case 128: {
            // ReadTag returns the decoded varint, so the two bytes 128 and 1 arrive here as the
            // value 128.
            TriggerInterruptEnabled = input.ReadBool();
            break;
          }
          case 144: {
            // As with CameraSelect, the cast keeps any numeric value, named or not, and 144 is the
            // decoded two-byte tag for field 18.
            DataGeneratorConfiguration = (global::Torbenia.G3Ls.DataGeneratorConfiguration) input.ReadEnum();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
