// Stand-in for the Guard tunnel server that 012_GuardClientCore connects to: registration, and the
// forwarding of public HTTP requests and TCP connections to the registered clients as tunnel frames.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading.Channels;
using Guard.Protocol;
using Microsoft.AspNetCore.Http;

namespace GuardServer;

internal sealed class TunnelRegistry(string apiKey)
{
    private const int ChunkBytes = 16 * 1024;
    // These describe one hop's connection, not the message, so they are not passed along.
    private static readonly HashSet<string> HopByHop = new(StringComparer.OrdinalIgnoreCase)
    {
        "Connection", "Keep-Alive", "Transfer-Encoding", "Upgrade",
    };

    private readonly ConcurrentDictionary<string, Tunnel> _hosts = new(StringComparer.OrdinalIgnoreCase);

    // One registered client connection and what is in flight on it.
    private sealed class Tunnel(TunnelConnection connection, bool streaming)
    {
        public TunnelConnection Connection => connection;
        public bool Streaming => streaming;
        public ConcurrentDictionary<string, Channel<TunnelFrame>> Responses { get; } = new();
        public ConcurrentDictionary<string, TcpBridge> Bridges { get; } = new();
    }

    /// <summary>Serves one tunnel client from its registration until it goes away.</summary>
    public async Task AcceptAsync(HttpContext context)
    {
        var ct = context.RequestAborted;
        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        await using var connection = new TunnelConnection(socket);
        try
        {
            switch (await connection.ReceiveAsync(ct))
            {
                case RegisterFrame register:
                    await ServeHttpAsync(connection, register, ct);
                    break;
                case RegisterTcpFrame register:
                    await ServeTcpAsync(connection, register, ct);
                    break;
                default:
                    await NackAsync(connection, "expected a registration", ct);
                    break;
            }
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
            // The client went away.
        }
    }

    private async Task ServeHttpAsync(TunnelConnection connection, RegisterFrame register, CancellationToken ct)
    {
        if (register.ApiKey != apiKey)
        {
            await NackAsync(connection, "invalid API key", ct);
            return;
        }
        var tunnel = new Tunnel(connection, register.Features.Contains("request-streaming"));
        if (!_hosts.TryAdd(register.Hostname, tunnel))
        {
            await NackAsync(connection, $"hostname {register.Hostname} is taken", ct);
            return;
        }
        try
        {
            await connection.SendAsync(new RegisterAckFrame { Hostname = register.Hostname }, ct);
            await ReadLoopAsync(tunnel, ct);
        }
        finally
        {
            _hosts.TryRemove(new(register.Hostname, tunnel));
            // Requests still waiting for their response get none.
            foreach (var response in tunnel.Responses.Values)
                response.Writer.TryComplete();
        }
    }

    private async Task ServeTcpAsync(TunnelConnection connection, RegisterTcpFrame register, CancellationToken ct)
    {
        if (register.ApiKey != apiKey)
        {
            await NackAsync(connection, "invalid API key", ct);
            return;
        }
        var listener = new TcpListener(IPAddress.Loopback, register.Port);
        try
        {
            listener.Start();
        }
        catch (SocketException ex)
        {
            await NackAsync(connection, $"port {register.Port} is unavailable: {ex.Message}", ct);
            return;
        }
        var tunnel = new Tunnel(connection, false);
        using var end = CancellationTokenSource.CreateLinkedTokenSource(ct);
        try
        {
            await connection.SendAsync(new RegisterTcpAckFrame { Port = ((IPEndPoint)listener.LocalEndpoint).Port }, ct);
            _ = AcceptTcpAsync(listener, tunnel, end.Token);
            await ReadLoopAsync(tunnel, ct);
        }
        finally
        {
            // Stops accepting, and ends every connection bridged over this tunnel.
            end.Cancel();
            listener.Stop();
        }
    }

