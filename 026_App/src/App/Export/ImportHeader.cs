/*
 * First-line fields of an imported stock file, with the date kept as raw text.
 */
namespace App.Export;

public class ImportHeader
{
	public string Date { get; set; }

	public string SalesUnitName { get; set; }

	public string RegistrarName { get; set; }
}
