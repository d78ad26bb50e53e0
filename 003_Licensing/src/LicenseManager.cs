/*
 * Builds, encodes, activates and validates license codes that tie a license to this machine, this
 * application build and a day count. A code is five rows of five digits: a fingerprint hash, a
 * platform marker plus the build's day count, a type marker plus today's day count, the client id,
 * and a product code followed by the ag() character, a random digit and a checksum. GetLicenseCode
 * builds a code, encodes it twice and transposes it for display. TryActivate reverses one
 * encoding, checks the code and stores it. All entry points share the cached LicenseInfo in _li,
 * which is set to null to force a reload.
 */
#pragma warning disable 8632

using Warehouse.Business;
using Warehouse.Data;

namespace Licensing;

public sealed class LicenseManager
{
    /// <summary>
    /// Shared source of the random digit placed at position 3 of row 4; that digit later selects
    /// the first Encode scheme.
    /// </summary>
    private static readonly Random Rand = new Random();
    
    /// <summary>
    /// Lazily built display-name tables; each getter fills its table on the first call and returns
    /// the same instance afterwards.
    /// </summary>
    private static Dictionary<LicenseType, String> _licenseTypes;
    
    private static Dictionary<ProductType, string> _productIds;
    
    private static Dictionary<OperatingSystem, string> _os;

    /// <summary>
    /// Cached parsed license. LoadCurrentLicense returns it while it is non-null, so callers clear
    /// it before reloading after the stored text changes.
    /// </summary>
    private static LicenseInfo _li;

    /// <summary>
    /// Produces the request code for this machine. The product code comes from the loaded license
    /// when its ProductId is non-zero, otherwise from the aD() default. Encoding runs twice: first
    /// keyed by the random digit at row 4 position 3, then by the key from CombineKeys. Encode
    /// copies the last two characters of row 4 unchanged, so both digits stay readable in the
    /// output.
    /// </summary>
    public static string[] GetLicenseCode()
    {
        var items = BuildCode(Localization.Labels.ac(), LoadCurrentLicense().ProductId != 0? _li.A():Localization.Labels.aD());

        var timeRange = int.Parse(items[4][3].ToString());
        var timeRangeResult = Encode(items, timeRange);

        var startDay = int.Parse(items[4][4].ToString());
        var startDayResult = CombineKeys(timeRange, startDay);
        // Transpose turns columns into rows, so each displayed string carries one digit from every
        // row.
        var finalResult = Transpose(Encode(timeRangeResult, startDayResult));
        
        return finalResult;
    }

