// Stand-in for SQL Server (part of the maker's DataSource stand-in): the T-SQL built-in functions
// and conversions that SQLite lacks, registered as SQLite functions through Mono.Data.Sqlite, and
// the value conversions (CAST/CONVERT, writes into typed columns) shared by the interpreter.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Mono.Data.Sqlite;

namespace COSystemLib
{
    /// <summary>A T-SQL error: RAISERROR, a failed conversion, an SQLite error.</summary>
    internal sealed class TSqlException : Exception
    {
        public TSqlException(string message, int number = 50000) : base(message) { Number = number; }
        public int Number { get; private set; }
    }

    /// <summary>A T-SQL type: name in lower case, length or precision, scale.</summary>
    internal sealed class TSqlType
    {
        public string Name = "sql_variant";
        public int Length = -1;   // -1: not given, int.MaxValue: max
        public int Scale = -1;

        public static TSqlType Parse(string text)
        {
            var t = new TSqlType();
            if (string.IsNullOrEmpty(text)) return t;
            var m = Regex.Match(text.Trim(), @"^\s*([A-Za-z_ ]+?)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?\s*$");
            if (!m.Success) { t.Name = text.Trim().ToLowerInvariant(); return t; }
            t.Name = m.Groups[1].Value.ToLowerInvariant();
            if (m.Groups[2].Success)
                t.Length = m.Groups[2].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? int.MaxValue : int.Parse(m.Groups[2].Value);
            if (m.Groups[3].Success) t.Scale = int.Parse(m.Groups[3].Value);
            return t;
        }

        public bool IsInteger { get { return Name == "int" || Name == "bigint" || Name == "smallint" || Name == "tinyint" || Name == "integer"; } }
        public bool IsDecimal { get { return Name == "decimal" || Name == "numeric" || Name == "money" || Name == "smallmoney"; } }
        public bool IsFloat { get { return Name == "float" || Name == "real" || Name == "double"; } }
        public bool IsDate { get { return Name == "datetime" || Name == "smalldatetime" || Name == "date" || Name == "datetime2" || Name == "datetimeoffset" || Name == "time"; } }
        public bool IsBit { get { return Name == "bit"; } }
        public bool IsText { get { return Name.Contains("char") || Name == "text" || Name == "ntext" || Name == "uniqueidentifier" || Name == "xml"; } }
    }

    internal static class TSqlValue
    {
        // Errors raised inside SQLite callbacks wait here until the statement returns.
        [ThreadStatic] public static string PendingError;

        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static bool IsNull(object v) { return v == null || v is DBNull; }

        public static string DateText(DateTime d)
        {
            return d.Millisecond == 0 ? d.ToString("yyyy-MM-dd HH:mm:ss", Inv) : d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
        }

        static readonly string[] DateFormats = {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-M-d H:m:s.FFFFFFF", "yyyy-M-d H:m:s", "yyyy-M-d H:m", "yyyy-M-d",
            "yyyy/M/d H:m:s.FFFFFFF", "yyyy/M/d H:m:s", "yyyy/M/d H:m", "yyyy/M/d", "yyyy.M.d", "yyyy.M.d H:m:s", "yyyyMMdd", "yyyyMMdd H:m:s", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss",
            "M/d/yyyy", "M/d/yyyy H:m:s", "M/d/yyyy h:m:s tt", "H:m:s", "H:m", "yyyy年M月d日" };

        public static bool TryDate(object v, out DateTime d)
        {
            d = DateTime.MinValue;
            if (v is DateTime) { d = (DateTime)v; return true; }
            string s = v as string;
            if (s == null) return false;
            s = s.Trim();
            if (s.Length == 0) return false;
            if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return true;
            return DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d);
        }

