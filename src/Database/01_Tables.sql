CREATE TABLE [CRM_MessageSend] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MessageID] bigint NULL,
    [Destination] varchar(50) NULL,
    [MessageContent] nvarchar(max) NULL,
    [SendTime] datetime NULL
);
GO

CREATE TABLE [Public_Info] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [Province] nvarchar(50) NULL,
    [City] nvarchar(50) NULL
);
GO

CREATE TABLE [Register_ClassSystemUser] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ClassID] bigint NULL,
    [UserID] bigint NULL
);
GO

CREATE TABLE [Register_CompanyDeveloperInfo] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [WebResourceActivityID] bigint NULL,
    [CompanyName] nvarchar(200) NULL,
    [MemberType] int NULL,
    [ContactAddress] nvarchar(500) NULL,
    [PostCode] nvarchar(20) NULL,
    [CompanyProvince] nvarchar(50) NULL,
    [CompanyCity] nvarchar(50) NULL,
    [Committee] nvarchar(100) NULL,
    [Fax] nvarchar(50) NULL,
    [WebSite] nvarchar(500) NULL,
    [CorporationCode] nvarchar(50) NULL,
    [RegisterType] nvarchar(50) NULL,
    [CompanyCategory] nvarchar(200) NULL,
    [ConstructionQuality] nvarchar(100) NULL,
    [FoundDate] datetime NULL,
    [RegAddress] nvarchar(200) NULL,
    [AccountPhone] nvarchar(200) NULL,
    [Corporation] nvarchar(50) NULL,
    [Corporationjob] nvarchar(200) NULL,
    [CorporationMobile] nvarchar(50) NULL,
    [Telephone] nvarchar(50) NULL,
    [GeneralManager] nvarchar(50) NULL,
    [ManagerJob] nvarchar(200) NULL,
    [ManagerMobile] nvarchar(50) NULL,
    [ManagerPhone] nvarchar(50) NULL,
    [ManagerMail] nvarchar(100) NULL,
    [ContactName] nvarchar(50) NULL,
    [ContactJob] nvarchar(200) NULL,
    [ContactOtherJobTitle] nvarchar(500) NULL,
    [ContactTelephone] nvarchar(50) NULL,
    [ContactMobile] nvarchar(50) NULL,
    [ContactMail] nvarchar(100) NULL,
    [OtherContact] nvarchar(max) NULL,
    [CompanyRange] int NULL,
    [Relation] int NULL,
    [Honor] nvarchar(2000) NULL,
    [MainBusiness] nvarchar(4000) NULL,
    [SecondBusiness] nvarchar(4000) NULL,
    [BusinessScope] nvarchar(1000) NULL,
    [InvestCountry] nvarchar(200) NULL,
    [EmployeeNum] int NULL,
    [PropertyManagerNum] int NULL,
    [RunManagerNum] int NULL,
    [TopManagerNum] int NULL,
    [ManageDirectorNum] int NULL,
    [ManagerNum] int NULL,
    [OperatorNum] int NULL,
    [MaintainNum] int NULL,
    [OrderManageNum] int NULL,
    [CleanerNum] int NULL,
    [GreenerNum] int NULL,
    [OtherWorkerNum] int NULL,
    [DoctorNum] int NULL,
    [MasterNum] int NULL,
    [CollegerNum] int NULL,
    [JuniorCollegeNum] int NULL,
    [SecondaryNum] int NULL,
    [UnderHighSchoolNum] int NULL,
    [ManagerProjectNum] int NULL,
    [ManagerProjectArea] decimal(18,2) NULL,
    [HouseProjectNum] int NULL,
    [HouseProjectArea] decimal(18,2) NULL,
    [MutipleFloorArea] decimal(18,2) NULL,
    [HighFloorArea] decimal(18,2) NULL,
    [OneFloorArea] decimal(18,2) NULL,
    [OfficeNum] int NULL,
    [OfficeArea] decimal(18,2) NULL,
    [IndustryNum] int NULL,
    [IndustryArea] decimal(18,2) NULL,
    [OtherProjectNum] int NULL,
    [OtherProjectArea] decimal(18,2) NULL,
    [SchoolNum] int NULL,
    [SchoolArea] decimal(18,2) NULL,
    [HospitalNum] int NULL,
    [HospitalArea] decimal(18,2) NULL,
    [BusinessNum] int NULL,
    [BusinessArea] decimal(18,2) NULL,
    [ArenaNum] int NULL,
    [ArenaArea] decimal(18,2) NULL,
    [OtherNum] int NULL,
    [OtherArea] decimal(18,2) NULL,
    [ConsultantNum] int NULL,
    [ConsultantArea] decimal(18,2) NULL,
    [DemonstrationNum] int NULL,
    [DemonstrationCountryNum] int NULL,
    [DemonstrationProvinceNum] int NULL,
    [OutMaintainNum] int NULL,
    [OutMaintainArea] decimal(18,2) NULL,
    [OutMaintainerNum] int NULL,
    [OutOrderManageNum] int NULL,
    [OutOrderManageArea] decimal(18,2) NULL,
    [OutOrderManagerNum] int NULL,
    [OutCleanNum] int NULL,
    [OutCleanArea] decimal(18,2) NULL,
    [OutCleanerNum] int NULL,
    [OutGreenNum] int NULL,
    [OutGreenArea] decimal(18,2) NULL,
    [OutGreenerNum] int NULL,
    [RegisteredCapital] decimal(18,2) NULL,
    [TotalCapital] decimal(18,2) NULL,
    [YearCapital] decimal(18,2) NULL,
    [ManageCapital] decimal(18,2) NULL,
    [RunCapital] decimal(18,2) NULL,
    [MaintainCapital] decimal(18,2) NULL,
    [OtherCapital] decimal(18,2) NULL,
    [RunCost] decimal(18,2) NULL,
    [TotalProfit] decimal(18,2) NULL,
    [YearProfit] decimal(18,2) NULL,
    [YearTaxation] decimal(18,2) NULL,
    [SatisfiedFrequency] int NULL,
    [SatisfiedFrequencyOther] nvarchar(200) NULL,
    [SatisfiedContent] nvarchar(200) NULL,
    [SatisfiedContentOther] nvarchar(200) NULL,
    [SatisfiedSample] decimal(18,2) NULL,
    [EvaluatOrganization] int NULL,
    [EvaluatOrganizationOther] nvarchar(200) NULL,
    [CompanyInfoFile] nvarchar(200) NULL,
    [SatisfiedFile] nvarchar(200) NULL,
    [BankFile] nvarchar(200) NULL,
    [LogoFile] nvarchar(200) NULL,
    [CompanyInfo] nvarchar(max) NULL,
    [Remark] nvarchar(500) NULL,
    [IsApplyGood] int NULL,
    [GoodReason] nvarchar(max) NULL,
    [ServCollRate] decimal(18,2) NULL,
    [RenewalRate] decimal(18,2) NULL,
    [ReserveArea] decimal(18,2) NULL,
    [SecurityArea] decimal(18,2) NULL,
    [DonationCapital] decimal(18,2) NULL,
    [CreateUserID] bigint NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_CompanyHonorRalvario] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [CompanyMemberID] bigint NULL,
    [RespectName] nvarchar(200) NULL,
    [Degree] nvarchar(100) NULL,
    [DepartName] nvarchar(200) NULL,
    [OnTime] datetime NULL
);
GO

