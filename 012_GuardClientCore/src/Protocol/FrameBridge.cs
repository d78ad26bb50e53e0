using System.Threading.Channels;

namespace Guard.Protocol;

/// <summary>
/// Relays one bridged connection both ways: data and close frames the tunnel delivers go to the
/// local end in order, and what the local end sends goes to the tunnel as frames. Ends when
/// either side closes; the side that did not close is told.
/// </summary>
public abstract class FrameBridge(TunnelConnection connection)
{
    private readonly Channel<TunnelFrame> _inbound =
        Channel.CreateUnbounded<TunnelFrame>(new UnboundedChannelOptions { SingleReader = true });

    /// <summary>Queues a frame from the tunnel; never blocks the tunnel's read loop.</summary>
    public void Deliver(TunnelFrame frame) => _inbound.Writer.TryWrite(frame);

    /// <summary>Runs until either side closes or <paramref name="ct"/> is cancelled.</summary>
    public async Task RunAsync(CancellationToken ct)
    {
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(ct);
        var toLocal = CopyToLocalAsync(stop.Token);
        var toTunnel = CopyToTunnelAsync(stop.Token);
        var first = await Task.WhenAny(toLocal, toTunnel);
        stop.Cancel();
        // Only a close frame from the tunnel ends the local copy without an error.
        var closedByTunnel = first == toLocal && toLocal.IsCompletedSuccessfully;
        try
        {
            await Task.WhenAll(toLocal, toTunnel);
        }
        catch (Exception)
        {
            // The other copy's cancellation, or the local end failing, which counts as it closing.
        }
        if (!closedByTunnel && !ct.IsCancellationRequested)
        {
            try { await connection.SendAsync(CloseFrame(), ct); }
            catch (Exception) { } // The tunnel is gone too; nobody is left to tell.
        }
    }

    private async Task CopyToLocalAsync(CancellationToken ct)
    {
        await foreach (var frame in _inbound.Reader.ReadAllAsync(ct))
        {
            if (!await WriteLocalAsync(frame, ct))
                return;
        }
    }

    private async Task CopyToTunnelAsync(CancellationToken ct)
    {
        while (await ReadLocalAsync(ct) is { } frame)
            await connection.SendAsync(frame, ct);
    }

    /// <summary>The next data frame from the local end, or null once it has closed.</summary>
    protected abstract Task<TunnelFrame?> ReadLocalAsync(CancellationToken ct);

    /// <summary>Passes a frame from the tunnel to the local end; false for a close frame.</summary>
    protected abstract Task<bool> WriteLocalAsync(TunnelFrame frame, CancellationToken ct);

    /// <summary>The frame telling the tunnel that the local end closed.</summary>
    protected abstract TunnelFrame CloseFrame();
}
