-- 04-tables.sql: tables of the less used db.* table classes (src/db/*.cs).
CREATE TABLE Income (
    IncomeID int IDENTITY(1,1) PRIMARY KEY,
    Income int NOT NULL DEFAULT 1,
    IncomeClassID int NOT NULL DEFAULT 0,
    IncomeClassName nvarchar(50) NULL,
    AccountID int NOT NULL DEFAULT 0,
    AccountName nvarchar(50) NULL,
    Price money NOT NULL DEFAULT 0,
    AccountDate datetime NOT NULL,
    Remark nvarchar(500) NULL,
    SchoolID int NOT NULL DEFAULT 0,
    SchoolName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE UserChat (
    ChatID int IDENTITY(1,1) PRIMARY KEY,
    Content nvarchar(2000) NULL,
    ToUserID int NOT NULL DEFAULT 0,
    FromUserID int NOT NULL DEFAULT 0,
    FromName nvarchar(50) NULL,
    FromFace nvarchar(50) NULL,
    MsgType int NOT NULL DEFAULT 0,
    State int NOT NULL DEFAULT 0,
    DateAndTime datetime NULL
);
CREATE TABLE wx_Binds (
    BindID int IDENTITY(1,1) PRIMARY KEY,
    OpenID nvarchar(50) NOT NULL,
    UnionID nvarchar(50) NULL,
    NickName nvarchar(100) NULL,
    CID int NOT NULL DEFAULT 0,
    CName nvarchar(50) NULL,
    Password nvarchar(50) NULL,
    DateAndTime datetime NULL,
    Sex nvarchar(10) NULL,
    HeadImgUrl nvarchar(500) NULL,
    Province nvarchar(50) NULL,
    City nvarchar(50) NULL,
    Country nvarchar(50) NULL,
    UserType int NOT NULL DEFAULT 1,
    UsingFor int NOT NULL DEFAULT 2,
    IP nvarchar(50) NULL,
    LastLoginDate datetime NULL,
    Logins int NOT NULL DEFAULT 0,
    LastEventTime datetime NULL
);
CREATE TABLE Cake (
    CakeID int IDENTITY(1,1) PRIMARY KEY,
    BillItemID int NOT NULL DEFAULT 0,
    ToUserID int NOT NULL DEFAULT 0,
    ToTrueName nvarchar(50) NULL,
    CakeMoney money NOT NULL DEFAULT 0,
    Ratio money NOT NULL DEFAULT 0,
    SchoolID int NOT NULL DEFAULT 0,
    SchoolName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE StuFiles (
    StuFileID int IDENTITY(1,1) PRIMARY KEY,
    StudentID int NOT NULL,
    FileName nvarchar(200) NULL,
    FilePath nvarchar(500) NOT NULL,
    FileSize int NOT NULL DEFAULT 0,
    Extension nvarchar(20) NULL,
    PostSchoolID int NOT NULL DEFAULT 0,
    PostSchoolName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE wx_Keyword (
    KeywordID int IDENTITY(101,1) PRIMARY KEY,
    KeywordName nvarchar(100) NOT NULL,
    Action int NOT NULL DEFAULT 0,
    ArticleID int NOT NULL DEFAULT 0,
    Content nvarchar(2000) NULL,
    SysID int NOT NULL DEFAULT 1000,
    UserID int NOT NULL DEFAULT 0,
    DateAndTime datetime NULL
);
CREATE TABLE wx_Read (
    ReadID int IDENTITY(1,1) PRIMARY KEY,
    msgID int NOT NULL DEFAULT 0,
    ArticleID int NOT NULL DEFAULT 0,
    CID int NOT NULL DEFAULT 0,
    UserType int NOT NULL DEFAULT 0,
    OpenID nvarchar(50) NULL,
    DateAndTime datetime NULL,
    LastTime datetime NULL,
    Reads int NOT NULL DEFAULT 0,
    Level int NOT NULL DEFAULT 0,
    Content nvarchar(2000) NULL,
    Answer nvarchar(2000) NULL,
    AnswerName nvarchar(50) NULL,
    ReTime datetime NULL,
    IsRe int NOT NULL DEFAULT 0
);
CREATE TABLE Printing (
    PrintID int IDENTITY(1,1) PRIMARY KEY,
    Title nvarchar(200) NULL,
    Content ntext NULL,
    DocType int NOT NULL DEFAULT 0,
    SchoolID int NOT NULL DEFAULT 0,
    SiteOwnerFile nvarchar(500) NULL,
    Remark nvarchar(200) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE DataSet (
    DataSetID int IDENTITY(101,1) PRIMARY KEY,
    DataSetName nvarchar(100) NOT NULL,
    ParamName nvarchar(50) NULL,
    ParamType int NOT NULL DEFAULT 0,
    Content ntext NULL,
    Remark nvarchar(500) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Slide (
    SlideID int IDENTITY(1,1) PRIMARY KEY,
    SlideName nvarchar(100) NOT NULL,
    SlideMode int NOT NULL DEFAULT 0,
    Title1 nvarchar(100) NULL,
    Image1 nvarchar(500) NULL,
    Url1 nvarchar(500) NULL,
    Title2 nvarchar(100) NULL,
    Image2 nvarchar(500) NULL,
    Url2 nvarchar(500) NULL,
    Title3 nvarchar(100) NULL,
    Image3 nvarchar(500) NULL,
    Url3 nvarchar(500) NULL,
    Title4 nvarchar(100) NULL,
    Image4 nvarchar(500) NULL,
    Url4 nvarchar(500) NULL,
    Title5 nvarchar(100) NULL,
    Image5 nvarchar(500) NULL,
    Url5 nvarchar(500) NULL,
    OpenDisplay int NOT NULL DEFAULT 1,
    Orders int NOT NULL DEFAULT 0
);
CREATE TABLE SmsReceive (
    SMSID int IDENTITY(1,1) PRIMARY KEY,
    Mobile nvarchar(50) NOT NULL,
    Msg nvarchar(1000) NULL,
    RepTime datetime NULL,
    ClientID int NOT NULL DEFAULT 0,
    ClientName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    App int NOT NULL DEFAULT 0,
    DateAndTime datetime NULL
);
CREATE TABLE SmsTemplate (
    SmsTemplateID int IDENTITY(1,1) PRIMARY KEY,
    SmsTemplateName nvarchar(50) NOT NULL,
    Content nvarchar(1000) NULL,
    UserLevel int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE wx_Article (
    ArticleID int IDENTITY(1,1) PRIMARY KEY,
    ArticleName nvarchar(200) NOT NULL,
    ClassID int NOT NULL DEFAULT 0,
    PicUrl nvarchar(500) NULL,
    Action int NOT NULL DEFAULT 0,
    GotoUrl nvarchar(500) NULL,
    Description nvarchar(1000) NULL,
    Content ntext NULL,
    UserID int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    DateAndTime datetime NULL
);
CREATE TABLE Scrapped (
    ScrappedID int IDENTITY(1,1) PRIMARY KEY,
    ScrappedTypeID int NOT NULL DEFAULT 0,
    StoCommodityID int NOT NULL,
    CommodityID int NOT NULL,
    CommodityName nvarchar(100) NULL,
    Amount int NOT NULL DEFAULT 0,
    UnitName nvarchar(20) NULL,
    Remark nvarchar(500) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE Timecard (
    TimecardID int IDENTITY(1,1) PRIMARY KEY,
    UserID int NOT NULL,
    SchoolID int NOT NULL DEFAULT 0,
    DateAndTime datetime NOT NULL,
    AMStart datetime NULL,
    AMEnd datetime NULL,
    PMStart datetime NULL,
    PMEnd datetime NULL,
    NightStart datetime NULL,
    NightEnd datetime NULL
);
CREATE TABLE VoucherGroup (
    VoucherGroupID int IDENTITY(1,1) PRIMARY KEY,
    VoucherGroupName nvarchar(100) NOT NULL,
    AdTitle nvarchar(200) NULL,
    Remark nvarchar(1000) NULL,
    Money money NOT NULL DEFAULT 0,
    Amount int NOT NULL DEFAULT 0,
    Progress int NOT NULL DEFAULT 0,
    StartDate datetime NOT NULL,
    EndDate datetime NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Voucher (
    VoucherID int IDENTITY(1,1) PRIMARY KEY,
    VoucherGroupID int NOT NULL,
    CID int NOT NULL DEFAULT 0,
    OpenID nvarchar(50) NULL,
    UnionID nvarchar(50) NULL,
    Money money NOT NULL DEFAULT 0,
    Code nvarchar(50) NULL,
    State int NOT NULL DEFAULT 0,
    RecommendID nvarchar(50) NULL,
    Recommends int NOT NULL DEFAULT 0,
    NickName nvarchar(100) NULL,
    Sex int NOT NULL DEFAULT 0,
    HeadImgUrl nvarchar(500) NULL,
    Province nvarchar(50) NULL,
    City nvarchar(50) NULL,
    Country nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE Score (
    ScoreID int IDENTITY(1,1) PRIMARY KEY,
    StuClassID int NOT NULL,
    ScoreName nvarchar(50) NOT NULL,
    Score money NOT NULL DEFAULT 0,
    Remark nvarchar(500) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE PaymentLog (
    PaymentLogID nvarchar(50) NOT NULL PRIMARY KEY,
    StudentID int NOT NULL,
    StudentName nvarchar(50) NULL,
    Money money NOT NULL DEFAULT 0,
    PayType int NOT NULL DEFAULT 1,
    BillID bigint NOT NULL DEFAULT 0,
    PayState int NOT NULL DEFAULT 0,
    Body nvarchar(200) NULL,
    Buyer nvarchar(100) NULL,
    TradeNo nvarchar(100) NULL,
    PayTime datetime NULL,
    DateAndTime datetime NULL
);
CREATE TABLE StuFeeItem (
    StuFeeItemID int IDENTITY(1,1) PRIMARY KEY,
    FeeItemID int NOT NULL,
    BillItemID int NOT NULL DEFAULT 0,
    StudentID int NOT NULL,
    StudentName nvarchar(50) NULL,
    StartDate datetime NULL,
    EndDate datetime NULL,
    Amount int NOT NULL DEFAULT 0,
    NextPrice money NOT NULL DEFAULT 0,
    Remark nvarchar(500) NULL,
    PostSchoolID int NOT NULL DEFAULT 0,
    PostSchoolName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE Batch (
    BatchID bigint NOT NULL PRIMARY KEY,
    BatchTypeID int NOT NULL DEFAULT 1,
    TotalAmount int NOT NULL DEFAULT 0,
    TotalPurchasePrice money NOT NULL DEFAULT 0,
    ProviderID int NOT NULL DEFAULT 0,
    ProviderName nvarchar(100) NULL,
    Remark nvarchar(500) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE BatchItem (
    BatchItemID int IDENTITY(1,1) PRIMARY KEY,
    BatchID bigint NOT NULL,
    CommodityID int NOT NULL,
    CommodityName nvarchar(100) NULL,
    StoCommodityID int NOT NULL,
    UnitName nvarchar(20) NULL,
    PurchasePrice money NOT NULL DEFAULT 0,
    Amount int NOT NULL DEFAULT 0
);
