/*
 * Receipt-printer driver that extends Daisy2ControllerClient with fixed default attributes, a
 * platform-dependent device list and a logo command. The logo command string on receiptDocument is
 * set before the base connect runs and set again after each base CloseNonFiscal. The same entry is
 * therefore in place both while connecting and after a non-fiscal receipt closes.
 */
using ValtaTro.Addins;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using App.Text;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class PlatformPrinterDriver : Daisy2ControllerClient
{
   public override SerializableDictionary<string, object> GetAttributes()
   {
      SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
      serializableDictionary.Add(StringTable.StringEntry10(), true);
      serializableDictionary.Add(StringTable.StringEntry105(), 20);
      serializableDictionary.Add(StringTable.StringEntry106(), 34);
      serializableDictionary.Add(StringTable.StringEntry107(), true);
      serializableDictionary.Add(StringTable.StringEntry108(), true);
      serializableDictionary.Add(StringTable.StringEntry109(), true);
      serializableDictionary.Add(StringTable.StringEntry110(), 48);
      serializableDictionary.Add(StringTable.StringEntry111(), StringTable.StringEntry112());
      serializableDictionary.Add(StringTable.StringEntry113(), false);
      serializableDictionary.Add(StringTable.StringEntry114(), true);
      serializableDictionary.Add(StringTable.StringEntry226(), true);
      return serializableDictionary;
   }

   public override DeviceInfo[] GetSupportedDevices()
   {
      // Only the posprintwin_v2x86 platform gets the first pair of device entries; every other
      // platform falls through to the second pair.
      if (PlatformHelper.Platform == PlatformTypes.posprintwin_v2x86)
      {
         return new DeviceInfo[2]
         {
            new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry866()),
            new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry867())
         };
      }

      return new DeviceInfo[2]
      {
         new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry868()),
         new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry869())
      };
   }

   public override void Connect(ConnectParametersCollection connectParameters)
   {
      // Assigned before base.Connect so the value is already present while the base connects.
      receiptDocument.CmdLogo = StringTable.StringEntry859();
      base.Connect(connectParameters);
   }

   public override void CloseNonFiscal()
   {
      base.CloseNonFiscal();
      // Reapplied after the base step so it replaces any logo value the base left.
      receiptDocument.CmdLogo = StringTable.StringEntry859();
   }
}
