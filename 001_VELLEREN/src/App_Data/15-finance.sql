-- 15-finance.sql: the finance department's student pages.
-- BillItem.DealWithState is the older name of BillItem.ServiceState (Finance/StuProduct reads it:
-- 1 placed in a class / handled, 0 not yet, -1 refunded); it follows ServiceState.
ALTER TABLE BillItem ADD DealWithState int NOT NULL DEFAULT 0;
CREATE TRIGGER BillItemDealWithState AFTER INSERT ON BillItem BEGIN UPDATE BillItem SET DealWithState = NEW.ServiceState WHERE BillItemID = NEW.BillItemID; END;
CREATE TRIGGER BillItemDealWithState2 AFTER UPDATE OF ServiceState ON BillItem BEGIN UPDATE BillItem SET DealWithState = NEW.ServiceState WHERE BillItemID = NEW.BillItemID; END;
-- Finance/StuFeeItem and Register/StuFeeItem check who may edit a student's fee item by its entry time
ALTER TABLE StuFeeItem ADD InsertTime datetime NULL;
-- side menu: the finance department's entry pages (PurviewID as each page checks it in Page_Load)
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2040, 4, N'学员', 'Finance/StudentList.aspx', '', 0, 4, 0, 20);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2041, 4, N'钱包欠费', 'Finance/WalletArrearage.aspx', '', 0, 4, 99, 21);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2042, 4, N'钱包余额', 'Finance/WalletSurplus.aspx', '', 0, 4, 99, 22);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2043, 4, N'在线支付记录', 'Finance/StuPaymentLog.aspx', '', 0, 4, 93, 23);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2044, 4, N'课时明细', 'Finance/LessonTimeDetails.aspx', '', 0, 4, 100, 24);
