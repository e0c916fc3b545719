/*
 * Loads all user settings from the JSON file into one string-keyed dictionary when constructed, or
 * starts empty if the file is missing. The indexer and the typed properties read and write that
 * dictionary in memory. Nothing reaches disk until Save is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Torbenia.LineScan.LineView.Core.Services
{
    /// <summary>
    /// The station's user settings, kept as one JSON object in
    /// %ProgramData%\EltaZa\G3LS\UserSettings.json; Save writes what was set back to it.
    /// </summary>
    public class UserSettingsService
    {
        public enum LineViewOperatingModes
        {
            Development,
            Release,
            LensAlignment,
            FullCameraAssembly,
            HubFunctionalTests,
            PreCalibration,
            ProfileViewer,
            HubForTestCameras,
            /// <summary>
            /// Aliases share the value of their target, so Enum.TryParse maps the old names (for
            /// example ENGINEERING) to the same modes. ToString on a value that has several names
            /// may return any of them, but parsing accepts all names, so the saved value still
            /// reads back as the same mode.
            /// </summary>
            ENGINEERING = Development,
            LENS_ALIGNMENT = LensAlignment,
            DevLensAlign = LensAlignment,
            CAMERA_ASSEMBLY = FullCameraAssembly,
            DevCamAssembly = FullCameraAssembly,
            HubFunctionalTest = HubFunctionalTests,
            DevPreCalibrateTest = PreCalibration
        }

        public static readonly string SettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EltaZa", "G3LS");
        private static readonly string SettingsFile = Path.Combine(SettingsFolder, "UserSettings.json");
        private readonly Dictionary<string, object> _values;

        public Dictionary<string, GlobalParseString> GlobalValues { get; } = new Dictionary<string, GlobalParseString>();

        public UserSettingsService()
        {
            _values = File.Exists(SettingsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(SettingsFile))
                : new Dictionary<string, object>();
            // The stored value is used only if it is a string; any other JSON type falls back to
            // the default.
            GlobalValues["ConfigDir"] = this["ConfigDir"] as string ?? Path.Combine(SettingsFolder, "Hub Functional");
            GlobalValues["SelectedConfigName"] = this["SelectedConfigName"] as string ?? "HubFunctional.xml";
        }

        public object this[string key]
        {
            // A missing key reads as null instead of throwing.
            get => _values.TryGetValue(key, out object value) ? value : null;
            set => _values[key] = value;
        }

        public string HubIP
        {
            get => this["HubIP"] as string ?? "192.168.222.5";
            set => this["HubIP"] = value;
        }

        public LineViewOperatingModes LineViewOperatingMode
        {
            // A null, unknown or differently cased name falls back to Release. A numeric string
            // still parses, even to a number that no defined mode has.
            get => Enum.TryParse(this["LineViewOperatingMode"] as string, out LineViewOperatingModes mode) ? mode : LineViewOperatingModes.Release;
            set => this["LineViewOperatingMode"] = value.ToString();
        }

        public void Save()
        {
            Directory.CreateDirectory(SettingsFolder);
            // Writes back every key in _values, including keys read from the file that were never
            // touched. GlobalValues are not written.
            File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }
    }
}
