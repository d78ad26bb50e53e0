/*
 * Holds one sync stage's key, state, detail, warnings and duration in seconds; Name is derived
 * from Key through SyncReport.GetStageDisplayName and is not serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Export
{
    public class SyncStage
    {
        public List<string> Warnings { get; set; } = new List<string>();
        public string Key { get; set; }
        public JobStatus State { get; set; }
        public string Detail { get; set; }

        public double Seconds { get; set; }
        [JsonIgnore]
        public string Name
        {
            get
            {
                return SyncReport.GetStageDisplayName(Key);
            }
        }
    }
}
