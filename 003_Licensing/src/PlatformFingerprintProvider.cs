/*
 * Chooses the fingerprint source for the running platform.
 */
using Warehouse.Business.Licensing;
using Warehouse.Data;

namespace Licensing;

internal static class PlatformFingerprintProvider
{
    /// <summary>
    /// Any platform other than these three, Android included, throws InvalidLicenseException, and
    /// that also stops LicenseManager.BuildCode.
    /// </summary>
    public static string GetPlatformFingerprint()
    {
        return PlatformHelper.Platform switch
        {
            PlatformTypes.Windows => WindowsFingerprint.GetDeviceSerial(),
            PlatformTypes.Linux => LinuxFingerprint.GetFingerprint(),
            PlatformTypes.MacOS => ProcessUsbDongle.GetProcessSerial(),
            _ => throw new InvalidLicenseException()
        };
    }
}
