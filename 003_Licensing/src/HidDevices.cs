using HidSharp;

namespace Warehouse.Hardware.USB.Windows;

/// <summary>
/// The USB HID devices attached (through HidSharp); the licence code asks it for the dongle on Windows.
/// </summary>
public static class HidDevices
{
    public static IEnumerable<HidDevice> Enumerate(int vendorId, int[] productIds)
    {
        return DeviceList.Local.GetHidDevices(vendorId).Where(d => productIds.Contains(d.ProductID));
    }

    /// <summary>
    /// Reads the device's serial number; false, and a null serial, when the device can't be read.
    /// </summary>
    public static bool ReadSerialNumber(this HidDevice device, out string serialNumber)
    {
        try
        {
            serialNumber = device.GetSerialNumber();
            return true;
        }
        catch (IOException)
        {
            serialNumber = null;
            return false;
        }
    }
}
