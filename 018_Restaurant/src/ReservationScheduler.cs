/*
 * Loads reservations for the profile's locations within a time window and turns a chosen
 * reservation into a new restaurant order. The two minute getters map stored profile indices to
 * minute counts, and FindReservations uses them to build the window it passes to LoadReservations,
 * keeping only reservations with a positive LotId. ConvertReservationToOrder builds the order
 * through BuildOrderFromReservation, applies price rules and adds the order to the orders widget.
 * It then sets the reservation's LotId to -1, which drops the reservation from later
 * FindReservations results, and commits the reservation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValtaTro.Widgets;

using Gtk;

using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component.Controllers;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;

namespace Restaurant
{
	public class ReservationScheduler
	{
		/// <summary>
		/// Maps the stored index 0–7 to 30, 45, 60, 75, 90, 120, 180 or 240 minutes, so index 2
		/// gives 60; any other index gives 0.
		/// </summary>
		public int GetMinutesBeforeReservation()
		{
			int _reservationConfig = 0;

			switch (AppGlobals.RestaurantProfile.MinutesBeforeReservation)
			{
				case 0:
					_reservationConfig = 30;
					break;
				case 1:
					_reservationConfig = 45;
					break;
				case 2:
					_reservationConfig = 60;
					break;
				case 3:
					_reservationConfig = 75;
					break;
				case 4:
					_reservationConfig = 90;
					break;
				case 5:
					_reservationConfig = 120;
					break;
				case 6:
					_reservationConfig = 180;
					break;
				case 7:
					_reservationConfig = 240;
					break;
				default:
					break;
			}

			return _reservationConfig;
		}

		/// <summary>
		/// Maps the stored index 0–4 to 10, 15, 30, 45 or 60 minutes; any other index gives 0.
		/// </summary>
		public int GetMinutesAfterReservation()
		{
			int _reservationConfig = 0;

			switch (AppGlobals.RestaurantProfile.MinutesAfterReservation)
			{
				case 0:
					_reservationConfig = 10;
					break;
				case 1:
					_reservationConfig = 15;
					break;
				case 2:
					_reservationConfig = 30;
					break;
				case 3:
					_reservationConfig = 45;
					break;
				case 4:
					_reservationConfig = 60;
					break;
				default:
					break;
			}

			return _reservationConfig;
		}

		/// <summary>
		/// A null time means BusinessDomain.Now. At 12:00 with 30 minutes before and 15 after, the
		/// window is 11:15–12:30 while the reservations widget is active, and 11:45–12:30
		/// otherwise. The end always reaches the before-minutes ahead.
		/// </summary>
		public List<Reservation> FindReservations(DateTime? timeNow)
		{
			var dateTime = timeNow == null ? BusinessDomain.Now : (DateTime)timeNow;

			int timeStop;

			if (AppState.ReservationsWidget.IsActive)
			{
				timeStop = GetMinutesBeforeReservation() + GetMinutesAfterReservation();
			}
			else
			{
				timeStop = GetMinutesAfterReservation();
			}

			var lazyReservations = LoadReservations(dateTime.AddMinutes(-1 * timeStop), dateTime.AddMinutes(GetMinutesBeforeReservation()));
			// The filtered items are copied into a plain list before the lazy model is disposed,
			// so the result outlives it.
			var reservationsToShow = new List<Reservation>(lazyReservations.FindAll(x => x.LotId > 0));
			lazyReservations.Dispose();

			return reservationsToShow;
		}

		public static LazyListModel<Reservation> LoadReservations(DateTime? dateReservationStart, DateTime? dateReservationStop)
		{
			_ = BusinessDomain.DataAccessProvider.FieldsTable;

			// Only locations in the profile's selected locations group are searched.
			var locationIds = from l in AppGlobals.GetLocationsToShow(AppGlobals.RestaurantProfile.LocationsGroupToShow.Key)
							  select l.Id;

			var reservations = BusinessDomain.DataAccessProvider.GetReservations<Reservation>(locationIds.ToList(), dateReservationStart, dateReservationStop);
			foreach (var reservation in reservations)
			{
				// For partner id 1, the description may hold a partner name and the description
				// joined by the separator. The first non-empty part becomes PartnerName and the
				// second, if any, the description, else an empty string.
				if (reservation.PartnerId == 1 && reservation.Description.Contains(Constants.TextsAndValues.ReservationPartnerSeparator))
				{
					var reservationValues = reservation.Description.Split(new[] { Constants.TextsAndValues.ReservationPartnerSeparator }, StringSplitOptions.RemoveEmptyEntries);
					reservation.PartnerName = reservationValues[0];
					reservation.Description = reservationValues.Length > 1 ? reservationValues[1] : string.Empty;
				}
			}

			return reservations;
		}

		public static bool ConvertReservationToOrder(Reservation reservation)
		{
			reservation.LoadDetails();

			// When the location already has restaurant orders, no order is built and false is
			// returned whatever the user answers. On OK, ConfirmDeleteOrder is also called.
			if (Location.GetAllLocationsWithRestaurantOrders().Contains(reservation.LocationId))
			{
				var message = Translator.GetString("If you transform this reservation to new order, the order $currentLocName will be deleted.");
				var dialog = new MessageOkCancel(Translator.GetString("Cancel or edit the order first"), null, message, null);

				var rc = dialog.Run();
				if (rc != ResponseType.Ok)
				{
					return false;
				}

				AppState.WbpRestaurant.ChooseEditReservationsWindow.ConfirmDeleteOrder();
				return false;
			}

			//    code for transformation reservation to new order       //

			var newRestOrder = BuildOrderFromReservation(reservation);

			var partner = Partner.Cache.GetById(newRestOrder.PartnerId);
			var locationPriceGroup = Location.Cache.GetById(newRestOrder.LocationId).PriceGroup;

			// Partner id 1 is swapped for the restaurant default partner; its code and names are
			// copied, the timestamp is refreshed and the order is marked dirty.
			if (partner.Id == 1)
			{
				partner = Partner.Cache.GetById(AppGlobals.RestaurantDefaultPartner.Id);
				newRestOrder.PartnerId = partner.Id;
				newRestOrder.PartnerCode = partner.Code;
				newRestOrder.PartnerName = partner.Name;
				newRestOrder.PartnerName2 = partner.Name2;

				newRestOrder.TimeStamp = BusinessDomain.Now;
				newRestOrder.IsDirty = true;
			}

			foreach (var detail in newRestOrder.Details)
			{
				// A note containing the separator keeps only its second non-empty part, or becomes
				// empty.
				if (detail.Note.Contains(Constants.TextsAndValues.ReservationPartnerSeparator))
				{
					var noteValues = new[] { Constants.TextsAndValues.ReservationPartnerSeparator };
					noteValues = detail.Note.Split(noteValues, StringSplitOptions.RemoveEmptyEntries);
					detail.Note = noteValues.Length > 1 ? noteValues[1] : string.Empty;
				}

				// Price rules use the partner's and the location's price groups, then VAT, price,
				// total and discount are recomputed in that order.
				AppGlobals.PriceRulesOnOrder.ApplyDetailPriceRules(newRestOrder, detail, true, partner.PriceGroup, locationPriceGroup);
				detail.VATEvaluate();
				detail.PriceOutEvaluate();
				detail.TotalEvaluate();
				detail.DiscountEvaluate(detail.Discount);
			}
			// If the operation-level price rules fail, false is returned before the order is added
			// to the widget or the reservation is committed.
			if (!PriceRule.ApplyBeforeOperationSaved(newRestOrder, null, false, AppGlobals.PriceRulesOnOrder.PriceRules))
			{
				return false;
			}

			var group = AppState.WbpRestaurant.StOrders.CreateOrderGroup(null, newRestOrder);
			AppState.WbpRestaurant.OrdersWidget.Append(group);

			AppGlobals.CurrentLocation = Location.Cache.GetById(reservation.LocationId);

			reservation.LotId = -1;

			var message2 = Translator.GetString("Reservation for $location, partner $partnerName, made by $userName on $DateTime for $Persons persons is transformed to new order");
			ApplicationLogEntry.AddNew(string.Format(message2, reservation.Location, reservation.PartnerName, reservation.UserName, reservation.DateTime, reservation.Persons));

			// With the feature enabled, a setting of 0 asks first, 1 clears without asking, and 2
			// or more keeps the reservation's data.
			if (ProgramProfile.IsEnabled(ProgramProfile.DeleteReservation) && AppGlobals.RestaurantProfile.DeleteReservationsAfterOrder < 2)
			{
				if (AppGlobals.RestaurantProfile.DeleteReservationsAfterOrder == 0 &&
					Message.ShowQuestionDialog(Translator.GetString("Confirm deleting the reservation after transformation to new order?")
											   , Translator.GetString("Delete confirm")
											   , Constants.TextsAndValues.No
											   , Constants.TextsAndValues.Yes
											   , MessageButtons.Cancel | MessageButtons.Yes) != ResponseType.Yes)
				{
					// Declining still commits the LotId change, keeping persons and details.
					reservation.CommitChanges();
					return true;
				}
				reservation.Persons = 0;
				reservation.ClearDetails();
			}

			reservation.CommitChanges();
			return true;
		}

		/// <summary>
		/// Details are loaded only when DetailId is positive. Each detail whose note has the
		/// separator gets the note's second part, DetailId -1, a dirty mark, no applied price rules
		/// and recomputed amounts; other details are left as they are.
		/// </summary>
		public static RestaurantOrder BuildOrderFromReservation(Reservation reservation)
		{
			if (reservation.DetailId > 0)
			{
				reservation.LoadDetails();
			}
			var order = reservation.GetRestaurantOrder();
			foreach (var detail in order.Details)
			{
				if (detail.Note.Contains(Constants.TextsAndValues.ReservationPartnerSeparator))
				{
					var noteValues = new[] { Constants.TextsAndValues.ReservationPartnerSeparator };
					noteValues = detail.Note.Split(noteValues, StringSplitOptions.RemoveEmptyEntries);
					detail.Note = noteValues.Length > 1 ? noteValues[1] : string.Empty;
					detail.DetailId = -1;
					detail.IsDirty = true;
					detail.AppliedPriceRules = PriceRule.AppliedActions.None;
					detail.VATEvaluate();
					detail.PriceOutEvaluate();
					detail.TotalEvaluate();
					detail.DiscountEvaluate(detail.Discount);
				}
			}
			return order;
		}
	}
}
