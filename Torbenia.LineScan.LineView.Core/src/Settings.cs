/*
 * Static access point to the user settings. Initialize stores a UserSettingsService, and every
 * other member except PcId reads or writes through it, so Initialize must run before any of them.
 * The mode flags compare the stored operating mode, Get, Set and Save pass through to the service,
 * and TryGetGlobalValue supplies the values for tag expansion in GlobalParseString.
 */
using Torbenia.LineScan.LineView.Core.Services;
using System;
using System.Collections.Generic;
using System.Windows;

using static Torbenia.LineScan.LineView.Core.Services.UserSettingsService;

namespace Torbenia.LineScan.LineView.Core
{
    public class Settings // delegating for convenience
    {
        static protected UserSettingsService Service { get; private set; }

        public static void Initialize(UserSettingsService service)
        {
            Service = service;
        }

        public static string PcId
        {
            get => Environment.MachineName ?? "";
        }

        public static string OperatingHubIP
        {
            get => Service.HubIP;
            set => Service.HubIP = value;
        }

        public static LineViewOperatingModes LineViewMode
        {
            get => Service.LineViewOperatingMode;
            set => Service.LineViewOperatingMode = value;
        }

        public static bool IsDevelopment
        {
            // These flags read the mode from the service on every access, so a change made through
            // LineViewMode takes effect at once.
            get => LineViewMode == LineViewOperatingModes.Development;
        }

        public static bool IsModeRelease
        {
            get => LineViewMode == LineViewOperatingModes.Release;
        }

        public static bool IsLensAlignment
        {
            get => LineViewMode == LineViewOperatingModes.LensAlignment;
        }

        public static bool IsFullCameraAssembly
        {
            get => LineViewMode == LineViewOperatingModes.FullCameraAssembly;
        }

        public static bool IsHubFunctionalTests
        {
            get => LineViewMode == LineViewOperatingModes.HubFunctionalTests;
        }

        public static bool IsPreCalibration
        {
            get => LineViewMode == LineViewOperatingModes.PreCalibration;
        }

        /// <summary>
        /// The value comes back as object, and the caller must cast it to the stored type.
        /// </summary>
        public static object Get(string key)
        {
            return Service[key];
        }


        public static Dictionary<string, GlobalParseString> GlobalValues
        {
            get => Service.GlobalValues;
        }

        /// <summary>
        /// The key TIME is reserved: it returns the current local time in the current culture's
        /// default format and takes precedence over any stored entry of that name. Other keys come
        /// from GlobalValues, and a missing key sets value to null and returns false.
        /// </summary>
        public static bool TryGetGlobalValue(string key, out GlobalParseString value)
        {
            if (key == "TIME")
            {
                value = DateTime.Now.ToString();
            }
            else if (GlobalValues.TryGetValue(key, out GlobalParseString result))
            {
                value = result;
            }
            else
            {
                value = null;
                return false;
            }
            return true;
        }

        public static void Set(string key, object value)
        {
            Service[key] = value;
        }

        public static void Save()
        {
            Service.Save();
        }
    }
}
