using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;

namespace Warehouse.Business.Restaurant.Combo
{
	public partial class ComboDefinition
	{
		/// <summary>The groups the customer picks from, in their order.</summary>
		public List<ComboGroup> Groups { get; } = new List<ComboGroup> ();

		/// <summary>The groups shown to the customer: those with options.</summary>
		public IEnumerable<ComboGroup> VisibleGroups => Groups.Where (g => g.Options.Count > 0);

		/// <summary>The free modifiers offered with the item (no extra charge), noted on its line.</summary>
		public List<string> Modifiers { get; } = new List<string> ();
	}

	/// <summary>One group of a combo: the customer picks between MinSelect and MaxSelect of its options (MaxSelect 0: no upper limit).</summary>
	public class ComboGroup
	{
		public string Name { get; set; }

		public int MinSelect { get; set; }

		public int MaxSelect { get; set; }

		public List<ComboOption> Options { get; } = new List<ComboOption> ();
	}

	/// <summary>One option of a combo group: an item, its quantity in the combo and its extra charge.</summary>
	public class ComboOption
	{
		public long Id { get; set; }

		public long ItemId { get; set; }

		public Item Item => Item.Cache.GetById (ItemId);

		public double Quantity { get; set; } = 1;

		public bool IsDefault { get; set; }

		/// <summary>The extra charge for this option in the retail price group.</summary>
		public double Extra { get; set; }

		/// <summary>The extra charge for this option in the wholesale price group.</summary>
		public double ExtraWholesale { get; set; }

		/// <summary>The option's extra charge for a price group.</summary>
		public double PriceFor (PriceGroup priceGroup)
		{
			return priceGroup == PriceGroup.Wholesale ? ExtraWholesale : Extra;
		}
	}

	/// <summary>The options picked for one combo, each with how many times.</summary>
	public partial class ComboSelection
	{
		public long ItemId { get; set; }

		public Dictionary<long, int> Picks { get; } = new Dictionary<long, int> ();

		public void Add (long optionId, int count)
		{
			Picks.TryGetValue (optionId, out int had);
			Picks [optionId] = had + count;
		}

		/// <summary>The selection of a combo item from the options picked, one pick per id (a guest's phone sends them so).</summary>
		public static ComboSelection FromOptionIds (long itemId, IEnumerable<long> optionIds)
		{
			ComboSelection selection = new ComboSelection { ItemId = itemId };
			foreach (long optionId in optionIds ?? Enumerable.Empty<long> ())
				selection.Add (optionId, 1);
			return selection;
		}

		public int CountOf (long optionId)
		{
			return Picks.TryGetValue (optionId, out int count) ? count : 0;
		}
	}

	/// <summary>A combo's price for one unit with the options picked.</summary>
	public class ComboQuote
	{
		public double BasePrice { get; set; }

		public double Extras { get; set; }

		public double UnitTotal => BasePrice + Extras;
	}

	public static partial class ComboService
	{
		/// <summary>Whether an option can be picked: it has an item and that item is not sold out.</summary>
		public static bool OptionAvailable (ComboOption option, ICollection<long> soldOut)
		{
			return option?.ItemId > 0 && (soldOut == null || !soldOut.Contains (option.ItemId));
		}

		/// <summary>Whether a selection keeps each group's min/max rule and picks nothing sold out; the reason when not.</summary>
		public static bool Validate (ComboDefinition combo, ComboSelection selection, ICollection<long> soldOut, out string error)
		{
			error = string.Empty;
			if (combo == null)
				return true;

			foreach (ComboGroup group in combo.Groups) {
				int picked = 0;
				foreach (ComboOption option in group.Options) {
					int count = selection?.CountOf (option.Id) ?? 0;
					if (count > 0 && !OptionAvailable (option, soldOut)) {
						error = string.Format (Translator.GetString ("{0} is sold out."), option.Item?.Name);
						return false;
					}
					picked += count;
				}

				if (picked < group.MinSelect) {
					error = string.Format (Translator.GetString ("Choose at least {0} in {1}."), group.MinSelect, group.Name);
					return false;
				}
				if (group.MaxSelect > 0 && picked > group.MaxSelect) {
					error = string.Format (Translator.GetString ("Choose at most {0} in {1}."), group.MaxSelect, group.Name);
					return false;
				}
			}

			return true;
		}

		/// <summary>The price of one combo: its item's price in the price group plus the extra charges of the options picked.</summary>
		public static ComboQuote Quote (ComboDefinition combo, ComboSelection selection, PriceGroup priceGroup)
		{
			Item item = Item.Cache.GetById (combo.ItemId);
			var quote = new ComboQuote { BasePrice = item == null ? 0 : priceGroup == PriceGroup.Wholesale ? item.WholesalePrice : item.RetailPrice };
			foreach (ComboOption option in combo.Groups.SelectMany (g => g.Options))
				quote.Extras += option.PriceFor (priceGroup) * (selection?.CountOf (option.Id) ?? 0);

			return quote;
		}
	}
}