    /// <summary>
    /// Accepts a five-string activation code, saves it and reloads the cache only when every check
    /// passes. Any exception from parsing or indexing malformed input is caught and reported as
    /// false. Unlike the request code, the incoming code is decoded only once, keyed by its own
    /// digit at row 4 position 3.
    /// </summary>
    public static bool TryActivate(string[] result)
    {
        try
        {
            // On a 5 by 5 block, swapping rows and columns twice restores the original, so this
            // recovers the row layout.
            var finalRes = Untranspose(result);
            var timeRangeRes = Decode(finalRes, int.Parse(finalRes[4][3].ToString()));

            // The digit at row 4 position 4 must equal the sum of the first 23 digits modulo 10.
            if (!HasValidChecksum(timeRangeRes, int.Parse(timeRangeRes[4][4].ToString())))
            {
                return false;
            }

            // Rejects a client id equal to ad(), the fallback GetClientId uses when no license is
            // loaded.
            if (timeRangeRes[3].Equals(Localization.Labels.ad()))
            {
                return false;
            }

            // Rejects the aD() product code that GetLicenseCode uses when the loaded ProductId is
            // 0.
            if (timeRangeRes[4].Substring(0,2).Equals(Localization.Labels.aD()))
            {
                return false;
            }

            // Rebuilds this machine's code and requires rows 0 to 2 to match, except position 0 of
            // row 2. Because row 2 holds today's day count, the incoming day count must equal
            // today's.
            if (!MatchesCode(BuildCode(Localization.Labels.ac(), Localization.Labels.aD()) , timeRangeRes))
            {
                return false;
            }

            // The saved text is built from the five received strings, still in transposed form;
            // ParseCode later splits it on the aH() characters and untransposes it.
            var zipFile = Localization.Labels.aE();
            
            LicenseStore.SaveLicense(String.Format(zipFile, result[0], result[1], result[2], result[3],result[4]));
            
            // Clearing the cache first makes LoadCurrentLicense parse the license that was just
            // saved.
            _li = null;
            _li = LoadCurrentLicense();
            
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    /// <summary>
    /// Checks the stored license against this machine and build, and for month and year licenses
    /// against the remaining days. On success it clears IsDemo on the cached license. It reloads
    /// _li from scratch, so it also refreshes what LoadCurrentLicense returns.
    /// </summary>
    public static bool ValidateCurrentLicense()
    {
        var license = LicenseStore.LoadLicense();
        _li = null;
        LoadCurrentLicense();
        // A null Code means LoadCurrentLicense could not parse the stored text.
        if (string.IsNullOrEmpty(license) || _li.Code == null)
        {
            return false;
        }

        var result = ParseCode(license);

        if (!HasValidChecksum(result, int.Parse(result[4][4].ToString())))
        {
            return false;
        }

        if (result[3].Equals(Localization.Labels.ad()))
        {
            return false;
        }

        if (result[4].Substring(0,2).Equals(Localization.Labels.aD()))
        {
            return false;
        }
        
        // Rebuilds the local code with the license's product code and compares it through
        // IsCodeValid. That check allows a build up to 90 days newer and any license day not later
        // than today.
        if (!IsCodeValid(BuildCode(result[2][0].ToString(), 
                result[4].Substring(0, 2)),result))
        {
            return false;
        }

        // Month and Year licenses also fail once GetDaysRemaining reports zero or fewer days.
        if (_li != null)
            if (_li.TypeCode == LicenseType.Month || _li.TypeCode == LicenseType.Year)
            {
                if (_li.GetDaysRemaining() <= 0)
                {
                    return false;
                }
            }


        if (_li != null)
        {
            _li.IsDemo = false;
        }
        
        return true;
    }

    /// <summary>
    /// Assembles the plain five-row code for this machine. Row 0 is the first five digits of the
    /// absolute fingerprint hash. Row 1 is a platform marker plus the days from 2017-01-01 to the
    /// application version date. Row 2 is a dongle-dependent marker plus the days from 2017-01-01
    /// to now. Row 3 is the client id and row 4 the product code and trailing digits. The timeRange
    /// argument is replaced before use, so row 2 always reflects the dongle check. Each row must be
    /// five characters for Transpose and the checksum positions to line up.
    /// </summary>
    private static string[] BuildCode(string timeRange, string productCode)
    {
        var chara = new string[5];
        var fingerPrint = PlatformFingerprintProvider.GetPlatformFingerprint();

        var f = Math.Abs(ComputeHash(fingerPrint));
        // Substring(0, 5) needs the absolute hash to have at least five decimal digits; a shorter
        // value makes it throw.
        chara[0] = f.ToString().Substring(0, 5);

        // Platforms not listed here throw ArgumentOutOfRangeException.
        switch (PlatformHelper.Platform)
        {
            case PlatformTypes.Windows:
                chara[1] = Localization.Labels.ae();
                break;
            case PlatformTypes.Linux:
                chara[1] = Localization.Labels.aF();
                break;
            case PlatformTypes.MacOS:
                chara[1] = Localization.Labels.af();
                break;
            case PlatformTypes.Android:
                chara[1] = Localization.Labels.aG();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        var date = new DateTime(2017, 1, 1);
        var result = Warehouse.Business.BusinessDomain.ApplicationVersionDate-date;
        var resultday = Math.Abs(result.Days).ToString();
        // Left-pads the day count with ag() to four characters; for example, 365 days becomes ag()
        // followed by 365.
        while (resultday.Length < 4)
        {
            resultday = Localization.Labels.ag() + resultday;
        }
        chara[1] += resultday;
            
        bool isDongleLicense;
        switch (PlatformHelper.Platform)
        {
            case PlatformTypes.Windows:
                // 2414 and 513 are 0x096E and 0x0201, the vendor and product ids declared in the
                // fingerprint classes.
                isDongleLicense = Warehouse.Hardware.USB.Windows.HidDevices.Enumerate(
                        2414, new int[] { 513 }).Any();
                break;
            case PlatformTypes.Linux:
                isDongleLicense = LinuxFingerprint.IsDongleAvailable();
                break;
            case PlatformTypes.MacOS:
                isDongleLicense = ProcessUsbDongle.IsDongleConnected();
                break;
            default:
                isDongleLicense = false;
                break;
        }

        timeRange = isDongleLicense ? Localization.Labels.aG() : Localization.Labels.ac();
        chara[2] = timeRange;

        date = new DateTime(2017, 1, 1);
        result = DateTime.Now - date;
        var resultdayx = Math.Abs(result.Days).ToString();
        while (resultdayx.Length < 4)
        { 
            resultdayx = Localization.Labels.ag() + resultdayx;
        }
        chara[2] += resultdayx;
        
        // Reuses the client id of the loaded license, or ad() when none was parsed; this call also
        // loads and caches _li.
        chara[3] = GetClientId();
        chara[4] = productCode;

        // Row 4 layout: positions 0-1 product code, 2 the ag() character, 3 random digit, 4
        // checksum.
        chara[4] += Localization.Labels.ag();
        chara[4] += RandomDigit().ToString();
        // The checksum is computed while row 4 still has four characters, and ComputeChecksum
        // reads only the first 23 characters, so the random digit is not part of it.
        chara[4] += ComputeChecksum(chara).ToString();
        return chara;
    }
    
    /// <summary>
    /// Folds the characters into an int, starting at 23 and multiplying by 31 before adding each
    /// character. Arithmetic wraps on overflow in the default unchecked context. For example, "AB"
    /// gives (23*31+65)*31+66 = 24184.
    /// </summary>
    public static int ComputeHash(string str)
    {
        return str.Aggregate(23, (current, t) => current*31 + t);
    }
    
    private static int RandomDigit()
    {
        return Rand.Next(10);
    }

    /// <summary>
    /// Joins the rows and sums the first 23 characters as digits modulo 10, covering rows 0 to 3
    /// and the first three characters of row 4. A non-digit in that span makes uint.Parse throw.
    /// For example, digits summing to 96 give 6.
    /// </summary>
    private static int ComputeChecksum(string[] codes)
    {
        var code = (codes[0] + codes[1] + codes[2] + codes[3] + codes[4]).ToCharArray();
        uint result = 0;
        for (var i = 0; i < 23; i++)
        {
            result += uint.Parse(code[i].ToString());
        }
        return (int)(result % 10);
    }

    private static bool HasValidChecksum(string[] codes, int validation)
    {
        return ComputeChecksum(codes) == validation;
    }

    /// <summary>
    /// Applies one of ten digit substitutions, chosen by decodeKey, to rows 0 to 3 and the first
    /// three characters of row 4. It then appends row 4's last two characters unchanged. Decode
    /// with the same key reverses each scheme, and a key outside 0 to 9 leaves the digits as they
    /// are.
    /// </summary>
    private static string[] Encode(string[] r, int decodeKey)
    {
        var key = decodeKey;
        var codes = new string[5];
        // ReSharper disable once ForCanBeConvertedToForeach
        for (var i = 0; i < r.Length; i++)
        {
            var tempCode = r[i];
            if (i == 4)
            {
                tempCode = r[i].Substring(0, 3);
            }
            for (var j = 0; j < tempCode.Length; j++)
            {
                var s = int.Parse(tempCode[j].ToString());


                switch (key)
                {
                    // Adds 1 modulo 10, so 9 becomes 0.
                    case 0:
                        s += 11;
                        s -= 10;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Mirrors the digit; doing it twice restores the digit, so Decode uses the
                    // same step.
                    case 1:
                        s = 9 - s;
                        break;
                    case 2:
                        s += 12;
                        s -= 10;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Adds the position in the row plus 1, modulo 10; for example, 8 at j = 3
                    // becomes 2.
                    case 3:
                        s = s + 10 + j + 1;
                        s -= 10;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Subtracts 3 modulo 10; 10 is added first so the value never goes negative,
                    // and 1 becomes 8.
                    case 4:
                        s += 10;
                        s -= 3;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Both branches add 5 modulo 10: 2 becomes 7 and 6 becomes 1.
                    case 5:
                        if (s < 5)
                        {
                            s += 15;
                            s -= 10;
                            if (s > 9)
                            {
                                s -= 10;
                            }
                        }
                        else
                        {
                            s += 10;
                            s -= 5;
                            if (s > 9)
                            {
                                s -= 10;
                            }
                        }
                        break;
                    // Subtracts 7 modulo 10, so 3 becomes 6.
                    case 6:
                        s += 10;
                        s -= 7;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Adds 6 modulo 10, so 5 becomes 1.
                    case 7:
                        s += 16;
                        s -= 10;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Uses the fixed permutation in Scramble.
                    case 8:
                        s = Scramble(s);
                        break;
                    // Even digits gain 4 and odd digits lose 2, both modulo 10. Parity is kept,
                    // which lets Decode pick the matching branch; 8 becomes 2 and 1 becomes 9.
                    case 9:
                        if (s % 2 == 0)
                        {
                            s += 14;
                            s -= 10;
                            if (s > 9)
                            {
                                s -= 10;
                            }

                        }
                        else
                        {
                            s += 10;
                            s -= 2;
                            if (s > 9)
                            {
                                s -= 10;
                            }

                        }
                        break;
                }

                codes[i] += s.ToString();

            }

        }
        // Row 4 positions 3 and 4 pass through, so a reader can take the key digit before
        // decoding.
        codes[4] += r[4].Substring(3, 2);
        return codes;
    }

    /// <summary>
    /// Second encoding key, the digit sum modulo 10; for example, random digit 7 and checksum 6
    /// give 3.
    /// </summary>
    private static int CombineKeys(int timeRangeRes, int startTimeRes)
    {
        timeRangeRes += startTimeRes;
        return timeRangeRes % 10;
    }

    /// <summary>
    /// One-to-one map of the digits 0 to 9. Unscramble holds the inverse, so a change to either
    /// must be mirrored in the other. Input outside 0 to 9 throws.
    /// </summary>
    private static int Scramble(int c)
    {
        switch (c)
        {
            case 0:
                return 3;
            case 1:
                return 6;
            case 2:
                return 9;
            case 3:
                return 4;
            case 4:
                return 0;
            case 5:
                return 7;
            case 6:
                return 1;
            case 7:
                return 2;
            case 8:
                return 5;
            case 9:
                return 8;
        }

        throw new Exception();
    }

    /// <summary>
    /// String i is built from character i of each input string, turning the columns of the 5 by 5
    /// block into rows. All five inputs need at least five characters.
    /// </summary>
    private static string[] Transpose(string[] r)
    {
        var decode = new string[5];
        for (var i = 0; i < 5; i++)
        {
            for (var j = 0; j < 5; j++)
            {
                decode[i] += r[j][i];
            }
        }
        return decode;
    }

    /// <summary>
    /// Gives the same result as Transpose; it is used as the reverse step for received and stored
    /// codes.
    /// </summary>
    private static string[] Untranspose(string[] r)
    {
        var decode = new string[5];
        for (var i = 0; i < 5; i++)
        {
            for (var j = 0; j < 5; j++)
            {
                decode[j] += r[i][j];
            }
        }
        return decode;
    }

    /// <summary>
    /// Reverses Encode for the same key: each case undoes the matching Encode case digit by digit,
    /// and row 4's last two characters are copied unchanged. The list must hold five strings, and
    /// row 4 must have at least five characters.
    /// </summary>
    private static string[] Decode(IList<string> r, int decodeKey)
    {
        var key = decodeKey;
        var codes = new string[5];
        
        // ReSharper disable once ForCanBeConvertedToForeach
        for (var i = 0; i < r.Count; i++)
        {
            var tempCode = r[i];
            if (i == 4)
            {
                tempCode = r[i].Substring(0, 3);
            }
            for (var j = 0; j < tempCode.Length; j++)
            {
                var s = int.Parse(tempCode[j].ToString());

                switch (key)
                {
                    // Subtracts 1 modulo 10, undoing Encode's add.
                    case 0:
                        s += 10;
                        s -= 11;
                        if (s < 0)
                        {
                            s += 10;
                        }
                        break;
                    case 1:
                        s = 9 - s;
                        break;
                    case 2:
                        s += 10;
                        s -= 12;
                        if (s < 0)
                        {
                            s += 10;
                        }
                        break;
                    // Subtracts the position plus 1; for example, 2 at j = 3 goes back to 8.
                    case 3:
                        s = s + 10 - (j + 1);
                        s -= 10;
                        if (s < 0)
                        {
                            s += 10;
                        }
                        break;
                    // Adds 3 modulo 10, undoing Encode's subtraction of 3.
                    case 4:
                        s += 13;
                        s -= 10;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Adding 5 modulo 10 is its own inverse: 7 goes back to 2.
                    case 5:
                        if (s < 5)
                        {
                            s += 10;
                            s -= 15;
                            if (s < 0)
                            {
                                s += 10;
                            }
                        }
                        else
                        {
                            s += 15;
                            s -= 10;
                            if (s > 9)
                            {
                                s -= 10;
                            }
                        }
                        break;
                    // Adds 7 modulo 10, undoing the subtraction of 7.
                    case 6:
                        s += 17;
                        s -= 10;
                        if (s > 9)
                        {
                            s -= 10;
                        }
                        break;
                    // Subtracts 6 modulo 10.
                    case 7:
                        s += 10;
                        s -= 16;
                        if (s < 0)
                        {
                            s += 10;
                        }
                        break;
                    case 8:
                        s = Unscramble(s);
                        break;
                    // Encode keeps parity, so parity picks the branch: even digits lose 4 and odd
                    // digits gain 2. For example, 2 goes back to 8 and 9 to 1.
                    case 9:
                        if (s % 2 == 0)
                        {
                            s += 10;
                            s -= 14;
                            if (s < 0)
                            {
                                s += 10;
                            }

                        }
                        else
                        {
                            s += 12;
                            s -= 10;
                            if (s > 9)
                            {
                                s -= 10;
                            }
                        }

                        break;
                }
                codes[i] += s.ToString();
            }
        }
        codes[4] += r[4].Substring(3, 2);
        return codes;
    }
    
    /// <summary>
    /// Inverse of Scramble; for example, Scramble(2) is 9 and Unscramble(9) is 2.
    /// </summary>
    private static int Unscramble(int c)
    {
        switch (c)
        {
            case 3:
                return 0;
            case 6:
                return 1;
            case 9:
                return 2;
            case 4:
                return 3;
            case 0:
                return 4;
            case 7:
                return 5;
            case 1:
                return 6;
            case 2:
                return 7;
            case 5:
                return 8;
            case 8:
                return 9;
        }

        throw new Exception();
    }

    /// <summary>
    /// Compares a freshly built local code (lastInst) with a stored license (inst) row by row. Row
    /// 0 must match exactly. Row 3, the client id, is skipped. Only the first two characters of row
    /// 4, the product code, are compared.
    /// </summary>
    private static bool IsCodeValid(IList<string> lastInst, IList<string> inst)
    {
        for (var i = 0; i < 5; i++)
        {
            if (i == 3)
            {
                continue;
            }

            // Row 1 is read as a whole number, and the local value may exceed the license's by at
            // most 90. A license row of 11200 accepts local values up to 11290. A row that fails
            // to parse counts as 0.
            if (i == 1)
            {
                _ = int.TryParse(inst[i], out var num1);
                _ = int.TryParse(lastInst[i], out var num2);
                if (num2 <= num1 + 90)
                {
                    continue;
                }

                return false;
            }

            if (i == 2)
            {
                // When the local type character is '5', the license must carry the same character.
                // After that, the license's day count in characters 1 to 4 must not be later than
                // today's.
                if (lastInst[i][0].Equals('5') && inst[i][0] != lastInst[i][0])
                {
                    return false;
                }

                var num2 = int.Parse(lastInst[i].Substring(1, 4));

                if (int.Parse(inst[i].Substring(1, 4)) <= num2)
                {
                    continue;
                }

                return false;
            }

            for (var j = 0; j < 5; j++)
            {
                if (i == 4 && j > 1)
                {
                    continue;
                }
                if (!lastInst[i][j].Equals(inst[i][j]))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Requires rows 0 to 2 to match exactly, except position 0 of row 2; rows 3 and 4 are not
    /// compared.
    /// </summary>
    private static bool MatchesCode(string[] lastInst, string[] inst)
    {
        for (var i = 0; i < 5; i++)
        {
            if (i == 3 || i == 4)
            {
                continue;
            }
            for (var j = 0; j < 5; j++)
            {
                if (i == 2 && j == 0)
                {
                    continue;
                }
                if (!lastInst[i][j].Equals(inst[i][j]))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Splits stored text on any aH() character, untransposes it, and decodes once with the digit
    /// at row 4 position 3. A null string or fewer than five parts makes it throw.
    /// </summary>
    private static string[] ParseCode(string code)
    {
        var data = Untranspose(code.Split(Localization.Labels.aH().ToCharArray()));
        var finalRes = Decode(data, int.Parse(data[4][3].ToString()));
        return finalRes;
    }

    /// <summary>
    /// Row 3 of the cached license code, or ad() when no code was parsed.
    /// </summary>
    private static string GetClientId()
    {
        return LoadCurrentLicense().Code?[3] ?? Localization.Labels.ad();
    }
    
    /// <summary>
    /// Builds the translated license-type names on the first call; later calls return the same
    /// dictionary without translating again.
    /// </summary>
    public static Dictionary<LicenseType, string> GetLicenseTypeNames()
    {
        return _licenseTypes ??= new Dictionary<LicenseType, string>
        {
            {LicenseType.Internet, Translator.GetString(Localization.Labels.ah())},
            {LicenseType.Unlimited, Translator.GetString(Localization.Labels.aI())},
            {LicenseType.Month, Translator.GetString(Localization.Labels.ai())},
            {LicenseType.Year, Translator.GetString(Localization.Labels.aJ())},
            {LicenseType.DongleUnilimited, Translator.GetString(Localization.Labels.aj())}
        };
    }
    public static List<KeyValuePair<LicenseType, string>> GetLicenseTypeList()
    {
        // Calling the getter makes sure _licenseTypes is filled before it is copied into a list.
        GetLicenseTypeNames();
        return _licenseTypes.ToList();
    }
    public static Dictionary<ProductType, string> GetProductNames()
    {
        return _productIds ??= new Dictionary<ProductType, string>
        {
            {ProductType.Light, Translator.GetString(Localization.Labels.aK())},
            {ProductType.BackOffice, Translator.GetString(Localization.Labels.ak())},
            {ProductType.Pro, Translator.GetString(Localization.Labels.aL())},
            {ProductType.Plus, Translator.GetString(Localization.Labels.al())}
        };
    }
    public static List<KeyValuePair<ProductType, string>> GetProductList()
    {
        // Fills _productIds first, as GetLicenseTypeList does for its table.
        GetProductNames();
        return _productIds.ToList();
    }
    /// <summary>
    /// The operating-system names come straight from labels, without passing through Translator.
    /// </summary>
    public static Dictionary<OperatingSystem, string> GetOsNames()
    {
        return _os ??= new Dictionary<OperatingSystem, string>
        {
            {OperatingSystem.Windows, Localization.Labels.aM()},
            {OperatingSystem.Linux, Localization.Labels.am()},
            {OperatingSystem.Andriod, Localization.Labels.aN()},
            {OperatingSystem.MacOS, Localization.Labels.an()},
        };
    }

    /// <summary>
    /// Returns the cached LicenseInfo, or parses the stored license into a new one. Row 2 position
    /// 0 gives the type; row 4 positions 0-1 give the product and position 2 the time range. Row 3
    /// gives the client id, and row 2 characters 1-4 set both the start day and the product age.
    /// Any failure marks the object as demo and keeps the fields set before it. Failures include an
    /// empty store, an unknown type or product, or a non-numeric field. The object is cached either
    /// way.
    /// </summary>
    public static LicenseInfo LoadCurrentLicense()
    {
        if (_li != null)
            return _li;
        
        _li = new LicenseInfo();
        var error = false;
        var license = LicenseStore.LoadLicense();
        // An empty store only sets the flag here; parsing still runs, and its exception is caught
        // below.
        if (string.IsNullOrEmpty(license))
        {
            error = true;
        }
        
        try
        {
            var result = ParseCode(license);
            var typeDictionary = GetLicenseTypeNames();
            var productDictionary = GetProductNames();
            
            _li.TypeCode = (LicenseType) int.Parse(result[2][0].ToString());
            _li.TypeName = typeDictionary[_li.TypeCode];
            _li.ProductId = (ProductType) int.Parse(result[4].Substring(0, 2));
            _li.ProductName = productDictionary[_li.ProductId];
            _li.ClientId = int.Parse(result[3]);
            _li.TimeRange = int.Parse(result[4][2].ToString());
            _li.LicenseStartDay = int.Parse(result[2].Substring(1, 4));
            _li.ProductAge = int.Parse(result[2].Substring(1, 4));
            _li.Code = result;
        }
        catch (Exception)
        {
            error = true;
        }

        if (error)
        {
            _li.IsDemo = true;
        }

        return _li;
    }
}