CREATE TABLE [Register_CompanyMember] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberID] bigint NULL,
    [StatusID] bigint NULL,
    [MemberNo] nvarchar(50) NULL,
    [CompanyName] nvarchar(200) NULL,
    [MemberType] int NULL,
    [ContactAddress] nvarchar(500) NULL,
    [PostCode] nvarchar(20) NULL,
    [CompanyProvince] nvarchar(50) NULL,
    [CompanyCity] nvarchar(50) NULL,
    [Committee] nvarchar(100) NULL,
    [Fax] nvarchar(50) NULL,
    [WebSite] nvarchar(500) NULL,
    [CorporationCode] nvarchar(50) NULL,
    [RegisterType] nvarchar(50) NULL,
    [CompanyCategory] nvarchar(200) NULL,
    [ConstructionQuality] nvarchar(100) NULL,
    [FoundDate] datetime NULL,
    [RegAddress] nvarchar(200) NULL,
    [AccountPhone] nvarchar(200) NULL,
    [Corporation] nvarchar(50) NULL,
    [Corporationjob] nvarchar(200) NULL,
    [CorporationMobile] nvarchar(50) NULL,
    [Telephone] nvarchar(50) NULL,
    [GeneralManager] nvarchar(50) NULL,
    [ManagerJob] nvarchar(200) NULL,
    [ManagerMobile] nvarchar(50) NULL,
    [ManagerPhone] nvarchar(50) NULL,
    [ManagerMail] nvarchar(100) NULL,
    [ContactName] nvarchar(50) NULL,
    [ContactJob] nvarchar(200) NULL,
    [ContactOtherJobTitle] nvarchar(500) NULL,
    [ContactTelephone] nvarchar(50) NULL,
    [ContactMobile] nvarchar(50) NULL,
    [ContactMail] nvarchar(100) NULL,
    [OtherContact] nvarchar(max) NULL,
    [CompanyRange] int NULL,
    [Relation] int NULL,
    [Honor] nvarchar(2000) NULL,
    [MainBusiness] nvarchar(4000) NULL,
    [SecondBusiness] nvarchar(4000) NULL,
    [BusinessScope] nvarchar(1000) NULL,
    [InvestCountry] nvarchar(200) NULL,
    [EmployeeNum] int NULL,
    [PropertyManagerNum] int NULL,
    [RunManagerNum] int NULL,
    [TopManagerNum] int NULL,
    [ManageDirectorNum] int NULL,
    [ManagerNum] int NULL,
    [OperatorNum] int NULL,
    [MaintainNum] int NULL,
    [OrderManageNum] int NULL,
    [CleanerNum] int NULL,
    [GreenerNum] int NULL,
    [OtherWorkerNum] int NULL,
    [DoctorNum] int NULL,
    [MasterNum] int NULL,
    [CollegerNum] int NULL,
    [JuniorCollegeNum] int NULL,
    [SecondaryNum] int NULL,
    [UnderHighSchoolNum] int NULL,
    [ManagerProjectNum] int NULL,
    [ManagerProjectArea] decimal(18,2) NULL,
    [HouseProjectNum] int NULL,
    [HouseProjectArea] decimal(18,2) NULL,
    [MutipleFloorArea] decimal(18,2) NULL,
    [HighFloorArea] decimal(18,2) NULL,
    [OneFloorArea] decimal(18,2) NULL,
    [OfficeNum] int NULL,
    [OfficeArea] decimal(18,2) NULL,
    [IndustryNum] int NULL,
    [IndustryArea] decimal(18,2) NULL,
    [OtherProjectNum] int NULL,
    [OtherProjectArea] decimal(18,2) NULL,
    [SchoolNum] int NULL,
    [SchoolArea] decimal(18,2) NULL,
    [HospitalNum] int NULL,
    [HospitalArea] decimal(18,2) NULL,
    [BusinessNum] int NULL,
    [BusinessArea] decimal(18,2) NULL,
    [ArenaNum] int NULL,
    [ArenaArea] decimal(18,2) NULL,
    [OtherNum] int NULL,
    [OtherArea] decimal(18,2) NULL,
    [ConsultantNum] int NULL,
    [ConsultantArea] decimal(18,2) NULL,
    [DemonstrationNum] int NULL,
    [DemonstrationCountryNum] int NULL,
    [DemonstrationProvinceNum] int NULL,
    [OutMaintainNum] int NULL,
    [OutMaintainArea] decimal(18,2) NULL,
    [OutMaintainerNum] int NULL,
    [OutOrderManageNum] int NULL,
    [OutOrderManageArea] decimal(18,2) NULL,
    [OutOrderManagerNum] int NULL,
    [OutCleanNum] int NULL,
    [OutCleanArea] decimal(18,2) NULL,
    [OutCleanerNum] int NULL,
    [OutGreenNum] int NULL,
    [OutGreenArea] decimal(18,2) NULL,
    [OutGreenerNum] int NULL,
    [RegisteredCapital] decimal(18,2) NULL,
    [TotalCapital] decimal(18,2) NULL,
    [YearCapital] decimal(18,2) NULL,
    [ManageCapital] decimal(18,2) NULL,
    [RunCapital] decimal(18,2) NULL,
    [MaintainCapital] decimal(18,2) NULL,
    [OtherCapital] decimal(18,2) NULL,
    [RunCost] decimal(18,2) NULL,
    [TotalProfit] decimal(18,2) NULL,
    [YearProfit] decimal(18,2) NULL,
    [YearTaxation] decimal(18,2) NULL,
    [SatisfiedFrequency] int NULL,
    [SatisfiedFrequencyOther] nvarchar(200) NULL,
    [SatisfiedContent] nvarchar(200) NULL,
    [SatisfiedContentOther] nvarchar(200) NULL,
    [SatisfiedSample] decimal(18,2) NULL,
    [EvaluatOrganization] int NULL,
    [EvaluatOrganizationOther] nvarchar(200) NULL,
    [CompanyInfoFile] nvarchar(200) NULL,
    [SatisfiedFile] nvarchar(200) NULL,
    [BankFile] nvarchar(200) NULL,
    [LogoFile] nvarchar(200) NULL,
    [CompanyInfo] nvarchar(max) NULL,
    [Remark] nvarchar(500) NULL,
    [CreateUserID] bigint NULL,
    [CreateDate] datetime DEFAULT getdate(),
    [UpdateUserID] bigint NULL,
    [UpdateDate] datetime NULL
);
GO

