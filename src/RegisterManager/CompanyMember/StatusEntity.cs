/*
 * Holds one member registration review record as a plain data object with no behavior of its own.
 * Its public properties are mostly backed by private fields in the Model region, and the rest are
 * auto-implemented. It can be built empty and filled through setters, or built with the long
 * constructor, which fills sixteen backing fields and leaves the rest at their defaults.
 */
using System;

namespace RegisterManager.CompanyMember
{
    /// <summary>
    /// 入会会员审核状态
    /// 
    /// </summary>
    public class StatusEntity
    {
        /// <summary>
        /// Leaves every member at its default: numbers 0, strings null and dates DateTime.MinValue.
        /// </summary>
        public StatusEntity()
        {

        }

        //创建带参数的构造函数，参数依次为除自增长外所有字段，方便程序中使用
        public StatusEntity(long iD, byte memberType, long memberID, byte status, DateTime createDate, DateTime submitDate, long checkerUserID, string checkerUserName, DateTime checkerDate, string auditRemark, long feeID, byte isSend, long expressID, string memberNo, string RegisterType, int FillType)
        {
            // Arguments are assigned by position, so callers must follow the parameter order.
            // CouncilID, EexCouncilID, FeePrice and all auto-properties are not set here and keep
            // their defaults.
            _ID = iD;
            _MemberType = memberType;
            _MemberID = memberID;
            _status = status;
            _CreateDate = createDate;
            _SubmitDate = submitDate;
            _CheckerUserID = checkerUserID;
            _CheckerUserName = checkerUserName;
            _CheckerDate = checkerDate;
            _AuditRemark = auditRemark;
            _FeeID = feeID;
            _IsSend = isSend;
            _ExpressID = expressID;
            _MemberNo = memberNo;
            _RegisterType = RegisterType;
            _FillType = FillType;

        }
        /// <summary>
        /// These auto-properties are outside the constructor and are filled only through their
        /// setters.
        /// </summary>
        public string MemberName { get; set; }
        public DateTime MemberDate { get; set; }
        public DateTime LiMemberDate { get; set; }
        public DateTime CLiMemberDate { get; set; }
        public int FeeYear { get; set; }
        public long CompanyMemberID { get; set; }
        public decimal Cost { get; set; }

        /// <summary>
        /// The second checker's details and the quit details are also set only through setters.
        /// </summary>
        public long Checker2UserID { get; set; }
        public string Checker2UserName { get; set; }
        public DateTime Checker2Date { get; set; }
        public long QuitUserID { get; set; }
        public string QuitUserName { get; set; }
        public DateTime QuitDate { get; set; }
        public int GeneralStatus { get; set; }
        #region Model
        /// <summary>
        /// Each backing field below is written only by its matching property or by the constructor.
        /// </summary>
        private long _ID;
        private byte _MemberType;
        private long _MemberID;
        private byte _status;
        private DateTime _CreateDate;
        private DateTime _SubmitDate;

        private long _CheckerUserID;
        private string _CheckerUserName;
        private DateTime _CheckerDate;
        private string _AuditRemark;
        private long _FeeID;
        private byte _IsSend;
        private long _ExpressID;
        private string _MemberNo;
        /// <summary>
        /// No constructor argument exists for these two links; only the CouncilID and EexCouncilID
        /// setters write them.
        /// </summary>
        private long _CouncilID;
        private long _EexCouncilID;
        private string _RegisterType;
        private int _FillType;
        /// <summary>
        /// Written only through the FeePrice setter, so it stays 0 when built through the
        /// constructor.
        /// </summary>
        private decimal _FeePrice;
        /// <summary>
        /// 查询的时候使用
        /// </summary>
        public Int64 ID
        {
            // Int64 is the same type as the long backing field, so no conversion happens.
            set { _ID = value; }
            get { return _ID; }
        }

        /// <summary>
        /// 特殊申请审批备注
        /// </summary>
        public string ExpressRemark { get; set; }

        /// <summary>
        /// 会员类别（个人会员、"团体会员未定级、总公司参与、将注册公司成为分支机构、三级企业、二级企业、一级企业）
        /// </summary>
        public byte MemberType
        {
            // Stored as a byte, so only values 0–255 fit.
            set { _MemberType = value; }
            get { return _MemberType; }
        }
        /// <summary>
        /// 会员ID
        /// </summary>
        public Int64 MemberID
        {
            set { _MemberID = value; }
            get { return _MemberID; }
        }
        /// <summary>
        /// 状态（0 未提交,1 已提交，未初审,2 初审通过,3 初审不通过,4以上表示进行过付款，5表示总会已收款）
        /// </summary>
        public byte status
        {
            // Also a byte. Note the property name is lowercase status.
            set { _status = value; }
            get { return _status; }
        }
        /// <summary>
        /// 申请建立时间
        /// </summary>
        public DateTime CreateDate
        {
            // DateTime is a value type, so an unassigned date reads as DateTime.MinValue rather
            // than null.
            set { _CreateDate = value; }
            get { return _CreateDate; }
        }
        /// <summary>
        /// 申请提交时间
        /// </summary>
        public DateTime SubmitDate
        {
            set { _SubmitDate = value; }
            get { return _SubmitDate; }
        }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public Int64 CheckerUserID
        {
            set { _CheckerUserID = value; }
            get { return _CheckerUserID; }
        }
        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string CheckerUserName
        {
            set { _CheckerUserName = value; }
            get { return _CheckerUserName; }
        }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckerDate
        {
            set { _CheckerDate = value; }
            get { return _CheckerDate; }
        }
        /// <summary>
        /// 审核备注
        /// </summary>
        public string AuditRemark
        {
            set { _AuditRemark = value; }
            get { return _AuditRemark; }
        }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 会费ID
        /// </summary>
        public Int64 FeeID
        {
            set { _FeeID = value; }
            get { return _FeeID; }
        }
        /// <summary>
        /// 是否已发邮件（0表示未发，1表示已发）
        /// </summary>
        public byte IsSend
        {
            // A byte flag, so a set value is not limited to the 0 and 1 named in the summary.
            set { _IsSend = value; }
            get { return _IsSend; }
        }
        /// <summary>
        /// 快递ID
        /// </summary>
        public Int64 ExpressID
        {
            set { _ExpressID = value; }
            get { return _ExpressID; }
        }
        /// <summary>
        /// 会员登记号
        /// </summary>
        public string MemberNo
        {
            set { _MemberNo = value; }
            get { return _MemberNo; }
        }
        /// <summary>
        /// 理事ID
        /// </summary>
        public Int64 CouncilID
        {
            set { _CouncilID = value; }
            get { return _CouncilID; }
        }
        /// <summary>
        /// 常务理事ID
        /// </summary>
        public Int64 EexCouncilID
        {
            set { _EexCouncilID = value; }
            get { return _EexCouncilID; }
        }
        /// <summary>
        /// 0 首次注册，1 信息变更，2 注销会员，3撤标
        /// </summary>
        public string RegisterType
        {
            // Held as a string, so the listed codes are compared as text, for example "0", not
            // numbers.
            set { _RegisterType = value; }
            get { return _RegisterType; }
        }
        /// <summary>
        /// FillType
        /// </summary>
        public int FillType
        {
            set { _FillType = value; }
            get { return _FillType; }
        }
        /// <summary>
        /// 会费金额
        /// </summary>
        public decimal FeePrice
        {
            // Decimal keeps the fee amount exact instead of using binary floating point.
            set { _FeePrice = value; }
            get { return _FeePrice; }
        }
        #endregion Model
    }
}
