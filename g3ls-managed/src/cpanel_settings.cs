using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

namespace Torbenia.G3Ls {

  /// <summary>
  ///  --------
  ///  Settings
  ///  --------
  /// </summary>
  public sealed class TimeoutSettings : pb::IMessage<TimeoutSettings>, pb::IBufferMessage {
    private static readonly pb::MessageParser<TimeoutSettings> _parser = new pb::MessageParser<TimeoutSettings>(() => new TimeoutSettings());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TimeoutSettings> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index has to match this message's position in the file descriptor; it changes if
      // messages are reordered or inserted before it in the schema.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[29]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TimeoutSettings() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TimeoutSettings(TimeoutSettings other) : this() {
      planeInMilliseconds_ = other.planeInMilliseconds_;
      samePlaneTimeoutMilliseconds_ = other.samePlaneTimeoutMilliseconds_;
      eventInMilliseconds_ = other.eventInMilliseconds_;
      fullShotTimeoutMilliseconds_ = other.fullShotTimeoutMilliseconds_;
      puttsInMilliseconds_ = other.puttsInMilliseconds_;
      cameraSyncInTicks_ = other.cameraSyncInTicks_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TimeoutSettings Clone() {
      return new TimeoutSettings(this);
    }

    /// <summary>Field number for the "plane_in_milliseconds" field.</summary>
    public const int PlaneInMillisecondsFieldNumber = 2;
    /// <summary>
    /// Field number 1 is not used by this message, and field 7 is skipped as well; those numbers
    /// should not be reused for new fields, so that old data is not read with a different meaning.
    /// </summary>
    private int planeInMilliseconds_;
    /// <summary>
    /// ----------------
    /// Timeout settings
    /// ----------------
    /// in milliseconds - on a vertical plane (frame) this is the maximum time allotted for balldetect to find
    /// a ball in the paused state, When time expires the ball is determined
    /// to be missing and balldetect moves to the next frontline vision plane
    /// Currently unused.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.ObsoleteAttribute]
    public int PlaneInMilliseconds {
      get { return planeInMilliseconds_; }
      set {
        planeInMilliseconds_ = value;
      }
    }

    /// <summary>Field number for the "same_plane_timeout_milliseconds" field.</summary>
    public const int SamePlaneTimeoutMillisecondsFieldNumber = 3;
    private int samePlaneTimeoutMilliseconds_;
    /// <summary>
    /// duration to keep a plane after detection - within the same plane balldetect can decide to "reinspect"
    /// this plane if there is no confident shot trajectory has been reported
    /// Currently unused.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int SamePlaneTimeoutMilliseconds {
      get { return samePlaneTimeoutMilliseconds_; }
      set {
        samePlaneTimeoutMilliseconds_ = value;
      }
    }

    /// <summary>Field number for the "event_in_milliseconds" field.</summary>
    public const int EventInMillisecondsFieldNumber = 4;
    private int eventInMilliseconds_;
    /// <summary>
    /// duration to track the ball after the shot trajectory has been determined.  When playing in range mode
    /// and if a shot occurs ( ball pops from the mat ) this parameter allows G3 to track the ball until it
    /// falls back onto the mat.  Once the ball has settled then a shot shot outcome (result) is produced
    /// Currently unused.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.ObsoleteAttribute]
    public int EventInMilliseconds {
      get { return eventInMilliseconds_; }
      set {
        eventInMilliseconds_ = value;
      }
    }

