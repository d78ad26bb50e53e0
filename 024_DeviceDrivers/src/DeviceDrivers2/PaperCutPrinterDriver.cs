/*
 * Receipt-printer driver built on ReceiptPrinterDriverBase that adds logo support, supplies fixed
 * default attributes and four device entries, and feeds lines in place of a paper cut. Connect and
 * CloseNonFiscal both run the base step first and then overwrite command strings on the shared
 * receiptDocument, so these values replace whatever the base set there. PaperCut sends plain text
 * lines rather than the document's cut command. That cut command is set to the same string table
 * entry as the beep.
 */
using System.Collections.Generic;
using ValtaTro.Addins;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using App.Text;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class PaperCutPrinterDriver : ReceiptPrinterDriverBase
{
   /// <summary>
   /// Takes the base list and appends ReceiptLogo, so callers see the base commands plus logo
   /// support.
   /// </summary>
   public override List<DeviceCommands> SupportedCommands
   {
      get
      {
         List<DeviceCommands> supportedCommands = base.SupportedCommands;
         supportedCommands.Add(DeviceCommands.ReceiptLogo);
         return supportedCommands;
      }
   }

   public override SerializableDictionary<string, object> GetAttributes()
   {
      // A new dictionary is built on each call; it matches SerialPrinterDriver's defaults except
      // 9600 instead of 19200 and 32 instead of 48.
      SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
      serializableDictionary.Add(StringTable.StringEntry146(), true);
      serializableDictionary.Add(StringTable.StringEntry148(), true);
      serializableDictionary.Add(StringTable.StringEntry373(), true);
      serializableDictionary.Add(StringTable.StringEntry374(), 4);
      serializableDictionary.Add(StringTable.StringEntry375(), true);
      serializableDictionary.Add(StringTable.StringEntry10(), true);
      serializableDictionary.Add(StringTable.StringEntry154(), true);
      serializableDictionary.Add(StringTable.StringEntry147(), 9600);
      serializableDictionary.Add(StringTable.StringEntry110(), 32);
      serializableDictionary.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
      serializableDictionary.Add(StringTable.StringEntry113(), false);
      serializableDictionary.Add(StringTable.StringEntry108(), true);
      serializableDictionary.Add(StringTable.StringEntry114(), true);
      serializableDictionary.Add(StringTable.StringEntry226(), true);
      return serializableDictionary;
   }

   public override void Connect(ConnectParametersCollection connectParameters)
   {
      base.Connect(connectParameters);
      receiptDocument.CmdBeep = StringTable.StringEntry17();
      receiptDocument.CmdPaperCut = StringTable.StringEntry17();
   }

   public override void PaperCut()
   {
      // Sends one text line per count of linesBeforePaperCut, e.g. 3 gives three SendMessage
      // calls; zero or less sends nothing.
      for (int i = 0; i < linesBeforePaperCut; i++)
      {
         SendMessage(GetTextBytes(StringTable.StringEntry206()));
      }
   }

   public override DeviceInfo[] GetSupportedDevices()
   {
      return new DeviceInfo[4]
      {
         new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry870()),
         new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry871()),
         new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry872()),
         new DeviceInfo(StringTable.StringEntry384(), StringTable.StringEntry873())
      };
   }

   public override void CloseNonFiscal()
   {
      base.CloseNonFiscal();
      receiptDocument.CmdLogo = StringTable.StringEntry859();
      receiptDocument.CmdBeep = StringTable.StringEntry17();
      receiptDocument.CmdPaperCut = StringTable.StringEntry17();
   }
}