CREATE TABLE [Register_CompanyMember_Logs] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberID] bigint NULL,
    [CompanyLogs] nvarchar(max) NULL,
    [CreateUserID] bigint NULL,
    [CreateUserName] nvarchar(50) NULL,
    [Remark] nvarchar(500) NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_CompanyMember_Message] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [Title] nvarchar(200) NULL,
    [PowerType] int NULL,
    [PublishDate] datetime NULL,
    [StartDate] datetime NULL
);
GO

CREATE TABLE [Register_CompanyMember_Status] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberID] bigint NULL,
    [MemberType] int NULL,
    [MemberNo] nvarchar(50) NULL,
    [MemberDate] datetime NULL,
    [LiMemberDate] datetime NULL,
    [CLiMemberDate] datetime NULL,
    [status] int NULL,
    [GeneralStatus] int NULL,
    [RegisterType] nvarchar(50) NULL,
    [FillType] int NULL,
    [ImportType] int NULL,
    [SubmitDate] datetime NULL,
    [CheckerUserID] bigint NULL,
    [CheckerDate] datetime NULL,
    [AuditRemark] nvarchar(500) NULL,
    [Checker2UserID] bigint NULL,
    [Checker2Date] datetime NULL,
    [FeeID] bigint NULL,
    [FeeYear] int NULL,
    [FeePrice] decimal(18,2) NULL,
    [Cost] decimal(18,2) NULL,
    [IsSend] int NULL,
    [ExpressID] bigint NULL,
    [ExpressRemark] nvarchar(500) NULL,
    [CouncilID] bigint NULL,
    [EexCouncilID] bigint NULL,
    [QuitUserID] bigint NULL,
    [QuitDate] datetime NULL,
    [QuitMemberReason] nvarchar(500) NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_CompanyMember_StatusLog] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberID] bigint NULL,
    [StatusID] bigint NULL,
    [StatusType] int NULL,
    [Status] int NULL,
    [StatusName] nvarchar(50) NULL,
    [CheckUserID] bigint NULL,
    [CheckDate] datetime DEFAULT getdate(),
    [CheckRemark] nvarchar(500) NULL
);
GO

