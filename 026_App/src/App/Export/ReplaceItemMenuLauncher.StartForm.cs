using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
	public partial class ReplaceItemMenuLauncher
	{
		/// <summary>
		/// Asks for the item to delete and the one to put in its place, then moves the documents and
		/// the stock of the first to the second and deletes the first.
		/// </summary>
		internal static void StartForm (FrmMain mainForm)
		{
			Item deleteItem, replacementItem;
			using (DeleteReplaceItemDialog dialog = new DeleteReplaceItemDialog ()) {
				if (dialog.Run () != ResponseType.Ok)
					return;
				deleteItem = dialog.deleteItem;
				replacementItem = dialog.replacementItem;
			}

			ReplaceItem (deleteItem, replacementItem);
			MessageError.ShowDialog (string.Format (Translator.GetString ("\"{0}\" was replaced by \"{1}\"."), deleteItem.Name, replacementItem.Name),
				ErrorSeverity.Information, null, MessageButtons.OK);
		}

		/// <summary>
		/// In one transaction: the document lines and waiter orders of the deleted item name the
		/// replacement, its stock is added to the replacement's (same location and lot) and the item
		/// is marked deleted.
		/// </summary>
		internal static void ReplaceItem (Item deleteItem, Item replacementItem)
		{
			if (deleteItem.Id == replacementItem.Id)
				throw new ArgumentException ("Items can not be same");

			DataProvider dp = BusinessDomain.DataAccessProvider;
			DbParam oldId = new DbParam ("old", deleteItem.Id), newId = new DbParam ("new", replacementItem.Id);
			using (DbTransaction transaction = new DbTransaction (dp)) {
				dp.ExecuteNonQuery ("UPDATE operations SET GoodID = @new WHERE GoodID = @old", oldId, newId);
				dp.ExecuteNonQuery ("UPDATE waiterorders SET GoodID = @new WHERE GoodID = @old", oldId, newId);
				dp.ExecuteNonQuery ("INSERT OR IGNORE INTO store (ObjectID, GoodID, Qtty, Price, Lot, LotID, LotOrder) " +
					"SELECT ObjectID, @new, 0, Price, Lot, LotID, LotOrder FROM store WHERE GoodID = @old", oldId, newId);
				dp.ExecuteNonQuery ("UPDATE store SET Qtty = Qtty + (SELECT IFNULL(SUM(s.Qtty), 0) FROM store s WHERE s.GoodID = @old " +
					"AND s.ObjectID = store.ObjectID AND s.LotID = store.LotID) WHERE GoodID = @new", oldId, newId);
				dp.ExecuteNonQuery ("DELETE FROM store WHERE GoodID = @old", oldId);
				deleteItem.Delete ();
				transaction.Complete ();
			}
		}
	}
}
