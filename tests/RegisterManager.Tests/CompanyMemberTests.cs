/*
 * Tests CompanyMember's save paths for ordinary, society, supplier and personal forms. It also
 * covers entity and hashtable insert and update, list paging, deletion and the second-record save.
 * Each fact starts from TestDb.Build plus four Register_Member rows and one user, so member ids 1
 * to 4 exist. Saves take form data as a NameValueCollection. Q and Count read tables directly to
 * check the status rows, status logs and change logs that the saves write alongside the member
 * row.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Xml.Linq;
using RegisterManager.CompanyMember;
using Xunit;
using CM = RegisterManager.CompanyMember.CompanyMember;

namespace RegisterManager.Tests
{
    public class CompanyMemberTests
    {
        private readonly CM cm = new CM();

        public CompanyMemberTests()
        {
            TestDb.Build("CompanyMember");
            TestDb.Exec("insert into Register_Member(MemberName) values('m1'),('m2'),('m3'),('m4');insert into System_Users(UserName) values('admin')");
        }

        /// <summary>
        /// Runs raw SQL and asserts that the query succeeded before the result is used.
        /// </summary>
        private static DataTable Q(string sql)
        {
            DataTable dt = new DataTable();
            Assert.True(COSystemLib.DataSource.Query(sql, null, dt).Code > 0);
            return dt;
        }

        private static int Count(string table)
        {
            return System.Convert.ToInt32(Q("select count(*) from " + table).Rows[0][0]);
        }

        /// <summary>
        /// Pairs alternating arguments into keys and values. An odd count throws on the last key,
        /// because kv[i + 1] is out of range.
        /// </summary>
        private static NameValueCollection Form(params string[] kv)
        {
            var nv = new NameValueCollection();
            for (int i = 0; i < kv.Length; i += 2) nv.Add(kv[i], kv[i + 1]);
            return nv;
        }

        [Fact]
        public void SaveNewApplicationThenStepUpdateWithLogs()
        {
            long id = 0;
            // The numbered contact fields hold comma-separated lists. The XML in OtherContact
            // holds Wang, the second entry.
            var rc = cm.Save(Form("step", "step1", "CompanyName", "Old Co", "ContactName1", "Li,Wang", "ContactTelephone1", "1,2",
                "ContactMobile1", "3,4", "ContactMail1", "a,b", "ContactJob1", "x,y"), ref id, 1, 1);
            Assert.True(rc.Code > 0, rc.Message);
            Assert.True(id > 0);
            DataRow r = cm.GetCompanyMember("1").Rows[0];
            Assert.Equal("Old Co", r["CompanyName"]);
            Assert.Equal(0L, System.Convert.ToInt64(r["Status"]));
            Assert.Contains("ContactName=\"Wang\"", r["OtherContact"].ToString());
            // A first save creates status 0 and a StatusType 1 step log.
            Assert.Equal("填写企业基本情况", Q("select CheckRemark from Register_CompanyMember_StatusLog where MemberID=1 and StatusType=1").Rows[0][0]);

            // Saving the same id with a user name and category updates the member. MemberNo lands
            // on the status row, MemberType 5 reads as 理事单位, and with no contact fields sent
            // OtherContact becomes an empty Root.
            rc = cm.Save(Form("step", "step1", "CompanyName", "New Co", "MemberType", "5", "MemberNo", "M-9", "RegisterType", "r"),
                ref id, 1, 1, "admin", "cat");
            Assert.True(rc.Code > 0, rc.Message);
            r = cm.GetCompanyMemberByID(id.ToString()).Rows[0];
            Assert.Equal("New Co", r["CompanyName"]);
            Assert.Equal("cat", r["CompanyCategory"]);
            Assert.Equal("M-9", r["StatusMemberNo"]);
            Assert.Equal("理事单位", r["MemberTypeName"]);
            Assert.Equal("1", r["UpdateUserID"].ToString());
            Assert.NotEqual("", r["UpdateDate"].ToString());
            Assert.Equal("<Root></Root>", r["OtherContact"]);
            // The change log records the name change, ending with the full-width semicolon.
            Assert.Equal("单位名称由[Old Co]变为[New Co]；", Q("select CompanyLogs from Register_CompanyMember_Logs where MemberID=1").Rows[0][0]);

            long bad = 0;
            // An unknown column fails the save. id stays 0, no member 2 row exists, and no second
            // status row remains.
            rc = cm.Save(Form("NoSuchColumn", "x"), ref bad, 2, 1);
            Assert.True(rc.Code < 0);
            Assert.Equal(0L, bad);
            Assert.Equal(0, cm.GetCompanyMember("2").Rows.Count);
            Assert.Equal(1, Count("Register_CompanyMember_Status"));

            // a contact with an ampersand reads back; a later step keeps the contacts
            long id3 = 0;
            cm.Save(Form("step", "step1", "CompanyName", "A&B", "ContactName1", "Li", "ContactTelephone1", "1", "ContactMobile1", "3",
                "ContactMail1", "a", "ContactJob1", "R&D"), ref id3, 3, 1);
            // A step2 save without contact fields keeps the step1 contacts. XElement reads R&D
            // back unescaped.
            Assert.True(cm.Save(Form("step", "step2", "EmployeeNum", "5"), ref id3, 3, 1, "admin", "").Code > 0);
            Assert.Equal("R&D", XElement.Parse(cm.GetEntity(id3).OtherContact).Element("Item").Attribute("ContactJob").Value);
        }

        [Fact]
        public void SocSuppAndPersonFormsSaveAndUpdate()
        {
            long soc = 0, supp = 0, person = 0;
            // SocSave marks FillType 1 and stores RegisterType as CompanyCategory. SuppSave and
            // PersonSave put their numbered extra fields into OtherContact.
            Assert.True(cm.SocSave(Form("CompanyName", "Assoc", "RegisterType", "t"), ref soc, 1, 1, "admin", "").Code > 0);
            Assert.True(cm.SuppSave(Form("step", "step1", "CompanyName", "Supp", "ContactPanyName1", "P", "ContactName1", "N", "ContactMobile1", "9"), ref supp, 2, 1, "admin").Code > 0);
            Assert.True(cm.PersonSave(Form("step", "step1", "CompanyName", "Me", "SatisfiedFrequencyOther1", "f", "SatisfiedContent1", "c",
                "SatisfiedContentOther1", "o", "EvaluatOrganizationOther1", "e", "InvestCountry1", "i"), ref person, 3, 1).Code > 0);
            Assert.Equal("1", cm.GetCompanyMember("1").Rows[0]["FillType"].ToString());
            Assert.Equal("t", cm.GetCompanyMember("1").Rows[0]["CompanyCategory"]);
            Assert.Contains("ContactPanyName=\"P\"", cm.GetCompanyMember("2").Rows[0]["OtherContact"].ToString());
            Assert.Contains("InvestCountry=\"i\"", cm.GetCompanyMember("3").Rows[0]["OtherContact"].ToString());

            // The second saves update the members. Society and supplier changes are logged with
            // their own labels, but the personal step2 save is not, so there are two log rows.
            Assert.True(cm.SocSave(Form("CompanyName", "Assoc2", "MemberNo", "S1"), ref soc, 1, 1, "admin", "").Code > 0);
            Assert.True(cm.SuppSave(Form("CompanyName", "Supp2", "Telephone", "555"), ref supp, 2, 1, "admin").Code > 0);
            Assert.True(cm.PersonSave(Form("step", "step2", "EmployeeNum", "12x"), ref person, 3, 1).Code > 0);
            DataTable logs = Q("select MemberID,CompanyLogs from Register_CompanyMember_Logs order by ID");
            Assert.Equal("协会名称由[Assoc]变为[Assoc2]；", logs.Rows[0][1]);
            // Telephone is labelled 联系人手机 in this log and was empty before the change.
            Assert.Equal("单位名称由[Supp]变为[Supp2]；联系人手机由[]变为[555]；", logs.Rows[1][1]);
            Assert.Equal(2, logs.Rows.Count);
            DataRow r = cm.GetCompanyMemberByID(supp.ToString()).Rows[0];
            Assert.Equal("3", r["FillType"].ToString());
            Assert.Equal("1", r["ImportType"].ToString());
            Assert.Equal("S1", cm.GetCompanyMemberByID(soc.ToString()).Rows[0]["StatusMemberNo"]);
            // EmployeeNum 12x is not a number and is stored as 0.
            Assert.Equal("0", cm.GetCompanyMemberByID(person.ToString()).Rows[0]["EmployeeNum"].ToString());
        }

        [Fact]
        public void EntityAndHashtableFormsInsertUpdateListAndDelete()
        {
            long id1, id2, id3 = 0;
            Assert.True(cm.Insert(new CompanyMemberEntity { MemberID = 1, CompanyName = "A1", MemberType = 2, EmployeeNum = 7, OfficeArea = 1.5m }, out id1).Code > 0);
            // A quote in the company name still inserts.
            Assert.True(cm.Insert(new Hashtable { { "MemberID", "2" }, { "CompanyName", "B'1" }, { "Fax", "f" } }, out id2).Code > 0);
            // An empty Fax is stored as null, which the A.Fax is null filter below relies on.
            Assert.True(cm.Update(new Hashtable { { "CompanyName", "B2" }, { "Fax", "" } }, id2).Code > 0);
            cm.Save(Form("CompanyName", "C1"), ref id3, 3, 1);

            CompanyMemberEntity e = cm.GetEntity(id3);
            Assert.Equal("C1", e.CompanyName);
            Assert.Equal("m3", e.MemberName);
            // Changing MemberType through Update(entity) writes a StatusType 2, status 7 log with
            // 管理员更改会员级别. The password is stored encrypted and reads back through Decrypt.
            e.CompanyName = "C2"; e.MemberType = 5; e.MemberNo = "N5"; e.Password = "pw"; e.UpdateUserID = 1;
            Assert.True(cm.Update(e).Code > 0);
            DataRow g = cm.Get(id3).Rows[0];
            Assert.Equal("C2", g["CompanyName"]);
            Assert.Equal("pw", COSystemLib.Base.PublicFuction.Decrypt(g["PassWord"].ToString()));
            DataRow q = cm.GetCompanyMemberByID(id3.ToString()).Rows[0];
            Assert.Equal("N5", q["StatusMemberNo"]);
            Assert.Equal("理事单位", q["MemberTypeName"]);
            Assert.Equal("管理员更改会员级别", Q("select CheckRemark from Register_CompanyMember_StatusLog where StatusType=2 and Status=7").Rows[0][0]);

            int total;
            // Page size 2, index 1, ordered by id, leaves the third member alone on page two, with
            // its Register_Member name joined in.
            var list = cm.GetListByQuery(2, 1, "", "A.ID", out total);
            Assert.Equal(3, total);
            Assert.Equal("C2", list[0].CompanyName);
            Assert.Equal("m3", list[0].MemberName);
            // Members 1 and 2 have a null Fax and come newest first. EmployeeNum 7 from the entity
            // insert comes back.
            list = cm.GetListByQuery(10, 0, " and A.Fax is null", "A.ID desc", out total);
            Assert.Equal(2, total);
            Assert.Equal(new[] { "B2", "A1" }, new[] { list[0].CompanyName, list[1].CompanyName });
            Assert.Equal(7, list[1].EmployeeNum);

            Assert.True(cm.Delete(id3).Code > 0);
            // Delete also takes a comma-separated id list. Afterwards no status rows remain.
            Assert.True(cm.Delete(id1 + "," + id2).Code > 0);
            Assert.Equal(0, cm.Get(id3).Rows.Count);
            Assert.Empty(cm.GetListByQuery(10, 0, "", "", out total));
            Assert.Equal(0, Count("Register_CompanyMember_Status"));
        }

        [Fact]
        public void MemberSaveSecondKeepsOneRecordAndFillType()
        {
            long id = 0;
            cm.Save(Form("CompanyName", "Co"), ref id, 1, 1);
            long statusID = cm.GetEntity(id).StatusID;
            // MemberSaveSecond keeps one row per status id, and the second call updates it.
            // EmployeeNum "bad" becomes 0. OfficeArea keeps 2.5 from the first call because the
            // second omits it. An empty MemberType reads as 非会员单位.
            Assert.True(cm.MemberSaveSecond(Form("CompanyName", "R1", "EmployeeNum", "5", "OfficeArea", "2.5", "MemberType", ""), statusID, "1", 1).Code > 0);
            Assert.True(cm.MemberSaveSecond(Form("CompanyName", "R2", "EmployeeNum", "bad"), statusID, "1", 1).Code > 0);
            Assert.Equal(1, cm.GetSumMemberSecond(" and StatusID=" + statusID));
            DataRow r = cm.GetCompanyMemberSecond(" and C.ID=" + id).Rows[0];
            Assert.Equal("R2", r["CompanyName"]);
            Assert.Equal("0", r["EmployeeNum"].ToString());
            Assert.Equal(2.5m, System.Convert.ToDecimal(r["OfficeArea"]));
            Assert.Equal("非会员单位", r["MemberTypeName"]);
            // The main record's FillType stays 1.
            Assert.Equal("1", cm.GetCompanyMemberByID(id.ToString()).Rows[0]["FillType"].ToString());

            TestDb.Exec("insert into Register_CompanyMemberWuhProject(CompanyMemberId,ProjectName) values(" + id + ",'p')");
            // Once a Wuh project is on record for the member, UpFillType2 sets FillType to 3.
            cm.UpFillType2(id);
            Assert.Equal("3", cm.GetCompanyMemberByID(id.ToString()).Rows[0]["FillType"].ToString());
        }
    }
}
