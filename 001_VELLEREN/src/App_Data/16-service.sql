-- 16-service.sql：考勤终端与设备接口、短信与站内消息、学员自助、微信（A19/A20/A21/A23/A24）。
-- 刷卡签到扣课时按购课的先后（StuCourse.InsertTime）取用课时
ALTER TABLE StuCourse ADD InsertTime datetime NULL;
-- 考勤写入后按学员的考勤重算选班的补课、旷课、请假课时（ProgressManager）
ALTER TABLE StuClass ADD BLessons money NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD KLessons money NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD QLessons money NOT NULL DEFAULT 0;
ALTER TABLE StuCourse ADD BLessons money NOT NULL DEFAULT 0;
ALTER TABLE StuCourse ADD KLessons money NOT NULL DEFAULT 0;
ALTER TABLE StuCourse ADD QLessons money NOT NULL DEFAULT 0;
-- 微信发送日志页（weixin/sendlog）按 LogID、消息类型与日期查询；微信时钟写入的发送时间即 DateAndTime
ALTER TABLE wx_SendLog RENAME COLUMN SendLogID TO LogID;
ALTER TABLE wx_SendLog ADD MsgType int NOT NULL DEFAULT 0;
ALTER TABLE wx_SendLog ADD DateAndTime datetime GENERATED ALWAYS AS (SendTime) VIRTUAL;
-- 网上选班时为学员暂留的座位（Kernel/StuBuyManager）：付款期限（PayMinutes）过后由学员账单页等清除
CREATE TABLE GrabClass (
    GrabClassID int IDENTITY(1,1) PRIMARY KEY,
    ClassID int NOT NULL,
    StudentID int NOT NULL,
    DateAndTime datetime NOT NULL
);
-- 学员手机自助中绑定的子帐号（家长一个手机切换几个孩子，Mobile/Student/SubAccount）
CREATE TABLE SubStuAccount (
    SubStuAccountID int IDENTITY(1,1) PRIMARY KEY,
    StudentID int NOT NULL,
    SubStudentID int NOT NULL,
    SubStudentName nvarchar(50) NULL,
    Sex int NOT NULL DEFAULT 0,
    Remark nvarchar(200) NULL,
    DateAndTime datetime NULL
);
