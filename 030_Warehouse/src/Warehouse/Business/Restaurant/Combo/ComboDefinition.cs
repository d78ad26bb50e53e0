using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Business.Restaurant.Combo
{
	/// <summary>A combo (menu) item: groups of options the customer picks from.</summary>
	public partial class ComboDefinition
	{
		/// <summary>The combos known, by their item's id.</summary>
		public class ComboCache
		{
			private readonly Dictionary<long, ComboDefinition> combos = new Dictionary<long, ComboDefinition> ();

			public ComboCache ()
			{
				// The combos are known by the item ids of the database open: closing it forgets them.
				BusinessDomain.Deinitialized += (o, e) => {
					lock (combos)
						combos.Clear ();
				};
			}

			public bool IsCombo (long itemId)
			{
				lock (combos)
					return combos.ContainsKey (itemId);
			}

			public ComboDefinition Get (long itemId)
			{
				lock (combos)
					return combos.TryGetValue (itemId, out ComboDefinition combo) ? combo : null;
			}

			public void Set (ComboDefinition combo)
			{
				lock (combos)
					combos [combo.ItemId] = combo;
			}
		}

		public static ComboCache Cache { get; } = new ComboCache ();

		public long ItemId { get; set; }

		/// <summary>The items a combo is made of: it is available while each has one not sold out.</summary>
		public List<List<long>> GroupItemIds { get; } = new List<List<long>> ();
	}

	/// <summary>The items marked sold out for the day.</summary>
	public static class SoldOutList
	{
		private static readonly HashSet<long> soldOut = new HashSet<long> ();

		/// <summary>The ids of the items sold out now.</summary>
		public static HashSet<long> Get ()
		{
			lock (soldOut)
				return new HashSet<long> (soldOut);
		}

		public static void Set (long itemId, bool isSoldOut)
		{
			lock (soldOut) {
				if (isSoldOut)
					soldOut.Add (itemId);
				else
					soldOut.Remove (itemId);
			}
		}
	}

	public static partial class ComboService
	{
		/// <summary>Whether every group of the combo has an item not sold out.</summary>
		public static bool IsAvailable (ComboDefinition combo, ICollection<long> soldOut)
		{
			return combo != null && combo.GroupItemIds.All (g => g.Any (id => !soldOut.Contains (id)));
		}
	}
}
