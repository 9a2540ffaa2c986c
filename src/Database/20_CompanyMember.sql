-- 会员单位、理事申请
-- 分页：@PageIndex 从0起；@Condition 为 ' and ...'；@OrderBy 不含 ORDER BY；第一个表为当页记录，第二个表为总数
-- 申请状态：0 未提交，1 已提交，2 初审不通过，3 待交自荐表，4 待理事会审核，5 理事会不通过，6 待缴费，7 已缴费

-- 会员单位及状态：A 会员单位，B 状态，C 网站会员
CREATE PROCEDURE Register_CompanyMember_Query
    @Condition nvarchar(800)
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    SET @sql = 'select A.*, B.MemberNo StatusMemberNo, B.MemberType StatusMemberType, B.MemberDate, B.[status] Status,'
        + ' B.GeneralStatus, B.FillType, B.ImportType, B.SubmitDate, B.CheckerUserID, B.CheckerDate, B.AuditRemark,'
        + ' B.CouncilID, B.EexCouncilID, B.IsSend, B.ExpressID, B.QuitMemberReason, C.MemberName, C.RegisterID,'
        + ' case B.MemberType when 2 then N''会员单位'' when 3 then N''副会长单位'' when 4 then N''副秘书长单位'''
        + ' when 5 then N''理事单位'' when 6 then N''常务理事单位'' else N''非会员单位'' end MemberTypeName'
        + ' from Register_CompanyMember A'
        + ' left join Register_CompanyMember_Status B on A.StatusID = B.ID'
        + ' left join Register_Member C on A.MemberID = C.ID'
        + ' where 1=1 ' + ISNULL(@Condition, '') + ' order by A.ID'
    exec(@sql)
END
GO

-- 会员单位分页
CREATE PROCEDURE Register_CompanyMember_GetByQuery
    @PageIndex int,
    @PageSize int,
    @Condition nvarchar(1000),
    @OrderBy nvarchar(250)
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    DECLARE @from nvarchar(1000)
    IF ISNULL(@OrderBy, '') = ''
        SET @OrderBy = 'A.ID desc'
    SET @from = ' from Register_CompanyMember A'
        + ' left join Register_CompanyMember_Status B on A.StatusID = B.ID'
        + ' left join Register_Member C on A.MemberID = C.ID'
        + ' where 1=1 ' + ISNULL(@Condition, '')
    SET @sql = 'select * from (select row_number() over (order by ' + @OrderBy + ') rowIndex, A.*,'
        + ' B.MemberDate, B.[status] Status, B.SubmitDate, B.CheckerUserID, B.CheckerDate, B.AuditRemark, B.QuitMemberReason,'
        + ' B.IsSend, B.ExpressID, B.FillType, B.GeneralStatus, C.MemberName, C.RegisterID, C.PassWord, C.WorkDept,'
        + ' D.DepartmentName WorkDeptName, U1.UserName CreateUserName, U2.UserName UpdateUserName, U3.UserName CheckerUserName,'
        + ' case B.MemberType when 2 then N''会员单位'' when 3 then N''副会长单位'' when 4 then N''副秘书长单位'''
        + ' when 5 then N''理事单位'' when 6 then N''常务理事单位'' else N''非会员单位'' end MemberTypeName'
        + ' from Register_CompanyMember A'
        + ' left join Register_CompanyMember_Status B on A.StatusID = B.ID'
        + ' left join Register_Member C on A.MemberID = C.ID'
        + ' left join System_Department D on D.DepartmentID = C.WorkDept'
        + ' left join System_Users U1 on A.CreateUserID = U1.UserID'
        + ' left join System_Users U2 on A.UpdateUserID = U2.UserID'
        + ' left join System_Users U3 on B.CheckerUserID = U3.UserID'
        + ' where 1=1 ' + ISNULL(@Condition, '') + ') list'
        + ' where list.rowIndex between ' + CONVERT(varchar(10), @PageIndex * @PageSize + 1)
        + ' and ' + CONVERT(varchar(10), (@PageIndex + 1) * @PageSize) + ' order by list.rowIndex;'
        + ' select count(*)' + @from
    exec(@sql)
END
GO

