/*
 * Holds one activity review application as a plain mutable record with no behaviour or validation
 * of its own. The core keys, review status, creation date and reviewer details sit in private
 * backing fields exposed through pass-through properties. Names, remarks, closing-review data,
 * publicity flags and notice numbers are auto-properties. An instance is filled either through the
 * eight-argument constructor or property by property, and any member left unset keeps its type
 * default.
 */
using System;

namespace RegisterManager.Activity
{
    /// <summary>
    /// 活动审核申请
    /// </summary>
    public class WebResourceActivityEntity
    {
        /// <summary>
        /// Leaves every member at its default: numbers 0, strings null and dates DateTime.MinValue,
        /// so status 0 reads as awaiting review under the status comment.
        /// </summary>
        public WebResourceActivityEntity()
        {

        }

        /// <summary>
        /// Assigns only the eight backing fields it takes. TypeID stays 0, which is outside the 1
        /// to 3 range its comment lists, and every auto-property keeps its default, so callers set
        /// those afterwards.
        /// </summary>
        public WebResourceActivityEntity(long iD, long resourceID, long memberID, byte status, DateTime createDate, long checkerUserID, string checkerUserName, DateTime checkerDate)
        {
            this._ID = iD;
            this._ResourceID = resourceID;
            this._MemberID = memberID;
            this._status = status;
            this._CreateDate = createDate;
            this._CheckerUserID = checkerUserID;
            this._CheckerUserName = checkerUserName;
            this._CheckerDate = checkerDate;
        }

        /// <summary>
        /// Each backing field is read and written only by its matching property and, apart from
        /// _TypeID, by the eight-argument constructor; none of the accessors check or transform
        /// values.
        /// </summary>
        private long _ID;
        private long _ResourceID;
        private long _MemberID;
        private byte _status;
        private DateTime _CreateDate;
        private long _CheckerUserID;
        private string _CheckerUserName;
        private DateTime _CheckerDate;
        private int _TypeID;
        /// <summary>
        /// 企业名称
        /// </summary>
        public string CompanyName { get; set; }

        public long ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public long ResourceID
        {
            get { return _ResourceID; }
            set { _ResourceID = value; }
        }
        /// <summary>
        /// 资源标题
        /// </summary>
        public string ResourceTitle { get; set; }

        public long MemberID
        {
            get { return _MemberID; }
            set { _MemberID = value; }
        }
        /// <summary>
        /// 会员的用户名
        /// </summary>
        public string MemberName { get; set; }
        /// <summary>
        /// 审核状态 0待审核1审核未通过2审核通过7退回修改-99 删除
        /// </summary>
        public byte status
        {
            // Stored as a byte, so the setter accepts any value from 0 to 255, and the codes
            // listed in the comment above are not enforced here.
            get { return _status; }
            set { _status = value; }
        }

        public DateTime CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }

        public long CheckerUserID
        {
            get { return _CheckerUserID; }
            set { _CheckerUserID = value; }
        }

        public string CheckerUserName
        {
            get { return _CheckerUserName; }
            set { _CheckerUserName = value; }
        }

        /// <summary>
        /// When no reviewer date is assigned, this returns DateTime.MinValue rather than null,
        /// since DateTime is a non-nullable value type.
        /// </summary>
        public DateTime CheckerDate
        {
            get { return _CheckerDate; }
            set { _CheckerDate = value; }
        }
        /// <summary>
        /// 活动类型1线下活动2线上活动3其他
        /// </summary>
        public int TypeID
        {
            // Returns 0 when TypeID was never assigned, since neither constructor sets it.
            get { return _TypeID; }
            set { _TypeID = value; }
        }
        /// <summary>
        /// 审核备注
        /// </summary>
        public string AuditRemark { get; set; }
        /// <summary>
        /// 结项审核角色
        /// </summary>
        public string EndCheckerUserName { get; set; }
        /// <summary>
        /// 企业名称
        /// </summary>
        public string EntName { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        ///社会信用代码
        /// </summary>
        public string EntOrgCode { get; set; }
        /// <summary>
        /// 结项备注意见
        /// </summary>
        public string EndAuditRemark { get; set; }
        /// <summary>
        /// 结项审核时间
        /// </summary>
        public DateTime EndCheckerDate { get; set; }
        /// <summary>
        /// 结项审核角色
        /// </summary>
        public long EndCheckerUserID { get; set; }
        /// <summary>
        /// 公示标志 0 从未公示过 1 正在公示或公示过
        /// </summary>
        public int IsPublicity { get; set; }
        /// <summary>
        /// 文化志愿者 标志 0 从未 1 文化志愿者
        /// </summary>
        public int IsBulletin { get; set; }

        /// <summary>
        /// 公示备注
        /// </summary>
        public string PublicityRemark { get; set; }
        /// <summary>
        /// 公告备注
        /// </summary>
        public string BulletinRemark { get; set; }

        /// <summary>
        /// 结项通知书发送类型
        /// 0 短信发送 1  邮件发送
        /// </summary>
        public int StatusLevel { get; set; }
        /// <summary>
        /// 结项通知书办理时限
        /// 单位日
        /// </summary>
        public int ActivityTerm { get; set; }
        /// <summary>
        /// 企业通知书发文编号
        /// </summary>
        public string AcceptNo { get; set; }
        /// <summary>
        /// 企业办理申请书发文编号
        /// </summary>
        public string BatchNo { get; set; }
    }
}
