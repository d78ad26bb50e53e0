using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

// What the restaurant screen (018) asks of the core besides its orders: times and amounts as text, whether a
// document may be annulled, items read by ids, the search's quantity, the log written off the main loop.
namespace Warehouse.Business
{
	public static partial class BusinessDomain
	{
		public static string GetFormattedTime (DateTime date)
		{
			return date.ToString ("t", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Whether the document may be annulled: not when it is dated before the close of operations (message
		/// says why; details is left null, so the caller does not offer to go on).
		/// </summary>
		public static bool CanAnnulOperation (Operation operation, out string message, out string details)
		{
			message = null;
			details = null;
			bool readOnly = false;
			if (operation == null) {
				message = Translator.GetString ("No document is chosen.");
				return false;
			}
			return CanEditOperation (operation, ref message, ref readOnly);
		}
	}
}

namespace Warehouse.Business.Entities
{
	public static class EntityCacheExtensions
	{
		/// <summary>The entities of the ids (those that exist), read into the cache.</summary>
		public static List<T> GetByIds<T> (this EntityCache<T> cache, long [] ids) where T : DbEntity<T>, new ()
		{
			return (ids ?? Array.Empty<long> ()).Select (cache.GetById).Where (e => e != null).ToList ();
		}
	}

	public static class ItemsGroupCacheExtensions
	{
		/// <summary>Reads every group into the cache, so the item grid and the order board find them without a query each.</summary>
		public static void EnsureCompleteLoad (this EntityCache<ItemsGroup> cache)
		{
			foreach (ItemsGroup group in ItemsGroup.GetAll ())
				cache.GetById (group.Id);
		}
	}

	public partial class ApplicationLogEntry
	{
		/// <summary>Logs the message off the main loop (a line's quantity changed on the order board).</summary>
		public static Task AddNewAsync (string message)
		{
			return Task.Run (() => AddNew (message));
		}
	}

	public partial class Item
	{
		/// <summary>
		/// The quantity typed before a code in a search ("3*CODE"): the text keeps the code, the quantity is returned
		/// (0 when none is typed or it is not a number).
		/// </summary>
		public static double GetSearchQuantity (ref string search)
		{
			if (string.IsNullOrEmpty (search))
				return 0;
			int star = search.IndexOf ('*');
			if (star < 0)
				return 0;
			string quantity = search.Substring (0, star).Trim ();
			search = search.Substring (star + 1).Trim ();
			return double.TryParse (quantity, NumberStyles.Float, CultureInfo.CurrentCulture, out double value) ? value : 0;
		}
	}

	public partial class Currency
	{
		/// <summary>The price groups a sale can be priced in, by number and name.</summary>
		public static KeyValuePair<int, string> [] GetAllSalePriceGroups ()
		{
			return Enum.GetValues<PriceGroup> ().Distinct ().Select (g => new KeyValuePair<int, string> ((int) g, Translator.GetString (g.ToString ()))).ToArray ();
		}

		/// <summary>An amount as text with that many decimals.</summary>
		public static string ToString (double value, int precision)
		{
			return ToString (value, precision, null);
		}
	}
}
