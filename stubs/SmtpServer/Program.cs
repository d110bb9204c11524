// Stand-in for Yandex SMTP (the DBA PDF mail job, tools.EpostaYandex): SMTP on 127.0.0.1 that takes
// AUTH LOGIN/PLAIN without TLS for its one user and saves each accepted mail as NNNN.eml in its folder.
// Usage: SmtpStub <port> <folder> <user> <password>
using System.Buffers;
using System.Net;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;

// Runs an SMTP server on the loopback port that requires authentication, allowed without TLS, for
// the given user and password only; EmlStore writes each message with recipients to the next
// numbered .eml file.
if (args.Length < 4) { Console.Error.WriteLine("usage: SmtpStub <port> <folder> <user> <password>"); return 2; }
int port = int.Parse(args[0]);
string folder = Path.GetFullPath(args[1]), user = args[2], pass = args[3];
Directory.CreateDirectory(folder);
var options = new SmtpServerOptionsBuilder().ServerName("127.0.0.1")
    .Endpoint(b => b.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).AuthenticationRequired(true).AllowUnsecureAuthentication(true))
    .Build();
var sp = new ServiceProvider();
sp.Add(new DelegatingUserAuthenticator((u, p) =>
{
    bool ok = u == user && p == pass;
    Console.WriteLine($"AUTH {u}: {(ok ? "ok" : "refused")}");
    return ok;
}));
sp.Add(new EmlStore(folder));
Console.WriteLine($"SMTP stand-in on 127.0.0.1:{port}, mails in {folder}");
await new SmtpServer.SmtpServer(options, sp).StartAsync(CancellationToken.None);
return 0;

class EmlStore(string folder) : MessageStore
{
    int counter = Directory.GetFiles(folder, "*.eml").Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out int n) ? n : 0).DefaultIfEmpty().Max();
    readonly object gate = new();

    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction tx, ReadOnlySequence<byte> buffer, CancellationToken ct)
    {
        if (tx.To.Count == 0) return SmtpResponse.NoValidRecipientsGiven;
        string file;
        lock (gate) file = Path.Combine(folder, $"{++counter:D4}.eml");
        await File.WriteAllBytesAsync(file, buffer.ToArray(), ct);
        Console.WriteLine($"{Path.GetFileName(file)}: from {tx.From.User}@{tx.From.Host} to {string.Join(", ", tx.To.Select(t => t.User + "@" + t.Host))}, {buffer.Length} bytes");
        return new SmtpResponse(SmtpReplyCode.Ok, $"queued as {Path.GetFileNameWithoutExtension(file)}");
    }
}
