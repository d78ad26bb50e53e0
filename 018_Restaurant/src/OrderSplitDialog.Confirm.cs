using System;
using System.Collections.Generic;
using System.Linq;
using App.ItemImages;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

namespace Restaurant
{
	/// <summary>The split/merge dialog's other half: made with the page's split validators, and its Confirm.</summary>
	public partial class OrderSplitDialog
	{
		readonly List<ISplitOrderValidator> validators;

		/// <summary>Builds the dialog once, over two empty orders; <see cref="LoadOrder"/> fills it for each use.</summary>
		public OrderSplitDialog (List<ISplitOrderValidator> validators)
		{
			this.validators = validators ?? new List<ISplitOrderValidator> ();
			LeftOrder = new RestaurantOrder ();
			RightOrder = new RestaurantOrder ();
			BuildLayout ();
		}

		/// <summary>A table picked in the page's picker while this dialog asked for it: the target's table.</summary>
		public void LocationChosen (object sender, EventArgs args) => LocationWidgetHiddenHandler (sender, args);

		/// <summary>
		/// Confirm: the lines moved go to the target (the stored order of the partner, table and waiter chosen, or a new
		/// one), once every split validator agrees; both orders are saved, the board shows them again and the window closes.
		/// </summary>
		void ButtonOptionsClick (object o, EventArgs args)
		{
			if (LeftOrder == null || RightLocation == null || RightPartner == null || RightUser == null || !IsOriginalOrderDiffFromRight ())
				return;

			// LoadRightGrid has already put the moved lines into a stored target.
			RestaurantOrder target = OriginalRightOrder ?? RightOrder;
			target.LocationId = RightLocation.Id;
			target.Location = RightLocation.Name;
			target.PartnerId = RightPartner.Id;
			target.PartnerName = RightPartner.Name;
			target.UserId = RightUser.Id;
			if (target.Date == DateTime.MinValue)
				target.Date = BusinessDomain.Today;
			if (target.TimeStamp == DateTime.MinValue)
				target.TimeStamp = BusinessDomain.Now;
			if (target != RightOrder)
				foreach (RestaurantOrderDetail detail in RightOrder.Details.Where (d => !target.Details.Contains (d)))
					target.Details.Add (detail);
			foreach (RestaurantOrderDetail detail in target.Details)
				detail.LocationId = RightLocation.Id;

			foreach (ISplitOrderValidator validator in validators)
				if (!validator.ValidateSplit (LeftOrder, target, widgetType == PartitionAction.Split))
					return;

			LeftOrder.Details.RemoveAll (d => d.Quantity <= 0 && d.DetailId < 0);
			target.Details.RemoveAll (d => d.Quantity <= 0 && d.DetailId < 0);
			LeftOrder.CommitChanges (false, false);
			target.CommitChanges (false, false);
			ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Order of {0} moved to {1}, {2}, {3}"),
				LeftOrder.Location, target.Location, target.PartnerName, target.UserName));

			OriginalRightOrder = null;
			CloseWindow ();
			EntityPicker page = AppState.WbpRestaurant;
			AxisGroup shown = null;
			if (page != null) {
				page.StOrders.RefreshOrders ();
				shown = page.OrdersWidget.Children.FirstOrDefault (g => g.CustomData is RestaurantOrder order &&
					order.LocationId == target.LocationId && order.PartnerId == target.PartnerId && order.UserId == target.UserId);
				if (shown != null)
					page.OrdersWidget.SelectGroup (shown, false);
			}
			OrderChanged?.Invoke (shown, EventArgs.Empty);
		}
	}
}
