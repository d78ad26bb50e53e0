/*
 * Produces the Windows fingerprint: the lower-cased serial of the first HID device with the
 * dongle's vendor and product ids, or else a hash of several WMI property values. Only the hash is
 * cached in fingerPrint. A dongle serial is returned uncached, so devices are enumerated again on
 * each call until the hash path has run.
 */
using System.Management;
using Warehouse.Hardware.USB.Windows;

namespace Licensing;

public static class WindowsFingerprint
{
    const int VendorId = 0x096E;
    const int ProductId = 0x0201;
    
    public static string GetDeviceSerial()
    {
        if (string.IsNullOrEmpty(fingerPrint))
        {
            var enumerate = HidDevices.Enumerate(VendorId, new []{ProductId});

            var device = enumerate.FirstOrDefault();
            if (device != null)
            {
                // A device with a blank serial falls through to the hardware hash.
                device.ReadSerialNumber(out var serialNo);
                if (!string.IsNullOrWhiteSpace(serialNo))
                {
                    return serialNo.ToLowerInvariant();
                }
            }
            // The three WMI groups are concatenated and hashed, and the decimal text of the hash
            // becomes the cached fingerprint.
            fingerPrint = ComputeHash(GetFirstHardwareId() + GetSecondHardwareId() + GetThirdHardwareId()).ToString();
        }
        return fingerPrint;
    }
    public static int ComputeHash(string str)
    {
        return str.Aggregate(23, (current, t) => current * 31 + t);
    }

    /// <summary>
    /// Returns property sep from the first instance of WMI class prop that can supply it, or e()
    /// when none can. An instance whose property is missing or null throws inside the try, and the
    /// next instance is tried. The loop stops at the first success.
    /// </summary>
    private static string QueryWmi(string prop, string sep)
    {
        var result = Localization.Labels.e();
        var mics = new ManagementClass(prop);

        var moc = mics.GetInstances();
        foreach (var manageObject in moc)
        {
            if (result != Localization.Labels.e())
            {
                continue;
            }

            try
            {
                result = manageObject[sep].ToString();
                break;
            }
            catch
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Tries R(), then r(). If both give e(), it uses S(), or s() when S() also gives e(), and
    /// appends T() in that last case only.
    /// </summary>
    private static string GetFirstHardwareId()
    {
        var result = QueryWmi(Localization.Labels.q(), Localization.Labels.R());
        if (result == Localization.Labels.e())
        {
            result = QueryWmi(Localization.Labels.q(), Localization.Labels.r());
            if (result == Localization.Labels.e())
            {
                result = QueryWmi(Localization.Labels.q(), Localization.Labels.S());
                if (result == Localization.Labels.e())
                {
                    result = QueryWmi(Localization.Labels.q(), Localization.Labels.s());
                }

                result += QueryWmi(Localization.Labels.q(), Localization.Labels.T());
            }
        }

        return result;
    }
    
    /// <summary>
    /// Concatenates six properties of class t(); any property not found contributes e().
    /// </summary>
    private static string GetSecondHardwareId()
    {
        return QueryWmi(Localization.Labels.t(), Localization.Labels.s()) + QueryWmi(Localization.Labels.t(), Localization.Labels.U()) +
               QueryWmi(Localization.Labels.t(), Localization.Labels.u()) + QueryWmi(Localization.Labels.t(), Localization.Labels.V()) + 
               QueryWmi(Localization.Labels.t(), Localization.Labels.v()) + QueryWmi(Localization.Labels.t(), Localization.Labels.W());
    }
    
    private static string GetThirdHardwareId()
    {
        // Four properties of class y(), joined the same way.
        return QueryWmi(Localization.Labels.y(), Localization.Labels.X()) + QueryWmi(Localization.Labels.y(), Localization.Labels.s()) +
               QueryWmi(Localization.Labels.y(), Localization.Labels.S()) + QueryWmi(Localization.Labels.y(), Localization.Labels.V());
    }

    /// <summary>
    /// Cached hash; empty until the WMI path has run once.
    /// </summary>
    private static string fingerPrint = string.Empty;
}
