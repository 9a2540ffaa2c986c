// Stand-in for the maker's DataSource (COSystemLib), which talks to SQL Server: this one runs the
// project's T-SQL on SQLite (Mono.Data.Sqlite), parsed with Microsoft.SqlServer.TransactSql.ScriptDom
// and interpreted by TSqlRunner/TSqlTranslator. Scripts of CREATE TABLE and CREATE PROCEDURE
// (batches split by GO) run through Execute; procedures are kept in the table __Procedure.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Base;

namespace COSystemLib
{
    public static class DataSource
    {
        private static string connectionString;

        /// <summary>The SQLite connection string (e.g. "Data Source=/tmp/x.db"); by default appSettings "ConnectionString".</summary>
        public static string ConnectionString
        {
            get { return connectionString ?? Settings.Get("ConnectionString"); }
            set { connectionString = value; }
        }

        // A procedure's result sets are handed back whatever it RETURNs (as SqlDataAdapter.Fill does); an error drops them.
        /// <summary>Runs the SQL and fills dt from its first result set.</summary>
        public static ReturnCode Query(string sql, ParameterList pl, DataTable dt)
        {
            List<DataTable> results;
            ReturnCode rc = Run(sql, pl, null, out results);
            if (rc.Code > 0 && results.Count > 0 && dt != null) Fill(dt, results[0]);
            return rc;
        }

        /// <summary>Runs the SQL and adds one table per result set to ds.</summary>
        public static ReturnCode Query(string sql, ParameterList pl, DataSet ds)
        {
            List<DataTable> results;
            ReturnCode rc = Run(sql, pl, null, out results);
            if (rc.Code > 0 && ds != null) Fill(ds, results);
            return rc;
        }

        public static ReturnCode Query(string sql, DataSet ds)
        {
            return Query(sql, null, ds);
        }

        /// <summary>Runs SQL without results: statements, or a whole script with GO lines.</summary>
        public static ReturnCode Execute(string sql, ParameterList pl)
        {
            List<DataTable> results;
            return Run(sql, pl, null, out results);
        }

        public static ReturnCode RunProc(string procName, ParameterList pl)
        {
            List<DataTable> results;
            return Run(null, pl, procName, out results);
        }

        public static ReturnCode RunProc(string procName, ParameterList pl, DataTable dt)
        {
            List<DataTable> results;
            ReturnCode rc = Run(null, pl, procName, out results);
            if (results.Count > 0 && dt != null) Fill(dt, results[0]);
            return rc;
        }

        public static ReturnCode RunProc(string procName, ParameterList pl, DataSet ds)
        {
            List<DataTable> results;
            ReturnCode rc = Run(null, pl, procName, out results);
            if (ds != null) Fill(ds, results);
            return rc;
        }

        private static void Fill(DataTable dt, DataTable result)
        {
            result.TableName = dt.TableName;
            dt.Merge(result, false, MissingSchemaAction.Add);
        }

        private static void Fill(DataSet ds, List<DataTable> results)
        {
            foreach (DataTable t in results)
            {
                string name = "Table";
                for (int i = 1; ds.Tables.Contains(name); i++) name = "Table" + i;
                t.TableName = name;
                ds.Tables.Add(t);
            }
        }

