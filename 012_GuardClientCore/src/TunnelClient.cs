using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Guard.Protocol;

namespace Guard.Client.Core;

/// <summary>Connection settings for a <see cref="TunnelClient"/>.</summary>
/// <remarks>
/// <see cref="ServerUri"/> must already be the full <c>/tunnel</c> WebSocket endpoint — build it
/// with <see cref="TunnelServerUri.Build"/> from a base address such as
/// <c>http://localhost:7000</c> or <c>https://guard.example.com</c>.
/// </remarks>
public sealed class TunnelClientOptions
{
    /// <summary>The Guard server's tunnel endpoint.</summary>
    public required Uri ServerUri { get; init; }

    /// <summary>The hostname this tunnel should be reachable at on the server.</summary>
    public required string Hostname { get; init; }

    public required string ApiKey { get; init; }

    /// <summary>The local application to forward requests to.</summary>
    public required Uri LocalTarget { get; init; }
}

/// <summary>
/// Run a HTTP-capable tunnel client against a Guard server: connect out, register a hostname,
/// and serve forwarded requests by making real local HTTP calls and sending the response back.
/// </summary>
/// <remarks>
/// The client never chooses what to do with a request — it treats the hostname as nothing but a
/// label, and forwards each path as given, relative to the base set in
/// <see cref="TunnelClientOptions.LocalTarget"/>.
///
/// React to each <see cref="TunnelStatus"/> change through <see cref="StatusChanged"/>. The hostname
/// reported on connect is the one the server acknowledged.
///
/// When the connection drops, <see cref="RunAsync"/> reconnects with capped exponential backoff
/// instead of returning, because reconnecting is the same as registering fresh: the server has no
/// memory of the old connection. The one thing that ends a reconnect loop is the server refusing
/// the credentials — see <see cref="TunnelStatus.Rejected"/>.
/// </remarks>
public sealed class TunnelClient : ITunnelClient
{
    // The largest slice of a local response body sent back in a single chunk frame.
    private const int ResponseChunkBytes = 16 * 1024;

    private readonly TunnelClientOptions _options;
    private readonly HttpClient _http;
    // Live WebSocket bridges to the local service, one per concurrent upgraded connection
    // (a browser uses one for the dev server's hot-reload channel). Keyed by the same id the
    // server assigned. Only accessed from the tunnel read loop and these handlers' own finally.
    private readonly ConcurrentDictionary<string, WsBridge> _wsBridges;
    // Request bodies still streaming in from the server, one channel per in-flight request.
    // Entries live only between a RequestHead and the end of its handling.
    private readonly ConcurrentDictionary<string, Channel<byte[]>> _requestBodies;

    public TunnelClient(TunnelClientOptions options)
    {
        _options = options;
        // One HttpClient for the life of the client, reused across reconnects; request paths
        // resolve against LocalTarget.
        _http = new HttpClient { BaseAddress = _options.LocalTarget };
        _wsBridges = new ConcurrentDictionary<string, WsBridge>();
        _requestBodies = new ConcurrentDictionary<string, Channel<byte[]>>();
    }

    /// <summary>
    /// Fires as the tunnel connects, disconnects, waits to retry and so on. Raised on whatever
    /// thread notices the change — subscribers that touch a UI must marshal back themselves.
    /// </summary>
    public event Action<TunnelStatus>? StatusChanged;

    /// <summary>
    /// Connects and serves requests until cancelled, reconnecting with backoff whenever the
    /// connection drops. Reports <see cref="TunnelStatus.Connected"/> once registered,
    /// <see cref="TunnelStatus.ConnectionLost"/> between reconnect attempts,
    /// <see cref="TunnelStatus.Rejected"/> if the server refuses the key, and
    /// <see cref="TunnelStatus.Stopped"/> when <paramref name="ct"/> is cancelled.
    /// </summary>
    public Task<TunnelStopReason> RunAsync(CancellationToken ct)
        => ReconnectLoop.RunAsync(ConnectAndServeAsync, Report, ct);

    private void Report(TunnelStatus status) => StatusChanged?.Invoke(status);

