// Stand-in for the cloud sync REST service that 026_App's CloudSyncClient calls, at the address of the
// export/import setting UrlCloud: POST api/auth/token ({User, Password} -> {Token}); every other call carries
// "Authorization: Bearer <token>" and gets 401 once the token has expired (--TokenSeconds, default 43200);
// POST api/sync/{stage} takes a stage's tables ({"table": [rows]}, as JSON or gzip with Content-Encoding gzip),
// keeps them per stage and answers {"results": [one entry a row]}; POST api/resv/export answers the service's
// reservation rows (a package of lists of rows); POST api/resv/push keeps the rows sent, each by list and ID,
// and answers {"Skipped": [], "SkippedKeys": []} (a row without an ID is skipped). On 127.0.0.1 only.
using System.IO.Compression;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace CloudSyncService;

public static class CloudSyncHost
{
    /// <summary>
    /// Builds the service from the command line: <c>--Port</c> (default 8090; 0 picks a free one), the one
    /// account <c>--User</c>/<c>--Password</c> (default demo/demo), <c>--TokenSeconds</c> a token lives.
    /// </summary>
    public static WebApplication Create(string[] args) => Create(args, new CloudStore());

    public static WebApplication Create(string[] args, CloudStore store)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var port = builder.Configuration.GetValue("Port", 8090);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        string user = app.Configuration["User"] ?? "demo", password = app.Configuration["Password"] ?? "demo";
        var lifetime = TimeSpan.FromSeconds(app.Configuration.GetValue("TokenSeconds", 43200));

        app.MapGet("/", () => Results.Text("cloud sync"));
        app.MapPost("/api/auth/token", async context =>
        {
            var body = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
            if ((string?)body["User"] != user || (string?)body["Password"] != password)
            {
                context.Response.StatusCode = 401;
                return;
            }
            await Answer(context, new JsonObject { ["Token"] = store.Issue(lifetime) });
        });
        app.MapPost("/api/sync/{stage}", async (HttpContext context, string stage) =>
        {
            if (!Authorized(context, store))
                return;
            var body = await ReadBody(context) as JsonObject ?? new JsonObject();
            var results = new JsonArray();
            foreach (var table in body)
                foreach (var row in table.Value as JsonArray ?? new JsonArray())
                    results.Add(table.Key + ":" + (row?["ID"]?.ToString() ?? ""));
            store.Keep(stage, body);
            await Answer(context, new JsonObject { ["results"] = results });
        });
        app.MapPost("/api/resv/export", async context =>
        {
            if (!Authorized(context, store))
                return;
            await ReadBody(context);
            await Answer(context, store.ResvPackage());
        });
        app.MapPost("/api/resv/push", async context =>
        {
            if (!Authorized(context, store))
                return;
            var body = await ReadBody(context) as JsonObject ?? new JsonObject();
            await Answer(context, store.Push(body));
        });
        return app;
    }

    private static bool Authorized(HttpContext context, CloudStore store)
    {
        string header = context.Request.Headers.Authorization.ToString();
        if (header.StartsWith("Bearer ") && store.IsValid(header.Substring(7)))
            return true;
        context.Response.StatusCode = 401;
        return false;
    }

    private static async Task<JsonNode?> ReadBody(HttpContext context)
    {
        Stream body = context.Request.Headers.ContentEncoding.ToString() == "gzip"
            ? new GZipStream(context.Request.Body, CompressionMode.Decompress) : context.Request.Body;
        return await JsonNode.ParseAsync(body);
    }

    private static Task Answer(HttpContext context, JsonNode node)
    {
        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(node.ToJsonString());
    }
}

/// <summary>What the service keeps: its tokens, each stage's uploads, and the reservation rows by list and ID.</summary>
public class CloudStore
{
    private readonly Dictionary<string, DateTime> tokens = new();
    private readonly Dictionary<string, List<JsonObject>> stages = new();
    private readonly Dictionary<string, Dictionary<string, JsonObject>> resv = new();

    public string Issue(TimeSpan lifetime)
    {
        lock (tokens)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = DateTime.UtcNow + lifetime;
            return token;
        }
    }

    public bool IsValid(string token)
    {
        lock (tokens)
            return tokens.TryGetValue(token, out DateTime expires) && DateTime.UtcNow < expires;
    }

    /// <summary>Makes every token issued so far expire now.</summary>
    public void ExpireTokens()
    {
        lock (tokens)
            foreach (string token in tokens.Keys.ToList())
                tokens[token] = DateTime.MinValue;
    }

    public int TokensIssued { get { lock (tokens) return tokens.Count; } }

    public void Keep(string stage, JsonObject body)
    {
        lock (stages)
        {
            if (!stages.TryGetValue(stage, out var list))
                stages[stage] = list = new List<JsonObject>();
            list.Add(body);
        }
    }

    /// <summary>The uploads of the stage, in the order they came.</summary>
    public IReadOnlyList<JsonObject> Uploads(string stage)
    {
        lock (stages)
            return stages.TryGetValue(stage, out var list) ? list.ToList() : new List<JsonObject>();
    }

    public JsonObject ResvPackage()
    {
        lock (resv)
        {
            var package = new JsonObject();
            foreach (var list in resv)
                package[list.Key] = new JsonArray(list.Value.Values.Select(r => (JsonNode)r.DeepClone()).ToArray());
            return package;
        }
    }

    public JsonObject Push(JsonObject package)
    {
        var skipped = new JsonArray();
        var skippedKeys = new JsonArray();
        lock (resv)
            foreach (var list in package)
            {
                if (list.Value is not JsonArray rows)
                    continue;
                foreach (var row in rows.OfType<JsonObject>())
                {
                    string? id = row["ID"]?.ToString();
                    if (string.IsNullOrEmpty(id))
                    {
                        skipped.Add(list.Key + ": a row without an ID");
                        skippedKeys.Add(list.Key + ":");
                        continue;
                    }
                    if (!resv.TryGetValue(list.Key, out var byId))
                        resv[list.Key] = byId = new Dictionary<string, JsonObject>();
                    byId[id] = (JsonObject)row.DeepClone();
                }
            }
        return new JsonObject { ["Skipped"] = skipped, ["SkippedKeys"] = skippedKeys };
    }
}
