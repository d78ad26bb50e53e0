extern alias app026;
using System;
using System.Linq;
using app026::App.Export;
using Buffers;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;
using PurchaseDetail = Buffers.PurchaseDetail;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's tools of the File menu: delete history, delete and replace item.</summary>
	public class HistoryTests : DatabaseTest
	{
		private readonly Item bread;

		public HistoryTests ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			bread = new Item { Code = "B", Name = "Bread", PriceIn = 1, PriceOut = 2 }.CommitChanges ();
		}

		private static T Find<T> (Widget root, string name = null) where T : Widget
		{
			return Gui.Descendants (root).OfType<T> ().First (w => name == null || w.Name == name);
		}

		private double Scalar (string sql)
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<double> (sql, new DbParam ("id", bread.Id));
		}

		private void Buy (double quantity, int daysAgo)
		{
			PurchaseOperation purchase = new PurchaseOperation { LocationId = 1, PartnerId = 1, Date = DateTime.Today.AddDays (-daysAgo) };
			PurchaseDetail line = new PurchaseDetail ();
			line.SetItem (bread);
			line.Quantity = quantity;
			purchase.Details.Add (line);
			purchase.Commit ();
		}

		private static void Respond (ResponseType response)
		{
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (response));
		}

		[Fact]
		public void DeleteHistoryClosesTheStockBeforeTheDateChosen ()
		{
			Buy (10, 10);
			Buy (4, 0);

			Gui.Start (() => DeleteHistoryMenuLauncher.StartForm (null));
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgDeleteHistory");
			Window dialog = Gui.Get (() => DialogBase.TopWindow);
			Gui.Start (() => Find<Button> (dialog, "btnPickDate").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != dialog && DialogBase.TopWindow != null);
			Gui.Run (() => Find<Calendar> (DialogBase.TopWindow).Date = DateTime.Today.AddDays (-2));
			Respond (ResponseType.Ok);
			Gui.WaitFor (() => DialogBase.TopWindow == dialog);
			Gui.Start (() => Find<Button> (dialog, "btnOK").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != null && Gui.Descendants (DialogBase.TopWindow).OfType<Label> ().Any (l => l.Text == "The history was deleted."));
			Respond (ResponseType.Ok);
			Gui.WaitFor (() => DialogBase.TopWindow == null || !DialogBase.TopWindow.Modal);

			Assert.Equal (0, Scalar ("SELECT COUNT(*) FROM operations WHERE OperType <> 4 AND Date < date('now', 'localtime', '-2 days')"));
			Assert.Equal (10, Scalar ("SELECT SUM(Sign * Qtty) FROM operations WHERE GoodID = @id AND OperType = 4"));
			Assert.Equal (14, Scalar ("SELECT SUM(Qtty) FROM store WHERE GoodID = @id"));
			Assert.Equal (BusinessDomain.GetFormattedDate (DateTime.Today.AddDays (-2)), ConfigEntry.GetByName (DeleteHistoryDialog.LAST_DELETE_HISTORY, 1).Value);
		}
	}
}
