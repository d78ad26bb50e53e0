namespace Licensing;

/// <summary>
/// The licence loaded by LicenseManager.LoadCurrentLicense. It counts as a demo until
/// ValidateCurrentLicense has checked it.
/// </summary>
public sealed class LicenseInfo
{
    public bool IsDemo { get; set; } = true;

    public LicenseType TypeCode { get; set; }

    public string TypeName { get; set; }

    public ProductType ProductId { get; set; }

    public string ProductName { get; set; }

    public int ClientId { get; set; }

    /// <summary>
    /// The length of a Month or Year licence, in months or years.
    /// </summary>
    public int TimeRange { get; set; }

    /// <summary>
    /// The day the licence starts, counted from 1 January 2017 as the codes count days.
    /// </summary>
    public int LicenseStartDay { get; set; }

    public int ProductAge { get; set; }

    public string[] Code { get; set; }

    /// <summary>
    /// The product as the two digits of the code.
    /// </summary>
    public string A()
    {
        return ((int)ProductId).ToString("00");
    }

    public bool HasExpiryDate()
    {
        return TypeCode == LicenseType.Month || TypeCode == LicenseType.Year;
    }

    /// <summary>
    /// The days from today to the end of a Month or Year licence; 0 or less once it has ended.
    /// </summary>
    public int GetDaysRemaining()
    {
        var start = new DateTime(2017, 1, 1).AddDays(LicenseStartDay);
        var end = TypeCode == LicenseType.Month ? start.AddMonths(TimeRange) : start.AddYears(TimeRange);
        return (end - DateTime.Today).Days;
    }
}

/// <summary>
/// The first digit of the code's third part. A licence for a machine with the dongle must carry 5
/// (LicenseManager.IsCodeValid).
/// </summary>
public enum LicenseType
{
    Internet,
    Unlimited,
    Month,
    Year,
    DongleUnilimited = 5
}

/// <summary>
/// The first two digits of the code's fifth part; 00 stands for no product and is refused.
/// </summary>
public enum ProductType
{
    Light = 1,
    BackOffice,
    Pro,
    Plus
}

public enum OperatingSystem
{
    Windows,
    Linux,
    Andriod,
    MacOS
}
