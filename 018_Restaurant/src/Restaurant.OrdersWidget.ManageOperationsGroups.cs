/*
 * Manages the restaurant order cards in the shared orders widget. Cards are rebuilt from the
 * global order list, filtered by the locations being shown. When an item is picked, an order group
 * is chosen or created, and the item is either merged into a matching line or added as a new row.
 * The shared chosenDetail field marks the highlighted line: it is set when a line is created,
 * merged or tapped, and UpdateChosenRows syncs every row's Chosen flag from it. Adding a new row
 * scrolls scrolledWindow, so RefreshOrders must have created it first.
 */
using System;
using System.Linq;
using Warehouse.Business.Licensing;
using Warehouse.Component;

namespace Restaurant;

public class RestaurantOrderPanel
{
	/// <summary>
	/// Matched by reference, or by a positive DetailId, in IsChosenDetail.
	/// </summary>
	private Warehouse.Business.Operations.RestaurantOrderDetail chosenDetail;

	/// <summary>
	/// Stays null until the first RefreshOrders call creates it.
	/// </summary>
	protected Gtk.ScrolledWindow scrolledWindow;

	public Gtk.ScrolledWindow ScrolledWindow
	{
		get { return scrolledWindow; }
	}

	/// <summary>
	/// Filtro Ordini in corso
	/// </summary>
	public void RefreshOrders()
	{
		// Only orders whose location belongs to the profile's configured location group become
		// cards.
		var orders = AppGlobals.AllOrders.Where(q => IsLocationShown(q.LocationId)).ToList();

		// Each call clears the widget and appends one new card per order, so cards built earlier
		// are discarded.
		AppState.WbpRestaurant.OrdersWidget.Clear();

		foreach (var order in orders)
		{
			var location = Warehouse.Business.Entities.Location.Cache.GetById(order.LocationId);

			var group = CreateOrderGroup(location, order);

			AppState.WbpRestaurant.OrdersWidget.Append(group, true);
		}

		// The scroll container is created and attached once; later calls only queue a redraw.
		if (scrolledWindow == null)
		{
			scrolledWindow = new Gtk.ScrolledWindow()
			{
				HscrollbarPolicy = Gtk.PolicyType.Never,
				VscrollbarPolicy = Gtk.PolicyType.Automatic,
				KineticScrolling = true,
			};

			AppState.WbpRestaurant.OrdersWidget.AttachTo(scrolledWindow);
		}

		AppState.WbpRestaurant.OrdersWidget.QueueDraw();
	}

	public static bool IsLocationShown(long locationId)
	{
		// Each call fetches the configured group's location list afresh and looks for the id among
		// their Ids.
		return AppGlobals.GetLocationsToShow(AppGlobals.RestaurantProfile.LocationsGroupToShow.Key).Select(b => b.Id).Contains(locationId);
	}

	/// <summary>
	/// Rimuove group vuoto
	/// </summary>
	public void RemoveEmptyOrders()
	{
		// Removes the card of any order that is not dirty and has no details.
		foreach (Warehouse.AxisWidgets.AxisGroup axisGroup in AppState.WbpRestaurant.OrdersWidget.Children)
		{
			var order = axisGroup.CustomData as Warehouse.Business.Operations.RestaurantOrder;

			if (!order.IsDirty && order.Details.Count == 0)
				AppState.WbpRestaurant.RemoveOrderGroup(axisGroup, true);
		}
	}

	public static bool ContainsOrder(Warehouse.Business.Operations.RestaurantOrder order)
	{
		// Compares by content through AreSameOrder rather than by reference, so a different object
		// with matching ids counts as already shown.
		return AppState.WbpRestaurant.OrdersWidget.Children.Select(q => q.CustomData as Warehouse.Business.Operations.RestaurantOrder).Any(other => AreSameOrder(order, other));
	}

	private static bool AreSameOrder(Warehouse.Business.Operations.Operation order, Warehouse.Business.Operations.Operation other)
	{
		// Two orders match when location, partner and user ids are all equal; timestamps and
		// details are ignored.
		return other.LocationId == order.LocationId && other.PartnerId == order.PartnerId && other.UserId == order.UserId;
	}

