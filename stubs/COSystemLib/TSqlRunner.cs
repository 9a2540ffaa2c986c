// Stand-in for SQL Server (part of the maker's DataSource stand-in): runs T-SQL batches and stored
// procedures on SQLite. The control flow (variables, IF, WHILE, TRY/CATCH, transactions, EXEC,
// RAISERROR, RETURN) is walked here; each query or data change is translated by TSqlTranslator.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Mono.Data.Sqlite;

namespace COSystemLib
{
    internal sealed class TSqlColumn
    {
        public string Name;
        public string TypeText;
        public TSqlType Type;
        public bool Identity;
    }

    internal sealed class TSqlVariable
    {
        public TSqlType Type;
        public string TypeText;
        public object Value = DBNull.Value;
    }

    /// <summary>One call of DataSource: the connection, its transaction count and the result sets.</summary>
    internal sealed class TSqlSession : IDisposable
    {
        public readonly SqliteConnection Conn;
        public readonly List<DataTable> Results = new List<DataTable>();
        public int TranCount;
        public object Identity = DBNull.Value;
        public int Depth;
        int counter;
        readonly Dictionary<string, List<TSqlColumn>> columns = new Dictionary<string, List<TSqlColumn>>(StringComparer.OrdinalIgnoreCase);

        static readonly string[] OwnTables = {
            "CREATE TABLE IF NOT EXISTS [__Procedure] ([Name] nvarchar(128) PRIMARY KEY COLLATE NOCASE, [Body] ntext)",
            "CREATE TABLE IF NOT EXISTS [Report_Definition] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [MenuID] nvarchar(50) COLLATE NOCASE, [ReportName] nvarchar(200) COLLATE NOCASE, [Template] ntext COLLATE NOCASE)",
            "CREATE TABLE IF NOT EXISTS [System_OperationLog] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [UserID] nvarchar(50) COLLATE NOCASE, [Content] ntext COLLATE NOCASE, [CreateDate] datetime)"
        };

        public TSqlSession(string connectionString)
        {
            TSqlFunction.RegisterAll();
            Conn = new SqliteConnection(connectionString);
            Conn.Open();
            NonQuery("PRAGMA busy_timeout = 10000");
            foreach (string sql in OwnTables) NonQuery(sql);
        }

        public void Dispose()
        {
            try { if (TranCount > 0) NonQuery("ROLLBACK"); } catch (Exception) { }
            Conn.Dispose();
        }

        public string NewName(string prefix) { return prefix + (++counter) + "_" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        public int NonQuery(string sql)
        {
            using (var cmd = Conn.CreateCommand()) { cmd.CommandText = sql; return cmd.ExecuteNonQuery(); }
        }

        public object Scalar(string sql, params object[] args)
        {
            using (var cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new SqliteParameter("@a" + i, args[i]));
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>The columns of a table (main or temp), empty when there is no such table.</summary>
        public List<TSqlColumn> Columns(string table)
        {
            List<TSqlColumn> list;
            if (columns.TryGetValue(table, out list)) return list;
            list = new List<TSqlColumn>();
            using (var cmd = Conn.CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_info(" + TSqlTranslator.Lit(table) + ")";
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        string type = Convert.ToString(r["type"]);
                        list.Add(new TSqlColumn
                        {
                            Name = Convert.ToString(r["name"]),
                            TypeText = type,
                            Type = TSqlType.Parse(type),
                            Identity = type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase) && Convert.ToInt64(r["pk"]) == 1
                        });
                    }
            }
            if (list.Count > 0) columns[table] = list;
            return list;
        }

        public void Forget() { columns.Clear(); }
    }

    /// <summary>The scope of a batch or a procedure call: its variables and table variables.</summary>
    internal sealed class TSqlFrame
    {
        public readonly TSqlSession Session;
        public readonly Dictionary<string, TSqlVariable> Vars = new Dictionary<string, TSqlVariable>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public object ScopeIdentity = DBNull.Value;
        public object ReturnValue;
        public readonly Stack<TSqlException> Errors = new Stack<TSqlException>();

