// Stand-in for the ministry's DBA web service (UdhbDbaService, SOAP 1.1 over HTTP, wrapped
// document/literal) that the DBA jobs of KantarWinService call.
// Usage: DbaService PORT USER PASSWORD DATAFILE [STATEFILE]
// DATAFILE (JSON, read only): lookup lists, firm id and tariff. STATEFILE (JSON): measurements and
// IP ranges, loaded at start and rewritten on each change; without it the state lives in memory.
// sonucKodu: 0 ok, 1 bad input, 2 wrong user, 4 unknown record, 5 already cancelled, 11 repeat.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using KantarWinService.UdhbDbaService;

if (args.Length < 4) { Console.WriteLine("usage: DbaService PORT USER PASSWORD DATAFILE [STATEFILE]"); return 1; }
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
var jo = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
var veri = JsonSerializer.Deserialize<Veri>(File.ReadAllText(args[3]), jo);
foreach (var l in veri.limanListesi) l.limanIdSpecified = l.limanId != 0;
string durumDosya = args.Length > 4 ? args[4] : null;
var d = durumDosya != null && File.Exists(durumDosya) ? JsonSerializer.Deserialize<Durum>(File.ReadAllText(durumDosya), jo) : new Durum();
var serler = new Dictionary<(Type, string), XmlSerializer>();

var ops = new Dictionary<string, Func<XElement, dbaSonuc>>
{
    ["dbaEkle"] = op => Yetkili<dbaOlcumBilgileriSonuc>(op, () => Ekle(P<dbaOlcumBilgileriInput>(op, "input"), 0)),
    ["dbaEklev2"] = op => Yetkili<dbaOlcumBilgileriSonuc>(op, () =>
    {
        var i = P<dbaOlcumBilgileriInputv2>(op, "input");
        return Ekle(i, (i?.resimOn?.Length ?? 0) + (i?.resimArka?.Length ?? 0));
    }),
    ["dbaGuncelle"] = op => Yetkili<dbaOlcumBilgileriSonuc>(op, () => Guncelle(P<dbaOlcumBilgileriGuncellemeInput>(op, "input"), P<int>(op, "dbaOlcumId"))),
    ["dbaBelgeIptal"] = op => Yetkili<dbaBelgeIptalSonuc>(op, () => Iptal(P<dbaIptalBilgileriInput>(op, "input"))),
    ["edkBarkodluDbaBelgeRaporIndir"] = op => Yetkili<dbaBarkodluBelgeSonuc>(op, () => Rapor(P<string>(op, "dbaBelgeNo"))),
    ["yontemTurKoduGetir"] = op => Yetkili<dbaParametreKodSonuc>(op, () => new() { dbaParam = veri.yontemTurleri }),
    ["yetkiBelgesiKantarSorgula"] = op => Yetkili<dbaYbKantarBilgileriSonuc>(op, () => new() { kantarListesi = veri.kantarListesi, yetkiBelgesiListesi = veri.yetkiBelgesiListesi }),
    ["limanSorgula"] = op => Yetkili<dbaLimanBilgileriSonuc>(op, () => new() { limanListesi = veri.limanListesi }),
    ["tahakkukSorgula"] = op => Yetkili<dbaTahakkukSorguSonuc>(op, () => Tahakkuk(P<int>(op, "yil"), P<int>(op, "ay"))),
    ["bildirimOzet"] = op => Yetkili<dbaYbKantarBildirimOzetSonuc>(op, () => Ozet(P<DateTime>(op, "tarih"))),
    ["dbaServisYetkiSorgula"] = op => Yetkili<dbaServisYetkiSorguSonuc>(op, () => new() { servisYetkiList = veri.servisYetkiList }),
    ["dbaIpTanimlama"] = op => Yetkili<dbaIpTanimlamaSonuc>(op, () => IpTanimla(P<string>(op, "yetkiId"), P<string>(op, "ipId"), P<string>(op, "ipBaslangic"), P<string>(op, "ipBitis"))),
};

