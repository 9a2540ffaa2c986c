/*
 * Maintains theme activities: each one is a row in the caller-named table linked to a
 * Register_WebResourceActivity row, with child rows in Register_ThemeActivityItem keyed by
 * ThemeActivityID. Save sends the parent fields as typed parameters and all items as one XML
 * string to the stored procedure Register_ThemeActivitySave, then reads the resulting ID back.
 * SaveTheme and SaveItem instead build insert or update SQL from the Hashtable keys. SaveTheme
 * creates the web-resource activity row and the theme row inside one transaction. Delete removes
 * items, then theme rows, then web-resource activity rows for a list of web-resource activity IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using COSystemLib.Base;
using System.Data;
using COSystemLib;

namespace RegisterManager.Activity
{
    /// <summary>
    /// The table name is given by the caller and used as TableName for the theme rows in Delete and
    /// SaveTheme.
    /// </summary>
    public class ThemeActivity : ActivityBase
    {
        public ThemeActivity(string tableName)
            : base(tableName)
        {

        }
        /// <summary>
        /// 按ID获取专题活动项目条目
        /// </summary>
        /// <param name="activityId"></param>
        /// <returns></returns>
        public DataTable GetActivityItem(string activityId)
        {
            // Returns null rather than an empty table when the query produces no result table, so
            // callers must check for null.
            string queryStr = @"select * from Register_ThemeActivityItem where ThemeActivityID=@ID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", PublicFuction.CNullToStr(activityId));
            DataSet ds = new DataSet();
            DataTable dt = null;

            DataSource.Query(queryStr, parameter, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// ids are web-resource activity IDs, filtered by SafeIds. Items are deleted first because
        /// their subquery finds parents through TableName. Then the theme rows go, and last the
        /// web-resource activity rows.
        /// </summary>
        public override ReturnCode Delete(string ids)
        {
            ids = SafeIds(ids);
            ReturnCode code = new ReturnCode();
            code = DataSource.Execute(
                @"Delete from Register_ThemeActivityItem where ThemeActivityID in (select ID from " + TableName + " where WebResourceActivityID in(" + ids + "));" +
                  @"Delete from " + TableName + " where WebResourceActivityID in(" + ids + ");"
                + @"Delete from Register_WebResourceActivity where id in(" + ids + ")", null);
            return code;
        }

        public override ReturnCode Save(Hashtable ht, ref long id, long updateUserId)
        {
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", SqlDbType.BigInt, 64, id);
            parameter.addParameter("@CompanyName", SqlDbType.NVarChar, 50, PublicFuction.CNullToStr(ht["CompanyName"]));
            parameter.addParameter("@ConstructionQuality", SqlDbType.NVarChar, 20, PublicFuction.CNullToStr(ht["ConstructionQuality"]));
            parameter.addParameter("@CompanyAddress", SqlDbType.NVarChar, 100, PublicFuction.CNullToStr(ht["CompanyAddress"]));
            parameter.addParameter("@PostCode", SqlDbType.NVarChar, 10, PublicFuction.CNullToStr(ht["PostCode"]));
            parameter.addParameter("@Contact", SqlDbType.NVarChar, 20, PublicFuction.CNullToStr(ht["Contact"]));
            parameter.addParameter("@Tel", SqlDbType.NVarChar, 20, PublicFuction.CNullToStr(ht["Tel"]));
            parameter.addParameter("@Mobile", SqlDbType.NVarChar, 30, PublicFuction.CNullToStr(ht["Mobile"]));
            parameter.addParameter("@ResourceID", SqlDbType.BigInt, 64, PublicFuction.CNullToInt64(PublicFuction.CNullToStr(ht["ResourceID"])));
            parameter.addParameter("@CreateUserID", SqlDbType.BigInt, 64, PublicFuction.CNullToInt64(updateUserId));
            // Item fields arrive as parallel comma-separated lists, one position per item. For
            // example, ItemID "5," with City "A,B" describes two items, the second with an empty
            // ID. Each list is indexed by ItemID position, so every list needs at least as many
            // parts as ItemIDs.
            string[] ItemIDs = PublicFuction.CNullToStr(ht["ItemID"]).Split(',');
            string[] Citys = PublicFuction.CNullToStr(ht["City"]).Split(',');
            string[] AreaNames = PublicFuction.CNullToStr(ht["AreaName"]).Split(',');
            string[] Contents = PublicFuction.CNullToStr(ht["Content"]).Split(',');
            string[] ContentDates = PublicFuction.CNullToStr(ht["ContentDate"]).Split(',');
            string[] OtherUnits = PublicFuction.CNullToStr(ht["OtherUnit"]).Split(',');
            string[] ItemTypes = PublicFuction.CNullToStr(ht["ItemType"]).Split(',');
            string[] Contacters = PublicFuction.CNullToStr(ht["Contacter"]).Split(',');
            string[] Telephones = PublicFuction.CNullToStr(ht["Telephone"]).Split(',');
            // The XML is one root element holding a self-closing item element per position. Each
            // value goes through SecurityElement.Escape, so quotes, ampersands and angle brackets
            // stay inside their attribute.
            StringBuilder ItemStr = new StringBuilder(@"<?xml version=""1.0""  encoding=""utf-16"" ?><root>");
            if (ItemIDs != null)
            {
                // Even an empty ItemID field produces one item, because splitting an empty string
                // returns a single empty part.
                for (int i = 0; i < ItemIDs.Length; i++)
                {
                    ItemStr.Append("<item");
                    ItemStr.AppendFormat(@" ID=""{0}"" ", SecurityElement.Escape(ItemIDs[i]));
                    ItemStr.AppendFormat(@" City=""{0}"" ", SecurityElement.Escape(Citys[i]));
                    ItemStr.AppendFormat(@" AreaName=""{0}"" ", SecurityElement.Escape(AreaNames[i]));
                    ItemStr.AppendFormat(@" Content=""{0}"" ", SecurityElement.Escape(Contents[i]));
                    ItemStr.AppendFormat(@" ContentDate=""{0}""", SecurityElement.Escape(ContentDates[i]));
                    ItemStr.AppendFormat(@" OtherUnit=""{0}"" ", SecurityElement.Escape(OtherUnits[i]));
                    ItemStr.AppendFormat(@" ItemType=""{0}"" ", SecurityElement.Escape(ItemTypes[i]));
                    ItemStr.AppendFormat(@" Contacter=""{0}"" ", SecurityElement.Escape(Contacters[i]));
                    ItemStr.AppendFormat(@" Telephone=""{0}"" />", SecurityElement.Escape(Telephones[i]));
                }
            }
            ItemStr.Append("</root>");
            // Size -1 follows the ADO.NET convention for nvarchar(max), so the XML has no length
            // cap.
            parameter.addParameter("@ItemStr", SqlDbType.NVarChar, -1, ItemStr.ToString());
            DataTable dt = new DataTable();
            ReturnCode code = DataSource.RunProc("Register_ThemeActivitySave", parameter, dt);
            // id is overwritten only when the procedure returns a row; otherwise the caller's
            // value is kept.
            if (dt.Rows.Count > 0)
                id = PublicFuction.CNullToInt64(dt.Rows[0][0]);

            return code;
        }

        #region 
        /// <summary>
        /// Keys id, resourceid, entname and entorgcode (any case) are left out of the theme
        /// columns; the last three feed the web-resource activity row instead. A long's text is
        /// never empty, so isNew is true exactly when id is 0, and a negative id takes the update
        /// path.
        /// </summary>
        public ReturnCode SaveTheme(Hashtable ht, ref Int64 id, long memberID)
        {
            bool isNew = string.IsNullOrEmpty(id.ToString()) || id.ToString() == "0";
            ParameterList parameter = new ParameterList();

            StringBuilder updateSql = new StringBuilder();
            StringBuilder parms = new StringBuilder();
            var columnNum = ht.Count;
            DataSet tTable;
            ReturnCode ret;
            if (isNew)
            {
                // The new-row batch runs in a try block and a transaction. A memberID at or below
                // zero is replaced by the ID of the Register_Member row whose RegisterID equals
                // the fixed literal. The web-resource activity row is inserted with status 2, and
                // its identity is kept in @ResourceActivityID for the theme row.
                updateSql.Append(@"begin try
                                       begin tran    
                                           declare @ResourceActivityID bigint,@MemberID bigint;
                                           select @MemberID= "+memberID+@" 
                                           if(@MemberID<=0)
                                           begin
                                               select @MemberID=ID from Register_Member where RegisterID='上物协临时帐号'
                                           end
                                           insert into Register_WebResourceActivity(ResourceID,MemberID,[status],EntName,EntOrgCode) values(@ResourceID,@MemberID,2,@EntName,@EntOrgCode);
                                           set @ResourceActivityID = SCOPE_IDENTITY();");
                // These three values are written to the web-resource activity row, not to the
                // theme table.
                parameter.addParameter("@ResourceID", PublicFuction.CNullToStr(ht["resourceId"]));
                parameter.addParameter("@EntName", PublicFuction.CNullToStr(ht["EntName"]));
                parameter.addParameter("@EntOrgCode", PublicFuction.CNullToStr(ht["EntOrgCode"]));
                updateSql.Append("insert into " + TableName + "(");
                var column = "";
                foreach (object key in ht.Keys)
                {
                    column = key.ToString().ToLower();
                    if (column == "id" || column == "resourceid" || column == "entname" || column == "entorgcode") continue;
                    updateSql.Append(key + ",");
                    parms.Append("@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                // No comma is removed here, because WebResourceActivityID closes both lists after
                // each key's trailing comma. For example, a single key Title gives "insert into
                // T(Title,WebResourceActivityID) values(@Title,@ResourceActivityID)".
                updateSql.Append("WebResourceActivityID");
                parms.Append("@ResourceActivityID");
                updateSql.Append(") values(").Append(parms).Append(")");
                // The SCOPE_IDENTITY select returns the theme row's ID as the first result table.
                // On any error, the catch rolls back both inserts and re-raises the message at
                // severity 16, so the error reaches the caller's query.
                updateSql.Append(@";select SCOPE_IDENTITY();commit tran ;end try begin catch
                   rollback tran
                    declare @mess nvarchar(200)
                   set @mess = error_message();
                   RAISERROR (@mess, 16, 1);
                     end catch");
            }
            else
            {
                string column = "";
                // The update first rewrites EntName and EntOrgCode on the web-resource activity
                // row found through the theme row's WebResourceActivityID. Then it updates the
                // theme row's own columns, and both statements share @ID.
                updateSql.Append(@"update Register_WebResourceActivity set EntName=@EntName,EntOrgCode=@EntOrgCode ");
                parameter.addParameter("@EntName", PublicFuction.CNullToStr(ht["EntName"]));
                parameter.addParameter("@EntOrgCode", PublicFuction.CNullToStr(ht["EntOrgCode"]));
                updateSql.Append(@" where ID in (select WebResourceActivityID from " + TableName + " where  ID= @ID ) ;");
                updateSql.Append(@"update " + TableName + " set ");
                foreach (object key in ht.Keys)
                {
                    column = key.ToString().ToLower();
                    if (column == "id" || column == "resourceid" || column == "entname" || column == "entorgcode") continue;
                    updateSql.Append(key + "=@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                // Drops the trailing comma left by the loop before the where clause.
                updateSql.Remove(updateSql.Length - 1, 1).Append(" where ID= @ID ; ");
                parameter.addParameter("@ID", id.ToString());
            }

            tTable = new DataSet();
            ret = DataSource.Query(updateSql.ToString(), parameter, tTable);
            // After an insert, the first result table holds the new theme ID. An update returns no
            // rows, so id is left unchanged.
            if (id == 0 || isNew)
            {
                if (tTable != null && tTable.Tables != null && tTable.Tables.Count > 0 && tTable.Tables[0].Rows != null && tTable.Tables[0].Rows.Count > 0)
                {
                    id = PublicFuction.CNullToInt64(tTable.Tables[0].Rows[0][0]);
                }
            }
            return ret;
        }
        /// <summary>
        /// Inserts or updates a Register_ThemeActivityItem row. Every key except "itemid" (any
        /// case) becomes a column with trimmed text, and an id of 0 means insert.
        /// </summary>
        public ReturnCode SaveItem(Hashtable ht, ref Int64 id)
        {
            bool isNew = string.IsNullOrEmpty(id.ToString()) || id.ToString() == "0";
            ParameterList parameter = new ParameterList();

            StringBuilder updateSql = new StringBuilder();
            StringBuilder columns = new StringBuilder();
            StringBuilder parms = new StringBuilder();
            DataSet tTable;
            ReturnCode ret;
            if (isNew)
            {
                updateSql.Append("insert into Register_ThemeActivityItem(");
                var column = "";
                foreach (object key in ht.Keys)
                {
                    column = key.ToString().ToLower();
                    if (column == "itemid") continue;
                    updateSql.Append(key + ",");
                    parms.Append("@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                // Trims the trailing comma from both lists, then appends the identity select used
                // to return the new item ID.
                updateSql.Remove(updateSql.Length - 1, 1).Append(") values(").Append(parms.Remove(parms.Length - 1, 1)).Append(")");
                updateSql.Append(";select SCOPE_IDENTITY();");
            }
            else
            {
                string column = "";
                updateSql.Append(@"update Register_ThemeActivityItem set ");
                foreach (object key in ht.Keys)
                {
                    column = key.ToString().ToLower();
                    if (column == "itemid") continue;
                    updateSql.Append(key + "=@" + key + ",");
                    parameter.addParameter("@" + key, PublicFuction.CNullToStr(ht[key]).Trim());
                }
                // The row to update is picked by the id argument, not by any Hashtable value.
                updateSql.Remove(updateSql.Length - 1, 1).Append(" where ID= @ID");
                parameter.addParameter("@ID", id.ToString());
            }
            tTable = new DataSet();
            ret = DataSource.Query(updateSql.ToString(), parameter, tTable);
            // Only an insert yields a result row; its first cell becomes the new item ID.
            if (id == 0 || isNew)
            {
                if (tTable != null && tTable.Tables != null && tTable.Tables.Count > 0 && tTable.Tables[0].Rows != null && tTable.Tables[0].Rows.Count > 0)
                {
                    id = PublicFuction.CNullToInt64(tTable.Tables[0].Rows[0][0]);
                }
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Keeps only the comma-separated parts that parse as long once trimmed. For example, "4, x
        /// ,9" becomes "4,9", and null input gives an empty string.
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
