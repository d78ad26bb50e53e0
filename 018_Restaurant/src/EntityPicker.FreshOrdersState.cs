/*
 * Supplies the small callback objects EntityPicker uses as predicates and selectors over orders,
 * order details and axis groups. FreshOrdersState.Complete ends an orders refresh and merges any
 * fetched orders into the owner.
 */
using Warehouse.Business.Operations;
using Warehouse.AxisWidgets;

namespace Restaurant {
	public partial class EntityPicker : MainWindowBase {
		private sealed partial class FreshOrdersState {
			internal bool Complete() {
				// Cleared unconditionally, even when no orders are added.
				Owner.ordersRefreshInFlight = false;
				if (Owner.refreshHandler != null && fresh != null)
					Owner.AddOrders(fresh);
				return false;
			}
		}

		private sealed class DetailTotalSelector {
			public RestaurantOrder order;

			internal double SelectTotal(RestaurantOrderDetail w) {
				// Uses the VAT-inclusive original total only when the order's base discount is
				// computed on price plus VAT.
				return (!order.BaseDiscountOnPricePlusVAT) ? w.OriginalTotal : w.OriginalTotalPlusVAT;
			}
		}

		private sealed class DetailIdMatcher {
			public RestaurantOrderDetail detail;

			internal bool MatchesDetailId(RestaurantOrderDetail w) {
				return w.DetailId == detail.DetailId;
			}
		}

		private sealed class AxisGroupFilter {
			public AxisGroup currentAxisGroup;
			public RestaurantOrder order;

			internal bool IsDifferentGroup(AxisGroup w) {
				return w != currentAxisGroup;
			}

			internal bool IsOtherOrderGroup(AxisGroupOrderPair<AxisGroup, RestaurantOrder> w) {
				// Pairs with no order never match; otherwise the pair needs the same location and
				// partner but a different user.
				return w.customData != null &&
					w.customData.LocationId == order.LocationId &&
					w.customData.PartnerId == order.PartnerId &&
					w.customData.UserId != order.UserId;
			}
		}
	}
}