    private async Task ConnectAndServeAsync(CancellationToken ct)
    {
        using var socket = new ClientWebSocket();
        await socket.ConnectAsync(_options.ServerUri, ct);
        await using var connection = new TunnelConnection(socket);
        // We accept request bodies as streamed chunks, so advertise it.
        await connection.SendAsync(
            new RegisterFrame { Hostname = _options.Hostname, ApiKey = _options.ApiKey, Features = ["request-streaming"] },
            ct);

        switch (await connection.ReceiveAsync(ct))
        {
            case RegisterAckFrame ack:
                Report(new TunnelStatus.Connected(ack.Hostname));
                break;
            case RegisterNackFrame nack:
                throw new TunnelRegistrationRejectedException(nack.Reason);
            default:
                throw new TunnelRegistrationRejectedException("unexpected response to registration.");
        }

        var heartbeat = new TunnelHeartbeat(connection);
        using var pingCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        var pingLoop = heartbeat.RunAsync(pingCts.Token);
        try
        {
            while (await heartbeat.ReceiveAsync(ct) is { } frame)
            {
                switch (frame)
                {
                    case RequestFrame request:
                        // Fire-and-forget; a failing local call is answered with an error reply
                        // from inside the handler.
                        _ = HandleRequestAsync(connection, request, ct);
                        break;
                    case RequestHeadFrame head:
                        // One channel per request, filled by the chunk frames that follow its head.
                        var requestBody = Channel.CreateUnbounded<byte[]>(
                            new UnboundedChannelOptions { SingleReader = true, SingleWriter = true });
                        // Registered before the handler starts, so chunk frames that follow the
                        // head always find their channel.
                        _requestBodies[head.Id] = requestBody;
                        _ = HandleStreamedRequestAsync(connection, head, requestBody, ct);
                        break;
                    case RequestChunkFrame chunk when _requestBodies.TryGetValue(chunk.Id, out var body):
                        // TryWrite always succeeds on an unbounded channel that is still open;
                        // after completion the chunk is dropped.
                        body.Writer.TryWrite(Convert.FromBase64String(chunk.Data));
                        break;
                    case RequestEndFrame end when _requestBodies.TryGetValue(end.Id, out var body):
                        body.Writer.TryComplete();
                        break;
                    case WsOpenFrame open:
                        // Bridges run on the connection-scoped token so they end with this connection.
                        _ = HandleWsOpenAsync(connection, open, pingCts.Token);
                        break;
                    case WsDataFrame data when _wsBridges.TryGetValue(data.Cid, out var bridge):
                        bridge.Deliver(data);
                        break;
                    case WsCloseFrame close when _wsBridges.TryGetValue(close.Cid, out var bridge):
                        bridge.Deliver(close);
                        break;
                }
            }
        }
        finally
        {
            pingCts.Cancel();
            // Bridges of this connection are cancelled above; drop their registrations so ids
            // can be reused after reconnecting.
            _wsBridges.Clear();
            // Requests still waiting for body chunks will never get them; fail their reads.
            foreach (var (cid, body) in _requestBodies)
            {
                // Completing with an exception makes StreamedRequestContent's read throw, so the
                // local upload fails instead of hanging forever waiting for chunks.
                body.Writer.TryComplete(new IOException("Tunnel disconnected mid-request."));
                // Removing while enumerating is allowed on ConcurrentDictionary.
                _requestBodies.TryRemove(cid, out _);
            }
            try { await pingLoop; } catch (OperationCanceledException) { }
        }
    }

    // Per-request handling runs as its own task so one slow local application (a request waiting
    // on a backend, a large upload still streaming in) can't stall the WebSocket read loop and
    // block every other in-flight request and heartbeat on the same tunnel.
    private async Task HandleRequestAsync(TunnelConnection connection, RequestFrame request, CancellationToken ct)
    {
        var body = TunnelProtocol.DecodeBody(request.Body);
        // An empty body becomes no content at all, so no Content-Length: 0 header is added to a
        // bodiless request.
        var content = body.Length > 0 ? new ByteArrayContent(body) : null;
        await ForwardToLocalAsync(connection, request.Id, request.Method, request.Path, request.Headers, content, ct);
    }

    // The streamed-request counterpart of HandleRequestAsync. The content is handed to the local
    // HttpClient while the body is still mid-flight — its chunks are pulled through the channel
    // StreamedRequestContent suspends on — so the local application sees the head now and the
    // bytes as they land.
    private async Task HandleStreamedRequestAsync(
        TunnelConnection connection, RequestHeadFrame head, Channel<byte[]> body, CancellationToken ct)
    {
        try
        {
            // The head says whether a body follows; a body-less request gets no content at all.
            HttpContent? content = head.HasBody ? new StreamedRequestContent(body.Reader) : null;

            await ForwardToLocalAsync(connection, head.Id, head.Method, head.Path, head.Headers, content, ct);
        }
        finally
        {
            // Removed first, so late chunk frames for this id are dropped instead of written to a
            // finished channel.
            _requestBodies.TryRemove(head.Id, out _);
            // Completing the channel ends any read still waiting on it; a finished body was
            // already completed by its end frame.
            body.Writer.TryComplete();
        }
    }

