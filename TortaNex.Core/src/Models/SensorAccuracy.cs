/*
 * Overall sensor score plus a per-zone list of score, status and name. SensorZones starts null
 * until it is assigned.
 */
using System.Collections.Generic;

namespace TortaNex.Core.Models
{
    public class SensorAccuracy
    {
        public float Score { get; set; }
        public List<SensorZone> SensorZones { get; set; }
        public class SensorZone
        {
            public float Score { get; set; }
            public string Status { get; set; }
            public string Name { get; set; } = "";
        }
    }
}
