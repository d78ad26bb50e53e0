// Stand-in for a fiscal printer of the framed protocol 024's fiscal drivers speak (ICLPrinterBase and FiscalPrinterBase), on TCP
// or, through StartSerial, on a pseudo-terminal (024's SerialReceiptPrinter and SerialDriverBasic):
// a host frame is 01 LEN SEQ CMD data 05 BCC 03 with a one-byte length (0x20 + the bytes from LEN to 05) and a one-byte
// command, or with the length and the command as four nibbles each (+0x30); BCC is the sum of the bytes from LEN to 05
// as four nibbles (+0x30). The printer answers a frame of a wrong checksum with NAK (15), sends SYN (16) while it works,
// then the reply in the frame's own form: data, 04, the status bytes (6, or 8 in the nibble form), 05, BCC, 03. A frame
// sent again with the last sequence number gets the last reply again, not done twice. It keeps each command received
// (its code and text) and the receipt's state: a fiscal receipt open sets status byte 2 bit 0x08, a non-fiscal one bit 0x20.
using System.Text;

namespace DeviceEmulator;

public sealed partial class DeviceEmulatorHost
{
    const byte PRE = 0x01, PST = 0x05, EOT = 0x03, SEP = 0x04, NAK = 0x15, SYN = 0x16;

    readonly List<string> commands = new();
    bool fiscalOpen, nonFiscalOpen;

    /// <summary>The commands received in fiscal mode, as "code: text" (the code in hex), in order.</summary>
    public string[] Commands { get { lock (commands) return commands.ToArray(); } }

    /// <summary>How many of the next frames to answer with NAK as if they came garbled (fiscal mode).</summary>
    public int NakNext { get; set; }

    void ServeFiscal(Stream stream)
    {
        int lastSeq = -1;
        byte[]? lastReply = null;
        var frame = new List<byte>();
        int b;
        while ((b = stream.ReadByte()) >= 0)
        {
            if (frame.Count == 0 && b != PRE)
                continue;
            frame.Add((byte)b);
            if (b != EOT)
                continue;
            byte[] message = frame.ToArray();
            frame.Clear();
            int post = Array.LastIndexOf(message, PST);
            if (post < 1 || message.Length != post + 6 || !ChecksumIsRight(message, post) || NakNext > 0)
            {
                if (NakNext > 0) NakNext--;
                stream.WriteByte(NAK);
                continue;
            }
            bool oneByte = message[1] - 0x20 == post;
            int seq = oneByte ? message[2] : message[5];
            int command = oneByte ? message[3] : ((message[6] - 0x30) << 12) | ((message[7] - 0x30) << 8) | ((message[8] - 0x30) << 4) | (message[9] - 0x30);
            int dataStart = oneByte ? 4 : 10;
            stream.WriteByte(SYN);
            if (seq == lastSeq && lastReply != null)
            {
                stream.Write(lastReply);
                continue;
            }
            string text = Encoding.Latin1.GetString(message, dataStart, post - dataStart);
            string data = Execute(command, text);
            lastReply = Reply(oneByte, seq, command, Encoding.Latin1.GetBytes(data));
            lastSeq = seq;
            stream.Write(lastReply);
        }
    }

    static bool ChecksumIsRight(byte[] message, int post)
    {
        int sum = 0;
        for (int i = 1; i <= post; i++)
            sum += message[i];
        for (int i = 0; i < 4; i++)
            if (message[post + 1 + i] != ((sum >> (12 - 4 * i)) & 0x0F) + 0x30)
                return false;
        return true;
    }

    /// <summary>Keeps the command and answers its data: the clock (0x3E, 0x3F-less date reads), a service read (0xFF), else "0".</summary>
    string Execute(int command, string text)
    {
        lock (commands) commands.Add($"{command:X2}: {text}");
        if (Log != null)
            File.AppendAllText(Log, $"{command:X2}: {text}\n");
        switch (command)
        {
            case 0x30: fiscalOpen = true; break;
            case 0x38: fiscalOpen = false; break;
            case 0x26: nonFiscalOpen = true; break;
            case 0x27: nonFiscalOpen = false; break;
            case 0x3E:
                return "0\t" + DateTime.Now.ToString("dd-MM-yy HH:mm:ss") + "\t";
            case 0xFF:
                // A service read: its name, then its value; the operator mode is on, the date is the clock's.
                return text.StartsWith("OperatorMode") ? "0\t1\t" : "0\t" + DateTime.Now.ToString("dd-MM-yy HH:mm:ss") + "\t";
        }
        return "0\t";
    }

    byte[] Reply(bool oneByte, int seq, int command, byte[] data)
    {
        var status = new byte[oneByte ? 6 : 8];
        Array.Fill(status, (byte)0x80);
        status[0] |= 0x40; // the printer is ready
        if (fiscalOpen) status[2] |= 0x08;
        if (nonFiscalOpen) status[2] |= 0x20;
        var reply = new List<byte> { PRE };
        int length = (oneByte ? 3 : 9) + data.Length + 1 + status.Length + 1 + 0x20;
        if (oneByte)
            reply.AddRange(new[] { (byte)length, (byte)seq, (byte)command });
        else
        {
            reply.AddRange(Nibbles(length));
            reply.Add((byte)seq);
            reply.AddRange(Nibbles(command));
        }
        reply.AddRange(data);
        reply.Add(SEP);
        reply.AddRange(status);
        reply.Add(PST);
        int sum = reply.Skip(1).Sum(x => x);
        reply.AddRange(Nibbles(sum));
        reply.Add(EOT);
        return reply.ToArray();
    }

    static byte[] Nibbles(int value) =>
        new[] { (byte)(((value >> 12) & 0xF) + 0x30), (byte)(((value >> 8) & 0xF) + 0x30), (byte)(((value >> 4) & 0xF) + 0x30), (byte)((value & 0xF) + 0x30) };
}
