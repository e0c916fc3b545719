/*
 * Defines two Protocol Buffers message classes for manufacturing records, and each class
 * serializes itself, parses itself and copies itself. ManufacturingInfo holds a system serial
 * string, an optional hub board record, four repeated lists (two of BoardInfo, one of
 * CameraBoardInfo, one of Lens) and two optional software-version messages. BoardInfo holds five
 * strings and an optional Timestamp. Parsing enters through Parser or MergeFrom(CodedInputStream)
 * and reaches InternalMergeFrom, which dispatches on each wire tag. Writing enters through WriteTo
 * and reaches InternalWriteTo, and CalculateSize must predict exactly the bytes that method emits.
 * Empty strings and null messages count as unset and are skipped on write, while unrecognized tags
 * are kept in _unknownFields and written back out.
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
  /// manufacturing info
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed class ManufacturingInfo : pb::IMessage<ManufacturingInfo>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One shared parser for all callers; its factory builds a fresh empty instance for each parse,
    /// so parsed messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<ManufacturingInfo> _parser = new pb::MessageParser<ManufacturingInfo>(() => new ManufacturingInfo());
    /// <summary>
    /// Stays null until an unrecognized tag is read or merged in; holds those raw fields so a
    /// parse-then-write round trip keeps data this class does not model.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<ManufacturingInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 15 in the message list of the shared reflection descriptor; reflection and
      // ToString use this descriptor to find field names, so the index must point at this
      // message's entry.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member that returns the same static descriptor, so code holding only an
      // IMessage reaches it without knowing the concrete type.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ManufacturingInfo() {
    }

    /// <summary>
    /// Deep copy constructor: string fields share references because strings are immutable,
    /// optional messages are cloned only when present, and each repeated list is cloned so the
    /// copy's list can be changed without touching the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ManufacturingInfo(ManufacturingInfo other) : this() {
      systemSerialNumber_ = other.systemSerialNumber_;
      // Optional message fields may be null, so they are cloned only when present; a null source
      // gives a null copy.
      hubBoardInfo_ = other.hubBoardInfo_ != null ? other.hubBoardInfo_.Clone() : null;
      // Repeated fields are readonly and initialized at construction, so they are never null and
      // need no check here.
      ledIrBoardInfo_ = other.ledIrBoardInfo_.Clone();
      ledBlueBoardInfo_ = other.ledBlueBoardInfo_.Clone();
      cameraBoardInfo_ = other.cameraBoardInfo_.Clone();
      lenses_ = other.lenses_.Clone();
      hubSoftwareVersions_ = other.hubSoftwareVersions_ != null ? other.hubSoftwareVersions_.Clone() : null;
      cameraSoftwareVersions_ = other.cameraSoftwareVersions_ != null ? other.cameraSoftwareVersions_.Clone() : null;
      // UnknownFieldSet.Clone accepts a null set, so a source that never saw unknown fields yields
      // a copy without them too.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public ManufacturingInfo Clone() {
      // Goes through the copy constructor, so Clone and new ManufacturingInfo(x) give the same
      // deep copy.
      return new ManufacturingInfo(this);
    }

    /// <summary>Field number for the "system_serial_number" field.</summary>
    public const int SystemSerialNumberFieldNumber = 2;
    /// <summary>
    /// Starts as the empty string, never null; an empty value means unset, so it is skipped by
    /// InternalWriteTo, CalculateSize and GetHashCode.
    /// </summary>
    private string systemSerialNumber_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string SystemSerialNumber {
      get { return systemSerialNumber_; }
      set {
        // Null is rejected with ArgumentNullException; clear the field by assigning the empty
        // string instead.
        systemSerialNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "hub_board_info" field.</summary>
    public const int HubBoardInfoFieldNumber = 10;
    /// <summary>
    /// Null means absent; the setter accepts null to clear the field, and parsing or merging
    /// creates an instance on demand.
    /// </summary>
    private global::Torbenia.G3Ls.BoardInfo hubBoardInfo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.BoardInfo HubBoardInfo {
      get { return hubBoardInfo_; }
      set {
        hubBoardInfo_ = value;
      }
    }

    /// <summary>Field number for the "led_ir_board_info" field.</summary>
    public const int LedIrBoardInfoFieldNumber = 12;
    /// <summary>
    /// Codec for each list element: 98 is field 12 shifted left three bits with wire type 2
    /// (length-delimited), 12 &lt;&lt; 3 | 2 = 98, and the same tag is matched in
    /// InternalMergeFrom.
    /// </summary>
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.BoardInfo> _repeated_ledIrBoardInfo_codec
        = pb::FieldCodec.ForMessage(98, global::Torbenia.G3Ls.BoardInfo.Parser);
    /// <summary>
    /// Readonly with a getter only, so callers change the list's contents but never replace the
    /// list itself.
    /// </summary>
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.BoardInfo> ledIrBoardInfo_ = new pbc::RepeatedField<global::Torbenia.G3Ls.BoardInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Torbenia.G3Ls.BoardInfo> LedIrBoardInfo {
      get { return ledIrBoardInfo_; }
    }

    /// <summary>Field number for the "led_blue_board_info" field.</summary>
    public const int LedBlueBoardInfoFieldNumber = 14;
    /// <summary>
    /// Tag 114 is 14 &lt;&lt; 3 | 2, a length-delimited field 14.
    /// </summary>
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.BoardInfo> _repeated_ledBlueBoardInfo_codec
        = pb::FieldCodec.ForMessage(114, global::Torbenia.G3Ls.BoardInfo.Parser);
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.BoardInfo> ledBlueBoardInfo_ = new pbc::RepeatedField<global::Torbenia.G3Ls.BoardInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Torbenia.G3Ls.BoardInfo> LedBlueBoardInfo {
      get { return ledBlueBoardInfo_; }
    }

    /// <summary>Field number for the "camera_board_info" field.</summary>
    public const int CameraBoardInfoFieldNumber = 16;
    /// <summary>
    /// Tag 130 is 16 &lt;&lt; 3 | 2; being above 127, it takes two bytes as a varint on the wire.
    /// </summary>
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.CameraBoardInfo> _repeated_cameraBoardInfo_codec
        = pb::FieldCodec.ForMessage(130, global::Torbenia.G3Ls.CameraBoardInfo.Parser);
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.CameraBoardInfo> cameraBoardInfo_ = new pbc::RepeatedField<global::Torbenia.G3Ls.CameraBoardInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Torbenia.G3Ls.CameraBoardInfo> CameraBoardInfo {
      get { return cameraBoardInfo_; }
    }

    /// <summary>Field number for the "lenses" field.</summary>
    public const int LensesFieldNumber = 18;
    /// <summary>
    /// Tag 146 is 18 &lt;&lt; 3 | 2, also two bytes on the wire.
    /// </summary>
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.Lens> _repeated_lenses_codec
        = pb::FieldCodec.ForMessage(146, global::Torbenia.G3Ls.Lens.Parser);
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.Lens> lenses_ = new pbc::RepeatedField<global::Torbenia.G3Ls.Lens>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Torbenia.G3Ls.Lens> Lenses {
      get { return lenses_; }
    }

    /// <summary>Field number for the "hub_software_versions" field.</summary>
    public const int HubSoftwareVersionsFieldNumber = 20;
    /// <summary>
    /// Null means absent; written under field 20 only when set.
    /// </summary>
    private global::Torbenia.G3Ls.HubSoftwareVersions hubSoftwareVersions_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.HubSoftwareVersions HubSoftwareVersions {
      get { return hubSoftwareVersions_; }
      set {
        hubSoftwareVersions_ = value;
      }
    }

    /// <summary>Field number for the "camera_software_versions" field.</summary>
    public const int CameraSoftwareVersionsFieldNumber = 22;
    /// <summary>
    /// Null means absent; written under field 22 only when set.
    /// </summary>
    private global::Torbenia.G3Ls.CameraSoftwareVersions cameraSoftwareVersions_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Torbenia.G3Ls.CameraSoftwareVersions CameraSoftwareVersions {
      get { return cameraSoftwareVersions_; }
      set {
        cameraSoftwareVersions_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, and the typed Equals returns false for null.
      return Equals(other as ManufacturingInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(ManufacturingInfo other) {
      // Value equality over every field, in declaration order, with the first difference returning
      // false.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare by value with the operator, so two equal serials held in separate
      // instances still match.
      if (SystemSerialNumber != other.SystemSerialNumber) return false;
      // object.Equals treats two nulls as equal and one null as unequal; otherwise it calls
      // BoardInfo.Equals for a field-by-field comparison.
      if (!object.Equals(HubBoardInfo, other.HubBoardInfo)) return false;
      // RepeatedField.Equals compares counts and then elements in order, so the same boards in a
      // different order make the messages unequal.
      if(!ledIrBoardInfo_.Equals(other.ledIrBoardInfo_)) return false;
      if(!ledBlueBoardInfo_.Equals(other.ledBlueBoardInfo_)) return false;
      if(!cameraBoardInfo_.Equals(other.cameraBoardInfo_)) return false;
      if(!lenses_.Equals(other.lenses_)) return false;
      if (!object.Equals(HubSoftwareVersions, other.HubSoftwareVersions)) return false;
      if (!object.Equals(CameraSoftwareVersions, other.CameraSoftwareVersions)) return false;
      // Unknown fields take part too, so two messages that differ only in unrecognized data are
      // not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each set field, skipping empty strings and null
      // messages, so a message with no fields set hashes to 1.
      int hash = 1;
      if (SystemSerialNumber.Length != 0) hash ^= SystemSerialNumber.GetHashCode();
      if (hubBoardInfo_ != null) hash ^= HubBoardInfo.GetHashCode();
      // Repeated fields are always folded in, even when empty, because the list object always
      // exists.
      hash ^= ledIrBoardInfo_.GetHashCode();
      hash ^= ledBlueBoardInfo_.GetHashCode();
      hash ^= cameraBoardInfo_.GetHashCode();
      hash ^= lenses_.GetHashCode();
      if (hubSoftwareVersions_ != null) hash ^= HubSoftwareVersions.GetHashCode();
      if (cameraSoftwareVersions_ != null) hash ^= CameraSoftwareVersions.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Produces JSON text for logging and debugging, using the descriptor for field names.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage hands the stream to InternalWriteTo, so the field layout lives in that one
      // method.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields go out in ascending field-number order, and each is skipped when unset. For
      // example, a serial of "AB" writes tag byte 18 (2 << 3 | 2), a length byte 2 and the two
      // characters, four bytes in all.
      if (SystemSerialNumber.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SystemSerialNumber);
      }
      if (hubBoardInfo_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(HubBoardInfo);
      }
      // Each list writes one tagged, length-prefixed entry per element; an empty list writes
      // nothing.
      ledIrBoardInfo_.WriteTo(ref output, _repeated_ledIrBoardInfo_codec);
      ledBlueBoardInfo_.WriteTo(ref output, _repeated_ledBlueBoardInfo_codec);
      cameraBoardInfo_.WriteTo(ref output, _repeated_cameraBoardInfo_codec);
      lenses_.WriteTo(ref output, _repeated_lenses_codec);
      if (hubSoftwareVersions_ != null) {
        // Field 20 gives tag 20 << 3 | 2 = 162, and as a varint that is the low seven bits with
        // the continuation bit set (162) followed by 162 >> 7 = 1.
        output.WriteRawTag(162, 1);
        output.WriteMessage(HubSoftwareVersions);
      }
      if (cameraSoftwareVersions_ != null) {
        // Field 22 gives tag 178; as a varint it is 178 then 1.
        output.WriteRawTag(178, 1);
        output.WriteMessage(CameraSoftwareVersions);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones, in the order they were read.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must add up to exactly the bytes InternalWriteTo emits, because callers size buffers and
      // length prefixes from it. A serial of "AB" adds 1 for the tag plus ComputeStringSize's 3
      // (one length byte and two characters), giving 4.
      int size = 0;
      if (SystemSerialNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SystemSerialNumber);
      }
      if (hubBoardInfo_ != null) {
        // The 1 is the single tag byte 82; ComputeMessageSize counts the nested length prefix and
        // the nested body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HubBoardInfo);
      }
      // Each list's size includes the tag and length prefix of every element.
      size += ledIrBoardInfo_.CalculateSize(_repeated_ledIrBoardInfo_codec);
      size += ledBlueBoardInfo_.CalculateSize(_repeated_ledBlueBoardInfo_codec);
      size += cameraBoardInfo_.CalculateSize(_repeated_cameraBoardInfo_codec);
      size += lenses_.CalculateSize(_repeated_lenses_codec);
      if (hubSoftwareVersions_ != null) {
        // 2 because tags 162 and 178 each take two varint bytes, matching the WriteRawTag calls
        // with two arguments.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(HubSoftwareVersions);
      }
      if (cameraSoftwareVersions_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(CameraSoftwareVersions);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(ManufacturingInfo other) {
      // Merging from null does nothing.
      if (other == null) {
        return;
      }
      // Empty strings in the source never overwrite this message's values, because empty counts as
      // unset.
      if (other.SystemSerialNumber.Length != 0) {
        SystemSerialNumber = other.SystemSerialNumber;
      }
      // Optional messages are merged field by field into an existing instance rather than
      // replaced; one is created first only when this side is empty.
      if (other.hubBoardInfo_ != null) {
        if (hubBoardInfo_ == null) {
          HubBoardInfo = new global::Torbenia.G3Ls.BoardInfo();
        }
        HubBoardInfo.MergeFrom(other.HubBoardInfo);
      }
      // Repeated lists are appended to, not replaced, so merging the same source twice leaves each
      // entry in the list twice.
      ledIrBoardInfo_.Add(other.ledIrBoardInfo_);
      ledBlueBoardInfo_.Add(other.ledBlueBoardInfo_);
      cameraBoardInfo_.Add(other.cameraBoardInfo_);
      lenses_.Add(other.lenses_);
      if (other.hubSoftwareVersions_ != null) {
        if (hubSoftwareVersions_ == null) {
          HubSoftwareVersions = new global::Torbenia.G3Ls.HubSoftwareVersions();
        }
        HubSoftwareVersions.MergeFrom(other.HubSoftwareVersions);
      }
      if (other.cameraSoftwareVersions_ != null) {
        if (cameraSoftwareVersions_ == null) {
          CameraSoftwareVersions = new global::Torbenia.G3Ls.CameraSoftwareVersions();
        }
        CameraSoftwareVersions.MergeFrom(other.CameraSoftwareVersions);
      }
      // Combines both unknown-field sets; the result stays null only if both sides were null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage sets up a parse context and drives InternalMergeFrom, so parsing always
      // merges into the current contents rather than clearing them first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length-limited nested message,
      // which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not matched below, including a known field sent with an unexpected wire
            // type, is stored as an unknown field instead of failing.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 18: {
            // A repeated occurrence of this tag overwrites the earlier value, so the last one read
            // wins.
            SystemSerialNumber = input.ReadString();
            break;
          }
          case 82: {
            // A repeated occurrence of this tag merges into the existing instance instead of
            // starting a fresh one.
            if (hubBoardInfo_ == null) {
              HubBoardInfo = new global::Torbenia.G3Ls.BoardInfo();
            }
            input.ReadMessage(HubBoardInfo);
            break;
          }
          case 98: {
            // Each occurrence of the tag appends one parsed element, so the list keeps the order
            // of the input.
            ledIrBoardInfo_.AddEntriesFrom(ref input, _repeated_ledIrBoardInfo_codec);
            break;
          }
          case 114: {
            ledBlueBoardInfo_.AddEntriesFrom(ref input, _repeated_ledBlueBoardInfo_codec);
            break;
          }
          case 130: {
            cameraBoardInfo_.AddEntriesFrom(ref input, _repeated_cameraBoardInfo_codec);
            break;
          }
          case 146: {
            lenses_.AddEntriesFrom(ref input, _repeated_lenses_codec);
            break;
          }
          // The switch matches the decoded tag value 162, not the two raw bytes written by
          // InternalWriteTo.
          case 162: {
            if (hubSoftwareVersions_ == null) {
              HubSoftwareVersions = new global::Torbenia.G3Ls.HubSoftwareVersions();
            }
            input.ReadMessage(HubSoftwareVersions);
            break;
          }
          case 178: {
            if (cameraSoftwareVersions_ == null) {
              CameraSoftwareVersions = new global::Torbenia.G3Ls.CameraSoftwareVersions();
            }
            input.ReadMessage(CameraSoftwareVersions);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// BoardInfo is used for all of our electrical boards such as the hub board, camera boards and LED boards.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed class BoardInfo : pb::IMessage<BoardInfo>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One shared parser whose factory builds a fresh BoardInfo for each parse.
    /// </summary>
    private static readonly pb::MessageParser<BoardInfo> _parser = new pb::MessageParser<BoardInfo>(() => new BoardInfo());
    /// <summary>
    /// Null until an unrecognized tag is read or merged; written back after the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<BoardInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 16 in the shared descriptor's message list, used by reflection and ToString.
      get { return global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor.MessageTypes[16]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BoardInfo() {
    }

    /// <summary>
    /// Deep copy: the five strings are shared because they are immutable, and the Timestamp is
    /// cloned when present so the copy's date can change independently.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BoardInfo(BoardInfo other) : this() {
      name_ = other.name_;
      version_ = other.version_;
      eCOs_ = other.eCOs_;
      serialNumber_ = other.serialNumber_;
      manufacturedDate_ = other.manufacturedDate_ != null ? other.manufacturedDate_.Clone() : null;
      lotNumber_ = other.lotNumber_;
      // UnknownFieldSet.Clone accepts null, so a source with no unknown fields gives a copy with
      // none.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BoardInfo Clone() {
      return new BoardInfo(this);
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 2;
    /// <summary>
    /// Empty means unset: not written, not hashed, and not copied by MergeFrom.
    /// </summary>
    private string name_ = "";
    /// <summary>
    /// Name is the name of the board. This name is defined in firmware and unique for each
    /// type of board. For example the name for the IR LED board is "G3LIRB".
    /// 
    /// We use a 6 character unique name so we can identify the board from the serial number.
    /// This way if a user gets confused and connects the LED board to the camera board
    /// harness it will be immediately noticeable and easier to recognize than a serial number
    /// that changes for every board.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 4;
    /// <summary>
    /// Empty means unset; the setter rejects null.
    /// </summary>
    private string version_ = "";
    /// <summary>
    /// Version of board, e.g., ABAN1601.
    /// 
    /// This is the board part number assigned by the printed circuit board (PCB) manufacturer
    /// usually displayed as "iBxYs" where ixYs is a two character (letter, number) identification of 
    /// the manufacturer and s is a optional letter to indication the 
    /// schematic version. This unique identification allows us to trace back to a unique
    /// PCB design.
    /// 
    /// examples:
    ///   ABAN1601  - our own HUB schematics at version A printed by Advanced Brothers create
    /// from a schematic (SCH) file with version AN.
    ///
    ///
    ///   1501A1B  - A LED PCBA printed by Sunred version B with fixes to the schematics introduced in version A.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Version {
      get { return version_; }
      set {
        version_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ECOs" field.</summary>
    public const int ECOsFieldNumber = 6;
    /// <summary>
    /// Empty means unset; the setter rejects null.
    /// </summary>
    private string eCOs_ = "";
    /// <summary>
    /// ECOs are electronic configuration options. This field uses a serialization convention
    /// to encode the unique part number of an assembled and tested printed circuit board (PCBA). A
    /// PCBA has two parts, the version of board (Version) and the configuration of a
    /// a board (ECOs). It is convention that the letter 'B' begins an ECO code,
    /// a numerical code (e.g., 165) and letter 'G' designating the type of ECO
    /// in combination with a firmware value (10, 11). 
    /// 
    /// For example 'B165G11' means ECO 165, type G11 or the board fuser populated.
    /// 
    /// ECOs define the firmware behavior and compatibility between software and firmware.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string ECOs {
      get { return eCOs_; }
      set {
        eCOs_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "serial_number" field.</summary>
    public const int SerialNumberFieldNumber = 8;
    /// <summary>
    /// Empty means unset; the setter rejects null.
    /// </summary>
    private string serialNumber_ = "";
    /// <summary>
    /// Serial number of the board.
    /// 
    /// This is the real serial number of the board, not the possibly empty field EEPROM serial
    /// number.
    /// 
    /// Starting in 2017, the serial numbers are encoded with:
    /// 
    /// * 2 letters (a character type enum that fits in a single byte) 
    /// * 4 digits (BCD, two digits per byte)
    /// 
    ///   e.g., 
    ///   year: 0x17 == 2017
    ///   week of year: 0x42 = 42 == week 42
    /// * 3 digit serial number (BCD, 0-F)
    /// 
    /// resulting format;
    /// 
    /// 2 bytes letter sequence ID
    /// 2 bytes date code in BCD format
    /// 3 bytes serial number in BCD format (any digit)
    /// 
    /// AA 17 42 987
    /// 
    /// Previous version encoded "undated" boards:
    /// 
    /// Since the unit boards are not "dated" until after they have been sold, they are encoded with no
    /// characters for the date (the "$characters" in the serial number are "    ", and the date code
    /// characters in the EEPROM are null), 000-FFF.
    /// 
    /// Serial number encoding is 4 letter sequence: ASCII text (only the integer value of the character is stored 
    /// in the field EEPROM), 000-FFF (3 bytes).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string SerialNumber {
      get { return serialNumber_; }
      set {
        serialNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "manufactured_date" field.</summary>
    public const int ManufacturedDateFieldNumber = 16;
    /// <summary>
    /// Null means absent; written under field 16 only when set, and created on demand by parsing or
    /// merging.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp manufacturedDate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp ManufacturedDate {
      get { return manufacturedDate_; }
      set {
        manufacturedDate_ = value;
      }
    }

    /// <summary>Field number for the "lot_number" field.</summary>
    public const int LotNumberFieldNumber = 18;
    /// <summary>
    /// Empty means unset; written under field 18, whose tag takes two bytes.
    /// </summary>
    private string lotNumber_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string LotNumber {
      get { return lotNumber_; }
      set {
        lotNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BoardInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(BoardInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // All six fields and the unknown fields must match; the first difference returns false.
      if (Name != other.Name) return false;
      if (Version != other.Version) return false;
      if (ECOs != other.ECOs) return false;
      if (SerialNumber != other.SerialNumber) return false;
      // object.Equals handles null on either side and otherwise compares the two Timestamps by
      // value.
      if (!object.Equals(ManufacturedDate, other.ManufacturedDate)) return false;
      if (LotNumber != other.LotNumber) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // XOR of the hashes of the set fields, starting from 1; empty strings and a null date
      // contribute nothing, so an empty record hashes to 1.
      int hash = 1;
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (Version.Length != 0) hash ^= Version.GetHashCode();
      if (ECOs.Length != 0) hash ^= ECOs.GetHashCode();
      if (SerialNumber.Length != 0) hash ^= SerialNumber.GetHashCode();
      if (manufacturedDate_ != null) hash ^= ManufacturedDate.GetHashCode();
      if (LotNumber.Length != 0) hash ^= LotNumber.GetHashCode();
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
      // Tags 18, 34, 50 and 66 are fields 2, 4, 6 and 8 with wire type 2, each fitting in one
      // byte.
      if (Name.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Name);
      }
      if (Version.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Version);
      }
      if (ECOs.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(ECOs);
      }
      if (SerialNumber.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(SerialNumber);
      }
      if (manufacturedDate_ != null) {
        // Field 16 gives tag 130, which as a varint takes the two bytes 130 and 1.
        output.WriteRawTag(130, 1);
        output.WriteMessage(ManufacturedDate);
      }
      if (LotNumber.Length != 0) {
        // Field 18 gives tag 146, which as a varint takes the two bytes 146 and 1.
        output.WriteRawTag(146, 1);
        output.WriteString(LotNumber);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo byte for byte: 1 tag byte for each of the first four strings
      // and 2 for the date and the lot number.
      int size = 0;
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (Version.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Version);
      }
      if (ECOs.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ECOs);
      }
      if (SerialNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SerialNumber);
      }
      if (manufacturedDate_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ManufacturedDate);
      }
      if (LotNumber.Length != 0) {
        // 2 because tag 146 needs two varint bytes.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(LotNumber);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(BoardInfo other) {
      // Merging from null does nothing.
      if (other == null) {
        return;
      }
      // Only non-empty source strings overwrite this message's values, so merging a partly filled
      // record keeps the fields it leaves empty.
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.Version.Length != 0) {
        Version = other.Version;
      }
      if (other.ECOs.Length != 0) {
        ECOs = other.ECOs;
      }
      if (other.SerialNumber.Length != 0) {
        SerialNumber = other.SerialNumber;
      }
      // The date is merged into an existing Timestamp rather than replaced; one is created first
      // only when this side has none.
      if (other.manufacturedDate_ != null) {
        if (manufacturedDate_ == null) {
          ManufacturedDate = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        ManufacturedDate.MergeFrom(other.ManufacturedDate);
      }
      if (other.LotNumber.Length != 0) {
        LotNumber = other.LotNumber;
      }
      // Combines both unknown-field sets; the result is null only when both sides are null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Merges parsed data into the current contents; fields the input lacks keep their values.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag returns 0, meaning the input or the enclosing nested message has
      // ended.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unmatched tags are stored as unknown fields so they survive re-serialization.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 18: {
            // If a string tag repeats, the last value read wins.
            Name = input.ReadString();
            break;
          }
          case 34: {
            Version = input.ReadString();
            break;
          }
          case 50: {
            ECOs = input.ReadString();
            break;
          }
          case 66: {
            SerialNumber = input.ReadString();
            break;
          }
          case 130: {
            // If tag 130 repeats, the later data merges into the same Timestamp.
            if (manufacturedDate_ == null) {
              ManufacturedDate = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(ManufacturedDate);
            break;
          }
          case 146: {
            LotNumber = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