        public TSqlFrame(TSqlSession session) { Session = session; }

        public void CheckVariable(string name)
        {
            if (!Vars.ContainsKey(name)) throw new TSqlException("Must declare the scalar variable \"" + name + "\".", 137);
        }

        public string TableVariable(string name)
        {
            string t;
            if (!tables.TryGetValue(name, out t)) throw new TSqlException("Must declare the table variable \"" + name + "\".", 1087);
            return t;
        }

        public void AddTableVariable(string name, string table) { tables[name] = table; }

        public void Declare(string name, string typeText, object value)
        {
            var t = TSqlType.Parse(typeText);
            if (t.IsText && t.Length == -1 && t.Name != "text" && t.Name != "ntext" && t.Name != "xml" && t.Name != "uniqueidentifier") t.Length = 1;
            Vars[name] = new TSqlVariable { Type = t, TypeText = typeText };
            Set(name, value);
        }

        public void Set(string name, object value)
        {
            CheckVariable(name);
            var v = Vars[name];
            v.Value = TSqlValue.Convert(value, v.Type, -1);
        }

        public object Resolve(string key)
        {
            switch (key)
            {
                case "@@identity": return Session.Identity;
                case "scope_identity": return ScopeIdentity;
                case "error_message": return Errors.Count > 0 ? (object)Errors.Peek().Message : DBNull.Value;
            }
            TSqlVariable v;
            if (Vars.TryGetValue(key, out v)) return v.Value;
            throw new TSqlException("Must declare the scalar variable \"" + key + "\".", 137);
        }

        public void DropTables()
        {
            foreach (string t in tables.Values)
                try { Session.NonQuery("DROP TABLE IF EXISTS temp." + TSqlTranslator.Q(t)); } catch (Exception) { }
            tables.Clear();
        }
    }

    internal sealed class TSqlArgument
    {
        public string Name;          // @name, or null for a positional argument
        public object Value = DBNull.Value;
        public bool IsDefault;
        public bool IsOutput;
        public Action<object> Output; // receives the parameter's value after the call
    }

    internal static class TSqlRunner
    {
        enum Flow { Next, Return }

        static readonly Dictionary<string, TSqlScript> ParseCache = new Dictionary<string, TSqlScript>();

        public static TSqlScript Parse(string text)
        {
            lock (ParseCache)
            {
                TSqlScript s;
                if (ParseCache.TryGetValue(text, out s)) return s;
            }
            var parser = new TSql150Parser(true);
            IList<ParseError> errors;
            TSqlFragment f;
            using (var reader = new StringReader(text)) f = parser.Parse(reader, out errors);
            if (errors != null && errors.Count > 0)
                throw new TSqlException(string.Join("; ", errors.Select(e => e.Message + " (line " + e.Line + ", column " + e.Column + ")")), 102);
            var script = (TSqlScript)f;
            lock (ParseCache)
            {
                if (ParseCache.Count > 2000) ParseCache.Clear();
                ParseCache[text] = script;
            }
            return script;
        }

        /// <summary>Runs a whole script (batches split by GO); each batch gets its own variables, the parameters included.</summary>
        public static void RunScript(TSqlSession session, string text, Action<TSqlFrame> declare)
        {
            var script = Parse(text);
            foreach (var batch in script.Batches)
            {
                var frame = new TSqlFrame(session);
                declare(frame);
                try { Run(batch.Statements, frame); }
                finally { frame.DropTables(); }
            }
        }

        static Flow Run(IList<TSqlStatement> list, TSqlFrame f)
        {
            foreach (var s in list)
            {
                var flow = Run(s, f);
                if (flow != Flow.Next) return flow;
            }
            return Flow.Next;
        }