	public Warehouse.AxisWidgets.AxisGroup CreateOrderGroup(Warehouse.Business.Entities.Location location, Warehouse.Business.Operations.RestaurantOrder order, bool showDetails = true)
	{
		OrderCard card = new OrderCard();
		var orderLocation = location ?? Warehouse.Business.Entities.Location.Cache.GetById(order.LocationId);

		// In reservation mode, the label is a translated caption plus the formatted date and time.
		// Otherwise it joins table name, time, partner and user with separators, and the title is
		// the table name alone.
		if (AppState.ReservationsWidget.IsActive)
		{
			card.Label = Warehouse.Business.Translator.GetString(Localization.StringTable.GetString215()) + Localization.StringTable.GetString216() + Warehouse.Business.BusinessDomain.GetFormattedDateTime(order.TimeStamp);
			card.Title = card.Label;
		}
		else
		{
			card.Label = orderLocation.Name + Localization.StringTable.GetString217() + Warehouse.Business.BusinessDomain.GetFormattedTime(order.TimeStamp) + Localization.StringTable.GetString218() + order.PartnerName + Localization.StringTable.GetString218() + order.UserName;
			card.Title = orderLocation.Name;
		}

		var box = new Gtk.Box(Gtk.Orientation.Vertical, 0);

		// Uses a non-short-circuit and of two bools. Rows are built only for dirty orders with
		// showDetails set, so other cards get an empty box.
		if (order.IsDirty & showDetails)
		{
			foreach (Warehouse.Business.Operations.RestaurantOrderDetail detail in order.Details)
			{
				// A LotId of int.MinValue marks a detail to be tagged as a promotion keyed on its
				// own hash code. Setting LotId to 1 means a later call skips it.
				if (detail.LotId.Equals(int.MinValue))
				{
					detail.PromotionForDetailHashCode = detail.GetHashCode();
					detail.AppliedPriceRules = Warehouse.Business.Entities.PriceRule.AppliedActions.Promotion;
					detail.LotId = 1;
				}
				// Hides lines with zero quantity unless they were already sent.
				if (ShouldShowDetail(detail))
				{
					var row = CreateRow(detail);

					box.PackStart(row, true, true, 0);
				}
			}
		}

		card.LabelPosition = Warehouse.AxisWidgets.ValtaTroition.TopLeft;
		// Every lookup in this class finds the order through the card's CustomData.
		card.CustomData = order;
		card.Add(box);
		card.Refresh();
		card.GrabFocus();
		card.ShowAll();

		return card;
	}

	/// <summary>
	/// Auto analise per decidere se usare o no l'operazione corrente, per ora da cliente e tavolo
	/// </summary>
	public void SelectOrderGroup(long partnerId, bool useCurrent = false)
	{
		// Stays true unless a matching group is found or useCurrent is set.
		var createNew = true;

		var location = AppGlobals.CurrentLocation;

		var group = AppState.WbpRestaurant.OrdersWidget.Current();

		if (!useCurrent)
		{
			foreach (Warehouse.AxisWidgets.AxisGroup axisGroup in AppState.WbpRestaurant.OrdersWidget.Children)
			{
				var order = axisGroup.CustomData as Warehouse.Business.Operations.RestaurantOrder;

				// In reservation mode, the first group at the current location is taken. A new
				// order is still created when that group's label contains the given string table
				// text.
				if (order != null && AppState.ReservationsWidget.IsActive && order.LocationId == location.Id)
				{
					createNew = axisGroup.Label.Contains(Localization.StringTable.GetString219());

					group = axisGroup;

					break;
				}

				// Otherwise a group matches if it holds no order, or if its order is at this
				// location, belongs to the logged user, and has either the requested or the
				// current partner. The first match wins.
				if (order == null || (order.LocationId == location.Id && order.UserId == Warehouse.Business.BusinessDomain.LoggedUser.Id && (order.PartnerId == partnerId || order.PartnerId == AppGlobals.CurrentPartner.Id)))
				{
					group = axisGroup;

					createNew = false;

					break;
				}
			}
		}
		else
		{
			createNew = false;
		}

		if (createNew)
		{
			AddNewOrder();
		}
		else
		{
			// In reservation mode, the group found by the loop only decides createNew; the
			// selection itself goes to the widget's current group.
			if (AppState.ReservationsWidget.IsActive)
				group = AppState.WbpRestaurant.OrdersWidget.Current();

			AppState.WbpRestaurant.OrdersWidget.SelectGroup(group, false);
			AddDetailToGroup(group);
		}

		// Fires after either path, with the current group as sender.
		OrderChanged?.Invoke(AppState.WbpRestaurant.OrdersWidget.Current(), EventArgs.Empty);
	}

