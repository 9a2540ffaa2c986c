/*
 * Stores and reads training-completion records in Register_MemberStudyEvaluation. Query joins
 * member and class details onto those rows behind a caller-supplied condition. The write methods
 * build SQL whose values travel as ParameterList parameters and run it through DataSource.Execute.
 * An exception thrown by that execution becomes a ReturnCode with Code -99 and the exception
 * message in Summary, so callers inspect the code rather than catch.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Text;
using COSystemLib;
using COSystemLib.Base;

namespace RegisterManagerLib
{
    //结训管理
    public class MemberStudyEvaluation
    {
        //条件查询  
        public System.Data.DataTable Query(string Conditon)
        {
            // DISTINCT collapses the duplicates produced by the join to Register_ClassSystemUser,
            // which yields one row per user linked to the class. That alias adds no columns and
            // only gives the caller's condition something to filter on.
            string sql = @"Select distinct a.*,b.MemberName,b.RegisterID,b.MemberID as B_MemberID,c.TrainingClassName ,c.StudyDate,c.StudyPlace 
  from Register_MemberStudyEvaluation a 
 left join Register_Member b on a.MemberID = b.ID 
 Left Join Register_TrainingClass c on a.TrainingClassID = c.ID 
 left join Register_ClassSystemUser e on a.TrainingClassID = e.ClassID 
 Where 1=1 
";
            // The ORDER BY is appended only when a condition is given, so a null condition returns
            // all records in no guaranteed order. A condition cannot carry its own ORDER BY.
            if (Conditon != null)
            {
                sql += Conditon + " order by a.id desc";
            }

            System.Data.DataTable dt = new System.Data.DataTable();
            DataSource.Query(sql, null, dt);
            return dt;

        }

        //删除
        public ReturnCode DeleteMore(string IDCollection)
        {
            ParameterList pl = new ParameterList();
            // A null list is treated as empty text, which Split turns into one empty entry, so one
            // parameter is still added.
            string[] ids = (IDCollection ?? "").Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                // Each ID becomes its own parameter, and its slot in ids is overwritten with the
                // parameter name. For "5,9" the array ends as "@ID0","@ID1" and the statement
                // reads "where ID in (@ID0,@ID1)".
                pl.addParameter("@ID" + i, SqlDbType.BigInt, 8, PublicFuction.CNullToInt64(ids[i]));
                ids[i] = "@ID" + i;
            }
            string sql = "delete from Register_MemberStudyEvaluation where ID in (" + string.Join(",", ids) + ")";

            ReturnCode returnCodeBytes = new ReturnCode();
            try
            {
                if (string.IsNullOrEmpty(sql.ToString()))
                {
                    return returnCodeBytes;
                }

                returnCodeBytes = DataSource.Execute(sql.ToString(), pl);
            }
            catch (Exception ex)
            {
                returnCodeBytes.Code = -99;
                returnCodeBytes.Summary = ex.Message;
            }
            return returnCodeBytes;
        }

        //新增
        public ReturnCode Insert(string MemberID, string TrainingClassID, string StudyEvaluation, string StudyTimes, string IsExam, string UserID, string Remark)
        {
            // Null StudyEvaluation, UserID and Remark become empty strings. MemberID,
            // TrainingClassID, StudyTimes and IsExam go through unchanged and are added without a
            // declared SQL type.
            string sql = "insert into Register_MemberStudyEvaluation (MemberID,TrainingClassID,StudyEvaluation,StudyTimes,IsExam,UserID,Remark)"
                       + "values(@MemberID,@TrainingClassID,@StudyEvaluation,@StudyTimes,@IsExam,@UserID,@Remark)"
                       ;

            ParameterList pl = new ParameterList();
            pl.addParameter("@MemberID", MemberID);
            pl.addParameter("@TrainingClassID", TrainingClassID);
            pl.addParameter("@StudyEvaluation", StudyEvaluation ?? "");
            pl.addParameter("@StudyTimes", StudyTimes);
            pl.addParameter("@IsExam", IsExam);
            pl.addParameter("@UserID", UserID ?? "");
            pl.addParameter("@Remark", Remark ?? "");

            ReturnCode returnCodeBytes = new ReturnCode();
            try
            {
                if (string.IsNullOrEmpty(sql.ToString()))
                {
                    return returnCodeBytes;
                }

                returnCodeBytes = DataSource.Execute(sql.ToString(), pl);
            }
            catch (Exception ex)
            {
                returnCodeBytes.Code = -99;
                returnCodeBytes.Summary = ex.Message;
            }

            return returnCodeBytes;
        }

        //新增结训（多个结训记录同时一起添加，整合成一条sql语句提交执行）
        public ReturnCode insertMore(long[] MemberIDCollection, string TrainingClassID, string StudyEvaluation, string StudyTimes, string IsExam, string UserID, string Remark)
        {
            // Builds one batch with a separate INSERT per member. The member ID is written into
            // the text as a literal, which the long type reduces to digits, while the shared
            // values come from one parameter set reused by every statement. For IDs {3, 7} the
            // batch holds two statements, one ending values(3,...) and one values(7,...). A null
            // array throws in the foreach below, outside the try.
            StringBuilder sbSql = new StringBuilder();

            string beginSql = "insert into Register_MemberStudyEvaluation (MemberID,TrainingClassID,StudyEvaluation,StudyTimes,IsExam,UserID,Remark)";

            foreach (long memberid in MemberIDCollection)
            {
                sbSql.AppendLine(beginSql);
                sbSql.AppendLine("values(" + memberid + ",@TrainingClassID,@StudyEvaluation,@StudyTimes,@IsExam,@UserID,@Remark)");
            }

            ParameterList pl = new ParameterList();
            pl.addParameter("@TrainingClassID", TrainingClassID);
            pl.addParameter("@StudyEvaluation", StudyEvaluation ?? "");
            pl.addParameter("@StudyTimes", StudyTimes);
            pl.addParameter("@IsExam", IsExam);
            pl.addParameter("@UserID", UserID ?? "");
            pl.addParameter("@Remark", Remark ?? "");

            ReturnCode returnCodeBytes = new ReturnCode();
            try
            {
                // This is reached only with an empty member array: no statement was built, so a
                // default ReturnCode is returned without touching the database.
                if (string.IsNullOrEmpty(sbSql.ToString()))
                {
                    return returnCodeBytes;
                }

                returnCodeBytes = DataSource.Execute(sbSql.ToString(), pl);
            }
            catch (Exception ex)
            {
                returnCodeBytes.Code = -99;
                returnCodeBytes.Summary = ex.Message;
            }

            return returnCodeBytes;
        }

        //修改结训
        public ReturnCode Update(string ID, string MemberID, string TrainingClassID, string StudyEvaluation, string StudyTimes, string IsExam, string UserID, string Remark)
        {
   
            // Rewrites every column of the row with the given ID. Unlike Insert, a null UserID is
            // passed as is rather than replaced by an empty string.
            string sql = "Update  Register_MemberStudyEvaluation set MemberID=@MemberID" 
                       + ",TrainingClassID=@TrainingClassID,StudyEvaluation=@StudyEvaluation" 
                       + ",StudyTimes=@StudyTimes,IsExam=@IsExam,UserID=@UserID,Remark=@Remark" 
                       + " where ID=@ID";

            ParameterList pl = new ParameterList();
            pl.addParameter("@MemberID", MemberID);
            pl.addParameter("@TrainingClassID", TrainingClassID);
            pl.addParameter("@StudyEvaluation", StudyEvaluation ?? "");
            pl.addParameter("@StudyTimes", StudyTimes);
            pl.addParameter("@IsExam", IsExam);
            pl.addParameter("@UserID", UserID);
            pl.addParameter("@Remark", Remark ?? "");
            pl.addParameter("@ID", ID);

            ReturnCode returnCodeBytes = new ReturnCode();
            try
            {
                if (string.IsNullOrEmpty(sql.ToString()))
                {
                    return returnCodeBytes;
                }

                returnCodeBytes = DataSource.Execute(sql.ToString(), pl);
            }
            catch (Exception ex)
            {
                returnCodeBytes.Code = -99;
                returnCodeBytes.Summary = ex.Message;
            }
            return returnCodeBytes;
        }

    
    }
}
