// Stand-in for SQL Server (part of the maker's DataSource stand-in): turns the T-SQL syntax tree of
// Microsoft.SqlServer.TransactSql.ScriptDom into SQLite SQL text. T-SQL variables become SQLite
// parameters; what SQLite lacks is done by the functions of TSqlFunctions.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace COSystemLib
{
    internal sealed class TSqlTranslator
    {
        readonly TSqlFrame frame;

        /// <summary>Parameter names used in the SQL text (@p0, @p1...) and what they stand for
        /// (a variable "@x", a global "@@identity" or "error_message").</summary>
        public readonly List<string> Params = new List<string>();
        /// <summary>Result column name → T-SQL type, for expression columns whose type is known.</summary>
        public readonly Dictionary<string, string> Hints = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Variables assigned by a SELECT @v = ... or an UPDATE ... SET @v = ..., in column order.</summary>
        public readonly List<string> Assigned = new List<string>();

        int unnamed;
        // APPLY (SELECT name = expr) tables of the queries being translated: alias → column → SQL.
        readonly List<Dictionary<string, List<KeyValuePair<string, string>>>> applies = new List<Dictionary<string, List<KeyValuePair<string, string>>>>();

        // "T.c" of each @x.nodes('path') T(c) in the text: its rows hold one element each.
        readonly HashSet<string> nodeColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public TSqlTranslator(TSqlFrame frame) { this.frame = frame; }

        static TSqlException Unsupported(TSqlFragment f)
        {
            return new TSqlException("The SQL Server stand-in does not support " + f.GetType().Name + ": " + Text(f), 50000);
        }

        public static string Text(TSqlFragment f)
        {
            if (f == null || f.ScriptTokenStream == null) return "";
            var sb = new StringBuilder();
            for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex && i >= 0; i++) sb.Append(f.ScriptTokenStream[i].Text);
            return sb.ToString();
        }

        public static string Q(string name) { return "[" + name.Replace("]", "") + "]"; }

        public static string Lit(string s) { return "'" + s.Replace("'", "''") + "'"; }

        string Param(string key)
        {
            int i = Params.IndexOf(key);
            if (i < 0) { Params.Add(key); i = Params.Count - 1; }
            return "@p" + i;
        }

        // ---------------------------------------------------------------- tables

        public string TableName(SchemaObjectName name)
        {
            string b = name.BaseIdentifier.Value;
            if (b.StartsWith("@")) return Q(frame.TableVariable(b));
            return Q(b);
        }

        /// <summary>The SQLite name of a table given by name, for schema look-ups.</summary>
        public string PlainTableName(SchemaObjectName name)
        {
            string b = name.BaseIdentifier.Value;
            return b.StartsWith("@") ? frame.TableVariable(b) : b;
        }

        sealed class Source { public string Alias; public string Table; public bool IsApply; }

        string From(FromClause from, List<Source> sources)
        {
            if (from == null) return "";
            return " FROM " + string.Join(", ", from.TableReferences.Select(t => Table(t, sources)));
        }

        string Table(TableReference t, List<Source> sources)
        {
            var named = t as NamedTableReference;
            if (named != null)
            {
                string alias = named.Alias != null ? named.Alias.Value : null;
                sources.Add(new Source { Alias = alias ?? named.SchemaObject.BaseIdentifier.Value, Table = PlainTableName(named.SchemaObject) });
                return TableName(named.SchemaObject) + (alias != null ? " AS " + Q(alias) : "");
            }
            var tv = t as VariableTableReference;
            if (tv != null)
            {
                string alias = tv.Alias != null ? tv.Alias.Value : tv.Variable.Name;
                sources.Add(new Source { Alias = alias, Table = frame.TableVariable(tv.Variable.Name) });
                return Q(frame.TableVariable(tv.Variable.Name)) + " AS " + Q(alias);
            }
            var qj = t as QualifiedJoin;
            if (qj != null)
            {
                string kind;
                switch (qj.QualifiedJoinType)
                {
                    case QualifiedJoinType.LeftOuter: kind = " LEFT JOIN "; break;
                    case QualifiedJoinType.Inner: kind = " JOIN "; break;
                    // Only inner and left outer joins are translated. RIGHT and FULL OUTER joins
                    // throw here, while SQL Server runs them.
                    default: throw Unsupported(qj);
                }
                string left = Table(qj.FirstTableReference, sources);
                string right = Table(qj.SecondTableReference, sources);
                return left + kind + right + " ON " + Bool(qj.SearchCondition);
            }
            var uj = t as UnqualifiedJoin;
            if (uj != null)
            {
                string left = Table(uj.FirstTableReference, sources);
                // APPLY of (SELECT name = expr, ...) without FROM: one row per left row, its columns are expressions
                // over the left side; they are put in place of the references to them.
                var dt = uj.SecondTableReference as QueryDerivedTable;
                var spec = dt != null ? dt.QueryExpression as QuerySpecification : null;
                // CROSS JOIN, and APPLY of a table, of a table-valued function, or of a subquery
                // with FROM or WHERE, throw here, while SQL Server runs them. CROSS APPLY and
                // OUTER APPLY are not told apart.
                if (spec == null || spec.FromClause != null || spec.WhereClause != null)
                    throw Unsupported(uj);
                var cols = new List<KeyValuePair<string, string>>();
                foreach (var e in spec.SelectElements)
                {
                    var se = e as SelectScalarExpression;
                    if (se == null) throw Unsupported(e);
                    string name = se.ColumnName != null ? se.ColumnName.Value : ColumnNameOf(se.Expression);
                    cols.Add(new KeyValuePair<string, string>(name ?? "Column" + (cols.Count + 1), "(" + Scalar(se.Expression) + ")"));
                }
                applies[applies.Count - 1][dt.Alias.Value] = cols;
                sources.Add(new Source { Alias = dt.Alias.Value, IsApply = true });
                return left;
            }
            var qd = t as QueryDerivedTable;
            if (qd != null)
            {
                string alias = qd.Alias != null ? qd.Alias.Value : "__d" + unnamed++;
                sources.Add(new Source { Alias = alias });
                string q = Query(qd.QueryExpression, false);
                // A column list on a derived table, as in (SELECT ...) AS d(a, b), throws here,
                // although SQL Server accepts it.
                if (qd.Columns != null && qd.Columns.Count > 0) throw Unsupported(qd);
                return "(" + q + ") AS " + Q(alias);
            }
            var vm = t as VariableMethodCallTableReference;
            if (vm != null)
            {
                // @x.nodes('path') T(c): the nodes are found here (System.Xml); each row's c is one node's XML.
                var path = vm.Parameters.Count == 1 ? vm.Parameters[0] as StringLiteral : null;
                if (!vm.MethodName.Value.Equals("nodes", StringComparison.OrdinalIgnoreCase) || path == null || vm.Alias == null || vm.Columns.Count != 1) throw Unsupported(t);
                frame.CheckVariable(vm.Variable.Name);
                object xml = frame.Resolve(vm.Variable.Name);
                var rows = new List<string>();
                if (!TSqlValue.IsNull(xml))
                {
                    var found = TSqlXml.Evaluate(TSqlValue.ToText(xml), path.Value, false) as System.Xml.XPath.XPathNodeIterator;
                    if (found == null) throw new TSqlException("XQuery [nodes()]: The argument of nodes() must be a sequence of nodes.", 2374);
                    while (found.MoveNext()) rows.Add(found.Current.OuterXml);
                }
                nodeColumns.Add(vm.Alias.Value + "." + vm.Columns[0].Value);
                sources.Add(new Source { Alias = vm.Alias.Value });
                return "(WITH [__d](" + Q(vm.Columns[0].Value) + ") AS (" + (rows.Count == 0 ? "SELECT NULL WHERE 0" : "VALUES " + string.Join(", ", rows.Select(x => "(" + Lit(x) + ")")))
                    + ") SELECT * FROM [__d]) AS " + Q(vm.Alias.Value);
            }
            throw Unsupported(t);
        }

        static string ColumnNameOf(ScalarExpression e)
        {
            var c = e as ColumnReferenceExpression;
            if (c != null && c.ColumnType == ColumnType.Regular && c.MultiPartIdentifier != null)
                return c.MultiPartIdentifier.Identifiers.Last().Value;
            return null;
        }

        // ---------------------------------------------------------------- queries

        /// <summary>A query expression as SQLite SELECT text. top: the statement's own result (names and hints recorded).</summary>
        public string Query(QueryExpression q, bool top)
        {
            var spec = q as QuerySpecification;
            if (spec != null) return Spec(spec, top, null);
            // Only a single SELECT is translated. UNION, EXCEPT and INTERSECT throw here, although
            // SQL Server supports them.
            throw Unsupported(q);
        }

        string Spec(QuerySpecification s, bool top, string selectList)
        {
            applies.Add(new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase));
            try
            {
                var sources = new List<Source>();
                string from = From(s.FromClause, sources);
                var sb = new StringBuilder("SELECT ");
                if (s.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
                sb.Append(selectList ?? SelectList(s.SelectElements, sources, top));
                sb.Append(from);
                if (s.WhereClause != null) sb.Append(" WHERE ").Append(Bool(s.WhereClause.SearchCondition));
                if (s.GroupByClause != null)
                    sb.Append(" GROUP BY ").Append(string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g =>
                    {
                        var eg = g as ExpressionGroupingSpecification;
                        // GROUP BY ROLLUP, CUBE, GROUPING SETS and GROUP BY () throw here, while
                        // SQL Server supports them.
                        if (eg == null) throw Unsupported(g);
                        return Scalar(eg.Expression);
                    })));
                if (s.HavingClause != null) sb.Append(" HAVING ").Append(Bool(s.HavingClause.SearchCondition));
                sb.Append(OrderBy(s.OrderByClause));
                sb.Append(Offset(s.OffsetClause, s.TopRowFilter));
                return sb.ToString();
            }
            finally { applies.RemoveAt(applies.Count - 1); }
        }

        string SelectList(IList<SelectElement> elements, List<Source> sources, bool top)
        {
            var parts = new List<string>();
            foreach (var e in elements)
            {
                var star = e as SelectStarExpression;
                if (star != null)
                {
                    var cur = applies[applies.Count - 1];
                    if (star.Qualifier != null)
                    {
                        string q = star.Qualifier.Identifiers.Last().Value;
                        List<KeyValuePair<string, string>> cols;
                        if (cur.TryGetValue(q, out cols)) parts.AddRange(cols.Select(c => c.Value + " AS " + Q(c.Key)));
                        else parts.Add(Q(q) + ".*");
                    }
                    else if (cur.Count == 0) parts.Add("*");
                    else
                        foreach (var src in sources)
                        {
                            if (src.IsApply) parts.AddRange(cur[src.Alias].Select(c => c.Value + " AS " + Q(c.Key)));
                            else parts.Add(Q(src.Alias) + ".*");
                        }
                    continue;
                }
                var sc = e as SelectScalarExpression;
                if (sc != null)
                {
                    string name = sc.ColumnName != null ? sc.ColumnName.Value : ColumnNameOf(sc.Expression);
                    if (name == null) name = "Column" + (++unnamed);
                    if (top)
                    {
                        string hint = Hint(sc.Expression);
                        if (hint != null) Hints[name] = hint;
                    }
                    parts.Add(Scalar(sc.Expression) + " AS " + Q(name));
                    continue;
                }
                var sv = e as SelectSetVariable;
                if (sv != null && top)
                {
                    string value = Scalar(sv.Expression);
                    if (sv.AssignmentKind != AssignmentKind.Equals) throw Unsupported(sv);
                    frame.CheckVariable(sv.Variable.Name);
                    Assigned.Add(sv.Variable.Name);
                    parts.Add(value + " AS [__v" + Assigned.Count + "]");
                    continue;
                }
                throw Unsupported(e);
            }
            return string.Join(", ", parts);
        }

        string OrderBy(OrderByClause o)
        {
            if (o == null) return "";
            return " ORDER BY " + string.Join(", ", o.OrderByElements.Select(e =>
                Scalar(e.Expression) + (e.SortOrder == SortOrder.Descending ? " DESC" : "")));
        }

        string Offset(OffsetClause o, TopRowFilter top)
        {
            // OFFSET ... FETCH throws here, and so does TOP with PERCENT or WITH TIES. SQL Server
            // supports all of these. Only a plain TOP n is turned into LIMIT.
            if (o != null) throw Unsupported(o);
            if (top != null)
            {
                if (top.Percent || top.WithTies) throw Unsupported(top);
                return " LIMIT " + Scalar(top.Expression);
            }
            return "";
        }

        /// <summary>A subquery with FOR XML AUTO: the concatenated XML text.</summary>
        string ForXml(QuerySpecification s, XmlForClause x)
        {
            foreach (var o in x.Options)
                if (o.OptionKind != XmlForClauseOptions.Auto) throw Unsupported(x);
            applies.Add(new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase));
            var sources = new List<Source>();
            string piece;
            try
            {
                From(s.FromClause, sources);
                var attrs = new List<string>();
                string element = null;
                foreach (var e in s.SelectElements)
                {
                    var sc = e as SelectScalarExpression;
                    if (sc == null) throw Unsupported(e);
                    string name = sc.ColumnName != null ? sc.ColumnName.Value : ColumnNameOf(sc.Expression);
                    string v = Scalar(sc.Expression);
                    if (element == null) element = AutoElement(sc.Expression, sources);
                    attrs.Add("tsql_xattr(" + Lit(name ?? "Column" + (attrs.Count + 1)) + ", " + v + ")");
                }
                string row = element ?? (sources.Count > 0 ? sources[0].Alias : "row");
                piece = "'<" + row + "' || " + (attrs.Count == 0 ? "''" : string.Join(" || ", attrs)) + " || '/>'";
            }
            finally { applies.RemoveAt(applies.Count - 1); }
            string inner = Spec(s, false, piece + " AS [__x]");
            string sql = "(SELECT group_concat([__x], '') FROM (" + inner + "))";
            return sql;
        }

        /// <summary>FOR XML AUTO names the element after the alias of the table of the first column.</summary>
        string AutoElement(ScalarExpression e, List<Source> sources)
        {
            var c = e as ColumnReferenceExpression;
            if (c == null || c.MultiPartIdentifier == null) return null;
            var ids = c.MultiPartIdentifier.Identifiers;
            if (ids.Count >= 2) return ids[ids.Count - 2].Value;
            string col = ids[0].Value;
            foreach (var src in sources)
                if (src.Table != null && frame.Session.Columns(src.Table).Any(k => k.Name.Equals(col, StringComparison.OrdinalIgnoreCase)))
                    return src.Alias;
            return null;
        }

        // ---------------------------------------------------------------- conditions

        public string Bool(BooleanExpression b)
        {
            var cmp = b as BooleanComparisonExpression;
            if (cmp != null)
            {
                string op;
                switch (cmp.ComparisonType)
                {
                    case BooleanComparisonType.Equals: op = " = "; break;
                    case BooleanComparisonType.NotEqualToBrackets: case BooleanComparisonType.NotEqualToExclamation: op = " <> "; break;
                    case BooleanComparisonType.GreaterThan: op = " > "; break;
                    case BooleanComparisonType.LessThan: op = " < "; break;
                    case BooleanComparisonType.GreaterThanOrEqualTo: case BooleanComparisonType.NotLessThan: op = " >= "; break;
                    case BooleanComparisonType.LessThanOrEqualTo: case BooleanComparisonType.NotGreaterThan: op = " <= "; break;
                    default: throw Unsupported(b);
                }
                return Scalar(cmp.FirstExpression) + op + Scalar(cmp.SecondExpression);
            }
            var bin = b as BooleanBinaryExpression;
            if (bin != null)
                return Bool(bin.FirstExpression) + (bin.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bin.SecondExpression);
            var not = b as BooleanNotExpression;
            if (not != null) return "NOT (" + Bool(not.Expression) + ")";
            var par = b as BooleanParenthesisExpression;
            if (par != null) return "(" + Bool(par.Expression) + ")";
            var isnull = b as BooleanIsNullExpression;
            if (isnull != null) return Scalar(isnull.Expression) + (isnull.IsNot ? " IS NOT NULL" : " IS NULL");
            var tern = b as BooleanTernaryExpression;
            if (tern != null)
                return Scalar(tern.FirstExpression) + (tern.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ")
                    + Scalar(tern.SecondExpression) + " AND " + Scalar(tern.ThirdExpression);
            var inp = b as InPredicate;
            if (inp != null)
            {
                string list = inp.Subquery != null ? Query(inp.Subquery.QueryExpression, false) : string.Join(", ", inp.Values.Select(Scalar));
                return Scalar(inp.Expression) + (inp.NotDefined ? " NOT IN (" : " IN (") + list + ")";
            }
            var like = b as LikePredicate;
            if (like != null)
                return Scalar(like.FirstExpression) + (like.NotDefined ? " NOT LIKE " : " LIKE ") + Scalar(like.SecondExpression)
                    + (like.EscapeExpression != null ? " ESCAPE " + Scalar(like.EscapeExpression) : "");
            var ex = b as ExistsPredicate;
            if (ex != null) return "EXISTS (" + Query(ex.Subquery.QueryExpression, false) + ")";
            throw Unsupported(b);
        }

        // ---------------------------------------------------------------- expressions

        /// <summary>The T-SQL type of an expression when it is plain to see (CAST, CONVERT, COUNT...).</summary>
        static string Hint(ScalarExpression e)
        {
            var cast = e as CastCall;
            if (cast != null) return TypeText(cast.DataType);
            var conv = e as ConvertCall;
            if (conv != null) return TypeText(conv.DataType);
            var f = e as FunctionCall;
            if (f != null && f.CallTarget != null && f.Parameters.Count == 2 && f.Parameters[1] is StringLiteral) return ((StringLiteral)f.Parameters[1]).Value;
            if (f != null)
                switch (f.FunctionName.Value.ToLowerInvariant())
                {
                    case "count": case "datediff": case "year": case "len": case "charindex": case "isnumeric": return "int";
                    case "row_number": case "rank": case "dense_rank": return "bigint";
                    case "scope_identity": return "decimal";
                    case "getdate": return "datetime";
                }
            var g = e as GlobalVariableExpression;
            if (g != null && g.Name.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) return "decimal";
            var p = e as ParenthesisExpression;
            if (p != null) return Hint(p.Expression);
            return null;
        }

        public static string TypeText(DataTypeReference t)
        {
            var sql = t as SqlDataTypeReference;
            if (sql != null)
            {
                string name = sql.SqlDataTypeOption.ToString().ToLowerInvariant();
                if (sql.Parameters.Count == 0) return name;
                return name + "(" + string.Join(",", sql.Parameters.Select(p => p is MaxLiteral ? "max" : p.Value)) + ")";
            }
            if (t is XmlDataTypeReference) return "xml";
            return "sql_variant";
        }

        public string Scalar(ScalarExpression e)
        {
            var col = e as ColumnReferenceExpression;
            if (col != null) return Column(col);
            var v = e as VariableReference;
            if (v != null) { frame.CheckVariable(v.Name); return Param(v.Name.ToLowerInvariant()); }
            var g = e as GlobalVariableExpression;
            if (g != null) return Param(g.Name.ToLowerInvariant());
            var str = e as StringLiteral;
            if (str != null) return Lit(str.Value);
            var i = e as IntegerLiteral;
            if (i != null) return i.Value;
            var num = e as NumericLiteral;
            if (num != null) return num.Value.StartsWith(".") ? "0" + num.Value : num.Value;
            var real = e as RealLiteral;
            if (real != null) return real.Value;
            if (e is NullLiteral) return "NULL";
            var un = e as UnaryExpression;
            if (un != null && un.UnaryExpressionType != UnaryExpressionType.BitwiseNot)
                return (un.UnaryExpressionType == UnaryExpressionType.Negative ? "-" : "+") + Scalar(un.Expression);
            var be = e as BinaryExpression;
            if (be != null)
            {
                string a = Scalar(be.FirstExpression), b = Scalar(be.SecondExpression);
                // Modulo and the bitwise &, | and ^ are not among these cases, so they fall
                // through and throw below. Unary ~ is rejected above. SQL Server has all of these
                // operators.
                switch (be.BinaryExpressionType)
                {
                    case BinaryExpressionType.Add:
                        if (IsNumberLiteral(be.FirstExpression) && IsNumberLiteral(be.SecondExpression)) return "(" + a + " + " + b + ")";
                        return "tsql_add(" + a + ", " + b + ")";
                    case BinaryExpressionType.Subtract: return "(" + a + " - " + b + ")";
                    case BinaryExpressionType.Multiply: return "(" + a + " * " + b + ")";
                    // SQLite gives NULL for a division by zero, so this yields NULL here. SQL
                    // Server raises error 8134 "Divide by zero error encountered" instead.
                    case BinaryExpressionType.Divide: return "(" + a + " / " + b + ")";
                }
            }
            var par = e as ParenthesisExpression;
            if (par != null) return "(" + Scalar(par.Expression) + ")";
            var sq = e as ScalarSubquery;
            if (sq != null)
            {
                var spec = sq.QueryExpression as QuerySpecification;
                var xml = sq.QueryExpression.ForClause as XmlForClause;
                if (spec != null && xml != null) return ForXml(spec, xml);
                return "(" + Query(sq.QueryExpression, false) + ")";
            }
            var sc = e as SearchedCaseExpression;
            if (sc != null)
                return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Scalar(w.ThenExpression)))
                    + (sc.ElseExpression != null ? " ELSE " + Scalar(sc.ElseExpression) : "") + " END";
            var simple = e as SimpleCaseExpression;
            if (simple != null)
                return "CASE " + Scalar(simple.InputExpression) + string.Concat(simple.WhenClauses.Select(w => " WHEN " + Scalar(w.WhenExpression) + " THEN " + Scalar(w.ThenExpression)))
                    + (simple.ElseExpression != null ? " ELSE " + Scalar(simple.ElseExpression) : "") + " END";
            var ni = e as NullIfExpression;
            if (ni != null) return "nullif(" + Scalar(ni.FirstExpression) + ", " + Scalar(ni.SecondExpression) + ")";
            var cast = e as CastCall;
            if (cast != null) return "tsql_convert(" + Scalar(cast.Parameter) + ", " + Lit(TypeText(cast.DataType)) + ", -1)";
            var conv = e as ConvertCall;
            if (conv != null) return "tsql_convert(" + Scalar(conv.Parameter) + ", " + Lit(TypeText(conv.DataType)) + ", " + (conv.Style != null ? Scalar(conv.Style) : "-1") + ")";
            var f = e as FunctionCall;
            if (f != null) return Function(f);
            throw Unsupported(e);
        }

        static bool IsNumberLiteral(ScalarExpression e)
        {
            return e is IntegerLiteral || e is NumericLiteral || e is RealLiteral;
        }

        string Column(ColumnReferenceExpression c)
        {
            if (c.ColumnType == ColumnType.Wildcard) return "*";
            if (c.MultiPartIdentifier == null) throw Unsupported(c);
            var ids = c.MultiPartIdentifier.Identifiers;
            string name = ids[ids.Count - 1].Value;
            string qualifier = ids.Count >= 2 ? ids[ids.Count - 2].Value : null;
            for (int k = applies.Count - 1; k >= 0; k--)
                foreach (var a in applies[k])
                    if (qualifier == null || a.Key.Equals(qualifier, StringComparison.OrdinalIgnoreCase))
                        foreach (var col in a.Value)
                            if (col.Key.Equals(name, StringComparison.OrdinalIgnoreCase)) return col.Value;
            if (qualifier != null && qualifier.StartsWith("@")) qualifier = frame.TableVariable(qualifier);
            return qualifier != null ? Q(qualifier) + "." + Q(name) : Q(name);
        }

        string Function(FunctionCall f)
        {
            string name = f.FunctionName.Value.ToLowerInvariant();
            var args = f.Parameters;
            Func<int, string> A = k => Scalar(args[k]);
            string all = null;
            if (name != "datediff") all = string.Join(", ", args.Select(Scalar));

            // xml.value('path', 'type') of an xml variable or expression, or of T.c of @x.nodes(...) T(c)
            var target = f.CallTarget as ExpressionCallTarget;
            var columnTarget = name == "value" ? f.CallTarget as MultiPartIdentifierCallTarget : null;
            if (target != null || columnTarget != null)
            {
                var path = args.Count == 2 ? args[0] as StringLiteral : null;
                var type = args.Count == 2 ? args[1] as StringLiteral : null;
                if (name != "value" || path == null || type == null) throw Unsupported(f);
                bool node = false;
                string xml;
                if (target != null) xml = Scalar(target.Expression);
                else
                {
                    var ids = columnTarget.MultiPartIdentifier.Identifiers;
                    node = ids.Count >= 2 && nodeColumns.Contains(ids[ids.Count - 2].Value + "." + ids[ids.Count - 1].Value);
                    xml = Column(new ColumnReferenceExpression { MultiPartIdentifier = columnTarget.MultiPartIdentifier });
                }
                return "tsql_xvalue(" + xml + ", " + Lit(path.Value) + ", " + Lit(type.Value) + ", " + (node ? 1 : 0) + ")";
            }
            if (f.CallTarget != null && !(f.CallTarget is MultiPartIdentifierCallTarget)) throw Unsupported(f);

            if (f.OverClause != null)
            {
                var o = f.OverClause;
                string over = " OVER (";
                // OVER with PARTITION BY throws here, while SQL Server accepts it.
                if (o.Partitions != null && o.Partitions.Count > 0) throw Unsupported(o);
                if (o.OrderByClause != null) over += OrderBy(o.OrderByClause);
                over += ")";
                return name + "(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + all + ")" + over;
            }
            switch (name)
            {
                case "getdate": return "tsql_getdate()";
                case "isnull": return "ifnull(" + all + ")";
                case "scope_identity": return Param("scope_identity");
                case "error_message": return Param(name);
                case "len": return "tsql_len(" + all + ")";
                case "charindex": return "tsql_charindex(" + all + ")";
                case "substring": return "tsql_substring(" + all + ")";
                case "stuff": return "tsql_stuff(" + all + ")";
                case "replace": return "tsql_replace(" + all + ")";
                case "isnumeric": return "tsql_isnumeric(" + all + ")";
                case "ltrim": case "rtrim": case "nullif":
                    return name + "(" + all + ")";
                case "year": return "tsql_datepart('" + name + "', " + A(0) + ")";
                case "datediff": return "tsql_datediff(" + Lit(DatePart(args[0])) + ", " + A(1) + ", " + A(2) + ")";
                case "count": case "sum": case "max":
                    return name + "(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + all + ")";
            }
            // Built-ins not listed above, such as MIN, AVG, MONTH, DAY, UPPER, LOWER and DATEADD,
            // get SQL Server's error 195 here, even though SQL Server itself knows them.
            throw new TSqlException("'" + f.FunctionName.Value + "' is not a recognized built-in function name.", 195);
        }

        static string DatePart(ScalarExpression e)
        {
            var c = e as ColumnReferenceExpression;
            if (c != null && c.MultiPartIdentifier != null) return c.MultiPartIdentifier.Identifiers.Last().Value;
            var s = e as StringLiteral;
            if (s != null) return s.Value;
            return Text(e);
        }

        // ---------------------------------------------------------------- data changes

        /// <summary>A value written into a column of the given type, converted as SQL Server would.</summary>
        static string Write(string sql, TSqlColumn col)
        {
            if (col == null || col.Identity || col.Type.IsText || col.Type.Name == "sql_variant") return sql;
            return "tsql_convert(" + sql + ", " + Lit(col.TypeText) + ", -1)";
        }

        TSqlColumn FindColumn(List<TSqlColumn> cols, string name)
        {
            return cols.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        string TargetTable(TableReference target, out string plain, out SchemaObjectName name)
        {
            var named = target as NamedTableReference;
            if (named != null) { name = named.SchemaObject; plain = PlainTableName(named.SchemaObject); return TableName(named.SchemaObject); }
            var tv = target as VariableTableReference;
            if (tv != null) { name = null; plain = frame.TableVariable(tv.Variable.Name); return Q(plain); }
            throw Unsupported(target);
        }

        /// <summary>The FROM source that an UPDATE or DELETE target names (by alias or by table name).</summary>
        Source FindTarget(List<Source> sources, SchemaObjectName name, ref string plain, ref string table)
        {
            string targetName = name != null ? name.BaseIdentifier.Value : null;
            Source src = sources.FirstOrDefault(x => !x.IsApply && x.Table != null && targetName != null && x.Alias.Equals(targetName, StringComparison.OrdinalIgnoreCase));
            if (src != null) { plain = src.Table; table = Q(src.Table); return src; }
            string p = plain;
            return sources.FirstOrDefault(x => x.Table != null && x.Table.Equals(p, StringComparison.OrdinalIgnoreCase));
        }

        public string Insert(InsertSpecification s)
        {
            string plain; SchemaObjectName name;
            string table = TargetTable(s.Target, out plain, out name);
            var tableCols = frame.Session.Columns(plain);
            if (tableCols.Count == 0) throw new TSqlException("Invalid object name '" + plain + "'.", 208);
            // An identity column named in the column list has its given value inserted here. SQL
            // Server refuses this with error 544 unless IDENTITY_INSERT is ON for the table.
            List<TSqlColumn> cols = s.Columns.Count > 0
                ? s.Columns.Select(c =>
                {
                    string n = c.MultiPartIdentifier.Identifiers.Last().Value;
                    var tc = FindColumn(tableCols, n);
                    if (tc == null) throw new TSqlException("Invalid column name '" + n + "'.", 207);
                    return tc;
                }).ToList()
                : tableCols.Where(c => !c.Identity).ToList();
            string head = "INSERT INTO " + table + " (" + string.Join(", ", cols.Select(c => Q(c.Name))) + ") ";
            var values = s.InsertSource as ValuesInsertSource;
            if (values != null)
            {
                if (values.IsDefaultValues) return "INSERT INTO " + table + " DEFAULT VALUES";
                return head + "VALUES " + string.Join(", ", values.RowValues.Select(r =>
                {
                    // This check throws error 110 both when a row has more values than columns and
                    // when it has fewer. SQL Server uses error 110 only for more values and error
                    // 109 ("There are more columns in the INSERT statement than values...") for
                    // fewer.
                    if (r.ColumnValues.Count != cols.Count)
                        throw new TSqlException("There are fewer columns in the INSERT statement than values specified in the VALUES clause.", 110);
                    return "(" + string.Join(", ", r.ColumnValues.Select((v, k) => Write(Scalar(v), cols[k]))) + ")";
                }));
            }
            var select = s.InsertSource as SelectInsertSource;
            if (select != null)
            {
                string q = Query(select.Select, false);
                var names = Enumerable.Range(0, cols.Count).Select(k => "[__c" + k + "]").ToList();
                return head + "SELECT " + string.Join(", ", names.Select((n, k) => Write(n, cols[k])))
                    + " FROM (WITH [__s](" + string.Join(", ", names) + ") AS (" + q + ") SELECT * FROM [__s])";
            }
            // INSERT ... EXEC throws here, although SQL Server supports it.
            throw Unsupported(s.InsertSource);
        }

        /// <summary>UPDATE: the SQLite statement; Assigned and assignSql give the variables set in its SET list.</summary>
        public string Update(UpdateSpecification s, out string assignSql)
        {
            string plain; SchemaObjectName name;
            string table = TargetTable(s.Target, out plain, out name);
            applies.Add(new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase));
            try
            {
                var sources = new List<Source>();
                string from = From(s.FromClause, sources);
                string where = s.WhereClause != null ? Bool(s.WhereClause.SearchCondition) : null;
                Source src = FindTarget(sources, name, ref plain, ref table);
                var tableCols = frame.Session.Columns(plain);
                if (tableCols.Count == 0) throw new TSqlException("Invalid object name '" + plain + "'.", 208);
                var setCols = new List<string>();
                var setValues = new List<string>();
                var assigns = new List<string>();
                foreach (var clause in s.SetClauses)
                {
                    var a = clause as AssignmentSetClause;
                    if (a == null) throw Unsupported(clause);
                    string value = Scalar(a.NewValue);
                    if (a.Column != null)
                    {
                        string cn = a.Column.MultiPartIdentifier.Identifiers.Last().Value;
                        var tc = FindColumn(tableCols, cn);
                        if (tc == null) throw new TSqlException("Invalid column name '" + cn + "'.", 207);
                        if (a.AssignmentKind != AssignmentKind.Equals) throw Unsupported(clause);
                        setCols.Add(Q(tc.Name));
                        setValues.Add(Write(value, tc));
                        if (a.Variable != null) throw Unsupported(clause);
                    }
                    else
                    {
                        frame.CheckVariable(a.Variable.Name);
                        if (a.AssignmentKind != AssignmentKind.Equals) throw Unsupported(clause);
                        Assigned.Add(a.Variable.Name);
                        assigns.Add(value);
                    }
                }
                if (s.TopRowFilter != null) throw Unsupported(s.TopRowFilter);
                assignSql = null;
                if (s.FromClause == null)
                {
                    if (assigns.Count > 0)
                        assignSql = "SELECT " + string.Join(", ", assigns) + " FROM " + table + (where != null ? " WHERE " + where : "");
                    if (setCols.Count == 0) return null;
                    return "UPDATE " + table + " SET " + string.Join(", ", setCols.Select((c, k) => c + " = " + setValues[k])) + (where != null ? " WHERE " + where : "");
                }
                string fw = from + (where != null ? " WHERE (" + where + ")" : "");
                if (assigns.Count > 0) assignSql = "SELECT " + string.Join(", ", assigns) + fw;
                if (setCols.Count == 0) return null;
                string lhs = setCols.Count == 1 ? setCols[0] : "(" + string.Join(", ", setCols) + ")";
                if (src != null)
                {
                    string key = Q(src.Alias) + ".rowid";
                    return "UPDATE " + table + " AS [__u] SET " + lhs + " = (SELECT " + string.Join(", ", setValues) + fw
                        + (where != null ? " AND " : " WHERE ") + key + " = [__u].rowid LIMIT 1) WHERE [__u].rowid IN (SELECT " + key + fw + ")";
                }
                return "UPDATE " + table + " SET " + lhs + " = (SELECT " + string.Join(", ", setValues) + fw + " LIMIT 1) WHERE EXISTS (SELECT 1" + fw + ")";
            }
            finally { applies.RemoveAt(applies.Count - 1); }
        }

        public string Delete(DeleteSpecification s)
        {
            string plain; SchemaObjectName name;
            string table = TargetTable(s.Target, out plain, out name);
            // DELETE TOP (n) and DELETE with a FROM clause for joins throw here, while SQL Server
            // runs both.
            if (s.TopRowFilter != null || s.FromClause != null) throw Unsupported(s);
            string where = s.WhereClause != null ? Bool(s.WhereClause.SearchCondition) : null;
            return "DELETE FROM " + table + (where != null ? " WHERE " + where : "");
        }

        /// <summary>CREATE TABLE (or a table variable): SQLite column definitions; the declared type keeps the T-SQL name.</summary>
        public string TableDefinition(string table, TableDefinition def, bool temp)
        {
            var parts = new List<string>();
            foreach (var c in def.ColumnDefinitions)
            {
                string name = c.ColumnIdentifier.Value;
                if (c.ComputedColumnExpression != null)
                    throw Unsupported(c);
                string type = TypeText(c.DataType);
                var t = TSqlType.Parse(type);
                var sb = new StringBuilder(Q(name)).Append(' ');
                if (c.IdentityOptions != null)
                    sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
                else
                {
                    sb.Append(t.Length == int.MaxValue ? t.Name : type);
                    // Only NULL/NOT NULL, PRIMARY KEY and UNIQUE on the column are kept. CHECK and
                    // FOREIGN KEY constraints, and all table-level constraints, are dropped
                    // without notice. So values that SQL Server would reject are stored here.
                    foreach (var k in c.Constraints)
                    {
                        var n = k as NullableConstraintDefinition;
                        if (n != null && !n.Nullable) sb.Append(" NOT NULL");
                        var u = k as UniqueConstraintDefinition;
                        if (u != null) sb.Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE");
                    }
                    if (c.DefaultConstraint != null) sb.Append(" DEFAULT (").Append(Scalar(c.DefaultConstraint.Expression)).Append(')');
                    // SQLite's NOCASE folds only ASCII letters. Text with non-ASCII letters is
                    // therefore compared case-sensitively, unlike under a case-insensitive SQL
                    // Server collation.
                    if (t.IsText) sb.Append(" COLLATE NOCASE");
                }
                parts.Add(sb.ToString());
            }
            return "CREATE " + (temp ? "TEMP " : "") + "TABLE " + Q(table) + " (" + string.Join(", ", parts) + ")";
        }
    }
}