CREATE TABLE [Register_CompanyMemberNewProject] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [CompanyMemberId] bigint NULL,
    [Province] nvarchar(50) NULL,
    [City] nvarchar(50) NULL,
    [ProjectName] nvarchar(200) NULL,
    [PropertyType] int NULL,
    [buildArea] decimal(18,2) NULL,
    [CostStandard] decimal(18,2) NULL,
    [CostPercent] decimal(18,2) NULL,
    [CostType] int NULL,
    [QwnersCommittee] int NULL
);
GO

CREATE TABLE [Register_CompanyMemberProject] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [CompanyMemberId] bigint NULL,
    [developId] bigint NULL,
    [ProjectName] nvarchar(200) NULL,
    [SonProperty] nvarchar(max) NULL,
    [RewardInfo] nvarchar(50) NULL
);
GO

CREATE TABLE [Register_CompanyMemberRecommen] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberID] bigint NULL,
    [MemberType] int NULL,
    [OrgMemberType] int NULL,
    [status] int NULL,
    [JobTitle] int NULL,
    [SubmitDate] datetime NULL,
    [CheckerUserID] bigint NULL,
    [CheckerDate] datetime NULL,
    [AuditRemark] nvarchar(1024) NULL,
    [CheckerUserID2] bigint NULL,
    [CheckerDate2] datetime NULL,
    [AuditRemark2] nvarchar(1024) NULL,
    [RecommenFile] nvarchar(1024) NULL,
    [IsSend] int NULL,
    [IsExpress] int NULL,
    [ExpressID] bigint NULL,
    [ExpressNo] nvarchar(50) NULL,
    [ExpressCompany] nvarchar(50) NULL,
    [ExpressDate] datetime NULL,
    [AcceptName] nvarchar(50) NULL,
    [AcceptAddress] nvarchar(1000) NULL,
    [ExpressUserID] bigint NULL,
    [ExpressRemark] nvarchar(500) NULL,
    [QuitMemberReason] nvarchar(500) NULL,
    [QuitDate] datetime NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_CompanyMemberRecord] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [StatusID] bigint NULL,
    [CompanyName] nvarchar(200) NULL,
    [MemberType] int NULL,
    [ContactAddress] nvarchar(500) NULL,
    [PostCode] nvarchar(20) NULL,
    [CompanyProvince] nvarchar(50) NULL,
    [CompanyCity] nvarchar(50) NULL,
    [Committee] nvarchar(100) NULL,
    [Fax] nvarchar(50) NULL,
    [WebSite] nvarchar(500) NULL,
    [CorporationCode] nvarchar(50) NULL,
    [RegisterType] nvarchar(50) NULL,
    [CompanyCategory] nvarchar(200) NULL,
    [ConstructionQuality] nvarchar(100) NULL,
    [FoundDate] datetime NULL,
    [RegAddress] nvarchar(200) NULL,
    [AccountPhone] nvarchar(200) NULL,
    [Corporation] nvarchar(50) NULL,
    [Corporationjob] nvarchar(200) NULL,
    [CorporationMobile] nvarchar(50) NULL,
    [Telephone] nvarchar(50) NULL,
    [GeneralManager] nvarchar(50) NULL,
    [ManagerJob] nvarchar(200) NULL,
    [ManagerMobile] nvarchar(50) NULL,
    [ManagerPhone] nvarchar(50) NULL,
    [ManagerMail] nvarchar(100) NULL,
    [ContactName] nvarchar(50) NULL,
    [ContactJob] nvarchar(200) NULL,
    [ContactOtherJobTitle] nvarchar(500) NULL,
    [ContactTelephone] nvarchar(50) NULL,
    [ContactMobile] nvarchar(50) NULL,
    [ContactMail] nvarchar(100) NULL,
    [OtherContact] nvarchar(max) NULL,
    [CompanyRange] int NULL,
    [Relation] int NULL,
    [Honor] nvarchar(2000) NULL,
    [MainBusiness] nvarchar(4000) NULL,
    [SecondBusiness] nvarchar(4000) NULL,
    [BusinessScope] nvarchar(1000) NULL,
    [InvestCountry] nvarchar(200) NULL,
    [EmployeeNum] int NULL,
    [PropertyManagerNum] int NULL,
    [RunManagerNum] int NULL,
    [TopManagerNum] int NULL,
    [ManageDirectorNum] int NULL,
    [ManagerNum] int NULL,
    [OperatorNum] int NULL,
    [MaintainNum] int NULL,
    [OrderManageNum] int NULL,
    [CleanerNum] int NULL,
    [GreenerNum] int NULL,
    [OtherWorkerNum] int NULL,
    [DoctorNum] int NULL,
    [MasterNum] int NULL,
    [CollegerNum] int NULL,
    [JuniorCollegeNum] int NULL,
    [SecondaryNum] int NULL,
    [UnderHighSchoolNum] int NULL,
    [ManagerProjectNum] int NULL,
    [ManagerProjectArea] decimal(18,2) NULL,
    [HouseProjectNum] int NULL,
    [HouseProjectArea] decimal(18,2) NULL,
    [MutipleFloorArea] decimal(18,2) NULL,
    [HighFloorArea] decimal(18,2) NULL,
    [OneFloorArea] decimal(18,2) NULL,
    [OfficeNum] int NULL,
    [OfficeArea] decimal(18,2) NULL,
    [IndustryNum] int NULL,
    [IndustryArea] decimal(18,2) NULL,
    [OtherProjectNum] int NULL,
    [OtherProjectArea] decimal(18,2) NULL,
    [SchoolNum] int NULL,
    [SchoolArea] decimal(18,2) NULL,
    [HospitalNum] int NULL,
    [HospitalArea] decimal(18,2) NULL,
    [BusinessNum] int NULL,
    [BusinessArea] decimal(18,2) NULL,
    [ArenaNum] int NULL,
    [ArenaArea] decimal(18,2) NULL,
    [OtherNum] int NULL,
    [OtherArea] decimal(18,2) NULL,
    [ConsultantNum] int NULL,
    [ConsultantArea] decimal(18,2) NULL,
    [DemonstrationNum] int NULL,
    [DemonstrationCountryNum] int NULL,
    [DemonstrationProvinceNum] int NULL,
    [OutMaintainNum] int NULL,
    [OutMaintainArea] decimal(18,2) NULL,
    [OutMaintainerNum] int NULL,
    [OutOrderManageNum] int NULL,
    [OutOrderManageArea] decimal(18,2) NULL,
    [OutOrderManagerNum] int NULL,
    [OutCleanNum] int NULL,
    [OutCleanArea] decimal(18,2) NULL,
    [OutCleanerNum] int NULL,
    [OutGreenNum] int NULL,
    [OutGreenArea] decimal(18,2) NULL,
    [OutGreenerNum] int NULL,
    [RegisteredCapital] decimal(18,2) NULL,
    [TotalCapital] decimal(18,2) NULL,
    [YearCapital] decimal(18,2) NULL,
    [ManageCapital] decimal(18,2) NULL,
    [RunCapital] decimal(18,2) NULL,
    [MaintainCapital] decimal(18,2) NULL,
    [OtherCapital] decimal(18,2) NULL,
    [RunCost] decimal(18,2) NULL,
    [TotalProfit] decimal(18,2) NULL,
    [YearProfit] decimal(18,2) NULL,
    [YearTaxation] decimal(18,2) NULL,
    [SatisfiedFrequency] int NULL,
    [SatisfiedFrequencyOther] nvarchar(200) NULL,
    [SatisfiedContent] nvarchar(200) NULL,
    [SatisfiedContentOther] nvarchar(200) NULL,
    [SatisfiedSample] decimal(18,2) NULL,
    [EvaluatOrganization] int NULL,
    [EvaluatOrganizationOther] nvarchar(200) NULL,
    [CompanyInfoFile] nvarchar(200) NULL,
    [SatisfiedFile] nvarchar(200) NULL,
    [BankFile] nvarchar(200) NULL,
    [LogoFile] nvarchar(200) NULL,
    [CompanyInfo] nvarchar(max) NULL,
    [Remark] nvarchar(500) NULL,
    [CreateUserID] bigint NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_CompanyMemberWuhProject] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [CompanyMemberId] bigint NULL,
    [ProjectName] nvarchar(200) NULL
);
GO

