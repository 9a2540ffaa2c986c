/*
 * Reads and writes member registration data: the member row in Register_CompanyMember, its status
 * row, project tables, a record table and a change-log table, all through DataSource. The
 * NameValueCollection saves (Save, SocSave, SuppSave, PersonSave) insert a status row and a member
 * row in one transaction when the incoming ID is zero or negative, or build an update otherwise,
 * and they return the new ID through the ref argument. Project saves and deletes call
 * UpdateNumArea, which rebuilds the member's project counts and areas from the SonProperty XML of
 * all its projects. Several update paths load the current entity through GetEntity first, so a
 * SaveLogs-style method can record which fields changed. The print path turns stored OtherContact
 * XML into HTML table rows for a report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml.Linq;
using System.Collections.Specialized; 
using System.Text.RegularExpressions;
using System.Security;
using System.Web;

using COSystemLib;
using COSystemLib.Base;

namespace RegisterManager.CompanyMember
{
    /// <summary>
    /// CompanyMember
    /// </summary>
    public class CompanyMember
    {
        public int Status = 0;

        /// <summary>
        /// Inserts when companyMemberID is zero or negative and updates the row with that ID
        /// otherwise; after an insert, companyMemberID receives the new identity. Only keys shaped
        /// like identifiers become columns, and the keys in the skip lists are either handled
        /// separately or ignored. The returned ReturnCode comes directly from DataSource.Query.
        /// </summary>
        public ReturnCode Save(NameValueCollection data, ref long companyMemberID, long memberID,  long createUserID)
        {
            // Holds the whole batch that is sent in one Query call, whether that is the
            // transactional insert or the status updates followed by the member update.
            System.Text.StringBuilder sqlstr = new System.Text.StringBuilder();

            // On insert this collects "Col," entries for the column list; on update it collects
            // "Col=@Col," assignments. The trailing comma is trimmed when the SQL is formatted.
            System.Text.StringBuilder columnstr = new System.Text.StringBuilder();
            // Used only on the insert path, where it is appended in step with columnstr so that
            // the value list stays aligned with the column list.
            System.Text.StringBuilder valuestr = new System.Text.StringBuilder();

            // A single parameter list serves every statement in the batch, so the status updates
            // and the member update share names such as @ID.
            ParameterList parameterList = new ParameterList();
            
            if (companyMemberID <= 0)
            {
                // step decides whether the extra-contact list is rebuilt. Only the exact text
                // "step1" does this on insert.
                string  step = PublicFuction.CNullToStr(data["step"]);
                if (step == "step1")
                {
                    // The five ContactXxx1 fields arrive as parallel comma-separated lists, one
                    // entry per extra contact, in matching positions.
                    string ContactName = data["ContactName1"];
                    string ContactTelephone = data["ContactTelephone1"];
                    string ContactMobile = data["ContactMobile1"];
                    string ContactMail = data["ContactMail1"];
                    string ContactJob = data["ContactJob1"];


                    // OtherContact is not written at all when ContactName1 is missing or empty.
                    // When ContactName1 is present, the other four fields must also be present,
                    // because Split is called on each of them without a null check.
                    if (!string.IsNullOrEmpty(ContactName))
                    {
                        string[] ContactNameArr = ContactName.Split(',');
                        string[] ContactTelephoneArr = ContactTelephone.Split(',');
                        string[] ContactMobileArr = ContactMobile.Split(',');
                        string[] ContactMailArr = ContactMail.Split(',');
                        string[] ContactJobArr = ContactJob.Split(',');
                        StringBuilder otherStr = new StringBuilder("<Root>");
                        // The loop length comes from the name list, so every other list needs at
                        // least as many entries. Names "A,B" with telephones "1" make index 1
                        // throw IndexOutOfRangeException, and a comma inside any single value
                        // shifts every later entry in that list.
                        for (int i = 0; i < ContactNameArr.Length; i++)
                        {
                            // SecurityElement.Escape turns <, >, &, quote and apostrophe into
                            // entities, so each value stays inside its attribute. Names "A,B" with
                            // matching lists give <Root><Item ContactName="A" .../><Item
                            // ContactName="B" .../></Root>.
                            otherStr.AppendFormat("<Item ContactName=\"{0}\"  ContactTelephone=\"{1}\"  ContactMobile=\"{2}\"  ContactMail=\"{3}\" ContactJob=\"{4}\"/>", SecurityElement.Escape(ContactNameArr[i]), SecurityElement.Escape(ContactTelephoneArr[i]), SecurityElement.Escape(ContactMobileArr[i]), SecurityElement.Escape(ContactMailArr[i]), SecurityElement.Escape(ContactJobArr[i]));
                        }
                        otherStr.Append("</Root>");
                        // OtherContact is added before the key loop, so it leads both the column
                        // list and the value list.
                        columnstr.Append("OtherContact,");
                        valuestr.Append("@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }

                }
                // Every other identifier-shaped key becomes a column holding the trimmed form
                // text. AllKeys order decides the column order, and columnstr and valuestr are
                // appended together so they cannot drift apart.
                foreach (string key in data.AllKeys)
                {
                    // Only keys made of identifier characters get through, because the key text is
                    // spliced into the SQL as a bare column name.
                    if (!IsColumnName(key))
                        continue;
                    // These keys are never written as member columns on insert. The ContactXxx1
                    // lists were already folded into OtherContact above, and MemberNo and
                    // MemberType are not stored here at all; the new status row gets MemberType 1
                    // from the SQL text.
                    if (key == "step" || key == "MemberNo" ||  key == "CompanyMemberID" || key == "num" || key == "MemberType"
                        || key == "ContactName1" || key == "ContactTelephone1" || key == "ContactMobile1" || key == "ContactMail1" || key == "ContactJob1")
                        continue;
                    columnstr.Append(key + ",");
                    valuestr.Append("@" + key + ",");
                    // Trim throws NullReferenceException if a key is present in the collection
                    // with a null value.
                    parameterList.addParameter("@" + key, data[key].Trim());
                }
                
                // CreateUserID is appended after all form columns. valuestr then ends in
                // "@CreateUserID ,", and TrimEnd(',') removes only the comma; the space that
                // remains inside the values list is harmless.
                columnstr.Append("CreateUserID,");
                valuestr.Append("@CreateUserID ,");
                parameterList.addParameter("@CreateUserID", createUserID.ToString());


                // {0} and {1} are the column and parameter lists, and {2} (memberID) and {3}
                // (Status) are formatted into the text as numbers. The status row goes first
                // because its SCOPE_IDENTITY becomes the member row's StatusID. The member
                // insert's own SCOPE_IDENTITY is the result set read back below. An error in the
                // TRY block rolls back both inserts and the log procedure call, and RAISERROR at
                // severity 16 passes the message on to the caller.
                sqlstr.AppendFormat(@" 
                begin try
                   begin tran
                       insert into Register_CompanyMember_Status(MemberType,MemberID,[status],SubmitDate) values(1,{2},{3},getdate());
                       declare @StatusID bigint;
                       set @StatusID = SCOPE_IDENTITY(); 
                       insert into Register_CompanyMember({0},MemberID,StatusID) values({1},{2},@StatusID);select SCOPE_IDENTITY();
                       exec Register_CompanyMember_StatusLog_Save @MemberIDs='{2}',@StatusType=1,@Status=0,@CheckRemark='填写企业基本情况';
                    commit tran 
                    end try
                    begin catch
                       rollback tran
                        declare @mess nvarchar(200)
                       set @mess = error_message();
                       RAISERROR (@mess, 16, 1);
                    end catch
                ", columnstr.ToString().TrimEnd(','), valuestr.ToString().TrimEnd(','), memberID, Status);
            }
            else
            {
                // step starts as null and is set only when the loop meets the "step" key. Keys
                // that come before "step" in AllKeys are therefore converted as if no step had
                // been given.
                string step = null;
                foreach (string key in data.AllKeys)
                {
                    if (!IsColumnName(key))
                        continue;
                    // None of these keys becomes a SET entry. Only "step" has an effect here,
                    // because it records the step and may trigger the OtherContact rebuild.
                    if (key == "step" || key == "MemberNo" || key == "num" || key == "CompanyMemberID" || key == "MemberType"
                        || key == "ContactName1" || key == "ContactTelephone1" || key == "ContactMobile1" || key == "ContactMail1" || key == "ContactJob1")
                    {
                        if (key == "step")
                        {
                            step = data[key];
                            // On step1 the contact list is rewritten every time. An empty
                            // ContactName1 clears the list instead of leaving the stored value in
                            // place.
                            if (step == "step1")
                            {
                                // The contact fields are read when the loop reaches "step", so
                                // their own position among the keys does not matter.
                                string ContactName = data["ContactName1"];
                                string ContactTelephone = data["ContactTelephone1"];
                                string ContactMobile = data["ContactMobile1"];
                                string ContactMail = data["ContactMail1"];
                                string ContactJob = data["ContactJob1"];


                                // The non-empty branch has the same preconditions as on insert:
                                // the four companion lists must be present and at least as long as
                                // the name list.
                                if (!string.IsNullOrEmpty(ContactName))
                                {
                                    string[] ContactNameArr = ContactName.Split(',');
                                    string[] ContactTelephoneArr = ContactTelephone.Split(',');
                                    string[] ContactMobileArr = ContactMobile.Split(',');
                                    string[] ContactMailArr = ContactMail.Split(',');
                                    string[] ContactJobArr = ContactJob.Split(',');
                                    StringBuilder otherStr = new StringBuilder("<Root>");
                                    for (int i = 0; i < ContactNameArr.Length; i++)
                                    {
                                        otherStr.AppendFormat("<Item ContactName=\"{0}\"  ContactTelephone=\"{1}\"  ContactMobile=\"{2}\"  ContactMail=\"{3}\"  ContactJob=\"{4}\"/>", SecurityElement.Escape(ContactNameArr[i]), SecurityElement.Escape(ContactTelephoneArr[i]), SecurityElement.Escape(ContactMobileArr[i]), SecurityElement.Escape(ContactMailArr[i]), SecurityElement.Escape(ContactJobArr[i]));
                                    }
                                    otherStr.Append("</Root>");
                                    // The update form of the entry, "OtherContact=@OtherContact,",
                                    // is added in the middle of the assignment list, at the point
                                    // where "step" appeared among the keys.
                                    columnstr.Append("OtherContact=@OtherContact,");
                                    parameterList.addParameter("@OtherContact", otherStr.ToString());
                                }
                                else
                                {
                                    // Writing an empty root instead of skipping the column means
                                    // that a step1 form with every extra contact removed clears
                                    // the stored list.
                                    StringBuilder otherStr = new StringBuilder("<Root>");
                                    otherStr.Append("</Root>");
                                    columnstr.Append("OtherContact=@OtherContact,");
                                    parameterList.addParameter("@OtherContact", otherStr.ToString());
                                }
                            }
                        }
                        continue;
                    }

                    // Each remaining key becomes "Key=@Key,". The parameter value is chosen below
                    // by step first and then by key.
                    columnstr.Append(key + "=@" + key + ",");
                    // For steps 2 to 5 every field is treated as numeric. CStrToDecimal turns
                    // "abc" or an empty value into "0", and keeps "12.50" as "12.50".
                    if (step == "step2"||step== "step3" || step == "step4" || step == "step5")
                    {
                        parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                    }
                    else
                    {
                        // Outside the numeric steps, SatisfiedSample is the only field forced to a
                        // number.
                        if (key == "SatisfiedSample")
                        {
                            parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                        }
                        else if (key == "MemberType")
                        {
                            string value = data["MemberType"];
                            // An empty MemberType becomes the text "0" instead of an empty string.
                            parameterList.addParameter("@MemberType", string.IsNullOrEmpty(value) ? "0" : value);
                        }
                        else if (key == "CompanyRange")
                        {
                            string value = data["CompanyRange"];
                            // CompanyRange gets the same empty-to-"0" default.
                            parameterList.addParameter("@CompanyRange", string.IsNullOrEmpty(value) ? "0" : value);
                        }
                        else if (key =="MainBusiness"||key=="SecondBusiness" ||key== "CompanyInfo")
                        {
                            // These three long text fields are sent as NVarChar parameters with a
                            // declared size of 1000. Other fields use the default overload.
                            parameterList.addParameter("@" + key, SqlDbType.NVarChar,1000, data[key].Trim());
                        }
                        else 
                            parameterList.addParameter("@" + key, data[key].Trim());
                    }
                }
                // @ID is added once after the loop and is matched by the final "where id=@id".
                parameterList.addParameter("@ID", companyMemberID.ToString());

                // MemberType is stored on the status row, which is found through the member row's
                // StatusID. companyMemberID is a long, so it is formatted straight into the
                // subquery.
                if (data.AllKeys.Contains("MemberType")) {
                     parameterList.addParameter("@StatusMemberType", data["MemberType"]);
                     sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberType=@StatusMemberType where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID="+companyMemberID+");");
                 }
                 // MemberNo follows the same route as MemberType. Both status updates come before
                 // the member update in the same batch.
                 if (data.AllKeys.Contains("MemberNo")) {
                     parameterList.addParameter("@StatusMemberNo", data["MemberNo"]);
                     sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberNo=@StatusMemberNo where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                 }
 
               
                 // {0} is the trimmed assignment list and {1} the numeric createUserID. UpdateDate
                 // is set on the server with getdate(), not from the client clock.
                 sqlstr.AppendFormat("update Register_CompanyMember set {0} ,UpdateUserID={1}, UpdateDate=getdate() where id=@id",
                columnstr.ToString().TrimEnd(','), createUserID);
             
            }
            DataSet dSet = new DataSet();
            // The insert path and the update path both go through Query, so the inserted ID can
            // come back as a result set.
            ReturnCode rc = DataSource.Query(sqlstr.ToString(), parameterList, dSet);
            // Only the insert path reads back an ID. The first cell of the first table is the
            // member row's SCOPE_IDENTITY; if no row came back, companyMemberID keeps its old
            // non-positive value.
            if (companyMemberID <= 0)
            {
                if (dSet != null && dSet.Tables != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows != null && dSet.Tables[0].Rows.Count > 0)
                {
                    companyMemberID = PublicFuction.CNullToInt64(dSet.Tables[0].Rows[0][0]);
                }
            }
            return rc;

        }

        /// <summary>
        /// Same insert/update flow as the four-argument Save, with three differences. Missing
        /// contact fields default to empty strings. A RegisterType key also writes CompanyCategory,
        /// using the caller's CompanyCategory when it is non-empty and the RegisterType value
        /// otherwise. Before an update, the current record is loaded and its changed fields are
        /// logged under userName. Exceptions are caught and rethrown, so they reach the caller.
        /// </summary>
        public ReturnCode Save(NameValueCollection data, ref long companyMemberID, long memberID, long createUserID,string userName,string CompanyCategory)
        {
            try
            {
                System.Text.StringBuilder sqlstr = new System.Text.StringBuilder();

                System.Text.StringBuilder columnstr = new System.Text.StringBuilder();
                System.Text.StringBuilder valuestr = new System.Text.StringBuilder();

                ParameterList parameterList = new ParameterList();

                if (companyMemberID <= 0)
                {
                    string step = PublicFuction.CNullToStr(data["step"]);
                    if (step == "step1")
                    {
                        // Defaulting to "" avoids calling Split on null. However, "".Split(',')
                        // yields one empty entry, so with two or more names each companion list
                        // must still supply matching entries or the indexer throws.
                        string ContactName = (data["ContactName1"] == null ? "" : data["ContactName1"]);
                        string ContactTelephone = (data["ContactTelephone1"] == null ? "" : data["ContactTelephone1"]);
                        string ContactMobile = (data["ContactMobile1"] == null ? "" : data["ContactMobile1"]);
                        string ContactMail = (data["ContactMail1"] == null ? "" : data["ContactMail1"]);
                        string ContactJob = (data["ContactJob1"] == null ? "" : data["ContactJob1"]);


                        if (!string.IsNullOrEmpty(ContactName))
                        {
                            string[] ContactNameArr = ContactName.Split(',');
                            string[] ContactTelephoneArr = ContactTelephone.Split(',');
                            string[] ContactMobileArr = ContactMobile.Split(',');
                            string[] ContactMailArr = ContactMail.Split(',');
                            string[] ContactJobArr = ContactJob.Split(',');
                            StringBuilder otherStr = new StringBuilder("<Root>");
                            for (int i = 0; i < ContactNameArr.Length; i++)
                            {
                                otherStr.AppendFormat("<Item ContactName=\"{0}\"  ContactTelephone=\"{1}\"  ContactMobile=\"{2}\"  ContactMail=\"{3}\" ContactJob=\"{4}\"/>", SecurityElement.Escape(ContactNameArr[i]), SecurityElement.Escape(ContactTelephoneArr[i]), SecurityElement.Escape(ContactMobileArr[i]), SecurityElement.Escape(ContactMailArr[i]), SecurityElement.Escape(ContactJobArr[i]));
                            }
                            otherStr.Append("</Root>");
                            columnstr.Append("OtherContact,");
                            valuestr.Append("@OtherContact,");
                            parameterList.addParameter("@OtherContact", otherStr.ToString());
                        }

                    }
                    // The insert key loop matches the four-argument version, apart from the
                    // RegisterType block.
                    foreach (string key in data.AllKeys)
                    {
                        if (!IsColumnName(key))
                            continue;
                        if (key == "step" || key == "MemberNo" || key == "CompanyMemberID" || key == "num" || key == "MemberType"
                        || key == "ContactName1" || key == "ContactTelephone1" || key == "ContactMobile1" || key == "ContactMail1" || key == "ContactJob1")
                            continue;
                        // RegisterType is written twice: once as CompanyCategory, and once under
                        // its own name by the lines after this block.
                        if (key == "RegisterType") {
                            columnstr.Append("CompanyCategory,");
                            valuestr.Append("@CompanyCategory,");
                            // With CompanyCategory "" and RegisterType " X ", CompanyCategory is
                            // stored as "X". With CompanyCategory "Y", it is stored as "Y"
                            // whatever the form sent.
                            parameterList.addParameter("@CompanyCategory", string.IsNullOrEmpty(CompanyCategory)?data[key].Trim():CompanyCategory);
                        }
                       
                        columnstr.Append(key + ",");
                        valuestr.Append("@" + key + ",");
                        parameterList.addParameter("@" + key, data[key].Trim());
                    }

                    columnstr.Append("CreateUserID,");
                    valuestr.Append("@CreateUserID ,");
                    parameterList.addParameter("@CreateUserID", createUserID.ToString());


                    // Same transaction as the four-argument insert. The status row gets MemberType
                    // 1 and the Status field, and no FillType column is set.
                    sqlstr.AppendFormat(@" 
                begin try
                   begin tran
                       insert into Register_CompanyMember_Status(MemberType,MemberID,[status],SubmitDate) values(1,{2},{3},getdate());
                       declare @StatusID bigint;
                       set @StatusID = SCOPE_IDENTITY(); 
                       insert into Register_CompanyMember({0},MemberID,StatusID) values({1},{2},@StatusID);select SCOPE_IDENTITY();
                       exec Register_CompanyMember_StatusLog_Save @MemberIDs='{2}',@StatusType=1,@Status=0,@CheckRemark='填写企业基本情况';
                    commit tran 
                    end try
                    begin catch
                       rollback tran
                        declare @mess nvarchar(200)
                       set @mess = error_message();
                       RAISERROR (@mess, 16, 1);
                    end catch
                ", columnstr.ToString().TrimEnd(','), valuestr.ToString().TrimEnd(','), memberID, Status);
                }
                else
                {
                    // step is again captured inside the key loop, but in this method it does not
                    // gate the contact rebuild; it only drives the numeric conversion.
                    string step = null;
                    string ContactName = (data["ContactName1"] == null ? "" : data["ContactName1"]);
                    string ContactTelephone = (data["ContactTelephone1"] == null ? "" : data["ContactTelephone1"]);
                    string ContactMobile = (data["ContactMobile1"] == null ? "" : data["ContactMobile1"]);
                    string ContactMail = (data["ContactMail1"] == null ? "" : data["ContactMail1"]);
                    string ContactJob = (data["ContactJob1"] == null ? "" : data["ContactJob1"]);


                    // Unlike the four-argument update, a non-empty ContactName1 rewrites
                    // OtherContact whatever the step is.
                    if (!string.IsNullOrEmpty(ContactName))
                    {
                        string[] ContactNameArr = ContactName.Split(',');
                        string[] ContactTelephoneArr = ContactTelephone.Split(',');
                        string[] ContactMobileArr = ContactMobile.Split(',');
                        string[] ContactMailArr = ContactMail.Split(',');
                        string[] ContactJobArr = ContactJob.Split(',');
                        StringBuilder otherStr = new StringBuilder("<Root>");
                        for (int i = 0; i < ContactNameArr.Length; i++)
                        {
                            otherStr.AppendFormat("<Item ContactName=\"{0}\"  ContactTelephone=\"{1}\"  ContactMobile=\"{2}\"  ContactMail=\"{3}\"  ContactJob=\"{4}\"/>", SecurityElement.Escape(ContactNameArr[i]), SecurityElement.Escape(ContactTelephoneArr[i]), SecurityElement.Escape(ContactMobileArr[i]), SecurityElement.Escape(ContactMailArr[i]), SecurityElement.Escape(ContactJobArr[i]));
                        }
                        otherStr.Append("</Root>");
                        columnstr.Append("OtherContact=@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }
                    else if (data["step"] == "step1")
                    {
                        StringBuilder otherStr = new StringBuilder("<Root>");
                        otherStr.Append("</Root>");
                        columnstr.Append("OtherContact=@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }

                    foreach (string key in data.AllKeys)
                    {
                        if (!IsColumnName(key))
                            continue;

                        if (key == "step" || key == "MemberNo" || key == "num" || key == "CompanyMemberID"  || key == "MemberType"
                        || key == "ContactName1" || key == "ContactTelephone1" || key == "ContactMobile1" || key == "ContactMail1" || key == "ContactJob1")
                        {
                            if (key == "step")
                            {
                                // step is assigned when the loop reaches this key. Earlier keys
                                // see null and take the text conversions below.
                                step = data[key];
                               
                            }
                            continue;
                        }
                        if (key == "RegisterType")
                        {
                            // On update, CompanyCategory is set next to RegisterType in the same
                            // SET list, following the same caller-first rule as on insert.
                            columnstr.Append("CompanyCategory=@CompanyCategory,");
                            parameterList.addParameter("@CompanyCategory", string.IsNullOrEmpty(CompanyCategory) ? data[key].Trim() : CompanyCategory);
                        }
                        columnstr.Append(key + "=@" + key + ",");
                        // The numeric conversion also applies to RegisterType when it comes after
                        // a step2 to step5 key.
                        if (step == "step2" || step == "step3" || step == "step4" || step == "step5")
                        {
                            parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                        }
                        else
                        {
                            if (key == "SatisfiedSample")
                            {
                                parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                            }
                            else if (key == "MemberType")
                            {
                                string value = data["MemberType"];
                                parameterList.addParameter("@MemberType", string.IsNullOrEmpty(value) ? "0" : value);
                            }
                            else if (key == "CompanyRange")
                            {
                                string value = data["CompanyRange"];
                                parameterList.addParameter("@CompanyRange", string.IsNullOrEmpty(value) ? "0" : value);
                            }
                            else if (key == "MainBusiness" || key == "SecondBusiness" || key == "CompanyInfo")
                            {
                                parameterList.addParameter("@" + key, SqlDbType.NVarChar, 1000, data[key].Trim());
                            }
                            else parameterList.addParameter("@" + key, data[key].Trim());
                        }
                    }
                    // The shared @ID parameter is used by the closing "where id=@id".
                    parameterList.addParameter("@ID", companyMemberID.ToString());

                    if (data.AllKeys.Contains("MemberType"))
                    {
                        parameterList.addParameter("@StatusMemberType", data["MemberType"]);
                        sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberType=@StatusMemberType where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                    }
                    if (data.AllKeys.Contains("MemberNo"))
                    {
                        parameterList.addParameter("@StatusMemberNo", data["MemberNo"]);
                        sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberNo=@StatusMemberNo where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                    }
                    
                    // The member update is the last statement of the batch, after any status-row
                    // updates.
                    sqlstr.AppendFormat("update Register_CompanyMember set {0} ,UpdateUserID={1}, UpdateDate=getdate() where id=@id",
                   columnstr.ToString().TrimEnd(','), createUserID);

                    // The old values are read, and the change log is written, before Query runs
                    // the update. A log row therefore exists even if the update then fails.
                    // GetEntity throws when no member row has this ID.
                    CompanyMemberEntity mod = this.GetEntity(companyMemberID);
                    SaveLogs(mod, data, createUserID, userName);
                }
                DataSet dSet = new DataSet();
                // Query receives the status updates and the member update as one batch text.
                ReturnCode rc = DataSource.Query(sqlstr.ToString(), parameterList, dSet);
                if (companyMemberID <= 0)
                {
                    if (dSet != null && dSet.Tables != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows != null && dSet.Tables[0].Rows.Count > 0)
                    {
                        // Reached only when an insert returned its identity row.
                        companyMemberID = PublicFuction.CNullToInt64(dSet.Tables[0].Rows[0][0]);
                    }
                }
                return rc;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds one log text from the fields whose new value is present in data and differs from
        /// old, then stores it under old.MemberID through CompanyLogsSave. Nothing is stored when
        /// no field changed. Each fragment has the form "&lt;label&gt;[old]→[new]" in fixed Chinese
        /// wording; for example, CompanyName "A" to "B" adds one fragment naming both values.
        /// </summary>
        public void SaveLogs(CompanyMemberEntity old,NameValueCollection data, long userID,string userName) {
            string logs = "";
            // A null entry means the form did not carry that field, and it is not counted as a
            // change. Values are compared as exact strings, so a change in spaces alone is logged.
            if (data["CompanyName"] != null && old.CompanyName != data["CompanyName"]) 
                logs += "单位名称由["+old.CompanyName+"]变为["+data["CompanyName"]+"]；";
             if (data["Corporation"] != null && old.Corporation != data["Corporation"]) 
                 logs += "法人姓名由["+old.Corporation+"]变为["+data["Corporation"]+"],";
             if (data["Telephone"] != null && old.Telephone != data["Telephone"]) 
                 logs += "法人电话由["+old.Telephone+"]变为["+data["Telephone"]+"]；";
             if (data["CorporationMobile"] != null && old.CorporationMobile != data["CorporationMobile"]) 
                 logs += "法人手机由["+old.CorporationMobile+"]变为["+data["CorporationMobile"]+"]；";
             if (data["GeneralManager"] != null && old.GeneralManager != data["GeneralManager"]) 
                 logs += "负责人姓名由["+old.GeneralManager+"]变为["+data["GeneralManager"]+"],";
             if (data["ManagerPhone"] != null && old.ManagerPhone != data["ManagerPhone"])
                 logs += "负责人电话由[" + old.ManagerPhone + "]变为[" + data["ManagerPhone"] + "],";
             if (data["ManagerMobile"] != null && old.ManagerMobile != data["ManagerMobile"])
                 logs += "负责人手机由[" + old.ManagerMobile + "]变为[" + data["ManagerMobile"] + "]；";
             if (data["ContactName"] != null && old.ContactName != data["ContactName"]) 
                 logs += "联系人姓名由["+old.ContactName+"]变为["+data["ContactName"]+"],";
             if (data["ContactTelephone"] != null && old.ContactTelephone != data["ContactTelephone"])
                 logs += "联系人电话由[" + old.ContactTelephone + "]变为[" + data["ContactTelephone"] + "],";
             if (data["ContactMobile"] != null && old.ContactMobile != data["ContactMobile"]) 
                 logs += "联系人手机由["+old.ContactMobile+"]变为["+data["ContactMobile"]+"]；";
             // The last argument is the Remark column, passed empty here.
             if (logs.Length > 0)
                 CompanyLogsSave(old.MemberID.ToString(), logs, userID.ToString(), userName, "");
        }

        /// <summary>
        /// Same pattern as SaveLogs over a different field set: CompanyName, Corporation,
        /// CorporationMobile, GeneralManager, ManagerMobile, ContactMail and Telephone. The
        /// fragment labels are fixed strings written next to each comparison.
        /// </summary>
        public void SaveSuppLogs(CompanyMemberEntity old, NameValueCollection data, long userID, string userName)
        {
            string logs = "";
            if (data["CompanyName"] != null && old.CompanyName != data["CompanyName"])
                logs += "单位名称由[" + old.CompanyName + "]变为[" + data["CompanyName"] + "]；";
            if (data["Corporation"] != null && old.Corporation != data["Corporation"])
                logs += "法人姓名由[" + old.Corporation + "]变为[" + data["Corporation"] + "],";
            if (data["CorporationMobile"] != null && old.CorporationMobile != data["CorporationMobile"])
                logs += "法人手机由[" + old.CorporationMobile + "]变为[" + data["CorporationMobile"] + "]；";
            if (data["GeneralManager"] != null && old.GeneralManager != data["GeneralManager"])
                logs += "负责人姓名由[" + old.GeneralManager + "]变为[" + data["GeneralManager"] + "],";
            if (data["ManagerMobile"] != null && old.ManagerMobile != data["ManagerMobile"])
                logs += "负责人手机由[" + old.ManagerMobile + "]变为[" + data["ManagerMobile"] + "]；";
            if (data["ContactMail"] != null && old.ContactMail != data["ContactMail"])
                logs += "联系人姓名由[" + old.ContactMail + "]变为[" + data["ContactMail"] + "],";
            if (data["Telephone"] != null && old.Telephone != data["Telephone"])
                logs += "联系人手机由[" + old.Telephone + "]变为[" + data["Telephone"] + "]；";
            // One combined log row is written per call, or none at all.
            if (logs.Length > 0)
                CompanyLogsSave(old.MemberID.ToString(), logs, userID.ToString(), userName, "");
        }
        /// <summary>
        /// Same comparison as SaveLogs over the same fields without CorporationMobile, each with
        /// its own label text.
        /// </summary>
        public void SaveSocLogs(CompanyMemberEntity old, NameValueCollection data, long userID, string userName)
        {
            string logs = "";
            if (data["CompanyName"] != null && old.CompanyName != data["CompanyName"])
                logs += "协会名称由[" + old.CompanyName + "]变为[" + data["CompanyName"] + "]；";
            if (data["Corporation"] != null && old.Corporation != data["Corporation"])
                logs += "会长姓名由[" + old.Corporation + "]变为[" + data["Corporation"] + "],";
            if (data["Telephone"] != null && old.Telephone != data["Telephone"])
                logs += "会长手机由[" + old.Telephone + "]变为[" + data["Telephone"] + "]；";
            if (data["GeneralManager"] != null && old.GeneralManager != data["GeneralManager"])
                logs += "秘书长姓名由[" + old.GeneralManager + "]变为[" + data["GeneralManager"] + "],";
            if (data["ManagerPhone"] != null && old.ManagerPhone != data["ManagerPhone"])
                logs += "秘书长电话由[" + old.ManagerPhone + "]变为[" + data["ManagerPhone"] + "],";
            if (data["ManagerMobile"] != null && old.ManagerMobile != data["ManagerMobile"])
                logs += "秘书长手机由[" + old.ManagerMobile + "]变为[" + data["ManagerMobile"] + "]；";
            if (data["ContactName"] != null && old.ContactName != data["ContactName"])
                logs += "联系人姓名由[" + old.ContactName + "]变为[" + data["ContactName"] + "],";
            if (data["ContactTelephone"] != null && old.ContactTelephone != data["ContactTelephone"])
                logs += "联系人电话由[" + old.ContactTelephone + "]变为[" + data["ContactTelephone"] + "],";
            if (data["ContactMobile"] != null && old.ContactMobile != data["ContactMobile"])
                logs += "联系人手机由[" + old.ContactMobile + "]变为[" + data["ContactMobile"] + "]；";
            if (logs.Length > 0)
                CompanyLogsSave(old.MemberID.ToString(), logs, userID.ToString(), userName, "");
        }

        /// <summary>
        /// Insert/update variant without an extra-contact list. An insert sets FillType 1 on the
        /// new status row. An update marks the status row ImportType=1, logs changes through
        /// SaveSocLogs, and writes MemberType and MemberNo to the status row as well as to the
        /// member row's own columns. After the batch runs, UpFillType2 recomputes FillType.
        /// </summary>
        public ReturnCode SocSave(NameValueCollection data, ref long companyMemberID, long memberID, long createUserID,string userName,string CompanyCategory)
        {
            System.Text.StringBuilder sqlstr = new System.Text.StringBuilder();

            System.Text.StringBuilder columnstr = new System.Text.StringBuilder();
            System.Text.StringBuilder valuestr = new System.Text.StringBuilder();

            ParameterList parameterList = new ParameterList();

            if (companyMemberID <= 0)
            {
                string step = PublicFuction.CNullToStr(data["step"]);
                foreach (string key in data.AllKeys)
                {
                    if (!IsColumnName(key))
                        continue;
                    // Only four keys are skipped on insert, so MemberType and the other form
                    // fields are all written as member columns.
                    if (key == "step" || key == "MemberNo" || key == "CompanyMemberID" || key == "num")
                        continue;
                    // On insert, CompanyCategory prefers the caller's argument and falls back to
                    // the trimmed RegisterType.
                    if (key == "RegisterType")
                    {
                        columnstr.Append("CompanyCategory,");
                        valuestr.Append("@CompanyCategory,");
                        parameterList.addParameter("@CompanyCategory", string.IsNullOrEmpty(CompanyCategory) ? data[key].Trim() : CompanyCategory);
                    }
                    columnstr.Append(key + ",");
                    valuestr.Append("@" + key + ",");
                    // CompanyInfo keeps its leading and trailing whitespace; every other value is
                    // trimmed.
                    parameterList.addParameter("@" + key, key == "CompanyInfo" ? data[key] : data[key].Trim());
                }

                columnstr.Append("CreateUserID,");
                valuestr.Append("@CreateUserID ,");
                parameterList.addParameter("@CreateUserID", createUserID.ToString());


                // Unlike Save, the status row here also records FillType 1 alongside MemberType 1.
                sqlstr.AppendFormat(@" 
                begin try
                   begin tran
                       insert into Register_CompanyMember_Status(FillType,MemberType,MemberID,[status],SubmitDate) values(1,1,{2},{3},getdate());
                       declare @StatusID bigint;
                       set @StatusID = SCOPE_IDENTITY(); 
                       insert into Register_CompanyMember({0},MemberID,StatusID) values({1},{2},@StatusID);select SCOPE_IDENTITY();
                       exec Register_CompanyMember_StatusLog_Save @MemberIDs='{2}',@StatusType=1,@Status=0,@CheckRemark='填写企业基本情况';
                    commit tran 
                    end try
                    begin catch
                       rollback tran
                        declare @mess nvarchar(200)
                       set @mess = error_message();
                       RAISERROR (@mess, 16, 1);
                    end catch
                ", columnstr.ToString().TrimEnd(','), valuestr.ToString().TrimEnd(','), memberID, Status);
            }
            else
            {

                // step is read from the form before the loop, so the step2 to step5 numeric
                // conversion applies to every key regardless of key order.
                string step = PublicFuction.CNullToStr(data["step"]);
                
                CompanyMemberEntity mod = null;
                foreach (string key in data.AllKeys)
                {
                    if (!IsColumnName(key))
                        continue;
                    // MemberNo and MemberType are not skipped here, so they reach the member row's
                    // SET list as well as the status updates below.
                    if (key == "step" || key == "CompanyMemberID"  || key == "num")
                        continue;
                    columnstr.Append(key + "=@" + key + ",");
                    if (step == "step2" || step == "step3" || step == "step4" || step == "step5")
                    {
                        parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                    }
                    else
                    {
                        // Outside the numeric steps, an empty MemberType becomes "0".
                        if (key == "MemberType")
                        {
                            string value = data["MemberType"];
                            parameterList.addParameter("@MemberType", string.IsNullOrEmpty(value) ? "0" : value);
                        }
                        else if (key == "SecondBusiness" || key == "CompanyInfo")
                        {
                            // SecondBusiness and CompanyInfo are passed untrimmed as
                            // NVarChar(1000).
                            parameterList.addParameter("@" + key, SqlDbType.NVarChar, 1000, data[key]);
                        }
                        else
                        {
                            // RegisterType also sets CompanyCategory from the raw, untrimmed form
                            // value as NVarChar(100). The caller's CompanyCategory argument is not
                            // consulted on update.
                            if (key == "RegisterType")
                            {
                                columnstr.Append("CompanyCategory=@CompanyCategory,");
                                parameterList.addParameter("@CompanyCategory", SqlDbType.NVarChar, 100,data[key]);
                            }
                          
                            parameterList.addParameter("@" + key, data[key].Trim());
                        }
                    }
                }
                parameterList.addParameter("@ID", companyMemberID.ToString());
                if (data.AllKeys.Contains("MemberType"))
                {
                    parameterList.addParameter("@StatusMemberType", data["MemberType"]);
                    sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberType=@StatusMemberType where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                }
                if (data.AllKeys.Contains("MemberNo"))
                {
                    parameterList.addParameter("@StatusMemberNo", data["MemberNo"]);
                    sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberNo=@StatusMemberNo where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                }
                // Every update through this method sets ImportType=1 on the status row.
                sqlstr.AppendFormat("update Register_CompanyMember_Status set ImportType=1  where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                sqlstr.AppendFormat("update Register_CompanyMember set {0} ,UpdateUserID={1}, UpdateDate=getdate() where id=@id",
               columnstr.ToString().TrimEnd(','), createUserID);
           
                 // The entity is loaded while the batch is still only text, so SaveSocLogs
                 // compares against the values from before this update.
                 mod = this.GetEntity(companyMemberID);
                SaveSocLogs(mod, data, createUserID, userName);
            }
            DataSet dSet = new DataSet();
            ReturnCode rc = DataSource.Query(sqlstr.ToString(), parameterList, dSet);
            // Called with companyMemberID as it stands before the read-back below. On insert, that
            // is the incoming zero or negative value.
            UpFillType2(companyMemberID);
            if (companyMemberID <= 0)
            {
                // The new member ID is copied into the ref argument only after UpFillType2 has
                // run.
                if (dSet != null && dSet.Tables != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows != null && dSet.Tables[0].Rows.Count > 0)
                {
                    companyMemberID = PublicFuction.CNullToInt64(dSet.Tables[0].Rows[0][0]);
                }
            }
            return rc;

        }

        /// <summary>
        /// Variant whose extra-contact list holds ContactPanyName1, ContactName1 and ContactMobile1
        /// triples, with CompanyCategory copied from RegisterType. An insert sets FillType 3 on the
        /// status row. An update sets ImportType=1 and FillType=3 and logs changes through
        /// SaveSuppLogs.
        /// </summary>
        public ReturnCode SuppSave(NameValueCollection data, ref long companyMemberID, long memberID, long createUserID,string userName)
        {
            System.Text.StringBuilder sqlstr = new System.Text.StringBuilder();

            System.Text.StringBuilder columnstr = new System.Text.StringBuilder();
            System.Text.StringBuilder valuestr = new System.Text.StringBuilder();

            ParameterList parameterList = new ParameterList();

            if (companyMemberID <= 0)
            {
                string step = PublicFuction.CNullToStr(data["step"]);
                // Only step1 builds the contact XML on insert.
                if (step == "step1")
                {
                    string ContactPanyName = data["ContactPanyName1"];
                    string ContactName = data["ContactName1"];
                   
                    string ContactMobile = data["ContactMobile1"];
                   


                    // The three lists must line up by position. ContactPanyName1 and
                    // ContactMobile1 need at least as many comma-separated entries as
                    // ContactName1, and both must be present once names are given.
                    if (!string.IsNullOrEmpty(ContactName))
                    {
                        string[] ContactPanyNameArr = ContactPanyName.Split(',');
                       
                        string[] ContactNameArr = ContactName.Split(',');

                        string[] ContactMobileArr = ContactMobile.Split(',');
                       
                     
                        StringBuilder otherStr = new StringBuilder("<Root>");
                        for (int i = 0; i < ContactNameArr.Length; i++)
                        {
                            // Items carry three attributes, which is the shape SetOtherContact2
                            // and SetOtherContact3 read back for printing.
                            otherStr.AppendFormat("<Item ContactPanyName=\"{0}\"  ContactName=\"{1}\"  ContactMobile=\"{2}\"  />", SecurityElement.Escape(ContactPanyNameArr[i]), SecurityElement.Escape(ContactNameArr[i]), SecurityElement.Escape(ContactMobileArr[i]));
                        }
                        otherStr.Append("</Root>");
                        columnstr.Append("OtherContact,");
                        valuestr.Append("@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }
                }
                foreach (string key in data.AllKeys)
                {
                    if (!IsColumnName(key))
                        continue;
                    // The three contact lists are skipped as columns because they were folded into
                    // OtherContact above.
                    if (key == "step" || key == "MemberNo" || key == "CompanyMemberID" || key == "num"
                        || key == "ContactPanyName1" || key == "ContactName1" || key == "ContactMobile1")
                        continue;
                    if (key == "RegisterType")
                    {
                        columnstr.Append("CompanyCategory,");
                        valuestr.Append("@CompanyCategory,");
                        // CompanyCategory is the trimmed RegisterType here; this method takes no
                        // caller override.
                        parameterList.addParameter("@CompanyCategory", data[key].Trim());
                    }
                    columnstr.Append(key + ",");
                    valuestr.Append("@" + key + ",");
                    // CompanyInfo is stored untrimmed; other values are trimmed.
                    parameterList.addParameter("@" + key, key == "CompanyInfo" ? data[key] : data[key].Trim());
                }

                columnstr.Append("CreateUserID,");
                valuestr.Append("@CreateUserID ,");
                parameterList.addParameter("@CreateUserID", createUserID.ToString());


                // The status row is created with FillType 3 and MemberType 1.
                sqlstr.AppendFormat(@" 
                begin try
                   begin tran
                       insert into Register_CompanyMember_Status(FillType,MemberType,MemberID,[status],SubmitDate) values(3,1,{2},{3},getdate());
                       declare @StatusID bigint;
                       set @StatusID = SCOPE_IDENTITY(); 
                       insert into Register_CompanyMember({0},MemberID,StatusID) values({1},{2},@StatusID);select SCOPE_IDENTITY();
                       exec Register_CompanyMember_StatusLog_Save @MemberIDs='{2}',@StatusType=1,@Status=0,@CheckRemark='填写企业基本情况';
                    commit tran 
                    end try
                    begin catch
                       rollback tran
                        declare @mess nvarchar(200)
                       set @mess = error_message();
                       RAISERROR (@mess, 16, 1);
                    end catch
                ", columnstr.ToString().TrimEnd(','), valuestr.ToString().TrimEnd(','), memberID, Status);
            }
            else
            {
                // step comes from the form and gates both the contact rebuild and the numeric
                // conversion.
                string step = PublicFuction.CNullToStr(data["step"]);
                if (step == "step1")
                {
                    string ContactPanyName = data["ContactPanyName1"];
                    string ContactName = data["ContactName1"];
                    string ContactMobile = data["ContactMobile1"];



                    // A non-empty name list rewrites the stored triples, with the same length rule
                    // as on insert.
                    if (!string.IsNullOrEmpty(ContactName))
                    {
                        string[] ContactPanyNameArr = ContactPanyName.Split(',');

                        string[] ContactNameArr = ContactName.Split(',');

                        string[] ContactMobileArr = ContactMobile.Split(',');


                        StringBuilder otherStr = new StringBuilder("<Root>");
                        for (int i = 0; i < ContactNameArr.Length; i++)
                        {
                            otherStr.AppendFormat("<Item ContactPanyName=\"{0}\"  ContactName=\"{1}\"  ContactMobile=\"{2}\"  />", SecurityElement.Escape(ContactPanyNameArr[i]), SecurityElement.Escape(ContactNameArr[i]), SecurityElement.Escape(ContactMobileArr[i]));
                        }
                        otherStr.Append("</Root>");
                        columnstr.Append("OtherContact=@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }
                    else
                    {
                        // On step1 an empty name list clears the stored list to an empty root.
                        StringBuilder otherStr = new StringBuilder("<Root>");
                        otherStr.Append("</Root>");
                        columnstr.Append("OtherContact=@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }
                }
                foreach (string key in data.AllKeys)
                {
                    if (!IsColumnName(key))
                        continue;
                    // MemberNo and MemberType are not in this skip list, so they are written to
                    // the member row too.
                    if (key == "step" || key == "CompanyMemberID" || key == "num"
                        || key == "ContactPanyName1" || key == "ContactName1" || key == "ContactMobile1")

                        continue;
                    columnstr.Append(key + "=@" + key + ",");
                    if (step == "step2" || step == "step3" || step == "step4" || step == "step5")
                    {
                        parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                    }
                    else
                    {
                        if (key == "MemberType")
                        {
                            string value = data["MemberType"];
                            parameterList.addParameter("@MemberType", string.IsNullOrEmpty(value) ? "0" : value);
                        }
                        else if (key == "SecondBusiness" || key == "CompanyInfo")
                        {
                            // SecondBusiness and CompanyInfo are sent untrimmed as SqlDbType.Text
                            // with size 0.
                            parameterList.addParameter("@" + key, SqlDbType.Text, 0, data[key]);
                        }
                        else parameterList.addParameter("@" + key, data[key].Trim());
                    }
                }
                parameterList.addParameter("@ID", companyMemberID.ToString());
                if (data.AllKeys.Contains("MemberType"))
                {
                    parameterList.addParameter("@StatusMemberType", data["MemberType"]);
                    sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberType=@StatusMemberType where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                }
                if (data.AllKeys.Contains("MemberNo"))
                {
                    parameterList.addParameter("@StatusMemberNo", data["MemberNo"]);
                    sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberNo=@StatusMemberNo where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                }
                // Every update through this method sets ImportType=1 and FillType=3 on the status
                // row.
                sqlstr.AppendFormat("update Register_CompanyMember_Status set ImportType=1,FillType=3  where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                sqlstr.AppendFormat("update Register_CompanyMember set {0} ,UpdateUserID={1}, UpdateDate=getdate() where id=@id",
               columnstr.ToString().TrimEnd(','), createUserID);
                // The old values are read and logged before the batch executes.
                CompanyMemberEntity mod = this.GetEntity(companyMemberID);
                SaveSuppLogs(mod, data, createUserID, userName);
            }
            DataSet dSet = new DataSet();
            ReturnCode rc = DataSource.Query(sqlstr.ToString(), parameterList, dSet);
            if (companyMemberID <= 0)
            {
                if (dSet != null && dSet.Tables != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows != null && dSet.Tables[0].Rows.Count > 0)
                {
                    companyMemberID = PublicFuction.CNullToInt64(dSet.Tables[0].Rows[0][0]);
                }
            }
            return rc;

        }
        /// <summary>
        /// Variant that stores five parallel lists in OtherContact: SatisfiedFrequencyOther1,
        /// SatisfiedContent1, SatisfiedContentOther1, EvaluatOrganizationOther1 and InvestCountry1,
        /// one Item per position. An insert sets FillType 3; an update sets ImportType=1 and
        /// FillType=3. This method writes no change log.
        /// </summary>
        public ReturnCode PersonSave(NameValueCollection data, ref long companyMemberID, long memberID, long createUserID)
        {
            System.Text.StringBuilder sqlstr = new System.Text.StringBuilder();

            System.Text.StringBuilder columnstr = new System.Text.StringBuilder();
            System.Text.StringBuilder valuestr = new System.Text.StringBuilder();

            ParameterList parameterList = new ParameterList();

            if (companyMemberID <= 0)
            {
                string step = PublicFuction.CNullToStr(data["step"]);
                if (step == "step1")
                {
                    string SatisfiedFrequencyOther = data["SatisfiedFrequencyOther1"];
                    string SatisfiedContent = data["SatisfiedContent1"];
                    string SatisfiedContentOther = data["SatisfiedContentOther1"];
                    string EvaluatOrganizationOther = data["EvaluatOrganizationOther1"];
                    string InvestCountry = data["InvestCountry1"];



                    // The list is built only when both SatisfiedFrequencyOther1 and
                    // SatisfiedContent1 are non-empty. The other three fields must then be present
                    // and at least as long, because they are split and indexed without checks.
                    if (!string.IsNullOrEmpty(SatisfiedFrequencyOther) && !string.IsNullOrEmpty(SatisfiedContent))
                    {
                        string[] SatisfiedFrequencyOtherArr = SatisfiedFrequencyOther.Split(',');

                        string[] SatisfiedContentArr = SatisfiedContent.Split(',');

                        string[] SatisfiedContentOtherArr = SatisfiedContentOther.Split(',');

                        string[] EvaluatOrganizationOtherArr = EvaluatOrganizationOther.Split(',');

                        string[] InvestCountryArr = InvestCountry.Split(',');

                        StringBuilder otherStr = new StringBuilder("<Root>");
                        // The first list sets the count; three entries in SatisfiedFrequencyOther1
                        // give three Item elements.
                        for (int i = 0; i < SatisfiedFrequencyOtherArr.Length; i++)
                        {
                            // These five attribute names are the ones SetOtherContact4 reads when
                            // printing.
                            otherStr.AppendFormat("<Item SatisfiedFrequencyOther=\"{0}\"  SatisfiedContent=\"{1}\"  SatisfiedContentOther=\"{2}\"  EvaluatOrganizationOther=\"{3}\"  InvestCountry=\"{4}\"  />", SecurityElement.Escape(SatisfiedFrequencyOtherArr[i]), SecurityElement.Escape(SatisfiedContentArr[i]), SecurityElement.Escape(SatisfiedContentOtherArr[i]), SecurityElement.Escape(EvaluatOrganizationOtherArr[i]), SecurityElement.Escape(InvestCountryArr[i]));
                        }
                        otherStr.Append("</Root>");
                        // The list is stored in the OtherContact column even though it holds these
                        // five fields rather than contacts.
                        columnstr.Append("OtherContact,");
                        valuestr.Append("@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }

                }
                foreach (string key in data.AllKeys)
                {
                    if (!IsColumnName(key))
                        continue;
                    // The five list keys are skipped as columns, along with the control and status
                    // keys.
                    if (key == "step" || key == "MemberNo" || key == "CompanyMemberID" || key == "num" || key == "SatisfiedFrequencyOther1"
                        || key == "SatisfiedContent1" || key == "SatisfiedContentOther1" || key == "EvaluatOrganizationOther1" || key == "InvestCountry1")
                        continue;
                    
                    columnstr.Append(key + ",");
                    valuestr.Append("@" + key + ",");
                    // CompanyInfo is the one value stored untrimmed.
                    parameterList.addParameter("@" + key, key == "CompanyInfo" ? data[key] : data[key].Trim());
                }

                columnstr.Append("CreateUserID,");
                valuestr.Append("@CreateUserID ,");
                parameterList.addParameter("@CreateUserID", createUserID.ToString());


                sqlstr.AppendFormat(@" 
                begin try
                   begin tran
                       insert into Register_CompanyMember_Status(FillType,MemberType,MemberID,[status],SubmitDate) values(3,1,{2},{3},getdate());
                       declare @StatusID bigint;
                       set @StatusID = SCOPE_IDENTITY(); 
                       insert into Register_CompanyMember({0},MemberID,StatusID) values({1},{2},@StatusID);select SCOPE_IDENTITY();
                       exec Register_CompanyMember_StatusLog_Save @MemberIDs='{2}',@StatusType=1,@Status=0,@CheckRemark='填写企业基本情况';
                    commit tran 
                    end try
                    begin catch
                       rollback tran
                        declare @mess nvarchar(200)
                       set @mess = error_message();
                       RAISERROR (@mess, 16, 1);
                    end catch
                ", columnstr.ToString().TrimEnd(','), valuestr.ToString().TrimEnd(','), memberID, Status);
            }
            else
            {
                string step = PublicFuction.CNullToStr(data["step"]);
                if (step == "step1")
                {
                    string SatisfiedFrequencyOther = data["SatisfiedFrequencyOther1"];
                    string SatisfiedContent = data["SatisfiedContent1"];
                    string SatisfiedContentOther = data["SatisfiedContentOther1"];
                    string EvaluatOrganizationOther = data["EvaluatOrganizationOther1"];
                    string InvestCountry = data["InvestCountry1"];

                    // On step1 the list is rebuilt, or cleared to an empty root when either of the
                    // two gating fields is empty.
                    if (!string.IsNullOrEmpty(SatisfiedFrequencyOther) && !string.IsNullOrEmpty(SatisfiedContent))
                    {
                        string[] SatisfiedFrequencyOtherArr = SatisfiedFrequencyOther.Split(',');

                        string[] SatisfiedContentArr = SatisfiedContent.Split(',');

                        string[] SatisfiedContentOtherArr = SatisfiedContentOther.Split(',');

                        string[] EvaluatOrganizationOtherArr = EvaluatOrganizationOther.Split(',');

                        string[] InvestCountryArr = InvestCountry.Split(',');

                        StringBuilder otherStr = new StringBuilder("<Root>");
                        for (int i = 0; i < SatisfiedFrequencyOtherArr.Length; i++)
                        {
                            otherStr.AppendFormat("<Item SatisfiedFrequencyOther=\"{0}\"  SatisfiedContent=\"{1}\"  SatisfiedContentOther=\"{2}\"  EvaluatOrganizationOther=\"{3}\"  InvestCountry=\"{4}\"  />", SecurityElement.Escape(SatisfiedFrequencyOtherArr[i]), SecurityElement.Escape(SatisfiedContentArr[i]), SecurityElement.Escape(SatisfiedContentOtherArr[i]), SecurityElement.Escape(EvaluatOrganizationOtherArr[i]), SecurityElement.Escape(InvestCountryArr[i]));
                        }
                        otherStr.Append("</Root>");
                        columnstr.Append("OtherContact=@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }
                    else
                    {
                        StringBuilder otherStr = new StringBuilder("<Root>");
                        otherStr.Append("</Root>");
                        columnstr.Append("OtherContact=@OtherContact,");
                        parameterList.addParameter("@OtherContact", otherStr.ToString());
                    }
                }
                foreach (string key in data.AllKeys)
                {
                    if (!IsColumnName(key))
                        continue;
                    if (key == "step" || key == "CompanyMemberID" || key == "num" || key == "SatisfiedFrequencyOther1"
                        || key == "SatisfiedContent1" || key == "SatisfiedContentOther1" || key == "EvaluatOrganizationOther1" || key == "InvestCountry1")

                        continue;
                   
                    columnstr.Append(key + "=@" + key + ",");
                    // For steps 2 to 5, every remaining field goes through CStrToDecimal.
                    if (step == "step2" || step == "step3" || step == "step4" || step == "step5")
                    {
                        parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                    }
                    else
                    {
                        if (key == "MemberType")
                        {
                            string value = data["MemberType"];
                            parameterList.addParameter("@MemberType", string.IsNullOrEmpty(value) ? "0" : value);
                        }
                        else if (key == "SecondBusiness" || key == "CompanyInfo" || key == "MainBusiness")
                        {
                            // These three text fields are sent untrimmed as NVarChar(4000).
                            parameterList.addParameter("@" + key, SqlDbType.NVarChar, 4000, data[key]);
                        }
                        else parameterList.addParameter("@" + key, data[key].Trim());
                    }
                }
                parameterList.addParameter("@ID", companyMemberID.ToString());
                if (data.AllKeys.Contains("MemberType"))
                {
                    parameterList.addParameter("@StatusMemberType", data["MemberType"]);
                    sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberType=@StatusMemberType where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                }
                if (data.AllKeys.Contains("MemberNo"))
                {
                    parameterList.addParameter("@StatusMemberNo", data["MemberNo"]);
                    sqlstr.AppendFormat("update Register_CompanyMember_Status set MemberNo=@StatusMemberNo where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                }
                // Updates through this method mark the status row ImportType=1 and FillType=3.
                sqlstr.AppendFormat("update Register_CompanyMember_Status set ImportType=1,FillType=3  where ID=(select top 1 StatusID from Register_CompanyMember B where B.ID=" + companyMemberID + ");");
                sqlstr.AppendFormat("update Register_CompanyMember set {0} ,UpdateUserID={1}, UpdateDate=getdate() where id=@id",
               columnstr.ToString().TrimEnd(','), createUserID);
       
            }
            DataSet dSet = new DataSet();
            ReturnCode rc = DataSource.Query(sqlstr.ToString(), parameterList, dSet);
            if (companyMemberID <= 0)
            {
                if (dSet != null && dSet.Tables != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows != null && dSet.Tables[0].Rows.Count > 0)
                {
                    companyMemberID = PublicFuction.CNullToInt64(dSet.Tables[0].Rows[0][0]);
                }
            }
            return rc;

        }

        /// <summary>
        /// Builds a condition fragment for Register_CompanyMember_Query. memberId is spliced in as
        /// text, so it must be a bare number for the fragment to parse.
        /// </summary>
        public DataTable GetCompanyMember(string memberId)
        {
            return this.GetCompanyMemberByQuery(" and A.MemberID = " + memberId);
        }
        /// <summary>
        /// Same query, filtered on the member row's ID under alias A.
        /// </summary>
        public DataTable GetCompanyMemberByID(string ID)
        {
            return this.GetCompanyMemberByQuery(" and A.ID=" + ID);
        }

        /// <summary>
        /// The whole condition travels as one NVarChar(800) parameter. Both wrappers above pass
        /// fragments that start with " and ".
        /// </summary>
        public DataTable GetCompanyMemberByQuery(string condition) { 
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@Condition", SqlDbType.NVarChar, 800, condition);
            DataTable dt = new DataTable();
            DataSource.RunProc("Register_CompanyMember_Query", parameter, dt);
            return dt;
        }

        /// <summary>
        /// Lists each distinct Province in Public_Info once, using GROUP BY. Returns null when
        /// Query yields no table.
        /// </summary>
        public DataTable GetProvinces()
        {
            string sql = "select Province from Public_Info group by Province";
            DataSet ds = new DataSet();
            ReturnCode rc = DataSource.Query(sql, ds);
            DataTable dt2 = null;
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt2 = ds.Tables[0];
            }
            return dt2;
        }

        /// <summary>
        /// Cities of one province as stored, with duplicates kept and no ORDER BY.
        /// </summary>
        public DataTable GetCitys(string pName)
        {
            string sql = "select City from Public_Info where province=@Province";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@Province", pName);
            DataSet ds = new DataSet();
            ReturnCode rc = DataSource.Query(sql, parameter, ds);
            DataTable dt2 = null;
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt2 = ds.Tables[0];
            }
            return dt2;
        }

        /// <summary>
        /// condtion is appended after "where 1=1 ", so it must be empty or start with "and".
        /// </summary>
        public DataTable GetProvinces(string condtion)
        {
            string sql = "select Province from Public_Info where 1=1 "+condtion+" group by Province";
            DataSet ds = new DataSet();
            ReturnCode rc = DataSource.Query(sql, ds);
            DataTable dt2 = null;
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt2 = ds.Tables[0];
            }
            return dt2;
        }



        /// <summary>
        /// Deletes one project row and then recomputes the owning member's project totals. The
        /// row's developId is read first because it cannot be looked up after the delete; that
        /// value is what UpdateNumArea uses as its CompanyMemberId filter.
        /// </summary>
        public ReturnCode DelProject(string id)
        {
            string sql = "select developId from Register_CompanyMemberProject where id = @ID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", id);
            DataSet ds = new DataSet();
            DataSource.Query(sql, parameter, ds);
            // Stays "" when the row does not exist. In that case the delete affects nothing and
            // UpdateNumArea receives an empty string.
            string devopId="";
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0 && ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
            {
                devopId=PublicFuction.CNullToStr(ds.Tables[0].Rows[0]["developId"]);
            }
            string sql2 = "delete  from Register_CompanyMemberProject where ID=@ID";
            ParameterList parameter2 = new ParameterList();
            parameter2.addParameter("@ID", id);
            ReturnCode rc2 = DataSource.Execute(sql2, parameter2);


            // UpdateNumArea does its work only when the delete's ReturnCode has Code 100.
            UpdateNumArea(rc2, devopId);
            return rc2;
        }
        /// <summary>
        /// Deletes one row of Register_CompanyMemberNewProject. Unlike DelProject, it does not
        /// touch the member's totals.
        /// </summary>
        public ReturnCode DelNewProject(string id)
        {
            string sql = "delete  from Register_CompanyMemberNewProject where ID=@ID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", id);
            ReturnCode rc = DataSource.Execute(sql, parameter);

            return rc;
        }

        /// <summary>
        /// Deletes one Wuh project row. FillType on the status row, which UpFillType1 and
        /// UpFillType2 derive partly from these rows, is not recomputed here.
        /// </summary>
        public ReturnCode DelWuhProject(string id)
        {
            string sql = "delete  from Register_CompanyMemberWuhProject where ID=@ID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", id);
            ReturnCode rc = DataSource.Execute(sql, parameter);

            return rc;
        }

        /// <summary>
        /// All project rows of one member, unordered. Returns null when Query produced no table.
        /// </summary>
        public DataTable GetProjectsByCompanyMemberId(string companyMemberId)
        {
            string sql = "select * from Register_CompanyMemberProject where CompanyMemberId=@CompanyMemberId";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@CompanyMemberId", companyMemberId);
            DataSet ds = new DataSet();
            DataTable dt=null;
            DataSource.Query(sql, parameter, ds);
            if(ds != null && ds.Tables != null && ds.Tables.Count>0)
            {
                dt= ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Paged search over new projects through a stored procedure that returns the page as table
        /// 0 and the total row count as table 1. Without that second table, the count lookup
        /// throws.
        /// </summary>
        public DataTable GetProjectsByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            ParameterList parameterList = new ParameterList();
            parameterList.addParameter("@PageIndex", SqlDbType.Int, 4, currentPage);
            parameterList.addParameter("@PageSize", SqlDbType.Int, 4, pageSize);
            parameterList.addParameter("@Condition", SqlDbType.NVarChar, 1000, condition);
            parameterList.addParameter("@OrderBy", SqlDbType.NVarChar, 250, orderby);
            DataSet dSet = new DataSet();
            ReturnCode rCode = DataSource.RunProc("Register_CompanyMemberNewProject_GetByQuery", parameterList, dSet);
            // The total comes from the first cell of the procedure's second result set.
            totalCount = PublicFuction.CNullToInt(dSet.Tables[1].Rows[0][0]);
            return dSet.Tables[0];
        }
        /// <summary>
        /// The same paging contract over the Wuh project table, through its own procedure.
        /// </summary>
        public DataTable GetWuhProjectsByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            ParameterList parameterList = new ParameterList();
            parameterList.addParameter("@PageIndex", SqlDbType.Int, 4, currentPage);
            parameterList.addParameter("@PageSize", SqlDbType.Int, 4, pageSize);
            parameterList.addParameter("@Condition", SqlDbType.NVarChar, 1000, condition);
            parameterList.addParameter("@OrderBy", SqlDbType.NVarChar, 250, orderby);
            DataSet dSet = new DataSet();
            ReturnCode rCode = DataSource.RunProc("Register_CompanyMemberWuhProject_GetByQuery", parameterList, dSet);
            totalCount = PublicFuction.CNullToInt(dSet.Tables[1].Rows[0][0]);
            return dSet.Tables[0];
        }
        /// <summary>
        /// Rows come back ordered by ID.
        /// </summary>
        public DataTable GetNewProjectsByCompanyMemberId(string companyMemberId)
        {
            string sql = "select * from Register_CompanyMemberNewProject a where a.CompanyMemberId=@CompanyMemberId order by a.ID ";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@CompanyMemberId", companyMemberId);
            DataSet ds = new DataSet();
            DataTable dt = null;
            DataSource.Query(sql, parameter, ds);
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        /// <summary>
        /// Takes a condition fragment rather than an ID. The fragment must start with "and" and may
        /// use alias a.
        /// </summary>
        public DataTable GetWuhProjectsByCompanyMemberId(string condition)
        {
            string sql = "select * from Register_CompanyMemberWuhProject a where 1=1 "+condition+" order by a.ID ";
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
        /// Inserts a Register_CompanyMemberProject row when datas["id"] is empty, or updates the
        /// row with that ID, then recomputes the member's totals with UpdateNumArea. datas must
        /// contain both "id" and "companyMemberId", or the indexer throws KeyNotFoundException.
        /// "companyMemberId" also becomes a column because it passes IsColumnName. After an insert,
        /// id receives the new row ID.
        /// </summary>
        public ReturnCode SaveProjectItems(Dictionary<string, string> datas , ref string id)
        {
            ParameterList parameter = new ParameterList();
            // userkey holds the statement head followed by the column part; userkeyvalue holds the
            // VALUES part and is used only for inserts.
            StringBuilder userkey = new StringBuilder("");
            StringBuilder userkeyvalue = new StringBuilder(" ) values (");
            string sql = "";
            // true means insert, false means update.
            bool t2 = string.IsNullOrEmpty(datas["id"]);
            //true:增加操作 false:修改操作
            if (t2)
            {
                userkey.Append("insert into Register_CompanyMemberProject(");
            }
            else
            {
                userkey.Append("update Register_CompanyMemberProject set ");
            }
            foreach (KeyValuePair<string, string> kv in datas)
            {
                // "id" is the row key, not a column to write.
                if (kv.Key == "id") { 
                    //什么都不用做
                }
                else if (IsColumnName(kv.Key))
                {
                    if (t2)
                    {
                        userkey.Append(kv.Key + ",");
                        // Empty values are written as the literal NULL instead of a parameter
                        // reference, so the column is cleared rather than set to "".
                        userkeyvalue.Append(string.IsNullOrEmpty(kv.Value) ? "NULL," : "@" + kv.Key + ",");
                    }
                    else
                    {
                        // On update, an empty value likewise becomes "Key=NULL,".
                        userkey.Append(kv.Key + (string.IsNullOrEmpty(kv.Value) ? "=NULL," : "=@" + kv.Key + ","));
                    }
                    // SonProperty arrives as "|"-separated items of six "#"-separated fields and
                    // is stored as XML. For example, "1#120.5#2#3#4#x|4#80#1#2#1#y" becomes two
                    // Items with PropertyType 1 and 4. Each item needs all six fields, or v[1] to
                    // v[5] throw IndexOutOfRangeException; this includes an empty SonProperty,
                    // which splits into one empty item.
                    if (kv.Key == "SonProperty")
                    {
                        StringBuilder otherStr = new StringBuilder("<Root>");
                        string[] arrvalue = kv.Value.Split('|');
                        foreach (string avalue in arrvalue)
                        {
                            // Escaping before the split keeps "#" intact, because
                            // SecurityElement.Escape rewrites only XML-special characters.
                            string[] v = SecurityElement.Escape(avalue).Split('#');
                            // PropertyType and buildArea are the attributes UpdateNumArea reads
                            // back to rebuild the member totals.
                            otherStr.AppendFormat("<Item PropertyType=\"{0}\" buildArea=\"{1}\" CostStandard=\"{2}\" AdjustYear=\"{3}\" AdjustCost=\"{4}\" AdjustRemark=\"{5}\"/>", v[0], v[1], v[2], v[3], v[4], v[5]);
                        }
                        otherStr.Append("</Root>");
                        parameter.addParameter("@SonProperty", otherStr.ToString());
                    }
                    else
                    {
                        parameter.addParameter("@" + kv.Key, kv.Value.Trim());
                    }
                }
            }

            if (t2)
            {
                // Trailing commas are trimmed from both halves before the VALUES list is closed.
                sql = userkey.ToString().TrimEnd(',') + userkeyvalue.ToString().TrimEnd(',') + ")";
            }
            else
            {
                // The update matches the row on the caller's id.
                sql = userkey.ToString().TrimEnd(',') + " where ID=@ID";
                parameter.addParameter("@id", datas["id"]);
            }

            if (t2)
            {
                // Only inserts append the identity select, because only they need an ID back.
                sql += ";select SCOPE_IDENTITY();";
            }
            DataSet dSet = new DataSet();
            ReturnCode rc = DataSource.Query(sql, parameter, dSet);
            if (t2)
            {
                // The new identity is the first cell of the first result table. Tables[0] is
                // indexed without a count check, so a failed insert that returns no table throws
                // here.
                if (dSet != null && dSet.Tables != null && dSet.Tables[0].Rows != null && dSet.Tables[0].Rows.Count > 0)
                {
                    id = PublicFuction.CNullToStr(dSet.Tables[0].Rows[0][0]);
                }
            }


            // Totals are recomputed after both inserts and updates, and only when rc.Code is 100.
            UpdateNumArea(rc, datas["companyMemberId"]); 

            return rc;
        }
        /// <summary>
        /// Fixed-column insert or update of Register_CompanyMemberNewProject; every key listed
        /// below must exist in datas. IDs and codes go through CNullToInt, while buildArea,
        /// CostStandard and CostPercent are passed as raw strings with a Decimal parameter type.
        /// After an insert, id receives the new identity; after an update, it gets datas["id"]
        /// back.
        /// </summary>
        public ReturnCode SaveNewProjectItems(Dictionary<string, string> datas, ref string id)
        {
            ParameterList parameter = new ParameterList();
            parameter.addParameter("id", SqlDbType.BigInt, 8, PublicFuction.CNullToInt(datas["id"]));
            parameter.addParameter("CompanyMemberId", SqlDbType.BigInt, 8, PublicFuction.CNullToInt(datas["companyMemberId"]));
            // Province, City and ProjectName are limited to the declared NVarChar sizes of 40, 40
            // and 100.
            parameter.addParameter("Province", SqlDbType.NVarChar, 40, datas["Province"]);
            parameter.addParameter("City", SqlDbType.NVarChar, 40, datas["City"]);

            parameter.addParameter("ProjectName", SqlDbType.NVarChar, 100, datas["ProjectName"]);
            parameter.addParameter("PropertyType" , SqlDbType.Int, 8, PublicFuction.CNullToInt(datas["PropertyType"]));
            parameter.addParameter("buildArea", SqlDbType.Decimal, 16, datas["buildArea"]);
            parameter.addParameter("CostStandard", SqlDbType.Decimal, 16, datas["CostStandard"]);
            parameter.addParameter("CostPercent", SqlDbType.Decimal, 8, datas["CostPercent"]);
            parameter.addParameter("CostType", SqlDbType.Int, 8, PublicFuction.CNullToInt(datas["CostType"]));
            parameter.addParameter("QwnersCommittee", SqlDbType.Int, 8, PublicFuction.CNullToInt(datas["QwnersCommittee"]));

            string sql = "";
            if (string.IsNullOrEmpty(datas["id"]))
            {
                // The insert ends with SCOPE_IDENTITY, so dt receives the new row ID.
                sql = "insert into Register_CompanyMemberNewProject(CompanyMemberId,Province,City,ProjectName,PropertyType,buildArea,CostStandard,CostPercent,CostType,QwnersCommittee) \r\n                    values(@CompanyMemberId,@Province,@City,@ProjectName,@PropertyType,@buildArea,@CostStandard,@CostPercent,@CostType,@QwnersCommittee);select SCOPE_IDENTITY();";
            }
            else
            {
                sql = "update Register_CompanyMemberNewProject set CompanyMemberId=@CompanyMemberId,Province=@Province,City=@City,ProjectName=@ProjectName,\r\n                      PropertyType=@PropertyType,buildArea=@buildArea,CostStandard=@CostStandard,CostPercent=@CostPercent,\r\n                  CostType=@CostType,QwnersCommittee=@QwnersCommittee where id=@id";
            }
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql, parameter, dt);
            // The same empty-id test that chose the SQL decides how id is filled.
            if (string.IsNullOrEmpty(datas["id"]))
            {
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0) {
                    id = PublicFuction.CNullToStr(dt.Rows[0][0]);
                }
            }
            else
            {
                id = datas["id"];
            }

            return rc;
        }

        /// <summary>
        /// Recomputes the project count and area columns of one Register_CompanyMember row from the
        /// SonProperty XML of all its Register_CompanyMemberProject rows. It runs only when rc.Code
        /// is 100, so callers pass the ReturnCode of the write they just made; otherwise it returns
        /// a new, unused ReturnCode. Each Item becomes a SonItem. Items are grouped per project and
        /// property type, and the groups are summed into per-type columns, three rollup totals and
        /// two reward counts, all written by one UPDATE.
        /// </summary>
        public ReturnCode UpdateNumArea(ReturnCode rc,string companyMemberId)
        {
            ReturnCode rc2 = new ReturnCode();
            if (rc.Code == 100)
            {
                List<SonItem> list = new List<SonItem>();
                //得到有房物业或其它物业
                string sql3 = "select SonProperty, ID, RewardInfo from Register_CompanyMemberProject where CompanyMemberId = @CompanyMemberId";
                ParameterList parameter = new ParameterList();
                parameter.addParameter("@CompanyMemberId", companyMemberId);
                DataSet ds = new DataSet();
                ReturnCode rc3 = DataSource.Query(sql3, parameter, ds);
                // When the query returns no table, the list stays empty and every column below is
                // written as 0.
                if (ds.Tables != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        string sonProperty = PublicFuction.CNullToStr(dr["SonProperty"]);
                        // Projects without SonProperty contribute nothing to any count, including
                        // the reward counts.
                        if (string.IsNullOrEmpty(sonProperty))
                            continue;
                        // XElement.Parse throws on text that is not well-formed XML. An Item
                        // without PropertyType or buildArea throws NullReferenceException at
                        // .Value.
                        XElement otherStr = XElement.Parse(sonProperty);
                        IEnumerable<XElement> books = otherStr.Elements();
                        if (books != null)
                        {
                            foreach (var item in books)
                            {
                                // num is fixed at 1. The counts come from how many groups exist,
                                // not from any number in the XML.
                                list.Add(new SonItem
                                {
                                    proId = PublicFuction.CNullToInt64(dr["ID"]),
                                    proType = PublicFuction.CNullToInt(item.Attribute("PropertyType").Value),
                                    area = PublicFuction.CNullToDec(item.Attribute("buildArea").Value),
                                    num = 1
                                    ,RewardInfo = PublicFuction.CNullToStr(dr["RewardInfo"])
                                });
                            }
                        }
                    }
                }
                // Merges one project's items of the same type into a single entry with the summed
                // area, so two type-1 items of 100 and 50 in project 10 become (10, 1, 150).
                // GroupBy keeps first-appearance order, and the list is filled project by project,
                // so all groups of one project are adjacent; the project-change test in the loop
                // depends on this.
                var group = from i in list
                            group i by new { i.proId, i.proType } into t
                            select new
                            {
                                proId = t.Key.proId,
                                proType = t.Key.proType,
                                area = t.Sum(x => x.area),
                                num = 1
                            };
                // The leading ";" lets this text be appended directly after sqlReset in one
                // Execute.
                StringBuilder sql = new StringBuilder("; update Register_CompanyMember set ");
                // yu* collect property types 1 to 3, you* types 4 and 5, and other* types 6 to 10.
                // Each my* pair holds one type's count and area.
                int yuNum = 0;
                decimal yuArea = 0;
                int youNum = 0;
                decimal youArea = 0;
                int otherNum = 0;
                decimal otherArea = 0;

                var group2 = group.ToList();
                // ooo only records that the loop has started. oo is set true at the first group of
                // each project and stays true until a type 1 to 3 group consumes it.
                int ooo = 0;
                bool oo = false;
                decimal myi = 0;
                decimal myii = 0;
                decimal myiii = 0;
                
                int myiv = 0;
                decimal myiva = 0;
                
                int myv = 0;
                decimal myva = 0;
                
                int myvi = 0;
                decimal myvia = 0;
                
                int myvii = 0;
                decimal myvii2 = 0;

                int myiix = 0;
                decimal myiixa = 0;

                int myxx = 0;
                decimal myxxa = 0;

                int myxi = 0;
                decimal myxia = 0;

                // r1 and r2 count distinct project IDs whose RewardInfo equals "全国" or "省级"
                // respectively. They are counted from items, so a project needs at least one
                // SonProperty item to count.
                int r1 = list.Where(i => i.RewardInfo == "全国").GroupBy(i => i.proId).Count();
                int r2 = list.Where(i => i.RewardInfo == "省级").GroupBy(i => i.proId).Count();
                for (int i = 0; i < group2.Count(); i++)
                {
                    var entity = group2[i];
                    // ooo is 0 only when i is 0, and the short-circuit keeps group2[i - 1] from
                    // being read at that point.
                    if (ooo == 0 || entity.proId != group2[i - 1].proId)
                    {
                        oo = true;
                        ooo = 1;
                    }
                    switch (entity.proType)
                    {
                        case 1:
                            myi += entity.area;
                            // A project adds 1 to yuNum at most once, at its first type 1 to 3
                            // group, however many of those types it has. A project with types 1
                            // and 2 raises yuNum by 1 but adds both areas to yuArea, and a first
                            // group of type 4 leaves oo set for a later type 1 to 3 group.
                            if (oo)
                            {
                                yuNum += entity.num;
                                oo = false;
                            }
                            yuArea += entity.area;
                            break;
                        case 2:
                            myii += entity.area;
                            if (oo)
                            {
                                yuNum += entity.num;
                                oo = false;
                            }
                            yuArea += entity.area;
                            break;
                        case 3:
                            myiii += entity.area;
                            if (oo)
                            {
                                yuNum += entity.num;
                                oo = false;
                            }
                            yuArea += entity.area;
                            break;
                        case 4:
                            // Types 4 and 5 count once per (project, type) group, so one project
                            // holding both adds 2 to youNum.
                            myiv += entity.num; 
                            myiva += entity.area;
                            youNum += entity.num;
                            youArea += entity.area;
                            break;
                        case 5:
                            myv += entity.num;
                            myva += entity.area;
                            youNum += entity.num;
                            youArea += entity.area;
                            break;
                        case 6:
                            // Types 6 to 10 feed their own columns and the otherNum/otherArea
                            // rollup in the same way, one count per group.
                            myvi += entity.num;
                            myvia += entity.area;
                            otherNum += entity.num;
                            otherArea += entity.area;
                            break;
                        case 7:
                            myvii += entity.num;
                            myvii2 += entity.area;
                            otherNum += entity.num;
                            otherArea += entity.area;
                            break;
                        case 8:
                            myiix += entity.num;
                            myiixa += entity.area;
                            otherNum += entity.num;
                            otherArea += entity.area;
                            break;
                        case 9:
                            myxx += entity.num;
                            myxxa += entity.area;
                            otherNum += entity.num;
                            otherArea += entity.area;
                            break;
                        case 10:
                            myxi += entity.num;
                            myxia += entity.area;
                            otherNum += entity.num;
                            otherArea += entity.area;
                            break;
                    }
                }
                // Zeroes the per-type columns first. sqlReset and the update run as one batch, and
                // the update then sets each of these columns again from the fresh sums.
                string sqlReset = "update Register_CompanyMember set MutipleFloorArea=0,HighFloorArea=0,OneFloorArea=0,OfficeNum=0,OfficeArea=0,IndustryNum=0,\r\n              IndustryArea=0,SchoolNum=0,SchoolArea=0,HospitalNum=0,HospitalArea=0,BusinessNum=0,BusinessArea=0,ArenaNum=0,ArenaArea=0,OtherNum=0,OtherArea=0,DemonstrationCountryNum=0,DemonstrationProvinceNum=0 where id=@CompanyMemberId";

                // Worked example: project 10 with groups (type 1, 150) and (type 4, 30), and
                // project 11 with (type 6, 20) and (type 2, 40), give yuNum 2, yuArea 190, youNum
                // 1, youArea 30, otherNum 1 and otherArea 20. After these two lines,
                // ManagerProjectNum is 1 + 2 + 1 = 4 and ManagerProjectArea is 30 + 190 + 20 =
                // 240.
                youNum += yuNum + otherNum;
                youArea += yuArea + otherArea;
                // Numbers are concatenated with their default ToString, so the decimal separator
                // follows the current culture and must be "." for the SQL to parse. Only
                // companyMemberId is sent as a parameter.
                sql.Append("ManagerProjectArea=" + youArea + ", ManagerProjectNum=" + youNum + ", HouseProjectNum=" + yuNum + ",HouseProjectArea=" + yuArea + ",OtherProjectNum=" + otherNum + ",OtherProjectArea=" + otherArea);
                sql.Append(",MutipleFloorArea=" + myi + ", HighFloorArea=" + myii + ", OneFloorArea=" + myiii + ",OfficeNum=" + myiv + ",OfficeArea=" + myiva + ",IndustryNum=" + myv + ",IndustryArea=" + myva);
                sql.Append(",SchoolNum=" + myvi + ",SchoolArea=" + myvia + ",HospitalNum=" + myvii + ",HospitalArea=" + myvii2 + ",BusinessNum=" + myiix + ",BusinessArea=" + myiixa);
                // DemonstrationNum is the sum of the two reward counts; in the example above, with
                // one "全国" and no "省级" project, it is 1.
                sql.Append(",ArenaNum=" + myxx + ", ArenaArea=" + myxxa + ", OtherNum=" + myxi + ",OtherArea=" + myxia + ",DemonstrationCountryNum=" + r1 + ",DemonstrationProvinceNum=" + r2+ ",DemonstrationNum=" + (r1 + r2));
                sql.Append(" where id=@CompanyMemberId");
                ParameterList parameter2 = new ParameterList();
                parameter2.addParameter("@CompanyMemberId", companyMemberId);
                // Both statements go in one Execute, and its ReturnCode is returned.
                rc2 = DataSource.Execute(sqlReset + sql.ToString(), parameter2);
            }
            return rc2;
        }

        /// <summary>
        /// Normalizes a form value to decimal text. Null or empty gives "0", and text that
        /// Convert.ToDecimal cannot parse under the current culture also gives "0". Parseable text
        /// comes back through decimal.ToString, so " 7.50 " gives "7.50" with its scale kept.
        /// </summary>
        public static string CStrToDecimal(string objValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(objValue))
                {
                    decimal value = Convert.ToDecimal(objValue);
                    return value.ToString();
                }
            }
            catch
            {
                return "0";
            }
            return "0";
        }

        /// <summary>
        /// True only when the whole key is a letter or underscore followed by letters, digits or
        /// underscores; \A and \z anchor both ends, so a trailing newline fails too. "ContactName1"
        /// passes, while "Contact Name", "1st" and "a;b" fail. The NameValueCollection saves,
        /// SaveProjectItems and MemberSaveSecond run keys through this check before splicing them
        /// into SQL.
        /// </summary>
        private static bool IsColumnName(string key)
        {
            return !string.IsNullOrEmpty(key) && Regex.IsMatch(key, @"\A[A-Za-z_][A-Za-z0-9_]*\z");
        }

        /// <summary>
        /// "12" gives "12". "12.5", empty text and values outside the Int32 range give "0", because
        /// the FormatException and OverflowException are caught.
        /// </summary>
        public static string CStrToInt(string objValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(objValue))
                {
                    int value = Convert.ToInt32(objValue);
                    return value.ToString();
                }
            }
            catch
            {
                return "0";
            }
            return "0";
        }


        /// <summary>
        /// One SonProperty Item of one project, as UpdateNumArea collects it before grouping.
        /// </summary>
        public class SonItem
        {
            /// <summary>
            /// ID of the project row whose XML held this item; together with proType it forms the
            /// grouping key.
            /// </summary>
            public long proId;
            /// <summary>
            /// The PropertyType attribute. Values 1 to 10 feed the switch in UpdateNumArea; any
            /// other value is grouped but adds to no column.
            /// </summary>
            public int proType;
            public int num;
            public decimal area;
            public string RewardInfo;
        }
        #region 16-企业会员表
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public ReturnCode Insert(CompanyMemberEntity companyMember, out long id)
        {
            // Each entity field becomes a typed parameter. The size sets the declared parameter
            // length, for example NVarChar 100 for CompanyName and -1, meaning max, for
            // CompanyInfo.
            ParameterList parameter = new ParameterList();

            parameter.addParameter("@MemberID", SqlDbType.BigInt, 8, companyMember.MemberID);
            parameter.addParameter("@MemberNo", SqlDbType.NVarChar, 50, companyMember.MemberNo);
            parameter.addParameter("@MemberDate", SqlDbType.DateTime, 8, companyMember.MemberDate);
            parameter.addParameter("@CompanyName", SqlDbType.NVarChar, 100, companyMember.CompanyName);
            parameter.addParameter("@MemberType", SqlDbType.TinyInt, 1, companyMember.MemberType);
            parameter.addParameter("@ContactAddress", SqlDbType.NVarChar, 200, companyMember.ContactAddress);
            parameter.addParameter("@PostCode", SqlDbType.NVarChar, 10, companyMember.PostCode);
            parameter.addParameter("@CompanyProvince", SqlDbType.NVarChar, 50, companyMember.CompanyProvince);
            parameter.addParameter("@CompanyCity", SqlDbType.NVarChar, 50, companyMember.CompanyCity);
            parameter.addParameter("@Committee", SqlDbType.NVarChar, 50, companyMember.Committee);
            parameter.addParameter("@Fax", SqlDbType.NVarChar, 50, companyMember.Fax);
            parameter.addParameter("@WebSite", SqlDbType.NVarChar, 200, companyMember.WebSite);
            parameter.addParameter("@CorporationCode", SqlDbType.NVarChar, 50, companyMember.CorporationCode);
            parameter.addParameter("@RegisterType", SqlDbType.NVarChar, 50, companyMember.RegisterType);
            parameter.addParameter("@ConstructionQuality", SqlDbType.NVarChar, 100, companyMember.ConstructionQuality);
            parameter.addParameter("@FoundDate", SqlDbType.DateTime, 8, companyMember.FoundDate);
            parameter.addParameter("@Corporation", SqlDbType.NVarChar, 50, companyMember.Corporation);
            parameter.addParameter("@Telephone", SqlDbType.NVarChar, 50, companyMember.Telephone);
            parameter.addParameter("@GeneralManager", SqlDbType.NVarChar, 20, companyMember.GeneralManager);
            parameter.addParameter("@ManagerMobile", SqlDbType.NVarChar, 50, companyMember.ManagerMobile);
            parameter.addParameter("@ManagerPhone", SqlDbType.NVarChar, 50, companyMember.ManagerPhone);
            parameter.addParameter("@ManagerMail", SqlDbType.NVarChar, 50, companyMember.ManagerMail);
            parameter.addParameter("@ContactName", SqlDbType.NVarChar, 20, companyMember.ContactName);
            parameter.addParameter("@ContactTelephone", SqlDbType.NVarChar, 50, companyMember.ContactTelephone);
            parameter.addParameter("@ContactMobile", SqlDbType.NVarChar, 50, companyMember.ContactMobile);
            parameter.addParameter("@ContactMail", SqlDbType.NVarChar, 50, companyMember.ContactMail);
            parameter.addParameter("@CompanyRange", SqlDbType.TinyInt, 1, companyMember.CompanyRange);
            parameter.addParameter("@Relation", SqlDbType.TinyInt, 1, companyMember.Relation);
            parameter.addParameter("@Honor", SqlDbType.NVarChar, 2000, companyMember.Honor);
            parameter.addParameter("@EmployeeNum", SqlDbType.Int, 4, companyMember.EmployeeNum);
            parameter.addParameter("@PropertyManagerNum", SqlDbType.Int, 4, companyMember.PropertyManagerNum);
            parameter.addParameter("@RunManagerNum", SqlDbType.Int, 4, companyMember.RunManagerNum);
            parameter.addParameter("@TopManagerNum", SqlDbType.Int, 4, companyMember.TopManagerNum);
            parameter.addParameter("@ManageDirectorNum", SqlDbType.Int, 4, companyMember.ManageDirectorNum);
            parameter.addParameter("@ManagerNum", SqlDbType.Int, 4, companyMember.ManagerNum);
            parameter.addParameter("@OperatorNum", SqlDbType.Int, 4, companyMember.OperatorNum);
            parameter.addParameter("@MaintainNum", SqlDbType.Int, 4, companyMember.MaintainNum);
            parameter.addParameter("@OrderManageNum", SqlDbType.Int, 4, companyMember.OrderManageNum);
            parameter.addParameter("@CleanerNum", SqlDbType.Int, 4, companyMember.CleanerNum);
            parameter.addParameter("@GreenerNum", SqlDbType.Int, 4, companyMember.GreenerNum);
            parameter.addParameter("@OtherWorkerNum", SqlDbType.Int, 4, companyMember.OtherWorkerNum);
            parameter.addParameter("@DoctorNum", SqlDbType.Int, 4, companyMember.DoctorNum);
            parameter.addParameter("@MasterNum", SqlDbType.Int, 4, companyMember.MasterNum);
            parameter.addParameter("@CollegerNum", SqlDbType.Int, 4, companyMember.CollegerNum);
            parameter.addParameter("@JuniorCollegeNum", SqlDbType.Int, 4, companyMember.JuniorCollegeNum);
            parameter.addParameter("@SecondaryNum", SqlDbType.Int, 4, companyMember.SecondaryNum);
            parameter.addParameter("@UnderHighSchoolNum", SqlDbType.Int, 4, companyMember.UnderHighSchoolNum);
            parameter.addParameter("@ManagerProjectNum", SqlDbType.Int, 4, companyMember.ManagerProjectNum);
            parameter.addParameter("@ManagerProjectArea", SqlDbType.Decimal, 9, companyMember.ManagerProjectArea);
            parameter.addParameter("@HouseProjectNum", SqlDbType.Int, 4, companyMember.HouseProjectNum);
            parameter.addParameter("@HouseProjectArea", SqlDbType.Decimal, 9, companyMember.HouseProjectArea);
            parameter.addParameter("@MutipleFloorArea", SqlDbType.Decimal, 9, companyMember.MutipleFloorArea);
            parameter.addParameter("@HighFloorArea", SqlDbType.Decimal, 9, companyMember.HighFloorArea);
            parameter.addParameter("@OneFloorArea", SqlDbType.Decimal, 9, companyMember.OneFloorArea);
            parameter.addParameter("@OfficeNum", SqlDbType.Int, 4, companyMember.OfficeNum);
            parameter.addParameter("@OfficeArea", SqlDbType.Decimal, 9, companyMember.OfficeArea);
            parameter.addParameter("@IndustryNum", SqlDbType.Int, 4, companyMember.IndustryNum);
            parameter.addParameter("@IndustryArea", SqlDbType.Decimal, 9, companyMember.IndustryArea);
            parameter.addParameter("@OtherProjectNum", SqlDbType.Int, 4, companyMember.OtherProjectNum);
            parameter.addParameter("@OtherProjectArea", SqlDbType.Decimal, 9, companyMember.OtherProjectArea);
            parameter.addParameter("@SchoolNum", SqlDbType.Int, 4, companyMember.SchoolNum);
            parameter.addParameter("@SchoolArea", SqlDbType.Decimal, 9, companyMember.SchoolArea);
            parameter.addParameter("@HospitalNum", SqlDbType.Int, 4, companyMember.HospitalNum);
            parameter.addParameter("@HospitalArea", SqlDbType.Decimal, 9, companyMember.HospitalArea);
            parameter.addParameter("@BusinessNum", SqlDbType.Int, 4, companyMember.BusinessNum);
            parameter.addParameter("@BusinessArea", SqlDbType.Decimal, 9, companyMember.BusinessArea);
            parameter.addParameter("@ArenaNum", SqlDbType.Int, 4, companyMember.ArenaNum);
            parameter.addParameter("@ArenaArea", SqlDbType.Decimal, 9, companyMember.ArenaArea);
            parameter.addParameter("@OtherNum", SqlDbType.Int, 4, companyMember.OtherNum);
            parameter.addParameter("@OtherArea", SqlDbType.Decimal, 9, companyMember.OtherArea);
            parameter.addParameter("@ConsultantNum", SqlDbType.Int, 4, companyMember.ConsultantNum);
            parameter.addParameter("@ConsultantArea", SqlDbType.Decimal, 9, companyMember.ConsultantArea);
            parameter.addParameter("@DemonstrationNum", SqlDbType.Int, 4, companyMember.DemonstrationNum);
            parameter.addParameter("@DemonstrationCountryNum", SqlDbType.Int, 4, companyMember.DemonstrationCountryNum);
            parameter.addParameter("@DemonstrationProvinceNum", SqlDbType.Int, 4, companyMember.DemonstrationProvinceNum);
            parameter.addParameter("@OutMaintainNum", SqlDbType.Int, 4, companyMember.OutMaintainNum);
            parameter.addParameter("@OutMaintainArea", SqlDbType.Decimal, 9, companyMember.OutMaintainArea);
            parameter.addParameter("@OutMaintainerNum", SqlDbType.Int, 4, companyMember.OutMaintainerNum);
            parameter.addParameter("@OutOrderManageNum", SqlDbType.Int, 4, companyMember.OutOrderManageNum);
            parameter.addParameter("@OutOrderManageArea", SqlDbType.Decimal, 9, companyMember.OutOrderManageArea);
            parameter.addParameter("@OutOrderManagerNum", SqlDbType.Int, 4, companyMember.OutOrderManagerNum);
            parameter.addParameter("@OutCleanNum", SqlDbType.Int, 4, companyMember.OutCleanNum);
            parameter.addParameter("@OutCleanArea", SqlDbType.Decimal, 9, companyMember.OutCleanArea);
            parameter.addParameter("@OutCleanerNum", SqlDbType.Int, 4, companyMember.OutCleanerNum);
            parameter.addParameter("@OutGreenNum", SqlDbType.Int, 4, companyMember.OutGreenNum);
            parameter.addParameter("@OutGreenArea", SqlDbType.Decimal, 9, companyMember.OutGreenArea);
            parameter.addParameter("@OutGreenerNum", SqlDbType.Int, 4, companyMember.OutGreenerNum);
            parameter.addParameter("@RegisteredCapital", SqlDbType.Decimal, 9, companyMember.RegisteredCapital);
            parameter.addParameter("@TotalCapital", SqlDbType.Decimal, 9, companyMember.TotalCapital);
            parameter.addParameter("@YearCapital", SqlDbType.Decimal, 9, companyMember.YearCapital);
            parameter.addParameter("@ManageCapital", SqlDbType.Decimal, 9, companyMember.ManageCapital);
            parameter.addParameter("@RunCapital", SqlDbType.Decimal, 9, companyMember.RunCapital);
            parameter.addParameter("@MaintainCapital", SqlDbType.Decimal, 9, companyMember.MaintainCapital);
            parameter.addParameter("@OtherCapital", SqlDbType.Decimal, 9, companyMember.OtherCapital);
            parameter.addParameter("@RunCost", SqlDbType.Decimal, 9, companyMember.RunCost);
            parameter.addParameter("@TotalProfit", SqlDbType.Decimal, 9, companyMember.TotalProfit);
            parameter.addParameter("@YearProfit", SqlDbType.Decimal, 9, companyMember.YearProfit);
            parameter.addParameter("@YearTaxation", SqlDbType.Decimal, 9, companyMember.YearTaxation);
            parameter.addParameter("@SatisfiedFrequency", SqlDbType.TinyInt, 1, companyMember.SatisfiedFrequency);
            parameter.addParameter("@SatisfiedFrequencyOther", SqlDbType.NVarChar, 50, companyMember.SatisfiedFrequencyOther);
            parameter.addParameter("@SatisfiedContent", SqlDbType.NVarChar, 50, companyMember.SatisfiedContent);
            parameter.addParameter("@SatisfiedContentOther", SqlDbType.NVarChar, 50, companyMember.SatisfiedContentOther);
            parameter.addParameter("@SatisfiedSample", SqlDbType.Decimal, 5, companyMember.SatisfiedSample);
            parameter.addParameter("@EvaluatOrganization", SqlDbType.TinyInt, 1, companyMember.EvaluatOrganization);
            parameter.addParameter("@EvaluatOrganizationOther", SqlDbType.NVarChar, 50, companyMember.EvaluatOrganizationOther);
            parameter.addParameter("@CompanyInfoFile", SqlDbType.NVarChar, 50, companyMember.CompanyInfoFile);
            parameter.addParameter("@SatisfiedFile", SqlDbType.NVarChar, 50, companyMember.SatisfiedFile);
            parameter.addParameter("@BankFile", SqlDbType.NVarChar, 50, companyMember.BankFile);
            parameter.addParameter("@LogoFile", SqlDbType.NVarChar, 50, companyMember.LogoFile);
            parameter.addParameter("@CompanyInfo", SqlDbType.NVarChar, -1, companyMember.CompanyInfo);
            parameter.addParameter("@CreateUserID", SqlDbType.BigInt, 8, companyMember.CreateUserID);
            parameter.addParameter("@CreateDate", SqlDbType.DateTime, 8, companyMember.CreateDate);
            parameter.addParameter("@UpdateDate", SqlDbType.DateTime, 8, companyMember.UpdateDate);
            parameter.addParameter("@UpdateUserID", SqlDbType.BigInt, 8, companyMember.UpdateUserID);
            parameter.addParameter("@CheckerUserID", SqlDbType.BigInt, 8, companyMember.CheckerUserID);
            parameter.addParameter("@CheckerDate", SqlDbType.DateTime, 8, companyMember.CheckerDate);
            parameter.addParameter("@Status", SqlDbType.TinyInt, 1, companyMember.Status);
            parameter.addParameter("@QuitMemberReason", SqlDbType.NVarChar, 500, companyMember.QuitMemberReason);
            parameter.addParameter("@AuditRemark", SqlDbType.NVarChar, 500, companyMember.AuditRemark);

            StringBuilder sqlstr = new StringBuilder();

            // This insert writes no StatusID, unlike the NameValueCollection saves, which create
            // the status row first and link it.
            sqlstr.AppendLine("Insert into  Register_CompanyMember(MemberID,CompanyName,MemberType,ContactAddress,PostCode,CompanyProvince,CompanyCity,Committee,Fax,WebSite,CorporationCode,RegisterType,ConstructionQuality,FoundDate,Corporation,Telephone,GeneralManager,ManagerMobile,ManagerPhone,ManagerMail,ContactName,ContactTelephone,ContactMobile,ContactMail,CompanyRange,Relation,Honor,EmployeeNum,PropertyManagerNum,RunManagerNum,TopManagerNum,ManageDirectorNum,ManagerNum,OperatorNum,MaintainNum,OrderManageNum,CleanerNum,GreenerNum,OtherWorkerNum,DoctorNum,MasterNum,CollegerNum,JuniorCollegeNum,SecondaryNum,UnderHighSchoolNum,ManagerProjectNum,ManagerProjectArea,HouseProjectNum,HouseProjectArea,MutipleFloorArea,HighFloorArea,OneFloorArea,OfficeNum,OfficeArea,IndustryNum,IndustryArea,OtherProjectNum,OtherProjectArea,SchoolNum,SchoolArea,HospitalNum,HospitalArea,BusinessNum,BusinessArea,ArenaNum,ArenaArea,OtherNum,OtherArea,ConsultantNum,ConsultantArea,DemonstrationNum,DemonstrationCountryNum,DemonstrationProvinceNum,OutMaintainNum,OutMaintainArea,OutMaintainerNum,OutOrderManageNum,OutOrderManageArea,OutOrderManagerNum,OutCleanNum,OutCleanArea,OutCleanerNum,OutGreenNum,OutGreenArea,OutGreenerNum,RegisteredCapital,TotalCapital,YearCapital,ManageCapital,RunCapital,MaintainCapital,OtherCapital,RunCost,TotalProfit,YearProfit,YearTaxation,SatisfiedFrequency,SatisfiedFrequencyOther,SatisfiedContent,SatisfiedContentOther,SatisfiedSample,EvaluatOrganization,EvaluatOrganizationOther,CompanyInfoFile,SatisfiedFile,BankFile,LogoFile,CompanyInfo,CreateUserID,CreateDate,UpdateDate,UpdateUserID)");
            sqlstr.AppendLine("     values(@MemberID,@CompanyName,@MemberType,@ContactAddress,@PostCode,@CompanyProvince,@CompanyCity,@Committee,@Fax,@WebSite,@CorporationCode,@RegisterType,@ConstructionQuality,@FoundDate,@Corporation,@Telephone,@GeneralManager,@ManagerMobile,@ManagerPhone,@ManagerMail,@ContactName,@ContactTelephone,@ContactMobile,@ContactMail,@CompanyRange,@Relation,@Honor,@EmployeeNum,@PropertyManagerNum,@RunManagerNum,@TopManagerNum,@ManageDirectorNum,@ManagerNum,@OperatorNum,@MaintainNum,@OrderManageNum,@CleanerNum,@GreenerNum,@OtherWorkerNum,@DoctorNum,@MasterNum,@CollegerNum,@JuniorCollegeNum,@SecondaryNum,@UnderHighSchoolNum,@ManagerProjectNum,@ManagerProjectArea,@HouseProjectNum,@HouseProjectArea,@MutipleFloorArea,@HighFloorArea,@OneFloorArea,@OfficeNum,@OfficeArea,@IndustryNum,@IndustryArea,@OtherProjectNum,@OtherProjectArea,@SchoolNum,@SchoolArea,@HospitalNum,@HospitalArea,@BusinessNum,@BusinessArea,@ArenaNum,@ArenaArea,@OtherNum,@OtherArea,@ConsultantNum,@ConsultantArea,@DemonstrationNum,@DemonstrationCountryNum,@DemonstrationProvinceNum,@OutMaintainNum,@OutMaintainArea,@OutMaintainerNum,@OutOrderManageNum,@OutOrderManageArea,@OutOrderManagerNum,@OutCleanNum,@OutCleanArea,@OutCleanerNum,@OutGreenNum,@OutGreenArea,@OutGreenerNum,@RegisteredCapital,@TotalCapital,@YearCapital,@ManageCapital,@RunCapital,@MaintainCapital,@OtherCapital,@RunCost,@TotalProfit,@YearProfit,@YearTaxation,@SatisfiedFrequency,@SatisfiedFrequencyOther,@SatisfiedContent,@SatisfiedContentOther,@SatisfiedSample,@EvaluatOrganization,@EvaluatOrganizationOther,@CompanyInfoFile,@SatisfiedFile,@BankFile,@LogoFile,@CompanyInfo,@CreateUserID,@CreateDate,@UpdateDate,@UpdateUserID)");
            // SCOPE_IDENTITY returns the new row's ID as the single result row read below.
            sqlstr.AppendLine("select SCOPE_IDENTITY()");

            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sqlstr.ToString(), parameter, dt);
            // id is 0 when no row came back.
            if (dt.Rows.Count > 0)
            {
                id = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            }
            else
            {
                id = 0;
            }
            return rc;
        }
        /// <summary>
        /// Writes the entity back to Register_CompanyMember, updates the linked Register_Member
        /// account, logs a member-type change and updates the status row, all in one batch keyed by
        /// companyMember.ID and MemberID.
        /// </summary>
        public ReturnCode Update(CompanyMemberEntity companyMember)
        {
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@RegAddress", SqlDbType.NVarChar, 200, companyMember.RegAddress);
            parameter.addParameter("@AccountPhone", SqlDbType.NVarChar, 200, companyMember.AccountPhone);
            parameter.addParameter("@ContactJob", SqlDbType.NVarChar, 200, companyMember.ContactJob);
            parameter.addParameter("@ManagerJob", SqlDbType.NVarChar, 200, companyMember.ManagerJob);
            parameter.addParameter("@Corporationjob", SqlDbType.NVarChar, 200, companyMember.Corporationjob);


            parameter.addParameter("@ID", SqlDbType.BigInt, 8, companyMember.ID);
            parameter.addParameter("@MemberID", SqlDbType.BigInt, 8, companyMember.MemberID);
            parameter.addParameter("@MemberNo", SqlDbType.NVarChar, 50, companyMember.MemberNo);
            parameter.addParameter("@MemberDate", SqlDbType.DateTime, 8, companyMember.MemberDate);
            parameter.addParameter("@CompanyName", SqlDbType.NVarChar, 100, companyMember.CompanyName);
            parameter.addParameter("@MemberType", SqlDbType.TinyInt, 1, companyMember.MemberType);
            parameter.addParameter("@ContactAddress", SqlDbType.NVarChar, 200, companyMember.ContactAddress);
            parameter.addParameter("@PostCode", SqlDbType.NVarChar, 10, companyMember.PostCode);
            parameter.addParameter("@CompanyProvince", SqlDbType.NVarChar, 50, companyMember.CompanyProvince);
            parameter.addParameter("@CompanyCity", SqlDbType.NVarChar, 50, companyMember.CompanyCity);
            parameter.addParameter("@Committee", SqlDbType.NVarChar, 50, companyMember.Committee);
            parameter.addParameter("@Fax", SqlDbType.NVarChar, 50, companyMember.Fax);
            parameter.addParameter("@WebSite", SqlDbType.NVarChar, 200, companyMember.WebSite);
            parameter.addParameter("@CorporationCode", SqlDbType.NVarChar, 50, companyMember.CorporationCode);
            parameter.addParameter("@RegisterType", SqlDbType.NVarChar, 50, companyMember.RegisterType);
            parameter.addParameter("@ConstructionQuality", SqlDbType.NVarChar, 100, companyMember.ConstructionQuality);
            parameter.addParameter("@FoundDate", SqlDbType.DateTime, 8, companyMember.FoundDate);
            parameter.addParameter("@Corporation", SqlDbType.NVarChar, 50, companyMember.Corporation);
            parameter.addParameter("@Telephone", SqlDbType.NVarChar, 50, companyMember.Telephone);
            parameter.addParameter("@GeneralManager", SqlDbType.NVarChar, 20, companyMember.GeneralManager);
            parameter.addParameter("@ManagerMobile", SqlDbType.NVarChar, 50, companyMember.ManagerMobile);
            parameter.addParameter("@ManagerPhone", SqlDbType.NVarChar, 50, companyMember.ManagerPhone);
            parameter.addParameter("@ManagerMail", SqlDbType.NVarChar, 50, companyMember.ManagerMail);
            parameter.addParameter("@ContactName", SqlDbType.NVarChar, 20, companyMember.ContactName);
            parameter.addParameter("@ContactTelephone", SqlDbType.NVarChar, 50, companyMember.ContactTelephone);
            parameter.addParameter("@ContactMobile", SqlDbType.NVarChar, 50, companyMember.ContactMobile);
            parameter.addParameter("@ContactMail", SqlDbType.NVarChar, 50, companyMember.ContactMail);
            parameter.addParameter("@CompanyRange", SqlDbType.TinyInt, 1, companyMember.CompanyRange);
            parameter.addParameter("@Relation", SqlDbType.TinyInt, 1, companyMember.Relation);
            parameter.addParameter("@Honor", SqlDbType.NVarChar, 2000, companyMember.Honor);
            parameter.addParameter("@EmployeeNum", SqlDbType.Int, 4, companyMember.EmployeeNum);
            parameter.addParameter("@PropertyManagerNum", SqlDbType.Int, 4, companyMember.PropertyManagerNum);
            parameter.addParameter("@RunManagerNum", SqlDbType.Int, 4, companyMember.RunManagerNum);
            parameter.addParameter("@TopManagerNum", SqlDbType.Int, 4, companyMember.TopManagerNum);
            parameter.addParameter("@ManageDirectorNum", SqlDbType.Int, 4, companyMember.ManageDirectorNum);
            parameter.addParameter("@ManagerNum", SqlDbType.Int, 4, companyMember.ManagerNum);
            parameter.addParameter("@OperatorNum", SqlDbType.Int, 4, companyMember.OperatorNum);
            parameter.addParameter("@MaintainNum", SqlDbType.Int, 4, companyMember.MaintainNum);
            parameter.addParameter("@OrderManageNum", SqlDbType.Int, 4, companyMember.OrderManageNum);
            parameter.addParameter("@CleanerNum", SqlDbType.Int, 4, companyMember.CleanerNum);
            parameter.addParameter("@GreenerNum", SqlDbType.Int, 4, companyMember.GreenerNum);
            parameter.addParameter("@OtherWorkerNum", SqlDbType.Int, 4, companyMember.OtherWorkerNum);
            parameter.addParameter("@DoctorNum", SqlDbType.Int, 4, companyMember.DoctorNum);
            parameter.addParameter("@MasterNum", SqlDbType.Int, 4, companyMember.MasterNum);
            parameter.addParameter("@CollegerNum", SqlDbType.Int, 4, companyMember.CollegerNum);
            parameter.addParameter("@JuniorCollegeNum", SqlDbType.Int, 4, companyMember.JuniorCollegeNum);
            parameter.addParameter("@SecondaryNum", SqlDbType.Int, 4, companyMember.SecondaryNum);
            parameter.addParameter("@UnderHighSchoolNum", SqlDbType.Int, 4, companyMember.UnderHighSchoolNum);
            parameter.addParameter("@ManagerProjectNum", SqlDbType.Int, 4, companyMember.ManagerProjectNum);
            parameter.addParameter("@ManagerProjectArea", SqlDbType.Decimal, 9, companyMember.ManagerProjectArea);
            parameter.addParameter("@HouseProjectNum", SqlDbType.Int, 4, companyMember.HouseProjectNum);
            parameter.addParameter("@HouseProjectArea", SqlDbType.Decimal, 9, companyMember.HouseProjectArea);
            parameter.addParameter("@MutipleFloorArea", SqlDbType.Decimal, 9, companyMember.MutipleFloorArea);
            parameter.addParameter("@HighFloorArea", SqlDbType.Decimal, 9, companyMember.HighFloorArea);
            parameter.addParameter("@OneFloorArea", SqlDbType.Decimal, 9, companyMember.OneFloorArea);
            parameter.addParameter("@OfficeNum", SqlDbType.Int, 4, companyMember.OfficeNum);
            parameter.addParameter("@OfficeArea", SqlDbType.Decimal, 9, companyMember.OfficeArea);
            parameter.addParameter("@IndustryNum", SqlDbType.Int, 4, companyMember.IndustryNum);
            parameter.addParameter("@IndustryArea", SqlDbType.Decimal, 9, companyMember.IndustryArea);
            parameter.addParameter("@OtherProjectNum", SqlDbType.Int, 4, companyMember.OtherProjectNum);
            parameter.addParameter("@OtherProjectArea", SqlDbType.Decimal, 9, companyMember.OtherProjectArea);
            parameter.addParameter("@SchoolNum", SqlDbType.Int, 4, companyMember.SchoolNum);
            parameter.addParameter("@SchoolArea", SqlDbType.Decimal, 9, companyMember.SchoolArea);
            parameter.addParameter("@HospitalNum", SqlDbType.Int, 4, companyMember.HospitalNum);
            parameter.addParameter("@HospitalArea", SqlDbType.Decimal, 9, companyMember.HospitalArea);
            parameter.addParameter("@BusinessNum", SqlDbType.Int, 4, companyMember.BusinessNum);
            parameter.addParameter("@BusinessArea", SqlDbType.Decimal, 9, companyMember.BusinessArea);
            parameter.addParameter("@ArenaNum", SqlDbType.Int, 4, companyMember.ArenaNum);
            parameter.addParameter("@ArenaArea", SqlDbType.Decimal, 9, companyMember.ArenaArea);
            parameter.addParameter("@OtherNum", SqlDbType.Int, 4, companyMember.OtherNum);
            parameter.addParameter("@OtherArea", SqlDbType.Decimal, 9, companyMember.OtherArea);
            parameter.addParameter("@ConsultantNum", SqlDbType.Int, 4, companyMember.ConsultantNum);
            parameter.addParameter("@ConsultantArea", SqlDbType.Decimal, 9, companyMember.ConsultantArea);
            parameter.addParameter("@DemonstrationNum", SqlDbType.Int, 4, companyMember.DemonstrationNum);
            parameter.addParameter("@DemonstrationCountryNum", SqlDbType.Int, 4, companyMember.DemonstrationCountryNum);
            parameter.addParameter("@DemonstrationProvinceNum", SqlDbType.Int, 4, companyMember.DemonstrationProvinceNum);
            parameter.addParameter("@OutMaintainNum", SqlDbType.Int, 4, companyMember.OutMaintainNum);
            parameter.addParameter("@OutMaintainArea", SqlDbType.Decimal, 9, companyMember.OutMaintainArea);
            parameter.addParameter("@OutMaintainerNum", SqlDbType.Int, 4, companyMember.OutMaintainerNum);
            parameter.addParameter("@OutOrderManageNum", SqlDbType.Int, 4, companyMember.OutOrderManageNum);
            parameter.addParameter("@OutOrderManageArea", SqlDbType.Decimal, 9, companyMember.OutOrderManageArea);
            parameter.addParameter("@OutOrderManagerNum", SqlDbType.Int, 4, companyMember.OutOrderManagerNum);
            parameter.addParameter("@OutCleanNum", SqlDbType.Int, 4, companyMember.OutCleanNum);
            parameter.addParameter("@OutCleanArea", SqlDbType.Decimal, 9, companyMember.OutCleanArea);
            parameter.addParameter("@OutCleanerNum", SqlDbType.Int, 4, companyMember.OutCleanerNum);
            parameter.addParameter("@OutGreenNum", SqlDbType.Int, 4, companyMember.OutGreenNum);
            parameter.addParameter("@OutGreenArea", SqlDbType.Decimal, 9, companyMember.OutGreenArea);
            parameter.addParameter("@OutGreenerNum", SqlDbType.Int, 4, companyMember.OutGreenerNum);
            parameter.addParameter("@RegisteredCapital", SqlDbType.Decimal, 9, companyMember.RegisteredCapital);
            parameter.addParameter("@TotalCapital", SqlDbType.Decimal, 9, companyMember.TotalCapital);
            parameter.addParameter("@YearCapital", SqlDbType.Decimal, 9, companyMember.YearCapital);
            parameter.addParameter("@ManageCapital", SqlDbType.Decimal, 9, companyMember.ManageCapital);
            parameter.addParameter("@RunCapital", SqlDbType.Decimal, 9, companyMember.RunCapital);
            parameter.addParameter("@MaintainCapital", SqlDbType.Decimal, 9, companyMember.MaintainCapital);
            parameter.addParameter("@OtherCapital", SqlDbType.Decimal, 9, companyMember.OtherCapital);
            parameter.addParameter("@RunCost", SqlDbType.Decimal, 9, companyMember.RunCost);
            parameter.addParameter("@TotalProfit", SqlDbType.Decimal, 9, companyMember.TotalProfit);
            parameter.addParameter("@YearProfit", SqlDbType.Decimal, 9, companyMember.YearProfit);
            parameter.addParameter("@YearTaxation", SqlDbType.Decimal, 9, companyMember.YearTaxation);
            parameter.addParameter("@SatisfiedFrequency", SqlDbType.TinyInt, 1, companyMember.SatisfiedFrequency);
            parameter.addParameter("@SatisfiedFrequencyOther", SqlDbType.NVarChar, 50, companyMember.SatisfiedFrequencyOther);
            parameter.addParameter("@SatisfiedContent", SqlDbType.NVarChar, 50, companyMember.SatisfiedContent);
            parameter.addParameter("@SatisfiedContentOther", SqlDbType.NVarChar, 50, companyMember.SatisfiedContentOther);
            parameter.addParameter("@SatisfiedSample", SqlDbType.Decimal, 5, companyMember.SatisfiedSample);
            parameter.addParameter("@EvaluatOrganization", SqlDbType.TinyInt, 1, companyMember.EvaluatOrganization);
            parameter.addParameter("@EvaluatOrganizationOther", SqlDbType.NVarChar, 50, companyMember.EvaluatOrganizationOther);
            parameter.addParameter("@CompanyInfoFile", SqlDbType.NVarChar, 50, companyMember.CompanyInfoFile);
            parameter.addParameter("@SatisfiedFile", SqlDbType.NVarChar, 50, companyMember.SatisfiedFile);
            parameter.addParameter("@BankFile", SqlDbType.NVarChar, 50, companyMember.BankFile);
            parameter.addParameter("@LogoFile", SqlDbType.NVarChar, 50, companyMember.LogoFile);
            parameter.addParameter("@CompanyInfo", SqlDbType.NVarChar, -1, companyMember.CompanyInfo);
            parameter.addParameter("@CreateUserID", SqlDbType.BigInt, 8, companyMember.CreateUserID);
            parameter.addParameter("@CreateDate", SqlDbType.DateTime, 8, companyMember.CreateDate);
            parameter.addParameter("@UpdateDate", SqlDbType.DateTime, 8, companyMember.UpdateDate);
            parameter.addParameter("@UpdateUserID", SqlDbType.BigInt, 8, companyMember.UpdateUserID);
            parameter.addParameter("@CheckerUserID", SqlDbType.BigInt, 8, companyMember.CheckerUserID);
            parameter.addParameter("@CheckerDate", SqlDbType.DateTime, 8, companyMember.CheckerDate);
            parameter.addParameter("@Status", SqlDbType.TinyInt, 1, companyMember.Status);
            parameter.addParameter("@QuitMemberReason", SqlDbType.NVarChar, 500, companyMember.QuitMemberReason);
            parameter.addParameter("@AuditRemark", SqlDbType.NVarChar, 500, companyMember.AuditRemark);

            parameter.addParameter("@RegisterID", SqlDbType.NVarChar, 64, companyMember.RegisterID);
            parameter.addParameter("@WorkDept", SqlDbType.NVarChar, 64, companyMember.WorkDept);
            // WorkCompany in Register_Member is set from MemberName as well, through @MemberName
            // in the SQL below.
            parameter.addParameter("@MemberName", SqlDbType.NVarChar, 500, companyMember.MemberName);
            parameter.addParameter("@WorkCompany", SqlDbType.NVarChar, 500, companyMember.MemberName);
            parameter.addParameter("@Remark", SqlDbType.NVarChar, 500, companyMember.Remark);

            // The stored value is PublicFuction.Encrypt applied to companyMember.Password.
            parameter.addParameter("@Password", SqlDbType.NVarChar, 100, PublicFuction.Encrypt(companyMember.Password));


            parameter.addParameter("@OtherContact", SqlDbType.NVarChar, 2000, companyMember.OtherContact);
            parameter.addParameter("@CompanyCategory", SqlDbType.NVarChar, 2000, companyMember.CompanyCategory);

            StringBuilder sqlstr = new StringBuilder();
            // @StatusID is filled by the member UPDATE below through "@StatusID=StatusID" in its
            // SET list, and it is then reused to find the status row.
            sqlstr.AppendLine("declare @StatusID bigint");
            // If no row has @ID, @StatusID stays NULL and the later statements that filter on it
            // match nothing. The Register_Member update still runs on @MemberID.
            sqlstr.AppendLine(@"Update Register_CompanyMember set CompanyCategory=@CompanyCategory, RegAddress=@RegAddress, AccountPhone=@AccountPhone, OtherContact=@OtherContact, ContactJob=@ContactJob, ManagerJob=@ManagerJob, Corporationjob=@Corporationjob, Remark=@Remark,@StatusID=StatusID,MemberID=@MemberID,CompanyName=@CompanyName,ContactAddress=@ContactAddress,PostCode=@PostCode,CompanyProvince=@CompanyProvince,CompanyCity=@CompanyCity,Committee=@Committee,Fax=@Fax,WebSite=@WebSite,CorporationCode=@CorporationCode,RegisterType=@RegisterType,ConstructionQuality=@ConstructionQuality,FoundDate=@FoundDate,Corporation=@Corporation,Telephone=@Telephone,GeneralManager=@GeneralManager,ManagerMobile=@ManagerMobile,ManagerPhone=@ManagerPhone,ManagerMail=@ManagerMail,ContactName=@ContactName,ContactTelephone=@ContactTelephone,ContactMobile=@ContactMobile,ContactMail=@ContactMail,CompanyRange=@CompanyRange,Relation=@Relation,Honor=@Honor,EmployeeNum=@EmployeeNum,PropertyManagerNum=@PropertyManagerNum,RunManagerNum=@RunManagerNum,TopManagerNum=@TopManagerNum,ManageDirectorNum=@ManageDirectorNum,ManagerNum=@ManagerNum,OperatorNum=@OperatorNum,MaintainNum=@MaintainNum,OrderManageNum=@OrderManageNum,CleanerNum=@CleanerNum,GreenerNum=@GreenerNum,OtherWorkerNum=@OtherWorkerNum,DoctorNum=@DoctorNum,MasterNum=@MasterNum,CollegerNum=@CollegerNum,JuniorCollegeNum=@JuniorCollegeNum,SecondaryNum=@SecondaryNum,UnderHighSchoolNum=@UnderHighSchoolNum,ManagerProjectNum=@ManagerProjectNum,ManagerProjectArea=@ManagerProjectArea,HouseProjectNum=@HouseProjectNum,HouseProjectArea=@HouseProjectArea,MutipleFloorArea=@MutipleFloorArea,HighFloorArea=@HighFloorArea,OneFloorArea=@OneFloorArea,OfficeNum=@OfficeNum,OfficeArea=@OfficeArea,IndustryNum=@IndustryNum,IndustryArea=@IndustryArea,OtherProjectNum=@OtherProjectNum,OtherProjectArea=@OtherProjectArea,SchoolNum=@SchoolNum,SchoolArea=@SchoolArea,HospitalNum=@HospitalNum,HospitalArea=@HospitalArea,BusinessNum=@BusinessNum,BusinessArea=@BusinessArea,ArenaNum=@ArenaNum,ArenaArea=@ArenaArea,OtherNum=@OtherNum,OtherArea=@OtherArea,ConsultantNum=@ConsultantNum,ConsultantArea=@ConsultantArea,DemonstrationNum=@DemonstrationNum,DemonstrationCountryNum=@DemonstrationCountryNum,DemonstrationProvinceNum=@DemonstrationProvinceNum,OutMaintainNum=@OutMaintainNum,OutMaintainArea=@OutMaintainArea,OutMaintainerNum=@OutMaintainerNum,OutOrderManageNum=@OutOrderManageNum,OutOrderManageArea=@OutOrderManageArea,OutOrderManagerNum=@OutOrderManagerNum,OutCleanNum=@OutCleanNum,OutCleanArea=@OutCleanArea,OutCleanerNum=@OutCleanerNum,OutGreenNum=@OutGreenNum,OutGreenArea=@OutGreenArea,OutGreenerNum=@OutGreenerNum,RegisteredCapital=@RegisteredCapital,TotalCapital=@TotalCapital,YearCapital=@YearCapital,ManageCapital=@ManageCapital,RunCapital=@RunCapital,MaintainCapital=@MaintainCapital,OtherCapital=@OtherCapital,RunCost=@RunCost,TotalProfit=@TotalProfit,YearProfit=@YearProfit,YearTaxation=@YearTaxation,SatisfiedFrequency=@SatisfiedFrequency,SatisfiedFrequencyOther=@SatisfiedFrequencyOther,SatisfiedContent=@SatisfiedContent,SatisfiedContentOther=@SatisfiedContentOther,SatisfiedSample=@SatisfiedSample,EvaluatOrganization=@EvaluatOrganization,EvaluatOrganizationOther=@EvaluatOrganizationOther,CompanyInfoFile=@CompanyInfoFile,SatisfiedFile=@SatisfiedFile,BankFile=@BankFile,LogoFile=@LogoFile,CompanyInfo=@CompanyInfo,CreateUserID=@CreateUserID,CreateDate=@CreateDate,UpdateDate=@UpdateDate,UpdateUserID=@UpdateUserID");
            sqlstr.AppendLine(@"where ID=@ID");
            sqlstr.AppendLine(@"Update Register_Member set MemberName=@MemberName,WorkCompany=@MemberName,RegisterID=@RegisterID,WorkDept=@WorkDept,Password=@Password  where ID=@MemberID");
            // A log row is inserted only when the status row's current MemberType differs from
            // @MemberType, so this must run before the status UPDATE that follows. StatusType
            // comes from the CASE (2→1, 5→2, 6→3, 4→4, 3→5, anything else NULL), and Status is
            // fixed at 7 with a fixed remark.
            sqlstr.AppendLine(@"insert into Register_CompanyMember_StatusLog(MemberID,StatusID,StatusType,Status,StatusName,CheckUserID,CheckDate,CheckRemark)
                                select @MemberID,@StatusID,case @MemberType when 2 then 1 when 5 then 2 when 6 then 3 when 4 then 4 when 3 then 5  end,7,'已入会',@UpdateUserID,GetDate(),'管理员更改会员级别'
                                from Register_CompanyMember_Status where ID=@StatusID and MemberType<>@MemberType");
            // MemberNo, MemberDate and MemberType are stored on the status row, not on the member
            // row.
            sqlstr.AppendLine(@"Update [Register_CompanyMember_Status] set MemberNo=@MemberNo,MemberDate=@MemberDate,MemberType=@MemberType where ID=@StatusID");
            // Execute runs the whole batch; no result set is read back.
            ReturnCode rc = DataSource.Execute(sqlstr.ToString(), parameter);
            return rc;
        }
        /// <summary>
        /// Deletes member rows, their project rows and their status rows for a comma-separated ID
        /// list spliced into IN (...), so ids must be a list of numbers such as "3,7". The status
        /// rows are deleted first because their IDs are found through Register_CompanyMember, which
        /// the last statement removes.
        /// </summary>
        public ReturnCode Delete(string ids)
        {
            ReturnCode rc = new ReturnCode();

            rc = DataSource.Execute("delete from Register_CompanyMember_Status where ID in(select StatusID from Register_CompanyMember where ID in(" + ids + "));Delete from Register_CompanyMemberProject where CompanyMemberId in(" + ids + ");Delete from Register_CompanyMember where id in(" + ids + "); ", null);

            return rc;
        }
        public ReturnCode Delete(long id)
        {
            // A single ID goes through the list form.
            return Delete(id.ToString());
        }
        /// <summary>
        /// Rows[0] throws IndexOutOfRangeException when no member has this ID, or when Get's inner
        /// joins drop the row.
        /// </summary>
        public CompanyMemberEntity GetEntity(long id)
        {
            DataTable dt = Get(id);
            return ConvertEntity(dt.Rows[0]);
        }
        /// <summary>
        /// ConvertEntity reads many columns without checking that they exist, so the procedure's
        /// page table must include them.
        /// </summary>
        public List<CompanyMemberEntity> GetListByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            DataTable dt = GetByQuery(pageSize, currentPage, condition, orderby, out totalCount);
            List<CompanyMemberEntity> li = new List<CompanyMemberEntity>();
            foreach (DataRow row in dt.Rows)
            {
                CompanyMemberEntity model = ConvertEntity(row);
                li.Add(model);
            }
            return li;
        }

        /// <summary>
        /// Builds an INSERT from arbitrary key/value pairs: keys become bracketed column names and
        /// values become quoted literals, with empty strings stored as NULL. Columns and values are
        /// appended in the same enumeration pass, so they stay aligned even though Hashtable order
        /// is arbitrary.
        /// </summary>
        public ReturnCode Insert(Hashtable ht, out long id)
        {
            IDictionaryEnumerator ide;
            ide = ht.GetEnumerator();

            StringBuilder s = new StringBuilder();
            StringBuilder s1 = new StringBuilder();
            StringBuilder s2 = new StringBuilder();

            while (ide.MoveNext())
            {
                // Spaces are removed and "]" is doubled so the key stays inside its brackets;
                // CStrToSqlStr runs first.
                s1.Append("[" + PublicFuction.CStrToSqlStr(ide.Key.ToString()).Replace(" ", "").Replace("]", "]]") + "],");
                if (!ide.Value.ToString().Equals(""))
                {
                    // Every non-empty value is quoted as text, and the server converts it to the
                    // column type.
                    s2.Append("'" + PublicFuction.CStrToSqlStr(ide.Value.ToString()) + "',");
                }
                else
                {
                    s2.Append("Null,");
                }
            }

            // With an empty Hashtable, s stays empty and dt.Rows[0] below throws.
            if (s1.Length > 0)
            {
                s.AppendLine("Insert into Register_CompanyMember ");
                s.AppendLine("(");
                s.AppendLine(s1.ToString().Substring(0, s1.ToString().Length - 1));
                s.AppendLine(")");
                s.AppendLine("values");
                s.AppendLine("(");
                s.AppendLine(s2.ToString().Substring(0, s2.ToString().Length - 1));
                s.AppendLine(")");
                s.AppendLine("select SCOPE_IDENTITY()");
            }

            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(s.ToString(), null, dt);
            // The identity select makes the new ID the first cell.
            id = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            return rc;
        }
        /// <summary>
        /// Builds an UPDATE from key/value pairs. Whitespace-only values become NULL, other values
        /// are quoted with apostrophes doubled, and id is formatted as a number into the WHERE.
        /// </summary>
        public ReturnCode Update(Hashtable ht, long id)
        {
            StringBuilder s = new StringBuilder();
            IDictionaryEnumerator ide;

            ide = ht.GetEnumerator();

            s.AppendLine("Update Register_CompanyMember Set");

            // num1 puts a comma before every pair except the first.
            int num1 = 1;

            while (ide.MoveNext())
            {
                if (num1 > 1)
                    s.Append(",");
                else
                    num1++;

                // Doubling "]" keeps a key inside its brackets.
                s.Append("[" + ide.Key.ToString().Replace("]", "]]") + "]=");

                if (!ide.Value.ToString().Trim().Equals(""))
                {
                    s.Append("'" + ide.Value.ToString().Replace("'", "''") + "'");
                }
                else
                {
                    s.Append("Null");
                }
            }

            // s already holds the statement head at this point, so the WHERE clause is always
            // appended.
            if (s.Length > 0)
            {
                s.AppendLine(" where ID=" + id);
            }
            ReturnCode rc = DataSource.Execute(s.ToString(), null);
            return rc;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Loads one member with its status row, account, department name and the names of the
        /// creating, updating and checking users; id is a long formatted straight into the WHERE.
        /// The left joins keep the row when a user or department is missing. The inner joins drop
        /// it when the status row or the Register_Member row is missing, which leaves an empty
        /// table.
        /// </summary>
        public DataTable Get(long id)
        {
            StringBuilder s = new StringBuilder();

            s.AppendLine("select a.*,b.*,c.MemberName,c.RegisterID,c.PassWord,a110.UserName as CreateUserName,a113.UserName as UpdateUserName,a114.UserName as CheckerUserName,c.WorkDept,d2.DepartmentName as WorkDeptName  ");
            s.AppendLine("          from Register_CompanyMember a ");
            s.AppendLine("          join [Register_CompanyMember_Status] b on a.StatusID=b.ID");
            s.AppendLine("          join Register_Member c on a.MemberID =c.ID");
            s.AppendLine("          left join System_Department d2 on d2.DepartmentID=c.WorkDept ");
            s.AppendLine("          left join System_Users a110 on a.CreateUserID=a110.UserID ");
            s.AppendLine("          left join System_Users a113 on a.UpdateUserID=a113.UserID ");
            s.AppendLine("          left join System_Users a114 on b.CheckerUserID=a114.UserID ");
            s.AppendLine("where a.Id=" + id);
          

            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(s.ToString(), null, dt);
            return dt;
        }
        //从其他联系人中分离出联系人2的数据
        public DataTable AddotherContact2dt(DataTable dt) {
            // Copies the first Item of row 0's OtherContact XML into five new Contact2 columns,
            // and fills only row 0. Parse errors or a missing attribute are caught, and the table
            // comes back with the new columns empty or partly set. Calling this twice on the same
            // table throws DuplicateNameException from Columns.Add, which is outside the try.
            if (dt.Columns.Contains("OtherContact") && dt.Rows.Count > 0) {
                dt.Columns.Add("Contact2Name");
                dt.Columns.Add("Contact2Telephone");
                dt.Columns.Add("Contact2Mobile");
                dt.Columns.Add("Contact2Mail");
                dt.Columns.Add("Contact2Job");
                try
                {
                    string otherStr = dt.Rows[0]["OtherContact"].ToString();
                    XElement otherStr2 = XElement.Parse(otherStr);
                    if (otherStr2.HasElements)
                    {
                        IEnumerable<XElement> books = otherStr2.Elements();
                        // HasElements was checked, so First() finds an element.
                        XElement de = books.First();
                       
                            dt.Rows[0]["Contact2Name"] = de.Attribute("ContactName").Value;
                            dt.Rows[0]["Contact2Telephone"] = de.Attribute("ContactTelephone").Value;
                            dt.Rows[0]["Contact2Mobile"] = de.Attribute("ContactMobile").Value;
                            dt.Rows[0]["Contact2Mail"] = de.Attribute("ContactMail").Value;
                            dt.Rows[0]["Contact2Job"] = de.Attribute("ContactJob").Value;
                      
                    }
                }
                catch (Exception)
                {
                    return dt;
                }
            }
            return dt;
        
        }
      
        /// <summary>
        /// Chooses a report definition and its data by type, builds the extra-contact HTML that
        /// fits that report, and returns the report HTML or a small alert script. Types 2, 22, 23,
        /// 31, 32 and 33 read the member by ID. Any other type reads developer info and treats id
        /// as the resource activity ID.
        /// </summary>
        public string GetPrint(long id, string type, out string otherContactstr)
        {
            ReportManagerLib.Report report = new ReportManagerLib.Report();
            DataTable dtMod;
            DataTable modData;
            switch (type)
            {
                case "2":
                    dtMod = report.findDefinitionByCondition(" where  MenuID='1055' and reportName='中物协会员-企业基本情况'  \n");
                    // Only type 2 gets the Contact2 columns added before rendering.
                    modData = AddotherContact2dt(GetCompanyMemberByID(id.ToString()));
                    break;
                case "22":
                    dtMod = report.findDefinitionByCondition(" where  MenuID='1055' and reportName='中物协会员-企业基本情况(地方协会)'  \n");
                    modData = GetCompanyMemberByID(id.ToString());
                    break;
                case "23":
                    dtMod = report.findDefinitionByCondition(" where  MenuID='1055' and reportName='中物协会员-企业基本情况(供应商)'  \n");
                    modData = GetCompanyMemberByID(id.ToString());
                    break;
                case "31":
                    dtMod = report.findDefinitionByCondition(" where  MenuID='1055' and reportName='武汉协会-物业企业'  \n");
                    modData = GetCompanyMemberByID(id.ToString());
                    break;
                case "32":
                    dtMod = report.findDefinitionByCondition(" where  MenuID='1055' and reportName='武汉协会-关联单位'  \n");
                    modData = GetCompanyMemberByID(id.ToString());
                    break;
                case "33":
                    dtMod = report.findDefinitionByCondition(" where  MenuID='1055' and reportName='武汉协会-个人会员'  \n");
                    modData = GetCompanyMemberByID(id.ToString());
                    break;
                default:
                    dtMod = report.findDefinitionByCondition(" where  MenuID='1075' and reportName='企业发展情况报告_数据采集表'  \n");
                    // The default branch uses a different menu ID and data source from every named
                    // type.
                    modData = GetCompanyDeveloperInfo(id.ToString());
                    break;
            }

            // Type 22 gets no extra rows. Type 23 uses the supplier-triple layout, 32 the
            // three-column layout and 33 the five-column layout. Types 2, 31 and the default use
            // SetOtherContact, which expects five-attribute contact items.
            if (type == "22")
            {
                otherContactstr = "";
            }
            else if (type == "23")
            {
                otherContactstr = SetOtherContact2(modData);
            }
            else if (type == "32")
            {
                otherContactstr = SetOtherContact3(modData);
            }
            else if (type == "33")
            {
                otherContactstr = SetOtherContact4(modData);
            }
            else
            {
                otherContactstr = SetOtherContact(modData);
            }
                
                
                
            // A definition found with an empty data table yields the first alert, and no
            // definition yields the second. otherContactstr is set before either return.
            if (dtMod.Rows.Count > 0)
            {
                if (modData != null && modData.Rows.Count <= 0)
                {
                    return "<script>alert('参数有误！');window.close();</script>";
                }
                else
                    return report.ReportView(dtMod.Rows[0]["ID"].ToString(), modData);

            }
            return "<script>alert('自定义报表未设置！');window.close();</script>";
        }

        /// <summary>
        /// Renders each OtherContact Item of row 0 as three HTML table rows (name and telephone,
        /// mobile and mail, job), HTML-encoding every value; the first cell's rowspan of 3 spans
        /// exactly those rows. ContactJob may be missing and prints as empty, but the other four
        /// attributes must exist or .Value throws. A null or empty OtherContact, or a table with no
        /// rows, gives an empty string.
        /// </summary>
        private string SetOtherContact(DataTable dt)
        {
            string otherStr = "";
            DataRow dr = null;
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                dr = dt.Rows[0];
            }
            if (dr != null)
            {
                StringBuilder newstr = new StringBuilder();
                string ds = PublicFuction.CNullToStr(dr["OtherContact"]);
                if (!string.IsNullOrEmpty(ds))
                {
                    // Malformed XML throws here, and GetPrint does not catch it.
                    XElement otherStr2 = XElement.Parse(ds);
                    IEnumerable<XElement> books = otherStr2.Elements();
                    if (books != null && books.Count() > 0)
                    {
                        foreach (var item in books)
                        {
                            newstr.AppendFormat(" <tr>\r\n                        <td id='td_1' rowspan='3'>联系人</td>\r\n                        <td id='td_2'>姓 名</td>\r\n                        <td id='td_3'>{0}</td>\r\n                        <td class='style5' colspan='2'>电 话</td>\r\n                        <td colspan='2'>{1}</td>\r\n                    </tr>\r\n                    <tr>\r\n                        <td>手 机</td>\r\n                        <td>{2}</td>\r\n                        <td colspan='2'>邮 箱</td>\r\n                        <td colspan='2'>{3}</td>\r\n                    </tr>\r\n                    <tr>\r\n                        <td>职位</td>\r\n                        <td colspan='5'>{4}</td>\r\n                    </tr>\r\n", HttpUtility.HtmlEncode(item.Attribute("ContactName").Value), HttpUtility.HtmlEncode(item.Attribute("ContactTelephone").Value), HttpUtility.HtmlEncode(item.Attribute("ContactMobile").Value), HttpUtility.HtmlEncode(item.Attribute("ContactMail").Value), item.Attribute("ContactJob")!=null ? HttpUtility.HtmlEncode(item.Attribute("ContactJob").Value):"");
                        }
                    }
                   
                    otherStr = newstr.ToString();
                }
            }
             return  otherStr;
        }

        //与供应商会员表格式不同
        private string SetOtherContact2(DataTable dt)
        {
            // Starts with a row built from the record's own ContactOtherJobTitle, ContactName and
            // ContactMobile, then adds one row per OtherContact Item using the three attributes
            // SuppSave writes. Empty or missing values print as &nbsp; so the cells keep their
            // width. The table must have a ContactOtherJobTitle column, because it is read without
            // a check.
            string otherStr = "";
            DataRow dr = null;
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                dr = dt.Rows[0];
                otherStr = "<tr><td style='width:250px;max-width:250px;'>" + (PublicFuction.CNullToStr(dr["ContactOtherJobTitle"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["ContactOtherJobTitle"])) : "&nbsp;") + "</td><td style='width:180px;max-width:180px;'>" + (PublicFuction.CNullToStr(dr["ContactName"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["ContactName"])) : "&nbsp;") + "</td><td  style='width:200px;max-width:200px;'>" + (PublicFuction.CNullToStr(dr["ContactMobile"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["ContactMobile"])) : "&nbsp;") + "</td></tr>";
            }
            if (dr != null)
            {
                StringBuilder newstr = new StringBuilder();
                string ds = PublicFuction.CNullToStr(dr["OtherContact"]);
                if (!string.IsNullOrEmpty(ds))
                {
                    XElement otherStr2 = XElement.Parse(ds);
                    IEnumerable<XElement> books = otherStr2.Elements();
                    if (books != null && books.Count() > 0)
                    {
                        foreach (var item in books)
                        {
                            newstr.AppendFormat(" <tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", item.Attribute("ContactPanyName") != null ? HttpUtility.HtmlEncode(item.Attribute("ContactPanyName").Value) : "&nbsp;", item.Attribute("ContactName") != null ? HttpUtility.HtmlEncode(item.Attribute("ContactName").Value) : "&nbsp;", item.Attribute("ContactMobile") != null ? HttpUtility.HtmlEncode(item.Attribute("ContactMobile").Value) : "&nbsp;");
                        }
                    }
                    // The Item rows are appended after the record's own row.
                    otherStr += newstr.ToString();
                }
            }
            return otherStr;
        }
        //与 物业公司 其他会员表格式不同
        private string SetOtherContact3(DataTable dt)
        {
            // Same two-part layout. The first row takes SatisfiedFrequencyOther, SatisfiedContent
            // and SatisfiedContentOther from the record, and the Item rows read ContactPanyName,
            // ContactName and ContactMobile.
            string otherStr = "";
            DataRow dr = null;
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                dr = dt.Rows[0];
                otherStr = "<tr><td style='width:250px;max-width:250px;'>" + (PublicFuction.CNullToStr(dr["SatisfiedFrequencyOther"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["SatisfiedFrequencyOther"])) : "&nbsp;") + "</td><td style='width:180px;max-width:180px;'>" + (PublicFuction.CNullToStr(dr["SatisfiedContent"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["SatisfiedContent"])) : "&nbsp;") + "</td><td  style='width:200px;max-width:200px;'>" + (PublicFuction.CNullToStr(dr["SatisfiedContentOther"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["SatisfiedContentOther"])) : "&nbsp;") + "</td></tr>";
            }
            if (dr != null)
            {
                StringBuilder newstr = new StringBuilder();
                string ds = PublicFuction.CNullToStr(dr["OtherContact"]);
                if (!string.IsNullOrEmpty(ds))
                {
                    XElement otherStr2 = XElement.Parse(ds);
                    IEnumerable<XElement> books = otherStr2.Elements();
                    if (books != null && books.Count() > 0)
                    {
                        foreach (var item in books)
                        {
                            newstr.AppendFormat(" <tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", item.Attribute("ContactPanyName") != null ? HttpUtility.HtmlEncode(item.Attribute("ContactPanyName").Value) : "&nbsp;", item.Attribute("ContactName") != null ? HttpUtility.HtmlEncode(item.Attribute("ContactName").Value) : "&nbsp;", item.Attribute("ContactMobile") != null ? HttpUtility.HtmlEncode(item.Attribute("ContactMobile").Value) : "&nbsp;");
                        }
                    }
                    otherStr += newstr.ToString();
                }
            }
            return otherStr;
        }
        //与 个人会员表格式不同
        private string SetOtherContact4(DataTable dt)
        {
            // Five-column version. The first row takes five record fields, and each Item row reads
            // the same five attribute names PersonSave writes into OtherContact; missing
            // attributes print as &nbsp;.
            string otherStr = "";
            DataRow dr = null;
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                dr = dt.Rows[0];
                otherStr = "<tr><td style='width:180px;max-width:180px;'>" + (PublicFuction.CNullToStr(dr["SatisfiedFrequencyOther"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["SatisfiedFrequencyOther"])) : "&nbsp;") + "</td><td style='width:180px;max-width:180px;'>" + (PublicFuction.CNullToStr(dr["SatisfiedContent"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["SatisfiedContent"])) : "&nbsp;") + "</td><td style='width:140px;max-width:140px;'>" + (PublicFuction.CNullToStr(dr["SatisfiedContentOther"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["SatisfiedContentOther"])) : "&nbsp;") + "</td><td style='width:90px;max-width:90px;'>" + (PublicFuction.CNullToStr(dr["EvaluatOrganizationOther"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["EvaluatOrganizationOther"])) : "&nbsp;") + "</td><td  style='width:90px;max-width:90px;'>" + (PublicFuction.CNullToStr(dr["InvestCountry"]) != "" ? HttpUtility.HtmlEncode(PublicFuction.CNullToStr(dr["InvestCountry"])) : "&nbsp;") + "</td></tr>";
            }
            if (dr != null)
            {
                StringBuilder newstr = new StringBuilder();
                string ds = PublicFuction.CNullToStr(dr["OtherContact"]);
                if (!string.IsNullOrEmpty(ds))
                {
                    XElement otherStr2 = XElement.Parse(ds);
                    IEnumerable<XElement> books = otherStr2.Elements();
                    if (books != null && books.Count() > 0)
                    {
                        foreach (var item in books)
                        {
                            newstr.AppendFormat(" <tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>", item.Attribute("SatisfiedFrequencyOther") != null ? HttpUtility.HtmlEncode(item.Attribute("SatisfiedFrequencyOther").Value) : "&nbsp;", item.Attribute("SatisfiedContent") != null ? HttpUtility.HtmlEncode(item.Attribute("SatisfiedContent").Value) : "&nbsp;", item.Attribute("SatisfiedContentOther") != null ? HttpUtility.HtmlEncode(item.Attribute("SatisfiedContentOther").Value) : "&nbsp;", item.Attribute("EvaluatOrganizationOther") != null ? HttpUtility.HtmlEncode(item.Attribute("EvaluatOrganizationOther").Value) : "&nbsp;", item.Attribute("InvestCountry") != null ? HttpUtility.HtmlEncode(item.Attribute("InvestCountry").Value) : "&nbsp;");
                        }
                    }
                    otherStr += newstr.ToString();
                }
            }
            return otherStr;
        }

        private CompanyMemberEntity ConvertEntity(DataRow dr)
        {
            // Maps one row onto a new entity. Columns checked with Columns.Contains are optional;
            // all others are read directly, so a row missing one of them throws ArgumentException.
            // A DBNull converts to an empty string and leaves the numeric or date property at its
            // default, and parsing uses the current culture.
            CompanyMemberEntity model = new CompanyMemberEntity();
            if (dr.Table.Columns.Contains("AccountPhone") && dr["AccountPhone"].ToString() != "")
            {
                model.AccountPhone = dr["AccountPhone"].ToString();
            }
            if (dr.Table.Columns.Contains("SubmitDate") && dr["SubmitDate"].ToString() != "")
            {
                model.SubmitDate = DateTime.Parse(dr["SubmitDate"].ToString());
            }
            if (dr.Table.Columns.Contains("IsSend") && dr["IsSend"].ToString() != "")
            {
                model.IsSend = byte.Parse(dr["IsSend"].ToString());
            }
            if (dr.Table.Columns.Contains("ExpressID") && dr["ExpressID"].ToString() != "")
            {
                model.ExpressID = long.Parse(dr["ExpressID"].ToString());
            }
            if (dr.Table.Columns.Contains("Corporationjob") && dr["Corporationjob"].ToString() != "")
            {
                model.Corporationjob = dr["Corporationjob"].ToString();
            }
            if (dr.Table.Columns.Contains("ManagerJob") && dr["ManagerJob"].ToString() != "")
            {
                model.ManagerJob = dr["ManagerJob"].ToString();
            }
            if (dr.Table.Columns.Contains("ContactJob") && dr["ContactJob"].ToString() != "")
            {
                model.ContactJob = dr["ContactJob"].ToString();
            }
            if (dr.Table.Columns.Contains("CompanyCategory") && dr["CompanyCategory"].ToString() != "")
            {
                model.CompanyCategory = dr["CompanyCategory"].ToString();
            }
            if (dr.Table.Columns.Contains("MemberName"))
            {
                model.MemberName = dr["MemberName"].ToString();
            }
            if (dr.Table.Columns.Contains("RegisterID"))
            {
                model.RegisterID = dr["RegisterID"].ToString();
            }
            // The check uses "Password" and the read uses "PassWord". DataTable column lookup
            // falls back to a case-insensitive match, so both find the same column.
            if (dr.Table.Columns.Contains("Password")) {
                model.Password =dr["PassWord"].ToString();
            }
            if (dr.Table.Columns.Contains("MemberTypeName"))
            {
                model.MemberTypeName = dr["MemberTypeName"].ToString();
            }
            // ID, StatusID and MemberID are required columns; the row must carry all three.
            if (dr["ID"].ToString() != "")
            {
                model.ID = long.Parse(dr["ID"].ToString());
            }
            if (dr["StatusID"].ToString() != "")
            {
                model.StatusID = long.Parse(dr["StatusID"].ToString());
            }
            if (dr["MemberID"].ToString() != "")
            {
                model.MemberID = long.Parse(dr["MemberID"].ToString());
            }
            // Text fields are copied as they are, so a DBNull becomes "" rather than null.
            model.MemberNo = dr["MemberNo"].ToString();
            if (dr["MemberDate"].ToString() != "")
            {
                model.MemberDate = DateTime.Parse(dr["MemberDate"].ToString());
            }
            model.CompanyName = dr["CompanyName"].ToString();
            if (dr["MemberType"].ToString() != "")
            {
                model.MemberType = byte.Parse(dr["MemberType"].ToString());
            }
            model.ContactAddress = dr["ContactAddress"].ToString();
            model.PostCode = dr["PostCode"].ToString();
            model.CompanyProvince = dr["CompanyProvince"].ToString();
            model.CompanyCity = dr["CompanyCity"].ToString();
            model.Fax = dr["Fax"].ToString();
            model.WebSite = dr["WebSite"].ToString();
            model.CorporationCode = dr["CorporationCode"].ToString();
            model.RegisterType = dr["RegisterType"].ToString();
            model.ConstructionQuality = dr["ConstructionQuality"].ToString();
            if (dr["FoundDate"].ToString() != "")
            {
                model.FoundDate = DateTime.Parse(dr["FoundDate"].ToString());
            }
            model.Corporation = dr["Corporation"].ToString();
            model.Telephone = dr["Telephone"].ToString();
            model.GeneralManager = dr["GeneralManager"].ToString();
            model.ManagerMobile = dr["ManagerMobile"].ToString();
            model.ManagerPhone = dr["ManagerPhone"].ToString();
            model.ManagerMail = dr["ManagerMail"].ToString();
            model.ContactName = dr["ContactName"].ToString();
            model.ContactTelephone = dr["ContactTelephone"].ToString();
            model.ContactMobile = dr["ContactMobile"].ToString();
            model.ContactMail = dr["ContactMail"].ToString();
            if (dr["CompanyRange"].ToString() != "")
            {
                model.CompanyRange = byte.Parse(dr["CompanyRange"].ToString());
            }
            if (dr["Relation"].ToString() != "")
            {
                model.Relation = byte.Parse(dr["Relation"].ToString());
            }
            model.Honor = dr["Honor"].ToString();
            if (dr["EmployeeNum"].ToString() != "")
            {
                model.EmployeeNum = int.Parse(dr["EmployeeNum"].ToString());
            }
            if (dr["PropertyManagerNum"].ToString() != "")
            {
                model.PropertyManagerNum = int.Parse(dr["PropertyManagerNum"].ToString());
            }
            if (dr["RunManagerNum"].ToString() != "")
            {
                model.RunManagerNum = int.Parse(dr["RunManagerNum"].ToString());
            }
            if (dr["TopManagerNum"].ToString() != "")
            {
                model.TopManagerNum = int.Parse(dr["TopManagerNum"].ToString());
            }
            if (dr["ManageDirectorNum"].ToString() != "")
            {
                model.ManageDirectorNum = int.Parse(dr["ManageDirectorNum"].ToString());
            }
            if (dr["ManagerNum"].ToString() != "")
            {
                model.ManagerNum = int.Parse(dr["ManagerNum"].ToString());
            }
            if (dr["OperatorNum"].ToString() != "")
            {
                model.OperatorNum = int.Parse(dr["OperatorNum"].ToString());
            }
            if (dr["MaintainNum"].ToString() != "")
            {
                model.MaintainNum = int.Parse(dr["MaintainNum"].ToString());
            }
            if (dr["OrderManageNum"].ToString() != "")
            {
                model.OrderManageNum = int.Parse(dr["OrderManageNum"].ToString());
            }
            if (dr["CleanerNum"].ToString() != "")
            {
                model.CleanerNum = int.Parse(dr["CleanerNum"].ToString());
            }
            if (dr["GreenerNum"].ToString() != "")
            {
                model.GreenerNum = int.Parse(dr["GreenerNum"].ToString());
            }
            if (dr["OtherWorkerNum"].ToString() != "")
            {
                model.OtherWorkerNum = int.Parse(dr["OtherWorkerNum"].ToString());
            }
            if (dr["DoctorNum"].ToString() != "")
            {
                model.DoctorNum = int.Parse(dr["DoctorNum"].ToString());
            }
            if (dr["MasterNum"].ToString() != "")
            {
                model.MasterNum = int.Parse(dr["MasterNum"].ToString());
            }
            if (dr["CollegerNum"].ToString() != "")
            {
                model.CollegerNum = int.Parse(dr["CollegerNum"].ToString());
            }
            if (dr["JuniorCollegeNum"].ToString() != "")
            {
                model.JuniorCollegeNum = int.Parse(dr["JuniorCollegeNum"].ToString());
            }
            if (dr["SecondaryNum"].ToString() != "")
            {
                model.SecondaryNum = int.Parse(dr["SecondaryNum"].ToString());
            }
            if (dr["UnderHighSchoolNum"].ToString() != "")
            {
                model.UnderHighSchoolNum = int.Parse(dr["UnderHighSchoolNum"].ToString());
            }
            if (dr["ManagerProjectNum"].ToString() != "")
            {
                model.ManagerProjectNum = int.Parse(dr["ManagerProjectNum"].ToString());
            }
            if (dr["ManagerProjectArea"].ToString() != "")
            {
                model.ManagerProjectArea = decimal.Parse(dr["ManagerProjectArea"].ToString());
            }
            if (dr["HouseProjectNum"].ToString() != "")
            {
                model.HouseProjectNum = int.Parse(dr["HouseProjectNum"].ToString());
            }
            if (dr["HouseProjectArea"].ToString() != "")
            {
                model.HouseProjectArea = decimal.Parse(dr["HouseProjectArea"].ToString());
            }
            if (dr["MutipleFloorArea"].ToString() != "")
            {
                model.MutipleFloorArea = decimal.Parse(dr["MutipleFloorArea"].ToString());
            }
            if (dr["HighFloorArea"].ToString() != "")
            {
                model.HighFloorArea = decimal.Parse(dr["HighFloorArea"].ToString());
            }
            if (dr["OneFloorArea"].ToString() != "")
            {
                model.OneFloorArea = decimal.Parse(dr["OneFloorArea"].ToString());
            }
            if (dr["OfficeNum"].ToString() != "")
            {
                model.OfficeNum = int.Parse(dr["OfficeNum"].ToString());
            }
            if (dr["OfficeArea"].ToString() != "")
            {
                model.OfficeArea = decimal.Parse(dr["OfficeArea"].ToString());
            }
            if (dr["IndustryNum"].ToString() != "")
            {
                model.IndustryNum = int.Parse(dr["IndustryNum"].ToString());
            }
            if (dr["IndustryArea"].ToString() != "")
            {
                model.IndustryArea = decimal.Parse(dr["IndustryArea"].ToString());
            }
            if (dr["OtherProjectNum"].ToString() != "")
            {
                model.OtherProjectNum = int.Parse(dr["OtherProjectNum"].ToString());
            }
            if (dr["OtherProjectArea"].ToString() != "")
            {
                model.OtherProjectArea = decimal.Parse(dr["OtherProjectArea"].ToString());
            }
            if (dr["SchoolNum"].ToString() != "")
            {
                model.SchoolNum = int.Parse(dr["SchoolNum"].ToString());
            }
            if (dr["SchoolArea"].ToString() != "")
            {
                model.SchoolArea = decimal.Parse(dr["SchoolArea"].ToString());
            }
            if (dr["HospitalNum"].ToString() != "")
            {
                model.HospitalNum = int.Parse(dr["HospitalNum"].ToString());
            }
            if (dr["HospitalArea"].ToString() != "")
            {
                model.HospitalArea = decimal.Parse(dr["HospitalArea"].ToString());
            }
            if (dr["BusinessNum"].ToString() != "")
            {
                model.BusinessNum = int.Parse(dr["BusinessNum"].ToString());
            }
            if (dr["BusinessArea"].ToString() != "")
            {
                model.BusinessArea = decimal.Parse(dr["BusinessArea"].ToString());
            }
            if (dr["ArenaNum"].ToString() != "")
            {
                model.ArenaNum = int.Parse(dr["ArenaNum"].ToString());
            }
            if (dr["ArenaArea"].ToString() != "")
            {
                model.ArenaArea = decimal.Parse(dr["ArenaArea"].ToString());
            }
            if (dr["OtherNum"].ToString() != "")
            {
                model.OtherNum = int.Parse(dr["OtherNum"].ToString());
            }
            if (dr["OtherArea"].ToString() != "")
            {
                model.OtherArea = decimal.Parse(dr["OtherArea"].ToString());
            }
            if (dr["ConsultantNum"].ToString() != "")
            {
                model.ConsultantNum = int.Parse(dr["ConsultantNum"].ToString());
            }
            if (dr["ConsultantArea"].ToString() != "")
            {
                model.ConsultantArea = decimal.Parse(dr["ConsultantArea"].ToString());
            }
            if (dr["DemonstrationNum"].ToString() != "")
            {
                model.DemonstrationNum = int.Parse(dr["DemonstrationNum"].ToString());
            }
            if (dr["DemonstrationCountryNum"].ToString() != "")
            {
                model.DemonstrationCountryNum = int.Parse(dr["DemonstrationCountryNum"].ToString());
            }
            if (dr["DemonstrationProvinceNum"].ToString() != "")
            {
                model.DemonstrationProvinceNum = int.Parse(dr["DemonstrationProvinceNum"].ToString());
            }
            if (dr["OutMaintainNum"].ToString() != "")
            {
                model.OutMaintainNum = int.Parse(dr["OutMaintainNum"].ToString());
            }
            if (dr["OutMaintainArea"].ToString() != "")
            {
                model.OutMaintainArea = decimal.Parse(dr["OutMaintainArea"].ToString());
            }
            if (dr["OutMaintainerNum"].ToString() != "")
            {
                model.OutMaintainerNum = int.Parse(dr["OutMaintainerNum"].ToString());
            }
            if (dr["OutOrderManageNum"].ToString() != "")
            {
                model.OutOrderManageNum = int.Parse(dr["OutOrderManageNum"].ToString());
            }
            if (dr["OutOrderManageArea"].ToString() != "")
            {
                model.OutOrderManageArea = decimal.Parse(dr["OutOrderManageArea"].ToString());
            }
            if (dr["OutOrderManagerNum"].ToString() != "")
            {
                model.OutOrderManagerNum = int.Parse(dr["OutOrderManagerNum"].ToString());
            }
            if (dr["OutCleanNum"].ToString() != "")
            {
                model.OutCleanNum = int.Parse(dr["OutCleanNum"].ToString());
            }
            if (dr["OutCleanArea"].ToString() != "")
            {
                model.OutCleanArea = decimal.Parse(dr["OutCleanArea"].ToString());
            }
            if (dr["OutCleanerNum"].ToString() != "")
            {
                model.OutCleanerNum = int.Parse(dr["OutCleanerNum"].ToString());
            }
            if (dr["OutGreenNum"].ToString() != "")
            {
                model.OutGreenNum = int.Parse(dr["OutGreenNum"].ToString());
            }
            if (dr["OutGreenArea"].ToString() != "")
            {
                model.OutGreenArea = decimal.Parse(dr["OutGreenArea"].ToString());
            }
            if (dr["OutGreenerNum"].ToString() != "")
            {
                model.OutGreenerNum = int.Parse(dr["OutGreenerNum"].ToString());
            }
            if (dr["RegisteredCapital"].ToString() != "")
            {
                model.RegisteredCapital = decimal.Parse(dr["RegisteredCapital"].ToString());
            }
            if (dr["TotalCapital"].ToString() != "")
            {
                model.TotalCapital = decimal.Parse(dr["TotalCapital"].ToString());
            }
            if (dr["YearCapital"].ToString() != "")
            {
                model.YearCapital = decimal.Parse(dr["YearCapital"].ToString());
            }
            if (dr["ManageCapital"].ToString() != "")
            {
                model.ManageCapital = decimal.Parse(dr["ManageCapital"].ToString());
            }
            if (dr["RunCapital"].ToString() != "")
            {
                model.RunCapital = decimal.Parse(dr["RunCapital"].ToString());
            }
            if (dr["MaintainCapital"].ToString() != "")
            {
                model.MaintainCapital = decimal.Parse(dr["MaintainCapital"].ToString());
            }
            if (dr["OtherCapital"].ToString() != "")
            {
                model.OtherCapital = decimal.Parse(dr["OtherCapital"].ToString());
            }
            if (dr["RunCost"].ToString() != "")
            {
                model.RunCost = decimal.Parse(dr["RunCost"].ToString());
            }
            if (dr["TotalProfit"].ToString() != "")
            {
                model.TotalProfit = decimal.Parse(dr["TotalProfit"].ToString());
            }
            if (dr["YearProfit"].ToString() != "")
            {
                model.YearProfit = decimal.Parse(dr["YearProfit"].ToString());
            }
            if (dr["YearTaxation"].ToString() != "")
            {
                model.YearTaxation = decimal.Parse(dr["YearTaxation"].ToString());
            }
            if (dr["SatisfiedFrequency"].ToString() != "")
            {
                model.SatisfiedFrequency = byte.Parse(dr["SatisfiedFrequency"].ToString());
            }
            model.SatisfiedFrequencyOther = dr["SatisfiedFrequencyOther"].ToString();
            model.SatisfiedContent = dr["SatisfiedContent"].ToString();
            model.SatisfiedContentOther = dr["SatisfiedContentOther"].ToString();
            if (dr["SatisfiedSample"].ToString() != "")
            {
                model.SatisfiedSample = decimal.Parse(dr["SatisfiedSample"].ToString());
            }
            if (dr["EvaluatOrganization"].ToString() != "")
            {
                model.EvaluatOrganization = byte.Parse(dr["EvaluatOrganization"].ToString());
            }
            model.EvaluatOrganizationOther = dr["EvaluatOrganizationOther"].ToString();
            model.CompanyInfoFile = dr["CompanyInfoFile"].ToString();
            model.SatisfiedFile = dr["SatisfiedFile"].ToString();
            model.BankFile = dr["BankFile"].ToString();
            model.LogoFile = dr["LogoFile"].ToString();
            model.CompanyInfo = dr["CompanyInfo"].ToString();
            if (dr["CreateUserID"].ToString() != "")
            {
                model.CreateUserID = long.Parse(dr["CreateUserID"].ToString());
            }
            model.CreateUserName = dr["CreateUserName"].ToString();
            if (dr["CreateDate"].ToString() != "")
            {
                model.CreateDate = DateTime.Parse(dr["CreateDate"].ToString());
            }
            if (dr["UpdateDate"].ToString() != "")
            {
                model.UpdateDate = DateTime.Parse(dr["UpdateDate"].ToString());
            }
            if (dr["UpdateUserID"].ToString() != "")
            {
                model.UpdateUserID = long.Parse(dr["UpdateUserID"].ToString());
            }
            model.UpdateUserName = dr["UpdateUserName"].ToString();
            if (dr["CheckerUserID"].ToString() != "")
            {
                model.CheckerUserID = long.Parse(dr["CheckerUserID"].ToString());
            }
            model.CheckerUserName = dr["CheckerUserName"].ToString();
            if (dr["CheckerDate"].ToString() != "")
            {
                model.CheckerDate = DateTime.Parse(dr["CheckerDate"].ToString());
            }
            if (dr["Status"].ToString() != "")
            {
                model.Status = byte.Parse(dr["Status"].ToString());
            }
            model.QuitMemberReason = dr["QuitMemberReason"].ToString();
            model.AuditRemark = dr["AuditRemark"].ToString();

            model.Remark = dr["Remark"].ToString();
            model.RegAddress = dr["RegAddress"].ToString();
            if (dr.Table.Columns.Contains("Committee") && dr["Committee"].ToString() != "")
            {
                model.Committee = dr["Committee"].ToString();
            }
            if (dr.Table.Columns.Contains("WorkDept"))
            {
                model.WorkDept = dr["WorkDept"].ToString();
            }
            if (dr.Table.Columns.Contains("WorkDeptName"))
            {
                model.WorkDeptName = dr["WorkDeptName"].ToString();
            }

            if (dr.Table.Columns.Contains("CorporationMobile"))
            {
                model.CorporationMobile = dr["CorporationMobile"].ToString();
            }
            // OtherContact keeps the raw XML text; the print helpers parse it.
            if (dr.Table.Columns.Contains("OtherContact"))
            {
                model.OtherContact = dr["OtherContact"].ToString();
            }
            return model;
        }
        /// <summary>
        /// Paged member search through a stored procedure that returns the page as table 0 and the
        /// total as table 1.
        /// </summary>
        private DataTable GetByQuery(int pageSize, int currentPage, string condition, string orderby, out int totalCount)
        {
            ParameterList parameterList = new ParameterList();
            parameterList.addParameter("@PageIndex", SqlDbType.Int, 4, currentPage);
            parameterList.addParameter("@PageSize", SqlDbType.Int, 4, pageSize);
            parameterList.addParameter("@Condition", SqlDbType.NVarChar, 1000, condition);
            parameterList.addParameter("@OrderBy", SqlDbType.NVarChar, 250, orderby);
            DataSet dSet = new DataSet();
            ReturnCode rCode = DataSource.RunProc("Register_CompanyMember_GetByQuery", parameterList, dSet);
            totalCount = PublicFuction.CNullToInt(dSet.Tables[1].Rows[0][0]);
            return dSet.Tables[0];
        }
        /// <summary>
        /// Same search with the total count discarded.
        /// </summary>
        private DataTable GetByQuery(int pageSize, int currentPage, string condition, string orderby)
        {
            int totalCount = 0;
            return GetByQuery(pageSize, currentPage, condition, orderby, out totalCount);
        }
        /// <summary>
        /// Returns only the matching count, from the first cell of the procedure's first table.
        /// </summary>
        private int GetByQueryCount(string condition)
        {
            ParameterList parameterList = new ParameterList();
            parameterList.addParameter("@Condition", SqlDbType.NVarChar, 1000, condition);
            DataSet dSet = new DataSet();
            ReturnCode rCode = DataSource.RunProc("Register_CompanyMember_GetByQueryCount", parameterList, dSet);
            return PublicFuction.CNullToInt(dSet.Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// 会员自助查询
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public DataTable GetCompanyMemberSecond(string condition) { 
            // Starts from Register_CompanyMember and the inner-joined status row and left-joins
            // the record table, so members without a record still appear with the A.* columns
            // null; CurStatusID and CompanyMemberID come from C for that reason. The CASE
            // expressions turn codes into display labels. condition is appended after "where 1=1"
            // and must start with "and".
            StringBuilder s = new StringBuilder();             
            s.Append(@"select A.*,B.[status],B.MemberType,C.StatusID CurStatusID,C.ID CompanyMemberID
                            ,case A.ConstructionQuality when 1 then '一级' when 2 then '二级'  when 3 then '三级'  else '其他' end ConstructionQualityName
                            ,case A.CompanyRange when 1 then '是' else '否' end  CompanyRangeName
                            ,case A.Relation when 1 then '隶属' when 2 then '合作' else '无关系' end RelationName
                            ,case B.MemberType when 2 then '会员单位' when 3 then '副会长单位' when 4 then '副秘书长单位' when 5 then '理事单位' when 6 then '常务理事单位' else '非会员单位' end MemberTypeName
                            from Register_CompanyMember C 
                            inner join Register_CompanyMember_Status B on C.StatusID=B.ID 
                            left join Register_CompanyMemberRecord A on A.StatusID=C.StatusID
                            where 1=1 " + condition);

            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(s.ToString(), null, dt);
            return dt;
        }

        /// <summary>
        /// 会员自助查询
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public int GetSumMemberSecond(string condition)
        {
            // Counts rows of the record table alone, so the condition may refer only to that
            // table's columns.
            StringBuilder s = new StringBuilder();
            s.Append(@"select count(1) from Register_CompanyMemberRecord  where 1=1 " + condition);

            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(s.ToString(), null, dt);
            // The single count cell is read without a row check.
            return PublicFuction.CNullToInt(dt.Rows[0][0]);
        }

        #endregion
        /// <summary>
        /// Upserts the Register_CompanyMemberRecord row for StatusID. Every identifier-shaped key
        /// in data becomes a column typed by its name; an existing row is updated, and a missing
        /// one is inserted with CreateUserID. FillType is then recomputed through UpFillType1.
        /// </summary>
        public ReturnCode MemberSaveSecond(NameValueCollection data, long StatusID, string ctype, long createUserID)
        {
            System.Text.StringBuilder sqlstr = new System.Text.StringBuilder();

            System.Text.StringBuilder columnstr = new System.Text.StringBuilder();
            System.Text.StringBuilder valuestr = new System.Text.StringBuilder();
            System.Text.StringBuilder updatestr = new System.Text.StringBuilder();
            ParameterList parameterList = new ParameterList();
            foreach (string key in data.AllKeys)
            {
                if (!IsColumnName(key))
                    continue;
                columnstr.Append(key + ",");
                valuestr.Append("@" + key + ",");
                updatestr.Append(key + "=@" + key + ",");
                // Keys ending in "Num" go through CStrToInt; keys containing Area, Capital, Profit
                // or Taxation go through CStrToDecimal. For example, EmployeeNum "12.5" is stored
                // as "0" and OfficeArea "300.5" as "300.5". A key shorter than three characters
                // makes Substring throw ArgumentOutOfRangeException.
                if (key.Substring(key.Length - 3, 3) == "Num")
                {
                    parameterList.addParameter("@" + key, CStrToInt(data[key]));
                }
                else if (key.Contains("Area") || key.Contains("Capital") || key.Contains("Profit") || key.Contains("Taxation"))
                {
                    parameterList.addParameter("@" + key, CStrToDecimal(data[key]));
                }
                else
                {
                    if (key == "MemberType")
                    {
                        string value = data["MemberType"];
                        parameterList.addParameter("@MemberType", string.IsNullOrEmpty(value) ? "0" : value);
                    }
                    else if (key == "CompanyName" || key == "ContactAddress" || key == "WebSite" || key == "BusinessScope" || key == "ContactOtherJobTitle")
                    {
                        // These text fields are trimmed and sent as NVarChar(500).
                        parameterList.addParameter("@" + key, SqlDbType.NVarChar, 500, data[key].Trim());
                    }
                    else parameterList.addParameter("@" + key, data[key].Trim());
                }
            }

            // CreateUserID goes only into the insert lists, so an update keeps the original
            // creator.
            columnstr.Append("CreateUserID,");
            valuestr.Append("@CreateUserID ,");
            parameterList.addParameter("@CreateUserID", createUserID.ToString());

            // StatusID is a long formatted into the text. IF EXISTS picks the UPDATE or the INSERT
            // inside one batch.
            sqlstr.AppendFormat("if exists(select 1 from Register_CompanyMemberRecord where StatusID={0} )", StatusID);
            sqlstr.AppendFormat(" begin ");
            sqlstr.AppendFormat("update Register_CompanyMemberRecord set {0}  where StatusID={1}", updatestr.ToString().TrimEnd(','), StatusID);
            sqlstr.AppendFormat(" end ");
            sqlstr.AppendFormat(" else ");
            sqlstr.AppendFormat(" begin ");
            sqlstr.AppendFormat(" insert into Register_CompanyMemberRecord({0},StatusID) values({1},{2});", columnstr.ToString().TrimEnd(','), valuestr.ToString().TrimEnd(','), StatusID);
            sqlstr.AppendFormat(" end ");
            DataSet dSet = new DataSet();
            ReturnCode rcode = DataSource.Query(sqlstr.ToString(), parameterList, dSet);
            // Runs after the upsert, whatever rcode holds.
            UpFillType1(StatusID);
             
            return rcode;

        }

        /// <summary>
        /// Recomputes FillType on the status row with ID StatusID, based on whether its member has
        /// a Register_CompanyMemberRecord row and Register_CompanyMemberWuhProject rows.
        /// </summary>
        public void UpFillType1(long StatusID)
        {
            // The CASE gives 3 when the joined project and record both have positive IDs. Rows
            // where a left join finds nothing carry NULL IDs, which make both comparisons unknown,
            // so they fall to 1. DISTINCT collapses the duplicates produced when a member has
            // several project rows.
            string sqlstr = string.Format(@"declare @tmp table (MemberID int,StatusID int,FillType int)
                                                    insert into @tmp(MemberID,StatusID,FillType)
                                                    select distinct a.ID,a.StatusID,case when d.ID>0 and c.ID>0 then 3 when d.ID<1 then 2 else 1 end
                                                    from Register_CompanyMember a
                                                    left join Register_CompanyMember_Status b on b.ID=a.StatusID
                                                    left join Register_CompanyMemberRecord c on c.StatusID=a.StatusID
                                                    left join Register_CompanyMemberWuhProject d on d.CompanyMemberId=a.ID
                                                    where a.StatusID in ({0})

                                                    update Register_CompanyMember_Status set FillType=b.FillType
                                                    from Register_CompanyMember_Status a
                                                    join @tmp b on b.StatusID=a.ID
                                                    where a.ID in ({0})", StatusID);
            DataSource.Execute(sqlstr.ToString(), null); 
      }

        /// <summary>
        /// Same computation as UpFillType1, selected by member row ID instead of status ID.
        /// </summary>
        public void UpFillType2(long CompanyMemberID)
        {
            string sqlstr = string.Format(@"declare @tmp table (MemberID int,StatusID int,FillType int)
                                                    insert into @tmp(MemberID,StatusID,FillType)
                                                    select distinct a.ID,a.StatusID,case when d.ID>0 and c.ID>0 then 3 when d.ID<1 then 2 else 1 end
                                                    from Register_CompanyMember a
                                                    left join Register_CompanyMember_Status b on b.ID=a.StatusID
                                                    left join Register_CompanyMemberRecord c on c.StatusID=a.StatusID
                                                    left join Register_CompanyMemberWuhProject d on d.CompanyMemberId=a.ID
                                                    where a.ID in ({0})

                                                    update Register_CompanyMember_Status set FillType=b.FillType
                                                    from Register_CompanyMember_Status a
                                                    join @tmp b on b.StatusID=a.ID
                                                    where b.MemberID in ({0})", CompanyMemberID);
            DataSource.Execute(sqlstr.ToString(), null);
        }

        public DataTable GetCompanyDeveloperInfo(string ResourceActivityID)
        {
            // NewFoundDate is FoundDate converted with style 120 and cut to varchar(10), which
            // gives "yyyy-mm-dd".
            string sql = "select a.*,b.MemberID,b.[status],CONVERT(varchar(10),a.FoundDate,120) NewFoundDate from Register_CompanyDeveloperInfo a join Register_WebResourceActivity b on a.WebResourceActivityID=b.ID where WebResourceActivityID=@ResourceActivityID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ResourceActivityID", ResourceActivityID);
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql, parameter, dt);
            return dt;
        }

        /// <summary>
        /// Pages change-log rows newest first. currentPage is zero-based, so page 0 with size 20
        /// covers rowIndex 1 to 20 and page 2 covers 41 to 60. The second statement counts all
        /// matching rows for totalCount, which stays 0 if that table is missing. CurUserName falls
        /// back to the System_Users name when the log's own CreateUserName is null or empty.
        /// </summary>
        public DataTable GridLogs(int pageSize, int currentPage, string condition, out int totalCount)
        {
            totalCount = 0;
            // condition is spliced into both the page query and the count query, and in both it
            // may use alias a.
            string sql = string.Format(@"select * from 
                                                        (select row_number()over (order by A.CreateDate desc) rowIndex, a.*
                                                         ,case when ISNULL(a.CreateUserName,'')='' then b.UserName else a.CreateUserName end CurUserName
                                                         from Register_CompanyMember_Logs a
                                                         left join System_Users b on b.UserID=a.CreateUserID
                                                         where 1=1  {0}
                                                        ) Logs
                                                        where Logs.rowIndex between {1} and  {2}  ;
                                                        select COUNT(*) from Register_CompanyMember_Logs a 
                                                         where 1=1  {0}  ; ", condition, currentPage * pageSize + 1, (currentPage + 1) * pageSize);
            DataSet dSet = new DataSet();
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql, dSet);
            if (dSet != null && dSet.Tables != null)
            {
                if (dSet.Tables.Count > 0)
                    dt = dSet.Tables[0];
                if (dSet.Tables.Count > 1)
                    totalCount = PublicFuction.CNullToInt(dSet.Tables[1].Rows[0][0]);
            }
            return dt;
        }

        /// <summary>
        /// Stores one change-log row with every value sent as a parameter. SaveLogs, SaveSuppLogs
        /// and SaveSocLogs call it with an empty Remark.
        /// </summary>
        public ReturnCode CompanyLogsSave(string MemberID, string CompanyLogs, string CreateUserID, string CreateUserName, string Remark)
        {
            string sql = @"insert into Register_CompanyMember_Logs(MemberID,CompanyLogs,CreateUserID,CreateUserName,Remark)
                                                      values(@MemberID,@CompanyLogs,@CreateUserID,@CreateUserName,@Remark)";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@MemberID", MemberID);
            parameter.addParameter("@CompanyLogs", CompanyLogs);
            parameter.addParameter("@CreateUserID", CreateUserID);
            parameter.addParameter("@CreateUserName", CreateUserName);
            parameter.addParameter("@Remark", Remark);

            ReturnCode rc = DataSource.Execute(sql, parameter);
            return rc;
        }
    }
}
