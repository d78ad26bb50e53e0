/*
 * Lists the items of the group chosen in a combo beside the find box, each priced for the price
 * group and, when a location id is given, with the quantity held there. Each reload of the list
 * goes through GetAllEntities, which reads the combo's group and fills the quantity dictionary
 * before the columns read it. The Groups... button opens the item groups chooser and then refills
 * the combo.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The items: code, name, bar code, measure and the price of the price group; with a location, the
	/// quantity available there too. Those of the group chosen are shown; Groups... edits the groups.
	/// </summary>
	public class ChooseEditItem : ChooseEdit<Item, ItemsGroup>
	{
		private readonly long? locationId;
		private readonly PriceGroup priceGroup;
		private Dictionary<long, double> available;
		private ComboBoxText cboItemsGroup;

		public ChooseEditItem (bool pickMode = false)
		{
			this.pickMode = pickMode;
			Initialize ();
		}

		/// <summary>The items whose texts hold the filter, priced for the price group, with what the location has.</summary>
		public ChooseEditItem (long locationId, PriceGroup priceGroup, string filter, bool pickMode)
		{
			this.locationId = locationId;
			this.priceGroup = priceGroup;
			this.filter = filter;
			this.pickMode = pickMode;
			Initialize ();
		}

		protected override void InitializeForm ()
		{
			// The base already fills the list here, while cboItemsGroup is still null, so GroupId
			// is null and all items load; LoadGroups below then changes the combo, and its Changed
			// handler reloads the list.
			base.InitializeForm ();
			cboItemsGroup = new ComboBoxText { Name = "cboItemsGroup" };
			cboItemsGroup.Changed += (o, e) => ReinitializeGrid ();
			tblFilter.Attach (new Label (Translator.GetString ("Group:")), 2, 0, 1, 1);
			tblFilter.Attach (cboItemsGroup, 3, 0, 1, 1);
			LoadGroups (null);
			AppendExtraButton (Translator.GetString ("Groups..."), null, (o, e) => {
				using ChooseEditItemsGroup groups = new ChooseEditItemsGroup (GroupId);
				// When the groups chooser is cancelled, the group shown stays; when OK is pressed
				// with no row selected, GetSelectedGroup gives null and the combo falls back to
				// All.
				bool picked = groups.Run () == ResponseType.Ok;
				LoadGroups (picked ? groups.GetSelectedGroup ()?.Id : GroupId);
			}).Name = "btnItemsGroups";
		}

		/// <summary>The group the list shows; null for all.</summary>
		private long? GroupId => long.TryParse (cboItemsGroup?.ActiveId, NumberStyles.Integer, CultureInfo.InvariantCulture, out long id) ? id : null;

		/// <summary>Fills the group choice (All, then the groups), the group of that id chosen.</summary>
		private void LoadGroups (long? selected)
		{
			cboItemsGroup.RemoveAll ();
			cboItemsGroup.Append (string.Empty, Translator.GetString ("All"));
			foreach (ItemsGroup group in ItemsGroup.GetAllFlat ())
				cboItemsGroup.Append (group.Id.ToString (CultureInfo.InvariantCulture), group.Name);
			// After RemoveAll nothing is active, so an id that no longer exists leaves Active
			// below zero and the next lines choose All.
			cboItemsGroup.ActiveId = selected?.ToString (CultureInfo.InvariantCulture) ?? string.Empty;
			if (cboItemsGroup.Active < 0)
				cboItemsGroup.Active = 0;
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Items");
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Code"), i => i.Code);
			AddColumn (Translator.GetString ("Name"), i => i.Name);
			AddColumn (Translator.GetString ("Bar code"), i => i.BarCode);
			AddColumn (Translator.GetString ("Measure"), i => i.MUnit);
			// The parameterless constructor leaves priceGroup at its default value.
			AddColumn (Translator.GetString ("Price"), i => Number.ToString (priceGroup == PriceGroup.Wholesale ? i.WholesalePrice : i.PriceOut, 2));
			// An item with no stock rows at the location shows 0.
			if (locationId != null)
				AddColumn (Translator.GetString ("Available"), i => Number.ToString (available.GetValueOrDefault (i.Id)));
		}

		protected override void GetAllEntities ()
		{
			entities = Item.GetAll (GroupId);
			if (locationId == null)
				return;
			// A new dictionary on each reload, one summed quantity per item, so a stock row
			// dropped since the last load no longer counts.
			available = new Dictionary<long, double> ();
			using IDataReader reader = BusinessDomain.DataAccessProvider.ExecuteReader (
				"SELECT GoodID, SUM(Qtty) FROM store WHERE ObjectID = @location GROUP BY GoodID", new DbParam ("location", locationId));
			while (reader.Read ())
				available [reader.GetInt64 (0)] = reader.GetDouble (1);
		}

		protected override Item EditEntity (Item entity)
		{
			entity ??= new Item ();
			using EditNewItem editor = new EditNewItem (entity);
			// The same instance comes back on OK, and the base selects it by its Id.
			return editor.Run () == Gtk.ResponseType.Ok ? entity : null;
		}

		protected override bool DeleteEntity (Item entity)
		{
			// Always true: the base reloads the list only once all the selected rows are done.
			entity.Delete ();
			return true;
		}

		protected override string GetName (Item entity) => entity.Name;
	}
}
