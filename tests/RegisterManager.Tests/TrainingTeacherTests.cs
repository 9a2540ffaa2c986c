/*
 * Exercises TrainingTeacher against a freshly built database seeded with three courses. Teachers
 * are inserted and updated through both the entity and the Hashtable overloads. The test then
 * reads them back, pages through them, links them to courses, and deletes them.
 */
using System;
using System.Collections;
using System.Data;
using RegisterManagerLib.Training;
using Xunit;

namespace RegisterManager.Tests
{
    public class TrainingTeacherTests
    {
        [Fact]
        public void TeachersAreSavedPagedGivenCoursesAndDeleted()
        {
            TestDb.Build("TrainingTeacher");
            TestDb.Exec("insert into Register_Course(CourseName) values('建筑安全'),('消防管理'),('物业法规')");
            var teacher = new TrainingTeacher();
            long a, b;
            Assert.True(teacher.Insert(new TrainingTeacherEntity { TeacherName = "王老师", Sex = "男", BirthDate = new DateTime(1970, 1, 2) }, out a).Code > 0);
            Assert.True(teacher.Insert(new Hashtable { { "TeacherName", "李老师" }, { "Sex", "女" }, { "Phone", "" } }, out b).Code > 0);
            TrainingTeacherEntity entity = teacher.GetEntity(a);
            entity.Phone = "010-1";
            entity.JobTitle = "3";
            Assert.True(teacher.Update(entity).Code > 0);
            // Passing an empty string for Sex stores it as empty, as the read-back with its
            // trailing space shows.
            Assert.True(teacher.Update(new Hashtable { { "MobilePhone", "139" }, { "Sex", "" } }, b).Code > 0);
            entity = teacher.GetEntity(a);
            Assert.Equal("王老师 010-1 3 1970-01-02", entity.TeacherName + " " + entity.Phone + " " + entity.JobTitle + " " + entity.BirthDate.Value.ToString("yyyy-MM-dd"));
            entity = teacher.GetEntity(b);
            Assert.Equal("李老师 139 ", entity.TeacherName + " " + entity.MobilePhone + " " + entity.Sex);

            int total;
            // With IDs descending, b comes first. Getting a back therefore means the call returned
            // the second one-row page: page size first, then a zero-based page index.
            var page = teacher.GetListByQuery(1, 1, " and a.TeacherName like '%老师'", "a.ID desc", out total);
            Assert.Equal(2, total);
            Assert.Equal(a, Assert.Single(page).ID);

            // The space before 3 is tolerated. Course ID 9 has no course row, so GetCourse lists
            // only courses 1 and 3.
            Assert.True(teacher.SaveTeacherCourse(a, "1, 3,9").Code > 0);
            Assert.True(teacher.SaveTeacherCourse(b, "3").Code > 0);
            Assert.Equal(new[] { "建筑安全", "物业法规" }, Names(teacher.GetCourse(a.ToString()), "CourseName"));
            Assert.Equal(new[] { a.ToString(), b.ToString() }, Names(teacher.GetTeachers("3"), "TeacherID"));
            // An unknown teacher ID is refused with a message saying the teacher does not exist.
            Assert.Equal("讲师不存在", teacher.SaveTeacherCourse(99, "1").Message);

            Assert.True(teacher.Delete(b).Code > 0);
            // The list form with a non-numeric entry still reports success and removes teacher a.
            Assert.True(teacher.Delete(a + ",x").Code > 0);
            teacher.GetListByQuery(10, 0, "", "", out total);
            Assert.Equal(0, total);
        }

        private static string[] Names(DataTable dt, string column)
        {
            string[] names = new string[dt.Rows.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = dt.Rows[i][column].ToString();
            return names;
        }
    }
}
