namespace Guard.Protocol;

public static class TunnelProtocol
{
    /// <summary>Decodes a base64 frame body; a missing or empty body is no bytes.</summary>
    public static byte[] DecodeBody(string? body)
        => string.IsNullOrEmpty(body) ? [] : Convert.FromBase64String(body);
}
