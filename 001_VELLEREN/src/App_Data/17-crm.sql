-- 17-crm.sql：咨询（潜在学员、回访、咨询设置）与前台收费。
-- 客户状态：备注与默认的下次回访天数（ConsultManage/Status 编辑，回访页按它填下次回访日期）。
ALTER TABLE Status ADD Remark nvarchar(200) NULL;
ALTER TABLE Status ADD NextReplyDays int NOT NULL DEFAULT 0;
-- 回访的录入时间（回访列表按它判断能否编辑、删除）。
ALTER TABLE Reply ADD InsertTime datetime NULL;
-- 咨询课程（潜在学员登记时选择）。
INSERT INTO PotCourse (CourseName, Orders, LockState) VALUES (N'英语', 1, 1);
INSERT INTO PotCourse (CourseName, Orders, LockState) VALUES (N'数学', 2, 1);
-- 潜在学员的自定义字段（Custom1–Custom5），默认不显示。
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Potential', 1, N'自定义1', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Potential', 2, N'自定义2', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Potential', 3, N'自定义3', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Potential', 4, N'自定义4', 120, 0);
INSERT INTO CustomFields (TableName, CustomIndex, CustomName, CustomWidth, CustomState) VALUES (N'Potential', 5, N'自定义5', 120, 0);
-- 前台的学员页（Register、Consultant、ConsultManage、Affairs 中的学员、选班、课时包页）
-- 课时包的录入时间（编辑、删除按它判断权限）：插入时未给出则取当时
CREATE TRIGGER StuCourseInsertTime AFTER INSERT ON StuCourse WHEN NEW.InsertTime IS NULL BEGIN UPDATE StuCourse SET InsertTime = datetime('now', 'localtime') WHERE StuCourseID = NEW.StuCourseID; END;
-- 学员服务开通时的消费明细（Register/StuServiceSub、PostStuService 显示其项目名）
ALTER TABLE StuService ADD BillItemID int NOT NULL DEFAULT 0;
-- 旧积分兑换表的录入时间（Register/PointsExchange 按它判断能否编辑、删除）
ALTER TABLE PointsExchange ADD InsertTime datetime NULL;
-- 请假的录入时间（PurviewKey 按它判断请假能否查看、删除）
ALTER TABLE Leave ADD InsertTime datetime NULL;