var http = new HttpListener();
http.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
http.Start();
Console.WriteLine($"DBA stand-in on http://127.0.0.1:{args[0]}/UdhbDbaService");
while (true)
{
    var ctx = http.GetContext();
    string ad = "?";
    var ms = new MemoryStream();
    var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
    w.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
    w.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
    try
    {
        if (ctx.Request.HttpMethod != "POST" || ctx.Request.Url.AbsolutePath.TrimEnd('/') != "/UdhbDbaService")
            throw new InvalidOperationException("POST to /UdhbDbaService only");
        var op = XDocument.Load(ctx.Request.InputStream).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
        ad = op.Name.LocalName;
        if (!ops.TryGetValue(ad, out var f)) throw new InvalidOperationException("Unknown operation " + ad);
        var r = f(op);
        w.WriteStartElement(ad + "Response", UdhbDba.Ns);
        Ser(r.GetType(), "return").Serialize(w, r);
        w.WriteEndElement();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ad}: {r.sonucKodu} {r.sonucMesaji}");
    }
    catch (Exception ex)
    {
        ctx.Response.StatusCode = 500;
        w.WriteStartElement("s", "Fault", "http://schemas.xmlsoap.org/soap/envelope/");
        w.WriteElementString("faultcode", "s:Client");
        w.WriteElementString("faultstring", ex.GetBaseException().Message);
        w.WriteEndElement();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ad}: fault {ex}");
    }
    w.WriteEndDocument();
    w.Flush();
    ctx.Response.ContentType = "text/xml; charset=utf-8";
    ctx.Response.ContentLength64 = ms.Length;
    ctx.Response.OutputStream.Write(ms.ToArray());
    ctx.Response.Close();
}

XmlSerializer Ser(Type t, string ad)
{
    if (!serler.TryGetValue((t, ad), out var s))
        serler[(t, ad)] = s = new XmlSerializer(t, null, Type.EmptyTypes, new XmlRootAttribute(ad) { Namespace = UdhbDba.Ns }, UdhbDba.Ns);
    return s;
}

// One part of the request wrapper, by element name; default when it is absent.
T P<T>(XElement op, string ad)
{
    var e = op.Elements().FirstOrDefault(x => x.Name.LocalName == ad);
    return e == null ? default : (T)Ser(typeof(T), ad).Deserialize(new StringReader(e.ToString())); // XElement's own reader lacks base64
}

R H<R>(int kod, string mesaj) where R : dbaSonuc, new() => new R { sonucKodu = kod, sonucMesaji = mesaj };

R Yetkili<R>(XElement op, Func<R> f) where R : dbaSonuc, new()
{
    var u = P<wsDbaUser>(op, "wsDbaUser");
    return u?.kullaniciAdi == args[1] && u.sifre == args[2] ? f() : H<R>(2, "Kullanıcı adı veya şifre hatalı.");
}

void Kaydet() { if (durumDosya != null) File.WriteAllText(durumDosya, JsonSerializer.Serialize(d, jo)); }

static bool Bos(string s) => string.IsNullOrWhiteSpace(s);

static string Plaka(string s) => (s ?? "").Replace(" ", "").ToUpperInvariant();

// Copies the public fields that type t declares or inherits.
static void Kopya(object kaynak, object hedef, Type t) { foreach (var f in t.GetFields()) f.SetValue(hedef, f.GetValue(kaynak)); }

dbaOlcumBilgileriSonuc Ekle(dbaOlcumBilgileriInput i, int resimBayt)
{
    if (i == null || Bos(i.arac1Plaka) || Bos(i.dbaBelgeNo) || Bos(i.konteynerNo) || Bos(i.kantarNo) || i.olcumSonucu <= 0)
        return H<dbaOlcumBilgileriSonuc>(1, "Zorunlu alan eksik (arac1Plaka, dbaBelgeNo, konteynerNo, kantarNo, olcumSonucu).");
    var zaman = i.tartimTarihi.Date + (TimeSpan.TryParse(i.tartimSaati, out var ts) ? ts : DateTime.Now.TimeOfDay);
    var belgeNo = i.dbaBelgeNo.Trim();
    var onceki = d.olcumler.LastOrDefault(o => !o.iptal && (o.g.dbaBelgeNo == belgeNo
        || Plaka(o.g.arac1Plaka) == Plaka(i.arac1Plaka) && Math.Abs((o.zaman - zaman).TotalMinutes) < 15));
    if (onceki != null)
        return H<dbaOlcumBilgileriSonuc>(11, (onceki.g.dbaBelgeNo == belgeNo
            ? "DBA-11: Aynı ölçü bilgileri ile daha önce belge oluşturulmuştur."
            : "DBA-11: Aynı plakanın terazi içerisinde gerçekleştirdiği ölçüme ilişkin 15 dakikadan önce başka bir ölçüm yapılamaz.")
            + " Önceki belge no: " + onceki.g.dbaBelgeNo);
    var o = new Olcum { id = ++d.sonOlcumId, zaman = zaman, resimBayt = resimBayt, g = new dbaOlcumBilgileriInput() };
    Kopya(i, o.g, typeof(dbaOlcumBilgileriInput));
    o.g.dbaBelgeNo = belgeNo;
    d.olcumler.Add(o);
    Kaydet();
    return new() { udhbOlcumSonucId = o.id, sonucMesaji = "Ölçüm kaydedildi. Belge no: " + belgeNo };
}

