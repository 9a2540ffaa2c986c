-- 会员单位状态日志：按所给ID各写一条 Register_CompanyMember_StatusLog
-- @MemberIDs：会员ID，逗号分隔，取该会员最新的状态记录（@StatusType 为2、3时取理事申请，否则取 Register_CompanyMember_Status）
-- @StatusIDs：上述状态记录的ID，逗号分隔
-- 状态名称由 @StatusType 和 @Status 得出
CREATE PROCEDURE [Register_CompanyMember_StatusLog_Save]
    @MemberIDs nvarchar(4000) = NULL,
    @StatusIDs nvarchar(4000) = NULL,
    @StatusType int = 1,
    @Status int = 0,
    @CheckUserID bigint = 0,
    @CheckRemark nvarchar(500) = NULL
AS
BEGIN
    DECLARE @rest nvarchar(4000)
    DECLARE @item nvarchar(4000)
    DECLARE @pos int
    DECLARE @id bigint
    DECLARE @MemberID bigint
    DECLARE @StatusID bigint
    DECLARE @Name nvarchar(50)
    DECLARE @byMember int

    SET @StatusType = ISNULL(@StatusType, 1)
    SET @Status = ISNULL(@Status, 0)
    SET @CheckUserID = ISNULL(@CheckUserID, 0)
    SET @CheckRemark = ISNULL(@CheckRemark, '')

    IF (@StatusType = 2 OR @StatusType = 3)
    BEGIN
        SET @Name = CASE @Status
            WHEN 0 THEN N'未提交'
            WHEN 1 THEN N'已提交待初审'
            WHEN 2 THEN N'初审未通过'
            WHEN 3 THEN N'待上传自荐表'
            WHEN 4 THEN N'待理事会讨论'
            WHEN 5 THEN N'理事会未通过'
            WHEN 6 THEN N'待缴会费'
            WHEN 7 THEN N'已收会费'
            ELSE N'未提交' END
    END
    ELSE
    BEGIN
        SET @Name = CASE @Status
            WHEN 0 THEN N'未提交'
            WHEN 1 THEN N'已提交待初审'
            WHEN 2 THEN N'初审通过'
            WHEN 3 THEN N'初审不通过'
            WHEN 4 THEN N'已付款'
            WHEN 5 THEN N'总会已收款'
            WHEN 6 THEN N'已入会'
            WHEN 7 THEN N'已入会'
            ELSE N'' END
    END

    IF (ISNULL(@MemberIDs, '') <> '')
    BEGIN
        SET @byMember = 1
        SET @rest = @MemberIDs + ','
    END
    ELSE
    BEGIN
        SET @byMember = 0
        SET @rest = ISNULL(@StatusIDs, '') + ','
    END

    WHILE (CHARINDEX(',', @rest) > 0)
    BEGIN
        SET @pos = CHARINDEX(',', @rest)
        SET @item = REPLACE(SUBSTRING(@rest, 1, @pos - 1), ' ', '')
        SET @rest = SUBSTRING(@rest, @pos + 1, 4000)

        IF (@item <> '' AND ISNUMERIC(@item) = 1)
        BEGIN
            SET @id = CONVERT(bigint, @item)
            SET @MemberID = NULL
            SET @StatusID = NULL

            IF (@byMember = 1)
            BEGIN
                SET @MemberID = @id
                IF (@StatusType = 2 OR @StatusType = 3)
                BEGIN
                    SELECT @StatusID = MAX(ID) FROM Register_CompanyMemberRecommen WHERE MemberID = @id
                END
                ELSE
                BEGIN
                    SELECT @StatusID = MAX(ID) FROM Register_CompanyMember_Status WHERE MemberID = @id
                END
            END
            ELSE
            BEGIN
                SET @StatusID = @id
                IF (@StatusType = 2 OR @StatusType = 3)
                BEGIN
                    SELECT @MemberID = MemberID FROM Register_CompanyMemberRecommen WHERE ID = @id
                END
                ELSE
                BEGIN
                    SELECT @MemberID = MemberID FROM Register_CompanyMember_Status WHERE ID = @id
                END
            END

            INSERT INTO Register_CompanyMember_StatusLog(MemberID, StatusID, StatusType, Status, StatusName, CheckUserID, CheckDate, CheckRemark)
            VALUES (ISNULL(@MemberID, 0), ISNULL(@StatusID, 0), @StatusType, @Status, @Name, @CheckUserID, GETDATE(), @CheckRemark)
        END
    END
END
GO
