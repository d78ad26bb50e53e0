using System;
using System.Collections.Generic;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business
{
	/// <summary>What the retail sale page (019) asks of the business layer.</summary>
	public static partial class BusinessDomain
	{
		/// <summary>Where the program's use is counted (the pages' events).</summary>
		public static FeedbackProvider FeedbackProvider { get; } = new FeedbackProvider ();

		/// <summary>
		/// Whether a document of the type may take goods from the location, with the warning to ask or the error
		/// to show when not: every location may be used here, so there is neither.
		/// </summary>
		public static bool CanUseLocationInOperation (OperationType type, long locationId, out string error, out string warning)
		{
			error = null;
			warning = null;
			return Location.Cache.GetById (locationId) != null || locationId <= 0;
		}

		/// <summary>Whether what the document started in the background is done: documents are saved at once here.</summary>
		public static bool WaitForPendingOperationToComplete (Operation operation, int milliseconds)
		{
			return true;
		}
	}

	/// <summary>The program's events of use, counted by category and action (what the feedback report sends).</summary>
	public class FeedbackProvider
	{
		private readonly Dictionary<string, int> events = new Dictionary<string, int> ();

		public IReadOnlyDictionary<string, int> Events => events;

		public void TrackEvent (string category, string action)
		{
			string key = category + "/" + action;
			events [key] = events.TryGetValue (key, out int count) ? count + 1 : 1;
		}
	}

	/// <summary>What finishing a sale of the retail page does besides printing.</summary>
	public partial class FinalizeOperationOptions
	{
		/// <summary>The notes of the lines are left off the printout.</summary>
		public bool SkipPrintingNotes { get; set; }
	}
}

namespace Warehouse.Business.Devices
{
	public static class CashReceiptPrinterControllerExtensions
	{
		/// <summary>Whether the printer keeps a fiscal memory (a fiscal printer, not a plain receipt printer).</summary>
		public static bool CheckHasFiscalMemory (this ICashReceiptPrinterController printer)
		{
			return printer.SupportedCommands.Contains (DeviceCommands.FiscalReport);
		}
	}
}

namespace Warehouse.Business.Entities
{
	public partial class Payment
	{
		public PaymentType PaymentType => Type;
	}
}

namespace Warehouse.Business.Operations
{
	public partial class SaleReturnDetail
	{
		/// <summary>
		/// Makes the retail page's documents open by their number: returns (kept, as 019 makes them, also
		/// under the work-order type) are read as returns.
		/// </summary>
		public static void RegisterRetailModules ()
		{
			foreach (OperationType type in new [] { OperationType.SaleReturn, OperationType.WorkOrderExecution })
				Operation.getByIdHandlers [type] = id => {
					SaleReturn saleReturn = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<SaleReturn> (type, id);
					if (saleReturn == null)
						return null;
					saleReturn.OperationType = type;
					saleReturn.LoadDetails ();
					return saleReturn;
				};
		}
	}
}

namespace Warehouse.Data
{
	public static partial class Str
	{
		/// <summary>The name with a space before each capital inside it ("RetailTransfer" is "Retail Transfer").</summary>
		public static string CamelSpace (string text)
		{
			if (string.IsNullOrEmpty (text))
				return text ?? string.Empty;
			System.Text.StringBuilder result = new System.Text.StringBuilder ();
			for (int i = 0; i < text.Length; i++) {
				if (i > 0 && char.IsUpper (text [i]) && !char.IsUpper (text [i - 1]))
					result.Append (' ');
				result.Append (text [i]);
			}
			return result.ToString ();
		}
	}
}

namespace Warehouse.Component
{
	public static partial class KeyShortcuts
	{
		/// <summary>The key pressed with its modifiers, as shortcuts are kept ("Ctrl+F5").</summary>
		public static string KeyToString (Gdk.EventKey key)
		{
			return KeyToString (key.Key, key.State, false);
		}
	}
}
