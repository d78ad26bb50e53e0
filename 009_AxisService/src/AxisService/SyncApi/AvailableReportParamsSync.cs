/*
 * Holds two string parameters for an available-report request.
 */
using System;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace AxisService.SyncApi
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class AvailableReportParamsSync
    {
        /// <summary>
        /// Both strings start empty, not null, so readers can use them before any assignment.
        /// </summary>
        public AvailableReportParamsSync()
        {
            objectCodes = String.Empty;
            catalog = String.Empty;
        }
        public string objectCodes { get; set; }
        public string catalog { get; set; }
    }
}
