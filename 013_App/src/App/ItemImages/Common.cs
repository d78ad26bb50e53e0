/*
 * Holds a user picker and a static store of state and helpers shared across the point-of-sale
 * screens. The picker lists non-deleted users sorted by code, formats each entry as name and code,
 * and finds a user by name, code or card. ShellState keeps screen metrics, the active profiles and
 * a few timed caches: default partners for five minutes and location lists for two. Setting a
 * profile or calling ResetCaches empties the matching caches, so the next read queries again. The
 * remaining members build text styles, fetch order lists filtered by the current user, and adjust
 * a sale's last line to absorb a rounding difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccessRestrictions;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Component;
using Warehouse.AxisWidgets;
using Warehouse.Presentation;

namespace App.ItemImages
{
	public class UserListScreen : ElementPicker<User>
	{
		protected override void LoadElements ()
		{
			// Users with id 1 and deleted users are left out of the list.
			allElements = new List<User> (from u in User.GetAll ()
				where u.Id != 1 && !u.Deleted
				select u);
			// Sorts by code, ignoring case under invariant culture; the array built next keeps
			// this order for display and index lookups.
			allElements.Sort ((x, y) => string.Compare (x.Code, y.Code, StringComparison.InvariantCultureIgnoreCase));
			elementsArray = allElements.ToArray ();
		}
		
		protected override void LoadStrings ()
		{
			strChooseElement = Translator.GetString ("Choose a user...");
			strElementNotFound = Translator.GetString ("User not found");
		}
		
		protected override string MatchesSearch (int index)
		{
			// Shows an entry as "Name (Code)".
			return string.Format ("{0} ({1})", elementsArray[index].Name,
				elementsArray[index].Code);
		}
		
		protected override User MatchesSearch (string criteria)
		{
			// A typed search string is looked up as a card value rather than matched against
			// names.
			return User.GetByCard (criteria);
		}

		protected override bool MatchesSearch (User element)
		{
			var strSearch = searchElement.Text.ToLowerInvariant ();
			// Matches case-insensitively on a substring of either name or code, so "ann" matches
			// the name "Joanna" or the code "ANN01".
			return (element.Name.ToLowerInvariant ().Contains (strSearch)) || (element.Code.ToLowerInvariant ().Contains (strSearch));
		}

		public UserListScreen () : base (-1, -1)
		{
		}
	}

	public static partial class ShellState
	{
		private static LazyListModel<RestaurantOrder> orders = null;
		private static readonly TimeSpan defaultPartnerMaxAge = TimeSpan.FromMinutes (5);
		private static readonly TimeSpan locationsToShowMaxAge = TimeSpan.FromMinutes (2);
		/// <summary>
		/// Maps a location group id to the time its list was built and the list itself; every
		/// access locks on this dictionary.
		/// </summary>
		private static readonly Dictionary<long, KeyValuePair<DateTime, List<Location>>> locationsToShow = new Dictionary<long, KeyValuePair<DateTime, List<Location>>> ();

		public static LicenseConsumer LicenseConsumer { get; } = new LicenseConsumer ();

		private static int screenWidth;
		public static int ScreenWidth {
			get {
				// Divides the stored width by the monitor count, using at least 1, and never
				// returns less than 600: 3840 across 2 monitors gives 1920, and 1000 across 2
				// gives 500, raised to 600.
				int width = screenWidth / Math.Max (1, ScreenInfo.MonitorCount);
				return width > 600 ? width : 600;
			}
			set {
				screenWidth = value;
			}
		}

		public static int ScreenHeight { get; set; }

		public static bool CompactScreen {
			get {
				return ScreenInfo.Height < 800;
			}
		}

		public static int ToolbarIconSize {
			get {
				return CompactScreen ? 32 : 48;
			}
		}

		public static int GroupButtonHeight {
			get {
				// Below 600 the height is 30, from 600 to 799 it is 34, and from 800 up it is 40.
				if (ScreenInfo.Height < 600) {
					return 30;
				} else if (ScreenInfo.Height < 800) {
					return 34;
				}
				return 40;
			}
		}

		public static SalesPage WbpRetail { get; set; }

		public static SalesPage WbpRestaurant { get; set; }

		public static Item CurrentItem { get; set; }

		public static object Reservations { get; set; }

		private static Partner retailDefaultPartner;
		public static Partner RetailDefaultPartner {
			get {
				// Rebuilds on first use, after ResetDefaultPartners or the RetailProfile setter
				// has cleared the field, or once the cached value is older than five minutes.
				if (retailDefaultPartner == null || DateTime.Now - retailDefaultPartnerAt > defaultPartnerMaxAge) {
					retailDefaultPartner = GetDefaultPartnerOrFallback(RetailProfile?.PartnersGroupToShow.Key);
					retailDefaultPartnerAt = DateTime.Now;
				}
				// Callers get the result of Clone, not the cached object itself.
				return (Partner) retailDefaultPartner?.Clone();
			}
		}

		private static Partner restaurantDefaultPartner;
		public static Partner RestaurantDefaultPartner {
			get {
				if (restaurantDefaultPartner == null || DateTime.Now - restaurantDefaultPartnerAt > defaultPartnerMaxAge) {
					restaurantDefaultPartner = GetDefaultPartnerOrFallback(RestaurantProfile?.PartnersGroupToShow.Key);
					restaurantDefaultPartnerAt = DateTime.Now;
				}
				return (Partner) restaurantDefaultPartner?.Clone();
			}
		}

		static DateTime restaurantDefaultPartnerAt, retailDefaultPartnerAt;
		/// <summary>
		/// A null group gives partner 1. Otherwise the group's partners are sorted by code,
		/// ignoring case, and the first is taken. An empty group gives partner 1, and so does any
		/// exception.
		/// </summary>
		static Partner GetDefaultPartnerOrFallback(long? groupId)
		{
			try {
				if (groupId == null) {
					return Partner.Cache.GetById(1);
				}
				using (var partners = Partner.GetAll((long) groupId)) {
					return partners.OrderBy(x => x.Code, StringComparer.OrdinalIgnoreCase).FirstOrDefault()
					       ?? Partner.Cache.GetById(1);
				}
			} catch {
				return Partner.Cache.GetById(1);
			}
		}

		public static void ResetDefaultPartners ()
		{
			// Only the cached objects are cleared. Each getter sees null on its next read and
			// reloads.
			retailDefaultPartner = null;
			restaurantDefaultPartner = null;
		}

		public static void ClearLocationCache ()
		{
			lock (locationsToShow) {
				locationsToShow.Clear ();
			}
		}

		public static void ResetCaches ()
		{
			ResetDefaultPartners ();
			ClearLocationCache ();
			PriceRulesOnSale?.Invalidate ();
			PriceRulesOnOrder?.Invalidate ();
		}
		
		public static Location CurrentLocation { get; set; }
		
		private static Partner currentPartner;
		public static Partner CurrentPartner {
			get {
				// The first read takes a copy of the restaurant default partner and keeps it until
				// it is assigned. Assigning null brings the default back on the next read.
				if (currentPartner == null)
					currentPartner = RestaurantDefaultPartner;

				return currentPartner;
			}
			set {
				currentPartner = value;
			}
		}

		public static ConfigurationHolder AppConfig { get; set; }
		
		private static RetailProfile retailProfile;
		public static RetailProfile RetailProfile {
			get {
				return retailProfile;
			}
			set {
				retailProfile = value;
				// Clears the retail default partner because it is chosen from this profile's
				// partner group.
				retailDefaultPartner = null;
			}
		}

		private static RestaurantProfile restaurantProfile;
		public static RestaurantProfile RestaurantProfile {
			get {
				return restaurantProfile;
			}
			set {
				restaurantProfile = value;
				restaurantDefaultPartner = null;
				// Also clears the location cache, because GetLocationsToShow reads this profile's
				// default-table settings.
				ClearLocationCache ();
			}
		}
		
		public static ShiftSettingsProfileDB ShiftSettingProfile { get; set; }
		public static ShiftSettingsGlobalDB ShiftSettingsGlobal { get; set; }
		
		public static OperationPriceRuleService<Sale, SaleDetail> PriceRulesOnSale { get; set; }
		
		public static OperationPriceRuleService<RestaurantOrder, RestaurantOrderDetail> PriceRulesOnOrder { get; set; }
		
		public static LazyListModel<RestaurantOrder> AllOrders {
			get {
				// Each read disposes the model returned by the previous read, so a caller must not
				// keep an earlier result.
				orders?.Dispose ();
				
				// When the restriction check returns true, the query is filtered by the logged-in
				// user's id; otherwise all orders are loaded.
				if (RestrictionChecks.RequireRestriction (RestrictionChecks.SeeOperationsFromAnotherUsers, false, false)) {
					orders = RestaurantOrder.Get (null, null, BusinessDomain.LoggedUser.Id, null, null);
				} else {
					orders = RestaurantOrder.Get (null, null, null, null, null);
				}
				
				return orders;
			}
		}

		public static PangoStyle CreatePangoStyle (string text, PangoStyle.TextSize size = PangoStyle.TextSize.Medium, string foreColor = null, bool bold = true, bool strikethrough = false, bool italics = false, bool underline = false)
		{
			var textsize = size;

			// Resize text for small screens
			if (ScreenInfo.Height < 600) {
				switch (size) {
				case PangoStyle.TextSize.VerySmall:
					textsize = PangoStyle.TextSize.Tiny;
					break;
				case PangoStyle.TextSize.Smaller:
					textsize = PangoStyle.TextSize.VerySmall;
					break;
				case PangoStyle.TextSize.Medium:
					textsize = PangoStyle.TextSize.Small;
					break;
				case PangoStyle.TextSize.Big:
					textsize = PangoStyle.TextSize.Medium;
					break;
				case PangoStyle.TextSize.Huge:
					textsize = PangoStyle.TextSize.Big;
					break;
				}
			}

			var st = new PangoStyle {
				Bold = bold,
				Italic = italics,
				Strikethrough = strikethrough,
				Size = textsize,
				Text = text,
				Underline = underline,
				Color = GetLabelColor ()
			};
			
			// A given text colour is set through ColorText on top of the theme label colour.
			if (foreColor != null) {
				st.ColorText = foreColor;
			}
			
			return st;
		}
		
		public static void ApplyLabelStyle (Gtk.Label gtkLabel, bool bold)
		{
			// The bold flag picks which size fragment goes into the font description built on the
			// next line.
			string fontSize = bold ? StringTable.GetString213 () : StringTable.GetString80 ();
			CssHelper.SetFontCss (gtkLabel, ExtraFonts.FromString (StringTable.GetString214 () + fontSize + StringTable.GetString215 ()));
			CssHelper.SetForegroundCss (gtkLabel, Gtk.StateType.Normal, AxisWebPalette.ToGdk (AxisTheme.DefaultTheme.TicketInk));
		}
		
		public static Gtk.Image LoadImage (string name, int width, int height)
		{
			return FormHelper.LoadImage (name ?? StringTable.GetString80 (), width, height);
		}
		
		public static Cairo.Color GetLabelColor ()
		{
			return AxisTheme.DefaultTheme.LabelInk;
		}
		
		public static void SetShortcutTooltip (Gtk.Widget w, Gtk.AccelGroup globalKeys, string actionName)
		{
			try {
				// If any step throws, the exception is logged as a warning and the widget is left
				// as it is.
				Gtk.WidgetCompat.SetAccelPath (w, KeyShortcuts.GetAccelPath (actionName), globalKeys);
				var shortcut = KeyShortcuts.LookupEntry (actionName);
				var keyStr = KeyShortcuts.KeyToString (shortcut.Key, shortcut.AccelMods, true);
				if (!string.IsNullOrWhiteSpace (keyStr)) {
					// Appends the key to the tooltip: "Save" with a shortcut of "Ctrl+S" becomes
					// "Save (Ctrl+S)".
					w.TooltipText = string.Format("{0} ({1})", w.TooltipText, keyStr);
				}
			} catch (Exception ex) {
				ErrorHandling.LogException (ex, Warehouse.Business.ErrorSeverity.Warning);
			}
		}

		/// <summary>
		/// Shows a modal dialog with a single button labelled with the message or "Ok".
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void ShowMessageDialog (object msg = null)
		{
			var md = new Gtk.Dialog (StringTable.GetString80 (), (Gtk.Window)null, Gtk.DialogFlags.Modal);
			md.AddButton (msg == null ? "Ok" : msg.ToString (), Gtk.ResponseType.Close);
			Gtk.WidgetCompat.Run (md);
			md.Destroy ();
		}

		public static List<long> GetExcludedGroupIds (List<long> source)
		{
			// Returns every group id not in source, and always includes 1. With groups 1, 2 and 3
			// and source {2}, the result is {1, 3}. With source {1, 2}, it is {3, 1}.
			var res = new List<long> (from id in ItemsGroup.GetAllFlat ().Select (x => x.Id)
				where !source.Contains (id)
				select id);
			if (!res.Contains (1)) {
				res.Add (1);
			}
			return res;
		}

		public static List<RestaurantOrder> ListOrdersForUser ()
		{
			// Applies the same user filter as AllOrders, copies the rows into a list and disposes
			// the model before returning.
			using (var orders = RestaurantOrder.Get (
				null, null, RestrictionChecks.RequireRestriction (RestrictionChecks.SeeOperationsFromAnotherUsers, false, false) ?
					(long?)BusinessDomain.LoggedUser.Id
					: null, null, null)) {
				return orders.ToList ();
			}
		}

		public static void RefreshOrders ()
		{
			if (RestrictionChecks.RequireRestriction (RestrictionChecks.SeeOperationsFromAnotherUsers, false, false)) {
				orders = RestaurantOrder.Get (null, null, BusinessDomain.LoggedUser.Id, null, null);
			} else {
				orders = RestaurantOrder.Get (null, null, null, null, null);
			}
		}

		public static List<Location> GetLocationsToShow (long locGroupId)
		{
			lock (locationsToShow) {
				// A cached entry younger than two minutes is returned as a new list, so callers
				// cannot change the cache.
				if (locationsToShow.TryGetValue (locGroupId, out var cached)
				    && DateTime.Now - cached.Key < locationsToShowMaxAge) {
					return new List<Location> (cached.Value);
				}
			}

			// The lock is not held during the query, so two callers may both rebuild the same
			// entry; the later write wins.
			var startingCode = LocationsGroup.Cache.GetById (locGroupId).Code;
			// Groups are matched by code prefix, so a group whose code starts with the chosen
			// group's code is included.
			var locGroupIds = LocationsGroup.GetAllFlat ().Where (x => x.Code.StartsWith (startingCode)).Select (x => x.Id).ToList ();
			var locations = Location.GetAll ().Where (x => locGroupIds.Contains (x.GroupId)).ToList ();
			// With auto-select on, the location whose id is DiscountFromLocation.Key is added when
			// it is not already among the results.
			if (RestaurantProfile.AutoSelectDefaulTable && !locations.Any(x => x.Id == RestaurantProfile.DiscountFromLocation.Key)) {
				locations.Add (Location.Cache.GetById (RestaurantProfile.DiscountFromLocation.Key));
			}

			lock (locationsToShow) {
				locationsToShow[locGroupId] = new KeyValuePair<DateTime, List<Location>> (DateTime.Now, locations);
			}
			return new List<Location> (locations);
		}

		public static void ApplyRoundingAdjustment (Sale sale)
		{
			// Runs only for this one configured precision. The difference is the total rounded by
			// Number.Round with argument -10, minus the current total.
			if (BusinessDomain.AppConfiguration.CurrencyPrecision == -12) {
				var totalDelta = Number.Round (sale.TotalPlusVAT, -10) - sale.TotalPlusVAT;
				// Only a positive difference is applied; zero or a negative difference leaves the
				// sale unchanged.
				if (totalDelta > 0) {
					// Splits off one unit so that only one unit absorbs the difference. A last
					// line of quantity 3 becomes quantity 2 plus a cloned line of quantity 1, and
					// the difference is added to the clone's PriceOut.
					if(sale.Details.Last().Quantity > 1) {
						var saleDet = sale.Details.Last ();
						saleDet.Quantity -= 1;
						sale.Details.Add ((SaleDetail) sale.Details.Last ().Clone ());
						sale.Details.Last ().Quantity = 1;
					}

					sale.Details.Last ().PriceOut += totalDelta;
				}
			}
		}
	}
}
