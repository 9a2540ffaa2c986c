-- 培训课程、主题活动、开发企业申报、评审费用

-- 保存课程（@ID 为0时新增）及讲师（@TeacherIDS，逗号分隔）、考试（@ExamStr：“考试ID_类型”，逗号分隔）、签到签退时间
-- 返回 -2：班级编号已被其他课程使用；返回 -3：考试科目属其他课程，结果表为该课程编号
CREATE PROCEDURE Register_Category_Save
    @ID bigint,
    @TrainingCode nvarchar(100),
    @TeacherIDS nvarchar(200),
    @TrainingName nvarchar(100),
    @TrainingFullName nvarchar(100),
    @TrainingEnterprise nvarchar(100),
    @CertificateName nvarchar(100),
    @CertificateNameSecond nvarchar(100),
    @CertificatePrefix nvarchar(100),
    @Certificatelength int,
    @FileCard nchar(50),
    @UpdateUserID bigint,
    @ExamStr text,
    @aMSignInTime datetime,
    @aMSignOffTime datetime,
    @pMSignInTime datetime,
    @pMSignOffTime datetime,
    @nightSignInTime datetime,
    @nightSignOffTime datetime
AS
BEGIN
    DECLARE @exams TABLE (ExamID bigint, ExamType int)
    DECLARE @rest nvarchar(max), @pair nvarchar(100), @p int, @u int

    IF EXISTS (SELECT 1 FROM Register_TrainingCategory WHERE TrainingCode = @TrainingCode AND ID <> @ID)
        RETURN -2

    SET @rest = ISNULL(CONVERT(nvarchar(max), @ExamStr), '') + ','
    SET @p = CHARINDEX(',', @rest)
    WHILE @p > 0
    BEGIN
        SET @pair = SUBSTRING(@rest, 1, @p - 1)
        SET @rest = SUBSTRING(@rest, @p + 1, LEN(@rest))
        SET @u = CHARINDEX('_', @pair)
        IF @u > 1
            INSERT INTO @exams (ExamID, ExamType)
            VALUES (CONVERT(bigint, SUBSTRING(@pair, 1, @u - 1)), CONVERT(int, SUBSTRING(@pair, @u + 1, LEN(@pair))))
        SET @p = CHARINDEX(',', @rest)
    END

    IF EXISTS (SELECT 1 FROM Register_TrainingExam a JOIN @exams b ON b.ExamID = a.ExamID WHERE a.TrainingCategoryID <> @ID)
    BEGIN
        SELECT TOP 1 a.ExamID FROM Register_TrainingExam a JOIN @exams b ON b.ExamID = a.ExamID
        WHERE a.TrainingCategoryID <> @ID ORDER BY a.ExamID
        RETURN -3
    END

    BEGIN TRY
        BEGIN TRAN
        IF @ID = 0
        BEGIN
            INSERT INTO Register_TrainingCategory (TrainingCode, TrainingName, TrainingFullName, TrainingEnterprise,
                CertificateName, CertificateNameSecond, CertificatePrefix, Certificatelength, FileCard, TeacherIDs,
                aMSignInTime, aMSignOffTime, pMSignInTime, pMSignOffTime, nightSignInTime, nightSignOffTime,
                IsShow, CreateUserID, CreateDate, UpdateUserID, UpdateDate)
            VALUES (@TrainingCode, @TrainingName, @TrainingFullName, @TrainingEnterprise,
                @CertificateName, @CertificateNameSecond, @CertificatePrefix, @Certificatelength, @FileCard, @TeacherIDS,
                @aMSignInTime, @aMSignOffTime, @pMSignInTime, @pMSignOffTime, @nightSignInTime, @nightSignOffTime,
                1, @UpdateUserID, GETDATE(), @UpdateUserID, GETDATE())
            SET @ID = SCOPE_IDENTITY()
        END
        ELSE
            UPDATE Register_TrainingCategory SET TrainingCode = @TrainingCode, TrainingName = @TrainingName,
                TrainingFullName = @TrainingFullName, TrainingEnterprise = @TrainingEnterprise,
                CertificateName = @CertificateName, CertificateNameSecond = @CertificateNameSecond,
                CertificatePrefix = @CertificatePrefix, Certificatelength = @Certificatelength, FileCard = @FileCard,
                TeacherIDs = @TeacherIDS, aMSignInTime = @aMSignInTime, aMSignOffTime = @aMSignOffTime,
                pMSignInTime = @pMSignInTime, pMSignOffTime = @pMSignOffTime,
                nightSignInTime = @nightSignInTime, nightSignOffTime = @nightSignOffTime,
                UpdateUserID = @UpdateUserID, UpdateDate = GETDATE()
            WHERE ID = @ID

        DELETE Register_TrainingExam WHERE TrainingCategoryID = @ID
        INSERT INTO Register_TrainingExam (TrainingCategoryID, ExamID, ExamType)
        SELECT @ID, ExamID, ExamType FROM @exams
        COMMIT TRAN
    END TRY
    BEGIN CATCH
        ROLLBACK TRAN
        DECLARE @mess nvarchar(200)
        SET @mess = error_message()
        RAISERROR (@mess, 16, 1)
        RETURN -1
    END CATCH
    RETURN 0
