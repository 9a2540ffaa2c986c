-- Company member projects: paging of the new (中物协) and Wuhan projects.
-- @PageIndex counts from 0; @Condition is ' and ...' on the project (a) or its member (b);
-- @OrderBy is a column list without ORDER BY. First table: the page, second: the total count.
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
