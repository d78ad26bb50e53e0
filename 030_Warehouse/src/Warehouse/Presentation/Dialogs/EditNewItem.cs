/*
 * Edits an item through labelled rows that the EditNewEntity base lays out, then copies the rows
 * back into the item and saves it on OK. PrefetchInBackground can read the item groups for the
 * group choice on a worker thread, and the caller can hand that task to the constructor. Without
 * one, the constructor starts the read itself and waits for it. Run shows the dialog again until
 * the extra pages accept their input, then writes the fields, commits the item and saves the
 * pages, in that order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The editor of an item (a new one when none is given): code, name, three bar codes, measure, group, the
	/// purchase price and the retail and wholesale prices. OK saves it.
	/// </summary>
	public partial class EditNewItem : EditNewEntity
	{
		/// <summary>
		/// Never null: the constructor puts a new Item here when given none, and Run commits
		/// whichever object this is.
		/// </summary>
		private readonly Item item;
		private readonly Entry txtCode;
		private readonly Entry txtName;
		private readonly Entry txtBarCode;
		private readonly Entry txtBarCode2;
		private readonly Entry txtBarCode3;
		private readonly Entry txtMeasure;
		private readonly ComboBoxText cboGroup;
		private readonly Entry txtPriceIn;
		private readonly Entry txtPriceOut;
		private readonly Entry txtWholesalePrice;

		/// <summary>Starts reading the item groups the editor offers, while the caller goes on.</summary>
		public static Task<List<ItemsGroup>> PrefetchInBackground ()
		{
			return Task.Run (ItemsGroup.GetAllFlat);
		}

		public EditNewItem (Item item, Task<List<ItemsGroup>> groups = null)
			: base (Translator.GetString (item == null || item.Id <= 0 ? "New item" : "Edit item"))
		{
			this.item = item ?? new Item ();
			// Blocks until the groups are read. A prefetched task that has already finished
			// returns at once; otherwise the read starts now on the thread pool and the calling
			// thread waits for it.
			List<ItemsGroup> all = (groups ?? PrefetchInBackground ()).Result;
			txtCode = AddEntry ("txtCode", Translator.GetString ("Code:"), this.item.Code);
			txtName = AddEntry ("txtName", Translator.GetString ("Name:"), this.item.Name, true);
			txtBarCode = AddEntry ("txtBarCode", Translator.GetString ("Bar code:"), this.item.BarCode);
			txtBarCode2 = AddEntry ("txtBarCode2", Translator.GetString ("Bar code 2:"), this.item.BarCode2);
			txtBarCode3 = AddEntry ("txtBarCode3", Translator.GetString ("Bar code 3:"), this.item.BarCode3);
			txtMeasure = AddEntry ("txtMeasure", Translator.GetString ("Measure:"), this.item.MUnit);
			cboGroup = AddChoice ("cboGroup", Translator.GetString ("Group:"),
				all.Select (g => new KeyValuePair<long, string> (g.Id, g.Name)), this.item.GroupId);
			txtPriceIn = AddNumber ("txtPriceIn", Translator.GetString ("Purchase price:"), this.item.PriceIn);
			txtPriceOut = AddNumber ("txtPriceOut", Translator.GetString ("Retail price:"), this.item.PriceOut);
			txtWholesalePrice = AddNumber ("txtWholesalePrice", Translator.GetString ("Wholesale price:"), this.item.WholesalePrice);
			AddPages ();
		}

		public override ResponseType Run ()
		{
			ResponseType response;
			// An OK for which ApplyPages fails shows the dialog again; any other response leaves
			// the loop at once.
			while ((response = base.Run ()) == ResponseType.Ok && !ApplyPages ()) {
			}
			if (response != ResponseType.Ok)
				return response;
			// Every entry is trimmed, so an entry of only spaces stores an empty string.
			item.Code = txtCode.Text.Trim ();
			item.Name = txtName.Text.Trim ();
			item.BarCode = txtBarCode.Text.Trim ();
			item.BarCode2 = txtBarCode2.Text.Trim ();
			item.BarCode3 = txtBarCode3.Text.Trim ();
			item.MUnit = txtMeasure.Text.Trim ();
			item.GroupId = GetChoice (cboGroup, item.GroupId);
			item.PriceIn = GetNumber (txtPriceIn);
			item.PriceOut = GetNumber (txtPriceOut);
			item.WholesalePrice = GetNumber (txtWholesalePrice);
			item.CommitChanges ();
			SavePages ();
			return response;
		}
	}
}
