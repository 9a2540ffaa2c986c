/*
 * Covers CompanyMember's project handling, print output, change logs and location lists, plus
 * CompanyDeveloperInfo's province and city lookups. The constructor seeds a member row that
 * AssertMember reads as ID 1. Each project save or delete is followed by checks of the totals
 * recomputed on that row. Project, NewProject, One and AssertMember are shared helpers.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using RegisterManager.Activity;
using Xunit;
using CM = RegisterManager.CompanyMember.CompanyMember;
using CompanyMemberEntity = RegisterManager.CompanyMember.CompanyMemberEntity;

namespace RegisterManager.Tests
{
    public class CompanyMemberProjectTests
    {
        public CompanyMemberProjectTests()
        {
            TestDb.Build("CompanyMemberProject");
            // AssertMember reads this row as ID 1, and the project helpers point companyMemberId
            // at 1.
            TestDb.Exec("insert into Register_CompanyMember(MemberID,CompanyName) values(5,'Acme')");
        }

        [Fact]
        public void ProjectAreasAndCountsAreSummedIntoTheMember()
        {
            var cm = new CM();
            string id1 = "", id2 = "";
            // a key that is no column name is left out of the SQL
            Assert.Equal(100, cm.SaveProjectItems(Project("", "P1", "1#100#2#2019#1#a|4#50#3#2019#1#b", "全国"), ref id1).Code);
            Assert.Equal(100, cm.SaveProjectItems(Project("", "P2", "1#30#2#2019#1#a|2#20#2#2019#1#a", "省级"), ref id2).Code);
            // houses 100+30+20 in two projects, one office of 50, two awards
            AssertMember("ManagerProjectNum=3 ManagerProjectArea=200 HouseProjectNum=2 HouseProjectArea=150 MutipleFloorArea=130 HighFloorArea=20 OfficeNum=1 OfficeArea=50 DemonstrationNum=2 DemonstrationCountryNum=1");

            // Saving with P2's id replaces its items with one type 6 item of 40 and no reward.
            // Area becomes 100+50+40 = 190, P2 no longer adds a house group or high-floor area,
            // the school columns take 40, and one demonstration remains.
            Assert.Equal(100, cm.SaveProjectItems(Project(id2, "P2b", "6#40#1#2019#1#R&D", ""), ref id2).Code);
            AssertMember("ManagerProjectNum=3 ManagerProjectArea=190 HouseProjectNum=1 HighFloorArea=0 SchoolNum=1 SchoolArea=40 DemonstrationNum=1");

            // Deleting P1 leaves only P2b's school group of 40.
            Assert.Equal(100, cm.DelProject(id1).Code);
            AssertMember("ManagerProjectNum=1 ManagerProjectArea=40 HouseProjectNum=0 OfficeNum=0 SchoolArea=40 DemonstrationNum=0");
            DataTable dt = cm.GetProjectsByCompanyMemberId("1");
            Assert.Equal("P2b", One(dt, "ProjectName"));
        }

        [Fact]
        public void NewAndWuhanProjectsArePagedAndDeleted()
        {
            var cm = new CM();
            string a = "", b = "";
            // An empty id inserts and writes the new id back. b is then reused to update N2 to N2b
            // with area 90.
            Assert.Equal(100, cm.SaveNewProjectItems(NewProject("", "N1", "120.5"), ref a).Code);
            Assert.Equal(100, cm.SaveNewProjectItems(NewProject("", "N2", "80"), ref b).Code);
            Assert.Equal(100, cm.SaveNewProjectItems(NewProject(b, "N2b", "90"), ref b).Code);
            DataTable dt = cm.GetNewProjectsByCompanyMemberId("1");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("N2b", dt.Rows[1]["ProjectName"]);
            Assert.Equal(90m, PublicFuction.CNullToDec(dt.Rows[1]["buildArea"]));
            int total;
            // Page size 1, index 0, newest id first gives N2b, joined with the member's company
            // name. total counts both projects.
            dt = cm.GetProjectsByQuery(1, 0, " and a.CompanyMemberId=1", "a.ID desc", out total);
            Assert.Equal(2, total);
            Assert.Equal("N2b", One(dt, "ProjectName"));
            Assert.Equal("Acme", dt.Rows[0]["CompanyName"]);
            Assert.Equal(100, cm.DelNewProject(b).Code);
            Assert.Equal("N1", One(cm.GetNewProjectsByCompanyMemberId("1"), "ProjectName"));

            // Two projects belong to member 1 and one to member 2, so the company-name filter
            // below counts only member 1's two.
            TestDb.Exec("insert into Register_CompanyMemberWuhProject(CompanyMemberId,ProjectName) values(1,'W1'),(1,'W2'),(2,'X')");
            // This method takes a SQL filter fragment rather than an id.
            Assert.Equal(2, cm.GetWuhProjectsByCompanyMemberId(" and a.CompanyMemberId=1").Rows.Count);
            // Page size 1, index 1, default order gives the second of the two, W2.
            dt = cm.GetWuhProjectsByQuery(1, 1, " and b.CompanyName='Acme'", "", out total);
            Assert.Equal(2, total);
            Assert.Equal("W2", One(dt, "ProjectName"));
            Assert.Equal(100, cm.DelWuhProject(dt.Rows[0]["ID"].ToString()).Code);
            Assert.Equal("W1", One(cm.GetWuhProjectsByCompanyMemberId(" and a.CompanyMemberId=1"), "ProjectName"));
        }

        [Fact]
        public void PrintFillsTheTemplateAndListsTheOtherContacts()
        {
            // OtherContact holds three extra contacts as Item attributes. The third is named R&D
            // (escaped in the XML) and has no phone or mail, and the main ContactName also carries
            // an ampersand. The template's placeholders are what GetPrint fills.
            TestDb.Exec(@"update Register_CompanyMember set OtherContact='<Root><Item ContactName=""Li"" ContactTelephone=""t1"" ContactMobile=""m1"" ContactMail=""e1"" ContactJob=""j1""/><Item ContactName=""Wu"" ContactTelephone=""t2"" ContactMobile=""m2"" ContactMail=""e2""/><Item ContactName=""R&amp;D"" ContactTelephone="""" ContactMobile="""" ContactMail=""""/></Root>',ContactName='A&B';
                insert into Report_Definition(ID,MenuID,ReportName,Template) values(7,'1055','中物协会员-企业基本情况','<b>{CompanyName}</b><i>{Contact2Name} {Contact2Job}</i>')");
            var cm = new CM();
            string others;
            // Form 2 uses the inserted template. {CompanyName} comes from the member row, and the
            // Contact2 fields come from the first OtherContact item.
            Assert.Equal("<b>Acme</b><i>Li j1</i>", cm.GetPrint(1, "2", out others));
            Assert.Contains("<td id='td_3'>Li</td>", others);
            Assert.Contains("<td colspan='2'>e2</td>", others);
            // what members typed is shown as text
            Assert.Contains("<td id='td_3'>R&amp;D</td>", others);
            // Form 23 builds its own table. The main contact name is escaped as well, and the
            // other contacts appear in plain cells.
            cm.GetPrint(1, "23", out others);
            Assert.Contains(">A&amp;B</td>", others);
            Assert.Contains("<td>R&amp;D</td>", others);
            // no such member, and no definition for the local association form
            Assert.Contains("参数有误", cm.GetPrint(99, "2", out others));
            Assert.Contains("自定义报表未设置", cm.GetPrint(1, "22", out others));
            // OtherContact that is no XML leaves the contact 2 columns empty
            DataTable dt = new DataTable();
            dt.Columns.Add("OtherContact");
            dt.Rows.Add("none");
            Assert.Equal("", cm.AddotherContact2dt(dt).Rows[0]["Contact2Name"].ToString());
        }

        [Fact]
        public void ChangesAreLoggedAndPaged()
        {
            // When no name is passed, the log shows user 3's name from this row.
            TestDb.Exec("insert into System_Users(UserID,UserName) values(3,'admin')");
            var cm = new CM();
            var old = new CompanyMemberEntity { MemberID = 5, CompanyName = "Acme", Corporation = "Zhang", ContactMail = "a@x" };
            var data = new NameValueCollection { { "CompanyName", "Acme2" }, { "Corporation", "Zhang" } };
            // Only CompanyName differs from old, so there is one entry. The empty name argument
            // makes the log use user 3's name.
            cm.SaveLogs(old, data, 3, "");
            // The society and supplier variants use their own field labels and end each change
            // with a comma instead of the full-width semicolon.
            cm.SaveSocLogs(old, new NameValueCollection { { "Corporation", "Zhao" } }, 3, "ops");
            cm.SaveSuppLogs(old, new NameValueCollection { { "ContactMail", "b@x" } }, 3, "ops");
            // nothing changed: nothing logged
            cm.SaveLogs(old, new NameValueCollection { { "CompanyName", "Acme" } }, 3, "ops");
            // This log is for member 6, outside the MemberID=5 filter below, so total stays 3.
            Assert.Equal(100, cm.CompanyLogsSave("6", "other", "3", "ops", "r").Code);
            int total;
            DataTable dt = cm.GridLogs(10, 0, " and a.MemberID=5", out total);
            Assert.Equal(3, total);
            var logs = new List<string>();
            foreach (DataRow r in dt.Rows)
                logs.Add(r["CompanyLogs"] + "/" + r["CurUserName"]);
            Assert.Contains("单位名称由[Acme]变为[Acme2]；/admin", logs);
            Assert.Contains("会长姓名由[Zhang]变为[Zhao],/ops", logs);
            Assert.Contains("联系人姓名由[a@x]变为[b@x],/ops", logs);
            // Page size 2, index 1 leaves the third log alone.
            Assert.Single(cm.GridLogs(2, 1, " and a.MemberID=5", out total).Rows);
        }

        [Fact]
        public void ProvincesAndCitiesComeFromPublicInfo()
        {
            TestDb.Exec("insert into Public_Info(Province,City) values('湖北','武汉'),('湖北','宜昌'),('广东','深圳')");
            var cm = new CM();
            var di = new CompanyDeveloperInfo();
            // Three Public_Info rows in two provinces give two distinct provinces, and both
            // classes return the same.
            Assert.Equal(2, cm.GetProvinces().Rows.Count);
            Assert.Equal(2, di.GetProvinces().Rows.Count);
            Assert.Equal("广东", One(cm.GetProvinces(" and City='深圳'"), "Province"));
            Assert.Equal(2, cm.GetCitys("湖北").Rows.Count);
            Assert.Equal("深圳", One(di.GetCitys("广东"), "City"));
            Assert.Empty(di.GetCitys("无").Rows);
        }

        /// <summary>
        /// Builds a project for member 1. The extra "bad key" entry is what the save must leave out
        /// of the SQL.
        /// </summary>
        private static Dictionary<string, string> Project(string id, string name, string sonProperty, string reward)
        {
            return new Dictionary<string, string> { { "id", id }, { "companyMemberId", "1" }, { "developId", "1" }, { "ProjectName", name },
                { "SonProperty", sonProperty }, { "RewardInfo", reward }, { "bad key", "x" } };
        }

        private static Dictionary<string, string> NewProject(string id, string name, string area)
        {
            return new Dictionary<string, string> { { "id", id }, { "companyMemberId", "1" }, { "Province", "湖北" }, { "City", "武汉" },
                { "ProjectName", name }, { "PropertyType", "1" }, { "buildArea", area }, { "CostStandard", "2.5" },
                { "CostPercent", "10" }, { "CostType", "1" }, { "QwnersCommittee", "1" } };
        }

        /// <summary>
        /// Asserts that the table has exactly one row and returns that row's value for the column.
        /// </summary>
        private static object One(DataTable dt, string column)
        {
            Assert.Equal(1, dt.Rows.Count);
            return dt.Rows[0][column];
        }

        /// <summary>
        /// Checks space-separated Column=value pairs against member row ID 1, compared as decimals
        /// through CNullToDec. Columns that are not named are not checked, and a failure message
        /// shows the stored value.
        /// </summary>
        private static void AssertMember(string expected)
        {
            DataTable dt = new DataTable();
            DataSource.Query("select * from Register_CompanyMember where ID=1", null, dt);
            foreach (string pair in expected.Split(' '))
            {
                string[] kv = pair.Split('=');
                Assert.True(decimal.Parse(kv[1]) == PublicFuction.CNullToDec(dt.Rows[0][kv[0]]), pair + " but " + dt.Rows[0][kv[0]]);
            }
        }
    }
}
