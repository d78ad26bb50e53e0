// Stand-in for a device on a serial port: a pseudo-terminal pair opened through libc, whose other end
// (SlavePath, e.g. /dev/pts/5) the driver opens as its serial port. Like raw mode over TCP, it keeps every
// byte the driver sends (a customer display's commands and text). As a scale it answers the weight it was
// told (Weight, in kg): to LF CR with 22 ASCII bytes, the grams in the first five; to AA with 4 BCD bytes, the
// grams in six digits and then 00 (1.25 kg is 00 12 50 00). As a fiscal printer it answers the STX frames (Stx), or,
// not answering itself, it is the port of DeviceEmulatorHost's fiscal mode (OpenStream).
using System.Runtime.InteropServices;

namespace DeviceEmulator;

public sealed class SerialPty : IDisposable
{
    [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
    [DllImport("libc", SetLastError = true)] static extern int ptsname_r(int fd, byte[] buffer, nint length);
    [DllImport("libc", SetLastError = true)] static extern nint read(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] static extern nint write(int fd, byte[] buffer, nint count);
    [DllImport("libc")] static extern int close(int fd);

    const int O_RDWR = 2, O_NOCTTY = 0x100;
    readonly int master;
    readonly List<byte> received = new();
    volatile bool closed;

    /// <summary>Opens the pseudo-terminal; answering, it reads the port itself (else a host reads it through <see cref="OpenStream"/>).</summary>
    public SerialPty(bool answering = true)
    {
        master = posix_openpt(O_RDWR | O_NOCTTY);
        var name = new byte[128];
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0 || ptsname_r(master, name, name.Length) != 0)
            throw new IOException("No pseudo-terminal: error " + Marshal.GetLastPInvokeError());
        SlavePath = System.Text.Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
        if (answering)
            new Thread(Read) { IsBackground = true }.Start();
    }

    /// <summary>
    /// The port as a stream, as a TCP connection is to the host: a read waits while no one has the other end open, and
    /// ends (0) once the driver that had it open closes it.
    /// </summary>
    public Stream OpenStream() => new PtyStream(this);

    sealed class PtyStream(SerialPty pty) : Stream
    {
        bool open;

        public override int Read(byte[] buffer, int offset, int count)
        {
            var data = new byte[count];
            while (!pty.closed)
            {
                var n = (int)read(pty.master, data, count);
                if (n > 0)
                {
                    open = true;
                    Array.Copy(data, 0, buffer, offset, n);
                    return n;
                }
                if (open)
                    return 0;
                Thread.Sleep(20);
            }
            return 0;
        }

        public override void Write(byte[] buffer, int offset, int count) => write(pty.master, buffer[offset..(offset + count)], count);

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    /// <summary>The port name the driver opens.</summary>
    public string SlavePath { get; }

    public byte[] Received { get { lock (received) return received.ToArray(); } }

    /// <summary>The fiscal printer of the STX frames on this port, with the commands it received.</summary>
    public StxFiscalPrinter Stx { get; } = new();

    /// <summary>The weight on the scale, in kilograms.</summary>
    public double Weight { get; set; }

    void Answer(byte last, byte previous)
    {
        var grams = (long)Math.Round(Weight * 1000);
        byte[]? reply = null;
        if (previous == 0x0a && last == 0x0d)
            reply = System.Text.Encoding.ASCII.GetBytes(grams.ToString("00000").PadRight(20) + "\r\n");
        else if (last == 0xaa)
            reply = Convert.FromHexString(grams.ToString("000000") + "00");
        if (reply != null)
            write(master, reply, reply.Length);
    }

    void Read()
    {
        var buffer = new byte[1024];
        while (!closed)
        {
            var n = (int)read(master, buffer, buffer.Length);
            if (n > 0)
            {
                lock (received)
                {
                    foreach (byte b in buffer.AsSpan(0, n))
                    {
                        received.Add(b);
                        if (Stx.Take(b) is byte[] reply)
                            write(master, reply, reply.Length);
                    }
                    if (!Stx.InFrame)
                        Answer(received[^1], received.Count > 1 ? received[^2] : (byte)0);
                }
            }
            else
                // No one has the other end open (EIO) until the driver opens it.
                Thread.Sleep(20);
        }
    }

    public void Dispose()
    {
        closed = true;
        close(master);
    }
}
