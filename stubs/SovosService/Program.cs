// Stand-in for the e-despatch (e-irsaliye) web service that src/SovosServiceReference calls
// (run code sovosforiba13): SOAP 1.1 document/literal over HTTP on 127.0.0.1, namespace urn:edespatch:v1.
// Operations (user name and password are body fields Username/Password of each request):
//   SendDespatch(VKN, SenderLabel, ReceiverLabel, Content = zipped UBL-TR DespatchAdvice)
//     -> ID (series IRS + year + 9 digits), UUID, EnvUUID, CustDesID, Pdf
//   GetRegisteredUser(Identifier, DocType = DESPATCHADVICE, DespatchType) -> User{Identifier, Title, Alias} or none
// A wrong user or password, or a document it cannot accept, gets a SOAP fault (HTTP 500) whose detail
// is <ProcessingFault><Message>reason</Message></ProcessingFault>.
// Usage: dotnet run --project stubs/SovosService -- PORT USER PASSWORD OWN_VKN DATAFILE
//   DATAFILE: registered users, one "VKN;title;alias" a line (# starts a comment), e.g. registered.txt.
// Accepted documents are kept beside DATAFILE in sent/: index.txt (ID;UUID;EnvUUID;CustDesID;GB;PK) and ID.pdf.
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Xml.Linq;

if (args.Length < 5) { Console.Error.WriteLine("usage: PORT USER PASSWORD OWN_VKN DATAFILE"); return 1; }
string user = args[1], pass = args[2], ownVkn = args[3], data = Path.GetFullPath(args[4]);
string sent = Path.Combine(Path.GetDirectoryName(data), "sent"), index = Path.Combine(sent, "index.txt");
Directory.CreateDirectory(sent);
XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/", N = "urn:edespatch:v1",
    cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2",
    cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

var http = new HttpListener();
http.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
http.Start();
Console.WriteLine($"e-despatch stand-in on http://127.0.0.1:{args[0]}/DespatchService, VKN {ownVkn}, data {data}");
while (true)
{
    var ctx = http.GetContext();
    XElement reply;
    try
    {
        var op = XDocument.Load(ctx.Request.InputStream).Descendants(S + "Body").Elements().First();
        if (F(op, "Username") != user || F(op, "Password") != pass) throw new Exception("Kullanıcı adı veya şifre hatalı");
        reply = op.Name.LocalName switch
        {
            "SendDespatch" => Send(op),
            "GetRegisteredUser" => Query(op),
            _ => throw new Exception("Bilinmeyen işlem: " + op.Name.LocalName)
        };
        ctx.Response.StatusCode = 200;
        Console.WriteLine($"{op.Name.LocalName}: {string.Join(" ", reply.Elements().Where(e => e.Name.LocalName != "Pdf").Select(e => e.Value))}");
    }
    catch (Exception e)
    {
        ctx.Response.StatusCode = 500;
        reply = new XElement(S + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", e.Message),
            new XElement("detail", new XElement(N + "ProcessingFault", new XElement(N + "Message", e.Message))));
        Console.WriteLine("fault: " + e.Message);
    }
    var body = Encoding.UTF8.GetBytes(new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XElement(S + "Body", reply)).ToString(SaveOptions.DisableFormatting));
    ctx.Response.ContentType = "text/xml; charset=utf-8";
    ctx.Response.OutputStream.Write(body);
    ctx.Response.Close();
}

string F(XElement e, string name) => ((string)e.Element(N + name) ?? "").Trim();

// "cac:A/cbc:B" path below a UBL element.
string U(XElement e, string path)
{
    foreach (var s in path.Split('/')) e = e?.Element((s.StartsWith("cac:") ? cac : cbc) + s[4..]);
    return e?.Value.Trim() ?? "";
}

string[] Registered(string vkn) => File.ReadLines(data).Select(l => l.Split(';').Select(x => x.Trim()).ToArray())
    .FirstOrDefault(p => vkn != "" && !p[0].StartsWith('#') && p[0] == vkn);

XElement Query(XElement op)
{
    if (F(op, "DocType") != "DESPATCHADVICE") throw new Exception("Desteklenmeyen belge türü: " + F(op, "DocType"));
    var p = Registered(F(op, "Identifier"));
    return new XElement(N + "GetRegisteredUserResponse", p == null ? null : new XElement(N + "User",
        new XElement(N + "Identifier", p[0]), new XElement(N + "Title", p.ElementAtOrDefault(1) ?? ""), new XElement(N + "Alias", p.ElementAtOrDefault(2) ?? "")));
}

