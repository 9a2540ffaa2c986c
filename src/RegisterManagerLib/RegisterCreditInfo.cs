/*
 * Saves and reads enterprise credit applications, each kept as one Register_WebResourceActivity
 * row with child rows in the basic-info, employee, service-project and check-list tables, linked
 * through WebResourceActivityID. The three Save methods turn submitted form fields into column
 * lists. Each key is checked with IsColumnName because keys become part of the SQL text, while
 * values go in as parameters. An id below 1 selects insert, and the new key is written back
 * through the ref argument. The query and delete methods append caller condition text after a
 * fixed WHERE, and CompleteCredit moves an activity to status 2 once its recommendation file is
 * set.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Text;

using COSystemLib.Base;
namespace RegisterManagerLib
{
    public class RegisterCreditInfo
    {

        //字段名只允许字母、数字和下划线，且不能以数字开头
        private static bool IsColumnName(string key)
        {
            if (string.IsNullOrEmpty(key) || char.IsDigit(key[0]))
                return false;
            foreach (char c in key)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_'))
                    return false;
            }
            return true;
        }

        #region 保存企业基本情况
        /// <summary>
        /// 保存企业基本情况
        /// </summary>
        public ReturnCode SaveBasic(System.Collections.Specialized.NameValueCollection data, ref long id)
        {

            StringBuilder sbSql = new StringBuilder();
            StringBuilder sbSqlForm = new StringBuilder();
            StringBuilder sbSqlTo = new StringBuilder();
            COSystemLib.Base.ParameterList tSqlPara = new COSystemLib.Base.ParameterList();
            if (id < 1)
            {
                foreach (string key in data.AllKeys)
                {
                    // ResourceID and MemberID belong to the activity row, so they are left out of
                    // the basic-info columns. Every other key, including CompanyName,
                    // BusinessLicense and CreditType, becomes a basic-info column.
                    if (key == "ResourceID" || key == "MemberID")
                    {
                        continue;
                    }
                    // Keys are validated while the SQL is built, and execution comes only after
                    // the loop. An invalid key, or a null key, which IsColumnName rejects,
                    // therefore stops the save before anything reaches the database.
                    if (!IsColumnName(key))
                    {
                        return new ReturnCode() { Code = -99, Summary = "无效的字段名：" + key };
                    }
                    sbSqlForm.Append(key + ",");
                    sbSqlTo.Append("@" + key + ",");
                    tSqlPara.addParameter("@" + key, data[key]);
                }
                // Missing ResourceID, MemberID, CompanyName or BusinessLicense values become empty
                // strings for the activity row. data must contain CreditType, because @CreditType
                // in the batch is declared only by that key's parameter.
                tSqlPara.addParameter("@ActResourceID", data["ResourceID"] ?? "");
                tSqlPara.addParameter("@ActMemberID", data["MemberID"] ?? "");
                tSqlPara.addParameter("@ActEntName", data["CompanyName"] ?? "");
                // The batch inserts the activity row with status 1 and reads its identity with
                // SCOPE_IDENTITY. It stores that identity in the basic-info row's
                // WebResourceActivityID and selects it as the only result set. Both inserts run in
                // one transaction; on error it rolls back, and RAISERROR at severity 16 passes the
                // message to the client. Keys CreditType and CompanyName, for example, give
                // columns "CreditType,CompanyName" and values "@CreditType,@CompanyName".
                tSqlPara.addParameter("@ActEntOrgCode", data["BusinessLicense"] ?? "");
                //如果传进来的的activityid小于1 则代表为插入操作
                sbSql.AppendFormat(@"begin try
                                                       begin tran
	                                                       insert into Register_WebResourceActivity(ResourceID,MemberID,[status],EntName,EntOrgCode,ActivityTerm) values(@ActResourceID,@ActMemberID,1,@ActEntName,@ActEntOrgCode,@CreditType);
	                                                       declare @ResourceActivityID bigint;
	                                                       set @ResourceActivityID = SCOPE_IDENTITY(); 
                                                           insert into Register_Credit_BasicInfo({0},WebResourceActivityID) values({1},@ResourceActivityID);
                                                           select @ResourceActivityID ;
                                                       commit tran 
                                                    end try
                                                    begin catch
                                                       rollback tran
                                                        declare @mess nvarchar(200)
                                                       set @mess = error_message();
                                                       RAISERROR (@mess, 16, 1);
                                                    end catch
                                                    "
                                      
                                                    , sbSqlForm.ToString().TrimEnd(',')
                                                    , sbSqlTo.ToString().TrimEnd(','));
                
            }
            //如果传进来的的activityid大于0 则代表为修改操作
            else
            {
                // On update, id is the activity row's ID rather than a basic-info ID.
                foreach (string key in data.AllKeys)
                {
                    // Skipping ResourceID and MemberID means an update never moves the activity to
                    // another resource or member.
                    if (key == "ResourceID" || key == "MemberID")
                    {
                        continue;
                    }
                    if (!IsColumnName(key))
                    {
                        return new ReturnCode() { Code = -99, Summary = "无效的字段名：" + key };
                    }
                    sbSqlForm.Append(key + "=@" + key + ",");
                    tSqlPara.addParameter("@" + key, data[key]);
                }
                tSqlPara.addParameter("@ActivityID", id.ToString());
                // ActivityTerm on the activity row is set to the submitted CreditType, so updates
                // must carry CreditType too.
                sbSql.AppendFormat("update Register_WebResourceActivity set ActivityTerm=@CreditType where ID=@ActivityID ; ");
                sbSql.AppendFormat("update Register_Credit_BasicInfo set {0} where WebResourceActivityID=@ActivityID", sbSqlForm.ToString().TrimEnd(','));
            }
            
            DataSet result = new DataSet();
            // Query is used rather than Execute so that the insert path can read back the selected
            // identity.
            ReturnCode forReturn = COSystemLib.DataSource.Query(sbSql.ToString(), tSqlPara, result);

            //如果传进来的的activityid小于1 则代表为插入操作
            if (id < 1)
            {
                // Only the insert path reads the result. The first cell of the first table is the
                // new activity ID and is written to id; if no row came back, id keeps its value
                // below 1.
                if (result != null && result.Tables != null && result.Tables.Count > 0
                && result.Tables[0].Rows != null && result.Tables[0].Rows.Count > 0)
                id = PublicFuction.CNullToInt64(result.Tables[0].Rows[0][0]);
            }

            return forReturn;
        }
        #endregion

        #region 保存推荐函文件地址
        /// <summary>
        /// 保存推荐函文件地址
        /// </summary>
        /// <param name="RecommenFile">推荐函</param> 
        /// <param name="ActivityID">申报批次记录ID</param>
        /// <returns>返回码、一类从业人员人数、二类从业人员人数、返回信息</returns>
        public object SaveRecommenFile(string RecommenFile,  long ActivityID)
        {
            // ActivityID is a long, so it is concatenated as digits. The file path itself goes in
            // as a parameter, with null replaced by an empty string.
            string sql = "update Register_Credit_BasicInfo set RecommenFile=@RecommenFile"
            + "  where WebResourceActivityID=" + ActivityID + "  ; ";

            // The same batch counts the activity's employees by EmployeeType; three rows of type 1
            // and two of type 2, for instance, give employ1 = 3 and employ2 = 2. With no employees
            // SUM yields NULL, which then goes through CNullToInt.
            sql += @" select SUM(case when EmployeeType=1 then 1 else 0 end)employ1,SUM(case when EmployeeType=2 then 1 else 0 end)employ2 ";
 
            sql += " from Register_Credit_EmployeeInfo where  WebResourceActivityID="+ActivityID+" ; " ;

            COSystemLib.Base.ParameterList tSqlPara = new COSystemLib.Base.ParameterList();
            tSqlPara.addParameter("@RecommenFile", RecommenFile ?? "");

            DataTable result = new DataTable();
            // The UPDATE returns no result set, so the table is filled from the counting SELECT.
            ReturnCode forReturn = COSystemLib.DataSource.Query(sql.ToString(), tSqlPara, result);

            int one = 0;
            int two = 0;
            if (result != null && result.Rows.Count > 0)
            {
                one = PublicFuction.CNullToInt(result.Rows[0]["employ1"]);
                two = PublicFuction.CNullToInt(result.Rows[0]["employ2"]);
            }
            // The four values are passed to d in the order code, type-1 count, type-2 count,
            // message. The counts stay 0 when no row was read.
            return new d<int, int, int, string>(forReturn.Code, one, two, forReturn.Message);
        }
        #endregion

        #region 保存从业人员
        /// <summary>
        /// 保存从业人员
        /// </summary>
        public ReturnCode SaveEmployee(System.Collections.Specialized.NameValueCollection data, ref long id)
        {

            StringBuilder sbSql = new StringBuilder();
            StringBuilder sbSqlForm = new StringBuilder();
            StringBuilder sbSqlTo = new StringBuilder();
            COSystemLib.Base.ParameterList tSqlPara = new COSystemLib.Base.ParameterList();
            // On insert every key except ID becomes a column, so data must carry
            // WebResourceActivityID to link the employee to an activity.
            if (id < 1)
            {
                foreach (string key in data.AllKeys)
                {
                    if (key == "ID")
                    {
                        continue;
                    }
                    if (!IsColumnName(key))
                    {
                        return new ReturnCode() { Code = -99, Summary = "无效的字段名：" + key };
                    }
                    sbSqlForm.Append(key + ",");
                    sbSqlTo.Append("@" + key + ",");
                    tSqlPara.addParameter("@" + key, data[key]);
                }
                // SCOPE_IDENTITY in the same batch returns this insert's identity, which is read
                // back into id after the query.
                sbSql.AppendFormat("insert into Register_Credit_EmployeeInfo({0}) "
                                                    + "values({1});select SCOPE_IDENTITY();"
                                      , sbSqlForm.ToString().TrimEnd(',')
                                      , sbSqlTo.ToString().TrimEnd(','));
            }
            else
            {
                foreach (string key in data.AllKeys)
                {
                    // On update, WebResourceActivityID and ID are skipped, so an employee row
                    // keeps its activity and key; id, not data, chooses the row.
                    if (key == "WebResourceActivityID" || key == "ID")
                    {
                        continue;
                    }
                    if (!IsColumnName(key))
                    {
                        return new ReturnCode() { Code = -99, Summary = "无效的字段名：" + key };
                    }
                    sbSqlForm.Append(key + "=@" + key + ",");
                    tSqlPara.addParameter("@" + key, data[key]);
                }
                tSqlPara.addParameter("@ID", id.ToString());
                sbSql.AppendFormat("update Register_Credit_EmployeeInfo set {0} where ID=@ID", sbSqlForm.ToString().TrimEnd(','));
            }
            DataSet result = new DataSet();
            ReturnCode forReturn = COSystemLib.DataSource.Query(sbSql.ToString(), tSqlPara, result);

            if (id < 1)
            {
                if (result != null && result.Tables != null && result.Tables.Count > 0
                && result.Tables[0].Rows != null && result.Tables[0].Rows.Count > 0)
                    id = PublicFuction.CNullToInt64(result.Tables[0].Rows[0][0]);
            }

            return forReturn;
        }
        #endregion

        #region 保存代表性服务项目
        /// <summary>
        /// 保存代表性服务项目
        /// </summary>
        public ReturnCode SaveProject(System.Collections.Specialized.NameValueCollection data, ref long id)
        {

            StringBuilder sbSql = new StringBuilder();
            StringBuilder sbSqlForm = new StringBuilder();
            StringBuilder sbSqlTo = new StringBuilder();
            COSystemLib.Base.ParameterList tSqlPara = new COSystemLib.Base.ParameterList();
            // Same flow as SaveEmployee, applied to Register_Credit_ServiceProject: ID is never a
            // column on insert, and the new identity comes back through id.
            if (id < 1)
            {
                foreach (string key in data.AllKeys)
                {
                    if (key == "ID")
                    {
                        continue;
                    }
                    if (!IsColumnName(key))
                    {
                        return new ReturnCode() { Code = -99, Summary = "无效的字段名：" + key };
                    }
                    sbSqlForm.Append(key + ",");
                    sbSqlTo.Append("@" + key + ",");
                    tSqlPara.addParameter("@" + key, data[key]);
                }
                sbSql.AppendFormat("insert into Register_Credit_ServiceProject({0}) "
                                                    + "values({1});select SCOPE_IDENTITY();"
                                      , sbSqlForm.ToString().TrimEnd(',')
                                      , sbSqlTo.ToString().TrimEnd(','));
            }
            else
            {
                foreach (string key in data.AllKeys)
                {
                    // Skipping WebResourceActivityID and ID keeps a project linked to its activity
                    // and row.
                    if (key == "WebResourceActivityID" || key=="ID")
                    {
                        continue;
                    }
                    if (!IsColumnName(key))
                    {
                        return new ReturnCode() { Code = -99, Summary = "无效的字段名：" + key };
                    }
                    sbSqlForm.Append(key + "=@" + key + ",");
                    tSqlPara.addParameter("@" + key, data[key]);
                }
                tSqlPara.addParameter("@ID", id.ToString());
                sbSql.AppendFormat("update Register_Credit_ServiceProject set {0} where ID=@ID", sbSqlForm.ToString().TrimEnd(','));
            }
            DataSet result = new DataSet();
            ReturnCode forReturn = COSystemLib.DataSource.Query(sbSql.ToString(), tSqlPara, result);

            if (id < 1)
            {
                if (result != null && result.Tables != null && result.Tables.Count > 0
                && result.Tables[0].Rows != null && result.Tables[0].Rows.Count > 0)
                    id = PublicFuction.CNullToInt64(result.Tables[0].Rows[0][0]);
            }

            return forReturn;
        }
        #endregion

        #region 查询
        //查询申报批次
        public DataTable getCreditList(string condtion)
        {
            // Only activities whose resource has TypeId 11 are listed, and the inner join drops
            // activities without a matching resource. The condition lands between that filter and
            // ORDER BY, so it must begin with a connective such as AND and carry no ORDER BY of
            // its own.
            string sql = @"select b.Title,b.MemberType,a.* from Register_WebResourceActivity a 
                                inner join WEB_Resource b on b.ID=a.ResourceID
                                where b.TypeId=11 " + condtion + " order by b.ID asc";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql.ToString(), null, dt);
            return dt;
        }

        //查询企业基本情况
        public DataTable getBasicList(string condtion)
        {
            // The inner join keeps only basic-info rows whose activity row exists. A null
            // condition concatenates as empty text and returns all such rows.
            string sql = @"select b.ResourceID,b.MemberID,b.EntName,b.status,a.* from Register_Credit_BasicInfo a 
                                inner join Register_WebResourceActivity b on b.ID=a.WebResourceActivityID
                                where 1=1 " + condtion;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        //删除企业基本情况信息
        public ReturnCode delBasicInfo(string condtion)
        {
            // With a null or empty condition the WHERE is only 1=1, and every basic-info row is
            // deleted. The same holds for the employee and project deletes below.
            string sql = "delete Register_Credit_BasicInfo where 1=1 " + condtion;
            ReturnCode forReturn = COSystemLib.DataSource.Execute(sql, null);
            return forReturn;
        }


        //查询从业人员
        public DataTable getEmployeeList(string condtion)
        {
            string sql = @"select b.ResourceID,b.MemberID,b.EntName,b.status,a.* 
                                  from Register_Credit_EmployeeInfo a 
                                  inner join Register_WebResourceActivity b on b.ID=a.WebResourceActivityID
                                  where 1=1 " + condtion;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        //删除从业人员信息
        public ReturnCode delEmployeeInfo(string condtion)
        {
            string sql = "delete Register_Credit_EmployeeInfo where 1=1 " + condtion;
            ReturnCode forReturn = COSystemLib.DataSource.Execute(sql, null);
            return forReturn;
        }



        //查询服务项目
        public DataTable getProjectList(string condtion)
        {
            string sql = @"select b.ResourceID,b.MemberID,b.EntName,b.status,a.* 
                                  from Register_Credit_ServiceProject a 
                                  inner join Register_WebResourceActivity b on b.ID=a.WebResourceActivityID
                                  where 1=1 " + condtion;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        //删除服务项目信息
        public ReturnCode delProjectInfo(string condtion)
        {
            string sql = "delete Register_Credit_ServiceProject where 1=1 " + condtion;
            ReturnCode forReturn = COSystemLib.DataSource.Execute(sql, null);
            return forReturn;
        }

        //完成企业信用情况
        public ReturnCode CompleteCredit(long id)
        {
            string sql1 = "select RecommenFile  "
            + "from Register_Credit_BasicInfo where WebResourceActivityID=" + id;
            DataTable dt =new DataTable();
            COSystemLib.DataSource.Query(sql1, null, dt); 
            // If a basic-info row exists and its RecommenFile converts to an empty string, the
            // activity is refused with Code -26 and its status stays unchanged. Only the first row
            // is checked, and with no basic-info row at all the status is still set.
            if (dt != null && dt.Rows.Count > 0 && PublicFuction.CNullToStr( dt.Rows[0][0])=="")
            {
                return new ReturnCode() { Code = -26 };
            }
            // Status 2 follows status 1, which SaveBasic writes when it creates the activity.
            string sql = "update Register_WebResourceActivity set status=2 where ID=" + id;
            ReturnCode forReturn = COSystemLib.DataSource.Execute(sql, null);
            return forReturn;
        }

        //查询初审批次
        public DataTable GetTopCheckList(string condtion)
        {
            // Returns at most one row: the matching row with the highest ID.
            string sql = @"select top 1 * from Register_Credit_CheckList  where 1=1 " + condtion + " order by ID desc";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql.ToString(), null, dt);
            return dt;
        }

        //查询批次
        public DataTable GetCheckList(string condtion)
        {
            string sql = @"select  * from Register_Credit_CheckList  where 1=1 " + condtion ;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql.ToString(), null, dt);
            return dt;
        }


        /// <summary>
        /// 按类型获取公示/公告时间段
        /// </summary>
        public string GetBulletinDate(long id,int bulletinStatus)
        {
            // Takes the matching row with the lowest ID, that is, the earliest check-list entry of
            // that activity for the given IsBulletin value.
            string sql = @"select top 1  * from Register_Credit_CheckList  where WebResourceActivityID="+id+" and IsBulletin="+bulletinStatus+"" +
                " order by ID asc" ;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql.ToString(), null, dt);
            // An activity with no such row gives an empty string, and so does a NULL
            // CheckDateTime, since DBNull.ToString returns an empty string. A date is otherwise
            // formatted by the current culture.
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows[0]["CheckDateTime"].ToString();
            return "";
        }

        //删除某次申报活动信息
        public ReturnCode DelActivityInfo(long id)
        {
            // Rows in the employee, service-project, check-list and basic-info tables are deleted
            // before the activity row itself, all in one batch. Each {0} is filled with the id's
            // digits.
            string sql = string.Format(@"delete Register_Credit_EmployeeInfo where WebResourceActivityID={0} ;
                                                      delete Register_Credit_ServiceProject where WebResourceActivityID={0} ;
                                                      delete Register_Credit_CheckList where WebResourceActivityID={0} ;
                                                      delete Register_Credit_BasicInfo where WebResourceActivityID={0} ;
                                                      delete Register_WebResourceActivity where ID={0} ; ", id);
            ReturnCode forReturn = COSystemLib.DataSource.Execute(sql, null);
            return forReturn;
        }

        #endregion

        #region    报表打印
        //报表打印
        public DataTable getCreditPrint(string condtion)
        {
            // Left joins resolve three code values to names from System_ParamValue, each under its
            // own ParamTypeID, so an unmatched code gives a NULL name instead of dropping the row.
            // TermYear comes from the activity term's ParamFlag.
            string sql = @"select b.ResourceID,b.MemberID,b.EntName,b.status,b.ActivityTerm,b.IsPublicity,b.PublicityRemark,b.IsBulletin,b.BulletinRemark,b.AcceptNo,b.BatchNo,b.EndCheckerDate
                                ,p.ParamValueName ActivityTermName,p.ParamFlag TermYear,p1.ParamValueName OldCreditTypeName,p2.ParamValueName CreditTypeName
                                ,a.* 
                                from Register_Credit_BasicInfo a 
                                inner join Register_WebResourceActivity b on b.ID=a.WebResourceActivityID
                                left join System_ParamValue p on p.ParamTypeID='10750005' and p.ParamValueID=b.ActivityTerm
                                left join System_ParamValue p1 on p1.ParamTypeID='10750006' and p1.ParamValueID=a.OldCreditType
                                left join System_ParamValue p2 on p2.ParamTypeID='10750004' and p2.ParamValueID=a.CreditType
                                where 1=1 " + condtion;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }
        #endregion

    }
}
