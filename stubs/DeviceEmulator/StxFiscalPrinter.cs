// Stand-in for a fiscal printer of the STX protocol 024's FiscalPrinterDriver speaks (family C), served on the serial
// port of SerialPty: a host frame is 02 LEN SEQ CMD arguments CS CS 0A, LEN is 0x20 + the bytes from LEN to the last
// argument, CS the XOR of those bytes as two nibbles (+0x30). The printer answers 02 LEN SEQ CMD, five status bytes
// (0x80 and the state's bits: the third has 0x01 while a non-fiscal receipt is open, 0x02 while a fiscal one is), the
// reply's data, CS CS 0A; a frame of a wrong checksum gets NAK (15) in place of the status bytes. A frame sent again
// with the last sequence number gets the last reply again, not done twice. It keeps each command (its code and text).
using System.Text;

namespace DeviceEmulator;

public sealed class StxFiscalPrinter
{
    const byte STX = 0x02, END = 0x0A, NAK = 0x15;

    readonly List<byte> frame = new();
    readonly List<string> commands = new();
    int lastSeq = -1;
    byte[]? lastReply;
    bool fiscalOpen, nonFiscalOpen;

    /// <summary>The commands received, as "code: text" (the code in hex), in order.</summary>
    public string[] Commands { get { lock (commands) return commands.ToArray(); } }

    /// <summary>A file each command is appended to.</summary>
    public string? Log { get; set; }

    /// <summary>A frame has begun and is not complete yet.</summary>
    public bool InFrame => frame.Count > 0;

    /// <summary>Takes the next byte from the host; returns the reply when the byte ends a frame.</summary>
    public byte[]? Take(byte b)
    {
        if (frame.Count == 0 && b != STX)
            return null;
        frame.Add(b);
        if (frame.Count == 2 && b < 0x23)
        {
            frame.Clear();
            return null;
        }
        if (frame.Count < 2 || frame.Count < frame[1] - 0x20 + 4)
            return null;
        byte[] message = frame.ToArray();
        frame.Clear();
        int check = message.Length - 3, xor = 0;
        for (int i = 1; i < check; i++)
            xor ^= message[i];
        byte seq = message[2], command = message[3];
        if (message[^1] != END || message[check] != (xor >> 4) + 0x30 || message[check + 1] != (xor & 0x0F) + 0x30)
            return Reply(seq, command, new[] { NAK });
        if (seq == lastSeq && lastReply != null)
            return lastReply;
        string data = Execute(command, Encoding.Latin1.GetString(message, 4, check - 4));
        var reply = new List<byte> { 0x80, 0x80, (byte)(0x80 | (nonFiscalOpen ? 0x01 : 0) | (fiscalOpen ? 0x02 : 0)), 0x80, 0x80 };
        reply.AddRange(Encoding.Latin1.GetBytes(data));
        lastSeq = seq;
        return lastReply = Reply(seq, command, reply.ToArray());
    }

    /// <summary>Keeps the command, follows the receipt's state and answers its data: the clock (3E), a service read (FF), else none.</summary>
    string Execute(byte command, string text)
    {
        lock (commands) commands.Add($"{command:X2}: {text}");
        if (Log != null)
            File.AppendAllText(Log, $"{command:X2}: {text}\n");
        string clock = "\t" + DateTime.Now.ToString("dd-MM-yy HH:mm:ss") + "\t";
        switch (command)
        {
            case 0x30: fiscalOpen = true; break;
            case 0x36: case 0x39: fiscalOpen = false; break;
            case 0x2E: nonFiscalOpen |= text.Length > 0; break; // without arguments it cuts the paper
            case 0x2F: nonFiscalOpen = false; break;
            case 0x3E: return clock;
            case 0xFF: return text.StartsWith("OperatorMode") ? "\t1\t" : clock;
        }
        return string.Empty;
    }

    static byte[] Reply(byte seq, byte command, byte[] body)
    {
        var reply = new List<byte> { STX, (byte)(0x20 + 3 + body.Length), seq, command };
        reply.AddRange(body);
        int xor = 0;
        for (int i = 1; i < reply.Count; i++)
            xor ^= reply[i];
        reply.Add((byte)((xor >> 4) + 0x30));
        reply.Add((byte)((xor & 0x0F) + 0x30));
        reply.Add(END);
        return reply.ToArray();
    }
}