XElement Send(XElement op)
{
    if (F(op, "VKN") != ownVkn) throw new Exception($"VKN {F(op, "VKN")} bu kullanıcıya ait değil");
    XElement doc;
    using (var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(F(op, "Content")))))
    {
        var entry = zip.Entries.FirstOrDefault(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) ?? throw new Exception("Zip içinde XML belge yok");
        using var s = entry.Open();
        doc = XDocument.Load(s).Root;
    }
    if (doc.Name.LocalName != "DespatchAdvice") throw new Exception("Belge bir DespatchAdvice değil: " + doc.Name.LocalName);
    string uuid = U(doc, "cbc:UUID"), sender = U(doc, "cac:DespatchSupplierParty/cac:Party/cac:PartyIdentification/cbc:ID"),
        receiver = U(doc, "cac:DeliveryCustomerParty/cac:Party/cac:PartyIdentification/cbc:ID"),
        stage = "cac:Shipment/cac:ShipmentStage/", tckn = U(doc, stage + "cac:DriverPerson/cbc:NationalityID"),
        plate = U(doc, stage + "cac:TransportMeans/cac:RoadTransport/cbc:LicensePlateID");
    var sentLines = File.Exists(index) ? File.ReadAllLines(index) : [];
    if (!Guid.TryParse(uuid, out _)) throw new Exception($"Geçersiz UUID: '{uuid}'");
    if (sentLines.Any(l => l.Split(';')[1].Equals(uuid, StringComparison.OrdinalIgnoreCase))) throw new Exception($"UUID {uuid} daha önce gönderildi");
    if (sender != ownVkn) throw new Exception($"Gönderici VKN {sender} kullanıcının VKN'si ({ownVkn}) değil");
    if (Registered(receiver) == null) throw new Exception($"Alıcı {receiver} e-irsaliye kayıtlı kullanıcısı değil");
    if (tckn.Length != 11 || !tckn.All(char.IsAsciiDigit)) throw new Exception($"Şoför TCKN 11 haneli olmalı: '{tckn}'");
    if (plate == "") throw new Exception("Araç plakası yok");

    string year = DateTime.Now.Year.ToString(), envUuid = Guid.NewGuid().ToString(), custDesId = (sentLines.Length + 1).ToString();
    string id = $"IRS{year}{sentLines.Count(l => l.StartsWith("IRS" + year)) + 1:D9}";
    var line = doc.Element(cac + "DespatchLine");
    var qty = line?.Element(cbc + "DeliveredQuantity");
    var pdf = Pdf([
        $"e-Irsaliye {id}", $"UUID: {uuid}", $"Tarih: {U(doc, "cbc:IssueDate")} {U(doc, "cbc:IssueTime")}",
        $"Gonderici: {U(doc, "cac:DespatchSupplierParty/cac:Party/cac:PartyName/cbc:Name")} ({sender})",
        $"Alici: {U(doc, "cac:DeliveryCustomerParty/cac:Party/cac:PartyName/cbc:Name")} ({receiver})",
        $"Plaka: {plate} {U(doc, "cac:Shipment/cac:TransportHandlingUnit/cac:TransportEquipment/cbc:ID")}",
        $"Sofor: {U(doc, stage + "cac:DriverPerson/cbc:FirstName")} {U(doc, stage + "cac:DriverPerson/cbc:FamilyName")} TCKN {tckn}",
        $"Urun: {U(line, "cac:Item/cac:SellersItemIdentification/cbc:ID")} {U(line, "cac:Item/cbc:Name")}",
        $"Miktar: {qty?.Value} {qty?.Attribute("unitCode")?.Value}"]);
    File.WriteAllBytes(Path.Combine(sent, id + ".pdf"), pdf);
    File.AppendAllLines(index, [$"{id};{uuid};{envUuid};{custDesId};{F(op, "SenderLabel")};{F(op, "ReceiverLabel")}"]);
    return new XElement(N + "SendDespatchResponse", new XElement(N + "ID", id), new XElement(N + "UUID", uuid),
        new XElement(N + "EnvUUID", envUuid), new XElement(N + "CustDesID", custDesId), new XElement(N + "Pdf", Convert.ToBase64String(pdf)));
}

// Minimal PDF 1.4: one A4 page, Helvetica, one text line per entry (Turkish letters written as ASCII).
static byte[] Pdf(string[] lines)
{
    var text = new StringBuilder("BT /F1 12 Tf 50 800 Td 18 TL");
    foreach (var l in lines)
    {
        var a = new string(l.Select(c => "çğıöşüÇĞİÖŞÜ".IndexOf(c) is var i && i >= 0 ? "cgiosuCGIOSU"[i] : c < 128 ? c : '?').ToArray());
        text.Append(" (").Append(a.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
    }
    text.Append(" ET");
    string[] objs = ["<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {text.Length} >>\nstream\n{text}\nendstream"];
    var pdf = new StringBuilder("%PDF-1.4\n");
    var offsets = new List<int>();
    for (int i = 0; i < objs.Length; i++) { offsets.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
    int xref = pdf.Length;
    pdf.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
    foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
    pdf.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
    return Encoding.ASCII.GetBytes(pdf.ToString());
}
