/*
 * Exercises the honor and project stores for company members against a freshly built database. It
 * covers saves that insert or edit, a refused update, listing by member and deletion. Both objects
 * use the same database, and later asserts read rows left by earlier saves, so the calls must run
 * in the written order.
 */
using System.Collections;
using System.Data;
using RegisterManagerLib.CompanyMember;
using Xunit;

namespace RegisterManager.Tests
{
    public class CompanyRalvarioTests
    {
        [Fact]
        public void HonorsAndProjectsAreSavedListedByMemberAndDeleted()
        {
            TestDb.Build("CompanyRalvario");
            var honor = new CompanyHonorRalvario();
            var project = new CompanyProjectRalvario();
            long h1 = 0, h2 = 0, p1 = 0, other = 0;
            // An empty ID string counts as a new honor, and its new key comes back through the ref
            // argument into h1.
            Assert.True(honor.SaveHonor(new Hashtable { { "ID", "" }, { "CompanyMemberID", "5" }, { "RespectName", "优秀物业" }, { "Degree", "市级" } }, ref h1).Code > 0);
            Assert.True(honor.SaveHonor(new Hashtable { { "CompanyMemberID", "5" }, { "RespectName", "文明小区" } }, ref h2).Code > 0);
            // Passing h1 as the ID edits that honor. The later read shows the new Degree with the
            // original RespectName still kept.
            Assert.True(honor.SaveHonor(new Hashtable { { "ID", h1 }, { "CompanyMemberID", "5" }, { "Degree", "省级" } }, ref h1).Code > 0);
            Assert.True(project.SaveProject(new Hashtable { { "CompanyMemberID", "5" }, { "ProjectName", "花园小区" }, { "Area", "1200.5" } }, ref p1).Code > 0);
            Assert.True(project.SaveProject(new Hashtable { { "CompanyMemberID", "6" }, { "ProjectName", "别家项目" } }, ref other).Code > 0);
            // Only ProjectName is given, yet the later read still shows Area 1200.50. So an edit
            // changes only the keys supplied.
            Assert.True(project.SaveProject(new Hashtable { { "ID", p1.ToString() }, { "ProjectName", "花园小区一期" } }, ref p1).Code > 0);
            // a refused update changes nothing
            Assert.Equal(-1, project.SaveProject(new Hashtable { { "ID", p1.ToString() }, { "Manager", "错改" }, { "Area", "一万" } }, ref p1).Code);

            DataTable honors = honor.GetHonor(5);
            Assert.Equal(2, honors.Rows.Count);
            Assert.Equal("优秀物业 省级", honors.Rows[0]["RespectName"] + " " + honors.Rows[0]["Degree"]);
            // Member 6's project is filtered out, so exactly one row comes back for member 5.
            // Manager was never set and reads empty.
            DataRow row = Assert.Single(project.GetProject(5).Select());
            Assert.Equal("花园小区一期 1200.50 ", row["ProjectName"] + " " + row["Area"] + " " + row["Manager"]);

            Assert.True(honor.DelHonor(h1).Code > 0);
            Assert.True(project.DelProject(p1).Code > 0);
            Assert.Equal("文明小区", Assert.Single(honor.GetHonor(5).Select())["RespectName"]);
            Assert.Empty(project.GetProject(5).Rows);
            // Deleting p1 leaves the other member's project in place.
            Assert.Single(project.GetProject(6).Rows);
        }
    }
}
