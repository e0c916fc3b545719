/*
 * Holds eighteen double values and converts them to and from the Protocol Buffers binary format,
 * with equality, hashing, cloning and merging. Each value sits in a private field behind a plain
 * property. The same eighteen fields must be handled in the same order by the copy constructor,
 * Equals, GetHashCode, InternalWriteTo, CalculateSize and both merge paths. A value of exactly
 * zero counts as absent, so it is neither written nor merged. Tags this message does not recognise
 * are kept in _unknownFields and written back out, so they survive a read-modify-write cycle.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torbenia.G3Ls {

  [global::System.Obsolete]
  public sealed class ClubSettings : pb::IMessage<ClubSettings>, global::System.IEquatable<ClubSettings>, pb::IDeepCloneable<ClubSettings>, pb::IBufferMessage {
    /// <summary>
    /// One parser shared by all callers; its factory starts each parse from a new, all-zero
    /// instance, which is then filled by InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<ClubSettings> _parser = new pb::MessageParser<ClubSettings>(() => new ClubSettings());
    /// <summary>
    /// Holds every tag that InternalMergeFrom did not match, including a known field number sent
    /// with a different wire type. It stays null until such a tag is read or merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClubSettings> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The message is found by its position in the file descriptor's list of message types, so
      // this index must match where the message is declared in the schema.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[31]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClubSettings() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClubSettings(ClubSettings other) : this() {
      // Doubles are value types, so assigning each field gives the new instance its own
      // independent copy.
      club1W_ = other.club1W_;
      club2W_ = other.club2W_;
      club3W_ = other.club3W_;
      club4W_ = other.club4W_;
      club5W_ = other.club5W_;
      club1I_ = other.club1I_;
      club2I_ = other.club2I_;
      club3I_ = other.club3I_;
      club4I_ = other.club4I_;
      club5I_ = other.club5I_;
      club6I_ = other.club6I_;
      club7I_ = other.club7I_;
      club8I_ = other.club8I_;
      club9I_ = other.club9I_;
      clubPw_ = other.clubPw_;
      clubSw_ = other.clubSw_;
      clubLw_ = other.clubLw_;
      clubPutter_ = other.clubPutter_;
      // Unknown fields are cloned rather than shared, so later merges into the copy do not alter
      // the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClubSettings Clone() {
      // Deep copy through the copy constructor; because every field is a double, only the
      // unknown-field set needs real copying.
      return new ClubSettings(this);
    }

    /// <summary>Field number for the "Club1W" field.</summary>
    public const int Club1WFieldNumber = 2;
    /// <summary>
    /// Zero is both the default and the "not present" value; the writer, the size count and
    /// MergeFrom all test against 0D.
    /// </summary>
    private double club1W_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club1W {
      get { return club1W_; }
      set {
        club1W_ = value;
      }
    }

    /// <summary>Field number for the "Club2W" field.</summary>
    public const int Club2WFieldNumber = 4;
    /// <summary>
    /// Field numbers in this message are even, from 2 to 36; data arriving under an odd number,
    /// such as 3, matches no case in InternalMergeFrom and goes to _unknownFields.
    /// </summary>
    private double club2W_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club2W {
      get { return club2W_; }
      set {
        club2W_ = value;
      }
    }

    /// <summary>Field number for the "Club3W" field.</summary>
    public const int Club3WFieldNumber = 6;
    private double club3W_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club3W {
      get { return club3W_; }
      set {
        club3W_ = value;
      }
    }

    /// <summary>Field number for the "Club4W" field.</summary>
    public const int Club4WFieldNumber = 8;
    private double club4W_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club4W {
      get { return club4W_; }
      set {
        club4W_ = value;
      }
    }

    /// <summary>Field number for the "Club5W" field.</summary>
    public const int Club5WFieldNumber = 10;
    private double club5W_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club5W {
      get { return club5W_; }
      set {
        club5W_ = value;
      }
    }

    /// <summary>Field number for the "Club1I" field.</summary>
    public const int Club1IFieldNumber = 12;
    /// <summary>
    /// Field 12 gives tag (12 &lt;&lt; 3) | 1 = 97, which is under 128, so it still fits in one
    /// varint byte.
    /// </summary>
    private double club1I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club1I {
      get { return club1I_; }
      set {
        club1I_ = value;
      }
    }

    /// <summary>Field number for the "Club2I" field.</summary>
    public const int Club2IFieldNumber = 14;
    private double club2I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club2I {
      get { return club2I_; }
      set {
        club2I_ = value;
      }
    }

    /// <summary>Field number for the "Club3I" field.</summary>
    public const int Club3IFieldNumber = 16;
    /// <summary>
    /// Field 16 is the first whose tag, (16 &lt;&lt; 3) | 1 = 129, needs two varint bytes;
    /// CalculateSize counts 2 tag bytes from here on.
    /// </summary>
    private double club3I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club3I {
      get { return club3I_; }
      set {
        club3I_ = value;
      }
    }

    /// <summary>Field number for the "Club4I" field.</summary>
    public const int Club4IFieldNumber = 18;
    private double club4I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club4I {
      get { return club4I_; }
      set {
        club4I_ = value;
      }
    }

    /// <summary>Field number for the "Club5I" field.</summary>
    public const int Club5IFieldNumber = 20;
    private double club5I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club5I {
      get { return club5I_; }
      set {
        club5I_ = value;
      }
    }

    /// <summary>Field number for the "Club6I" field.</summary>
    public const int Club6IFieldNumber = 22;
    private double club6I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club6I {
      get { return club6I_; }
      set {
        club6I_ = value;
      }
    }

    /// <summary>Field number for the "Club7I" field.</summary>
    public const int Club7IFieldNumber = 24;
    private double club7I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club7I {
      get { return club7I_; }
      set {
        club7I_ = value;
      }
    }

    /// <summary>Field number for the "Club8I" field.</summary>
    public const int Club8IFieldNumber = 26;
    private double club8I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club8I {
      get { return club8I_; }
      set {
        club8I_ = value;
      }
    }

    /// <summary>Field number for the "Club9I" field.</summary>
    public const int Club9IFieldNumber = 28;
    private double club9I_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Club9I {
      get { return club9I_; }
      set {
        club9I_ = value;
      }
    }

    /// <summary>Field number for the "ClubPw" field.</summary>
    public const int ClubPwFieldNumber = 30;
    private double clubPw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ClubPw {
      get { return clubPw_; }
      set {
        clubPw_ = value;
      }
    }

    /// <summary>Field number for the "ClubSw" field.</summary>
    public const int ClubSwFieldNumber = 32;
    private double clubSw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ClubSw {
      get { return clubSw_; }
      set {
        clubSw_ = value;
      }
    }

    /// <summary>Field number for the "ClubLw" field.</summary>
    public const int ClubLwFieldNumber = 34;
    private double clubLw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ClubLw {
      get { return clubLw_; }
      set {
        clubLw_ = value;
      }
    }

    /// <summary>Field number for the "ClubPutter" field.</summary>
    public const int ClubPutterFieldNumber = 36;
    /// <summary>
    /// The highest field number in the message, 36, gives tag (36 &lt;&lt; 3) | 1 = 289.
    /// </summary>
    private double clubPutter_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ClubPutter {
      get { return clubPutter_; }
      set {
        clubPutter_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any non-ClubSettings argument becomes null through the as cast, so the typed overload
      // returns false.
      return Equals(other as ClubSettings);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClubSettings other) {
      // A null argument is never equal.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same instance: skip the eighteen field comparisons.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares the raw 64-bit patterns rather than using ==, so NaN equals a NaN with the same
      // bits, and 0.0 and -0.0 count as different.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club1W, other.Club1W)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club2W, other.Club2W)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club3W, other.Club3W)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club4W, other.Club4W)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club5W, other.Club5W)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club1I, other.Club1I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club2I, other.Club2I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club3I, other.Club3I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club4I, other.Club4I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club5I, other.Club5I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club6I, other.Club6I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club7I, other.Club7I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club8I, other.Club8I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Club9I, other.Club9I)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ClubPw, other.ClubPw)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ClubSw, other.ClubSw)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ClubLw, other.ClubLw)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ClubPutter, other.ClubPutter)) return false;
      // Two messages with the same known fields still differ if their preserved unknown tags
      // differ.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-zero field's hash. Equal messages share bit patterns and
      // therefore hashes, which keeps this consistent with Equals.
      int hash = 1;
      // Zero fields are skipped. -0.0 also passes the != 0D test as equal to zero and is skipped,
      // so 0.0 and -0.0 hash the same even though Equals tells them apart.
      if (Club1W != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club1W);
      if (Club2W != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club2W);
      if (Club3W != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club3W);
      if (Club4W != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club4W);
      if (Club5W != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club5W);
      if (Club1I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club1I);
      if (Club2I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club2I);
      if (Club3I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club3I);
      if (Club4I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club4I);
      if (Club5I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club5I);
      if (Club6I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club6I);
      if (Club7I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club7I);
      if (Club8I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club8I);
      if (Club9I != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Club9I);
      if (ClubPw != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ClubPw);
      if (ClubSw != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ClubSw);
      if (ClubLw != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ClubLw);
      if (ClubPutter != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ClubPutter);
      // _unknownFields is null until something is stored in it, so it is checked before its hash
      // is used.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON for logging and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage drives the write through InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order, and only when non-zero. -0.0 compares
      // equal to 0D, so it is not written and reads back as 0.0; NaN is non-zero and is written.
      if (Club1W != 0D) {
        // Tag = (field number << 3) | wire type 1 for a 64-bit value; for field 2 that is 16 | 1 =
        // 17, followed by the 8-byte little-endian double.
        output.WriteRawTag(17);
        output.WriteDouble(Club1W);
      }
      if (Club2W != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(Club2W);
      }
      if (Club3W != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(Club3W);
      }
      if (Club4W != 0D) {
        output.WriteRawTag(65);
        output.WriteDouble(Club4W);
      }
      if (Club5W != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(Club5W);
      }
      if (Club1I != 0D) {
        output.WriteRawTag(97);
        output.WriteDouble(Club1I);
      }
      if (Club2I != 0D) {
        output.WriteRawTag(113);
        output.WriteDouble(Club2I);
      }
      if (Club3I != 0D) {
        // Field 16 gives tag 129. As a varint that is the low 7 bits (1) with the continuation bit
        // set, giving 129, then 129 >> 7 = 1.
        output.WriteRawTag(129, 1);
        output.WriteDouble(Club3I);
      }
      if (Club4I != 0D) {
        output.WriteRawTag(145, 1);
        output.WriteDouble(Club4I);
      }
      if (Club5I != 0D) {
        output.WriteRawTag(161, 1);
        output.WriteDouble(Club5I);
      }
      if (Club6I != 0D) {
        output.WriteRawTag(177, 1);
        output.WriteDouble(Club6I);
      }
      if (Club7I != 0D) {
        output.WriteRawTag(193, 1);
        output.WriteDouble(Club7I);
      }
      if (Club8I != 0D) {
        output.WriteRawTag(209, 1);
        output.WriteDouble(Club8I);
      }
      if (Club9I != 0D) {
        output.WriteRawTag(225, 1);
        output.WriteDouble(Club9I);
      }
      if (ClubPw != 0D) {
        output.WriteRawTag(241, 1);
        output.WriteDouble(ClubPw);
      }
      if (ClubSw != 0D) {
        // Field 32 gives tag 257: the low 7 bits are 1, plus the continuation bit, giving 129,
        // then 257 >> 7 = 2.
        output.WriteRawTag(129, 2);
        output.WriteDouble(ClubSw);
      }
      if (ClubLw != 0D) {
        // Field 34 gives tag 273: the low 7 bits are 17, plus the continuation bit, giving 145,
        // then 2.
        output.WriteRawTag(145, 2);
        output.WriteDouble(ClubLw);
      }
      if (ClubPutter != 0D) {
        output.WriteRawTag(161, 2);
        output.WriteDouble(ClubPutter);
      }
      // Preserved unknown tags are written after all known fields, in the form they were read.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must count exactly the bytes InternalWriteTo emits, under the same non-zero tests, since
      // callers size buffers from it. A message with every field set and no unknown fields is 7 ×
      // 9 + 11 × 10 = 173 bytes.
      int size = 0;
      if (Club1W != 0D) {
        // One tag byte plus eight bytes for the fixed-width double.
        size += 1 + 8;
      }
      if (Club2W != 0D) {
        size += 1 + 8;
      }
      if (Club3W != 0D) {
        size += 1 + 8;
      }
      if (Club4W != 0D) {
        size += 1 + 8;
      }
      if (Club5W != 0D) {
        size += 1 + 8;
      }
      if (Club1I != 0D) {
        size += 1 + 8;
      }
      if (Club2I != 0D) {
        size += 1 + 8;
      }
      if (Club3I != 0D) {
        // From field 16 on, the tag takes two bytes, so each present value costs 10 bytes.
        size += 2 + 8;
      }
      if (Club4I != 0D) {
        size += 2 + 8;
      }
      if (Club5I != 0D) {
        size += 2 + 8;
      }
      if (Club6I != 0D) {
        size += 2 + 8;
      }
      if (Club7I != 0D) {
        size += 2 + 8;
      }
      if (Club8I != 0D) {
        size += 2 + 8;
      }
      if (Club9I != 0D) {
        size += 2 + 8;
      }
      if (ClubPw != 0D) {
        size += 2 + 8;
      }
      if (ClubSw != 0D) {
        size += 2 + 8;
      }
      if (ClubLw != 0D) {
        size += 2 + 8;
      }
      if (ClubPutter != 0D) {
        size += 2 + 8;
      }
      if (_unknownFields != null) {
        // Adds the exact encoded length of the preserved unknown tags.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClubSettings other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-zero source values overwrite. A zero in the source leaves this message's value in
      // place: merging Club1W = 0 into Club1W = 5 keeps 5, while merging 7 gives 7.
      if (other.Club1W != 0D) {
        Club1W = other.Club1W;
      }
      if (other.Club2W != 0D) {
        Club2W = other.Club2W;
      }
      if (other.Club3W != 0D) {
        Club3W = other.Club3W;
      }
      if (other.Club4W != 0D) {
        Club4W = other.Club4W;
      }
      if (other.Club5W != 0D) {
        Club5W = other.Club5W;
      }
      if (other.Club1I != 0D) {
        Club1I = other.Club1I;
      }
      if (other.Club2I != 0D) {
        Club2I = other.Club2I;
      }
      if (other.Club3I != 0D) {
        Club3I = other.Club3I;
      }
      if (other.Club4I != 0D) {
        Club4I = other.Club4I;
      }
      if (other.Club5I != 0D) {
        Club5I = other.Club5I;
      }
      if (other.Club6I != 0D) {
        Club6I = other.Club6I;
      }
      if (other.Club7I != 0D) {
        Club7I = other.Club7I;
      }
      if (other.Club8I != 0D) {
        Club8I = other.Club8I;
      }
      if (other.Club9I != 0D) {
        Club9I = other.Club9I;
      }
      if (other.ClubPw != 0D) {
        ClubPw = other.ClubPw;
      }
      if (other.ClubSw != 0D) {
        ClubSw = other.ClubSw;
      }
      if (other.ClubLw != 0D) {
        ClubLw = other.ClubLw;
      }
      if (other.ClubPutter != 0D) {
        ClubPutter = other.ClubPutter;
      }
      // Combines both unknown-field sets; this message's set is replaced by the merged result.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage parses the stream through InternalMergeFrom below, on top of the current
      // field values.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. A field that appears more
      // than once keeps the last value read.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case, whether an unknown field number or a known number with an
            // unexpected wire type, is stored in _unknownFields instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // The case values are whole decoded tags, not field numbers: 17 is field 2 with wire
          // type 1.
          case 17: {
            Club1W = input.ReadDouble();
            break;
          }
          case 33: {
            Club2W = input.ReadDouble();
            break;
          }
          case 49: {
            Club3W = input.ReadDouble();
            break;
          }
          case 65: {
            Club4W = input.ReadDouble();
            break;
          }
          case 81: {
            Club5W = input.ReadDouble();
            break;
          }
          case 97: {
            Club1I = input.ReadDouble();
            break;
          }
          case 113: {
            Club2I = input.ReadDouble();
            break;
          }
          // ReadTag has already decoded the two bytes 129, 1 into the single value 129 = (16 << 3)
          // | 1, so Club3I matches here.
          case 129: {
            Club3I = input.ReadDouble();
            break;
          }
          case 145: {
            Club4I = input.ReadDouble();
            break;
          }
          case 161: {
            Club5I = input.ReadDouble();
            break;
          }
          case 177: {
            Club6I = input.ReadDouble();
            break;
          }
          case 193: {
            Club7I = input.ReadDouble();
            break;
          }
          case 209: {
            Club8I = input.ReadDouble();
            break;
          }
          case 225: {
            Club9I = input.ReadDouble();
            break;
          }
          case 241: {
            ClubPw = input.ReadDouble();
            break;
          }
          // The bytes 129, 2 decode to 257 = (32 << 3) | 1, which is ClubSw.
          case 257: {
            ClubSw = input.ReadDouble();
            break;
          }
          case 273: {
            ClubLw = input.ReadDouble();
            break;
          }
          // 289 = (36 << 3) | 1, the last field; any higher tag falls to the default case.
          case 289: {
            ClubPutter = input.ReadDouble();
            break;
          }
        }
      }
    }

  }

}

#endregion
