using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Warehouse.Business;

/// <summary>
/// Bug report sent to the InsertBugDetails SOAP 1.1 service. The envelope is
/// built with XmlSerializer, posted with HttpClient, and the result is read
/// back with XDocument.
/// </summary>
[System.Serializable]
[XmlType(Namespace = "http://tempuri.org/")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class bug {
    private long idField;
    private int? typeField;
    private string cultureField;
    private string nameField;
    private string phoneField;
    private long? productIdField;
    private string productVersionField;
    private string emailField;
    private string descriptionField;
    private long? statusField;
    private string errorLogField;
    private int? assignedField;
    private System.DateTime? dateField;
    private int? noteField;
    public long Id {
        get { return this.idField; }
        set { this.idField = value; }
    }
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
    public int? Type {
        get { return this.typeField; }
        set { this.typeField = value; }
    }
    public string Culture {
        get { return this.cultureField; }
        set { this.cultureField = value; }
    }
    public string Name {
        get { return this.nameField; }
        set { this.nameField = value; }
    }
    public string Phone {
        get { return this.phoneField; }
        set { this.phoneField = value; }
    }
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
    public long? ProductId {
        get { return this.productIdField; }
        set { this.productIdField = value; }
    }
    public string ProductVersion {
        get { return this.productVersionField; }
        set { this.productVersionField = value; }
    }
    public string Email {
        get { return this.emailField; }
        set { this.emailField = value; }
    }
    public string Description {
        get { return this.descriptionField; }
        set { this.descriptionField = value; }
    }
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
    public long? Status {
        get { return this.statusField; }
        set { this.statusField = value; }
    }
    public string ErrorLog {
        get { return this.errorLogField; }
        set { this.errorLogField = value; }
    }
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
    public int? Assigned {
        get { return this.assignedField; }
        set { this.assignedField = value; }
    }
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
    public System.DateTime? Date {
        get { return this.dateField; }
        set { this.dateField = value; }
    }
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
    public int? Note {
        get { return this.noteField; }
        set { this.noteField = value; }
    }
}

public class Warehouse_Feedback_Service {
    private const string ServiceNamespace = "http://tempuri.org/";
    private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

    private static readonly HttpClient http = CloudHttp.CreateClient(null, TimeSpan.FromSeconds(30));

    public string Url { get; set; } = "http://feedback.example:3001/Feedback2.Service.asmx";

    /// <summary>Submit a bug report; returns the service's result string.</summary>
    public string InsertBugDetails(bug bug) {
        var request = new HttpRequestMessage(HttpMethod.Post, Url) {
            Content = new StringContent(BuildEnvelope(new InsertBugDetailsRequest { Bug = bug }), Encoding.UTF8, "text/xml")
        };
        request.Headers.Add("SOAPAction", "\"http://tempuri.org/InsertBugDetails\"");

        using var response = http.Send(request);
        using var stream = response.Content.ReadAsStream();
        var doc = XDocument.Load(stream);

        var fault = doc.Descendants(XName.Get("Fault", SoapNamespace)).FirstOrDefault();
        if (fault != null)
            throw new InvalidOperationException("SOAP fault: " + (fault.Element("faultstring")?.Value ?? fault.ToString()));
        response.EnsureSuccessStatusCode();

        var result = doc.Descendants(XName.Get("InsertBugDetailsResult", ServiceNamespace)).FirstOrDefault();
        return result?.Value ?? string.Empty;
    }

    private static string BuildEnvelope(InsertBugDetailsRequest body) {
        var settings = new XmlWriterSettings {
            Encoding = new UTF8Encoding(false),
            OmitXmlDeclaration = false
        };
        using var stream = new MemoryStream();
        using (var writer = XmlWriter.Create(stream, settings)) {
            writer.WriteStartDocument();
            writer.WriteStartElement("soap", "Envelope", SoapNamespace);
            writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            writer.WriteStartElement("soap", "Body", SoapNamespace);
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, ServiceNamespace);
            new XmlSerializer(typeof(InsertBugDetailsRequest)).Serialize(writer, body, ns);
            writer.WriteEndElement(); // Body
            writer.WriteEndElement(); // Envelope
            writer.WriteEndDocument();
        }
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    [XmlRoot("InsertBugDetails", Namespace = "http://tempuri.org/")]
    public class InsertBugDetailsRequest {
        [XmlElement("bug")]
        public bug Bug { get; set; }
    }
}
