-- 教务、财务、教师页面读写的列（Finance/BillDetails 读消费明细的提成人数、提成人、提成金额）
ALTER TABLE BillItem ADD CakeCount int NOT NULL DEFAULT 0;
ALTER TABLE BillItem ADD CakeText nvarchar(200) NULL;
ALTER TABLE BillItem ADD CakeMoney money NOT NULL DEFAULT 0;
-- Finance/Account 的收款账户备注（db.Account 的增、改写入 Remark）
ALTER TABLE Account ADD Remark nvarchar(200) NULL;
