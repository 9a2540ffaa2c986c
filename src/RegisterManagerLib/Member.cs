/*
 * Provides data access for member records and related registration data, returning DataTables or
 * ReturnCode results from COSystemLib.DataSource. Most query methods append a caller-built
 * condition fragment after a "where 1=1" base, so fragments must start with "And" and use the
 * table aliases of that method's SQL. Add, Edit, Edit2 and AddOrEdit turn Hashtable keys into
 * Register_Member column names and values into quoted literals, so keys must match real columns.
 * Several methods read the ASP.NET session (WEBUserID, UserID, IsMember) and the current request,
 * so they need a live HttpContext. The password-recovery methods decrypt the stored password and
 * either mail it or queue a text message row.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;

using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib.Tools;

namespace RegisterManagerLib
{
	/// <summary>
	/// Has no fields, so each method builds its own SQL, parameters and result tables, and an
	/// instance can be created per call.
	/// </summary>
	public class Member
	{
		public Member()
		{
		}

		//通过ID获取会员基本信息
		public DataTable GetMemberById(string ID)
		{
			// The ID text is bound as a BigInt parameter rather than spliced into the SQL; an ID
			// with no matching row yields an empty table, not null.
			string strSql ="select * from Register_Member where ID=@ID";

			ParameterList pl=new ParameterList();
			pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 8, ID);

			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query (strSql,pl,dt);
			return dt;
		}

        //获取会员是企业还是个人
        public int GetMemberType(string Conditon)
        {
            // Left joins keep members with no company record; for them C.status is NULL, which
            // passes the filter, and ISNULL turns the missing MemberType into 1. A member whose
            // only status rows have a status other than 6 is filtered out entirely.
            string strSql = @"select ISNULL(C.MemberType,1) from Register_Member A
                                left join Register_CompanyMember B on B.MemberID=A.ID
                                left join Register_CompanyMember_Status C on C.ID=B.StatusID where 1=1 and (C.status=6 or C.status is NULL ) " + Conditon;
            // Stays 0 when the condition matches no row, so callers can tell "no member" from the
            // defaulted type 1.
            int memberType = 0;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);
            if (dt != null && dt.Rows.Count>0)
                memberType = COSystemLib.Base.PublicFuction.CNullToInt(dt.Rows[0][0]);
            return memberType;
        }

		//基本查询
		public DataTable Query(string Conditon)
		{           
			// Adds display columns beside a.*: CASE expressions turn IsMember, MemberType and
			// QualificationLevel into labels, and each lookup join picks System_ParamValue rows of
			// one ParamTypeID. Major or JobTitle equal to 0 shows the free-text otherMajor or
			// otherjobTitle instead of the lookup name.
			string strSql="Select a.*,convert(varchar(10),a.CertificateDate,102) CertificateDateYYMMDD,"+
				"		Case When IsMember = 1 then '会员单位' else '非会员单位' end IsMemberName,"+
				"Case When MemberType = 1 then '企业' else '个人' end MemberTypeName,"+
				"case a.QualificationLevel"+
				" when 1 then '一级' "+
				" when 2 then '二级' when 3 then '三级' end QualificationLevelName,"+
				"case a.Major when  0 then a.otherMajor else d.ParamValueName end as MajorName,"+
				"b.ParamValueName EducationName ,e.ParamValueName CertificateName, "+
				"case a.JobTitle when  0 then a.otherjobTitle else c.ParamValueName end as JobTitleName"+
				" From Register_Member A \n Left Join System_ParamValue b on a.Education = b.ParamValueID and b.ParamTypeID = '5'\n"+
				"Left Join System_ParamValue c on a.JobTitle = c.ParamValueID and c.ParamTypeID = '10400501'\n "+
				"Left Join System_ParamValue d on a.Major = d.ParamValueID and d.ParamTypeID = '10400562'\n "+
				"Left Join System_ParamValue e on a.Certificate = e.ParamValueID and e.ParamTypeID = '10601503'\n "+
				"Where 1=1 \n";
			
			// A null condition returns every member; the trailing "Where 1=1" lets any fragment
			// start with " And".
			if(Conditon!=null)
				strSql+=Conditon;

			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql,null,dt);
			return dt;
		}
		//获取企业信息
		public DataTable QueryComPanyInfo(string Conditon)
		{
			// Each row is shaped by RegisterType: for the personal member type the person's
			// details come from the joined member's WorkCompany and from company columns reused
			// for personal fields, while the other two listed types show company name and city
			// with the personal columns blank.
			string strSql=@"select 
                                 case when A.RegisterType='武汉协会个人会员' then B.WorkCompany else A.CompanyName end WorkCompany--工作单位
                                ,case when A.RegisterType='武汉协会个人会员' then '' else A.CompanyCity end District            --所属委员会
                                ,case when A.RegisterType='武汉协会个人会员' then A.CompanyName else '' end MemberName          --个人姓名
                                ,case when A.RegisterType='武汉协会个人会员' then A.ContactName else '' end Sex                 --个人性别
                                ,case when A.RegisterType='武汉协会个人会员' then A.ManagerMail else '' end Email               --个人文化程度
                                ,case when A.RegisterType='武汉协会个人会员' then A.ContactMobile else '' end Mobile            --个人手机
                                ,case when A.RegisterType='武汉协会个人会员' then A.ContactOtherJobTitle else '' end RegisterID --个人身份证
                                ,case when A.RegisterType='武汉协会个人会员' then A.ContactJob else '' end JobTitle             --个人职务
                                from Register_CompanyMember A
                                Left join Register_Member B on B.ID=A.MemberID
                                where A.RegisterType in('武汉协会个人会员','武汉协会物业企业','武汉协会关联单位')";
			// No null check here, but C# concatenation treats a null string as empty, so a null
			// condition just keeps the three-type filter.
			strSql+=Conditon;
			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql,null,dt);
			return dt;
		}
		
		//获取培训学员信息
		public DataTable QueryTrainingMember(string Conditon)
		{   
			// Same shape as Query plus a left join to Register_TrainingClassStudent, so a member
			// enrolled in several classes appears once per enrolment and a member with none
			// appears once with NULL class columns.
			string strSql="Select a.*,convert(varchar(10),a.CertificateDate,102) CertificateDateYYMMDD,"
				+"		Case When IsMember = 1 then '会员单位' else '非会员单位' end IsMemberName,"
				+"Case When MemberType = 1 then '企业' else '个人' end MemberTypeName,"
				+"case a.QualificationLevel"
				+" when 1 then '一级' "
				+" when 2 then '二级' when 3 then '三级' end QualificationLevelName,"
				+"case a.Major when  0 then a.otherMajor else d.ParamValueName end as MajorName,"
				+"b.ParamValueName EducationName ,e.ParamValueName CertificateName,"
                + "F.TrainingAddress as TrainingAddress2,F.MealsStr as MealsStr2, "
				+"case a.JobTitle when  0 then a.otherjobTitle else c.ParamValueName end as JobTitleName"
				+" From Register_Member A \nleft join  Register_TrainingClassStudent F on A.ID = F.MemberID " 
                +"\n Left Join System_ParamValue b on a.Education = b.ParamValueID and b.ParamTypeID = '5'\n"
				+"Left Join System_ParamValue c on a.JobTitle = c.ParamValueID and c.ParamTypeID = '10400501'\n "
				+"Left Join System_ParamValue d on a.Major = d.ParamValueID and d.ParamTypeID = '10400562'\n "
				+"Left Join System_ParamValue e on a.Certificate = e.ParamValueID and e.ParamTypeID = '10601503'\n"
				+" Where 1=1 \n";
			
			if(Conditon!=null)
				strSql+=Conditon;

			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql,null,dt);
			return dt;
		}


		//分页查询
		public DataTable  GetByQuery(int pageIndex, int pageSize, string condition, string orderBy,out int count)
		{
			// Paging, filtering and sorting are done by the stored procedure; condition and order
			// text are sent as parameters capped at 1000 and 250 characters.
			ParameterList pl=new ParameterList() ;
			pl.addParameter("@PageIndex", System.Data.SqlDbType.Int,4,pageIndex);
			pl.addParameter("@PageSize", System.Data.SqlDbType.Int,4,pageSize);
			pl.addParameter("@Condition", System.Data.SqlDbType.NVarChar,1000,condition);
			pl.addParameter("@OrderBy", System.Data.SqlDbType.NVarChar,250,orderBy);
			DataSet ds=new DataSet();

			ReturnCode re=COSystemLib.DataSource.RunProc("Register_Member_GetByQuery",pl,ds);

			// Expects the procedure to return two result sets: the page rows first and the total
			// row count in the first cell of the second; with fewer tables ds.Tables[1] throws.
			count=COSystemLib.Base.PublicFuction.CNullToInt(ds.Tables[1].Rows[0][0]);
			return ds.Tables[0];
		}

		//培训学习班
		public DataTable QueryByMemberRegisterID(string MemberRegisterID)
		{
			ParameterList pl=new ParameterList() ;
			// The register ID is bound as a BigInt parameter and the procedure does the joins; an
			// unknown ID gives an empty table.
			pl.addParameter("@MemberRegisterID", System.Data.SqlDbType.BigInt, 8, MemberRegisterID);

			DataTable dt=new DataTable();
			COSystemLib.DataSource.RunProc("Register_TrainingClassStudent_GetByMemberRegisterID",pl,dt);

			return dt;
		}

		//培训学习班
		public DataTable QueryTaxRegistByMRID(string MemberRegisterID)
		{
			DataTable dt=new DataTable();
			// Inner joins keep only members with an enrolment row whose class registration belongs
			// to the given register; TaxRegistName labels the invoice kind from IsTaxRegist, where
			// only the value 1 gets the first label.
			string strSql =@"Select A.MemberName,A.EntPhone,A.TaxRegistNo,A.TaxRegistBank,A.TaxRegistBankAccount,A2.*
                                                        ,case when A2.IsTaxRegist=1 then '增值税发票' else '普通发票' end TaxRegistName
                                                        From Register_Member A 
                                                        join Register_TrainingClassStudent A2 on a.ID=A2.MemberID
                                                        join Register_MemberRegisterTrainingClass A3 on A2.MemberRegisterTrainingClassID=A3.ID	 
                                                        Where 1=1  and A3.MemberRegisterID=@MemberRegisterID   ";
			ParameterList pl=new ParameterList();
			pl.addParameter("@MemberRegisterID", System.Data.SqlDbType.BigInt, 8, MemberRegisterID);
			COSystemLib.DataSource.Query(strSql,pl,dt);
			return dt;
		}
		//获取会员信息
		public DataRow GetMember()
		{
			// Loads the logged-in member from the WEBUserID session value; returns the first row,
			// or null when no member has that ID.
			DataTable dt=this.Query(" And A.ID="+System.Web.HttpContext.Current.Session["WEBUserID"]) ;
			if(dt!=null&&dt.Rows.Count>0)
				return dt.Rows[0];
			else
				return null;
		}

		//检查会员是否重复
		public int ChkMember(string RegisterID)
		{
			// An empty account name returns -1 without querying; a null one does not equal "" and
			// goes on to the query.
			if(RegisterID == "")
				return -1;

			string strSql="Select ID From Register_Member Where RegisterID='"+COSystemLib.Base.PublicFuction.CStrToSqlStr(RegisterID)+"'";

			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql,null,dt);
			if(dt.Rows.Count>0)
				{
					// Returns the first matching ID, so with duplicate RegisterID rows only one is
					// reported; int.Parse throws OverflowException for an ID beyond the Int32
					// range.
					return int.Parse(dt.Rows[0]["ID"].ToString());
				}
				else
				{
					return -1;
				}
			

		}

		//查询内部单位
		public DataTable QueryMemberCompany(string Condition)
		{
			// Add, Edit and Edit2 call this to decide IsMember, counting rows that match a name or
			// ID filter.
			string strSql="Select A.* From Register_MemberCompany A Where 1=1 \n";
			if(Condition!=null)
			{
				strSql+=Condition;
			}

			DataTable Records=new DataTable();

			COSystemLib.DataSource.Query(strSql,null,Records);
			return Records;
		}
		//删除
		public string Del(string ID)
		{
			// Deletion is refused while any Register_CompanyMember_Status row points at the
			// member; the count query always returns one row, so Rows[0] exists.
			string strSql = "select count(1) from Register_CompanyMember_Status where memberid=@ID";
			ParameterList pl=new ParameterList();
			pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 8, ID);
			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query (strSql,pl,dt);
			if(dt.Rows[0][0].ToString()!="0")
			{
				// Results are returned as "code#summary" strings; callers split on '#', so a
				// summary containing '#' would add extra parts.
				return "-100" + "#" + "存在入会申请，请先退会并删除入会申请";
			}
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			// Feedback rows are deleted before the member row, and both statements run in one
			// Execute call that reuses the same @ID parameter list from the count check.
			sb.Append(" Delete From Register_Feedback Where MemberID IN ( @ID) ;") ;
			sb.Append(" Delete From Register_Member Where ID IN ( @ID) ;");

			ReturnCode re=COSystemLib.DataSource.Execute(sb.ToString(),pl);

			return re.Code + "#" + re.Summary ;
		}

		/// <summary>
		/// Returns a fixed string that Add stores in the MAC column of every new row.
		/// </summary>
		public string GetMAC()
		{
			return "AAA";
		}

		//忘记密码
		public ReturnCode SendPass(string RegisterID)
		{
			ReturnCode re=new ReturnCode();

			// Exactly one row must match; zero rows or duplicate RegisterIDs both return -10 with
			// the same "no such user" message.
			DataTable dt=this.Query(" And A.RegisterID='"+PublicFuction.CStrToSqlStr(RegisterID)+"' \n");
			if(dt.Rows.Count!=1)
			{
				re.Summary="系统中不存在此用户名";
				re.Code=-10;
				return re;
			}

			string Email=dt.Rows[0]["Email"].ToString();
			string strPassWord=PublicFuction.Decrypt(dt.Rows[0]["PassWord"].ToString());
			// The decrypted password goes into an added DePassWord column so both the default body
			// and a report template can read it from the same row.
			dt.Columns.Add("DePassWord");
			dt.Rows[0]["DePassWord"]=strPassWord;
			
			ReportManagerLib.Report objReport = new ReportManagerLib.Report();
			// A report definition found for this menu replaces the built-in HTML body; with none,
			// the default text below is mailed.
			System.Data.DataTable dtReport=objReport.findDefinitionByCondition(" Where 1=1 And MenuID='10100005' \n");

		    // The login link uses the host and port of the current request, so the mail points
		    // back to whichever address the user came from.
		    string MailBody="<p>"+dt.Rows[0]["MemberName"].ToString()+"，您好：<br>&nbsp;&nbsp;&nbsp;&nbsp;您在报名系统的登录名为："
				+dt.Rows[0]["RegisterID"].ToString()+"，密码："+dt.Rows[0]["DePassWord"].ToString()+"。<br>&nbsp;&nbsp;&nbsp;&nbsp;请用此密码重新登录<a href=\"http://"+System.Web.HttpContext.Current.Request.Url.Authority+"/default.aspx\" target=\"_blank\" >"+System.Web.HttpContext.Current.Request.Url.Authority+"</a></p> <br><p><font color=\"red\">提示："
				+"建议您立即删除本邮件，以免密码泄漏。</font><br></p>";
			
			if(dtReport.Rows.Count>0)
			{
				// ReportView renders the chosen definition against dt, which now holds the member
				// row plus DePassWord.
				MailBody=objReport.ReportView(dtReport.Rows[0]["ID"].ToString(),dt);
			}

			re=new COSystemLib.Tools.Mail().SendMail(Email,"忘记密码",MailBody);
			// On success the summary is replaced by the email address so the page can show where
			// the mail went; failures keep the mailer's own summary.
			if(re.Code >0 )
			{
				re.Summary=Email;
			} 
			return re;
		}
		//忘记手机短信密码
		public ReturnCode SendPassMobile(string RegisterID)
		{
			ReturnCode re=new ReturnCode();
			// Starts as success so that only the early exits below produce -10.
			re.Code =1;
			DataTable dt=this.Query(" And A.RegisterID='"+PublicFuction.CStrToSqlStr(RegisterID)+"' \n");
			// Requires exactly one member with this RegisterID; none or duplicates give -10.
			if(dt.Rows.Count!=1)
			{
				re.Summary="操作失败。原因：系统中不存在此用户名";
				re.Code=-10;
				return re;
			}
            string strPassWord = PublicFuction.Decrypt(dt.Rows[0]["PassWord"].ToString());
            dt.Columns.Add("DePassWord");
            dt.Rows[0]["DePassWord"] = strPassWord;
          
			string  Mobile =dt.Rows[0]["Mobile"].ToString();
			
			// Numbers of ten characters or fewer after trimming are rejected; for example
			// "1380013800" (10 characters) fails and an 11-digit number passes.
			if(Mobile.Trim().Length<=10)
			{
				re.Summary="操作失败。原因：手机号码有误："+Mobile;
				re.Code=-10;
				return re;
			}

			DataTable dtSend=new DataTable();
			// Counts every row queued to this number, not only password messages. DATEDIFF(HH,
			// ...) counts hour boundaries crossed, so a row sent at 09:30 yesterday counts as 24
			// at 09:10 today and is no longer within the window.
			COSystemLib.DataSource.Query("select count(*) from CRM_MessageSend where Destination='"+Mobile.Replace("'","''")+"' and DATEDIFF(HH,SendTime,getdate())<24  ",null,dtSend);

			// Two or more rows in the window block a third request; for example sends at 08:00 and
			// 12:00 today make a 15:00 request fail.
			if(dtSend.Rows.Count>0 && int.Parse(dtSend.Rows[0][0].ToString())>=2)
			{
				re.Summary="操作失败。原因：手机短信找回密码，24小时内最多发送2次";
				re.Code=-10;
				return re;
			}

			string HtmlBody="";
			// The message body comes only from the report template; with no definition an empty
			// string is queued.
			DataTable dtReport=new ReportManagerLib.Report().findDefinitionByCondition(" Where 1=1 And MenuID='10100005' \n");
			if(dtReport.Rows.Count>0)
			{
				HtmlBody=new ReportManagerLib.Report().ReportView(dtReport.Rows[0]["ID"].ToString(),dt);
			}

			// Only inserts a row into CRM_MessageSend with MessageID 0 and the server time; this
			// method does not contact the phone network itself.
			string sql="insert into CRM_MessageSend(MessageID,Destination,MessageContent,SendTime) select 0,'{0}','{1}',getdate() ";
			// Both values have single quotes doubled so they stay inside the string literals of
			// the formatted insert.
			sql=string.Format(sql,Mobile.Replace("'","''"),(HtmlBody??"").Replace("'","''"));
			re=COSystemLib.DataSource.Execute(sql,null);
			// On success the summary becomes the mobile number so the caller can show where the
			// message went.
			if(re.Code>0)
			{
				re.Summary=Mobile;
			}
			return re;
		}

		public ReturnCode SendPassQuestion(string RegisterID,string corporation,string generalManager)
		{
			ParameterList pl=new ParameterList();
			// @ErrMsg is added first and with no value, because getParameter(0) below reads it
			// back by position after the procedure runs.
			pl.addParameter("@ErrMsg",System.Data.SqlDbType.NVarChar,500);
			pl.addParameter("@RegisterID",System.Data.SqlDbType.VarChar,50,RegisterID);
			pl.addParameter("@corporation",System.Data.SqlDbType.VarChar,50,corporation);
			pl.addParameter("@generalManager",System.Data.SqlDbType.VarChar,20,generalManager);
			DataTable dt=new DataTable();
			ReturnCode re=COSystemLib.DataSource.RunProc("Register_Member_RetakePwd",pl,dt);
			// A positive code means the procedure returned the member row, and the summary becomes
			// its decrypted password.
			if(re.Code>0)
				re.Summary=PublicFuction.Decrypt(dt.Rows[0]["Password"].ToString());
			// Codes of -9010 and below take the summary from the @ErrMsg parameter instead of the
			// procedure's own message.
			if(re.Code<=-9010)
				re.Summary=pl.getParameter(0).Value.ToString();
			return re;
		}


		//添加
		public ReturnCode Add(Hashtable ht)
		{
			ReturnCode re=new ReturnCode();
			// Any exception in the body, including duplicate keys in ht.Add or a null value
			// reaching ToString, ends as code -99 with the exception message.
			try
			{
			if(ht["RegisterID"]!=null)
			{
				// ChkMember returns -1 for an empty or unknown account, so only a positive ID
				// blocks the insert with -10.
				int ChkID=this.ChkMember(ht["RegisterID"].ToString());

				if(ChkID >0)
				{
					re.Code =-10;
					re.Summary="已经存在账号"+ht["RegisterID"].ToString()??"" ;
					return re;
				}
			}
			
			//密码加密
			if(ht["PassWord"]!=null)
			{
				// Changes the caller's Hashtable in place; after Add returns, ht holds the
				// encrypted password and the extra IsMember, CardID, IP and MAC keys.
				ht["PassWord"]=PublicFuction.Encrypt(ht["PassWord"].ToString());
			}
			// For MemberType "2" a missing CardID defaults to the account name; an existing CardID
			// is kept.
			if(ht["MemberType"] != null && ht["MemberType"].ToString().Equals("2"))
			{
				if(ht["CardID"] == null && ht["RegisterID"] != null)
				{

					ht.Add("CardID",ht["RegisterID"].ToString());
				}
			}

					
			// Builds an OR list from any non-empty MemberName, MemberID, EntName and WorkCompany;
			// for example MemberName "X" and WorkCompany "X" give "A.MemberCompanyName='X' OR
			// A.MemberCompanyName='X'".
			string strWhere = !(ht["MemberName"]  == null || ht["MemberName"].ToString().Equals(""))  ?  " A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["MemberName"].ToString())+"' ":"";
			strWhere+= !(ht["MemberID"]  == null || ht["MemberID"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") + " A.MemberCompanyID='"+PublicFuction.CStrToSqlStr( ht["MemberID"].ToString())+"' ":"";
			strWhere+= !(ht["EntName"]  == null || ht["EntName"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") +" A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["EntName"].ToString())+"' ":"";
			strWhere+= !(ht["WorkCompany"]  == null || ht["WorkCompany"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") + " A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["WorkCompany"].ToString())+"' ":"";

			// IsMember becomes 1 only when exactly one company row matches; zero or several
			// matches leave any supplied IsMember value unchanged.
			if(!strWhere.Equals("") &&  this.QueryMemberCompany(" And ("+strWhere+") \n").Rows.Count==1)
			{
				if(ht["IsMember"] != null)
				{
					ht["IsMember"] = 1;
				}
				else
				{
					ht.Add("IsMember",1);
				}	
			}


			
				System.Text.StringBuilder sbField=new System.Text.StringBuilder();
				System.Text.StringBuilder sbValue=new System.Text.StringBuilder();

				System.Text.StringBuilder sb=new System.Text.StringBuilder();



				// The insert and the SCOPE_IDENTITY select share one transaction, and the new ID
				// comes back as the only result set.
				sb.Append("Begin Transaction \n"+
					"Insert Into Register_Member\n(");
			

				// ht.Add throws if the caller already supplied IP or MAC, which the catch turns
				// into -99.
				ht.Add("IP",HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString());
				ht.Add("MAC",this.GetMAC());

				IDictionaryEnumerator myEnumerator = ht.GetEnumerator();

				// Columns and values are appended in the same pass, so they stay aligned whatever
				// order the Hashtable enumerates in; spaces are stripped from each column name.
				while (myEnumerator.MoveNext())
				{
					sbField.Append("["+PublicFuction.CStrToSqlStr(myEnumerator.Key.ToString()).Replace(" ","")+"],");
					// Empty values are stored as '' rather than NULL, unlike Edit, which writes
					// NULL for blank values.
					if(!myEnumerator.Value.ToString().Equals(""))
					{
						sbValue.Append("'"+PublicFuction.CStrToSqlStr(myEnumerator.Value.ToString())+"',");
					}
					else
					{
						sbValue.Append("'',");
					}
				}
			

				// Never empty at this point because IP and MAC were just added; Substring drops
				// the trailing comma from each list.
				if(!sbField.ToString().Equals(""))
				{
					sb.Append(sbField.ToString().Substring(0,sbField.ToString().Length-1)+"\n"+
						")Values(\n"+
						sbValue.ToString().Substring(0,sbValue.ToString().Length-1)+")\n"+
						"Select SCOPE_IDENTITY() \n");
				}

				sb.Append("Commit Transaction");

				DataTable dt=new DataTable();
				re=COSystemLib.DataSource.Query(sb.ToString(),null,dt);

				// The new identity becomes the return code, so a successful insert returns the new
				// member ID; no result row gives -20.
				if(dt.Rows.Count>0)
				{
					re.Code=PublicFuction.CNullToInt(dt.Rows[0][0]);
				}
				else
				{
					
				 re.Code=-20;
				}
			}
			catch(Exception e)
			{
				re.Code=-99;
				re.Summary=e.Message;
				
			}
			return re;
		}

		//编辑
		public ReturnCode Edit(Hashtable ht,string ID)
		{
			string strWhere="";
			// Same single-company test as Add, but a match is also copied into Session["IsMember"]
			// so the current session sees the new status.
			strWhere+= !(ht["MemberName"]  == null || ht["MemberName"].ToString().Equals(""))  ?  " A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["MemberName"].ToString())+"' ":"";
			strWhere+= !(ht["MemberID"]  == null || ht["MemberID"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") + " A.MemberCompanyID='"+PublicFuction.CStrToSqlStr( ht["MemberID"].ToString())+"' ":"";
			strWhere+= !(ht["EntName"]  == null || ht["EntName"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") +" A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["EntName"].ToString())+"' ":"";
			strWhere+= !(ht["WorkCompany"]  == null || ht["WorkCompany"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") + " A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["WorkCompany"].ToString())+"' ":"";

			if(!strWhere.Equals("") &&  this.QueryMemberCompany(" And ("+strWhere+") \n").Rows.Count==1)
			{
				if(ht["IsMember"] != null)
				{
					ht["IsMember"] = 1;
				}
				else
				{
					ht.Add("IsMember",1);
				}
				System.Web.HttpContext.Current.Session["IsMember"] = ht["IsMember"].ToString();
			}

			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			string strSql="Begin Transaction \n"+
				"Update Register_Member Set "			
				;
			IDictionaryEnumerator myEnumerator = ht.GetEnumerator();

			while (myEnumerator.MoveNext())
			{
				// Keys are written as bracketed column names as given; values have quotes doubled,
				// and blank or whitespace-only values become NULL.
				sb.Append("\n ["+myEnumerator.Key.ToString()+"]=");
				if(!myEnumerator.Value.ToString().Trim().Equals(""))
				{
					sb.Append("'"+myEnumerator.Value.ToString().Replace("'","''")+"',");
				}
				else
				{
					sb.Append("Null,");
				}
			}

			if(!sb.ToString().Equals(""))
			{
				// Substring drops the last comma; the row is chosen by the @ID parameter bound as
				// BigInt below.
				strSql+=sb.ToString().Substring(0,sb.ToString().Length-1)+" \n Where ID=@ID \n";
			}
		
			strSql+="Commit Transaction";

			ParameterList pl=new ParameterList();
			pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 8, ID);

			ReturnCode re=COSystemLib.DataSource.Execute(strSql,pl);
			// Logging happens only after a successful update that includes MemberName and while
			// Session["UserID"] is set, which the member-side WEBUserID does not satisfy.
			if(re.Code>0 && ht["MemberName"] != null && HttpContext.Current.Session["UserID"] != null)
				new SystemOperationLog().add("修改会员注册信息:"+ht["MemberName"].ToString()+",学习班编号:"+ID);
				
			return re;
		}
		//编辑
		public ReturnCode Edit2(Hashtable ht,string ID)
		{
			// Behaves like Edit except that IsLunch and IsDinner are folded into a single MealsStr
			// column instead of being written as columns.
			string strWhere="";
			strWhere+= !(ht["MemberName"]  == null || ht["MemberName"].ToString().Equals(""))  ?  " A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["MemberName"].ToString())+"' ":"";
			strWhere+= !(ht["MemberID"]  == null || ht["MemberID"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") + " A.MemberCompanyID='"+PublicFuction.CStrToSqlStr( ht["MemberID"].ToString())+"' ":"";
			strWhere+= !(ht["EntName"]  == null || ht["EntName"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") +" A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["EntName"].ToString())+"' ":"";
			strWhere+= !(ht["WorkCompany"]  == null || ht["WorkCompany"].ToString().Equals(""))  ?  (strWhere.Equals("") ? "" : " OR ") + " A.MemberCompanyName='"+PublicFuction.CStrToSqlStr( ht["WorkCompany"].ToString())+"' ":"";

			if(!strWhere.Equals("") &&  this.QueryMemberCompany(" And ("+strWhere+") \n").Rows.Count==1)
			{
				if(ht["IsMember"] != null)
				{
					ht["IsMember"] = 1;
				}
				else
				{
					ht.Add("IsMember",1);
				}
				System.Web.HttpContext.Current.Session["IsMember"] = ht["IsMember"].ToString();
			}

			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			string strSql="Begin Transaction \n"+
				"Update Register_Member Set "			
				;
			IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
			bool mealsAdded = false;

			while (myEnumerator.MoveNext())
			{
                // The first of the two meal keys seen writes MealsStr from both values and
                // mealsAdded stops the second from writing it again; for example IsLunch "1" and
                // IsDinner "0" give MealsStr '10'.
                if (myEnumerator.Key.ToString() == "IsLunch" || myEnumerator.Key.ToString() == "IsDinner")
                {
                    if (!mealsAdded)
                    {
                        sb.Append("\n [MealsStr]='" + PublicFuction.CNullToInt(ht["IsLunch"]).ToString() + PublicFuction.CNullToInt(ht["IsDinner"]).ToString() + "',");
                        mealsAdded = true;
                    }
                }
                else
                {
                    sb.Append("\n [" + myEnumerator.Key.ToString() + "]=");
                    if (!myEnumerator.Value.ToString().Trim().Equals(""))
                    {
                        sb.Append("'" + myEnumerator.Value.ToString().Replace("'", "''") + "',");
                    }
                    else
                    {
                        sb.Append("Null,");
                    }
                }
				
			}

			if(!sb.ToString().Equals(""))
			{
				strSql+=sb.ToString().Substring(0,sb.ToString().Length-1)+" \n Where ID=@ID \n";
			}
		
			strSql+="Commit Transaction";

			ParameterList pl=new ParameterList();
			pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 8, ID);

			ReturnCode re=COSystemLib.DataSource.Execute(strSql,pl);
			if(re.Code>0 && ht["MemberName"] != null && HttpContext.Current.Session["UserID"] != null)
				new SystemOperationLog().add("修改会员注册信息:"+ht["MemberName"].ToString()+",学习班编号:"+ID);
				
			return re;
		}

		public ReturnCode AddOrEdit(Hashtable ht,int ID)
		{
			// Builds the match key from Mobile and MemberName and, unless GetRegType() returns 4,
			// also CardID and FatherMemberID; empty values are left out of the key.
			string strSql="";
			if(PublicFuction.CNullToStr(ht["Mobile"])!="")
				strSql+=" and Mobile='"+ht["Mobile"].ToString().Replace("'","''")+"'";
            if (PublicFuction.CNullToStr(ht["MemberName"]) != "")
                strSql += " and MemberName='" + ht["MemberName"].ToString().Replace("'","''") + "'";
			if(this.GetRegType()!=4)
			{
                if (PublicFuction.CNullToStr(ht["CardID"]) != "")
					strSql+=" and CardID='"+ht["CardID"].ToString().Replace("'","''")+"'";
				if(PublicFuction.CNullToStr(ht["FatherMemberID"])!="")
					strSql+=" and FatherMemberID='"+ht["FatherMemberID"].ToString().Replace("'","''")+"'";
			}
			
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
			string strSql1="";
			// A positive ID updates that row directly and skips the duplicate lookup.
			if(ID>0)
			{
				strSql1="Begin Transaction \n"+
					"Update Register_Member Set ";
				while (myEnumerator.MoveNext())
				{
					// The ID key is never written as a column; every other value is stored as a
					// quoted string, and empty values become '' rather than NULL.
					if(myEnumerator.Key.ToString()!="ID")
						strSql1+=" ["+myEnumerator.Key.ToString()+"]='"+myEnumerator.Value.ToString().Replace("'","''")+"',";
				}
				strSql1=strSql1.TrimEnd(',')+" Where ID="+ID+" \n";
				strSql1+="Commit Transaction";
				// ht["ID"] is set only after the loop, because changing the Hashtable during
				// enumeration would invalidate the enumerator.
				ht["ID"]=ID;
			}
			else
			{
				// With no key fields the lookup is skipped, dtt stays empty and the code falls
				// through to an insert.
				bool hasKey=strSql!="";
				strSql="select ID from Register_Member where 1=1 "+strSql;
				DataTable  dtt=new DataTable();
				if(hasKey)
					COSystemLib.DataSource.Query(strSql,null,dtt);
				// When several members match the key, only the first returned row is updated.
				if(dtt!=null && dtt.Rows.Count>0)
				{
					strSql1="Begin Transaction \n"+
						"Update Register_Member Set ";
					while (myEnumerator.MoveNext())
					{
						if(myEnumerator.Key.ToString()!="ID")
							strSql1+=" ["+myEnumerator.Key.ToString()+"]='"+myEnumerator.Value.ToString().Replace("'","''")+"',";
					}
					strSql1=strSql1.TrimEnd(',')+" Where ID="+PublicFuction.CNullToInt(dtt.Rows[0]["ID"])+" \n";
					strSql1+="Commit Transaction";
					ht["ID"]=PublicFuction.CNullToInt(dtt.Rows[0]["ID"]);
				}
				else
				{
					string field="";
					string value="";
					while (myEnumerator.MoveNext())
					{
						if(myEnumerator.Key.ToString()!="ID")
						{
							field+=" ["+myEnumerator.Key.ToString()+"],";
							value+="'"+myEnumerator.Value.ToString().Replace("'","''")+"',";
						}
					}
					// The insert ends with SCOPE_IDENTITY so the new ID comes back as a result row
					// for the lines below.
					strSql1="Begin Transaction \n "+
						" insert into Register_Member("+field.TrimEnd(',')+") " +
						"  \n select "+value.TrimEnd(',')+" Select SCOPE_IDENTITY() \n Commit Transaction";
				}
			}
			
			DataTable dt=new DataTable();
			ReturnCode re=COSystemLib.DataSource.Query(strSql1.ToString(),null,dt);
			// After an insert, ht["ID"] is overwritten with the returned identity; for updates it
			// keeps the ID set above unless the batch itself returns a row.
			if(dt!=null && dt.Rows.Count>0)
				ht["ID"]=PublicFuction.CNullToInt(dt.Rows[0][0]);

			return re;
		}
		//修改登录密码
		//oldpassword:原密码 password:新密码
		public ReturnCode PassWord(string oldpassword,string password)
		{
			ReturnCode re=new ReturnCode();
			// An expired session gives WEBUserID null; CNullToInt64 then yields an ID that matches
			// no member, and the timeout message is returned.
			DataTable dt=this.Query(" And A.ID="+PublicFuction.CNullToInt64(System.Web.HttpContext.Current.Session["WEBUserID"]))	;		
			if(dt.Rows.Count<1)
			{
					re.Code=-10;
					re.Summary="用户已超时,请重新登录!";
					return re;
			}

			// Compares the encrypted stored value with the encrypted old password, which works
			// only if Encrypt returns the same text for the same input.
			if(!dt.Rows[0]["PassWord"].ToString().Equals(PublicFuction.Encrypt(oldpassword)))
			{
				re.Code=-20;
				re.Summary="旧密码不正确!";
				return re;
			}
	
			
			Hashtable ht =new Hashtable();
			ht.Add("PassWord",PublicFuction.Encrypt(password));

			// Edit receives only PassWord, so its company-match block finds no name keys and skips
			// the Session["IsMember"] update.
			return this.Edit(ht,System.Web.HttpContext.Current.Session["WEBUserID"].ToString());
		}

		//查询学员注册
		public DataTable GetRegisterMember(string Content,string EntAddress,string BeginRegisterDate,string EndRegisterDate,string TrainingClassIDs,string Status,string memberTypes,string isHotels,string orderby,string ViewDept)
		{
			// Builds a condition fragment sent to the procedure as a parameter of at most 2000
			// characters; Content, EntAddress and ViewDept must not be null because Trim is called
			// on them.
			string strCondition = string.Empty;
			if(!string.IsNullOrEmpty(ViewDept.Trim()))
				strCondition += "  and map.ViewDept = " + PublicFuction.CNullToInt64(ViewDept.Trim())+" \n";
			if(!string.IsNullOrEmpty(Content.Trim()))
				strCondition += "  and e.Content like '%"+Content.Trim().Replace("'","''")+"%' \n";
			if(!string.IsNullOrEmpty(EntAddress.Trim()))
				strCondition += "  and b.EntAddress like '%"+EntAddress.Trim().Replace("'","''")+"%' \n";
			
			if(BeginRegisterDate!="")
				strCondition+=" and e.RegisterDate >='"+BeginRegisterDate.Replace("'","''")+"' \n";
			if(EndRegisterDate!="")
				strCondition+=" and e.RegisterDate <='"+EndRegisterDate.ToString().Replace("'","''")+" 23:59:59' \n";
			if(TrainingClassIDs!="")
				strCondition+=" and d.ID in("+NumberList(TrainingClassIDs)+" ) \n";					
			if(Status!="")
				strCondition+=" and e.Status in ("+NumberList(Status)+")\n";
            // "1" selects rows whose memberType is above 1 and "2" selects rows equal to 1, with
            // NULL counted as 1; any other value adds no filter.
            if (memberTypes !="")
            {
                if (memberTypes == "1")
                {
                    strCondition += "and  isnull( a2.memberType ,1) >1\n";
                }
                else if (memberTypes == "2")
                {
                    strCondition += "and  isnull( a2.memberType ,1) =1\n";
                }
            }
			if(isHotels!="")
				strCondition+=" and a.IsHotel in("+NumberList(isHotels)+") \n";
			
			string strOrderBy = string.Empty;

			// Accepts only comma-separated column names with optional dots and asc or desc, for
			// example "e.RegisterDate desc, a.ID"; anything else, such as text with parentheses,
			// falls back to ordering by e.RegisterID.
			if(!string.IsNullOrEmpty(orderby) && System.Text.RegularExpressions.Regex.IsMatch(orderby,@"^\s*[\w\.]+(\s+(asc|desc))?(\s*,\s*[\w\.]+(\s+(asc|desc))?)*\s*$",System.Text.RegularExpressions.RegexOptions.IgnoreCase))
			{
				strOrderBy = strOrderBy+" Order by "+orderby ;
			}
			else
			{
				strOrderBy+=" Order by e.RegisterID";
			}

			ParameterList pl=new ParameterList();
			pl.addParameter("@Condition",System.Data.SqlDbType.NVarChar,2000,strCondition);
			pl.addParameter("@OrderBy",System.Data.SqlDbType.NVarChar,800,strOrderBy);
			DataTable dt=new DataTable();
			COSystemLib.DataSource.RunProc("Register_MemberRegister_QueryForReport",pl,dt);
			return dt;
		}

		//逗号分隔的编号逐个转成数字，条件中只留数字
		private static string NumberList(string ids)
		{
			// Splits on commas, converts each trimmed piece with CNullToInt64 and rejoins; for
			// example "3, 12" becomes "3,12", and the output holds only the text of Int64 values
			// separated by commas.
			return string.Join(",",Array.ConvertAll(ids.Split(','),id=>PublicFuction.CNullToInt64(id.Trim()).ToString()));
		}

		public DataTable GetMemberMobile(string QueryCondition)
		{
			// Returns distinct member mobiles reached through enrolment, class registration, class
			// and register; conditions may use the aliases a through e.
			string strSql = "Select distinct b.Mobile Mobile \n"+
				"From Register_TrainingClassStudent a \n"+ 
				"left join Register_Member b on a.MemberID = b.ID \n"+
				"left join Register_MemberRegisterTrainingClass c on a.MemberRegisterTrainingClassID = c.ID\n"+ 
				"left join Register_TrainingClass d on c.TrainingClassID = d.ID\n"+
				"left join Register_MemberRegister e on c.MemberRegisterID = e.ID\n"+
				"where 1=1 \n" ;
				
			// A null condition passes this test, and concatenating null adds nothing, so it
			// behaves like an empty one.
			if(QueryCondition !="")
			{
				strSql +=QueryCondition;
			}
			DataTable dt =new DataTable();
			ReturnCode re = COSystemLib.DataSource.Query(strSql,null,dt);
			return dt;
		}

		/****根据手机号码查询手机*/
		public DataTable QueryMobile(string Conditon)
		{ 

			// Reads only Register_Member, aliased b, so condition fragments must use that alias or
			// bare column names.
			string strSql="Select distinct b.Mobile Mobile \r\n"+
				"From Register_Member b \n"+
				"Where 1=1 \n";            

			if(Conditon!=null)
				strSql+=Conditon;

			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql,null,dt);
			return dt;
		}


		//统计报表 会员信息
		public DataTable StatAge(string Condition)
		{
			System.Text.StringBuilder strSql=new System.Text.StringBuilder();
			strSql.AppendLine(" declare @amountAll int");
			// The condition is appended with no leading space here, so it must start with one; it
			// is applied twice, to the total and to the grouped rows, both with alias z.
			strSql.AppendLine(" select @amountAll=Count(*) from Register_Member z where 1=1"+Condition);

			// Rate is the bucket's share of the total, rounded to two decimals; for example 25 of
			// 200 members gives 12.50. With a total of 0 the grouped query has no rows, so no
			// division occurs.
			strSql.AppendLine(" select count(*) as amount,b.Age,cast(100.00* Count(*)/@amountAll as decimal(5,2))  as rate,@amountAll as AmountAll from");
			strSql.AppendLine("( ");
			// Age is DATEDIFF in years, which counts year boundaries, so someone born on Dec 31
			// counts one year older on Jan 1; ages below 0, above 100 or NULL go to the unknown
			// bucket.
			strSql.AppendLine("     select case	when yearsOld< 0 or yearsOld is null or yearsOld > 100 then '未知' ");
			strSql.AppendLine("                 when yearsOld<=15 then '0-15'   when yearsOld<=20 then '16-20' when yearsOld<=25 then '21-25'");
			strSql.AppendLine("                 when yearsOld<=30 then '26-30'  when yearsOld<=35 then '31-35' when yearsOld<=40 then '36-40'");
			strSql.AppendLine("                 when yearsOld<=45 then '41-45'  when yearsOld<=50 then '46-50' when yearsOld<=55 then '51-55'");
			strSql.AppendLine("                 when yearsOld<=60 then '56-60'  when yearsOld<=65 then '61-65' when yearsOld<=70 then '66-70'");
			strSql.AppendLine("                 when yearsold >70 and yearsold<=100 then '71-100'");
			strSql.AppendLine("             end as Age,* ");
			strSql.AppendLine("     from ( select  datediff(year,BirthDay,getdate()) as yearsOld,* from register_member z where 1=1 "+Condition+" ) a");
			strSql.AppendLine(")b");
			// Buckets are sorted by their text label, not numerically.
			strSql.AppendLine("group by b.Age order by b.Age ");
			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql.ToString(),null,dt);

			return dt;
			
		}

		public DataTable StatSex(string Condition)
		{
			System.Text.StringBuilder strSql=new System.Text.StringBuilder();
			strSql.AppendLine(" declare @amountAll int");
			// Same total-then-group pattern as StatAge; a NULL or empty sex value is grouped under
			// the unknown label.
			strSql.AppendLine(" select @amountAll=Count(*) from Register_Member z  where 1=1 "+Condition);
			strSql.AppendLine(" select a.SexName as sex,count(*) as amount,cast(count(*)*100.00/@amountAll as decimal(5,2)) as rate");
			strSql.AppendLine(" from (	select case when sex is null or sex ='' then '未知' else sex end as sexName ,* from Register_Member z where 1=1 "+Condition+" )a");
			strSql.AppendLine(" group by a.SexName order by a.SexName ");
			strSql.AppendLine(""); 
			strSql.AppendLine("");
			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql.ToString(),null,dt);
			return dt;			
		}

		public DataTable StatJobTitle(string Condition)
		{
			System.Text.StringBuilder strSql=new System.Text.StringBuilder();
			strSql.AppendLine("declare @amountAll int");
			// Groups members by JobTitle and joins the lookup name afterwards; JobTitle 0 is
			// labelled as "other", and values with no lookup row keep a NULL name.
			strSql.AppendLine("select @amountAll=Count(*) from Register_Member z  where 1=1 "+Condition);
			strSql.AppendLine("select a.jobTitle,a.amount, cast(a.amount*100.00/@amountAll as decimal(5,2)) as rate,");
			strSql.AppendLine("       case a.JobTitle when  0 then '其他' else c.ParamValueName end as JobTitleName");
			strSql.AppendLine("from ");
			strSql.AppendLine(" ( ");
			strSql.AppendLine("     select jobTitle,count(*) as amount");
			strSql.AppendLine("     from  ( select * from Register_Member z where 1=1 "+Condition+" ) as b	");
			strSql.AppendLine("     group by  jobTitle");
			strSql.AppendLine(" ) as a ");
			strSql.AppendLine("Left Join System_ParamValue c on a.JobTitle = c.ParamValueID and c.ParamTypeID = '10400501'");
			// Rows whose lookup orderid is numeric come first, ordered by orderid; unmatched
			// titles have a NULL orderid and sort after them.
			strSql.AppendLine("order by isnumeric(c.orderid) desc,c.orderid ");
			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql.ToString(),null,dt);
			return dt;			
		}

		public DataTable StatEducation(string Condition)
		{
			System.Text.StringBuilder strSql=new System.Text.StringBuilder();
			strSql.AppendLine(" declare @amountAll int");
			// Mirrors StatJobTitle for Education with its own lookup type, without a special label
			// for 0.
			strSql.AppendLine(" select @amountAll=Count(*) from Register_Member z  where 1=1 "+Condition);
			strSql.AppendLine(" ");
			strSql.AppendLine(" select a.Education, a.amount, cast(a.amount*100.00/@amountAll as decimal(5,2)) as rate,c.ParamValueName as EducationName");
			strSql.AppendLine(" from ");
			strSql.AppendLine("   (  ");
			strSql.AppendLine("         select Education,count(*) as amount");
			strSql.AppendLine("         from (	select * from Register_Member z  where 1=1 "+Condition+" ) b	");
			strSql.AppendLine("         group by  Education");
			strSql.AppendLine("   ) as a ");
			strSql.AppendLine(" Left Join System_ParamValue c on a.Education = c.ParamValueID and c.ParamTypeID = '5'");
			strSql.AppendLine(" order by   isnumeric(c.orderid) desc,c.orderid ");
			strSql.AppendLine("");

			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query(strSql.ToString(),null,dt);
			return dt;			
		}

		//新增按条件查询会员
		public DataTable GetMemberInfo(string Condition)
		{
			// Returns all columns of Register_Member; the condition is appended directly and must
			// start with "and".
			string strSql = "select * from Register_Member where 1=1 "+Condition;
			DataTable dt=new DataTable();
			COSystemLib.DataSource.Query (strSql,null,dt);
			return dt;
		}

		//导入会员信息
		//Register_Member_ByPhoneUp
		public ReturnCode UpPhoneMember(ParameterList pl)
		{						
			// Passes the caller's parameter list to the import procedure unchanged and returns its
			// code.
			ReturnCode re=COSystemLib.DataSource.RunProc("Register_Member_ByPhoneUp",pl);
			return re;
		}
		/// <summary>
		/// 获取注册信息输入框
		/// 0代表全显示
		/// ----------------------------------------------------
		/// ---------------------0--不显示--1--可以填----2--必填
		/// </summary>
		public int GetRegType()
		{
			// Reads the value list of one parameter type: any row with ParamValueID 9 returns 0,
			// otherwise the ParamValue of the row with ParamValueID 0 is returned as an int, and
			// no rows or no match also return 0.
			COSystemLib.Ado.SystemParamValue addpam=new COSystemLib.Ado.SystemParamValue();
			DataTable dt=addpam.queryParam(10403015);
			if(dt!=null && dt.Rows!=null && dt.Rows.Count>0)
			{
				
				// The ParamValueID 9 check runs first, so its presence wins over whatever the row
				// with ParamValueID 0 holds.
				DataRow[] drs = dt.Select(" ParamValueID=9");
				if(drs.Length>0)
					return 0;
				drs = dt.Select(" ParamValueID=0");
				if(drs.Length>0)
					return PublicFuction.CNullToInt(drs[0]["ParamValue"]);
			}
			return 0;
		}

		
	}
}
