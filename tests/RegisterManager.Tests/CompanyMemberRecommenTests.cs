/*
 * Tests CompanyMemberRecommen, which records a member's applications for a member type (5 and 6
 * here) and moves them through submit, audit, upload, fee, shipping and quit steps. The
 * constructor seeds member 1 with a status row and a company row, two users and a job-title
 * parameter. It then logs in as user 2, whose id the status log records. Apply inserts an
 * application and returns the ID that SaveRecommen writes back into the hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RegisterManager.CompanyMember;
using Xunit;

namespace RegisterManager.Tests
{
    public class CompanyMemberRecommenTests
    {
        private readonly CompanyMemberRecommen rec = new CompanyMemberRecommen();

        public CompanyMemberRecommenTests()
        {
            TestDb.Build("CompanyMemberRecommen");
            TestDb.Exec(@"insert into Register_Member(MemberName) values('m1');insert into System_Users(UserName) values('admin'),('boss');
                insert into Register_CompanyMember_Status(MemberID,MemberType,[status]) values(1,2,6);
                insert into Register_CompanyMember(MemberID,StatusID,CompanyName,ConstructionQuality) values(1,1,'Co','1');
                insert into System_ParamValue(ParamTypeID,ParamValue,ParamValueName) values('10400501','3','总经理')");
            // Log entries made through SaveRecommen record this user id, 2, as checker.
            TestDb.Login(new Dictionary<string, object> { { "UserID", 2L } });
        }

        private long Apply(string memberType)
        {
            var ht = new Hashtable { { "MemberId", "1" }, { "MemberType", memberType }, { "status", "0" }, { "JobTitle", "3" } };
            Assert.True(rec.SaveRecommen(ht).Code > 0);
            // SaveRecommen stores the new id under the hashtable's ID key.
            return long.Parse(ht["ID"].ToString());
        }

        private static DataRow StatusRow()
        {
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query("select * from Register_CompanyMember_Status", null, dt);
            return dt.Rows[0];
        }

        [Fact]
        public void SaveTwoApprovedThenDeleteANewOnePointsBack()
        {
            // Creates one type 5 and two type 6 applications. The status row's EexCouncilID points
            // at the latest type 6 one.
            long council = Apply("5"), exec = Apply("6"), extra = Apply("6");
            Assert.Equal(extra, Convert.ToInt64(StatusRow()["EexCouncilID"]));
            // OrgMemberType keeps the member type the status row had before applying, which is 2.
            Assert.Equal("2", rec.GetRecommenByID(council.ToString()).Rows[0]["OrgMemberType"].ToString());
            foreach (long id in new[] { council, exec })
                Assert.True(rec.SaveRecommen(new Hashtable { { "ID", id.ToString() }, { "Status", "7" }, { "AuditRemark", "ok" } }).Code > 0);
            DataTable log = new DataTable();
            COSystemLib.DataSource.Query("select CheckUserID,StatusName from Register_CompanyMember_StatusLog where StatusID=" + exec + " order by ID", null, log);
            Assert.Equal("2", log.Rows[1][0].ToString());
            Assert.Equal("已收会费", log.Rows[1][1]);

            // Deleting the unapproved type 6 application points EexCouncilID back at the approved
            // one, with CouncilID 0 and GeneralStatus 1.
            Assert.True(rec.Del(extra.ToString()).Code > 0);
            DataRow s = StatusRow();
            Assert.Equal(exec, Convert.ToInt64(s["EexCouncilID"]));
            Assert.Equal(0L, Convert.ToInt64(s["CouncilID"]));
            Assert.Equal("1", s["GeneralStatus"].ToString());
            // Type, job title and quality codes come back as names, with job title 3 resolved
            // through the seeded parameter.
            DataTable mine = rec.GetRecommenByMemberID("1");
            Assert.Equal(1, mine.Rows.Count);
            Assert.Equal("常务理事", mine.Rows[0]["MemberTypeName"]);
            Assert.Equal("总经理", mine.Rows[0]["DutyJobTitle"]);
            Assert.Equal("一级", mine.Rows[0]["ConstructionQualityName"]);

            // no approved executive council record left: the status points at the council one
            Assert.True(rec.Del(exec.ToString()).Code > 0);
            Assert.Equal(new[] { 0L, council }, new[] { Convert.ToInt64(StatusRow()["EexCouncilID"]), Convert.ToInt64(StatusRow()["CouncilID"]) });
        }

        [Fact]
        public void StepsInOrderAndRefusedOutOfOrder()
        {
            long id = Apply("5");
            // A new application has not passed the first audit, so the upload is refused with
            // -9011 and a message.
            var rc = rec.Recommen_Upload(id, "f.doc", 1);
            Assert.Equal(-9011, rc.Code);
            Assert.Equal("申请未通过初审，不能上传自荐表", rc.Summary);
            Assert.Equal(100, rec.Recommen_Submit(id, 1).Code);
            // A second submit is refused, and so is an audit to 6 before the audit to 3.
            Assert.Equal(-9011, rec.Recommen_Submit(id, 1).Code);
            Assert.Equal(-9011, rec.Recommen_Audit(id, 6, 1, DateTime.Now, "x").Code);
            Assert.Equal(100, rec.Recommen_Audit(id, 3, 1, DateTime.Now, "first").Code);
            // User 9 is not seeded, and this upload fails with -9010.
            Assert.Equal(-9010, rec.Recommen_Upload(id, "f.doc", 9).Code);
            Assert.Equal(100, rec.Recommen_Upload(id, "f.doc", 1).Code);
            Assert.Equal(100, rec.Recommen_Audit(id, 6, 2, DateTime.Now, "council").Code);
            Assert.Equal(100, rec.Recommen_Audit(id, 7, 2, DateTime.Now, "fee").Code);

            // The first and second checkers, users 1 and 2, come back by name. Reaching status 7
            // sets the status row's member type to 5.
            DataRow r = rec.GetRecommenByID(id.ToString()).Rows[0];
            Assert.Equal("已收会费", CompanyMemberRecommen.GetStatusStr(Convert.ToInt32(r["status"])));
            Assert.Equal("admin", r["CheckerUserName"]);
            Assert.Equal("boss", r["CheckerUserName2"]);
            Assert.Equal("f.doc", r["RecommenFile"]);
            Assert.Equal("5", StatusRow()["MemberType"].ToString());
            DataTable log = new DataTable();
            COSystemLib.DataSource.Query("select StatusName from Register_CompanyMember_StatusLog where StatusType=2 order by ID", null, log);
            // The six successful steps leave six StatusType 2 log rows, the fourth of which is
            // named 待理事会讨论.
            Assert.Equal(6, log.Rows.Count);
            Assert.Equal("待理事会讨论", log.Rows[3][0]);

            Assert.Equal(100, rec.SendExp(id, 1, 1, 0, "SF1", "SF", new DateTime(2020, 1, 2), "Li", "Road 1", 1, "r").Code);
            // An unknown application id is refused with -9010.
            Assert.Equal(-9010, rec.SendExp(99, 1, 1, 0, "SF1", "SF", DateTime.Now, "Li", "Road 1", 1, "r").Code);
            Assert.True(rec.QuitMember(id.ToString(), "moved").Code > 0);
            int total;
            DataTable page = rec.GetByQuery(10, 0, " and A.MemberID=1", "", out total);
            Assert.Equal(1, total);
            Assert.Equal("SF1", page.Rows[0]["ExpressNo"]);
            Assert.Equal("moved", page.Rows[0]["QuitMemberReason"]);
            Assert.Equal("Co", page.Rows[0]["CompanyName"]);
            // Page index 1 with size 10 is past the single row.
            Assert.Equal(0, rec.GetByQuery(10, 1, "", "A.ID", out total).Rows.Count);
        }
    }
}
