// Stand-in for SQL Server (the program's main database and the partner program's database).
// serve: a TDS server on 127.0.0.1 that System.Data.SqlClient (Mono) talks to; each database name is
//        one SQLite file DATA/<NAME>.db; a wrong user or password is refused.
// run:   runs a T-SQL script on a database file, as `sqlcmd -i` would (batches split on GO lines),
//        creating the file when missing; prints the rows of each SELECT.
//   dotnet SqlServer.dll serve --port 14330 --data DIR --user sa --password PW
//   dotnet SqlServer.dll run --data DIR --db KANTAR (--file script.sql | --sql "T-SQL")
using System.Globalization;
using System.Text.RegularExpressions;

static class Program
{
    static int Main(string[] args)
    {
        var o = new Dictionary<string, string>();
        for (int i = 1; i + 1 < args.Length; i += 2) o[args[i].TrimStart('-')] = args[i + 1];
        string Opt(string k, string d = null) => o.TryGetValue(k, out var v) ? v : d ?? throw new ArgumentException("missing --" + k);
        string mode = args.Length > 0 ? args[0] : "";
        if (mode == "serve")
        {
            Directory.CreateDirectory(Opt("data"));
            new TdsServer(Opt("data"), Opt("user", "sa"), Opt("password")).Serve(int.Parse(Opt("port", "14330")));
            return 0;
        }
        if (mode != "run") { Console.Error.WriteLine("usage: serve --port P --data DIR --user U --password PW | run --data DIR --db NAME (--file F | --sql TEXT)"); return 2; }
        Directory.CreateDirectory(Opt("data"));
        string text = o.ContainsKey("file") ? File.ReadAllText(Opt("file")) : Opt("sql");
        using var db = new Db(Db.FileOf(Opt("data"), Opt("db")));
        foreach (var batch in Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            if (batch.Trim() == "") continue;
            var res = new List<Result>();
            try { db.Batch(batch, new(StringComparer.OrdinalIgnoreCase), res); }
            catch (SqlError e) { Console.Error.WriteLine("Msg " + e.Number + ": " + e.Message); return 1; }
            foreach (var r in res.Where(r => r.Rows != null))
            {
                Console.WriteLine(string.Join("\t", r.Names));
                foreach (var row in r.Rows)
                    Console.WriteLine(string.Join("\t", row.Select(v => v is DateTime d ? d.ToString(Db.DateFmt) : v == null ? "NULL" : Convert.ToString(v, CultureInfo.InvariantCulture))));
            }
        }
        return 0;
    }
}