CREATE TABLE [Register_CompanyProject] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [developId] bigint NULL,
    [ProjectName] nvarchar(200) NULL,
    [Province] nvarchar(50) NULL,
    [City] nvarchar(50) NULL,
    [Address] nvarchar(200) NULL,
    [SonProperty] nvarchar(max) NULL,
    [RewardInfo] nvarchar(50) NULL,
    [QwnersCommittee] int NULL,
    [CostType] int NULL,
    [CostPercent] decimal(18,2) NULL,
    [Remark] nvarchar(500) NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_CompanyProjectRalvario] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [CompanyMemberID] bigint NULL,
    [ProjectName] nvarchar(200) NULL,
    [ProjectType] nvarchar(50) NULL,
    [Area] decimal(18,2) NULL,
    [Region] nvarchar(100) NULL,
    [Address] nvarchar(200) NULL,
    [Telphone] nvarchar(50) NULL,
    [Manager] nvarchar(50) NULL,
    [Respect] nvarchar(200) NULL,
    [Degree] nvarchar(100) NULL
);
GO

CREATE TABLE [Register_Course] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [CourseName] nvarchar(200) NULL
);
GO

CREATE TABLE [Register_Credit_BasicInfo] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [WebResourceActivityID] bigint NULL,
    [CompanyName] nvarchar(200) NULL,
    [BusinessLicense] nvarchar(100) NULL,
    [CreditType] int NULL,
    [OldCreditType] int NULL,
    [RecommenFile] nvarchar(500) NULL
);
GO