-- 理事申请分页：A 申请，C 网站会员，D 会员单位，F 状态
CREATE PROCEDURE Register_CompanyMemberRecommen_GetByQuery
    @PageIndex int,
    @PageSize int,
    @Condition nvarchar(1000),
    @OrderBy nvarchar(250)
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    DECLARE @from nvarchar(1000)
    IF ISNULL(@OrderBy, '') = ''
        SET @OrderBy = 'A.CreateDate desc'
    SET @from = ' from Register_CompanyMemberRecommen A'
        + ' left join Register_Member C on A.MemberID = C.ID'
        + ' left join Register_CompanyMember D on A.MemberID = D.MemberID'
        + ' left join Register_CompanyMember_Status F on D.StatusID = F.ID'
        + ' left join System_Users B on A.CheckerUserID = B.UserID'
        + ' left join System_Users B1 on A.CheckerUserID2 = B1.UserID'
        + ' where 1=1 ' + ISNULL(@Condition, '')
    SET @sql = 'select * from (select row_number() over (order by ' + @OrderBy + ') rowIndex, A.*,'
        + ' C.MemberName, D.CompanyName, D.ConstructionQuality, D.ID CompanyMemberID, F.CouncilID, F.EexCouncilID,'
        + ' B.UserName CheckerUserName, B1.UserName CheckerUserName2,'
        + ' case when A.MemberType = 6 then N''常务理事'' else N''理事'' end MemberTypeName' + @from + ') list'
        + ' where list.rowIndex between ' + CONVERT(varchar(10), @PageIndex * @PageSize + 1)
        + ' and ' + CONVERT(varchar(10), (@PageIndex + 1) * @PageSize) + ' order by list.rowIndex;'
        + ' select count(*)' + @from
    exec(@sql)
END
GO

-- 提交申请（状态0，或初审不通过后）：@Status 须为1
CREATE PROCEDURE Register_CompanyMemberRecommen_Submit
    @ErrMsg nvarchar(100) OUTPUT,
    @ID bigint,
    @Status int
AS
BEGIN
    DECLARE @cur int
    SET @ErrMsg = ''
    SELECT @cur = ISNULL([status], 0) FROM Register_CompanyMemberRecommen WHERE ID = @ID
    IF @cur IS NULL
    BEGIN
        SET @ErrMsg = N'申请不存在'
        RETURN -9010
    END
    IF @cur <> 0 AND @cur <> 2
    BEGIN
        SET @ErrMsg = N'申请已提交，不能重复提交'
        RETURN -9011
    END
    IF ISNULL(@Status, 0) <> 1
    BEGIN
        SET @ErrMsg = N'提交的状态有误'
        RETURN -9012
    END
    UPDATE Register_CompanyMemberRecommen SET [status] = @Status, SubmitDate = getdate() WHERE ID = @ID
    EXEC Register_CompanyMember_StatusLog_Save @StatusIDs = @ID, @StatusType = 2, @Status = @Status, @CheckUserID = 0, @CheckRemark = N'提交申请'
    RETURN 0
END
GO

-- 审核：初审 1 -> 2（不通过）或 3，理事会 4 -> 5 或 6，缴费 6 -> 7
-- 到7时会员状态改为理事类别，并指向本申请
CREATE PROCEDURE Register_CompanyMemberRecommen_Audit
    @ErrMsg nvarchar(100) OUTPUT,
    @RecommenID bigint,
    @Status int,
    @UserID bigint,
    @CheckerDate datetime,
    @AuditRemark nvarchar(1024)
