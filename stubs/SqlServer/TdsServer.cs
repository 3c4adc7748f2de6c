// Stand-in for Microsoft SQL Server as System.Data.SqlClient 4.8.6 sees it (SmartQC's IDC "ConnStr" and
// RMS/Remisol "RMConnStr" databases): a TDS 7.4 listener on 127.0.0.1 that answers prelogin (encryption not
// supported), login, SQL batches and the sp_executesql RPC with result sets, row counts and errors. Statements
// are translated by TSql and run on one in-memory SQLite database: IDC tables in "main", RMS tables in the
// attached schema "beckman", both created from schema/idc.sql and schema/rms.sql beside this assembly.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStub
{
    public class TdsServer : IDisposable
    {
        const int I = 1, L = 2, B = 3, F = 4, D = 5, X = 6, S = 7; // int, bigint, bit, float, datetime, varbinary, nvarchar
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        readonly object gate = new object();
        readonly SQLiteConnection db;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;

        public int Port { get; private set; }

        public string ConnectionString
        {
            get { return "Data Source=127.0.0.1," + Port + ";Initial Catalog=IDC;User ID=sa;Password=stub;Encrypt=False;Connect Timeout=5"; }
        }

        public TdsServer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Every client shares this one SQLite connection, and gate runs one request at a time.
            // SQL Server gives each login its own session, transactions and locks and keeps its
            // data on disk, while this data lasts only as long as the process does.
            db = new SQLiteConnection("Data Source=:memory:");
            db.Open();
            Execute("ATTACH DATABASE ':memory:' AS beckman");
            string dir = Path.Combine(Path.GetDirectoryName(typeof(TdsServer).Assembly.Location), "schema");
            Execute(File.ReadAllText(Path.Combine(dir, "idc.sql")));
            Execute(File.ReadAllText(Path.Combine(dir, "rms.sql")));
        }

        /// <summary>Listens on 127.0.0.1:port (0 = a free port, see Port).</summary>
        public void Start(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Runs SQLite SQL directly (seeding, inspection).</summary>
        public void Execute(string sqliteSql)
        {
            lock (gate) using (var c = new SQLiteCommand(sqliteSql, db)) c.ExecuteNonQuery();
        }

        public DataTable Query(string sqliteSql)
        {
            lock (gate)
                using (var c = new SQLiteCommand(sqliteSql, db))
                using (var r = c.ExecuteReader())
                {
                    var t = new DataTable();
                    t.Load(r);
                    return t;
                }
        }

        public void Dispose()
        {
            if (listener != null) listener.Stop();
            lock (clients) foreach (var c in clients.ToList()) c.Close();
            lock (gate) db.Dispose();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); } catch { return; }
                lock (clients) clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient c)
        {
            try
            {
                var s = c.GetStream();
                byte type;
                byte[] m;
                while ((m = Read(s, out type)) != null)
                {
                    var w = new BinaryWriter(new MemoryStream());
                    switch (type)
                    {
                        case 0x12: Prelogin(w); break;
                        case 0x10: Login(m, w); break;
                        case 0x01: int h = BitConverter.ToInt32(m, 0); Run(Encoding.Unicode.GetString(m, h, m.Length - h), null, w, false); break;
                        case 0x03: Rpc(m, w); break;
                        // Attention is only acknowledged here, because each request is answered in
                        // full before the next is read. SQL Server cancels the batch that is
                        // running.
                        case 0x06: Done(w, 0xFD, 0x20, 0, 0); break; // attention acknowledged
                        default: Error(w, 50000, "Unsupported TDS request type " + type); Done(w, 0xFD, 2, 0, 0); break;
                    }
                    Send(s, ((MemoryStream)w.BaseStream).ToArray());
                }
            }
            catch (Exception) { }
            finally { lock (clients) clients.Remove(c); c.Close(); }
        }

        // one TDS message: packets up to the one with the EOM status bit
        static byte[] Read(Stream s, out byte type)
        {
            var all = new MemoryStream();
            var h = new byte[8];
            type = 0;
            while (true)
            {
                if (!Fill(s, h)) return null;
                type = h[0];
                var b = new byte[((h[2] << 8) | h[3]) - 8];
                if (!Fill(s, b)) return null;
                all.Write(b, 0, b.Length);
                if ((h[1] & 1) != 0) return all.ToArray();
            }
        }

        static bool Fill(Stream s, byte[] b)
        {
            for (int o = 0, k; o < b.Length; o += k)
                if ((k = s.Read(b, o, b.Length - o)) <= 0) return false;
            return true;
        }

        static void Send(Stream s, byte[] data)
        {
            int o = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(4096 - 8, data.Length - o);
                var p = new byte[n + 8];
                p[0] = 4;
                p[1] = (byte)(o + n >= data.Length ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8);
                p[3] = (byte)(n + 8);
                p[6] = id++;
                Buffer.BlockCopy(data, o, p, 8, n);
                s.Write(p, 0, p.Length);
                o += n;
            } while (o < data.Length);
        }

        static void Prelogin(BinaryWriter w)
        {
            // VERSION 15.0.2000, ENCRYPTION = NOT_SUP, INSTOPT ok, THREADID, MARS off
            byte[][] opts = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int off = opts.Length * 5 + 1;
            for (int i = 0; i < opts.Length; i++)
            {
                w.Write(new[] { (byte)i, (byte)(off >> 8), (byte)off, (byte)0, (byte)opts[i].Length });
                off += opts[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in opts) w.Write(o);
        }

        /// <summary>
        /// No user name or password is checked here, and any database name is accepted and echoed
        /// in the ENVCHANGE. SQL Server rejects a failed login with error 18456 and a database it
        /// cannot open with error 4060.
        /// </summary>
        static void Login(byte[] m, BinaryWriter w)
        {
            string dbName = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
            var ack = Body();
            ack.Write((byte)1);
            ack.Write(new byte[] { 0x74, 0, 0, 4 }); // TDS 7.4
            ack.Write(BVar("Microsoft SQL Server"));
            ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            Token(w, 0xAD, ack);
            Env(w, 1, BVar(dbName == "" ? "master" : dbName), BVar("master"));
            Env(w, 7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
            Env(w, 4, BVar("4096"), BVar("4096"));
            Done(w, 0xFD, 0, 0, 0);
        }

        void Rpc(byte[] m, BinaryWriter w)
        {
            int p = BitConverter.ToInt32(m, 0);
            int nl = BitConverter.ToUInt16(m, p);
            p += 2;
            string proc = "sp_executesql";
            if (nl == 0xFFFF) { int id = BitConverter.ToUInt16(m, p); p += 2; if (id != 10) proc = "proc id " + id; }
            else { proc = Encoding.Unicode.GetString(m, p, nl * 2); p += nl * 2; }
            p += 2; // option flags
            var ps = new List<KeyValuePair<string, object>>();
            try
            {
                while (p < m.Length)
                {
                    int n = m[p++];
                    string name = Encoding.Unicode.GetString(m, p, n * 2).ToLowerInvariant();
                    p += n * 2 + 1; // name, status flags
                    ps.Add(new KeyValuePair<string, object>(name, Value(m, ref p)));
                }
                // Only sp_executesql runs here, and any other procedure, by name or by id, gets
                // error 2812 as if it did not exist, while SQL Server would execute it.
                if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0)
                    throw new InvalidOperationException("Could not find stored procedure '" + proc + "'.");
            }
            catch (Exception e)
            {
                Error(w, 2812, e.Message);
                Done(w, 0xFE, 2, 0, 0);
                return;
            }
            // The first two parameters are the statement text and its declaration list, and the
            // rest bind by name. OUTPUT parameters are never sent back, unlike SQL Server, which
            // returns them in RETURNVALUE tokens.
            Run((string)ps[0].Value, ps.Skip(2).ToList(), w, true);
        }

        // one RPC parameter value (TYPE_INFO + data) as a CLR value, null for NULL
        static object Value(byte[] m, ref int p)
        {
            byte t = m[p++];
            int len, scale = 0;
            switch (t)
            {
                case 0x30: case 0x32: len = 1; break; // tinyint, bit
                case 0x34: len = 2; break;
                case 0x38: case 0x3B: case 0x7A: len = 4; break;
                case 0x7F: case 0x3E: case 0x3D: case 0x3C: len = 8; break;
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24: p++; len = m[p++]; break; // INTN BITN FLTN DATETIMN MONEYN GUID
                case 0x6A: case 0x6C: scale = m[p + 2]; p += 3; len = m[p++]; break; // DECIMALN NUMERICN
                case 0x2A: scale = m[p++]; len = m[p++]; break; // DATETIME2N
                case 0x28: len = m[p++]; break; // DATEN
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = BitConverter.ToUInt16(m, p);
                        p += t == 0xA5 || t == 0xAD ? 2 : 7;
                        byte[] b;
                        if (max == 0xFFFF) b = Plp(m, ref p);
                        else { int n = BitConverter.ToUInt16(m, p); p += 2; b = n == 0xFFFF ? null : m.Skip(p).Take(n).ToArray(); if (b != null) p += n; }
                        return Text(t, b);
                    }
                case 0x63: case 0x23: case 0x22: // NTEXT TEXT IMAGE
                    {
                        p += t == 0x22 ? 4 : 9;
                        int n = BitConverter.ToInt32(m, p);
                        p += 4;
                        if (n < 0) return null;
                        p += n;
                        return Text(t == 0x63 ? (byte)0xE7 : t == 0x23 ? (byte)0xA7 : (byte)0xA5, m.Skip(p - n).Take(n).ToArray());
                    }
                default: throw new NotSupportedException("Parameter type 0x" + t.ToString("X2") + " is not supported by the stand-in.");
            }
            if (len == 0) return null;
            int a = p;
            p += len;
            switch (t)
            {
                case 0x32: case 0x68: return m[a] != 0;
                case 0x3B: case 0x3E: case 0x6D: return len == 4 ? BitConverter.ToSingle(m, a) : BitConverter.ToDouble(m, a);
                case 0x3C: case 0x7A: case 0x6E:
                    return (len == 4 ? BitConverter.ToInt32(m, a) : ((long)BitConverter.ToInt32(m, a) << 32) | BitConverter.ToUInt32(m, a + 4)) / 10000.0;
                case 0x3D: case 0x6F:
                    return len == 4 ? Epoch.AddDays(BitConverter.ToUInt16(m, a)).AddMinutes(BitConverter.ToUInt16(m, a + 2))
                        : Epoch.AddDays(BitConverter.ToInt32(m, a)).AddTicks(BitConverter.ToUInt32(m, a + 4) * TimeSpan.TicksPerSecond / 300);
                case 0x24: return new Guid(m.Skip(a).Take(16).ToArray()).ToString();
                case 0x6A: case 0x6C:
                    {
                        var mag = new byte[16];
                        Buffer.BlockCopy(m, a + 1, mag, 0, len - 1);
                        var d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), m[a] == 0, (byte)scale);
                        return (double)d;
                    }
                case 0x28: case 0x2A:
                    {
                        int dl = a + len - 3;
                        var day = new DateTime(1, 1, 1).AddDays(m[dl] | (m[dl + 1] << 8) | (m[dl + 2] << 16));
                        long units = 0;
                        for (int i = dl - 1; i >= a; i--) units = (units << 8) | m[i];
                        return t == 0x28 ? day : day.AddTicks(units * (long)Math.Pow(10, 7 - scale));
                    }
                default: // INTN / fixed ints
                    return len == 1 ? (long)m[a] : len == 2 ? BitConverter.ToInt16(m, a) : len == 4 ? BitConverter.ToInt32(m, a) : BitConverter.ToInt64(m, a);
            }
        }

        static object Text(byte t, byte[] b)
        {
            if (b == null) return null;
            if (t == 0xA5 || t == 0xAD) return b;
            return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
        }

        static byte[] Plp(byte[] m, ref int p)
        {
            ulong total = BitConverter.ToUInt64(m, p);
            p += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = BitConverter.ToInt32(m, p)) != 0; p += n) { p += 4; ms.Write(m, p, n); }
            p += 4;
            return ms.ToArray();
        }

        // runs a T-SQL batch; RPC (sp_executesql) answers DONEINPROC per statement + RETURNSTATUS + DONEPROC
        void Run(string sql, List<KeyValuePair<string, object>> ps, BinaryWriter w, bool rpc)
        {
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            long last = -1;
            lock (gate)
            {
                try
                {
                    var st = TSql.Split(TSql.Tokenize(sql));
                    for (int i = 0; i < st.Count; i++)
                    {
                        string h = st[i][0].U;
                        // SET NOCOUNT and every other SET, including SET @variable = ..., is
                        // dropped here, while SQL Server applies them. Each DONE therefore still
                        // carries a row count here even under NOCOUNT ON.
                        if (h == "BEGIN" || h == "END" || h == "SET") continue; // SET NOCOUNT/options: ignored
                        if (h == "ELSE") { i = Skip(st, i + 1); continue; }
                        if (h == "IF")
                        {
                            using (var c = Cmd("SELECT CASE WHEN " + TSql.Emit(st[i], 1, st[i].Count) + " THEN 1 ELSE 0 END", ps))
                                if (Convert.ToInt64(c.ExecuteScalar()) == 1) continue;
                            i = Skip(st, i + 1);
                            if (i + 1 < st.Count && st[i + 1][0].U == "ELSE") i++;
                            continue;
                        }
                        last = Exec(TSql.Statement(st[i]), ps, w, done);
                    }
                }
                catch (Exception e)
                {
                    string msg = e is SQLiteException ? e.Message.Split('\n').Last().Trim() : e.Message;
                    Error(w, msg.Contains("no such table") ? 208 : msg.Contains("no such column") ? 207 : msg.Contains("syntax error") || msg.Contains("incomplete input") ? 102
                        : msg.Contains("Insufficient parameters") ? 137 : msg.Contains("UNIQUE") ? 2627 : msg.Contains("NOT NULL") ? 515 : 50000, msg);
                    Done(w, rpc ? (byte)0xFE : (byte)0xFD, 2, 0, 0);
                    return;
                }
            }
            if (rpc)
            {
                w.Write((byte)0x79);
                // The return status is always 0 here, while SQL Server returns the procedure's own
                // value.
                w.Write(0);
                Done(w, 0xFE, 0, 0, 0);
            }
            else if (last < 0) Done(w, 0xFD, 0, 0, 0);
            else ((MemoryStream)w.BaseStream).GetBuffer()[last] &= 0xFE; // the last DONE has no DONE_MORE
        }

        // index of the last statement belonging to the one at j (BEGIN..END block, IF with its branches)
        static int Skip(List<List<Tok>> st, int j)
        {
            if (j >= st.Count) return st.Count - 1;
            string h = st[j][0].U;
            if (h == "BEGIN")
            {
                for (int d = 0; j < st.Count; j++)
                {
                    h = st[j][0].U;
                    if (h == "BEGIN") d++;
                    else if (h == "END" && --d == 0) return j;
                }
                return st.Count - 1;
            }
            if (h == "IF")
            {
                j = Skip(st, j + 1);
                if (j + 1 < st.Count && st[j + 1][0].U == "ELSE") j = Skip(st, j + 2);
            }
            return j;
        }

        SQLiteCommand Cmd(string sql, List<KeyValuePair<string, object>> ps)
        {
            var c = new SQLiteCommand(sql, db);
            if (ps != null)
                foreach (var p in ps)
                {
                    object v = p.Value;
                    if (v is DateTime) v = ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
                    else if (v is bool) v = (bool)v ? 1L : 0L;
                    c.Parameters.AddWithValue(p.Key, v ?? DBNull.Value);
                }
            return c;
        }

        // one statement; returns the stream position of its DONE status
        long Exec(string sql, List<KeyValuePair<string, object>> ps, BinaryWriter w, byte done)
        {
            using (var c = Cmd(sql, ps))
            using (var r = c.ExecuteReader())
            {
                int n = r.FieldCount;
                if (n == 0)
                {
                    r.Close();
                    return Done(w, done, 0x11, 0xC5, Math.Max(0, r.RecordsAffected));
                }
                var rows = new List<object[]>();
                while (r.Read())
                {
                    var v = new object[n];
                    for (int i = 0; i < n; i++) v[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    rows.Add(v);
                }
                var kinds = Enumerable.Range(0, n).Select(i => Kind(r.GetDataTypeName(i), rows, i)).ToArray();
                w.Write((byte)0x81);
                w.Write((ushort)n);
                for (int i = 0; i < n; i++)
                {
                    w.Write(0);
                    w.Write((ushort)1); // nullable
                    int k = kinds[i];
                    // Every column is described as nullable, strings as nvarchar(max), binary as
                    // varbinary(max), decimals as float and all dates and times as datetime,
                    // whatever the declared type. SQL Server sends each column's real type, length
                    // and nullability.
                    if (k == S) { w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); }
                    else if (k == X) { w.Write((byte)0xA5); w.Write((ushort)0xFFFF); }
                    else { w.Write(k == B ? (byte)0x68 : k == F ? (byte)0x6D : k == D ? (byte)0x6F : (byte)0x26); w.Write((byte)(k == I ? 4 : k == B ? 1 : 8)); }
                    w.Write(BVar(r.GetName(i)));
                }
                foreach (var row in rows)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < n; i++) WriteValue(w, kinds[i], Conv(row[i], kinds[i]));
                }
                return Done(w, done, 0x11, 0xC1, rows.Count);
            }
        }

        // TDS column type from the declared SQLite type, or from the values of an expression column
        static int Kind(string decl, List<object[]> rows, int col)
        {
            string d = (decl ?? "").ToUpperInvariant();
            if (d.Contains("BIGINT")) return L;
            if (d.Contains("INT")) return I;
            if (d == "BIT" || d.Contains("BOOL")) return B;
            if (d.Contains("DATE") || d.Contains("TIME")) return D;
            if (d.Contains("BIN") || d.Contains("IMAGE") || d.Contains("BLOB")) return X;
            if (d.Contains("FLOAT") || d.Contains("REAL") || d.Contains("DOUB") || d.Contains("DEC") || d.Contains("NUMERIC") || d.Contains("MONEY")) return F;
            if (d != "") return S;
            int k = 0;
            foreach (var r in rows)
            {
                object v = r[col];
                if (v == null) continue;
                int t = v is long ? ((long)v >= int.MinValue && (long)v <= int.MaxValue ? I : L) : v is double ? F : v is byte[] ? X : S;
                bool num = (k == I || k == L || k == F) && (t == I || t == L || t == F);
                k = k == 0 || k == t ? t : num ? (k == F || t == F ? F : L) : S;
            }
            return k == 0 ? I : k;
        }

        static object Conv(object v, int k)
        {
            if (v == null) return null;
            switch (k)
            {
                case I: return Convert.ToInt32(v, Inv);
                case L: return Convert.ToInt64(v, Inv);
                case B: return v is string ? (string)v == "1" || ((string)v).Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v, Inv);
                case F: return Convert.ToDouble(v, Inv);
                case D: return v is DateTime ? v : DateTime.Parse(Convert.ToString(v, Inv), Inv);
                case X: return v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
                default:
                    return v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) : v is byte[] ? Encoding.UTF8.GetString((byte[])v)
                        : v is bool ? ((bool)v ? "1" : "0") : Convert.ToString(v, Inv);
            }
        }

        static void WriteValue(BinaryWriter w, int k, object v)
        {
            if (k == S || k == X)
            {
                if (v == null) { w.Write(ulong.MaxValue); return; }
                var b = k == S ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                w.Write((ulong)b.Length);
                if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                w.Write(0);
                return;
            }
            if (v == null) { w.Write((byte)0); return; }
            switch (k)
            {
                case I: w.Write((byte)4); w.Write((int)v); break;
                case L: w.Write((byte)8); w.Write((long)v); break;
                case B: w.Write((byte)1); w.Write((bool)v ? (byte)1 : (byte)0); break;
                case F: w.Write((byte)8); w.Write((double)v); break;
                default:
                    var dt = (DateTime)v;
                    int days = (dt.Date - Epoch).Days;
                    long t = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (t >= 25920000) { days++; t -= 25920000; }
                    w.Write((byte)8); w.Write(days); w.Write((uint)t);
                    break;
            }
        }

        static long Done(BinaryWriter w, byte token, int status, int cmd, long count)
        {
            w.Write(token);
            long at = w.BaseStream.Position;
            w.Write((ushort)status);
            w.Write((ushort)cmd);
            w.Write(count);
            return at;
        }

        static void Error(BinaryWriter w, int number, string msg)
        {
            var b = Body();
            b.Write(number);
            b.Write((byte)1); // state
            b.Write((byte)16); // class
            b.Write((ushort)msg.Length);
            b.Write(Encoding.Unicode.GetBytes(msg));
            b.Write(BVar("SqlServerStub"));
            b.Write(BVar(""));
            b.Write(1); // line
            Token(w, 0xAA, b);
        }

        static BinaryWriter Body() { return new BinaryWriter(new MemoryStream()); }

        static void Token(BinaryWriter w, byte token, BinaryWriter body)
        {
            var b = ((MemoryStream)body.BaseStream).ToArray();
            w.Write(token);
            w.Write((ushort)b.Length);
            w.Write(b);
        }

        static void Env(BinaryWriter w, byte type, byte[] now, byte[] old)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + now.Length + old.Length));
            w.Write(type);
            w.Write(now);
            w.Write(old);
        }

        static byte[] BVar(string s) { return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray(); }
    }
}