CREATE TABLE [Register_Credit_CheckList] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [WebResourceActivityID] bigint NULL,
    [IsBulletin] int NULL,
    [CheckDateTime] nvarchar(100) NULL
);
GO

CREATE TABLE [Register_Credit_EmployeeInfo] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [WebResourceActivityID] bigint NULL,
    [EmployeeType] int NULL,
    [EmployeeName] nvarchar(50) NULL
);
GO

CREATE TABLE [Register_Credit_ServiceProject] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [WebResourceActivityID] bigint NULL,
    [ProjectName] nvarchar(200) NULL
);
GO

CREATE TABLE [Register_Feedback] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberID] bigint NULL
);
GO

CREATE TABLE [Register_IntegrityActivity] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [WebResourceActivityID] bigint NULL,
    [CompanyName] nvarchar(200) NULL
);
GO

CREATE TABLE [Register_IntegrityHonor] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [IntegrityID] bigint NULL,
    [respectname] nvarchar(200) NULL,
    [degree] nvarchar(100) NULL,
    [department] nvarchar(200) NULL,
    [ontime] datetime NULL
);
GO

CREATE TABLE [Register_IntegrityProject] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [IntegrityID] bigint NULL,
    [ProjectName] nvarchar(200) NULL,
    [ProjectType] nvarchar(50) NULL,
    [Area] decimal(18,2) NULL,
    [Region] nvarchar(100) NULL,
    [Address] nvarchar(200) NULL,
    [Telphone] nvarchar(50) NULL,
    [Manager] nvarchar(50) NULL,
    [Respect] nvarchar(200) NULL,
    [Degree] nvarchar(100) NULL
);
GO

CREATE TABLE [Register_Member] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [RegisterID] nvarchar(50) NULL,
    [PassWord] nvarchar(200) NULL,
    [MemberName] nvarchar(100) NULL,
    [MemberType] int NULL,
    [IsMember] int NULL,
    [MemberID] bigint NULL,
    [FatherMemberID] bigint NULL,
    [Sex] nvarchar(10) NULL,
    [BirthDay] datetime NULL,
    [CardID] nvarchar(50) NULL,
    [Mobile] varchar(50) NULL,
    [Email] nvarchar(100) NULL,
    [EntName] nvarchar(200) NULL,
    [EntAddress] nvarchar(200) NULL,
    [EntPhone] nvarchar(50) NULL,
    [WorkCompany] nvarchar(200) NULL,
    [WorkDept] bigint NULL,
    [Education] int NULL,
    [JobTitle] int NULL,
    [otherjobTitle] nvarchar(100) NULL,
    [Major] int NULL,
    [otherMajor] nvarchar(100) NULL,
    [QualificationLevel] int NULL,
    [Certificate] int NULL,
    [CertificateDate] datetime NULL,
    [TaxRegistNo] nvarchar(50) NULL,
    [TaxRegistBank] nvarchar(100) NULL,
    [TaxRegistBankAccount] nvarchar(50) NULL,
    [TrainingAddress] nvarchar(200) NULL,
    [MealsStr] nvarchar(10) NULL,
    [IsHotel] int NULL,
    [IP] varchar(50) NULL,
    [MAC] varchar(50) NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_MemberCompany] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberCompanyID] bigint NULL,
    [MemberCompanyName] nvarchar(200) NULL
);
GO

