/*
 * Supplies shared helpers for the tests. They find the repository root, rebuild a database file
 * from the SQL scripts, run SQL that must succeed, and fake a logged-in page request. Test
 * parallelization is switched off because Build rewrites the static DataSource.ConnectionString,
 * which every test class shares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using COSystemLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RegisterManager.Tests
{
    /// <summary>A fresh database built from src/Database, and a page's HttpContext with its session.</summary>
    public static class TestDb
    {
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Climbs upward from the test binary folder until a folder containing src/Database
                // is found.
                while (!Directory.Exists(Path.Combine(dir, "src", "Database")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        public static void Build(string name)
        {
            string file = Path.Combine(Path.GetTempPath(), "RegisterManager." + name + ".db");
            // Deleting the file each time makes the scripts run against an empty database.
            // File.Delete does nothing when the file is absent.
            File.Delete(file);
            DataSource.ConnectionString = "Data Source=" + file;
            string[] scripts = Directory.GetFiles(Path.Combine(Root, "src", "Database"), "*.sql");
            // The ordinal sort fixes the run order by file name, independent of culture and of the
            // order the file system lists files.
            Array.Sort(scripts, StringComparer.Ordinal);
            foreach (string script in scripts)
            {
                var rc = DataSource.Execute(File.ReadAllText(script), null);
                Assert.True(rc.Code > 0, script + ": " + rc.Message);
            }
        }

        public static void Exec(string sql)
        {
            var rc = DataSource.Execute(sql, null);
            Assert.True(rc.Code > 0, rc.Message);
        }

        public static void Login(IDictionary<string, object> session)
        {
            // Uses a minimal request for default.aspx at application root "/" on the repository
            // root. Its output is discarded into a StringWriter.
            var request = new SimpleWorkerRequest("/", Root, "default.aspx", "", new StringWriter());
            var context = new HttpContext(request);
            // Creates a new, writable in-process session with a 20-minute timeout, to which the
            // given values are then added.
            var container = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, container);
            foreach (var item in session)
                context.Session[item.Key] = item.Value;
            HttpContext.Current = context;
        }
    }
}
