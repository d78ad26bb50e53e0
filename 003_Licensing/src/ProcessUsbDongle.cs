/*
 * Detects the USB dongle and reads a hardware serial on macOS by running an external command and
 * matching its output with label-supplied regular expressions.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Licensing;

public static class ProcessUsbDongle
{
    public const int VendorId = 0x096E;
    public const int ProductId = 0x0201;
    
    /// <summary>
    /// Splits the command output on o(). Returns true when one block's group 1 parses as 2414 for
    /// the first pattern and as 513 for the second, both read as decimal integers. Any failure,
    /// such as a start error or a number that does not parse, returns false.
    /// </summary>
    public static bool IsDongleConnected()
    {
        try
        {
            string s;
            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo(Localization.Labels.m(), 
                    Localization.Labels.N()) {UseShellExecute = false, RedirectStandardOutput = true};
                process.Start();
                // Reading all output before WaitForExit keeps the child process from blocking on a
                // full output pipe.
                s = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            var regex = new Regex(Localization.Labels.n());
            var regex1 = new Regex(Localization.Labels.O());

            var strArrays = s.Split(new [] { Localization.Labels.o() }, StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < strArrays.Length; i++)
            {
                var match = regex.Match(strArrays[i]);
                var match1 = regex1.Match(strArrays[i]);
                if (match.Success && match1.Success && int.Parse(match.Groups[1].Value) == VendorId && 
                    int.Parse(match1.Groups[1].Value) == ProductId)
                {
                    return true;
                }
            }
            
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Runs the command with p() and returns the first capture of group 1 of P(). If the pattern
    /// does not match, Captures[0] throws and the exception reaches the caller. The process runs on
    /// every call, and the field only keeps the last result.
    /// </summary>
    public static string GetProcessSerial()
    {
        using (var process = new Process())
        {
            var regex = new Regex(Localization.Labels.P());
            
            process.StartInfo = new ProcessStartInfo(Localization.Labels.m(),
                Localization.Labels.p()) {UseShellExecute = false, RedirectStandardOutput = true};
            process.Start();
            fingerPrint = regex.Match(process.StandardOutput.ReadToEnd()).Groups[1].Captures[0].Value;
            process.WaitForExit();
        }

        return fingerPrint;
    }

    private static string fingerPrint = string.Empty;
}
