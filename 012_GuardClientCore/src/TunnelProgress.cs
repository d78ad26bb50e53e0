namespace Guard.Client.Core;

public enum TunnelStopReason
{
    /// <summary>Caller signalled the CancellationToken - graceful exit.</summary>
    Cancelled,

    /// <summary>Server rejected the registration hello (auth failure or
    /// host not allowed). Do not reconnect — fix the cause and retry.</summary>
    Rejected
}

public abstract record TunnelStatus
{
    /// <summary>
    /// Private constructor closes the hierarchy: only these nested records can derive, so a switch
    /// over the five cases covers every status.
    /// </summary>
    private TunnelStatus() { }

    public sealed record Connecting : TunnelStatus;
    public sealed record Connected(string PublicAddress) : TunnelStatus;
    public sealed record ConnectionLost(string Reason, TimeSpan RetryIn) : TunnelStatus;
    /// <summary>Server-side rejection during handshake. Not retryable.</summary>
    public sealed record Rejected(string Reason) : TunnelStatus;
    public sealed record Stopped : TunnelStatus;
}

/// <summary>
/// Reporting contract for tunnel state changes. Subscribers receive each
/// status change and render it however they want.
/// </summary>
public interface ITunnelClient
{
    event Action<TunnelStatus>? StatusChanged;
    /// <summary>
    /// The returned reason tells callers whether to reconnect; Rejected means fix the cause first.
    /// </summary>
    Task<TunnelStopReason> RunAsync(CancellationToken ct);
}
