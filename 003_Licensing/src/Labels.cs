namespace Localization;

/// <summary>
/// The strings of the licence code, the licence file and the machine fingerprints. Each value was
/// written from what its callers do with it (a path they read, a pattern they match, a key they look
/// up, a digit the code carries); none was taken from an encoded table.
/// </summary>
internal static class Labels
{
    // No value.
    public static string e() => "";

    // Linux: /proc/cpuinfo, whose lines after "processor : N" are kept under name + "_" + N, and
    // /proc/meminfo; a line without a name is kept under its own key.
    public static string A() => "/proc/cpuinfo";
    public static string a() => "processor";
    public static string B() => "_";
    public static string b() => "blank";
    public static string C() => "none";
    public static string c() => "/proc/meminfo";
    public static string D() => "unknown";
    public static string d() => "MemTotal";
    public static string E() => "/etc/machine-id";
    public static string F() => "cache size_0";
    public static string f() => "n/a";
    public static string G() => "vendor_id_0";
    public static string g() => "unknown vendor";
    public static string H() => "Serial_0";
    public static string h() => "Revision_0";

    // Linux: the USB devices in sysfs and the files of one; the dongle is 096e:0201.
    public static string i() => "/sys/bus/usb/devices";
    public static string J() => "/idVendor";
    public static string j() => "/manufacturer";
    public static string K() => "/idProduct";
    public static string k() => "096e";
    public static string L() => "Feitian";
    public static string l() => "0201";
    public static string M() => "/serial";

    // macOS: ioreg lists the USB devices (ids in decimal, one device after each "+-o ") and the
    // platform's UUID.
    public static string m() => "/usr/sbin/ioreg";
    public static string N() => "-p IOUSB -l -w 0";
    public static string n() => "\"idVendor\" = (\\d+)";
    public static string O() => "\"idProduct\" = (\\d+)";
    public static string o() => "+-o ";
    public static string p() => "-rd1 -c IOPlatformExpertDevice";
    public static string P() => "\"IOPlatformUUID\" = \"([^\"]+)\"";

    // Windows: WMI classes and their properties.
    public static string q() => "Win32_Processor";
    public static string R() => "UniqueId";
    public static string r() => "ProcessorId";
    public static string S() => "Name";
    public static string s() => "Manufacturer";
    public static string T() => "MaxClockSpeed";
    public static string t() => "Win32_BIOS";
    public static string U() => "SMBIOSBIOSVersion";
    public static string u() => "IdentificationCode";
    public static string V() => "SerialNumber";
    public static string v() => "ReleaseDate";
    public static string W() => "Version";
    public static string X() => "Model";
    public static string y() => "Win32_BaseBoard";

    // The licence file in the licence folder: the five parts of the key joined by "-".
    public static string ab() => "*.lic";
    public static string aC() => "license.lic";
    public static string aE() => "{0}-{1}-{2}-{3}-{4}";
    public static string aH() => "-";

    // The digits of the code: the type without and with the dongle (5 is LicenseType.DongleUnilimited
    // and IsCodeValid's dongle check), the platform (Windows, Linux, macOS, Android), the padding of
    // day counts, and the client and product of no licence.
    public static string ac() => "1";
    public static string aG() => "5";
    public static string ae() => "2";
    public static string aF() => "3";
    public static string af() => "4";
    public static string ag() => "0";
    public static string ad() => "00000";
    public static string aD() => "00";

    // The names of LicenseType, ProductType and OperatingSystem.
    public static string ah() => "Internet";
    public static string aI() => "Unlimited";
    public static string ai() => "Monthly";
    public static string aJ() => "Yearly";
    public static string aj() => "Dongle, unlimited";
    public static string aK() => "Light";
    public static string ak() => "Back Office";
    public static string aL() => "Pro";
    public static string al() => "Plus";
    public static string aM() => "Windows";
    public static string am() => "Linux";
    public static string aN() => "Android";
    public static string an() => "macOS";
}
