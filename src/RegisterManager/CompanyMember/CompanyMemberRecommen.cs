/*
 * Reads and maintains applications for council (理事) and standing council (常务理事) membership stored
 * in Register_CompanyMemberRecommen. It keeps each member's row in Register_CompanyMember_Status
 * pointing at the current application through CouncilID or EexCouncilID. Lookups go through
 * GetRecommenByCondition, which returns only applications linked from a status row. Paging,
 * submit, audit, upload and express dispatch are handed to stored procedures through DataSource.
 * SaveRecommen builds its insert or update from the keys of a Hashtable, writes a status log entry
 * and, after an insert, records the new ID on the status row. Del removes that link by re-pointing
 * the status row at the member's latest status-7 application.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using COSystemLib;
using COSystemLib.Base;
namespace RegisterManager.CompanyMember
{
    /// <summary>
    /// 理事&常务理事
    /// 
    /// </summary>
    public class CompanyMemberRecommen
    {
        /// <summary>
        /// 根据主键获取一条记录
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetRecommenByID(string ID)
        {
            // An ID that fails to parse leaves id at 0, so the query then filters on A.ID=0. Only
            // the parsed long is concatenated into the condition, never the raw string.
            long id;
            long.TryParse(ID, out id);
            return GetRecommenByCondition(" and A.ID=" + id);
        }

        /// <summary>
        /// 获取理事会员申请状态
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string GetStatusStr(int status)
        {
            // Maps the numeric application stage to its display label. A value of 0 and any value
            // outside 1–7 both give 未提交, so GetStatusStr(9) returns the same text as
            // GetStatusStr(0).
            switch (status)
            {
                case 0:
                    return "未提交";
                case 1:
                    return "已提交待初审";
                case 2:
                    return "初审未通过";
                case 3:
                    return "待上传自荐表";
                case 4:
                    return "待理事会讨论";
                case 5:
                    return "理事会未通过";
                case 6:
                    return "待缴会费";
                case 7:
                    return "已收会费";
                default:
                    return "未提交";
            }
        }

        /// <summary>
        /// 获取理事会员
        /// </summary>
        /// <param name="MemberID"></param>
        /// <returns></returns>
        public DataTable GetRecommenByMemberID(string MemberID)
        {
            // Parsed the same way as GetRecommenByID, with 0 on failure. The filter is on
            // MemberID, so one member can yield several rows.
            long memberID;
            long.TryParse(MemberID, out memberID);
            return GetRecommenByCondition(" and A.MemberID=" + memberID);
        }

        /// <summary>
        /// 获取理事会员
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetRecommenByCondition(string condition)
        {
            // The condition is appended right after where 1=1, so callers pass fragments that
            // start with " and " and may use the aliases A, b, b1, C, D, F and A1. The inner join
            // to the status table keeps only applications referenced by a CouncilID or
            // EexCouncilID. ConstructionQuality 1–3 maps to level names and anything else to 其他.
            // MemberType 6 is labelled 常务理事 and every other type 理事. JobTitle is converted to
            // varchar(10) to match ParamValue.
            string sql = @"
            select
                A.*,C.MemberName
                ,D.ConstructionQuality,D.ID CompanyMemberID
                ,B.UserName as CheckerUserName, b1.UserName as CheckerUserName2, F.CouncilID,F.EexCouncilID
                ,case  D.ConstructionQuality when 1 then '一级' when 2 then '二级'  when 3 then '三级'  else '其他' end ConstructionQualityName
                ,case when a.MemberType=6 then '常务理事' else '理事' end MemberTypeName
		        ,A1.ParamValueName as DutyJobTitle
            from Register_CompanyMemberRecommen A
                Join Register_CompanyMember_Status F on A.ID = F.CouncilID or A.ID = EexCouncilID
                Left join Register_Member C on A.MemberID = C.ID
                Left join Register_CompanyMember D on A.MemberID = D.MemberID
	            left join System_ParamValue A1 on A1.ParamTypeID='10400501' and A1.ParamValue=CONVERT(varchar(10), A.JobTitle)
                left join System_Users b on A.CheckerUserID=b.UserID
                left join System_Users b1 on A.CheckerUserID2=b1.UserID
            where 1=1 " + condition;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="currentPage"></param>
        /// <param name="condition"></param>
        /// <param name="orderby"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable GetByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            // With no order given, the newest applications by A.CreateDate come first.
            if (string.IsNullOrEmpty(orderby)) { orderby = "A.CreateDate desc"; }
            ParameterList ps = new ParameterList();
            ps.addParameter("@PageIndex", SqlDbType.Int, 4, currentPage);
            ps.addParameter("@PageSize", SqlDbType.Int, 4, pageSize);
            // The condition and order text are passed to the procedure as plain strings rather
            // than built into SQL here.
            ps.addParameter("@Condition", SqlDbType.NVarChar, 1000, condition);
            ps.addParameter("@OrderBy", SqlDbType.NVarChar, 250, orderby);
            DataSet ds = new DataSet();
            COSystemLib.Base.ReturnCode r = DataSource.RunProc("Register_CompanyMemberRecommen_GetByQuery", ps, ds);
            // The procedure's second result set holds the total count in row 0, column 0, and the
            // first holds the page rows. Indexing Tables[1] throws if the procedure returns fewer
            // than two sets.
            totalCount = PublicFuction.CNullToInt(ds.Tables[1].Rows[0][0]);
            return ds.Tables[0];
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Del(string ID)
        {
            ParameterList ps = new ParameterList();
            ps.addParameter("@ID", SqlDbType.BigInt, 8, ID);

            // The batch reads MemberID before the delete because the row is gone afterwards. It
            // then takes the highest remaining status-7 ID for MemberType 6 and for MemberType 5,
            // using 0 when none exist, and points the status row at the larger of the two. The
            // other link is zeroed and GeneralStatus is set to 1. For example, a type-6 maximum of
            // 12 against a type-5 maximum of 9 gives EexCouncilID=12 and CouncilID=0. When both
            // are 0, the status row is left unchanged.
            COSystemLib.Base.ReturnCode r = DataSource.Execute(@"declare @MemberID bigint,@EexCouncilID bigint,@CouncilID bigint
                                                                        select @MemberID=MemberID from Register_CompanyMemberRecommen where ID = @ID
                                                                        delete from Register_CompanyMemberRecommen where ID = @ID
                                                                        select @EexCouncilID=ISNULL(MAX(ID),0) from Register_CompanyMemberRecommen where MemberType=6 and status=7 and MemberID=@MemberID
                                                                        select @CouncilID=ISNULL(MAX(ID),0) from Register_CompanyMemberRecommen where MemberType=5 and status=7 and MemberID=@MemberID
                                                                        if(@EexCouncilID>@CouncilID and @EexCouncilID>0)
                                                                        Begin
                                                                           update Register_CompanyMember_Status set GeneralStatus=1,CouncilID=0,EexCouncilID=@EexCouncilID where MemberID=@MemberID
                                                                        End
                                                                        else if(@EexCouncilID<@CouncilID and @CouncilID>0)
                                                                        Begin
                                                                           update Register_CompanyMember_Status set GeneralStatus=1,EexCouncilID=0,CouncilID=@CouncilID where MemberID=@MemberID
                                                                        End", ps);
            return r;
        }


        /// <summary>
        /// 发送快递信息
        /// </summary>
        /// <param name="recommonID"></param>
        /// <param name="isSend"></param>
        /// <param name="isExpress"></param>
        /// <param name="expressID"></param>
        /// <param name="expressNo"></param>
        /// <param name="expressCompany"></param>
        /// <param name="expressDate"></param>
        /// <param name="acceptName"></param>
        /// <param name="acceptAddress"></param>
        /// <param name="userID"></param>
        /// <param name="remark"></param>
        public COSystemLib.Base.ReturnCode SendExp(long recommonID, int isSend, int isExpress, long expressID, string expressNo, string expressCompany, DateTime expressDate, string acceptName, string acceptAddress, long userID, string remark)
        {
            ParameterList ps = new ParameterList();
            ps.addParameter("@RecommonID", SqlDbType.BigInt, 8, recommonID);
            ps.addParameter("@IsSend", SqlDbType.Int, 4, isSend);
            ps.addParameter("@IsExpress", SqlDbType.Int, 4, isExpress);
            ps.addParameter("@ExpressID", SqlDbType.BigInt, 8, expressID);
            ps.addParameter("@ExpressNo", SqlDbType.NVarChar, 50, expressNo);
            ps.addParameter("@ExpressCompany", SqlDbType.NVarChar, 50, expressCompany);
            ps.addParameter("@ExpressDate", SqlDbType.DateTime, 8, expressDate);
            ps.addParameter("@AcceptName", SqlDbType.NVarChar, 50, acceptName);
            ps.addParameter("@AcceptAddress", SqlDbType.NVarChar, 1000, acceptAddress);
            ps.addParameter("@UserID", SqlDbType.BigInt, 8, userID);
            ps.addParameter("@ExpressRemark", SqlDbType.NVarChar, 500, remark);
            // All shipment details go to the procedure as typed parameters, and its return code
            // comes back unchanged.
            COSystemLib.Base.ReturnCode r = DataSource.RunProc("Register_CompanyMemberRecommon_SendExp", ps);
            return r;
        }

        /// <summary>
        /// 理事退会
        /// </summary>
        /// <param name="id"></param>
        /// <param name="QuitRematk"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode QuitMember(string id, string QuitRematk)
        {
            ParameterList ps = new ParameterList();
            ps.addParameter("@QuitMemberReason", SqlDbType.NVarChar, 500, QuitRematk);
            ps.addParameter("@ID", SqlDbType.BigInt, 8, id);
            // One batch first writes a status log entry with StatusType 2, status 7 and checker 0.
            // It then sets the application to status 7, stores the reason and stamps QuitDate with
            // the database server's current time.
            COSystemLib.Base.ReturnCode r = DataSource.Execute("exec Register_CompanyMember_StatusLog_Save @StatusIDs=@ID,@StatusType=2,@status=7,@CheckUserID=0;Update Register_CompanyMemberRecommen set status=7, QuitMemberReason=@QuitMemberReason,QuitDate = getdate() where ID =@ID;", ps);
            return r;
        }

        /// <summary>
        /// 插入理事&常务理事信息
        /// </summary>
        /// <param name="ht">会员所有信息，使用Hashtable传递</param>
        /// <returns>已完成操作成功/失败 代码（正数：成功；负数：错误代码；0：未知）</returns>
        public COSystemLib.Base.ReturnCode SaveRecommen(System.Collections.Hashtable ht)
        {
            Object obj = ht["ID"];
            // A missing or empty "ID" key selects an insert; any other value selects an update of
            // that ID.
            bool isInsert = (obj == null || string.IsNullOrEmpty(obj.ToString()));

            ParameterList ps = new ParameterList();
            System.Text.StringBuilder fieldList = new System.Text.StringBuilder();
            System.Text.StringBuilder valueList = new System.Text.StringBuilder();
            if (isInsert)//添加
            {
                fieldList.Append("declare @ID bigint;");
                fieldList.Append("insert into Register_CompanyMemberRecommen(");
                // Each key except ID is written verbatim as a column name and an @-parameter, so
                // keys must match columns of Register_CompanyMemberRecommen. Values are converted
                // with CNullToStr, trimmed and passed as strings.
                foreach (Object o in ht.Keys)
                {
                    if (o.ToString() == "ID") { continue; }//主键不能插入
                    fieldList.Append(o + ",");
                    valueList.Append("@" + o + ",");
                    ps.addParameter("@" + o, PublicFuction.CNullToStr(ht[o]).Trim());
                }
                // Drops the trailing comma from both lists before closing the column and value
                // lists.
                fieldList.Remove(fieldList.Length - 1, 1).Append(") values(").Append(valueList.Remove(valueList.Length - 1, 1)).Append(")");
                // SCOPE_IDENTITY captures the identity created by this insert. The following
                // select @ID returns it as the first result set, which is read back after the
                // query runs.
                fieldList.AppendLine(";select @ID  = SCOPE_IDENTITY();");
                fieldList.AppendLine("select @ID;");

                //插入状态日志信息
                /*记录理事&常务理事的原始会员类型（OrgMemberType）*/
                fieldList.AppendLine(@"update a set a.OrgMemberType=b.MemberType 
                                        from Register_CompanyMemberRecommen a
	                                        join Register_CompanyMember_Status b on a.MemberID=b.MemberID
                                        where a.ID=@ID ");
                // In the same batch, once @ID is set, the member's current MemberType is copied
                // from the status table into OrgMemberType. The new application is then logged at
                // status 0 with checker 0.
                fieldList.AppendLine("exec Register_CompanyMember_StatusLog_Save @StatusIDs=@ID,@StatusType=2,@Status=0,@CheckUserID=0,@CheckRemark='填写申请';");
            }
            else//编辑
            {
                String AuditRemark = "";
                string status = "";
                string cruentUserID = "0";
                // If both AuditRemark and AuditRemark2 are present, AuditRemark2 wins.
                if (ht["AuditRemark"] != null) { AuditRemark = ht["AuditRemark"].ToString(); }
                if (ht["AuditRemark2"] != null) { AuditRemark = ht["AuditRemark2"].ToString(); }
                // Hashtable keys are case-sensitive, so both spellings are checked; "Status"
                // overrides "status" when both exist.
                if (ht["status"] != null) { status = ht["status"].ToString(); }
                if (ht["Status"] != null) { status = ht["Status"].ToString(); }
                // The checker comes from the current HTTP session, so this path needs an
                // HttpContext with session state. Without a session user, the log records "0".
                if (System.Web.HttpContext.Current.Session["UserID"] != null) { cruentUserID = System.Web.HttpContext.Current.Session["UserID"].ToString(); }
                // A log entry is written only when a status key is supplied. It is placed before
                // the update in the batch, so the log is written before the row changes.
                if (ht["Status"] != null || ht["status"] != null)
                {
                    /*重新提交 或者 终审时*/
                    fieldList.AppendLine("exec Register_CompanyMember_StatusLog_Save @StatusIDs=@ID,@StatusType=2,@Status=@LogStatus,@CheckUserID=@LogCheckUserID,@CheckRemark=@LogCheckRemark;");
                    ps.addParameter("@LogStatus", status);
                    ps.addParameter("@LogCheckUserID", cruentUserID);
                    ps.addParameter("@LogCheckRemark", AuditRemark);
                }

                fieldList.Append("update Register_CompanyMemberRecommen set ");
                // Every key other than ID becomes a SET clause, including the status and remark
                // keys read above, so those keys must also be real columns.
                foreach (Object o in ht.Keys)
                {
                    if (o.ToString() == "ID") { continue; }//主键不能更新

                    fieldList.Append(o + "=@" + o + ",");
                    ps.addParameter("@" + o, PublicFuction.CNullToStr(ht[o]).Trim());
                }
                fieldList.Remove(fieldList.Length - 1, 1).Append(" where ID= @ID;");
                // @ID is added last and serves both the log exec and the WHERE clause.
                ps.addParameter("@ID", obj.ToString());
            }


            DataSet ds = new DataSet();
            // The whole batch runs in one call, and any result sets land in ds.
            COSystemLib.Base.ReturnCode r = DataSource.Query(fieldList.ToString(), ps, ds);

            if (r.Code > 0)
            {
                if (isInsert)
                {
                    if (ds != null && ds.Tables != null && ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                    {
                        // The new key from the first result set is written back into the caller's
                        // Hashtable, so the caller sees ht["ID"] after an insert.
                        obj = PublicFuction.CNullToStr(ds.Tables[0].Rows[0][0]);
                        ht["ID"] = obj;
                        /*将理事会申请Id保存至 Register_CompanyMember_Status表
                         * 便于查询理事列表及状态等信息
                         */
                        string fsql = "";
                        ParameterList fps = new ParameterList();
                        // MemberType "5" links the application through CouncilID and "6" through
                        // EexCouncilID. The keys "MemberType" and "MemberId" must exist with
                        // exactly this casing, or ToString on null throws.
                        if (ht["MemberType"].ToString() == "5")
                        {
                            fsql = "update Register_CompanyMember_Status set CouncilID=@RecommenID where MemberID=@MemberID";
                            fps.addParameter("@RecommenID", obj.ToString());
                            fps.addParameter("@MemberID", ht["MemberId"].ToString());
                        }
                        else if (ht["MemberType"].ToString() == "6")
                        {
                            fsql = "update Register_CompanyMember_Status set EexCouncilID=@RecommenID where MemberID=@MemberID";
                            fps.addParameter("@RecommenID", obj.ToString());
                            fps.addParameter("@MemberID", ht["MemberId"].ToString());
                        }
                        // r is replaced by the result of this link update, so after an insert the
                        // returned code reflects this second statement.
                        r = DataSource.Execute(fsql, fps);
                    }

                }


            }

            return r;
        }

        /// <summary>
        /// 提交理事申请
        /// </summary>
        /// <param name="iD"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Recommen_Submit(long iD, int status)
        {
            ParameterList ps = new ParameterList();
            // @ErrMsg is added first, with no value, and must stay at index 0 because
            // getParameter(0) reads it after the call.
            ps.addParameter("@ErrMsg", System.Data.SqlDbType.NVarChar, 100);
            ps.addParameter("@ID", System.Data.SqlDbType.BigInt, 8, iD);
            ps.addParameter("@Status", System.Data.SqlDbType.Int, 4, status);
            
            COSystemLib.Base.ReturnCode r = DataSource.RunProc("Register_CompanyMemberRecommen_Submit", ps);
            // For return codes at or below -9010, the procedure's @ErrMsg text becomes r.Summary;
            // other codes keep their own summary.
            if (r.Code <= -9010) r.Summary = ps.getParameter(0).Value.ToString();
            return r;
        }

        /// <summary>
        /// 理事审核
        /// </summary>
        /// <param name="recommenID"></param>
        /// <param name="status"></param>
        /// <param name="userID"></param>
        /// <param name="checkerDate"></param>
        /// <param name="auditRemark"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Recommen_Audit(long recommenID, int status, long userID, DateTime checkerDate, string auditRemark)
        {
            ParameterList ps = new ParameterList();
            // Kept at index 0 for the same getParameter(0) read after the audit procedure runs.
            ps.addParameter("@ErrMsg", System.Data.SqlDbType.NVarChar, 100);
            ps.addParameter("@RecommenID", System.Data.SqlDbType.BigInt, 8, recommenID);
            ps.addParameter("@Status", System.Data.SqlDbType.Int, 4, status);
            ps.addParameter("@UserID", System.Data.SqlDbType.BigInt, 8, userID);
            ps.addParameter("@CheckerDate", System.Data.SqlDbType.DateTime, 8, checkerDate);
            ps.addParameter("@AuditRemark", System.Data.SqlDbType.NVarChar, 1024, auditRemark);

            COSystemLib.Base.ReturnCode r = DataSource.RunProc("Register_CompanyMemberRecommen_Audit", ps);
            // Same error-message handling as Recommen_Submit, applied to the audit procedure's
            // result.
            if (r.Code <= -9010) r.Summary = ps.getParameter(0).Value.ToString();
            return r;
        }

        /// <summary>
        /// 上传自荐表
        /// </summary>
        /// <param name="recommenID"></param>
        /// <param name="recommenFile"></param>
        /// <param name="memberID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Recommen_Upload(long recommenID, string recommenFile, long memberID)
        {
            ParameterList ps = new ParameterList();
            // Kept at index 0 so the upload procedure's message can be read back by position.
            ps.addParameter("@ErrMsg", System.Data.SqlDbType.NVarChar, 100);
            ps.addParameter("@RecommenID", System.Data.SqlDbType.BigInt, 8, recommenID);
            ps.addParameter("@MemberID", System.Data.SqlDbType.BigInt, 8, memberID);
            ps.addParameter("@recommenFile", System.Data.SqlDbType.NVarChar, 1024, recommenFile);
            COSystemLib.Base.ReturnCode r = DataSource.RunProc("Register_CompanyMemberRecommen_Upload", ps);
            // Same error-message handling as Recommen_Submit, applied to the upload procedure's
            // result.
            if (r.Code <= -9010) r.Summary = ps.getParameter(0).Value.ToString();
            return r;
        }
    }
}
