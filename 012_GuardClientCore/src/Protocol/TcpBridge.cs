using System.Net.Sockets;

namespace Guard.Protocol;

/// <summary>Bridges one TCP connection (tunnel id <c>cid</c>) to its tunnel as TCP frames.</summary>
/// <remarks>The owner disposes the socket once <see cref="FrameBridge.RunAsync"/> ends.</remarks>
public sealed class TcpBridge(Socket socket, TunnelConnection connection, string cid) : FrameBridge(connection)
{
    private readonly byte[] _buffer = new byte[16 * 1024];

    protected override async Task<TunnelFrame?> ReadLocalAsync(CancellationToken ct)
    {
        var read = await socket.ReceiveAsync(_buffer, SocketFlags.None, ct);
        return read == 0 ? null : new TcpDataFrame { Cid = cid, Data = Convert.ToBase64String(_buffer, 0, read) };
    }

    protected override async Task<bool> WriteLocalAsync(TunnelFrame frame, CancellationToken ct)
    {
        if (frame is not TcpDataFrame data)
            return false;
        await socket.SendAsync(Convert.FromBase64String(data.Data), SocketFlags.None, ct);
        return true;
    }

    protected override TunnelFrame CloseFrame() => new TcpCloseFrame { Cid = cid };
}
