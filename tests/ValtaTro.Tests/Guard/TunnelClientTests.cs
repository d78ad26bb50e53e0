/*
 * Runs the HTTP and TCP tunnel clients against a GuardServer started on loopback port 0 with a
 * known API key. ConnectAsync starts a client's RunAsync without awaiting it and waits for the
 * first Connected status. It returns the public address from that status, which for TCP holds the
 * port to dial. Each test bounds its waits with a 10 second token and cancels it at the end, which
 * ends the client's run. Other tests check a rejected key, the mapping from server address to
 * tunnel URI, and the reconnect backoff, whose delays are recorded rather than waited out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Guard.Client.Core;
using GuardServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace ValtaTro.Tests.Guard;

// Runs both tunnel clients against the GuardServer stand-in on loopback.
public class TunnelClientTests
{
    /// <summary>
    /// The key passed to the server and to every client that should register; the rejection test
    /// uses a different one.
    /// </summary>
    private const string Key = "test-key";

    private static async Task<WebApplication> StartServerAsync()
    {
        // Port 0 lets the server pick a free port, and server.Urls.First() then gives its real
        // address. Logging below Warning is off.
        var server = GuardServerHost.Create(["--Port", "0", "--ApiKey", Key, "--Logging:LogLevel:Default", "Warning"]);
        await server.StartAsync();
        return server;
    }

    // A tunnel client of shop.test on the server, with the right key, relaying to the local target.
    private static TunnelClient NewClient(WebApplication server, Uri localTarget) => new(new TunnelClientOptions
    {
        ServerUri = TunnelServerUri.Build(server.Urls.First()),
        Hostname = "shop.test",
        ApiKey = Key,
        LocalTarget = localTarget,
    });

    // Runs the client until its first Connected status and returns that status's address.
    private static async Task<string> ConnectAsync(ITunnelClient client, CancellationToken ct)
    {
        // Continuations run asynchronously, so the awaiting test does not resume inside the
        // StatusChanged handler on the client's thread.
        var connected = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The handler is attached before RunAsync starts, so the first Connected status cannot be
        // missed.
        client.StatusChanged += status =>
        {
            if (status is TunnelStatus.Connected c)
                connected.TrySetResult(c.PublicAddress);
        };
        // RunAsync keeps running after the connection is up, so its task is discarded and ends
        // when ct is cancelled.
        _ = client.RunAsync(ct);
        // WaitAsync(ct) fails the wait when the 10 second token fires before a Connected status
        // arrives.
        return await connected.Task.WaitAsync(ct);
    }

    [Fact]
    public async Task TunnelClient_RelaysPublicRequestToLocalTarget()
    {
        var targetBuilder = WebApplication.CreateSlimBuilder();
        targetBuilder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0));
        await using var target = targetBuilder.Build();
        // The target answers 201 with the method, path, query and body in one line, so a single
        // reply shows all four crossed the tunnel. For this request it gives "POST /orders?n=2 two
        // coffees".
        target.Run(async context =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            context.Response.StatusCode = StatusCodes.Status201Created;
            await context.Response.WriteAsync($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} {body}");
        });
        await target.StartAsync();
        await using var server = await StartServerAsync();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var client = NewClient(server, new Uri(target.Urls.First()));

        // For an HTTP tunnel, the Connected status carries the registered hostname.
        Assert.Equal("shop.test", await ConnectAsync(client, cts.Token));

        using var http = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Post, server.Urls.First() + "/orders?n=2")
        {
            Content = new StringContent("two coffees"),
        };
        // The Host header, not the URL, selects the tunnel registered for shop.test.
        request.Headers.Host = "shop.test";
        using var response = await http.SendAsync(request, cts.Token);
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal("POST /orders?n=2 two coffees", await response.Content.ReadAsStringAsync(cts.Token));
        cts.Cancel();
    }

    [Fact]
    public async Task TunnelClient_AnswersBadGatewayWhenLocalTargetIsDown()
    {
        // A port that was free a moment ago, so nothing listens on it.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = ((IPEndPoint)closed.LocalEndpoint).Port;
        // The listener is stopped once its port is known, so connections to that port are refused.
        closed.Stop();
        await using var server = await StartServerAsync();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var client = NewClient(server, new Uri($"http://127.0.0.1:{port}/"));

        await ConnectAsync(client, cts.Token);

        using var http = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Get, server.Urls.First() + "/orders");
        request.Headers.Host = "shop.test";
        using var response = await http.SendAsync(request, cts.Token);
        // When the local target cannot be reached, the public request is answered 502 Bad Gateway.
        Assert.Equal(HttpStatusCode.BadGateway, response.StatusCode);
        cts.Cancel();
    }

    [Fact]
    public async Task TcpTunnelClient_BridgesBytesBothWays()
    {
        var local = new TcpListener(IPAddress.Loopback, 0);
        local.Start();
        await using var server = await StartServerAsync();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // The local side accepts one connection, reads exactly four bytes and replies "pong", then
        // returns what it read.
        var localSide = Task.Run(async () =>
        {
            using var accepted = await local.AcceptTcpClientAsync(cts.Token);
            var stream = accepted.GetStream();
            var received = new byte[4];
            await stream.ReadExactlyAsync(received, cts.Token);
            await stream.WriteAsync("pong"u8.ToArray(), cts.Token);
            return Encoding.ASCII.GetString(received);
        });
        // PublicPort 0 leaves the public port to the server. LocalPort is the port of the listener
        // above.
        var client = new TcpTunnelClient(new TcpTunnelClientOptions
        {
            ServerUri = TunnelServerUri.Build(server.Urls.First()),
            PublicPort = 0,
            LocalPort = ((IPEndPoint)local.LocalEndpoint).Port,
            ApiKey = Key,
        });

        // The TCP client's public address has the form ":port"; trimming the colon leaves the port
        // number to parse.
        var publicPort = int.Parse((await ConnectAsync(client, cts.Token)).TrimStart(':'));

        using var remote = new TcpClient();
        await remote.ConnectAsync(IPAddress.Loopback, publicPort, cts.Token);
        var remoteStream = remote.GetStream();
        await remoteStream.WriteAsync("ping"u8.ToArray(), cts.Token);
        var reply = new byte[4];
        await remoteStream.ReadExactlyAsync(reply, cts.Token);
        // Awaiting the local side shows the four bytes sent publicly arrived as "ping" at the
        // local listener.
        Assert.Equal("ping", await localSide);
        Assert.Equal("pong", Encoding.ASCII.GetString(reply));
        cts.Cancel();
        local.Stop();
    }

    [Fact]
    public async Task RejectedRegistration_EndsRunWithRejected()
    {
        await using var server = await StartServerAsync();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var client = new TunnelClient(new TunnelClientOptions
        {
            ServerUri = TunnelServerUri.Build(server.Urls.First()),
            Hostname = "shop.test",
            ApiKey = "wrong-key",
            LocalTarget = new Uri("http://127.0.0.1:9/"),
        });
        var statuses = new List<TunnelStatus>();
        // List.Add is the handler, so every status is recorded in the order it was raised.
        client.StatusChanged += statuses.Add;

        // A refused key ends the run with Rejected, and the last status raised is a Rejected one.
        Assert.Equal(TunnelStopReason.Rejected, await client.RunAsync(cts.Token));
        Assert.IsType<TunnelStatus.Rejected>(statuses.Last());
    }

    [Theory]
    [InlineData("http://localhost:7000", "ws://localhost:7000/tunnel")]
    [InlineData("https://guard.example.com/", "wss://guard.example.com/tunnel")]
    [InlineData("ws://localhost:7000/tunnel", "ws://localhost:7000/tunnel")]
    [InlineData("wss://guard.example.com:8443/base", "wss://guard.example.com:8443/base/tunnel")]
    public void TunnelServerUri_MapsSchemeAndAppendsTunnelPath(string server, string expected)
        => Assert.Equal(new Uri(expected), TunnelServerUri.Build(server));

    [Fact]
    public async Task ReconnectLoop_DoublesBackoffUpToThirtySeconds()
    {
        using var cts = new CancellationTokenSource();
        var delays = new List<double>();
        // Every connect attempt throws IOException and statuses are ignored, so the loop only
        // waits and retries through the recorded delay function.
        var result = await ReconnectLoop.RunAsync(
            _ => throw new IOException("drop"),
            _ => { },
            (delay, ct) =>
            {
                delays.Add(delay.TotalSeconds);
                // The seventh delay cancels the token, and Task.Delay(0, ct) on a cancelled token
                // yields a cancelled task, which ends the loop.
                if (delays.Count == 7)
                    cts.Cancel();
                return Task.Delay(0, ct);
            },
            cts.Token);

        // The delay doubles from 1 s to 1, 2, 4, 8 and 16, and the next doubling (32) is capped at
        // 30.
        Assert.Equal(new double[] { 1, 2, 4, 8, 16, 30, 30 }, delays);
        Assert.Equal(TunnelStopReason.Cancelled, result);
    }
}
