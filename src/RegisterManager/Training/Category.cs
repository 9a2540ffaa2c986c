/*
 * Reads and writes training categories in Register_TrainingCategory through
 * COSystemLib.DataSource. Each method builds one SQL text or parameter list, runs it, and returns
 * either the first result table or the data layer's ReturnCode. Lookups by ID bind BigInt
 * parameters, the paged list splices a caller-supplied condition into its text, and saving goes
 * through the Register_Category_Save stored procedure, whose codes -2 and -3 become messages. The
 * class has no fields, so calls share no state and may come in any order.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Base;

namespace RegisterManager.Training
{
    public class Category
    {
        /// <summary>
        /// 按ID读取课程
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetCategoryByID(string ID)
        {
            string sql = "select * from Register_TrainingCategory where ID = @ID";
            ParameterList paraList = new ParameterList();
            // The string ID is converted with PublicFuction.CNullToInt64 before binding, so the
            // comparison is against a 64-bit number rather than text.
            paraList.addParameter("@ID", SqlDbType.BigInt, 8, PublicFuction.CNullToInt64(ID));
            DataSet ds = new DataSet();
            COSystemLib.DataSource.Query(sql, paraList, ds);
            // Tables[0] is read without checking Count, so this relies on Query having filled at
            // least one table.
            return ds.Tables[0];
        }

        public DataTable GetExamsByCateID(string ID)
        {
            string sql = "select * from Register_TrainingExam where TrainingCategoryID = @ID";
            ParameterList paraList = new ParameterList();
            paraList.addParameter("@ID", SqlDbType.BigInt, 8, PublicFuction.CNullToInt64(ID));
            DataSet ds = new DataSet();
            COSystemLib.DataSource.Query(sql, paraList, ds);
            // When no table came back the method returns null, so callers must check for null as
            // well as for zero rows.
            if (ds.Tables != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }

            return null;
        }

        public DataTable GetByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            StringBuilder sbSql = new StringBuilder();

            // row_number numbers all matching rows by TrainingCode then CreateDate, both
            // descending; the condition follows "where 1 = 1 ", so it must start with a connective
            // such as "and", and a null or empty condition leaves the inner query unfiltered.
            sbSql.AppendFormat(@"select * from (select row_number() over(order by A.TrainingCode desc, A.CreateDate desc) rowIndex, A.* from Register_TrainingCategory A  {0}) list ", string.IsNullOrEmpty(condition) ? "" : "where 1 = 1 " + condition);
            // currentPage counts from zero: with pageSize 20 and currentPage 2 the range is 20*2+1
            // = 41 to 20*3 = 60, and currentPage 0 gives rows 1 to 20.
            sbSql.AppendFormat(@"where list.rowIndex between " + (pageSize * currentPage + 1) + " and  " + (pageSize * (currentPage + 1)));

            // A second statement in the same batch counts rows under the same condition, so the
            // DataSet holds the page in Tables[0] and the full match count, not the page size, in
            // Tables[1].
            sbSql.AppendFormat("select count(A.ID)   from Register_TrainingCategory A  {0} ", string.IsNullOrEmpty(condition) ? "" : "where 1 = 1 " + condition);

            DataSet ds = new DataSet();
            COSystemLib.DataSource.Query(sbSql.ToString(), ds);
            totalCount = PublicFuction.CNullToInt(ds.Tables[1].Rows[0][0]);
            return ds.Tables[0];
        }

        /// <summary>
        /// 加载所有课程
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllCategory()
        {
            StringBuilder sbSql = new StringBuilder();
            // Only rows with IsShow = 1 are listed, and only three columns, highest code first;
            // GetAllCategoryDetail uses the same filter and order but returns every column.
            sbSql.AppendFormat(@"select ID, TrainingName, TrainingCode from Register_TrainingCategory a where IsShow = 1 order by a.TrainingCode desc");
            DataSet ds = new DataSet();
            COSystemLib.DataSource.Query(sbSql.ToString(), ds);
            return ds.Tables[0];
        }
        /// <summary>
        /// 加载所有课程 详情
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllCategoryDetail()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendFormat(@"select  *  from Register_TrainingCategory a where IsShow = 1 order by a.TrainingCode desc");
            DataSet ds = new DataSet();
            COSystemLib.DataSource.Query(sbSql.ToString(), ds);
            return ds.Tables[0];
        }
        public ReturnCode CategoryDelete(string ID)
        {
            ParameterList paraList = new ParameterList();
            // Unlike the other methods, ID goes into the BigInt parameter as the raw string with
            // no CNullToInt64 call; the statement removes only the category row.
            paraList.addParameter("@ID", SqlDbType.BigInt, 8, ID);
            ReturnCode rc = COSystemLib.DataSource.Execute(@"delete from Register_TrainingCategory where ID = @ID", paraList);
            return rc;
        }

        /// <summary>
        /// 隐藏显示课程
        /// </summary>
        /// <param name="IDs">要操作的课程ID</param>
        /// <param name="IsShow">操作类型，1为显示，0为隐藏</param>
        /// <param name="updateUserID">操作用户ID</param>
        /// <returns></returns>
        public ReturnCode CategoryShow(string IDs, string IsShow, string updateUserID)
        {
            ParameterList paraList = new ParameterList();
            // The whole IDs string becomes one Int64 matched with ID =, so each call updates at
            // most one row.
            paraList.addParameter("@IDs", SqlDbType.BigInt, 64, PublicFuction.CNullToInt64(IDs));
            // IsShow is converted to an int and bound as a bit: 1 shows the course, 0 hides it;
            // UpdateDate comes from the server clock.
            paraList.addParameter("@IsShow", SqlDbType.Bit, 2, PublicFuction.CNullToInt(IsShow));
            paraList.addParameter("@UpdateUserID", SqlDbType.BigInt, 64, PublicFuction.CNullToInt64(updateUserID));
            ReturnCode rc = COSystemLib.DataSource.Execute(@"Update  Register_TrainingCategory set  IsShow = @IsShow, UpdateUserID = @UpdateUserID, UpdateDate = GETDATE() where ID = @IDs", paraList);
            return rc;
        }

        /// <summary>
        /// 保存课程
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="trainingCode"></param>
        /// <param name="TrainingName"></param>
        /// <param name="TrainingFullName"></param>
        /// <param name="TrainingEnterprise"></param>
        /// <param name="CertificateName"></param>
        /// <param name="CertificateNameSecond"></param>
        /// <param name="CertificatePrefix"></param>
        /// <param name="Certificatelength"></param>
        /// <param name="fileCard"></param>
        /// <param name="UpdateUserID"></param>
        /// <param name="TeacherIDs">逗号分隔的TeacherIDs</param>
        /// <param name="examStr">以逗号分隔的题目ID和题型 如1_1,2_3</param>
        /// <returns></returns>
        public ReturnCode CategorySave(long ID, string trainingCode, string TrainingName, string TrainingFullName, string TrainingEnterprise, string CertificateName, string CertificateNameSecond, string CertificatePrefix, int Certificatelength, string fileCard, long UpdateUserID, string TeacherIDs, string examStr,SignTime signTime)
        {
            // Every argument, including the six sign-in and sign-off times from signTime, goes to
            // Register_Category_Save; whether a row is inserted or updated is decided there.
            ParameterList paraList = new ParameterList();
            paraList.addParameter("@ID", SqlDbType.BigInt, 64, ID);
            paraList.addParameter("@TrainingCode", SqlDbType.NVarChar, 100, trainingCode);
            paraList.addParameter("@TeacherIDS", SqlDbType.NVarChar, 200, TeacherIDs);
            paraList.addParameter("@TrainingName", SqlDbType.NVarChar, 100, TrainingName);
            paraList.addParameter("@TrainingFullName", SqlDbType.NVarChar, 100, TrainingFullName);
            paraList.addParameter("@TrainingEnterprise", SqlDbType.NVarChar, 100, TrainingEnterprise);
            paraList.addParameter("@CertificateName", SqlDbType.NVarChar, 100, CertificateName);
            paraList.addParameter("@CertificateNameSecond", SqlDbType.NVarChar, 100, CertificateNameSecond);
            paraList.addParameter("@CertificatePrefix", SqlDbType.NVarChar, 100, CertificatePrefix);
            paraList.addParameter("@Certificatelength", SqlDbType.Int, 10, Certificatelength);
            paraList.addParameter("@FileCard", SqlDbType.NChar, 50, fileCard);
            paraList.addParameter("@UpdateUserID", SqlDbType.BigInt, 64, UpdateUserID);
            paraList.addParameter("@ExamStr", SqlDbType.Text, 100000, examStr);
            paraList.addParameter("@aMSignInTime", SqlDbType.DateTime, 100, signTime.taMSignInTime);
            paraList.addParameter("@aMSignOffTime", SqlDbType.DateTime, 100, signTime.taMSignOffTime);
            paraList.addParameter("@pMSignInTime", SqlDbType.DateTime, 100, signTime.tpMSignInTime);
            paraList.addParameter("@pMSignOffTime", SqlDbType.DateTime, 100, signTime.tpMSignOffTime);
            paraList.addParameter("@nightSignInTime", SqlDbType.DateTime, 100, signTime.tnightSignInTime);
            paraList.addParameter("@nightSignOffTime", SqlDbType.DateTime, 100, signTime.tnightSignOffTime);

            ReturnCode rc = null;
            DataSet ds = new DataSet();
            // RunProc fills ds as well as returning the code, and the -3 branch reads the
            // conflicting code from that DataSet.
            rc = COSystemLib.DataSource.RunProc("Register_Category_Save", paraList, ds);

            // -2 replaces the summary with a message that the class code already exists.
            if (rc.Code == -2)
            {
                rc.Summary = "保存失败，班级编号已存在！";
            }

            if (rc.Code == -3)
            {
                // -3 expects the procedure to return a row whose first cell is the duplicate
                // subject code, placed into the message; any other code, success included, is
                // returned unchanged.
                rc.Summary = "保存失败，科目编号" + PublicFuction.CNullToStr(ds.Tables[0].Rows[0][0]) + "已存在！";
            }
            return rc;
        }
    }
}
