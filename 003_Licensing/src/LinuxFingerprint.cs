/*
 * Produces a machine fingerprint on Linux and detects a USB dongle by scanning device folders.
 * GetFingerprint prefers the dongle serial. Without one, it reads two system files into the shared
 * Settings table and hashes the machine id with selected Settings values. The result is cached in
 * _fingerPrint, so later calls skip the file reads.
 */
using Warehouse.Data;

namespace Licensing;

public static class LinuxFingerprint
{
    public const string VendorId = "096e";
    public const string ProductId = "0201";
    
    /// <summary>
    /// True when FindDongleSerial finds a matching device folder with a non-empty serial line.
    /// </summary>
    public static bool IsDongleAvailable()
    {
        return FindDongleSerial() != string.Empty;
    }

    public static string GetFingerprint()
    {
        if (!string.IsNullOrEmpty(_fingerPrint))
        {
            return _fingerPrint;
        }

        // A dongle serial, when found, becomes the fingerprint directly, and the hardware files
        // are not read.
        var context = FindDongleSerial();
        if (context != string.Empty)
        {
            _fingerPrint = context;
            return _fingerPrint;
        }

        ReadCpuInfo();
        
        ReadMemInfo();

        // Values that are missing come back as null and concatenate as empty, so the hash covers
        // whatever was found.
        _fingerPrint = ComputeHash(machine_id() + total_mem() + cpu_cache() + vendor_id() + cpu_serial() + device_serial()).ToString();

        return _fingerPrint;
    }

    /// <summary>
    /// Same fold as LicenseManager.ComputeHash, so equal input gives equal values in both.
    /// </summary>
    public static int ComputeHash(string s)
    {
        return s.Aggregate(23, (current, t) => current * 31 + t);
    }
    
