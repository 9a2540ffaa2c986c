/*
 * Base for activity detail tables: a subclass passes its table name and supplies Delete. Save
 * builds parameterised SQL from the Hashtable, using each key as a column name and sending its
 * value as a parameter. When id is 0, one T-SQL transaction inserts a Register_WebResourceActivity
 * row and then the detail row linked to it, and the new detail ID comes back through ref id. For
 * any other id it updates the detail row with that ID.
 */
using System;
using System.Collections;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using System.Data;

namespace RegisterManager.Activity
{
    /// <summary>
    /// 活动申报的基类：TableName 为活动明细表
    /// </summary>
    public abstract class ActivityBase
    {
        protected ActivityBase(string tableName)
        {
            TableName = tableName;
        }

        protected string TableName { get; private set; }

        public abstract ReturnCode Delete(string ids);

        /// <summary>
        /// 保存：id 为 0 时新增申报记录及明细（id 返回新明细ID），否则按 ID 更新明细
        /// </summary>
        public virtual ReturnCode Save(Hashtable ht, ref long id, long updateUserId)
        {
            ParameterList parameter = new ParameterList();
            StringBuilder updateSql = new StringBuilder();
            StringBuilder parms = new StringBuilder();
            if (id == 0)
            {
                //新增时先建申报记录，再建明细
                updateSql.Append(@"begin try
                                       begin tran
                                           insert into Register_WebResourceActivity(ResourceID,MemberID,[status]) values(@ResourceID,@MemberID,1);
                                           declare @ResourceActivityID bigint;
                                           set @ResourceActivityID = SCOPE_IDENTITY();
                                           insert into " + TableName + "(");
                parameter.addParameter("@ResourceID", PublicFuction.CNullToStr(ht["ResourceID"]));
                parameter.addParameter("@MemberID", updateUserId.ToString());
                foreach (object key in ht.Keys)
                {
                    string column = key.ToString().ToLower();
                    // The comparison is lowercased, so keys "ID" or "ResourceId" are also skipped:
                    // ResourceID goes into the parent row, and the link column is appended after
                    // the loop.
                    if (column == "id" || column == "resourceid") continue;
                    updateSql.Append(key + ",");
                    parms.Append("@" + key + ",");
                    // A null value is sent as an empty string; every value is trimmed text.
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                // Each key leaves a trailing comma, so the final column closes both lists; e.g.
                // keys Title and Days give "insert into T(Title,Days,WebResourceActivityID)
                // values(@Title,@Days,@ResourceActivityID)".
                updateSql.Append("WebResourceActivityID) values(").Append(parms).Append("@ResourceActivityID)");
                // SCOPE_IDENTITY here is the detail row's identity and becomes the first result
                // table; on an error the catch rolls back both inserts and RAISERROR at severity
                // 16 passes the message on to the caller.
                updateSql.Append(@";select SCOPE_IDENTITY();commit tran ;end try begin catch
                   rollback tran
                    declare @mess nvarchar(200)
                   set @mess = error_message();
                   RAISERROR (@mess, 16, 1);
                     end catch");
            }
            else
            {
                updateSql.Append("update " + TableName + " set ");
                foreach (object key in ht.Keys)
                {
                    if (key.ToString().ToLower() == "id") continue;
                    updateSql.Append(key + "=@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                updateSql.Remove(updateSql.Length - 1, 1).Append(" where ID= @ID");
                parameter.addParameter("@ID", id.ToString());
            }
            DataSet tTable = new DataSet();
            ReturnCode ret = DataSource.Query(updateSql.ToString(), parameter, tTable);
            // The new ID is read only on insert and only if a row came back, so a failed insert
            // leaves id at 0.
            if (id == 0 && tTable.Tables.Count > 0 && tTable.Tables[0].Rows.Count > 0)
            {
                id = PublicFuction.CNullToInt64(tTable.Tables[0].Rows[0][0]);
            }
            return ret;
        }
    }
}
