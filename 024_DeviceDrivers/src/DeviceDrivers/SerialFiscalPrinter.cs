/*
 * Drives a fiscal receipt printer over a serial connector. It supplies the attribute set and
 * device list, sets every print width to 28 characters, and configures the connector before the
 * shared connect logic runs. It also turns a six-byte status reply into error, warning and
 * information entries. GetStatus is called before a fiscal or non-fiscal receipt is opened, so
 * each base open follows a status query. HighSpeedSerialFiscalPrinter inherits all of this and
 * replaces only the attributes and the device list.
 */
using ValtaTro.Addins;
using App.Text;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Warehouse.Hardware;

namespace DeviceDrivers;

[Extension("/Warehouse/Business/Drivers")]
public class SerialFiscalPrinter : ReceiptPrinterDriver2<SerialDeviceConnector>
{
    /// <summary>
    /// Builds a new dictionary on each call, so a caller that edits the result changes no other
    /// copy. The integer 28 stored under StringEntry110 matches the width Initialize assigns. The
    /// subclass repeats every entry here and changes only the StringEntry147 value.
    /// </summary>
    public override SerializableDictionary<string, object> GetAttributes()
    {
        SerializableDictionary<string, object> serializableDictionary = new SerializableDictionary<string, object>();
        serializableDictionary.Add(StringTable.StringEntry146(), true);
        serializableDictionary.Add(StringTable.StringEntry2(), true);
        serializableDictionary.Add(StringTable.StringEntry3(), StringTable.StringEntry197());
        serializableDictionary.Add(StringTable.StringEntry148(), true);
        serializableDictionary.Add(StringTable.StringEntry147(), 9600);
        serializableDictionary.Add(StringTable.StringEntry110(), 28);
        serializableDictionary.Add(StringTable.StringEntry10(), true);
        serializableDictionary.Add(StringTable.StringEntry11(), 1251);
        serializableDictionary.Add(StringTable.StringEntry155(), true);
        serializableDictionary.Add(StringTable.StringEntry108(), true);
        serializableDictionary.Add(StringTable.StringEntry114(), true);
        return serializableDictionary;
    }

    public override DeviceInfo[] GetSupportedDevices()
    {
        // All four models share the same first DeviceInfo argument and differ only in the second.
        return new DeviceInfo[4]
        {
            new DeviceInfo(StringTable.StringEntry391(), StringTable.StringEntry392()),
            new DeviceInfo(StringTable.StringEntry391(), StringTable.StringEntry393()),
            new DeviceInfo(StringTable.StringEntry391(), StringTable.StringEntry394()),
            new DeviceInfo(StringTable.StringEntry391(), StringTable.StringEntry395())
        };
    }

    /// <summary>
    /// Runs base initialization first, then assigns 28 to all three widths, so any width the base
    /// set is replaced. Item names, fiscal text and non-fiscal text end up with the same value.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        itemNameCharsPerLine = 28;
        FiscalTextCharsPerLine = 28;
        NonFiscalTextCharsPerLine = 28;
    }

    /// <summary>
    /// Port name, baud rate, password and encoding are applied only while the connector is
    /// disconnected, so calling Connect on an open link leaves its settings untouched. base.Connect
    /// runs in both cases.
    /// </summary>
    public override void Connect(ConnectParametersCollection parameters)
    {
        if (!Connector.IsConnected)
        {
            Connector.SetPortName(parameters);
            Connector.SetBaudRate(parameters);
            SetPassword(parameters);
            SetEncoding(parameters);
        }

        base.Connect(parameters);
    }

    protected override void SendCommandSequence(string command)
    {
    }

    /// <summary>
    /// Clears the previous state first so flags from an earlier reply never linger. It then tests
    /// each of the six bytes bit by bit and records one entry per set bit at error, warning or
    /// information level. Bits that are not tested, such as 0x08, 0x40 and 0x80 of the first byte,
    /// are ignored. Example: a first byte of 0x05 sets bits 0x01 and 0x04, recording error
    /// StringEntry167 and warning StringEntry169.
    /// </summary>
    protected override void ParseStatus(byte[] status)
    {
        lastErrorState.Clear();
        // A null reply or any length other than six yields a single warning and no bit checks,
        // because every later index up to status[5] assumes exactly six bytes.
        if (status == null || status.Length != 6)
        {
            lastErrorState.SetWarning(StringTable.StringEntry18());
            return;
        }

        byte b = status[0];
        if ((b & 1) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry167());
        }

        if ((b & 2) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry168());
        }

        if ((b & 4) != 0)
        {
            lastErrorState.SetWarning(StringTable.StringEntry169());
        }

        if ((b & 0x10) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry170());
        }

        if ((b & 0x20) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry171());
        }

        byte b2 = status[1];
        if ((b2 & 1) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry20());
        }

        if ((b2 & 2) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry172());
        }

        if ((b2 & 4) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry173());
        }

        if ((b2 & 0x20) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry174());
        }

        if ((b2 & 0x40) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry19());
        }

        byte b3 = status[2];
        if ((b3 & 1) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry16());
        }

        if ((b3 & 2) != 0)
        {
            lastErrorState.SetWarning(StringTable.StringEntry175());
        }

        if ((b3 & 4) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry176());
        }

        if ((b3 & 8) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry177());
        }

        if ((b3 & 0x10) != 0)
        {
            lastErrorState.SetWarning(StringTable.StringEntry178());
        }

        if ((b3 & 0x20) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry179());
        }

        byte b4 = status[3];
        if ((b4 & 1) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry180());
        }

        if ((b4 & 2) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry181());
        }

        if ((b4 & 4) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry182());
        }

        if ((b4 & 8) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry183());
        }

        byte b5 = status[4];
        // Bits 0x01 and 0x04 of the fifth byte both record the same StringEntry184 error.
        if ((b5 & 1) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry184());
        }

        if ((b5 & 4) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry184());
        }

        if ((b5 & 8) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry185());
        }

        if ((b5 & 0x10) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry186());
        }

        if ((b5 & 0x20) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry187());
        }

        byte b6 = status[5];
        if ((b6 & 1) != 0)
        {
            lastErrorState.SetError(StringTable.StringEntry188());
        }

        if ((b6 & 2) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry189());
        }

        if ((b6 & 8) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry190());
        }

        if ((b6 & 0x10) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry191());
        }

        if ((b6 & 0x20) != 0)
        {
            lastErrorState.SetInformation(StringTable.StringEntry192());
        }
    }

    /// <summary>
    /// GetStatus runs before the base open, so the non-fiscal open follows a fresh status query.
    /// </summary>
    public override void OpenNonFiscal(bool open)
    {
        GetStatus();
        base.OpenNonFiscal(open);
    }

    /// <summary>
    /// Same order as OpenNonFiscal: status query first, then the base fiscal open.
    /// </summary>
    public override void OpenFiscal()
    {
        GetStatus();
        base.OpenFiscal();
    }
}
