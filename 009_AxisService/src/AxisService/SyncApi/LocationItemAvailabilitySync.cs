/*
 * Groups ItemAvailabilitySync entries under one object code.
 */
using System.Collections.Generic;

namespace AxisService.SyncApi
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class LocationItemAvailabilitySync
    {
        /// <summary>
        /// Starts with an empty code and an empty list, so entries can be added at once without a
        /// null check.
        /// </summary>
        public LocationItemAvailabilitySync()
        {
            objectCode = string.Empty;
            ItemsAvailability = new List<ItemAvailabilitySync>();
        }
        public string objectCode { get; set; }
        public List<ItemAvailabilitySync> ItemsAvailability { get; set; }
    }
}
