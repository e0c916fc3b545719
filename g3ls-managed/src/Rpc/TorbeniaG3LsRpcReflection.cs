#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Torbenia.G3Ls.Rpc {
  /// <summary>
  /// Static, so it has no instances, and its type initializer is the only code that sets its state.
  /// </summary>
  public static class TorbeniaG3LsRpcReflection {
    #region Descriptor
    /// <summary>
    /// Assigned exactly once, in the static constructor. The runtime finishes that constructor
    /// before any static member of the class can be used, so readers never see null unless
    /// construction threw.
    /// </summary>
    private static Google.Protobuf.Reflection.FileDescriptor descriptor;
    public static Google.Protobuf.Reflection.FileDescriptor Descriptor {
      // Returns the same instance on every call. No locking is needed because the runtime
      // serializes type initialization across threads and the field is never reassigned.
      get { return descriptor; }
    }
    /// <summary>
    /// If decoding or building throws here, the runtime wraps the error in a
    /// TypeInitializationException. That same exception is rethrown on every later use of the class
    /// for the life of the process, so a corrupt string or a mismatched dependency makes the type
    /// unusable rather than partly built.
    /// </summary>
    static TorbeniaG3LsRpcReflection() {
      // FromGeneratedCode parses the decoded bytes and links them against the dependency array.
      // The array entries must correspond to the imports named inside the serialized bytes, and
      // the runtime rejects a list that does not match them. The adjacent string literals are
      // constants, so the compiler joins them into one literal and decoding runs once, at
      // initialization. Changing any character changes the decoded bytes and can make parsing fail
      // at startup. Passing null for all three GeneratedClrTypeInfo arguments ties no CLR enums,
      // extensions or nested message types to this descriptor. It therefore carries schema
      // metadata only, and no classes are registered against it for reflection-based message
      // handling.
      descriptor = Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(
          System.Convert.FromBase64String(
              "ChJmc2dfZzNsc19ycGMucHJvdG8SDGZzZy5nM2xzLnJwYxofZ29vZ2xlL3By" +
              "b3RvYnVmL3RpbWVzdGFtcC5wcm90bxobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5" +
              "LnByb3RvGhNmc2dfZzNsc19jb3JlLnByb3RvMv0eCgtHM2xzU2VydmljZRI/" +
              "CgdHZXRUaW1lEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GhouZ29vZ2xlLnBy" +
              "b3RvYnVmLlRpbWVzdGFtcCIAEj8KB1NldFRpbWUSGi5nb29nbGUucHJvdG9i" +
              "dWYuVGltZXN0YW1wGhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5IgASbQoWR2V0" +
              "U3lzdGVtQ29uZmlndXJhdGlvbhInLmZzZy5nM2xzLkdldFN5c3RlbUNvbmZp" +
              "Z3VyYXRpb25SZXF1ZXN0GiguZnNnLmczbHMuR2V0U3lzdGVtQ29uZmlndXJh" +
              "dGlvblJlc3BvbnNlIgASbQoWU2V0U3lzdGVtQ29uZmlndXJhdGlvbhInLmZz" +
              "Zy5nM2xzLlNldFN5c3RlbUNvbmZpZ3VyYXRpb25SZXF1ZXN0GiguZnNnLmcz" +
              "bHMuU2V0U3lzdGVtQ29uZmlndXJhdGlvblJlc3BvbnNlIgASZwoUR2V0TWFu" +
              "dWZhY3R1cmluZ0luZm8SJS5mc2cuZzNscy5HZXRNYW51ZmFjdHVyaW5nSW5m" +
              "b1JlcXVlc3QaJi5mc2cuZzNscy5HZXRNYW51ZmFjdHVyaW5nSW5mb1Jlc3Bv" +
              "bnNlIgASZwoUU2V0TWFudWZhY3R1cmluZ0luZm8SJS5mc2cuZzNscy5TZXRN" +
              "YW51ZmFjdHVyaW5nSW5mb1JlcXVlc3QaJi5mc2cuZzNscy5TZXRNYW51ZmFj" +
              "dHVyaW5nSW5mb1Jlc3BvbnNlIgASUgoNQ2xpZW50Q29ubmVjdBIeLmZzZy5n" +
              "M2xzLkNsaWVudENvbm5lY3RSZXF1ZXN0Gh8uZnNnLmczbHMuQ2xpZW50Q29u" +
              "bmVjdFJlc3BvbnNlIgASWwoQQ2xpZW50RGlzY29ubmVjdBIhLmZzZy5nM2xz" +
              "LkNsaWVudERpc2Nvbm5lY3RSZXF1ZXN0GiIuZnNnLmczbHMuQ2xpZW50RGlz" +
              "Y29ubmVjdFJlc3BvbnNlIgASPwoNR2V0U2hvdFN0cmVhbRIWLmdvb2dsZS5w" +
              "cm90b2J1Zi5FbXB0eRoSLmZzZy5nM2xzLkczbHNTaG90IgAwARJmChNHZXRQ" +
              "bGFuZUV2ZW50U3RyZWFtEiQuZnNnLmczbHMuR2V0UGxhbmVFdmVudFN0cmVh" +
              "bVJlcXVlc3QaJS5mc2cuZzNscy5HZXRQbGFuZUV2ZW50U3RyZWFtUmVzcG9u" +
              "c2UiADABEl0KEEdldFNob3RMb2dTdHJlYW0SIS5mc2cuZzNscy5HZXRTaG90" +
              "TG9nU3RyZWFtUmVxdWVzdBoiLmZzZy5nM2xzLkdldFNob3RMb2dTdHJlYW1S" +
              "ZXNwb25zZSIAMAESeAoZR2V0Q29tYmluZWRTaG90RGF0YVN0cmVhbRIqLmZz" +
              "Zy5nM2xzLkdldENvbWJpbmVkU2hvdERhdGFTdHJlYW1SZXF1ZXN0GisuZnNn" +
              "LmczbHMuR2V0Q29tYmluZWRTaG90RGF0YVN0cmVhbVJlc3BvbnNlIgAwARJB" +
              "Cg5HZXRHM2xzUmF3RGF0YRIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoVLmZz" +
              "Zy5nM2xzLkczbHNSYXdEYXRhIgASZAoTU3RhcnRSaW5nQnVmZmVyRHVtcBIk" +
              "LmZzZy5nM2xzLlN0YXJ0UmluZ0J1ZmZlckR1bXBSZXF1ZXN0GiUuZnNnLmcz" +
              "bHMuU3RhcnRSaW5nQnVmZmVyRHVtcFJlc3BvbnNlIgASYQoSU3RvcFJpbmdC" +
              "dWZmZXJEdW1wEiMuZnNnLmczbHMuU3RvcFJpbmdCdWZmZXJEdW1wUmVxdWVz" +
              "dBokLmZzZy5nM2xzLlN0b3BSaW5nQnVmZmVyRHVtcFJlc3BvbnNlIgASTAoL" +
              "R2V0QmFzZWxpbmUSHC5mc2cuZzNscy5HZXRCYXNlbGluZVJlcXVlc3QaHS5m" +
              "c2cuZzNscy5HZXRCYXNlbGluZVJlc3BvbnNlIgASTAoLU2V0QmFzZWxpbmUS" +
              "HC5mc2cuZzNscy5TZXRCYXNlbGluZVJlcXVlc3QaHS5mc2cuZzNscy5TZXRC" +
              "YXNlbGluZVJlc3BvbnNlIgASbQoWR2V0Q2FtZXJhQ29uZmlndXJhdGlvbhIn" +
              "LmZzZy5nM2xzLkdldENhbWVyYUNvbmZpZ3VyYXRpb25SZXF1ZXN0GiguZnNn" +
              "LmczbHMuR2V0Q2FtZXJhQ29uZmlndXJhdGlvblJlc3BvbnNlIgASbQoWU2V0" +
              "Q2FtZXJhQ29uZmlndXJhdGlvbhInLmZzZy5nM2xzLlNldENhbWVyYUNvbmZp" +
              "Z3VyYXRpb25SZXF1ZXN0GiguZnNnLmczbHMuU2V0Q2FtZXJhQ29uZmlndXJh" +
              "dGlvblJlc3BvbnNlIgASYQoSR2V0Q2FtZXJhQm9hcmRJbmZvEiMuZnNnLmcz" +
              "bHMuR2V0Q2FtZXJhQm9hcmRJbmZvUmVxdWVzdBokLmZzZy5nM2xzLkdldENh" +
              "bWVyYUJvYXJkSW5mb1Jlc3BvbnNlIgASWAoPR2V0VHJhY2tpbmdNb2RlEiAu" +
              "ZnNnLmczbHMuR2V0VHJhY2tpbmdNb2RlUmVxdWVzdBohLmZzZy5nM2xzLkdl" +
              "dFRyYWNraW5nTW9kZVJlc3BvbnNlIgASWAoPU2V0VHJhY2tpbmdNb2RlEiAu" +
              "ZnNnLmczbHMuU2V0VHJhY2tpbmdNb2RlUmVxdWVzdBohLmZzZy5nM2xzLlNl" +
              "dFRyYWNraW5nTW9kZVJlc3BvbnNlIgASaQoUR2V0Q2FtZXJhRXZlbnRTdHJl" +
              "YW0SJS5mc2cuZzNscy5HZXRDYW1lcmFFdmVudFN0cmVhbVJlcXVlc3QaJi5m" +
              "c2cuZzNscy5HZXRDYW1lcmFFdmVudFN0cmVhbVJlc3BvbnNlIgAwARJyChdH" +
              "ZXRIdWJTeXN0ZW1TdGF0ZVN0cmVhbRIoLmZzZy5nM2xzLkdldEh1YlN5c3Rl" +
              "bVN0YXRlU3RyZWFtUmVxdWVzdBopLmZzZy5nM2xzLkdldEh1YlN5c3RlbVN0" +
              "YXRlU3RyZWFtUmVzcG9uc2UiADABEm8KFkdldFRyYWNraW5nU3RhdGVTdHJl" +
              "YW0SJy5mc2cuZzNscy5HZXRUcmFja2luZ1N0YXRlU3RyZWFtUmVxdWVzdBoo" +
              "LmZzZy5nM2xzLkdldFRyYWNraW5nU3RhdGVTdHJlYW1SZXNwb25zZSIAMAES" +
              "cwoYR2V0Q3VycmVudEh1YlN5c3RlbVN0YXRlEikuZnNnLmczbHMuR2V0Q3Vy" +
              "cmVudEh1YlN5c3RlbVN0YXRlUmVxdWVzdBoqLmZzZy5nM2xzLkdldEN1cnJl" +
              "bnRIdWJTeXN0ZW1TdGF0ZVJlc3BvbnNlIgASZwoUU2V0U3lzdGVtQ2FsaWJy" +
              "YXRpb24SJS5mc2cuZzNscy5TZXRTeXN0ZW1DYWxpYnJhdGlvblJlcXVlc3Qa" +
              "Ji5mc2cuZzNscy5TZXRTeXN0ZW1DYWxpYnJhdGlvblJlc3BvbnNlIgASZwoU" +
              "R2V0U3lzdGVtQ2FsaWJyYXRpb24SJS5mc2cuZzNscy5HZXRTeXN0ZW1DYWxp" +
              "YnJhdGlvblJlcXVlc3QaJi5mc2cuZzNscy5HZXRTeXN0ZW1DYWxpYnJhdGlv" +
              "blJlc3BvbnNlIgASUgoNR2V0QWN0aXZlQ2x1YhIeLmZzZy5nM2xzLkdldEFj" +
              "dGl2ZUNsdWJSZXF1ZXN0Gh8uZnNnLmczbHMuR2V0QWN0aXZlQ2x1YlJlc3Bv" +
              "bnNlIgASUgoNU2V0QWN0aXZlQ2x1YhIeLmZzZy5nM2xzLlNldEFjdGl2ZUNs" +
              "dWJSZXF1ZXN0Gh8uZnNnLmczbHMuU2V0QWN0aXZlQ2x1YlJlc3BvbnNlIgAS" +
              "WAoPU2V0VHJhY2tpbmdMRURzEiAuZnNnLmczbHMuU2V0VHJhY2tpbmdMRURz" +
              "UmVxdWVzdBohLmZzZy5nM2xzLlNldFRyYWNraW5nTEVEc1Jlc3BvbnNlIgAS" +
              "agoVU2V0Q2FtZXJhU2lnbmFsT2Zmc2V0EiYuZnNnLmczbHMuU2V0Q2FtZXJh" +
              "U2lnbmFsT2Zmc2V0UmVxdWVzdBonLmZzZy5nM2xzLlNldENhbWVyYVNpZ25h" +
              "bE9mZnNldFJlc3BvbnNlIgASVQoOR2V0SHViTG9nTGV2ZWwSHy5mc2cuZzNs" +
              "cy5HZXRIdWJMb2dMZXZlbFJlcXVlc3QaIC5mc2cuZzNscy5HZXRIdWJMb2dM" +
              "ZXZlbFJlc3BvbnNlIgASVQoOU2V0SHViTG9nTGV2ZWwSHy5mc2cuZzNscy5T" +
              "ZXRIdWJMb2dMZXZlbFJlcXVlc3QaIC5mc2cuZzNscy5TZXRIdWJMb2dMZXZl" +
              "bFJlc3BvbnNlIgASbQoWU2F2ZVByZUNhbGlicmF0aW9uRGF0YRInLmZzZy5n" +
              "M2xzLlNhdmVQcmVDYWxpYnJhdGlvbkRhdGFSZXF1ZXN0GiguZnNnLmczbHMu" +
              "U2F2ZVByZUNhbGlicmF0aW9uRGF0YVJlc3BvbnNlIgASeQoaUmV0cmlldmVQ" +
              "cmVDYWxpYnJhdGlvbkRhdGESKy5mc2cuZzNscy5SZXRyaWV2ZVByZUNhbGli" +
              "cmF0aW9uRGF0YVJlcXVlc3QaLC5mc2cuZzNscy5SZXRyaWV2ZVByZUNhbGli" +
              "cmF0aW9uRGF0YVJlc3BvbnNlIgASZAoVU2VuZFJnYkxlZFRlc3RDb21tYW5k" +
              "EiMuZnNnLmczbHMuU2VuZFJnYlRlc3RDb21tYW5kUmVxdWVzdBokLmZzZy5n" +
              "M2xzLlNlbmRSZ2JUZXN0Q29tbWFuZFJlc3BvbnNlIgASggEKHVNldFNob3RH" +
              "ZW5lcmF0b3JDb25maWd1cmF0aW9uEi4uZnNnLmczbHMuU2V0U2hvdEdlbmVy" +
              "YXRvckNvbmZpZ3VyYXRpb25SZXF1ZXN0Gi8uZnNnLmczbHMuU2V0U2hvdEdl" +
              "bmVyYXRvckNvbmZpZ3VyYXRpb25SZXNwb25zZSIAEmoKFVNldENhbWVyYVBv" +
              "d2VyQ29udHJvbBImLmZzZy5nM2xzLlNldENhbWVyYVBvd2VyQ29udHJvbFJl" +
              "cXVlc3QaJy5mc2cuZzNscy5TZXRDYW1lcmFQb3dlckNvbnRyb2xSZXNwb25z" +
              "ZSIAEngKGUdldERldGFpbGVkU2hvdERhdGFTdHJlYW0SKi5mc2cuZzNscy5H" +
              "ZXREZXRhaWxlZFNob3REYXRhU3RyZWFtUmVxdWVzdBorLmZzZy5nM2xzLkdl" +
              "dERldGFpbGVkU2hvdERhdGFTdHJlYW1SZXNwb25zZSIAMAFiBnByb3RvMw=="),
          new Google.Protobuf.Reflection.FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Torbenia.G3Ls.TorbeniaG3LsCoreReflection.Descriptor, },
          new Google.Protobuf.Reflection.GeneratedClrTypeInfo(null, null, null));
    }
    #endregion
  }
}

#endregion Designer generated code
