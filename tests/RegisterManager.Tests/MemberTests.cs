/*
 * Tests the member class against a database rebuilt for each test, with an internal member company
 * seeded and a user set in the session. It covers adding and editing members and password storage.
 * It also covers recovery by mail, text message and question, lookups joined to parameters and
 * companies, and paging. The rest covers deletion guarded by applications, statistics, training
 * registrations, phone import and the registration-type parameter. Add and Phone build inputs, and
 * Col and LastMail read results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using COSystemLib.Base;
using RegisterManagerLib;
using Xunit;

namespace RegisterManager.Tests
{
    public class MemberTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test works with its own Member.
        /// </summary>
        private readonly Member member = new Member();

        public MemberTests()
        {
            TestDb.Build("Member");
            TestDb.Exec("insert into Register_MemberCompany(MemberCompanyID,MemberCompanyName) values(7,'Inner Co')");
            // Several tests replace this login with a WEBUserID to act as a site member.
            TestDb.Login(new Dictionary<string, object> { { "UserID", 1L } });
        }

        /// <summary>
        /// Takes keys and values alternately, so ("RegisterID","a","MemberName","A") gives two
        /// entries; an odd count throws IndexOutOfRangeException. The returned code is used by the
        /// tests as the new member's ID.
        /// </summary>
        private int Add(params string[] pairs)
        {
            Hashtable ht = new Hashtable();
            for (int i = 0; i < pairs.Length; i += 2)
                ht[pairs[i]] = pairs[i + 1];
            return member.Add(ht).Code;
        }

        private static string Col(DataTable dt, string key, string keyCol, string col)
        {
            // Filters with a DataTable expression and takes the first match; no match throws
            // IndexOutOfRangeException.
            return dt.Select(keyCol + "='" + key + "'")[0][col].ToString();
        }

        [Fact]
        public void AddStoresEncryptedPasswordAndMarksInternalUnitAndRefusesTakenID()
        {
            // A WorkCompany equal to the seeded member company is expected to mark the member as
            // internal, with IsMember 1.
            int id = Add("RegisterID", "zhang", "PassWord", "pw1", "MemberName", "Zhang", "WorkCompany", "Inner Co", "MemberType", "2");
            DataRow row = member.GetMemberById(id.ToString()).Rows[0];
            Assert.Equal(PublicFuction.Encrypt("pw1"), row["PassWord"]);
            Assert.NotEqual("pw1", row["PassWord"]);
            Assert.Equal("1", row["IsMember"].ToString());
            // CardID, IP and MAC are filled in by Add even though the input does not supply them.
            Assert.Equal("zhang", row["CardID"]);
            Assert.Equal("127.0.0.1", row["IP"]);
            Assert.Equal("AAA", row["MAC"]);
            Assert.Equal(id, member.ChkMember("zhang"));

            // A second add with the same RegisterID is refused with -10 and a message naming the
            // account.
            ReturnCode re = member.Add(new Hashtable { { "RegisterID", "zhang" }, { "MemberName", "Other" } });
            Assert.Equal(-10, re.Code);
            Assert.Equal("已经存在账号zhang", re.Summary);
        }

        [Fact]
        public void EditFoldsMealsAndAddOrEditMatchesByMobileAndName()
        {
            int id = Add("RegisterID", "li", "MemberName", "Li", "Mobile", "13900000001");
            // Moving the member to the internal company is expected to leave IsMember 1 both on
            // the row and in the session.
            Assert.True(member.Edit(new Hashtable { { "WorkCompany", "Inner Co" }, { "Email", "" } }, id.ToString()).Code > 0);
            Assert.True(member.Edit2(new Hashtable { { "IsLunch", "1" }, { "IsDinner", "0" }, { "Sex", "男" } }, id.ToString()).Code > 0);
            DataRow row = member.GetMemberById(id.ToString()).Rows[0];
            // The lunch and dinner flags fold into MealsStr as one digit each, here 1 and 0 giving
            // "10".
            Assert.Equal("10", row["MealsStr"]);
            Assert.Equal("1", row["IsMember"].ToString());
            Assert.Equal("1", HttpContext.Current.Session["IsMember"]);

            Hashtable ht = new Hashtable { { "Mobile", "13900000001" }, { "MemberName", "Li" }, { "Email", "li@x.cn" } };
            // AddOrEdit finds the member by matching mobile and name, updates the email and writes
            // the found ID back into the hashtable.
            member.AddOrEdit(ht, 0);
            Assert.Equal(id, ht["ID"]);
            Assert.Equal("li@x.cn", member.GetMemberById(id.ToString()).Rows[0]["Email"]);
            ht = new Hashtable { { "Mobile", "13900000002" }, { "MemberName", "Wang" } };
            // A mobile no member has creates a new member.
            member.AddOrEdit(ht, 0);
            Assert.Equal("Wang", member.GetMemberById(ht["ID"].ToString()).Rows[0]["MemberName"]);
            // With neither mobile nor name given, no existing member matches, so a separate member
            // is created and the first one is untouched.
            ht = new Hashtable { { "Email", "new@x.cn" } };
            member.AddOrEdit(ht, 0);
            Assert.NotEqual(id, ht["ID"]);
            Assert.Equal("Li", member.GetMemberById(id.ToString()).Rows[0]["MemberName"]);
            Assert.Equal("new@x.cn", member.GetMemberById(ht["ID"].ToString()).Rows[0]["Email"]);
        }

        [Fact]
        public void LookUpsGiveTheMembersWithTheirNamesAndCompanies()
        {
            // Parameter type 5 supplies the education name that GetMember joins in.
            TestDb.Exec("insert into System_ParamValue(ParamTypeID,ParamValueID,ParamValueName) values('5',2,'本科')");
            int id = Add("RegisterID", "zhao", "MemberName", "Zhao", "Education", "2", "Mobile", "13700000001", "IsMember", "1");
            TestDb.Exec("insert into Register_CompanyMember_Status(MemberID,MemberType,status) values(" + id + ",2,6);"
                + "insert into Register_CompanyMember(MemberID,StatusID,CompanyName,RegisterType,ContactMobile) values(" + id + ",1,'Zhao P','武汉协会个人会员','13700000001');"
                + "insert into Register_MemberRegister(RegisterID) values('R1');"
                + "insert into Register_MemberRegisterTrainingClass(MemberRegisterID,TrainingClassID) values(1,1);"
                + "insert into Register_TrainingClassStudent(MemberRegisterTrainingClassID,MemberID,IsTaxRegist,MealsStr) values(1," + id + ",1,'11')");
            // GetMember reads the current site member from this session value.
            TestDb.Login(new Dictionary<string, object> { { "WEBUserID", id } });

            DataRow row = member.GetMember();
            Assert.Equal("Zhao", row["MemberName"]);
            Assert.Equal("本科", row["EducationName"]);
            Assert.Equal("会员单位", row["IsMemberName"]);
            Assert.Single(member.Query(" and A.MemberName='Zhao'").Rows);
            Assert.Single(member.GetMemberInfo(" and Mobile='13700000001'").Rows);
            Assert.Equal("13700000001", member.QueryMobile(" and b.ID=" + id).Rows[0]["Mobile"]);
            Assert.Equal("13700000001", member.GetMemberMobile(" and e.RegisterID='R1'").Rows[0]["Mobile"]);
            Assert.Equal("Zhao P", member.QueryComPanyInfo(" and A.MemberID=" + id).Rows[0]["MemberName"]);
            Assert.Equal("Inner Co", member.QueryMemberCompany(" and A.MemberCompanyID=7").Rows[0]["MemberCompanyName"]);
            // The type comes from the status row inserted above, MemberType 2.
            Assert.Equal(2, member.GetMemberType(" and A.ID=" + id));
            Assert.Equal("11", member.QueryTrainingMember(" and A.ID=" + id).Rows[0]["MealsStr2"]);
            // Tax flag 1 on the student row is expected to read as the invoice type name.
            Assert.Equal("增值税发票", member.QueryTaxRegistByMRID("1").Rows[0]["TaxRegistName"]);
        }

        [Fact]
        public void GetByQueryGivesOnePageAndTheTotal()
        {
            foreach (string name in new[] { "Pa", "Pc", "Pb", "Q" })
                Add("RegisterID", name, "MemberName", name);
            int count;
            // Pages count from zero. With page size 2 over Pa, Pb and Pc sorted by name, page 1
            // holds only Pc, while count still gives all three matches and excludes Q.
            DataTable dt = member.GetByQuery(1, 2, " and A.MemberName like 'P%'", "A.MemberName", out count);
            Assert.Equal(3, count);
            Assert.Equal("Pc", dt.Rows.Cast<DataRow>().Single()["MemberName"]);
        }

        [Fact]
        public void DelIsRefusedWhileAnApplicationExists()
        {
            int kept = Add("RegisterID", "a", "MemberName", "A");
            int gone = Add("RegisterID", "b", "MemberName", "B");
            TestDb.Exec("insert into Register_CompanyMember_Status(MemberID,status) values(" + kept + ",1)");
            // Del returns a code and a message joined by '#'. A status row for the member blocks
            // deletion.
            Assert.Equal("-100#存在入会申请，请先退会并删除入会申请", member.Del(kept.ToString()));
            Assert.StartsWith("100#", member.Del(gone.ToString()));
            // ChkMember gives -1 for an account that no longer exists.
            Assert.Equal(-1, member.ChkMember("b"));
            Assert.Equal(kept, member.ChkMember("a"));
        }

        [Fact]
        public void PassWordChecksTheOldOne()
        {
            int id = Add("RegisterID", "sun", "PassWord", "old");
            TestDb.Login(new Dictionary<string, object> { { "WEBUserID", id } });
            // A wrong old password is refused with -20.
            Assert.Equal(-20, member.PassWord("wrong", "new").Code);
            Assert.True(member.PassWord("old", "new").Code > 0);
            Assert.Equal(PublicFuction.Encrypt("new"), member.GetMemberById(id.ToString()).Rows[0]["PassWord"]);
        }

        [Fact]
        public void SendPassMailsThePasswordWithTheTemplateWhenOneIsSet()
        {
            Add("RegisterID", "zhou", "PassWord", "secret9", "MemberName", "Zhou", "Email", "zhou@x.cn");
            Assert.Equal("系统中不存在此用户名", member.SendPass("nobody").Summary);
            // LastMail expects exactly one .eml file, so any earlier mail folder is cleared first.
            if (Directory.Exists("mail"))
                Directory.Delete("mail", true);

            // A successful send reports the address mailed to. Without a template, the body
            // carries the plain password after a fixed label.
            Assert.Equal("zhou@x.cn", member.SendPass("zhou").Summary);
            Assert.Contains("密码：secret9", LastMail());
            // Once a template row exists, its placeholders are filled with the member's name and
            // decrypted password.
            TestDb.Exec("insert into Report_Definition(MenuID,ReportName,Template) values('10100005','pwd','Dear {MemberName}: {DePassWord}')");
            member.SendPass("zhou");
            Assert.Contains("Dear Zhou: secret9", LastMail());
        }

        private static string LastMail()
        {
            // Single throws unless exactly one .eml file exists, and deleting it keeps the next
            // send to one file.
            FileInfo file = new DirectoryInfo("mail").GetFiles("*.eml").Single();
            string text = File.ReadAllText(file.FullName);
            file.Delete();
            // Skips to the blank line after the Content-Transfer-Encoding header, then decodes the
            // rest as base64 UTF-8 text.
            string body = text.Substring(text.IndexOf("\r\n\r\n", text.IndexOf("Content-Transfer-Encoding")) + 4).Trim();
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(body));
        }

        [Fact]
        public void SendPassMobileQueuesAtMostTwoTextsIn24Hours()
        {
            Add("RegisterID", "wu", "PassWord", "pw7", "MemberName", "Wu", "Mobile", "13800000001");
            TestDb.Exec("insert into Report_Definition(MenuID,ReportName,Template) values('10100005','pwd','{MemberName} {DePassWord}')");
            // The first send reports the mobile number, and the second still succeeds with 100.
            Assert.Equal("13800000001", member.SendPassMobile("wu").Summary);
            Assert.Equal(100, member.SendPassMobile("wu").Code);
            // A third request within 24 hours is refused with -10, and only the two earlier texts
            // are queued in CRM_MessageSend.
            ReturnCode re = member.SendPassMobile("wu");
            Assert.Equal(-10, re.Code);
            Assert.Equal("操作失败。原因：手机短信找回密码，24小时内最多发送2次", re.Summary);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query("select MessageContent from CRM_MessageSend where Destination='13800000001'", null, dt);
            Assert.Equal(new[] { "Wu pw7", "Wu pw7" }, dt.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        [Fact]
        public void SendPassQuestionChecksCorporationAndManager()
        {
            int id = Add("RegisterID", "qian", "PassWord", "pw5");
            TestDb.Exec("insert into Register_CompanyMember(MemberID,Corporation,GeneralManager) values(" + id + ",'Boss','Chief')");
            // When both the corporation and manager names match, the plain password comes back in
            // Summary; otherwise the code is -9011.
            ReturnCode re = member.SendPassQuestion("qian", "Boss", "Chief");
            Assert.Equal("pw5", re.Summary);
            re = member.SendPassQuestion("qian", "Boss", "Nobody");
            Assert.Equal(-9011, re.Code);
            Assert.Equal("法人代表或总经理姓名不正确", re.Summary);
            Assert.Equal("系统中不存在此用户名", member.SendPassQuestion("nobody", "Boss", "Chief").Summary);
        }

        [Fact]
        public void StatsCountAndRateTheMembers()
        {
            // Birth years are set from the current year so the age bands hold on any day. s1 is 28
            // and s2 is 26 or 27, both in 26-30. s3 is 40, in 36-40, and s4 has no birthday, so it
            // counts as unknown.
            int year = DateTime.Now.Year;
            TestDb.Exec("insert into System_ParamValue(ParamTypeID,ParamValueID,ParamValueName,OrderID) values('10400501',3,'工程师','1'),('5',2,'本科','1')");
            Add("RegisterID", "s1", "WorkCompany", "Stat", "Sex", "男", "BirthDay", (year - 28) + "-01-01", "JobTitle", "3", "Education", "2");
            Add("RegisterID", "s2", "WorkCompany", "Stat", "Sex", "男", "BirthDay", (year - 27) + "-06-01", "JobTitle", "3", "Education", "2");
            Add("RegisterID", "s3", "WorkCompany", "Stat", "Sex", "女", "BirthDay", (year - 40) + "-01-01", "JobTitle", "0", "Education", "2");
            Add("RegisterID", "s4", "WorkCompany", "Stat", "JobTitle", "3", "Education", "2");
            Add("RegisterID", "other", "WorkCompany", "Else", "Sex", "男");
            // Only the four Stat members count, so rates are out of 4: two members aged 26-30 give
            // 50.
            string cond = " and z.WorkCompany='Stat'";

            DataTable age = member.StatAge(cond);
            Assert.Equal(new[] { "26-30", "36-40", "未知" }, age.Rows.Cast<DataRow>().Select(r => r["Age"].ToString()).OrderBy(s => s, StringComparer.Ordinal));
            Assert.Equal("2", Col(age, "26-30", "Age", "amount"));
            Assert.Equal(50m, Convert.ToDecimal(Col(age, "26-30", "Age", "rate")));
            Assert.Equal("4", Col(age, "未知", "Age", "AmountAll"));

            DataTable sex = member.StatSex(cond);
            Assert.Equal(3, sex.Rows.Count);
            Assert.Equal("2", Col(sex, "男", "sex", "amount"));
            // One member in four has no sex, giving 25.
            Assert.Equal(25m, Convert.ToDecimal(Col(sex, "未知", "sex", "rate")));

            DataTable job = member.StatJobTitle(cond);
            // Three of four have job title 3, giving 75; the one with job title 0 lands under 其他.
            Assert.Equal(75m, Convert.ToDecimal(Col(job, "工程师", "JobTitleName", "rate")));
            Assert.Equal("1", Col(job, "其他", "JobTitleName", "amount"));
            // All four members share education 2, giving 100.
            Assert.Equal(100m, Convert.ToDecimal(Col(member.StatEducation(cond), "本科", "EducationName", "rate")));
        }

        [Fact]
        public void TrainingRegistrationsAndImportByPhone()
        {
            int id = Add("RegisterID", "zheng", "MemberName", "Zheng", "EntAddress", "Wuhan Rd");
            TestDb.Exec("insert into Register_MemberRegister(RegisterID,MemberID,Status) values('R9'," + id + ",1);"
                + "insert into Register_TrainingClass(TrainingClassName) values('Class A');"
                + "insert into Register_MemberRegisterTrainingClass(MemberRegisterID,TrainingClassID) values(1,1);"
                + "insert into Register_TrainingClassStudent(MemberRegisterTrainingClassID,MemberID,IsHotel) values(1," + id + ",1),(1," + id + ",0)");
            DataTable dt = member.QueryByMemberRegisterID("1");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Class A", dt.Rows[0]["TrainingClassName"]);
            // Of the two student rows, this set of filters with a partial address is expected to
            // return one.
            dt = member.GetRegisterMember("", "Wuhan", "", "", "1", "1", "", "1", "", "");
            Assert.Equal("Zheng", dt.Rows.Cast<DataRow>().Single()["MemberName"]);
            Assert.Equal("R9", dt.Rows[0]["RegisterID"]);

            ParameterList pl = Phone("13600000001", "Feng");
            // The returned code is the member ID. Importing the same mobile again updates that
            // member and returns the same ID.
            int newId = member.UpPhoneMember(pl).Code;
            Assert.Equal(newId, member.UpPhoneMember(Phone("13600000001", "Feng2")).Code);
            Assert.Equal("Feng2", member.GetMemberById(newId.ToString()).Rows[0]["MemberName"]);
            pl = Phone("136", "Bad");
            // A malformed mobile gives -9010, and the error text comes back in the output
            // parameter @ErrMsg.
            Assert.Equal(-9010, member.UpPhoneMember(pl).Code);
            Assert.Equal("手机号码有误：136", pl.getParameter(0).Value);
        }

        private static ParameterList Phone(string mobile, string name)
        {
            ParameterList pl = new ParameterList();
            // @ErrMsg is added first, so getParameter(0) reads it after the call.
            pl.addParameter("@ErrMsg", SqlDbType.NVarChar, 500);
            pl.addParameter("@Mobile", mobile);
            pl.addParameter("@MemberName", name);
            pl.addParameter("@Sex", "男");
            pl.addParameter("@WorkCompany", "Import Co");
            pl.addParameter("@Email", "");
            return pl;
        }

        [Fact]
        public void GetRegTypeReadsSystemParameter10403015()
        {
            // With no parameter row the type is 0. A row with ParamValueID 0 gives its value, 4,
            // and once a second row with ParamValueID 9 exists, the result is expected to be 0
            // again.
            Assert.Equal(0, member.GetRegType());
            TestDb.Exec("insert into System_ParamValue(ParamTypeID,ParamValueID,ParamValue) values('10403015',0,'4')");
            Assert.Equal(4, member.GetRegType());
            TestDb.Exec("insert into System_ParamValue(ParamTypeID,ParamValueID,ParamValue) values('10403015',9,'1')");
            Assert.Equal(0, member.GetRegType());
        }
    }
}
