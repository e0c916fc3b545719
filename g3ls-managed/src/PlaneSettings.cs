/*
 * Defines two protobuf message types that hold integer and double settings for two planes, and
 * converts them to and from the protobuf wire format. In each class, private backing fields sit
 * behind properties. Copy, equality, hashing, size calculation, writing, merging and parsing all
 * walk the same field list in field-number order. Writing runs from WriteTo into InternalWriteTo,
 * and reading runs from MergeFrom(CodedInputStream) into InternalMergeFrom, which dispatches on
 * the raw tag. Fields holding zero are neither written nor merged, and unrecognized tags are kept
 * in an unknown field set that is carried through clone, merge, equality and output.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace Torbenia.G3Ls {

  /// <summary>
  /// Holds eight settings under even field numbers 2 through 16: seven int32 values and one double.
  /// Four of the properties carry ObsoleteAttribute but still take part in every operation below.
  /// </summary>
  public sealed class Plane1Settings : pb::IMessage<Plane1Settings>, pb::IBufferMessage {
    /// <summary>
    /// The parser builds each instance through the parameterless constructor and then fills it
    /// through InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<Plane1Settings> _parser = new pb::MessageParser<Plane1Settings>(() => new Plane1Settings());
    /// <summary>
    /// Stays null until a parse or merge meets an unrecognized tag; every method that uses it
    /// either checks for null or passes it to library calls that accept null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<Plane1Settings> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Picks this message's descriptor by its position in the reflected file descriptor's message
      // list, so the index must match that list's order.
      get { return TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[24]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public Plane1Settings() {
    }

    /// <summary>
    /// Every known field is a value type, so plain assignment gives an independent copy; only the
    /// unknown field set is cloned, so that the two instances do not share it.
    /// </summary>
    public Plane1Settings(Plane1Settings other) : this() {
      p1Width_ = other.p1Width_;
      p1Height_ = other.p1Height_;
      xOrigin_ = other.xOrigin_;
      yOrigin_ = other.yOrigin_;
      golfChannelDistanceBetweenCamsP1P2_ = other.golfChannelDistanceBetweenCamsP1P2_;
      golfChannelP1Height_ = other.golfChannelP1Height_;
      p1ScalingFactorY_ = other.p1ScalingFactorY_;
      p1GimbalWallRecess_ = other.p1GimbalWallRecess_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public Plane1Settings Clone() {
      return new Plane1Settings(this);
    }

    /// <summary>Field number for the "p1_width" field.</summary>
    public const int P1WidthFieldNumber = 2;
    private int p1Width_;
    public int P1Width {
      get { return p1Width_; }
      set {
        p1Width_ = value;
      }
    }

    /// <summary>Field number for the "p1_height" field.</summary>
    public const int P1HeightFieldNumber = 4;
    private int p1Height_;
    public int P1Height {
      get { return p1Height_; }
      set {
        p1Height_ = value;
      }
    }

    /// <summary>Field number for the "x_origin" field.</summary>
    public const int XOriginFieldNumber = 6;
    private int xOrigin_;
    public int XOrigin {
      get { return xOrigin_; }
      set {
        xOrigin_ = value;
      }
    }

    /// <summary>Field number for the "y_origin" field.</summary>
    public const int YOriginFieldNumber = 8;
    private int yOrigin_;
    /// <summary>
    /// ObsoleteAttribute only produces warnings for callers; this class's own equality, hashing,
    /// write and merge code still reads and sets the value, so it round-trips like any other field.
    /// </summary>
    [global::System.ObsoleteAttribute]
    public int YOrigin {
      get { return yOrigin_; }
      set {
        yOrigin_ = value;
      }
    }

    /// <summary>Field number for the "golf_channel_distance_between_cams_p1_p2" field.</summary>
    public const int GolfChannelDistanceBetweenCamsP1P2FieldNumber = 10;
    private int golfChannelDistanceBetweenCamsP1P2_;
    [global::System.ObsoleteAttribute]
    public int GolfChannelDistanceBetweenCamsP1P2 {
      get { return golfChannelDistanceBetweenCamsP1P2_; }
      set {
        golfChannelDistanceBetweenCamsP1P2_ = value;
      }
    }

    /// <summary>Field number for the "golf_channel_p1_height" field.</summary>
    public const int GolfChannelP1HeightFieldNumber = 12;
    private int golfChannelP1Height_;
    [global::System.ObsoleteAttribute]
    public int GolfChannelP1Height {
      get { return golfChannelP1Height_; }
      set {
        golfChannelP1Height_ = value;
      }
    }

    /// <summary>Field number for the "p1_scaling_factor_y" field.</summary>
    public const int P1ScalingFactorYFieldNumber = 14;
    private double p1ScalingFactorY_;
    [global::System.ObsoleteAttribute]
    public double P1ScalingFactorY {
      get { return p1ScalingFactorY_; }
      set {
        p1ScalingFactorY_ = value;
      }
    }

    /// <summary>Field number for the "p1_gimbal_wall_recess" field.</summary>
    public const int P1GimbalWallRecessFieldNumber = 16;
    private int p1GimbalWallRecess_;
    public int P1GimbalWallRecess {
      get { return p1GimbalWallRecess_; }
      set {
        p1GimbalWallRecess_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as Plane1Settings);
    }

    /// <summary>
    /// Compares the fields in declaration order and stops at the first difference. Unknown fields
    /// must match too, so two messages with the same known values but different unrecognized data
    /// are unequal.
    /// </summary>
    public bool Equals(Plane1Settings other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (P1Width != other.P1Width) return false;
      if (P1Height != other.P1Height) return false;
      if (XOrigin != other.XOrigin) return false;
      if (YOrigin != other.YOrigin) return false;
      if (GolfChannelDistanceBetweenCamsP1P2 != other.GolfChannelDistanceBetweenCamsP1P2) return false;
      if (GolfChannelP1Height != other.GolfChannelP1Height) return false;
      // The double is compared by bit pattern rather than with ==, so two NaNs with identical bits
      // count as equal while 0.0 and -0.0 do not.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(P1ScalingFactorY, other.P1ScalingFactorY)) return false;
      if (P1GimbalWallRecess != other.P1GimbalWallRecess) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-zero field, so a zero field contributes
    /// nothing, just as it would if it were absent from the wire.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (P1Width != 0) hash ^= P1Width.GetHashCode();
      if (P1Height != 0) hash ^= P1Height.GetHashCode();
      if (XOrigin != 0) hash ^= XOrigin.GetHashCode();
      if (YOrigin != 0) hash ^= YOrigin.GetHashCode();
      if (GolfChannelDistanceBetweenCamsP1P2 != 0) hash ^= GolfChannelDistanceBetweenCamsP1P2.GetHashCode();
      if (GolfChannelP1Height != 0) hash ^= GolfChannelP1Height.GetHashCode();
      // Uses the same bitwise comparer as Equals, so messages that compare equal also hash alike.
      if (P1ScalingFactorY != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(P1ScalingFactorY);
      if (P1GimbalWallRecess != 0) hash ^= P1GimbalWallRecess.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Delegates to the buffer-based path, in which the library calls InternalWriteTo below with a
    /// write context over the stream.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Writes each non-zero field as its tag followed by its value, in ascending field number. A
    /// tag is the field number times eight plus the wire type, so field 2 as a varint gives 16, and
    /// field 14 as a fixed 64-bit double gives 14*8+1 = 113.
    /// </summary>
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (P1Width != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(P1Width);
      }
      if (P1Height != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(P1Height);
      }
      if (XOrigin != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(XOrigin);
      }
      if (YOrigin != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(YOrigin);
      }
      if (GolfChannelDistanceBetweenCamsP1P2 != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(GolfChannelDistanceBetweenCamsP1P2);
      }
      if (GolfChannelP1Height != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(GolfChannelP1Height);
      }
      if (P1ScalingFactorY != 0D) {
        output.WriteRawTag(113);
        output.WriteDouble(P1ScalingFactorY);
      }
      if (P1GimbalWallRecess != 0) {
        // Field 16 as a varint gives tag 128, which needs two varint bytes: 0x80 with the
        // continuation bit set, then 1.
        output.WriteRawTag(128, 1);
        output.WriteInt32(P1GimbalWallRecess);
      }
      // Unknown fields gathered during parsing are written back after the known ones, so data from
      // unrecognized fields survives a read-write cycle.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must count exactly the bytes InternalWriteTo emits, using the same non-zero checks. For
    /// example, P1Width = 300 adds one tag byte plus a two-byte varint, 3 bytes in total, while any
    /// negative int32 takes a ten-byte varint.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (P1Width != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(P1Width);
      }
      if (P1Height != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(P1Height);
      }
      if (XOrigin != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(XOrigin);
      }
      if (YOrigin != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(YOrigin);
      }
      if (GolfChannelDistanceBetweenCamsP1P2 != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(GolfChannelDistanceBetweenCamsP1P2);
      }
      if (GolfChannelP1Height != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(GolfChannelP1Height);
      }
      if (P1ScalingFactorY != 0D) {
        // A double is always written as eight fixed bytes after its one-byte tag, whatever its
        // value.
        size += 1 + 8;
      }
      if (P1GimbalWallRecess != 0) {
        // Two bytes for the tag, because 128 does not fit in a single varint byte.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(P1GimbalWallRecess);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overwrites a field only when the other message holds a non-zero value, so a merge can never
    /// reset a field back to zero. A null argument leaves this instance unchanged.
    /// </summary>
    public void MergeFrom(Plane1Settings other) {
      if (other == null) {
        return;
      }
      if (other.P1Width != 0) {
        P1Width = other.P1Width;
      }
      if (other.P1Height != 0) {
        P1Height = other.P1Height;
      }
      if (other.XOrigin != 0) {
        XOrigin = other.XOrigin;
      }
      if (other.YOrigin != 0) {
        YOrigin = other.YOrigin;
      }
      if (other.GolfChannelDistanceBetweenCamsP1P2 != 0) {
        GolfChannelDistanceBetweenCamsP1P2 = other.GolfChannelDistanceBetweenCamsP1P2;
      }
      if (other.GolfChannelP1Height != 0) {
        GolfChannelP1Height = other.GolfChannelP1Height;
      }
      if (other.P1ScalingFactorY != 0D) {
        P1ScalingFactorY = other.P1ScalingFactorY;
      }
      if (other.P1GimbalWallRecess != 0) {
        P1GimbalWallRecess = other.P1GimbalWallRecess;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Hands off to the buffer-based reader, which calls InternalMergeFrom below.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of input. A repeated tag simply overwrites the
    /// earlier value, so the last occurrence wins.
    /// </summary>
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed, including a known field number that arrives with a different
            // wire type, is stored as an unknown field instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            P1Width = input.ReadInt32();
            break;
          }
          case 32: {
            P1Height = input.ReadInt32();
            break;
          }
          case 48: {
            XOrigin = input.ReadInt32();
            break;
          }
          case 64: {
            YOrigin = input.ReadInt32();
            break;
          }
          case 80: {
            GolfChannelDistanceBetweenCamsP1P2 = input.ReadInt32();
            break;
          }
          case 96: {
            GolfChannelP1Height = input.ReadInt32();
            break;
          }
          case 113: {
            P1ScalingFactorY = input.ReadDouble();
            break;
          }
          // ReadTag returns the decoded tag value, so the two bytes written for field 16 arrive
          // here as 128.
          case 128: {
            P1GimbalWallRecess = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Holds two settings, an int32 under field 2 and a double under field 4, and follows the same
  /// serialization, equality and merge rules as Plane1Settings; the whole type carries
  /// ObsoleteAttribute.
  /// </summary>
  [global::System.ObsoleteAttribute]
  public sealed class Plane2Settings : pb::IMessage<Plane2Settings>, pb::IBufferMessage {
    private static readonly pb::MessageParser<Plane2Settings> _parser = new pb::MessageParser<Plane2Settings>(() => new Plane2Settings());
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<Plane2Settings> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 25, the position after Plane1Settings in the same reflected message list.
      get { return TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[25]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public Plane2Settings() {
    }

    /// <summary>
    /// Both fields are value types and copy by assignment; only the unknown field set is cloned.
    /// </summary>
    public Plane2Settings(Plane2Settings other) : this() {
      golfChannelP2Height_ = other.golfChannelP2Height_;
      p2ScalingFactorY_ = other.p2ScalingFactorY_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public Plane2Settings Clone() {
      return new Plane2Settings(this);
    }

    /// <summary>Field number for the "golf_channel_p2_height" field.</summary>
    public const int GolfChannelP2HeightFieldNumber = 2;
    private int golfChannelP2Height_;
    public int GolfChannelP2Height {
      get { return golfChannelP2Height_; }
      set {
        golfChannelP2Height_ = value;
      }
    }

    /// <summary>Field number for the "p2_scaling_factor_y" field.</summary>
    public const int P2ScalingFactorYFieldNumber = 4;
    private double p2ScalingFactorY_;
    public double P2ScalingFactorY {
      get { return p2ScalingFactorY_; }
      set {
        p2ScalingFactorY_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as Plane2Settings);
    }

    public bool Equals(Plane2Settings other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (GolfChannelP2Height != other.GolfChannelP2Height) return false;
      // Bitwise double comparison, as in Plane1Settings: identical NaN bit patterns are equal, and
      // 0.0 differs from -0.0.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(P2ScalingFactorY, other.P2ScalingFactorY)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (GolfChannelP2Height != 0) hash ^= GolfChannelP2Height.GetHashCode();
      if (P2ScalingFactorY != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(P2ScalingFactorY);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Tag 16 is field 2 as a varint; tag 33 is field 4 with the fixed 64-bit wire type, 4*8+1.
    /// </summary>
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (GolfChannelP2Height != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(GolfChannelP2Height);
      }
      if (P2ScalingFactorY != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(P2ScalingFactorY);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Mirrors InternalWriteTo: one tag byte plus a varint for a non-zero int32, and one tag byte
    /// plus eight bytes for a non-zero double, so a 1.5 scaling factor alone gives 9.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (GolfChannelP2Height != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(GolfChannelP2Height);
      }
      if (P2ScalingFactorY != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Same rule as Plane1Settings: only non-zero values from the other message are copied, and
    /// null is ignored.
    /// </summary>
    public void MergeFrom(Plane2Settings other) {
      if (other == null) {
        return;
      }
      if (other.GolfChannelP2Height != 0) {
        GolfChannelP2Height = other.GolfChannelP2Height;
      }
      if (other.P2ScalingFactorY != 0D) {
        P2ScalingFactorY = other.P2ScalingFactorY;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Parses until the end of input; a later occurrence of a tag overwrites an earlier one, and
    /// unrecognized tags go to the unknown field set.
    /// </summary>
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            GolfChannelP2Height = input.ReadInt32();
            break;
          }
          case 33: {
            P2ScalingFactorY = input.ReadDouble();
            break;
          }
        }
      }
    }
  }
}
