/*
 * One parsed data line of an imported stock file: barcode, description, unit, price and counted
 * quantity.
 */
namespace App.Export;

public class ImportRow
{
	public string Barcode { get; set; }

	public string ProductDescription { get; set; }

	public string UnitOfMeasure { get; set; }

	public double Price { get; set; }

	public double CurrentStock { get; set; }
}
