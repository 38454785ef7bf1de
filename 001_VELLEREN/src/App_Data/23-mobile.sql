-- 手机版（员工）页面用到的数据
-- 手机版首页的幻灯片（Mobile/frame/index.aspx 取 SlideID = 2），无图片时用默认图
INSERT INTO Slide (SlideID, SlideName, OpenDisplay) SELECT 2, N'手机版首页', 1 WHERE NOT EXISTS (SELECT 1 FROM Slide WHERE SlideID = 2);
-- 手机版员工页（issue 22）
-- 学员评价（Mobile/Affairs/PostOpinion、Mobile/Teacher/PostOpinion）显示的迟到、早退、补课次数
ALTER TABLE StuClass ADD LateCount int NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD AdvanceCount int NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD FillCount int NOT NULL DEFAULT 0;
