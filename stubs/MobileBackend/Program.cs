// Stand-in for the mobile back end (wwflutter_url, wwFlutterMobil/wwFlutterMobilKg): HTTP on 127.0.0.1
// that takes a POSTed vwFlutter JSON of its own firm, saves it as NNNN.json in its folder and answers
// what it stored. Usage: MobileBackend <port> <folder> <firma_guidstr>
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

if (args.Length < 3) { Console.Error.WriteLine("usage: MobileBackend <port> <folder> <firma_guidstr>"); return 2; }
string folder = Path.GetFullPath(args[1]), firma = args[2];
Directory.CreateDirectory(folder);
int counter = Directory.GetFiles(folder, "*.json").Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out int n) ? n : 0).DefaultIfEmpty().Max();
object gate = new();

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{int.Parse(args[0])}");
var app = builder.Build();

app.MapPost("/{**path}", async (HttpRequest req) =>
{
    string body = await new StreamReader(req.Body).ReadToEndAsync();
    JsonElement root;
    try { root = JsonDocument.Parse(body).RootElement; }
    catch (JsonException e) { return Results.Json(new { hata = "JSON okunamadı: " + e.Message }, statusCode: 400); }
    if (root.ValueKind != JsonValueKind.Object) return Results.Json(new { hata = "vwFlutter nesnesi bekleniyor" }, statusCode: 400);
    string guid = Str(root, "firma_guidstr");
    if (guid != firma) return Results.Json(new { hata = $"firma_guidstr '{guid}' bu firmaya ait değil" }, statusCode: 403);
    string serial = Str(root, "serial_id");
    string file;
    lock (gate) file = Path.Combine(folder, $"{++counter:D4}.json");
    await File.WriteAllTextAsync(file, body);
    var reply = new
    {
        kayit = Path.GetFileName(file), firma_guidstr = guid, serial_id = serial,
        arac = Count(root, "_arac"), client = Count(root, "_client"), dosya = Count(root, "_dosya"), kod = Count(root, "_kod"),
        baslik_plk = root.TryGetProperty("_baslik", out var b) ? Str(b, "plk") : "",
        kg = root.TryGetProperty("_Kg", out var k) && k.ValueKind == JsonValueKind.Object && k.TryGetProperty("kg", out var kv) && kv.ValueKind == JsonValueKind.Number ? kv.GetDecimal() : 0m
    };
    Console.WriteLine($"{reply.kayit}: {req.Path} serial {serial}, arac {reply.arac}, client {reply.client}, dosya {reply.dosya}, kod {reply.kod}, kg {reply.kg}");
    return Results.Json(reply);
});
Console.WriteLine($"Mobile back end stand-in on 127.0.0.1:{args[0]}, firm {firma}, files in {folder}");
app.Run();
return 0;

static string Str(JsonElement e, string name) =>
    e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
static int Count(JsonElement e, string name) =>
    e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Array ? v.GetArrayLength() : 0;
