/*
 * Stores, removes and lists project records of a company member in
 * Register_CompanyProjectRalvario, using the same scheme as CompanyHonorRalvario. SaveProject
 * converts a Hashtable of column names to values into a single insert or update; column names are
 * bracket-quoted, values become trimmed string parameters numbered from @p0, and a new row's
 * generated ID returns through the ref argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using COSystemLib.Base;
using System.Collections;
using System.Data;

namespace RegisterManagerLib.CompanyMember
{
    public class CompanyProjectRalvario
    {
        public ReturnCode SaveProject(Hashtable ht, ref long id)
        {
            id = PublicFuction.CNullToInt64(ht["ID"]);
            bool success = true;
            // ht["ID"] above zero means the row is updated; otherwise a new row is inserted.
            if (id > 0)
            {
                success = false;
            }
            ParameterList paraList = new ParameterList();
            StringBuilder sbInsert = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();
            int paraIndex = 0;
            if (success)
            {
                sbInsert.Append("insert into Register_CompanyProjectRalvario(");
                foreach (var pk in ht.Keys)
                {
                    // The id key, in any casing, stays out of the column list; insert takes the
                    // identity from SCOPE_IDENTITY and update matches it in the where clause.
                    if (pk.ToString().ToLower() == "id")
                    {
                        continue;
                    }
                    string paraName = "@p" + paraIndex++;
                    sbInsert.Append(QuoteName(pk.ToString()) + ",");
                    sbValues.Append(paraName + ",");
                    paraList.addParameter(paraName, PublicFuction.CNullToStr(ht[pk]).Trim());
                }
                // Trailing commas are trimmed from the column and value lists; keys Name and Year
                // would give ([Name],[Year]) values(@p0,@p1).
                sbInsert.Remove(sbInsert.Length - 1, 1).Append(") values(").Append(sbValues.Remove(sbValues.Length - 1, 1)).Append(")");
                sbInsert.Append(";select SCOPE_IDENTITY();");
            }
            else
            {
                sbInsert.Append("update Register_CompanyProjectRalvario set ");
                foreach (var pk in ht.Keys)
                {
                    if (pk.ToString().ToLower() == "id")
                    {
                        continue;
                    }
                    string paraName = "@p" + paraIndex++;
                    sbInsert.Append(QuoteName(pk.ToString()) + "=" + paraName + ",");
                    paraList.addParameter(paraName, PublicFuction.CNullToStr(ht[pk]).Trim());
                }
                sbInsert.Remove(sbInsert.Length - 1, 1).Append(" where ID= @ID");

                // @ID is added after the column parameters and bound as the id's string form, e.g.
                // "12".
                paraList.addParameter("@ID", id.ToString());

            }

            var ds = new DataSet();
            ReturnCode rc = COSystemLib.DataSource.Query(sbInsert.ToString(), paraList, ds);

            // id < 1 marks the insert path, whose SCOPE_IDENTITY result table supplies the new id.
            if (id < 1 && ds.Tables.Count > 0)
            {
                id = PublicFuction.CNullToInt64(ds.Tables[0].Rows[0][0]);
            }

            return rc;
        }
        public ReturnCode DelProject(long id)
        {
            ReturnCode rc = new ReturnCode();
            string sql = @"Delete from Register_CompanyProjectRalvario where ID in(" + id + ")";
            rc = COSystemLib.DataSource.Execute(sql, null);

            return rc;
        }
        public DataTable GetProject(long id)
        {
            // The argument is matched against CompanyMemberID, so the result holds all projects of
            // one member, not one project.
            string sql = "select * from Register_CompanyProjectRalvario where CompanyMemberID= " + id;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        private static string QuoteName(string name)
        {
            // Doubling ] keeps a name such as x]y inside one bracketed identifier: [x]]y].
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
