/*
 * Reads and writes the license text in StoragePaths.LicenseFolder and keeps the last value in a
 * static cache shared by all callers. SaveLicense updates the cache as well as the file, so a
 * later LoadLicense returns the new text without reading the disk.
 */
using Warehouse.Business;
using Warehouse.Business.Licensing;
using Warehouse.Data;

#pragma warning disable 8632

namespace Licensing;

public sealed class LicenseStore
{
    /// <summary>
    /// Static cache; an empty value makes the next LoadLicense read the folder again.
    /// </summary>
    private static string License;

    public LicenseStore()
    {
        LoadLicense();
    }

    public static string LoadLicense()
    {
        if (!string.IsNullOrEmpty(License))
        {
            return License;
        }

        // Result when the folder is missing or holds no matching file.
        string license = Localization.Labels.e();
        if (Directory.Exists(StoragePaths.LicenseFolder))
        {
            var licenses = Directory.GetFiles(StoragePaths.LicenseFolder,Localization.Labels.ab());
            // Every file matching ab() is read, and the last one in Directory.GetFiles order wins.
            foreach (var item in licenses)
            {
                license = File.ReadAllText(item);
            }
        }

        License = license;
        return license;
    }

    public static List<License> GetLicenses()
    {
        return new List<License>();
    }

    public static LicenseStatus GetLicenseStatus(string key)
    {
        return LicenseStatus.NoLicense;
    }
    
    public static void SaveLicense(string license)
    {
        License = license;
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(StoragePaths.LicenseFolder);
        File.WriteAllText(Path.Combine(StoragePaths.LicenseFolder, Localization.Labels.aC()),license);
    }
}
