// Stand-in for the maker's framework COSystemLib (namespace COSystemLib.Ado):
// system parameters and the operation log, only the members the project calls.
using System;
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    public class SystemParamValue
    {
        /// <summary>The values of one system parameter type (table System_ParamValue).</summary>
        public DataTable queryParam(int paramTypeID)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@ParamTypeID", paramTypeID.ToString());
            DataTable dt = new DataTable();
            DataSource.Query("select * from System_ParamValue where ParamTypeID=@ParamTypeID order by ParamValueID", pl, dt);
            return dt;
        }
    }

    public class SystemOperationLog
    {
        /// <summary>Writes one line to the operation log (table System_OperationLog), with the user in session.</summary>
        public ReturnCode add(string content)
        {
            object user = System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null
                ? System.Web.HttpContext.Current.Session["UserID"] : null;
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", user == null ? "" : user.ToString());
            pl.addParameter("@Content", content);
            return DataSource.Execute("insert into System_OperationLog(UserID,Content,CreateDate) values(@UserID,@Content,getdate())", pl);
        }
    }
}
