/*
 * Tests integrity reports. A report is saved for a member, and that member's earlier honors and
 * projects are copied into it. Honors and projects are then added, edited, listed and deleted, and
 * deleting the activity clears the report and its rows. The constructor rebuilds the database and
 * seeds a resource, member 5 with an honor and a project, and a member 6 honor that must not be
 * copied.
 */
using System.Collections;
using System.Data;
using RegisterManager.Activity;
using Xunit;

namespace RegisterManager.Tests
{
    public class IntegrityActivityTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from this seed.
        /// </summary>
        public IntegrityActivityTests()
        {
            TestDb.Build("IntegrityActivity");
            TestDb.Exec(@"insert into WEB_Resource(Title) values('Old'),('Integrity 2020');
                insert into Register_CompanyMember(MemberID,CompanyName) values(5,'Acme');
                insert into Register_CompanyHonorRalvario(CompanyMemberID,RespectName,Degree,DepartName) values(5,'Star','A','Bureau'),(6,'Other','B','X');
                insert into Register_CompanyProjectRalvario(CompanyMemberID,ProjectName,Area) values(5,'Garden',1200.5)");
        }

        [Fact]
        public void SaveCopiesMemberHistoryAndEditsHonorsAndProjects()
        {
            var ia = new IntegrityActivity("Register_IntegrityActivity");
            long id = 0;
            // a new report makes its declaration row, by the member who saves it
            Assert.True(ia.Save(new Hashtable { { "ResourceID", "2" }, { "CompanyName", "Acme" } }, ref id, 5).Code > 0);
            Assert.True(id > 0);
            // With id already set, this save updates the report instead of making another.
            ia.Save(new Hashtable { { "CompanyName", "Acme Ltd" } }, ref id, 5);
            Assert.Equal("Acme Ltd", ia.GetIntegrityActivityById(id.ToString()).Rows[0]["CompanyName"]);
            // The member history keeps the original name, so editing the report did not write back
            // to the member row.
            Assert.Equal("Acme", ia.GetMemberHistory(5).Rows[0]["CompanyName"]);

            // Only member 5's honor is copied, hence the single honor row. DepartName is read back
            // under the column department.
            Assert.Equal(100, ia.SetMemberHistory(5, id).Code);
            DataSet ds = ia.GetHonorAndProjectByIntegrityID(id.ToString());
            Assert.Equal("Star", ds.Tables[0].Rows[0]["respectname"]);
            Assert.Equal("Bureau", ds.Tables[0].Rows[0]["department"]);
            Assert.Equal("Garden", ds.Tables[1].Rows[0]["ProjectName"]);
            Assert.Single(ds.Tables[0].Rows);

            Assert.True(ia.SaveHonorAndProject(new Hashtable { { "IntegrityID", id.ToString() }, { "respectname", "Prize" } }, "Register_IntegrityHonor").Code > 0);
            long pid = 0;
            // The ref overload returns the new project's key, which the next call uses to edit it.
            ia.SaveHonorAndProject(new Hashtable { { "IntegrityID", id.ToString() }, { "ProjectName", "Tower" } }, "Register_IntegrityProject", ref pid);
            Assert.True(pid > 0);
            // The lowercase id key selects the existing project for update.
            ia.SaveHonorAndProject(new Hashtable { { "id", pid.ToString() }, { "ProjectName", "Tower B" } }, "Register_IntegrityProject");
            string cond = " and a.IntegrityID=" + id;
            Assert.Equal(2, ia.GetIntegrityHonor(cond).Rows.Count);
            DataTable projects = ia.GetIntegrityProject(cond + " and a.ID=" + pid);
            Assert.Equal("Tower B", projects.Rows[0]["ProjectName"]);
            // Queries by resource see both the copied and the added rows, giving two honors and
            // two projects.
            Assert.Equal(2, ia.GetHonorByIntegrityID(" and c.ResourceID=2").Rows.Count);
            Assert.Equal("Garden", ia.GetProjectByIntegrityID(" and c.ResourceID=2").Rows[0]["ProjectName"]);
            Assert.Equal(2, ia.GetProjectByIntegrityID(" and c.ResourceID=2").Rows.Count);
            DataRow report = ia.GetIntegrityList(" and b.MemberID=5").Rows[0];
            Assert.Equal("Integrity 2020 " + id, report["Title"] + " " + report["ID"]);
            Assert.Equal("Integrity 2020", ia.GetIntegrityNewList(" and b.MemberID=5").Rows[0]["Title"]);

            Assert.Equal(100, ia.DelProject(pid.ToString()).Code);
            // Removes the copied honor, leaving only the added one.
            Assert.Equal(100, ia.DelHonor(ds.Tables[0].Rows[0]["ID"].ToString()).Code);
            ds = ia.GetHonorAndProjectByIntegrityID(id.ToString());
            Assert.Equal("Prize", ds.Tables[0].Rows[0]["respectname"]);
            Assert.Single(ds.Tables[1].Rows);

            // Delete takes the activity ID read from the list row, not the report id.
            Assert.Equal(100, ia.Delete(report["WebResourceActivityID"].ToString()).Code);
            Assert.Empty(ia.GetIntegrityActivityById(id.ToString()).Rows);
            Assert.Empty(ia.GetIntegrityHonor("").Rows);
            Assert.Empty(ia.GetIntegrityList("").Rows);
        }
    }
}
