-- 杂项：系统计价单位（SysUnit：UnitType 1 为课程单位，2 为收费项目单位）
CREATE TABLE SysUnit (
    UnitID int NOT NULL PRIMARY KEY,
    UnitName nvarchar(20) NOT NULL,
    UnitType int NOT NULL DEFAULT 0,
    Orders int NOT NULL DEFAULT 0
);
INSERT INTO SysUnit (UnitID, UnitName, UnitType, Orders) VALUES (1, N'课时', 1, 1);
INSERT INTO SysUnit (UnitID, UnitName, UnitType, Orders) VALUES (2, N'学期', 1, 2);
INSERT INTO SysUnit (UnitID, UnitName, UnitType, Orders) VALUES (3, N'次', 2, 3);
-- 短信事件的最低金额（db.SendEvent.UpdateSendEventTran 写入）
ALTER TABLE SendEvent ADD MinAmount int NOT NULL DEFAULT 0;
-- 员工改名时 Constraint.UpdateUser 一并改写的姓名列：员工考勤、在线员工、任务回复、员工奖惩（后两表仅有它写到的列）
ALTER TABLE Timecard ADD TrueName nvarchar(50) NULL;
ALTER TABLE Online ADD TrueName nvarchar(50) NULL;
CREATE TABLE TaskReply (
    TaskReplyID int IDENTITY(1,1) PRIMARY KEY,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL
);
CREATE TABLE UserReward (
    UserRewardID int IDENTITY(1,1) PRIMARY KEY,
    RewardID int NOT NULL DEFAULT 0,
    RewardName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL
);