        public static DateTime ToDate(object v)
        {
            DateTime d;
            if (TryDate(v, out d)) return d;
            if (v is long || v is double || v is int || v is decimal) return new DateTime(1900, 1, 1).AddDays(System.Convert.ToDouble(v, Inv));
            if (v is string && ((string)v).Trim().Length == 0) return new DateTime(1900, 1, 1);
            throw new TSqlException("Conversion failed when converting date and/or time from character string.", 241);
        }

        static bool TryNumber(string s, out object n)
        {
            n = null;
            s = s.Trim();
            long l;
            if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out l)) { n = l; return true; }
            double d;
            if (Regex.IsMatch(s, @"^[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?$") && double.TryParse(s, NumberStyles.Float, Inv, out d)) { n = d; return true; }
            return false;
        }

        /// <summary>A value as a number (long or double), as SQL Server converts text for arithmetic.</summary>
        public static object ToNumber(object v)
        {
            if (v is long || v is double) return v;
            if (v is int || v is short || v is byte) return System.Convert.ToInt64(v, Inv);
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is decimal || v is float) return System.Convert.ToDouble(v, Inv);
            string s = v as string;
            object n;
            // Text with a decimal point or exponent becomes a double, so '1.5' + 1 gives 2.5,
            // whereas SQL Server converts that text to int for the sum and fails with error 245.
            if (s != null && TryNumber(s, out n)) return n;
            throw new TSqlException("Conversion failed when converting the varchar value '" + v + "' to data type int.", 245);
        }

        public static string ToText(object v)
        {
            if (IsNull(v)) return null;
            if (v is string) return (string)v;
            // A float becomes text with up to 14 decimals and no exponent, e.g. 1234567.0 gives
            // "1234567"; SQL Server's cast of a float to varchar keeps six significant digits and
            // gives "1.23457e+006".
            if (v is double) return ((double)v).ToString("0.##############", Inv);
            if (v is DateTime) return DateText((DateTime)v);
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is byte[]) return Encoding.UTF8.GetString((byte[])v);
            return System.Convert.ToString(v, Inv);
        }

        /// <summary>CAST/CONVERT of a value to a T-SQL type; also used on writes into typed columns and variables.
        /// The result is a value SQLite can store: long, double, string or DBNull.</summary>
        public static object Convert(object v, TSqlType t, int style)
        {
            if (IsNull(v)) return DBNull.Value;
            if (v is bool) v = (bool)v ? 1L : 0L;
            if (v is int || v is short || v is byte) v = System.Convert.ToInt64(v, Inv);
            if (v is decimal || v is float) v = System.Convert.ToDouble(v, Inv);
            if (v is DateTime) v = DateText((DateTime)v);
            if (t.IsInteger)
            {
                if (v is long) return v;
                if (v is double) return (long)Math.Truncate((double)v);
                string s = ToText(v).Trim();
                if (s.Length == 0) return 0L;
                long l;
                // No integer type checks its range here, so 300 cast to tinyint stays 300, where
                // SQL Server fails with an arithmetic overflow.
                if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out l)) return l;
                throw new TSqlException("Conversion failed when converting the varchar value '" + ToText(v) + "' to data type " + t.Name + ".", 245);
            }
            if (t.IsBit)
            {
                if (v is long) return (long)v != 0 ? 1L : 0L;
                if (v is double) return (double)v != 0 ? 1L : 0L;
                string s = ToText(v).Trim();
                if (s.Length == 0) return 0L;
                if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
                if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L;
                object n;
                if (TryNumber(s, out n)) return System.Convert.ToDouble(n, Inv) != 0 ? 1L : 0L;
                throw new TSqlException("Conversion failed when converting the varchar value '" + s + "' to data type bit.", 245);
            }
            if (t.IsDecimal || t.IsFloat)
            {
                double d;
                if (v is long) d = (long)v;
                else if (v is double) d = (double)v;
                else
                {
                    object n;
                    // Empty text fails here for float as well, while SQL Server casts an empty
                    // string to float as 0.
                    if (!TryNumber(ToText(v), out n))
                        throw new TSqlException(t.IsFloat ? "Error converting data type varchar to float." : "Error converting data type varchar to numeric.", 8114);
                    d = System.Convert.ToDouble(n, Inv);
                }
                if (t.IsDecimal)
                {
                    int scale = t.Name == "money" || t.Name == "smallmoney" ? 4 : Math.Max(t.Scale, 0);
                    // The result is a double rounded to the scale, e.g. numeric(10,2) of 2.125
                    // gives 2.13; the precision is never checked, so a value too large for it
                    // raises no overflow as it would in SQL Server.
                    d = Math.Round(d, Math.Min(scale, 15), MidpointRounding.AwayFromZero);
                }
                return d;
            }
            if (t.IsDate)
            {
                DateTime d = ToDate(v);
                if (t.Name == "date") return d.ToString("yyyy-MM-dd", Inv);
                if (t.Name == "time") return d.ToString("HH:mm:ss", Inv);
                // smalldatetime drops the seconds, e.g. 10:20:45 gives 10:20:00, while SQL Server
                // rounds to the nearest minute and gives 10:21.
                if (t.Name == "smalldatetime") d = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
                return DateText(d);
            }
            if (t.IsText)
            {
                string s;
                DateTime d;
                if (style > 0 && v is string && TryDate(v, out d)) s = FormatDate(d, style);
                else s = ToText(v);
                if (t.Name == "xml") return TSqlXml.Check(s);
                int len = t.Length == -1 ? (style < -1 || !t.Name.Contains("char") ? int.MaxValue : 30) : t.Length;
                if (s.Length > len) s = s.Substring(0, len);
                return s;
            }
            return v;
        }

        public static string FormatDate(DateTime d, int style)
        {
            switch (style)
            {
                case 102: return d.ToString("yyyy.MM.dd", Inv);
                case 20: case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                // Only styles 20, 102 and 120 have their own format; every other positive style,
                // 112 or 23 for instance, falls to this text, which SQL Server uses only for
                // styles 0 and 100.
                default: return d.ToString("MMM dd yyyy h:mmtt", Inv);
            }
        }

        public static string XmlEscape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '&') sb.Append("&amp;");
                else if (c == '<') sb.Append("&lt;");
                else if (c == '>') sb.Append("&gt;");
                else if (c == '"') sb.Append("&quot;");
                else if (c == '\r') sb.Append("&#x0D;");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public static string DatePartName(string part)
        {
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "hour": case "hh": return "hour";
                // Only year and hour (with yy, yyyy, hh) are known here; month, day, minute and
                // the other parts SQL Server accepts raise error 155.
                default: throw new TSqlException("'" + part + "' is not a recognized datepart option.", 155);
            }
        }

        public static long DatePart(string part, DateTime d)
        {
            switch (DatePartName(part))
            {
                case "year": return d.Year;
                default: return d.Hour;
            }
        }

        public static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (DatePartName(part))
            {
                case "year": return b.Year - a.Year;
                default: return (long)Math.Round((Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)).TotalHours);
            }
        }

        static DateTime Trunc(DateTime d, long ticks) { return new DateTime(d.Ticks - d.Ticks % ticks); }

        public static bool IsNumeric(object v)
        {
            if (IsNull(v)) return false;
            if (!(v is string)) return !(v is byte[]);
            string s = ((string)v).Trim();
            double d;
            // Text counts as numeric only if it parses as a whole double, so "$", "-" or "." give
            // 0, while SQL Server's ISNUMERIC returns 1 for each of them.
            return s.Length > 0 && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol, Inv, out d);
        }
    }

    /// <summary>The SQLite functions of the stand-in; each catches its errors and leaves them in PendingError.</summary>
    internal abstract class TSqlFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                object r = Call(args);
                if (r is DateTime) return TSqlValue.DateText((DateTime)r);
                return r ?? DBNull.Value;
            }
            catch (Exception e)
            {
                if (TSqlValue.PendingError == null) TSqlValue.PendingError = e.Message;
                return DBNull.Value;
            }
        }

        protected abstract object Call(object[] a);

        protected static bool N(object v) { return TSqlValue.IsNull(v); }
        protected static string S(object v) { return TSqlValue.ToText(v); }
        protected static long L(object v) { return Convert.ToInt64(TSqlValue.Convert(v, new TSqlType { Name = "bigint" }, 0), TSqlValue.Inv); }

        static bool registered;
        static readonly object Lock = new object();

        public static void RegisterAll()
        {
            lock (Lock)
            {
                if (registered) return;
                foreach (Type t in typeof(TSqlFunction).Assembly.GetTypes())
                    if (t.IsSubclassOf(typeof(TSqlFunction)) && !t.IsAbstract)
                        RegisterFunction(t);
                registered = true;
            }
        }
    }

    /// <summary>T-SQL "+": joins two strings, adds numbers (text converted), NULL gives NULL.</summary>
    [SqliteFunction(Name = "tsql_add", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlAddFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            object x = a[0], y = a[1];
            if (N(x) || N(y)) return null;
            if (x is byte[] || y is byte[]) return S(x) + S(y);
            if (x is string && y is string) return (string)x + (string)y;
            DateTime d;
            if (x is string && !(y is string) && ((string)x).Contains("-") && TSqlValue.TryDate(x, out d)) return d.AddDays(Convert.ToDouble(y, TSqlValue.Inv));
            if (y is string && !(x is string) && ((string)y).Contains("-") && TSqlValue.TryDate(y, out d)) return d.AddDays(Convert.ToDouble(x, TSqlValue.Inv));
            object p = TSqlValue.ToNumber(x), q = TSqlValue.ToNumber(y);
            if (p is long && q is long) return (long)p + (long)q;
            return Convert.ToDouble(p, TSqlValue.Inv) + Convert.ToDouble(q, TSqlValue.Inv);
        }
    }

    /// <summary>tsql_convert(value, type text, style): CAST and CONVERT.</summary>
    [SqliteFunction(Name = "tsql_convert", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlConvertFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            return TSqlValue.Convert(a[0], TSqlType.Parse(S(a[1])), N(a[2]) ? 0 : (int)L(a[2]));
        }
    }

    [SqliteFunction(Name = "tsql_getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlGetDateFunction : TSqlFunction
    {
        protected override object Call(object[] a) { return DateTime.Now; }
    }

    [SqliteFunction(Name = "tsql_datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlDateDiffFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            if (N(a[1]) || N(a[2])) return null;
            return TSqlValue.DateDiff(S(a[0]), TSqlValue.ToDate(a[1]), TSqlValue.ToDate(a[2]));
        }
    }

    [SqliteFunction(Name = "tsql_datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlDatePartFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            if (N(a[1])) return null;
            return TSqlValue.DatePart(S(a[0]), TSqlValue.ToDate(a[1]));
        }
    }

    [SqliteFunction(Name = "tsql_isnumeric", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlIsNumericFunction : TSqlFunction
    {
        protected override object Call(object[] a) { return TSqlValue.IsNumeric(a[0]) ? 1L : 0L; }
    }

    [SqliteFunction(Name = "tsql_len", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlLenFunction : TSqlFunction
    {
        protected override object Call(object[] a) { return N(a[0]) ? null : (object)(long)S(a[0]).TrimEnd(' ').Length; }
    }

    [SqliteFunction(Name = "tsql_charindex", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlCharIndexFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            if (N(a[0]) || N(a[1])) return null;
            string find = S(a[0]), s = S(a[1]);
            int start = a.Length > 2 && !N(a[2]) ? Math.Max((int)L(a[2]), 1) : 1;
            if (start > s.Length) return 0L;
            return (long)(s.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        }
    }

    [SqliteFunction(Name = "tsql_substring", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlSubstringFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            if (N(a[0]) || N(a[1]) || N(a[2])) return null;
            string s = S(a[0]); long start = L(a[1]), len = L(a[2]);
            if (len < 0) throw new TSqlException("Invalid length parameter passed to the substring function.", 537);
            long end = start + len; // exclusive, 1-based
            if (start < 1) start = 1;
            if (end > s.Length + 1) end = s.Length + 1;
            if (end <= start) return "";
            return s.Substring((int)start - 1, (int)(end - start));
        }
    }

    [SqliteFunction(Name = "tsql_stuff", Arguments = 4, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlStuffFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            if (N(a[0]) || N(a[1]) || N(a[2])) return null;
            string s = S(a[0]); long start = L(a[1]), len = L(a[2]);
            if (start < 1 || start > s.Length || len < 0) return null;
            int del = (int)Math.Min(len, s.Length - start + 1);
            return s.Substring(0, (int)start - 1) + (N(a[3]) ? "" : S(a[3])) + s.Substring((int)start - 1 + del);
        }
    }

    [SqliteFunction(Name = "tsql_replace", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlReplaceFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            if (N(a[0]) || N(a[1]) || N(a[2])) return null;
            string s = S(a[0]), find = S(a[1]);
            if (find.Length == 0) return s;
            return Regex.Replace(s, Regex.Escape(find), S(a[2]).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }
    }

    /// <summary>FOR XML: one attribute (name="value"), empty for NULL.</summary>
    [SqliteFunction(Name = "tsql_xattr", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlXmlAttributeFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            return N(a[1]) ? "" : " " + S(a[0]) + "=\"" + TSqlValue.XmlEscape(S(a[1])) + "\"";
        }
    }

    /// <summary>The xml type on System.Xml: a value is kept as its text (without the XML declaration); a query
    /// runs as XPath over the value wrapped in an element __r, which stands for the document node.</summary>
    internal static class TSqlXml
    {
        static readonly Regex Declaration = new Regex(@"^\s*<\?xml[^>]*\?>");

        public static string Check(string text)
        {
            text = Declaration.Replace(text, "");
            Load(text);
            return text;
        }

        public static XmlElement Load(string text)
        {
            var doc = new XmlDocument();
            try { doc.LoadXml("<__r>" + Declaration.Replace(text, "") + "</__r>"); }
            catch (XmlException e) { throw new TSqlException("XML parsing: line " + e.LineNumber + ", character " + e.LinePosition + ", " + e.Message, 9400); }
            return doc.DocumentElement;
        }

        /// <summary>The nodes a path selects: from the document (node false) or from the element of a nodes() row.</summary>
        public static object Evaluate(string xml, string path, bool node)
        {
            XmlNode context = Load(xml);
            if (node) context = context.SelectSingleNode("*");
            if (context == null) return null;
            path = Regex.Replace(path, @"(^|[(,|\[\s])/(?=[/\w*@(])", "$1/__r/");
            try { return context.CreateNavigator().Evaluate(path); }
            catch (System.Xml.XPath.XPathException e) { throw new TSqlException("XQuery: " + e.Message, 2209); }
        }
    }

    /// <summary>tsql_xvalue(xml, path, type, node): xml.value(path, type); node 1 when xml is a row of nodes().</summary>
    [SqliteFunction(Name = "tsql_xvalue", Arguments = 4, FuncType = FunctionType.Scalar)]
    internal sealed class TSqlXmlValueFunction : TSqlFunction
    {
        protected override object Call(object[] a)
        {
            if (N(a[0])) return null;
            object r = TSqlXml.Evaluate(S(a[0]), S(a[1]), L(a[3]) == 1);
            var nodes = r as System.Xml.XPath.XPathNodeIterator;
            if (nodes != null) r = nodes.MoveNext() ? nodes.Current.Value : null;
            else if (r is bool) r = (bool)r ? "true" : "false";
            return r == null ? null : TSqlValue.Convert(r is double ? TSqlValue.ToText(r) : r, TSqlType.Parse(S(a[2])), -1);
        }
    }
}
