// Part of the SQL Server stand-in: the TDS 7.4 side (PRELOGIN without encryption, MARS over SMP,
// LOGIN7, SQL batches, RPC sp_executesql, transaction manager requests, result and error tokens).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

class TdsServer
{
    readonly string dir, user, password;
    public TdsServer(string dir, string user, string password) { this.dir = dir; this.user = user; this.password = password; }

    public void Serve(int port)
    {
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine("SQL stand-in listening on 127.0.0.1:" + port + ", data " + dir);
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() =>
            {
                try { new TdsConn(this, c.GetStream()).Loop(); }
                catch (Exception e) when (e is not (IOException or EndOfStreamException or ObjectDisposedException)) { Console.WriteLine("connection dropped: " + e); }
                catch { }
                finally { c.Close(); }
            }) { IsBackground = true }.Start();
        }
    }

    class TdsConn
    {
        class Sess { public ushort Id; public bool Smp; public uint SendSeq, RecvSeq; public MemoryStream Msg = new(); public byte Type, Status; public bool First = true; }
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly TdsServer srv;
        readonly Stream ns;
        readonly Dictionary<ushort, Sess> sessions = new();
        readonly Sess plain = new();
        Db db;
        string dbName = "";
        int packetSize = 4096;
        long txId;

        public TdsConn(TdsServer s, Stream n) { srv = s; ns = n; }

        byte[] ReadN(int n)
        {
            var b = new byte[n];
            for (int o = 0; o < n;) { int k = ns.Read(b, o, n - o); if (k <= 0) throw new EndOfStreamException(); o += k; }
            return b;
        }

        public void Loop()
        {
            try
            {
                while (true)
                {
                    var h = ReadN(1);
                    if (h[0] == 0x53)
                    {
                        var sh = ReadN(15);
                        byte flags = sh[0];
                        ushort sid = BitConverter.ToUInt16(sh, 1);
                        int len = BitConverter.ToInt32(sh, 3);
                        uint seq = BitConverter.ToUInt32(sh, 7);
                        var payload = ReadN(len - 16);
                        if ((flags & 0x01) != 0) sessions[sid] = new Sess { Id = sid, Smp = true };
                        if ((flags & 0x04) != 0) sessions.Remove(sid);
                        if ((flags & 0x08) != 0 && sessions.TryGetValue(sid, out var s))
                        {
                            s.RecvSeq = seq;
                            Frame(s, 0x02, null);
                            Feed(s, payload);
                        }
                    }
                    else
                    {
                        var rest = ReadN(7);
                        int len = (rest[1] << 8) | rest[2];
                        Feed(plain, h.Concat(rest).Concat(ReadN(len - 8)).ToArray());
                    }
                }
            }
            finally { db?.Dispose(); }
        }

        void Frame(Sess s, byte flags, byte[] data)
        {
            var f = new byte[16 + (data?.Length ?? 0)];
            f[0] = 0x53; f[1] = flags;
            BitConverter.GetBytes(s.Id).CopyTo(f, 2);
            BitConverter.GetBytes(f.Length).CopyTo(f, 4);
            BitConverter.GetBytes(flags == 0x08 ? ++s.SendSeq : s.SendSeq).CopyTo(f, 8);
            BitConverter.GetBytes(s.RecvSeq + 4).CopyTo(f, 12);
            data?.CopyTo(f, 16);
            ns.Write(f, 0, f.Length);
        }

        void Feed(Sess s, byte[] pkt)
        {
            if (s.First) { s.Type = pkt[0]; s.Status = pkt[1]; s.First = false; }
            s.Msg.Write(pkt, 8, pkt.Length - 8);
            if ((pkt[1] & 0x01) == 0) return;
            var body = s.Msg.ToArray();
            s.Msg = new MemoryStream(); s.First = true;
            var w = new W();
            // Reset-connection only rolls back an open transaction here, while SQL Server also
            // restores session settings and drops temporary tables.
            if ((s.Status & 0x08) != 0 && db != null)
            {
                if (db.InTx) db.Tx("ROLLBACK");
                w.B(0xE3).U16(3).B(18).B(0).B(0);
            }
            Handle(s.Type, body, w);
            Send(s, w.ToArray());
        }

        void Send(Sess s, byte[] msg)
        {
            int max = packetSize - 8, id = 1;
            for (int o = 0; o == 0 || o < msg.Length; o += max)
            {
                int n = Math.Min(max, msg.Length - o);
                var p = new byte[n + 8];
                p[0] = 0x04; p[1] = (byte)(o + n >= msg.Length ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = (byte)id++;
                Array.Copy(msg, o, p, 8, n);
                if (s.Smp) Frame(s, 0x08, p); else ns.Write(p, 0, p.Length);
            }
            ns.Flush();
        }

        void Handle(byte type, byte[] b, W w)
        {
            switch (type)
            {
                case 0x12: PreLogin(b, w); return;
                case 0x10: Login(b, w); return;
                // An attention is acknowledged at once because each request here runs to its end
                // before the next packet is read, whereas SQL Server would cancel the request that
                // is still running.
                case 0x06: w.Done(0xFD, 0x20, 0, 0); return;
            }
            if (db == null) { w.Error(18456, 14, "Login required."); w.Done(0xFD, 0x02, 0, 0); return; }
            var r = new R(b);
            r.P = (int)BitConverter.ToUInt32(b, 0); // ALL_HEADERS
            var res = new List<Result>();
            SqlError err = null;
            bool rpc = type == 0x03;
            try
            {
                if (type == 0x01) db.Batch(Encoding.Unicode.GetString(b, r.P, b.Length - r.P), new(StringComparer.OrdinalIgnoreCase), res);
                else if (type == 0x0E) Tm(r, w);
                else if (rpc) Rpc(r, res);
                else throw new SqlError(50000, "Unsupported TDS packet type " + type);
            }
            catch (SqlError e) { err = e; }
            catch (Exception e) { err = new SqlError(50000, e.Message); }
            foreach (var x in res)
            {
                byte tok = rpc ? (byte)0xFF : (byte)0xFD;
                if (x.Rows != null) w.Rows(x, Collation);
                w.Done(tok, (ushort)(0x01 | (x.Count >= 0 ? 0x10 : 0)), x.Cmd, Math.Max(0, x.Count));
            }
            if (err != null) { w.Error(err.Number, 16, err.Message); Console.WriteLine(dbName + ": error " + err.Number + ": " + err.Message); }
            // The return status is always 0 and no output parameter values follow, whereas SQL
            // Server returns the procedure's RETURN value and each OUTPUT parameter.
            if (rpc) w.B(0x79).I32(0);
            w.Done(rpc ? (byte)0xFE : (byte)0xFD, (ushort)(err != null ? 0x02 : 0), 0, 0);
        }

        void PreLogin(byte[] b, W w)
        {
            byte mars = 0;
            for (int i = 0; b[i] != 0xFF; i += 5)
                if (b[i] == 0x04) mars = b[(b[i + 1] << 8) | b[i + 2]];
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
            var opts = new (byte Tok, byte[] Data)[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new[] { mars }) };
            int off = opts.Length * 5 + 1;
            foreach (var o in opts) { w.B(o.Tok).B((byte)(off >> 8)).B((byte)off).B(0).B((byte)o.Data.Length); off += o.Data.Length; }
            w.B(0xFF);
            foreach (var o in opts) w.Bytes(o.Data);
        }

        void Login(byte[] b, W w)
        {
            string Str(int at, bool pwd = false)
            {
                int ib = BitConverter.ToUInt16(b, at), cch = BitConverter.ToUInt16(b, at + 2);
                var s = b.Skip(ib).Take(cch * 2).ToArray();
                if (pwd) for (int i = 0; i < s.Length; i++) { int x = s[i] ^ 0xA5; s[i] = (byte)(((x & 0x0F) << 4) | (x >> 4)); }
                return Encoding.Unicode.GetString(s);
            }
            bool integrated = (b[25] & 0x80) != 0;
            string u = Str(40), pw = Str(44, true), dbn = Str(68);
            packetSize = Math.Clamp((int)BitConverter.ToUInt32(b, 8), 512, 32767);
            // Only SQL logins: a Windows (SSPI) token cannot be checked here. Mono's SqlClient fails on the
            // client side anyway (Kerberos) before it sends an integrated login.
            if (integrated || u != srv.user || pw != srv.password)
            {
                w.Error(integrated ? 18452 : 18456, 14, integrated ? "Login failed. The login is from an untrusted domain and cannot be used with Integrated authentication." : "Login failed for user '" + u + "'.");
                w.Done(0xFD, 0x02, 0, 0);
                return;
            }
            string file = Db.FileOf(srv.dir, dbn);
            // An empty database name is refused here, while SQL Server would open the login's
            // default database instead.
            if (dbn == "" || !File.Exists(file))
            {
                w.Error(4060, 11, "Cannot open database \"" + dbn + "\" requested by the login. The login failed.");
                w.Done(0xFD, 0x02, 0, 0);
                return;
            }
            db = new Db(file);
            dbName = dbn;
            w.Env(1, W.BVar(dbName), W.BVar("master"));
            w.Env(7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
            w.Env(4, W.BVar(packetSize.ToString()), W.BVar("4096"));
            var ack = new W().B(1).Bytes(new byte[] { 0x74, 0, 0, 4 }).BVarS("Microsoft SQL Server").Bytes(new byte[] { 15, 0, 0x07, 0xD0 }).ToArray();
            w.B(0xAD).U16((ushort)ack.Length).Bytes(ack);
            w.Done(0xFD, 0, 0, 0);
        }

        void Tm(R r, W w)
        {
            ushort kind = r.U16();
            var id = BitConverter.GetBytes(kind == 5 ? ++txId : txId);
            var none = new byte[] { 0 };
            var full = new byte[] { 8 }.Concat(id).ToArray();
            switch (kind)
            {
                case 5: if (db.InTx) throw new SqlError(50000, "A transaction is already open."); db.Tx("BEGIN"); w.Env(8, full, none); break;
                case 7: case 8:
                    if (!db.InTx) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    db.Tx(kind == 7 ? "COMMIT" : "ROLLBACK"); w.Env((byte)(kind == 7 ? 9 : 10), none, full); break;
                default: throw new SqlError(50000, "Unsupported transaction request " + kind);
            }
        }

        void Rpc(R r, List<Result> res)
        {
            ushort nl = r.U16();
            // Only an RPC by name and the built-in id of sp_executesql are understood; other ids,
            // such as the one for sp_prepare, become '?' and fail as an unknown procedure, whereas
            // SQL Server serves them.
            string proc = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Str(nl);
            r.U16();
            var vals = new List<(string Name, object Val)>();
            while (r.P < r.B.Length)
            {
                string name = r.Str(r.U8()).TrimStart('@');
                r.U8();
                vals.Add((name, r.Value()));
            }
            var prm = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                // The parameter definition string in the second value is skipped, so each
                // parameter keeps the type the client sent rather than being converted to the type
                // declared there, as SQL Server would do.
                foreach (var v in vals.Skip(2)) prm[v.Name] = v.Val;
                db.Batch((string)vals[0].Val, prm, res);
                return;
            }
            // A stored procedure called by name (CommandType.StoredProcedure).
            for (int i = 0; i < vals.Count; i++) prm["a" + i] = vals[i].Val;
            db.Batch("EXEC " + proc + " " + string.Join(", ", vals.Select((v, i) => (v.Name == "" ? "" : "@" + v.Name + "=") + "@a" + i)), prm, res);
        }
    }

    /// <summary>Reads RPC parameter values, giving SQLite-ready values (long, double, string, byte[], null).</summary>
    class R
    {
        public byte[] B; public int P;
        public R(byte[] b) { B = b; }
        public byte U8() => B[P++];
        public ushort U16() { P += 2; return BitConverter.ToUInt16(B, P - 2); }
        public byte[] Take(int n) { var x = B.Skip(P).Take(n).ToArray(); P += n; return x; }
        public string Str(int chars) => Encoding.Unicode.GetString(Take(chars * 2));
        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Take(8));
            if (total == ulong.MaxValue) return null;
            var m = new MemoryStream();
            for (uint n; (n = BitConverter.ToUInt32(Take(4))) != 0;) m.Write(Take((int)n));
            return m.ToArray();
        }
        public object Value()
        {
            byte t = U8();
            switch (t)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                    {
                        U8();
                        int n = U8();
                        if (n == 0) return null;
                        var d = Take(n);
                        if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
                        if (t == 0x24) return new Guid(d).ToString();
                        if (t == 0x6F)
                        {
                            var dt = n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d)).AddMinutes(BitConverter.ToUInt16(d, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) * 10 / 3.0));
                            return dt.ToString(Db.DateFmt, CultureInfo.InvariantCulture);
                        }
                        long v = n == 1 ? d[0] : n == 2 ? BitConverter.ToInt16(d) : n == 4 ? BitConverter.ToInt32(d) : BitConverter.ToInt64(d);
                        return v;
                    }
                case 0x6A: case 0x6C:
                    {
                        U8(); U8(); int scale = U8();
                        int n = U8();
                        if (n == 0) return null;
                        bool pos = U8() == 1;
                        var mag = new BigInteger(Take(n - 1), isUnsigned: true);
                        // Decimal and numeric parameters become double here, so values with more
                        // than about 15 significant digits lose precision, whereas SQL Server
                        // keeps them exact.
                        return (double)((decimal)mag / (decimal)Math.Pow(10, scale)) * (pos ? 1 : -1);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        ushort max = U16();
                        bool text = t != 0xA5 && t != 0xAD;
                        if (text) Take(5);
                        byte[] d;
                        if (max == 0xFFFF) d = Plp();
                        else { ushort n = U16(); d = n == 0xFFFF ? null : Take(n); }
                        if (d == null) return null;
                        if (!text) return d;
                        // 8-bit varchar and char values are always read as Latin-1 here, while SQL
                        // Server decodes them with the code page of the collation the client sent.
                        return t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(d) : Encoding.Latin1.GetString(d);
                    }
                default: throw new SqlError(50000, "Unsupported parameter type 0x" + t.ToString("X2"));
            }
        }
    }

    /// <summary>Builds a TDS token stream.</summary>
    class W
    {
        readonly MemoryStream m = new();
        public byte[] ToArray() => m.ToArray();
        public W B(byte b) { m.WriteByte(b); return this; }
        public W Bytes(byte[] b) { m.Write(b); return this; }
        public W U16(ushort v) => Bytes(BitConverter.GetBytes(v));
        public W I32(int v) => Bytes(BitConverter.GetBytes(v));
        public W I64(long v) => Bytes(BitConverter.GetBytes(v));
        public static byte[] BVar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
        public W BVarS(string s) => Bytes(BVar(s));
        public W Env(byte type, byte[] nv, byte[] ov) => B(0xE3).U16((ushort)(1 + nv.Length + ov.Length)).B(type).Bytes(nv).Bytes(ov);
        public W Done(byte tok, ushort status, ushort cmd, long count) => B(tok).U16(status).U16(cmd).I64(count);
        public W Error(int number, byte cls, string msg)
        {
            var e = new W().I32(number).B(1).B(cls).U16((ushort)msg.Length).Bytes(Encoding.Unicode.GetBytes(msg)).BVarS("KANTARSQL").BVarS("").I32(1).ToArray();
            return B(0xAA).U16((ushort)e.Length).Bytes(e);
        }

        public void Rows(Result r, byte[] coll)
        {
            B(0x81).U16((ushort)r.Names.Length);
            for (int i = 0; i < r.Names.Length; i++)
            {
                // Every column is announced as nullable with user type 0, whereas SQL Server
                // reports each column's real nullability.
                I32(0).U16(1);
                string t = r.Types[i];
                switch (t.Split('(')[0])
                {
                    case "int": B(0x26).B(4); break;
                    case "bigint": B(0x26).B(8); break;
                    case "smallint": B(0x26).B(2); break;
                    case "tinyint": B(0x26).B(1); break;
                    case "bit": B(0x68).B(1); break;
                    case "float": B(0x6D).B(8); break;
                    case "datetime": B(0x6F).B(8); break;
                    case "decimal": B(0x6A).B(17).B(38).B(byte.Parse(t.Split(',')[1].TrimEnd(')'))); break;
                    case "varbinary": B(0xA5).U16(t.EndsWith("(max)") ? (ushort)0xFFFF : (ushort)8000); break;
                    default: B(0xE7).U16(t.EndsWith("(max)") ? (ushort)0xFFFF : (ushort)8000).Bytes(coll); break;
                }
                BVarS(r.Names[i].Length > 128 ? r.Names[i].Substring(0, 128) : r.Names[i]);
            }
            foreach (var row in r.Rows)
            {
                B(0xD1);
                for (int i = 0; i < row.Length; i++) Val(row[i], r.Types[i]);
            }
        }

        void Val(object v, string t)
        {
            string b = t.Split('(')[0];
            bool max = t.EndsWith("(max)");
            if (v == null)
            {
                if (b is "nvarchar" or "varbinary") { if (max) I64(-1); else U16(0xFFFF); } else B(0);
                return;
            }
            switch (b)
            {
                case "int": B(4).I32((int)(long)v); return;
                case "bigint": B(8).I64((long)v); return;
                case "smallint": B(2).U16((ushort)(short)(long)v); return;
                case "tinyint": B(1).B((byte)(long)v); return;
                case "bit": B(1).B((bool)v ? (byte)1 : (byte)0); return;
                case "float": B(8).Bytes(BitConverter.GetBytes((double)v)); return;
                case "datetime":
                    var dt = (DateTime)v;
                    var ticks = (uint)Math.Min(Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3), 25919999);
                    B(8).I32((dt.Date - new DateTime(1900, 1, 1)).Days).Bytes(BitConverter.GetBytes(ticks));
                    return;
                case "decimal":
                    var d = (decimal)v;
                    int scale = int.Parse(t.Split(',')[1].TrimEnd(')'));
                    var mag = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, scale)).ToByteArray();
                    B(17).B(d < 0 ? (byte)0 : (byte)1).Bytes(mag).Bytes(new byte[16 - mag.Length]);
                    return;
            }
            var data = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
            if (!max) { U16((ushort)data.Length).Bytes(data); return; }
            I64(data.Length);
            if (data.Length > 0) I32(data.Length).Bytes(data);
            I32(0);
        }
    }
}
