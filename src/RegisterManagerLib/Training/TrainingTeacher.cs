/*
 * Reads and writes teacher records in Register_TrainingTeacher, and their links to courses in
 * Register_TeacherCourse, all through DataSource. The entity-based Insert and Update bind every
 * TrainingTeacherEntity field as a typed parameter. The Hashtable overloads instead build the
 * column list and literal values from the table's keys. Reads either fetch one row by ID or call
 * the Register_TrainingTeacher_GetByQuery procedure for a page plus a total count, and
 * ConvertEntity turns each DataRow into an entity. Delete accepts a comma-separated ID list.
 */
using COSystemLib;
using COSystemLib.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace RegisterManagerLib.Training
{
	public class TrainingTeacher
	{
        #region ICRUD Members

        /// <summary>
        /// Adds one teacher and reports its new key through id; id is 0 when the batch returned no
        /// row.
        /// </summary>
        public ReturnCode Insert(TrainingTeacherEntity trainingTeacher, out long id)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@TeacherName", SqlDbType.NVarChar, 50, trainingTeacher.TeacherName);
            parameters.addParameter("@Sex", SqlDbType.NVarChar, 1, trainingTeacher.Sex);
            parameters.addParameter("@BirthDate", SqlDbType.DateTime, 8, trainingTeacher.BirthDate);
            parameters.addParameter("@WorkDept", SqlDbType.NVarChar, 100, trainingTeacher.WorkDept);
            parameters.addParameter("@MobilePhone", SqlDbType.VarChar, 50, trainingTeacher.MobilePhone);
            parameters.addParameter("@Phone", SqlDbType.VarChar, 50, trainingTeacher.Phone);
            parameters.addParameter("@Summary", SqlDbType.NVarChar, 500, trainingTeacher.Summary);
            parameters.addParameter("@JobTitle", SqlDbType.NVarChar, 32, trainingTeacher.JobTitle);
            parameters.addParameter("@OtherJobTitle", SqlDbType.NVarChar, 100, trainingTeacher.OtherJobTitle);
            parameters.addParameter("@CardNo", SqlDbType.NVarChar, 50, trainingTeacher.CardNo);
            parameters.addParameter("@BankCardNo", SqlDbType.NVarChar, 50, trainingTeacher.BankCardNo);
            parameters.addParameter("@Attachment", SqlDbType.NVarChar, 100, trainingTeacher.Attachment);
            parameters.addParameter("@ShortWorkDept", SqlDbType.NVarChar, 100, trainingTeacher.ShortWorkDept);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Insert into  Register_TrainingTeacher(TeacherName,Sex,BirthDate,WorkDept,ShortWorkDept,MobilePhone,Phone,Summary,JobTitle,OtherJobTitle,CardNo,BankCardNo,Attachment)");
            // An empty or null JobTitle is written as a literal NULL instead of binding @JobTitle,
            // so the column holds NULL rather than an empty string; the @JobTitle parameter is
            // still added above.
            strSql.AppendLine("     values(@TeacherName,@Sex,@BirthDate,@WorkDept,@ShortWorkDept,@MobilePhone,@Phone,@Summary," + (string.IsNullOrEmpty(trainingTeacher.JobTitle) ? "NULL" : "@JobTitle") + ",@OtherJobTitle,@CardNo,@BankCardNo,@Attachment)");
            // SCOPE_IDENTITY returns the key generated by this insert in this batch, and the query
            // reads it back as its only cell.
            strSql.AppendLine("select SCOPE_IDENTITY()");

            DataTable dt = new DataTable();
            ReturnCode returnCode = DataSource.Query(strSql.ToString(), parameters, dt);
            if (dt.Rows.Count > 0)
            {
                id = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            }
            else
            {
                id = 0;
            }

            return returnCode;
        }

        /// <summary>
        /// Overwrites every column of the row with the given ID, so the entity must carry all
        /// current values, not just the changed ones.
        /// </summary>
        public ReturnCode Update(TrainingTeacherEntity trainingTeacher)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@ID", SqlDbType.BigInt, 8, trainingTeacher.ID);
            parameters.addParameter("@TeacherName", SqlDbType.NVarChar, 50, trainingTeacher.TeacherName);
            parameters.addParameter("@Sex", SqlDbType.NVarChar, 1, trainingTeacher.Sex);
            parameters.addParameter("@BirthDate", SqlDbType.DateTime, 8, trainingTeacher.BirthDate);
            parameters.addParameter("@WorkDept", SqlDbType.NVarChar, 100, trainingTeacher.WorkDept);
            parameters.addParameter("@MobilePhone", SqlDbType.VarChar, 50, trainingTeacher.MobilePhone);
            parameters.addParameter("@Phone", SqlDbType.VarChar, 50, trainingTeacher.Phone);
            parameters.addParameter("@Summary", SqlDbType.NVarChar, 500, trainingTeacher.Summary);
            parameters.addParameter("@JobTitle", SqlDbType.NVarChar, 32, trainingTeacher.JobTitle);
            parameters.addParameter("@OtherJobTitle", SqlDbType.NVarChar, 100, trainingTeacher.OtherJobTitle);
            parameters.addParameter("@CardNo", SqlDbType.NVarChar, 50, trainingTeacher.CardNo);
            parameters.addParameter("@BankCardNo", SqlDbType.NVarChar, 50, trainingTeacher.BankCardNo);
            parameters.addParameter("@Attachment", SqlDbType.NVarChar, 100, trainingTeacher.Attachment);
            parameters.addParameter("@ShortWorkDept", SqlDbType.NVarChar, 100, trainingTeacher.ShortWorkDept);
            StringBuilder strSql = new StringBuilder();
            // Same JobTitle rule as Insert: empty or null clears the column to NULL.
            strSql.AppendLine("Update Register_TrainingTeacher set TeacherName=@TeacherName,Sex=@Sex,BirthDate=@BirthDate,WorkDept=@WorkDept,ShortWorkDept=@ShortWorkDept,MobilePhone=@MobilePhone,Phone=@Phone,Summary=@Summary,JobTitle=" +(string.IsNullOrEmpty(trainingTeacher.JobTitle)?"NULL" :"@JobTitle")+",OtherJobTitle=@OtherJobTitle,CardNo=@CardNo,BankCardNo=@BankCardNo,Attachment=@Attachment");
            strSql.AppendLine("where ID=@ID");
            ReturnCode returnCode = DataSource.Execute(strSql.ToString(), parameters);

            return returnCode;
        }

        /// <summary>
        /// Hands the teacher ID and the whole course string to the Register_TeacherCourseSave
        /// procedure, which defines the string's format; any rows the procedure returns are
        /// discarded.
        /// </summary>
        public ReturnCode SaveTeacherCourse(long ID, string courseStr)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@ID", SqlDbType.BigInt, 64, ID);
            parameters.addParameter("@CourseStr", SqlDbType.Text, 100000, courseStr);
            ReturnCode returnCode = null;
            DataSet ds = new DataSet();
            returnCode = DataSource.RunProc("Register_TeacherCourseSave", parameters, ds);
            return returnCode;
        }


        /// <summary>
        /// Deletes every teacher whose ID appears in a comma-separated list, binding each ID as its
        /// own parameter.
        /// </summary>
        public ReturnCode Delete(string ids)
        {
            ReturnCode returnCode = new ReturnCode();
            ParameterList parameters = new ParameterList();
            StringBuilder idNames = new StringBuilder();
            // A null list is treated as empty; splitting empty text yields one empty item, which
            // fails to parse and is skipped.
            string[] items = (ids ?? "").Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                long value;
                if (!Int64.TryParse(items[i].Trim(), out value))
                {
                    continue;
                }
                // Names come from the item's position, so skipped items leave gaps but names never
                // repeat: "5, x,7" binds @ID0=5 and @ID2=7 and deletes with in(@ID0,@ID2).
                string name = "@ID" + i;
                parameters.addParameter(name, SqlDbType.BigInt, 8, value);
                if (idNames.Length > 0)
                {
                    idNames.Append(",");
                }
                idNames.Append(name);
            }
            // With no valid IDs, returns a fresh ReturnCode without touching the database, since
            // in() with an empty list is not valid SQL.
            if (idNames.Length == 0)
            {
                return returnCode;
            }
            returnCode = DataSource.Execute("Delete from Register_TrainingTeacher where id in(" + idNames.ToString() + ")", parameters);
            return returnCode;
        }



        /// <summary>
        /// Lists one teacher's course links with each course's name; the inner join drops links
        /// whose course row no longer exists.
        /// </summary>
        public DataTable GetCourse(string teachId)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@TeacherID", SqlDbType.BigInt, 8, PublicFuction.CNullToInt64(teachId));
            string sqlstr = "select A.*,B.CourseName from Register_TeacherCourse A inner join Register_Course B on A.CourseID=b.ID where  A.TeacherID=@TeacherID";
            DataTable objDataTable = new DataTable();

            DataSource.Query(sqlstr, parameters, objDataTable);
            return objDataTable;
        }


        /// <summary>
        /// Returns the raw link rows for one course; teacher details are not joined in.
        /// </summary>
        public DataTable GetTeachers(string courseId)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@CourseID", SqlDbType.BigInt, 8, PublicFuction.CNullToInt64(courseId));
            string sqlstr = "select A.* from Register_TeacherCourse A where   A.CourseID=@CourseID";
            DataTable objDataTable = new DataTable();

            DataSource.Query(sqlstr, parameters, objDataTable);
            return objDataTable;
        }

        public ReturnCode Delete(long id)
        {            
            // Routes through the list overload so a single ID follows the same parsing and
            // parameter path.
            return Delete(id.ToString());
        }

        public TrainingTeacherEntity GetEntity(long id)
        {
            // The ID must exist: with no matching row, Rows[0] throws IndexOutOfRangeException.
            DataTable dt = Get(id);

            return ConvertEntity(dt.Rows[0]);
        }

        public List<TrainingTeacherEntity> GetListByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            // totalCount comes from the procedure's second result set and counts all matches, not
            // just this page.
            DataTable dt = GetByQuery(pageSize, currentPage, condition, orderby, out totalCount);

            List<TrainingTeacherEntity> trainingTeachers = new List<TrainingTeacherEntity>();
            foreach (DataRow dr in dt.Rows)
            {
                TrainingTeacherEntity trainingTeacher = ConvertEntity(dr);
                trainingTeachers.Add(trainingTeacher);
            }

            return trainingTeachers;
        }

        

        private DataTable Get(long id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select a.* from Register_TrainingTeacher a ");
            // id is a long, so the concatenated text can only be digits with an optional minus
            // sign.
            strSql.AppendLine("where a.Id=" + id);
            DataTable tt = new DataTable();
            DataSource.Query(strSql.ToString(), null, tt);
            return tt;
        }


        /// <summary>
        /// Maps one row to an entity. DBNull.ToString() gives an empty string, so ID and BirthDate
        /// are parsed only when present and otherwise keep their defaults, while NULL text columns
        /// become empty strings.
        /// </summary>
        private TrainingTeacherEntity ConvertEntity(DataRow dr)
        {
            TrainingTeacherEntity trainingTeacher = new TrainingTeacherEntity();
            if (dr["ID"].ToString() != "")
                trainingTeacher.ID = Int64.Parse(dr["ID"].ToString());            
            trainingTeacher.TeacherName = dr["TeacherName"].ToString();
            trainingTeacher.Sex = dr["Sex"].ToString();
            if (dr["BirthDate"].ToString() != "")
                trainingTeacher.BirthDate = DateTime.Parse(dr["BirthDate"].ToString());
            trainingTeacher.WorkDept = dr["WorkDept"].ToString();
            trainingTeacher.ShortWorkDept = dr["ShortWorkDept"].ToString();
            trainingTeacher.MobilePhone = dr["MobilePhone"].ToString();
            trainingTeacher.Phone = dr["Phone"].ToString();
            trainingTeacher.Summary = dr["Summary"].ToString();
            trainingTeacher.BankCardNo = PublicFuction.CNullToStr(dr["BankCardNo"]);
            trainingTeacher.JobTitle = PublicFuction.CNullToStr(dr["JobTitle"]);
            trainingTeacher.OtherJobTitle = (dr["OtherJobTitle"]).ToString();
            trainingTeacher.CardNo = (dr["CardNo"]).ToString();
            trainingTeacher.Attachment = dr["Attachment"].ToString();
            return trainingTeacher;
        }

        #endregion

        #region ICRUD Members

        /// <summary>
        /// Passes paging, filter and sort to the procedure, which must return the page first and
        /// the total count second; otherwise reading Tables[1] throws.
        /// </summary>
        private DataTable GetByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@PageIndex", SqlDbType.Int, 4, currentPage);
            parameters.addParameter("@PageSize", SqlDbType.Int, 4, pageSize);
            parameters.addParameter("@Condition", SqlDbType.NVarChar, 1000, condition);
            parameters.addParameter("@OrderBy", SqlDbType.NVarChar, 250, orderby);
            DataSet ds = new DataSet();
            ReturnCode rc = DataSource.RunProc("Register_TrainingTeacher_GetByQuery", parameters, ds);
            totalCount = PublicFuction.CNullToInt(ds.Tables[1].Rows[0][0]);

            return ds.Tables[0];
        }

        /// <summary>
        /// Same query for callers that do not need the total count.
        /// </summary>
        private DataTable GetByQuery(int pageSize, int currentPage, string condition, string orderby)
        {
            int totalCount = 0;
            return GetByQuery(pageSize, currentPage, condition, orderby, out totalCount);
        }

        /// <summary>
        /// Runs the separate count procedure and reads the first cell of its first table.
        /// </summary>
        private int GetByQueryCount(string condition)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@Condition", SqlDbType.NVarChar, 1000, condition);
            DataSet ds = new DataSet();
            ReturnCode rc = DataSource.RunProc("Register_TrainingTeacher_GetByQueryCount", parameters, ds);
            return PublicFuction.CNullToInt(ds.Tables[0].Rows[0][0]);
        }

        #endregion

        #region ICRUD Members

        /// <summary>
        /// Builds an insert from key/value pairs. Each key becomes a bracketed column name with
        /// spaces removed, each value becomes a quoted literal via CStrToSqlStr, and an empty value
        /// becomes NULL. Values must be non-null, since ToString is called on each.
        /// </summary>
        public ReturnCode Insert(Hashtable ht,out long id)
        {
            IDictionaryEnumerator myEnumeratorInsert = ht.GetEnumerator();
            StringBuilder myInsertSql = new StringBuilder();
            StringBuilder myInsertSql1 = new StringBuilder();
            StringBuilder myInsertSql2 = new StringBuilder();

            // Column and value are appended in the same pass, so they stay aligned whatever order
            // the Hashtable enumerates in.
            while (myEnumeratorInsert.MoveNext())
            {
                myInsertSql1.Append("[" + PublicFuction.CStrToSqlStr(myEnumeratorInsert.Key .ToString ()).Replace(" ","") + "],");
                if (!myEnumeratorInsert.Value.ToString().Equals(""))
                {
                    myInsertSql2.Append("'" + PublicFuction.CStrToSqlStr(myEnumeratorInsert.Value.ToString()) + "',");
                }
                else
                {
                    myInsertSql2.Append("Null,");
                }
            }
            if (myInsertSql1.Length > 0)
            {
                myInsertSql.AppendLine("Insert into Register_TrainingTeacher ");
                myInsertSql.AppendLine("(");
                // Substring drops the trailing comma: keys TeacherName and Sex give
                // "[TeacherName],[Sex],", trimmed to "[TeacherName],[Sex]".
                myInsertSql.AppendLine(myInsertSql1.ToString().Substring(0, myInsertSql1.ToString().Length - 1));
                myInsertSql.AppendLine(")");
                myInsertSql.AppendLine("values");
                myInsertSql.AppendLine("(");
                myInsertSql.AppendLine(myInsertSql2.ToString().Substring(0, myInsertSql2.ToString().Length - 1));
                myInsertSql.AppendLine(")");
                myInsertSql.AppendLine("select SCOPE_IDENTITY()");
            }
            // ht needs at least one entry: otherwise the SQL text is empty and the Rows[0] read
            // below finds no row.
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(myInsertSql.ToString (), null, dt);
            id = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            return rc;
        }

        /// <summary>
        /// Builds an update from key/value pairs for the row with the given ID. Keys go in brackets
        /// as given and quotes in values are doubled. Values that are empty or only whitespace
        /// become NULL.
        /// </summary>
        public ReturnCode Update(Hashtable ht, long id)
        {
            StringBuilder myUpdateSql = new StringBuilder();
            IDictionaryEnumerator myEnumeratorUpdate = ht.GetEnumerator();
            myUpdateSql.AppendLine("Update Register_TrainingTeacher Set");
            // Acts as a first-item flag: the first pass writes no comma and moves it to 2, and
            // every later pass prepends one.
            int myUpdateIndex = 1;
            while (myEnumeratorUpdate.MoveNext())
            {
                if (myUpdateIndex > 1)
                {
                    myUpdateSql.Append(",");
                }
                else
                {
                    myUpdateIndex = myUpdateIndex + 1;
                }
                myUpdateSql.Append("[" + myEnumeratorUpdate.Key + "]=");
                if (!myEnumeratorUpdate.Value.ToString().Trim().Equals(""))
                {
                    myUpdateSql.Append("'" + myEnumeratorUpdate.Value.ToString().Replace("'", "''") + "'");
                }
                else
                {
                    myUpdateSql.Append("Null");
                }
            }
            // The header line makes the builder non-empty, so the WHERE clause is always added; ht
            // must still hold at least one entry, or the SET list is empty.
            if (myUpdateSql.Length > 0)
            {
                myUpdateSql.AppendLine(" where ID=" + id);
            }

            ReturnCode rc = DataSource.Execute(myUpdateSql.ToString(), null);
            return rc;
        }
        #endregion


    }
}
