-- 12-class.sql: class set-up, scheduling and attendance (area A10/A11/A15).
-- LessonDegree is the older name of the LessonTime table (db.LessonDegree in db/LessonTime.cs);
-- the pages that still name it read it through this view, and Attend.LessonDegreeID follows Attend.LessonTimeID.
CREATE VIEW LessonDegree AS SELECT LessonTime.*, LessonTime.LessonTimeID AS LessonDegreeID, LessonTime.ToLessonTimeID AS ToLessonDegreeID FROM LessonTime;
CREATE TRIGGER AttendLessonDegreeID AFTER INSERT ON Attend BEGIN UPDATE Attend SET LessonDegreeID = NEW.LessonTimeID WHERE AttendID = NEW.AttendID; END;
CREATE TRIGGER AttendLessonDegreeID2 AFTER UPDATE OF LessonTimeID ON Attend BEGIN UPDATE Attend SET LessonDegreeID = NEW.LessonTimeID WHERE AttendID = NEW.AttendID; END;
ALTER TABLE StuClass ADD SyncClassTime int NOT NULL DEFAULT 0;
ALTER TABLE AsynUpdate ADD UpdateCount int NOT NULL DEFAULT 0;
-- the period pages (Class/PeriodTime, Class/LessonTime) filter periods by their group as GroupType
ALTER TABLE PeriodTime ADD GroupType int NOT NULL DEFAULT 0;