    private static async Task AcceptTcpAsync(TcpListener listener, Tunnel tunnel, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            Socket socket;
            try
            {
                socket = await listener.AcceptSocketAsync(ct);
            }
            catch (Exception ex) when (ex is OperationCanceledException or SocketException or ObjectDisposedException)
            {
                return; // The listener was stopped.
            }
            _ = BridgeAsync(tunnel, socket, ct);
        }
    }

    private static async Task BridgeAsync(Tunnel tunnel, Socket socket, CancellationToken ct)
    {
        var cid = Guid.NewGuid().ToString("N");
        var bridge = new TcpBridge(socket, tunnel.Connection, cid);
        tunnel.Bridges[cid] = bridge;
        try
        {
            // Sent before the bridge reads anything, so the client dials before any data arrives.
            await tunnel.Connection.SendAsync(new TcpOpenFrame { Cid = cid }, ct);
            await bridge.RunAsync(ct);
        }
        finally
        {
            tunnel.Bridges.TryRemove(cid, out _);
            socket.Dispose();
        }
    }

    // Routes the client's frames to the waiting requests and bridges until it closes or goes silent.
    private static async Task ReadLoopAsync(Tunnel tunnel, CancellationToken ct)
    {
        var heartbeat = new TunnelHeartbeat(tunnel.Connection);
        while (await heartbeat.ReceiveAsync(ct) is { } frame)
        {
            switch (frame)
            {
                case ResponseHeadFrame head when tunnel.Responses.TryGetValue(head.Id, out var response):
                    response.Writer.TryWrite(head);
                    break;
                case ResponseChunkFrame chunk when tunnel.Responses.TryGetValue(chunk.Id, out var response):
                    response.Writer.TryWrite(chunk);
                    break;
                case ResponseEndFrame end when tunnel.Responses.TryGetValue(end.Id, out var response):
                    response.Writer.TryWrite(end);
                    break;
                case TcpDataFrame data when tunnel.Bridges.TryGetValue(data.Cid, out var bridge):
                    bridge.Deliver(data);
                    break;
                case TcpCloseFrame close when tunnel.Bridges.TryGetValue(close.Cid, out var bridge):
                    bridge.Deliver(close);
                    break;
            }
        }
    }

    /// <summary>
    /// Passes a public request to the tunnel registered under its Host header and relays the
    /// response back: 404 when no tunnel has that name, 502 when the tunnel closes first.
    /// </summary>
    public async Task ForwardAsync(HttpContext context)
    {
        if (!_hosts.TryGetValue(context.Request.Host.Host, out var tunnel))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        var ct = context.RequestAborted;
        var id = Guid.NewGuid().ToString("N");
        var response = Channel.CreateUnbounded<TunnelFrame>();
        tunnel.Responses[id] = response;
        try
        {
            await SendRequestAsync(tunnel, id, context.Request, ct);
            await foreach (var frame in response.Reader.ReadAllAsync(ct))
            {
                switch (frame)
                {
                    case ResponseHeadFrame head:
                        context.Response.StatusCode = head.StatusCode;
                        foreach (var (name, values) in head.Headers.Where(h => !HopByHop.Contains(h.Key)))
                            context.Response.Headers[name] = values;
                        break;
                    case ResponseChunkFrame chunk:
                        await context.Response.Body.WriteAsync(Convert.FromBase64String(chunk.Data), ct);
                        break;
                    case ResponseEndFrame:
                        return;
                }
            }
            if (context.Response.HasStarted)
                context.Abort();
            else
                context.Response.StatusCode = StatusCodes.Status502BadGateway;
        }
        finally
        {
            tunnel.Responses.TryRemove(id, out _);
        }
    }

    // A client that registered with request-streaming gets the head now and the body in chunks as
    // it arrives; any other client gets the whole request in one frame.
    private static async Task SendRequestAsync(Tunnel tunnel, string id, HttpRequest request, CancellationToken ct)
    {
        var path = $"{request.PathBase}{request.Path}{request.QueryString}";
        var headers = request.Headers
            .Where(h => !HopByHop.Contains(h.Key))
            .ToDictionary(h => h.Key, h => h.Value.Select(v => v ?? "").ToArray());
        if (!tunnel.Streaming)
        {
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body, ct);
            await tunnel.Connection.SendAsync(new RequestFrame
            {
                Id = id, Method = request.Method, Path = path, Headers = headers, Body = Convert.ToBase64String(body.ToArray()),
            }, ct);
            return;
        }
        var hasBody = request.ContentLength > 0 || request.Headers.TransferEncoding.Count > 0;
        await tunnel.Connection.SendAsync(new RequestHeadFrame
        {
            Id = id, Method = request.Method, Path = path, Headers = headers, HasBody = hasBody,
        }, ct);
        if (!hasBody)
            return;
        var buffer = new byte[ChunkBytes];
        int read;
        while ((read = await request.Body.ReadAsync(buffer, ct)) > 0)
            await tunnel.Connection.SendAsync(new RequestChunkFrame { Id = id, Data = Convert.ToBase64String(buffer, 0, read) }, ct);
        await tunnel.Connection.SendAsync(new RequestEndFrame { Id = id }, ct);
    }

    private static Task NackAsync(TunnelConnection connection, string reason, CancellationToken ct)
        => connection.SendAsync(new RegisterNackFrame { Reason = reason }, ct);
}