        static TSqlException Wrap(Exception e)
        {
            var t = e as TSqlException;
            if (t != null) return t;
            string m = e.Message;
            if (e is SqliteException)
            {
                m = Regex.Replace(m, @"^SQLite error\s*", "").Trim();
                if (m.Length == 0) m = e.Message;
                var col = Regex.Match(m, @"no such column: (.*)");
                if (col.Success) m = "Invalid column name '" + col.Groups[1].Value + "'. (" + m + ")";
                var tab = Regex.Match(m, @"no such table: (.*)");
                if (tab.Success) m = "Invalid object name '" + tab.Groups[1].Value + "'. (" + m + ")";
            }
            // Every error raised by SQLite gets number 50000, even when its text is turned into
            // SQL Server's wording. SQL Server reports an invalid column as error 207 and an
            // invalid object as error 208.
            return new TSqlException(m, 50000);
        }

        static Flow Run(TSqlStatement s, TSqlFrame f)
        {
            try { return RunStatement(s, f); }
            catch (TSqlException) { throw; }
            catch (Exception e) { throw Wrap(e); }
        }

        static Flow RunStatement(TSqlStatement s, TSqlFrame f)
        {
            var session = f.Session;

            var select = s as SelectStatement;
            if (select != null) { Select(select, f); return Flow.Next; }

            var insert = s as InsertStatement;
            if (insert != null) { Insert(insert, f); return Flow.Next; }

            var update = s as UpdateStatement;
            if (update != null)
            {
                // Unlike SQL Server, which accepts a WITH clause and an OUTPUT clause on UPDATE,
                // this stub throws for both. DELETE, INSERT and SELECT below turn down their like
                // forms in the same way.
                if (update.WithCtesAndXmlNamespaces != null || update.UpdateSpecification.OutputClause != null) throw Unsupported(s);
                var t = new TSqlTranslator(f);
                string assign;
                string sql = t.Update(update.UpdateSpecification, out assign);
                if (assign != null) AssignFromQuery(assign, t, f);
                if (sql != null) Execute(sql, t, f);
                return Flow.Next;
            }

            var delete = s as DeleteStatement;
            if (delete != null)
            {
                if (delete.WithCtesAndXmlNamespaces != null || delete.DeleteSpecification.OutputClause != null) throw Unsupported(s);
                var t = new TSqlTranslator(f);
                Execute(t.Delete(delete.DeleteSpecification), t, f);
                return Flow.Next;
            }

            var declare = s as DeclareVariableStatement;
            if (declare != null)
            {
                foreach (var d in declare.Declarations)
                {
                    if (d.DataType == null || d is ProcedureParameter) throw Unsupported(s);
                    object value = d.Value != null ? Eval(d.Value, f) : DBNull.Value;
                    // SQL Server rejects a second DECLARE of the same name in one batch with error
                    // 134. This stub accepts it instead: with no initial value it keeps the old
                    // variable and value, and with one it redeclares the variable and overwrites
                    // the value.
                    if (f.Vars.ContainsKey(d.VariableName.Value) && d.Value == null) continue;
                    f.Declare(d.VariableName.Value, TSqlTranslator.TypeText(d.DataType), value);
                }
                return Flow.Next;
            }

            var declareTable = s as DeclareTableVariableStatement;
            if (declareTable != null)
            {
                string name = declareTable.Body.VariableName.Value;
                string table = session.NewName("__tv");
                var t = new TSqlTranslator(f);
                Execute(t.TableDefinition(table, declareTable.Body.Definition, true), t, f);
                f.AddTableVariable(name, table);
                return Flow.Next;
            }

            var set = s as SetVariableStatement;
            if (set != null)
            {
                if (set.Expression == null || set.Identifier != null || set.FunctionCallExists || set.AssignmentKind != AssignmentKind.Equals) throw Unsupported(s);
                string name = set.Variable.Name;
                f.CheckVariable(name);
                object value = Eval(set.Expression, f);
                f.Set(name, value);
                return Flow.Next;
            }

            var ifs = s as IfStatement;
            if (ifs != null)
            {
                if (Test(ifs.Predicate, f)) return Run(ifs.ThenStatement, f);
                return ifs.ElseStatement != null ? Run(ifs.ElseStatement, f) : Flow.Next;
            }

            var wh = s as WhileStatement;
            if (wh != null)
            {
                int guard = 0;
                while (Test(wh.Predicate, f))
                {
                    // SQL Server puts no cap on WHILE iterations. This stub throws once a loop
                    // passes ten million rounds.
                    if (++guard > 10000000) throw new TSqlException("WHILE loop runs away.");
                    var flow = wh.Statement != null ? Run(wh.Statement, f) : Flow.Next;
                    if (flow == Flow.Return) return flow;
                }
                return Flow.Next;
            }

            var block = s as BeginEndBlockStatement;
            if (block != null) return Run(block.StatementList.Statements, f);

            var tc = s as TryCatchStatement;
            if (tc != null)
            {
                Flow flow;
                try { flow = Run(tc.TryStatements.Statements, f); }
                catch (TSqlException e)
                {
                    f.Errors.Push(e);
                    try { flow = Run(tc.CatchStatements.Statements, f); }
                    finally { f.Errors.Pop(); }
                }
                return flow;
            }

            if (s is BeginTransactionStatement)
            {
                if (session.TranCount == 0) session.NonQuery("BEGIN");
                session.TranCount++;
                return Flow.Next;
            }
            if (s is CommitTransactionStatement)
            {
                if (session.TranCount == 0) throw new TSqlException("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
                if (--session.TranCount == 0) session.NonQuery("COMMIT");
                return Flow.Next;
            }
            var rollback = s as RollbackTransactionStatement;
            if (rollback != null)
            {
                if (session.TranCount == 0) throw new TSqlException("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
                session.NonQuery("ROLLBACK");
                session.TranCount = 0;
                return Flow.Next;
            }

            var raise = s as RaiseErrorStatement;
            if (raise != null)
            {
                // Only the message and severity are read. The state and any substitution arguments
                // are ignored, so placeholders such as %s or %d stay in the text, where SQL Server
                // fills them in. A numeric message id becomes the text "Error N" rather than the
                // registered message. A severity of 10 or less is dropped silently, while SQL
                // Server still sends it as an informational message.
                object msg = Eval(raise.FirstParameter, f);
                long severity = Convert.ToInt64(TSqlValue.Convert(Eval(raise.SecondParameter, f), new TSqlType { Name = "int" }, -1));
                string text = msg is long ? "Error " + msg : TSqlValue.ToText(msg) ?? "";
                if (severity <= 10) return Flow.Next;
                throw new TSqlException(text, msg is long ? (int)(long)msg : 50000);
            }

            var ret = s as ReturnStatement;
            if (ret != null)
            {
                f.ReturnValue = ret.Expression != null ? TSqlValue.Convert(Eval(ret.Expression, f), new TSqlType { Name = "int" }, -1) : 0L;
                return Flow.Return;
            }

            var exec = s as ExecuteStatement;
            if (exec != null) { Exec(exec.ExecuteSpecification, f); return Flow.Next; }

            var createTable = s as CreateTableStatement;
            if (createTable != null)
            {
                string name = createTable.SchemaObjectName.BaseIdentifier.Value;
                // SQL Server supports local temporary tables named with #. This stub throws for
                // them.
                if (name.StartsWith("#")) throw Unsupported(s);
                var t = new TSqlTranslator(f);
                Execute(t.TableDefinition(name, createTable.Definition, false), t, f);
                session.Forget();
                return Flow.Next;
            }

            var proc = s as CreateProcedureStatement;
            if (proc != null)
            {
                string name = proc.ProcedureReference.Name.BaseIdentifier.Value;
                string body = TSqlTranslator.Text(s);
                // SQL Server fails a CREATE PROCEDURE for a name that already exists, with error
                // 2714. This stub silently replaces the stored body instead.
                session.Scalar("INSERT OR REPLACE INTO __Procedure (Name, Body) VALUES (@a0, @a1)", name, body);
                return Flow.Next;
            }

            throw Unsupported(s);
        }


        static TSqlException Unsupported(TSqlFragment f)
        {
            string text = TSqlTranslator.Text(f);
            if (text.Length > 200) text = text.Substring(0, 200) + "...";
            return new TSqlException("The SQL Server stand-in does not support " + f.GetType().Name + ": " + text);
        }

        // ---------------------------------------------------------------- running SQL

        /// <summary>A value bound to SQLite: long, double, string, byte[] or DBNull.</summary>
        public static object Bind(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is int || v is short || v is byte || v is sbyte || v is uint || v is ushort) return Convert.ToInt64(v);
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is decimal || v is float) return Convert.ToDouble(v);
            if (v is DateTime) return TSqlValue.DateText((DateTime)v);
            if (v is Guid) return v.ToString().ToUpperInvariant();
            if (v is TimeSpan) return ((TimeSpan)v).ToString();
            return v;
        }

