/*
 * Tests the training Category class against tables that TestDb.Build sets up. xUnit builds a new
 * instance for each test, so every test starts from that state. The Save helper fixes every
 * CategorySave argument except the id, code and exam list. The first test checks what is stored
 * and which taken codes are refused; the second checks hiding, paging and deletion.
 */
using System;
using System.Data;
using COSystemLib.Base;
using RegisterManager.Training;
using Xunit;

namespace RegisterManager.Tests
{
    public class CategoryTests
    {
        private readonly Category category = new Category();

        public CategoryTests()
        {
            TestDb.Build("Category");
        }

        /// <summary>
        /// Id 0 inserts a new category. Exams is a comma list of examId_examType pairs, read back
        /// below as 11:1 and 12:3.
        /// </summary>
        private ReturnCode Save(long id, string code, string exams)
        {
            return category.CategorySave(id, code, "N" + code, "Full", "Ent", "Cert", "Cert2", "ZX", 6, "F1", 9, "3,4", exams,
                new SignTime { taMSignInTime = new DateTime(2020, 1, 1, 8, 30, 0) });
        }

        [Fact]
        public void CategorySaveStoresExamsTeachersAndSignTimesAndRefusesUsedCodes()
        {
            Assert.Equal(100, Save(0, "B01", "11_1,12_3").Code);
            Assert.Equal(100, Save(0, "A02", "").Code);
            string id = category.GetAllCategory().Rows[0]["ID"].ToString();
            DataRow row = category.GetCategoryByID(id).Rows[0];
            Assert.Equal("B01", row["TrainingCode"]);
            Assert.Equal("3,4", row["TeacherIDs"]);
            Assert.Equal(new DateTime(2020, 1, 1, 8, 30, 0), Convert.ToDateTime(row["aMSignInTime"]));
            DataTable exams = category.GetExamsByCateID(id);
            Assert.Equal("11:1,12:3", exams.Rows[0]["ExamID"] + ":" + exams.Rows[0]["ExamType"] + "," + exams.Rows[1]["ExamID"] + ":" + exams.Rows[1]["ExamType"]);

            // Saving B01 again under its own id succeeds, and its exam list is replaced, leaving
            // one row.
            Assert.Equal(100, Save(long.Parse(id), "B01", "11_2").Code);
            Assert.Equal(1, category.GetExamsByCateID(id).Rows.Count);

            // Exam 11 is still held by B01, so C03 gets -3 even though exam 5 is free.
            ReturnCode rc = Save(0, "A02", "");
            Assert.Equal(-2, rc.Code);
            Assert.Equal("保存失败，班级编号已存在！", rc.Summary);
            rc = Save(0, "C03", "5_1,11_1");
            Assert.Equal(-3, rc.Code);
            Assert.Equal("保存失败，科目编号11已存在！", rc.Summary);
        }

        [Fact]
        public void CategoryShowHidesAndPagingAndDeleteWork()
        {
            Save(0, "A01", "");
            Save(0, "A02", "");
            Save(0, "A03", "");
            DataTable all = category.GetAllCategoryDetail();
            Assert.Equal("A03", all.Rows[0]["TrainingCode"]);
            // Rows[1] is A02, as the hidden-only query below confirms. Once it is hidden,
            // GetAllCategory lists only the two shown rows.
            string hidden = all.Rows[1]["ID"].ToString();
            Assert.Equal(100, category.CategoryShow(hidden, "0", "9").Code);
            Assert.Equal(2, category.GetAllCategory().Rows.Count);

            int total;
            // Page size 2 with zero-based page 1 leaves only the third row, A01, while total still
            // counts the hidden row.
            DataTable page = category.GetByQuery(2, 1, "", "", out total);
            Assert.Equal(3, total);
            Assert.Equal("A01", page.Rows[0]["TrainingCode"]);
            Assert.Single(page.Rows);
            page = category.GetByQuery(2, 0, " and A.IsShow = 0", "", out total);
            Assert.Equal(1, total);
            Assert.Equal("A02", page.Rows[0]["TrainingCode"]);

            Assert.Equal(100, category.CategoryDelete(hidden).Code);
            Assert.Empty(category.GetCategoryByID(hidden).Rows);
        }
    }
}
