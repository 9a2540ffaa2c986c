/*
 * Reads and writes Register_Review rows through DataSource, joining System_Users to show the
 * creator's name. The query methods append a caller-supplied SQL fragment after "where 1=1", so
 * Condition must be empty or begin with "and". GetReview sends the page query and a count query as
 * one batch, so the DataSet is expected to hold the page first and the count second. DelReview
 * removes a review only when no Register_ReviewRegister row refers to it.
 */
using System;
using System.Linq;
using System.Data;
using COSystemLib;
using COSystemLib.Base;

namespace RegisterManagerLib.Review
{
    public class Review
    {
        public DataSet GetReview( int BeginIndex, int EndIndex, string Condition, string OrderBy)
        {
            string _Sql = "";
            string _Count;
            // Uses the same Condition without paging, so it gives the total number of matches for
            // the pager.
            _Count = "select count(1) from Register_Review where 1=1 " + Condition;
            string _GetSql;
           
             // indexNum starts at 1 and BETWEEN is inclusive, so BeginIndex 11 and EndIndex 20
             // return rows 11 to 20. OrderBy sorts first when given, and Review.ID breaks ties so
             // page boundaries stay stable. The CASE has no ELSE, so a ResultPublic other than 0
             // or 1 gives a NULL isResultPublic.
             _GetSql=@"select * from (select Review.*,users.UserName CreatorName,case Review.ResultPublic when 0then'不显示'when 1 then '显示'end isResultPublic,
                               ROW_NUMBER() OVER( ORDER BY "+(string.IsNullOrEmpty (OrderBy)?"":OrderBy+",")+@"Review.ID) indexNum
                               from Register_Review Review
                               left join System_Users users on Review.Creator=users.ID
                               where 1=1 " + Condition + @") t
                               where indexNum between " + BeginIndex + " and " + EndIndex;
  
            _Sql = _GetSql + " " + _Count;

            DataSet dsReview = new DataSet();
            DataSource.Query(_Sql, dsReview);

            return dsReview;

        }

        ///<summary>
        /// 获取单个
        /// </summary>
        public DataTable GetSingleReview(string Condition)
        {

            // Every matching row is returned, not only the first.
            string _SingleSql = @"select Review.*,users.UserName,
                            case Review.ResultPublic when 0then'不显示'when 1 then '显示'end isResultPublic 
                             from Register_Review Review
                            left join System_Users users on Review.Creator=users.ID
                            where 1=1   ";
            _SingleSql += Condition;
            DataSet ds = new DataSet();
            DataSource.Query(_SingleSql, ds);
            return ds.Tables[0];

        }

        /// <summary>
        /// 添加
        /// </summary>
        public long AddReview(string ReviewName, long creatorid,string RegisterBeginDate,string RegisterEndDate,int ResultPublic, string Mark,long FileID)
        {
            // Text fields are embedded through SqlText, the dates go in as parameters and
            // CreateDate comes from the server clock. select @@identity returns the new key in the
            // same batch.
            string _AddSql = @"INSERT INTO [dbo].[Register_Review]
           ([ReviewName]
           ,[CreateDate]
           ,[Creator]
           ,[RegisterBeginDate]
           ,[RegisterEndDate]
           ,[ResultPublic]
           ,[Mark]
           ,[FileID] )
     VALUES
           ('" + SqlText(ReviewName) + @"'
           ,getdate()
           ,"+creatorid+ @"
           ,@RegisterBeginDate
           ,@RegisterEndDate
           ," + ResultPublic + @"
           ,'"+SqlText(Mark)+ @"'  
           ,'"+FileID+@"')    
            select @@identity";
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@RegisterBeginDate", RegisterBeginDate);
            parameters.addParameter("@RegisterEndDate", RegisterEndDate);
            DataSet ds = new DataSet();
            DataSource.Query(_AddSql, parameters, ds);
            // Assumes the batch returned the identity row; an empty or NULL result makes
            // Int64.Parse throw.
            long num = Int64.Parse(ds.Tables[0].Rows[0][0].ToString());
            return num;

        }

        /// <summary>
        /// 修改
        /// </summary>
        public ReturnCode UptReview(long id,string ReviewName, long creatorid, string RegisterBeginDate, string RegisterEndDate, int ResultPublic, string Mark, long FileID)
        {
            // Every column is rewritten, including Creator, so callers must pass all current
            // values; the dates go in as quoted text for SQL Server to convert.
            string _UptSql = @"UPDATE [ZWXweb].[dbo].[Register_Review]
                          SET [ReviewName] = '" + SqlText(ReviewName) + @"'
                          ,[Creator] =  '" + creatorid + @"'
                          ,[RegisterBeginDate] = '" + SqlText(RegisterBeginDate) + @"'
                          ,[RegisterEndDate] = '" + SqlText(RegisterEndDate) + @"'
                          ,[ResultPublic] = '" + ResultPublic + @"'
                          ,[Mark] = '" + SqlText(Mark) + @"'
                          ,[FileID] = '" + FileID + @"'
                          WHERE id="+id;
            return DataSource.Execute(_UptSql, null);
        }

        public ReturnCode DelReview(string id)
        {
            ParameterList parameters = new ParameterList();
            parameters.addParameter("@ID", SqlDbType.BigInt, 8, PublicFuction.CNullToInt64(id));
            // The check and the delete run in one batch: while any registration refers to the
            // review, the delete is skipped without an error from the batch.
            string _DelSql = @"if not exists( select 1  from Register_ReviewRegister
                          where ReviewID=@ID)
                          begin 
                          delete  Register_Review where id=@ID
                          end";
            return DataSource.Execute(_DelSql, parameters);
        }

        private static string SqlText(string value)
        {
            // Doubling single quotes lets a value sit inside a '...' literal, so O'Neil becomes
            // O''Neil; a null stays null and concatenates as nothing.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