AS
BEGIN
    DECLARE @cur int, @MemberID bigint, @MemberType int
    SET @ErrMsg = ''
    SELECT @cur = ISNULL([status], 0), @MemberID = MemberID, @MemberType = MemberType
    FROM Register_CompanyMemberRecommen WHERE ID = @RecommenID
    IF @cur IS NULL
    BEGIN
        SET @ErrMsg = N'申请不存在'
        RETURN -9010
    END
    IF NOT ((@cur = 1 AND (@Status = 2 OR @Status = 3)) OR (@cur = 4 AND (@Status = 5 OR @Status = 6)) OR (@cur = 6 AND @Status = 7))
    BEGIN
        SET @ErrMsg = N'申请当前状态不能审核为此状态'
        RETURN -9011
    END
    BEGIN TRY
        BEGIN TRAN
        IF @cur = 1
            UPDATE Register_CompanyMemberRecommen SET [status] = @Status, CheckerUserID = @UserID,
                CheckerDate = ISNULL(@CheckerDate, getdate()), AuditRemark = @AuditRemark WHERE ID = @RecommenID
        ELSE IF @cur = 4
            UPDATE Register_CompanyMemberRecommen SET [status] = @Status, CheckerUserID2 = @UserID,
                CheckerDate2 = ISNULL(@CheckerDate, getdate()), AuditRemark2 = @AuditRemark WHERE ID = @RecommenID
        ELSE
            UPDATE Register_CompanyMemberRecommen SET [status] = @Status WHERE ID = @RecommenID
        IF @Status = 7
        BEGIN
            IF @MemberType = 6
                UPDATE Register_CompanyMember_Status SET GeneralStatus = 1, MemberType = @MemberType, CouncilID = 0, EexCouncilID = @RecommenID WHERE MemberID = @MemberID
            ELSE
                UPDATE Register_CompanyMember_Status SET GeneralStatus = 1, MemberType = @MemberType, EexCouncilID = 0, CouncilID = @RecommenID WHERE MemberID = @MemberID
        END
        EXEC Register_CompanyMember_StatusLog_Save @StatusIDs = @RecommenID, @StatusType = 2, @Status = @Status, @CheckUserID = @UserID, @CheckRemark = @AuditRemark
        COMMIT TRAN
    END TRY
    BEGIN CATCH
        ROLLBACK TRAN
        SET @ErrMsg = error_message()
        RETURN -9019
    END CATCH
    RETURN 0
END
GO

-- 上传自荐表：3 -> 4
CREATE PROCEDURE Register_CompanyMemberRecommen_Upload
    @ErrMsg nvarchar(100) OUTPUT,
    @RecommenID bigint,
    @MemberID bigint,
    @recommenFile nvarchar(1024)
AS
BEGIN
    DECLARE @cur int
    SET @ErrMsg = ''
    SELECT @cur = ISNULL([status], 0) FROM Register_CompanyMemberRecommen WHERE ID = @RecommenID AND MemberID = @MemberID
    IF @cur IS NULL
    BEGIN
        SET @ErrMsg = N'申请不存在'
        RETURN -9010
    END
    IF @cur <> 3
    BEGIN
        SET @ErrMsg = N'申请未通过初审，不能上传自荐表'
        RETURN -9011
    END
    IF ISNULL(@recommenFile, '') = ''
    BEGIN
        SET @ErrMsg = N'请选择自荐表'
        RETURN -9012
    END
    UPDATE Register_CompanyMemberRecommen SET [status] = 4, RecommenFile = @recommenFile WHERE ID = @RecommenID
    EXEC Register_CompanyMember_StatusLog_Save @StatusIDs = @RecommenID, @StatusType = 2, @Status = 4, @CheckUserID = 0, @CheckRemark = N'上传自荐表'
    RETURN 0
END
GO

-- 证书快递（或自取）登记
CREATE PROCEDURE Register_CompanyMemberRecommon_SendExp
    @RecommonID bigint,
    @IsSend int,
    @IsExpress int,
    @ExpressID bigint,
    @ExpressNo nvarchar(50),
    @ExpressCompany nvarchar(50),
    @ExpressDate datetime,
    @AcceptName nvarchar(50),
    @AcceptAddress nvarchar(1000),
    @UserID bigint,
    @ExpressRemark nvarchar(500)
AS
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Register_CompanyMemberRecommen WHERE ID = @RecommonID)
        RETURN -9010
    UPDATE Register_CompanyMemberRecommen SET IsSend = @IsSend, IsExpress = @IsExpress, ExpressID = @ExpressID,
        ExpressNo = @ExpressNo, ExpressCompany = @ExpressCompany, ExpressDate = @ExpressDate, AcceptName = @AcceptName,
        AcceptAddress = @AcceptAddress, ExpressUserID = @UserID, ExpressRemark = @ExpressRemark
    WHERE ID = @RecommonID
    RETURN 0
END
GO
