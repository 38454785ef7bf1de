-- 001 共用核心：用户组与权限、菜单、缓存的基础数据表（swq.Cache）及其初始数据。
-- 用户组的 Purview/PurviewGroup/PurviewRole 为以“|”分隔的 0/1 标志串，第 n 项对应编号 n 的权限、权限组、角色。

CREATE TABLE PurviewGroup (
    PurviewGroupID int NOT NULL PRIMARY KEY,
    PurviewGroupName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    SimpleClose int NOT NULL DEFAULT 0
);
CREATE TABLE Role (
    RoleID int NOT NULL PRIMARY KEY,
    RoleName nvarchar(50) NOT NULL,
    PurviewGroupID int NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    SimpleClose int NOT NULL DEFAULT 0
);
CREATE TABLE Purview (
    PurviewID int NOT NULL PRIMARY KEY,
    PurviewName nvarchar(50) NOT NULL,
    PurviewGroupID int NOT NULL,
    RoleID int NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    SimpleClose int NOT NULL DEFAULT 0
);
CREATE TABLE UserGroup (
    UserGroupID int IDENTITY(1,1) PRIMARY KEY,
    UserGroupName nvarchar(50) NOT NULL,
    Purview nvarchar(1000) NULL,
    PurviewGroup nvarchar(200) NULL,
    PurviewRole nvarchar(200) NULL,
    UserCount int NOT NULL DEFAULT 0,
    Remark nvarchar(200) NULL,
    Orders int NOT NULL DEFAULT 0
);
CREATE TABLE GroupUsers (
    GroupUsersID int IDENTITY(1,1) PRIMARY KEY,
    UserGroupID int NOT NULL,
    UserID int NOT NULL,
    SchoolID int NOT NULL DEFAULT 0
);
CREATE TABLE Menu (
    ID int NOT NULL PRIMARY KEY,
    parentid int NOT NULL DEFAULT 0,
    Name nvarchar(50) NOT NULL,
    Url nvarchar(200) NULL,
    Target nvarchar(50) NULL,
    SelectAction int NOT NULL DEFAULT 0,
    PurviewGroupID int NOT NULL DEFAULT 0,
    PurviewID int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0
);
CREATE TABLE Classroom (
    ClassroomID int IDENTITY(1,1) PRIMARY KEY,
    ClassroomName nvarchar(50) NOT NULL,
    SchoolID int NOT NULL DEFAULT 0,
    Seating int NOT NULL DEFAULT 0,
    Remark nvarchar(200) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Media (
    MediaID int IDENTITY(1,1) PRIMARY KEY,
    MediaName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Storeroom (
    StoreroomID int IDENTITY(1,1) PRIMARY KEY,
    StoreroomName nvarchar(50) NOT NULL,
    SchoolID int NOT NULL DEFAULT 0,
    Tel nvarchar(50) NULL,
    Address nvarchar(200) NULL,
    Sell int NOT NULL DEFAULT 1,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE PayMethod (
    PayMethodID int NOT NULL PRIMARY KEY,
    PayMethodName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE CourseType (
    CourseTypeID int IDENTITY(1,1) PRIMARY KEY,
    CourseTypeName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Course (
    CourseID int IDENTITY(1,1) PRIMARY KEY,
    CourseName nvarchar(50) NOT NULL,
    CourseTypeID int NOT NULL DEFAULT 0,
    UnitName nvarchar(20) NULL,
    UnitID int NOT NULL DEFAULT 1,
    UnitPrice money NOT NULL DEFAULT 0,
    CourseTypeName nvarchar(50) NULL,
    TermUnit nvarchar(20) NULL,
    LessonMinute int NOT NULL DEFAULT 0,
    Lessons money NOT NULL DEFAULT 0,
    Price money NOT NULL DEFAULT 0,
    Remark nvarchar(200) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE PotCourse (
    CourseID int IDENTITY(1,1) PRIMARY KEY,
    CourseName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Status (
    StatusID int IDENTITY(1,1) PRIMARY KEY,
    StatusName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE StatusReason (
    StatusReasonID int IDENTITY(1,1) PRIMARY KEY,
    StatusReasonName nvarchar(50) NOT NULL,
    StatusID int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE CommodityType (
    CommodityTypeID int IDENTITY(1,1) PRIMARY KEY,
    CommodityTypeName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Unit (
    UnitID int IDENTITY(1,1) PRIMARY KEY,
    UnitName nvarchar(20) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Provider (
    ProviderID int IDENTITY(1,1) PRIMARY KEY,
    ProviderName nvarchar(50) NOT NULL,
    LinkMan nvarchar(50) NULL,
    Tel nvarchar(50) NULL,
    Address nvarchar(200) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE StuRole (
    StuRoleID int IDENTITY(1,1) PRIMARY KEY,
    StuRoleName nvarchar(50) NOT NULL,
    DefaultRole int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE PeriodTimeGroup (
    PeriodTimeGroupID int IDENTITY(1,1) PRIMARY KEY,
    PeriodTimeGroupName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE PeriodTime (
    PeriodTimeID int IDENTITY(1,1) PRIMARY KEY,
    PeriodTimeName nvarchar(50) NOT NULL,
    PeriodTimeGroupID int NOT NULL DEFAULT 0,
    StartTime nvarchar(10) NULL,
    EndTime nvarchar(10) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE OtherFeeUnit (
    OtherFeeUnitID int IDENTITY(1,1) PRIMARY KEY,
    OtherFeeUnitName nvarchar(20) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE OtherFee (
    OtherFeeID int IDENTITY(1,1) PRIMARY KEY,
    OtherFeeName nvarchar(50) NOT NULL,
    QType int NOT NULL DEFAULT 0,
    UnitName nvarchar(20) NULL,
    Price money NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE FeeItem (
    FeeItemID int IDENTITY(1,1) PRIMARY KEY,
    FeeItemName nvarchar(50) NOT NULL,
    Price money NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Account (
    AccountID int IDENTITY(1,1) PRIMARY KEY,
    AccountName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE IncomeClass (
    IncomeClassID int IDENTITY(1,1) PRIMARY KEY,
    IncomeClassName nvarchar(50) NOT NULL,
    IncomeType int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Reward (
    RewardID int IDENTITY(1,1) PRIMARY KEY,
    RewardName nvarchar(50) NOT NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE SendEvent (
    SendEventID int NOT NULL PRIMARY KEY,
    SendEventName nvarchar(50) NOT NULL,
    Content nvarchar(500) NULL,
    State int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 0,
    DelayMinute int NOT NULL DEFAULT 0
);
CREATE TABLE Dictionary (
    DictionaryID int IDENTITY(1,1) PRIMARY KEY,
    DictionaryName nvarchar(100) NOT NULL,
    DictionaryType int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
CREATE TABLE Holiday (
    HolidayID int IDENTITY(1,1) PRIMARY KEY,
    HolidayName nvarchar(50) NOT NULL,
    StartDate datetime NOT NULL,
    EndDate datetime NULL,
    Orders int NOT NULL DEFAULT 0
);

-- 权限组、角色、权限
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (1, N'咨询报名权限', 1, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (2, N'老师工作台权限', 2, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (3, N'教务管理权限', 3, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (4, N'财务管理权限', 4, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (5, N'仓库管理权限', 5, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (6, N'人事管理权限', 6, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (7, N'行政管理权限', 7, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (8, N'媒体管理权限', 8, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (9, N'系统设置权限', 9, 0);
INSERT INTO PurviewGroup (PurviewGroupID, PurviewGroupName, Orders, SimpleClose) VALUES (10, N'其它权限', 10, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (1, N'顾问', 1, 1, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (2, N'前台文员', 1, 2, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (3, N'顾问管理者', 1, 3, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (4, N'教师', 2, 4, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (5, N'教务', 3, 5, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (6, N'排课专员', 3, 6, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (7, N'考勤专员', 3, 7, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (8, N'财务', 4, 8, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (9, N'仓管', 5, 9, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (10, N'人事', 6, 10, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (11, N'决策者', 7, 11, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (12, N'报表开发者', 7, 12, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (13, N'媒体用户', 8, 13, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (14, N'媒体管理员', 8, 14, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (15, N'系统管理员', 9, 15, 0);
INSERT INTO Role (RoleID, RoleName, PurviewGroupID, Orders, SimpleClose) VALUES (16, N'普通用户', 10, 16, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (1, N'我的正式学员', 1, 1, 1, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (2, N'潜在信息占有', 1, 1, 2, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (3, N'潜在信息赠与', 1, 1, 3, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (4, N'潜在信息释放', 1, 1, 4, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (5, N'潜在回访删除', 1, 1, 5, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (6, N'潜在回访编辑', 1, 1, 6, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (7, N'潜在学员删除', 1, 1, 7, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (8, N'潜在学员回访', 1, 1, 8, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (9, N'潜在学员登记', 1, 1, 9, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (10, N'潜在学员编辑', 1, 1, 10, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (11, N'今日上课', 1, 2, 11, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (12, N'优惠券发放', 1, 2, 12, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (13, N'学员报名查询', 1, 2, 13, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (14, N'学员报名登记', 1, 2, 14, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (15, N'学员收费登记', 1, 2, 15, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (16, N'学员文件上传', 1, 2, 16, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (17, N'学员积分增加', 1, 2, 17, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (18, N'学员积分管理', 1, 2, 18, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (19, N'学员请假登记', 1, 2, 19, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (20, N'学员课时包增加', 1, 2, 20, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (21, N'学员课时包编辑', 1, 2, 21, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (22, N'学员课时包退课增加', 1, 2, 22, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (23, N'学员退货办理', 1, 2, 23, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (24, N'学员退货登记', 1, 2, 24, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (25, N'学员选班登记', 1, 2, 25, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (26, N'开班信息查询', 1, 2, 26, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (27, N'添加学员修改电话', 1, 2, 27, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (28, N'咨询信息删除', 1, 3, 28, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (29, N'咨询信息查询', 1, 3, 29, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (30, N'咨询信息编辑', 1, 3, 30, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (31, N'咨询回访删除', 1, 3, 31, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (32, N'咨询回访查看', 1, 3, 32, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (33, N'咨询回访编辑', 1, 3, 33, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (34, N'咨询课程设置', 1, 3, 34, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (35, N'回访咨询信息', 1, 3, 35, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (36, N'客户状态设置', 1, 3, 36, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (37, N'广告媒体设置', 1, 3, 37, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (38, N'潜在资源分配', 1, 3, 38, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (39, N'删除学员考勤', 2, 4, 39, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (40, N'删除已上课排课', 2, 4, 40, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (41, N'删除未上课排课', 2, 4, 41, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (42, N'删除自己已上课排课', 2, 4, 42, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (43, N'删除自己未上课排课', 2, 4, 43, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (44, N'学员请假登记', 2, 4, 44, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (45, N'查看我的班级', 2, 4, 45, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (46, N'查看我的课表', 2, 4, 46, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (47, N'给学员考勤', 2, 4, 47, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (48, N'给学员评分', 2, 4, 48, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (49, N'给学员请假', 2, 4, 49, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (50, N'给自己学员考勤', 2, 4, 50, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (51, N'给自己排课', 2, 4, 51, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (52, N'给自己班级排课', 2, 4, 52, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (53, N'编辑学员考勤', 2, 4, 53, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (54, N'编辑已上课排课', 2, 4, 54, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (55, N'编辑未上课排课', 2, 4, 55, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (56, N'编辑自己已上课排课', 2, 4, 56, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (57, N'编辑自己未上课排课', 2, 4, 57, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (58, N'设置学员课堂表现', 2, 4, 58, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (59, N'今日上课', 3, 5, 59, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (60, N'假日设置', 3, 5, 60, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (61, N'学员报名删除', 3, 5, 61, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (62, N'学员报名查询', 3, 5, 62, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (63, N'学员报名编辑', 3, 5, 63, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (64, N'学员文件管理', 3, 5, 64, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (65, N'学员积分兑换管理', 3, 5, 65, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (66, N'学员积分管理', 3, 5, 66, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (67, N'学员编辑', 3, 5, 67, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (68, N'学员评分管理', 3, 5, 68, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (69, N'学员请假管理', 3, 5, 69, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (70, N'学员课时包管理', 3, 5, 70, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (71, N'学员课时包退课管理', 3, 5, 71, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (72, N'学员选班处理', 3, 5, 72, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (73, N'异动处理', 3, 5, 73, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (74, N'排课管理', 3, 5, 74, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (75, N'插班上课', 3, 5, 75, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (76, N'教室管理', 3, 5, 76, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (77, N'时间段设置', 3, 5, 77, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (78, N'班级删除', 3, 5, 78, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (79, N'班级开设', 3, 5, 79, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (80, N'班级浏览', 3, 5, 80, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (81, N'班级编辑', 3, 5, 81, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (82, N'请假处理', 3, 5, 82, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (83, N'课程总表', 3, 5, 83, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (84, N'选班处理', 3, 5, 84, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (85, N'删除已上课排课', 3, 6, 85, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (86, N'删除未上课排课', 3, 6, 86, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (87, N'录入排课', 3, 6, 87, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (88, N'编辑已上课排课', 3, 6, 88, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (89, N'编辑未上课排课', 3, 6, 89, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (90, N'删除学员考勤', 3, 7, 90, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (91, N'录入学员考勤', 3, 7, 91, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (92, N'编辑学员考勤', 3, 7, 92, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (93, N'学员充值管理', 4, 8, 93, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (94, N'学员消费管理', 4, 8, 94, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (95, N'学员积分兑换管理', 4, 8, 95, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (96, N'学员积分管理', 4, 8, 96, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (97, N'帐户设置', 4, 8, 97, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (98, N'收支列表', 4, 8, 98, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (99, N'欠费查看', 4, 8, 99, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (100, N'财务统计', 4, 8, 100, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (101, N'账目分类', 4, 8, 101, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (102, N'产品分类', 5, 9, 102, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (103, N'产品单位', 5, 9, 103, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (104, N'仓库设置', 5, 9, 104, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (105, N'供应商管理', 5, 9, 105, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (106, N'入库管理', 5, 9, 106, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (107, N'商品管理', 5, 9, 107, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (108, N'库存报警', 5, 9, 108, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (109, N'损溢管理', 5, 9, 109, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (110, N'调拨管理', 5, 9, 110, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (111, N'退回管理', 5, 9, 111, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (112, N'领用管理', 5, 9, 112, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (113, N'员工信息录入', 6, 10, 113, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (114, N'员工信息编辑', 6, 10, 114, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (115, N'员工考勤', 6, 10, 115, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (116, N'奖罚类型设置', 6, 10, 116, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (117, N'财务分析', 7, 11, 117, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (118, N'超级分析器', 7, 11, 118, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (119, N'SQL查询', 7, 12, 119, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (120, N'报表管理', 7, 12, 120, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (121, N'数据集', 7, 12, 121, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (122, N'查询管理', 7, 12, 122, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (123, N'默认报表', 7, 12, 123, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (124, N'查看微信发送回馈', 8, 13, 124, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (125, N'查看微信发送日志', 8, 13, 125, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (126, N'查看正在发送微信', 8, 13, 126, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (127, N'微信优惠券管理', 8, 14, 127, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (128, N'微信图文管理', 8, 14, 128, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (129, N'微信基础设置', 8, 14, 129, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (130, N'微信扫生二维码', 8, 14, 130, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (131, N'微信普通二维码', 8, 14, 131, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (132, N'微信消息模板', 8, 14, 132, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (133, N'微信端广告板', 8, 14, 133, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (134, N'微信签到设置', 8, 14, 134, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (135, N'微信绑定管理', 8, 14, 135, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (136, N'手机短信管理', 8, 14, 136, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (137, N'查看微信发送回馈', 8, 14, 137, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (138, N'查看微信发送日志', 8, 14, 138, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (139, N'查看正在发送微信', 8, 14, 139, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (140, N'系统公告管理', 8, 14, 140, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (141, N'发送短信给员工', 8, 13, 141, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (142, N'发送短信给学员', 8, 13, 142, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (143, N'查看发送失败的短信', 8, 13, 143, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (144, N'查看正在发送短信', 8, 13, 144, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (145, N'查看发送失败的短信', 8, 14, 145, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (146, N'查看发送成功的短信', 8, 14, 146, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (147, N'短信事件设置', 8, 14, 147, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (148, N'其它收费', 9, 15, 148, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (149, N'基础参数', 9, 15, 149, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (150, N'字典设置', 9, 15, 150, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (151, N'安全策略', 9, 15, 151, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (152, N'微信管理', 9, 15, 152, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (153, N'收费方式', 9, 15, 153, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (154, N'收费项设置', 9, 15, 154, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (155, N'数据备份', 9, 15, 155, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (156, N'数据管理', 9, 15, 156, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (157, N'校区管理', 9, 15, 157, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (158, N'正式学员数据导入', 9, 15, 158, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (159, N'潜在学员数据导入', 9, 15, 159, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (160, N'用户管理', 9, 15, 160, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (161, N'管理员工具', 9, 15, 161, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (162, N'系统信息', 9, 15, 162, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (163, N'系统提醒', 9, 15, 163, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (164, N'系统清理', 9, 15, 164, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (165, N'自定义字段管理', 9, 15, 165, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (166, N'评价老师管理', 9, 15, 166, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (167, N'课程管理', 9, 15, 167, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (168, N'允许API调用', 10, 16, 168, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (169, N'允许修改录入日期', 10, 16, 169, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (170, N'密码修改', 10, 16, 170, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (171, N'帐号修改', 10, 16, 171, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (172, N'打印文件', 10, 16, 172, 0);
INSERT INTO Purview (PurviewID, PurviewName, PurviewGroupID, RoleID, Orders, SimpleClose) VALUES (173, N'查询分析', 10, 16, 173, 0);

-- 管理员组（全部权限），内置管理员（UserID 1）属于此组，全局（校区 0）
INSERT INTO UserGroup (UserGroupName, Purview, PurviewGroup, PurviewRole, UserCount, Remark, Orders) VALUES (N'管理员', '1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1', '1|1|1|1|1|1|1|1|1|1', '1|1|1|1|1|1|1|1|1|1|1|1|1|1|1|1', 1, N'', 1);
INSERT INTO GroupUsers (UserGroupID, UserID, SchoolID) VALUES (1, 1, 0);

-- 菜单：顶层为权限组
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1, 0, N'咨询报名', '', '', 1, 1, 0, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2, 0, N'老师工作台', '', '', 1, 2, 0, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (3, 0, N'教务管理', '', '', 1, 3, 0, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (4, 0, N'财务管理', '', '', 1, 4, 0, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (5, 0, N'仓库管理', '', '', 1, 5, 0, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (6, 0, N'人事管理', '', '', 1, 6, 0, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (7, 0, N'行政管理', '', '', 1, 7, 0, 7);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (8, 0, N'媒体管理', '', '', 1, 8, 0, 8);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (9, 0, N'系统设置', '', '', 1, 9, 0, 9);
-- 菜单第二层：各部门的入口页面（列表与不需编号的表单），PurviewID 为页面 Page_Load 检查的权限（0 为只检查权限组）；ID 为部门号×100+序号
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (101, 1, N'潜在学员', 'Consultant/PotentialList.aspx', '', 0, 1, 0, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (102, 1, N'登记咨询', 'Consultant/PostPotential.aspx', '', 0, 1, 9, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (103, 1, N'查找学员', 'Consultant/FoundStu.aspx', '', 0, 1, 0, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (104, 1, N'潜在信息赠与', 'Consultant/Move.aspx', '', 0, 1, 3, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (105, 1, N'资源分配', 'ConsultManage/StuAllot.aspx', '', 0, 1, 38, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (106, 1, N'客户状态', 'ConsultManage/Status.aspx', '', 0, 1, 36, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (107, 1, N'广告媒体', 'ConsultManage/Media.aspx', '', 0, 1, 37, 7);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (108, 1, N'咨询课程', 'ConsultManage/Course.aspx', '', 0, 1, 34, 8);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (109, 1, N'学员报名', 'Register/PostStudent.aspx', '', 0, 1, 14, 9);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (110, 1, N'学员列表', 'Register/StudentList.aspx', '', 0, 1, 13, 10);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (111, 1, N'请假', 'Register/Leave.aspx', '', 0, 1, 19, 11);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (112, 1, N'钱包管理', 'Register/StuPayment.aspx', '', 0, 1, 15, 12);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (113, 1, N'招生二维码', 'weixin/awm.aspx?module=0', '', 0, 1, 0, 13);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (201, 2, N'我的班级', 'Teacher/ClassList.aspx', '', 0, 2, 45, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (202, 2, N'我的课表', 'Teacher/TeacherTime.aspx', '', 0, 2, 46, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (203, 2, N'请假', 'Teacher/Leave.aspx', '', 0, 2, 49, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (301, 3, N'排课', 'Class/ArrangeCourse.aspx', '', 0, 3, 87, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (302, 3, N'课表', 'Class/LessonTable.aspx', '', 0, 3, 83, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (303, 3, N'学员考勤', 'Attend/StuSignIn.aspx', '', 0, 3, 0, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (304, 3, N'学员列表', 'Register/StudentList.aspx?module=1', '', 0, 3, 62, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (305, 3, N'请假', 'Affairs/Leave.aspx', '', 0, 3, 82, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (306, 3, N'异动', 'Affairs/Change.aspx', '', 0, 3, 73, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (401, 4, N'钱包管理', 'Finance/StuPayment.aspx', '', 0, 4, 93, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (402, 4, N'欠费', 'Finance/Unpaid.aspx', '', 0, 4, 99, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (403, 4, N'赊欠学员', 'Finance/loan.aspx', '', 0, 4, 99, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (404, 4, N'账单明细', 'Finance/BillDetails.aspx', '', 0, 4, 94, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (405, 4, N'学员列表', 'Register/StudentList.aspx?module=2', '', 0, 4, 0, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (406, 4, N'帐户', 'Finance/Account.aspx', '', 0, 4, 97, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (407, 4, N'收支分类', 'Finance/IncomeClass.aspx', '', 0, 4, 101, 7);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (408, 4, N'收支表', 'Finance/IncomeTable.aspx', '', 0, 4, 98, 8);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (409, 4, N'收费月报', 'Finance/FeeTable.aspx', '', 0, 4, 100, 9);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (410, 4, N'月度课消', 'Finance/LessonFee.aspx', '', 0, 4, 100, 10);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (411, 4, N'月度收入', 'Finance/CakeFee.aspx', '', 0, 4, 100, 11);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (412, 4, N'课酬结算', 'Finance/EditLesson.aspx', '', 0, 4, 100, 12);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (501, 5, N'商品', 'Commodity/Commodity.aspx', '', 0, 5, 107, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (502, 5, N'新增商品', 'Commodity/PostCommodity.aspx', '', 0, 5, 107, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (503, 5, N'库存', 'Commodity/StoCommodity.aspx', '', 0, 5, 0, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (504, 5, N'库存预警', 'Commodity/CommodityWarn.aspx', '', 0, 5, 108, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (505, 5, N'入库', 'Commodity/InBatch.aspx', '', 0, 5, 106, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (506, 5, N'入库录入', 'Commodity/PostInBatch.aspx', '', 0, 5, 106, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (507, 5, N'入库明细', 'Commodity/InBatchDetails.aspx', '', 0, 5, 106, 7);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (508, 5, N'出库', 'Commodity/OutBatch.aspx', '', 0, 5, 111, 8);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (509, 5, N'出库录入', 'Commodity/StockOutput.aspx', '', 0, 5, 111, 9);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (510, 5, N'出库明细', 'Commodity/OutBatchDetails.aspx', '', 0, 5, 111, 10);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (511, 5, N'领用', 'Commodity/UseCommodity.aspx', '', 0, 5, 112, 11);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (512, 5, N'领用登记', 'Commodity/PostUseCommodity.aspx', '', 0, 5, 112, 12);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (513, 5, N'调拨', 'Commodity/TuneOut.aspx', '', 0, 5, 110, 13);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (514, 5, N'调拨记录', 'Commodity/TuneOutList.aspx', '', 0, 5, 110, 14);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (515, 5, N'报损', 'Commodity/Scrapped.aspx', '', 0, 5, 109, 15);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (516, 5, N'报损登记', 'Commodity/PostScrapped.aspx', '', 0, 5, 109, 16);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (517, 5, N'仓库', 'Commodity/Storeroom.aspx', '', 0, 5, 104, 17);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (518, 5, N'供应商', 'Commodity/AddProvider.aspx', '', 0, 5, 105, 18);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (519, 5, N'商品分类', 'Commodity/CommodityType.aspx', '', 0, 5, 102, 19);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (520, 5, N'单位', 'Commodity/Unit.aspx', '', 0, 5, 103, 20);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (601, 6, N'员工录入', 'Personnel/PostUser.aspx', '', 0, 6, 113, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (602, 6, N'员工考勤', 'Personnel/UserSignIn.aspx', '', 0, 6, 115, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (701, 7, N'超级分析器', 'EasyAnalyzer/E_ReadMe.aspx', '', 0, 7, 118, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (702, 7, N'老师课时统计', 'EasyAnalyzer/BasicLesson.aspx', '', 0, 7, 118, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (703, 7, N'老师课时费', 'EasyAnalyzer/TeachersCount.aspx', '', 0, 7, 118, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (704, 7, N'消耗学费提成', 'EasyAnalyzer/FeeCount.aspx', '', 0, 7, 118, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (705, 7, N'校区剩余学费', 'EasyAnalyzer/FeeSurplus.aspx', '', 0, 7, 118, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (706, 7, N'学员剩余学费', 'EasyAnalyzer/E_FeesSurplusCount.aspx', '', 0, 7, 118, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (707, 7, N'数据集', 'Report/DataSetList.aspx', '', 0, 7, 121, 7);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (708, 7, N'查询管理', 'Search/SearchList.aspx', '', 0, 7, 122, 8);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (709, 7, N'SQL 查询', 'Search/SqlSearch.aspx', '', 0, 7, 119, 9);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (801, 8, N'接收的短信', 'SMS/SmsReceive.aspx', '', 0, 8, 136, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (802, 8, N'正在发送', 'SMS/sys_Sending_perform.aspx', '', 0, 8, 126, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (803, 8, N'发送成功', 'SMS/sys_Success_perform.aspx', '', 0, 8, 136, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (804, 8, N'发送失败', 'SMS/Failure.aspx', '', 0, 8, 143, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (805, 8, N'事件短信', 'SMS/sys_SendEvent.aspx', '', 0, 8, 147, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (806, 8, N'短信帐户', 'SMS/sys_Account_perform.aspx', '', 0, 8, 136, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (807, 8, N'微信基础设置', 'weixin/wxbasic.aspx', '', 0, 8, 129, 7);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (808, 8, N'图文素材', 'weixin/articleList.aspx', '', 0, 8, 129, 8);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (809, 8, N'自动回复', 'weixin/replyList.aspx', '', 0, 8, 129, 9);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (810, 8, N'微信消息', 'weixin/msglist.aspx', '', 0, 8, 137, 10);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (811, 8, N'微信发送日志', 'weixin/sendlog.aspx', '', 0, 8, 138, 11);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (812, 8, N'正在发送微信', 'weixin/sending.aspx?type=1', '', 0, 8, 126, 12);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (813, 8, N'广告板', 'MicroSite/SlideList.aspx', '', 0, 8, 133, 13);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (814, 8, N'扫生二维码', 'weixin/awm.aspx?module=1', '', 0, 8, 130, 14);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (901, 9, N'校区', 'Admin/School.aspx', '', 0, 9, 157, 1);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (902, 9, N'用户', 'Admin/User.aspx', '', 0, 9, 160, 2);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (903, 9, N'用户组', 'Admin/PostUserGroup.aspx', '', 0, 9, 160, 3);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (904, 9, N'学员角色', 'Admin/StuRole.aspx', '', 0, 9, 165, 4);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (905, 9, N'杂费', 'Admin/OtherFee.aspx', '', 0, 9, 148, 5);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (906, 9, N'提醒设置', 'Admin/PostReminder.aspx', '', 0, 9, 163, 6);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (907, 9, N'微信模板消息', 'weixin/remind_adds.aspx', '', 0, 9, 163, 7);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (908, 9, N'自定义字段', 'Admin/Fields.aspx', '', 0, 9, 165, 8);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (909, 9, N'学员导入', 'Admin/ExcelImport2.aspx', '', 0, 9, 159, 9);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (910, 9, N'班级导入', 'Admin/ImportClass.aspx', '', 0, 9, 156, 10);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (911, 9, N'课程导入', 'Admin/ImportCourse.aspx', '', 0, 9, 167, 11);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (912, 9, N'系统日志', 'Admin/SysLog.aspx', '', 0, 9, 164, 12);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (913, 9, N'异常日志', 'Admin/ExceptionLog.aspx', '', 0, 9, 164, 13);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (914, 9, N'系统缓存', 'Admin/SystemCache.aspx', '', 0, 9, 164, 14);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (915, 9, N'重建考勤单价', 'Admin_Tools/AdjustAttendPrice.aspx', '', 0, 9, 161, 15);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (916, 9, N'微信接口设置', 'weixin/Basic.aspx', '', 0, 9, 152, 16);

-- 页面需要的基础数据
INSERT INTO PayMethod (PayMethodID, PayMethodName, Orders, LockState) VALUES (1, N'现金', 1, 1);
INSERT INTO PayMethod (PayMethodID, PayMethodName, Orders, LockState) VALUES (2, N'钱包', 2, 1);
INSERT INTO PayMethod (PayMethodID, PayMethodName, Orders, LockState) VALUES (3, N'微信', 3, 1);
INSERT INTO PayMethod (PayMethodID, PayMethodName, Orders, LockState) VALUES (4, N'支付宝', 4, 1);
INSERT INTO PayMethod (PayMethodID, PayMethodName, Orders, LockState) VALUES (5, N'暂不支付', 5, 1);
INSERT INTO CourseType (CourseTypeName, Orders, LockState) VALUES (N'默认类别', 1, 1);
INSERT INTO StuRole (StuRoleName, DefaultRole, Orders, LockState) VALUES (N'普通学员', 1, 1, 1);
INSERT INTO Status (StatusName, Orders, LockState) VALUES (N'一般', 1, 1);
INSERT INTO Status (StatusName, Orders, LockState) VALUES (N'无效', 2, 1);
INSERT INTO Status (StatusName, Orders, LockState) VALUES (N'已报名', 3, 1);
INSERT INTO Media (MediaName, Orders, LockState) VALUES (N'网络', 1, 1);
INSERT INTO Media (MediaName, Orders, LockState) VALUES (N'传单', 2, 1);
INSERT INTO Media (MediaName, Orders, LockState) VALUES (N'朋友介绍', 3, 1);
INSERT INTO OtherFeeUnit (OtherFeeUnitName, Orders, LockState) VALUES (N'个', 1, 1);
INSERT INTO Unit (UnitName, Orders, LockState) VALUES (N'个', 1, 1);

-- 微信发送队列与发送记录（WXSend）；Json 为完整的模板消息体
CREATE TABLE wx_Sending (
    msgID int IDENTITY(1,1) PRIMARY KEY,
    StudentID int NOT NULL DEFAULT 0,
    UserID int NOT NULL DEFAULT 0,
    Json nvarchar(4000) NOT NULL,
    Errors int NOT NULL DEFAULT 0,
    ErrMsg nvarchar(200) NULL,
    DateAndTime datetime NULL
);
CREATE TABLE wx_SendLog (
    SendLogID int IDENTITY(1,1) PRIMARY KEY,
    msgID int NOT NULL,
    StudentID int NOT NULL DEFAULT 0,
    UserID int NOT NULL DEFAULT 0,
    Json nvarchar(4000) NOT NULL,
    Result int NOT NULL DEFAULT 0,
    Msg nvarchar(200) NULL,
    SendTime datetime NOT NULL
);

-- 微信提醒设置（swq.Cache.GetWXRemind）：Keyword1..5 为“值$颜色$名称$类型$序号”
CREATE TABLE wx_Remind (
    RemindID int NOT NULL PRIMARY KEY,
    RemindName nvarchar(50) NOT NULL,
    RemindType nvarchar(20) NULL,
    template_id nvarchar(100) NULL,
    First nvarchar(200) NULL,
    Keyword1 nvarchar(200) NULL,
    Keyword2 nvarchar(200) NULL,
    Keyword3 nvarchar(200) NULL,
    Keyword4 nvarchar(200) NULL,
    Keyword5 nvarchar(200) NULL,
    Remark nvarchar(200) NULL,
    Content nvarchar(1000) NULL,
    Details int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);

-- 自定义查询（swq.Cache.GetSearch）：SetGroup 为以逗号分隔的部门编号（bcUserInfo.DataGroupType）
CREATE TABLE Search (
    SearchID int IDENTITY(101,1) PRIMARY KEY,
    SearchName nvarchar(100) NOT NULL,
    SearchType int NOT NULL DEFAULT 0,
    Params nvarchar(200) NULL,
    Content ntext NULL,
    ShowContent ntext NULL,
    SetGroup nvarchar(100) NULL,
    LockState int NOT NULL DEFAULT 1,
    Remark nvarchar(200) NULL,
    Allow int NOT NULL DEFAULT 1,
    GroupAndUsers nvarchar(1000) NULL
);

-- 异步任务队列（AsyncDataClock、Kernel.AsyncUpdate）：DataType 见 AsyncUpdate.AsynDataType
CREATE TABLE AsynUpdate (
    DataType int NOT NULL,
    KeyID int NOT NULL,
    Action int NOT NULL DEFAULT 0,
    DateAndTime datetime NOT NULL,
    UserID int NOT NULL DEFAULT 0,
    Errors int NOT NULL DEFAULT 0,
    PRIMARY KEY (DataType, KeyID)
);

-- 课程的阶梯价与套餐价（swq.Cache.GetCoursePrice）
CREATE TABLE CoursePrice (
    CoursePriceID int IDENTITY(1,1) PRIMARY KEY,
    CourseID int NOT NULL,
    SchoolID int NOT NULL DEFAULT 0,
    SchoolName nvarchar(50) NULL,
    CoursePriceName nvarchar(50) NULL,
    StartAmount money NOT NULL DEFAULT 0,
    EndAmount money NOT NULL DEFAULT 0,
    UnitPrice money NOT NULL DEFAULT 0
);

-- 短信事件（SMSEvent）；LockState 为 0，启用后才发送
INSERT INTO SendEvent (SendEventID, SendEventName, Content, State, LockState, DelayMinute) VALUES (1, N'签到', N'', 0, 0, 0);
INSERT INTO SendEvent (SendEventID, SendEventName, Content, State, LockState, DelayMinute) VALUES (2, N'签退', N'', 0, 0, 0);
INSERT INTO SendEvent (SendEventID, SendEventName, Content, State, LockState, DelayMinute) VALUES (3, N'录入学员信息后', N'', 0, 0, 0);
INSERT INTO SendEvent (SendEventID, SendEventName, Content, State, LockState, DelayMinute) VALUES (4, N'录入选班信息后', N'', 0, 0, 0);
INSERT INTO SendEvent (SendEventID, SendEventName, Content, State, LockState, DelayMinute) VALUES (5, N'录入充值信息后', N'', 0, 0, 0);
INSERT INTO SendEvent (SendEventID, SendEventName, Content, State, LockState, DelayMinute) VALUES (6, N'录入消费信息后', N'', 0, 0, 0);
