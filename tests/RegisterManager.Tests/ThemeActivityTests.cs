/*
 * Tests ThemeActivity bound to the Register_ThemeActivity table. Each test rebuilds its own
 * database, and Value reads the first cell of a query. In the Save hashtable, the item fields are
 * comma-separated lists holding one entry per item, and ItemID marks which items already exist.
 * The tests trace items being inserted, updated and dropped across repeated saves. They also cover
 * the split SaveTheme and SaveItem calls and a Delete that removes a theme together with its items
 * and its Register_WebResourceActivity row.
 */
using System.Collections;
using System.Data;
using COSystemLib;
using RegisterManager.Activity;
using Xunit;

namespace RegisterManager.Tests
{
    public class ThemeActivityTests
    {
        private readonly ThemeActivity theme = new ThemeActivity("Register_ThemeActivity");

        public ThemeActivityTests()
        {
            TestDb.Build("ThemeActivity");
        }

        private static string Value(string sql)
        {
            var dt = new DataTable();
            DataSource.Query(sql, null, dt);
            // Assumes the query returns at least one row.
            return dt.Rows[0][0].ToString();
        }

        [Fact]
        public void SaveAddsChangesAndDropsItems()
        {
            // ItemID "," yields two empty IDs, so both items are new. ContentDate "2020-05-01,"
            // leaves the second item without a date.
            var ht = new Hashtable { { "CompanyName", "Acme" }, { "Tel", "123" }, { "ResourceID", "3" },
                { "ItemID", "," }, { "City", "SH,BJ" }, { "AreaName", "Pudong,Haidian" }, { "Content", "Clean,Plant" },
                { "ContentDate", "2020-05-01," }, { "OtherUnit", "u1,u2" }, { "ItemType", "1,2" }, { "Contacter", "Li,Wang" }, { "Telephone", "t1,t2" } };
            long id = 0;
            Assert.Equal(100, theme.Save(ht, ref id, 9).Code);
            // The ref id comes back holding the new theme's ID, 1 in an empty table.
            Assert.Equal(1, id);
            DataTable items = theme.GetActivityItem("1");
            Assert.Equal(2, items.Rows.Count);
            Assert.Equal("Haidian", items.Rows[1]["AreaName"]);
            Assert.Equal("3", Value("select ResourceID from Register_WebResourceActivity a join Register_ThemeActivity b on b.WebResourceActivityID=a.ID where b.ID=1"));

            ht["CompanyName"] = "Acme Ltd";
            // Keeping only item 1's ID updates it to HZ. The second item goes in as new with ID 3,
            // and the old item 2 is no longer listed.
            ht["ItemID"] = items.Rows[0]["ID"] + ",";
            ht["City"] = "HZ,GZ";
            Assert.Equal(100, theme.Save(ht, ref id, 9).Code);
            items = theme.GetActivityItem("1");
            Assert.Equal("1:HZ,3:GZ", items.Rows[0]["ID"] + ":" + items.Rows[0]["City"] + "," + items.Rows[1]["ID"] + ":" + items.Rows[1]["City"]);
            Assert.Equal("Acme Ltd", Value("select CompanyName from Register_ThemeActivity where ID=1"));

            // The ampersand and the double quotes in an item's content must come back unchanged.
            ht["Content"] = "R&D,\"Green\" week";
            Assert.Equal(100, theme.Save(ht, ref id, 9).Code);
            Assert.Equal("\"Green\" week", theme.GetActivityItem("1").Rows[1]["Content"]);
        }

        [Fact]
        public void SaveThemeAndSaveItemThenDelete()
        {
            TestDb.Exec("insert into Register_Member(RegisterID) values('x'),('上物协临时帐号')");
            long id = 0;
            var ht = new Hashtable { { "resourceId", "4" }, { "EntName", "Ent" }, { "EntOrgCode", "O1" }, { "CompanyName", "Acme" } };
            Assert.Equal(100, theme.SaveTheme(ht, ref id, 0).Code);
            Assert.True(id > 0);
            Assert.Equal("2", Value("select MemberID from Register_WebResourceActivity where ID=1"));
            ht["EntName"] = "Ent 2";
            ht["CompanyName"] = "Acme 2";
            // Saving again with the now non-zero id updates the existing rows instead of adding
            // new ones, so the join still yields a single row.
            theme.SaveTheme(ht, ref id, 0);
            Assert.Equal("Ent 2|Acme 2", Value("select EntName + '|' + CompanyName from Register_WebResourceActivity a join Register_ThemeActivity b on b.WebResourceActivityID=a.ID"));

            long itemId = 0;
            Assert.Equal(100, theme.SaveItem(new Hashtable { { "ThemeActivityID", id.ToString() }, { "City", "SH" } }, ref itemId).Code);
            // itemId already holds the item's ID, so this second call changes only City on that
            // same item.
            theme.SaveItem(new Hashtable { { "City", "SZ" } }, ref itemId);
            Assert.Equal("SZ", theme.GetActivityItem(id.ToString()).Rows[0]["City"]);

            Assert.Equal(100, theme.Delete("1").Code);
            Assert.Empty(theme.GetActivityItem(id.ToString()).Rows);
            Assert.Equal("0", Value("select count(*) from Register_WebResourceActivity"));
        }
    }
}
