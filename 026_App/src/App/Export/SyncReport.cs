/*
 * Records the progress and outcome of a sync run as a list of keyed stages and persists it as JSON
 * in a config value. Start creates a report with one Pending stage per key. Callers update stages
 * through the indexer, Finish marks stages that never completed as Skipped and stamps FinishedAt,
 * and Save and Load write and read the JSON. IsRunning, Warnings and Result are computed from the
 * stages and FinishedAt and carry JsonIgnore, so they are not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Newtonsoft.Json;
using Warehouse.Business;

namespace App.Export
{
    public class SyncReport
    {
        /// <summary>
        /// These are the stage keys; GetStageDisplayName maps each one to a translated name.
        /// </summary>
        public const string Users = "users", Currencies = "currencies", Locations = "locations",
            Items = "items", Partners = "partners", PaymentTypes = "paymenttypes",
            Resv = "resv", Operations = "operations", Stock = "stock", Connection = "connection", CloudOperations = "cloudoperations";

        /// <summary>
        /// The initializer gives a report built without Start an empty list, so Warnings and Result
        /// still work on it.
        /// </summary>
        public List<SyncStage> Stages { get; set; } = new List<SyncStage>();


        public DateTime StartedAt { get; set; }
        public DateTime? FinishedAt { get; set; }
        public bool Automatic { get; set; }

        [JsonIgnore]
        public bool IsRunning
        {
            get
            {
                // A report counts as running until Finish sets FinishedAt, so a report saved
                // before Finish still loads as Running.
                return FinishedAt == null;
            }
        }

        /// <summary>
        /// Flattens every stage's warnings, in stage order.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> Warnings { get { return Stages.SelectMany(p => p.Warnings); } }

        [JsonIgnore]
        public JobStatus Result
        {
            get
            {
                // Precedence is Running first, then Error over Warning over Ok. For example,
                // finished stages Ok, Warning and Error give Error, and stages that are all
                // Skipped give Ok.
                if (IsRunning)
                    return JobStatus.Running;

                if (Stages.Any(p => p.State == JobStatus.Error))
                    return JobStatus.Error;

                if (Stages.Any(p => p.State == JobStatus.Warning))
                    return JobStatus.Warning;

                return JobStatus.Ok;
            }
        }

        /// <summary>
        /// Duplicate keys create duplicate stages; the indexer then only ever returns the first
        /// one.
        /// </summary>
        public static SyncReport Start(bool automatic, params string[] stages)
        {
            return new SyncReport
            {
                StartedAt = DateTime.Now,
                Automatic = automatic,
                Stages = stages.Select(p => new SyncStage { Key = p, State = JobStatus.Pending }).ToList()
            };
        }

        public SyncStage this[string key]
        {
            get
            {
                // An unknown key returns null, so callers must check before setting a state.
                return Stages.FirstOrDefault(p => p.Key == key);
            }
        }

        public void Finish()
        {
            // State 0 is the enum's default value, the state of a stage created without setting
            // it. Together with Running stages, these are marked Skipped so that a finished report
            // has no open stages.
            foreach (var p in Stages.Where(p => p.State == 0 || p.State == JobStatus.Running))
            {
                p.State = JobStatus.Skipped;
            }

            FinishedAt = DateTime.Now;
        }

        public SyncReport Clone()
        {

            // Clone is a deep copy made by a JSON round trip. The ignored properties are not
            // copied but recomputed from the cloned stages.
            string jsoned = JsonConvert.SerializeObject(this);

            SyncReport syncons = JsonConvert.DeserializeObject<SyncReport>(jsoned);

            return syncons;
        }

        public static string GetStageDisplayName(string key)
        {
            switch (key)
            {
                case Users:
                    return Translator.GetString("Users");
                case Currencies:
                    return Translator.GetString("Currencies");
                case Locations:
                    return Translator.GetString("Locations");
                case Items:
                    return Translator.GetString("Items");
                case Partners:
                    return Translator.GetString("Partners");
                case PaymentTypes:
                    return Translator.GetString("Paymenttypes");
                case Resv:
                    return Translator.GetString("Resv operations");
                case Operations:
                    return Translator.GetString("Operations");
                case Stock:
                    return Translator.GetString("Stock");
                case Connection:
                    return Translator.GetString("Connection");
                case CloudOperations:
                    return Translator.GetString("Cloud operations");
                default:
                    // An unknown key is returned unchanged as its own display name.
                    return key;
            }
        }

        public static SyncReport Load()
        {
            // With no data access provider, the method returns null without reading the config.
            if (BusinessDomain.DataAccessProvider == null)
                return null;

            try
            {
                string repo = ExportSettings.ReadConfigValue(StringTable.GetString387());

                // A missing or empty stored value means no report. Invalid JSON is logged by the
                // catch below and also gives null instead of an exception.
                if (string.IsNullOrEmpty(repo))
                    return null;

                return JsonConvert.DeserializeObject<SyncReport>(repo);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.High);
                return null;
            }
        }
        public void Save()
        {
            try
            {
                // Any failure is logged and not rethrown, so the caller is not told that the save
                // failed.
                ExportSettings.SaveConfigValue(StringTable.GetString387(), JsonConvert.SerializeObject(this), StringTable.GetString29());
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex, ErrorSeverity.High);
            }
        }

        private const string ConfigKey = "LastSyncReport";
    }
}
