-- 会员单位项目：中物协项目、武汉项目分页
-- @PageIndex 从0起；@Condition 为 ' and ...'（项目 a 或会员单位 b）；@OrderBy 不含 ORDER BY
-- 第一个表为当页记录，第二个表为总数
CREATE PROCEDURE Register_CompanyMemberNewProject_GetByQuery
    @PageIndex int,
    @PageSize int,
    @Condition nvarchar(1000),
    @OrderBy nvarchar(250)
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    IF ISNULL(@OrderBy, '') = ''
        SET @OrderBy = 'a.ID'
    SET @sql = 'select * from (select row_number() over (order by ' + @OrderBy + ') rowIndex, a.*, b.CompanyName'
        + ' from Register_CompanyMemberNewProject a left join Register_CompanyMember b on b.ID = a.CompanyMemberId'
        + ' where 1=1 ' + ISNULL(@Condition, '') + ') list'
        + ' where list.rowIndex between ' + CONVERT(varchar(10), @PageIndex * @PageSize + 1)
        + ' and ' + CONVERT(varchar(10), (@PageIndex + 1) * @PageSize) + ' order by list.rowIndex;'
        + ' select count(*) from Register_CompanyMemberNewProject a left join Register_CompanyMember b on b.ID = a.CompanyMemberId'
        + ' where 1=1 ' + ISNULL(@Condition, '')
    exec(@sql)
END
GO

CREATE PROCEDURE Register_CompanyMemberWuhProject_GetByQuery
    @PageIndex int,
    @PageSize int,
    @Condition nvarchar(1000),
    @OrderBy nvarchar(250)
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    IF ISNULL(@OrderBy, '') = ''
        SET @OrderBy = 'a.ID'
    SET @sql = 'select * from (select row_number() over (order by ' + @OrderBy + ') rowIndex, a.*, b.CompanyName'
        + ' from Register_CompanyMemberWuhProject a left join Register_CompanyMember b on b.ID = a.CompanyMemberId'
        + ' where 1=1 ' + ISNULL(@Condition, '') + ') list'
        + ' where list.rowIndex between ' + CONVERT(varchar(10), @PageIndex * @PageSize + 1)
        + ' and ' + CONVERT(varchar(10), (@PageIndex + 1) * @PageSize) + ' order by list.rowIndex;'
        + ' select count(*) from Register_CompanyMemberWuhProject a left join Register_CompanyMember b on b.ID = a.CompanyMemberId'
        + ' where 1=1 ' + ISNULL(@Condition, '')
    exec(@sql)
END
GO
