// Stand-in for the Guard tunnel server that 012_GuardClientCore connects to: the tunnel endpoint and
// the public side, on 127.0.0.1 only.
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;

namespace GuardServer;

public static class GuardServerHost
{
    /// <summary>
    /// Builds the server from the command line: <c>--Port</c> (default 7000; 0 picks a free one)
    /// and <c>--ApiKey</c> (default <c>dev-key</c>). It listens on 127.0.0.1 only. A WebSocket
    /// request to <c>/tunnel</c> is a tunnel client; any other request is public and goes to the
    /// tunnel registered under its Host header (404 when there is none).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var port = builder.Configuration.GetValue("Port", 7000);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var tunnels = new TunnelRegistry(app.Configuration["ApiKey"] ?? "dev-key");
        app.UseWebSockets();
        app.Run(context => context.WebSockets.IsWebSocketRequest && context.Request.Path == "/tunnel"
            ? tunnels.AcceptAsync(context)
            : tunnels.ForwardAsync(context));
        return app;
    }
}
