// Part of the SQL Server stand-in: runs the T-SQL that the program and sql/kantar.sql use on one
// SQLite file per database (translation of the T-SQL bits, IF/ELSE, BEGIN/END, EXEC of stored procedures).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

class SqlError : Exception
{
    public int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

/// <summary>One statement's outcome: a row set (Rows set) or a row count (Count -1 = none) with its TDS command code.</summary>
class Result
{
    public string[] Names, Types;
    public List<object[]> Rows;
    public long Count = -1;
    public ushort Cmd;
}

class Tok
{
    public char K; // w word, q [quoted], s 'string', n number, p @param, v @@var, o operator
    public string S;
    public int At;
    public bool Is(string w) => (K == 'w' || K == 'o') && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
    public override string ToString() => S;
}

class Stmt
{
    public List<Tok> T, Cond;
    public Stmt Then, Else;
    public List<Stmt> Body;
}

class Db : IDisposable
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public const string DateFmt = "yyyy-MM-dd HH:mm:ss.fff";
    const string NowSql = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "EXEC", "EXECUTE", "IF", "BEGIN", "END", "ELSE", "CREATE", "DROP", "ALTER", "SET", "PRINT", "RETURN", "COMMIT", "ROLLBACK" };
    readonly SqliteConnection C;
    public bool InTx;

    public static string FileOf(string dir, string db) => Path.Combine(dir, db.ToUpperInvariant() + ".db");

    public Db(string file)
    {
        C = new SqliteConnection("Data Source=" + file + ";Default Timeout=30");
        C.Open();
        C.CreateFunction("getdate", () => DateTime.Now.ToString(DateFmt, Inv));
        C.CreateFunction("getdate", (double d) => DateTime.Now.AddDays(d).ToString(DateFmt, Inv));
        // LEN here drops all trailing white space, tabs and line breaks included, whereas SQL
        // Server's LEN ignores only trailing spaces.
        C.CreateFunction("len", (string s) => s?.TrimEnd().Length);
        C.CreateFunction("tconvert", (object v, long style) => v == null ? null : ToText(v, style));
        Run("PRAGMA journal_mode=WAL; PRAGMA synchronous=NORMAL; PRAGMA busy_timeout=10000; CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)");
    }

    public void Dispose() { if (InTx) Tx("ROLLBACK"); C.Dispose(); }

    public void Tx(string what) { Run(what == "BEGIN" ? "BEGIN IMMEDIATE" : what); InTx = what == "BEGIN"; }

    static string ToText(object v, long style)
    {
        if (!DateTime.TryParse(v.ToString(), Inv, DateTimeStyles.None, out var d)) return v.ToString();
        // Styles other than 23, 104, 108 and 112 all give yyyy-MM-dd HH:mm:ss here, whereas SQL
        // Server formats each style its own way, 103 for instance as dd/mm/yyyy.
        return d.ToString(style switch { 23 => "yyyy-MM-dd", 104 => "dd.MM.yyyy", 108 => "HH:mm:ss", 112 => "yyyyMMdd", _ => "yyyy-MM-dd HH:mm:ss" }, Inv);
    }

    void Run(string sql) { using var c = C.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

    /// <summary>Runs one batch; each statement's result goes to res (also what ran before an error).</summary>
    public void Batch(string sql, Dictionary<string, object> prm, List<Result> res)
    {
        var t = Lex(sql);
        int i = 0;
        if (i < t.Count && (t[i].Is("CREATE") || t[i].Is("ALTER")))
        {
            int j = t[i + 1].Is("OR") ? i + 3 : i + 1;
            if (t[j].Is("PROC") || t[j].Is("PROCEDURE")) { CreateProc(sql, t, j + 1); res.Add(new Result()); return; }
        }
        while (i < t.Count)
        {
            if (t[i].Is(";")) { i++; continue; }
            // The first failing statement stops the whole batch here, whereas SQL Server goes on
            // after statement-level errors such as a duplicate key (2627), so its later statements
            // would still run.
            Exec(Parse(t, ref i), prm, res);
        }
    }

    // ---------- lexer and parser ----------

    static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0;
        char At(int k) => k < s.Length ? s[k] : '\0';
        bool Id(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
        while (i < s.Length)
        {
            char c = s[i];
            int st = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && At(i + 1) == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            string text; char kind;
            if (c == '\'' || ((c == 'N' || c == 'n') && At(i + 1) == '\''))
            {
                var sb = new StringBuilder();
                i = s.IndexOf('\'', i) + 1;
                while (true)
                {
                    if (i >= s.Length) throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                    if (s[i] == '\'') { if (At(i + 1) != '\'') { i++; break; } i++; }
                    sb.Append(s[i++]);
                }
                kind = 's'; text = sb.ToString();
            }
            else if (c == '[' || c == '"')
            {
                int e = s.IndexOf(c == '[' ? ']' : '"', i + 1);
                if (e < 0) throw new SqlError(105, "Unclosed quoted identifier.");
                kind = 'q'; text = s.Substring(i + 1, e - i - 1); i = e + 1;
            }
            else if (c == '@')
            {
                kind = At(i + 1) == '@' ? 'v' : 'p';
                i += kind == 'v' ? 2 : 1;
                while (i < s.Length && Id(s[i])) i++;
                text = s.Substring(st + (kind == 'v' ? 2 : 1), i - st - (kind == 'v' ? 2 : 1));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(i + 1))))
            {
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                kind = 'n'; text = s.Substring(st, i - st);
            }
            else if (Id(c)) { while (i < s.Length && Id(s[i])) i++; kind = 'w'; text = s.Substring(st, i - st); }
            else
            {
                i += (c == '<' && (At(i + 1) == '>' || At(i + 1) == '=')) || ((c == '>' || c == '!') && At(i + 1) == '=') ? 2 : 1;
                kind = 'o'; text = s.Substring(st, i - st);
            }
            r.Add(new Tok { K = kind, S = text, At = st });
        }
        return r;
    }

    static bool StartsHere(List<Tok> t, int i, List<Tok> cur)
    {
        var w = t[i];
        if (w.K != 'w' || !Starts.Contains(w.S)) return false;
        if (cur.Count == 0) return true;
        if (w.Is("SELECT") && cur[0].Is("INSERT") && !cur.Any(x => x.Is("VALUES") || x.Is("SELECT"))) return false;
        if (w.Is("SELECT") && (t[i - 1].Is("UNION") || t[i - 1].Is("ALL"))) return false;
        if (w.Is("SET") && cur[0].Is("UPDATE")) return false;
        return true;
    }

    static Stmt Parse(List<Tok> t, ref int p)
    {
        if (t[p].Is("IF"))
        {
            var cond = new List<Tok>();
            int d = 0;
            for (p++; p < t.Count && !(d == 0 && cond.Count > 0 && StartsHere(t, p, new List<Tok>())); p++)
            {
                d += t[p].Is("(") ? 1 : t[p].Is(")") ? -1 : 0;
                cond.Add(t[p]);
            }
            if (p >= t.Count) throw new SqlError(102, "Incorrect syntax near the end of the IF statement.");
            var s = new Stmt { Cond = cond, Then = Parse(t, ref p) };
            while (p < t.Count && t[p].Is(";")) p++;
            if (p < t.Count && t[p].Is("ELSE")) { p++; s.Else = Parse(t, ref p); }
            return s;
        }
        if (t[p].Is("BEGIN") && !(p + 1 < t.Count && (t[p + 1].Is("TRAN") || t[p + 1].Is("TRANSACTION"))))
        {
            var b = new Stmt { Body = new List<Stmt>() };
            for (p++; p < t.Count && !t[p].Is("END");)
                if (t[p].Is(";")) p++; else b.Body.Add(Parse(t, ref p));
            if (p >= t.Count) throw new SqlError(102, "Incorrect syntax: BEGIN without END.");
            p++;
            return b;
        }
        var cur = new List<Tok>();
        int depth = 0, cases = 0;
        for (; p < t.Count; p++)
        {
            var x = t[p];
            if (depth == 0 && cases == 0 && cur.Count > 0 && (x.Is(";") || StartsHere(t, p, cur))) break;
            depth += x.Is("(") ? 1 : x.Is(")") ? -1 : 0;
            cases += x.Is("CASE") ? 1 : x.Is("END") && cases > 0 ? -1 : 0;
            cur.Add(x);
        }
        if (p < t.Count && t[p].Is(";")) p++;
        return new Stmt { T = cur };
    }

    // ---------- execution ----------

    void Exec(Stmt s, Dictionary<string, object> prm, List<Result> res)
    {
        if (s.Body != null) { foreach (var b in s.Body) Exec(b, prm, res); return; }
        if (s.Cond != null)
        {
            var ok = Convert.ToInt64(Scalar(Lex("SELECT CASE WHEN").Concat(s.Cond).Concat(Lex("THEN 1 ELSE 0 END")).ToList(), prm));
            if (ok == 1) Exec(s.Then, prm, res); else if (s.Else != null) Exec(s.Else, prm, res);
            return;
        }
        var t = s.T;
        string w = t[0].S.ToUpperInvariant();
        if (t[0].K != 'w') throw new SqlError(102, "Incorrect syntax near '" + t[0].S + "'.");
        switch (w)
        {
            case "EXEC": case "EXECUTE": CallProc(t, prm, res); return;
            // RETURN, PRINT and SET are skipped here: a RETURN does not end the batch or procedure
            // as it does in SQL Server, PRINT sends no message, and SET options such as NOCOUNT
            // take no effect.
            case "SET": case "PRINT": case "RETURN": return;
            case "BEGIN": case "COMMIT": case "ROLLBACK":
                if (w != "BEGIN" && !InTx) throw new SqlError(3902, "The " + w + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                // A BEGIN while a transaction is open fails in SQLite's BEGIN IMMEDIATE here,
                // whereas SQL Server nests it, raises @@TRANCOUNT and commits only at the
                // outermost COMMIT.
                Tx(w == "BEGIN" ? "BEGIN" : w); res.Add(new Result()); return;
            case "CREATE" when t[1].Is("TABLE"): t = CreateTable(t); break;
            case "END": case "ELSE": throw new SqlError(156, "Incorrect syntax near the keyword '" + t[0].S + "'.");
        }
        using var cmd = C.CreateCommand();
        cmd.CommandText = Tr(t, prm, cmd);
        try
        {
            if (w == "SELECT") { res.Add(Read(cmd)); return; }
            int n = cmd.ExecuteNonQuery();
            res.Add(w switch
            {
                "INSERT" => new Result { Count = n, Cmd = 0xC3 },
                "UPDATE" => new Result { Count = n, Cmd = 0xC5 },
                "DELETE" => new Result { Count = n, Cmd = 0xC4 },
                _ => new Result()
            });
        }
        catch (SqliteException e) { throw Map(e); }
    }

    static SqlError Map(SqliteException e)
    {
        string m = Regex.Replace(e.Message, @"^SQLite Error \d+: '(.*)'\.?$", "$1", RegexOptions.Singleline);
        var x = Regex.Match(m, "^no such (table|column): (.*)$");
        if (x.Success) return new SqlError(x.Groups[1].Value == "table" ? 208 : 207, "Invalid " + (x.Groups[1].Value == "table" ? "object" : "column") + " name '" + x.Groups[2].Value + "'.");
        // Errors other than a missing table, a missing column, a syntax error or a UNIQUE
        // violation all get number 50000 here, whereas SQL Server gives each its own number, such
        // as 515 for a NULL in a NOT NULL column or 547 for a foreign key conflict.
        return new SqlError(m.Contains("syntax error") ? 102 : m.Contains("UNIQUE") ? 2627 : 50000, m);
    }

    object Scalar(List<Tok> t, Dictionary<string, object> prm)
    {
        using var cmd = C.CreateCommand();
        cmd.CommandText = Tr(t, prm, cmd);
        try { var v = cmd.ExecuteScalar(); return v is DBNull ? null : v; }
        catch (SqliteException e) { throw Map(e); }
    }

    // ---------- T-SQL -> SQLite ----------

    static string SqliteType(List<Tok> t)
    {
        string n = t.Count > 0 ? t[0].S.ToLowerInvariant() : "";
        if (n.Contains("int") || n == "bit") return "INTEGER";
        if (n is "decimal" or "numeric" or "money") return "NUMERIC";
        if (n is "float" or "real") return "REAL";
        if (n.Contains("binary") || n == "image") return "BLOB";
        return "TEXT";
    }

    static List<List<Tok>> Args(List<Tok> t, int open, out int close)
    {
        var args = new List<List<Tok>> { new() };
        int d = 0, i = open;
        for (; i < t.Count; i++)
        {
            if (t[i].Is("(") && d++ == 0) continue;
            if (t[i].Is(")") && --d == 0) break;
            if (t[i].Is(",") && d == 1) args.Add(new List<Tok>()); else args[^1].Add(t[i]);
        }
        if (i >= t.Count) throw new SqlError(102, "Incorrect syntax: missing ')'.");
        close = i;
        return args;
    }

    /// <summary>Translates the tokens of one statement to SQLite, binding the @parameters it uses from prm.</summary>
    string Tr(List<Tok> t, Dictionary<string, object> prm, SqliteCommand cmd)
    {
        var o = new StringBuilder();
        var lim = new Stack<string>();
        lim.Push(null);
        void Put(string s) { if (o.Length > 0 && s != "." && s != "," && s != ")" && o[^1] != '.' && o[^1] != '(') o.Append(' '); o.Append(s); }
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            Tok Nx(int k) => i + k < t.Count ? t[i + k] : new Tok { K = ' ', S = "" };
            if ((x.Is("dbo") || (x.K == 'q' && x.S.Equals("dbo", StringComparison.OrdinalIgnoreCase))) && Nx(1).Is(".")) { i++; continue; }
            switch (x.K)
            {
                case 's': Put("'" + x.S.Replace("'", "''") + "'"); continue;
                case 'q': Put("\"" + x.S.Replace("\"", "\"\"") + "\""); continue;
                case 'p':
                    string pn = "@" + x.S.ToLowerInvariant();
                    if (!cmd.Parameters.Contains(pn))
                    {
                        if (!prm.TryGetValue(x.S, out var v)) throw new SqlError(137, "Must declare the scalar variable \"@" + x.S + "\".");
                        cmd.Parameters.AddWithValue(pn, v ?? DBNull.Value);
                    }
                    Put(pn); continue;
                case 'v':
                    // @@ROWCOUNT becomes changes(), which counts only the rows changed by the
                    // latest INSERT, UPDATE or DELETE, while SQL Server's @@ROWCOUNT also counts
                    // the rows a SELECT returned; other @@ variables, such as @@TRANCOUNT, get
                    // error 137 here but exist in SQL Server.
                    if (x.S.Equals("IDENTITY", StringComparison.OrdinalIgnoreCase)) Put("last_insert_rowid()");
                    else if (x.S.Equals("ROWCOUNT", StringComparison.OrdinalIgnoreCase)) Put("changes()");
                    else throw new SqlError(137, "Must declare the scalar variable \"@@" + x.S + "\".");
                    continue;
            }
            if (x.Is("(")) { lim.Push(null); Put("("); continue; }
            if (x.Is(")")) { var l = lim.Pop(); if (l != null) Put("LIMIT " + l); Put(")"); continue; }
            if (x.Is("SELECT"))
            {
                Put("SELECT");
                if (Nx(1).Is("DISTINCT")) { Put("DISTINCT"); i++; }
                if (Nx(1).Is("TOP"))
                {
                    bool par = Nx(2).Is("(");
                    lim.Pop(); lim.Push(Nx(par ? 3 : 2).S);
                    i += par ? 4 : 2;
                }
                continue;
            }
            if ((x.Is("GETDATE") || x.Is("SCOPE_IDENTITY")) && Nx(1).Is("(") && Nx(2).Is(")"))
            {
                i += 2;
                if (x.Is("SCOPE_IDENTITY")) Put("last_insert_rowid()");
                else if ((Nx(1).Is("-") || Nx(1).Is("+")) && Nx(2).K == 'n') { Put("getdate(" + (Nx(1).S == "-" ? "-" : "") + Nx(2).S + ")"); i += 2; }
                else Put("getdate()");
                continue;
            }
            if ((x.Is("CAST") || x.Is("CONVERT")) && Nx(1).Is("("))
            {
                var a = Args(t, i + 1, out int close);
                if (x.Is("CAST"))
                {
                    int asAt = a[0].FindLastIndex(k => k.Is("AS"));
                    if (asAt < 0) throw new SqlError(102, "Incorrect syntax near 'CAST'.");
                    Put("CAST(" + Tr(a[0].GetRange(0, asAt), prm, cmd) + " AS " + SqliteType(a[0].GetRange(asAt + 1, a[0].Count - asAt - 1)) + ")");
                }
                else if (a.Count > 2) Put("tconvert(" + Tr(a[1], prm, cmd) + ", " + Tr(a[2], prm, cmd) + ")");
                else Put("CAST(" + Tr(a[1], prm, cmd) + " AS " + SqliteType(a[0]) + ")");
                i = close;
                continue;
            }
            // + becomes concatenation only when a string literal stands next to it, so two text
            // columns or parameters joined with + are added as numbers by SQLite, while SQL Server
            // concatenates them.
            if (x.Is("+") && (Nx(1).K == 's' || (i > 0 && t[i - 1].K == 's'))) { Put("||"); continue; }
            Put(x.Is("ISNULL") ? "ifnull" : x.Is("SUBSTRING") ? "substr" : x.S);
        }
        var last = lim.Pop();
        if (last != null) Put("LIMIT " + last);
        return o.ToString();
    }

    /// <summary>CREATE TABLE: IDENTITY columns become SQLite rowid keys, text columns compare without case, GETDATE() defaults work.</summary>
    List<Tok> CreateTable(List<Tok> t)
    {
        int open = t.FindIndex(k => k.Is("("));
        var cols = Args(t, open, out _);
        var sb = new StringBuilder("CREATE TABLE " + string.Join("", t.GetRange(2, open - 2).Where(k => !k.Is("dbo") && !(k.K == 'q' && k.S.Equals("dbo", StringComparison.OrdinalIgnoreCase))).Select(k => k.K == 'q' ? "\"" + k.S + "\"" : k.S)).TrimStart('.') + " (");
        foreach (var c in cols)
        {
            string name = c[0].K == 'q' ? "\"" + c[0].S + "\"" : c[0].S;
            // Any column that mentions IDENTITY becomes the table's rowid key, counting up from 1,
            // so the seed and increment in IDENTITY(seed, increment) are ignored here, unlike in
            // SQL Server.
            if (c.Any(k => k.Is("IDENTITY"))) { sb.Append(name + " INTEGER PRIMARY KEY AUTOINCREMENT, "); continue; }
            if (c[0].Is("PRIMARY") || c[0].Is("CONSTRAINT") || c[0].Is("UNIQUE")) { sb.Append(string.Join(" ", c.Select(k => k.K == 'q' ? "\"" + k.S + "\"" : k.S)).Replace("CLUSTERED", "") + ", "); continue; }
            string type = c[1].S;
            int i = 2;
            if (i < c.Count && c[i].Is("("))
            {
                int e = c.FindIndex(i, k => k.Is(")"));
                // Microsoft.Data.Sqlite reports declared types without "(...)": decimal(18,2) is kept as decimal_18_2.
                if (SqliteType(c.GetRange(1, 1)) == "NUMERIC") type += "_" + string.Join("_", c.GetRange(i + 1, e - i - 1).Where(k => k.K == 'n').Select(k => k.S));
                i = e + 1;
            }
            // SQLite's NOCASE folds only ASCII letters, so accented and other non-ASCII letters
            // still compare with case here, where SQL Server's case-insensitive collations ignore
            // case for them.
            sb.Append(name + " " + type + (SqliteType(c.GetRange(1, 1)) == "TEXT" && !type.StartsWith("date", StringComparison.OrdinalIgnoreCase) ? " COLLATE NOCASE" : ""));
            for (; i < c.Count; i++)
            {
                if (c[i].Is("GETDATE") && i + 2 < c.Count && c[i + 1].Is("(")) { sb.Append(" " + NowSql); i += 2; }
                else if (c[i].K == 's') sb.Append(" '" + c[i].S.Replace("'", "''") + "'");
                else if (!c[i].Is("CLUSTERED") && !c[i].Is("NONCLUSTERED")) sb.Append((c[i].Is("(") || c[i].Is(")") || sb[^1] == '(' ? "" : " ") + c[i].S);
            }
            sb.Append(", ");
        }
        return Lex(sb.ToString().TrimEnd(' ', ',') + ")");
    }

    Result Read(SqliteCommand cmd)
    {
        using var r = cmd.ExecuteReader();
        int n = r.FieldCount;
        var res = new Result { Names = new string[n], Types = new string[n], Rows = new List<object[]>(), Cmd = 0xC1 };
        var decl = new string[n];
        for (int i = 0; i < n; i++) res.Names[i] = r.GetName(i);
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
            {
                row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                if (decl[i] == null && row[i] != null) decl[i] = r.GetDataTypeName(i);
            }
            res.Rows.Add(row);
        }
        for (int i = 0; i < n; i++)
        {
            if (decl[i] == null) try { decl[i] = r.GetDataTypeName(i); } catch { decl[i] = "nvarchar"; }
            string ty = TdsType(decl[i], res.Rows.Select(row => row[i]).Where(v => v != null).ToList());
            res.Types[i] = ty;
            foreach (var row in res.Rows) row[i] = row[i] == null ? null : ToClr(row[i], ty);
        }
        res.Count = res.Rows.Count;
        return res;
    }

    /// <summary>The SQL Server type a column is sent as: from its declared type, else from its values.</summary>
    static string TdsType(string decl, List<object> vals)
    {
        string d = decl.ToLowerInvariant().Trim(), b = d.Split('_')[0];
        if (b is "integer" or "int" or "bigint")
            return vals.Any(v => v is double) ? "float" : vals.Any(v => v is string) ? "nvarchar" :
                b == "bigint" || vals.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue)) ? "bigint" : "int";
        if (b is "smallint" or "tinyint" or "bit" or "datetime") return b;
        if (b is "date" or "smalldatetime" or "datetime2") return "datetime";
        if (b is "float" or "double" or "real") return "float";
        if (b == "money") return "decimal(38,4)";
        if (b is "decimal" or "numeric") return "decimal(38," + (d.Count(ch => ch == '_') == 2 ? d.Split('_')[2] : "0") + ")";
        if (b.Contains("binary") || b is "image" or "blob")
            return vals.Any(v => v is byte[] a && a.Length > 8000) ? "varbinary(max)" : "varbinary";
        return vals.Any(v => Convert.ToString(v, Inv).Length > 4000) ? "nvarchar(max)" : "nvarchar";
    }

    static object ToClr(object v, string ty)
    {
        switch (ty.Split('(')[0])
        {
            case "int": case "bigint": case "smallint": case "tinyint": return Convert.ToInt64(v, Inv);
            case "bit": return v is string s ? s is "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(v, Inv) != 0;
            case "float": return Convert.ToDouble(v, Inv);
            case "decimal": return Math.Round(Convert.ToDecimal(v, Inv), int.Parse(ty.Split(',')[1].TrimEnd(')')));
            case "datetime": return DateTime.Parse(Convert.ToString(v, Inv), Inv);
            case "varbinary": return v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
            default: return v is double f ? f.ToString("R", Inv) : Convert.ToString(v, Inv);
        }
    }

    // ---------- stored procedures ----------

    void CreateProc(string sql, List<Tok> t, int i)
    {
        var name = new StringBuilder();
        for (; i < t.Count && (t[i].K is 'w' or 'q' || t[i].Is(".")) && !t[i].Is("AS") && !t[i].Is("("); i++) name.Append(t[i].S);
        string n = name.ToString();
        if (n.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) n = n.Substring(4);
        int asAt = t.FindIndex(i, k => k.Is("AS"));
        if (asAt < 0) throw new SqlError(102, "Incorrect syntax: CREATE PROCEDURE without AS.");
        string decl = asAt > i ? sql.Substring(t[i].At, t[asAt].At - t[i].At).Trim() : "";
        if (decl.StartsWith('(') && decl.EndsWith(')')) decl = decl[1..^1];
        using var cmd = C.CreateCommand();
        // INSERT OR REPLACE lets CREATE overwrite an existing procedure and lets ALTER create a
        // missing one, while SQL Server refuses both, CREATE with error 2714 and ALTER with error
        // 208.
        cmd.CommandText = "INSERT OR REPLACE INTO __procs(name, params, body) VALUES (@n, @p, @b)";
        cmd.Parameters.AddWithValue("@n", n);
        cmd.Parameters.AddWithValue("@p", decl);
        cmd.Parameters.AddWithValue("@b", sql.Substring(t[asAt].At + 2));
        cmd.ExecuteNonQuery();
    }

    void CallProc(List<Tok> t, Dictionary<string, object> prm, List<Result> res)
    {
        int i = 1;
        if ((t[i].Is("dbo") || t[i].S.Equals("dbo", StringComparison.OrdinalIgnoreCase)) && t[i + 1].Is(".")) i += 2;
        string name = t[i++].S;
        string decl, body;
        using (var cmd = C.CreateCommand())
        {
            cmd.CommandText = "SELECT params, body FROM __procs WHERE name = @n";
            cmd.Parameters.AddWithValue("@n", name);
            using var r = cmd.ExecuteReader();
            if (!r.Read()) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            decl = r.GetString(0); body = r.GetString(1);
        }
        // Declared parameters: @NAME type [= default]
        var pars = new List<(string Name, string Type, List<Tok> Def)>();
        foreach (var d in Args(Lex("(" + decl + ")"), 0, out _).Where(a => a.Count > 0))
        {
            int eq = d.FindIndex(k => k.Is("="));
            pars.Add((d[0].S, d.Count > 1 ? d[1].S.ToLowerInvariant() : "", eq < 0 ? null : d.GetRange(eq + 1, d.Count - eq - 1).Where(k => !k.Is("OUTPUT") && !k.Is("OUT")).ToList()));
        }
        var vals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        var given = i < t.Count ? Args(Lex("(" + string.Join(" ", t.Skip(i).Select(Quote)) + ")"), 0, out _) : new List<List<Tok>>();
        for (int k = 0; k < given.Count; k++)
        {
            var a = given[k];
            if (a.Count == 0) continue;
            string pn;
            if (a.Count > 2 && a[0].K == 'p' && a[1].Is("=")) { pn = a[0].S; a = a.GetRange(2, a.Count - 2); }
            else if (k < pars.Count) pn = pars[k].Name;
            else throw new SqlError(8144, "Procedure or function " + name + " has too many arguments specified.");
            if (!pars.Any(p => p.Name.Equals(pn, StringComparison.OrdinalIgnoreCase)))
                throw new SqlError(8145, "@" + pn + " is not a parameter for procedure " + name + ".");
            vals[pn] = Scalar(Lex("SELECT").Concat(a).ToList(), prm);
        }
        foreach (var p in pars)
        {
            if (!vals.TryGetValue(p.Name, out var v))
            {
                if (p.Def == null) throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '@" + p.Name + "', which was not supplied.");
                v = Scalar(Lex("SELECT").Concat(p.Def).ToList(), prm);
            }
            if (v is string s && p.Type.StartsWith("date") && DateTime.TryParse(s, Inv, DateTimeStyles.None, out var dt)) v = dt.ToString(DateFmt, Inv);
            vals[p.Name] = v;
        }
        Batch(body, vals, res);
    }

    static string Quote(Tok k) => k.K switch
    {
        's' => "'" + k.S.Replace("'", "''") + "'", 'q' => "[" + k.S + "]", 'p' => "@" + k.S, 'v' => "@@" + k.S, _ => k.S
    };
}
