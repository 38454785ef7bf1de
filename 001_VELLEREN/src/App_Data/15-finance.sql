-- 15-finance.sql: the finance department's student pages (area A12, issue 20).
-- BillItem.DealWithState is the older name of BillItem.ServiceState (Finance/StuProduct reads it:
-- 1 placed in a class / handled, 0 not yet, -1 refunded); it follows ServiceState.
ALTER TABLE BillItem ADD DealWithState int NOT NULL DEFAULT 0;
CREATE TRIGGER BillItemDealWithState AFTER INSERT ON BillItem BEGIN UPDATE BillItem SET DealWithState = NEW.ServiceState WHERE BillItemID = NEW.BillItemID; END;
CREATE TRIGGER BillItemDealWithState2 AFTER UPDATE OF ServiceState ON BillItem BEGIN UPDATE BillItem SET DealWithState = NEW.ServiceState WHERE BillItemID = NEW.BillItemID; END;
-- a fee item whose QuantifiedType is -1 has no service period to keep (Finance/StuProduct links the others to Finance/PostStuFeeItem)
ALTER TABLE FeeItem ADD QuantifiedType int NOT NULL DEFAULT 0;
-- Finance/StuFeeItem checks who may edit a student's fee item by its entry time
ALTER TABLE StuFeeItem ADD InsertTime datetime NULL;