	/// <summary>
	/// Crea nuova operazione da selezionata
	/// </summary>
	public void AddNewOrder()
	{
		var order = new Warehouse.Business.Operations.RestaurantOrder();

		var location = AppGlobals.CurrentLocation;

		// Partner and timestamp come from the reservation widget in reservation mode. Otherwise
		// they come from the current partner and the present time.
		if (AppState.ReservationsWidget.IsActive)
		{
			order.PartnerId = AppState.ReservationsWidget.ChosenPartner.Id;
			order.PartnerCode = AppState.ReservationsWidget.ChosenPartner.Code;
			order.PartnerName = AppState.ReservationsWidget.ChosenPartner.Name;
			order.PartnerName2 = AppState.ReservationsWidget.ChosenPartner.Name2;

			order.TimeStamp = AppState.ReservationsWidget.ReservationDate;
		}
		else
		{
			order.PartnerId = AppGlobals.CurrentPartner.Id;
			order.PartnerCode = AppGlobals.CurrentPartner.Code;
			order.PartnerName = AppGlobals.CurrentPartner.Name;
			order.PartnerName2 = AppGlobals.CurrentPartner.Name2;

			order.TimeStamp = Warehouse.Business.BusinessDomain.Now;
		}

		order.LocationId = location.Id;
		order.Location = location.Name;

		// The logged user is recorded both as the order's user and as its logged user.
		order.LoggedUserId = order.UserId = Warehouse.Business.BusinessDomain.LoggedUser.Id;
		order.LoggedUserName = order.UserName = Warehouse.Business.BusinessDomain.LoggedUser.Name;

		order.SetVATExempt(false);

		var detail = CreateDetail(order);

		// A null detail means the item could not be added, so the order is dropped: no card is
		// appended and CurrentPartner is not reset.
		if (detail == null)
			return;

		chosenDetail = detail;

		var group = CreateOrderGroup(location, order);

		AppState.WbpRestaurant.OrdersWidget.Append(group, true);
		AppState.WbpRestaurant.MarkCurrentOrder();

		// Resets the partner to the default so the next order does not inherit this one.
		AppGlobals.CurrentPartner = AppGlobals.RestaurantDefaultPartner;
	}