CREATE TABLE [Register_MemberRegister] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [RegisterID] nvarchar(50) NULL,
    [MemberID] bigint NULL,
    [Content] nvarchar(500) NULL,
    [RegisterDate] datetime DEFAULT getdate(),
    [Status] int NULL,
    [BillType] int NULL,
    [PaidBalance] decimal(18,2) NULL
);
GO

CREATE TABLE [Register_MemberRegisterPayment] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberRegisterID] bigint NULL,
    [MemberRegisterTrainingClassID] bigint NULL,
    [TrainingClassID] bigint NULL,
    [MemberID] bigint NULL,
    [PaidBalance] decimal(18,2) NULL,
    [BookBalance] decimal(18,2) NULL,
    [SquareType] int NULL,
    [SubjectCode] varchar(50) NULL,
    [BillNo] varchar(50) NULL,
    [OccurDate] datetime NULL,
    [Remark] nvarchar(500) NULL,
    [Status] int NULL,
    [OriginalID] bigint NULL,
    [UserID] bigint NULL
);
GO

CREATE TABLE [Register_MemberRegisterTrainingClass] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberRegisterID] bigint NULL,
    [TrainingClassID] bigint NULL
);
GO

CREATE TABLE [Register_MemberStudyEvaluation] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberID] bigint NULL,
    [TrainingClassID] bigint NULL,
    [StudyEvaluation] nvarchar(500) NULL,
    [StudyTimes] decimal(18,2) NULL,
    [IsExam] int NULL,
    [UserID] bigint NULL,
    [Remark] nvarchar(500) NULL
);
GO

CREATE TABLE [Register_ReportPrintMap] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [resourceId] bigint NULL,
    [ViewDept] bigint NULL
);
GO

CREATE TABLE [Register_Review] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ReviewName] nvarchar(200) NULL,
    [CreateDate] datetime DEFAULT getdate(),
    [Creator] bigint NULL,
    [RegisterBeginDate] datetime NULL,
    [RegisterEndDate] datetime NULL,
    [ResultPublic] int NULL,
    [Mark] nvarchar(1000) NULL,
    [FileID] bigint NULL
);
GO

CREATE TABLE [Register_ReviewRank] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ReviewID] bigint NULL,
    [CompanyMemberID] bigint NULL,
    [AddSorce] decimal(18,2) NULL,
    [FinalSorce] decimal(18,2) NULL
);
GO

CREATE TABLE [Register_ReviewRatePayList] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ReviewRegistID] bigint NULL,
    [PayMoney] decimal(18,2) NULL,
    [PayDate] datetime NULL,
    [BillNo] varchar(50) NULL,
    [Remark] nvarchar(500) NULL,
    [CreateUserID] bigint NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_ReviewRegister] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ReviewID] bigint NULL,
    [MemberID] bigint NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_TeacherCourse] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [TeacherID] bigint NULL,
    [CourseID] bigint NULL
);
GO

CREATE TABLE [Register_ThemeActivity] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [WebResourceActivityID] bigint NULL,
    [CompanyName] nvarchar(50) NULL,
    [ConstructionQuality] nvarchar(20) NULL,
    [CompanyAddress] nvarchar(100) NULL,
    [PostCode] nvarchar(10) NULL,
    [Contact] nvarchar(20) NULL,
    [Tel] nvarchar(20) NULL,
    [Mobile] nvarchar(30) NULL,
    [CreateUserID] bigint NULL,
    [CreateDate] datetime DEFAULT getdate()
);
GO

CREATE TABLE [Register_ThemeActivityItem] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ThemeActivityID] bigint NULL,
    [City] nvarchar(50) NULL,
    [AreaName] nvarchar(100) NULL,
    [Content] nvarchar(1000) NULL,
    [ContentDate] datetime NULL,
    [OtherUnit] nvarchar(200) NULL,
    [ItemType] int NULL,
    [Contacter] nvarchar(50) NULL,
    [Telephone] nvarchar(50) NULL
);
GO

CREATE TABLE [Register_TrainingCategory] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [TrainingCode] nvarchar(100) NULL,
    [TrainingName] nvarchar(100) NULL,
    [TrainingFullName] nvarchar(100) NULL,
    [TrainingEnterprise] nvarchar(100) NULL,
    [CertificateName] nvarchar(100) NULL,
    [CertificateNameSecond] nvarchar(100) NULL,
    [CertificatePrefix] nvarchar(100) NULL,
    [Certificatelength] int NULL,
    [FileCard] nvarchar(50) NULL,
    [TeacherIDs] nvarchar(200) NULL,
    [aMSignInTime] datetime NULL,
    [aMSignOffTime] datetime NULL,
    [pMSignInTime] datetime NULL,
    [pMSignOffTime] datetime NULL,
    [nightSignInTime] datetime NULL,
    [nightSignOffTime] datetime NULL,
    [IsShow] int NULL,
    [CreateUserID] bigint NULL,
    [CreateDate] datetime DEFAULT getdate(),
    [UpdateUserID] bigint NULL,
    [UpdateDate] datetime NULL
);
GO

