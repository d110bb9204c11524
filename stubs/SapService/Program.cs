// Stand-in for the SAP web service ZKANTAR_WS_MAIN (run code monisap_gratis): SOAP 1.1 over HTTPS
// with Basic authentication, operations ZkantarFmCreateDelivery and ZkantarFmGetOrders.
// Usage: dotnet run -- <port> <user> <password> <pfx> <orders.json>   (pfx "-": plain HTTP)
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

// Serves SOAP POSTs on the loopback address, over HTTPS unless the certificate argument is "-",
// and answers 401 unless the Authorization header equals Basic of user:password. GetOrders rereads
// the order file on each call and filters it by date range, customer-name substring and customer
// number. CreateDelivery checks an order against the same file and issues the next ten-digit
// delivery number per weighbridge slip. It records that number in memory under a lock, so a
// repeated slip gets a W message. Failures become SOAP faults with HTTP 500.
int port = int.Parse(args[0]);
string auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2]));
var cert = args[3] == "-" ? null : X509CertificateLoader.LoadPkcs12FromFile(args[3], null);
string orderFile = args[4];

XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", rfc = "urn:sap-com:document:sap:rfc:functions";
// Field order of ZKANTAR_S_GET_ORDERS / ZKANTAR_S_CREATE_DELIVERY as the client reads it.
string[] fields = { "Kantarfisno", "Ddate", "Dtime", "Customer", "Customerno", "Id", "Product", "Productno", "Trucknumber", "Ordernumber", "Kg1", "Kg2", "Netagirlik" };
long lastVbeln = 80000000;
var delivered = new Dictionary<string, string>(); // Kantarfisno -> delivery number
var gate = new object();

JsonArray Orders() => JsonNode.Parse(File.ReadAllText(orderFile)).AsArray();
string S(XElement e, string name) => (e?.Element(name)?.Value ?? "").Trim();
decimal D(string s) => decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : -1;
XElement Msg(string type, string text) => new XElement("item", new XElement("Type", type), new XElement("Message", text));

XElement CreateDelivery(XElement req)
{
    var o = req.Element("IsOrder");
    string fis = S(o, "Kantarfisno"), ord = S(o, "Ordernumber");
    decimal kg1 = D(S(o, "Kg1")), kg2 = D(S(o, "Kg2")), net = D(S(o, "Netagirlik"));
    var errors = new List<XElement>();
    if (ord == "" || !Orders().Any(x => (string)x["Ordernumber"] == ord)) errors.Add(Msg("E", $"Sipariş {ord} bulunamadı"));
    if (fis == "") errors.Add(Msg("E", "Kantar fiş numarası boş"));
    if (S(o, "Trucknumber") == "") errors.Add(Msg("E", "Plaka boş"));
    if (kg1 < 0 || kg2 < 0 || net <= 0 || Math.Abs(kg2 - kg1) != net)
        errors.Add(Msg("E", $"Ağırlıklar tutmuyor: Kg1 {S(o, "Kg1")}, Kg2 {S(o, "Kg2")}, Net {S(o, "Netagirlik")}"));
    string vbeln = "";
    lock (gate)
    {
        if (errors.Count == 0 && delivered.TryGetValue(fis, out var old))
            errors.Add(Msg("W", $"Kantar fişi {fis} için {old} teslimatı zaten yaratıldı"));
        else if (errors.Count == 0)
            delivered[fis] = vbeln = (++lastVbeln).ToString("D10");
    }
    if (vbeln != "") errors.Add(Msg("S", $"Teslimat {vbeln} yaratıldı"));
    Console.WriteLine($"CreateDelivery fis={fis} order={ord} -> {(vbeln != "" ? vbeln : (string)errors[0].Element("Message"))}");
    return new XElement(rfc + "ZkantarFmCreateDeliveryResponse", new XElement("EtMessages", errors), new XElement("EvVbeln", vbeln));
}

XElement GetOrders(XElement req)
{
    DateTime Day(string name, DateTime none) => S(req, name) == "" ? none
        : DateTime.ParseExact(S(req, name), "yyyy-MM-dd", CultureInfo.InvariantCulture);
    DateTime from = Day("IvBastar", DateTime.MinValue), to = Day("IvBtstar", DateTime.MaxValue);
    string name = S(req, "IvName"), kunnr = S(req, "IvKunnr");
    var rows = Orders().Select(x => x.AsObject()).Where(x =>
    {
        var day = DateTime.ParseExact((string)x["Ddate"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
        return day >= from && day <= to
            && (name == "" || ((string)x["Customer"]).Contains(name, StringComparison.OrdinalIgnoreCase))
            && (kunnr == "" || (string)x["Customerno"] == kunnr);
    }).ToList();
    Console.WriteLine($"GetOrders {from:yyyy-MM-dd}..{to:yyyy-MM-dd} name={name} kunnr={kunnr} -> {rows.Count}");
    return new XElement(rfc + "ZkantarFmGetOrdersResponse", new XElement("EtOut",
        rows.Select(x => new XElement("item", fields.Select(f => new XElement(f, x[f]?.ToString() ?? ""))))));
}

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => { if (cert != null) l.UseHttps(cert); }));
var app = builder.Build();
app.MapPost("/{**path}", async (HttpContext c) =>
{
    if (c.Request.Headers.Authorization.ToString() != auth)
    {
        c.Response.StatusCode = 401;
        c.Response.Headers.WWWAuthenticate = "Basic realm=\"SAP NetWeaver Application Server\"";
        return;
    }
    XElement body;
    try
    {
        var op = (await XDocument.LoadAsync(c.Request.Body, LoadOptions.None, c.RequestAborted)).Root.Element(soap + "Body").Elements().First();
        body = op.Name == rfc + "ZkantarFmCreateDelivery" ? CreateDelivery(op)
            : op.Name == rfc + "ZkantarFmGetOrders" ? GetOrders(op)
            : throw new InvalidOperationException("Bilinmeyen işlem " + op.Name);
    }
    catch (Exception e)
    {
        c.Response.StatusCode = 500;
        body = new XElement(soap + "Fault", new XElement("faultcode", "soap-env:Client"), new XElement("faultstring", e.Message));
    }
    c.Response.ContentType = "text/xml; charset=utf-8";
    await c.Response.WriteAsync(new XDocument(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap-env", soap), new XElement(soap + "Body", body))).ToString(SaveOptions.DisableFormatting));
});
app.Run();
