/*
 * Reads and writes integrity-activity records and their two child lists: honor rows in
 * Register_IntegrityHonor and project rows in Register_IntegrityProject, each linked to a parent
 * by IntegrityID. Each parent is linked to Register_WebResourceActivity through
 * WebResourceActivityID, and that row points at a WEB_Resource row that carries the Title. Read
 * methods fill a DataTable or DataSet through the inherited DataSource, and the list methods
 * append a caller-supplied condition after "where 1=1". Delete removes children before parents in
 * one batch, and SetMemberHistory copies a member's honor and project rows into a given integrity
 * record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using System.Data;

namespace RegisterManager.Activity
{
    /// <summary>
    /// The table name is given by the caller; Delete uses it as TableName for the parent table, so
    /// that table must have ID and WebResourceActivityID columns.
    /// </summary>
    public class IntegrityActivity : ActivityBase
    {
        public IntegrityActivity(string tableName)
            : base(tableName)
        {

        }
        /// <summary>
        /// 按ID获取局守信用报告
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetIntegrityActivityById(string ID)
        {
            // ID is sent as a bound parameter; the result is an empty table when no record
            // matches.
            string queryStr = @"select * from Register_IntegrityActivity where ID=@ID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", PublicFuction.CNullToStr(ID));
            DataTable dt = new DataTable();
            // The ReturnCode from Query is not checked, so callers see only the filled table.
            DataSource.Query(queryStr, parameter, dt);
            return dt;
        }
        public DataSet GetHonorAndProjectByIntegrityID(string ID)
        {
            // Both statements share the single @ID parameter and fill the DataSet in order:
            // Tables[0] holds honors and Tables[1] holds projects.
            string queryStr = @"select * from Register_IntegrityHonor where IntegrityID=@ID;select * from Register_IntegrityProject where IntegrityID=@ID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", PublicFuction.CNullToStr(ID));
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(queryStr, parameter, ds);
            return ds;
        }
        public DataTable GetIntegrityProject(string contion)
        {
            // contion is appended as it stands, so it must begin with a connector and refer to
            // alias a. For example, " and a.IntegrityID=5" gives "where 1=1 and a.IntegrityID=5",
            // and an empty string returns every row.
            string sql = @"select a.* from Register_IntegrityProject a where 1=1 " + contion;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }
        public DataTable GetIntegrityHonor(string contion)
        {
            // Same pattern as GetIntegrityProject, but run on the honor table.
            string sql = @"select a.* from Register_IntegrityHonor a where 1=1 " + contion;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 按条件获取允许守信项目列表
        /// </summary>
        /// <param name="contion"></param>
        /// <returns></returns>
        public DataTable GetHonorByIntegrityID(string contion)
        {
            // The inner joins keep only honors whose integrity parent and web-resource activity
            // both exist. They also let contion filter on b (integrity) or c (web-resource
            // activity) columns as well as a.
            string sql = @"select a.* from Register_IntegrityHonor a
                                     inner join Register_IntegrityActivity b on b.ID=a.IntegrityID
                                     inner join Register_WebResourceActivity c on c.ID=b.WebResourceActivityID
                                     where 1=1 " + contion;
            DataTable dt = new DataTable();
            DataSource.Query(sql.ToString(), null, dt);
            return dt;
        }
        /// <summary>
        /// 按条件获取良好守信项目列表
        /// </summary>
        /// <param name="contion"></param>
        /// <returns></returns>
        public DataTable GetProjectByIntegrityID(string contion)
        {
            // Same join chain as GetHonorByIntegrityID, applied to project rows.
            string sql = @"select a.* from Register_IntegrityProject a
                                     inner join Register_IntegrityActivity b on b.ID=a.IntegrityID
                                     inner join Register_WebResourceActivity c on c.ID=b.WebResourceActivityID
                                     where 1=1 " + contion;
            DataTable dt = new DataTable();
            DataSource.Query(sql.ToString(), null, dt);
            return dt;
        }
        /// <summary>
        /// 按条件获取诚信活动列表
        /// </summary>
        /// <param name="contion"></param>
        /// <returns></returns>
        public DataTable GetIntegrityList(string contion)
        {
            // Puts the WEB_Resource Title before the integrity columns. A row is dropped if any
            // link in the chain is missing, and contion may filter on a, b or c.
            string sql = @"select c.Title,a.* from Register_IntegrityActivity a
                                      inner join Register_WebResourceActivity b on b.ID=a.WebResourceActivityID
                                      inner join WEB_Resource c on c.id=b.ResourceID
                                      where 1=1 " + contion;
            DataTable dt = new DataTable();
            DataSource.Query(sql.ToString(), null, dt);
            return dt;

        }
        /// <summary>
        /// 按条件获取诚信活动列表
        /// </summary>
        /// <param name="contion"></param>
        /// <returns></returns>
        public DataTable GetIntegrityNewList(string contion)
        {
            // Returns at most one row: the match with the highest WEB_Resource id. The order by is
            // added after contion, so contion must not carry its own order by.
            string sql = @"select top 1 c.Title,a.* from Register_IntegrityActivity a
                                      inner join Register_WebResourceActivity b on b.ID=a.WebResourceActivityID
                                      inner join WEB_Resource c on c.id=b.ResourceID
                                      where 1=1 " + contion + " order by c.id desc";
            DataTable dt = new DataTable();
            DataSource.Query(sql.ToString(), null, dt);
            return dt;
        }
        /// <summary>
        /// ids are web-resource activity IDs, not integrity IDs. Children are deleted first
        /// (honors, then projects) while their subqueries can still find the parent rows. Then the
        /// integrity rows go, and last the web-resource activity rows.
        /// </summary>
        public override ReturnCode Delete(string ids)
        {
            ids = SafeIds(ids);
            ReturnCode code = new ReturnCode();
            code = DataSource.Execute(
                @"Delete from Register_IntegrityHonor where IntegrityID in (select ID from " + TableName + " where WebResourceActivityID in(" + ids + "));" +
                  @"Delete from Register_IntegrityProject where IntegrityID in (select ID from " + TableName + " where WebResourceActivityID in(" + ids + "));" +
                  @"Delete from " + TableName + " where WebResourceActivityID in(" + ids + ");"
                + @"Delete from Register_WebResourceActivity where id in(" + ids + ")", null);
            return code;
        }
        #region 良好守信项目
        /// <summary>
        /// ids are honor row IDs, filtered by SafeIds.
        /// </summary>
        public ReturnCode DelHonor(string ids)
        {
            ids = SafeIds(ids);
            ReturnCode code = new ReturnCode();
            code = DataSource.Execute(
                @" Delete from Register_IntegrityHonor where id in(" + ids + ")"
                 , null);
            return code;
        }
        /// <summary>
        /// ids are project row IDs, filtered by SafeIds.
        /// </summary>
        public ReturnCode DelProject(string ids)
        {
            ids = SafeIds(ids);
            ReturnCode code = new ReturnCode();
            code = DataSource.Execute(
                @" Delete from Register_IntegrityProject where id in(" + ids + ")"
                 , null);
            return code;
        }
        /// <summary>
        /// Inserts or updates a row of tableName from every Hashtable entry except "id" (any case),
        /// each value sent as trimmed text. Keys are used as column and parameter names as they
        /// stand, so they must be valid column names. This overload discards the identity selected
        /// after an insert.
        /// </summary>
        public ReturnCode SaveHonorAndProject(Hashtable ht, string tableName)
        {
            object oID = ht["id"];
            // Only a missing, null or empty "id" counts as new. An "id" of "0" therefore leads to
            // an update of ID 0.
            bool isNew = !(oID != null && !string.IsNullOrEmpty(oID.ToString()));
            ParameterList parameter = new ParameterList();

            StringBuilder updateSql = new StringBuilder();
            StringBuilder parms = new StringBuilder();
            DataSet tTable;
            ReturnCode ret;
            if (isNew)
            {
                updateSql.Append("insert into " + tableName + "(");
                foreach (object key in ht.Keys)
                {
                    string col = key.ToString();
                    if (col.ToLower() == "id") continue;
                    updateSql.Append(key + ",");
                    parms.Append("@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                // Remove drops the trailing comma from both lists. Columns and parameters are
                // appended in the same loop, so they line up whatever order the Hashtable yields;
                // keys Name and Degree give "insert into T(Name,Degree) values(@Name,@Degree)".
                updateSql.Remove(updateSql.Length - 1, 1).Append(") values(").Append(parms.Remove(parms.Length - 1, 1)).Append(")");
                updateSql.Append(";select SCOPE_IDENTITY();");
            }
            else
            {
                updateSql.Append(@"update " + tableName + " set ");
                foreach (object key in ht.Keys)
                {
                    string col = key.ToString();
                    if (col.ToLower() == "id") continue;
                    updateSql.Append(key + "=@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                // @ID is added after the loop, which skipped the "id" key, so that name is bound
                // only once.
                updateSql.Remove(updateSql.Length - 1, 1).Append(" where ID= @ID");
                parameter.addParameter("@ID", oID.ToString());
            }
            tTable = new DataSet();
            ret = DataSource.Query(updateSql.ToString(), parameter, tTable);
            return ret;
        }
        /// <summary>
        /// Builds the same SQL as the other overload, but the test for a new row is numeric:
        /// CNullToInt64 of ht["id"] at or below zero means insert. After an insert, the generated
        /// identity is written back to id.
        /// </summary>
        public ReturnCode SaveHonorAndProject(Hashtable ht, string tableName, ref Int64 id)
        {
            id = PublicFuction.CNullToInt64(ht["id"]);
            bool isNew = id <= 0;
            ParameterList parameter = new ParameterList();

            StringBuilder updateSql = new StringBuilder();
            StringBuilder parms = new StringBuilder();
            DataSet tTable;
            ReturnCode ret;
            if (isNew)
            {
                updateSql.Append("insert into " + tableName + "(");
                foreach (object key in ht.Keys)
                {
                    string col = key.ToString();
                    if (col.ToLower() == "id") continue;
                    updateSql.Append(key + ",");
                    parms.Append("@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                updateSql.Remove(updateSql.Length - 1, 1).Append(") values(").Append(parms.Remove(parms.Length - 1, 1)).Append(")");
                updateSql.Append(";select SCOPE_IDENTITY();");
            }
            else
            {
                updateSql.Append(@"update " + tableName + " set ");
                foreach (object key in ht.Keys)
                {
                    string col = key.ToString();
                    if (col.ToLower() == "id") continue;
                    updateSql.Append(key + "=@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                updateSql.Remove(updateSql.Length - 1, 1).Append(" where ID= @ID");
                parameter.addParameter("@ID", id.ToString());
            }
            tTable = new DataSet();
            ret = DataSource.Query(updateSql.ToString(), parameter, tTable);
            // Only the insert batch selects SCOPE_IDENTITY, so only then is there a result table;
            // its Rows[0][0] is the new key, for example id 0 in and 42 out.
            if (id < 1 && tTable.Tables.Count > 0)
            {
                id = PublicFuction.CNullToInt64(tTable.Tables[0].Rows[0][0]);
            }
            return ret;
        }
        #endregion

        #region 趋势分析-从会员信息带出数据
        /// <summary>
        /// 获取会员组织机构信息
        /// </summary>
        /// <param name="memberID"></param>
        /// <returns></returns>
        public DataTable GetMemberHistory(long memberID)
        {
            // memberID is a long, so the concatenated text holds only digits and an optional minus
            // sign.
            string sql = @"select * from Register_CompanyMember where MemberID=" + memberID;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 带出会员的相关数据
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="IntegrityID"></param>
        /// <returns></returns>
        public ReturnCode SetMemberHistory(long memberID,long IntegrityID)
        {
            // {0} is the member ID matched against CompanyMemberID, and {1} is the integrity ID
            // stamped on each copied row. The batch copies every honor and project row of that
            // member, and nothing checks for rows already copied, so repeating the call for the
            // same pair inserts them again.
            string sql = string.Format(@"insert into Register_IntegrityHonor(IntegrityID,respectname,degree,department,ontime)
                                                     select {1},RespectName,Degree,DepartName,OnTime from Register_CompanyHonorRalvario a 
                                                     where a.CompanyMemberID={0} ;
                                                    insert into Register_IntegrityProject(IntegrityID,ProjectName,ProjectType,Area,Region,Address,Telphone,Manager,Respect,Degree)
                                                    select {1},ProjectName,ProjectType,Area,Region,Address,Telphone,Manager,Respect,Degree
                                                    from Register_CompanyProjectRalvario a
                                                    where a.CompanyMemberID={0} ; ", memberID, IntegrityID);

            DataTable dt = new DataTable();
            // The batch only inserts, so dt stays empty and only the ReturnCode carries the
            // outcome.
            ReturnCode code = DataSource.Query(sql.ToString(), null, dt);
            return code;
        }
        #endregion

        /// <summary>
        /// Splits on commas, trims each part and keeps only the parts that parse as long, written
        /// back in canonical form. For example, " 07, a,-2," becomes "7,-2", and null or empty
        /// input gives an empty string.
        /// </summary>
        private static string SafeIds(string ids)
        {
            List<string> list = new List<string>();
            foreach (string part in (ids ?? "").Split(','))
            {
                long value;
                if (long.TryParse(part.Trim(), out value)) list.Add(value.ToString());
            }
            return string.Join(",", list.ToArray());
        }
    }
}