    /// <summary>
    /// Parses name: value lines from the file named by A() into Settings. After a line named a()
    /// (compared ignoring case), B() plus that line's value is appended to every later key, so keys
    /// from repeated blocks differ. Lines that are blank or have no colon store a fixed b() entry.
    /// </summary>
    private static void ReadCpuInfo()
    {
        try
        {
            var cpuInfo = File.ReadAllLines(Localization.Labels.A());

            var temp = string.Empty;

            foreach (var line in cpuInfo)
            {
                var colonIndex = line.IndexOf(':');
                if (!string.IsNullOrWhiteSpace(line) && colonIndex > 0)
                {
                    var name = line.Substring(0, colonIndex).Trim();

                    var value = line.Substring(colonIndex + 1).Trim();

                    if (string.Equals(name, Localization.Labels.a(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        temp = Localization.Labels.B() + value;
                    }
                    
                    // Dictionary.Add throws on a key already present, and the empty catch then
                    // ends the read, keeping the entries added so far.
                    Settings.Add(name + temp, value);
                }
                else
                {
                    Settings.Add(Localization.Labels.b(), Localization.Labels.C());
                }
            }
        }
        catch
        {
        }
    }
    
    /// <summary>
    /// Same parsing as ReadCpuInfo for the file named by c(), without key suffixes; a repeated key
    /// likewise ends the read through the catch.
    /// </summary>
    private static void ReadMemInfo()
    {
        try
        {
            var cpuInfo = File.ReadAllLines(Localization.Labels.c());

            foreach (var line in cpuInfo)
            {
                var colonIndex = line.IndexOf(':');
                if (!string.IsNullOrWhiteSpace(line) && colonIndex > 0)
                {
                    var name = line.Substring(0, colonIndex).Trim();

                    var value = line.Substring(colonIndex + 1).Trim();

                    Settings.Add(name, value);
                }
                else
                {
                    Settings.Add(Localization.Labels.D(), Localization.Labels.C());
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// This and the following Settings getters return null when the readers stored no such key;
    /// TryGetValue throws only on a null key.
    /// </summary>
    private static string total_mem()
    {
        try
        {
            Settings.TryGetValue(Localization.Labels.d(), out var res);
            return res;
        }
        catch
        {
            return Localization.Labels.D();
        }
    }

    /// <summary>
    /// Returns the first non-blank line of the file named by E(), or e() when the file is blank or
    /// cannot be read.
    /// </summary>
    private static string machine_id()
    {
        try
        {
            var name = File.ReadAllLines(Localization.Labels.E());
            foreach (var n in name)
            {
                if (string.IsNullOrWhiteSpace(n))
                {
                    continue;
                }

                return n;
            }

            return Localization.Labels.e();
        }
        catch
        {
            return Localization.Labels.e();
        }
    }
    
    private static string cpu_cache()
    {
        try
        {
            Settings.TryGetValue(Localization.Labels.F(), out var res);
            return res;
        }
        catch
        {
            return Localization.Labels.f();
        }
    }
    
    private static string vendor_id()
    {
        try
        {
            Settings.TryGetValue(Localization.Labels.G(), out var res);
            return res;
        }
        catch
        {
            return Localization.Labels.g();
        }
    }

    private static string cpu_serial()
    {
        try
        {
            Settings.TryGetValue(Localization.Labels.H(), out var res);
            return res;
        }
        catch
        {
            return Localization.Labels.H();
        }
    }
    
    private static string device_serial()
    {
        try
        {
            Settings.TryGetValue(Localization.Labels.h(), out var res);
            return res;
        }
        catch
        {
            return Localization.Labels.f();
        }
    }

    /// <summary>
    /// Looks through each subfolder of i() for a device whose three descriptor lines contain k(),
    /// L() and l(). For the first match, it returns the first line of the M() file in lower case. A
    /// missing descriptor file reads as e(); an empty one reads as null and skips the folder.
    /// Exceptions are printed and the next folder is tried. No match gives string.Empty.
    /// </summary>
    private  static string FindDongleSerial()
    {
        if (!Directory.Exists(Localization.Labels.i()))
        {
            return string.Empty;
        }

        var folders = Directory.GetDirectories(Localization.Labels.i());

        foreach (var folder in folders)
        {
            try
            {
                string hid;
                if (File.Exists(folder + Localization.Labels.J()))
                {
                    var file = File.Open(folder + Localization.Labels.J(), FileMode.Open, FileAccess.Read, FileShare.Read);
                    var reader = new StreamReader(file);
                    hid = reader.ReadLine();

                    reader.Close();
                    file.Close();
                }
                else
                {
                    hid = Localization.Labels.e();
                }

                string manufacturer;
                if (File.Exists(folder + Localization.Labels.j()))
                {
                    var file = File.Open(folder + Localization.Labels.j(), FileMode.Open, FileAccess.Read, FileShare.Read);
                    var reader = new StreamReader(file);
                    manufacturer = reader.ReadLine();

                    reader.Close();
                    file.Close();
                }
                else
                {
                    manufacturer = Localization.Labels.e();
                }

                string product;
                if (File.Exists(folder + Localization.Labels.K()))
                {
                    var file = File.Open(folder + Localization.Labels.K(), FileMode.Open, FileAccess.Read, FileShare.Read);
                    var reader = new StreamReader(file);
                    product = reader.ReadLine();

                    reader.Close();
                    file.Close();
                }
                else
                {
                    product = Localization.Labels.e();
                }

                if ((manufacturer == null) || (product == null) || (hid == null) || !hid.Contains(Localization.Labels.k()) ||
                    !manufacturer.Contains(Localization.Labels.L()) || !product.Contains(Localization.Labels.l()))
                {
                    continue;
                }

                var files = File.Open(folder + Localization.Labels.M(), FileMode.Open, FileAccess.Read, FileShare.Read);
                var reader1 = new StreamReader(files);
                var s = reader1.ReadLine();
                reader1.Close();
                files.Close();

                // A serial file with no line leaves s null, so this throws and the loop moves to
                // the next folder.
                return s.ToLowerInvariant();

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Cached fingerprint; empty means it has not been computed yet.
    /// </summary>
    private static string _fingerPrint = string.Empty;

    /// <summary>
    /// Filled by ReadCpuInfo and ReadMemInfo and never cleared.
    /// </summary>
    private static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
}
