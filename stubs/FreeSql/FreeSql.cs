// Stand-in for the FreeSql ORM (packages FreeSql and FreeSql.Provider.SqlServer, not served here):
// the builder, IFreeSql.Select/Update/Delete and the predicate shapes RMSBll.TestProgBll uses,
// turned into T-SQL with [Table]/[Column] names and run through System.Data.SqlClient.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using FreeSql;
using FreeSql.DataAnnotations;

public interface IFreeSql
{
    ISelect<T1> Select<T1>() where T1 : class;
    IUpdate<T1> Update<T1>() where T1 : class;
    IDelete<T1> Delete<T1>() where T1 : class;
}

namespace FreeSql.SqlServer
{
    /// <summary>Provider marker: only named through typeof(SqlServerProvider&lt;&gt;).</summary>
    public class SqlServerProvider<TMark> { }
}

namespace FreeSql
{
    public enum DataType { SqlServer }

    public class FreeSqlBuilder
    {
        private string conn;

        /// <summary>
        /// dataType and providerType are ignored here, so every client built talks to SQL Server
        /// through System.Data.SqlClient. FreeSql chooses its database provider from them.
        /// </summary>
        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString, Type providerType = null)
        {
            conn = connectionString;
            return this;
        }

        /// <summary>The stand-in never changes the schema.</summary>
        public FreeSqlBuilder UseAutoSyncStructure(bool value) { return this; }