dbaOlcumBilgileriSonuc Guncelle(dbaOlcumBilgileriGuncellemeInput i, int id)
{
    var o = d.olcumler.FirstOrDefault(x => x.id == id);
    if (i == null || o == null) return H<dbaOlcumBilgileriSonuc>(4, $"{id} numaralı ölçüm bulunamadı.");
    if (o.iptal) return H<dbaOlcumBilgileriSonuc>(5, $"{id} numaralı ölçüm iptal edilmiş, güncellenemez.");
    if (i.dbaOlcumId != id) return H<dbaOlcumBilgileriSonuc>(1, "dbaOlcumId ile ölçüm numarası uyuşmuyor.");
    Kopya(i, o.g, typeof(dbaOlcumBilgileri));
    Kaydet();
    return new() { udhbOlcumSonucId = id, sonucMesaji = "Ölçüm güncellendi. Belge no: " + o.g.dbaBelgeNo };
}

dbaBelgeIptalSonuc Iptal(dbaIptalBilgileriInput i)
{
    var o = d.olcumler.FirstOrDefault(x => x.id == i?.udhbOlcumSonucId);
    if (o == null) return H<dbaBelgeIptalSonuc>(4, $"{i?.udhbOlcumSonucId} numaralı ölçüm bulunamadı.");
    if (o.iptal) return H<dbaBelgeIptalSonuc>(5, $"{o.id} numaralı ölçüm zaten iptal edilmiş.");
    o.iptal = true;
    o.iptalEden = i.operatorAdSoyad;
    Kaydet();
    return new() { udhbOlcumSonucId = o.id, sonucMesaji = "Belge iptal edildi: " + o.g.dbaBelgeNo };
}

dbaBarkodluBelgeSonuc Rapor(string belgeNo)
{
    var o = d.olcumler.LastOrDefault(x => x.g.dbaBelgeNo == belgeNo?.Trim());
    if (o == null) return H<dbaBarkodluBelgeSonuc>(4, $"{belgeNo} numaralı belge bulunamadı.");
    var g = o.g;
    var liman = veri.limanListesi.FirstOrDefault(l => l.limanId == g.gidecegiLimanId)?.unvan ?? "";
    return new()
    {
        sonucMesaji = "Belge hazırlandı.",
        barkodluBelge = Pdf(
            "T.C. ULASTIRMA VE ALTYAPI BAKANLIGI",
            "DOGRULANMIS BRUT AGIRLIK (DBA) BELGESI" + (o.iptal ? " - IPTAL EDILDI (" + o.iptalEden + ")" : ""),
            "",
            $"Belge No: {g.dbaBelgeNo}    Olcum Id: {o.id}",
            $"Kantar No: {g.kantarNo}    Yontem: {g.turu}    Yetki Belgesi: {g.operatorNo}",
            $"Tartim Zamani: {o.zaman:dd.MM.yyyy HH:mm:ss}",
            $"Arac Plaka: {g.arac1Plaka}    Dorse Plaka: {g.arac2Plaka}",
            $"Konteyner No: {g.konteynerNo}",
            $"Dogrulanmis Brut Agirlik: {g.olcumSonucu} kg",
            $"Konteyner Dara: {g.konteynerDara} kg    Yuk: {g.konteynerPayLoad} kg",
            $"Arac Bos Agirligi: {g.arac1BosAgirlik} kg    Dorse Bos Agirligi: {g.arac2BosAgirlik} kg",
            $"Yukleten: {g.yukletenUnvan}    Vergi No: {g.yukletenVergiNo}",
            $"Gidecegi Liman: {liman} ({g.gidecegiLimanId})",
            $"Operator: {g.operatorAdSoyad}    TC No: {g.operatorTcNo}",
            $"Fotograf: {(o.resimBayt > 0 ? o.resimBayt + " bayt" : "yok")}",
            "",
            $"Barkod: *{g.dbaBelgeNo}*")
    };
}

dbaTahakkukSorguSonuc Tahakkuk(int yil, int ay)
{
    if (yil < 2000 || ay < 1 || ay > 12) return H<dbaTahakkukSorguSonuc>(1, $"Geçersiz dönem: {yil}/{ay}.");
    int adet = d.olcumler.Count(o => !o.iptal && o.zaman.Year == yil && o.zaman.Month == ay);
    var bas = new DateTime(yil, ay, 1).AddMonths(1);
    return new()
    {
        tahakkukSorgu = new()
        {
            yil = yil, ay = ay, dbaBelgeAdedi = adet, firmaId = veri.firmaId, toplamTutar = adet * veri.birimUcret,
            odemeBaslangicTarihi = bas, odemeBitisTarihi = bas.AddDays(veri.odemeGun - 1),
            odemeno = adet == 0 ? "" : $"{veri.firmaId}{yil}{ay:00}", odemeDurumu = adet == 0 ? "TAHAKKUK YOK" : "ÖDENMEDİ"
        }
    };
}