	/// <summary>
	/// Aggoiunge nuovo prodotto/servizio alla comanda passata per riferimento
	/// </summary>
	public void AddDetailToGroup(Warehouse.AxisWidgets.AxisGroup group)
	{
		// Declared outside the loop so the merge branch below works on the last row and detail
		// inspected.
		var row = (OrderDetailRow)null;

		var detail = (Warehouse.Business.Operations.RestaurantOrderDetail)null;

		var flag_new_Item = true;

		var l_order = group.CustomData as Warehouse.Business.Operations.RestaurantOrder;

		// Non aggiungi elemento all'ammonto se già presente
		if (AppGlobals.RestaurantProfile.CombineOperationDetailsWhileOrdering && EntityPicker.Combo == null)
		{
			var children = (group.Child as Gtk.Box)?.Children;

			if (children != null)
			{
				foreach (var child in children)
				{
					row = child as OrderDetailRow;

					if (row != null)
					{
						detail = row.CustomData as Warehouse.Business.Operations.RestaurantOrderDetail;
					}

					if (detail == null || (IsSameItem(detail, AppGlobals.CurrentItem) && detail.Note.Equals(EntityPicker.Note) && detail.IsDirty && !detail.IsComboChild && (l_order == null || !Warehouse.Business.Restaurant.Combo.ComboService.HasChildren(l_order.Details, detail))))
					{
						flag_new_Item = false;

						break;
					}
				}
			}
		}

		// In trial mode, an order that already has more than 4 details accepts nothing more,
		// merges included. For example, the 6th pick is refused.
		if (l_order != null && l_order.Details.Count > 4 && AppGlobals.LicenseConsumer.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Trial)
		{
			Warehouse.Presentation.Dialogs.MessageError.ShowDialog(string.Format(Warehouse.Business.Translator.GetString(Localization.StringTable.GetString220()), Warehouse.Data.DataHelper.ProductName));

			return;
		}

		if (flag_new_Item)
		{
			detail = CreateDetail(l_order);

			if (detail == null)
				return;

			chosenDetail = detail;

			// Clears the old highlight before the new row exists; the new row takes its Chosen
			// flag from CreateRow.
			UpdateChosenRows(group);

			row = CreateRow(detail);

			var box = group.Child as Gtk.Box;

			if (box != null)
			{
				box.PackStart(row, true, true, 0);

				if (l_order != null)
				{
					// Combo children are packed directly after their parent row.
					foreach (var comboChild in Warehouse.Business.Restaurant.Combo.ComboService.Children(l_order.Details, detail))
					{
						box.PackStart(CreateRow(comboChild), true, true, 0);
					}
				}
			}

			group.ShowAll();

			// If the group plus a 50px margin is taller than the viewport, the view scrolls so the
			// group's bottom shows. For example, Y=400, height=300, viewport=250 gives 350>250, so
			// the value is 400+300-250+50=500. Otherwise the view scrolls to the group's top.
			if (group.Allocation.Height + 50 > scrolledWindow.Allocation.Height)
			{
				scrolledWindow.Vadjustment.Value = group.Allocation.Y + group.Allocation.Height - scrolledWindow.Allocation.Height + 50;
			}
			else
			{
				scrolledWindow.Vadjustment.Value = group.Allocation.Y;
			}
		}
		else
		{
			if (detail != null)
			{
				// Kept to compare with the new Quantity. Price rules are told the quantity changed
				// only if the two differ by more than 1e-06.
				var quantityOld = detail.Quantity;

				// A negative picker quantity adds 1, a positive one adds itself (for example, 2
				// plus a pick of 3 gives 5), and zero sets Quantity to 0.
				if (EntityPicker.Quantity < 0)
				{
					detail.UnitQuantity += 1;
				}
				else if (EntityPicker.Quantity > 0)
				{
					detail.UnitQuantity += EntityPicker.Quantity;
				}
				else
				{
					detail.Quantity = 0;
				}

				var discountFromPriceGroup = AppGlobals.CurrentPartner.PriceGroup;

				// Rules move prices from the current partner's price group to the price group of
				// the profile's discount location.
				var discountToPriceGroup = Warehouse.Business.Entities.Location.Cache.GetById(AppGlobals.RestaurantProfile.DiscountFromLocation.Key).PriceGroup;

				AppGlobals.PriceRulesOnOrder.ApplyDetailPriceRules(l_order, detail, Math.Abs(quantityOld - detail.Quantity) > 1e-06, discountFromPriceGroup, discountToPriceGroup);
			}

			if (detail != null)
			{
				detail.Note = EntityPicker.Note;

				// A negative picker price leaves the line's price untouched.
				if (EntityPicker.Price >= 0)
				{
					detail.OriginalPriceOutEvaluate(EntityPicker.Price);
				}

				if (row != null)
				{
					row.CustomData = detail;
				}

				chosenDetail = detail;

				UpdateChosenRows(group);
			}

			// Also queues a refresh of the enclosing card. Does nothing when row is null.
			RefreshRow(row);
		}

		AppState.WbpRestaurant.MarkCurrentOrder();
	}

	private static bool IsSameItem(Warehouse.Business.Operations.RestaurantOrderDetail detail, Warehouse.Business.Entities.Item item)
	{
		// Lines sold by presentation compare their unit item id instead of the item id.
		return (detail.UsesPresentation ? detail.UnitItemId : detail.ItemId) == item.Id;
	}

