using System;
using Warehouse.Business;
using GLib;

namespace ValtaTro.ePayment.SelveTor
{
    // Progress may be reported from a worker thread, but UI updates must run on the UI thread.
    internal sealed class UiProgress : IProgress<string>
    {
        private readonly Action<string> report;

        /// <summary>
        /// The callback is stored as given; the caller must make sure it is not null.
        /// </summary>
        public UiProgress(Action<string> report) => this.report = report;

        public void Report(string value) => OnUi(() => report(value));

        /// <summary>
        /// A zero timeout queues the action on the GLib main loop; returning false runs it once
        /// only.
        /// </summary>
        public static void OnUi(Action action)
            => Timeout.Add(0, () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // Errors are logged so one failing update does not break the main loop.
                    ErrorHandling.LogException(ex);
                }

                return false;
            });
    }
}
