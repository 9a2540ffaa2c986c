/*
 * Reads and writes developer-company registrations through the shared DataSource helper. A
 * registration is a Register_WebResourceActivity row with company rows in
 * Register_CompanyDeveloperInfo linked by WebResourceActivityID, and project rows in
 * Register_CompanyProject point at a company row through developId. Save either inserts the
 * activity and company rows in one transaction or updates a company row from posted form fields.
 * SaveProjectItems and DelProject change a single project row and then call UpdateNumArea, which
 * re-reads all projects of that company and rewrites its stored count and area totals.
 * IsColumnName and ToIdList filter caller keys and id lists before they are placed into SQL text,
 * and the remaining methods are single queries, deletes and stored procedure calls.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Text;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using System.Collections.Generic;

namespace RegisterManager.Activity
{
    //企业开发经营信息
    public class CompanyDeveloperInfo
    {
        #region method

        /// <summary>
        /// One sub-property entry parsed from a project's SonProperty XML, tagged with the owning
        /// project's ID and RewardInfo; UpdateNumArea fills a list of these and always sets num to
        /// 1.
        /// </summary>
        public class SonItem
        {
            public long proId;
            public int proType;
            public int num;
            public decimal area;
            public string RewardInfo;
        }


        /// <summary>
        /// Returns the company rows of one registration together with the activity's MemberID and
        /// status; NewFoundDate is FoundDate converted with style 120 and cut to 10 characters,
        /// giving yyyy-mm-dd text.
        /// </summary>
        public DataTable GetCompanyDeveloperInfo(string ResourceActivityID)
        {
            string sql = "select a.*,b.MemberID,b.[status],CONVERT(varchar(10),a.FoundDate,120) NewFoundDate from Register_CompanyDeveloperInfo a join Register_WebResourceActivity b on a.WebResourceActivityID=b.ID where WebResourceActivityID=@ResourceActivityID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ResourceActivityID", ResourceActivityID);

            DataTable table = new DataTable();
            DataSource.Query(sql, pl, table);

            return table;
        }

        /// <summary>
        /// Condition is appended as it stands after "where 1=1", so it must be empty or start with
        /// a connective such as "and". Because WEB_Resource is left joined, registrations with no
        /// matching resource row are still returned.
        /// </summary>
        public DataTable GetCompanyDevelopInfos(string Condition)
        {
            string sql = @"select B.ID as WID,A.* from Register_CompanyDeveloperInfo A
                                  inner join Register_WebResourceActivity B on B.ID=A.WebResourceActivityID
                                  left join WEB_Resource C on B.ResourceID=C.id  where 1=1 " + Condition;
            DataTable table = new DataTable();
            DataSource.Query(sql, null, table);
            return table;
        }

        /// <summary>
        /// Same columns as GetCompanyDeveloperInfo, but filtered by the caller's Condition text.
        /// With no order by, which row comes back when several rows match is left to the server.
        /// </summary>
        public DataTable GetTopComDeveloperInfo(string Condition)
        {
            string sql = "select top 1 a.*,b.MemberID,b.[status],CONVERT(varchar(10),a.FoundDate,120) NewFoundDate from Register_CompanyDeveloperInfo a inner join Register_WebResourceActivity b on a.WebResourceActivityID=b.ID where 1=1 " + Condition;

            DataTable table = new DataTable();
            DataSource.Query(sql, null, table);

            return table;
        }

        public DataTable GetCompanyDeveloperInfoById(string id)
        {
            string sql = "select *  from Register_CompanyDeveloperInfo where id=@id";
            ParameterList pl = new ParameterList();
            pl.addParameter("@id", id);

            DataTable table = new DataTable();
            DataSource.Query(sql, pl, table);

            return table;
        }

        /// <summary>
        /// Lists company rows with checker names, dates and remarks. A null or empty ids string
        /// returns every row, and the newest company ID comes first.
        /// </summary>
        public DataTable GetAllCompanyDeveloperInfo(string ids)
        {
            // The two left joins to System_Users keep rows whose checker or final checker is not
            // set; the user name columns are then null.
            string sql = @"select  A.*,a5.UserName as CheckerUserName,a6.UserName as EndCheckerUserName,B.CheckerDate,B.EndCheckerDate,B.[Status],B.AuditRemark,B.EndAuditRemark  from Register_CompanyDeveloperInfo A inner join Register_WebResourceActivity B on A.WebResourceActivityID = B.ID 
            left join System_Users a5 on B.CheckerUserID=a5.UserID
            left join System_Users a6 on B.EndCheckerUserID=a6.UserID";

            if (!string.IsNullOrEmpty(ids))
            {
                // ToIdList keeps only the numeric parts, so "3, x,7" becomes "in (3,7)". If no
                // part is numeric the clause becomes "in (NULL)", which matches no rows.
                sql += " where A.WebResourceActivityID in (" + ToIdList(ids) + ")";
            }
            sql += " order by A.ID desc";
            DataTable table = new DataTable();
            DataSource.Query(sql, null, table);

            return table;
        }

        /// <summary>
        /// Returns every project row together with its company name. The same id filter applies as
        /// in GetAllCompanyDeveloperInfo, and a null or empty ids string returns all projects.
        /// </summary>
        public DataTable GetAllCompanyDeveloperProjects(string ids)
        {
            string sql = "select A.CompanyName, B.*  from Register_CompanyDeveloperInfo A inner join Register_CompanyProject B on A.ID = B.developId";

            if (!string.IsNullOrEmpty(ids))
            {
                sql += " where A.WebResourceActivityID in (" + ToIdList(ids) + ")";
            }

            DataTable table = new DataTable();
            DataSource.Query(sql, null, table);

            return table;
        }

        /// <summary>
        /// The id passed in is a WebResourceActivityID. The batch deletes children before parents:
        /// first the projects of that registration's company rows, then the company rows, then the
        /// activity row. The project delete has to run first, because it finds its rows through the
        /// company table.
        /// </summary>
        public ReturnCode del(string id)
        {           
            string sql = "delete from Register_CompanyProject where developId in (select Id from  Register_CompanyDeveloperInfo where WebResourceActivityID = @id" +
              ");"+
                      "delete from Register_CompanyDeveloperInfo where WebResourceActivityID=@id;delete from Register_WebResourceActivity where id in (@id) ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@id", id);

            ReturnCode rc = DataSource.Execute(sql, pl);

            return rc;
        }

        /// <summary>
        /// Writes the given value into IsApplyGood of a single company row, selected by its own ID
        /// and not by activity ID.
        /// </summary>
        public ReturnCode SetApplygood(string value, string id)
        {
            string sql = "update Register_CompanyDeveloperInfo set IsApplyGood=@value where ID =@id";
            ParameterList pl = new ParameterList();
            pl.addParameter("@value", value);
            pl.addParameter("@id", id);

            ReturnCode rc = DataSource.Execute(sql, pl);

            return rc;
        }

        /// <summary>
        /// Passes the three strings as int parameters to Register_CompanyProject_Copy and returns
        /// only the ReturnCode's Code; the result table it fills is discarded.
        /// </summary>
        public int CopyProject(string uid, string id, string ctype)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@MemberID", System.Data.SqlDbType.Int, 4, uid);
            pl.addParameter("@developId", System.Data.SqlDbType.Int, 4, id);
            pl.addParameter("@type", System.Data.SqlDbType.Int, 4, ctype);
            DataTable dt = new DataTable();
            ReturnCode obj = DataSource.RunProc("Register_CompanyProject_Copy", pl, dt);
            return obj.Code;
        }

        /// <summary>
        /// Returns the first result table of Register_CompanyProject_Diff. The procedure's
        /// ReturnCode is not examined.
        /// </summary>
        public DataTable GetOldProject(string activityid, string id)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@ActivityID", System.Data.SqlDbType.Int, 4, activityid);
            pl.addParameter("@developId", System.Data.SqlDbType.Int, 4, id);
            DataTable dt = new DataTable();
            ReturnCode obj = DataSource.RunProc("Register_CompanyProject_Diff", pl, dt);

            return dt;
        }


        /// <summary>
        /// An empty id selects the insert path, which creates the activity and company rows and
        /// writes the new company ID back through id. A non-empty id updates that company row. In
        /// both paths the column list is built from the posted keys.
        /// </summary>
        public ReturnCode Save(System.Collections.Specialized.NameValueCollection data, ref string id,string createUserID)
        {
            #region 拼写插入SQL语句
            System.Text.StringBuilder sqlsb = new System.Text.StringBuilder();
            System.Text.StringBuilder write = new System.Text.StringBuilder();
            System.Text.StringBuilder param = new System.Text.StringBuilder();
            ParameterList pl = new ParameterList();

   

            string sonPro = data["CompanyInfo"];
            if (string.IsNullOrEmpty(id))
            {
                foreach (string key in data.AllKeys)
                {
                    // Skipped keys are those that fail IsColumnName, the control fields step,
                    // resourceID, num and developId, and any key ending in "1". Every other key is
                    // written into SQL as a column name, so the form may post only real column
                    // names or control fields.
                    if (!IsColumnName(key) || key == "step" || key == "resourceID" || key=="num" || key == "developId" || key.EndsWith("1"))
                        continue;

                    write.Append(key + ",");
                    param.Append("@" + key + @",");
                    // CompanyInfo and GoodReason are bound as NText with size 5000. All other
                    // fields are bound as plain string parameters.
                    if (key == "CompanyInfo" || key == "GoodReason")
                        pl.addParameter("@" + key, SqlDbType.NText, 5000, data[key]);
                    else
                      pl.addParameter("@" + key, data[key]);
                }
                write.Append("CreateUserID,");
                param.Append("@CreateUserID ,");
                pl.addParameter("@CreateUserID", createUserID);
                // resourceID must be posted on the insert path; if the key is missing, ToString is
                // called on null and throws.
                pl.addParameter("@ResourceID", data["resourceID"].ToString());

                // The batch inserts the activity row with status 1 and MemberID set to the
                // creating user, then takes its identity for the company row's
                // WebResourceActivityID. The final SCOPE_IDENTITY therefore returns the company
                // row's ID. On any error both inserts are rolled back, and RAISERROR at severity
                // 16 raises the message again so the caller sees the failure.
                sqlsb.AppendFormat(@"begin try
                                                       begin tran
	                                                       insert into Register_WebResourceActivity(ResourceID,MemberID,[status]) values(@ResourceID,@CreateUserID,1);
	                                                       declare @ResourceActivityID bigint;
	                                                       set @ResourceActivityID = SCOPE_IDENTITY(); 
                                                           insert into Register_CompanyDeveloperInfo({0},WebResourceActivityID) values({1},@ResourceActivityID);select SCOPE_IDENTITY();
                                                       commit tran 
                                                    end try
                                                    begin catch
                                                       rollback tran
                                                        declare @mess nvarchar(200)
                                                       set @mess = error_message();
                                                       RAISERROR (@mess, 16, 1);
                                                    end catch
                                                    ", write.ToString().TrimEnd(','), param.ToString().TrimEnd(','));
            }
            else
            {
                //基本信息
                string sep = null;
                // sep is read from the "step" key while the keys are being walked in posting
                // order. Keys posted before step still see sep as null and take the general
                // branch; keys after it see the step value.
                foreach (string key in data.AllKeys)
                {
                    if (key == "step")
                    {
                        sep = data[key];
                    }
                    else
                    {
                        if (!IsColumnName(key) || key == "resourceID" || key == "developId" || key == "num" || key.EndsWith("1"))
                            continue;

                        write.Append(key + "=@" + key + ",");
                        // For step2 to step5, every field other than the two text fields goes
                        // through CStrToDecimal. For example, "12.5" stays "12.5", while "abc" or
                        // an empty value becomes "0".
                        if (sep == "step2" || sep == "step3" || sep == "step4" || sep == "step5")
                        {
                            if (key == "CompanyInfo" || key == "GoodReason")
                                pl.addParameter("@" + key, SqlDbType.NText, 5000, data[key]);
                            else
                                pl.addParameter("@" + key, CStrToDecimal(data[key]));
                        }
                        else
                        {
                            // In any other step, only SatisfiedSample is normalised to decimal
                            // text. MemberType and CompanyRange get "0" when they are empty, and
                            // the remaining fields are bound as posted.
                            if (key == "SatisfiedSample")
                            {
                                pl.addParameter("@" + key, CStrToDecimal(data[key]));
                            }
                            else if (key == "MemberType")
                            {
                                string memtype = data["MemberType"];
                                pl.addParameter("@MemberType", string.IsNullOrEmpty(memtype) ? "0" : memtype);
                            }
                            else if (key == "CompanyRange")
                            {
                                string compangrange = data["CompanyRange"];
                                pl.addParameter("@CompanyRange", string.IsNullOrEmpty(compangrange) ? "0" : compangrange);
                            }
                            else if (key == "CompanyInfo" || key == "GoodReason")
                            {
                                pl.addParameter("@" + key, SqlDbType.NText, 5000, data[key]);
                            }                               
                            else
                                pl.addParameter("@" + key, data[key]);
                        }
                    }
                }
                pl.addParameter("@ID", id);
                sqlsb.AppendFormat("update Register_CompanyDeveloperInfo set {0} where id=@id", write.ToString().TrimEnd(','));
            }
            #endregion
            DataSet dt = new DataSet();
            // Query fills a DataSet rather than executing the batch, so that the SCOPE_IDENTITY
            // result of the insert path can be read back.
            ReturnCode rc = DataSource.Query(sqlsb.ToString(), pl, dt);
            if (string.IsNullOrEmpty(id))
            {
                if (dt!=null && dt.Tables!=null && dt.Tables.Count>0 && dt.Tables[0].Rows!=null && dt.Tables[0].Rows.Count>0)
                {
                    // id is set from the first cell of the first result table. If no row comes
                    // back, id keeps its empty value.
                    id = PublicFuction.CNullToStr(dt.Tables[0].Rows[0][0]);
                }
            }
            return rc;
        }


        /// <summary>
        /// datas must contain both "id" and "developId" keys, because both are read through the
        /// indexer and a missing key throws. An empty id inserts a project row and writes its new
        /// ID back; otherwise the row with that ID is updated. Company totals are recomputed
        /// afterwards.
        /// </summary>
        public ReturnCode SaveProjectItems(Dictionary<string, string> datas, ref string id)
        {
            ParameterList pl = new ParameterList();
            System.Text.StringBuilder str1 = new System.Text.StringBuilder("");
            System.Text.StringBuilder str2 = new System.Text.StringBuilder(" ) values (");
            string sql = "";

            bool isAdd = string.IsNullOrEmpty(datas["id"]);
            if (isAdd)
            {
                str1.Append("insert into Register_CompanyProject(");
            }
            else
            {
                str1.Append("update Register_CompanyProject set ");
            }
            foreach (KeyValuePair<string, string> var in datas)
            {
                // developId passes IsColumnName and is therefore written as a column, which ties a
                // new project to its company row.
                if (var.Key == "id" || !IsColumnName(var.Key))
                    continue;

                if (isAdd)
                {
                    str1.Append(var.Key + @",");
                    // Empty values are written into the SQL as the literal NULL, so the column
                    // receives NULL rather than an empty string.
                    str2.Append((string.IsNullOrEmpty(var.Value) ? "NULL" : "@" + var.Key) + @",");
                }
                else
                {
                    // Update form of the same rule: "Key=NULL" for an empty value, otherwise
                    // "Key=@Key".
                    str1.Append(var.Key + (string.IsNullOrEmpty(var.Value) ? "=NULL" : "=@" + var.Key) + @",");
                }
                
                // SonProperty arrives as '|'-separated entries, each holding seven '#'-separated
                // fields, and is stored as a Root element of Item elements. For example,
                // "1#120.5#2#0#0#x#1" becomes an Item with PropertyType="1", buildArea="120.5" and
                // so on. An entry with fewer than seven fields throws IndexOutOfRangeException.
                if (var.Key == "SonProperty" && !string.IsNullOrEmpty(var.Value))
                {
                    System.Text.StringBuilder newxmlstr = new System.Text.StringBuilder("<Root>");
                    string[] temparr = var.Value.Split('|');

                    foreach (string temp in temparr)
                    {
                        // SecurityElement.Escape runs before the split, so &, <, > and quotes are
                        // escaped for the XML attributes. '#' is not escaped, so the split still
                        // finds the fields.
                        string[] tempv = System.Security.SecurityElement.Escape(temp).Split('#');
                        newxmlstr.AppendFormat("<Item PropertyType=\"{0}\" buildArea=\"{1}\" CostStandard=\"{2}\" AdjustYear=\"{3}\" AdjustCost=\"{4}\" AdjustRemark=\"{5}\" HouseFold=\"{6}\"/>", tempv[0], tempv[1], tempv[2], tempv[3], tempv[4], tempv[5],tempv[6]);
                    }

                    newxmlstr.Append("</Root>");

                    pl.addParameter("@SonProperty", newxmlstr.ToString());
                }
                else
                {
                    pl.addParameter("@" + var.Key, var.Value.Trim());
                }
            }
            if (isAdd)
            {
                // Joins the two halves, for example "insert into Register_CompanyProject(a,b" + "
                // ) values (@a,NULL" + ")".
                sql = str1.ToString().TrimEnd(',') + str2.ToString().TrimEnd(',') + ")";
            }
            else
            {
                sql = str1.ToString().TrimEnd(',') + @" where ID=@ID";
                pl.addParameter("@id", datas["id"]);
            }

            string allstr = "";

            foreach (string f in datas.Values)
            {
                allstr += (f + ",");
            }
            if (isAdd)
            {
                // Appending SCOPE_IDENTITY returns the new project ID as the first result table.
                sql += ";select SCOPE_IDENTITY();";
            }

            DataSet dt = new DataSet();
            ReturnCode rc = DataSource.Query(sql, pl, dt);
            if (isAdd)
            {
                if (dt!=null && dt.Tables!=null && dt.Tables.Count>0 && dt.Tables[0].Rows!=null && dt.Tables[0].Rows.Count>0)
                {
                    id = PublicFuction.CNullToStr(dt.Tables[0].Rows[0][0]);
                }
            }
            // Runs for both insert and update, but UpdateNumArea only changes data when this
            // save's return code equals 100. Its own return code is ignored here.
            UpdateNumArea(rc, datas["developId"]);
            return rc;
        }

        /// <summary>
        /// Recomputes the count and area totals of one company row from all of its projects'
        /// SonProperty items, but only when rc.Code equals 100. Otherwise it returns a new,
        /// untouched ReturnCode. Callers pass the return code of the project change they just made.
        /// </summary>
        public ReturnCode UpdateNumArea(ReturnCode rc, string developId)
        {
            ReturnCode code = new ReturnCode();
            // Only the first column of the first row is used, in the check against "81" further
            // down.
            string sql2 = "select companyid from system_company";
            DataTable dt2 = new DataTable();
            DataSource.Query(sql2, null, dt2);

            if (rc.Code == 100)
            {
                #region
                List<SonItem> sonpros = new List<SonItem>();
                string sql = "select SonProperty, ID, RewardInfo from Register_CompanyProject where developId = @developId";
                ParameterList pl = new ParameterList();
                pl.addParameter("@developId", developId);
                DataSet ds = new DataSet();
                ReturnCode rc2 = DataSource.Query(sql, pl, ds);

                int projectarea = 0,proCount=0;
                // proCount counts every project row of the company, including rows whose
                // SonProperty is empty.
                proCount = ds.Tables[0].Rows.Count;
                if (ds.Tables != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Projects with no SonProperty add no items, so they are absent from the
                        // type totals and from the demonstration counts.
                        if (string.IsNullOrEmpty(PublicFuction.CNullToStr(dr["SonProperty"])))
                            continue;
                        // Each child element becomes one SonItem. PropertyType and buildArea must
                        // be present, because a missing attribute makes .Value throw.
                        XElement xe = XElement.Parse(PublicFuction.CNullToStr(dr["SonProperty"]));
                        IEnumerable<XElement> coll = xe.Elements();
                        if (coll != null)
                        {
                            foreach (XElement coll_item in coll)
                            {
                                sonpros.Add(new SonItem() { 
                                    proId=PublicFuction.CNullToInt64(dr["ID"]),
                                    proType = PublicFuction.CNullToInt(coll_item.Attribute("PropertyType").Value), 
                                    area = PublicFuction.CNullToDec(coll_item.Attribute("buildArea").Value), 
                                    num = 1, 
                                    RewardInfo=PublicFuction.CNullToStr(dr["RewardInfo"]) 
                                });
                            }
                        }
                    }
                }

                //按项目和类型进行分组统计
                var query = from i in sonpros
                            group i by new { proId=i.proId,proType = i.proType } into t
                            select new { pId=t.Key.proId,pType = t.Key.proType, pArea = t.Sum(x => x.area), pNum = 1 };

                #region 更新统计值
                // The text starts with "; update" so it can be appended directly after clearFields
                // in one batch.
                StringBuilder sb = new StringBuilder("; update Register_CompanyDeveloperInfo set ");

                int housenum = 0;
                decimal housearea = 0;
                int othernum = 0;
                decimal otherarea = 0;
                // muti, heigh and one hold the areas of property types 1, 2 and 3, the types that
                // are counted as housing.
                decimal muti = 0, heigh = 0, one = 0;
                int office = 0;
                decimal officearea = 0;
                int indus = 0;
                decimal indusarea = 0;
                int school = 0;
                decimal schoolarea = 0;
                int hospital = 0;
                decimal hospitalarea = 0;
                int busi = 0;
                decimal busiarea = 0;
                int arena = 0;
                decimal arenaarea = 0;
                int ohter = 0;
                decimal ohterarea = 0;
                decimal otherarea2 = 0;
                // Each group is one (project, type) pair with its areas summed and pNum fixed at
                // 1. For example, project 5 with type-1 items of 100 and 50 and a type-4 item of
                // 30 gives the groups (5,1,150,1) and (5,4,30,1).
                var groupList = query.ToList();
                int pimcount = 0;
                bool ispChangeAdd = false;
                for (int i = 0; i < groupList.Count(); ++i)
                {
                    var item = groupList[i];
                    // Rows are read one project at a time and GroupBy keeps groups in
                    // first-appearance order, so all groups of a project are adjacent. The flag is
                    // raised at each new project ID, and pimcount only handles the first
                    // iteration, where i-1 would be out of range.
                    if (pimcount == 0 || item.pId != groupList[i - 1].pId)
                    {
                        ispChangeAdd = true;
                        pimcount = 1;
                    }
                    
                    switch (item.pType)
                    {
                        // Types 1 to 3 add their area every time, but only the first housing group
                        // of a project adds 1 to housenum. A project with type-1 and type-2 groups
                        // therefore counts as one housing project.
                        case 1: muti += item.pArea; if (ispChangeAdd) { housenum += item.pNum; ispChangeAdd = false; } housearea += item.pArea; break;
                        case 2: heigh += item.pArea; if (ispChangeAdd) { housenum += item.pNum; ispChangeAdd = false; } housearea += item.pArea; break;
                        case 3: one += item.pArea; if (ispChangeAdd) { housenum += item.pNum; ispChangeAdd = false; } housearea += item.pArea; break;
                        // Types 4 and 5 add one per group to projectarea, which is used as a
                        // count, and add their area directly to otherarea. Types 6 to 10 go to
                        // othernum and otherarea2, and any type outside 1 to 10 is ignored.
                        case 4: office += item.pNum; officearea += item.pArea; projectarea += item.pNum; otherarea += item.pArea; break;
                        case 5: indus += item.pNum; indusarea += item.pArea; projectarea += item.pNum; otherarea += item.pArea; break;
                        case 6: school += item.pNum; schoolarea += item.pArea; othernum += item.pNum; otherarea2 += item.pArea; break;
                        case 7: hospital += item.pNum; hospitalarea += item.pArea; othernum += item.pNum; otherarea2 += item.pArea; break;
                        case 8: busi += item.pNum; busiarea += item.pArea; othernum += item.pNum; otherarea2 += item.pArea; break;
                        case 9: arena += item.pNum; arenaarea += item.pArea; othernum += item.pNum; otherarea2 += item.pArea; break;
                        case 10: ohter += item.pNum; ohterarea += item.pArea; othernum += item.pNum; otherarea2 += item.pArea; break;
                    }
                }

                // Runs first in the same batch, setting the breakdown columns to 0 before the
                // following update sets them all again.
                string clearFields = "update Register_CompanyDeveloperInfo set MutipleFloorArea=0,HighFloorArea=0,OneFloorArea=0,OfficeNum=0,OfficeArea=0,IndustryNum=0,\r\n" +
               "              IndustryArea=0,SchoolNum=0,SchoolArea=0,HospitalNum=0,HospitalArea=0,BusinessNum=0,BusinessArea=0,ArenaNum=0,ArenaArea=0,OtherNum=0,OtherArea=0,DemonstrationCountryNum=0,DemonstrationProvinceNum=0 where id=@developId";

                // With project 5 holding type-1 (150), type-2 (80) and type-4 (30) groups,
                // ManagerProjectNum = 1 + 1 + 0 = 2 and ManagerProjectArea = 30 + 230 + 0 = 260.
                projectarea += housenum + othernum;
                otherarea += housearea + otherarea2;
                // When the first companyid in system_company reads "81", ManagerProjectNum is
                // replaced by proCount, the raw number of project rows.
                if (dt2.Rows.Count > 0 && dt2.Rows[0][0].ToString() == "81") {
                    projectarea = proCount;
                }

                // The totals are written into the SQL as text through ToString, so the decimal
                // separator follows the thread's current culture.
                sb.Append("ManagerProjectArea=" + otherarea + @", ManagerProjectNum=" + projectarea + @", HouseProjectNum=" + housenum + @",HouseProjectArea=" + housearea +
                         @",OtherProjectNum=" + othernum + @",OtherProjectArea=" + otherarea2);
                sb.Append(",MutipleFloorArea=" + muti + @", HighFloorArea=" + heigh + @", OneFloorArea=" + one + @",OfficeNum=" + office + @",OfficeArea=" + officearea + @",IndustryNum=" + indus + @",IndustryArea=" + indusarea + @"");
                sb.Append(@",SchoolNum=" + school + @",SchoolArea=" + schoolarea + @",HospitalNum=" + hospital + @",HospitalArea=" + hospitalarea + @",BusinessNum=" + busi + @",BusinessArea=" + busiarea + @"");
                sb.Append(@",ArenaNum=" + arena + @", ArenaArea=" + arenaarea + @", OtherNum=" + ohter + @",OtherArea=" + ohterarea);
                
                // Counts distinct projects whose RewardInfo equals each of the two literals;
                // DemonstrationNum is the sum of the two counts. Only projects that have at least
                // one parsed item can be counted.
                int sumCount = sonpros.Where(i => i.RewardInfo == "全国").GroupBy(i => i.proId).Count();
                int sumCount2 = sonpros.Where(i => i.RewardInfo == "省级").GroupBy(i => i.proId).Count();
                sb.Append(",DemonstrationCountryNum=" + sumCount + @",DemonstrationProvinceNum=" + sumCount2 +",DemonstrationNum="+(sumCount + sumCount2));
                sb.Append(" where id=@developId");

                #endregion
                ParameterList pl2 = new ParameterList();
                pl2.addParameter("@developId", developId);
                // The clear and the set run as one Execute call sharing the @developId parameter.
                // The return code of this call is the one returned to the caller.
                code = DataSource.Execute(clearFields + sb.ToString(), pl2);

                #endregion
            }
            return code;
        }
        /// <summary>
        /// 转换成可转换的字符串格式
        /// </summary>
        /// <param name="objValue"></param>
        /// <returns></returns>
        public static string CStrToDecimal(string objValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(objValue))
                {
                    // Convert.ToDecimal uses the current culture, and decimal keeps its scale, so
                    // "007.50" becomes "7.50". Empty or unparseable input yields "0".
                    decimal d = Convert.ToDecimal(objValue);
                    return d.ToString();
                }
            }
            catch
            {
                return "0";
            }
            return "0";
        }

        /// <summary>
        /// Returns true only for a non-empty name that does not start with a digit and contains
        /// only letters, digits or '_'. For example, "CompanyName" is true while "2x", "a-b" and ""
        /// are false. char.IsLetterOrDigit also accepts non-Latin letters.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name) || char.IsDigit(name[0]))
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Splits on commas and keeps the parts that parse as long, re-formatting each one; for
        /// example "12, 007,abc" becomes "12,7". If nothing parses it returns "NULL", so an "in
        /// (...)" clause stays valid and matches no rows.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string s in ids.Split(','))
            {
                long v;
                if (long.TryParse(s.Trim(), out v))
                    list.Add(v.ToString());
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "NULL";
        }

        /// <summary>
        /// Returns the company rows for one resource and member. The result is null if the DataSet
        /// comes back with no tables.
        /// </summary>
        public DataTable GetByResource(string Resource, string Member)
        {
            string sql = "select A.*,B.[status],B.MemberID from Register_CompanyDeveloperInfo A inner join Register_WebResourceActivity B on A.WebResourceActivityID = B.ID where  b.resourceid=@Resource and B.memberid=@Member";
            ParameterList pl = new ParameterList();
            pl.addParameter("@Resource", Resource);
            pl.addParameter("@Member", Member);
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, pl, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 根据用户ID取开发企业信息
        /// </summary>
        public DataTable GetBymemberid(string id)
        {
            // Looks only at registrations whose resourceid is 0, for the given member.
            string sql = "select A.*,B.[status],B.MemberID from Register_CompanyDeveloperInfo A inner join Register_WebResourceActivity B on A.WebResourceActivityID = B.ID where  b.resourceid=0 and B.memberid=@id";
            ParameterList pl = new ParameterList();
            pl.addParameter("@id", id);
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, pl, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        public DataTable GetByResourceId(string id)
        {
            // id.Trim() throws when id is null; an empty or blank id returns all rows.
            // MemberTypeName comes from System_ParamValue under a fixed ParamTypeID, matched
            // against MemberType converted to text, with a fixed suffix appended. The left join
            // keeps companies that have no matching parameter value.
            string sql = "select mtype.ParamValueName+'单位' MemberTypeName,A.*,B.[status],B.MemberID from Register_CompanyDeveloperInfo A   left join System_ParamValue mtype on mtype.ParamTypeID='105513' and mtype.ParamValueid=CONVERT(varchar(20), a.MemberType)\r\n inner join Register_WebResourceActivity B on A.WebResourceActivityID = B.ID where 1=1 " + (string.IsNullOrEmpty(id.Trim()) ? "" : "and  A.WebResourceActivityID in (" + ToIdList(id) + ")");
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Counts the distinct City values among the projects of a registration's company rows.
        /// Because of the left join, a company with no projects still forms one null-City group and
        /// gives 1. A registration with no company row gives 0.
        /// </summary>
        public int GetSumProject(string id)
        {
            string sql = @"select COUNT(1) as num from (
                                        select b.City from Register_CompanyDeveloperInfo a 
                                        left join Register_CompanyProject b on b.developId=a.ID
                                        where a.WebResourceActivityID=@id
                                        group by City ) p";
            ParameterList pl = new ParameterList();
            pl.addParameter("@id", id);
            DataTable dt = new DataTable();
            DataSource.Query(sql.ToString(), pl, dt);
            return PublicFuction.CNullToInt(dt.Rows[0][0]);
        }

        public DataTable GetTrialList(string ids)
        {
            string where = "";
            if (ids.Trim() != "")
                where = "  where A.WebResourceActivityID in (" + ToIdList(ids) + ")  ";
            // The F columns come from the same member's registration created in the previous
            // calendar year, and ISNULL gives 0 when there is none. Each A row appears once per
            // matching previous-year registration. CityNum counts the distinct cities of that
            // company's projects.
            string sql = string.Format(@"select ISNULL(F.YearCapital,0) YearCapital2,ISNULL(F.ManagerProjectNum,0) ManagerProjectNum2,ISNULL(F.ManagerProjectArea,0) ManagerProjectArea2
                                                        ,A.ID,A.CompanyName,A.MemberType,A.CompanyProvince,A.CompanyCity,A.RegisterType,A.ConstructionQuality
                                                        ,A.TotalCapital,A.ManagerProjectNum,A.ManagerProjectArea,A.YearCapital,A.YearProfit
                                                        ,A.RunCost,A.ServCollRate,A.RenewalRate
                                                        ,A.ReserveArea,A.DoctorNum,A.MasterNum,A.CollegerNum,A.YearTaxation,A.EmployeeNum,A.SecurityArea,A.DonationCapital
                                                        ,(select COUNT(1) from(select City from Register_CompanyProject where developId=A.ID group by City)C)CityNum
                                                        from  Register_CompanyDeveloperInfo A
                                                        inner join Register_WebResourceActivity B on A.WebResourceActivityID = B.ID 
                                                        left join Register_WebResourceActivity E on E.MemberID=B.MemberID and Year(E.CreateDate)=Year(B.CreateDate)-1
                                                        left join Register_CompanyDeveloperInfo F on F.WebResourceActivityID=E.ID
                                                          {0}    order by A.ID desc", where);
            DataTable dt = new DataTable();
            DataSource.Query(sql.ToString(), null, dt);
            return dt;
        }

        /// <summary>
        /// Reads developId before deleting the project, because the row is gone afterwards and the
        /// company totals still have to be recomputed. If the ID is not found, UpdateNumArea is
        /// called with an empty developId.
        /// </summary>
        public ReturnCode DelProject(string id)
        {
            string sql0 = "select developId from Register_CompanyProject where id = @id";
            ParameterList pl0 = new ParameterList();
            pl0.addParameter("@id", id);
            DataSet ds = new DataSet();
            DataSource.Query(sql0, pl0, ds);
            string developId = "";
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
            {
                developId = PublicFuction.CNullToStr(ds.Tables[0].Rows[0]["developId"]);
            }
            string sql = "delete  from Register_CompanyProject where ID=@ID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", id);
            ReturnCode rc = DataSource.Execute(sql, pl);

            UpdateNumArea(rc, developId);
            return rc;
        }

        /// <summary>
        /// Returns all project rows of one company row, or null if the DataSet has no tables.
        /// </summary>
        public DataTable GetProjectsByDevelopId(string developId)
        {
            string sql = @"select * from Register_CompanyProject where developId=@developId";
            ParameterList pl = new ParameterList();
            pl.addParameter("@developId", developId);
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, pl, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        public DataTable GetProjectError(string uid)
        {
            // Returns the Wygl_Charge_CalcError rows for one user under a fixed ChargeItemTypeID,
            // ordered by ID.
            string sql = @"select * from Wygl_Charge_CalcError where ChargeItemTypeID='107510' and UserID=@uid order by ID asc";
            ParameterList pl = new ParameterList();
            pl.addParameter("@uid", uid);
            DataTable table = new DataTable();
            DataSource.Query(sql, pl, table);

            return table;
        }

        public DataTable CopyUpProject(string uid)
        {
            // Runs the same query as GetProjectError and returns the same rows.
            string sql = @"select * from Wygl_Charge_CalcError where ChargeItemTypeID='107510' and UserID=@uid order by ID asc";
            ParameterList pl = new ParameterList();
            pl.addParameter("@uid", uid);
            DataTable table = new DataTable();
            DataSource.Query(sql, pl, table);

            return table;
        }

        public DataTable GetProvinces()
        {
            // Grouping by Province yields each province once.
            string sql = @"select Province from Public_Info group by Province";
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        public DataTable GetCitys(string pName)
        {
            // With no grouping, a city listed more than once for the province is returned more
            // than once.
            string sql = @"select City from Public_Info where province=@province";
            ParameterList pl = new ParameterList();
            pl.addParameter("@province", pName);
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, pl, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        public DataTable GetBillsByRegistID(string RegistID)
        {
            // Returns the pay-list rows of one review registration, or null if the DataSet has no
            // tables.
            string sql = "select * from Register_ReviewRatePayList where ReviewRegistID=@RegistID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@RegistID", RegistID);
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, pl, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        public ReturnCode SaveBill(ParameterList pl, DataSet ds)
        {
            // Forwards the caller's parameter list to Register_Review_RatePaySave; the caller
            // reads the procedure's results from ds.
            return DataSource.RunProc("Register_Review_RatePaySave", pl, ds);
        }

        public ReturnCode DelBill(string id)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@id", id);
            // Deletes a single pay-list row by its id.
            return DataSource.Execute("delete [Register_ReviewRatePayList] where id=@id", pl);
        }

        public ReturnCode SearchReviewRank(int PageSize, int PageIndex, string Condition, DataSet ds)
        {
            // Returns two result sets: the page of rows and the total count under the same
            // Condition. Rows are numbered by FinalSorce in descending order, and PageIndex starts
            // at 0. For example, PageSize 20 with PageIndex 2 returns num 41 to 60, and PageSize 0
            // returns every row.
            string sqlcmd = string.Format(@"select rankRst.* 
            from 
            (select ReviewRank.*,Company.CompanyName,ROW_NUMBER() over(order by FinalSorce desc) as num 
            from Register_ReviewRank ReviewRank
            left join Register_CompanyMember Company on Company.MemberID=ReviewRank.CompanyMemberID
            where  1=1 {2}
            )rankRst   
            where ({0}=0 or num between {1}*{0}+1 and {0}*({1}+1) )   order by rankRst.num


            select count(ReviewRank.id)
            from Register_ReviewRank ReviewRank
            left join Register_CompanyMember Company on Company.MemberID=ReviewRank.CompanyMemberID
            where 1=1   {2} ", PageSize, PageIndex, Condition);
            return DataSource.Query(sqlcmd, ds);
        }

        public ReturnCode ReviewRankAddSorce(long id, string AddSorce)
        {
            // Sets AddSorce on a single Register_ReviewRank row; the id is passed to the parameter
            // list as text.
            string sqlcmd = @"update Register_ReviewRank set AddSorce=@AddSorce where id=@id";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AddSorce", AddSorce);
            pl.addParameter("@id", id.ToString());
            return DataSource.Execute(sqlcmd, pl);
        }
        #endregion
    }
}