    public Warehouse.Business.Operations.RestaurantOrderDetail CreateDetail(Warehouse.Business.Operations.RestaurantOrder order)
    {
        var item = AppGlobals.CurrentItem;

        if (EntityPicker.Combo != null)
        {
            return CreateComboDetail(order, item);
        }

        // The price is read from the partner's price group, for the discount location, before the
        // detail is added.
        var price = item.GetPriceGroupPrice(Warehouse.Business.Operations.Operation.GetPriceGroup(order.PartnerId, AppGlobals.RestaurantProfile.DiscountFromLocation.Key));

        var detail = order.AddNewDetail();

        detail.LocationId = (int)AppGlobals.CurrentLocation.Id;

        var assignedItem = detail.AssignItem(item);

        // In trial mode, quantities above 3 in absolute value are capped. The picker's own value
        // is set to 3, so later reads see the capped value.
        if (Math.Abs(EntityPicker.Quantity) > 3 && AppGlobals.LicenseConsumer.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Trial)
        {
            Warehouse.Presentation.Dialogs.MessageError.ShowDialog(string.Format(Warehouse.Business.Translator.GetString(Localization.StringTable.GetString221()), Warehouse.Data.DataHelper.ProductName));

            EntityPicker.Quantity = 3;
        }

        // The sign is dropped; for example, a picker quantity of -2 gives 2.
        detail.UnitQuantity = Math.Abs(EntityPicker.Quantity);
        detail.Note = EntityPicker.Note;

        detail.SetVATExempt(false);

        detail.PriceIn = detail.GetItemPriceIn(assignedItem);
        // Converts to a per-unit price; for example, 12 with UnitRatio 6 gives 2.
        detail.PriceOut = price / detail.UnitRatio;

        if (EntityPicker.Price >= 0)
        {
            detail.UnitOriginalPriceOutEvaluate(EntityPicker.Price);
        }

        detail.VATEvaluate();
        detail.PriceOutEvaluate();
        detail.TotalEvaluate();

        // In trial mode, a unit price of 10 or more is set to 10.
        if (detail.PriceOut >= 10 && AppGlobals.LicenseConsumer.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Trial)
        {
            Warehouse.Presentation.Dialogs.MessageError.ShowDialog(string.Format(Warehouse.Business.Translator.GetString(Localization.StringTable.GetString222()), Warehouse.Data.DataHelper.ProductName));

            detail.PriceOut = 10;
        }

        // Outside reservation mode, price rules must accept the order. Otherwise the new detail is
        // removed and null returned, which callers treat as nothing added.
        if (!AppState.ReservationsWidget.IsActive && !Warehouse.Business.Entities.PriceRule.ApplyBeforeOperationSaved(order, null, false, AppGlobals.PriceRulesOnOrder.PriceRules))
        {
            order.Details.Remove(detail);
            return null;
        }

        return detail;
    }

    private Warehouse.Business.Operations.RestaurantOrderDetail CreateComboDetail(Warehouse.Business.Operations.RestaurantOrder order, Warehouse.Business.Entities.Item item)
    {
        var comboDefinition = Warehouse.Business.Restaurant.Combo.ComboDefinition.Cache.Get(item.Id);

        // An item without a combo definition yields null, so no line is added.
        if (comboDefinition == null)
        {
            return null;
        }

        var priceGroup = Warehouse.Business.Operations.Operation.GetPriceGroup(order.PartnerId, AppGlobals.RestaurantProfile.DiscountFromLocation.Key);

        // The combo is built with the absolute picker quantity. On rule failure,
        // ComboService.Remove undoes it.
        var detail = Warehouse.Business.Restaurant.Combo.ComboService.Build(order, item, comboDefinition, EntityPicker.Combo, priceGroup, (int)AppGlobals.CurrentLocation.Id, Math.Abs(EntityPicker.Quantity), EntityPicker.Note);

        if (!AppState.ReservationsWidget.IsActive && !Warehouse.Business.Entities.PriceRule.ApplyBeforeOperationSaved(order, null, false, AppGlobals.PriceRulesOnOrder.PriceRules))
        {
            Warehouse.Business.Restaurant.Combo.ComboService.Remove(order, detail);
            return null;
        }

        return detail;
    }

	public OrderDetailRow CreateRow(Warehouse.Business.Operations.OperationDetail detail)
	{
		// Tapping a chosen row clears the selection; tapping any other row chooses it.
		var row = new OrderDetailRow(detail) { Chosen = IsChosenDetail(detail) };

		row.Tapped += delegate
		{
			ChooseRow(row.Chosen ? null : row);
		};

		// Row events are re-raised on this class with the row as sender.
		row.EditRequested += delegate(object _, EventArgs e)
		{
			DetailButtonClicked?.Invoke(row, e);
		};

		row.StepRequested += delegate(object _, int i)
		{
			DetailStepRequested?.Invoke(row, i);
		};

		row.DropRequested += delegate(object _, EventArgs e)
		{
			DetailDropRequested?.Invoke(row, e);
		};

		return row;
	}