CREATE TABLE [Register_TrainingClass] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [resourceid] bigint NULL,
    [TrainingCategoryID] bigint NULL,
    [TrainingClassName] nvarchar(200) NULL,
    [StudyDate] datetime NULL,
    [StudyPlace] nvarchar(200) NULL
);
GO

CREATE TABLE [Register_TrainingClassStudent] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [MemberRegisterTrainingClassID] bigint NULL,
    [MemberID] bigint NULL,
    [TrainingAddress] nvarchar(200) NULL,
    [MealsStr] nvarchar(10) NULL,
    [IsHotel] int NULL,
    [IsTaxRegist] int NULL
);
GO

CREATE TABLE [Register_TrainingExam] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [TrainingCategoryID] bigint NULL,
    [ExamID] bigint NULL,
    [ExamType] int NULL
);
GO

CREATE TABLE [Register_TrainingTeacher] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [TeacherName] nvarchar(50) NULL,
    [Sex] nvarchar(10) NULL,
    [BirthDate] datetime NULL,
    [WorkDept] nvarchar(100) NULL,
    [ShortWorkDept] nvarchar(100) NULL,
    [MobilePhone] varchar(50) NULL,
    [Phone] varchar(50) NULL,
    [Summary] nvarchar(500) NULL,
    [JobTitle] int NULL,
    [OtherJobTitle] nvarchar(100) NULL,
    [CardNo] nvarchar(50) NULL,
    [BankCardNo] nvarchar(50) NULL,
    [Attachment] nvarchar(200) NULL
);
GO

CREATE TABLE [Register_TrainingTerm] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [TrainingClassID] bigint NULL
);
GO

CREATE TABLE [Register_WebResourceActivity] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ResourceID] bigint NULL,
    [MemberID] bigint NULL,
    [status] int NULL,
    [TypeID] int NULL,
    [EntName] nvarchar(200) NULL,
    [EntOrgCode] nvarchar(100) NULL,
    [ProjectName] nvarchar(200) NULL,
    [ActivityTerm] int NULL,
    [CreateDate] datetime DEFAULT getdate(),
    [CheckerUserID] bigint NULL,
    [CheckerDate] datetime NULL,
    [AuditRemark] nvarchar(500) NULL,
    [EndCheckerUserID] bigint NULL,
    [EndCheckerDate] datetime NULL,
    [EndAuditRemark] nvarchar(500) NULL,
    [IsPublicity] int NULL,
    [PublicityRemark] nvarchar(500) NULL,
    [IsBulletin] int NULL,
    [BulletinRemark] nvarchar(500) NULL,
    [StatusLevel] int NULL,
    [AcceptNo] nvarchar(50) NULL,
    [BatchNo] nvarchar(50) NULL
);
GO

CREATE TABLE [system_company] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [companyid] bigint NULL
);
GO

CREATE TABLE [System_Department] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [DepartmentID] bigint NULL,
    [DepartmentName] nvarchar(100) NULL
);
GO

CREATE TABLE [System_ParamValue] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ParamTypeID] varchar(50) NULL,
    [ParamValueID] int NULL,
    [ParamValue] nvarchar(200) NULL,
    [ParamValueName] nvarchar(200) NULL,
    [ParamFlag] nvarchar(50) NULL,
    [OrderID] varchar(20) NULL
);
GO

CREATE TABLE [System_Users] (
    UserID bigint IDENTITY(1,1) PRIMARY KEY,
    [ID] bigint NULL,
    [UserName] nvarchar(50) NULL
);
GO

CREATE TABLE [Web_Menu] (
    MenuID varchar(50) NOT NULL PRIMARY KEY,
    [MenuName] nvarchar(100) NULL,
    [FatherMenuID] varchar(50) NULL,
    [URL] nvarchar(500) NULL,
    [Layer] int NULL,
    [ContainUrl] nvarchar(1000) NULL,
    [IsLeaf] int NULL,
    [OrderID] int NULL,
    [IconIndex] int NULL,
    [IsShow] int NULL
);
GO

CREATE TABLE [WEB_Resource] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [resourceId] bigint NULL,
    [Title] nvarchar(200) NULL,
    [TypeId] int NULL,
    [MemberType] int NULL
);
GO

CREATE TABLE [Wygl_Charge_CalcError] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [ChargeItemTypeID] varchar(50) NULL,
    [UserID] bigint NULL,
    [ErrorInfo] nvarchar(1000) NULL
);
GO

CREATE TABLE [wygl_charge_syssubject] (
    ID bigint IDENTITY(1,1) PRIMARY KEY,
    [SubjectCode] varchar(50) NULL,
    [SubjectName] nvarchar(100) NULL
);
GO
