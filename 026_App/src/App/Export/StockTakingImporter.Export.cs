using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace App.Export;

public partial class StockTakingImporter
{
	/// <summary>
	/// The header line of the files, as the import reads it: date, sales unit (location) and
	/// registrar, separated by ';'.
	/// </summary>
	private static string HeaderLine (ExportHeader header)
	{
		return string.Join (";", header.Date.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture), header.SalesUnitName, header.RegisterName);
	}

	/// <summary>
	/// products.txt: the header, then one line an item: barcode (its code without one), name, unit
	/// and price, with the quantity at the location on the date, as the import reads them.
	/// </summary>
	private void A (string file, ExportHeader header, DateTime date, long locationId)
	{
		StringBuilder text = new StringBuilder (HeaderLine (header)).Append ('\n');
		foreach (Item item in Item.GetAll ())
			text.Append (string.Join (";", string.IsNullOrEmpty (item.BarCode) ? item.Code : item.BarCode, item.Name.Replace (';', ','), item.MUnit,
				item.RetailPrice.ToString (CultureInfo.InvariantCulture),
				Item.GetAvailabilityAtDate (item.Id, locationId, date).ToString (CultureInfo.InvariantCulture))).Append ('\n');
		File.WriteAllText (file, text.ToString (), Encoding.UTF8);
	}

	/// <summary>stock.txt: the header, then barcode and quantity at the location on the date of each item in stock there.</summary>
	private void a (string file, ExportHeader header, DateTime date, long locationId)
	{
		StringBuilder text = new StringBuilder (HeaderLine (header)).Append ('\n');
		foreach (Item item in Item.GetAll ()) {
			double quantity = Item.GetAvailabilityAtDate (item.Id, locationId, date);
			if (!Number.IsZero (quantity))
				text.Append ((string.IsNullOrEmpty (item.BarCode) ? item.Code : item.BarCode) + ";" + quantity.ToString (CultureInfo.InvariantCulture)).Append ('\n');
		}
		File.WriteAllText (file, text.ToString (), Encoding.UTF8);
	}
}
