/*
 * Holds one report as a Google.Protobuf message: serial and identifier strings, start and end
 * timestamps, several nested messages, a string-keyed map of test results, a list of file
 * artifacts, a pass flag and a percentage score. Callers read a report through Parser, which
 * creates an empty instance and fills it tag by tag in InternalMergeFrom; WriteTo and
 * CalculateSize walk the same fields in the same order and skip the same default values. Unread
 * tags are stored in _unknownFields and written back out, so a parse and rewrite keeps data this
 * class has no property for. Clone and MergeFrom give copying and field-wise combining on top of
 * that.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torbenia.G3Ls.Eol {

  #region Messages
  public sealed class HubReport : pb::IMessage<HubReport>, pb::IBufferMessage {
    /// <summary>
    /// One shared parser for all reads; its factory gives each parse a fresh, all-default HubReport
    /// that the input stream then fills.
    /// </summary>
    private static readonly pb::MessageParser<HubReport> _parser = new pb::MessageParser<HubReport>(() => new HubReport());
    /// <summary>
    /// Stays null until a tag with no matching case is read; Equals, GetHashCode, size and write
    /// paths all handle the null case.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<HubReport> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Looks up the descriptor by position, so this message must stay the first message type in
      // the reflection descriptor it comes from.
      get { return global::Torbenia.G3Ls.Eol.TorbeniaG3LsEolReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public HubReport() {
    }

    /// <summary>
    /// Makes a deep copy: nested messages and both collections are cloned, while strings are shared
    /// because they are immutable. A null nested message stays null in the copy and is not replaced
    /// by an empty one.
    /// </summary>
    public HubReport(HubReport other) : this() {
      g3LsHubSerial_ = other.g3LsHubSerial_;
      timestamp_ = other.timestamp_ != null ? other.timestamp_.Clone() : null;
      timestampEnd_ = other.timestampEnd_ != null ? other.timestampEnd_.Clone() : null;
      operatorNameId_ = other.operatorNameId_;
      eolMachineId_ = other.eolMachineId_;
      eolSoftwareVersion_ = other.eolSoftwareVersion_;
      eolRecipeName_ = other.eolRecipeName_;
      siemensUadc_ = other.siemensUadc_ != null ? other.siemensUadc_.Clone() : null;
      assemblySerial_ = other.assemblySerial_;
      hubMfgInfo_ = other.hubMfgInfo_ != null ? other.hubMfgInfo_.Clone() : null;
      testResults_ = other.testResults_.Clone();
      testArtifacts_ = other.testArtifacts_.Clone();
      eolEquipment_ = other.eolEquipment_ != null ? other.eolEquipment_.Clone() : null;
      allTestsPass_ = other.allTestsPass_;
      allTestsScorePercent_ = other.allTestsScorePercent_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public HubReport Clone() {
      return new HubReport(this);
    }

    /// <summary>Field number for the "g3ls_hub_serial" field.</summary>
    public const int G3LsHubSerialFieldNumber = 2;
    /// <summary>
    /// Strings start as "" rather than null, and the setter below rejects null, so the Length
    /// checks elsewhere in this class never meet a null string.
    /// </summary>
    private string g3LsHubSerial_ = "";
    public string G3LsHubSerial {
      get { return g3LsHubSerial_; }
      set {
        // A null value throws here, so the field can be cleared only by setting "".
        g3LsHubSerial_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "timestamp" field.</summary>
    public const int TimestampFieldNumber = 4;
    /// <summary>
    /// Message-typed fields use null to mean absent, and only a non-null value is written to the
    /// wire. An empty Timestamp is therefore still sent, but a null one is not.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp timestamp_;
    public global::Google.Protobuf.WellKnownTypes.Timestamp Timestamp {
      get { return timestamp_; }
      set {
        timestamp_ = value;
      }
    }

    /// <summary>Field number for the "timestamp_end" field.</summary>
    public const int TimestampEndFieldNumber = 6;
    private global::Google.Protobuf.WellKnownTypes.Timestamp timestampEnd_;
    public global::Google.Protobuf.WellKnownTypes.Timestamp TimestampEnd {
      get { return timestampEnd_; }
      set {
        timestampEnd_ = value;
      }
    }

    /// <summary>Field number for the "operator_name_id" field.</summary>
    public const int OperatorNameIdFieldNumber = 8;
    private string operatorNameId_ = "";
    public string OperatorNameId {
      get { return operatorNameId_; }
      set {
        operatorNameId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "eol_machine_id" field.</summary>
    public const int EolMachineIdFieldNumber = 10;
    private string eolMachineId_ = "";
    public string EolMachineId {
      get { return eolMachineId_; }
      set {
        eolMachineId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "eol_software_version" field.</summary>
    public const int EolSoftwareVersionFieldNumber = 12;
    private string eolSoftwareVersion_ = "";
    public string EolSoftwareVersion {
      get { return eolSoftwareVersion_; }
      set {
        eolSoftwareVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "eol_recipe_name" field.</summary>
    public const int EolRecipeNameFieldNumber = 14;
    private string eolRecipeName_ = "";
    public string EolRecipeName {
      get { return eolRecipeName_; }
      set {
        eolRecipeName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "siemens_uadc" field.</summary>
    public const int SiemensUadcFieldNumber = 16;
    private global::Torbenia.G3Ls.Eol.SiemensUadc siemensUadc_;
    public global::Torbenia.G3Ls.Eol.SiemensUadc SiemensUadc {
      get { return siemensUadc_; }
      set {
        siemensUadc_ = value;
      }
    }

    /// <summary>Field number for the "assembly_serial" field.</summary>
    public const int AssemblySerialFieldNumber = 18;
    private string assemblySerial_ = "";
    public string AssemblySerial {
      get { return assemblySerial_; }
      set {
        assemblySerial_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "hub_mfg_info" field.</summary>
    public const int HubMfgInfoFieldNumber = 20;
    private global::Torbenia.G3Ls.ManufacturingInfo hubMfgInfo_;
    public global::Torbenia.G3Ls.ManufacturingInfo HubMfgInfo {
      get { return hubMfgInfo_; }
      set {
        hubMfgInfo_ = value;
      }
    }

    /// <summary>Field number for the "test_results" field.</summary>
    public const int TestResultsFieldNumber = 40;
    /// <summary>
    /// Each map entry is sent as a small nested message with tag 322, which is field 40 shifted
    /// left by 3 bits and combined with wire type 2. Inside the entry, the key uses tag 10 (field
    /// 1, string) and the value uses tag 18 (field 2, message).
    /// </summary>
    private static readonly pbc::MapField<string, global::Torbenia.G3Ls.Eol.EolTestResult>.Codec _map_testResults_codec
        = new pbc::MapField<string, global::Torbenia.G3Ls.Eol.EolTestResult>.Codec(pb::FieldCodec.ForString(10, ""), pb::FieldCodec.ForMessage(18, global::Torbenia.G3Ls.Eol.EolTestResult.Parser), 322);
    /// <summary>
    /// Readonly and exposed only through a getter, so callers change the contents but never replace
    /// the map; merging and parsing add entries to this same instance.
    /// </summary>
    private readonly pbc::MapField<string, global::Torbenia.G3Ls.Eol.EolTestResult> testResults_ = new pbc::MapField<string, global::Torbenia.G3Ls.Eol.EolTestResult>();
    public pbc::MapField<string, global::Torbenia.G3Ls.Eol.EolTestResult> TestResults {
      get { return testResults_; }
    }

    /// <summary>Field number for the "test_artifacts" field.</summary>
    public const int TestArtifactsFieldNumber = 42;
    private static readonly pb::FieldCodec<global::Torbenia.G3Ls.Eol.FileUri> _repeated_testArtifacts_codec
        = pb::FieldCodec.ForMessage(338, global::Torbenia.G3Ls.Eol.FileUri.Parser);
    private readonly pbc::RepeatedField<global::Torbenia.G3Ls.Eol.FileUri> testArtifacts_ = new pbc::RepeatedField<global::Torbenia.G3Ls.Eol.FileUri>();
    public pbc::RepeatedField<global::Torbenia.G3Ls.Eol.FileUri> TestArtifacts {
      get { return testArtifacts_; }
    }

    /// <summary>Field number for the "eol_equipment" field.</summary>
    public const int EolEquipmentFieldNumber = 52;
    private global::Torbenia.G3Ls.Eol.EolEquipment eolEquipment_;
    public global::Torbenia.G3Ls.Eol.EolEquipment EolEquipment {
      get { return eolEquipment_; }
      set {
        eolEquipment_ = value;
      }
    }

    /// <summary>Field number for the "all_tests_pass" field.</summary>
    public const int AllTestsPassFieldNumber = 70;
    private bool allTestsPass_;
    public bool AllTestsPass {
      get { return allTestsPass_; }
      set {
        allTestsPass_ = value;
      }
    }

    /// <summary>Field number for the "all_tests_score_percent" field.</summary>
    public const int AllTestsScorePercentFieldNumber = 80;
    private float allTestsScorePercent_;
    public float AllTestsScorePercent {
      get { return allTestsScorePercent_; }
      set {
        allTestsScorePercent_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as HubReport);
    }

    /// <summary>
    /// Compares fields in declaration order and stops at the first difference. Nested messages go
    /// through object.Equals, so two nulls count as equal, but a null and an empty message do not.
    /// </summary>
    public bool Equals(HubReport other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (G3LsHubSerial != other.G3LsHubSerial) return false;
      if (!object.Equals(Timestamp, other.Timestamp)) return false;
      if (!object.Equals(TimestampEnd, other.TimestampEnd)) return false;
      if (OperatorNameId != other.OperatorNameId) return false;
      if (EolMachineId != other.EolMachineId) return false;
      if (EolSoftwareVersion != other.EolSoftwareVersion) return false;
      if (EolRecipeName != other.EolRecipeName) return false;
      if (!object.Equals(SiemensUadc, other.SiemensUadc)) return false;
      if (AssemblySerial != other.AssemblySerial) return false;
      if (!object.Equals(HubMfgInfo, other.HubMfgInfo)) return false;
      if (!TestResults.Equals(other.TestResults)) return false;
      if(!testArtifacts_.Equals(other.testArtifacts_)) return false;
      if (!object.Equals(EolEquipment, other.EolEquipment)) return false;
      if (AllTestsPass != other.AllTestsPass) return false;
      // The float is compared by its bits, not with ==. Two NaN values with identical bits count
      // as equal, and 0.0 and -0.0 count as different.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AllTestsScorePercent, other.AllTestsScorePercent)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      // Starts at 1 and XORs in only the fields that differ from their default. A report with
      // every field at its default, empty collections and no unknown fields keeps the same hash no
      // matter how it was built.
      int hash = 1;
      if (G3LsHubSerial.Length != 0) hash ^= G3LsHubSerial.GetHashCode();
      if (timestamp_ != null) hash ^= Timestamp.GetHashCode();
      if (timestampEnd_ != null) hash ^= TimestampEnd.GetHashCode();
      if (OperatorNameId.Length != 0) hash ^= OperatorNameId.GetHashCode();
      if (EolMachineId.Length != 0) hash ^= EolMachineId.GetHashCode();
      if (EolSoftwareVersion.Length != 0) hash ^= EolSoftwareVersion.GetHashCode();
      if (EolRecipeName.Length != 0) hash ^= EolRecipeName.GetHashCode();
      if (siemensUadc_ != null) hash ^= SiemensUadc.GetHashCode();
      if (AssemblySerial.Length != 0) hash ^= AssemblySerial.GetHashCode();
      if (hubMfgInfo_ != null) hash ^= HubMfgInfo.GetHashCode();
      hash ^= TestResults.GetHashCode();
      hash ^= testArtifacts_.GetHashCode();
      if (eolEquipment_ != null) hash ^= EolEquipment.GetHashCode();
      if (AllTestsPass != false) hash ^= AllTestsPass.GetHashCode();
      if (AllTestsScorePercent != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AllTestsScorePercent);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      // Returns the diagnostic JSON form, which is meant for logging rather than for reading back
      // in.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      // Sends the stream through the buffer-based path, which ends up in InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Writes fields in ascending field-number order and skips any field at its default value.
      // The tag bytes are the varint of (field number << 3) | wire type; for example, field 2 as a
      // string gives 2<<3|2 = 18, one byte.
      if (G3LsHubSerial.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(G3LsHubSerial);
      }
      if (timestamp_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Timestamp);
      }
      if (timestampEnd_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(TimestampEnd);
      }
      if (OperatorNameId.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(OperatorNameId);
      }
      if (EolMachineId.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(EolMachineId);
      }
      if (EolSoftwareVersion.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(EolSoftwareVersion);
      }
      if (EolRecipeName.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(EolRecipeName);
      }
      if (siemensUadc_ != null) {
        // Field 16 gives tag 16<<3|2 = 130. That does not fit in seven bits, so it is written as
        // the two varint bytes 130, 1; fields 18 and 20 likewise become 146, 1 and 162, 1.
        output.WriteRawTag(130, 1);
        output.WriteMessage(SiemensUadc);
      }
      if (AssemblySerial.Length != 0) {
        output.WriteRawTag(146, 1);
        output.WriteString(AssemblySerial);
      }
      if (hubMfgInfo_ != null) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(HubMfgInfo);
      }
      // Both collections write nothing when empty, so they need no guard here.
      testResults_.WriteTo(ref output, _map_testResults_codec);
      testArtifacts_.WriteTo(ref output, _repeated_testArtifacts_codec);
      if (eolEquipment_ != null) {
        // Field 52 as a message gives 52<<3|2 = 418, written as the varint bytes 162, 3.
        output.WriteRawTag(162, 3);
        output.WriteMessage(EolEquipment);
      }
      if (AllTestsPass != false) {
        // Field 70 as a varint gives 70<<3|0 = 560, written as bytes 176, 4, followed by a single
        // byte for the bool.
        output.WriteRawTag(176, 4);
        output.WriteBool(AllTestsPass);
      }
      if (AllTestsScorePercent != 0F) {
        // Field 80 with wire type 5 (fixed 32-bit) gives 80<<3|5 = 645, written as bytes 133, 5,
        // followed by the four raw bytes of the float.
        output.WriteRawTag(133, 5);
        output.WriteFloat(AllTestsScorePercent);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    public int CalculateSize() {
      // Has to match InternalWriteTo field for field; a field counted here but not written, or the
      // reverse, gives wrong length prefixes wherever this report is nested inside another
      // message. The leading 1 or 2 in each term is the tag's byte length: fields up to 15 need
      // one byte, and fields 16 and up need two.
      int size = 0;
      if (G3LsHubSerial.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(G3LsHubSerial);
      }
      if (timestamp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Timestamp);
      }
      if (timestampEnd_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TimestampEnd);
      }
      if (OperatorNameId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OperatorNameId);
      }
      if (EolMachineId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EolMachineId);
      }
      if (EolSoftwareVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EolSoftwareVersion);
      }
      if (EolRecipeName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EolRecipeName);
      }
      if (siemensUadc_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SiemensUadc);
      }
      if (AssemblySerial.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(AssemblySerial);
      }
      if (hubMfgInfo_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(HubMfgInfo);
      }
      size += testResults_.CalculateSize(_map_testResults_codec);
      size += testArtifacts_.CalculateSize(_repeated_testArtifacts_codec);
      if (eolEquipment_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(EolEquipment);
      }
      if (AllTestsPass != false) {
        // Two tag bytes for field 70 plus one byte for the bool value.
        size += 2 + 1;
      }
      if (AllTestsScorePercent != 0F) {
        // Adds up to six bytes: the two tag bytes for field 80 plus four for the fixed 32-bit
        // float.
        size += 1 + 4 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Does nothing when other is null. Strings and scalars are copied over only when other's value
    /// differs from the default, so an empty string or false in other never clears a value already
    /// set here.
    /// </summary>
    public void MergeFrom(HubReport other) {
      if (other == null) {
        return;
      }
      if (other.G3LsHubSerial.Length != 0) {
        G3LsHubSerial = other.G3LsHubSerial;
      }
      if (other.timestamp_ != null) {
        // Creates an empty instance before merging so that other's nested message is merged field
        // by field into a message this report owns, instead of the two reports sharing one
        // reference.
        if (timestamp_ == null) {
          Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Timestamp.MergeFrom(other.Timestamp);
      }
      if (other.timestampEnd_ != null) {
        if (timestampEnd_ == null) {
          TimestampEnd = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        TimestampEnd.MergeFrom(other.TimestampEnd);
      }
      if (other.OperatorNameId.Length != 0) {
        OperatorNameId = other.OperatorNameId;
      }
      if (other.EolMachineId.Length != 0) {
        EolMachineId = other.EolMachineId;
      }
      if (other.EolSoftwareVersion.Length != 0) {
        EolSoftwareVersion = other.EolSoftwareVersion;
      }
      if (other.EolRecipeName.Length != 0) {
        EolRecipeName = other.EolRecipeName;
      }
      if (other.siemensUadc_ != null) {
        if (siemensUadc_ == null) {
          SiemensUadc = new global::Torbenia.G3Ls.Eol.SiemensUadc();
        }
        SiemensUadc.MergeFrom(other.SiemensUadc);
      }
      if (other.AssemblySerial.Length != 0) {
        AssemblySerial = other.AssemblySerial;
      }
      if (other.hubMfgInfo_ != null) {
        if (hubMfgInfo_ == null) {
          HubMfgInfo = new global::Torbenia.G3Ls.ManufacturingInfo();
        }
        HubMfgInfo.MergeFrom(other.HubMfgInfo);
      }
      // Entries from other's map are added to this map, and other's artifacts are appended after
      // the ones already here.
      testResults_.Add(other.testResults_);
      testArtifacts_.Add(other.testArtifacts_);
      if (other.eolEquipment_ != null) {
        if (eolEquipment_ == null) {
          EolEquipment = new global::Torbenia.G3Ls.Eol.EolEquipment();
        }
        EolEquipment.MergeFrom(other.EolEquipment);
      }
      if (other.AllTestsPass != false) {
        AllTestsPass = other.AllTestsPass;
      }
      if (other.AllTestsScorePercent != 0F) {
        AllTestsScorePercent = other.AllTestsScorePercent;
      }
      // Combines both sets of unknown fields; this still works when either side, or both, is null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. Each case label is the
      // full tag value, so the two bytes 130, 1 read back as 130 and match field 16.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag with no case here, including a known field number sent with an unexpected
            // wire type, is kept in _unknownFields instead of being rejected.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 18: {
            // If a string field appears more than once in the input, the last value read wins.
            G3LsHubSerial = input.ReadString();
            break;
          }
          case 34: {
            // A nested message that appears more than once in the input is merged into the same
            // instance, which is created only when the first occurrence is read.
            if (timestamp_ == null) {
              Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Timestamp);
            break;
          }
          case 50: {
            if (timestampEnd_ == null) {
              TimestampEnd = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(TimestampEnd);
            break;
          }
          case 66: {
            OperatorNameId = input.ReadString();
            break;
          }
          case 82: {
            EolMachineId = input.ReadString();
            break;
          }
          case 98: {
            EolSoftwareVersion = input.ReadString();
            break;
          }
          case 114: {
            EolRecipeName = input.ReadString();
            break;
          }
          case 130: {
            if (siemensUadc_ == null) {
              SiemensUadc = new global::Torbenia.G3Ls.Eol.SiemensUadc();
            }
            input.ReadMessage(SiemensUadc);
            break;
          }
          case 146: {
            AssemblySerial = input.ReadString();
            break;
          }
          case 162: {
            if (hubMfgInfo_ == null) {
              HubMfgInfo = new global::Torbenia.G3Ls.ManufacturingInfo();
            }
            input.ReadMessage(HubMfgInfo);
            break;
          }
          case 322: {
            // Each tag 322 carries exactly one key/value entry, so a map with N entries shows up
            // as N separate records in the input.
            testResults_.AddEntriesFrom(ref input, _map_testResults_codec);
            break;
          }
          case 338: {
            // Reads one artifact per tag 338 and appends it, so the artifacts keep the order in
            // which they appear in the input.
            testArtifacts_.AddEntriesFrom(ref input, _repeated_testArtifacts_codec);
            break;
          }
          case 418: {
            if (eolEquipment_ == null) {
              EolEquipment = new global::Torbenia.G3Ls.Eol.EolEquipment();
            }
            input.ReadMessage(EolEquipment);
            break;
          }
          case 560: {
            // Tag 560 is field 70 with wire type 0; ReadBool treats any nonzero varint as true.
            AllTestsPass = input.ReadBool();
            break;
          }
          case 645: {
            // Tag 645 is field 80 as a fixed 32-bit value, matching the four bytes that
            // InternalWriteTo writes for the score.
            AllTestsScorePercent = input.ReadFloat();
            break;
          }
        }
      }
    }

  }
  #endregion

}
