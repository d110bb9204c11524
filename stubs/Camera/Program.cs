// Stand-in for the IP cameras (dba_ipkamera1/2, ResimDownload): HTTP on 127.0.0.1 that, with its Basic
// login, answers a JPEG it draws with the camera number (first digits in the URL) and the current time.
// Usage: Camera <port> <user> <password>
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using SkiaSharp;

if (args.Length < 3) { Console.Error.WriteLine("usage: Camera <port> <user> <password>"); return 2; }
string login = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2]));
int frames = 0;

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{int.Parse(args[0])}");
var app = builder.Build();

app.MapGet("/{**path}", (HttpRequest req, HttpResponse res) =>
{
    if (req.Headers.Authorization.ToString() != login)
    {
        res.Headers.WWWAuthenticate = "Basic realm=\"IPCamera\"";
        Console.WriteLine($"{req.Path}{req.QueryString}: 401");
        return Results.Text("yetkisiz", statusCode: 401);
    }
    var m = Regex.Match(req.Path + req.QueryString.ToString(), @"\d+");
    if (!m.Success) return Results.Text("URL'de kamera numarası yok", statusCode: 404);
    int frame = Interlocked.Increment(ref frames);
    byte[] jpeg = Draw(m.Value, DateTime.Now, frame);
    Console.WriteLine($"{req.Path}{req.QueryString}: kamera {m.Value}, kare {frame}, {jpeg.Length} bytes");
    return Results.Bytes(jpeg, "image/jpeg");
});
Console.WriteLine($"Camera stand-in on 127.0.0.1:{args[0]}");
app.Run();
return 0;

static byte[] Draw(string camera, DateTime now, int frame)
{
    using var bmp = new SKBitmap(640, 480);
    using var canvas = new SKCanvas(bmp);
    canvas.Clear(new SKColor(60, 70, 80));
    using var paint = new SKPaint { Color = SKColors.White, IsAntialias = true };
    using var big = new SKFont(SKTypeface.Default, 56);
    using var small = new SKFont(SKTypeface.Default, 32);
    canvas.DrawText("KAMERA " + camera, 40, 120, SKTextAlign.Left, big, paint);
    canvas.DrawText(now.ToString("dd.MM.yyyy HH:mm:ss"), 40, 220, SKTextAlign.Left, small, paint);
    canvas.DrawText("kare " + frame, 40, 280, SKTextAlign.Left, small, paint);
    paint.Style = SKPaintStyle.Stroke; paint.StrokeWidth = 6;
    canvas.DrawRect(10, 10, 620, 460, paint);
    using var image = SKImage.FromBitmap(bmp);
    using var data = image.Encode(SKEncodedImageFormat.Jpeg, 85);
    return data.ToArray();
}
