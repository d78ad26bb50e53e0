/*
 * Top-level container holding a list of LocationItemAvailabilitySync entries, one per location.
 */
using System.Collections.Generic;

namespace AxisService.SyncApi
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class RootItemAvailabilitySync
    {
        /// <summary>
        /// The list starts empty, not null, so callers can add locations directly.
        /// </summary>
        public RootItemAvailabilitySync()
        {
            LocationItemAvailabilities = new List<LocationItemAvailabilitySync>();
        }

        public List<LocationItemAvailabilitySync> LocationItemAvailabilities { get; set; }
    }
}
