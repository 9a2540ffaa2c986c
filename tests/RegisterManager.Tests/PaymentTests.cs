/*
 * Runs the member-registration payment class against a freshly built database. The constructor
 * seeds three members, one registration with BillType 1, a training class with two enrolled
 * students, and user 7. It then sets a current HttpContext whose session holds UserID 1. Each test
 * calls Pay and reads the outcome back through Query or QueryForshenzhen.
 */
using System.Collections.Generic;
using System.Data;
using RegisterManagerLib;
using Xunit;

namespace RegisterManager.Tests
{
    public class PaymentTests
    {
        private readonly MemberRegisterPayment payment = new MemberRegisterPayment();

        public PaymentTests()
        {
            // xUnit makes a new instance for each test, so every test starts from empty, freshly
            // seeded tables.
            TestDb.Build("Payment");
            TestDb.Exec(@"insert into Register_Member(MemberName,Mobile) values('张三','13800000001'),('李四','13800000002'),('王五','13800000003');
                insert into Register_MemberRegister(MemberID,BillType) values(1,1);
                insert into Register_TrainingClass(TrainingClassName) values('安全员培训');
                insert into Register_MemberRegisterTrainingClass(MemberRegisterID,TrainingClassID) values(1,1);
                insert into Register_TrainingClassStudent(MemberRegisterTrainingClassID,MemberID) values(1,1),(1,2);
                insert into System_Users(ID,UserName) values(7,'收费员')");
            TestDb.Login(new Dictionary<string, object> { { "UserID", 1L } });
        }

        [Fact]
        public void PayCancelAndRePayAreRecordedAgainstTheRegistration()
        {
            // Every call reports success as the text "100#". Failures come back as "-1#" followed
            // by a message.
            Assert.Equal("100#", payment.Pay("1", "1", "300", "300", "1", "B001", "2024-03-01", "现金"));
            Assert.Equal("100#", payment.Cancel("1"));
            // Cancelling the same payment ID a second time is refused, with a message saying only
            // paid records can be reversed.
            Assert.Equal("-1#只有已收款的记录才能冲正", payment.Cancel("1"));
            Assert.Equal("100#", payment.RePay("1"));

            DataTable dt = payment.Query(" and a.MemberRegisterID=1 order by a.ID");
            Assert.Equal(3, dt.Rows.Count);
            string rows = "";
            foreach (DataRow dr in dt.Rows)
                rows += dr["Status"] + " " + dr["PaidBalance"] + " " + dr["OriginalID"] + ";";
            // The rows are ordered by ID. Cancel left the first payment at status 4 and added a
            // status-3 row for -300.00 that points back to it. RePay then added a new status-1 row
            // for 300.00 linked to that same first payment.
            Assert.Equal("4 300.00 ;3 -300.00 1;1 300.00 1;", rows);
            Assert.Equal(300m, dt.Rows[2]["PaidBalance1"]); // the registration's
            Assert.Equal("张三", dt.Rows[2]["MemberName"]);
            Assert.Equal("收费员", dt.Rows[2]["UserName"]);
        }

        [Fact]
        public void QueryForshenzhenGathersTheClassStudentsNames()
        {
            Assert.Equal("100#", payment.Pay("1", "1", "300", "300", "1", "B001", "2024-03-01", "现金"));
            DataTable dt = payment.QueryForshenzhen(" and a.ID=1");
            // The names of both students in the class, in insertion order and separated by commas,
            // arrive in one cell. BillType 1 comes back as its VAT special-invoice label.
            Assert.Equal("张三,李四", dt.Rows[0]["MemberName"]);
            Assert.Equal("增值税专用发票", dt.Rows[0]["BillTypeName"]);
            Assert.Equal("收费员", dt.Rows[0]["UserName"]);
        }
    }
}
