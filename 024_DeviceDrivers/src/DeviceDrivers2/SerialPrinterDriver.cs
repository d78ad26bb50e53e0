/*
 * Serial receipt-printer driver on ReceiptPrinterDriverBase that adds logo and restart to the base
 * command list and gives fixed default attributes and two device entries. Like
 * PlatformPrinterDriver, it writes the logo command string into receiptDocument before
 * base.Connect and again after base.CloseNonFiscal. It keeps the base paper cut and does not touch
 * the beep or cut command strings.
 */
using System.Collections.Generic;
using ValtaTro.Addins;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using App.Text;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class SerialPrinterDriver : ReceiptPrinterDriverBase
{
   public override List<DeviceCommands> SupportedCommands
   {
      get
      {
         // Appends ReceiptLogo and RestartDeviceCommand to the base list, in that order.
         List<DeviceCommands> supportedCommands = base.SupportedCommands;
         supportedCommands.Add(DeviceCommands.ReceiptLogo);
         supportedCommands.Add(DeviceCommands.RestartDeviceCommand);
         return supportedCommands;
      }
   }

   public override SerializableDictionary<string, object> GetAttributes()
   {
      // Fresh dictionary per call; same keys as PaperCutPrinterDriver but with 19200 and 48 where
      // that driver uses 9600 and 32.
      SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
      serializableDictionary.Add(StringTable.StringEntry146(), true);
      serializableDictionary.Add(StringTable.StringEntry148(), true);
      serializableDictionary.Add(StringTable.StringEntry373(), true);
      serializableDictionary.Add(StringTable.StringEntry374(), 4);
      serializableDictionary.Add(StringTable.StringEntry375(), true);
      serializableDictionary.Add(StringTable.StringEntry10(), true);
      serializableDictionary.Add(StringTable.StringEntry154(), true);
      serializableDictionary.Add(StringTable.StringEntry147(), 19200);
      serializableDictionary.Add(StringTable.StringEntry110(), 48);
      serializableDictionary.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
      serializableDictionary.Add(StringTable.StringEntry113(), false);
      serializableDictionary.Add(StringTable.StringEntry108(), true);
      serializableDictionary.Add(StringTable.StringEntry114(), true);
      serializableDictionary.Add(StringTable.StringEntry226(), true);
      return serializableDictionary;
   }

   public override DeviceInfo[] GetSupportedDevices()
   {
      return new DeviceInfo[2]
      {
         new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry864()),
         new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry865())
      };
   }

   public override void Connect(ConnectParametersCollection connectParameters)
   {
      // Set first so base.Connect already finds the logo command in the document.
      receiptDocument.CmdLogo = StringTable.StringEntry859();
      base.Connect(connectParameters);
   }

   public override void CloseNonFiscal()
   {
      base.CloseNonFiscal();
      // Done after the base step, so this value wins over any the base set.
      receiptDocument.CmdLogo = StringTable.StringEntry859();
   }
}