        static SqliteCommand Command(string sql, TSqlTranslator t, TSqlFrame f)
        {
            var cmd = f.Session.Conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < t.Params.Count; i++)
                cmd.Parameters.Add(new SqliteParameter("@p" + i, Bind(f.Resolve(t.Params[i]))));
            TSqlValue.PendingError = null;
            return cmd;
        }

        static void CheckPending()
        {
            string e = TSqlValue.PendingError;
            if (e != null) { TSqlValue.PendingError = null; throw new TSqlException(e); }
        }

        /// <summary>Runs one statement under a savepoint: a statement that fails, whichever way, changes nothing (as in SQL Server).</summary>
        static int Execute(string sql, TSqlTranslator t, TSqlFrame f)
        {
            f.Session.NonQuery("SAVEPOINT __statement");
            using (var cmd = Command(sql, t, f))
            {
                int n;
                try
                {
                    try { n = cmd.ExecuteNonQuery(); }
                    catch (SqliteException e) { CheckPending(); throw Wrap(e); }
                    CheckPending();
                }
                catch (Exception)
                {
                    f.Session.NonQuery("ROLLBACK TO __statement");
                    f.Session.NonQuery("RELEASE __statement");
                    throw;
                }
                f.Session.NonQuery("RELEASE __statement");
                return n;
            }
        }

