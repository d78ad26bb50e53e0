/*
 * Imports a semicolon-separated stock count file as a stock-taking operation, and starts a stock
 * export through a dialog. ChooseAndImportFile asks for a file and passes it to ImportFile.
 * ImportFile reads the header line (date, sales unit, registrar), resolves the location and resets
 * every item's Order to 0. Inside one transaction it then turns each data line into an item
 * through GetOrCreateItem and a detail holding expected and counted quantities. Items from
 * accepted lines end with Order -1, which sets them apart from all others. ExportData takes
 * location, date and folder from dialog N and hands two file paths to A and a.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation.OS;

using App.Text;

namespace App.Export;

public partial class StockTakingImporter
{
	protected Action<string> AddLogMessage = null;

	protected DataTable currentDatatable = null;

	protected double currentProgressBar = 0.0;

	protected long currentProgressRow = 0L;

	protected Action<double> Progress = null;

	protected Action<string> ShowAlertMessage = null;

	protected long totalProgress = 0L;

	public StockTakingImporter(Action<double> _Progress, Action<string> _AddLogMessage, Action<string> _ShowAlertMessage)
	{
		Progress = _Progress;
		AddLogMessage = _AddLogMessage;
		ShowAlertMessage = _ShowAlertMessage;
	}

	public virtual void ChooseAndImportFile()
	{
		try
		{
			string lastFilePath = ExportSettings.ReadConfigValue(ExportSettings.LAST_FILE_PATH);
			string title = Translator.GetString(StringTable.GetString200());
			string folder = (File.Exists(lastFilePath) ? lastFilePath : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
			FileChooserFilter[] fileChooserFilters = new FileChooserFilter[1]
			{
				new FileChooserFilter
				{
					Name = (StringTable.GetString216() + string.Join(StringTable.GetString16(), StringTable.GetString217()) + StringTable.GetString19()),
					FileMasks = new string[1] { StringTable.GetString217() }
				}
			};
			string filePath = default(string);
			bool flag = OSIntegration.ChooseFileForOpen(title, folder, out filePath, fileChooserFilters);
			ExportSettings.SaveConfigValue(ExportSettings.LAST_FILE_PATH, filePath, StringTable.GetString29());
			if (flag)
			{
				this.ImportFile(filePath);
			}
		}
		catch (Exception)
		{
			throw;
		}
	}

	/// <summary>
	/// The barcode is tried first as a barcode, then as an item code. A new item takes its name and
	/// description from the row's description. An existing item keeps its name, but its price, unit
	/// and description are overwritten. Both paths set Order to -1 and commit at once.
	/// </summary>
	private Item GetOrCreateItem(ImportRow row)
	{
		Item obj = (Item.GetByBarCode(row.Barcode) ?? Item.GetByCode(row.Barcode, false));
		if (obj == null)
		{
			Item obj2 = new Item
			{
				Name = row.ProductDescription,
				BarCode = row.Barcode,
				Description = row.ProductDescription,
				MUnit = row.UnitOfMeasure,
				RetailPrice = row.Price,
				Order = -1L
			};
			obj2.CommitChanges();
			return obj2;
		}
		obj.Order = -1L;
		obj.RetailPrice = row.Price;
		obj.MUnit = row.UnitOfMeasure;
		obj.Description = row.ProductDescription;
		obj.CommitChanges();
		return obj;
	}

	private void ImportFile(string filePath)
	{
		// A file needs a header plus at least one data line; fewer than 2 lines ends the import
		// with only a console message.
		string[] array = File.ReadAllLines(filePath, Encoding.UTF8);
		if (array.Length < 2)
		{
			Console.WriteLine(StringTable.GetString218());
			return;
		}
		ImportHeader header = new ImportHeader();
		string[] array2 = array[0].Split(';');
		// With fewer than 3 header fields the header stays empty, its Date is null, TryParseExact
		// returns false and the import throws below.
		if (array2.Length >= 3)
		{
			header = new ImportHeader
			{
				Date = array2[0],
				SalesUnitName = array2[1],
				RegistrarName = array2[2]
			};
			Console.WriteLine(StringTable.GetString219() + header.Date + StringTable.GetString220() + header.SalesUnitName + StringTable.GetString221() + header.RegistrarName);
		}
		string[] formats = new string[4]
		{
			StringTable.GetString222(),
			StringTable.GetString223(),
			StringTable.GetString224(),
			StringTable.GetString225()
		};
		// The date must match one of four exact formats in the invariant culture; the parsed value
		// supplies both the operation's Date (midnight) and its TimeStamp.
		if (DateTime.TryParseExact(header.Date, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
		{
			Console.WriteLine(StringTable.GetString226() + $"{result}");
		}
		else
		{
			throw new Exception(Translator.GetString(StringTable.GetString227()) + StringTable.GetString108() + header.Date);
		}
		// An unknown sales unit throws before any item is changed.
		Location byName = Location.GetByName(header.SalesUnitName);
		if (byName == null)
		{
			throw new Exception(Translator.GetString(StringTable.GetString228()) + StringTable.GetString108() + header.SalesUnitName);
		}
		// Every item is reset to Order 0 and committed one by one, outside the transaction, before
		// any line is read.
		foreach (Item item in Item.GetAll(null, false, false, true, true))
		{
			item.Order = 0L;
			item.CommitChanges();
		}
		StockTakingOperation stockTakingOperation = new StockTakingOperation
		{
			UserId = 1L,
			LocationId = byName.Id,
			Date = result.Date,
			TimeStamp = result,
			Note = StringTable.GetString229(),
			LoggedUserId = BusinessDomain.LoggedUser.Id
		};
		using (DbTransaction dbTransaction = new DbTransaction(BusinessDomain.DataAccessProvider))
		{
			for (int i = 1; i < array.Length; i++)
			{
				string text = array[i];
				if (string.IsNullOrWhiteSpace(text))
				{
					continue;
				}
				string[] array3 = text.Split(';');
				// Lines with fewer than 5 fields are skipped; extra fields are ignored.
				if (array3.Length < 5)
				{
					Console.WriteLine(StringTable.GetString232() + (i + 1) + StringTable.GetString233() + array3.Length + StringTable.GetString19());
					continue;
				}
				ImportRow row = new ImportRow();
				row.Barcode = array3[0].Trim();
				row.ProductDescription = array3[1].Trim();
				row.UnitOfMeasure = array3[2].Trim();
				// Price parsing tries the invariant culture, then the current culture; an unreadable
				// price keeps an existing item's price, and a new item gets 0.
				if (double.TryParse(array3[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var result2) || double.TryParse(array3[3].Trim(), out result2))
				{
					row.Price = result2;
				}
				else
				{
					row.Price = (Item.GetByBarCode(row.Barcode) ?? Item.GetByCode(row.Barcode, false))?.RetailPrice ?? 0.0;
					Console.WriteLine(StringTable.GetString230() + (i + 1));
				}
				// An unreadable count skips the row, so the item is not recorded as counted.
				if (double.TryParse(array3[4].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var result3) || double.TryParse(array3[4].Trim(), out result3))
				{
					row.CurrentStock = result3;
				}
				else
				{
					Console.WriteLine(StringTable.GetString231() + (i + 1));
					continue;
				}
				Item item2 = this.GetOrCreateItem(row);
				StockTakingOperationDetail stockTakingOperationDetail = stockTakingOperation.AddNewDetail();
				// In 24-hour mode availability is read at the exact timestamp, otherwise at the
				// day's date. A MaxValue result is treated as 0.
				double availabilityAtDate = Item.GetAvailabilityAtDate(item2.Id, byName.Id, BusinessDomain.AppConfiguration.Mode24Hours ? stockTakingOperation.TimeStamp : stockTakingOperation.Date);
				if (availabilityAtDate.Equals(double.MaxValue))
				{
					availabilityAtDate = 0.0;
				}
				stockTakingOperationDetail.Item = item2;
				stockTakingOperationDetail.ItemId = item2.Id;
				stockTakingOperationDetail.PriceIn = item2.Cost;
				stockTakingOperationDetail.PriceOut = item2.RetailPrice;
				stockTakingOperationDetail.ExpectedQuantity = availabilityAtDate;
				stockTakingOperationDetail.EnteredQuantity = row.CurrentStock;
				// A detail whose counted quantity equals the expected one is removed, so only
				// differences are recorded. Example: expected 12 and entered 12 drops the detail,
				// while entered 10 keeps it.
				if (stockTakingOperationDetail.ExpectedQuantity == stockTakingOperationDetail.EnteredQuantity)
				{
					stockTakingOperation.Details.Remove(stockTakingOperationDetail);
				}
			}
			// The operation is committed only if at least one difference remains; the transaction
			// is completed either way.
			if (stockTakingOperation.Details.Count > 0)
			{
				stockTakingOperation.Commit();
			}
			dbTransaction.Complete();
		}
		ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString234()), header.Date));
		// The reported count is every line after the header, including blank and skipped ones.
		Console.WriteLine(StringTable.GetString235() + (array.Length - 1) + StringTable.GetString236());
	}

	/// <summary>
	/// Runs only when the dialog returns Ok. An unknown location throws. A folder named from the
	/// location and the current time is created if needed, and two fixed file names inside it are
	/// passed to A and a.
	/// </summary>
	public void ExportData()
	{
		N dialog = new N();
		if (dialog.Run() == (int)Gtk.ResponseType.Ok)
		{
			Location byName = Location.GetByName(dialog.Location);
			if (byName == null)
			{
				throw new Exception(Translator.GetString(StringTable.GetString237()));
			}
			ExportHeader obj = new ExportHeader
			{
				Date = dialog.Date,
				SalesUnitName = byName.Name,
				RegisterName = StringTable.GetString238()
			};
			string path = Path.Combine(dialog.Directory, $"{StringTable.GetString239()}{dialog.Location}{StringTable.GetString240()}{DateTime.Now.ToString(StringTable.GetString241())}");
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			string file = Path.Combine(path, StringTable.GetString242());
			this.A(file, obj, dialog.Date, byName.Id);
			file = Path.Combine(path, StringTable.GetString243());
			this.a(file, obj, dialog.Date, byName.Id);
			ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString244()), dialog.Date.ToString(StringTable.GetString241())));
		}
	}
}
