-- 教务、财务、教师页面读写的列（Finance/BillDetails 读消费明细的提成人数、提成人、提成金额）；
-- 业绩分配（Finance/Cake）记在 Cake 表，消费明细的这三列随该明细的分配行（人数、员工姓名、金额合计）
ALTER TABLE BillItem ADD CakeCount int NOT NULL DEFAULT 0;
ALTER TABLE BillItem ADD CakeText nvarchar(200) NULL;
ALTER TABLE BillItem ADD CakeMoney money NOT NULL DEFAULT 0;
CREATE TRIGGER CakeBillItem AFTER INSERT ON Cake BEGIN UPDATE BillItem SET CakeCount = (SELECT COUNT(*) FROM Cake WHERE BillItemID = NEW.BillItemID), CakeText = (SELECT group_concat(ToTrueName) FROM Cake WHERE BillItemID = NEW.BillItemID), CakeMoney = (SELECT ifnull(SUM(CakeMoney), 0) FROM Cake WHERE BillItemID = NEW.BillItemID) WHERE BillItemID = NEW.BillItemID; END;
CREATE TRIGGER CakeBillItem2 AFTER UPDATE ON Cake BEGIN UPDATE BillItem SET CakeCount = (SELECT COUNT(*) FROM Cake WHERE BillItemID = NEW.BillItemID), CakeText = (SELECT group_concat(ToTrueName) FROM Cake WHERE BillItemID = NEW.BillItemID), CakeMoney = (SELECT ifnull(SUM(CakeMoney), 0) FROM Cake WHERE BillItemID = NEW.BillItemID) WHERE BillItemID = NEW.BillItemID; END;
CREATE TRIGGER CakeBillItem3 AFTER DELETE ON Cake BEGIN UPDATE BillItem SET CakeCount = (SELECT COUNT(*) FROM Cake WHERE BillItemID = OLD.BillItemID), CakeText = (SELECT group_concat(ToTrueName) FROM Cake WHERE BillItemID = OLD.BillItemID), CakeMoney = (SELECT ifnull(SUM(CakeMoney), 0) FROM Cake WHERE BillItemID = OLD.BillItemID) WHERE BillItemID = OLD.BillItemID; END;
-- Finance/Account 的收款账户备注（db.Account 的增、改写入 Remark）
ALTER TABLE Account ADD Remark nvarchar(200) NULL;