        public IFreeSql Build() { return new FreeSqlClient(conn); }
    }

    internal class FreeSqlClient : IFreeSql
    {
        private readonly string conn;
        public FreeSqlClient(string conn) { this.conn = conn; }
        public ISelect<T1> Select<T1>() where T1 : class { return new SelectCmd<T1>(conn); }
        public IUpdate<T1> Update<T1>() where T1 : class { return new UpdateCmd<T1>(conn); }
        public IDelete<T1> Delete<T1>() where T1 : class { return new DeleteCmd<T1>(conn); }
    }

    public interface ISelect<T1> where T1 : class
    {
        ISelect<T1> Where(Expression<Func<T1, bool>> exp);
        ISelect<T1> OrderBy<TMember>(Expression<Func<T1, TMember>> column);
        string ToSql();
        List<T1> ToList();
        List<TReturn> ToList<TReturn>(Expression<Func<T1, TReturn>> select);
    }

    public interface IUpdate<T1> where T1 : class
    {
        IUpdate<T1> Set<TMember>(Expression<Func<T1, TMember>> column, TMember value);
        IUpdate<T1> Where(Expression<Func<T1, bool>> exp);
        string ToSql();
        int ExecuteAffrows();
    }

    public interface IDelete<T1> where T1 : class
    {
        IDelete<T1> Where(Expression<Func<T1, bool>> exp);
        string ToSql();
        int ExecuteAffrows();
    }

    /// <summary>Shared by the three commands: names, WHERE translation, parameters @p0.., execution.</summary>
    internal abstract class Cmd<T> where T : class
    {
        protected static readonly PropertyInfo[] Props = typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite).ToArray();
        protected static readonly string Table = string.Join(".",
            (typeof(T).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(T).Name).Split('.').Select(s => "[" + s + "]"));
        private readonly string conn;
        private readonly List<object> values = new List<object>();
        private readonly List<string> wheres = new List<string>();

        protected Cmd(string conn) { this.conn = conn; }

        protected abstract string Sql { get; }

        protected static string Name(MemberInfo m) { return m.GetCustomAttribute<ColumnAttribute>()?.Name ?? m.Name; }

        protected string WhereSql { get { return wheres.Count == 0 ? "" : " WHERE " + string.Join(" AND ", wheres.Select(w => "(" + w + ")")); } }

        protected void AddWhere(LambdaExpression exp) { wheres.Add(Cond(exp.Body)); }

        protected string Param(object v)
        {
            values.Add(v);
            return "@p" + (values.Count - 1);
        }

        /// <summary>The column an expression names (a.P, a.P.Value, Convert(a.P)), or null when it is a value.</summary>
        protected static string Column(Expression e)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked) e = ((UnaryExpression)e).Operand;
            var m = e as MemberExpression;
            if (m == null || m.Expression == null) return null;
            if (m.Expression is ParameterExpression) return "[" + Name(m.Member) + "]";
            return m.Member.Name == "Value" && Nullable.GetUnderlyingType(m.Expression.Type) != null ? Column(m.Expression) : null;
        }

        private static object Eval(Expression e)
        {
            if (e is ConstantExpression c) return c.Value;
            if (e is UnaryExpression u && u.NodeType == ExpressionType.Convert && u.Method == null) return Eval(u.Operand);
            if (e is MemberExpression m && !(m.Expression is null) && Nullable.GetUnderlyingType(m.Expression.Type) == null)
            {
                var o = Eval(m.Expression);
                return m.Member is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m.Member).GetValue(o);
            }
            return Expression.Lambda(e).Compile().DynamicInvoke();
        }

        private string Cond(Expression e)
        {
            var b = e as BinaryExpression;
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso: return Cond(b.Left) + " AND " + Cond(b.Right);
                case ExpressionType.OrElse: return "(" + Cond(b.Left) + " OR " + Cond(b.Right) + ")";
                case ExpressionType.Not: return "NOT (" + Cond(((UnaryExpression)e).Operand) + ")";
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                    string l = Column(b.Left), r = Column(b.Right);
                    string col = l != null && r == null && Eval(b.Right) == null ? l : r != null && l == null && Eval(b.Left) == null ? r : null;
                    if (col != null) return col + (e.NodeType == ExpressionType.Equal ? " IS NULL" : " IS NOT NULL");
                    return Term(b.Left) + (e.NodeType == ExpressionType.Equal ? " = " : " <> ") + Term(b.Right);
                case ExpressionType.LessThan: return Term(b.Left) + " < " + Term(b.Right);
                case ExpressionType.LessThanOrEqual: return Term(b.Left) + " <= " + Term(b.Right);
                case ExpressionType.GreaterThan: return Term(b.Left) + " > " + Term(b.Right);
                case ExpressionType.GreaterThanOrEqual: return Term(b.Left) + " >= " + Term(b.Right);
                case ExpressionType.Call:
                    // list.Contains(a.P) (List<T> instance method) or array.Contains(a.P) (Enumerable.Contains): IN (...)
                    var call = (MethodCallExpression)e;
                    string item = Column(call.Arguments[call.Arguments.Count - 1]);
                    if (call.Method.Name != "Contains" || item == null || call.Object is MemberExpression om && Column(om) != null) break;
                    var list = ((IEnumerable)Eval(call.Object ?? call.Arguments[0])).Cast<object>().ToList();
                    if (list.Count == 0) return "1=0";
                    return item + " IN (" + string.Join(",", list.Select(v => v is int || v is long ? Convert.ToString(v, CultureInfo.InvariantCulture) : Param(v))) + ")";
            }
            // Any node not handled above throws NotSupportedException in this stub. That includes
            // string methods such as a.Name.Contains(x) or StartsWith, which FreeSql translates
            // into LIKE conditions.
            throw new NotSupportedException("FreeSql stand-in cannot translate: " + e);
        }

        private string Term(Expression e) { return Column(e) ?? Param(Eval(e)); }

        /// <summary>The SQL with its parameters written in as literals (only logged).</summary>
        public string ToSql() { return Regex.Replace(Sql, @"@p(\d+)", m => Literal(values[int.Parse(m.Groups[1].Value)])); }

        private static string Literal(object v)
        {
            if (v == null) return "NULL";
            if (v is string s) return "N'" + s.Replace("'", "''") + "'";
            if (v is DateTime d) return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            if (v is bool t) return t ? "1" : "0";
            return v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : "'" + v + "'";
        }

        protected TR Run<TR>(string sql, Func<SqlCommand, TR> f)
        {
            using (var cn = new SqlConnection(conn))
            using (var cmd = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < values.Count; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                cn.Open();
                return f(cmd);
            }
        }

        public int ExecuteAffrows() { return Run(Sql, c => c.ExecuteNonQuery()); }

        /// <summary>DBNull becomes null (or the default of a non-nullable type); otherwise converted to the property's type.</summary>
        protected static object To(object v, Type t)
        {
            var u = Nullable.GetUnderlyingType(t);
            if (v == null || v is DBNull) return t.IsValueType && u == null ? Activator.CreateInstance(t) : null;
            u = u ?? t;
            return u.IsInstanceOfType(v) ? v : Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }

        /// <summary>Rows of a reader as T, matching columns to [Column] names (case-insensitive).</summary>
        internal static List<T> Read(IDataReader r)
        {
            var map = Props.ToDictionary(p => Name(p), StringComparer.OrdinalIgnoreCase);
            var list = new List<T>();
            while (r.Read())
            {
                var row = Activator.CreateInstance<T>();
                for (int i = 0; i < r.FieldCount; i++)
                    if (map.TryGetValue(r.GetName(i), out var p)) p.SetValue(row, To(r.GetValue(i), p.PropertyType));
                list.Add(row);
            }
            return list;
        }
    }

    internal class SelectCmd<T> : Cmd<T>, ISelect<T> where T : class
    {
        private readonly List<string> orders = new List<string>();
        public SelectCmd(string conn) : base(conn) { }

        protected override string Sql { get { return SelectSql(string.Join(", ", Props.Select(p => "[" + Name(p) + "]"))); } }

        private string SelectSql(string cols)
        {
            return "SELECT " + cols + " FROM " + Table + WhereSql + (orders.Count == 0 ? "" : " ORDER BY " + string.Join(", ", orders));
        }

        public ISelect<T> Where(Expression<Func<T, bool>> exp) { AddWhere(exp); return this; }

        public ISelect<T> OrderBy<TMember>(Expression<Func<T, TMember>> column) { orders.Add(Column(column.Body)); return this; }

        public List<T> ToList() { return Run(Sql, c => { using (var r = c.ExecuteReader()) return Read(r); }); }

        /// <summary>One column, e.g. a => a.ProgID.Value.</summary>
        public List<TReturn> ToList<TReturn>(Expression<Func<T, TReturn>> select)
        {
            // FreeSql also maps selectors that build an anonymous type or DTO from several
            // columns; here any selector that is not a single column throws.
            string col = Column(select.Body) ?? throw new NotSupportedException("FreeSql stand-in selects one column only: " + select);
            return Run(SelectSql(col), c =>
            {
                var list = new List<TReturn>();
                using (var r = c.ExecuteReader())
                    while (r.Read()) list.Add((TReturn)To(r.GetValue(0), typeof(TReturn)));
                return list;
            });
        }
    }

    internal class UpdateCmd<T> : Cmd<T>, IUpdate<T> where T : class
    {
        private readonly List<string> sets = new List<string>();
        public UpdateCmd(string conn) : base(conn) { }
        protected override string Sql { get { return "UPDATE " + Table + " SET " + string.Join(", ", sets) + WhereSql; } }
        public IUpdate<T> Set<TMember>(Expression<Func<T, TMember>> column, TMember value) { sets.Add(Column(column.Body) + " = " + Param(value)); return this; }
        public IUpdate<T> Where(Expression<Func<T, bool>> exp) { AddWhere(exp); return this; }
    }

    internal class DeleteCmd<T> : Cmd<T>, IDelete<T> where T : class
    {
        public DeleteCmd(string conn) : base(conn) { }
        protected override string Sql { get { return "DELETE FROM " + Table + WhereSql; } }
        public IDelete<T> Where(Expression<Func<T, bool>> exp) { AddWhere(exp); return this; }
    }
}
