-- 会员分页、密码找回、学员报名、按手机导入会员

-- 会员分页：@PageIndex 从0起；@Condition 为 ' and ...'（会员表 A）；@OrderBy 不含 ORDER BY
-- 第一个表为当页记录，第二个表为总数
CREATE PROCEDURE Register_Member_GetByQuery
    @PageIndex int,
    @PageSize int,
    @Condition nvarchar(1000),
    @OrderBy nvarchar(250)
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    IF ISNULL(@OrderBy, '') = ''
        SET @OrderBy = 'A.ID desc'
    SET @sql = 'select * from (select row_number() over (order by ' + @OrderBy + ') rowIndex, A.*,'
        + ' case when A.IsMember = 1 then N''会员单位'' else N''非会员单位'' end IsMemberName,'
        + ' case when A.MemberType = 1 then N''企业'' else N''个人'' end MemberTypeName'
        + ' from Register_Member A where 1=1 ' + ISNULL(@Condition, '') + ') list'
        + ' where list.rowIndex between ' + CONVERT(varchar(10), @PageIndex * @PageSize + 1)
        + ' and ' + CONVERT(varchar(10), (@PageIndex + 1) * @PageSize) + ' order by list.rowIndex;'
        + ' select count(*) from Register_Member A where 1=1 ' + ISNULL(@Condition, '')
    exec(@sql)
END
GO

-- 按问题找回密码：会员单位申请中的法人代表和总经理须一致，返回加密后的密码
CREATE PROCEDURE Register_Member_RetakePwd
    @ErrMsg nvarchar(500) OUTPUT,
    @RegisterID varchar(50),
    @corporation varchar(50),
    @generalManager varchar(20)
AS
BEGIN
    DECLARE @ID bigint
    SELECT @ID = ID FROM Register_Member WHERE RegisterID = @RegisterID
    IF @ID IS NULL
    BEGIN
        SET @ErrMsg = N'系统中不存在此用户名'
        RETURN -9010
    END
    IF NOT EXISTS (SELECT 1 FROM Register_CompanyMember WHERE MemberID = @ID
        AND Corporation = @corporation AND GeneralManager = @generalManager)
    BEGIN
        SET @ErrMsg = N'法人代表或总经理姓名不正确'
        RETURN -9011
    END
    SELECT ID, RegisterID, MemberName, PassWord AS Password FROM Register_Member WHERE ID = @ID
    RETURN 0
END
GO

-- 一次报名的学员及其会员信息和班级
CREATE PROCEDURE Register_TrainingClassStudent_GetByMemberRegisterID
    @MemberRegisterID bigint
AS
BEGIN
    SELECT A2.*, A3.MemberRegisterID, A3.TrainingClassID, C.TrainingClassName, C.StudyDate, C.StudyPlace,
        A.RegisterID, A.MemberName, A.Sex, A.Mobile, A.Email, A.WorkCompany, A.CardID,
        CASE WHEN A2.IsTaxRegist = 1 THEN N'增值税发票' ELSE N'普通发票' END TaxRegistName
    FROM Register_TrainingClassStudent A2
    JOIN Register_MemberRegisterTrainingClass A3 ON A2.MemberRegisterTrainingClassID = A3.ID
    LEFT JOIN Register_Member A ON A2.MemberID = A.ID
    LEFT JOIN Register_TrainingClass C ON A3.TrainingClassID = C.ID
    WHERE A3.MemberRegisterID = @MemberRegisterID
    ORDER BY A2.ID
END
GO

-- 学员报名报表：a 学员，b 学员会员，c 班级报名，d 班级，e 报名，a2 报名会员，map 打印对照
-- @Condition 为 ' and ...'，@OrderBy 为 ' Order by ...'
CREATE PROCEDURE Register_MemberRegister_QueryForReport
    @Condition nvarchar(2000),
    @OrderBy nvarchar(800)
AS
BEGIN
    DECLARE @sql nvarchar(max)
    SET @sql = 'select e.ID MemberRegisterID, e.RegisterID, e.RegisterDate, e.Status, e.Content,'
        + ' d.ID TrainingClassID, d.TrainingClassName, d.StudyDate, d.StudyPlace,'
        + ' a.ID TrainingClassStudentID, a.MemberID, a.IsHotel, a.MealsStr, a.TrainingAddress,'
        + ' b.MemberName, b.Sex, b.Mobile, b.Email, b.WorkCompany, b.EntName, b.EntAddress,'
        + ' a2.MemberName RegisterMemberName, isnull(a2.MemberType, 1) RegisterMemberType'
        + ' from Register_TrainingClassStudent a'
        + ' left join Register_Member b on a.MemberID = b.ID'
        + ' left join Register_MemberRegisterTrainingClass c on a.MemberRegisterTrainingClassID = c.ID'
        + ' left join Register_TrainingClass d on c.TrainingClassID = d.ID'
        + ' left join Register_MemberRegister e on c.MemberRegisterID = e.ID'
        + ' left join Register_Member a2 on e.MemberID = a2.ID'
        + ' left join WEB_Resource r on d.resourceid = r.ID'
        + ' left join Register_ReportPrintMap map on r.resourceId = map.resourceId'
        + ' where 1=1 ' + ISNULL(@Condition, '') + ' ' + ISNULL(@OrderBy, '')
    exec(@sql)
END
GO

-- 按手机导入会员：有该手机的会员则修改，否则以手机为帐号新增，返回会员ID
CREATE PROCEDURE Register_Member_ByPhoneUp
    @ErrMsg nvarchar(500) OUTPUT,
    @Mobile varchar(50),
    @MemberName nvarchar(100),
    @Sex nvarchar(10),
    @WorkCompany nvarchar(200),
    @Email nvarchar(100)
AS
BEGIN
    DECLARE @ID bigint
    IF LEN(ISNULL(@Mobile, '')) <= 10
    BEGIN
        SET @ErrMsg = N'手机号码有误：' + ISNULL(@Mobile, '')
        RETURN -9010
    END
    SELECT @ID = ID FROM Register_Member WHERE Mobile = @Mobile
    IF @ID IS NULL
    BEGIN
        INSERT INTO Register_Member (RegisterID, MemberName, MemberType, Sex, Mobile, WorkCompany, Email)
        VALUES (@Mobile, @MemberName, 2, @Sex, @Mobile, @WorkCompany, @Email)
        SET @ID = SCOPE_IDENTITY()
    END
    ELSE
        UPDATE Register_Member SET MemberName = @MemberName, Sex = @Sex, WorkCompany = @WorkCompany, Email = @Email
        WHERE ID = @ID
    RETURN @ID
END
GO
