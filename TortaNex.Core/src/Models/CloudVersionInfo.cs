/*
 * Version and id record for the cloud. The attribute makes Newtonsoft serialize names in camel
 * case, e.g. ConnVersion as "connVersion" and SimId as "simId".
 */
using System;
using Newtonsoft.Json;

namespace TortaNex.Core.Models
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class CloudVersionInfo
    {
        public string Version { get; set; } = "0";
        public string ConnVersion { get; set; } = "0.0.0.0";
        public int SimId { get; set; }
        public int DbId { get; set; }
        public int ProjId { get; set; }
        public string ExeName { get; set; }
        public string RegId { get; set; }
    }
}
