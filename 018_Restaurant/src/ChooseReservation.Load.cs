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

		/// <summary>
		/// The chooser's own columns (guest, telephone, e-mail, persons, when, table, active) and its list's handlers: the
		/// preview and Edit and Start follow the row chosen, rows let go or past are highlighted, the filter's text follows the list's.
		/// </summary>
		void JoinGrid ()
		{
			InitializeColumns ();
			grid.CellFocusIn += grid_CellFocusIn;
			grid.SelectionChanged += grid_SelectionChanged;
			grid.CellStyleProvider = grid_CellStyleProvider;
			grid.AutoFilterChanged += grid_AutoFilterChanged;
			grid.AutoFilterApplied += grid_AutoFilterApplied;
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
