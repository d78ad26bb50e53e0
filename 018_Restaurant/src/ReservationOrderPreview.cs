/*
 * Shows a reservation's restaurant order details in a preview grid with the partner, location and
 * user fields hidden. Each load stores the reservation, then refreshes totals and edit mode and
 * rebuilds and binds the grid.
 */
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component.ListView;

namespace Restaurant;

public class ReservationOrderPreview : Warehouse.Presentation.Preview.PreviewOperation<Reservation, RestaurantOrderDetail>
{
	public ReservationOrderPreview()
	{
		Initialize();
	}

	private void Initialize()
	{
		PartnerVisible = false;
		LocationVisible = false;
		UserVisible = false;

		LoadReservation(null);
	}

	public override void LoadOperation(object value)
	{
		LoadReservation((Reservation)value);
	}

	private void LoadReservation(Reservation reservation)
	{
		operation = reservation;

		SetOperationTotalAndEditMode();
		InitializeGrid();
		BindGrid();
	}

	/// <summary>
	/// These overrides are empty and do not call the base, so neither hook sets up its price
	/// column.
	/// </summary>
	protected override void InitializePurchasePriceColumn(ColumnController column)
	{
	}

	protected override void InitializeSalePriceColumn(ColumnController column)
	{
	}
}
