/*
 * Checks that CompanyMember_Message saves, edits, pages and deletes messages on the database
 * TestDb.Build prepares.
 */
using System.Collections;
using System.Data;
using RegisterManager.CompanyMember;
using Xunit;

namespace RegisterManager.Tests
{
    public class CompanyMemberMessageTests
    {
        [Fact]
        public void SaveEditPageAndDelete()
        {
            TestDb.Build("CompanyMemberMessage");
            var msg = new CompanyMember_Message();
            foreach (string d in new[] { "2020-01-01", "2020-03-01", "2020-02-01" })
                Assert.True(msg.SaveMessage(new Hashtable { { "ID", "" }, { "Title", "T" + d }, { "PowerType", "1" }, { "PublishDate", d } }).Code > 0);
            // ID 3 updates the February message, and the stored title comes back trimmed.
            Assert.True(msg.SaveMessage(new Hashtable { { "ID", "3" }, { "Title", " Feb " }, { "PowerType", "2" } }).Code > 0);

            DataRow r = msg.GetMessageById("3").Rows[0];
            Assert.Equal("Feb", r["Title"]);
            Assert.Equal("2", r["PowerType"].ToString());

            int total;
            // With no sort the page is ordered newest publish date first, so March comes before
            // February. total counts all three rows, not only the page.
            DataTable page = msg.GetByQuery(2, 0, "", "", out total);
            Assert.Equal(3, total);
            Assert.Equal(new[] { "T2020-03-01", "Feb" }, new[] { page.Rows[0]["Title"], page.Rows[1]["Title"] });
            // Message 3 is now PowerType 2, so the filter leaves two rows, sorted here by A.ID.
            page = msg.GetByQuery(2, 0, " and A.PowerType=1", "A.ID", out total);
            Assert.Equal(2, total);
            Assert.Equal("T2020-01-01", page.Rows[0]["Title"]);

            Assert.True(msg.Del("1").Code > 0);
            Assert.Equal(0, msg.GetMessageById("1").Rows.Count);
            msg.GetByQuery(10, 0, "", "", out total);
            Assert.Equal(2, total);
        }
    }
}
