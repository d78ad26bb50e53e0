// Stand-in for the devices the drivers of 021 (network fiscal cash register, ECR) and 022 (a generic TCP
// device) talk to, on 127.0.0.1 only. Raw mode keeps every byte a connection sends (a receipt printer or a
// display takes bytes and answers nothing). ECR mode speaks the ECR's framing: a request is the header
// D5 80 D4 B4 D5 84, the version (2 bytes), the operation (1 key exchange, 2 login, 3 logout, 4 receipt;
// byte then 00), the body length (big-endian) and the body, JSON encrypted with 3DES-ECB/PKCS7 under the
// first 24 bytes of SHA-256 of the admin password (key exchange, login) or the session key handed out at
// login (logout, receipts). A reply is an 11-byte header (result code in bytes 5-6 and body length in bytes
// 7-8, big-endian; 200 is OK) and the encrypted body. It checks the admin password, the operator's PIN, the
// sequence and that the payments cover the receipt, and keeps each receipt it accepts as the JSON the driver
// sent. What is kept is also appended to the log file when one is given.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DeviceEmulator;

public enum EmulatorMode { Raw, Ecr, Fiscal }

public sealed partial class DeviceEmulatorHost : IDisposable
{
    static readonly byte[] Magic = { 0xd5, 0x80, 0xd4, 0xb4, 0xd5, 0x84 };
    const int OK = 200, RequestError = 400, AccessDenied = 403, OperationCodeError = 404, OperatorPasswordError = 111,
        PaymentLessThanTotal = 152;

    readonly TcpListener listener;
    readonly string adminPassword;
    readonly string operatorPin;
    readonly List<byte> received = new();
    readonly List<string> receipts = new();
    readonly CancellationTokenSource stop = new();
    readonly List<TcpClient> clients = new();

    public DeviceEmulatorHost(EmulatorMode mode, int port, string adminPassword = "1234", string operatorPin = "1")
    {
        Mode = mode;
        this.adminPassword = adminPassword;
        this.operatorPin = operatorPin;
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public EmulatorMode Mode { get; }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>A file every kept byte (raw mode) or accepted receipt (ECR mode) is appended to.</summary>
    public string? Log { get; set; }

    /// <summary>Every byte received in raw mode, in order.</summary>
    public byte[] Received { get { lock (received) return received.ToArray(); } }

    /// <summary>The receipts accepted in ECR mode, as the JSON the driver sent.</summary>
    public string[] Receipts { get { lock (receipts) return receipts.ToArray(); } }

    public void Start()
    {
        listener.Start();
        _ = AcceptAsync();
    }

    SerialPty? pty;

    /// <summary>Serves fiscal mode on a pseudo-terminal instead of TCP, a driver's opening of it after another; returns the port's name.</summary>
    public string StartSerial()
    {
        var port = pty = new SerialPty(false);
        new Thread(() =>
        {
            while (!stop.IsCancellationRequested)
                using (var stream = port.OpenStream())
                    ServeFiscal(stream);
        }) { IsBackground = true }.Start();
        return port.SlavePath;
    }

    async Task AcceptAsync()
    {
        while (!stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(stop.Token); }
            catch (Exception) { return; }
            lock (clients) clients.Add(client);
            _ = Task.Run(() => Serve(client));
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            try
            {
                if (Mode == EmulatorMode.Raw)
                    KeepRaw(stream);
                else if (Mode == EmulatorMode.Fiscal)
                    ServeFiscal(stream);
                else
                    ServeEcr(stream);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }
    }

    /// <summary>Closes the connections open now, as a device that is switched off and on again.</summary>
    public void DropConnections()
    {
        lock (clients)
        {
            foreach (var client in clients)
                client.Close();
            clients.Clear();
        }
    }

    void KeepRaw(Stream stream)
    {
        var buffer = new byte[4096];
        int n;
        while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            lock (received) received.AddRange(buffer.AsSpan(0, n).ToArray());
            if (Log != null)
                using (var file = File.Open(Log, FileMode.Append)) file.Write(buffer, 0, n);
        }
    }