	public static void RefreshRow(Gtk.Widget widget)
	{
		var row = widget as OrderDetailRow;

		if (row == null) return;

		row.Refresh();
		row.ShowAll();

		// Walks up to the nearest OrderCard and queues only that card's refresh.
		for (var parent = row.Parent; parent != null; parent = parent.Parent)
		{
			var card = parent as OrderCard;

			if (card != null)
			{
				card.QueueRefresh();
				return;
			}
		}
	}

	public static bool ShouldShowDetail(Warehouse.Business.Operations.OperationDetail detail)
	{
		return OrderDetailRow.IsSent(detail) || !Warehouse.Data.Number.IsZero(detail.Quantity);
	}

    public Warehouse.Business.Operations.RestaurantOrderDetail ChosenDetail
	{
		get { return chosenDetail; }
	}

	public bool IsChosenDetail(Warehouse.Business.Operations.OperationDetail detail)
	{
		if (chosenDetail == null || detail == null) return false;

		// An unsaved detail (DetailId 0 or less) matches only by reference. A saved one also
		// matches another object with the same DetailId.
		return ReferenceEquals(detail, chosenDetail) || (chosenDetail.DetailId > 0 && detail.DetailId == chosenDetail.DetailId);
	}

	/// <summary>
	/// Metodo click su una riga di dettaglio operazione.
	/// </summary>
	public void ChooseRow(OrderDetailRow row)
	{
		// Passing null clears the selection for all rows of the current group.
		chosenDetail = row?.Detail;

		UpdateChosenRows(AppState.WbpRestaurant.OrdersWidget.Current());
	}

	// Aggiorna la visiva della riga scelta
	private void UpdateChosenRows(Warehouse.AxisWidgets.AxisGroup group)
	{
		var box = group?.Child as Gtk.Box;

        if (box != null)
        {
            // Each detail row in the group is recomputed against the current chosenDetail.
            foreach (var dd in box.ChildWidgets().OfType<OrderDetailRow>())
            {
                dd.Chosen = IsChosenDetail(dd.Detail);
            }
		}
	}

    /// <summary>
    /// Aggiorna il riferimento all'operazione su gli altri gruppi se non sono in modifica
    /// </summary>
    public void MergeIntoExistingOrder(Warehouse.Business.Operations.RestaurantOrder order)
    {
        // Replaces the order object on the first other card that is not dirty and matches by
        // location, partner and user. The current card is never touched.
        var current = AppState.WbpRestaurant.OrdersWidget.Current();
        var children = AppState.WbpRestaurant.OrdersWidget.Children;
        
        foreach (var group in children)
        {
            if (!ReferenceEquals(group, current))
            {
                var ordine = group.CustomData as Warehouse.Business.Operations.RestaurantOrder;
                if (ordine != null && 
                    !ordine.IsDirty && 
                    AreSameOrder(order, ordine))
                {
                    group.CustomData = order;
                    (group as OrderCard)?.QueueRefresh();
                    break;
                }
            }
        }
    }

	public void RefreshAllRows()
	{
		foreach (Warehouse.AxisWidgets.AxisGroup group in AppState.WbpRestaurant.OrdersWidget.Children)
		{
			(group as OrderCard)?.QueueRefresh();
		}
	}

	public bool HasOrders()
	{
		// True when any card's order is dirty.
		return AppState.WbpRestaurant.OrdersWidget.Children.Any(q => ((Warehouse.Business.Operations.RestaurantOrder)q.CustomData).IsDirty);
	}

	public static bool HasSavedDetails(Warehouse.Business.Operations.RestaurantOrder order)
	{
		if (order.Details.Count > 0)
		{
			// True when any detail has a DetailId of 0 or more; an order with no details returns
			// false.
			return order.Details.Max(q => q.DetailId) > -1;
		}

		return false;
	}

	public event EventHandler OrderChanged;

	public event EventHandler DetailButtonClicked;

	public event EventHandler<int> DetailStepRequested;

	public event EventHandler DetailDropRequested;
}
