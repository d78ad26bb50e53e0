using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ValtaTro.Addins;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Devices
{
	/// <summary>One device the user set up: a registered driver, a model of it and its settings.</summary>
	public class DeviceSettings
	{
		public string Name { get; set; }

		/// <summary>The driver's type: its full name, then ", " and its assembly's name (022 and 024 both have a DeviceDrivers.SerialDriver).</summary>
		public string Driver { get; set; }

		public string Model { get; set; }

		public bool Enabled { get; set; } = true;

		public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string> ();

		/// <summary>The settings the numbers of which drivers read as int (unboxed), kept as text here.</summary>
		private static readonly string [] numbers = { nameof (ConnectParameters.NetworkPort), nameof (ConnectParameters.BaudRate),
			nameof (ConnectParameters.TextCharsPerLine), nameof (ConnectParameters.LinesBeforePaperCut), nameof (ConnectParameters.OperatorID) };

		public ConnectParametersCollection GetConnectParameters ()
		{
			ConnectParametersCollection parameters = new ConnectParametersCollection ();
			foreach (var pair in Parameters)
				parameters [pair.Key] = numbers.Contains (pair.Key) && int.TryParse (pair.Value, out int number) ? number : pair.Value;
			if (!parameters.ContainsKey (nameof (ConnectParameters.languageDpi)))
				parameters [ConnectParameters.languageDpi] = Model;
			// A driver that asks for no line width may still read one (024's FiscalPrinterBase unboxes it): the receipt printers' 48.
			object width = parameters [ConnectParameters.TextCharsPerLine] ??= 48;
			// The STX printers read the line width under these names; the settings give it as TextCharsPerLine.
			parameters [ConnectParameters.NonFiscalTextCharsPerLine] ??= width;
			parameters [ConnectParameters.Printer_LineWidth] ??= width;
			return parameters;
		}
	}

	/// <summary>
	/// The devices of this program: those set up (kept in <see cref="DevicesFile"/> in the data folder),
	/// each through one of the drivers the add-ins register at <see cref="DriversPath"/>, connected when
	/// first used.
	/// </summary>
	public partial class DeviceManager : DeviceManagerBase
	{
		public const string DriversPath = "/Warehouse/Business/Drivers";
		public const string DevicesFile = "devices.json";

		private readonly Dictionary<DeviceSettings, DriverBase> connected = new Dictionary<DeviceSettings, DriverBase> ();

		public DeviceManager ()
		{
			DriverTypes = AddinManager.GetExtensionNodes (DriversPath).OfType<TypeExtensionNode> ()
				.Where (n => typeof (DriverBase).IsAssignableFrom (n.Type)).ToArray ();
			LoadDevices ();
		}

		/// <summary>The registered drivers.</summary>
		public TypeExtensionNode [] DriverTypes { get; }

		public static string DriverName (Type type)
		{
			return type.FullName + ", " + type.Assembly.GetName ().Name;
		}

		/// <summary>The registered driver of the name: with its assembly, or the first of the full name alone.</summary>
		private TypeExtensionNode FindDriver (string driver)
		{
			return DriverTypes.FirstOrDefault (n => DriverName (n.Type) == driver) ?? DriverTypes.FirstOrDefault (n => n.Type.FullName == driver);
		}

		public List<DeviceSettings> Devices { get; private set; }

		public static string DevicesFilePath => Path.Combine (StoragePaths.UserAppDataFolder, DevicesFile);

		public void LoadDevices ()
		{
			DisconnectAll ();
			string file = DevicesFilePath;
			Devices = File.Exists (file) ?
				JsonConvert.DeserializeObject<List<DeviceSettings>> (File.ReadAllText (file)) ?? new List<DeviceSettings> () :
				new List<DeviceSettings> ();
		}

		/// <summary>Keeps the devices and drops their connections, so the next use connects with the new settings.</summary>
		public void SaveDevices ()
		{
			DisconnectAll ();
			Directory.CreateDirectory (Path.GetDirectoryName (DevicesFilePath));
			File.WriteAllText (DevicesFilePath, JsonConvert.SerializeObject (Devices, Formatting.Indented));
		}

		/// <summary>A new driver of the device's type, from the registry.</summary>
		public DriverBase CreateDriver (string driver)
		{
			TypeExtensionNode node = FindDriver (driver);
			if (node == null)
				throw new HardwareErrorException (new ErrorState (string.Format (Translator.GetString ("The driver {0} is not installed."), driver),
					HardwareErrorSeverity.CriticalError), null);
			return (DriverBase) node.CreateInstance ();
		}

		/// <summary>Connects to the device (again, when it was connected) and returns its driver.</summary>
		public DriverBase ConnectDevice (DeviceSettings device)
		{
			DisconnectDevice (device);
			DriverBase driver = CreateDriver (device.Driver);
			driver.Connect (device.GetConnectParameters ());
			connected [device] = driver;
			return driver;
		}

		public void DisconnectDevice (DeviceSettings device)
		{
			if (!connected.Remove (device, out DriverBase driver))
				return;
			try {
				driver.Disconnect ();
			} catch (Exception ex) {
				ErrorHandling.LogException (ex);
			}
		}

		public void DisconnectAll ()
		{
			foreach (DeviceSettings device in connected.Keys.ToList ())
				DisconnectDevice (device);
		}

		private DriverBase GetDriver (DeviceSettings device)
		{
			return connected.TryGetValue (device, out DriverBase driver) ? driver : ConnectDevice (device);
		}

		private IEnumerable<DeviceSettings> EnabledDevices<T> (Func<Type, bool> also = null)
		{
			return Devices.Where (d => d.Enabled).Where (d => {
				Type type = FindDriver (d.Driver)?.Type;
				return type != null && typeof (T).IsAssignableFrom (type) && (also == null || also (type));
			});
		}

		public override ICashReceiptPrinterController CashReceiptPrinterDriver
		{
			get {
				DeviceSettings device = EnabledDevices<ICashReceiptPrinterController> ().FirstOrDefault ();
				return device == null ? null : (ICashReceiptPrinterController) GetDriver (device);
			}
		}

		public override bool CashReceiptPrinterConnected => Connects<ICashReceiptPrinterController> ();

		public override bool ElectronicScaleConnected => Connects<IElectronicScaleController> ();

		private bool Connects<T> ()
		{
			DeviceSettings device = EnabledDevices<T> ().FirstOrDefault ();
			if (device == null)
				return false;
			try {
				GetDriver (device);
				return true;
			} catch (Exception ex) {
				ErrorHandling.LogException (ex, ErrorSeverity.Warning);
				return false;
			}
		}

		public override double GetWeightFromElectronicScale (double price)
		{
			DeviceSettings device = EnabledDevices<IElectronicScaleController> ().FirstOrDefault ();
			if (device == null)
				return 0;
			((IElectronicScaleController) GetDriver (device)).GetWeight (out double weight);
			return weight;
		}

		private IEnumerable<IDisplayController> Displays =>
			EnabledDevices<IDisplayController> ().ToList ().Select (d => (IDisplayController) GetDriver (d));

		public override void DisplayClear ()
		{
			foreach (IDisplayController display in Displays)
				display.DisplayClear ();
		}

		public override void DisplayNameQttyPrice (string name, double quantity, double price)
		{
			foreach (IDisplayController display in Displays) {
				display.DisplayUpperText (name);
				display.DisplayLowerText (DisplayLine (Number.ToString (quantity) + " x", price, display.DisplayCharsPerLine));
			}
		}

		public override void DisplayTotal (double total)
		{
			ShowAmount (Translator.GetString ("Total"), total);
		}

		public override void DisplayPayment (double total, double received)
		{
			ShowAmount (Translator.GetString ("Change"), received - total);
		}

		/// <summary>A number display shows the amount; a display of two lines the label over it.</summary>
		private void ShowAmount (string label, double amount)
		{
			foreach (IDisplayController display in Displays) {
				display.DisplayNumber (amount.ToString ("0.00", System.Globalization.CultureInfo.InvariantCulture));
				display.DisplayUpperText (label);
				display.DisplayLowerText (DisplayLine (string.Empty, amount, display.DisplayCharsPerLine));
			}
		}

		/// <summary>The text on the left and the amount flush right, on a line of the display's width.</summary>
		private static string DisplayLine (string text, double amount, int width)
		{
			string value = amount.ToString ("0.00", System.Globalization.CultureInfo.InvariantCulture);
			return text.PadRight (Math.Max (0, width - value.Length)) + value;
		}

		/// <summary>The printer of customer orders and shift slips: the first order printer's driver, else the cash receipt printer.</summary>
		public override object CustomerOrderPrinter => KitchenPrinters.Count > 0 ? GetDriver (KitchenPrinters [0]) : CashReceiptPrinterDriver;

		public override List<DeviceSettings> KitchenPrinters =>
			EnabledDevices<IKitchenPrinterController> (t => !typeof (ICashReceiptPrinterController).IsAssignableFrom (t)).ToList ();

		/// <summary>
		/// Prints a sale's receipt on the cash receipt printer, then the options' title and text on each printer set
		/// up for free text; for a customer receipt of a sale, its lines and total, the total at
		/// <see cref="DeviceManagerBase.ExchangeRate"/> and the payment link (<see cref="DeviceManagerBase.QrUrl"/>) with its note.
		/// </summary>
		public override void FinalizeOperation (FinalizeOperationOptions options)
		{
			CommitFinalized (options);
			// 019's sale is saved once its receipt is printed (a printer's error leaves it to pay again).
			PrintSaleReceipt (options);
			CommitSale (options);
			PrintOrders (options);
			bool customerReceipt = true;
			if (options.Action.HasFlag (FinalizeAction.PrintTicket) && (options.CustomerOrderSale ?? options.Sale) != null)
				options = new FinalizeOperationOptions { Title = options.CustomerOrderTitle ?? options.Title, Text = CustomerReceipt (options.CustomerOrderSale ?? options.Sale) };
			else if (options.Action.HasFlag (FinalizeAction.CreateCustomerOrder) && options.Sale != null)
				options = new FinalizeOperationOptions { Title = options.CustomerOrderTitle ?? options.Title, Text = CustomerReceipt (options.Sale) };
			else
				customerReceipt = false;
			if (string.IsNullOrEmpty (options.Text))
				return;
			string text = string.IsNullOrEmpty (options.Title) ? options.Text : options.Title + "\n" + options.Text;
			foreach (DeviceSettings device in KitchenPrinters)
				((IKitchenPrinterController) GetDriver (device)).PrintFreeText (text);
			if (customerReceipt)
				ClearPaymentRequest ();
		}
	
		private string CustomerReceipt (Operations.Sale sale)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder ();
			foreach (Operations.SaleDetail line in sale.Details)
				text.Append (line.ItemName).Append ('\n').Append (Number.ToString (line.Quantity)).Append (" x ")
					.Append (Currency.ToString (line.PriceOut)).Append (" = ").Append (Currency.ToString (line.GetTotal (PriceType.None))).Append ('\n');
			text.Append (Translator.GetString ("Total")).Append (": ").Append (Currency.ToString (sale.TotalPlusVAT));
			if (ExchangeRate > 0)
				text.Append ('\n').Append (Translator.GetString ("Exchange rate")).Append (": ").Append (Number.ToString (ExchangeRate))
					.Append (" = ").Append (Number.ToString (sale.TotalPlusVAT / ExchangeRate));
			if (!string.IsNullOrEmpty (QrUrlNote))
				text.Append ('\n').Append (QrUrlNote);
			if (!string.IsNullOrEmpty (QrUrl))
				text.Append ('\n').Append (QrUrl);
			return text.ToString ();
		}
	}
}
