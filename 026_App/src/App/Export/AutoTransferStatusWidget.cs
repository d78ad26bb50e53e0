/*
 * Shows a status-bar icon while automatic transfer is enabled and runs the timed transfer loop on
 * the model thread pool. Refresh starts a job when none is running. The job transfers at the
 * current time, sleeps for the configured interval and repeats while transfer stays enabled and
 * the job is not aborting. When the job finishes, JobFinished calls Refresh again unless the job
 * was aborted, so the loop restarts as long as the feature is on. Deinitialization of the business
 * domain sets the abort flag. The job field is shared between the UI-side handlers and the worker
 * loop.
 */
using System;
using System.Threading;
using Gtk;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Data.ThreadPool;
using Warehouse.Presentation;
using Warehouse.Presentation.Widgets;
using ValtaTro.Addins;

namespace App.Export
{
    /// <summary>
    /// Automatic transfer status widget
    /// </summary>
    [Extension("/Warehouse/Presentation/StatusWidget")]
    public partial class AutoTransferStatusWidget : IStatusWidget
    {
        /// <summary>
        /// Order of Status Widget (row number)
        /// </summary>
        public int Order
        {
            get
            {
                return 0;
            }
        }
        public Box hboxStatus;

        /// <summary>
        /// Status widget
        /// </summary>
        public Gtk.Widget Widget
        {
            get
            {
                // Each read builds a new box and replaces hboxStatus, so Refresh acts on the box
                // built most recently. Widget must be read before Refresh, because Refresh uses
                // hboxStatus.
                BuildWidget();
                return hboxStatus;
            }
        }


        /// <summary>
        /// Builds the widget
        /// </summary>
        protected void BuildWidget()
        {
            hboxStatus = new Box(Orientation.Horizontal, 0);

            BoxPacking.PackStartClassic(hboxStatus, FormHelper.LoadImage(GlobalNorvivan.LocationGlade, 16, 16),
                true, true, 2);

            hboxStatus.TooltipText = Translator.GetString("Norvivan Automatic Transfer Status");
            
            if (!AutoTransferSettings.GetInstance().AutoTransferEnable)
            {
                // The box starts hidden when the feature is off. Refresh shows or hides it later
                // as the setting changes.
                hboxStatus.Hide();
            }
        }


        /// <summary>
        /// Refreshes Status widget
        /// </summary>
        public void Refresh()
        {

            if (AutoTransferSettings.GetInstance().AutoTransferEnable)
            {
                // A new job starts only when there is none or the previous one has finished, so
                // repeated Refresh calls do not start parallel loops.
                if (job == null || job.IsFinished)
                {
                    job = new JobWrapper(RunJobLoop, new object[] { TransactionContext.Current
									});
                    DataHelper.ModelThreadPool.EnqueueJob(job);
                    // The Finished handler is what restarts the loop through Refresh once the job
                    // ends.
                    job.Finished += new EventHandler<WorkFinishedEventArgs>(JobFinished);
                    BusinessDomain.Deinitialized += new EventHandler(OnBusinessDomainDeinitealized);
                }

                hboxStatus.ShowAll();
            }
            else
            {
                hboxStatus.Hide();
            }

        }

        void OnBusinessDomainDeinitealized(object sender, EventArgs e)
        {
            // The loop checks this flag only after its current sleep, so it can run on for up to
            // one interval after deinitialization.
            job.Aborting = true;
        }

        void JobFinished(object sender, WorkFinishedEventArgs e)
        {
            // An aborted job is not restarted. A job that ended for any other reason is restarted
            // through Refresh, which starts a new one only if transfer is still enabled.
            if (!job.Aborting)
                Refresh();
        }

        protected JobWrapper job = null;

        /// <summary>
        /// The transfer runs before the first sleep, so enabling the feature triggers a transfer at
        /// once. The settings are read again on each pass, so a new interval or the switch being
        /// turned off takes effect after the current sleep.
        /// </summary>
        protected void RunJobLoop(object data)
        {
            do
            {
                TransferAt(BusinessDomain.Now);    
                Thread.Sleep(AutoTransferSettings.GetInstance().AutoTransferInterval * 60000);
            }
            while (AutoTransferSettings.GetInstance().AutoTransferEnable && !job.Aborting);

        }

        public static void TransferAt(DateTime date)
        {
            // A single moment is passed as both bounds of the two-argument transfer.
            TransferAt(date, date);
        }

    }
}
