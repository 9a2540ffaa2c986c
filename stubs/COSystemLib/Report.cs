// Stand-in for the maker's report designer ReportManagerLib: report definitions are rows of the
// stand-in's own table Report_Definition (ID, MenuID, ReportName, Template); a template names the
// columns of the data as {ColumnName}.
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Base;

namespace ReportManagerLib
{
    public class Report
    {
        /// <summary>The report definitions that the condition (a WHERE clause) selects.</summary>
        public DataTable findDefinitionByCondition(string condition)
        {
            DataTable dt = new DataTable();
            DataSource.Query("select * from Report_Definition " + condition, null, dt);
            return dt;
        }

        /// <summary>The definition's template filled from the first row of the data.</summary>
        public string ReportView(string id, DataTable data)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", id);
            DataTable dt = new DataTable();
            DataSource.Query("select Template from Report_Definition where ID=@ID", pl, dt);
            if (dt.Rows.Count == 0)
                return "";
            string html = PublicFuction.CNullToStr(dt.Rows[0][0]);
            if (data != null && data.Rows.Count > 0)
                foreach (DataColumn column in data.Columns)
                    html = html.Replace("{" + column.ColumnName + "}", PublicFuction.CNullToStr(data.Rows[0][column]));
            return html;
        }
    }
}
