using System;
using System.Collections.Generic;
using Warehouse.Business.Entities;

namespace Warehouse.Business.Restaurant
{
	/// <summary>How the order board groups an order's lines into courses (the kitchen display's rule, with a margin).</summary>
	public static class KdsBoard
	{
		/// <summary>Lines sent within this time of each other are one course.</summary>
		public static readonly TimeSpan CourseTolerance = TimeSpan.FromMinutes (1);
	}
}

namespace Warehouse.Business.Entities
{
	public partial class Location
	{
		/// <summary>How much the table is in use (its open order's lines), so the picker of tables lists the busy ones first.</summary>
		public long UsedPosition => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM waiterorders WHERE TableID = @id",
			new Data.DbParam ("id", Id));

		/// <summary>The tables that have an open order (lines in waiterorders).</summary>
		public static List<long> GetAllLocationsWithRestaurantOrders ()
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<long> ("SELECT DISTINCT TableID FROM waiterorders WHERE Qtty <> 0 ORDER BY TableID");
		}
	}
}

namespace Warehouse.Data
{
	/// <summary>The names the restaurant screen reads its stored settings and its add-ins under.</summary>
	public static class Settings
	{
		/// <summary>The configuration the restaurant's profiles are kept in.</summary>
		public const string Database = "RestaurantProfiles";

		/// <summary>The add-in path of the business extenders (the bottle opening ones, <see cref="Presentation.IBottleOpeningExtenderAddin"/>).</summary>
		public const string Business = "/Warehouse/Business/BottleOpening";
	}
}

namespace Warehouse.Presentation
{
	/// <summary>An add-in that does what opening a bottle at the table needs (the restaurant's Open bottle).</summary>
	[ValtaTro.Addins.TypeExtensionPoint (Data.Settings.Business)]
	public interface IBottleOpeningExtenderAddin
	{
		void BottleOpening ();
	}
}