    private async Task ForwardToLocalAsync(
        TunnelConnection connection,
        string id,
        string requestMethod,
        string path,
        Dictionary<string, string[]> requestHeaders,
        HttpContent? content,
        CancellationToken ct)
    {
        using var requestMessage = new HttpRequestMessage(new HttpMethod(requestMethod), path)
        {
            Content = content,
        };
        foreach (var (name, values) in requestHeaders)
        {
            // Content headers such as Content-Type are refused on the request itself.
            if (!requestMessage.Headers.TryAddWithoutValidation(name, values))
                requestMessage.Content?.Headers.TryAddWithoutValidation(name, values);
        }

        var headSent = false;
        try
        {
            // ResponseHeadersRead returns as soon as the headers arrive, so large or streaming bodies
            // are relayed chunk by chunk instead of buffered in full.
            using var response = await _http.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, ct);

            var headers = CollectHeaders(response);
            // Left in, it would claim chunked framing for a body the server frames itself.
            headers.Remove("Transfer-Encoding"); // stream is chunked for us; let the server frame it.

            await connection.SendAsync(new ResponseHeadFrame
            {
                Id = id,
                StatusCode = (int)response.StatusCode,
                Headers = headers,
            }, ct);
            headSent = true;

            await using var stream = await response.Content.ReadAsStreamAsync(ct);
            // At most 16 KiB per frame; a 40 KiB body goes out as chunks of 16 KiB, 16 KiB and 8 KiB.
            var buffer = new byte[ResponseChunkBytes];
            while (true)
            {
                var read = await stream.ReadAsync(buffer, ct);
                if (read == 0)
                    break;

                await connection.SendAsync(new ResponseChunkFrame
                {
                    Id = id,
                    Data = Convert.ToBase64String(buffer, 0, read),
                }, ct);
            }
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            // The local application failed; answer with a gateway error unless a head already went out.
            if (!headSent)
                await connection.SendAsync(new ResponseHeadFrame
                {
                    Id = id,
                    StatusCode = 502,
                    Headers = new Dictionary<string, string[]>(),
                }, ct);
        }

        // The end frame closes the request after EOF or after a local failure.
        await connection.SendAsync(new ResponseEndFrame { Id = id }, ct);
    }

    // Dialing the local service is two TCP setups after the remote party has already connected, so
    // it runs as its own task rather than inline on the read loop: blocking there would stall the
    // heartbeat reply and every other in-flight frame behind one slow dial.
    private async Task HandleWsOpenAsync(TunnelConnection connection, WsOpenFrame open, CancellationToken ct)
    {
        using var clientSocket = new ClientWebSocket();
        // The path resolves against LocalTarget; an http target maps to ws and an https target to
        // wss.
        var target = new UriBuilder(new Uri(_options.LocalTarget, open.Path))
        {
            Scheme = _options.LocalTarget.Scheme is "https" or "wss" ? "wss" : "ws",
        }.Uri;
        try
        {
            await clientSocket.ConnectAsync(target, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            await connection.SendAsync(new WsOpenResultFrame { Cid = open.Cid, Ok = false, Error = ex.Message }, ct);
            return;
        }
        var bridge = new WsBridge(clientSocket, connection, open.Cid);

        // GetOrAdd makes a reused id fail the new open and leaves the bridge already running under
        // that id untouched.
        var existing = _wsBridges.GetOrAdd(open.Cid, bridge);
        if (!ReferenceEquals(existing, bridge))
        {
            // The rejected bridge's socket is disposed by the using declaration on return.
            await connection.SendAsync(new WsOpenResultFrame
            {
                Cid = open.Cid,
                Ok = false,
                Error = $"Duplicate WebSocket connection id {open.Cid}.",
            }, ct);
            return;
        }

        try
        {
            await connection.SendAsync(new WsOpenResultFrame
            {
                Cid = open.Cid,
                Ok = true,
            }, ct);
            await bridge.RunAsync(ct);
        }
        finally
        {
            // Reached only by the bridge that owns the entry, so a duplicate can never remove
            // another bridge's registration.
            _wsBridges.TryRemove(new KeyValuePair<string, WsBridge>(open.Cid, bridge));
            clientSocket.Dispose();
        }
    }


    // HttpResponseMessage keeps content headers like Content-Type separate from the rest.
    // Flatten both so the server sees a single header set.
    private static Dictionary<string, string[]> CollectHeaders(HttpResponseMessage response)
    {
        // Case-insensitive to match HTTP header names; a name present in both sets keeps the
        // content header's values.
        var headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        foreach (var (name, values) in response.Headers)
            headers[name] = values.ToArray();
        foreach (var (name, values) in response.Content.Headers)
            headers[name] = values.ToArray();
        return headers;
    }
}
