/*
 * Loads visible rows of Web_Menu; query appends any caller condition right after "where IsShow =
 * 1", so it must begin with AND, and querySonMenuId builds such a clause for one parent menu.
 */
using System.Data;
using System.Data.SqlClient;
using System;
using COSystemLib.Base;
using System.Security.Cryptography;
using System.Security;
namespace RegisterManager
{
    public class WebMenu
    {
        /// <summary>
        /// 读取菜单
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        public DataTable query(string Condition)
        {
            string sql = "select b.MenuID, b.MenuName, b.FatherMenuID, b.URL, b.Layer,B.ContainUrl, b.IsLeaf,b.OrderID,b.IconIndex "
                + "from Web_Menu b  where IsShow = 1 \n \n";

            if (Condition != null && !Condition.Equals(""))
            {
                sql += Condition;

            }
            
              // MenuID is cast to bigint so ties on OrderID sort numerically, e.g. 2 before 10.
              sql += " Order by b.OrderID, cast(b.MenuID as bigint) asc ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }


        /// <summary>
        /// 按父菜单ID读取子菜单
        /// </summary>
        /// <returns></returns>
        public DataTable querySonMenuId(string fatherMenuId)
        {
            DataTable dt = new DataTable();





            string sql = "";


            if (!string.IsNullOrEmpty(fatherMenuId))
            {
                // Single quotes are doubled so the id stays inside the string literal; a null or
                // empty id adds no filter and returns every visible menu.
                sql += " AND  b.[FatherMenuID] = '" + fatherMenuId.Replace("'", "''") + "'";
            }


            return query(sql);





        }
    }
}
