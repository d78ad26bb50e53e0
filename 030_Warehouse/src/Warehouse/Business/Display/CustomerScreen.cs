using System;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Display
{
	/// <summary>What the customer-facing screen shows.</summary>
	public enum CustomerScreenMode
	{
		Idle,
		Welcome,
		Bill,
		Paid,
		Thanked,
		Message,
		InvoiceReady,
		Total,
		SelectPayment,
		Change
	}

	/// <summary>The colour of a customer-screen message.</summary>
	public enum CustomerScreenTone
	{
		Info,
		Success,
		Warning,
		Danger,
		Neutral = Info
	}

	/// <summary>A line of the bill on the customer screen.</summary>
	public class CustomerScreenLine
	{
		public string Name { get; set; } = string.Empty;
		public string Note { get; set; } = string.Empty;
		public double Quantity { get; set; }
		public double Price { get; set; }
		public double Discount { get; set; }
		public double Total { get; set; }
	}

	/// <summary>A message band on the customer screen.</summary>
	public class CustomerScreenMessage
	{
		public string Title { get; set; } = string.Empty;
		public string Subtitle { get; set; } = string.Empty;
		public CustomerScreenTone Tone { get; set; }
	}

	/// <summary>One state of the customer screen: the mode and the bill or message it shows.</summary>
	public class CustomerScreenState
	{
		/// <summary>Nothing to show: the screen closes.</summary>
		public static readonly CustomerScreenState Off = new CustomerScreenState { Mode = CustomerScreenMode.Idle };

		public CustomerScreenMode Mode { get; set; }
		public string Title { get; set; } = string.Empty;
		public System.Collections.Generic.IList<CustomerScreenLine> Lines { get; set; } = new CustomerScreenLine [0];
		public double Subtotal { get; set; }
		public double Discount { get; set; }
		public double Vat { get; set; }
		public double Total { get; set; }
		/// <summary>The index of the line changed last; -1 for none.</summary>
		public int ChangedLine { get; set; } = -1;
		public double Received { get; set; }
		public double Change { get; set; }
		public CustomerScreenMessage Message { get; set; }
	}

	/// <summary>
	/// The state of the customer-facing screen that the sales pages feed (a bill, a message) and the
	/// screen's controller listens to (<see cref="Changed"/>). Shown only while a sales page is active.
	/// </summary>
	public static class CustomerScreen
	{
		private static int activeCount;

		public static CustomerScreenState Current { get; private set; } = CustomerScreenState.Off;

		/// <summary>How long the thank-you state stays before the welcome one, in seconds.</summary>
		public static int PaidSeconds { get; set; } = 5;

		public static event EventHandler<CustomerScreenState> Changed;

		/// <summary>A sales page opened: the screen welcomes the customer.</summary>
		public static void Activate ()
		{
			activeCount++;
			if (Current.Mode == CustomerScreenMode.Idle)
				Set (new CustomerScreenState { Mode = CustomerScreenMode.Welcome });
		}

		/// <summary>A sales page closed: with none left the screen goes off.</summary>
		public static void Deactivate ()
		{
			activeCount = Math.Max (0, activeCount - 1);
			if (activeCount == 0)
				Set (CustomerScreenState.Off);
		}

		/// <summary>Shows the lines and totals of an operation.</summary>
		public static void ShowOperation (Operation operation, string title = null)
		{
			if (operation == null) {
				Clear ();
				return;
			}
			OperationDetail [] details = operation.DetailsBase.Cast<OperationDetail> ().Where (d => d.ItemId > 0 || !string.IsNullOrEmpty (d.ItemName)).ToArray ();
			if (details.Length == 0) {
				Clear ();
				return;
			}
			CustomerScreenLine [] lines = details.Select (d => new CustomerScreenLine {
				Name = d.ItemName, Note = d.Note, Quantity = d.Quantity, Price = d.OriginalPriceOut,
				Discount = d.Discount, Total = d.Quantity * d.PriceOut
			}).ToArray ();
			double subtotal = details.Sum (d => d.Quantity * d.OriginalPriceOut);
			double total = details.Sum (d => d.Quantity * d.PriceOut);
			Set (new CustomerScreenState {
				Mode = CustomerScreenMode.Bill, Title = title ?? Translator.GetString ("Invoice"), Lines = lines,
				Subtotal = subtotal, Discount = subtotal - total, Vat = details.Sum (d => d.Quantity * d.VAT),
				Total = total, ChangedLine = lines.Length - 1
			});
		}

		public static void ShowMessage (string title, string subtitle = null, CustomerScreenTone tone = CustomerScreenTone.Info)
		{
			Set (new CustomerScreenState {
				Mode = CustomerScreenMode.Message,
				Message = new CustomerScreenMessage { Title = title ?? string.Empty, Subtitle = subtitle ?? string.Empty, Tone = tone }
			});
		}

		/// <summary>Shows the message; after the seconds (above 0) the screen goes back to the welcome state unless it changed.</summary>
		public static void ShowMessage (string title, string subtitle, CustomerScreenTone tone, int seconds)
		{
			ShowMessage (title, subtitle, tone);
			CustomerScreenState shown = Current;
			if (seconds > 0)
				GLib.Timeout.Add ((uint) seconds * 1000, () => {
					if (Current == shown)
						Clear ();
					return false;
				});
		}

		/// <summary>Back to the welcome state (or off, with no sales page open).</summary>
		public static void Clear ()
		{
			Set (activeCount > 0 ? new CustomerScreenState { Mode = CustomerScreenMode.Welcome } : CustomerScreenState.Off);
		}

		private static void Set (CustomerScreenState state)
		{
			Current = state;
			Changed?.Invoke (null, state);
		}
	}
}