        /// <summary>Raw value read from SQLite.</summary>
        static object Value(object v) { return v ?? DBNull.Value; }

        public static object Eval(ScalarExpression e, TSqlFrame f)
        {
            var lit = e as StringLiteral;
            if (lit != null) return lit.Value;
            var i = e as IntegerLiteral;
            if (i != null) { long l; if (long.TryParse(i.Value, out l)) return l; }
            if (e is NullLiteral) return DBNull.Value;
            var v = e as VariableReference;
            if (v != null) return f.Resolve(v.Name);
            var t = new TSqlTranslator(f);
            string sql = "SELECT " + t.Scalar(e);
            using (var cmd = Command(sql, t, f))
            {
                object r;
                try { r = cmd.ExecuteScalar(); }
                catch (SqliteException x) { CheckPending(); throw Wrap(x); }
                CheckPending();
                return Value(r);
            }
        }

        static bool Test(BooleanExpression b, TSqlFrame f)
        {
            var t = new TSqlTranslator(f);
            string sql = "SELECT CASE WHEN " + t.Bool(b) + " THEN 1 ELSE 0 END";
            using (var cmd = Command(sql, t, f))
            {
                object r;
                try { r = cmd.ExecuteScalar(); }
                catch (SqliteException x) { CheckPending(); throw Wrap(x); }
                CheckPending();
                return Convert.ToInt64(r) == 1;
            }
        }