    /// <summary>Field number for the "full_shot_timeout_milliseconds" field.</summary>
    public const int FullShotTimeoutMillisecondsFieldNumber = 5;
    private int fullShotTimeoutMilliseconds_;
    /// <summary>
    /// when a trajectory head has been detected the event timeout (event_in_milliseconds) can be restarted
    /// based on this full shot timeout.  This is to address scenarios where the head has been prematurely
    /// detected before the ball actually pops ( pre-shot ) or where the ball gets tip-toggled several times
    /// before the actual shot.
    /// Currently unused.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int FullShotTimeoutMilliseconds {
      get { return fullShotTimeoutMilliseconds_; }
      set {
        fullShotTimeoutMilliseconds_ = value;
      }
    }

    /// <summary>Field number for the "putts_in_milliseconds" field.</summary>
    public const int PuttsInMillisecondsFieldNumber = 6;
    private int puttsInMilliseconds_;
    /// <summary>
    /// duration for the shot trajectory must be detected to declare the outcome as Putt.  If no shot trajectory
    /// has been detected with the milliseconds window balldetect will report back a Putt.
    /// Currently unused.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.ObsoleteAttribute]
    public int PuttsInMilliseconds {
      get { return puttsInMilliseconds_; }
      set {
        puttsInMilliseconds_ = value;
      }
    }

    /// <summary>Field number for the "camera_sync_in_ticks" field.</summary>
    public const int CameraSyncInTicksFieldNumber = 8;
    /// <summary>
    /// The unit is camera ticks, not milliseconds like the other timeouts in this message. This is
    /// the only field here that is neither marked obsolete nor described as unused.
    /// </summary>
    private int cameraSyncInTicks_;
    /// <summary>
    /// camera ticks to look for a frontline vision camera to finish inspecting all of its planes before moving
    /// onto the next frontline vision camera.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CameraSyncInTicks {
      get { return cameraSyncInTicks_; }
      set {
        cameraSyncInTicks_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as TimeoutSettings);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TimeoutSettings other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PlaneInMilliseconds != other.PlaneInMilliseconds) return false;
      if (SamePlaneTimeoutMilliseconds != other.SamePlaneTimeoutMilliseconds) return false;
      if (EventInMilliseconds != other.EventInMilliseconds) return false;
      if (FullShotTimeoutMilliseconds != other.FullShotTimeoutMilliseconds) return false;
      if (PuttsInMilliseconds != other.PuttsInMilliseconds) return false;
      if (CameraSyncInTicks != other.CameraSyncInTicks) return false;
      // Unknown fields take part in equality, so two messages with the same known values but
      // different unknown fields are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Zero fields are skipped so that hashing matches the wire form, where 0 is the same as
      // absent.
      if (PlaneInMilliseconds != 0) hash ^= PlaneInMilliseconds.GetHashCode();
      if (SamePlaneTimeoutMilliseconds != 0) hash ^= SamePlaneTimeoutMilliseconds.GetHashCode();
      if (EventInMilliseconds != 0) hash ^= EventInMilliseconds.GetHashCode();
      if (FullShotTimeoutMilliseconds != 0) hash ^= FullShotTimeoutMilliseconds.GetHashCode();
      if (PuttsInMilliseconds != 0) hash ^= PuttsInMilliseconds.GetHashCode();
      if (CameraSyncInTicks != 0) hash ^= CameraSyncInTicks.GetHashCode();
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
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Zero values are never written, since 0 is the proto3 default; a reader cannot tell a 0
      // that was set apart from one that was never set.
      if (PlaneInMilliseconds != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(PlaneInMilliseconds);
      }
      if (SamePlaneTimeoutMilliseconds != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(SamePlaneTimeoutMilliseconds);
      }
      if (EventInMilliseconds != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(EventInMilliseconds);
      }
      if (FullShotTimeoutMilliseconds != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(FullShotTimeoutMilliseconds);
      }
      if (PuttsInMilliseconds != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(PuttsInMilliseconds);
      }
      if (CameraSyncInTicks != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(CameraSyncInTicks);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // This must skip and count exactly the same fields as InternalWriteTo, or the length prefix
      // of an enclosing message will not match the bytes written. Each present field costs one tag
      // byte plus its varint: 1000 ms takes 2 bytes, so 3 in all.
      int size = 0;
      if (PlaneInMilliseconds != 0) {
        // ComputeInt32Size charges 10 bytes for any negative value, because a negative int32 is
        // sign-extended to 64 bits on the wire.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlaneInMilliseconds);
      }
      if (SamePlaneTimeoutMilliseconds != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SamePlaneTimeoutMilliseconds);
      }
      if (EventInMilliseconds != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(EventInMilliseconds);
      }
      if (FullShotTimeoutMilliseconds != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(FullShotTimeoutMilliseconds);
      }
      if (PuttsInMilliseconds != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PuttsInMilliseconds);
      }
      if (CameraSyncInTicks != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CameraSyncInTicks);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TimeoutSettings other) {
      if (other == null) {
        return;
      }
      if (other.PlaneInMilliseconds != 0) {
        PlaneInMilliseconds = other.PlaneInMilliseconds;
      }
      if (other.SamePlaneTimeoutMilliseconds != 0) {
        SamePlaneTimeoutMilliseconds = other.SamePlaneTimeoutMilliseconds;
      }
      if (other.EventInMilliseconds != 0) {
        EventInMilliseconds = other.EventInMilliseconds;
      }
      if (other.FullShotTimeoutMilliseconds != 0) {
        FullShotTimeoutMilliseconds = other.FullShotTimeoutMilliseconds;
      }
      if (other.PuttsInMilliseconds != 0) {
        PuttsInMilliseconds = other.PuttsInMilliseconds;
      }
      if (other.CameraSyncInTicks != 0) {
        CameraSyncInTicks = other.CameraSyncInTicks;
      }
      // Unknown fields from both messages are combined, not replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; a message with no bytes
      // leaves every field at its default of 0.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Tags not listed below, including fields from a newer schema, are kept in
          // _unknownFields and written back out by InternalWriteTo, so a round trip through this
          // class does not drop them.
          default:
            // MergeFieldFrom reads past the whole unknown field according to its wire type, so the
            // next tag read is a real one.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // A field that appears more than once in the input keeps the last value read, because
          // each case overwrites the property.
          case 16: {
            PlaneInMilliseconds = input.ReadInt32();
            break;
          }
          case 24: {
            SamePlaneTimeoutMilliseconds = input.ReadInt32();
            break;
          }
          case 32: {
            EventInMilliseconds = input.ReadInt32();
            break;
          }
          case 40: {
            FullShotTimeoutMilliseconds = input.ReadInt32();
            break;
          }
          case 48: {
            PuttsInMilliseconds = input.ReadInt32();
            break;
          }
          case 64: {
            CameraSyncInTicks = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Vision round specific game settings
  /// - We used to have two sources of truth for game settings,
  ///   one is from vision and another is from historyapi
  ///   2025.2.0 release will start using vision as the source of truth
  /// </summary>
  [global::System.Obsolete]
  public sealed class GameSettings : pb::IMessage<GameSettings>, pb::IBufferMessage {
    private static readonly pb::MessageParser<GameSettings> _parser = new pb::MessageParser<GameSettings>(() => new GameSettings());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GameSettings> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[30]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GameSettings() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GameSettings(GameSettings other) : this() {
      ballDiameter_ = other.ballDiameter_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GameSettings Clone() {
      return new GameSettings(this);
    }

    /// <summary>Field number for the "ball_diameter" field.</summary>
    public const int BallDiameterFieldNumber = 2;
    /// <summary>
    /// The diameter is held as text rather than as a number, so values such as 4.25 are sent
    /// exactly as written and any parsing is left to the reader.
    /// </summary>
    private string ballDiameter_ = "";
    /// <summary>
    /// 4.25 can regulation - default
    /// 4.3  playballs OTB
    ///  4.5  tournament
    /// this parameter is mainly for displaying ball diameter and influince the TG game engine decisions
    /// and does not change the fundamental decision prowess of G3.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string BallDiameter {
      get { return ballDiameter_; }
      set {
        // Null is rejected here, so BallDiameter is never null; an empty string is the value for
        // unset.
        ballDiameter_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GameSettings);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GameSettings other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (BallDiameter != other.BallDiameter) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (BallDiameter.Length != 0) hash ^= BallDiameter.GetHashCode();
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
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Only a non-empty string is written; tag 18 is field 2 with wire type 2 (length-delimited).
      if (BallDiameter.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(BallDiameter);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (BallDiameter.Length != 0) {
        // Size is one tag byte plus the length prefix plus the UTF-8 bytes: "4.25" takes 1 + 1 + 4
        // = 6 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BallDiameter);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GameSettings other) {
      if (other == null) {
        return;
      }
      // An empty BallDiameter in other leaves the current value unchanged.
      if (other.BallDiameter.Length != 0) {
        BallDiameter = other.BallDiameter;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // ReadString decodes the bytes as UTF-8; a repeated field 2 keeps the last value read.
          case 18: {
            BallDiameter = input.ReadString();
            break;
          }
        }
      }
    }

  }

}

#endregion
