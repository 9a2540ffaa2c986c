-- 报名缴费、培训讲师

-- 报名缴费：MemberRegisterTrainingClassID 同时存报名ID（供 MemberRegisterPayment.Query 关联）
-- 状态：1 已收，2 已冲红，3 冲红记录，4 冲红后重收；不允许时抛出错误信息
CREATE PROCEDURE Register_MemberRegisterPaymentAdd
    @MemberRegisterID bigint,
    @TrainingClassID varchar(50),
    @PaidBalance decimal(18,2),
    @BookBalance decimal(18,2),
    @SquareType int,
    @BillNo varchar(50),
    @OccurDate smalldatetime,
    @Remark varchar(500),
    @UserID bigint
AS
BEGIN
    DECLARE @MemberID bigint
    IF NOT EXISTS (SELECT 1 FROM Register_MemberRegister WHERE ID = @MemberRegisterID)
    BEGIN
        RAISERROR(N'报名记录不存在', 16, 1)
        RETURN -9011
    END
    IF ISNULL(@PaidBalance, 0) <= 0
    BEGIN
        RAISERROR(N'缴费金额必须大于0', 16, 1)
        RETURN -9012
    END
    IF ISNULL(@BillNo, '') <> '' AND EXISTS (SELECT 1 FROM Register_MemberRegisterPayment WHERE BillNo = @BillNo AND Status = 1)
    BEGIN
        RAISERROR(N'票据号已使用', 16, 1)
        RETURN -9013
    END
    SELECT @MemberID = MemberID FROM Register_MemberRegister WHERE ID = @MemberRegisterID
    BEGIN TRY
        BEGIN TRAN
        INSERT INTO Register_MemberRegisterPayment(MemberRegisterID, MemberRegisterTrainingClassID, TrainingClassID, MemberID,
            PaidBalance, BookBalance, SquareType, BillNo, OccurDate, Remark, Status, UserID)
        VALUES (@MemberRegisterID, @MemberRegisterID, NULLIF(@TrainingClassID, ''), @MemberID,
            @PaidBalance, ISNULL(@BookBalance, 0), @SquareType, @BillNo, ISNULL(@OccurDate, getdate()), @Remark, 1, @UserID)
        UPDATE Register_MemberRegister SET PaidBalance = ISNULL(PaidBalance, 0) + @PaidBalance WHERE ID = @MemberRegisterID
        COMMIT TRAN
    END TRY
    BEGIN CATCH
        ROLLBACK TRAN
        DECLARE @mess nvarchar(200)
        SET @mess = error_message()
        RAISERROR(@mess, 16, 1)
    END CATCH
END
GO

-- 冲红：写一条金额为负的冲红记录，原记录标为已冲红
CREATE PROCEDURE Register_MemberRegisterPaymentCancel
    @MemberRegisterPaymentID bigint,
    @UserID bigint
AS
BEGIN
    DECLARE @Status int, @MemberRegisterID bigint, @PaidBalance decimal(18,2)
    SELECT @Status = Status, @MemberRegisterID = MemberRegisterID, @PaidBalance = PaidBalance
    FROM Register_MemberRegisterPayment WHERE ID = @MemberRegisterPaymentID
    IF @Status IS NULL
    BEGIN
        RAISERROR(N'缴费记录不存在', 16, 1)
        RETURN -9011
    END
    IF @Status <> 1
    BEGIN
        RAISERROR(N'只有已收款的记录才能冲正', 16, 1)
        RETURN -9012
    END
    BEGIN TRY
        BEGIN TRAN
        INSERT INTO Register_MemberRegisterPayment(MemberRegisterID, MemberRegisterTrainingClassID, TrainingClassID, MemberID,
            PaidBalance, BookBalance, SquareType, SubjectCode, BillNo, OccurDate, Remark, Status, OriginalID, UserID)
        SELECT MemberRegisterID, MemberRegisterTrainingClassID, TrainingClassID, MemberID,
            -PaidBalance, -BookBalance, SquareType, SubjectCode, BillNo, getdate(), N'冲正', 3, ID, @UserID
        FROM Register_MemberRegisterPayment WHERE ID = @MemberRegisterPaymentID
        UPDATE Register_MemberRegisterPayment SET Status = 2 WHERE ID = @MemberRegisterPaymentID
        UPDATE Register_MemberRegister SET PaidBalance = ISNULL(PaidBalance, 0) - @PaidBalance WHERE ID = @MemberRegisterID
        COMMIT TRAN
    END TRY
    BEGIN CATCH
        ROLLBACK TRAN
        DECLARE @mess nvarchar(200)
        SET @mess = error_message()
        RAISERROR(@mess, 16, 1)
    END CATCH
END
GO

