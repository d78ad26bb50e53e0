/*
 * Saves, finalizes, merges and transfers restaurant orders that are shown as groups in
 * ordersWidget, and rebuilds each group's detail rows. SaveOrder stamps missing times and runs the
 * price-rule confirmation. It then either commits the order or hands it to FinalizeOrder, which
 * sends kitchen, fiscal and receipt output through the device manager. RefreshOrderWidget reloads
 * details, runs ApplyPriceRules2, and recreates one row per visible detail. MergeIntoGroup and
 * TransferOrderItems copy details field by field into a target order, then refresh the widget and
 * totals. The lastOrderFinalized field carries FinalizeOrder's outcome back to SaveOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Widgets;

namespace Restaurant {

	public partial class EntityPicker:MainWindowBase  {

		/// <summary>
		/// Reset to false at the start of every FinalizeOrder attempt and set to true only after
		/// FinalizeOperation returns. SaveOrder reads it immediately after calling FinalizeOrder.
		/// </summary>
		private bool lastOrderFinalized;

		/// <summary>
		/// Acts only when the current order is not dirty. It removes rows whose detail has zero
		/// quantity or a DetailId no longer in order.Details. Rows without a RestaurantOrderDetail
		/// in CustomData are removed too.
		/// </summary>
		public void ClearUnchangedWidgets()  {
			AxisGroup axisGroup;

			axisGroup = ordersWidget.Current();
			RestaurantOrder order;
			order = axisGroup.CustomData as RestaurantOrder;
			if(((RestaurantOrder)axisGroup.CustomData).IsDirty) return;
			Box box;
			box = axisGroup.Child as Box;
			if(box == null) return;
			// The row list is copied with ToList so rows can be removed from the box while
			// looping.
			foreach(OrderDetailRow row in box.ChildWidgets().OfType<OrderDetailRow>().ToList()) {
				RestaurantOrderDetail detail;
				if(order != null) {
					detail = row.CustomData as RestaurantOrderDetail;
					if(detail != null) {
						// For example, a row with quantity 2 and DetailId 5 stays when the order
						// still holds detail 5. A row with quantity 0 is removed either way.
						if(!Number.IsZero(detail.Quantity) && order.Details.Any(existing => existing.DetailId == detail.DetailId)) continue;
					}
				}
				row.RemoveFromParent();
			}
		}

		/// <summary>
		/// With reload true, a dirty order is left untouched so LoadDetails cannot discard unsaved
		/// edits. Merge and transfer pass false, which rebuilds the rows from the in-memory details
		/// even when the order is dirty.
		/// </summary>
		public void RefreshOrderWidget(bool reload = true)  {
			IEnumerable<PriceRule> priceRulesOnOrder;
			AxisGroup axisGroup;
			RestaurantOrder order;
			Box container;
			OrderDetailRow oc;

			axisGroup = ordersWidget.Current();
			order = axisGroup?.CustomData as RestaurantOrder;
			if(order == null) return;
			if(order.IsDirty && reload) return;
			if(reload)order.LoadDetails();
			container = axisGroup.Child as Box;
			// All existing children are removed first, so re-adding rows never duplicates them.
			if(container != null)foreach(Widget c in container.ChildWidgets().ToList()) c.RemoveFromParent();
			priceRulesOnOrder = RestaurantSession.PriceRulesOnOrder.PriceRules;
			// Price rules run before the rows are created, so the new rows show the adjusted
			// prices. This call may commit the order.
			ApplyPriceRules2(order, priceRulesOnOrder);
			foreach(RestaurantOrderDetail detail in order.Details) {
				if(RestaurantOrderPanel.ShouldShowDetail(detail)) {
					oc = stOrders.CreateRow(detail);
					(axisGroup.Child as Box)?.PackStart(oc, true, true, 0);
				}
			}
			// The check uses the full Details count, not the rows shown, so the group is removed
			// only when the order has no details at all.
			if(order.Details.Count == 0) RemoveOrderGroup(axisGroup, true);
			(axisGroup as OrderCard)?.Refresh();
			axisGroup.ShowAll();
		}

		void ApplyPriceRules2(RestaurantOrder order, IEnumerable<PriceRule> priceRules)  {
			PriceGroup partnerPriceGroup;
			PriceGroup locationPriceGroup;
			bool changed;

			// If the partner or discount-location lookup throws, the fallback is the Retail group
			// plus the price group of the session's current location.
			try {
				partnerPriceGroup = Partner.Cache.GetById(order.PartnerId).PriceGroup;
				locationPriceGroup = Location.Cache.GetById(restaurantProfile.DiscountFromLocation.Key).PriceGroup;
			} catch {
				partnerPriceGroup = PriceGroup.Retail;
				locationPriceGroup = Location.Cache.GetById(RestaurantSession.CurrentLocation.Id).PriceGroup;
			}
			changed = false;
			foreach(RestaurantOrderDetail detail in order.Details) {
				long detailId;
				// A LotId of long.MinValue marks a detail not yet tagged. It receives its own hash
				// code, the PurchaseDiscount action and LotId 1, so later passes skip this block.
				if(detail.LotId.Equals(long.MinValue)) {
					detail.PromotionForDetailHashCode = detail.GetHashCode();
					detail.AppliedPriceRules = PriceRule.AppliedActions.PurchaseDiscount;
					detail.LotId = 1;
				}
				// Rules apply only once per detail: CheckPriceRules is reset to 0 afterwards. The
				// price is first reset to the group price, so rules start from the base price
				// rather than a previously adjusted one. The real DetailId is held in detailId
				// while -1 is set, and it is restored afterwards.
				if(BusinessDomain.AppConfiguration.ApplyPriceRulesFromAndroid && detail.CheckPriceRules == 1 && detail.ReferenceDocumentId == 0) {
					detailId = detail.DetailId;
					detail.PriceOut = detail.GetGroupPriceOut(RestaurantOrder.GetPriceGroup(order.PartnerId, restaurantProfile.DiscountFromLocation.Key));
					detail.PriceOutEvaluate();
					detail.DetailId = -1L;
					detail.ApplyPriceRules(priceRules, order, partnerPriceGroup, locationPriceGroup);
					detail.CheckPriceRules = 0;
					detail.DetailId = detailId;
					changed = true;
				} else if(detail.LotId == 2) {
					detail.Lot = StringTable.GetString244();
					changed = true;
				}
				// The VAT-exempt flag is recomputed on every pass from whether VATOut is zero.
				detail.IsVATExempt = Number.IsZero(detail.VATOut);
			}
			// Commits once, and only if at least one detail was changed above.
			if(changed)order.CommitChanges(false, false);
		}

		/// <summary>
		/// Picks the first group in ordersWidget.Children that HasUnsavedOrder accepts, which need
		/// not be the selected group. If saving fails, the group is left unmarked.
		/// </summary>
		public void FinalizeSelectedOrder()  {
			RestaurantOrder order;
			AxisGroup newGroup;

			newGroup = ordersWidget.Children.FirstOrDefault(HasUnsavedOrder);
			if(newGroup == null)return;
			order = newGroup.CustomData as RestaurantOrder;
			if(!SaveOrder(order))return;
			MarkGroup(newGroup);
			if(order != null && order.Details.Count == 0)	RemoveOrderGroup(newGroup, false);
		}

		/// <summary>
		/// Returns false when the current group's box has no children. The prompt is skipped,
		/// returning true, when AskBeforeSaving is off or the reservations widget is active.
		/// </summary>
		bool ConfirmBeforeSaving()  {
			if(!((Box)ordersWidget.Current().Child).Children.Any()) return false;
			if(!restaurantProfile.AskBeforeSaving || AppState.ReservationsWidget.IsActive) return true;
			string txt;
			txt = Translator.GetString(restaurantProfile.PrintPartialCustomerReceipts ? StringTable.GetString377() : StringTable.GetString376());
			using(MessageYesNoRemember dlg = new MessageYesNoRemember(Translator.GetString(StringTable.GetString378()), string.Empty, txt, StringTable.GetString104())) {
				// A No answer returns before the remember check, so only a Yes can be remembered.
				if(dlg.Run() == ResponseType.No) return false;
				if(dlg.RememberChoice) {
					restaurantProfile.AskBeforeSaving = false;
					// SaveProfile's return value replaces the cached profile.
					restaurantProfile = restaurantProfile.SaveProfile();
				}
			}
			return true;
		}

		/// <summary>
		/// Any response other than Yes, including closing the dialog, counts as refusal. A
		/// remembered answer turns the prompt off, so later calls return true without asking,
		/// whatever was chosen.
		/// </summary>
		private bool ConfirmBeforePrinting()  {
			bool confirmed;
			confirmed = true;
			if(!restaurantProfile.AskBeforePrinting) return true;
			using(MessageYesNoRemember dlg = new MessageYesNoRemember(Translator.GetString(StringTable.GetString379()), string.Empty, Translator.GetString(StringTable.GetString380()), StringTable.GetString104())) {
				if(dlg.Run() != ResponseType.Yes) confirmed = false;
				if(dlg.RememberChoice) {
					restaurantProfile.AskBeforePrinting = false;
					restaurantProfile = restaurantProfile.SaveProfile();
					return confirmed;
				}
			}
			return confirmed;
		}

		/// <summary>
		/// Kitchen output is always requested, FiscalPrint only when printFiscal is set, and
		/// ShoppingReceipt only with partial customer receipts. All sale snapshots are rebuilt on
		/// each attempt.
		/// </summary>
		void FinalizeOrder(RestaurantOrder order, bool printFiscal = true)  {
			HardwareErrorResponse response = default;

			do {
				FinalizeAction options;
				// Clearing Retry ends the loop unless HandleHardwareError asks for another
				// attempt.
				response.Retry = false;
				lastOrderFinalized = false;
				options = FinalizeAction.Kitchen;
				if(printFiscal)options |= FinalizeAction.FiscalPrint;
				if(restaurantProfile.PrintPartialCustomerReceipts)	options |= FinalizeAction.ShoppingReceipt;
				try {
					FinalizeOperationOptions opts;
					opts = new FinalizeOperationOptions() {
						Sale = order.CreateSale(restaurantProfile.PrintOnlyNewItems),
						DeltaSale = order.CreateDeltaSale(false),
						CustomerOrderSale = order.CreateSale(restaurantProfile.PrintOnlyNewItems),
						CustomerOrderDeltaSale = order.CreateDeltaSale(true),
						RestaurantOrder = order,
						CustomerOrderTitle = Translator.GetString(StringTable.GetString381()),
						KitchenSale = order.CreateSale(true),
						KitchenDeltaSale = order.CreateDeltaSale(false),
						KitchenTitle = Translator.GetString(StringTable.GetString382()),
						Action =options
					};
					BusinessDomain.DeviceManager.FinalizeOperation(opts);
					lastOrderFinalized = true;
				} catch(HardwareErrorException exception) {
					response = BusinessDomain.DeviceManager.HandleHardwareError(exception, MessageButtons.All);
				} catch(InsufficientItemAvailabilityException ex) {
					// After a stock shortage, Retry is still false, so the loop ends with
					// lastOrderFinalized false.
					MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.GetString383()), ex.ItemName), ErrorSeverity.Critical, ex);
				}
			} while(response.Retry);
		}

		/// <summary>
		/// Loads all orders for the same location and partner and merges only when more than one
		/// exists. Returns true when no merge is needed or the merge completes. Returns false when
		/// the user declines or MergeOperation is restricted.
		/// </summary>
		bool MergeIntoGroup(AxisGroup currentAxisGroup, RestaurantOrder order)  {
			LazyListModel<RestaurantOrder> restaurantOrders;
			restaurantOrders = RestaurantOrder.Get(order.LocationId, order.PartnerId);
			if(restaurantOrders.Count>1)	{
				string question;
				question = Translator.GetString(StringTable.GetString384());
				if(Message.ShowQuestionDialog(Translator.GetString(StringTable.GetString385()), question, StringTable.GetString159(), StringTable.GetString104())!=ResponseType.Yes)	return false;
				if(AccessRights.IsRestricted(AccessRights.MergeOperation, true, false)) return false;
				List<AxisGroup> groupsToDestroy;
				// Collects the dirty groups other than the current one before any details are
				// copied. They are removed after the merge.
				groupsToDestroy = ordersWidget.Children.Where(m=>m.CustomData!=currentAxisGroup.CustomData).Select(m=>m).Where(m=>(m.CustomData as RestaurantOrder).IsDirty).Select(m=>m).ToList();
				foreach(RestaurantOrder ro in restaurantOrders) {
					// Orders by the same user as the target, including the target itself if
					// listed, are skipped. Each other order is emptied and committed after its
					// details are copied.
					if(ro.UserId!=order.UserId) {
						ro.LoadDetails();
						foreach(RestaurantOrderDetail detail in ro.Details) {
							OperationDetail detl;
							detl = (OperationDetail)order.AddNewDetail();
							Item item;
							item = Item.Cache.GetById(detail.ItemId);
							detl.LocationId = detail.LocationId;
							detl.Item = item;
							detl.ItemId = detail.ItemId;
							detl.ItemName = detail.ItemName;
							detl.ItemGroupId = detail.ItemGroupId;
							detl.Quantity = detail.Quantity;
							detl.Note = detail.Note;
							detl.TimeStamp = detail.TimeStamp;
							((RestaurantOrderDetail)detl).IsPicked = detail.IsPicked;
							detl.Lot = detail.Lot;
							// LotId 1 keeps ApplyPriceRules2 from treating the copied details as
							// untagged.
							detl.LotId = 1;
							detl.Discount = detail.Discount;
							detl.DiscountValue = detail.DiscountValue;
							detl.ManualDiscount = detail.ManualDiscount;
							detl.AppliedPriceRules = detail.AppliedPriceRules;
							detl.PromotionForDetailHashCode = detail.PromotionForDetailHashCode;
							detl.VatGroup = item.GetVATGroup();
							detl.SetVATExempt(order.IsVATExempt);
							detl.PriceIn = detl.GetItemPriceIn(item);
							detl.OriginalPriceOut = detail.OriginalPriceOut;
							detl.PriceOut = detail.PriceOut;
							detl.VATEvaluate();
							detl.DiscountEvaluate(detl.Discount);
							detl.PriceOutEvaluate();
							detl.TotalEvaluate();
							detl.IsDirty = false;
						}
						ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString386()), ro.Location, ro.PartnerName, ro.UserName, order.Location, order.PartnerName, order.UserName));
						ro.ClearDetails(true);
						ro.CommitChanges(true, true);
					}
				}
				foreach(AxisGroup group in groupsToDestroy) {
					RemoveOrderGroup(group, false);
				}
				// The old row box is destroyed and replaced. RefreshOrderWidget(false) then
				// rebuilds the rows once more, with price rules applied, without reloading.
				currentAxisGroup.Child.Destroy();
				currentAxisGroup.Child = new Box(Orientation.Vertical, 0);
				foreach(RestaurantOrderDetail detail in order.Details) {
					OrderDetailRow newDetail;

					newDetail = stOrders.CreateRow(detail);
					(currentAxisGroup.Child as Box)?.PackStart(newDetail, true, true, 0);
				}
				currentAxisGroup.CustomData = order;
				ordersWidget.Show();
				currentAxisGroup.ShowAll();
				RefreshOrderWidget(false);
				UpdateTotals();
			}
			restaurantOrders.Dispose();
			return true;
		}
		/// <summary>
		/// Looks for the group matching the target's location, partner and user. If none matches,
		/// axisGroup ends as the last group iterated, or null when there are no groups.
		/// </summary>
		void TransferOrderItems(RestaurantOrder source, RestaurantOrder target)  {
			AxisGroup axisGroup;
			axisGroup = null;
			foreach(AxisGroup group in ordersWidget.Children) {
				axisGroup = group;
				if(axisGroup.CustomData is RestaurantOrder currentOrder)if(currentOrder.LocationId == target.LocationId && currentOrder.PartnerId == target.PartnerId && currentOrder.UserId == target.UserId) break;
			}
			foreach(RestaurantOrderDetail detail in source.Details) {
				OperationDetail detl;
				detl = (OperationDetail)target.AddNewDetail();
				Item item;
				item = Item.Cache.GetById(detail.ItemId);
				detl.LocationId = detail.LocationId;
				detl.Item = item;
				detl.ItemId = detail.ItemId;
				detl.ItemName = detail.ItemName;
				detl.ItemGroupId = detail.ItemGroupId;
				detl.Quantity = detail.Quantity;
				detl.Note = detail.Note;
				detl.TimeStamp = detail.TimeStamp;
				((RestaurantOrderDetail)detl).IsPicked = detail.IsPicked;
				detl.Lot = detail.Lot;
				detl.LotId = 1;
				detl.Discount = detail.Discount;
				detl.DiscountValue = detail.DiscountValue;
				detl.ManualDiscount = detail.ManualDiscount;
				detl.AppliedPriceRules = detail.AppliedPriceRules;
				detl.PromotionForDetailHashCode = detail.PromotionForDetailHashCode;
				detl.VatGroup = item.GetVATGroup();
				detl.SetVATExempt(target.IsVATExempt);
				detl.PriceIn = detl.GetItemPriceIn(item);
				detl.PriceOut = detail.PriceOut;
				detl.VATEvaluate();
				detl.DiscountEvaluate(detl.Discount);
				detl.PriceOutEvaluate();
				detl.TotalEvaluate();
			}
			ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString387()), source.Location, source.PartnerName, source.UserName, target.Location, target.PartnerName, target.UserName));
			// The source is annulled and committed before the rules are applied to the target and
			// the target is committed.
			source.Annul(true);
			source.CommitChanges(false, false);
			RestaurantSession.PriceRulesOnOrder.ApplyRulesToOperation(target);
			target.Commit();
			ordersWidget.Hide();
			RemoveOrderGroup(null, false);
			// The found group is selected and the selection handler is called directly so
			// dependent UI updates.
			ordersWidget.SelectGroup(axisGroup, true);
			OnOrdersSelectionChanged(axisGroup, EventArgs.Empty);
			RefreshOrderWidget(false);
			UpdateTotals();
		}

		/// <summary>
		/// Details with a DateTime.MinValue timestamp are stamped with BusinessDomain.Now. The
		/// price-rule confirmation can cancel the save.
		/// </summary>
		bool SaveOrder(RestaurantOrder order, bool finalize = true, bool printFiscal = true)  {
			foreach(RestaurantOrderDetail detail in order.Details) {
				if(detail.TimeStamp.Equals(DateTime.MinValue))detail.TimeStamp = BusinessDomain.Now;
			}
			if(!RestaurantSession.PriceRulesOnOrder.ApplyBeforeSaveConfirmed(order)) return false;
			// With partial receipts on, the order is finalized even when finalize is false.
			// Otherwise, it is only committed, with logging flags taken from the configuration.
			if(restaurantProfile.PrintPartialCustomerReceipts || finalize) {
				FinalizeOrder(order, printFiscal);
				// A failed finalization returns false before the log entry and UI updates.
				if(!lastOrderFinalized) return false;
			} else {
				order.CommitChanges(RestaurantSession.AppConfig.LogAllChangesInOperations, RestaurantSession.AppConfig.LogAllChangesInOperations);
			}
			ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString388()), order.Location, order.PartnerName, order.UserName));
			MarkGroup(null);
			UpdateButtonStates(order);
			UpdateDiscountLabel(order, Double.MinValue);
			return true;
		}
	}
}
