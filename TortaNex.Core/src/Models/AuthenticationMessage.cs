using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace TortaNex.Core.Models
{
    public class AuthenticationMessage : TypedMessage
    {
        public string SecretKey { get; set; } = string.Empty;
        public long Time { get; set; }
        public string AssemblyName { get; set; } = string.Empty;
        public ClientType ClientType { get; set; } = ClientType.Game;

        /// <summary>
        /// THIS WILL BE DEPRECATED. This is now to be assumed as the version of the connection protocol the given client implements. Use GamePackageVersion for the published version.
        /// </summary>
        public string ConnectionVersion { get; set; } = "0.0.0.0";
        /// <summary>
        /// Read-only and always false; there is no setter.
        /// </summary>
        public bool UseEncryption => false; // SOON TO BE DEPRECATED
        public GameType GameType { get; set; } = GameType.Golf;

        /// <summary>
        /// This is the version of the game package installed
        /// </summary>
        public string GameVersion { get; set; } = "0.0.0.0";

        public override string Type { get; set; } = "AuthenticationMessage";
        public bool MeetsMinVersion => CompareVersion("0.0.0.0");
        public IList<TrackingSystemComponent> TrackingComponents { get; set; }
        public ShotHandlerOptions ShotHandlerOptions { get; set; }
        public SwingHandlerOptions SwingHandlerOptions { get; set; }

        public AuthenticationMessage()
        {
            ConnectionVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
        }

        private bool CompareVersion(string minimumVersion)
        {
            Version launchMonitorProtocolVersion = Version.Parse(ConnectionVersion);
            Version minProtocolVersion = Version.Parse(minimumVersion);

            return launchMonitorProtocolVersion > minProtocolVersion ? true : false;
        }
    }
}