        static void AssignFromQuery(string sql, TSqlTranslator t, TSqlFrame f)
        {
            using (var cmd = Command(sql, t, f))
            {
                try
                {
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                            for (int k = 0; k < t.Assigned.Count; k++) f.Set(t.Assigned[k], RawValue(r, k));
                }
                catch (SqliteException x) { CheckPending(); throw Wrap(x); }
                CheckPending();
            }
        }

        static object RawValue(SqliteDataReader r, int k)
        {
            if (r.IsDBNull(k)) return DBNull.Value;
            try { return r.GetValue(k); }
            catch (Exception) { return r.GetString(k); }
        }

        static void Select(SelectStatement s, TSqlFrame f)
        {
            // SELECT ... INTO and SELECT with a WITH clause throw here, though SQL Server runs
            // both.
            if (s.WithCtesAndXmlNamespaces != null || s.Into != null) throw Unsupported(s);
            var t = new TSqlTranslator(f);
            string sql = t.Query(s.QueryExpression, true);
            if (t.Assigned.Count > 0) { AssignFromQuery(sql, t, f); return; }
            using (var cmd = Command(sql, t, f))
            {
                DataTable table;
                try
                {
                    using (var r = cmd.ExecuteReader()) table = ReadTable(r, t.Hints);
                }
                catch (SqliteException x) { CheckPending(); throw Wrap(x); }
                CheckPending();
                f.Session.Results.Add(table);
            }
        }

        static void Insert(InsertStatement s, TSqlFrame f)
        {
            var spec = s.InsertSpecification;
            if (s.WithCtesAndXmlNamespaces != null || spec.OutputClause != null || spec.OutputIntoClause != null) throw Unsupported(s);
            var t = new TSqlTranslator(f);
            string sql = t.Insert(spec);
            long n = Execute(sql, t, f);
            if (n > 0)
            {
                string plain;
                var named = spec.Target as NamedTableReference;
                if (named != null) plain = t.PlainTableName(named.SchemaObject);
                else plain = f.TableVariable(((VariableTableReference)spec.Target).Variable.Name);
                if (f.Session.Columns(plain).Any(c => c.Identity))
                {
                    object id = f.Session.Scalar("SELECT last_insert_rowid()");
                    f.Session.Identity = id;
                    f.ScopeIdentity = id;
                }
            }
        }

        // ---------------------------------------------------------------- EXEC

        static void Exec(ExecuteSpecification spec, TSqlFrame f)
        {
            var strings = spec.ExecutableEntity as ExecutableStringList;
            if (strings != null)
            {
                var sb = new StringBuilder();
                foreach (var part in strings.Strings) sb.Append(TSqlValue.ToText(Eval(part, f)));
                Dynamic(sb.ToString(), f);
                return;
            }
            var pr = spec.ExecutableEntity as ExecutableProcedureReference;
            if (pr == null || pr.ProcedureReference.ProcedureReference == null || spec.Variable != null) throw Unsupported(spec);
            string name = pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
            var args = new List<TSqlArgument>();
            foreach (var p in pr.Parameters)
            {
                var a = new TSqlArgument { Name = p.Variable != null ? p.Variable.Name : null, IsOutput = p.IsOutput };
                if (p.ParameterValue is DefaultLiteral) a.IsDefault = true;
                else
                {
                    var id = p.ParameterValue as ColumnReferenceExpression;
                    a.Value = id != null && id.MultiPartIdentifier != null && id.MultiPartIdentifier.Identifiers.Count == 1
                        ? id.MultiPartIdentifier.Identifiers[0].Value : Eval(p.ParameterValue, f);
                }
                var target = p.ParameterValue as VariableReference;
                if (p.IsOutput && target != null) a.Output = v => f.Set(target.Name, v);
                args.Add(a);
            }
            Call(name, args, f.Session);
        }

