// Stand-in for an SMTP server (RFC 5321, the commands a mail client sends: HELO/EHLO, MAIL FROM, RCPT TO,
// DATA, RSET, NOOP, QUIT), on 127.0.0.1 only. Each mail accepted is kept as one .eml file in the store
// folder, its envelope sender and recipients as X-Envelope-From/X-Envelope-To lines above the message.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SmtpServer;

/// <summary>
/// Start binds a loopback listener and starts an accept loop that serves each connection on its own
/// task. Port 0 picks a free port, which is read back into Port. Each connection keeps its own
/// sender and recipient list. MAIL sets the sender and clears the recipients, RCPT needs a sender,
/// and DATA needs both; DATA then writes the file and clears them. Dispose cancels the shared
/// token, which ends the accept loop and any pending reads.
/// </summary>
public sealed class SmtpServerHost : IDisposable
{
    readonly TcpListener listener;
    readonly CancellationTokenSource stop = new();

    SmtpServerHost(int port, string store)
    {
        Store = Path.GetFullPath(store);
        Directory.CreateDirectory(Store);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>The port listened on (a free one when started with 0).</summary>
    public int Port { get; }

    /// <summary>The folder the mails are kept in.</summary>
    public string Store { get; }

    /// <summary>The mails kept so far, oldest first.</summary>
    public string[] Mails => Directory.GetFiles(Store, "*.eml").OrderBy(f => f, StringComparer.Ordinal).ToArray();

    public static SmtpServerHost Start(int port, string store)
    {
        var host = new SmtpServerHost(port, store);
        _ = host.AcceptAsync();
        return host;
    }

    async Task AcceptAsync()
    {
        while (!stop.IsCancellationRequested) {
            TcpClient client;
            try {
                client = await listener.AcceptTcpClientAsync(stop.Token);
            } catch (Exception) {
                return;
            }
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    async Task ServeAsync(TcpClient client)
    {
        using var _ = client;
        using var stream = client.GetStream();
        using var reader = new StreamReader(stream, new UTF8Encoding(false));
        using var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
        string? from = null;
        var to = new List<string>();
        await writer.WriteLineAsync("220 127.0.0.1 SMTP stand-in ready");
        try {
            string? line;
            while ((line = await reader.ReadLineAsync(stop.Token)) != null) {
                var verb = line.Split(' ', 2)[0].ToUpperInvariant();
                var argument = line.Length > verb.Length ? line[(verb.Length + 1)..].Trim() : string.Empty;
                switch (verb) {
                case "HELO":
                    await writer.WriteLineAsync("250 127.0.0.1");
                    break;
                case "EHLO":
                    await writer.WriteLineAsync("250-127.0.0.1");
                    await writer.WriteLineAsync("250 8BITMIME");
                    break;
                case "MAIL":
                    from = Address(argument, "FROM:");
                    to.Clear();
                    await writer.WriteLineAsync(from != null ? "250 OK" : "501 Syntax: MAIL FROM:<address>");
                    break;
                case "RCPT":
                    var recipient = Address(argument, "TO:");
                    if (from == null)
                        await writer.WriteLineAsync("503 MAIL first");
                    else if (string.IsNullOrEmpty(recipient) || !recipient.Contains('@'))
                        await writer.WriteLineAsync("501 Syntax: RCPT TO:<address>");
                    else {
                        to.Add(recipient);
                        await writer.WriteLineAsync("250 OK");
                    }
                    break;
                case "DATA":
                    if (from == null || to.Count == 0) {
                        await writer.WriteLineAsync("503 MAIL and RCPT first");
                        break;
                    }
                    await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                    var message = new StringBuilder();
                    while ((line = await reader.ReadLineAsync(stop.Token)) != null && line != ".")
                        message.Append(line.StartsWith('.') ? line[1..] : line).Append("\r\n");
                    var file = Path.Combine(Store, $"mail-{DateTime.UtcNow:yyyyMMddHHmmssfffffff}-{Guid.NewGuid():N}.eml");
                    await File.WriteAllTextAsync(file, $"X-Envelope-From: {from}\r\nX-Envelope-To: {string.Join(", ", to)}\r\n{message}");
                    from = null;
                    to.Clear();
                    await writer.WriteLineAsync("250 OK queued");
                    break;
                case "RSET":
                    from = null;
                    to.Clear();
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "NOOP":
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "QUIT":
                    await writer.WriteLineAsync("221 Bye");
                    return;
                default:
                    await writer.WriteLineAsync("502 Command not implemented");
                    break;
                }
            }
        } catch (Exception) when (stop.IsCancellationRequested) {
        } catch (IOException) {
        }
    }

    /// <summary>The address of "FROM:&lt;a@b&gt;" (empty for the null sender "&lt;&gt;"); null when the argument is not of that form.</summary>
    static string? Address(string argument, string prefix)
    {
        if (!argument.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            return null;
        var rest = argument[prefix.Length..].Trim();
        int open = rest.IndexOf('<'), close = rest.IndexOf('>');
        return open == 0 && close > 0 ? rest[1..close] : null;
    }

    public void Dispose()
    {
        stop.Cancel();
        listener.Stop();
    }
}
