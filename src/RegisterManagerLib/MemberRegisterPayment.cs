/*
 * Reads payment records for member registrations and records new payments, reversals and repeat
 * payments. Both query methods build one fixed SELECT over Register_MemberRegisterPayment with
 * left joins to member, parameter, subject, user, registration and class tables. They append the
 * caller's condition text after "Where 1=1 " and fill a new DataTable through DataSource.Query.
 * The three write methods instead fill a ParameterList, add the UserID held in the current web
 * session, run a stored procedure through DataSource.RunProc and flatten the returned code and
 * message into one string.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using COSystemLib;
using COSystemLib.Base;
using System.Data.SqlClient;

namespace RegisterManagerLib
{
    public class MemberRegisterPayment
    {
        public MemberRegisterPayment()
        {
        }

        //查询应收开票应收（含学员姓名汇总）
        public System.Data.DataTable QueryForshenzhen(string Conditon)
        {
            // Unlike Query, MemberName comes from derived table i. OUTER APPLY runs FOR XML AUTO
            // over the class registration's students, giving elements such as <c value="A"/><c
            // value="B"/> because the column is taken from alias c. The two REPLACE calls turn
            // that into ",A,B", and STUFF drops the leading comma to give "A,B". A registration
            // with no student rows gets NULL. The joins to h, train, r and m select no columns and
            // only serve the appended condition; where a join matches several rows, the payment
            // row repeats once per match.
            string sql = @"Select case g.BillType when 0 then'增值税普通发票' when 1 then '增值税专用发票'end BillTypeName,
                    a.*,
                    i.MemberName,b.mobile,b.WorkCompany,
                    c.ParamValueName SquareTypeName,
                    d.SubjectName,g.*,
                    e.UserName 
                    from Register_MemberRegisterPayment a 
                    left join Register_Member b on a.MemberID = b.ID 
                    Left Join System_ParamValue c on a.SquareType = c.ParamValueID and c.ParamTypeID = '30350002'
                    Left Join wygl_charge_syssubject d on a.SubjectCode = d.SubjectCode 
                    Left Join System_Users e on a.UserID = e.UserID  
					left join Register_MemberRegister g on   a.MemberRegisterTrainingClassID=g.id
					left join Register_MemberRegisterTrainingClass f on f.MemberRegisterID=g.id
					left join Register_TrainingTerm h on  h.TrainingClassID=f.TrainingClassID
	 Left Join Register_TrainingClass train on f.TrainingClassID=train.ID  
	 left join web_resource r on train.resourceid=r.id
	 left join Register_ReportPrintMap m on r.resourceId=m.resourceId      
left join ( SELECT * 
                    FROM( 
                        SELECT DISTINCT  
                            MemberRegistertrainingclassid 
                        FROM Register_TrainingClassStudent 
                    )A 
 OUTER APPLY( 
                        SELECT  
                           MemberName= STUFF(REPLACE(REPLACE( 
                               ( 
                                   SELECT MemberName value FROM Register_TrainingClassStudent N 
                                   left join Register_Member c on  N.MemberID = c.ID 
                                   WHERE MemberRegistertrainingclassid = A.MemberRegistertrainingclassid 
                                   FOR XML AUTO 
                               ), '<c value=""', ','), '""/>', ''), 1, 1, '') 
                   )N 
                  ) i  on f.ID = i.MemberRegistertrainingclassid 
                    Where 1=1 ";
            // A null condition appends nothing and returns every joined row. Non-null text is
            // added verbatim after "Where 1=1 ", so it must start with a connective such as AND.
            if (Conditon != null)
            {
                sql += Conditon;
            }

            System.Data.DataTable dt = new System.Data.DataTable();
            // DataSource.Query fills dt in place, and its ReturnCode is not passed on, so the
            // caller gets a table but no error code from this method.
            DataSource.Query(sql, null, dt);
            return dt;
        }    
        
        //查询应收开票应收 
        public System.Data.DataTable Query(string Conditon)
        {
         
            // BillTypeName maps the registration's BillType 0 and 1 to the two invoice type names;
            // any other value, or a payment with no matching registration, gives NULL because the
            // CASE has no ELSE. MemberName here is the payer's own name from Register_Member, and
            // h, r and m add no columns, serving only the appended condition.
            string sql = @"Select case g.BillType when 0 then'增值税普通发票' when 1 then '增值税专用发票'end BillTypeName,
                    a.*,
                    b.MemberName,b.mobile,b.WorkCompany,
                    c.ParamValueName SquareTypeName,
                    d.SubjectName,g.*,
                    e.UserName 
                    from Register_MemberRegisterPayment a 
                    left join Register_Member b on a.MemberID = b.ID 
                    Left Join System_ParamValue c on a.SquareType = c.ParamValueID and c.ParamTypeID = '30350002'
                    Left Join wygl_charge_syssubject d on a.SubjectCode = d.SubjectCode 
                    Left Join System_Users e on a.UserID = e.UserID  
					left join Register_MemberRegister g on   a.MemberRegisterTrainingClassID=g.id
					left join Register_MemberRegisterTrainingClass f on f.MemberRegisterID=g.id
					left join Register_TrainingTerm h on  h.TrainingClassID=f.TrainingClassID    
                    Left Join Register_TrainingClass i on f.TrainingClassID=i.ID  
	                left join web_resource r on i.resourceid=r.id
	                left join Register_ReportPrintMap m on r.resourceid=m.resourceId
                    Where 1=1 ";
            if (Conditon != null)
            {
                sql += Conditon;
            }

            System.Data.DataTable dt = new System.Data.DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        //缴费
        public string Pay(string MemberRegisterID, string TrainingClassID, string PaidBalance, string BookBalance
            , string SquareType, string BillNo, string OccurDate, string Remark)
        {
            // Parameter names must match those declared by Register_MemberRegisterPaymentAdd; each
            // value is passed as the given string with only a SQL type attached.
            ParameterList pl = new ParameterList();
            pl.addParameter("@MemberRegisterID", SqlDbType.BigInt, 0, MemberRegisterID);
            pl.addParameter("@TrainingClassID", SqlDbType.VarChar, 0, TrainingClassID);
            pl.addParameter("@PaidBalance", SqlDbType.Decimal, 0, PaidBalance);
            pl.addParameter("@BookBalance", SqlDbType.Decimal, 0, BookBalance);
            pl.addParameter("@SquareType", SqlDbType.Int, 0, SquareType);
            pl.addParameter("@BillNo", SqlDbType.VarChar, 0, BillNo);
            pl.addParameter("@OccurDate", SqlDbType.SmallDateTime, 0, OccurDate);
            pl.addParameter("@Remark", SqlDbType.VarChar, 0, Remark);
            // Requires a live HTTP request whose session holds UserID; a missing entry makes
            // ToString throw a NullReferenceException before the procedure runs.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());

            ReturnCode returnCodeBytes = new ReturnCode();
            returnCodeBytes = DataSource.RunProc("Register_MemberRegisterPaymentAdd", pl);
            pl.clareParameters();

            // The result is flattened as Code#Message, e.g. code 1 with message "done" gives
            // "1#done".
            return returnCodeBytes.Code + "#" + returnCodeBytes.Message;
        }

        //冲正
        public string Cancel(string MemberRegisterPaymentID)
        {
            ParameterList pl = new ParameterList();
            // As in Pay, the session must hold UserID, and the payment is identified only by its
            // ID.
            pl.addParameter("@MemberRegisterPaymentID", SqlDbType.BigInt, 0, MemberRegisterPaymentID);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());

            ReturnCode returnCodeBytes = new ReturnCode();
            returnCodeBytes = DataSource.RunProc("Register_MemberRegisterPaymentCancel", pl);
            pl.clareParameters();

            return returnCodeBytes.Code + "#" + returnCodeBytes.Message;
        }

        //重收
        public string RePay(string ID)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());

            ReturnCode returnCodeBytes = new ReturnCode();
            returnCodeBytes = DataSource.RunProc("Register_MemberRegisterPaymentRePay", pl);
            pl.clareParameters();

            return returnCodeBytes.Code + "#" + returnCodeBytes.Message;
        }
    }
}
