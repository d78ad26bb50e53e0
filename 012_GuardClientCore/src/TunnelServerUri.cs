namespace Guard.Client.Core;

/// <summary>
/// Turns the server URI a user typed (usually the same <c>http://host:7000</c> or <c>https://host</c>
/// the server prints, not something <c>ws://</c>-shaped) into the WebSocket endpoint both tunnel
/// clients actually connect to.
/// </summary>
/// <remarks>
/// Shared rather than duplicated in each client: the endpoint is identical for both.
/// </remarks>
public static class TunnelServerUri
{
    /// <summary>
    /// Build the WebSocket endpoint from the user-provided <paramref name="server"/>.
    /// </summary>
    /// <param name="server">The server origin or URI, e.g. <c>http://localhost:7000</c> or
    /// <c>https://guard.example.com</c>. An <c>http(s)</c> scheme is rewritten to
    /// <c>ws(s)</c>; an existing <c>ws(s)</c> scheme is passed through as-is.</param>
    /// <returns>The absolute <c>/tunnel</c> WebSocket URI for that server.</returns>
    public static Uri Build(string server)
    {
        // Throws UriFormatException for a relative or malformed input.
        var baseUri = new Uri(server, UriKind.Absolute);

        // Any scheme other than https or wss, http included, becomes ws.
        var wsScheme = baseUri.Scheme is "https" or "wss" ? "wss" : "ws";
        var builder = new UriBuilder(baseUri) { Scheme = wsScheme };
        if (!builder.Path.EndsWith("/tunnel", StringComparison.Ordinal))
            builder.Path = builder.Path.TrimEnd('/') + "/tunnel";
        return builder.Uri;
    }
}