END
GO

-- 保存主题活动（@ID 为0时新增，并建申报记录）及 @ItemStr 中的明细：
-- <root><item ID="" City="" AreaName="" Content="" ContentDate="" OtherUnit="" ItemType="" Contacter="" Telephone="" />...</root>
-- 有ID的修改，无ID的新增（空行不计），不在列表中的删除；结果表为活动ID
CREATE PROCEDURE Register_ThemeActivitySave
    @ID bigint,
    @CompanyName nvarchar(50),
    @ConstructionQuality nvarchar(20),
    @CompanyAddress nvarchar(100),
    @PostCode nvarchar(10),
    @Contact nvarchar(20),
    @Tel nvarchar(20),
    @Mobile nvarchar(30),
    @ResourceID bigint,
    @CreateUserID bigint,
    @ItemStr nvarchar(max)
AS
BEGIN
    DECLARE @items TABLE (ID bigint, City nvarchar(50), AreaName nvarchar(100), Content nvarchar(1000),
        ContentDate nvarchar(50), OtherUnit nvarchar(200), ItemType nvarchar(20), Contacter nvarchar(50), Telephone nvarchar(50))
    DECLARE @ResourceActivityID bigint, @x xml

    SET @x = @ItemStr
    INSERT INTO @items (ID, City, AreaName, Content, ContentDate, OtherUnit, ItemType, Contacter, Telephone)
    SELECT ISNULL(CONVERT(bigint, NULLIF(T.c.value('@ID', 'nvarchar(20)'), '')), 0),
        T.c.value('@City', 'nvarchar(50)'), T.c.value('@AreaName', 'nvarchar(100)'), T.c.value('@Content', 'nvarchar(1000)'),
        T.c.value('@ContentDate', 'nvarchar(50)'), T.c.value('@OtherUnit', 'nvarchar(200)'), T.c.value('@ItemType', 'nvarchar(20)'),
        T.c.value('@Contacter', 'nvarchar(50)'), T.c.value('@Telephone', 'nvarchar(50)')
    FROM @x.nodes('/root/item') T(c)
    DELETE @items
    WHERE ID = 0 AND City + AreaName + Content + ContentDate + OtherUnit + ItemType + Contacter + Telephone = ''

    BEGIN TRY
        BEGIN TRAN
        IF @ID = 0
        BEGIN
            INSERT INTO Register_WebResourceActivity (ResourceID, MemberID, [status], EntName, CreateDate)
            VALUES (@ResourceID, @CreateUserID, 1, @CompanyName, GETDATE())
            SET @ResourceActivityID = SCOPE_IDENTITY()
            INSERT INTO Register_ThemeActivity (WebResourceActivityID, CompanyName, ConstructionQuality, CompanyAddress,
                PostCode, Contact, Tel, Mobile, CreateUserID, CreateDate)
            VALUES (@ResourceActivityID, @CompanyName, @ConstructionQuality, @CompanyAddress,
                @PostCode, @Contact, @Tel, @Mobile, @CreateUserID, GETDATE())
            SET @ID = SCOPE_IDENTITY()
        END
        ELSE
            UPDATE Register_ThemeActivity SET CompanyName = @CompanyName, ConstructionQuality = @ConstructionQuality,
                CompanyAddress = @CompanyAddress, PostCode = @PostCode, Contact = @Contact, Tel = @Tel, Mobile = @Mobile
            WHERE ID = @ID

        DELETE Register_ThemeActivityItem
        WHERE ThemeActivityID = @ID AND ID NOT IN (SELECT ID FROM @items WHERE ID > 0)

        UPDATE a SET City = b.City, AreaName = b.AreaName, Content = b.Content,
            ContentDate = CASE WHEN b.ContentDate = '' THEN NULL ELSE CONVERT(datetime, b.ContentDate) END,
            OtherUnit = b.OtherUnit, ItemType = CASE WHEN b.ItemType = '' THEN NULL ELSE CONVERT(int, b.ItemType) END,
            Contacter = b.Contacter, Telephone = b.Telephone
        FROM Register_ThemeActivityItem a JOIN @items b ON b.ID = a.ID
        WHERE a.ThemeActivityID = @ID

        INSERT INTO Register_ThemeActivityItem (ThemeActivityID, City, AreaName, Content, ContentDate, OtherUnit, ItemType, Contacter, Telephone)
        SELECT @ID, City, AreaName, Content, CASE WHEN ContentDate = '' THEN NULL ELSE CONVERT(datetime, ContentDate) END,
            OtherUnit, CASE WHEN ItemType = '' THEN NULL ELSE CONVERT(int, ItemType) END, Contacter, Telephone
        FROM @items WHERE ID = 0
        COMMIT TRAN
    END TRY
    BEGIN CATCH
        ROLLBACK TRAN
        DECLARE @mess nvarchar(200)
        SET @mess = error_message()
        RAISERROR (@mess, 16, 1)
        RETURN -1
    END CATCH
    SELECT @ID AS ID
    RETURN 0
