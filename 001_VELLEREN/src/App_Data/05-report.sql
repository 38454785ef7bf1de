-- 自定义报表：Content 为报表的 XSL（站点 App_Data/Report/sys_Report_编号.xsl 存在时以文件为准），
-- DataSetID 指向 DataSet 表（DataSetName 随数据集改名，Constraint.UpdateDataSet）；Location 为报表的位置（1 学员、2 班级、3 报班、4 消费单、5 充值单、
-- 6 考勤单、7 出入库单、8 领用单、9 调拨单、10 损溢单）；IsDefault = 1 的为该位置的默认单据报表；
-- LockState 1 启用；GroupAndUsers 为“0$组编号|1$用户编号”，Allow 不为 0 时只有其中的组与用户可读，为 0 时其中的不可读。
CREATE TABLE Report (
    ReportID int IDENTITY(1,1) PRIMARY KEY,
    ReportName nvarchar(100) NOT NULL,
    Location int NOT NULL DEFAULT 0,
    IsDefault int NOT NULL DEFAULT 0,
    DataSetID int NOT NULL DEFAULT 0,
    DataSetName nvarchar(100) NULL,
    Content ntext NULL,
    Allow int NOT NULL DEFAULT 0,
    GroupAndUsers nvarchar(1000) NULL,
    Remark nvarchar(500) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
