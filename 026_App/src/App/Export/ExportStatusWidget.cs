/*
 * Status-bar extension that shows an icon whose tooltip describes the latest cloud sync report,
 * and opens the licensed dialog when clicked. Refresh creates the config and sync client on first
 * use. When the station is configured for online accounting JSON, it enqueues a background job
 * that calls SyncAsync every ten minutes. When the job finishes, Refresh runs again. Report
 * changes from CloudSyncClient are marshaled to the UI thread before the tooltip is updated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App.Text;
using ValtaTro.Addins;
using Gtk;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Data.ThreadPool;
using Warehouse.Presentation;
using Warehouse.Presentation.Widgets;
namespace App.Export
{
	[Extension("/Warehouse/Presentation/StatusWidget")]
	public class ExportStatusWidget : IStatusWidget
	{
		public static readonly TimeSpan Interval = TimeSpan.FromMinutes(10.0);

		private readonly CancellationTokenSource _cts = new CancellationTokenSource();

		public Box hboxStatus;

		protected JobWrapper job;

		protected CloudSyncClient MethodCloudJSON;

		protected ExportImportConfig Config;

		protected bool running;

		private bool lastReportShown;

		public int Order => 0;

		public Widget Widget
		{
			get
			{
				// The box is built on first access, so the click handler and report subscription
				// are attached only once.
				if (hboxStatus == null)
				{
					BuildStatusBox();
				}
				return hboxStatus;
			}
		}

		public static DateTime? NextAutomaticSync { get; private set; }

		protected void BuildStatusBox()
		{
			hboxStatus = new Box(Orientation.Horizontal, 0);
			hboxStatus.PackStartClassic(FormHelper.LoadImage(StringTable.GetString187(), 16, 16), expand: true, fill: true, 2u);
			// A null report sets the default tooltip text until a real report arrives.
			ShowReport(null);
			GestureClick click = new GestureClick();
			click.Released += (sender, args) =>
			{
				if (PresentationDomain.MainForm != null)
				{
					LicensedMenuLauncher.OpenLicensedDialog(PresentationDomain.MainForm);
				}
			};
			hboxStatus.AddController(click);
			CloudSyncClient.ReportChanged += Report_Changed;
		}

		private void ShowReport(ExportReport report)
		{
			if (hboxStatus == null)
			{
				return;
			}
			hboxStatus.TooltipText = report == null
				? Translator.GetString(StringTable.GetString189(), (string)null)
				: ExportImportDialog.DescribeReport(report) + StringTable.GetString80() + Translator.GetString(StringTable.GetString188(), (string)null);
		}

		public void Refresh()
		{
			// Nothing happens until a user with a positive id is logged in.
			if (BusinessDomain.LoggedUser.Id <= 0)
			{
				return;
			}
			// The current report, or a new empty one, is shown only on the first qualifying
			// Refresh.
			if (!lastReportShown)
			{
				lastReportShown = true;
				ShowReport(CloudSyncClient.CurrentReport ?? ExportReport.CreateNew());
			}
			if (Config == null)
			{
				Config = BusinessDomain.GetExportImportConfig(false);
			}
			if (!Config.IsStationOnlineAccountingJSON())
			{
				hboxStatus.Hide();
			}
			if (MethodCloudJSON == null)
			{
				MethodCloudJSON = new CloudSyncClient(OnProgress, OnStatusMessage, OnErrorMessage);
			}
			if (Config.IsStationOnlineAccountingJSON())
			{
				// Because RunSyncLoop is async void, the pool job can finish at its first await
				// while the loop keeps running. The running flag, set before that await, stops
				// Refresh from enqueuing a second loop.
				if (!running && (job == null || job.IsFinished))
				{
					job = new JobWrapper(new ParameterizedThreadStart(RunSyncLoop), new object[] { TransactionContext.Current });
					DataHelper.ModelThreadPool.EnqueueJob(job);
					job.Finished += Job_Finished;
				}
				hboxStatus.ShowAll();
			}
			else
			{
				hboxStatus.Hide();
			}
		}

		private void Job_Finished(object sender, WorkFinishedEventArgs e)
		{
			Refresh();
		}

		protected async void RunSyncLoop(object data)
		{
			try
			{
				while (true)
				{
					running = true;
					try
					{
						// Sync exceptions are swallowed so one failed sync does not end the loop.
						if (Config.IsStationOnlineAccountingJSON())
						{
							await MethodCloudJSON.SyncAsync(true);
						}
					}
					catch (Exception)
					{
					}
					try
					{
						// Published before waiting; for example, a sync ending at 12:00 gives
						// 12:10.
						NextAutomaticSync = DateTime.Now + Interval;
						await Task.Delay(Interval, _cts.Token);
					}
					catch (TaskCanceledException)
					{
					}
				}
			}
			catch (Exception)
			{
			}
			running = false;
			NextAutomaticSync = null;
		}

		public static void HandleReportCleared()
		{
		}

		/// <summary>
		/// OnProgress, OnStatusMessage and OnErrorMessage are handed to the client at construction
		/// and discard what they receive.
		/// </summary>
		public void OnProgress(double percentage)
		{
		}

		public void OnStatusMessage(string msg)
		{
		}

		public void OnErrorMessage(string error)
		{
		}

		private void Report_Changed(ExportReport report)
		{
			// The tooltip is set through PresentationDomain.Invoke rather than directly from the
			// event's caller.
			PresentationDomain.Invoke(() => ShowReport(report), false, false);
		}
	}
}
