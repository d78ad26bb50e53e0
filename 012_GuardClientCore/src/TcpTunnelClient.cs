using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using Guard.Protocol;

namespace Guard.Client.Core;

/// <summary>
/// Connection settings for a <see cref="TcpTunnelClient"/>.
/// </summary>
/// <remarks>
/// <see cref="ServerUri"/> must already be the full <c>/tunnel</c> WebSocket endpoint — build it
/// with <see cref="TunnelServerUri.Build"/>, the same helper <see cref="TunnelClient"/> uses, so
/// both clients accept the same server spelling.
/// </remarks>
public sealed class TcpTunnelClientOptions
{
    /// <summary>Full tunnel endpoint, e.g. <c>wss://tunnel.example.com:8443/tunnel</c>.</summary>
    public required Uri ServerUri { get; init; }

    /// <summary>The port on the server that should forward raw TCP to us.</summary>
    public required int PublicPort { get; init; }

    /// <summary>The loopback port of the local TCP service being exposed.</summary>
    public required int LocalPort { get; init; }

    public required string ApiKey { get; init; }
}

/// <summary>
/// Run raw TCP tunneling against a Guard server: connect out, take a server-assigned port, then
/// open a local TCP connection for every inbound one and bridge bytes between the two.
/// </summary>
/// <remarks>
/// React to each <see cref="TunnelStatus"/> change through <see cref="StatusChanged"/>.
/// When the connection drops <see cref="RunAsync"/> reconnects with backoff — the server treats
/// each one as a fresh tunnel — unless the key was rejected, which ends the run.
/// </remarks>
public sealed class TcpTunnelClient : ITunnelClient
{
    private readonly TcpTunnelClientOptions _options;
    /// <summary>
    /// Entries are added when a connection opens and removed only by RunBridgeAsync when its bridge
    /// ends.
    /// </summary>
    private readonly ConcurrentDictionary<string, TcpBridge> _bridges; // per-connection-id stream state

    public TcpTunnelClient(TcpTunnelClientOptions options)
    {
        _options = options;
        _bridges = new ConcurrentDictionary<string, TcpBridge>();
    }

    /// <summary>
    /// Fires as the tunnel connects, disconnects, waits to retry and so on. Raised on whatever
    /// thread notices the change — subscribers that touch a UI must marshal back themselves.
    /// </summary>
    public event Action<TunnelStatus>? StatusChanged;

    /// <summary>
    /// Connects and serves requests until <paramref name="ct"/> is cancelled, reconnecting with
    /// backoff whenever the connection drops. Reports <see cref="TunnelStatus.Connected"/> once the
    /// server has assigned the port, <see cref="TunnelStatus.ConnectionLost"/> between
    /// reconnects, <see cref="TunnelStatus.Rejected"/> if the API key is refused, and
    /// <see cref="TunnelStatus.Stopped"/> on cancellation.
    /// </summary>
    public Task<TunnelStopReason> RunAsync(CancellationToken ct) => ReconnectLoop.RunAsync(ConnectAndServeAsync, Report, ct);

    private void Report(TunnelStatus status) => StatusChanged?.Invoke(status);

    private async Task ConnectAndServeAsync(CancellationToken ct)
    {
        // A fresh registration and a fresh ClientWebSocket per attempt.
        using var socket = new ClientWebSocket();
        await socket.ConnectAsync(_options.ServerUri, ct);
        await using var connection = new TunnelConnection(socket);
        await connection.SendAsync(new RegisterTcpFrame { Port = _options.PublicPort, ApiKey = _options.ApiKey }, ct);

        // Exactly one frame is expected in reply to registration; anything other than an ack or a
        // nack counts as a rejection, which ends the reconnect loop instead of retrying.
        switch (await connection.ReceiveAsync(ct))
        {
            case RegisterTcpAckFrame ack:
                // The port we asked for, or the one the server chose on port 0.
                Report(new TunnelStatus.Connected($":{ack.Port}"));
                break;
            case RegisterNackFrame nack:
                throw new TunnelRegistrationRejectedException(nack.Reason);
            default:
                throw new TunnelRegistrationRejectedException("unexpected response to registration.");
        }

        var heartbeat = new TunnelHeartbeat(connection);
        // Linked to ct so the heartbeat stops both on shutdown and when this attempt's read loop
        // ends.
        using var pingCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        var pingLoop = heartbeat.RunAsync(pingCts.Token);
        try
        {
            // A null frame ends the loop, and the attempt then returns normally, which
            // ReconnectLoop treats as a drop.
            while (await heartbeat.ReceiveAsync(ct) is { } frame)
            {
                switch (frame)
                {
                    case TcpOpenFrame open:
                        // Awaited inline, so the local dial happens before the next frame is read;
                        // the data frames for this connection can therefore never arrive before
                        // its bridge is registered.
                        // Bridges run on the connection-scoped token so they end with this connection.
                        await HandleOpenAsync(connection, open, pingCts.Token);
                        break;
                    // Data or close frames for an unknown id, such as one whose local dial failed,
                    // are dropped silently.
                    case TcpDataFrame data when _bridges.TryGetValue(data.Cid, out var bridge):
                        bridge.Deliver(data);
                        break;
                    case TcpCloseFrame close when _bridges.TryGetValue(close.Cid, out var bridge):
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
            _bridges.Clear();
            // Waiting for the ping loop keeps it from sending on the connection after it is
            // disposed; its cancellation is expected and swallowed.
            try { await pingLoop; } catch (OperationCanceledException) { }
        }
    }

    // Dials the local service for one inbound connection and hands both halves to a bridge, which
    // runs as its own task.
    private async Task HandleOpenAsync(TunnelConnection connection, TcpOpenFrame open, CancellationToken ct)
    {
        var client = new TcpClient();
        try
        {
            // Only loopback is dialed; LocalPort is never combined with another host.
            await client.ConnectAsync(IPAddress.Loopback, _options.LocalPort, ct);
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            // Nothing is listening on the local port. Tell the server so the remote party sees a
            // close rather than a connection that never does anything.
            client.Dispose();
            await connection.SendAsync(new TcpCloseFrame { Cid = open.Cid }, ct);
            return;
        }

        var bridge = new TcpBridge(client.Client, connection, open.Cid);
        _bridges[open.Cid] = bridge;
        // Deliberately not awaited so the read loop keeps serving other connections while this one
        // runs.
        _ = RunBridgeAsync(open.Cid, bridge, client, ct);
    }

    private async Task RunBridgeAsync(string cid, TcpBridge bridge, TcpClient client, CancellationToken ct)
    {
        try
        {
            await bridge.RunAsync(ct);
        }
        finally
        {
            // Removed before disposing, so later frames for this id are ignored instead of
            // reaching a disposed socket.
            _bridges.TryRemove(new KeyValuePair<string, TcpBridge>(cid, bridge));
            client.Dispose();
        }
    }
}
