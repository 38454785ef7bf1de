-- 14-admin.sql：系统设置。
-- 员工档案（人事 - 员工、Excel 导入员工）的各列，在用户表 Users 上
ALTER TABLE Users ADD Sex int NOT NULL DEFAULT 0;
ALTER TABLE Users ADD Birthday datetime NULL;
ALTER TABLE Users ADD Pluralist int NOT NULL DEFAULT 0;
ALTER TABLE Users ADD IsTeacher int NOT NULL DEFAULT 0;
ALTER TABLE Users ADD ComeDate datetime NULL;
ALTER TABLE Users ADD ContractDate datetime NULL;
ALTER TABLE Users ADD OutDate datetime NULL;
ALTER TABLE Users ADD Course nvarchar(200) NULL;
ALTER TABLE Users ADD FinishSchool nvarchar(100) NULL;
ALTER TABLE Users ADD Diploma nvarchar(50) NULL;
ALTER TABLE Users ADD Resume nvarchar(2000) NULL;
ALTER TABLE Users ADD Tel nvarchar(50) NULL;
ALTER TABLE Users ADD UserEmail nvarchar(100) NULL;
ALTER TABLE Users ADD HomeAddress nvarchar(200) NULL;
ALTER TABLE Users ADD PostCode nvarchar(20) NULL;
ALTER TABLE Users ADD Headship nvarchar(50) NULL;
ALTER TABLE Users ADD IDcard nvarchar(50) NULL;
ALTER TABLE Users ADD BasePay money NOT NULL DEFAULT 0;
ALTER TABLE Users ADD HourFee money NOT NULL DEFAULT 0;
ALTER TABLE Users ADD LiveBroadcast nvarchar(200) NULL;
ALTER TABLE Users ADD Custom1 nvarchar(200) NULL;
ALTER TABLE Users ADD Custom2 nvarchar(200) NULL;
ALTER TABLE Users ADD Custom3 nvarchar(200) NULL;
ALTER TABLE Users ADD Custom4 nvarchar(200) NULL;
ALTER TABLE Users ADD Custom5 nvarchar(200) NULL;
ALTER TABLE Users ADD LockWeb int NOT NULL DEFAULT 1;

-- 查询（Search/SearchList 的排序；应用平台安装的应用：版本、应用编号、来源 2、作者）
ALTER TABLE Search ADD Orders int NOT NULL DEFAULT 0;
ALTER TABLE Search ADD Version money NOT NULL DEFAULT 0;
ALTER TABLE Search ADD AppID int NOT NULL DEFAULT 0;
ALTER TABLE Search ADD Source int NOT NULL DEFAULT 0;
ALTER TABLE Search ADD Author nvarchar(50) NULL;

-- 系统工具（Admin/SystemClear、ExcelImportToClass、Admin_Tools、webapi、WebService）
-- 发送历史的渠道（系统清理按此分开清除）：1 短信，0 邮件；短信发送引擎写入的都是短信
ALTER TABLE SendLog ADD SendTo int NOT NULL DEFAULT 1;
-- 侧边菜单中这些页面的入口（PurviewID 为页面 Page_Load 检查的权限）
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2100, 9, N'学员导入到班', 'Admin/ExcelImportToClass.aspx', '', 0, 9, 158, 2100);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2101, 9, N'系统清理', 'Admin/SystemClear.aspx', '', 0, 9, 164, 2101);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2102, 9, N'学员数据分析', 'Admin_Tools/AnalyzerStudent.aspx', '', 0, 9, 161, 2102);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2103, 9, N'清除自动缺勤', 'Admin_Tools/AutoAbsentClear.aspx', '', 0, 9, 161, 2103);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2104, 9, N'合并校区', 'Admin_Tools/MergeClass.aspx', '', 0, 9, 156, 2104);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2105, 8, N'系统公告', 'Admin/AnnList.aspx', '', 0, 8, 140, 2105);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2106, 8, N'失败短信', 'SMS/sys_Failure_perform.aspx', '', 0, 8, 136, 2106);
-- 数据导入的批次（Kernel/ImportManager.Log）：DataType 见 ImportType，State 为 0 时该批已撤销
CREATE TABLE ImportLog (
    ImportBatchID int IDENTITY(1,1) PRIMARY KEY,
    FileName nvarchar(100) NULL,
    FileSize int NOT NULL DEFAULT 0,
    [Rows] int NOT NULL DEFAULT 0,
    [DataType] int NOT NULL DEFAULT 0,
    DateAndTime datetime NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL,
    State int NOT NULL DEFAULT 1
);
-- 学员对老师的评价（删除学员时一并删除，改名时随之更名：Student.Update.cs、Constraint.cs）
CREATE TABLE EvalTeacher (
    EvalTeacherID int IDENTITY(1,1) PRIMARY KEY,
    TeacherID int NOT NULL DEFAULT 0,
    TeacherName nvarchar(50) NULL,
    StudentID int NOT NULL DEFAULT 0,
    StudentName nvarchar(50) NULL
);
-- 班级的自定义字段（Class.Custom1–Custom5；自定义字段页按类型“班级”设置，班级页按它显示），默认不显示
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Class', 1, N'自定义1', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Class', 2, N'自定义2', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Class', 3, N'自定义3', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Class', 4, N'自定义4', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Class', 5, N'自定义5', 120, 0);
-- 员工的自定义字段（Users.Custom1–Custom5；人事的员工录入页按表名 Users 显示），同班级的一样默认不显示
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) SELECT N'Users', CustomIndex, CustomName, CustomWidth, CustomState FROM CustomFields WHERE TableName = N'Class';
