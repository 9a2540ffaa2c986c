/*
 * Exercises CompanyDeveloperInfo against the database that TestDb.Build prepares. Each fact seeds
 * rows with raw SQL, drives the class through its save, copy, delete and query methods, and checks
 * the stored totals and returned rows. Project and Bill build the inputs, and Project also asserts
 * that the save succeeded. SaveProjectItems recomputes the totals on the developer row, which is
 * why the counts change after each project save or delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using COSystemLib.Base;
using RegisterManager.Activity;
using Xunit;

namespace RegisterManager.Tests
{
    public class CompanyDeveloperInfoTests
    {
        /// <summary>
        /// xUnit creates a new test class instance for each fact, so this field and the
        /// constructor's TestDb.Build call run again before every fact.
        /// </summary>
        private readonly CompanyDeveloperInfo dev = new CompanyDeveloperInfo();

        public CompanyDeveloperInfoTests()
        {
            TestDb.Build("CompanyDeveloperInfo");
        }

        /// <summary>
        /// Saves one project through SaveProjectItems and returns its id. An empty id inserts, and
        /// the method writes the new id back through ref; an existing id updates that project. sons
        /// is the SonProperty string: items are split by '|' and fields by '#'. The sums below read
        /// the first field as a type code and the second as an area.
        /// </summary>
        private string Project(string id, string developId, string name, string city, string sons, string reward)
        {
            var datas = new Dictionary<string, string> { { "id", id }, { "developId", developId }, { "ProjectName", name },
                { "City", city }, { "SonProperty", sons }, { "RewardInfo", reward } };
            Assert.Equal(100, dev.SaveProjectItems(datas, ref id).Code);
            return id;
        }

        /// <summary>
        /// Convert.ToDecimal lets the same comparison work whatever numeric type the column comes
        /// back as.
        /// </summary>
        private static decimal Dec(DataRow row, string column)
        {
            return Convert.ToDecimal(row[column]);
        }

        [Fact]
        public void ReportProjectsAreSummedCopiedAndCompared()
        {
            // Seeds a parameter name that GetByResourceId later returns with 单位 appended, and an
            // error row for member 7 that GetProjectError reads back.
            TestDb.Exec(@"insert into System_ParamValue(ParamTypeID,ParamValueID,ParamValueName) values('105513',0,'Dev');
                insert into Wygl_Charge_CalcError(ChargeItemTypeID,UserID,ErrorInfo) values('107510',7,'bad row')");
            string id = null;
            // With a null id Save inserts and writes the new id back. The last argument, 7, is the
            // member that the later lookups and CopyProject match on.
            Assert.True(dev.Save(new NameValueCollection { { "resourceID", "0" }, { "CompanyName", "Dev A" }, { "MemberType", "1" } }, ref id, "7").Code > 0);
            // Passing the same id with step set updates that record, so the name read back is the
            // second one.
            dev.Save(new NameValueCollection { { "step", "step1" }, { "CompanyName", "Dev B" }, { "MemberType", "" } }, ref id, "7");
            Project("", id, "P1", "SH", "1#100#0#0#0#0#0|2#50#0#0#0#0#0", "全国");
            string p2 = Project("", id, "P2", "BJ", "4#30#0#0#0#0#0", "");
            DataRow row = dev.GetCompanyDeveloperInfoById(id).Rows[0];
            Assert.Equal("Dev B", row["CompanyName"]);
            // P1 holds type 1 (100) and type 2 (50); P2 holds type 4 (30). Total area is 180.
            // House items 100+50 make 150, split into multi-floor 100 and high-floor 50, and there
            // is one office of 30. A project count of 2 matches one per project and category group
            // (P1 house, P2 office). The 全国 reward on P1 gives one country-level demonstration.
            Assert.Equal(new[] { 2m, 180m, 1m, 150m, 100m, 50m, 1m, 30m, 1m },
                new[] { Dec(row, "ManagerProjectNum"), Dec(row, "ManagerProjectArea"), Dec(row, "HouseProjectNum"), Dec(row, "HouseProjectArea"),
                    Dec(row, "MutipleFloorArea"), Dec(row, "HighFloorArea"), Dec(row, "OfficeNum"), Dec(row, "OfficeArea"), Dec(row, "DemonstrationCountryNum") });
            Assert.Equal(2, dev.GetSumProject("1"));
            // Deleting P2 recomputes the developer row: one group is left and there is no office.
            Assert.Equal(100, dev.DelProject(p2).Code);
            row = dev.GetCompanyDeveloperInfoById(id).Rows[0];
            Assert.Equal(new[] { 1m, 0m }, new[] { Dec(row, "ManagerProjectNum"), Dec(row, "OfficeNum") });

            string id2 = null;
            dev.Save(new NameValueCollection { { "resourceID", "2" }, { "CompanyName", "Dev C" } }, ref id2, "7");
            // Member 8 did not save these records, so the copy is refused with -1. With member 7
            // the projects are copied under id2.
            Assert.Equal(-1, dev.CopyProject("8", id2, "1"));
            Assert.Equal(100, dev.CopyProject("7", id2, "1"));
            DataTable copied = dev.GetProjectsByDevelopId(id2);
            Assert.Equal("P1", copied.Rows[0]["ProjectName"]);
            // A copied project has no old version until it is edited. After the update below,
            // GetOldProject returns the pre-edit copy with city SH.
            Assert.Empty(dev.GetOldProject("2", id2).Rows);
            Project(copied.Rows[0]["ID"].ToString(), id2, "P1", "HZ", "1#100#0#0#0#0#0", "");
            Assert.Equal("SH", dev.GetOldProject("2", id2).Rows[0]["City"]);

            Assert.Equal("Dev C", dev.GetCompanyDeveloperInfo("2").Rows[0]["CompanyName"]);
            // Filters are SQL fragments that start with "and" and use the query's table aliases: B
            // here, b in the next call.
            Assert.Equal(2, dev.GetCompanyDevelopInfos(" and B.MemberID=7").Rows.Count);
            Assert.Equal("Dev C", dev.GetTopComDeveloperInfo(" and b.MemberID=7 order by a.ID desc").Rows[0]["CompanyName"]);
            Assert.Equal(2, dev.GetAllCompanyDeveloperInfo("1,2").Rows.Count);
            Assert.Equal("Dev C", dev.GetAllCompanyDeveloperProjects("2").Rows[0]["CompanyName"]);
            Assert.Equal("Dev C", dev.GetByResource("2", "7").Rows[0]["CompanyName"]);
            Assert.Equal("Dev B", dev.GetBymemberid("7").Rows[0]["CompanyName"]);
            Assert.Equal("Dev单位", dev.GetByResourceId("1").Rows[0]["MemberTypeName"]);
            Assert.Equal(2, dev.GetTrialList("").Rows.Count);
            Assert.Equal("bad row", dev.GetProjectError("7").Rows[0]["ErrorInfo"]);
            Assert.Single(dev.CopyUpProject("7").Rows);
            // SetApplygood stores its first argument, 1, into IsApplyGood on the given record.
            Assert.Equal(100, dev.SetApplygood("1", id).Code);
            Assert.Equal(1m, Dec(dev.GetCompanyDeveloperInfoById(id).Rows[0], "IsApplyGood"));
            // Deleting resource 2 also removes the projects copied to it, which leaves one
            // developer record.
            Assert.Equal(100, dev.del("2").Code);
            Assert.Empty(dev.GetProjectsByDevelopId(id2).Rows);
            Assert.Single(dev.GetAllCompanyDeveloperInfo("").Rows);

            // a project with no sub-items, and a remark with an ampersand
            Project("", id, "P3", "GZ", "", "");
            Project("", id, "P4", "GZ", "4#30#0#0#0#R&D#0", "");
            row = dev.GetCompanyDeveloperInfoById(id).Rows[0];
            // P3 has no sub-items and changes no counts. The count goes from 1 to 2 only through
            // P4's office group, whose remark field holds R&D and still parses.
            Assert.Equal(new[] { 2m, 1m }, new[] { Dec(row, "ManagerProjectNum"), Dec(row, "OfficeNum") });
        }

        [Fact]
        public void BillsAndReviewRank()
        {
            // Review 1 ranks two members, member 7 with 80 and member 8 with 90. Register entry 1
            // belongs to member 7.
            TestDb.Exec(@"insert into Register_ReviewRegister(ReviewID,MemberID) values(1,7);
                insert into Register_CompanyMember(MemberID,CompanyName) values(7,'Acme'),(8,'Beta');
                insert into Register_ReviewRank(ReviewID,CompanyMemberID,FinalSorce) values(1,7,80),(1,8,90)");
            var ds = new DataSet();
            // SaveBill puts the saved row into the DataSet's first table.
            Assert.Equal(100, dev.SaveBill(Bill("1"), ds).Code);
            Assert.Equal(1500m, Convert.ToDecimal(ds.Tables[0].Rows[0]["PayMoney"]));
            DataTable bills = dev.GetBillsByRegistID("1");
            Assert.Equal("B-1", bills.Rows[0]["BillNo"]);
            ParameterList bad = Bill("9");
            // An unknown register id, 9, fails with -9010 and writes the reason into @ErrMsg,
            // which is index 7 in Bill's parameter order.
            Assert.Equal(-9010, dev.SaveBill(bad, new DataSet()).Code);
            Assert.Equal("评审报名不存在", bad.getParameter(7).Value);
            Assert.Equal(100, dev.DelBill(bills.Rows[0]["ID"].ToString()).Code);
            Assert.Empty(dev.GetBillsByRegistID("1").Rows);

            // Adds 5 to member 7's row. Afterwards member 8's row (90) sorts first and member 7's
            // row second with AddSorce 5; the second table holds the total row count.
            Assert.Equal(100, dev.ReviewRankAddSorce(1, "5").Code);
            ds = new DataSet();
            dev.SearchReviewRank(10, 0, " and ReviewRank.ReviewID=1", ds);
            Assert.Equal("Beta", ds.Tables[0].Rows[0]["CompanyName"]);
            Assert.Equal(5m, Convert.ToDecimal(ds.Tables[0].Rows[1]["AddSorce"]));
            Assert.Equal(2, Convert.ToInt32(ds.Tables[1].Rows[0][0]));
            ds = new DataSet();
            // Page size 1 with page index 1 returns only the second row.
            dev.SearchReviewRank(1, 1, " and ReviewRank.ReviewID=1", ds);
            Assert.Equal("Acme", ds.Tables[0].Rows[0]["CompanyName"]);
            Assert.Single(ds.Tables[0].Rows);
        }

        private static ParameterList Bill(string registId)
        {
            var pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 8, 0);
            pl.addParameter("@ReviewRegistID", SqlDbType.BigInt, 8, registId);
            pl.addParameter("@PayMoney", SqlDbType.Decimal, 18, 1500m);
            pl.addParameter("@PayDate", SqlDbType.DateTime, 8, new DateTime(2021, 3, 1));
            pl.addParameter("@BillNo", SqlDbType.VarChar, 50, "B-1");
            pl.addParameter("@Remark", SqlDbType.NVarChar, 500, "");
            pl.addParameter("@CreateUserID", SqlDbType.BigInt, 8, 9);
            pl.addParameter("@ErrMsg", SqlDbType.NVarChar, 200);
            return pl;
        }
    }
}
