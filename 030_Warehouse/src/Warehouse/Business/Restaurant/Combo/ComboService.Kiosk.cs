using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business.Restaurant.Combo
{
	/// <summary>
	/// A combo on a document: the combo's own line (its item at its price) followed by a line for each option
	/// picked (its item at the option's extra charge), linked to it. The component lines follow the combo line's
	/// quantity and go with it.
	/// </summary>
	public static partial class ComboService
	{
		/// <summary>Adds the combo with the options picked to the document: its own line, returned, and its components.</summary>
		public static T Build<T> (Operation<T> operation, Item item, ComboDefinition combo, ComboSelection selection, PriceGroup priceGroup, int locationId, double quantity, string note) where T : SaleDetail, new ()
		{
			T parent = NewLine (operation, locationId);
			parent.ItemEvaluate (item, priceGroup, true);
			parent.Quantity = quantity;
			parent.Note = note ?? string.Empty;
			foreach (ComboOption option in combo.Groups.SelectMany (g => g.Options)) {
				int count = selection?.CountOf (option.Id) ?? 0;
				Item optionItem = option.Item;
				if (count <= 0 || optionItem == null)
					continue;
				T child = NewLine (operation, locationId);
				child.ItemEvaluate (optionItem, priceGroup, false);
				double units = (option.Quantity > 0 ? option.Quantity : 1) * count;
				// The option's extra charge is for each pick, so one unit of the component costs its share.
				child.PriceOut = option.PriceFor (priceGroup) * count / units;
				child.PriceOutEvaluate ();
				child.ComboParent = parent;
				child.ComboOptionId = option.Id;
				child.ComboUnits = units;
				child.Quantity = units * quantity;
			}
			return parent;
		}

		private static T NewLine<T> (Operation<T> operation, int locationId) where T : SaleDetail, new ()
		{
			T line = new T { LocationId = locationId, TimeStamp = BusinessDomain.Now };
			operation.Details.Add (line);
			return line;
		}

		/// <summary>The component lines of the combo line among the lines.</summary>
		public static IEnumerable<T> Children<T> (IEnumerable<T> details, T parent) where T : SaleDetail
		{
			return details.Where (d => d.ComboParent != null && d.ComboParent == parent).ToList ();
		}

		public static bool HasChildren<T> (IEnumerable<T> details, T parent) where T : SaleDetail
		{
			return parent != null && details.Any (d => d.ComboParent == parent);
		}

		/// <summary>Takes the combo line and its components off the document.</summary>
		public static void Remove<T> (Operation<T> operation, T parent) where T : SaleDetail
		{
			operation.Details.RemoveAll (d => d == parent || d.ComboParent == parent);
		}

		/// <summary>Sets the combo line's quantity, and its components' with it.</summary>
		public static void SetParentQuantity<T> (Operation<T> operation, T parent, double quantity) where T : SaleDetail
		{
			parent.Quantity = quantity;
			foreach (T child in Children (operation.Details, parent))
				child.Quantity = child.ComboUnits * quantity;
		}

		/// <summary>The options picked for the combo line, worked out from its component lines.</summary>
		public static ComboSelection InferSelection<T> (ComboDefinition combo, IEnumerable<T> details, T parent) where T : SaleDetail
		{
			ComboSelection selection = new ComboSelection { ItemId = combo.ItemId };
			List<ComboOption> options = combo.Groups.SelectMany (g => g.Options).ToList ();
			foreach (T child in Children (details, parent)) {
				ComboOption option = options.FirstOrDefault (o => o.Id == child.ComboOptionId && child.ComboOptionId != 0)
					?? options.FirstOrDefault (o => o.ItemId == child.ItemId);
				if (option == null || Number.IsZero (parent.Quantity))
					continue;
				double perCombo = child.Quantity / parent.Quantity / (option.Quantity > 0 ? option.Quantity : 1);
				selection.Add (option.Id, (int) Math.Round (perCombo));
			}
			return selection;
		}

		/// <summary>The components of the combo line in a line of text ("2 × Fries, Cola"); with quantities per combo when asked.</summary>
		public static string ComponentsText<T> (IEnumerable<T> details, T parent, bool withQuantities) where T : SaleDetail
		{
			return string.Join (", ", Children (details, parent).Select (child => {
				double perCombo = Number.IsZero (parent.Quantity) ? child.ComboUnits : child.Quantity / parent.Quantity;
				return withQuantities && Math.Abs (perCombo - 1) > 0.0000001 ? Quantity.ToString (perCombo) + " × " + child.UnitItemName : child.UnitItemName;
			}));
		}
	}
}