-- 重收：冲红后的缴费重新收取
CREATE PROCEDURE Register_MemberRegisterPaymentRePay
    @ID bigint,
    @UserID bigint
AS
BEGIN
    DECLARE @Status int, @MemberRegisterID bigint, @PaidBalance decimal(18,2)
    SELECT @Status = Status, @MemberRegisterID = MemberRegisterID, @PaidBalance = PaidBalance
    FROM Register_MemberRegisterPayment WHERE ID = @ID
    IF @Status IS NULL
    BEGIN
        RAISERROR(N'缴费记录不存在', 16, 1)
        RETURN -9011
    END
    IF @Status <> 2
    BEGIN
        RAISERROR(N'只有已冲正的记录才能重收', 16, 1)
        RETURN -9012
    END
    BEGIN TRY
        BEGIN TRAN
        INSERT INTO Register_MemberRegisterPayment(MemberRegisterID, MemberRegisterTrainingClassID, TrainingClassID, MemberID,
            PaidBalance, BookBalance, SquareType, SubjectCode, BillNo, OccurDate, Remark, Status, OriginalID, UserID)
        SELECT MemberRegisterID, MemberRegisterTrainingClassID, TrainingClassID, MemberID,
            PaidBalance, BookBalance, SquareType, SubjectCode, BillNo, getdate(), Remark, 1, ID, @UserID
        FROM Register_MemberRegisterPayment WHERE ID = @ID
        UPDATE Register_MemberRegisterPayment SET Status = 4 WHERE ID = @ID
        UPDATE Register_MemberRegister SET PaidBalance = ISNULL(PaidBalance, 0) + @PaidBalance WHERE ID = @MemberRegisterID
        COMMIT TRAN
    END TRY
    BEGIN CATCH
        ROLLBACK TRAN
        DECLARE @mess nvarchar(200)
        SET @mess = error_message()
        RAISERROR(@mess, 16, 1)
    END CATCH
END
GO

-- 讲师分页：@PageIndex 从0起；@Condition 为 ' and ...'（讲师表 a）；@OrderBy 不含 ORDER BY
-- 第一个表为当页记录，第二个表为总数
CREATE PROCEDURE Register_TrainingTeacher_GetByQuery
    @PageIndex int,
    @PageSize int,
    @Condition nvarchar(1000),
    @OrderBy nvarchar(250)
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    IF ISNULL(@OrderBy, '') = ''
        SET @OrderBy = 'a.ID'
    SET @sql = 'select * from (select row_number() over (order by ' + @OrderBy + ') rowIndex, a.*'
        + ' from Register_TrainingTeacher a where 1=1 ' + ISNULL(@Condition, '') + ') list'
        + ' where list.rowIndex between ' + CONVERT(varchar(10), @PageIndex * @PageSize + 1)
        + ' and ' + CONVERT(varchar(10), (@PageIndex + 1) * @PageSize) + ' order by list.rowIndex;'
        + ' select count(*) from Register_TrainingTeacher a where 1=1 ' + ISNULL(@Condition, '')
    exec(@sql)
END
GO

-- 讲师课程：@CourseStr 为课程ID，逗号分隔，替换讲师原有课程（不存在的课程不计）
CREATE PROCEDURE Register_TeacherCourseSave
    @ID bigint,
    @CourseStr text
AS
BEGIN
    DECLARE @str varchar(max), @pos int, @item varchar(50), @CourseID bigint
    IF NOT EXISTS (SELECT 1 FROM Register_TrainingTeacher WHERE ID = @ID)
    BEGIN
        RAISERROR(N'讲师不存在', 16, 1)
        RETURN -9011
    END
    SET @str = ISNULL(CONVERT(varchar(max), @CourseStr), '') + ','
    BEGIN TRY
        BEGIN TRAN
        DELETE Register_TeacherCourse WHERE TeacherID = @ID
        WHILE LEN(@str) > 0
        BEGIN
            SET @pos = CHARINDEX(',', @str)
            SET @item = LTRIM(RTRIM(SUBSTRING(@str, 1, @pos - 1)))
            SET @str = SUBSTRING(@str, @pos + 1, LEN(@str))
            IF ISNUMERIC(@item) = 1
            BEGIN
                SET @CourseID = CONVERT(bigint, @item)
                IF NOT EXISTS (SELECT 1 FROM Register_TeacherCourse WHERE TeacherID = @ID AND CourseID = @CourseID)
                    INSERT INTO Register_TeacherCourse(TeacherID, CourseID)
                    SELECT @ID, ID FROM Register_Course WHERE ID = @CourseID
            END
        END
        COMMIT TRAN
    END TRY
    BEGIN CATCH
        ROLLBACK TRAN
        DECLARE @mess nvarchar(200)
        SET @mess = error_message()
        RAISERROR(@mess, 16, 1)
    END CATCH
END
GO
