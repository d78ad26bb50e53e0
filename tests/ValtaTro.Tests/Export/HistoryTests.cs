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

		/// <summary>Picks the row of the item chooser opened by the button of the dialog.</summary>
		private static void Pick (Window dialog, string button, int row)
		{
			Gui.Start (() => Find<Button> (dialog, button).Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != dialog && DialogBase.TopWindow != null && Gui.Descendants (DialogBase.TopWindow).OfType<TreeView> ().Any ());
			Gui.Run (() => Find<TreeView> (DialogBase.TopWindow, "grid").Selection.SelectPath (new TreePath (new [] { row })));
			Respond (ResponseType.Ok);
		}

		private static void WaitForMessage (string text)
		{
			Gui.WaitFor (() => DialogBase.TopWindow != null && Gui.Descendants (DialogBase.TopWindow).OfType<Label> ().Any (l => l.Text.Contains (text)));
		}

		[Fact]
		public void DeleteAndReplaceMovesDocumentsAndStockToTheOtherItemAndRefusesTheSameItem ()
		{
			Item rye = new Item { Code = "R", Name = "Rye bread", PriceIn = 1, PriceOut = 3 }.CommitChanges ();
			Buy (5, 3);
			PurchaseOperation purchase = new PurchaseOperation { LocationId = 1, PartnerId = 1, Date = DateTime.Today };
			PurchaseDetail line = new PurchaseDetail ();
			line.SetItem (rye);
			line.Quantity = 3;
			purchase.Details.Add (line);
			purchase.Commit ();

			Gui.Start (() => ReplaceItemMenuLauncher.StartForm (null));
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgDeleteReplaceItem");
			Window dialog = Gui.Get (() => DialogBase.TopWindow);
			Pick (dialog, "btnPickItemDelete", 0);
			Gui.WaitFor (() => DialogBase.TopWindow == dialog);
			string deleted = Gui.Get (() => Find<Entry> (dialog, "txtItemDelete").Text);
			Pick (dialog, "btnPickItemReplacement", 0);
			WaitForMessage ("Items can not be same");
			Respond (ResponseType.Ok);
			Gui.WaitFor (() => DialogBase.TopWindow == dialog);
			Assert.Equal (string.Empty, Gui.Get (() => Find<Entry> (dialog, "txtItemReplacement").Text));
			Pick (dialog, "btnPickItemReplacement", 1);
			Gui.WaitFor (() => DialogBase.TopWindow == dialog);
			Gui.Start (() => Find<Button> (dialog, "btnOK").Click ());
			WaitForMessage ("was replaced by");
			Respond (ResponseType.Ok);
			Gui.WaitFor (() => DialogBase.TopWindow == null || !DialogBase.TopWindow.Modal);

			Item gone = deleted == bread.Name ? bread : rye, kept = gone == bread ? rye : bread;
			Assert.Null (Item.GetById (gone.Id));
			Assert.Equal (8, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM store WHERE GoodID = @id", new DbParam ("id", kept.Id)));
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM operations WHERE GoodID = @id", new DbParam ("id", gone.Id)));
			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM operations WHERE GoodID = @id", new DbParam ("id", kept.Id)));
		}
	}
}
