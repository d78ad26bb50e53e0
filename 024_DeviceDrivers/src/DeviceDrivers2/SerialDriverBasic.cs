/*
 * Defines a serial receipt printer driver that reuses SerialReceiptPrinter and changes only the
 * advertised model and how status errors are filtered.
 */
using System
    ;
using App.Text;
using DeviceDrivers;
using Warehouse.Business.Devices;
using ValtaTro.Addins;
using Warehouse.Hardware;
using Warehouse.Server.Business;

namespace DeviceDrivers2
{
    [Extension("/Warehouse/Business/Drivers")]
    public class SerialDriverBasic : DeviceDrivers.SerialReceiptPrinter
    {
        #region Driver basic methods
        public override DeviceInfo[] GetSupportedDevices()
        {
            return new DeviceInfo[]
            { 
                new DeviceInfo(StringTable.StringEntry626(), StringTable.StringEntry892())
            };
        }
        #endregion
        
        protected override void ParseStatus(byte[] status)
        {
            base.ParseStatus(status);            
            // Only the fiscal memory flag is cleared, so unlike the fiscal drivers a paper end
            // decoded by the base is still reported.
            lastErrorState.Unset(DeviceErrorState.DEVICE_ERROR_STATE_PROBLEM_ON_FISCAL_MEMOSRY);
        }
    }
}
