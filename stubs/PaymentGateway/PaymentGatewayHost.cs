// Stand-in for the cloud payment gateway that 005_AppPaymentGateway's CloudEPaymentManager calls: an OAuth token
// by client credentials (POST api/oauth/token), single-use payment links (POST api/payment-links, Bearer token)
// and the transactions of a link's reference (GET api/transactions?reference=). A link is unpaid, with no
// transaction, until POST /admin/payment-links/{reference}/paid pays it (transaction state 2), as the customer's
// payment would. JSON names as the gateway writes them (lower camel case). On 127.0.0.1 only.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace PaymentGatewayService;

public static class PaymentGatewayHost
{
    /// <summary>
    /// The gateway from the command line: <c>--Port</c> (default 8089; 0 picks a free one) and the one client
    /// <c>--ClientId</c>/<c>--ClientSecret</c> (default demo/demo-secret).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var port = builder.Configuration.GetValue("Port", 8089);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        string clientId = app.Configuration["ClientId"] ?? "demo", secret = app.Configuration["ClientSecret"] ?? "demo-secret";
        var tokens = new ConcurrentDictionary<string, bool>();
        var links = new ConcurrentDictionary<string, JsonObject>();
        var paid = new ConcurrentDictionary<string, JsonObject>();

        bool Authorized(HttpContext context) =>
            context.Request.Headers.Authorization.ToString() is var auth && auth.StartsWith("Bearer ") && tokens.ContainsKey(auth[7..]);

        app.MapPost("/api/oauth/token", async context =>
        {
            var body = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
            if ((string?)body["grant_type"] != "client_credentials" || (string?)body["client_id"] != clientId || (string?)body["client_secret"] != secret)
            {
                context.Response.StatusCode = 401;
                await Answer(context, new JsonObject { ["error"] = "invalid_client" });
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            // The answer states expires_in 3600, which under OAuth 2.0 means the token lapses
            // after that many seconds, but this stub keeps accepting the token until the process
            // stops, and it stores no refresh token, so the one it returns cannot be used.
            tokens[token] = true;
            await Answer(context, new JsonObject { ["access_token"] = token, ["refresh_token"] = Guid.NewGuid().ToString("N"),
                ["token_type"] = "Bearer", ["expires_in"] = 3600, ["scope"] = "payment-links" });
        });
        app.MapPost("/api/payment-links", async context =>
        {
            if (!Authorized(context)) { context.Response.StatusCode = 401; return; }
            var body = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
            string reference = (string?)body["reference"] ?? "";
            if (reference.Length == 0 || (long?)body["amount"] is not > 0 || links.ContainsKey(reference))
            {
                context.Response.StatusCode = 400;
                await Answer(context, new JsonObject { ["error"] = "A link needs a new reference and an amount." });
                return;
            }
            string id = Guid.NewGuid().ToString("N");
            string baseUrl = $"{context.Request.Scheme}://{context.Request.Host}";
            var link = new JsonObject
            {
                ["id"] = id, ["reference"] = reference, ["concept"] = (string?)body["concept"], ["description"] = (string?)body["description"],
                ["amount"] = (long)body["amount"]!, ["currency"] = (string?)body["currency"], ["singleUse"] = (bool?)body["singleUse"] ?? true,
                ["reasonId"] = (int?)body["reasonId"] ?? 0, ["expirationDays"] = (int?)body["expirationDays"] ?? 1, ["lang"] = (string?)body["lang"],
                ["state"] = 1, ["expirationDate"] = DateTime.UtcNow.AddDays((int?)body["expirationDays"] ?? 1).ToString("o"),
                ["createdAt"] = DateTime.UtcNow.ToString("o"), ["shortUrl"] = $"{baseUrl}/l/{id}", ["paymentUrl"] = $"{baseUrl}/pay/{id}", ["qrImage"] = ""
            };
            links[reference] = link;
            await Answer(context, link);
        });
        app.MapGet("/api/transactions", async context =>
        {
            if (!Authorized(context)) { context.Response.StatusCode = 401; return; }
            string reference = context.Request.Query["reference"].ToString();
            var rows = new JsonArray();
            if (paid.TryGetValue(reference, out var transaction))
                rows.Add(transaction.DeepClone());
            await Answer(context, new JsonObject { ["count"] = rows.Count, ["rows"] = rows });
        });
        // What the customer's payment does: the link of the reference gets a paid transaction.
        app.MapPost("/admin/payment-links/{reference}/paid", async (HttpContext context, string reference) =>
        {
            if (!links.TryGetValue(reference, out var link)) { context.Response.StatusCode = 404; return; }
            link["state"] = 2;
            paid[reference] = new JsonObject { ["id"] = paid.Count + 1, ["reference"] = reference, ["state"] = 2, ["amount"] = (long)link["amount"]! };
            await Answer(context, link);
        });
        return app;
    }

    private static Task Answer(HttpContext context, JsonNode node)
    {
        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(node.ToJsonString());
    }
}
