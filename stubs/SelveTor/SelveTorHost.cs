// Stand-in for the SelveTor marketplace's HTTP API that 004_ValtaTroePayment calls. Payment links (header X-API-Key):
// POST /api/catalog/{catalog}/external-orders makes an order awaiting payment with a short URL, GET .../{id} gives its
// status. The sync (a user's Bearer token from POST api/public/auth/login): the catalogs search, a catalog's orders by
// status and date, its municipalities, the paid orders as operations since a time, an order's status set by the store, the store's products and stock uploads,
// kept in memory. What a customer does: POST /admin/external-orders/{id}/status {"Status":"Confirmed"} (pays a link),
// POST /admin/catalogs/{catalog}/orders (places an online order); GET /admin/catalogs/{catalog} shows the catalog.
// JSON names as Newtonsoft writes them (PascalCase), read without regard to case. On 127.0.0.1 only.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace SelveTorMarket;

public static class SelveTorHost
{
    private sealed class Catalog
    {
        public string Id = "", UserId = "", Name = "", User = "", Password = "";
        public JsonArray Items = new(), Stock = new();
        public List<JsonObject> Orders = new();
    }

    /// <summary>
    /// The marketplace from the command line: <c>--Port</c> (default 8088; 0 picks a free one), the payment key
    /// <c>--ApiKey</c> (default demo-key) and the store users <c>--Users</c> "user:password[:store name],..."
    /// (default shop@example.com:secret:Shop), one catalog each, with ids cat-1, cat-2...
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var port = builder.Configuration.GetValue("Port", 8088);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        string apiKey = app.Configuration["ApiKey"] ?? "demo-key";
        var catalogs = (app.Configuration["Users"] ?? "shop@example.com:secret:Shop").Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select((u, i) => u.Split(':')).Select((p, i) => new Catalog { Id = $"cat-{i + 1}", UserId = $"user-{i + 1}", User = p[0],
                Password = p.Length > 1 ? p[1] : "", Name = p.Length > 2 ? p[2] : p[0] }).ToList();
        var tokens = new ConcurrentDictionary<string, Catalog>();
        var external = new ConcurrentDictionary<string, JsonObject>();
        object sync = new();

        Catalog? Session(HttpContext context) =>
            context.Request.Headers.Authorization.ToString() is var auth && auth.StartsWith("Bearer ") && tokens.TryGetValue(auth[7..], out var c) ? c : null;
        Catalog? Mine(HttpContext context, string id) => Session(context) is { } c && c.Id == id ? c : null;

        app.MapPost("/api/catalog/{catalog}/external-orders", async (HttpContext context, string catalog) =>
        {
            if (context.Request.Headers["X-API-Key"] != apiKey) { context.Response.StatusCode = 401; return; }
            var body = await Body(context);
            if (Value(body, "Amount") is not JsonValue amount || amount.GetValue<double>() <= 0) { context.Response.StatusCode = 400; return; }
            string id = Guid.NewGuid().ToString("N");
            external[id] = new JsonObject { ["Id"] = id, ["Catalog"] = catalog, ["Status"] = "AwaitingPayment", ["Amount"] = amount.GetValue<double>(),
                ["Currency"] = Value(body, "Currency")?.ToString(), ["ExternalReference"] = Value(body, "ExternalReference")?.ToString() };
            await Answer(context, new JsonObject { ["Order"] = new JsonObject { ["Id"] = id },
                ["ShortUrl"] = $"{context.Request.Scheme}://{context.Request.Host}/o/{id}", ["ReservedUntil"] = DateTime.UtcNow.AddHours(1).ToString("o") });
        });
        app.MapGet("/api/catalog/{catalog}/external-orders/{id}", async (HttpContext context, string catalog, string id) =>
        {
            if (context.Request.Headers["X-API-Key"] != apiKey) { context.Response.StatusCode = 401; return; }
            if (!external.TryGetValue(id, out var order) || (string?)order["Catalog"] != catalog) { context.Response.StatusCode = 404; return; }
            await Answer(context, new JsonObject { ["Status"] = (string?)order["Status"] });
        });
        app.MapPost("/admin/external-orders/{id}/status", async (HttpContext context, string id) =>
        {
            if (!external.TryGetValue(id, out var order)) { context.Response.StatusCode = 404; return; }
            order["Status"] = Value(await Body(context), "Status")?.ToString();
            await Answer(context, order.DeepClone());
        });

