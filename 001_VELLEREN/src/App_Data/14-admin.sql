-- 14-admin.sql：系统设置（A03/A04/A05/A18）。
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
