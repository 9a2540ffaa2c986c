/*
 * Covers study evaluations for training classes. Several members are graded at once and one
 * singly, and a record is updated. Results are read with member and class names joined in, and
 * records are deleted by a comma-separated ID list.
 */
using System.Data;
using RegisterManagerLib;
using Xunit;

namespace RegisterManager.Tests
{
    public class MemberStudyEvaluationTests
    {
        [Fact]
        public void EvaluationsAreAddedUpdatedQueriedAndDeleted()
        {
            TestDb.Build("MemberStudyEvaluation");
            TestDb.Exec(@"insert into Register_Member(MemberName,RegisterID) values('张三','zs'),('李四','ls'),('王五','ww');
                insert into Register_TrainingClass(TrainingClassName,StudyPlace) values('安全员培训','北京'),('消防培训','上海');
                insert into Register_ClassSystemUser(ClassID,UserID) values(1,7),(1,8)");
            var evaluation = new MemberStudyEvaluation();
            // The later delete of 1 and 3 expects these two records and the next insert to get IDs
            // 1, 2 and 3.
            Assert.True(evaluation.insertMore(new long[] { 1, 2 }, "1", "合格", "16", "1", "7", null).Code > 0);
            Assert.True(evaluation.Insert("3", "2", "优秀", "8", "0", "7", "补考").Code > 0);
            Assert.True(evaluation.Update("2", "2", "1", "良好", "20", "1", "8", null).Code > 0);

            DataTable dt = evaluation.Query(" and a.TrainingClassID=1");
            Assert.Equal(2, dt.Rows.Count);
            string rows = "";
            foreach (DataRow dr in dt.Rows)
                rows += dr["MemberName"] + " " + dr["StudyEvaluation"] + " " + dr["StudyTimes"] + " " + dr["TrainingClassName"] + " " + dr["StudyPlace"] + ";";
            // StudyTimes comes back with two decimals, and the updated record is expected first.
            Assert.Equal("李四 良好 20.00 安全员培训 北京;张三 合格 16.00 安全员培训 北京;", rows);

            Assert.True(evaluation.DeleteMore("1,3").Code > 0);
            dt = evaluation.Query("");
            // Only the record that was moved to class 1 by the update remains.
            Assert.Equal("2", Assert.Single(dt.Select())["ID"].ToString());
        }
    }
}
