-- 16-service.sql：考勤终端与设备接口、短信与站内消息、学员自助、微信。
-- 刷卡签到扣课时按购课的先后（StuCourse.InsertTime）取用课时
ALTER TABLE StuCourse ADD InsertTime datetime NULL;
-- 考勤写入后按学员的考勤重算选班的补课、旷课、请假课时（ProgressManager）
ALTER TABLE StuClass ADD BLessons money NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD KLessons money NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD QLessons money NOT NULL DEFAULT 0;
-- 微信发送日志页（weixin/sendlog）按 LogID、消息类型与日期查询；微信时钟写入的发送时间即 DateAndTime
ALTER TABLE wx_SendLog RENAME COLUMN SendLogID TO LogID;
ALTER TABLE wx_SendLog ADD MsgType int NOT NULL DEFAULT 0;
ALTER TABLE wx_Sending ADD MsgType int NOT NULL DEFAULT 0;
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
-- 学员手机自助、支付宝与微信页面（Mobile/Student、Mobile/Payment、weixin、wxweb）
-- 学员首页（Mobile/Student/Cover.aspx 取 SlideID = 1）的幻灯片
INSERT INTO Slide (SlideID, SlideName, OpenDisplay) SELECT 1, N'学员首页', 1 WHERE NOT EXISTS (SELECT 1 FROM Slide WHERE SlideID = 1);
-- 经微信网页授权绑定了学员（UserType 1）或员工（3）的微信用户（db.WeiXin，weixin/oauth_response 写入，
-- 关注用户列表 weixin/subscribeList 与 weixinAPI 取学员、员工的 OpenID 时读）
CREATE TABLE wx_Users (
    WXUserID int IDENTITY(1,1) PRIMARY KEY,
    OpenID nvarchar(50) NOT NULL,
    UnionID nvarchar(50) NULL,
    NickName nvarchar(100) NULL,
    CID int NOT NULL DEFAULT 0,
    CName nvarchar(50) NULL,
    Password nvarchar(50) NULL,
    DateAndTime datetime NULL,
    Sex int NOT NULL DEFAULT 0,
    HeadImgUrl nvarchar(500) NULL,
    Province nvarchar(50) NULL,
    City nvarchar(50) NULL,
    Country nvarchar(50) NULL,
    UserType int NOT NULL DEFAULT 1
);
-- 微信提醒（db.wx_Remind，weixin/remind、remindPost3、remindAdd、remindPost2）：模板消息的开头、结尾（“文字$颜色$”）、
-- 链接与图文，发送的周期、时间（“时:分”或“时-时”）、提前天数、最多次数与是否同发短信
ALTER TABLE wx_Remind ADD firstDATA nvarchar(200) NULL;
ALTER TABLE wx_Remind ADD remarkDATA nvarchar(200) NULL;
ALTER TABLE wx_Remind ADD Url nvarchar(500) NULL;
ALTER TABLE wx_Remind ADD ArticleID int NOT NULL DEFAULT 0;
ALTER TABLE wx_Remind ADD RemindCycle int NOT NULL DEFAULT 0;
ALTER TABLE wx_Remind ADD RemindTime nvarchar(20) NULL;
ALTER TABLE wx_Remind ADD RemindDays int NOT NULL DEFAULT 0;
ALTER TABLE wx_Remind ADD StartDays int NOT NULL DEFAULT 0;
ALTER TABLE wx_Remind ADD EndDays int NOT NULL DEFAULT 0;
ALTER TABLE wx_Remind ADD RemindWeeks nvarchar(50) NULL;
ALTER TABLE wx_Remind ADD MaxRemindCount int NOT NULL DEFAULT 1;
ALTER TABLE wx_Remind ADD SMS int NOT NULL DEFAULT 0;
