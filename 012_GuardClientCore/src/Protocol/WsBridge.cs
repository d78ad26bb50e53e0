using System.Net.WebSockets;

namespace Guard.Protocol;

/// <summary>
/// Bridges one WebSocket connection (tunnel id <c>cid</c>) to its tunnel, one
/// <see cref="WsDataFrame"/> per whole message.
/// </summary>
/// <remarks>The owner disposes the socket once <see cref="FrameBridge.RunAsync"/> ends.</remarks>
public sealed class WsBridge(WebSocket socket, TunnelConnection connection, string cid) : FrameBridge(connection)
{
    protected override async Task<TunnelFrame?> ReadLocalAsync(CancellationToken ct)
    {
        var (type, data) = await TunnelConnection.ReceiveMessageAsync(socket, ct);
        if (type == WebSocketMessageType.Close)
        {
            // Completes the close handshake the local end started.
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, ct);
            return null;
        }
        return new WsDataFrame { Cid = cid, Data = Convert.ToBase64String(data.Span), Text = type == WebSocketMessageType.Text };
    }

    protected override async Task<bool> WriteLocalAsync(TunnelFrame frame, CancellationToken ct)
    {
        if (frame is not WsDataFrame data)
        {
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, ct);
            return false;
        }
        var type = data.Text ? WebSocketMessageType.Text : WebSocketMessageType.Binary;
        await socket.SendAsync(Convert.FromBase64String(data.Data), type, true, ct);
        return true;
    }

    protected override TunnelFrame CloseFrame() => new WsCloseFrame { Cid = cid };
}
