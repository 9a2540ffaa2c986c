/*
 * Carries one Register_TrainingTeacher row as plain settable properties with no logic; BirthDate
 * is nullable so a missing date can be held, and ID is a long.
 */
using System;

namespace RegisterManagerLib.Training
{
    /// <summary>
    /// 培训讲师 (Register_TrainingTeacher)
    /// </summary>
    public class TrainingTeacherEntity
    {
        public long ID { get; set; }
        public string TeacherName { get; set; }
        public string Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public string WorkDept { get; set; }
        public string ShortWorkDept { get; set; }
        public string MobilePhone { get; set; }
        public string Phone { get; set; }
        public string Summary { get; set; }
        public string JobTitle { get; set; }
        public string OtherJobTitle { get; set; }
        public string CardNo { get; set; }
        public string BankCardNo { get; set; }
        public string Attachment { get; set; }
    }
}
