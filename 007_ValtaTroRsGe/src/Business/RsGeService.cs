using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business.RsGe
{
	/// <summary>
	/// The queue of waybills: documents are requested (sent, cancelled, replaced), and each run
	/// works through the rows that are due, on RS.GE. A row that fails keeps its action and is tried
	/// again later, each time a little later.
	/// </summary>
	public static class RsGeService
	{
		/// <summary>Minutes before the next attempt, by the number of attempts that failed.</summary>
		private static readonly int [] RetryMinutes = { 1, 5, 15, 60 };
		/// <summary>The waybill type of goods handed over without transportation.</summary>
		private const int WithoutTransportation = 3;
		private static int running;

		public class RunResult
		{
			public List<string> Errors { get; } = new List<string> ();
		}

		public static bool IsRunning => running != 0;

		/// <summary>A sale or transfer was saved, and RS.GE is set up: the upload may be offered.</summary>
		public static event Action<OperationCommittedEventArgs, RsGeConfig> NewDocumentCommitted;

		public static void OnOperationCommitted (object sender, OperationCommittedEventArgs args)
		{
			try {
				if (args.OperationType != OperationType.Sale && args.OperationType != OperationType.Transfer)
					return;
				RsGeConfig config = RsGeConfig.Current;
				if (config.HasCredentials ())
					NewDocumentCommitted?.Invoke (args, config);
			} catch (Exception ex) {
				ErrorHandling.LogException (ex);
			}
		}

		public static void RequestSend (OperationType type, long acct, long locationId)
		{
			RsGeWaybill.Request (type, acct, locationId, RsGeAction.Send);
		}

		public static void RequestCancel (RsGeWaybill row)
		{
			RsGeWaybill.Request (row.OperationType, row.Acct, row.LocationId, RsGeAction.Cancel);
		}

		/// <summary>Works through the rows that are due; null when a run is going already.</summary>
		public static async Task<RunResult> ProcessDueAsync ()
		{
			if (Interlocked.CompareExchange (ref running, 1, 0) != 0)
				return null;
			try {
				RunResult result = new RunResult ();
				RsGeConfig config = RsGeConfig.Current;
				if (!config.HasCredentials ())
					return result;
				RsGeClient client = config.CreateClient ();
				foreach (RsGeWaybill row in RsGeWaybill.GetDue (BusinessDomain.Now)) {
					try {
						await ProcessAsync (row, client, config);
						row.Action = RsGeAction.None;
						row.Failed = false;
						row.Attempts = 0;
						row.LastError = null;
						row.NextAttempt = null;
					} catch (Exception ex) {
						if (!(ex is RsGeException))
							ErrorHandling.LogException (ex);
						row.Failed = true;
						row.LastError = ex.Message;
						row.NextAttempt = BusinessDomain.Now.AddMinutes (RetryMinutes [Math.Min (row.Attempts, RetryMinutes.Length - 1)]);
						row.Attempts++;
						result.Errors.Add (WaybillBuilder.DocumentName (row.OperationType, row.Acct) + ": " + ex.Message);
					}
					row.Save ();
				}
				return result;
			} finally {
				running = 0;
			}
		}

		private static async Task ProcessAsync (RsGeWaybill row, RsGeClient client, RsGeConfig config)
		{
			if (row.OperationType == OperationType.Purchase) {
				// An imported supplier's waybill: the goods were received.
				if (row.Action == RsGeAction.Send && row.State != RsGeState.Closed) {
					await client.ConfirmWaybillAsync (row.WaybillId);
					row.State = RsGeState.Closed;
				}
				return;
			}

			if (row.Action == RsGeAction.Cancel || row.Action == RsGeAction.Reactivate) {
				if (row.WaybillId > 0 && row.State != RsGeState.Cancelled) {
					await client.CancelWaybillAsync (row.WaybillId);
					row.State = RsGeState.Cancelled;
				}
				if (row.Action == RsGeAction.Cancel)
					return;
				// Replaced: a new waybill is sent in place of the cancelled one.
				row.WaybillId = 0;
				row.WaybillNumber = null;
				row.State = RsGeState.Unknown;
				row.Action = RsGeAction.Send;
			}

			Operation operation = LoadOperation (row.OperationType, row.Acct);
			if (operation == null)
				throw new RsGeException (0, Translator.GetString ("The document does not exist any more."));
			RsGeWaybillDetails details = RsGeWaybillDetails.Load (row.OperationType, row.Acct) ??
				WaybillBuilder.Defaults (operation, row.OperationType, config);
			if (!WaybillBuilder.IsValidTin (details.ToTin))
				throw new RsGeException (0, string.Format (Translator.GetString ("\"{0}\" is not a valid Georgian tax number (9 or 11 digits)."), details.ToTin));

			// A waybill saved as a draft is updated under its id; otherwise a new one is made.
			if (row.WaybillId <= 0 || row.State == RsGeState.Saved) {
				row.WaybillId = await client.SaveWaybillAsync (WaybillBuilder.Build (operation, row.OperationType, details, config,
					row.State == RsGeState.Saved ? row.WaybillId : 0));
				row.State = RsGeState.Saved;
			}
			if (!details.Activate || row.State != RsGeState.Saved)
				return;
			row.WaybillNumber = await client.SendWaybillAsync (row.WaybillId);
			row.State = RsGeState.Active;
			if (config.CloseWithoutTransport && details.WaybillType == WithoutTransportation) {
				await client.CloseWaybillAsync (row.WaybillId);
				row.State = RsGeState.Closed;
			}
		}

		private static Operation LoadOperation (OperationType type, long acct)
		{
			return type == OperationType.Transfer ? Transfer.GetById (acct) : Sale.GetById (acct);
		}
	}
}
