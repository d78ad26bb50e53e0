using System;
using System.Threading;
using System.Threading.Tasks;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.RsGe;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.RsGe
{
	// The module's entry point. Launch registers the event handlers for saved operations and for
	// connected databases and starts the periodic queue run.
	[Extension("/Warehouse/Presentation/StartUp")]
	public sealed class RsGeLauncher : IStartupLauncher
	{
		/// <summary>
		/// The first run waits 45 seconds after start, then repeats every 30 seconds.
		/// </summary>
		const uint FirstCheckMs = 45000;
		const uint CheckEveryMs = 30000;
		static int uiThreadId = -1;
		static string lastWarned = string.Empty;
		static bool started;

		// True on the GTK thread.
		public static bool IsUiThread => Thread.CurrentThread.ManagedThreadId == uiThreadId;

		public void Launch(MessageHandler msgHandler)
		{
			// Launch may be called more than once; handlers and timers are registered only the
			// first time.
			if (started)
				return;
			started = true;
			// The thread that launches is taken as the GTK thread for IsUiThread.
			uiThreadId = Thread.CurrentThread.ManagedThreadId;

			try {
				Operation.Committed += RsGeService.OnOperationCommitted;
				RsGeService.NewDocumentCommitted += AskForUpload;
				ChooseOperation.ChooseOperationOpened += RsGeDocumentButton.OnChooseOperationOpened;
				BusinessDomain.DatabaseConnected += (sender, args) => RsGeConfig.Reset();

				// Returning false ends the one-off first timer; the repeating one returns true and
				// runs for the whole session.
				GLib.Timeout.Add(FirstCheckMs, () => {
					RunNow();
					GLib.Timeout.Add(CheckEveryMs, () => { RunNow(); return true; });
					return false;
				});
			} catch (Exception ex) {
				ErrorHandling.LogException(ex);
			}
		}

		// Sales are offered an upload straight after they are saved; for movements the setting decides.
		static void AskForUpload(OperationCommittedEventArgs args, RsGeConfig config)
		{
			// Prompts only for commits made on the GTK thread, so background saves never open a
			// dialog.
			if (!IsUiThread)
				return;

			bool upload = args.OperationType == OperationType.TransferOut
				? config.AutoTransfers : RsGePaymentWidget.TakeChoice(args.Operation);
			if (!upload)
				return;

			OperationType type = args.OperationType;
			long id = args.Id;
			// Type and id are copied so the delayed action does not hold on to the event
			// arguments.
			WhenNoTransaction(() => RsGeUploadDialog.ShowFor(type, id));
		}

		// Runs the action once no database transaction is current any more; gives up after 10 minutes
		// rather than waiting forever.
		public static void WhenNoTransaction(Action action)
		{
			var giveUp = DateTime.Now.AddMinutes(10);
			// Polled every 250 ms; the action runs on the GTK main loop.
			GLib.Timeout.Add(250, () => {
				if (TransactionContext.Current != null) {
					if (DateTime.Now < giveUp)
						return true;
					ErrorHandling.LogError("RS.GE: the waybill form was not opened, a database transaction stayed open for 10 minutes");
					return false;
				}
				try {
					action();
				} catch (Exception ex) {
					ErrorHandling.LogException(ex);
				}
				return false;
			});
		}

		// Processes the queue now instead of waiting for the next run - after a connection has been
		// registered or an upload dialog closed. The database access runs in its own thread.
		public static void RunNow(Action afterwards = null)
		{
			// While a database transaction is open, try again once it has ended.
			try {
				if (TransactionContext.Current != null) {
					// Retried through the same polling, so the queue never runs inside the
					// caller's transaction.
					WhenNoTransaction(() => RunNow(afterwards));
					return;
				}
				// When the run is skipped the callback still fires, so callers waiting on it are
				// never left hanging.
				if (BusinessDomain.LoggedUser == null || RsGeService.IsRunning || !RsGeConfig.Current.HasCredentials()) {
					if (afterwards != null)
						PresentationDomain.Invoke(afterwards);
					return;
				}
			} catch (Exception ex) {
				ErrorHandling.LogException(ex);
				return;
			}

			Task.Run(async () => {
				// The background run is detached from any transaction context inherited from the
				// caller.
				using (TransactionContext.Adopt(null)) {
					try {
						RsGeService.RunResult result = await RsGeService.ProcessDueAsync();
						if (result != null && result.Errors.Count > 0)
							Warn(result);
					} catch (Exception ex) {
						ErrorHandling.LogException(ex);
					} finally {
						if (afterwards != null)
							PresentationDomain.Invoke(afterwards);
					}
				}
			});
		}

		static void Warn(RsGeService.RunResult result)
		{
			string text = string.Join("\n", result.Errors);
			ErrorHandling.LogError("RS.GE: " + text);

			// The same errors are announced only once.
			if (text == lastWarned)
				return;
			// Only an unchanged error list is suppressed; any change is shown again.
			lastWarned = text;

			PresentationDomain.Invoke(() => {
				try {
					Message.ShowDialog(Translator.GetString("RS.GE waybills"), null,
						Translator.GetString("These waybills could not be sent to RS.GE. Check them in Edit > Documents > RS.GE waybills.")
						+ "\n\n" + text,
						"Warning.png");
				} catch (Exception ex) {
					ErrorHandling.LogException(ex);
				}
			});
		}
	}
}
