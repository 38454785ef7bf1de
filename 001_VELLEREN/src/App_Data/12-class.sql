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
-- area A10 pages (issue 20): Class/Holiday keeps a named holiday from StartDate to EndDate in Orders order
-- (db.Holiday); swq.Cache.GetHoliday counts each day of that span.
DROP TABLE Holiday;
CREATE TABLE Holiday (
    HolidayID int IDENTITY(1,1) PRIMARY KEY,
    HolidayName nvarchar(50) NOT NULL,
    StartDate datetime NOT NULL,
    EndDate datetime NULL,
    Orders int NOT NULL DEFAULT 0
);
-- StuClass.QuantifiedType is the older name of StuClass.QType (Teacher/Attend, Admin_Tools/AutoAbsentClear read it); it follows QType.
ALTER TABLE StuClass ADD QuantifiedType int NOT NULL DEFAULT 0;
CREATE TRIGGER StuClassQuantifiedType AFTER INSERT ON StuClass BEGIN UPDATE StuClass SET QuantifiedType = NEW.QType WHERE StuClassID = NEW.StuClassID; END;
CREATE TRIGGER StuClassQuantifiedType2 AFTER UPDATE OF QType ON StuClass BEGIN UPDATE StuClass SET QuantifiedType = NEW.QType WHERE StuClassID = NEW.StuClassID; END;
-- the teacher's comment page (Teacher/PostOpinion) shows late, early-leave and make-up counts of the enrolment
ALTER TABLE StuClass ADD LateCount int NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD AdvanceCount int NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD FillCount int NOT NULL DEFAULT 0;
-- the teacher's class student list (Teacher/ClassStudents) reads the student's mobile number
ALTER TABLE Student ADD MobileTel nvarchar(50) NULL;
