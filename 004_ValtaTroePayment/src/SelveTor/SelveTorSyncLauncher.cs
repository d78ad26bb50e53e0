/*
 * Runs SelveTor synchronization in the background on a timer and adds a menu entry that opens the
 * sync dialog. The startup launcher waits once, then ticks every minute on the GLib main loop.
 * Each tick either starts a full sync, when AutoSync is on and the interval has passed, or
 * refreshes online orders for enabled restaurant-mode stores. Config and the store list are cached
 * in static fields until Reschedule clears them. Sync results are summarized and logged from a
 * worker task, and a summary identical to the previous one is not logged again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValtaTro.Addins;
using GLib;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;

namespace ValtaTro.ePayment.SelveTor
{
    [Extension("/Warehouse/Presentation/StartUp")]
    public sealed class SelveTorSyncLauncher : IStartupLauncher
    {
        /// <summary>
        /// The first delay fires once, and only then is the one-minute repeating timer installed.
        /// </summary>
        private const uint FirstCheckMs = 90_000; // let the app finish starting up
        private const uint CheckEveryMs = 60_000; // then check once a minute

        /// <summary>
        /// MinValue makes the first eligible tick run a full sync straight away.
        /// </summary>
        private static DateTime lastRun = DateTime.MinValue;
        /// <summary>
        /// Guards against a second Launch call, which would start a second timer chain.
        /// </summary>
        private static bool started;
        /// <summary>
        /// Holds the last logged summary so an identical one is skipped. It starts empty, which
        /// matches a run with nothing to report.
        /// </summary>
        private static string lastLogged = "";

        // Cached until Reschedule clears them.
        private static SelveTorSyncConfig config;
        private static List<SelveTorStore> stores;

        public void Launch(MessageHandler msgHandler)
        {
            if (started)
                return;

            started = true;

            try
            {
                // Returning false removes this one-shot callback, while the inner callback returns
                // true to keep repeating.
                Timeout.Add(FirstCheckMs, () =>
                {
                    Tick();
                    Timeout.Add(CheckEveryMs, () =>
                    {
                        Tick();
                        return true;
                    });
                    return false;
                });
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex);
            }
        }

        /// <summary>
        /// Only drops the caches so the next tick reloads them. The timer and lastRun are left as
        /// they are.
        /// </summary>
        public static void Reschedule()
        {
            config = null;
            stores = null;
        }

        private static void Tick()
        {
            try
            {
                // A skipped tick leaves lastRun unchanged, so an overdue full sync runs on the
                // first tick where these conditions allow it.
                if (BusinessDomain.LoggedUser == null || SelveTorSync.IsRunning)
                    return;

                if (config == null)
                    config = SelveTorSyncConfig.GetConfig();

                if (stores == null)
                    stores = SelveTorStore.GetAll();

                // An empty base URL means sync is not configured. The loaded config stays cached
                // anyway.
                if (string.IsNullOrWhiteSpace(config.BaseUrl))
                    return;

                var now = DateTime.Now;

                // The interval is clamped to at least one minute, so 0 acts as 1. With 15 and
                // lastRun at 10:00, a tick at 10:14 takes the else branch and a tick at 10:15 runs
                // the full sync.
                if (config.AutoSync && now - lastRun >= TimeSpan.FromMinutes(Math.Max(1, config.IntervalMinutes)))
                {
                    // Set before the task starts, so a failed sync still waits a full interval
                    // before the next attempt.
                    lastRun = now;
                    Run(() => SelveTorSync.SyncAllAsync(null));
                }
                else
                {
                    // Between full syncs, keep the restaurant stores' online orders up to date.
                    var restaurantStores = stores.Where(s => s.Enabled && s.RestaurantMode).ToList();

                    if (restaurantStores.Count > 0)
                    {
                        // A local copy keeps the task on this config even if Reschedule nulls the
                        // field before the task runs.
                        var syncConfig = config;
                        Run(() => SelveTorSync.SyncOnlineOrdersAsync(syncConfig, restaurantStores));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex);
            }
        }

        /// <summary>
        /// Starts the sync without awaiting it, so Tick returns at once and the main loop is not
        /// blocked.
        /// </summary>
        private static void Run(Func<Task<List<SelveTorStoreResult>>> sync)
        {
            Task.Run(async () =>
            {
                try
                {
                    var results = await sync();

                    if (results == null)
                        return;

                    // Keeps only failed results or results with warnings. For example, an Ok store
                    // with warnings w1 and w2 becomes "Store: w1; w2", and a failed one uses its
                    // ToString.
                    var line = string.Join("\n", results
                        .Where(r => !r.Ok || r.Warnings.Count > 0)
                        .Select(r => r.Ok ? $"{r.Store}: {string.Join("; ", r.Warnings)}" : r.ToString()));

                    // lastLogged is updated even when the summary is empty, so an error that
                    // returns after a clean run is logged again.
                    if (line.Length > 0 && line != lastLogged)
                        ErrorHandling.LogError("SelveTor: " + line);

                    lastLogged = line;
                }
                catch (Exception ex)
                {
                    ErrorHandling.LogException(ex);
                }
            });
        }
    }

    [Extension("/Warehouse/Presentation/Menu")]
    public class SelveTorSyncMenuLauncher : IMenuLauncher
    {
        public const string RestrictionName = "mnuSelveTorSync";

        public void Initialize(FrmMain mainForm)
        {
            string TranslatorFunc()
                => Translator.GetString("SelveTor synchronization...");

            if (mainForm == null)
                return;

            // Looking the item up by name stops the entry being added twice.
            if (mainForm.MainMenu.FindMenuItem(RestrictionName, true) != null)
                return;

            var item = PresentationDomain.OSIntegration.CreateMenuItem(RestrictionName, TranslatorFunc);
            item.SetImage("Refresh.png");
            item.Activated += (sender, e) => MenuActivated();

            mainForm.MainMenu.InsertAfter("mnuEditAdminFReports", item, false);

            // The restriction node uses the same name and anchor as the menu item, so permissions
            // can be set for it.
            BusinessDomain.RestrictionTree.InsertAfter(
                "mnuEditAdminFReports",
                new RestrictionNode(RestrictionName, TranslatorFunc));
        }

        public static void MenuActivated()
        {
            // The dialog is disposed once Run returns.
            using (var dialog = new SelveTorSyncDialog())
            {
                dialog.Run();
            }
        }
    }
}