        /// <summary>EXEC(@sql): the text runs as a batch of its own (own variables, same session).</summary>
        static void Dynamic(string text, TSqlFrame f)
        {
            RunScript(f.Session, text, x => { });
        }

        static readonly Dictionary<string, ProcedureStatementBody> ProcCache = new Dictionary<string, ProcedureStatementBody>();

        /// <summary>Calls a stored procedure kept in __Procedure; gives its RETURN value.</summary>
        public static object Call(string name, List<TSqlArgument> args, TSqlSession session)
        {
            object text = session.Scalar("SELECT Body FROM __Procedure WHERE Name = @a0", name);
            if (text == null || text is DBNull) throw new TSqlException("Could not find stored procedure '" + name + "'.", 2812);
            ProcedureStatementBody body;
            lock (ProcCache)
                if (!ProcCache.TryGetValue((string)text, out body)) body = null;
            if (body == null)
            {
                body = (ProcedureStatementBody)Parse((string)text).Batches[0].Statements[0];
                lock (ProcCache) ProcCache[(string)text] = body;
            }
            if (session.Depth >= 32) throw new TSqlException("Maximum stored procedure nesting level exceeded (limit 32).", 217);
            var frame = new TSqlFrame(session);
            var outputs = new List<KeyValuePair<string, TSqlArgument>>();
            Bind(body, args, frame, outputs, name);
            session.Depth++;
            try { Run(body.StatementList.Statements, frame); }
            finally { session.Depth--; frame.DropTables(); }
            foreach (var o in outputs) if (o.Value.Output != null) o.Value.Output(frame.Vars[o.Key].Value);
            return frame.ReturnValue ?? 0L;
        }

        static void Bind(ProcedureStatementBody body, List<TSqlArgument> args, TSqlFrame frame, List<KeyValuePair<string, TSqlArgument>> outputs, string name)
        {
            var ps = body.Parameters;
            var used = new HashSet<TSqlArgument>();
            for (int i = 0; i < ps.Count; i++)
            {
                var p = ps[i];
                string pname = p.VariableName.Value;
                TSqlArgument a = args.FirstOrDefault(x => x.Name != null && x.Name.Equals(pname, StringComparison.OrdinalIgnoreCase));
                if (a == null && i < args.Count && args[i].Name == null) a = args[i];
                string type = TSqlTranslator.TypeText(p.DataType);
                if (a != null && !a.IsDefault)
                {
                    frame.Declare(pname, type, a.Value);
                    used.Add(a);
                }
                else if (p.Value != null) { frame.Declare(pname, type, Eval(p.Value, frame)); if (a != null) used.Add(a); }
                else if (a != null && a.IsOutput) { frame.Declare(pname, type, DBNull.Value); used.Add(a); }
                else throw new TSqlException("Procedure or function '" + name + "' expects parameter '" + pname + "', which was not supplied.", 201);
                if (a != null && a.IsOutput) outputs.Add(new KeyValuePair<string, TSqlArgument>(pname, a));
            }
            foreach (var a in args)
                if (!used.Contains(a))
                    throw new TSqlException(a.Name != null ? a.Name + " is not a parameter for procedure " + name + "." : "Procedure or function " + name + " has too many arguments specified.", 8145);
        }

        // ---------------------------------------------------------------- result tables

        static Type ClrType(TSqlType t)
        {
            switch (t.Name)
            {
                case "int": return typeof(int);
                case "bigint": case "integer": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "decimal": case "numeric": case "money": case "smallmoney": return typeof(decimal);
                case "float": return typeof(double);
                case "real": return typeof(float);
                case "date": case "datetime": case "smalldatetime": case "datetime2": return typeof(DateTime);
                case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": return typeof(byte[]);
            }
            if (t.IsText) return typeof(string);
            return null;
        }

