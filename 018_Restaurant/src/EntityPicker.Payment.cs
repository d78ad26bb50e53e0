/*
 * Drives the touch-screen payment flow for the current restaurant order and the per-order actions
 * of changing partner, user, discount and VAT exemption. HandleFinishOrder runs gated steps in
 * order: access check, transaction commit, shift check, saving the order, building a sale from it,
 * adding service charge and rounding, running the payment dialog, and finalizing through the
 * device manager with retry loops for hardware errors. The handlers share the current order group
 * from ordersWidget, the saleOperation field and the isRunning flag. isRunning is set to false
 * while the payment dialog runs and set back to true on each exit after that point.
 */
using System;
using System.Runtime.CompilerServices;
using Restaurant;
using Localization;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
#nullable enable

namespace Restaurant;

public partial class EntityPicker : MainWindowBase
{
	protected override void HandleFinishOrder(object sender, EventArgs args)
	{
		// Cleared at the start of every attempt so an acknowledgement from an earlier finish
		// attempt does not carry over.
		pendingCompletionAcknowledged = false;
		if (AccessRights.A(AccessRights.SalesTouchFinishOperation, forceDisabled: true, keySensitive: false))
		{
			return;
		}
		if (!TryCommitTransaction())
		{
			return;
		}
		if (!IsShiftReady())
		{
			return;
		}
		// When the handler is called from a menu, the menu item's child is the AxisButton that
		// holds the payment type id, so the sender is swapped for it before the cast below.
		if (sender.GetType() == new MenuItem().GetType())
		{
			sender = (sender as MenuItem)?.Child;
		}
		AxisButton axisButton = sender as AxisButton;
		if (axisButton != null)
		{
			// The button's CustomData is read as a long payment type id, so each payment button
			// must carry one.
			PaymentType paymentType = PaymentType.Cache.GetById((long)axisButton.CustomData);
			// With this profile setting the handler only prints the bill and returns, so no
			// payment is recorded here.
			if (restaurantProfile.PrintBillBeforePayment)
			{
				BtnPrintReceiptClicked(sender, args);
				return;
			}
			if (!AccessRights.A(paymentType.BaseType))
			{
				MessageError.ShowDialog(string.Format(Translator.GetString("The selected payment type: {0} is disabled by access management!", (string)null), axisButton.Label), (ErrorSeverity)2, (Exception)null, (MessageButtons)1);
				return;
			}
			ConfirmBeforePrinting();
			AxisGroup axisGroup = ordersWidget.Current();
			RestaurantOrder restaurantOrder = axisGroup?.CustomData as RestaurantOrder;
			// With no selected group, or a group without data, nothing is paid and the shared
			// cleanup at the end is skipped too.
			if (axisGroup?.CustomData == null)
			{
				return;
			}
			// If merging or saving throws, the error is logged and the orders are reloaded, but
			// payment still continues with the totals recalculated below.
			try
			{
				MergeIntoGroup(axisGroup, restaurantOrder);
				if (restaurantOrder != null && restaurantOrder.IsDirty && !SaveOrder(restaurantOrder, true, true))
				{
					return;
				}
				RefreshOrderWidget(true);
			}
			catch (Exception value)
			{
				ErrorHandling.LogException(value, (ErrorSeverity)3);
				btnReloadOrders.Click(true);
			}
			UpdateTotals();
			if (restaurantOrder != null)
			{
				DateTime now = BusinessDomain.Now;
				// Date keeps only the day part while TimeStamp keeps the full current time.
				restaurantOrder.Date = now.Date;
				restaurantOrder.TimeStamp = now;
				RestaurantOrder restaurantOrder2 = restaurantOrder;
				// The combined copy keeps the original Id. It is used for the sale and its delta
				// sale, while the kitchen sale and kitchen delta below are still built from the
				// uncombined order.
				if (restaurantProfile.CombineOperationDetailsOnFinish)
				{
					restaurantOrder2 = new RestaurantOrder();
					restaurantOrder2.Populate(restaurantOrder);
					restaurantOrder2.Details.AddRange(restaurantOrder.GetCombinedDetails(false, false, true));
					restaurantOrder2.Id = restaurantOrder.Id;
				}
				saleOperation = restaurantOrder2.CreateSale(false);
				if (!DataHelper.SpaSaloonMode)
				{
					// The location is put in front of any existing note, so location "T5" with
					// note "VIP" gives "T5-VIP", and an empty note gives just "T5". The result is
					// then cut to 255 characters.
					saleOperation.Note = restaurantOrder2.Location + (saleOperation.Note.Length > 0 ? "-" + saleOperation.Note : "");
					saleOperation.Note = saleOperation.Note.Substring(0, Math.Min(saleOperation.Note.Length, 255));
				}
				Sale sale;
				try
				{
					// If the user cancels the service-charge rule confirmation, the exception is
					// logged and payment stops before any dialog opens.
					sale = RestaurantSession.PriceRulesOnSale.AddServiceCharge(saleOperation, RestaurantSession.AppConfig.VATIncluded, BusinessDomain.AppConfiguration.ConfirmPriceRules);
				}
				catch (OperationCanceledException value2)
				{
					ErrorHandling.LogException(value2, (ErrorSeverity)2);
					return;
				}
				saleOperation.LocationId = restaurantProfile.DiscountFromLocation.Key;
				if (sale != null)
				{
					// A non-null result from the service-charge step replaces the sale that gets
					// paid and finalized.
					saleOperation = sale;
				}
				RestaurantSession.ApplyRoundingAdjustment(saleOperation);
				HardwareErrorResponse hardwareErrorResponse = default(HardwareErrorResponse);
				hardwareErrorResponse.RetryWithoutPrint = false;
				// Showing the total on the customer display is retried while the hardware error
				// handler asks for a retry. Any other answer leaves the loop and payment goes on
				// without the display.
				do
				{
					hardwareErrorResponse.Retry = false;
					try
					{
						BusinessDomain.DeviceManager.DisplayTotal(restaurantOrder.TotalPlusVAT);
					}
					catch (HardwareErrorException e)
					{
						hardwareErrorResponse = BusinessDomain.DeviceManager.HandleHardwareError(e, (MessageButtons)127);
						if (!hardwareErrorResponse.Retry)
						{
							break;
						}
					}
				}
				while (hardwareErrorResponse.Retry);
				// Cleared while the payment dialog is open. Every return after this point sets it
				// back to true.
				isRunning = false;
				PaymentSettings settings = new PaymentSettings();
				EditNewPayment editNewPayment = new EditNewPayment(saleOperation, paymentType, false)
				{
					ChangeIsReturnedSensitive = false,
					ChangeIsReturned = true
				};
				if (editNewPayment.Run() != ResponseType.Ok)
				{
					isRunning = true;
					return;
				}
				// When the change is kept as a tip, the change amount is stored on the sale before
				// finalizing.
				if (editNewPayment.ChangeIsTip)
				{
					saleOperation.ChangeIsTip = editNewPayment.ChangeValue;
				}
				settings = editNewPayment.GetSettings();
				double totalReceived = editNewPayment.TotalReceived;
				BindList<Payment> originalPayments = editNewPayment.OriginalPayments;
				stItems.ShowChange(editNewPayment.ChangeValue);
				// A hardware error that asks for a retry repeats this whole block, including the
				// payment price rules and the order id refresh. Any other answer stops payment.
				do
				{
					hardwareErrorResponse.Retry = false;
					try
					{
						FinalizeAction finalizeAction = (FinalizeAction)108;
						// Receiving less than the order total adds flag 2 to the base action.
						// Otherwise flag 1 is added only if the user asked for a cash receipt.
						if (totalReceived < restaurantOrder.TotalPlusVAT)
						{
							finalizeAction |= (FinalizeAction)2;
						}
						else if (editNewPayment.PrintCashReceipt)
						{
							finalizeAction |= (FinalizeAction)1;
						}
						FinalizeOperationOptions finalizeOperationOptions = new FinalizeOperationOptions
						{
							Sale = saleOperation,
							DeltaSale = restaurantOrder2.CreateDeltaSale(false),
							KitchenSale = restaurantOrder.CreateSale(toKitchen: true),
							KitchenDeltaSale = restaurantOrder.CreateDeltaSale(false),
							KitchenTitle = Translator.GetString("PRE-BILL", (string)null),
							RestaurantOrder = restaurantOrder,
							OnSaleCommitted = OnSaleCompleted,
							Action = finalizeAction,
							FinalPayments = originalPayments,
							CustomerOrderTitle = Translator.GetString("CUSTOMER BILL", (string)null),
							Title = Translator.GetString("CUSTOMER BILL", (string)null),
							OpenFiscalParameter = MainWindowBase.openFiscalParameter
						};
						// Price rules that run on the payment set can cancel the sale here, before
						// anything is finalized.
						if (!PriceRule.ApplyOnPaymentSet<SaleDetail>(saleOperation, RestaurantSession.PriceRulesOnSale.PriceRules))
						{
							isRunning = true;
							return;
						}
						string text = restaurantOrder.RefreshRestaurantOrderId(false);
						// External payments are processed and the warning state is applied before
						// FinalizeOperation. The after-save settings step runs only once
						// finalizing has returned without an exception.
						settings.ProcessExternalPayments(saleOperation);
						ApplyWarningState(finalizeOperationOptions.Sale);
						BusinessDomain.DeviceManager.FinalizeOperation(finalizeOperationOptions);
						settings.OnAfterOperationSaved(saleOperation);
						ApplicationLogEntry.AddNew($"Για: {restaurantOrder.Location}, {restaurantOrder.PartnerName}, {restaurantOrder.UserName}. sWere successfully paid. Total: {saleOperation.Total}", $"{text} paid with an amount of: {saleOperation.Total}, Partner: {restaurantOrder.PartnerName}, Location: {restaurantOrder.Location} and by {restaurantOrder.UserName}. SaleId: {saleOperation.Id}");
						// The tip is passed on to the finish-operation handler only when tips are
						// enabled in the global shift settings.
						if (editNewPayment.ChangeIsTip && RestaurantSession.ShiftSettingsGlobal.IsTipsEnable)
						{
							OnFinishOperationClick(editNewPayment, null);
						}
					}
					catch (InsufficientItemAvailabilityException ex)
					{
						// Besides the message, the price rules applied to the sale are rolled back
						// so the order can be paid again.
						MessageError.ShowDialog(string.Format(Translator.GetString("There is insufficient quantity available for Item: {0}!", (string)null), ex.ItemName), (ErrorSeverity)1, ex, (MessageButtons)1);
						RestaurantSession.PriceRulesOnSale.RollbackOnSaveFailed(saleOperation);
						isRunning = true;
						return;
					}
					catch (HardwareErrorException e2)
					{
						hardwareErrorResponse = BusinessDomain.DeviceManager.HandleHardwareError(e2, (MessageButtons)127);
						if (hardwareErrorResponse.Retry)
						{
							continue;
						}
						isRunning = true;
						return;
					}
				}
				while (hardwareErrorResponse.Retry);
				// Shows the paid total and the amount received. A hardware failure without a retry
				// is ignored because the sale is already finalized.
				do
				{
					hardwareErrorResponse.Retry = false;
					try
					{
						BusinessDomain.DeviceManager.DisplayPayment(saleOperation.TotalPlusVAT, totalReceived);
					}
					catch (HardwareErrorException e3)
					{
						hardwareErrorResponse = BusinessDomain.DeviceManager.HandleHardwareError(e3, (MessageButtons)127);
						if (!hardwareErrorResponse.Retry)
						{
							break;
						}
					}
				}
				while (hardwareErrorResponse.Retry);
			}
		}
		// This cleanup runs after a completed payment, and also when the sender is not an
		// AxisButton. It resets the sale view, removes the order group and returns to the default
		// table.
		RestaurantSession.PriceRulesOnSale.ApplyAfterOperationSaved(saleOperation);
		RestaurantSession.CurrentItem = null;
		ResetSaleView();
		ordersWidget.Hide();
		RemoveOrderGroup(null, true);
		OnOrdersSelectionChanged(ordersWidget.Current(), EventArgs.Empty);
		isRunning = true;
		ResetToDefaultTable();
		if (restaurantProfile.AutoLogout)
		{
			OnLogoutRequested(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Clears the operation's external payments and replaces them with the given ones. It returns a
	/// negated copy of each existing non-zero payment (only quantity and type kept), unioned with
	/// the external payments. A payment of 20 of type 3 yields one of -20 of type 3.
	/// </summary>
	protected List<Payment> MergeExternalPayments(Operation operation, params Payment[] externalPayments)
	{
		operation.ExternalPayments.Clear();
		operation.ExternalPayments.AddRange(externalPayments);
		return operation.Payments.Where((Payment c) => c.Quantity != 0.0).Select((Payment t) => new Payment
		{
			Quantity = 0.0 - t.Quantity,
			TypeId = t.TypeId
		}).Union(externalPayments)
			.ToList();
	}

	/// <summary>
	/// With no operation given, the current saleOperation is used. With no location given, the
	/// operation's own LocationId is the key. The state is changed only when that key is found in
	/// canUseLocationIdWarning with the value true.
	/// </summary>
	private void ApplyWarningState(Operation? operation = null, long? locationId = null)
	{
		if (operation == null)
		{
			operation = saleOperation;
		}
		if (canUseLocationIdWarning.TryGetValue(locationId.GetValueOrDefault(operation.LocationId), out var value) && value)
		{
			operation.SetState((OperationState)(-2));
		}
	}

	private void ChangeOrderPartner(object sender, EventArgs args)
	{
		if (AccessRights.A(AccessRights.ChangePartner, forceDisabled: true, keySensitive: false))
		{
			return;
		}
		// The picker lists partners from the group configured in the restaurant profile.
		PartnerPicker partnerPicker = new PartnerPicker(restaurantProfile.PartnersGroupToShow.Key);
		if (!(ordersWidget.Current().CustomData is RestaurantOrder restaurantOrder))
		{
			return;
		}
		// Barcode scans are unsubscribed while the picker dialog is open and subscribed again on
		// both paths, so a scan during selection does not reach OnBarcodeScanned.
		PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
		PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
		// The order's partner changes only when a partner is chosen and its id differs from the
		// current one.
		if (partnerPicker.ShowDialog() is Partner partner && restaurantOrder.PartnerId != partner.Id)
		{
			PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
			PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
			ChangeOrderPartner(restaurantOrder, partner);
		}
		else
		{
			PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
			PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
		}
	}

	private void ChangeOrderUser(object sender, EventArgs args)
	{
		// Cancelling the picker, having no order in the current group, or picking the same user
		// leaves the order unchanged.
		if (new UserPicker().ShowDialog() is User user && ordersWidget.Current().CustomData is RestaurantOrder restaurantOrder && restaurantOrder.UserId != user.Id)
		{
			ChangeOrderUser(restaurantOrder, user);
		}
	}

	private void ApplyOrderDiscount(object sender, EventArgs args)
	{
		if (AccessRights.A(AccessRights.ChangeDiscount, forceDisabled: false, keySensitive: false) || ordersWidget.Current() == null)
		{
			return;
		}
		object customData = ordersWidget.Current().CustomData;
		RestaurantOrder order = customData as RestaurantOrder;
		if (order == null)
		{
			return;
		}
		// num is the order total before any discount, so the discount is measured against it. With
		// num 50 and TotalPlusVAT 45 the suggested value is 5, or 10 when percent discounts are
		// allowed.
		double num = order.Details.Sum((RestaurantOrderDetail d) => d.NetTotalFullDiscount);
		if (Number.IsZero(num))
		{
			MessageError.ShowDialog(Translator.GetString("Discount cannot be applied (the total order amount is zero)!", (string)null), (ErrorSeverity)1, (Exception)null, (MessageButtons)1);
			return;
		}
		double num2 = num - order.TotalPlusVAT;
		if (RestaurantSession.AppConfig.AllowPercentDiscounts)
		{
			num2 = (num - order.TotalPlusVAT) * 100.0 / num;
		}
		num2 = Math.Max(0.0, num2);
		AxisNumValueDialog axisNumValueDialog = new AxisNumValueDialog(num2, true, 1f);
		axisNumValueDialog.Window.Heading = Translator.GetString("Discount", (string)null);
		axisNumValueDialog.Window.OptionsButton.GtkLabel.Markup = (string)RestaurantSession.CreatePangoStyle(Translator.GetString("% (Value between 0 and 100)", (string)null), (PangoStyle.TextSize)4, null, true, false, false, false);
		axisNumValueDialog.Window.HideButton.GtkLabel.Markup = (string)RestaurantSession.CreatePangoStyle(Translator.GetString("off (value)", (string)null), (PangoStyle.TextSize)4, null, true, false, false, false);
		if (axisNumValueDialog.Run() != AxisDialogResult.OK)
		{
			return;
		}
		double value = 0.0;
		if (axisNumValueDialog.PercentDiscount)
		{
			// A percentage is turned into an amount of the undiscounted total, so 10% of 50 gives
			// 5, rounded as a price.
			value = Currency.Round(axisNumValueDialog.Value * num / 100.0, (PriceType)0);
			btnDiscount.CustomData = new KeyValuePair<long, double>(100L, value);
		}
		else if (axisNumValueDialog.ValueDiscount)
		{
			value = axisNumValueDialog.Value;
			btnDiscount.CustomData = new KeyValuePair<long, double>(1L, value);
		}
		else if (axisNumValueDialog.ValueDiscountByTotal)
		{
			value = axisNumValueDialog.Value;
			// In this mode the entered value is the total to pay: entering 40 on 50 gives a
			// discount of 10, and any entry above 50 gives 0.
			value = ((!(value > num)) ? (num - value) : 0.0);
			btnDiscount.CustomData = new KeyValuePair<long, double>(1L, value);
		}
		// num3 keeps the requested discount, because the call below reduces value to the part that
		// could not be spread over the details.
		double num3 = value;
		double[] array = order.CalculateDistributedDiscount(ref value);
		// Any amount left over means the discount is larger than the order can absorb, so the user
		// must confirm before it is applied.
		if (!Number.IsZero(value) && MessageError.ShowDialog(Translator.GetString("Discount value is higher than actual order value!\nAre you sure you want to continue?", (string)null), (ErrorSeverity)1, (Exception)null, (MessageButtons)24) != ResponseType.Yes)
		{
			return;
		}
		order.IsDirty = true;
		order.ApplyDistributedDiscount(array);
		double num4 = (order.BaseDiscountOnPricePlusVAT ? order.TotalPlusVAT : order.Total);
		// Corrects rounding differences so that total plus discount equals the original total,
		// with at most three passes. When the last line has more than one unit, one unit is split
		// off into a new detail with DetailId 0, so the correction changes the price of only that
		// unit.
		if (num4 + num3 != num)
		{
			double value2 = 0.0;
			int num5 = 3;
			do
			{
				value2 = num - num4 - num3;
				if (value2 != 0.0 && order.Details.Last().Quantity > 1.0)
				{
					order.Details.Last().Quantity -= 1.0;
					order.Details.Last().IsDirty = true;
					order.Details.Add((RestaurantOrderDetail)order.Details.Last().Clone());
					order.Details.Last().DetailId = 0L;
					order.Details.Last().Quantity = 1.0;
					order.Details.Last().IsDirty = true;
				}
				if (value2 > 0.0)
				{
					OperationDetail last = order.Details.Last();
					last.PriceOut += value2;
				}
				else if (value2 < 0.0)
				{
					// A negative difference lowers the last unit's price but never below zero.
					order.Details.Last().PriceOut = Math.Max(0.0, order.Details.Last().PriceOut - Math.Abs(value2));
				}
				num4 = (order.BaseDiscountOnPricePlusVAT ? order.TotalPlusVAT : order.Total);
				value2 = num - num4 - num3;
			}
			while (value2 != 0.0 && --num5 > 0);
		}
		UpdateDiscountLabel(order, num);
		MarkCurrentOrder();
		// Each row of the current group is redrawn so the lines show their new discounted prices.
		Widget[] children = (ordersWidget.Current()?.Child as global::Gtk.Box)?.Children;
		if (children != null)
		{
			Widget[] array2 = children;
			foreach (Widget widget in array2)
			{
				RestaurantOrderPanel.RefreshRow(widget);
			}
		}
		RefreshOrderWidget(false);
		UpdateTotals();
		string @string = Translator.GetString("Discount applied {0} on {1} for {2}", (string)null);
		object[] args2 = new object[4] { Currency.ToString(array.Sum(), (PriceType)0, null), order.Location, order.PartnerName, order.UserName };
		ApplicationLogEntry.AddNewDetailedMessage(string.Format(@string, args2));
	}

	private void ToggleVatExempt(object sender, EventArgs args)
	{
		// On this path the toggle is flipped back with its handler detached, so restoring the
		// button state does not run this method again.
		if (AccessRights.A(AccessRights.ChangeVATExempt, forceDisabled: true, keySensitive: false))
		{
			btnTaxVAT.ToggledChanged -= ToggleVatExempt;
			btnTaxVAT.Toggled = !btnTaxVAT.Toggled;
			btnTaxVAT.ToggledChanged += ToggleVatExempt;
			return;
		}
		bool flag = false;
		if (ordersWidget.Current() != null)
		{
			RestaurantOrder restaurantOrder = ordersWidget.Current().CustomData as RestaurantOrder;
			if (restaurantOrder == null)
			{
				// With no order selected the button goes back to the VAT-on position.
				btnTaxVAT.Toggled = true;
				return;
			}
			// Only switching VAT off does anything. Turning the toggle back on just refreshes the
			// buttons and totals below.
			if (!btnTaxVAT.Toggled)
			{
				if (ResponseType.No == Message.ShowQuestionDialog(Translator.GetString("Are you sure you want to cancel VAT for this order?" + strTaxVAT + "?", (string)null), Translator.GetString("No VAT will be applied to this Order if you continue?" + strTaxVAT + "?" + "your order.", (string)null), "", "", (MessageButtons)24))
				{
					// Declining the question restores the toggle and re-marks the current order.
					btnTaxVAT.Toggled = true;
					MarkCurrentOrder();
					return;
				}
				restaurantOrder.SetVATExempt(true);
				flag = true;
				MarkGroup(null);
				// An order with no details loses its group, but the exempt order is still saved.
				if (restaurantOrder.Details.Count == 0)
				{
					RemoveOrderGroup(ordersWidget.Current(), false);
				}
				SaveOrder(restaurantOrder, true, true);
				// The button is disabled after the exemption, so it cannot be undone from here.
				btnTaxVAT.Enabled = false;
				ApplicationLogEntry.AddNewDetailedMessage(Translator.GetString("VAT Exempt on Location: " + restaurantOrder.Location + ", " + restaurantOrder.PartnerName + ", " + restaurantOrder.UserName, (string)null));
			}
			if (flag)
			{
				MarkGroup(null);
			}
			UpdateButtonStates(restaurantOrder);
		}
		RefreshOrderWidget(false);
		UpdateTotals();
	}
}