        app.MapPost("/api/public/auth/login", async context =>
        {
            var body = await Body(context);
            var catalog = catalogs.FirstOrDefault(c => string.Equals(c.User, Value(body, "User")?.ToString(), StringComparison.OrdinalIgnoreCase)
                && c.Password == Value(body, "Password")?.ToString());
            if (catalog == null) { context.Response.StatusCode = 401; return; }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = catalog;
            await Answer(context, new JsonObject { ["Id"] = catalog.UserId, ["Token"] = token });
        });
        app.MapGet("/api/public/catalogs/search", async context =>
        {
            if (Session(context) == null) { context.Response.StatusCode = 401; return; }
            string search = context.Request.Query["Search"].ToString();
            int size = int.TryParse(context.Request.Query["Pagination.PageSize"], out int s) ? s : 100;
            int page = int.TryParse(context.Request.Query["Pagination.PageNumber"], out int p) ? p : 1;
            var found = catalogs.Where(c => search.Length == 0 || c.Name.Contains(search, StringComparison.OrdinalIgnoreCase)).Skip((page - 1) * size).Take(size);
            await Answer(context, new JsonObject { ["Data"] = new JsonArray(found.Select(c => (JsonNode)new JsonObject { ["Id"] = c.Id, ["UserId"] = c.UserId }).ToArray()) });
        });
        app.MapGet("/api/public/catalogs/{catalog}/orders", async (HttpContext context, string catalog) =>
        {
            if (Mine(context, catalog) is not { } c) { context.Response.StatusCode = 401; return; }
            var statuses = context.Request.Query["Statuses"].Select(x => x ?? "").ToHashSet();
            DateTime from = DateTime.TryParse(context.Request.Query["FromDate"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var f) ? f.ToUniversalTime() : DateTime.MinValue;
            int size = int.TryParse(context.Request.Query["Pagination.PageSize"], out int s) ? s : 100;
            int page = int.TryParse(context.Request.Query["Pagination.PageNumber"], out int p) ? p : 1;
            List<JsonObject> orders;
            lock (sync)
                orders = c.Orders.Where(o => (statuses.Count == 0 || statuses.Contains((string?)o["Status"] ?? "")) &&
                    DateTime.Parse((string)o["CreatedAt"]!, null, System.Globalization.DateTimeStyles.RoundtripKind).ToUniversalTime() >= from).ToList();
            await Answer(context, new JsonObject { ["PageNumber"] = page, ["TotalPages"] = Math.Max(1, (orders.Count + size - 1) / size),
                ["Data"] = new JsonArray(orders.Skip((page - 1) * size).Take(size).Select(o => o.DeepClone()).ToArray()) });
        });
        app.MapGet("/api/public/catalogs/{catalog}/municipalities", async (HttpContext context, string catalog) =>
        {
            if (Mine(context, catalog) == null) { context.Response.StatusCode = 401; return; }
            await Answer(context, new JsonArray(new JsonObject { ["Id"] = "m-1", ["Name"] = "Centro",
                ["DeliveryZones"] = new JsonArray(new JsonObject { ["Id"] = "z-1", ["Name"] = "Zona 1" }) }));
        });
        app.MapPut("/api/public/catalogs/{catalog}/orders/{id}/status", async (HttpContext context, string catalog, string id) =>
        {
            if (Mine(context, catalog) is not { } c) { context.Response.StatusCode = 401; return; }
            string status = Value(await Body(context), "Status")?.ToString() ?? "";
            lock (sync)
            {
                var order = c.Orders.FirstOrDefault(o => (string?)o["Id"] == id);
                if (order == null) { context.Response.StatusCode = 404; return; }
                if ((string?)order["Status"] == "Cancelled" || (string?)order["Status"] == "Delivered") { context.Response.StatusCode = 409; return; }
                order["Status"] = status;
                ((JsonArray)order["StatusHistory"]!).Add(status);
            }
        });
        // The paid orders placed since a time, as the operations a store that is not a restaurant's enters as sales.
        app.MapGet("/api/public/operations", async context =>
        {
            if (Session(context) is not { } c) { context.Response.StatusCode = 401; return; }
            DateTime from = DateTime.TryParse(context.Request.Query["from"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var f) ? f.ToUniversalTime() : DateTime.MinValue;
            var operations = new JsonArray();
            lock (sync)
                foreach (var o in c.Orders.Where(o => (string?)o["Status"] == "Confirmed" &&
                    DateTime.Parse((string)o["CreatedAt"]!, null, System.Globalization.DateTimeStyles.RoundtripKind).ToUniversalTime() >= from))
                    operations.Add(new JsonObject { ["OperationId"] = (string?)o["Id"], ["InvoiceNumber"] = (string?)o["OrderNumber"], ["Date"] = (string?)o["CreatedAt"],
                        ["DateIssued"] = (string?)o["CreatedAt"], ["Note"] = (string?)o["Customer"]?["Note"], ["ObjectCode"] = "", ["OperType"] = 2,
                        ["Items"] = new JsonArray((o["Products"] as JsonArray ?? new JsonArray()).Select(p => (JsonNode)new JsonObject {
                            ["ItemCode"] = (string?)p!["ProductCode"], ["Qtty"] = (double?)p["Quantity"] ?? 0, ["Price"] = (double?)p["Price"] ?? 0 }).ToArray()),
                        ["Payments"] = new JsonArray(new JsonObject { ["PaymentTypeName"] = (string?)o["Payment"], ["AmountTotal"] = (double?)o["TotalPrice"] ?? 0 }) });
            await Answer(context, new JsonObject { ["SyncId"] = Guid.NewGuid().ToString("N"), ["Operations"] = operations });
        });
        app.MapPut("/api/public/items", async context =>
        {
            if (Session(context) is not { } c) { context.Response.StatusCode = 401; return; }
            var sent = Value(await Body(context), "data") as JsonArray ?? new JsonArray();
            var created = new JsonArray();
            lock (sync)
                foreach (var item in sent.OfType<JsonObject>())
                {
                    string code = Value(item, "Code")?.ToString() ?? "";
                    var old = c.Items.OfType<JsonObject>().FirstOrDefault(i => (string?)i["Code"] == code);
                    if (old != null)
                        c.Items.Remove(old);
                    else
                        created.Add(item.DeepClone());
                    c.Items.Add(item.DeepClone());
                }
            await Answer(context, new JsonObject { ["Data"] = created });
        });
        app.MapPut("/api/public/availability", async context =>
        {
            if (Session(context) is not { } c) { context.Response.StatusCode = 401; return; }
            var locations = Value(await Body(context), "LocationItemAvailabilities") as JsonArray ?? new JsonArray();
            lock (sync)
                c.Stock = (JsonArray)locations.DeepClone();
        });

        app.MapPost("/admin/catalogs/{catalog}/orders", async (HttpContext context, string catalog) =>
        {
            if (catalogs.FirstOrDefault(x => x.Id == catalog) is not { } c) { context.Response.StatusCode = 404; return; }
            var order = await Body(context);
            lock (sync)
            {
                order["Id"] ??= Guid.NewGuid().ToString("N");
                order["OrderNumber"] ??= (1000 + c.Orders.Count + 1).ToString();
                order["Status"] ??= "AwaitingPayment";
                order["CreatedAt"] ??= DateTime.UtcNow.ToString("o");
                order["StatusHistory"] = new JsonArray();
                c.Orders.Add(order);
            }
            await Answer(context, order.DeepClone());
        });
        app.MapGet("/admin/catalogs/{catalog}", async (HttpContext context, string catalog) =>
        {
            if (catalogs.FirstOrDefault(x => x.Id == catalog) is not { } c) { context.Response.StatusCode = 404; return; }
            lock (sync)
                _ = Answer(context, new JsonObject { ["Id"] = c.Id, ["Name"] = c.Name, ["Items"] = c.Items.DeepClone(), ["Stock"] = c.Stock.DeepClone(),
                    ["Orders"] = new JsonArray(c.Orders.Select(o => o.DeepClone()).ToArray()) });
            await Task.CompletedTask;
        });
        return app;
    }

    private static async Task<JsonObject> Body(HttpContext context)
    {
        try { return await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject(); }
        catch (JsonException) { return new JsonObject(); }
    }

    /// <summary>The member of the name, whatever its case.</summary>
    private static JsonNode? Value(JsonObject body, string name) =>
        body.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

    private static Task Answer(HttpContext context, JsonNode node)
    {
        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(node.ToJsonString());
    }
}
