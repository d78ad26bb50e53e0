/*
 * Receipt printer driver on ReceiptPrinterBase that reports GetModelInfo as supported and lists
 * different model strings on Windows than on other platforms. It performs PaperCut by feeding text
 * lines. After Connect, the beep and paper-cut commands both hold StringEntry17, and
 * CloseNonFiscal restores them together with the logo command.
 */
using System.Collections.Generic;
using ValtaTro.Addins;
using App.Text;
using DeviceDrivers;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers2;

[Extension("/Warehouse/Business/Drivers")]
public class PaperCutPrinter : ReceiptPrinterBase
{
    /// <summary>
    /// Takes the base list and appends GetModelInfo, so the result is the base commands plus that
    /// one entry.
    /// </summary>
    public override List<DeviceCommands> SupportedCommands
    {
        get
        {
            List<DeviceCommands> supportedCommands = base.SupportedCommands;
            supportedCommands.Add(DeviceCommands.GetModelInfo);
            return supportedCommands;
        }
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        // Both branches return four models with the same first arguments in the same order; only
        // the second arguments differ by platform.
        if (PlatformHelper.Platform == PlatformTypes.Windows)
        {
            return new DeviceInfo[4]
            {
                new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry877()),
                new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry878()),
                new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry879()),
                new DeviceInfo(StringTable.StringEntry384(), StringTable.StringEntry880())
            };
        }

        return new DeviceInfo[4]
        {
            new DeviceInfo(StringTable.StringEntry382(), StringTable.StringEntry881()),
            new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry882()),
            new DeviceInfo(StringTable.StringEntry156(), StringTable.StringEntry883()),
            new DeviceInfo(StringTable.StringEntry384(), StringTable.StringEntry884())
        };
    }

    /// <summary>
    /// Sends the StringEntry206 text once per count in linesBeforePaperCut; a count of zero or less
    /// sends nothing.
    /// </summary>
    public override void PaperCut()
    {
        for (int i = 0; i < linesBeforePaperCut; i++)
        {
            SendMessage(GetTextBytes(StringTable.StringEntry206()));
        }
    }

    public override void Connect(ConnectParametersCollection parameters)
    {
        // Beep and paper-cut commands are set after base.Connect, so they replace whatever the
        // base assigned.
        base.Connect(parameters);
        receiptDocument.CmdBeep = StringTable.StringEntry17();
        receiptDocument.CmdPaperCut = StringTable.StringEntry17();
    }

    public override void CloseNonFiscal()
    {
        base.CloseNonFiscal();
        receiptDocument.CmdLogo = StringTable.StringEntry859();
        receiptDocument.CmdBeep = StringTable.StringEntry17();
        receiptDocument.CmdPaperCut = StringTable.StringEntry17();
    }
}
