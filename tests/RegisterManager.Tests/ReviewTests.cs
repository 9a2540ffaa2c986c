/*
 * Walks one Review object through its whole life in a single database built for this test. Two
 * reviews are added for creator 5, and the second is updated. They are then listed page by page,
 * read singly, and deleted. A member registration is inserted for the first review, so the final
 * reads show the difference: the registered review is still there after DelReview, while the other
 * is gone, even though both deletes report success.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace RegisterManager.Tests
{
    public class ReviewTests
    {
        [Fact]
        public void ReviewsAreAddedUpdatedListedAndKeptWhileRegistered()
        {
            TestDb.Build("Review");
            TestDb.Exec("insert into System_Users(ID,UserName) values(5,'评审管理员')");
            var review = new RegisterManagerLib.Review.Review();
            long first = review.AddReview("2024年度评优", 5, "2024-01-01", "2024-02-01", 1, "说明", 0);
            long second = review.AddReview("第二次", 5, "2024-03-01", "2024-04-01", 0, "", 0);
            // The update renames the second review and moves its end date to 2024-05-01. It also
            // sets ResultPublic 0, a new description and file ID 9.
            Assert.True(review.UptReview(second, "第二次评优", 5, "2024-03-01", "2024-05-01", 0, "改", 9).Code > 0);

            // Table 0 holds the page of rows with the creator's user name joined in and
            // ResultPublic turned into 显示 or 不显示 text. Table 1 holds the total count.
            DataSet ds = review.GetReview(1, 10, "", "");
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            Assert.Equal("评审管理员", ds.Tables[0].Rows[0]["CreatorName"]);
            Assert.Equal("显示", ds.Tables[0].Rows[0]["isResultPublic"]);
            Assert.Equal(2, Convert.ToInt32(ds.Tables[1].Rows[0][0]));
            // The filter text is appended as given, so it must start with " and ".
            ds = review.GetReview(1, 1, " and ResultPublic=0", "");
            Assert.Equal(second, Convert.ToInt64(ds.Tables[0].Rows.Cast<DataRow>().Single()["ID"]));
            ds = review.GetReview(1, 2, "", "ReviewName desc");
            // With ReviewName descending, "第二次评优" sorts ahead of "2024年度评优" because it starts with
            // a CJK character rather than a digit.
            Assert.Equal(new[] { second, first }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["ID"])));

            Assert.Equal(new DateTime(2024, 1, 1), Convert.ToDateTime(review.GetSingleReview(" and Review.ID=" + first).Rows[0]["RegisterBeginDate"]));
            DataRow dr = review.GetSingleReview(" and Review.ID=" + second).Rows[0];
            Assert.Equal("第二次评优", dr["ReviewName"]);
            Assert.Equal(new DateTime(2024, 5, 1), Convert.ToDateTime(dr["RegisterEndDate"]));
            Assert.Equal("不显示", dr["isResultPublic"]);
            Assert.Equal(9L, Convert.ToInt64(dr["FileID"]));

            // The registration is written straight into the table so that DelReview sees a review
            // that is in use.
            TestDb.Exec("insert into Register_ReviewRegister(ReviewID,MemberID) values(" + first + ",1)");
            Assert.True(review.DelReview(first.ToString()).Code > 0);
            Assert.True(review.DelReview(second.ToString()).Code > 0);
            Assert.Equal(1, review.GetSingleReview(" and Review.ID=" + first).Rows.Count);
            Assert.Equal(0, review.GetSingleReview(" and Review.ID=" + second).Rows.Count);
        }
    }
}
