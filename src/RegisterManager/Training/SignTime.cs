/*
 * Holds nullable sign-in and sign-off times for morning, afternoon and evening; null means the
 * time is not set.
 */
using System;

namespace RegisterManager.Training
{
    /// <summary>
    /// 班级签到、签退时间（上午、下午、晚上）
    /// </summary>
    public class SignTime
    {
        public DateTime? taMSignInTime { get; set; }
        public DateTime? taMSignOffTime { get; set; }
        public DateTime? tpMSignInTime { get; set; }
        public DateTime? tpMSignOffTime { get; set; }
        public DateTime? tnightSignInTime { get; set; }
        public DateTime? tnightSignOffTime { get; set; }
    }
}
