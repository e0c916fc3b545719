/*
 * Defines five message types for the hub-state and tracking-state calls: two requests that declare
 * no fields, and three responses that each carry one enum in field 2. Each class has a static
 * parser, whose factory builds an empty instance for every parse, and a descriptor looked up by
 * position in the shared reflection descriptor. Writing runs WriteTo → WriteRawMessage →
 * InternalWriteTo, and CalculateSize counts exactly the bytes that path emits. Reading runs
 * MergeFrom(CodedInputStream) → ReadRawMessage → InternalMergeFrom. An enum equal to 0 counts as
 * unset, so it is never written, counted, hashed or copied by a merge, and unrecognised wire
 * fields are kept in _unknownFields so they survive a parse and rewrite.
 */
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace Torbenia.G3Ls {
  /// <summary>
  /// Message declaration for subscribe to a "Hub" system state stream.
  /// </summary>
  public sealed class GetHubSystemStateStreamResponse : pb::IMessage<GetHubSystemStateStreamResponse>
      , pb::IBufferMessage
   {
    /// <summary>
    /// Shared static parser; its factory lambda creates a new empty message for each parse, so
    /// parsed results never share field state with each other.
    /// </summary>
    private static readonly pb::MessageParser<GetHubSystemStateStreamResponse> _parser = new pb::MessageParser<GetHubSystemStateStreamResponse>(() => new GetHubSystemStateStreamResponse());
    /// <summary>
    /// Holds wire fields whose tags this class does not handle. It stays null until one is read or
    /// merged in, and every null check below treats null as "no extra data".
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<GetHubSystemStateStreamResponse> Parser { get { return _parser; } }

    /// <summary>
    /// Looks up this type's descriptor by its position in the reflection descriptor's message list,
    /// so the index must stay in step with the order of messages there; JsonFormatter and other
    /// reflection-based code read the fields through it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[82]; }
    }

    /// <summary>
    /// Explicit interface member, so code holding only an IMessage reaches the same static
    /// descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetHubSystemStateStreamResponse() {
    }

    /// <summary>
    /// Copy constructor behind Clone. The enum is a value type and is copied directly, while the
    /// unknown fields go through UnknownFieldSet.Clone rather than being shared by reference.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetHubSystemStateStreamResponse(GetHubSystemStateStreamResponse other) : this() {
      hubSystemState_ = other.hubSystemState_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetHubSystemStateStreamResponse Clone() {
      return new GetHubSystemStateStreamResponse(this);
    }

    /// <summary>Field number for the "hub_system_state" field.</summary>
    public const int HubSystemStateFieldNumber = 2;
    /// <summary>
    /// Backing field for field 2. The value 0 is the proto3 default and means "not set", which is
    /// why every serialization, hashing and merge path below skips it.
    /// </summary>
    private global::Torbenia.G3Ls.HubStateEnum hubSystemState_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.HubStateEnum HubSystemState {
      get { return hubSystemState_; }
      set {
        hubSystemState_ = value;
      }
    }

    /// <summary>
    /// Routes to the typed overload; the as cast yields null for any other type, so comparing with
    /// a different message class returns false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetHubSystemStateStreamResponse);
    }

    /// <summary>
    /// Value equality. The same reference short-circuits to true, then the enum must match and the
    /// unknown fields must compare equal; static object.Equals treats two null sets as equal and
    /// one null set as unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(GetHubSystemStateStreamResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (HubSystemState != other.HubSystemState) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default part. A message with state 0 and no unknown
      // fields hashes to 1, the same as a fresh instance, which agrees with Equals treating them
      // as equal.
      int hash = 1;
      if (HubSystemState != 0) hash ^= HubSystemState.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Returns JSON text for logs and debugging, built through the descriptor; it is not the
      // binary wire form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 16 is field 2 with wire type 0 (varint): (2 << 3) | 0 = 16. The field is skipped for
      // state 0, so a default message writes zero bytes unless it holds unknown fields.
      if (HubSystemState != 0) {
        output.WriteRawTag(16);
        output.WriteEnum((int) HubSystemState);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after the known field, so a message that is parsed and then
        // rewritten keeps data it did not understand.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must agree byte for byte with InternalWriteTo. Example: state 1 costs 1 byte for tag 16
      // plus a 1-byte varint, giving 2; a value of 300 needs a 2-byte varint, giving 3; a negative
      // enum value is sign-extended to a 10-byte varint.
      int size = 0;
      if (HubSystemState != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) HubSystemState);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(GetHubSystemStateStreamResponse other) {
      // A null source is ignored rather than throwing.
      if (other == null) {
        return;
      }
      // Only a non-zero state overwrites. A current state of 3 merged with a source state of 0
      // stays 3, while 3 merged with 5 becomes 5.
      if (other.HubSystemState != 0) {
        HubSystemState = other.HubSystemState;
      }
      // The source's unknown fields are combined into this message's set, which is created if this
      // message had none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not handled here, including field 2 sent with a wire type other than varint,
            // is stored in the unknown fields instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            // If field 2 appears more than once, the last value wins. The C# enum cast keeps any
            // integer, so numbers with no named member pass through unchanged.
            HubSystemState = (global::Torbenia.G3Ls.HubStateEnum) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Message declaration for subscribe to a "Tracking" system state stream.
  /// </summary>
  public sealed class GetTrackingStateStreamRequest : pb::IMessage<GetTrackingStateStreamRequest>
      , pb::IBufferMessage
   {
    /// <summary>
    /// Parser for a message with no declared fields; every parse yields a new instance that can
    /// only hold unknown fields.
    /// </summary>
    private static readonly pb::MessageParser<GetTrackingStateStreamRequest> _parser = new pb::MessageParser<GetTrackingStateStreamRequest>(() => new GetTrackingStateStreamRequest());
    /// <summary>
    /// The only state this message carries; it stays null when the payload is empty.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<GetTrackingStateStreamRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor found by position in the shared message list, one slot after the previous
    /// message, so reordering that list changes which descriptor this returns.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[83]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetTrackingStateStreamRequest() {
    }

    /// <summary>
    /// With no declared fields, a copy only needs its own clone of the unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetTrackingStateStreamRequest(GetTrackingStateStreamRequest other) : this() {
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetTrackingStateStreamRequest Clone() {
      return new GetTrackingStateStreamRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetTrackingStateStreamRequest);
    }

    /// <summary>
    /// Two instances with no unknown fields always compare equal, since nothing else exists to
    /// compare.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(GetTrackingStateStreamRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Every instance without unknown fields hashes to 1, which matches Equals.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Only unknown fields are emitted, so an instance built in code writes zero bytes.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Stays zero unless unknown fields were read or merged in.
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(GetTrackingStateStreamRequest other) {
      // Merging can only accumulate unknown fields; a null source does nothing.
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      // Every tag takes the default branch, so all received data is kept as unknown fields and
      // written back out by InternalWriteTo.
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
        }
      }
    }

  }

  /// <summary>
  /// Message declaration for subscribe to a "Tracking" system state stream.
  /// </summary>
  public sealed class GetTrackingStateStreamResponse : pb::IMessage<GetTrackingStateStreamResponse>
      , pb::IBufferMessage
   {
    /// <summary>
    /// Static parser whose factory returns a new response with the tracking state at 0 and no
    /// unknown fields.
    /// </summary>
    private static readonly pb::MessageParser<GetTrackingStateStreamResponse> _parser = new pb::MessageParser<GetTrackingStateStreamResponse>(() => new GetTrackingStateStreamResponse());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<GetTrackingStateStreamResponse> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor fetched by position from the shared list; the index must match this message's
    /// slot there.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[84]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetTrackingStateStreamResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetTrackingStateStreamResponse(GetTrackingStateStreamResponse other) : this() {
      // Copies the tracking enum by value and gives the copy its own clone of the unknown fields.
      trackingState_ = other.trackingState_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetTrackingStateStreamResponse Clone() {
      return new GetTrackingStateStreamResponse(this);
    }

    /// <summary>Field number for the "tracking_state" field.</summary>
    public const int TrackingStateFieldNumber = 2;
    /// <summary>
    /// Backing field for field 2, typed TrackingStateEnum. As with the hub state, 0 counts as
    /// unset.
    /// </summary>
    private global::Torbenia.G3Ls.TrackingStateEnum trackingState_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.TrackingStateEnum TrackingState {
      get { return trackingState_; }
      set {
        trackingState_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetTrackingStateStreamResponse);
    }

    /// <summary>
    /// Equal only when the tracking states match and the unknown fields compare equal; null input
    /// returns false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(GetTrackingStateStreamResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (TrackingState != other.TrackingState) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // A state of 0 adds nothing to the hash, so it agrees with Equals for default instances.
      int hash = 1;
      if (TrackingState != 0) hash ^= TrackingState.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Same encoding as the hub state: tag 16 for field 2 as a varint, skipped when the state is
      // 0.
      if (TrackingState != 0) {
        output.WriteRawTag(16);
        output.WriteEnum((int) TrackingState);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Example: TrackingState 2 gives 1 byte for the tag plus 1 varint byte = 2; with state 0 and
      // no unknown fields the size is 0.
      int size = 0;
      if (TrackingState != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) TrackingState);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(GetTrackingStateStreamResponse other) {
      if (other == null) {
        return;
      }
      // A source state of 0 never clears a non-zero state here.
      if (other.TrackingState != 0) {
        TrackingState = other.TrackingState;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag reports the end of the input with 0.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            // Last occurrence wins. Undefined numeric values are stored as they are because the
            // cast does not validate them.
            TrackingState = (global::Torbenia.G3Ls.TrackingStateEnum) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Request for the current hub state. It declares no fields, so an instance carries only whatever
  /// unknown fields it has read or merged.
  /// </summary>
  public sealed class GetCurrentHubSystemStateRequest : pb::IMessage<GetCurrentHubSystemStateRequest>
      , pb::IBufferMessage
   {
    /// <summary>
    /// Parser producing a new, empty request for each parse.
    /// </summary>
    private static readonly pb::MessageParser<GetCurrentHubSystemStateRequest> _parser = new pb::MessageParser<GetCurrentHubSystemStateRequest>(() => new GetCurrentHubSystemStateRequest());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<GetCurrentHubSystemStateRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Descriptor by position in the shared list, next after the tracking response's slot.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[85]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetCurrentHubSystemStateRequest() {
    }

    /// <summary>
    /// Only the unknown fields need copying, since there are no declared fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetCurrentHubSystemStateRequest(GetCurrentHubSystemStateRequest other) : this() {
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetCurrentHubSystemStateRequest Clone() {
      return new GetCurrentHubSystemStateRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetCurrentHubSystemStateRequest);
    }

    /// <summary>
    /// Any two instances without unknown fields are equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(GetCurrentHubSystemStateRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Hash is 1 unless unknown fields are present.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Writes nothing for an instance created in code; only received unknown fields are
      // re-emitted.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(GetCurrentHubSystemStateRequest other) {
      // Null is ignored; otherwise the unknown fields are combined.
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // All tags are stored as unknown fields through the default branch.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
        }
      }
    }

  }

  /// <summary>
  /// Message declaration for "Get Current Hub System State" response.
  /// </summary>
  public sealed class GetCurrentHubSystemStateResponse : pb::IMessage<GetCurrentHubSystemStateResponse>
      , pb::IBufferMessage
   {
    /// <summary>
    /// Parser for the single-shot hub state response. Its wire layout, field 2 as a HubStateEnum
    /// varint, is the same as the streamed hub response, so bytes from one parse as the other.
    /// </summary>
    private static readonly pb::MessageParser<GetCurrentHubSystemStateResponse> _parser = new pb::MessageParser<GetCurrentHubSystemStateResponse>(() => new GetCurrentHubSystemStateResponse());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<GetCurrentHubSystemStateResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Descriptor by position in the shared message list; keep in step with that list's order.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[86]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetCurrentHubSystemStateResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetCurrentHubSystemStateResponse(GetCurrentHubSystemStateResponse other) : this() {
      // Copies the hub state by value and clones the unknown fields for the new instance.
      hubSystemState_ = other.hubSystemState_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GetCurrentHubSystemStateResponse Clone() {
      return new GetCurrentHubSystemStateResponse(this);
    }

    /// <summary>Field number for the "hub_system_state" field.</summary>
    public const int HubSystemStateFieldNumber = 2;
    /// <summary>
    /// Backing field for field 2; 0 is the unset default and is neither written nor merged.
    /// </summary>
    private global::Torbenia.G3Ls.HubStateEnum hubSystemState_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.HubStateEnum HubSystemState {
      get { return hubSystemState_; }
      set {
        hubSystemState_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GetCurrentHubSystemStateResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(GetCurrentHubSystemStateResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (HubSystemState != other.HubSystemState) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Non-zero states are XORed into the seed of 1; state 0 leaves it unchanged.
      int hash = 1;
      if (HubSystemState != 0) hash ^= HubSystemState.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 16 = (2 << 3) | 0 marks field 2 as a varint; the enum is written as its int value, and
      // state 0 writes nothing.
      if (HubSystemState != 0) {
        output.WriteRawTag(16);
        output.WriteEnum((int) HubSystemState);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo. For example, state 4 gives 1 + 1 = 2 bytes, plus whatever the
      // unknown fields need.
      int size = 0;
      if (HubSystemState != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) HubSystemState);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(GetCurrentHubSystemStateResponse other) {
      if (other == null) {
        return;
      }
      // Copies the source state only when it is non-zero; otherwise the current value is kept.
      if (other.HubSystemState != 0) {
        HubSystemState = other.HubSystemState;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Stops when ReadTag returns 0 at the end of the input.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 16: {
            // Field 2 as a varint; a repeated occurrence overwrites the earlier one, and any other
            // tag falls to the default branch.
            HubSystemState = (global::Torbenia.G3Ls.HubStateEnum) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
