/*
 * Turns the fields of a polled print-server entry into device work: building and finalizing a
 * sale, printing a stored sale's receipt, or printing customer-order and non-fiscal receipts. The
 * boolean result tells the poller whether to delete the entry, so false keeps it for another
 * attempt.
 */
using System;
using System.Collections.Generic;
using Warehouse.Business.Devices;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Business.Operations;
using Warehouse.Data.ThreadPool;
using Warehouse.Business.Entities;
using App.Text;

namespace App.Export
{
	public static partial class ReceiptCommands
	{
		public static bool SubmitSaleOrder(List<string> commandLine)
		{
			try
			{
				// Field layout: 1 partner, 3 user, 5 location, 7 action flag. Item groups of six
				// start at 9: name, note, quantity, price, group code.
				FinalizeAction action = commandLine[7] == StringTable.GetString52() ? FinalizeAction.Print : FinalizeAction.PrintKitchen;
				Sale sale = new Sale();
				// A name that cannot be resolved falls back to id 1 rather than failing the order,
				// and the raw user and location names are still stored.
				try
				{
					sale.PartnerId = Partner.GetByName2(commandLine[1]).Id;
				}
				catch
				{
					sale.PartnerId = 1;
				}
				try
				{
					sale.UserId = User.Cache.GetByName2(commandLine[3]).Id;
				}
				catch
				{
					sale.UserId = 1;
				}
				sale.UserName2 = commandLine[3];
				try
				{
					sale.LocationId = Location.Cache.GetByName2(commandLine[5]).Id;
				}
				catch
				{
					sale.LocationId = 1;
				}
				sale.Location2 = commandLine[5];
				// With 21 fields, the loop reads groups at 9 and 15 and stops at 21.
				for (int i = 9; i + 2 < commandLine.Count; i += 6)
				{
					SaleDetail saleDetail = new SaleDetail();
					saleDetail.ItemName = commandLine[i];
					saleDetail.Note = commandLine[i + 1];
					saleDetail.Quantity = Quantity.ParseExpression(commandLine[i + 2]);
					saleDetail.PriceOut = Currency.ParseExpression(commandLine[i + 3]);
					// A failed group or item lookup is caught by the outer handler, so the method
					// returns false and the entry stays for retry.
					saleDetail.ItemGroupId = ItemsGroup.Cache.GetByCode(commandLine[i + 4]).Id;
					saleDetail.ItemCode = Item.Cache.GetByName2(commandLine[i]).Code;
					sale.AppendDetail(saleDetail, true);
				}
				// The same sale object fills the kitchen, main and customer-order slots.
				var options = new FinalizeOperationOptions()
				{
					KitchenSale = sale,
					KitchenTitle = Translator.GetString(StringTable.GetString53()),
					Sale = sale,
					CustomerOrderSale = sale,
					CustomerOrderTitle = Translator.GetString(StringTable.GetString54()),
					Action = action,
					Title = Translator.GetString(StringTable.GetString55()),
					SilentMode = true
				};
				// A kitchen order with no kitchen printer returns false before finalizing, which
				// leaves the entry for a later pass.
				if (action == FinalizeAction.PrintKitchen && BusinessDomain.DeviceManager.KitchenPrinters.Count == 0)
					return false;
				BusinessDomain.DeviceManager.FinalizeOperation(options);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public static bool PrintCustomerOrderReceipt(List<string> receipt)
		{
			// Printing runs inside the device manager's callback. The method returns true whether
			// or not a customer-order printer is present.
			BusinessDomain.DeviceManager.TryReceiptPrinterCommand(delegate(HardwareErrorResponse error){
				var deviceManager = BusinessDomain.DeviceManager;
				var CustomerOrderPrinter = deviceManager.CustomerOrderPrinter as ICashReceiptPrinterController;
				if (CustomerOrderPrinter != null)
					_PrintReceiptManual(deviceManager, CustomerOrderPrinter, receipt);
			});
			return true;
		}
		
		public static bool PrintNonFiscalReceipt(List<string> receipt)
		{
			BusinessDomain.DeviceManager.TryReceiptPrinterCommand(delegate(HardwareErrorResponse error){
				var deviceManager = BusinessDomain.DeviceManager;
				var printer = deviceManager.CustomerOrderPrinter as ICashReceiptPrinterController;
				if (printer == null)
					return;

				if (!printer.SupportedCommands.Contains(DeviceCommands.PrintTextNonFiscal))
					return;

				// Opening and printing are separate device commands. The first element is dropped
				// before the remaining lines print, and the paper is cut only if the printer
				// supports it.
				deviceManager.TryDeviceCommand(() => printer.OpenNonFiscal(false), false);
				deviceManager.TryDeviceCommand(() => {
					receipt.RemoveAt(0);
					foreach (string line in receipt)
						printer.PrintTextNonFiscal(line);
					printer.CloseNonFiscal();
					if (printer.SupportedCommands.Contains(DeviceCommands.Cut))
						printer.PaperCut();
				}, false);
			});
			return true;
		}

		public static bool PrintCashReceiptForSale(List<string> commandLine)
		{
			try
			{
				// Field 2 holds the sale id. A parse failure or any error while finalizing returns
				// false.
				Sale sale = Sale.GetById(long.Parse(commandLine[2]));
				var options = new FinalizeOperationOptions()
				{
					CashReceiptSale = sale,
					Action = FinalizeAction.PrintNonFiscal,
					Title = Translator.GetString(StringTable.GetString55()),
					SilentMode = true
				};
				BusinessDomain.DeviceManager.FinalizeOperation(options);
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}
