// Stand-in for SQL Server's T-SQL dialect: rewrites the T-SQL that SmartQC sends (IDC and RMS/Remisol
// databases) into SQLite SQL, one statement at a time. Handles TOP n, GETDATE()/DATEADD/DATEDIFF/CONVERT/CAST
// to date, ISNULL/LEN/LEFT/RIGHT/SUBSTRING/CHARINDEX, N'..', [names], WITH (NOLOCK), dbo., batches without
// semicolons, IF [NOT] EXISTS/BEGIN/END/ELSE, DELETE alias FROM .. JOIN, DELETE/UPDATE .. FROM, LIKE '[..]'.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStub
{
    internal class Tok
    {
        public char K; // w word, q quoted name, s string, n number, p @param, o operator
        public string T;
        public string U { get { return T.ToUpperInvariant(); } }
        public Tok(char k, string t) { K = k; T = t; }
    }

    internal static class TSql
    {
        /// <summary>
        /// GETDATE() and CURRENT_TIMESTAMP become local time as text in the form yyyy-mm-dd
        /// hh:mm:ss.fff from SQLite, where SQL Server returns a datetime value.
        /// </summary>
        const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
        static readonly HashSet<string> Starters = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "ELSE", "BEGIN", "END", "CREATE", "DROP", "ALTER", "SET", "DECLARE", "TRUNCATE" };
        static readonly HashSet<string> NotNames = new HashSet<string> { "JOIN", "ON", "AND", "OR", "WHERE", "INNER", "LEFT", "RIGHT", "OUTER", "CROSS", "FROM", "AS", "NOT", "IN" };

        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                int j = i + 1;
                if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    while (j < n && !(s[j] == close && !(j + 1 < n && s[j + 1] == close))) { sb.Append(s[j]); if (s[j] == close) j++; j++; }
                    string body = sb.ToString();
                    r.Add(c == '\'' ? new Tok('s', "'" + body.Replace("'", "''") + "'") : new Tok('q', "\"" + body.Replace("\"", "\"\"") + "\""));
                    i = j + 1; continue;
                }
                if (c == '0' && j < n && (s[j] == 'x' || s[j] == 'X'))
                {
                    j++; while (j < n && Uri.IsHexDigit(s[j])) j++;
                    r.Add(new Tok('n', "X'" + s.Substring(i + 2, j - i - 2) + "'")); i = j; continue;
                }
                if (char.IsDigit(c) || (c == '.' && j < n && char.IsDigit(s[j])))
                {
                    while (j < n && (char.IsDigit(s[j]) || s[j] == '.' || ((s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || s[j + 1] == '-' || s[j + 1] == '+')) || ((s[j] == '-' || s[j] == '+') && (s[j - 1] == 'e' || s[j - 1] == 'E')))) j++;
                    r.Add(new Tok('n', s.Substring(i, j - i))); i = j; continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
                {
                    while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '$' || s[j] == '#' || s[j] == '@')) j++;
                    string w = s.Substring(i, j - i);
                    r.Add(c == '@' && !w.StartsWith("@@") ? new Tok('p', w.ToLowerInvariant()) : new Tok('w', w)); i = j; continue;
                }
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "!<" || two == "!>") { r.Add(new Tok('o', two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue; }
                r.Add(new Tok('o', c.ToString())); i++;
            }
            return r;
        }

        /// <summary>Splits a batch into statements (semicolons or a new statement keyword at depth 0).</summary>
        public static List<List<Tok>> Split(List<Tok> ts)
        {
            var all = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0, cases = 0;
            foreach (var t in ts)
            {
                string u = t.K == 'w' ? t.U : "";
                if (t.T == "(" && t.K == 'o') depth++;
                if (t.T == ")" && t.K == 'o') depth--;
                bool inCase = cases > 0 && (u == "END" || u == "ELSE");
                if (u == "CASE") cases++;
                if (u == "END" && inCase) cases--;
                if (t.K == 'o' && t.T == ";" && depth == 0) { if (cur.Count > 0) all.Add(cur); cur = new List<Tok>(); continue; }
                bool start = depth == 0 && !inCase && Starters.Contains(u) && cur.Count > 0;
                if (start)
                {
                    string h = cur[0].U, prev = cur[cur.Count - 1].U;
                    if (u == "SELECT" && (prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || h == "CREATE" || h == "WITH"
                        || (h == "INSERT" && !cur.Any(x => x.U == "VALUES" || x.U == "SELECT")))) start = false;
                    if (u == "SET" && h == "UPDATE") start = false;
                    if ((u == "DELETE" || u == "UPDATE" || u == "INSERT") && h == "CREATE") start = false;
                }
                if (start) { all.Add(cur); cur = new List<Tok>(); }
                cur.Add(t);
                if (depth == 0 && cur.Count == 1 && !inCase && (u == "BEGIN" || u == "END" || u == "ELSE")) { all.Add(cur); cur = new List<Tok>(); }
            }
            if (cur.Count > 0) all.Add(cur);
            return all;
        }

        /// <summary>Translates one statement (from Split) to SQLite.</summary>
        public static string Statement(List<Tok> s)
        {
            string h = s[0].U;
            if (h == "DELETE")
            {
                int i = s.Count > 1 && s[1].U == "FROM" ? 2 : 1;
                int f = FindTop(s, i, "FROM");
                if (f < 0) return "DELETE FROM " + Emit(s, i, s.Count);
                return Rewrite("DELETE FROM ", null, s, i, f);
            }
            if (h == "UPDATE")
            {
                int set = FindTop(s, 1, "SET"), f = set < 0 ? -1 : FindTop(s, set + 1, "FROM");
                if (f < 0) return Emit(s, 0, s.Count);
                var sets = new List<string>();
                int a = set + 1;
                for (int k = set + 1; k <= f; k++)
                {
                    if (k < f && (Depth(s, a, k) != 0 || s[k].T != ",")) continue;
                    int eq = a; while (eq < k && s[eq].T != "=") eq++;
                    sets.Add(s[eq - 1].T + " = " + Emit(s, eq + 1, k));
                    a = k + 1;
                }
                return Rewrite("UPDATE ", " SET " + string.Join(", ", sets), s, 1, f, set);
            }
            return Emit(s, 0, s.Count);
        }

        // DELETE|UPDATE target [SET ..] FROM <from> [WHERE c]  ->  .. target .. WHERE rowid IN (SELECT key.rowid FROM <from> [WHERE c])
        static string Rewrite(string verb, string sets, List<Tok> s, int t0, int f, int t1 = -1)
        {
            if (t1 < 0) t1 = f;
            int w = FindTop(s, f + 1, "WHERE");
            if (w < 0) w = s.Count;
            string table = Emit(s, t0, t1), key = table;
            if (t1 - t0 == 1)
                for (int j = f + 2; j < w; j++)
                {
                    if (!string.Equals(s[j].T, s[t0].T, StringComparison.OrdinalIgnoreCase)) continue;
                    int e = s[j - 1].U == "AS" ? j - 2 : j - 1;
                    if (e <= f || (s[e].K != 'w' && s[e].K != 'q') || NotNames.Contains(s[e].U)) continue;
                    int b = e; while (b - 2 > f && s[b - 1].T == ".") b -= 2;
                    table = Emit(s, b, e + 1);
                    break;
                }
            return verb + table + (sets ?? "") + " WHERE rowid IN (SELECT " + key + ".rowid FROM " + Emit(s, f + 1, w)
                + (w < s.Count ? " WHERE " + Emit(s, w + 1, s.Count) : "") + ")";
        }

        static int Depth(List<Tok> s, int a, int b)
        {
            int d = 0;
            for (int i = a; i < b; i++) { if (s[i].K == 'o' && s[i].T == "(") d++; if (s[i].K == 'o' && s[i].T == ")") d--; }
            return d;
        }

        static int FindTop(List<Tok> s, int from, string word)
        {
            int d = 0;
            for (int i = from; i < s.Count; i++)
            {
                if (s[i].K == 'o' && s[i].T == "(") d++;
                else if (s[i].K == 'o' && s[i].T == ")") d--;
                else if (d == 0 && s[i].K == 'w' && s[i].U == word) return i;
            }
            return -1;
        }

        static int Close(List<Tok> s, int open)
        {
            int d = 0;
            for (int i = open; i < s.Count; i++)
            {
                if (s[i].K != 'o') continue;
                if (s[i].T == "(") d++;
                if (s[i].T == ")" && --d == 0) return i;
            }
            throw new InvalidOperationException("Incorrect syntax: missing ')'");
        }

        // ranges of the comma-separated arguments between s[open] '(' and its ')'
        static List<int[]> Args(List<Tok> s, int open, out int close)
        {
            close = Close(s, open);
            var r = new List<int[]>();
            int a = open + 1, d = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (s[i].K == 'o' && s[i].T == "(") d++;
                if (s[i].K == 'o' && s[i].T == ")") d--;
                if (d == 0 && s[i].K == 'o' && s[i].T == ",") { r.Add(new[] { a, i }); a = i + 1; }
            }
            if (close > open + 1) r.Add(new[] { a, close });
            return r;
        }

        static string Raw(List<Tok> s, int[] r) { return string.Concat(s.Skip(r[0]).Take(r[1] - r[0]).Select(t => t.U)); }

        public static string Emit(List<Tok> s, int from, int to)
        {
            var sb = new StringBuilder();
            string limit = null;
            for (int i = from; i < to; i++)
            {
                Tok t = s[i];
                string u = t.U, x = null;
                bool call = t.K == 'w' && i + 1 < to && s[i + 1].T == "(";
                if (t.K == 'o' && t.T == "(")
                {
                    int c = Close(s, i);
                    if (c == i + 2 && s[i + 1].U == "NOLOCK") { i = c; continue; }
                    x = "(" + Emit(s, i + 1, c) + ")"; i = c;
                }
                else if (t.K == 'w' && u == "WITH" && i + 2 < to && s[i + 1].T == "(" && s[i + 2].K == 'w' && (s[i + 2].U == "NOLOCK" || s[i + 2].U.EndsWith("LOCK") || s[i + 2].U == "READUNCOMMITTED"))
                { i = Close(s, i + 1); continue; }
                else if (t.K == 'w' && u == "SELECT")
                {
                    x = "SELECT";
                    if (i + 1 < to && (s[i + 1].U == "DISTINCT" || s[i + 1].U == "ALL")) x += " " + s[++i].T;
                    if (i + 1 < to && s[i + 1].U == "TOP")
                    {
                        // TOP n becomes LIMIT n at the end of this Emit range, while TOP n PERCENT
                        // and TOP n WITH TIES get no special handling here, unlike SQL Server.
                        if (s[i + 2].T == "(") { int c = Close(s, i + 2); limit = Emit(s, i + 3, c); i = c; }
                        else { limit = s[i + 2].T; i += 2; }
                    }
                }
                else if (t.K == 'w' && u == "LIKE" && i + 1 < to && s[i + 1].K == 's' && s[i + 1].T.Contains("["))
                { x = "GLOB " + Glob(s[i + 1].T); i++; }
                else if (t.K == 'w' && u == "DBO" && i + 1 < to && s[i + 1].T == ".") x = "main";
                else if (u == "@@IDENTITY") x = "last_insert_rowid()";
                else if (u == "@@ROWCOUNT") x = "changes()";
                else if (u == "CURRENT_TIMESTAMP") x = Now;
                else if (t.K == 'w' && u == "MAX" && i > 0 && s[i - 1].T == "(" && i + 1 < s.Count && s[i + 1].T == ")") x = "-1";
                else if (t.K == 'o' && t.T == "+" && ((i > from && s[i - 1].K == 's') || (i + 1 < to && s[i + 1].K == 's'))) x = "||";
                else if (call)
                {
                    int c;
                    var a = Args(s, i + 1, out c);
                    x = Func(u, s, a);
                    if (x != null) i = c;
                }
                if (x == null) x = t.T;
                if (sb.Length > 0 && x != "." && sb[sb.Length - 1] != '.') sb.Append(' ');
                sb.Append(x);
            }
            if (limit != null) sb.Append(" LIMIT ").Append(limit);
            return sb.ToString();
        }

        static string Func(string name, List<Tok> s, List<int[]> a)
        {
            Func<int, string> E = k => Emit(s, a[k][0], a[k][1]);
            switch (name)
            {
                case "GETDATE": case "SYSDATETIME": return Now;
                case "GETUTCDATE": case "SYSUTCDATETIME": return "strftime('%Y-%m-%d %H:%M:%f','now')";
                case "ISNULL": return "ifnull(" + E(0) + ", " + E(1) + ")";
                case "LEN": return "length(rtrim(" + E(0) + "))";
                case "LEFT": return "substr(" + E(0) + ", 1, " + E(1) + ")";
                case "RIGHT": return "substr(" + E(0) + ", -(" + E(1) + "))";
                case "SUBSTRING": return "substr(" + E(0) + ", " + E(1) + ", " + E(2) + ")";
                case "CHARINDEX": return "instr(" + E(1) + ", " + E(0) + ")";
                case "SCOPE_IDENTITY": return "last_insert_rowid()";
                case "DATEADD":
                    {
                        string p = Raw(s, a[0]), n = "(" + E(1) + ")", unit = Unit(p);
                        if (unit == "weeks") { n += "*7"; unit = "days"; }
                        if (unit == "ms") { n += "/1000.0"; unit = "seconds"; }
                        return "strftime('%Y-%m-%d %H:%M:%f', " + E(2) + ", " + n + "||' " + unit + "')";
                    }
                case "DATEDIFF":
                    {
                        string p = Unit(Raw(s, a[0])), d1 = E(1), d2 = E(2);
                        Func<string, string, string> sec = (d, div) => "(CAST(strftime('%s', " + d + ") AS INTEGER)" + div + ")";
                        switch (p)
                        {
                            case "seconds": return "(" + sec(d2, "") + " - " + sec(d1, "") + ")";
                            case "minutes": return "(" + sec(d2, "/60") + " - " + sec(d1, "/60") + ")";
                            case "hours": return "(" + sec(d2, "/3600") + " - " + sec(d1, "/3600") + ")";
                            case "ms": return "CAST((julianday(" + d2 + ") - julianday(" + d1 + "))*86400000 AS INTEGER)";
                            case "months": return "((strftime('%Y', " + d2 + ")*12 + strftime('%m', " + d2 + ")) - (strftime('%Y', " + d1 + ")*12 + strftime('%m', " + d1 + ")))";
                            case "years": return "(strftime('%Y', " + d2 + ") - strftime('%Y', " + d1 + "))";
                            // Weeks are whole days divided by 7 and truncated, while SQL Server's
                            // DATEDIFF(week) counts the Sunday boundaries crossed. Saturday to the
                            // next Sunday gives 0 here and 1 there.
                            case "weeks": return "(CAST(julianday(date(" + d2 + ")) - julianday(date(" + d1 + ")) AS INTEGER)/7)";
                            default: return "CAST(julianday(date(" + d2 + ")) - julianday(date(" + d1 + ")) AS INTEGER)";
                        }
                    }
                case "CONVERT":
                    return Cast(Raw(s, a[0]), E(1), a.Count > 2 ? Raw(s, a[2]) : null);
                case "CAST":
                    {
                        int k = FindTop(s, a[0][0], "AS");
                        if (k < 0 || k >= a[0][1]) return null;
                        return Cast(Raw(s, new[] { k + 1, a[0][1] }), Emit(s, a[0][0], k), null);
                    }
            }
            return null;
        }

        static string Unit(string p)
        {
            switch (p)
            {
                case "YEAR": case "YY": case "YYYY": return "years";
                case "MONTH": case "MM": case "M": return "months";
                case "WEEK": case "WK": case "WW": return "weeks";
                case "HOUR": case "HH": return "hours";
                case "MINUTE": case "MI": case "N": return "minutes";
                case "SECOND": case "SS": case "S": return "seconds";
                case "MILLISECOND": case "MS": return "ms";
                // Every datepart not listed, such as QUARTER, MICROSECOND or NANOSECOND, is taken
                // as days here, while SQL Server gives each its own unit.
                default: return "days";
            }
        }

        // type is upper-case without spaces, e.g. VARCHAR(10), DATE, INT
        static string Cast(string type, string e, string style)
        {
            int p = type.IndexOf('(');
            string name = p < 0 ? type : type.Substring(0, p), len = p < 0 ? null : type.Substring(p + 1).TrimEnd(')');
            if (name == "DATE") return "date(" + e + ")";
            if (name.StartsWith("DATETIME") || name == "SMALLDATETIME") return "strftime('%Y-%m-%d %H:%M:%f', " + e + ")";
            if (name.Contains("INT") || name == "BIT") return "CAST(" + e + " AS INTEGER)";
            // Exact types such as DECIMAL, NUMERIC and MONEY become floating REAL here, while SQL
            // Server keeps their exact precision and scale.
            if (name == "FLOAT" || name == "REAL" || name == "DECIMAL" || name == "NUMERIC" || name == "MONEY") return "CAST(" + e + " AS REAL)";
            string txt = style == "120" || style == "20" ? "strftime('%Y-%m-%d %H:%M:%S', " + e + ")"
                : style == "121" || style == "21" ? "strftime('%Y-%m-%d %H:%M:%f', " + e + ")"
                : style == "23" ? "date(" + e + ")" : "CAST(" + e + " AS TEXT)";
            return len != null && len != "MAX" ? "substr(" + txt + ", 1, " + len + ")" : txt;
        }

        // LIKE pattern with [..] classes -> GLOB pattern
        static string Glob(string lit)
        {
            string p = lit.Substring(1, lit.Length - 2).Replace("''", "'");
            var sb = new StringBuilder("'");
            bool cls = false;
            foreach (char c in p)
            {
                string both = char.IsLetter(c) ? char.ToLowerInvariant(c) + "" + char.ToUpperInvariant(c) : null; // case-insensitive like SQL Server's CI collation
                if (cls) { sb.Append(c == '\'' ? "''" : both ?? c.ToString()); if (c == ']') cls = false; continue; }
                if (both != null) { sb.Append('[').Append(both).Append(']'); continue; }
                switch (c)
                {
                    case '%': sb.Append('*'); break;
                    case '_': sb.Append('?'); break;
                    case '*': sb.Append("[*]"); break;
                    case '?': sb.Append("[?]"); break;
                    case '[': sb.Append('['); cls = true; break;
                    case '\'': sb.Append("''"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.Append('\'').ToString();
        }
    }
}
