namespace Guard.Protocol;

/// <summary>
/// Keeps a tunnel honest: <see cref="RunAsync"/> pings the peer at a steady interval, and
/// <see cref="ReceiveAsync"/> answers the peer's pings, swallows its pongs, and gives up on a
/// connection that has gone silent.
/// </summary>
/// <remarks>
/// A dead network path (a sleeping laptop, a NAT that forgot the mapping) often sends no close
/// and no reset, so a read would wait forever. Every ping is answered, so while one side pings,
/// the other hears something at least once per interval.
/// </remarks>
public sealed class TunnelHeartbeat(TunnelConnection connection)
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(15);
    // Three missed intervals in a row count as a dead connection.
    private static readonly TimeSpan Silence = Interval * 3;

    /// <summary>Pings until <paramref name="ct"/> is cancelled, or until a send fails.</summary>
    public async Task RunAsync(CancellationToken ct)
    {
        using var timer = new PeriodicTimer(Interval);
        while (await timer.WaitForNextTickAsync(ct))
            await connection.SendAsync(new PingFrame(), ct);
    }

    /// <summary>
    /// The next frame that is not a ping or pong, or null when the peer closed the connection or
    /// has been silent for too long.
    /// </summary>
    public async Task<TunnelFrame?> ReceiveAsync(CancellationToken ct)
    {
        while (true)
        {
            using var silence = CancellationTokenSource.CreateLinkedTokenSource(ct);
            silence.CancelAfter(Silence);
            TunnelFrame? frame;
            try
            {
                frame = await connection.ReceiveAsync(silence.Token);
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                return null;
            }
            switch (frame)
            {
                case PingFrame:
                    await connection.SendAsync(new PongFrame(), ct);
                    break;
                case PongFrame:
                    break;
                default:
                    return frame;
            }
        }
    }
}