        private static ReturnCode Run(string sql, ParameterList pl, string procName, out List<DataTable> results)
        {
            results = new List<DataTable>();
            var rc = new ReturnCode { Code = 100, Summary = "", Message = "" };
            try
            {
                using (var session = new TSqlSession(ConnectionString))
                {
                    try
                    {
                        if (procName != null) rc.Code = CallProcedure(session, procName, pl);
                        else TSqlRunner.RunScript(session, sql ?? "", frame => Declare(frame, pl));
                        if (session.TranCount > 0)
                        {
                            session.NonQuery("ROLLBACK");
                            session.TranCount = 0;
                            throw new TSqlException("Transaction count after EXECUTE indicates a mismatching number of BEGIN and COMMIT statements.", 266);
                        }
                        results.AddRange(session.Results);
                    }
                    catch (Exception)
                    {
                        if (session.TranCount > 0)
                        {
                            try { session.NonQuery("ROLLBACK"); } catch (Exception) { }
                            session.TranCount = 0;
                        }
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                results.Clear();
                rc.Code = -1;
                rc.Summary = e.Message;
                rc.Message = e.Message;
            }
            return rc;
        }

        private static int CallProcedure(TSqlSession session, string procName, ParameterList pl)
        {
            var args = new List<TSqlArgument>();
            if (pl != null)
                for (int i = 0; i < pl.Count; i++)
                {
                    SqlParameter p = pl.getParameter(i);
                    var a = new TSqlArgument { Name = Name(p), Value = ParameterValue(p) };
                    if (p.Direction == ParameterDirection.Output)
                    {
                        a.IsOutput = true;
                        SqlParameter target = p;
                        a.Output = v => target.Value = OutputValue(v, target.SqlDbType);
                    }
                    args.Add(a);
                }
            long ret = Convert.ToInt64(TSqlValue.Convert(TSqlRunner.Call(procName, args, session), new TSqlType { Name = "int" }, -1));
            return ret != 0 ? (int)ret : 100;
        }

        private static string Name(SqlParameter p)
        {
            return p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName;
        }

        /// <summary>The parameters of an SQL text are variables of its batches, typed as the SqlParameter says.</summary>
        private static void Declare(TSqlFrame frame, ParameterList pl)
        {
            if (pl == null) return;
            for (int i = 0; i < pl.Count; i++)
            {
                SqlParameter p = pl.getParameter(i);
                frame.Declare(Name(p), TypeOf(p.SqlDbType), ParameterValue(p));
            }
        }

        private static string TypeOf(SqlDbType t)
        {
            switch (t)
            {
                case SqlDbType.BigInt: return "bigint";
                case SqlDbType.Int: return "int";
                case SqlDbType.SmallInt: return "smallint";
                case SqlDbType.TinyInt: return "tinyint";
                case SqlDbType.Bit: return "bit";
                // Decimal, Money and SmallMoney parameters become float variables here, so they
                // are held as doubles and can lose digits that SQL Server's exact decimal and
                // money types keep.
                case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.SmallMoney: case SqlDbType.Float: case SqlDbType.Real: return "float";
                case SqlDbType.DateTime: case SqlDbType.SmallDateTime: case SqlDbType.DateTime2: return "datetime";
                case SqlDbType.Date: return "date";
                case SqlDbType.Char: case SqlDbType.NChar: case SqlDbType.VarChar: case SqlDbType.NVarChar:
                case SqlDbType.Text: case SqlDbType.NText: case SqlDbType.UniqueIdentifier: case SqlDbType.Xml:
                    // Every string type is declared nvarchar(max), so the SqlParameter's Size is
                    // ignored and a longer value is not cut to it, as SqlClient does when it sends
                    // a string input.
                    return "nvarchar(max)";
                default: return "sql_variant";
            }
        }

        /// <summary>The value of an input parameter, converted to its SqlDbType (bad or empty text for a number gives NULL).</summary>
        private static object ParameterValue(SqlParameter p)
        {
            object v = p.Direction == ParameterDirection.Output ? null : p.Value;
            if (v == null || v is DBNull) return DBNull.Value;
            v = TSqlRunner.Bind(v);
            var t = TSqlType.Parse(TypeOf(p.SqlDbType));
            if (t.IsText || t.Name == "sql_variant") return v;
            // A number parameter given blank or unparsable text becomes NULL here, while SqlClient
            // fails the call when it cannot convert the value to the parameter's type.
            if (v is string && ((string)v).Trim().Length == 0) return DBNull.Value;
            try { return TSqlValue.Convert(v, t, -1); }
            catch (TSqlException) { return DBNull.Value; }
        }

        private static object OutputValue(object v, SqlDbType type)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            try
            {
                switch (type)
                {
                    case SqlDbType.BigInt: return Convert.ToInt64(TSqlValue.ToNumber(v));
                    case SqlDbType.Int: return Convert.ToInt32(TSqlValue.ToNumber(v));
                    case SqlDbType.SmallInt: return Convert.ToInt16(TSqlValue.ToNumber(v));
                    case SqlDbType.TinyInt: return Convert.ToByte(TSqlValue.ToNumber(v));
                    case SqlDbType.Bit: return Convert.ToInt64(TSqlValue.Convert(v, new TSqlType { Name = "bit" }, -1)) != 0;
                    case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.SmallMoney: return Convert.ToDecimal(TSqlValue.ToNumber(v));
                    case SqlDbType.Float: return Convert.ToDouble(TSqlValue.ToNumber(v));
                    case SqlDbType.DateTime: case SqlDbType.SmallDateTime: case SqlDbType.DateTime2: case SqlDbType.Date: return TSqlValue.ToDate(v);
                    default: return TSqlValue.ToText(v);
                }
            }
            catch (Exception) { return TSqlValue.ToText(v); }
        }
    }
}