        static object ToClr(object v, Type type, TSqlType t)
        {
            if (v is DBNull) return v;
            if (type == typeof(string)) return TSqlValue.ToText(v);
            if (type == typeof(DateTime)) return TSqlValue.ToDate(v);
            if (type == typeof(bool)) return v is bool ? v : Convert.ToInt64(TSqlValue.Convert(v, new TSqlType { Name = "bit" }, -1)) != 0;
            if (type == typeof(byte[])) return v is byte[] ? v : System.Text.Encoding.UTF8.GetBytes(TSqlValue.ToText(v));
            if (type == typeof(decimal))
            {
                decimal d = v is string ? decimal.Parse((string)v, System.Globalization.NumberStyles.Float, TSqlValue.Inv) : Convert.ToDecimal(v, TSqlValue.Inv);
                int scale = t == null ? -1 : t.Name == "money" || t.Name == "smallmoney" ? 4 : t.Scale;
                if (scale >= 0 && scale <= 28) d = decimal.Round(d, scale, MidpointRounding.AwayFromZero) + new decimal(0, 0, 0, false, (byte)scale);
                return d;
            }
            if (v is string) v = TSqlValue.ToNumber(v);
            return Convert.ChangeType(v, type, TSqlValue.Inv);
        }

        /// <summary>A result set as a DataTable: column names as SQL Server gives them, types from the declared
        /// column types, the CAST/CONVERT hints, or else the values.</summary>
        public static DataTable ReadTable(SqliteDataReader r, Dictionary<string, string> hints)
        {
            int n = r.FieldCount;
            var rows = new List<object[]>();
            while (r.Read())
            {
                var row = new object[n];
                for (int k = 0; k < n; k++) row[k] = RawValue(r, k);
                rows.Add(row);
            }
            var table = new DataTable();
            for (int k = 0; k < n; k++)
            {
                string name = r.GetName(k);
                string decl = r.GetDataTypeName(k);
                string hint;
                if (hints.TryGetValue(name, out hint) && !string.IsNullOrEmpty(hint)) decl = hint;
                TSqlType t = string.IsNullOrEmpty(decl) ? null : TSqlType.Parse(decl);
                Type type = t != null ? ClrType(t) : null;
                // The column type comes from the declared type or hint where it maps, and
                // otherwise from the values read. A column with no non-null values, mixed values,
                // or a value that fails conversion becomes string. SQL Server, by contrast, always
                // types a result column from its declared type.
                if (type == null)
                {
                    var values = rows.Select(x => x[k]).Where(x => !(x is DBNull)).ToList();
                    if (values.Count == 0) type = typeof(string);
                    else if (values.All(x => x is long || x is int)) type = typeof(long);
                    else if (values.All(x => x is long || x is int || x is double || x is decimal)) type = typeof(decimal);
                    else if (values.All(x => x is DateTime)) type = typeof(DateTime);
                    else if (values.All(x => x is bool)) type = typeof(bool);
                    else type = typeof(string);
                }
                bool ok = true;
                var converted = new object[rows.Count];
                for (int i = 0; i < rows.Count && ok; i++)
                {
                    try { converted[i] = ToClr(rows[i][k], type, t); }
                    catch (Exception) { ok = false; }
                }
                if (!ok)
                {
                    type = typeof(string);
                    for (int i = 0; i < rows.Count; i++) converted[i] = rows[i][k] is DBNull ? (object)DBNull.Value : TSqlValue.ToText(rows[i][k]);
                }
                for (int i = 0; i < rows.Count; i++) rows[i][k] = converted[i];
                string unique = name;
                for (int j = 1; table.Columns.Contains(unique); j++) unique = name + j;
                table.Columns.Add(unique, type);
            }
            table.BeginLoadData();
            foreach (var row in rows) table.Rows.Add(row);
            table.EndLoadData();
            return table;
        }
    }
}
