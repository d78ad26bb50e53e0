// Stand-in for the RS.GE (Revenue Service of Georgia) waybill service that 007_ValtaTroRsGe's RsGeClient
// calls: each call is a POST of a JSON object to /WayBillService/{method} with the service user ("su")
// and password ("sp"); answers are JSON, errors {code, message} with status 400 or 401. On 127.0.0.1 only.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace RsGeWaybillService;

public static class RsGeServiceHost
{
    /// <summary>
    /// Builds the service from the command line: <c>--Port</c> (default 8087; 0 picks a free one), the one
    /// service user <c>--User</c>/<c>--Password</c> (default demo/demo) of the taxpayer <c>--Tin</c>
    /// (default 206322102) named <c>--Name</c>. <c>POST /admin/buyer_waybills</c> adds a supplier's waybill
    /// to a buyer (JSON: sellerTin, sellerName, buyerTin, date, goods), as a supplier would issue it.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var port = builder.Configuration.GetValue("Port", 8087);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var store = new WaybillStore(app.Configuration["User"] ?? "demo", app.Configuration["Password"] ?? "demo",
            app.Configuration["Tin"] ?? "206322102", app.Configuration["Name"] ?? "Demo company");
        app.MapPost("/admin/buyer_waybills", async context =>
        {
            var body = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
            await Answer(context, store.AddIncoming(body));
        });
        app.MapPost("/WayBillService/{method}", async (HttpContext context, string method) =>
        {
            var body = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
            try
            {
                if ((string?)body["su"] != store.User || (string?)body["sp"] != store.Password)
                    throw new ServiceError(401, -100, "The service user or password is wrong.");
                if (method == "get_print_pdf")
                {
                    context.Response.ContentType = "application/pdf";
                    await context.Response.Body.WriteAsync(store.Pdf(Id(body)));
                    return;
                }
                await Answer(context, store.Call(method, body));
            }
            catch (ServiceError error)
            {
                context.Response.StatusCode = error.Status;
                await Answer(context, new JsonObject { ["code"] = error.Code, ["message"] = error.Message });
            }
        });
        return app;
    }

    private static long Id(JsonObject body) => (long?)body["waybill_id"] ?? 0;

    private static Task Answer(HttpContext context, JsonNode node)
    {
        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(node.ToJsonString());
    }

    private sealed class ServiceError(int status, int code, string message) : Exception(message)
    {
        public int Status { get; } = status;
        public int Code { get; } = code;
    }

    private enum State { Saved = 1, Active = 2, Closed = 3, Cancelled = 4 }

    private sealed class Waybill
    {
        public long Id;
        public string Number = "";
        public State State;
        public DateTime Date;
        public JsonObject Data = new();
    }

    private sealed class WaybillStore(string user, string password, string tin, string name)
    {
        public string User { get; } = user;
        public string Password { get; } = password;
        private readonly Dictionary<long, Waybill> waybills = new();
        private readonly Dictionary<string, string> names = new() { [tin] = name };
        private long lastId = 1000;
        private long lastNumber;

        private static readonly (int, string)[] Types = { (1, "Inner transportation"), (2, "With transportation"), (3, "Without transportation"), (4, "Distribution"), (5, "Return"), (6, "Sub-waybill") };
        private static readonly (int, string)[] TransportTypes = { (1, "Automobile"), (2, "Railway"), (3, "Aviation"), (4, "Other") };
        private static readonly (int, string)[] Units = { (1, "piece"), (2, "kilogram"), (3, "gram"), (4, "liter"), (5, "ton"), (8, "meter"), (99, "other") };

        public JsonNode Call(string method, JsonObject body)
        {
            lock (waybills)
            {
                switch (method)
                {
                    case "chek_service_user": return new JsonObject { ["un_id"] = long.Parse(tin), ["s_user_id"] = 1 };
                    case "get_waybill_types": return List(Types);
                    case "get_trans_types": return List(TransportTypes);
                    case "get_waybill_units": return List(Units);
                    case "get_name_from_tin":
                        return names.TryGetValue((string?)body["tin"] ?? "", out var known) ? new JsonObject { ["name"] = known }
                            : throw new ServiceError(400, -1, "RS.GE does not know this tax number.");
                    case "save_waybill": return new JsonObject { ["id"] = Save(body["waybill"] as JsonObject ?? new JsonObject()) };
                    case "send_waybill":
                        var sent = Own(body, State.Saved);
                        sent.State = State.Active;
                        sent.Number = (++lastNumber + 900000000).ToString("D10");
                        return new JsonObject { ["number"] = sent.Number };
                    case "close_waybill": Own(body, State.Active).State = State.Closed; return new JsonObject();
                    case "ref_waybill": Own(body, State.Saved, State.Active, State.Closed).State = State.Cancelled; return new JsonObject();
                    case "confirm_waybill": Incoming(body, State.Active).State = State.Closed; return new JsonObject();
                    case "get_buyer_waybills":
                        var from = (DateTime?)body["create_date_s"] ?? DateTime.MinValue;
                        var to = (DateTime?)body["create_date_e"] ?? DateTime.MaxValue;
                        return new JsonArray(waybills.Values.Where(w => (string?)w.Data["buyerTin"] == tin && w.State != State.Cancelled
                            && w.Date >= from && w.Date <= to).OrderBy(w => w.Id).Select(w => (JsonNode)Header(w)).ToArray());
                    case "get_waybill":
                        var waybill = Find(body);
                        var full = Header(waybill);
                        full["goods"] = waybill.Data["goods"]?.DeepClone();
                        return full;
                    default: throw new ServiceError(400, -3, "Unknown method " + method + ".");
                }
            }
        }

        private static JsonArray List((int id, string name)[] items) =>
            new(items.Select(i => (JsonNode)new JsonObject { ["id"] = i.id, ["name"] = i.name }).ToArray());

        private long Save(JsonObject data)
        {
            var buyerTin = (string?)data["buyerTin"] ?? "";
            if (!((buyerTin.Length == 9 || buyerTin.Length == 11) && buyerTin.All(char.IsAsciiDigit)))
                throw new ServiceError(400, -2, "The buyer's tax number is not valid.");
            if (data["goods"] is not JsonArray goods || goods.Count == 0)
                throw new ServiceError(400, -4, "The waybill has no goods.");
            if ((string?)data["sellerTin"] != tin)
                data["sellerTin"] = tin;
            var id = (long?)data["id"] ?? 0;
            Waybill waybill;
            if (id > 0)
            {
                waybill = Own(new JsonObject { ["waybill_id"] = id }, State.Saved);
            }
            else
            {
                waybill = new Waybill { Id = ++lastId, State = State.Saved, Date = DateTime.Now };
                waybills[waybill.Id] = waybill;
            }
            waybill.Data = (JsonObject)data.DeepClone();
            if (!string.IsNullOrEmpty((string?)data["buyerName"]))
                names[buyerTin] = (string)data["buyerName"]!;
            return waybill.Id;
        }

        public JsonObject AddIncoming(JsonObject data)
        {
            lock (waybills)
            {
                var waybill = new Waybill
                {
                    Id = ++lastId, State = State.Active, Number = (++lastNumber + 900000000).ToString("D10"),
                    Date = (DateTime?)data["date"] ?? DateTime.Now, Data = (JsonObject)data.DeepClone()
                };
                waybill.Data["buyerTin"] ??= tin;
                waybills[waybill.Id] = waybill;
                names[(string?)data["sellerTin"] ?? ""] = (string?)data["sellerName"] ?? "";
                return new JsonObject { ["id"] = waybill.Id, ["number"] = waybill.Number };
            }
        }

        private Waybill Find(JsonObject body)
        {
            var id = (long?)body["waybill_id"] ?? 0;
            if (!waybills.TryGetValue(id, out var waybill) || (string?)waybill.Data["sellerTin"] != tin && (string?)waybill.Data["buyerTin"] != tin)
                throw new ServiceError(400, -5, "There is no waybill " + id + ".");
            return waybill;
        }

        private Waybill Own(JsonObject body, params State[] states) => InState(Find(body), "sellerTin", states);

        private Waybill Incoming(JsonObject body, params State[] states) => InState(Find(body), "buyerTin", states);

        private Waybill InState(Waybill waybill, string party, State[] states)
        {
            if ((string?)waybill.Data[party] != tin)
                throw new ServiceError(400, -6, "The waybill " + waybill.Id + " is not yours to change.");
            if (!states.Contains(waybill.State))
                throw new ServiceError(400, -7, $"The waybill {waybill.Id} is {waybill.State}.");
            return waybill;
        }

        private static double Amount(Waybill w) => (w.Data["goods"] as JsonArray ?? new JsonArray())
            .Sum(g => ((double?)g?["quantity"] ?? 0) * ((double?)g?["price"] ?? 0));

        private static JsonObject Header(Waybill w) => new()
        {
            ["id"] = w.Id, ["number"] = w.Number, ["date"] = w.Date, ["state"] = (int)w.State,
            ["sellerName"] = (string?)w.Data["sellerName"] ?? "", ["sellerTin"] = (string?)w.Data["sellerTin"] ?? "",
            ["amount"] = Math.Round(Amount(w), 2)
        };

        /// <summary>A one-page PDF naming the waybill, its parties and amount.</summary>
        public byte[] Pdf(long id)
        {
            Waybill w;
            lock (waybills)
                w = Find(new JsonObject { ["waybill_id"] = id });
            string Clean(string? s) => new string((s ?? "").Where(c => c >= ' ' && c < 127 && c != '(' && c != ')' && c != '\\').ToArray());
            var text = $"BT /F1 14 Tf 50 780 Td (Waybill {w.Number} - {w.State}) Tj 0 -24 Td /F1 11 Tf " +
                $"(Seller: {Clean((string?)w.Data["sellerName"])} {Clean((string?)w.Data["sellerTin"])}) Tj 0 -16 Td " +
                $"(Buyer: {Clean((string?)w.Data["buyerName"])} {Clean((string?)w.Data["buyerTin"])}) Tj 0 -16 Td " +
                $"(Amount: {Amount(w).ToString("0.00", CultureInfo.InvariantCulture)}) Tj ET";
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
