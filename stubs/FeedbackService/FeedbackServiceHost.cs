// Stand-in for the feedback SOAP 1.1 service that 010_Feedback's Warehouse_Feedback_Service calls
// (InsertBugDetails, namespace http://tempuri.org/), on 127.0.0.1 only. Each report is kept as one XML file.
using System.Net;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace FeedbackService;

public static class FeedbackServiceHost
{
    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Service = "http://tempuri.org/";

    /// <summary>
    /// Builds the service from the command line: <c>--Port</c> (default 3001; 0 picks a free one) and
    /// <c>--Store</c>, the folder the reports go to (default <c>feedback-reports</c>). A POST to any path
    /// with SOAPAction InsertBugDetails stores the <c>bug</c> element and answers an empty result, which the
    /// client reads as success; a report without a description is refused with a non-empty result, and any
    /// other body gets a SOAP fault.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var port = builder.Configuration.GetValue("Port", 3001);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var store = Path.GetFullPath(app.Configuration["Store"] ?? "feedback-reports");
        Directory.CreateDirectory(store);
        app.MapPost("/{**path}", async (HttpContext context) =>
        {
            var action = context.Request.Headers["SOAPAction"].ToString().Trim('"');
            XElement? bug = null;
            try {
                var envelope = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
                bug = envelope.Descendants(Service + "InsertBugDetails").Elements(Service + "bug").FirstOrDefault();
            } catch (System.Xml.XmlException) {
            }
            if (action != Service.NamespaceName + "InsertBugDetails" || bug == null) {
                return Envelope(new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Client"),
                    new XElement("faultstring", "Expected an InsertBugDetails request with a bug.")), 500);
            }
            if (string.IsNullOrWhiteSpace((string?)bug.Element(Service + "Description")))
                return Envelope(new XElement(Service + "InsertBugDetailsResponse", new XElement(Service + "InsertBugDetailsResult", "A description is required.")), 200);
            var file = Path.Combine(store, $"bug-{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.xml");
            await File.WriteAllTextAsync(file, bug.ToString(), context.RequestAborted);
            return Envelope(new XElement(Service + "InsertBugDetailsResponse", new XElement(Service + "InsertBugDetailsResult", "")), 200);
        });
        return app;
    }

    static IResult Envelope(XElement body, int status) =>
        Results.Text(new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
            new XElement(Soap + "Body", body))).ToString(), "text/xml; charset=utf-8", null, status);
}