// Counts per weighbridge and operator of the measurements in the month of the given date.
dbaYbKantarBildirimOzetSonuc Ozet(DateTime tarih)
{
    var liste = d.olcumler.Where(o => o.zaman.Year == tarih.Year && o.zaman.Month == tarih.Month)
        .GroupBy(o => (o.g.kantarNo, o.g.operatorNo))
        .Select(k => new dbaYbKantarBildirimOzeti { kantarNo = k.Key.kantarNo, operatorNo = k.Key.operatorNo, gecerliDbaSayi = k.Count(o => !o.iptal), iptalDbaSayi = k.Count(o => o.iptal) })
        .ToArray();
    return new() { bildirimOzeti = liste, sonucMesaji = liste.Length == 0 ? $"{tarih:MM.yyyy} döneminde bildirim yok." : "" };
}

dbaIpTanimlamaSonuc IpTanimla(string yetkiId, string ipId, string bas, string bit)
{
    if (!veri.servisYetkiList.Any(y => y.yetkiId == yetkiId)) return H<dbaIpTanimlamaSonuc>(4, $"{yetkiId} numaralı servis yetkisi bulunamadı.");
    if (!IPAddress.TryParse(bas, out _) || !IPAddress.TryParse(bit, out _)) return H<dbaIpTanimlamaSonuc>(1, $"Geçersiz IP aralığı: {bas} - {bit}.");
    var ip = Bos(ipId) ? null : d.ipler.FirstOrDefault(x => x.ipId == ipId && x.yetkiId == yetkiId);
    if (!Bos(ipId) && ip == null) return H<dbaIpTanimlamaSonuc>(4, $"{ipId} numaralı IP tanımı bulunamadı.");
    if (ip == null) d.ipler.Add(ip = new() { ipId = (++d.sonIpId).ToString(), yetkiId = yetkiId });
    ip.ipBaslangic = bas.Trim();
    ip.ipBitis = bit.Trim();
    ip.kayitTarihi = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
    Kaydet();
    return new() { servisYetkiIpList = d.ipler.Where(x => x.yetkiId == yetkiId).ToArray(), sonucMesaji = "IP tanımlandı." };
}

// A one-page PDF 1.4 with one Helvetica text line per argument (Turkish letters written as ASCII).
static byte[] Pdf(params string[] satirlar)
{
    var icerik = new StringBuilder("BT /F1 11 Tf 50 800 Td 16 TL\n");
    foreach (var s in satirlar)
        icerik.Append('(').Append(string.Concat(s.Select(c => "çğıöşüÇĞİÖŞÜ".IndexOf(c) is int k && k >= 0 ? "cgiosuCGIOSU"[k] : c < 128 ? c : '?'))
            .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
    icerik.Append("ET");
    string[] nesneler =
    {
        "<< /Type /Catalog /Pages 2 0 R >>",
        "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
        "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
        $"<< /Length {icerik.Length} >>\nstream\n{icerik}\nendstream",
    };
    var pdf = new StringBuilder("%PDF-1.4\n");
    var yer = new List<int>();
    for (int i = 0; i < nesneler.Length; i++) { yer.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{nesneler[i]}\nendobj\n"); }
    int xref = pdf.Length;
    pdf.Append($"xref\n0 {nesneler.Length + 1}\n0000000000 65535 f \n");
    foreach (var y in yer) pdf.Append($"{y:D10} 00000 n \n");
    pdf.Append($"trailer\n<< /Size {nesneler.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
    return Encoding.ASCII.GetBytes(pdf.ToString());
}

class Veri
{
    public string firmaId; public decimal birimUcret; public int odemeGun;
    public dbaParam[] yontemTurleri; public dbaFirmaKantarListesi[] kantarListesi; public dbaFirmaYetkiBelgesiListesi[] yetkiBelgesiListesi;
    public limanListesi[] limanListesi; public dbaServisYetkiByFirmaId[] servisYetkiList;
}

class Olcum { public long id; public DateTime zaman; public bool iptal; public string iptalEden; public int resimBayt; public dbaOlcumBilgileriInput g; }

class Durum { public long sonOlcumId; public long sonIpId; public List<Olcum> olcumler = new(); public List<dbaServisYetkiIpByYetkiId> ipler = new(); }