END
GO

-- 复制上次申报的项目：取会员 @MemberID 在 @developId 之前最近的申报
-- @type 为1时替换本次项目，否则只加本次没有的项目名称；无上次申报返回 -1
CREATE PROCEDURE Register_CompanyProject_Copy
    @MemberID int,
    @developId int,
    @type int
AS
BEGIN
    DECLARE @oldId bigint
    SELECT TOP 1 @oldId = a.ID FROM Register_CompanyDeveloperInfo a
        JOIN Register_WebResourceActivity b ON b.ID = a.WebResourceActivityID
    WHERE b.MemberID = @MemberID AND a.ID < @developId
    ORDER BY a.ID DESC
    IF @oldId IS NULL
        RETURN -1

    IF @type = 1
        DELETE Register_CompanyProject WHERE developId = @developId

    INSERT INTO Register_CompanyProject (developId, ProjectName, Province, City, Address, SonProperty, RewardInfo,
        QwnersCommittee, CostType, CostPercent, Remark, CreateDate)
    SELECT @developId, o.ProjectName, o.Province, o.City, o.Address, o.SonProperty, o.RewardInfo,
        o.QwnersCommittee, o.CostType, o.CostPercent, o.Remark, GETDATE()
    FROM Register_CompanyProject o
    WHERE o.developId = @oldId
        AND NOT EXISTS (SELECT 1 FROM Register_CompanyProject n WHERE n.developId = @developId AND n.ProjectName = o.ProjectName)
    ORDER BY o.ID
    RETURN 0
END
GO

-- 上次申报（@ActivityID 活动中 @developId 之前最近的一次）中本次没有或有变化的项目
-- （比较名称、区域、地址、物业类型、获奖）
CREATE PROCEDURE Register_CompanyProject_Diff
    @ActivityID int,
    @developId int
AS
BEGIN
    DECLARE @MemberID bigint, @oldId bigint
    SELECT @MemberID = MemberID FROM Register_WebResourceActivity WHERE ID = @ActivityID
    SELECT TOP 1 @oldId = a.ID FROM Register_CompanyDeveloperInfo a
        JOIN Register_WebResourceActivity b ON b.ID = a.WebResourceActivityID
    WHERE b.MemberID = @MemberID AND a.ID < @developId
    ORDER BY a.ID DESC

    SELECT o.* FROM Register_CompanyProject o
    WHERE o.developId = @oldId
        AND NOT EXISTS (SELECT 1 FROM Register_CompanyProject n
            WHERE n.developId = @developId AND n.ProjectName = o.ProjectName
                AND ISNULL(n.Province, '') = ISNULL(o.Province, '') AND ISNULL(n.City, '') = ISNULL(o.City, '')
                AND ISNULL(n.Address, '') = ISNULL(o.Address, '') AND ISNULL(n.SonProperty, '') = ISNULL(o.SonProperty, '')
                AND ISNULL(n.RewardInfo, '') = ISNULL(o.RewardInfo, ''))
    ORDER BY o.ID
END
GO

-- 保存评审费用明细（@ID 为0时新增），结果表为保存后的记录；报名不存在返回 -9010 及 @ErrMsg
CREATE PROCEDURE Register_Review_RatePaySave
    @ID bigint,
    @ReviewRegistID bigint,
    @PayMoney decimal(18,2),
    @PayDate datetime,
    @BillNo varchar(50),
    @Remark nvarchar(500),
    @CreateUserID bigint,
    @ErrMsg nvarchar(200) OUTPUT
AS
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Register_ReviewRegister WHERE ID = @ReviewRegistID)
    BEGIN
        SET @ErrMsg = N'评审报名不存在'
        RETURN -9010
    END
    IF @ID = 0
    BEGIN
        INSERT INTO Register_ReviewRatePayList (ReviewRegistID, PayMoney, PayDate, BillNo, Remark, CreateUserID, CreateDate)
        VALUES (@ReviewRegistID, @PayMoney, @PayDate, @BillNo, @Remark, @CreateUserID, GETDATE())
        SET @ID = SCOPE_IDENTITY()
    END
    ELSE
        UPDATE Register_ReviewRatePayList SET PayMoney = @PayMoney, PayDate = @PayDate, BillNo = @BillNo, Remark = @Remark
        WHERE ID = @ID AND ReviewRegistID = @ReviewRegistID
    SELECT * FROM Register_ReviewRatePayList WHERE ID = @ID
    RETURN 0
END
GO
