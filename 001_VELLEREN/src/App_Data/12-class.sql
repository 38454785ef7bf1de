-- 12-class.sql: class set-up, scheduling and attendance.
-- LessonDegree is the older name of the LessonTime table (db.LessonDegree in db/LessonTime.cs);
-- the pages that still name it read it through this view, and Attend.LessonDegreeID follows Attend.LessonTimeID.
CREATE VIEW LessonDegree AS SELECT LessonTime.*, LessonTime.LessonTimeID AS LessonDegreeID, LessonTime.ToLessonTimeID AS ToLessonDegreeID FROM LessonTime;
CREATE TRIGGER AttendLessonDegreeID AFTER INSERT ON Attend BEGIN UPDATE Attend SET LessonDegreeID = NEW.LessonTimeID WHERE AttendID = NEW.AttendID; END;
CREATE TRIGGER AttendLessonDegreeID2 AFTER UPDATE OF LessonTimeID ON Attend BEGIN UPDATE Attend SET LessonDegreeID = NEW.LessonTimeID WHERE AttendID = NEW.AttendID; END;
ALTER TABLE StuClass ADD SyncClassTime int NOT NULL DEFAULT 0;
-- the renewal pages (Register/EditStuClass, Mobile/Register/EditStuClass) show StuClass.SyncClassLessons beside SyncClassTime
ALTER TABLE StuClass ADD SyncClassLessons int NOT NULL DEFAULT 0;
ALTER TABLE AsynUpdate ADD UpdateCount int NOT NULL DEFAULT 0;
-- the period pages (Class/PeriodTime, Class/LessonTime) filter periods by their group as GroupType
ALTER TABLE PeriodTime ADD GroupType int NOT NULL DEFAULT 0;
-- StuClass.QuantifiedType is the older name of StuClass.QType (Teacher/Attend, Admin_Tools/AutoAbsentClear read it); it follows QType.
ALTER TABLE StuClass ADD QuantifiedType int NOT NULL DEFAULT 0;
CREATE TRIGGER StuClassQuantifiedType AFTER INSERT ON StuClass BEGIN UPDATE StuClass SET QuantifiedType = NEW.QType WHERE StuClassID = NEW.StuClassID; END;
CREATE TRIGGER StuClassQuantifiedType2 AFTER UPDATE OF QType ON StuClass BEGIN UPDATE StuClass SET QuantifiedType = NEW.QType WHERE StuClassID = NEW.StuClassID; END;
-- the comment pages (Teacher/PostOpinion, Mobile/Affairs/PostOpinion, Mobile/Teacher/PostOpinion) show late, early-leave and make-up counts of the enrolment;
-- the roll call keeps them as the enrolment's Attend rows (AtStateID 2 迟到, 3 早退; MakeUp = 1 among the attended 1～3, as Kernel/AsyncClass counts make-ups), and the counts follow them
ALTER TABLE StuClass ADD LateCount int NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD AdvanceCount int NOT NULL DEFAULT 0;
ALTER TABLE StuClass ADD FillCount int NOT NULL DEFAULT 0;
CREATE TRIGGER AttendStuClassCounts AFTER INSERT ON Attend BEGIN UPDATE StuClass SET LateCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = NEW.StuClassID AND AtStateID = 2), AdvanceCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = NEW.StuClassID AND AtStateID = 3), FillCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = NEW.StuClassID AND AtStateID IN (1, 2, 3) AND MakeUp = 1) WHERE StuClassID = NEW.StuClassID; END;
CREATE TRIGGER AttendStuClassCounts2 AFTER UPDATE OF AtStateID, MakeUp ON Attend BEGIN UPDATE StuClass SET LateCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = NEW.StuClassID AND AtStateID = 2), AdvanceCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = NEW.StuClassID AND AtStateID = 3), FillCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = NEW.StuClassID AND AtStateID IN (1, 2, 3) AND MakeUp = 1) WHERE StuClassID = NEW.StuClassID; END;
CREATE TRIGGER AttendStuClassCounts3 AFTER DELETE ON Attend BEGIN UPDATE StuClass SET LateCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = OLD.StuClassID AND AtStateID = 2), AdvanceCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = OLD.StuClassID AND AtStateID = 3), FillCount = (SELECT COUNT(*) FROM Attend WHERE StuClassID = OLD.StuClassID AND AtStateID IN (1, 2, 3) AND MakeUp = 1) WHERE StuClassID = OLD.StuClassID; END;
-- the teacher's class student list (Teacher/ClassStudents) reads the student's mobile number as MobileTel; the student pages keep it as Phone (手机)
ALTER TABLE Student ADD MobileTel nvarchar(50) NULL;
CREATE TRIGGER StudentMobileTel AFTER INSERT ON Student BEGIN UPDATE Student SET MobileTel = NEW.Phone WHERE StudentID = NEW.StudentID; END;
CREATE TRIGGER StudentMobileTel2 AFTER UPDATE OF Phone ON Student BEGIN UPDATE Student SET MobileTel = NEW.Phone WHERE StudentID = NEW.StudentID; END;
-- side menu: the academic department's and the teacher workbench's entry pages (PurviewID as each page checks it in Page_Load)
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2000, 3, N'教室', 'Class/Classroom.aspx', '', 0, 3, 76, 20);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2001, 3, N'上课时间段', 'Class/PeriodTime.aspx', '', 0, 3, 77, 21);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2002, 3, N'假日', 'Class/Holiday.aspx', '', 0, 3, 60, 22);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2003, 3, N'今日上课', 'Class/ChangeLessons.aspx', '', 0, 3, 59, 23);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2004, 3, N'教室课表', 'Class/LessonRoomTable.aspx', '', 0, 3, 83, 24);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2005, 3, N'老师课表', 'Class/LessonTeacherTable.aspx', '', 0, 3, 83, 25);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2006, 3, N'月课表', 'Class/LessonTable_Month.aspx', '', 0, 3, 83, 26);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2007, 3, N'老师月课表', 'Class/TeacherTimeMonth.aspx', '', 0, 3, 83, 27);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2008, 3, N'教室月课表', 'Class/ClassroomTimeMonth.aspx', '', 0, 3, 83, 28);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2009, 3, N'一对一约课', 'Class/StuTime.aspx', '', 0, 3, 0, 29);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2010, 3, N'待分班学员', 'Class/SelectClass.aspx', '', 0, 3, 0, 30);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2011, 3, N'待建课时包', 'Class/SelectCourse.aspx?module=1', '', 0, 3, 0, 31);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2020, 2, N'周课程表', 'Teacher/GradeTable.aspx', '', 0, 2, 46, 20);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2021, 2, N'我的月课表', 'Teacher/TeacherTimeMonth.aspx', '', 0, 2, 46, 21);
INSERT INTO Menu (ID, parentid, Name, Url, Target, SelectAction, PurviewGroupID, PurviewID, Orders) VALUES (2022, 2, N'一对一约课', 'Teacher/StuTime.aspx', '', 0, 2, 46, 22);
