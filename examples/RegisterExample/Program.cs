/*
 * Rebuilds the example database by running every .sql script under src/Database in name order, and
 * stops with exit code 1 at the first one that fails. It then wraps a request for default.aspx in
 * an HttpContext with an in-process session and makes it HttpContext.Current, so code that reads
 * the current page and session can run from a console. After that it calls Member.Add twice, reads
 * the first new row back by its returned code, stores that code in the session under WEBUserID,
 * calls PassWord and prints each result.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using COSystemLib;
using COSystemLib.Base;
using RegisterManagerLib;

namespace RegisterExample
{
    /// <summary>Does the site's part: builds the database, sets up a page's session, then registers and looks up a member.</summary>
    public static class Program
    {
        public static int Main()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder at a time from the base directory until one holds src/Database, so
            // the scripts are found whatever build folder the program runs from.
            while (!Directory.Exists(Path.Combine(root, "src", "Database")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));

            File.Delete("RegisterExample.db");
            string[] scripts = Directory.GetFiles(Path.Combine(root, "src", "Database"), "*.sql");
            // The ordinal sort makes the run order follow the file names char by char, independent
            // of culture, so a script named 01… runs before one named 02….
            Array.Sort(scripts, StringComparer.Ordinal);
            foreach (string script in scripts)
            {
                ReturnCode built = DataSource.Execute(File.ReadAllText(script), null);
                // A Code of zero or less is a failure; later scripts are not run.
                if (built.Code <= 0)
                {
                    Console.WriteLine(Path.GetFileName(script) + ": " + built.Message);
                    return 1;
                }
            }

            var context = new HttpContext(new SimpleWorkerRequest("/", root, "default.aspx", "", new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;

            Member member = new Member();
            ReturnCode added = member.Add(NewMember("Zhang San"));
            Console.WriteLine("Add: new member ID " + added.Code);
            ReturnCode again = member.Add(NewMember("Li Si"));
            Console.WriteLine("Add again: code " + again.Code + " " + again.Summary);

            DataTable dt = member.GetMemberById(added.Code.ToString());
            // Rows[0] expects the lookup to find the new member; an empty table throws here.
            DataRow row = dt.Rows[0];
            Console.WriteLine("Member: ID " + row["ID"] + ", RegisterID " + row["RegisterID"] + ", name " + row["MemberName"] + ", mobile " + row["Mobile"]);

            context.Session["WEBUserID"] = added.Code;
            ReturnCode changed = member.PassWord("secret1", "secret2");
            Console.WriteLine("PassWord: code " + changed.Code);
            return 0;
        }

        /// <summary>
        /// Every call gives the same RegisterID, password, mobile and type; only MemberName
        /// differs.
        /// </summary>
        private static Hashtable NewMember(string name)
        {
            Hashtable ht = new Hashtable();
            ht["RegisterID"] = "zhangsan";
            ht["PassWord"] = "secret1";
            ht["MemberName"] = name;
            ht["Mobile"] = "13800000000";
            ht["MemberType"] = "2";
            return ht;
        }
    }
}
