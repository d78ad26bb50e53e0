// Stand-in for the online sales channels (booking sites) that publish each room's bookings as an iCal feed,
// the import links 015's channel sync fetches. Serves the .ics files of a folder on 127.0.0.1 only.
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace HotelChannelFeeds;

public static class HotelChannelFeedsHost
{
    /// <summary>
    /// Builds the server from the command line: <c>--Port</c> (default 8089; 0 picks a free one) and
    /// <c>--Folder</c>, where the feeds are (default <c>channel-feeds</c>). <c>GET /NAME.ics</c> answers the
    /// file NAME.ics of the folder as it is at that moment (text/calendar); any other name is not found.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var port = builder.Configuration.GetValue("Port", 8089);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var folder = Path.GetFullPath(app.Configuration["Folder"] ?? "channel-feeds");
        Directory.CreateDirectory(folder);
        app.MapGet("/{name}.ics", (string name) =>
        {
            var file = Path.Combine(folder, name + ".ics");
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains("..") || !File.Exists(file))
                return Results.NotFound();
            return Results.Text(File.ReadAllText(file), "text/calendar; charset=utf-8");
        });
        return app;
    }
}
