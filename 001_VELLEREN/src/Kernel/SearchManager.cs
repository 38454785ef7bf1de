/*
 * Runs read-only OLE DB queries over lesson, attendance and student-enrolment tables and returns
 * each result as a DataTable. Every method builds its own connection from the shared
 * connectionString field, binds dates and IDs as command parameters, fills a DataSet through an
 * OleDbDataAdapter and hands back one table. GetNotSignStudent and GetStuLessonTimes each run two
 * queries on one connection and merge them in memory. GetNotSignStudent drops enrolments that
 * already have attendance, and GetStuLessonTimes copies attendance values into placeholder columns
 * of the lesson rows.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VELLEREN.Kernel
{
	public class SearchManager
	{
        /// <summary>
        /// Read once, when the class is first used; each method opens a fresh connection from this
        /// value, so the class keeps no open connection between calls.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        private static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// Returns one row per StuClassID that has an Attend row for a lesson inside the calendar
        /// month containing today, with the grouping removing duplicates. A SchoolID of zero or
        /// less drops the school filter, so all schools are included.
        /// </summary>
        public static DataTable GetMonthAttend(DateTime today, int SchoolID)
        {
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                // The QType list is spliced into the SQL text rather than bound, and its only
                // values are the two literals set here: "1,2" when swq.SemesterLessonPrice is
                // true, otherwise "1".
                string nQType = "1,2";
                if (!swq.SemesterLessonPrice)
                {
                    nQType = "1";
                }

                string strSql = "Select Attend.StuClassID from LessonTime,Attend,StuClass " +
                                            "where LessonTime.LessonTimeID = Attend.LessonTimeID " +
                                            "and Attend.StuClassID = StuClass.StuClassID " +
                                            "and LessonTime.StartDate >= @StartDate " +
                                            "and LessonTime.EndDate < @EndDate " 
                                            + (SchoolID > 0 ? " and StuClass.SchoolID = @SchoolID" : "") + 
                                            " and StuClass.QType in (" + nQType + 
                                            ") group by Attend.StuClassID";
                OleDbCommand com = new OleDbCommand(strSql, con);
                OleDbDataAdapter adp = new OleDbDataAdapter();

                OleDbParameter paramStartDate = com.Parameters.Add("@StartDate", OleDbType.DBTimeStamp);
                // DateTime.ToString uses the current culture, so the provider has to parse that
                // text back into a timestamp.
                paramStartDate.Value = swq.Tools.GetMonthStart(today).ToString();

                OleDbParameter paramEndDate = com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp);
                // The end bound is compared with a strict "<", so it is set one day past the value
                // GetMonthEnd returns. This lets a lesson ending on the month's last day still
                // fall inside the range.
                paramEndDate.Value = swq.Tools.GetMonthEnd(today).AddDays(1).ToString();

                // OLE DB binds parameters by position, not by name, so this one must be added
                // after @StartDate and @EndDate to match where @SchoolID appears in the SQL. It is
                // added only when the SQL contains that placeholder.
                if (SchoolID > 0)
                    com.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;

                adp.SelectCommand = com;
                DataSet ds = new DataSet();
                // Fill opens the still-closed connection itself and closes it again afterwards.
                adp.Fill(ds);

                DataTable dt = ds.Tables[0];

                return dt;
            }
        }

        /// <summary>
        /// Returns up to 50 regular lessons (LessonType 1) whose ExeAbsent flag is null or 0,
        /// earliest first. The required LeStateID depends on the class type: classes of type 0 need
        /// LeStateID 1 and classes of type 1 need LeStateID 0. A ClassType of -1 or lower matches
        /// both class types.
        /// </summary>
        public static DataTable GetAbsentLessonTimes(string StartDate, string EndDate, int ClassType)
        {
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                // ClassType is an int, so concatenating it into the SQL yields a bare number such
                // as "Class.ClassType = 1" with no quoting needed.
                string strSql = "Select top 50 LessonTimeID from LessonTime,Class " +
                                            "where LessonTime.ClassID = Class.ClassID " +
                                            "and (LessonTime.ExeAbsent is null or LessonTime.ExeAbsent = 0) " +
                                            "and LessonTime.LessonType = 1 " +
                                            "and ((Class.ClassType = 0 and LessonTime.LeStateID = 1) or (Class.ClassType = 1 and LessonTime.LeStateID = 0)) " +
                                            "and LessonTime.StartDate >= @StartDate " +
                                            "and LessonTime.EndDate < @EndDate " +
                                            (ClassType > -1 ? " and Class.ClassType = " + ClassType : "") +
                                            " order by LessonTime.StartDate asc";
                OleDbCommand com = new OleDbCommand(strSql, con);
                OleDbDataAdapter adp = new OleDbDataAdapter();
                // The dates arrive as strings and are bound as DBTimeStamp, so callers must pass
                // text the provider can convert. These two Adds follow the order of the
                // placeholders in the SQL.
                com.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate;

                adp.SelectCommand = com;
                DataSet ds = new DataSet();
                adp.Fill(ds);

                DataTable dt = ds.Tables[0];

                return dt;
            }
        }

        /// <summary>
        /// Applies the same unprocessed, regular-lesson and date filters as GetAbsentLessonTimes,
        /// but without the LeStateID or class-type conditions, returning the 50 earliest matches.
        /// </summary>
        public static DataTable GetLessonTime111(string StartDate, string EndDate)
        {
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                string strSql = "Select top 50 LessonTimeID from LessonTime,Class " +
                                            "where LessonTime.ClassID = Class.ClassID " +
                                            "and (LessonTime.ExeAbsent is null or LessonTime.ExeAbsent = 0) " +
                                            "and LessonTime.LessonType = 1 " +
                                            "and LessonTime.StartDate >= @StartDate " +
                                            "and LessonTime.EndDate < @EndDate " +
                                            " order by LessonTime.StartDate asc";
                OleDbCommand com = new OleDbCommand(strSql, con);
                OleDbDataAdapter adp = new OleDbDataAdapter();
                com.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate;

                adp.SelectCommand = com;
                DataSet ds = new DataSet();
                adp.Fill(ds);

                DataTable dt = ds.Tables[0];

                return dt;
            }
        }

        /// <summary>
        /// Uses the same filters as GetLessonTime111 plus the optional class type, but sorts
        /// descending. "top 50" therefore keeps the 50 latest lessons in the range rather than the
        /// earliest.
        /// </summary>
        public static DataTable GetAttendLessonTimes(string StartDate, string EndDate, int ClassType)
        {
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                string strSql = "Select top 50 LessonTimeID from LessonTime,Class " +
                                            "where LessonTime.ClassID = Class.ClassID " +
                                            "and (LessonTime.ExeAbsent is null or LessonTime.ExeAbsent = 0) " +
                                            "and LessonTime.LessonType = 1 " +
                                            "and LessonTime.StartDate >= @StartDate " +
                                            "and LessonTime.EndDate < @EndDate " +
                                            (ClassType > -1 ? " and Class.ClassType = " + ClassType : "") +
                                            " order by LessonTime.StartDate desc";
                OleDbCommand com = new OleDbCommand(strSql, con);
                OleDbDataAdapter adp = new OleDbDataAdapter();
                com.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate;

                adp.SelectCommand = com;
                DataSet ds = new DataSet();
                adp.Fill(ds);

                DataTable dt = ds.Tables[0];

                return dt;
            }
        }

        /// <summary>
        /// Returns the active enrolments (ScStateID 1) of the lesson's class that still have
        /// lessons left, are not expired and have no Attend row for this lesson. For example, if
        /// enrolments 5, 7 and 9 qualify and only 7 has attendance, the table holds 5 and 9.
        /// </summary>
        public static DataTable GetNotSignStudent(int LessonTimeID)
        {
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                OleDbCommand com = new OleDbCommand();
                com.Connection = con;
                // The connection is opened explicitly because pi.db.getValues runs on com
                // directly. The later Fill calls find it already open and leave it open until the
                // using block disposes it.
                con.Open();

                // The four values are read positionally, so the order of columns in this SELECT
                // must match the indexes and casts below.
                List<object> values = pi.db.getValues(com, "Select StartDate,EndDate,ClassID,LessonType from LessonTime where LessonTimeID = " + LessonTimeID);

                // An unknown LessonTimeID is reported through ErrorManger.Throw before values is
                // indexed.
                if (values.Count == 0)
                {
                    ErrorManger.Throw("课次不存在。", false);
                }

                DateTime StartDate = (DateTime)values[0];
                DateTime EndDate = (DateTime)values[1];
                int ClassID = (int)values[2];
                int LessonType = (int)values[3];
                // Lessons of type 0 are refused for this automatic processing, as the error
                // message states.
                if (LessonType == 0)
                {
                    ErrorManger.Throw("补课课次不可用于自动考勤处理。", false);
                }

                // An enrolment qualifies when it started before the lesson's end, is in state 1
                // with QType 1, has CourseProgress below its purchased Lessons, and has no
                // ExpiryDate or one on or after the lesson's end. ClassID is an int formatted into
                // the text.
                string strSql = string.Format(@" 
                                                            Select StuClass.StuClassID                   
                                                            from StuClass,Class
                                                            where Class.ClassID = StuClass.ClassID
                                                            and StuClass.DateAndTime < @EndDate
                                                            and StuClass.ScStateID = 1
                                                            and (StuClass.QType = 1 and StuClass.CourseProgress < StuClass.Lessons and (StuClass.ExpiryDate is null or StuClass.ExpiryDate >= @EndDate))
                                                            and StuClass.ClassID = {0}"
                                                            , ClassID);
                
                com = new OleDbCommand(strSql, con);

                OleDbDataAdapter adp = new OleDbDataAdapter();
                com.Parameters.Clear();
                // Only @EndDate is bound, even though it appears twice in the SQL. Whether the
                // provider fills both positions from one parameter depends on the provider.
                com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate.ToString();
                adp.SelectCommand = com;
                DataSet ds = new DataSet();

                // Naming the tables "Student" and "Attend" lets both results share one DataSet and
                // be fetched by name below.
                adp.Fill(ds, "Student");

                strSql = @"Select Attend.StuClassID                   
                                                            from Attend
                                                            where Attend.LessonTimeID = " + LessonTimeID;
                com = new OleDbCommand(strSql, con);
                adp = new OleDbDataAdapter();
                adp.SelectCommand = com;
                
                adp.Fill(ds, "Attend");
                DataTable stuTable = ds.Tables["Student"];
                DataTable attendTable = ds.Tables["Attend"];
                foreach (DataRow dr in stuTable.Rows)
                {
                    int StuClassID = (int)dr["StuClassID"];
                    // The filter expression matches by StuClassID within the in-memory Attend
                    // table, so no further database query runs per student.
                    DataRow[] attdDrs = attendTable.Select("StuClassID=" + StuClassID);
                    if (attdDrs.Length > 0)
                    {
                        // After Fill the rows are Unchanged, so Delete only marks them as Deleted
                        // and the foreach over Rows can keep going. AcceptChanges then removes the
                        // marked rows, leaving only students without attendance.
                        dr.Delete();
                    }
                }
                stuTable.AcceptChanges();

                return stuTable;
            }

            
        }

        public static DataTable GetStuLessonTimes(DateTime ToDay , int StudentID)
        {
            // The range runs from midnight of ToDay to the end of that day, which covers lessons
            // that start and end on that day.
            return GetStuLessonTimes(ToDay.Date.ToString(), ToDay.Date.ToString(), StudentID);
        }

        /// <summary>
        /// Returns one row per pairing of a regular lesson in the range with one of the student's
        /// enrolments in that lesson's class, earliest first. The enrolment must have started
        /// before the lesson and be either active (state 1) or in state 0 with a ChangeDate after
        /// the lesson started.
        /// </summary>
        public static DataTable GetStuLessonTimes(string StartDate, string EndDate, int StudentID)
        {
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                // The first four columns are constant placeholders that the loop below overwrites
                // from attendance data. Lessons without attendance keep 0, 0, 0 and an empty
                // remark.
                string strSql = @"Select 
                                        0.00 as CurrentLessons, 
                                        0 as AttendID, 
                                        0 as AtStateID, 
                                        '' as Remark, 
                                        StuClass.StuClassID, 
                                        StuClass.ScStateID, 
                                        StuClass.CourseProgress, 
                                        StuClass.Lessons, 
                                        StuClass.ClassID, 
                                        StuClass.ClassName, 
                                        StuClass.StudentID, 
                                        StuClass.StudentName, 
                                        StuClass.SchoolID, 
                                        StuClass.DateAndTime,
                                        StuClass.ChangeDate,

                                        LessonTime.LessonTimeID, 
                                        LessonTime.LeStateID, 
                                        LessonTime.Subject, 
                                        LessonTime.StartDate, 
                                        LessonTime.EndDate, 
                                        LessonTime.LessonType, 
                                        LessonTime.Place,
                                        LessonTime.ClassroomID, 
                                        LessonTime.Lessons as LDLessons, 
                                        LessonTime.TeacherID, 
                                        LessonTime.Remark as LDRemark,
                                        LessonTime.AssistantName,
                                        LessonTime.VideoUrl,
                                        LessonTime.TeacherName, 
                                        Classroom.ClassroomName,
                                        Class.SetParameters,
                                        Users.LiveBroadcast 

                                        from LessonTime,Class,StuClass,Classroom,Users 
                                        where 
                                        LessonTime.ClassID = Class.ClassID 
                                        and StuClass.ClassID = Class.ClassID
                                        and LessonTime.TeacherID = Users.UserID
                                        and LessonTime.ClassroomID = Classroom.ClassroomID 
                                        and StuClass.DateAndTime < LessonTime.StartDate 
                                        and ((StuClass.ScStateID = 0 and StuClass.ChangeDate > LessonTime.StartDate) or StuClass.ScStateID = 1)
                                        and LessonTime.LessonType = 1
                                        and StuClass.StudentID = @StudentID 
                                        and LessonTime.StartDate>=@StartDate 
                                        and LessonTime.EndDate<@EndDate order by LessonTime.StartDate asc";
                OleDbCommand com = new OleDbCommand(strSql, con);
                OleDbDataAdapter adp = new OleDbDataAdapter();
                // The parameters are added in the same order as @StudentID, @StartDate and
                // @EndDate appear in the WHERE clause, as positional OLE DB binding requires.
                com.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                com.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                // EndDate goes through swq.Data.GetDayMaxTime before binding, and the second query
                // applies the same conversion, so both queries cover exactly the same lessons.
                com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = swq.Data.GetDayMaxTime(EndDate).ToString();
                adp.SelectCommand = com;
                DataSet ds = new DataSet();
                adp.Fill(ds, "tb1");

                // Repeats the joins and filters of the first query but reads Attend through
                // StuClass, so only this student's attendance for those same lessons is returned.
                strSql = @"Select 
                                        Attend.LessonTimeID,                                         
                                        Attend.AttendID,                                         
                                        Attend.Lessons, 
                                        Attend.AtStateID, 
                                        Attend.Remark 

                                        from LessonTime,Attend,StuClass
                                        where 
                                        LessonTime.LessonTimeID = Attend.LessonTimeID
                                        and StuClass.StuClassID = Attend.StuClassID
                                        and StuClass.DateAndTime < LessonTime.StartDate 
                                        and ((StuClass.ScStateID = 0 and StuClass.ChangeDate > LessonTime.StartDate) or StuClass.ScStateID = 1)
                                        and LessonTime.LessonType = 1
                                        and StuClass.StudentID = @StudentID 
                                        and LessonTime.StartDate>=@StartDate 
                                        and LessonTime.EndDate<@EndDate order by LessonTime.StartDate asc";
                com = new OleDbCommand(strSql, con);
                adp = new OleDbDataAdapter();
                com.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                com.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = swq.Data.GetDayMaxTime(EndDate).ToString();
                adp.SelectCommand = com;
                adp.Fill(ds, "tb2");

                DataTable dtLd = ds.Tables["tb1"];
                DataTable dtAtd = ds.Tables["tb2"];

                // Rows are updated in place and never deleted, so the returned table keeps every
                // lesson row, merged or not.
                foreach (DataRow dr in dtLd.Rows)
                {
                    int lid = (int)dr["LessonTimeID"];
                    // Matching is by LessonTimeID alone, and only drs[0] is copied, so when
                    // several attendance rows exist for one lesson the others are ignored. For
                    // example, an Attend row with Lessons 1.5 and AtStateID 2 for lesson 12 sets
                    // that lesson row's CurrentLessons to 1.5 and AtStateID to 2.
                    DataRow[] drs = dtAtd.Select("LessonTimeID=" + lid);
                    if (drs.Length > 0)
                    {
                        dr["CurrentLessons"] = drs[0]["Lessons"];
                        dr["AttendID"] = drs[0]["AttendID"];
                        dr["AtStateID"] = drs[0]["AtStateID"];
                        dr["Remark"] = drs[0]["Remark"];
                    }
                }
                return dtLd;
            }

            
        }
        /// <summary>
        /// Returns the IDs of all lessons that start on or after 1 January of the given year and
        /// end before 1 January of the next year, in start order. A lesson crossing the year
        /// boundary belongs to neither year.
        /// </summary>
        public static DataTable GetStuLessonTimeID(int year)
        {
            DateTime startDate = new DateTime(year, 1, 1);
            // The end is exclusive through the "<" in the SQL, so the whole of the year's last day
            // is included.
            DateTime endDate = startDate.AddYears(1);
            using (OleDbConnection con = new OleDbConnection(connectionString))
            {
                string strSql = @"Select 
                                        LessonTime.LessonTimeID
                                        from LessonTime 
                                        where 
                                        LessonTime.StartDate>=@StartDate 
                                        and LessonTime.EndDate<@EndDate order by LessonTime.StartDate asc";
                OleDbCommand com = new OleDbCommand(strSql, con);
                OleDbDataAdapter adp = new OleDbDataAdapter();

                // These are DateTime values turned into current-culture strings before binding,
                // just as in GetMonthAttend.
                com.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = startDate.ToString();
                com.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = endDate.ToString();
                adp.SelectCommand = com;
                DataSet ds = new DataSet();
                adp.Fill(ds, "tb1");

                DataTable dtLd = ds.Tables["tb1"];
                return dtLd;
            }
        }
	}
}
