/*
 * Seeds a menu with root 10, its children 11, 12 and a hidden 13, and a second top-level entry 20.
 * The tests check that WebMenu lists only shown rows in OrderID order. Hidden menu 13 has OrderID
 * 0, so it would come first if it were not filtered out.
 */
using System.Data;
using Xunit;

namespace RegisterManager.Tests
{
    public class WebMenuTests
    {
        public WebMenuTests()
        {
            TestDb.Build("WebMenu");
            TestDb.Exec(@"insert into Web_Menu(MenuID,MenuName,FatherMenuID,URL,Layer,IsLeaf,OrderID,IsShow) values
                ('10','Root','0','',1,0,1,1),('12','Second','10','b.aspx',2,1,2,1),('11','First','10','a.aspx',2,1,1,1),
                ('13','Hidden','10','c.aspx',2,1,0,0),('20','Other','0','d.aspx',1,1,3,1)");
        }

        [Fact]
        public void QueryLeavesOutHiddenRowsAndOrdersByOrderID()
        {
            DataTable dt = new WebMenu().query(null);
            // Root and First both have OrderID 1, and Root is listed ahead of First.
            Assert.Equal(new[] { "Root", "First", "Second", "Other" }, Names(dt));
        }

        [Fact]
        public void QuerySonMenuIdGivesTheChildrenOfOneFatherOnly()
        {
            // Second was inserted before First, so the result order comes from OrderID, and the
            // hidden child is left out.
            Assert.Equal(new[] { "First", "Second" }, Names(new WebMenu().querySonMenuId("10")));
            Assert.Empty(Names(new WebMenu().querySonMenuId("12")));
        }

        private static string[] Names(DataTable dt)
        {
            string[] names = new string[dt.Rows.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = dt.Rows[i]["MenuName"].ToString();
            return names;
        }
    }
}
