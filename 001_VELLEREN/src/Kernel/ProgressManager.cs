/*
 * Keeps stored counters and derived fields in sync with attendance, lesson-time, class, student,
 * bill, payment and prospect rows in an OleDb database. The Add/Sub/Edit methods change counters
 * step by step: each asks a builder in the Sql region for UPDATE text, binds the parameters that
 * text still needs, and runs it on the caller's command, so the work joins the caller's connection
 * and transaction. The Recount_* methods instead rebuild a value from an aggregate query and
 * overwrite the stored one, which corrects any drift left by the step-by-step methods. Many steps
 * replace the command's CommandText and Parameters, so callers should not expect either to survive
 * a call. An Add and a later Sub (or Edit) for the same record cancel out only when given the same
 * state, makeup flag and lesson values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Text;
using System.Data;
using System.Web;
using static VELLEREN.swq;

namespace VELLEREN.Kernel
{
    /// <summary>
    ///ProgressManager 的摘要说明
    /// </summary>
    public class ProgressManager
    {
        #region 学员班级课程进度管理

        /// <summary>
        /// 学员正常课程增加课消
        /// </summary>
        public static void StuClass_Add_Progress(OleDbCommand Comm, int StuClassID, int AtStateID, int LessonType, decimal stu_lessons)
        {

            // The builder picks the column from AtStateID: states 1 to 3 go to CourseProgress, 4
            // to KLessons and 5 to QLessons. The amount stays in the text as the @Lessons
            // placeholder, and StuClassID is bound as @StuClassID.
            string updateClassProgresscommandtext = StuClassAddProgressSql(StuClassID, AtStateID, LessonType, stu_lessons);
            if (!String.IsNullOrEmpty(updateClassProgresscommandtext))
            {
                // OleDb binds parameters by position, so @Lessons is added before @StuClassID to
                // match the order in which the placeholders appear in the built text.
                Comm.Parameters.Clear();               
                Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = stu_lessons;
                Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                pi.db.exc(Comm, updateClassProgresscommandtext);
                // After the counter moves, the last attended date is rebuilt from the attendance
                // rows on held lesson times, so it follows the stored data rather than this one
                // change.
                Recount_LastAttendDate(Comm, StuClassID);
            }
        }

        /// <summary>
        /// 学员增加补课进度
        /// </summary>        
        /// <param name="StuClassID"></param>
        /// <param name="MakeUp"></param>
        /// <param name="AtStateID"></param>
        public static void StuClass_Add_MakeUpProgress(OleDbCommand Comm, int StuClassID, int AtStateID, int MakeUp, decimal makeupValue)
        {
            // Only a makeup record (MakeUp 1) in an attending state (1 to 3) counts toward
            // BLessons. For example, MakeUp 1 with AtStateID 4 changes nothing.
            if (MakeUp == 1 && AtStateID <= 3)
            {
                // The builder writes makeupValue into the SQL text as a literal, so @StuClassID is
                // the only parameter left to bind.
                string updateClassProgresscommandtext = StuClassAddMakeupProgressSql(StuClassID, makeupValue);
                if (!String.IsNullOrEmpty(updateClassProgresscommandtext))
                {
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                    pi.db.exc(Comm, updateClassProgresscommandtext);                    
                }
            }
        }

        /// <summary>
        /// 修改记录的课消进度
        /// </summary>
        public static void StuClass_Edit_Progress(OleDbCommand Comm, int StuClassID, int OldAtStateID, int AtStateID, decimal OldLessons, decimal Lessons, int OldMakeUp, int MakeUp)
        {
            // The builder compares the old and new state, makeup flag and lessons. It returns an
            // empty string when none of the three changed or when no column needs an adjustment,
            // and then neither the update nor the recounts run.
            string cmdtext = StuClassEditProgressSql(OldAtStateID, AtStateID, OldLessons , Lessons, OldMakeUp, MakeUp);
            if (!String.IsNullOrEmpty(cmdtext))
            {
                Comm.Parameters.Clear();                
                // Every amount is already written into the text by the builder, so only
                // @StuClassID is bound.
                Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                pi.db.exc(Comm, cmdtext);
                // LastAttendDate is rebuilt first. Recount_TotalLessons then sets Lessons equal to
                // CourseProgress for a row whose ScStateID is 0, whenever the two differ.
                Recount_LastAttendDate(Comm, StuClassID);
                Recount_TotalLessons(Comm, StuClassID);
            }
        }

        /// <summary>
        /// 学员课程减课消
        /// </summary>
        public static void StuClass_Sub_Progress(OleDbCommand Comm, int StuClassID, int AtStateID, int LessonType, decimal Lessons)
        {
            // Works like StuClass_Add_Progress and picks the same column from AtStateID, but
            // subtracts instead of adding. Calling it with the arguments of an earlier add undoes
            // that add.
            string cmdtext = StuClassSubProgressSql(StuClassID, AtStateID, LessonType, Lessons);
            if (!String.IsNullOrEmpty(cmdtext))
            {
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                pi.db.exc(Comm, cmdtext);
                Recount_LastAttendDate(Comm, StuClassID);
            }
        }

        /// <summary>
        /// 学员减少补课进度
        /// </summary>
        public static void StuClass_Sub_MakeUpProgress(OleDbCommand Comm, int StuClassID, int AtStateID, int MakeUp, decimal makeupValue)
        {
            // Uses the same gate as StuClass_Add_MakeUpProgress, so a subtraction undoes only what
            // an add with the same MakeUp and AtStateID would have counted.
            if (MakeUp == 1 && AtStateID <= 3)
            {
                string updateClassProgresscommandtext = StuClassSubMakeupProgressSql(StuClassID, makeupValue);
                if (!String.IsNullOrEmpty(updateClassProgresscommandtext))
                {
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                    pi.db.exc(Comm, updateClassProgresscommandtext);
                }
            }
        }
        #endregion

        #region  上课记录课时进度管理

        /// <summary>
        /// 上课记录增加统计进度
        /// </summary>
        public static void LessonTime_Add_Progress(OleDbCommand Comm, int LessonTimeID, int AtStateID, int Increment)
        {
            // The counter is picked from AtStateID: states 1 to 3 move FactCount, 4 TruancyCount
            // and 5 LeaveCount. Increment is written into the text, so only @LessonTimeID is
            // bound.
            string cmdtext = LessonTimeAddProgressSql(LessonTimeID, AtStateID,Increment);
            if (!String.IsNullOrEmpty(cmdtext))
            {
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                pi.db.exc(Comm, cmdtext);
            }
        }

        /// <summary>
        /// 上课记录增加统计补课人次
        /// </summary>
        public static void LessonTime_Add_MakeUpProgress(OleDbCommand Comm, int LessonTimeID, int makeupValue)
        {
            // Adds makeupValue to MakeUpCount. Unlike the student-class makeup methods there is no
            // gate on state or flag here, so the caller decides when the row counts.
            string cmdtext = LessonTimeAddMakeupProgressSql(LessonTimeID, makeupValue);
            if (!String.IsNullOrEmpty(cmdtext))
            {
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                pi.db.exc(Comm, cmdtext);
            }
        }

        /// <summary>
        /// 修改上课记录的统计数据
        /// </summary>
        public static void LessonTime_Edit_Progress(OleDbCommand Comm, int LessonTimeID, int OldAtStateID, int AtStateID,int OldMakeUp,int MakeUp)
        {
            // Returns nothing to run unless the state or the makeup flag changed. These counters
            // count people, so a change in lessons alone does not touch them.
            string cmdtext = LessonTimeEditProgressSql(LessonTimeID, OldAtStateID, AtStateID, OldMakeUp, MakeUp);
            if (!String.IsNullOrEmpty(cmdtext))
            {
                Comm.Parameters.Clear();                
                Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                pi.db.exc(Comm, cmdtext);
            }
        }

        /// <summary>
        /// 上课记录减去统计数据
        /// </summary>
        public static void LessonTime_Sub_Progress(OleDbCommand Comm, int LessonTimeID, int AtStateID)
        {
            // Each attendance row counts as one, so the builder subtracts 1 from the counter for
            // AtStateID and takes no amount.
            string cmdtext = LessonTimeSubProgressSql(LessonTimeID, AtStateID);
            if (!String.IsNullOrEmpty(cmdtext))
            {
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                pi.db.exc(Comm, cmdtext);
            }
        }

        /// <summary>
        /// 上课记录减少统计补课人次
        /// </summary>
        public static void LessonTime_Sub_MakeUpProgress(OleDbCommand Comm, int LessonTimeID, int makeupValue)
        {
            // Subtracts makeupValue from MakeUpCount and is the mirror of
            // LessonTime_Add_MakeUpProgress.
            string cmdtext = LessonTimeSubMakeupProgressSql(LessonTimeID, makeupValue);
            if (!String.IsNullOrEmpty(cmdtext))
            {
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                pi.db.exc(Comm, cmdtext);
            }
        }
        #endregion

        #region 班级统计进度管理

        /// <summary>
        /// 增加班级统计课程进度
        /// </summary>
        public static void Class_Add_CourseProgress(OleDbCommand Comm, decimal Increment, int ClassID)
        {
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@Increment", OleDbType.Decimal).Value = Increment;  
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            // The CourseProgress >= 0 filter leaves a class untouched while its stored progress is
            // negative.
            pi.db.exc(Comm, "Update Class set CourseProgress = CourseProgress + @Increment where CourseProgress >= 0 and ClassID = @ClassID");
        }

        /// <summary>
        /// 减少班级统计课程进度
        /// </summary>
        public static void Class_Sub_CourseProgress(OleDbCommand Comm, decimal Increment, int ClassID)
        {
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@Increment", OleDbType.Decimal).Value = Increment;
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            // The CourseProgress > 0 filter skips a class whose progress is already zero or below.
            // For example, a class at 0 stays at 0 after a subtraction.
            pi.db.exc(Comm, "Update Class set CourseProgress = CourseProgress - @Increment where CourseProgress > 0 and ClassID = @ClassID");
        }

        /// <summary>
        /// 修改学员课时，班级总课时同步增加
        /// </summary>
        public static bool StuClass_Edit_Lessons(OleDbCommand Comm, decimal LessonsIncrement, object ExpiryDate, int StuClassID)
        {
            // A null expiry date is replaced with DBNull so the expiry parameter carries a
            // database null instead of a missing value.
            if (ExpiryDate == null) ExpiryDate = DBNull.Value;
            // getValues returns the first row's columns in select order, so indexes 0, 1 and 2
            // below are ClassType, ClassID and QType.
            List<object> rdata = pi.db.getValues(Comm, "Select Class.ClassType,Class.ClassID,StuClass.QType from Class,StuClass where Class.ClassID = StuClass.ClassID and StuClass.StuClassID = @StuClassID", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            int ClassType = (int)rdata[0];
            int ClassID = (int)rdata[1];
            int QType = (int)rdata[2];
            // Only when QType is 1 do the student's own Lessons and ExpiryDate change. The class
            // total below is decided on its own, by ClassType.
            if (QType == 1)
            {
                Comm.CommandText = "Update StuClass set Lessons = Lessons + @Increment,ExpiryDate = @ExpiryDate where StuClassID = @StuClassID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@Increment", OleDbType.Decimal).Value = LessonsIncrement;
                Comm.Parameters.Add("@ExpiryDate", OleDbType.DBTimeStamp).Value = swq.Data.GetDayMaxTime(ExpiryDate);
                Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                Comm.ExecuteNonQuery();

            }
            // The class's Lessons moves by the same increment only for ClassType 1, whatever the
            // QType. An increment of -2 on such a class takes 2 lessons off the class total.
            if (ClassType == 1)//固定班                
            {
                pi.db.exc(Comm, "Update Class set  Lessons = Lessons + @Increment where  ClassID = @ClassID", true,
                    pi.db.Param("@Increment", OleDbType.Decimal, LessonsIncrement),
                    pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            }

            // Always returns true; a failure shows up as an exception from the database calls
            // above.
            return true;
        }
        #endregion

        #region 学员统计进度管理

        /// <summary>
        /// 学员账单计数
        /// </summary>
        public static void Student_BillCount(OleDbCommand Comm,int Increment, int StudentID)
        {
            // The increment is added as given, so a negative value lowers BillCount.
            Comm.CommandText = "Update Student set BillCount=BillCount + @Increment where StudentID = @StudentID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@Increment", OleDbType.Integer).Value = Increment;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.ExecuteNonQuery();
        }
        #endregion

        #region 重新计算统计

        /// <summary>
        /// 重新计算班级已排课时数
        /// </summary>
        public static void Recount_ArrangeLessons(OleDbCommand Comm, int ClassID)
        {
            // Adds up Lessons over every LessonType 1 lesson time of the class, whatever its
            // LeStateID. Recount_ClassProgress sums only the held ones (LeStateID 1).
            decimal t = pi.db.getDecimal(Comm, "Select Sum(Lessons) from LessonTime where LessonTime.ClassID = @ClassID and LessonType = 1", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            pi.db.exc(Comm, "Update Class set ArrangeLessons = @ArrangeLessons where ClassID = @ClassID", true,
              pi.db.Param("@ArrangeLessons", OleDbType.Decimal, t),
              pi.db.Param("@ClassID", OleDbType.Decimal, ClassID));
        }

        /// <summary>
        /// 重新计算班级结束日期
        /// </summary>
        public static void Recount_ClassEndDate(OleDbCommand Comm, int ClassID)
        {
            // The lesson time with the latest StartDate supplies the candidate end date. Ordering
            // is by StartDate, not by EndDate.
            object NewEndDate = pi.db.getValue(Comm, "Select top 1 EndDate from LessonTime where ClassID = @ClassID order by StartDate desc", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            // When the class has no lesson times the result is null, which becomes DBNull, so any
            // update below clears the dates.
            if (NewEndDate == null) NewEndDate = DBNull.Value;
            List<object> rdata = pi.db.getValues(Comm, "Select EndDate,Lessons,ArrangeLessons from Class where ClassID = @ClassID", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            object cEndDate = rdata[0];
            decimal cLessons = (decimal)rdata[1];
            decimal cArrangeLess = (decimal)rdata[2];
            bool updateenddate = false;

            //如果结束日期未设定，则程序自动设置
            if (cEndDate is DateTime)
            {
                // With an end date already set, the date moves only when the new value is a date
                // and either ends later, or the class's Lessons is no more than ArrangeLessons.
                // For example, end 30 June and latest lesson ending 15 June with Lessons 20 and
                // ArrangeLessons 16 keeps 30 June; with ArrangeLessons 20 it moves back to 15
                // June.
                if (NewEndDate is DateTime)
                {
                    if ((DateTime)NewEndDate > (DateTime)cEndDate)
                    {//如果上课记录结束日期比排课结束日期晚，则结束日期调整变更为其
                        updateenddate = true;
                    }
                    else if(cLessons <= cArrangeLess)
                    {
                        updateenddate = true;
                    }
                }

            }
            else
            {
                // A class with no date in EndDate always takes the new value, which may itself be
                // DBNull.
                updateenddate = true;
            }

            if (updateenddate)
            {
                // EndDate and LastArrangeDate both get the new value. A date is bound as its
                // string form and DBNull as itself, leaving the conversion to the provider.
                Comm.CommandText = "Update Class set EndDate=@EndDate,LastArrangeDate=@EndDate where ClassID = @ClassID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = NewEndDate != DBNull.Value ? NewEndDate.ToString() : (object)NewEndDate;
                Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                Comm.ExecuteNonQuery();

                // Student-class rows with SyncClassTime 1 follow the class end date as their
                // ExpiryDate. Other rows keep their own expiry.
                Comm.CommandText = "Update StuClass set ExpiryDate=@EndDate where SyncClassTime = 1 and ClassID = @ClassID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = NewEndDate != DBNull.Value ? NewEndDate.ToString() : (object)NewEndDate;
                Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                Comm.ExecuteNonQuery();
            }
            else
            {
                // When the class end date is kept, only LastArrangeDate moves to the end of the
                // latest lesson time.
                Comm.CommandText = "Update Class set LastArrangeDate=@EndDate where ClassID = @ClassID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = NewEndDate != DBNull.Value ? NewEndDate.ToString() : (object)NewEndDate;
                Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                Comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 重新计算班级上课课程进度
        /// </summary>
        public static void Recount_ClassProgress(OleDbCommand Comm, int ClassID)
        {
            // Only held lesson times (LeStateID 1) of LessonType 1 count. The sum replaces
            // CourseProgress outright, so drift from Class_Add/Sub_CourseProgress is corrected.
            decimal value = pi.db.getDecimal(Comm, "Select Sum(Lessons) from LessonTime where LeStateID = 1 and LessonTime.ClassID = @ClassID and LessonType = 1", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            pi.db.exc(Comm, "Update Class set CourseProgress = @CourseProgress where ClassID = @ClassID", true,
              pi.db.Param("@CourseProgress", OleDbType.Decimal, value),
              pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
        }

        /// <summary>
        /// 重新计算当前人数
        /// </summary>
        public static void Recount_ClassStuCount(OleDbCommand Comm, int ClassID)
        {
            // Only rows with ScStateID 1 count toward the class's StuCount, whereas
            // Recount_StuClassCount also counts state 2.
            Comm.CommandText = "Select Count(*) from StuClass where ScStateID in(1) and ClassID = @ClassID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ClassID", OleDbType.Integer);
            Comm.Parameters["@ClassID"].Value = ClassID;
            int i = Convert.ToInt32(Comm.ExecuteScalar());
            Comm.CommandText = "Update Class set StuCount = @StuCount where ClassID = @ClassID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@StuCount", OleDbType.Integer).Value = i;
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.ExecuteNonQuery();
        }

        /// <summary>
        /// 重新计算班内所有学员课程进度
        /// </summary>
        public static void Recount_AllStuClassProgress(OleDbCommand Comm, int ClassID)
        {
            // Each student-class row of the class is recounted in turn on the same command.
            // getRows gives each row as a List<object> with StuClassID at index 0.
            List<object> Rows = pi.db.getRows(Comm, "Select StuClassID from StuClass where ClassID = @ClassID", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
            foreach (List<object> row in Rows)
            {
                Recount_StuClassProgress(Comm, (int)row[0]);
            }
        }

        /// <summary>
        /// 重新计算学员课程进度
        /// </summary>
        public static void Recount_StuClassProgress(OleDbCommand Comm, int StuClassID)
        {            
            // Four sums come from the attendance rows. States 1 to 3 give CourseProgress, the
            // MakeUp 1 part of those gives BLessons, state 4 gives KLessons and state 5 gives
            // QLessons. This is the same mapping the step-by-step builders use, so a recount and a
            // matching series of Add/Sub calls should agree.
            object CourseProgress = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (1,2,3) and StuClassID=" + StuClassID);
            object BLessons = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (1,2,3) and Attend.MakeUp = 1 and StuClassID=" + StuClassID);
            object KLessons = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (4) and StuClassID=" + StuClassID);
            object QLessons = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (5) and StuClassID=" + StuClassID);
            // All four columns are overwritten together, each passed through swq.Data.GetDecimal
            // with 0 as its second argument.
            pi.db.exc(Comm, "update StuClass set  CourseProgress = @CourseProgress, BLessons = @BLessons, KLessons = @KLessons, QLessons = @QLessons where StuClassID = " + StuClassID, true,
              pi.db.Param("@CourseProgress", OleDbType.Decimal, swq.Data.GetDecimal(CourseProgress, 0)),
              pi.db.Param("@BLessons", OleDbType.Decimal, swq.Data.GetDecimal(BLessons, 0)),
              pi.db.Param("@KLessons", OleDbType.Decimal, swq.Data.GetDecimal(KLessons, 0)),
              pi.db.Param("@QLessons", OleDbType.Decimal, swq.Data.GetDecimal(QLessons, 0))
              );
        }

        /// <summary>
        /// 重新计算学员课程进度
        /// </summary>
        public static void Recount_StuClassProgress(int StuClassID)
        {
            // This overload runs the recount in its own connection and transaction and commits
            // only when the recount finishes without an exception.
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction tran = Conn.BeginTransaction();
                Comm.CommandTimeout = db.TranTimeOut;
                Comm.Transaction = tran;
                try
                {
                    Recount_StuClassProgress(Comm, StuClassID);
                    tran.Commit();
                }
                catch (OleDbException ex)
                {
                    // An OleDbException rolls the transaction back and is thrown again. Other
                    // exception types are not caught here and go straight through the finally
                    // block.
                    tran.Rollback();
                    throw ex;
                }
                finally
                {
                    // The command is disposed and the connection closed whether or not the recount
                    // succeeded.
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// 重新计算上课记录课程进度
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="LessonTimeID"></param>
        public static void Recount_LessonTimeProgress(OleDbCommand Comm, int LessonTimeID)
        {
            // There are five slots, one per AtStateID 1 to 5, at index state - 1. Each starts at
            // zero, so a state with no attendance rows counts as zero.
            List<int> effect = new List<int>();
            effect.Add(0);
            effect.Add(0);
            effect.Add(0);
            effect.Add(0);
            effect.Add(0);
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
            // Gives one row per attendance state present on this lesson time, holding the state
            // and its head count. It uses the @LessonTimeID bound just above.
            DataTable dt = pi.db.getDT(Comm, "Select AtStateID,Count(*) from Attend where LessonTimeID = @LessonTimeID group by AtStateID order by AtStateID asc");
            foreach (DataRow r in dt.Rows)
            {
                // State 3 maps to index 2. A state above 5 gives an index of 5 or more and is
                // skipped by the check below.
                int i = (int)r[0] - 1;
                if (i < 5)
                    effect[i] = (int)r[1];
            }
            // Attending states 1, 2 and 3 are added into FactCount, index 3 becomes TruancyCount
            // and index 4 LeaveCount. For example, rows (1, 8), (3, 2) and (5, 1) give FactCount
            // 10, TruancyCount 0 and LeaveCount 1.
            int FactCount = effect[0] + effect[1] + effect[2];
            // No parameter is added for this query, so it relies on the @LessonTimeID bound before
            // the grouped query still being on the command. Only makeup rows in attending states
            // count, the same gate StuClass_Add_MakeUpProgress uses.
            int MakeUpCount = (int)pi.db.getValue(Comm, "Select Count(*) from Attend where LessonTimeID = @LessonTimeID and AtStateID in (1,2,3) and MakeUp = 1");
            // All four counters are overwritten, which corrects drift left by the step-by-step
            // LessonTime methods.
            Comm.CommandText = "Update LessonTime set FactCount=@FactCount,MakeUpCount=@MakeUpCount,TruancyCount=@TruancyCount,LeaveCount=@LeaveCount where LessonTime.LessonTimeID =@LessonTimeID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@FactCount", OleDbType.Integer).Value = FactCount;
            Comm.Parameters.Add("@MakeUpCount", OleDbType.Integer).Value = MakeUpCount;
            Comm.Parameters.Add("@TruancyCount", OleDbType.Integer).Value = effect[3];
            Comm.Parameters.Add("@LeaveCount", OleDbType.Integer).Value = effect[4];
            Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
            Comm.ExecuteNonQuery();
        }

        /// <summary>
        /// 重新计算上课记录课程进度
        /// </summary>
        /// <param name="LessonTimeID"></param>
        public static void Recount_LessonTimeProgress(int LessonTimeID)
        {
            // Uses the same wrapper as the single-argument Recount_StuClassProgress: its own
            // connection and transaction, commit on success, and rollback with rethrow on an
            // OleDbException.
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction tran = Conn.BeginTransaction();
                Comm.CommandTimeout = db.TranTimeOut;
                Comm.Transaction = tran;
                try
                {
                    Recount_LessonTimeProgress(Comm, LessonTimeID);
                    tran.Commit();
                }
                catch (OleDbException ex)
                {
                    tran.Rollback();
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// 重新计算上课记录排课状态
        /// </summary>
        public static int Recount_LessonTimeLeStateID(OleDbCommand Comm, int LessonTimeID)
        {
            // A lesson time counts as held (LeStateID 1) when at least one attendance row in
            // states 1 to 3 has Lessons above zero; otherwise it gets 0. The new state is returned
            // so the caller can act on it.
            int FactCount = pi.db.getInt(Comm, "Select Count(*) from Attend where Attend.AtStateID in(1,2,3) and Attend.Lessons > 0 and Attend.LessonTimeID =" + LessonTimeID);
            int LeStateID = FactCount > 0 ? 1 : 0;
            pi.db.exc(Comm, "Update LessonTime set LeStateID = " + LeStateID + " where LessonTimeID = " + LessonTimeID);
            return LeStateID;
        }

        /// <summary>
        ///  重新计算学员课时
        /// </summary>
        public static void Recount_TotalLessons(OleDbCommand Comm, int StuClassID)
        {
            List<object> rdata = pi.db.getValues(Comm, "Select StuCourseID,ScStateID,Lessons,CourseProgress from StuClass where StuClassID = " + StuClassID);
            // A missing row gives an empty list, and nothing changes.
            if (rdata.Count > 0)
            {
                int ScStateID = (int)rdata[1];
                // Only rows with ScStateID 0 are adjusted: purchased Lessons is set to the
                // consumed CourseProgress and StuCourseID to 0. For example, Lessons 20 and
                // CourseProgress 12 become Lessons 12 and StuCourseID 0.
                if (ScStateID == 0)
                {
                    decimal TotalLessons = (decimal)rdata[2];
                    decimal CourseProgress = (decimal)rdata[3];
                    if (TotalLessons != CourseProgress)
                    {
                        pi.db.exc(Comm, "Update StuClass set  StuCourseID = 0, Lessons = CourseProgress where  StuClassID =" + StuClassID, true);
                    }
                }
            }
        }

        /// <summary>
        /// 重新计算学员最近上课日期
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="StuClassID"></param>
        public static void Recount_LastAttendDate(OleDbCommand Comm, int StuClassID)
        {
            // Finds the latest start date among held lesson times (LeStateID 1) that this
            // student-class attended, with the newest AttendID breaking ties. The result is
            // written back even when nothing was found.
            object LastAttendDate = pi.db.getValue(Comm, "Select top 1 LessonTime.StartDate From Attend,LessonTime where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = @StuClassID and LessonTime.LeStateID = 1 order by LessonTime.StartDate desc,Attend.AttendID desc", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            Comm.CommandText = "Update StuClass set LastAttendDate=@LastAttendDate where StuClass.StuClassID = @StuClassID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@LastAttendDate", OleDbType.DBTimeStamp).Value = swq.Data.InputDateTime(LastAttendDate);
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.ExecuteNonQuery();
        }

        /// <summary>
        /// 重新计算学员最近上课日期
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="StuClassID"></param>
        public static void Recount_LastAttendDate(OleDbCommand Comm, int StuClassID, DateTime newdate)
        {
            // Uses the same lookup as the two-argument overload, but newdate wins when it is later
            // or when no date was found. For example, a stored latest date of 3 March and newdate
            // 10 March give 10 March; newdate 1 March keeps 3 March.
            object LastAttendDate = pi.db.getValue(Comm, "Select top 1 LessonTime.StartDate From Attend,LessonTime where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = @StuClassID and LessonTime.LeStateID = 1 order by LessonTime.StartDate desc,Attend.AttendID desc", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            if (LastAttendDate is DateTime)
            {
                if (newdate > (DateTime)LastAttendDate)
                {
                    LastAttendDate = newdate;
                }
            }
            else
            {
                LastAttendDate = newdate;
            }
            Comm.CommandText = "Update StuClass set LastAttendDate=@LastAttendDate where StuClass.StuClassID = @StuClassID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@LastAttendDate", OleDbType.DBTimeStamp).Value = swq.Data.InputDateTime(LastAttendDate);
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.ExecuteNonQuery();
        }


        /// <summary>
        /// 重新计算学员班级数
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="StudentID"></param>
        public static void Recount_StuClassCount(OleDbCommand Comm, int StudentID)
        {
            // Rows with ScStateID 1 or 2 count toward the student's StuClassCount, whereas
            // Recount_ClassStuCount counts only state 1.
            int StuClassCount = pi.db.getInt(Comm, "Select Count(*) from StuClass where ScStateID in(1,2) and StudentID = @StudentID", true, pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
            pi.db.exc(Comm, "Update Student set StuClassCount = @StuClassCount where StudentID = @StudentID", true,
                pi.db.Param("@StuClassCount", OleDbType.Integer, StuClassCount),
                pi.db.Param("@StudentID", OleDbType.Integer, StudentID)
                );
        }

        /// <summary>
        /// 重新计算学员最近班级名称
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="StudentID"></param>
        public static void Recount_LastClassName(OleDbCommand Comm, int StudentID)
        {
            // The enrolment with the newest DateAndTime wins, and the higher StuClassID breaks
            // ties. A student with no enrolment gets LastClassID 0 and an empty LastClassName.
            List<object> rdata = pi.db.getValues(Comm, "Select top 1 StuClass.ClassID,StuClass.ClassName,StuClass.DateAndTime from StuClass where StuClass.StudentID = @StudentID order by StuClass.DateAndTime desc,StuClass.StuClassID desc", true, pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
            int LastClassID = 0;
            string LastClassName = "";
            if (rdata.Count > 0)
            {
                LastClassID = (int)rdata[0];
                LastClassName = rdata[1].ToString();
            }
            pi.db.exc(Comm, "Update Student set LastClassID =@LastClassID,LastClassName =@LastClassName where StudentID = @StudentID", true,
                pi.db.Param("@LastClassID", OleDbType.Integer, LastClassID),
                pi.db.Param("@LastClassName", OleDbType.VarChar, LastClassName),
                pi.db.Param("@StudentID", OleDbType.Integer, StudentID)
                );
        }

        /// <summary>
        /// 重新计算课程销售单的学员班级编号
        /// </summary>
        public static void Recount_StuCourseStuClassID(OleDbCommand Comm, int StuClassID)
        {
            // Every sale record that points at this student-class is detached by setting its
            // StuClassID to 0 and blanking its ClassName.
            pi.db.exc(Comm, "Update StuCourse set StuClassID =0,ClassName ='' where StuClassID = @StuClassID", true,
                pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
        }

        /// <summary>
        /// 重新同步学员的状态为曾经报名
        /// </summary>
        public static void Recount_Potential_StatusID(OleDbCommand Comm, int StudentID, string DateAndTime)
        {
            // The contact fields default to empty strings, so a missing student row reaches the
            // overload with nothing to match, and no prospect changes.
            string Tel = "";
            string Phone = "";
            string Tel1 = "";
            string Tel2 = "";
            string Tel3 = "";
            string FatherPhone = "";
            string MotherPhone = "";
            string Email = "";
            string QQ = "";
            Comm.CommandText = "Select Tel, Phone, Tel1, Tel2, Tel3, FatherPhone, MotherPhone, Email, QQ from Student where StudentID =" + StudentID;
            // Each row read overwrites the fields, so the last row read wins.
            OleDbDataReader odr = Comm.ExecuteReader();
            while (odr.Read())
            {
                Tel = odr[0].ToString();
                Phone = odr[1].ToString();
                Tel1 = odr[2].ToString();
                Tel2 = odr[3].ToString();
                Tel3 = odr[4].ToString();
                FatherPhone = odr[5].ToString();
                MotherPhone = odr[6].ToString();
                Email = odr[7].ToString();
                QQ = odr[8].ToString();
            }
            // The reader is closed before the next call because an open OleDbDataReader keeps the
            // connection busy and the command could not run another statement.
            odr.Close();
            // swq.PreDays is passed as the effective-day window. DateTime.Parse throws when
            // DateAndTime is not a date string it can read.
            Recount_Potential_StatusID(Comm, Tel, Phone, Tel1, Tel2, Tel3, FatherPhone, MotherPhone, Email, QQ, StudentID, swq.PreDays, DateTime.Parse(DateAndTime));
        }

        /// <summary>
        /// 重新同步学员的状态为曾经试听的状态为曾经报名
        /// </summary>
        /// <returns>返回跟进人ID</returns>
        public static int Recount_Potential_StatusID(OleDbCommand Comm, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string FatherPhone, string MotherPhone, string Email, string QQ, int StudentID, int EffectiveDays, DateTime dateAndTime)
        {
            // Finds prospect rows that share any non-blank phone, email or QQ value with the
            // student, marks the eligible ones with status 3 and links them to the student. It
            // then returns the UserID of the most recently followed-up match, or 0 when there is
            // none.
            int UserID = 0;
            Comm.Parameters.Clear();
            string condition = null;
            // Each non-blank value adds a clause through swq.Data.Or(condition) and binds its own
            // parameter. A phone-type value is checked against all five prospect phone columns.
            // The blank test trims the value, but the untrimmed value is what gets bound.
            if (!string.IsNullOrEmpty(Tel.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Tel = @Tel or Potential.Tel1 = @Tel or Potential.Tel2 = @Tel or Potential.Tel3 = @Tel or Potential.Phone = @Tel";
                Comm.Parameters.Add("@Tel", OleDbType.VarChar).Value = Tel;
            }
            if (!string.IsNullOrEmpty(Tel1.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Tel = @Tel1 or Potential.Tel1 = @Tel1 or Potential.Tel2 = @Tel1 or Potential.Tel3 = @Tel1 or Potential.Phone = @Tel1";
                Comm.Parameters.Add("@Tel1", OleDbType.VarChar).Value = Tel1;
            }
            if (!string.IsNullOrEmpty(Tel2.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Tel = @Tel2 or Potential.Tel1 = @Tel2 or Potential.Tel2 = @Tel2 or Potential.Tel3 = @Tel2 or Potential.Phone = @Tel2";
                Comm.Parameters.Add("@Tel2", OleDbType.VarChar).Value = Tel2;
            }
            if (!string.IsNullOrEmpty(Tel3.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Tel = @Tel3 or Potential.Tel1 = @Tel3 or Potential.Tel2 = @Tel3 or Potential.Tel3 = @Tel3 or Potential.Phone = @Tel3";
                Comm.Parameters.Add("@Tel3", OleDbType.VarChar).Value = Tel3;
            }
            if (!string.IsNullOrEmpty(Phone.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Tel = @Phone or Potential.Tel1 = @Phone or Potential.Tel2 = @Phone or Potential.Tel3 = @Phone or Potential.Phone = @Phone";
                Comm.Parameters.Add("@Phone", OleDbType.VarChar).Value = Phone;
            }
            if (!string.IsNullOrEmpty(FatherPhone.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Tel = @FatherPhone or Potential.Tel1 = @FatherPhone or Potential.Tel2 = @FatherPhone or Potential.Tel3 = @FatherPhone or Potential.Phone = @FatherPhone";
                Comm.Parameters.Add("@FatherPhone", OleDbType.VarChar).Value = FatherPhone;
            }
            if (!string.IsNullOrEmpty(MotherPhone.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Tel = @MotherPhone or Potential.Tel1 = @MotherPhone or Potential.Tel2 = @MotherPhone or Potential.Tel3 = @MotherPhone or Potential.Phone = @MotherPhone";
                Comm.Parameters.Add("@MotherPhone", OleDbType.VarChar).Value = MotherPhone;
            }
            // Email and QQ are matched only against their own prospect column, not against the
            // phone columns.
            if (!string.IsNullOrEmpty(Email.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.Email = @Email";
                Comm.Parameters.Add("@Email", OleDbType.VarChar).Value = Email;
            }
            if (!string.IsNullOrEmpty(QQ.Trim()))
            {
                condition += swq.Data.Or(condition) + "Potential.QQ = @QQ";
                Comm.Parameters.Add("@QQ", OleDbType.VarChar).Value = QQ;
            }
            // When no contact value is usable the condition becomes 1=2, so the select matches no
            // row and nothing is updated.
            if (string.IsNullOrEmpty(condition))
            {
                condition = "1=2";
            }
            Comm.CommandText = "Select PotentialID from Potential" + (string.IsNullOrEmpty(condition) ? "" : " where " + condition);
            // StringID collects the matched PotentialIDs, and its Ids property later supplies the
            // IN list for both statements below.
            StringID strlist = new StringID();
            OleDbDataReader odr = Comm.ExecuteReader();
            while (odr.Read())
            {
                strlist.Items.Add(Convert.ToInt32(odr[0]));
            }
            odr.Close();
            if (strlist.Items.Count > 0)
            {
                // The name of status 3 is read from the Status table so that the StatusName stored
                // on the prospect agrees with the new StatusID.
                string StatusName = db.GetValue(Comm, "Status", "StatusName", "StatusID", 3).ToString();
                // Only matched prospects whose StatusID is not 2 and whose DateAndTime is no later
                // than the given date are changed. Each one is linked to the student and flagged
                // OldStudent.
                Comm.CommandText = @"Update Potential set StatusID = 3 , StatusName = @StatusName , StudentID = @StudentID, OldStudent = 1 where PotentialID in (" + strlist.Ids + @")
                                                and StatusID <> 2
                                                and Potential.DateAndTime <= @DateAndTime";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StatusName", OleDbType.VarChar, 50).Value = StatusName;
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = dateAndTime.ToString();
                Comm.ExecuteNonQuery();

                //查询跟进人编号
                condition = null;
                // The parameters are cleared because the follow-up query binds a different set in
                // a different order.
                Comm.Parameters.Clear();

                condition = "Potential.PotentialID in (" + strlist.Ids + ") and Potential.DateAndTime <= @DateAndTime";
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = dateAndTime.ToString();
                // With EffectiveDays above 0, only prospects last followed up within that many
                // days before dateAndTime qualify. For example, 30 days before 31 May keeps
                // LastPostTime on or after 1 May. A value of 0 or below drops the window.
                if (condition != null && EffectiveDays > 0)
                {
                    condition += swq.Data.And(condition) + "Potential.LastPostTime >= @EffectiveDaysDate";
                    Comm.Parameters.Add("@EffectiveDaysDate", OleDbType.DBTimeStamp).Value = dateAndTime.AddDays(-EffectiveDays).ToString();
                }

                // The most recently followed-up match supplies UserID. This query does not exclude
                // StatusID 2, and when no row passes the filters UserID stays 0.
                Comm.CommandText = "Select top 1 Potential.UserID,Potential.LastPostID from Potential " + (string.IsNullOrEmpty(condition) ? "" : " where " + condition) + " order by Potential.LastPostTime desc";
                odr = Comm.ExecuteReader();
                while (odr.Read())
                {
                    UserID = Convert.ToInt32(odr[0]);
                }
                odr.Close();
            }
            return UserID;
        }

        /// <summary>
        /// 重新计算收款
        /// </summary>
        public static void Recount_PaymentToBill(OleDbCommand Comm, int ToPaymentID, int PaymentID, long BillID, SqlAction action)
        {
            // A BillID of 0 means there is no bill to recalculate, so the method returns at once.
            if (BillID == 0) return;

            // The stored bill figures are read first. The second query counts the type 5 payments
            // on the bill and negates their summed PayMoney, so PayMoney can be compared with
            // Payables directly.
            List<object> rdata = pi.db.getValues(Comm, "Select Payables,Payed,ThenPaid,GiveChange from Bill where BillID=@BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));
            decimal Payables = (decimal)rdata[0];
            decimal Payed = (decimal)rdata[1];
            decimal ThenPaid = (decimal)rdata[2];
            decimal GiveChange = (decimal)rdata[3];
            rdata = pi.db.getValues(Comm, "Select Count(PaymentID),-sum(PayMoney) from Payment where PaymentTypeID = 5 and BillID =@BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));

            int PayCount = (int)rdata[0];
            decimal PayMoney = swq.Data.GetDecimal(rdata[1]);

            // -1 means no state has been chosen yet. Every branch below sets a state, so the full
            // bill update always runs.
            int PaymentState = -1;
            if (Payables == PayMoney)//如果账单金额与实际缴费额相符
            {
                // When the paid total matches both Payables and the stored Payed, state 1 is
                // written at once. The general update below then runs as well, with the figures
                // unchanged.
                if (Payed == PayMoney)
                {
                    pi.db.exc(Comm, "Update Bill set PaymentState = 1  where  BillID =@BillID", true,
                        pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                    PaymentState = 1;
                }
                else
                {
                    // The paid total matches Payables but differs from the stored Payed, so Payed
                    // and ThenPaid take the new total and the state becomes 1 (fully paid).
                    Payed = PayMoney;
                    ThenPaid = Payed;
                    PaymentState = 1;
                }
            }
            else
            {
                if (PayMoney > Payables)//如果缴费金额过多则按账单上的应缴额设为已缴
                {
                    // Overpayment: Payed and ThenPaid take the full paid amount and the state
                    // becomes 3. For example, Payables 500 and PayMoney 600 give Payed 600.
                    Payed = PayMoney;
                    ThenPaid = Payed;
                    PaymentState = 3;
                }
                else if (PayMoney == 0 && Payables > 0)//对于取消
                {
                    // No payment against a positive bill sets everything to 0 with state 0. A bill
                    // with Payables 0 and PayMoney 0 instead takes the equal branch above.
                    Payed = 0;
                    ThenPaid = 0;
                    PaymentState = 0;
                }
                else//如果缴费金额少于当前账单额，则按账单上的缴费额设为已缴，说明客户付了部分款
                {
                    // Part payment: for example, Payables 500 and PayMoney 200 give Payed 200 and
                    // state 2.
                    Payed = PayMoney;
                    ThenPaid = Payed;
                    PaymentState = 2;
                }
            }
            if (PaymentState > -1)
            {
                // GiveChange is reset to 0 each time, and PayCount stores the number of type 5
                // payments.
                pi.db.exc(Comm, "Update Bill set Payed = @Payed,PayCount=@PayCount,ThenPaid= @ThenPaid,GiveChange=0,PaymentState = @PaymentState  where  BillID =@BillID",
                    true,
                    pi.db.Param("@Payed", OleDbType.Decimal, Payed),
                    pi.db.Param("@PayCount", OleDbType.Integer, PayCount),
                    pi.db.Param("@ThenPaid", OleDbType.Decimal, ThenPaid),
                    pi.db.Param("@PaymentState", OleDbType.Integer, PaymentState),
                    pi.db.Param("@BillID", OleDbType.BigInt, BillID));
            }
            // With exactly one type 5 payment, an insert or delete stores the given ToPaymentID
            // and PaymentID on the bill. Any other action refreshes the pay method from the latest
            // type 1 payment and falls back to method 2, named 钱包, when there is none.
            if (PayCount == 1)
            {
                if (action == SqlAction.Insert || action == SqlAction.Delete)
                {
                    pi.db.exc(Comm, "Update Bill set ToPaymentID =@ToPaymentID,PaymentID = @PaymentID where  BillID =@BillID", true,
                    pi.db.Param("@ToPaymentID", OleDbType.Integer, ToPaymentID),
                    pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID),
                    pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                }
                else
                {
                    int PayMethodID = 2;
                    string PayMethodName = "钱包";
                    rdata = pi.db.getValues(Comm, "Select top 1 PayMethodID,PayMethodName from Payment  where PaymentTypeID = 1 and  BillID =@BillID order by Payment.DateAndTime desc", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                    if (rdata.Count > 0)
                    {
                        PayMethodID = (int)rdata[0];
                        PayMethodName = rdata[1].ToString();
                    }
                    pi.db.exc(Comm, "Update Bill set PayMethodID = @PayMethodID, PayMethodName =@PayMethodName  where  BillID =@BillID", true,
                        pi.db.Param("@PayMethodID", OleDbType.Integer, PayMethodID),
                        pi.db.Param("@PayMethodName", OleDbType.VarChar, PayMethodName),
                        pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                }
            }
            else
            {
                // With zero or several type 5 payments, the pay method changes only when a type 1
                // payment with a positive PayMethodID exists; otherwise the bill keeps its method.
                rdata = pi.db.getValues(Comm, "Select top 1 PayMethodID,PayMethodName from Payment  where PaymentTypeID = 1 and  BillID =@BillID and PayMethodID > 0 order by Payment.DateAndTime desc", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                if (rdata.Count > 0)
                {
                    int PayMethodID = (int)rdata[0];
                    string PayMethodName = rdata[1].ToString();
                    pi.db.exc(Comm, "Update Bill set PayMethodID = @PayMethodID, PayMethodName =@PayMethodName  where  BillID =@BillID", true,
                        pi.db.Param("@PayMethodID", OleDbType.Integer, PayMethodID),
                        pi.db.Param("@PayMethodName", OleDbType.VarChar, PayMethodName),
                        pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                }
            }

        }

        /// <summary>
        /// 根据缴费表重新计算学员账单账户信息
        /// </summary>
        /// <param name="StudentID"></param>
        internal static bool Recount_StuPurse(OleDbCommand Comm, int StudentID, bool AllowNegative)
        {
            // Rebuilds the student's account totals from the sums of all their payments grouped by
            // PaymentTypeID, then writes them to the Student row.
            try
            {
                //重算账户
                ArrayList items = new ArrayList();
                // There are twelve slots, one per PaymentTypeID 1 to 12 at index type - 1. A type
                // with no payments stays 0.
                items.Add((decimal)0);//现金
                items.Add((decimal)0);//转账
                items.Add((decimal)0);//支票
                items.Add((decimal)0);//公POS
                items.Add((decimal)0);//公POSPOS
                items.Add((decimal)0);//异POSPOS
                items.Add((decimal)0);//异POS
                items.Add((decimal)0);//积分抵现
                items.Add((decimal)0);//积分现金
                items.Add((decimal)0);//存入
                items.Add((decimal)0);//钱包消费
                items.Add((decimal)0);//内部课程消费

                Comm.CommandText = "Select PaymentTypeID,sum(PayMoney) from Payment where StudentID = @StudentID group by PaymentTypeID order by PaymentTypeID ASC";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                OleDbDataReader odr = Comm.ExecuteReader();
                while (odr.Read())
                {
                    // A null sum is stored as 0. A PaymentTypeID outside 1 to 12 would index past
                    // the list and throw, which the catch below logs and throws again.
                    items[(int)odr[0] - 1] = Convert.IsDBNull(odr[1]) ? 0 : Convert.ToDecimal(odr[1]);
                }
                odr.Close();
                decimal CashSum = (decimal)items[0];//现金
                decimal TransferSum = (decimal)items[1];//转账
                decimal CheckSum = (decimal)items[2];//支票
                decimal PubPosSum = (decimal)items[3];//公POS
                decimal PubPosPOSSum = (decimal)items[4];//公POSPOS
                decimal DiffPosPOSSum = (decimal)items[5];//异POSPOS
                decimal DiffPosSum = (decimal)items[6];//异POS
                decimal PointsSum = (decimal)items[7];//积分抵现
                decimal PointsCashSum = (decimal)items[8];//积分现金
                decimal DepositSum = (decimal)items[9];//存入
                decimal ConsumeDepSum = (decimal)items[10];//钱包消费
                decimal ConsumeProSum = (decimal)items[11];//内部课程消费
                // CreditMoney adds check and public POS. AvailableMoney adds all twelve sums.
                // ConsumedMoney is the negated total of the six consumption-type sums, so
                // consumption stored as negative amounts gives a positive figure. GiveMoney adds
                // the cross-POS and points-offset sums.
                decimal CreditMoney = CheckSum + PubPosSum;
                decimal AvailableMoney = CashSum + TransferSum + CheckSum + PubPosSum + PubPosPOSSum + DiffPosPOSSum + DiffPosSum + PointsSum + PointsCashSum + DepositSum + ConsumeDepSum + ConsumeProSum;
                decimal ConsumedMoney = -(PubPosPOSSum + DiffPosPOSSum + PointsCashSum + DepositSum + ConsumeDepSum + ConsumeProSum);
                decimal GiveMoney = DiffPosSum + PointsSum;

                // In points mode 0, points change by the rise in ConsumedMoney since the stored
                // value, rounded to whole units, times PointsPropor, with the fraction cut off.
                // For example, 1200 to 1350.4 with a ratio of 0.5 gives 150 and then 75 points.
                // Math.Round rounds halves to even, so a rise of 150.5 also gives 150.
                if (swq.PointsMode == 0)//自动计算模式
                {
                    Comm.CommandText = "Select ConsumedMoney from Student where StudentID = @StudentID";
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                    decimal tempConsumedMoney = swq.Data.GetDecimal(Comm.ExecuteScalar(), 0);//修改前的实际消费金额
                    int intEffectValue = Convert.ToInt32(Math.Round(ConsumedMoney - tempConsumedMoney, 0));
                    decimal decimalEffectValue = intEffectValue * swq.PointsPropor;
                    int intetValue = (int)decimalEffectValue;

                    // Points are written before the negative checks below, so a failed check
                    // relies on the caller rolling back the transaction to undo them.
                    db.StuPoints.UpdateStuPoint(Comm, intetValue, StudentID, false);
                }

                // Unless AllowNegative is set, a negative consumed, credit or available total
                // stops the method with an exception marked Data["Send"] = false, before the
                // Student row is written.
                if (!AllowNegative)
                {
                    if (ConsumedMoney < 0)//实际的负的消费总额
                    {
                        Exception ex = new Exception("结算存在错误，试图造成学员负消费总额。");
                        ex.Data.Add("Send", false);
                        throw ex;
                    }
                    if (CreditMoney < 0)//信用的负的消费总额
                    {
                        Exception ex = new Exception("结算存在错误，试图造成学员负信用额。");
                        ex.Data.Add("Send", false);
                        throw ex;
                    }
                    if (AvailableMoney < 0)
                    {
                        Exception ex = new Exception("结算存在错误，试图造成学员负可用余额。");
                        ex.Data.Add("Send", false);
                        throw ex;
                    }
                }

                // The Student row receives all four totals together, only after the checks have
                // passed.
                Comm.CommandText = "Update Student set CreditMoney=@CreditMoney,AvailableMoney=@AvailableMoney,ConsumedMoney=@ConsumedMoney,GiveMoney=@GiveMoney where StudentID = @StudentID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@CreditMoney", OleDbType.Decimal).Value = CreditMoney;
                Comm.Parameters.Add("@AvailableMoney", OleDbType.Decimal).Value = AvailableMoney;
                Comm.Parameters.Add("@ConsumedMoney", OleDbType.Decimal).Value = ConsumedMoney;
                Comm.Parameters.Add("@GiveMoney", OleDbType.Decimal).Value = GiveMoney;
                Comm.Parameters.Add("@StudentID", OleDbType.BigInt).Value = StudentID;
                Comm.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The message is logged through swq.Web.SetLog. A failure while logging is
                // swallowed, so the original exception is still thrown.
                try
                {
                    swq.Web.SetLog(e.Message);
                }
                catch
                { }
                throw e;
            }

            return true;
        }

        /// <summary>
        /// 重新计算学员的信用额度过期时间
        /// </summary>
        internal static bool Recount_StuCreditExpiration(OleDbCommand Comm, long StudentID)
        {
            // These defaults clear the expiry and the remark when the student has no payments.
            object CreditExpiration = DBNull.Value;
            string CreditRemark = "";
            // The payment with the latest CreditExpiration supplies both the date and its Remark.
            List<object> rdata = pi.db.getValues(Comm, "Select top 1 CreditExpiration,Remark from Payment where StudentID = @StudentID order by CreditExpiration DESC", true, pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
            if (rdata.Count > 0)
            {
                CreditExpiration = rdata[0];
                CreditRemark = (string)rdata[1];
            }
            pi.db.exc(Comm, "Update Student set  CreditExpiration = @CreditExpiration,CreditRemark = @CreditRemark where  StudentID = @StudentID", true,
                pi.db.Param("@CreditExpiration", OleDbType.DBTimeStamp, CreditExpiration),
                pi.db.Param("@CreditRemark", OleDbType.VarChar, 500, CreditRemark),
                pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
            // Always returns true; a database failure shows up as an exception.
            return true;
        }

        /// <summary>
        /// 重新计算用户群组的用户数量
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="UserGroupID"></param>
        /// <returns></returns>
        internal static bool Recount_Group_UserCount(OleDbCommand Comm, int UserGroupID)
        {
            // Counts the GroupUsers rows for the group and stores the count in
            // UserGroup.UserCount, replacing the old value.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@UserGroupID", OleDbType.Integer).Value = UserGroupID;
            Comm.CommandText = "Select Count(*) from GroupUsers where UserGroupID = @UserGroupID";
            int count = (int)Comm.ExecuteScalar();
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@UserCount", OleDbType.Integer).Value = count;
            Comm.Parameters.Add("@UserGroupID", OleDbType.Integer).Value = UserGroupID;
            Comm.CommandText = "Update UserGroup set UserCount = @UserCount where UserGroupID = @UserGroupID";
            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// 重新计算用户的群组数量
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        internal static bool Recount_User_GroupCount(OleDbCommand Comm, int UserID)
        {
            // Counts the groups the user belongs to in GroupUsers and stores the count in the
            // user's Parents column.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.CommandText = "Select Count(*) from GroupUsers where UserID = @UserID";
            int count = (int)Comm.ExecuteScalar();
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@Parents", OleDbType.Integer).Value = count;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.CommandText = "Update Users set Parents = @Parents where UserID = @UserID";
            Comm.ExecuteNonQuery();
            return true;
        }

        #endregion

        #region 课程售单进度管理

        /// <summary>
        /// 重新计算课程售单课程进度
        /// </summary>
        public static void Recount_StuCourse_Progress(OleDbCommand Comm, int StuCourseID)
        {
            // Uses the same four attendance sums as Recount_StuClassProgress, keyed by StuCourseID
            // instead. Consumed lessons go to ConsumeLessons, and the count of linked
            // student-class rows is stored as well.
            object CourseProgress = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (1,2,3) and StuCourseID=" + StuCourseID);
            object BLessons = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (1,2,3) and Attend.MakeUp = 1 and StuCourseID=" + StuCourseID);
            object KLessons = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (4) and StuCourseID=" + StuCourseID);
            object QLessons = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (5) and StuCourseID=" + StuCourseID);
            object StuClassCount = pi.db.getValue(Comm, "select Count(*) from StuClass where StuCourseID=" + StuCourseID);
            pi.db.exc(Comm, "update StuCourse set  ConsumeLessons = @ConsumeLessons, BLessons = @BLessons, KLessons = @KLessons, QLessons = @QLessons, StuClassCount = @StuClassCount where StuCourseID = " + StuCourseID, true,
              pi.db.Param("@ConsumeLessons", OleDbType.Decimal, swq.Data.GetDecimal(CourseProgress, 0)),
              pi.db.Param("@BLessons", OleDbType.Decimal, swq.Data.GetDecimal(BLessons, 0)),
              pi.db.Param("@KLessons", OleDbType.Decimal, swq.Data.GetDecimal(KLessons, 0)),
              pi.db.Param("@QLessons", OleDbType.Decimal, swq.Data.GetDecimal(QLessons, 0)),
              pi.db.Param("@StuClassCount", OleDbType.Integer, swq.Data.GetInt32(StuClassCount, 0))
              );
        }

        /// <summary>
        /// 重新计算课程售单课程进度
        /// </summary>
        public static void Recount_StuCourse_UseProgress(OleDbCommand Comm, int StuCourseID)
        {
            // Refreshes only the count of linked student-class rows and leaves the lesson totals
            // as they are.
            object StuClassCount = pi.db.getValue(Comm, "select Count(*) from StuClass where StuCourseID=" + StuCourseID);
            pi.db.exc(Comm, "update StuCourse set  StuClassCount = @StuClassCount where StuCourseID = " + StuCourseID, true,
              pi.db.Param("@StuClassCount", OleDbType.Integer, swq.Data.GetInt32(StuClassCount, 0))
              );
        }
        #endregion

        #region 销售单管理

        /// <summary>
        /// 修改服务销售单售单状态
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ServiceState"></param>
        /// <param name="SellID"></param>
        internal static void BillItem_Edit_ServiceState(OleDbCommand Comm, int ServiceState, int SellID)
        {
            // The SellID argument is matched against BillItemID; only ServiceState changes.
            Comm.CommandText = "Update BillItem set ServiceState=@ServiceState where BillItemID = @SellID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ServiceState", OleDbType.Integer).Value = ServiceState;
            Comm.Parameters.Add("@SellID", OleDbType.Integer).Value = SellID;
            Comm.ExecuteNonQuery();
        }

        /// <summary>
        /// 修改销售单服务状态
        /// </summary>
        internal static bool BillItem_Edit_ServiceState(OleDbCommand Comm, object ServiceID, int ServiceState, int BillItemID)
        {
            // Only a ProductType 1 item is changed, so an item of another type with this ID stays
            // untouched. ServiceID is bound as given, so a caller can pass DBNull.
            Comm.CommandText = "Update BillItem set  ServiceID = @ServiceID,ServiceState = @ServiceState where  BillItem.ProductType = 1 and BillItem.BillItemID = @BillItemID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ServiceID", OleDbType.Integer).Value = ServiceID;
            Comm.Parameters.Add("@ServiceState", OleDbType.Integer).Value = ServiceState;
            Comm.Parameters.Add("@BillItemID", OleDbType.Integer).Value = BillItemID;
            Comm.ExecuteNonQuery();
            return true;
        }

        #endregion


        #region Sql语句

        /// <summary>
        /// 班级上课记录课消统计的Sql语句
        /// </summary>
        internal static string StuClassAddProgressSql(int StuClassID, int AtStateID,int LessonType, decimal Lessons)
        {
            // The amount stays as the @Lessons placeholder, so the caller must bind @Lessons
            // before @StuClassID to keep OleDb's positional order.
            StringBuilder strSql = new StringBuilder();

            // 添加班级缺勤统计值             
            strSql.Append("Update StuClass set ");
            // States 1 to 3 share CourseProgress, 4 adds to KLessons and 5 to QLessons.
            switch (AtStateID)
            {
                case 1:
                case 2:
                case 3:
                    strSql.Append("CourseProgress=CourseProgress+ @Lessons");
                    break;
                case 4:
                    strSql.Append("KLessons=KLessons + @Lessons");
                    break;
                case 5:
                    strSql.Append("QLessons=QLessons + @Lessons");
                    break;
            }

            strSql.Append(" where StuClassID=@StuClassID");
            return strSql.ToString();
        }

        /// <summary>
        /// 班级上课记录补课统计的Sql语句
        /// </summary>
        internal static string StuClassAddMakeupProgressSql(int StuClassID, decimal makeupValue)
        {
            StringBuilder strSql = new StringBuilder();
            // 添加班级缺勤统计值    
            strSql.Append("Update StuClass set ");
            // Unlike StuClassAddProgressSql, the amount is written into the text here, so only
            // @StuClassID is left to bind.
            strSql.Append("BLessons = BLessons + " + makeupValue);
            strSql.Append(" where StuClassID=@StuClassID");
            return strSql.ToString();
        }

        /// <summary>
        /// 班级上课记录减去题目统计的Sql语句
        /// </summary>
        internal static string StuClassSubProgressSql(int StuClassID, int AtStateID, int LessonType, decimal Lessons)
        {
            // The amount stays as the @Lessons placeholder, bound before @StuClassID by
            // StuClass_Sub_Progress.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Update StuClass set ");
            // 与增加时相同：1 至 3 减 CourseProgress，4 减 KLessons，5 减 QLessons（补课的 BLessons 由 StuClass_Sub_MakeUpProgress 减）
            switch (AtStateID)
            {
                case 1:
                case 2:
                case 3:
                    strSql.Append("CourseProgress=CourseProgress - @Lessons");
                    break;
                case 4:
                    strSql.Append("KLessons=KLessons - @Lessons");
                    break;
                case 5:
                    strSql.Append("QLessons=QLessons - @Lessons");
                    break;
            }

            strSql.Append(" where StuClassID=@StuClassID");
            return strSql.ToString();
        }

        /// <summary>
        /// 班级上课记录减少补课统计的Sql语句
        /// </summary>
        internal static string StuClassSubMakeupProgressSql(int StuClassID, decimal makeupValue)
        {
            StringBuilder strSql = new StringBuilder();
            // 添加班级缺勤统计值    
            strSql.Append("Update StuClass set ");
            // makeupValue is written into the text, so StuClass_Sub_MakeUpProgress binds only
            // @StuClassID.
            strSql.Append("BLessons = BLessons - " + makeupValue);
            strSql.Append(" where StuClassID=@StuClassID");
            return strSql.ToString();
        }

        internal static string StuClassEditProgressSql1(int StuClassID, int AtStateID, decimal OldLessons, decimal Lessons)
        {
            StringBuilder strSql = new StringBuilder();
            // Returns an empty string when the lessons are unchanged. Otherwise the text expects
            // @OldLessons, @Lessons and @StuClassID to be bound by the caller.
            if (Lessons != OldLessons)//课消值改变
            {
                strSql.Append("Update StuClass set ");

                if (Lessons != OldLessons)
                {
                    // The difference is worked out in SQL. For example, old 2 and new 1.5 add
                    // -0.5. State 2 also moves BLessons by that amount, and states 4 and 5 move
                    // their own columns.
                    string diffstr = "(-@OldLessons + @Lessons)";
                    switch (AtStateID)
                    {
                        case 1:
                            strSql.Append("CourseProgress=CourseProgress + " + diffstr);
                            break;
                        case 2:
                            strSql.Append("CourseProgress=CourseProgress + " + diffstr);
                            strSql.Append(",BLessons=BLessons + " + diffstr);
                            break;
                        case 4:
                            strSql.Append("KLessons=KLessons + " + diffstr);
                            break;
                        case 5:
                            strSql.Append("QLessons=QLessons + " + diffstr);
                            break;
                    }
                }

                strSql.Append(" where StuClassID=@StuClassID");
            }
            return strSql.ToString();
        }

        /// <summary>
        /// 上课记录课消状态变更的课消进度统计的Sql语句
        /// </summary>
        internal static string StuClassEditProgressSql(int OldAtStateID, int AtStateID, decimal OldLessons, decimal Lessons, int OldMakeUp, int MakeUp)
        {
            StringBuilder strSql = new StringBuilder();
            // A record "attends" when its state is below 4 and "makes up" when its MakeUp is above
            // 0. The deltas below depend on these flags before and after the change.
            bool oStudent = OldAtStateID < 4;
            bool nStudent = AtStateID < 4;
            bool oMakeup = OldMakeUp > 0;
            bool nMakeup = MakeUp > 0;
            // The method returns an empty string only when the state, the makeup flag and the
            // lessons are all unchanged.
            if (!(AtStateID == OldAtStateID && OldMakeUp == MakeUp) || OldLessons != Lessons)
            {
                StringArr Props = new StringArr();
                Props.Quote = false;

                // diffValue is new minus old. For example, old 2 and new 1.5 give -0.5. Every
                // amount is written into the text, so only @StuClassID is bound.
                decimal diffValue = -OldLessons + Lessons;

                #region 补课

                // BLessons follows records that both attend and make up. Joining that set adds the
                // new Lessons, leaving it subtracts OldLessons, and staying in it adds diffValue.
                if (!oStudent && nStudent && oMakeup && nMakeup)
                {
                    Props.Items.Add("BLessons = BLessons + " + Lessons);
                }
                if (oStudent && !nStudent && oMakeup && nMakeup)
                {
                    Props.Items.Add("BLessons = BLessons -  " + OldLessons);
                }
                // For example, an attending makeup record moving from 2 to 1.5 lessons gives
                // BLessons + -0.5.
                if (oStudent && nStudent && oMakeup && nMakeup)
                {
                    Props.Items.Add("BLessons = BLessons +  " + diffValue);
                }
                if (oStudent && nStudent && !oMakeup && nMakeup)
                {
                    Props.Items.Add("BLessons = BLessons + " + Lessons);
                }
                if (oStudent && nStudent && oMakeup && !nMakeup)
                {
                    Props.Items.Add("BLessons = BLessons -  " + OldLessons);
                }
                // Going from absent to attending while becoming a makeup adds the new Lessons,
                // just as when the record was already a makeup.
                if (!oStudent && nStudent && !oMakeup && nMakeup)
                {
                    Props.Items.Add("BLessons = BLessons + " + Lessons);
                }
                if (oStudent && !nStudent && oMakeup && !nMakeup)
                {
                    Props.Items.Add("BLessons = BLessons -  " + OldLessons);
                }
                #endregion

                #region 课程状态

                // KLessons and QLessons follow states 4 and 5 in the same way. For example, state
                // 4 with 2 lessons becoming state 5 with 1.5 gives KLessons - 2 and QLessons +
                // 1.5.
                if (OldAtStateID != AtStateID && OldAtStateID == 4)
                {
                    Props.Items.Add("KLessons=KLessons - " + OldLessons);
                }
                if (OldAtStateID != AtStateID && OldAtStateID == 5)
                {
                    Props.Items.Add("QLessons=QLessons - " + OldLessons);
                }
                if (OldAtStateID != AtStateID && AtStateID == 4)
                {
                    Props.Items.Add("KLessons=KLessons + " + Lessons);
                }
                if (OldAtStateID != AtStateID && AtStateID == 5)
                {
                    Props.Items.Add("QLessons=QLessons + " + Lessons);
                }
                // A state unchanged at 4 or 5 moves its column by the difference. For example, 2
                // to 3 lessons adds 1.
                if (OldAtStateID == AtStateID && AtStateID == 4)
                {
                    Props.Items.Add("KLessons=KLessons + " + diffValue);
                }
                if (OldAtStateID == AtStateID && AtStateID == 5)
                {
                    Props.Items.Add("QLessons=QLessons + " + diffValue);
                }
                #endregion

                #region 课程进度（课时消费,将中间变化的态的对应课消值也统计进来）

                // CourseProgress follows attendance, so moves between states 1 to 3 add only the
                // difference. For example, state 1 with 2 lessons becoming state 3 with 2 lessons
                // adds 0.
                if (!oStudent && nStudent)
                {
                    Props.Items.Add("CourseProgress=CourseProgress + " + Lessons);
                }
                if (oStudent && !nStudent)
                {
                    Props.Items.Add("CourseProgress=CourseProgress - " + OldLessons);
                }
                if (oStudent && nStudent)
                {
                    Props.Items.Add("CourseProgress=CourseProgress + " + diffValue);
                } 
                #endregion
                // No applicable change leaves strSql empty, which StuClass_Edit_Progress takes to
                // mean nothing to run.
                if (Props.Items.Count > 0)
                {
                    strSql.Append("Update StuClass set ");
                    strSql.Append(Props.Ids);
                    strSql.Append(" where StuClassID=@StuClassID");
                }
            }
            return strSql.ToString();
        }

        /// <summary>
        /// Returns the single assignment for the state; any state outside 1 to 5 adds no item. The
        /// value is written as signed text, so -1 for state 5 gives "LeaveCount = LeaveCount +-1".
        /// </summary>
        private static string ProgressSql(int AtStateID,int value)
        {

            StringArr Props = new StringArr();
            switch (AtStateID)
            {
                case 1:
                case 2:
                case 3:
                    Props.Items.Add("FactCount = FactCount + " + value);
                    break;
                case 4:
                    Props.Items.Add("TruancyCount = TruancyCount + " + value);
                    break;
                case 5:
                    Props.Items.Add("LeaveCount = LeaveCount +" + value);
                    break;
            }
            return Props.Ids;
        }

        /// <summary>
        /// 上课记录统计的Sql语句
        /// </summary>
        internal static string LessonTimeAddProgressSql(int LessonTimeID, int AtStateID,int Increment)
        {
            StringBuilder strSql = new StringBuilder();

            // 上课记录更新的统计值          
            strSql.Append("Update LessonTime set ");
            // Increment is signed, so a negative value lowers the chosen counter.
            strSql.Append(ProgressSql(AtStateID,Increment));
            strSql.Append(" where LessonTimeID=@LessonTimeID");
            return strSql.ToString();
        }

        /// <summary>
        /// 上课记录补课统计的Sql语句
        /// </summary>
        internal static string LessonTimeAddMakeupProgressSql(int LessonTimeID, int makeupValue)
        {
            StringBuilder strSql = new StringBuilder();
            // 上课记录更新的统计值          
            strSql.Append("Update LessonTime set ");
            // makeupValue is written into the text, so only @LessonTimeID is bound.
            strSql.Append("MakeUpCount = MakeUpCount + " + makeupValue);
            strSql.Append(" where LessonTimeID=@LessonTimeID");
            return strSql.ToString();
        }

        /// <summary>
        /// 课消状态变更的上课记录统计的Sql语句
        /// </summary>
        internal static string LessonTimeEditProgressSql(int LessonTimeID, int OldAtStateID, int AtStateID,int OldMakeUp,int MakeUp)
        {
            StringBuilder strSql = new StringBuilder();
            bool oStudent = OldAtStateID < 4;
            bool nStudent = AtStateID < 4;
            bool oMakeup = OldMakeUp > 0;
            bool nMakeup = MakeUp > 0;
            // Only a change of state or makeup flag matters here, because these counters count
            // rows, not lessons.
            if (AtStateID != OldAtStateID || !(OldMakeUp == MakeUp))
            {
                StringArr Props = new StringArr();
                Props.Quote = false;
                //修正补课数据
                if (nStudent && nMakeup && (!oStudent || (oStudent && !oMakeup)))
                {
                    Props.Items.Add("MakeUpCount = MakeUpCount + 1");
                }
                if (oMakeup && oStudent && (!nStudent || (nStudent && !nMakeup)))
                {
                    Props.Items.Add("MakeUpCount = MakeUpCount - 1");
                }

                // Moves between states 1 to 3 leave FactCount alone, and only crossing into or out
                // of that range changes it. States 4 and 5 each move their own counter. For
                // example, 2 to 3 changes nothing, while 1 to 5 gives FactCount - 1 and LeaveCount
                // + 1.
                if (AtStateID != OldAtStateID)
                {
                    switch (OldAtStateID)//删除旧状态的统计数据
                    {
                        case 1:
                        case 2:
                        case 3:
                            if (AtStateID > 3)
                                Props.Items.Add("FactCount = FactCount - 1");
                            break;
                        case 4:
                            Props.Items.Add("TruancyCount = TruancyCount - 1");
                            break;
                        case 5:
                            Props.Items.Add("LeaveCount = LeaveCount - 1");
                            break;
                    }

                    switch (AtStateID)
                    {
                        case 1:
                        case 2:
                        case 3:
                            if (OldAtStateID > 3)
                                Props.Items.Add("FactCount = FactCount + 1");
                            break;
                        case 4:
                            Props.Items.Add("TruancyCount = TruancyCount + 1");
                            break;
                        case 5:
                            Props.Items.Add("LeaveCount = LeaveCount + 1");
                            break;
                    }
                }

                // When no counter needs to change the string stays empty, and
                // LessonTime_Edit_Progress runs nothing.
                if (Props.Items.Count > 0)
                {
                    strSql.Append("Update LessonTime set ");
                    strSql.Append(Props.Ids);
                    strSql.Append(" where LessonTimeID=@LessonTimeID");
                }
            }
            return strSql.ToString();
        }

        /// <summary>
        /// 上课记录课消统计的Sql语句
        /// </summary>
        internal static string LessonTimeSubProgressSql(int LessonTimeID, int AtStateID)
        {
            StringBuilder strSql = new StringBuilder();
            StringArr Props = new StringArr();
            Props.Quote = false;
            // 上课记录更新的统计值            
            strSql.Append("Update LessonTime set ");
            // Passes -1 to ProgressSql, so removing one attendance row lowers its state's counter
            // by one.
            strSql.Append(ProgressSql(AtStateID,-1));
            strSql.Append(" where LessonTimeID=@LessonTimeID");
            return strSql.ToString();
        }

        /// <summary>
        /// 上课记录补课统计的Sql语句
        /// </summary>
        internal static string LessonTimeSubMakeupProgressSql(int LessonTimeID, int makeupValue)
        {
            StringBuilder strSql = new StringBuilder();
            // 上课记录更新的统计值          
            strSql.Append("Update LessonTime set ");
            // makeupValue is written into the text, so the caller binds only @LessonTimeID.
            strSql.Append("MakeUpCount = MakeUpCount - " + makeupValue);
            strSql.Append(" where LessonTimeID=@LessonTimeID");
            return strSql.ToString();
        }
        #endregion
    }
}