    void ServeEcr(Stream stream)
    {
        byte[]? sessionKey = null;
        var adminKey = SHA256.HashData(Encoding.UTF8.GetBytes(adminPassword))[..24];
        int expectedSeq = -1;
        while (true)
        {
            var header = new byte[12];
            stream.ReadExactly(header);
            if (!header.AsSpan(0, 6).SequenceEqual(Magic))
            {
                Reply(stream, RequestError, null, null);
                return;
            }
            int op = header[8];
            var body = new byte[header[10] << 8 | header[11]];
            stream.ReadExactly(body);
            var key = op <= 2 ? adminKey : sessionKey;
            JsonNode? request;
            try { request = key == null ? null : JsonNode.Parse(Decrypt(body, key)); }
            catch (Exception) { request = null; }
            if (request == null)
            {
                Reply(stream, AccessDenied, null, null);
                continue;
            }
            switch (op)
            {
                case 1:
                    if ((string?)request["password"] != adminPassword) { Reply(stream, AccessDenied, null, null); break; }
                    Reply(stream, OK, new JsonObject { ["result"] = "ok" }, adminKey);
                    break;
                case 2:
                    if ((string?)request["password"] != adminPassword) { Reply(stream, AccessDenied, null, null); break; }
                    if (request["pin"]?.ToString() != operatorPin) { Reply(stream, OperatorPasswordError, null, null); break; }
                    sessionKey = RandomNumberGenerator.GetBytes(24);
                    expectedSeq = -1;
                    Reply(stream, OK, new JsonObject { ["key"] = Convert.ToBase64String(sessionKey) }, adminKey);
                    break;
                case 3:
                    Reply(stream, OK, new JsonObject { ["result"] = "ok" }, sessionKey);
                    sessionKey = null;
                    break;
                case 4:
                    int seq = (int?)request["seq"] ?? -1;
                    if (expectedSeq >= 0 && seq != expectedSeq) { Reply(stream, 104, null, null); break; }
                    decimal total = 0;
                    foreach (var item in request["items"]?.AsArray() ?? new JsonArray())
                        total += (decimal?)item?["totalPrice"] ?? 0;
                    decimal paid = ((decimal?)request["paidAmount"] ?? 0) + ((decimal?)request["paidAmountCard"] ?? 0);
                    if (paid < total) { Reply(stream, PaymentLessThanTotal, null, null); break; }
                    expectedSeq = seq + 1;
                    string json = request.ToJsonString();
                    lock (receipts) receipts.Add(json);
                    if (Log != null) File.AppendAllText(Log, json + Environment.NewLine);
                    Reply(stream, OK, new JsonObject { ["receiptId"] = receipts.Count, ["total"] = total }, sessionKey);
                    break;
                default:
                    Reply(stream, OperationCodeError, null, null);
                    break;
            }
        }
    }

    static void Reply(Stream stream, int code, JsonNode? body, byte[]? key)
    {
        var data = body == null || key == null ? Array.Empty<byte>() : Encrypt(body.ToJsonString(), key);
        var reply = new byte[11 + data.Length];
        Magic.AsSpan(0, 5).CopyTo(reply);
        reply[5] = (byte)(code >> 8);
        reply[6] = (byte)code;
        reply[7] = (byte)(data.Length >> 8);
        reply[8] = (byte)data.Length;
        data.CopyTo(reply, 11);
        // One write, so that the driver finds the whole header waiting.
        stream.Write(reply);
    }

    static TripleDES Cipher(byte[] key)
    {
        var des = TripleDES.Create();
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.PKCS7;
        des.Key = key;
        return des;
    }

    static byte[] Encrypt(string text, byte[] key)
    {
        using var des = Cipher(key);
        var data = Encoding.UTF8.GetBytes(text);
        return des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
    }

    static string Decrypt(byte[] data, byte[] key)
    {
        using var des = Cipher(key);
        return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
    }

    public void Dispose()
    {
        stop.Cancel();
        listener.Stop();
        pty?.Dispose();
    }
}
