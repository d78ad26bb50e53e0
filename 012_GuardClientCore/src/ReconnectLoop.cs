using Guard.Protocol;

namespace Guard.Client.Core;

/// <summary>
/// The server refused the tunnel for good — a bad API key, an unavailable hostname. Unlike an
/// ordinary drop this propagates out of <see cref="ReconnectLoop"/> rather than being retried:
/// sending the same key again would fail again, so reconnecting would only loop forever.
/// </summary>
public sealed class TunnelRegistrationRejectedException(string reason)
    : Exception($"Registration rejected by the server: {reason}")
{
    public string Reason { get; } = reason;
}

/// <summary>
/// Keeps a tunnel client connected: runs one attempt, and when the connection drops waits and
/// runs the next, with exponential backoff up to a cap.
/// </summary>
/// <remarks>
/// Shared by <see cref="TunnelClient"/> and <see cref="TcpTunnelClient"/> because the policy is
/// identical — the server treats a reconnect as a brand-new tunnel either way, so only the attempt
/// body and the wording of the status messages differ.
/// </remarks>
public static class ReconnectLoop
{
    private static readonly TimeSpan InitialDelay = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan MaxDelay = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Runs until <paramref name="ct"/> is cancelled or an attempt ends with
    /// <see cref="TunnelRegistrationRejectedException"/>. Cancellation reports
    /// <see cref="TunnelStatus.Stopped"/> and returns <see cref="TunnelStopReason.Cancelled"/>;
    /// a rejection reports <see cref="TunnelStatus.Rejected"/> and returns
    /// <see cref="TunnelStopReason.Rejected"/>. Anything else counts as the connection dropping.
    /// </summary>
    public static Task<TunnelStopReason> RunAsync(
        Func<CancellationToken, Task> attempt,
        Action<TunnelStatus> report,
        CancellationToken ct)
        => RunAsync(attempt, report, Task.Delay, ct);

    // The delay is a parameter only so tests can fast-forward it; production always passes
    // Task.Delay. A test calls RunAsync directly — the backoff constants above are far too long
    // to wait through.
    internal static async Task<TunnelStopReason> RunAsync(
        Func<CancellationToken, Task> attempt,
        Action<TunnelStatus> report,
        Func<TimeSpan, CancellationToken, Task> delayAsync,
        CancellationToken ct)
    {
        // Starts at 1 s and doubles after every drop up to the 30 s cap: 1, 2, 4, 8, 16, 30, 30…
        // It is never reset, so a tunnel that reconnects and later drops again keeps the longer
        // wait.
        var delay = InitialDelay;

        while (true)
        {
            report(new TunnelStatus.Connecting());

            string? reason = null;
            try
            {
                await attempt(ct);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // A failed connect surfaces as one too; only our own cancellation means "stop".
                report(new TunnelStatus.Stopped());
                return TunnelStopReason.Cancelled;
            }
            catch (TunnelRegistrationRejectedException rejected)
            {
                report(new TunnelStatus.Rejected(rejected.Reason));
                return TunnelStopReason.Rejected;
            }
            catch (Exception ex)
            {
                // Any other failure, including an OperationCanceledException not caused by ct, is
                // treated as a drop and retried; the message goes into the status report.
                reason = ex.Message;
            }
            report(new TunnelStatus.ConnectionLost(reason, delay));
            try
            {
                // Cancellation during the wait also stops the loop, so a stop request never has to
                // sit out a backoff of up to 30 s.
                await delayAsync(delay, ct);
            }
            catch (OperationCanceledException)
            {
                report(new TunnelStatus.Stopped());
                return TunnelStopReason.Cancelled;
            }
            // Doubling in seconds and clamping with Math.Min keeps the delay at MaxDelay instead
            // of growing without bound.
            delay = TimeSpan.FromSeconds(Math.Min(delay.TotalSeconds * 2, MaxDelay.TotalSeconds));
        }
    }
}
