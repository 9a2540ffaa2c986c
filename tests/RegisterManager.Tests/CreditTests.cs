/*
 * Takes one credit declaration through its whole life on a freshly built database. Basic info,
 * employees and projects are saved. Completion is refused until a recommendation file is recorded.
 * Then the lists, print view and check records are read, and rows are deleted down to the
 * declaration itself. Every step reads rows left by earlier ones, so the order of calls matters.
 */
using System.Collections.Specialized;
using System.Data;
using COSystemLib.Base;
using RegisterManagerLib;
using Xunit;

namespace RegisterManager.Tests
{
    public class CreditTests
    {
        [Fact]
        public void CreditDeclarationIsSavedCompletedListedAndDeleted()
        {
            TestDb.Build("Credit");
            // Seeds the resource the declaration points at, plus the parameter rows whose names
            // and flag the print query reads back as term, year and credit type.
            TestDb.Exec(@"insert into WEB_Resource(Title,TypeId,MemberType) values('2024信用评价',11,1);
                insert into System_ParamValue(ParamTypeID,ParamValueID,ParamValueName,ParamFlag) values('10750005',2,'第二批','2024'),('10750004',2,'AAA',null)");
            var credit = new RegisterCreditInfo();
            var data = new NameValueCollection { { "ResourceID", "1" }, { "MemberID", "8" }, { "CompanyName", "甲物业" }, { "BusinessLicense", "9111" }, { "CreditType", "2" } };
            long id = 0, none = 0, e1 = 0, e2 = 0, p = 0;
            // The first save creates the declaration and puts its key in id. The second save, with
            // id now set, updates the same row.
            Assert.True(credit.SaveBasic(data, ref id).Code > 0);
            data["CompanyName"] = "甲物业公司";
            Assert.True(credit.SaveBasic(data, ref id).Code > 0);
            // A collection whose key is not a known column is expected to give code -99.
            Assert.Equal(-99, credit.SaveBasic(new NameValueCollection { { "Company Name", "x" } }, ref none).Code);
            string a = id.ToString();
            Assert.True(credit.SaveEmployee(new NameValueCollection { { "WebResourceActivityID", a }, { "EmployeeType", "1" }, { "EmployeeName", "甲" } }, ref e1).Code > 0);
            Assert.True(credit.SaveEmployee(new NameValueCollection { { "WebResourceActivityID", a }, { "EmployeeType", "2" }, { "EmployeeName", "乙" } }, ref e2).Code > 0);
            // With e2 already set and no WebResourceActivityID given, this renames the second
            // employee instead of adding a third.
            Assert.True(credit.SaveEmployee(new NameValueCollection { { "EmployeeName", "乙二" } }, ref e2).Code > 0);
            Assert.True(credit.SaveProject(new NameValueCollection { { "WebResourceActivityID", a }, { "ProjectName", "花园小区" } }, ref p).Code > 0);
            Assert.True(credit.SaveProject(new NameValueCollection { { "ProjectName", "花园小区二期" } }, ref p).Code > 0);

            // Completion is expected to fail with -26 while no recommendation file is saved.
            Assert.Equal(-26, credit.CompleteCredit(id).Code);
            var counts = (d<int, int, int, string>)credit.SaveRecommenFile("tj.pdf", id);
            Assert.Equal("100 1 1", counts.Item1 + " " + counts.Item2 + " " + counts.Item3);
            // After the file is recorded, the same completion call succeeds.
            Assert.True(credit.CompleteCredit(id).Code > 0);

            Assert.Equal("2024信用评价 2 2", Row(credit.getCreditList(" and a.MemberID=8"), "Title", "status", "ActivityTerm"));
            // EntName keeps the name from the first save, while CompanyName shows the edited one.
            Assert.Equal("甲物业 甲物业公司 tj.pdf", Row(credit.getBasicList(" and b.MemberID=8"), "EntName", "CompanyName", "RecommenFile"));
            Assert.Equal("甲;乙二", Row(credit.getEmployeeList(" and a.WebResourceActivityID=" + a), "EmployeeName"));
            Assert.Equal("花园小区二期", Row(credit.getProjectList(" and a.WebResourceActivityID=" + a), "ProjectName"));
            Assert.Equal("第二批 2024 AAA", Row(credit.getCreditPrint(" and b.ID=" + a), "ActivityTermName", "TermYear", "CreditTypeName"));

            TestDb.Exec("insert into Register_Credit_CheckList(WebResourceActivityID,IsBulletin,CheckDateTime) values(" + a + ",1,'5月1日至10日'),("
                + a + ",1,'6月1日至10日'),(" + a + ",0,'初审')");
            // Of the three check rows, the top one is expected to be the last inserted, the row
            // not marked as a bulletin.
            Assert.Equal("初审", Row(credit.GetTopCheckList(" and WebResourceActivityID=" + a), "CheckDateTime"));
            Assert.Equal(3, credit.GetCheckList(" and WebResourceActivityID=" + a).Rows.Count);
            // Bulletin number 1 is expected to read the CheckDateTime of the first bulletin row.
            Assert.Equal("5月1日至10日", credit.GetBulletinDate(id, 1));

            Assert.True(credit.delEmployeeInfo(" and ID=" + e1).Code > 0);
            Assert.True(credit.delProjectInfo(" and ID=" + p).Code > 0);
            Assert.True(credit.delBasicInfo(" and WebResourceActivityID=" + a).Code > 0);
            Assert.Equal("乙二", Row(credit.getEmployeeList(""), "EmployeeName"));
            // An empty condition lists every row, so the empty concatenation shows that no project
            // or basic row is left.
            Assert.Equal("", Row(credit.getProjectList(""), "ProjectName") + Row(credit.getBasicList(""), "ID"));
            Assert.True(credit.DelActivityInfo(id).Code > 0);
            // Deleting the activity also removes the remaining employee and check rows, so every
            // list reads empty.
            Assert.Equal("", Row(credit.getCreditList(""), "ID") + Row(credit.getEmployeeList(""), "ID") + Row(credit.GetCheckList(""), "ID"));
        }

        // The named columns of each row, joined by spaces, rows joined by ';'.
        private static string Row(DataTable dt, params string[] columns)
        {
            string s = "";
            foreach (DataRow dr in dt.Rows)
            {
                string r = "";
                foreach (string c in columns)
                    r += (r.Length > 0 ? " " : "") + dr[c];
                // An empty table gives an empty string, which the later asserts use to prove that
                // nothing is left.
                s += (s.Length > 0 ? ";" : "") + r;
            }
            return s;
        }
    }
}
