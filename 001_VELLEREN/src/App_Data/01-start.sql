-- 001 启动所需的表与首批数据：校区、用户、在线用户、系统日志、系统信息、站内消息、通告、任务。
-- SQL Server 类型名；由 stubs/OleDb 的替身在 SQLite 上建库（见 001_VELLEREN/start.sh）。
-- 内置管理员：UserID 1，登录名 admin，密码 admin
-- （Password 存 FormsAuthentication.HashPasswordForStoringInConfigFile(pwd,"MD5").Substring(8,16).ToLower()）。

CREATE TABLE School (
    SchoolID int IDENTITY(1,1) PRIMARY KEY,
    SchoolName nvarchar(50) NOT NULL,
    Tel nvarchar(50) NULL,
    Address nvarchar(200) NULL,
    Longitude money NOT NULL DEFAULT 0,
    Latitude money NOT NULL DEFAULT 0,
    Courses nvarchar(1000) NULL,
    HardwarePwd nvarchar(50) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Users (
    UserID int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NOT NULL,
    TrueName nvarchar(50) NOT NULL,
    Password nvarchar(50) NOT NULL,
    UserFace nvarchar(50) NULL,
    Phone nvarchar(50) NULL,
    SchoolID int NOT NULL DEFAULT 0,
    SchoolName nvarchar(50) NULL,
    UserType int NOT NULL DEFAULT 0,
    SignInID nvarchar(50) NULL,
    FingerState int NOT NULL DEFAULT 0,
    FingerCode nvarchar(2000) NULL,
    wxState int NOT NULL DEFAULT 0,
    mtwxState int NOT NULL DEFAULT 0,
    Photo image NULL,
    LoginTime datetime NULL,
    LoginIP nvarchar(50) NULL,
    LoginCount int NOT NULL DEFAULT 0,
    InsertTime datetime NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Online (
    OnlineID int IDENTITY(1,1) PRIMARY KEY,
    SessionID nvarchar(50) NOT NULL,
    UserID int NOT NULL,
    UserName nvarchar(50) NULL,
    UserFace nvarchar(50) NULL,
    Title nvarchar(100) NULL,
    IP nvarchar(50) NULL,
    LoginTime datetime NOT NULL,
    UpdateTime datetime NOT NULL,
    IsStudent bit NOT NULL DEFAULT 0
);
CREATE TABLE SysLog (
    SysLogID int IDENTITY(1,1) PRIMARY KEY,
    SysLogType int NOT NULL DEFAULT 0,
    UserID int NOT NULL DEFAULT 0,
    UserName nvarchar(50) NULL,
    TrueName nvarchar(50) NULL,
    IP nvarchar(50) NULL,
    SourceURL nvarchar(500) NULL,
    Remark nvarchar(1000) NULL,
    DateAndTime datetime NOT NULL
);
CREATE TABLE SysInfo (
    SysInfoID int NOT NULL PRIMARY KEY,
    LastAutoAttendDate datetime NULL,
    LastClearDate datetime NULL,
    LastBackupDate datetime NULL
);
CREATE TABLE AppTopic (
    AppTopicID int IDENTITY(1,1) PRIMARY KEY,
    FriendID int NOT NULL DEFAULT 0,
    FriendName nvarchar(50) NULL,
    FriendType int NOT NULL DEFAULT 0,
    FriendFace nvarchar(50) NULL,
    MyID int NOT NULL DEFAULT 0,
    MyName nvarchar(50) NULL,
    MyType int NOT NULL DEFAULT 0,
    MyFace nvarchar(50) NULL,
    NewCount int NOT NULL DEFAULT 0,
    LastPostTime datetime NULL,
    LastContent nvarchar(1000) NULL
);
CREATE TABLE AppMsg (
    AppMsgID int IDENTITY(1,1) PRIMARY KEY,
    AppTopicID int NOT NULL DEFAULT 0,
    FriendID int NOT NULL DEFAULT 0,
    FriendName nvarchar(50) NULL,
    FriendType int NOT NULL DEFAULT 0,
    FriendFace nvarchar(50) NULL,
    MyID int NOT NULL DEFAULT 0,
    MyName nvarchar(50) NULL,
    MyType int NOT NULL DEFAULT 0,
    MyFace nvarchar(50) NULL,
    PostTime datetime NOT NULL,
    PostContent nvarchar(2000) NULL,
    ReadState int NOT NULL DEFAULT 0,
    MsgType int NOT NULL DEFAULT 0
);
CREATE TABLE AppSending (
    AppSendingID int IDENTITY(1,1) PRIMARY KEY,
    ToID int NOT NULL DEFAULT 0,
    ToName nvarchar(50) NULL,
    ToType int NOT NULL DEFAULT 0,
    Title nvarchar(200) NULL,
    Content nvarchar(2000) NULL,
    SendTime datetime NOT NULL,
    ReadState int NOT NULL DEFAULT 0
);
CREATE TABLE Ann (
    AnnID int IDENTITY(1,1) PRIMARY KEY,
    Subject nvarchar(200) NOT NULL,
    Viewer int NOT NULL DEFAULT 1,
    Content nvarchar(4000) NULL,
    DateAndTime datetime NOT NULL,
    TrueName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    BrowseNum int NOT NULL DEFAULT 0
);
CREATE TABLE Task (
    TaskID int IDENTITY(1,1) PRIMARY KEY,
    Title nvarchar(200) NOT NULL,
    Content nvarchar(4000) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    ToUserID int NOT NULL DEFAULT 0,
    ToTrueName nvarchar(50) NULL,
    StatusID int NOT NULL DEFAULT 0,
    DateAndTime datetime NOT NULL
);

INSERT INTO School (SchoolName, Tel, Address, Courses, Orders, LockState) VALUES (N'总校', N'', N'', N'', 1, 1);
INSERT INTO Users (UserName, TrueName, Password, UserFace, Phone, SchoolID, SchoolName, UserType, InsertTime, Orders, LockState)
    VALUES (N'admin', N'系统管理员', '7a57a5a743894a0e', N'1.gif', N'', 1, N'总校', 0, GETDATE(), 1, 1);
INSERT INTO SysInfo (SysInfoID, LastAutoAttendDate, LastClearDate, LastBackupDate) VALUES (1, NULL, NULL, NULL);
INSERT INTO Ann (Subject, Viewer, Content, DateAndTime, TrueName, UserID) VALUES (N'欢迎使用', 1, N'系统已安装完成。', GETDATE(), N'系统管理员', 1);
