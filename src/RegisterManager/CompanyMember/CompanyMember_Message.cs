/*
 * Stores and lists member authorization messages in Register_CompanyMember_Message. Reads by ID
 * and deletes use a bound @ID parameter. GetByQuery sends a ROW_NUMBER page query and a count
 * query in one batch. SaveMessage turns a Hashtable into an insert or an update, depending on
 * whether ID is present.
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
    /// 会员授权书
    /// 
    /// </summary>
    public class CompanyMember_Message
    {
        /// <summary>
        /// 根据主键获取一条记录
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetMessageById(string ID)
        {
            string sql = "select * from Register_CompanyMember_Message where ID = @ID";
            ParameterList ps = new ParameterList();
            ps.addParameter("@ID", SqlDbType.BigInt, 8, ID);
            DataSet ds = new DataSet();
            DataSource.Query(sql, ps, ds);
            // Returns the first table, or null when the query produced no table at all.
            if (ds.Tables != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            else
                return null;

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
            System.Text.StringBuilder reStr = new System.Text.StringBuilder();
            // With no order given, rows are sorted newest first by PublishDate. The order text
            // fills {1} inside the OVER clause.
            if (string.IsNullOrEmpty(orderby)) { orderby = "PublishDate desc"; }
            //需要过滤数据
            reStr.AppendFormat(@"select * from (select row_number() over(order by  {1}) rowIndex, A.ID,A.Title,A.PowerType,A.PublishDate,A.StartDate from Register_CompanyMember_Message A 
           {0}) list", (string.IsNullOrEmpty(condition) ? "" : "where 1 = 1 " + condition), orderby);

            // Row numbers start at 1 and currentPage is zero-based. For example, pageSize 20 with
            // currentPage 2 selects rows 41 to 60.
            reStr.AppendFormat(" where list.rowIndex between " + (pageSize * currentPage + 1) + " and  " + (pageSize * (currentPage + 1)));
            #region 返回总数sql
            // The count uses the same condition so totalCount matches the filter. "where 1 = 1" is
            // added only for a non-empty condition, which therefore starts with " and " and uses
            // alias A.
            reStr.AppendFormat(" ;select count(A.ID) from Register_CompanyMember_Message A  {0} ", (string.IsNullOrEmpty(condition) ? "" : "where 1 = 1 " + condition));
            #endregion
            DataSet reSet = new DataSet();
            COSystemLib.Base.ReturnCode r = DataSource.Query(reStr.ToString(), reSet);
            // The total comes from the second statement's result set, and the page rows from the
            // first.
            totalCount = PublicFuction.CNullToInt(reSet.Tables[1].Rows[0][0]);
            return reSet.Tables[0];
        }

        /// <summary>
        /// 插入会员信息
        /// </summary>
        /// <param name="ht">会员所有信息，使用Hashtable传递</param>
        /// <returns>已完成操作成功/失败 代码（正数：成功；负数：错误代码；0：未知）</returns>
        public COSystemLib.Base.ReturnCode SaveMessage(System.Collections.Hashtable ht)
        {
            Object obj = ht["ID"];
            // A missing or empty "ID" key means insert; otherwise the row with that ID is updated.
            bool isInsert = (obj == null || string.IsNullOrEmpty(obj.ToString()));

            ParameterList ps = new ParameterList();
            System.Text.StringBuilder fieldList = new System.Text.StringBuilder();
            System.Text.StringBuilder valueList = new System.Text.StringBuilder();
            if (isInsert)//添加
            {
                fieldList.Append("insert into Register_CompanyMember_Message(");
                // Every key except ID is used verbatim as a column and parameter name, with
                // trimmed string values, so keys must match table columns.
                foreach (Object o in ht.Keys)
                {
                    if (o.ToString() == "ID") { continue; }//主键不能插入

                    fieldList.Append(o + ",");
                    valueList.Append("@" + o + ",");
                    ps.addParameter("@" + o, PublicFuction.CNullToStr(ht[o]).Trim());
                }
                // Trailing commas are removed from both lists before the statement is closed.
                fieldList.Remove(fieldList.Length - 1, 1).Append(") values(").Append(valueList.Remove(valueList.Length - 1, 1)).Append(")");
            }
            else//编辑
            {
                fieldList.Append("update Register_CompanyMember_Message set ");
                foreach (Object o in ht.Keys)
                {
                    if (o.ToString() == "ID") { continue; }//主键不能更新

                    fieldList.Append(o + "=@" + o + ",");
                    ps.addParameter("@" + o, PublicFuction.CNullToStr(ht[o]).Trim());
                }
                fieldList.Remove(fieldList.Length - 1, 1).Append(" where ID= @ID");
                // @ID is bound last and is used only by the WHERE clause.
                ps.addParameter("@ID", obj.ToString());
            }

            // Runs a single statement and returns only its code, so an insert does not report the
            // new ID.
            COSystemLib.Base.ReturnCode r = DataSource.Execute(fieldList.ToString(), ps);

            return r;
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

            COSystemLib.Base.ReturnCode r = DataSource.Execute("delete from Register_CompanyMember_Message where ID = @ID", ps);
            return r;
        }
    }
}
