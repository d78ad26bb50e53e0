using System.Linq;
using Warehouse.Business.Operations;

namespace Restaurant
{
	public partial class ReservationChooser
	{
		/// <summary>The reservations of the period again (an edit was saved).</summary>
		public void LoadReservations ()
		{
			RefreshEntities ();
		}

		/// <summary>The open order of the chosen reservation's table is deleted (the user agreed), so the reservation can start.</summary>
		public void ConfirmDeleteOrder ()
		{
			Reservation reservation = SelectedItem;
			if (reservation == null)
				return;
			foreach (RestaurantOrder order in RestaurantOrder.Get (reservation.LocationId).ToList ()) {
				order.LoadDetails ();
				order.ClearDetails (true);
				order.CommitChanges (false, false);
			}
			AppState.WbpRestaurant?.StOrders.RefreshOrders ();
		}
	}
}
