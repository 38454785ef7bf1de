-- 13-register.sql：学员报名与档案、选班、异动与请假。
-- 学员角色的字段配置：FieldStates 为报名表中显示的行号（逗号分隔；0–58 为 tr_0–tr_58，101–105 为自定义字段）。
-- 默认角色“普通学员”显示全部基本字段。
ALTER TABLE StuRole ADD FieldStates nvarchar(1000) NULL;
UPDATE StuRole SET FieldStates = N'0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42,43,44,45,46,47,48,49,50,51,52,53,54,55,56,57,58' WHERE DefaultRole = 1;
-- 学员与班级的自定义字段（Custom1–Custom5）：CustomIndex 1–5，CustomState 1 为启用，CustomWidth 为输入框宽度（像素）。
CREATE TABLE IF NOT EXISTS CustomFields (
    CustomID int IDENTITY(1,1) PRIMARY KEY,
    TableName nvarchar(50) NOT NULL,
    CustomIndex int NOT NULL DEFAULT 0,
    CustomName nvarchar(50) NULL,
    CustomWidth int NOT NULL DEFAULT 120,
    CustomState int NOT NULL DEFAULT 0
);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) SELECT N'Student', 1, N'自定义1', 120, 0 WHERE NOT EXISTS (SELECT 1 FROM CustomFields WHERE TableName = N'Student');
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) SELECT N'Student', 2, N'自定义2', 120, 0 WHERE (SELECT COUNT(*) FROM CustomFields WHERE TableName = N'Student') = 1;
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) SELECT N'Student', 3, N'自定义3', 120, 0 WHERE (SELECT COUNT(*) FROM CustomFields WHERE TableName = N'Student') = 2;
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) SELECT N'Student', 4, N'自定义4', 120, 0 WHERE (SELECT COUNT(*) FROM CustomFields WHERE TableName = N'Student') = 3;
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) SELECT N'Student', 5, N'自定义5', 120, 0 WHERE (SELECT COUNT(*) FROM CustomFields WHERE TableName = N'Student') = 4;
-- 学员表：学员端登录记录与导入批次（db.Student.InsertStudent、LoginLog）
ALTER TABLE Student ADD LastLoginIP nvarchar(50) NULL;
ALTER TABLE Student ADD LastLoginTime datetime NULL;
ALTER TABLE Student ADD Logins int NOT NULL DEFAULT 0;
ALTER TABLE Student ADD ImportBatchID int NOT NULL DEFAULT 0;
-- 选班的录入时间（页面按它判断能否编辑、删除）：插入时未给出则取当时
ALTER TABLE StuClass ADD InsertTime datetime NULL;
CREATE TRIGGER StuClassInsertTime AFTER INSERT ON StuClass WHEN NEW.InsertTime IS NULL BEGIN UPDATE StuClass SET InsertTime = datetime('now', 'localtime') WHERE StuClassID = NEW.StuClassID; END;
-- 学员跟进记录（Register/StuReply）
CREATE TABLE StuReply (
    StuReplyID int IDENTITY(1,1) PRIMARY KEY,
    StudentID int NOT NULL,
    DateAndTime datetime NULL,
    Content nvarchar(2000) NULL,
    NextReplyDate datetime NULL,
    PostSchoolID int NOT NULL DEFAULT 0,
    PostSchoolName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    InsertTime datetime NULL
);
-- 选班的课时课价模型（Kernel/LessonPriceManger，“课价×课时;…”）
ALTER TABLE StuClass ADD LessonPriceArray nvarchar(4000) NULL;
-- 退费单退掉的课时明细（Kernel/ChangeManager：每笔消费明细退了几个课时、按什么课价）
CREATE TABLE BackLesson (
    BackLessonID int IDENTITY(1,1) PRIMARY KEY,
    ChangeID int NOT NULL,
    BillItemID int NOT NULL,
    Amount money NOT NULL DEFAULT 0,
    UnitPrice money NOT NULL DEFAULT 0
);
-- 课时包退课时（Register/BackLessons、Kernel/StuCourseManager.BackLessons、Admin_Tools/AnalyzerStudent）：每次退掉的课时、课价与退回钱包的金额及其付款单
CREATE TABLE BackLessons (
    BackLessonID int IDENTITY(1,1) PRIMARY KEY,
    BillItemID int NOT NULL DEFAULT 0,
    StuCourseID int NOT NULL,
    Lessons money NOT NULL DEFAULT 0,
    UnitPrice money NOT NULL DEFAULT 0,
    TotalPrice money NOT NULL DEFAULT 0,
    Remark nvarchar(255) NULL,
    PostSchoolID int NOT NULL DEFAULT 0,
    PostSchoolName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    PaymentID int NOT NULL DEFAULT 0,
    InsertTime datetime NULL
);
CREATE TRIGGER BackLessonsInsertTime AFTER INSERT ON BackLessons WHEN NEW.InsertTime IS NULL BEGIN UPDATE BackLessons SET InsertTime = datetime('now', 'localtime') WHERE BackLessonID = NEW.BackLessonID; END;
-- 侧栏菜单中咨询报名下的前台入口页（不需编号即可打开的列表与表单）；PurviewID 为页面 Page_Load 所查的权限
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1901, 1, N'学员选班登记', 'Register/AddStudent.aspx', '', 0, 1, 25, 1901);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1902, 1, N'开班信息查询', 'Register/FoundClass.aspx', '', 0, 1, 26, 1902);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1903, 1, N'报名班级', 'Register/ClassList.aspx', '', 0, 1, 26, 1903);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1904, 1, N'上课登记', 'Register/AddConsume.aspx', '', 0, 1, 25, 1904);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1905, 1, N'我的正式学员', 'Consultant/StudentList.aspx', '', 0, 1, 1, 1905);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1906, 1, N'公共资源', 'Consultant/PublicPotentials.aspx', '', 0, 1, 0, 1906);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1907, 1, N'咨询信息查询', 'ConsultManage/PotentialList.aspx', '', 0, 1, 29, 1907);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (1908, 1, N'结果原因', 'ConsultManage/StatusReason.aspx', '', 0, 1, 36, 1908);
