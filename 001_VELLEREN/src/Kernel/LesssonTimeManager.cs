/*
 * Adds, edits and deletes scheduled lesson records in the LessonTime table and keeps each class's
 * derived totals in step. The public Tran methods each open their own connection with one
 * transaction. Each applies its checks and calls a command-level worker on the shared
 * OleDbCommand, then runs ProgressManager recounts for the class on that same command before
 * committing. The row change and the recounts are therefore committed together. The workers take a
 * Comm that already carries a transaction and reset its text and parameters on every call, so
 * several can run in sequence on one command. The single-lesson delete paths wrap the deletion
 * with DelLessonTime.Ready before it and Recount after it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 上课时间管理
    /// </summary>
    public class LesssonTimeManager
    {
        /// <summary>
        /// Both settings are copied into static fields once, when the class is first used, so later
        /// changes to the db values are not seen here.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        private static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// 保存新上课时间
        /// </summary>
        /// <param name="ClassID">班级编号</param>
        /// <param name="Subject">课程名称——即上课科目</param>
        /// <param name="StartDate">上课开始时间</param>
        /// <param name="EndDate">上课结束日期（就是最晚下课时间）</param>
        /// <param name="Lessons">课时</param>
        /// <param name="LessonType">计课方式</param>
        /// <param name="TeacherID">老师</param>
        /// <param name="TeacherName">老师姓名</param>
        /// <param name="AssistantID">助教</param>
        /// <param name="AssistantName">助教姓名</param>
        /// <param name="ClassroomID">教室编号</param>
        /// <param name="Remark">备注</param>
        /// <param name="Place">上课地点</param>
        /// <param name="ToLessonTimeID">补课所要补的课程</param>
        /// <param name="UserID">添加者</param>
        /// <param name="CreateType">课程生成类型。0代表正常课程；1代表补课；2代表系统生成</param>
        /// <param name="StudentID">学生编号</param>
        /// <returns></returns>
        public static bool InsertLessonTimeTran(int ClassID, string Subject, string StartDate, string EndDate, decimal Lessons, int LessonType, int TeacherID, string TeacherName, object AssistantID, object AssistantName, int ClassroomID, string Remark, object Place, object ToLessonTimeID, int UserID, int CreateType, int StudentID)
        {
            // The connection, command and transaction are created for this call only. Every
            // statement below must go through this Comm so that it runs inside Tran.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    // ExistsKey is bound to Comm and given the IDs to check. ClassID and
                    // ClassroomID are always assigned. StudentID and TeacherID are assigned only
                    // when above 0. AssistantID is assigned only when it is a boxed int above 0,
                    // so a null or DBNull assistant is skipped.
                    ConstraintManager.ExistForeignKey ExistsKey = new ConstraintManager.ExistForeignKey(Comm);
                    ExistsKey.ClassID = ClassID;
                    ExistsKey.ClassroomID = ClassroomID;
                    if (StudentID>0)
                        ExistsKey.StudentID = StudentID;
                    if (TeacherID > 0) { ExistsKey.TeacherID = TeacherID; }
                    if (AssistantID is int && (int)AssistantID > 0) { ExistsKey.AssistantID = (int)AssistantID; }

                    // The identity returned for the new row is not used here. The recounts below
                    // run after the insert so that they include the new row.
                    InsertLessonTime(Comm, ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, AssistantID, AssistantName, ClassroomID, Remark, Place, ToLessonTimeID, UserID, CreateType,StudentID);
                    if (LessonType == (int)LessonTimeConfig.LessonTypeEnum.计为已排)//如果是计为已排课时的课程，排课课时变化，
                    {
                        ProgressManager.Recount_ArrangeLessons(Comm, ClassID);
                    }
                    // The end-date recount runs for every lesson type, unlike the arranged-lessons
                    // recount just above.
                    ProgressManager.Recount_ClassEndDate(Comm, ClassID);//重算下课时间
                    Tran.Commit();
                    return true;
                }
                catch (OleDbException ex)
                {
                    // Only OleDbException reaches this Rollback. Other exception types pass
                    // straight through finally and are rethrown without it.
                    Tran.Rollback();
                    throw ex;
                }
                finally
                {
                    // The finally block disposes the command and closes the connection on both
                    // success and failure.
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }
        /// <summary>
        /// 添加一条上课时间
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="Subject">课程名称——即上课科目</param>
        /// <param name="StartDate">上课开始时间</param>
        /// <param name="EndDate">上课结束日期（就是最晚下课时间）</param>
        /// <param name="Lessons">课时</param>
        /// <param name="LessonType">计课方式</param>
        /// <param name="TeacherID">老师</param>
        /// <param name="TeacherName">老师姓名</param>
        /// <param name="AssistantID">助教</param>
        /// <param name="AssistantName">助教姓名</param>
        /// <param name="ClassroomID">教室编号</param>
        /// <param name="Remark">备注</param>
        /// <param name="Place">上课地点</param>
        /// <param name="ToLessonTimeID">补课所要补的课程</param>
        /// <param name="UserID">添加者</param>
        /// <param name="CreateType">0代表正常课程；1代表补课；2代表系统生成</param>
        /// <param name="StudentID">学生编号</param>
        /// <returns></returns>
        internal static int InsertLessonTime(OleDbCommand Comm, int ClassID, string Subject, string StartDate, string EndDate, decimal Lessons, int LessonType, int TeacherID, string TeacherName, object AssistantID, object AssistantName, int ClassroomID, string Remark, object Place, object ToLessonTimeID, int UserID, int CreateType, int StudentID)
        {
            // OleDb binds these placeholders by position, not by name. The Add calls below must
            // stay in the same order as the column list, or every later value lands in the wrong
            // column.
            Comm.CommandText = "Insert into LessonTime(ClassID,Subject,StartDate,EndDate,Lessons,LessonType,"
                             + "TeacherID,TeacherName,AssistantID,AssistantName,ClassroomID,Remark,"
                             + "Place,ToLessonTimeID,UserID,DateAndTime,CreateType,StudentID)"
                             + "values(@ClassID,@Subject,@StartDate,@EndDate,@Lessons,@LessonType,"
                             + "@TeacherID,@TeacherName,@AssistantID,@AssistantName,@ClassroomID,@Remark,"
                             + "@Place,@ToLessonTimeID,@UserID,@DateAndTime,@CreateType,@StudentID)";

            // Clearing first is needed because Comm is shared with earlier statements in the same
            // transaction.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@Subject", OleDbType.VarChar, 100).Value = Subject;
            // StartDate and EndDate arrive as strings and go into DBTimeStamp parameters, so the
            // provider converts the text to dates.
            Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
            Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;

            Comm.Parameters.Add("@LessonType", OleDbType.Integer).Value = LessonType;

            Comm.Parameters.Add("@TeacherID", OleDbType.Integer).Value = TeacherID;
            Comm.Parameters.Add("@TeacherName", OleDbType.VarChar, 150).Value = TeacherName;
            // AssistantID, AssistantName, Place and ToLessonTimeID are typed object, so whatever
            // the caller passes, DBNull.Value included, is sent unchanged.
            Comm.Parameters.Add("@AssistantID", OleDbType.Integer).Value = AssistantID;
            Comm.Parameters.Add("@AssistantName", OleDbType.VarChar, 150).Value = AssistantName;
            Comm.Parameters.Add("@ClassroomID", OleDbType.Integer).Value = ClassroomID;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 100).Value = Remark;
            Comm.Parameters.Add("@Place", OleDbType.Integer).Value = Place;
            Comm.Parameters.Add("@ToLessonTimeID", OleDbType.Integer).Value = ToLessonTimeID;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            // DateAndTime records the insertion moment from cDateTime.Now, passed in its text
            // form.
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();

            Comm.Parameters.Add("@CreateType", OleDbType.Integer).Value = CreateType;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;

            Comm.ExecuteNonQuery();
            // The new ID is the identity generated by this insert on the same connection.
            Comm.CommandText = "Select @@IDENTITY";
            Comm.Parameters.Clear();
            // @@IDENTITY is read on the same connection right after the insert, with the
            // parameters cleared. The result goes through swq.Data.GetInt32 with 0 as its second
            // argument.
            return swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
        }
        /// <summary>
        /// 修改一条上课时间
        /// </summary>
        /// <param name="ClassID">班级编号</param>
        /// <param name="Subject">课程名称——即上课科目</param>
        /// <param name="StartDate">上课开始时间</param>
        /// <param name="EndDate">上课结束日期（就是最晚下课时间）</param>
        /// <param name="Lessons">课时</param>
        /// <param name="LessonType">计课方式</param>
        /// <param name="TeacherID">老师</param>
        /// <param name="TeacherName">老师姓名</param>
        /// <param name="AssistantID">助教</param>
        /// <param name="AssistantName">助教姓名</param>
        /// <param name="ClassroomID">教室编号</param>
        /// <param name="Remark">备注</param>
        /// <param name="Place">上课地点</param>
        /// <param name="ToLessonTimeID">补课所要补的课程</param>
        /// <param name="UserID">添加者</param>
        /// <param name="LessonTimeID">课程时间</param>
        /// <returns></returns>
        public static void UpdateLessonTimeTran(int ClassID, string Subject, string StartDate, string EndDate, decimal Lessons, int LessonType, int TeacherID, string TeacherName,
            object AssistantID, object AssistantName, int ClassroomID, string Remark, object Place, object ToLessonTimeID, int UserID, int LessonTimeID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;

                try
                {
                    // The time lock call on this lesson comes before any read or write, inside the
                    // transaction.
                    db.TimeLock.CallTimeLock(Comm, LessonTimeID, KeyName.LessonTimeID);

                    // Unlike the insert, ClassID and StudentID are not given to the key checks
                    // here. The class is instead compared with the stored row below.
                    ConstraintManager.ExistForeignKey ExistsKey = new ConstraintManager.ExistForeignKey(Comm);
                    ExistsKey.ClassroomID = ClassroomID;
                    if (TeacherID > 0) { ExistsKey.TeacherID = TeacherID; }
                    if (AssistantID is int && (int)AssistantID > 0) { ExistsKey.AssistantID = (int)AssistantID; }

                    // The old values are read inside the same transaction, before the update. If
                    // no row has this LessonTimeID, DT.Rows[0] throws and nothing has been written
                    // yet.
                    Comm.CommandText = "Select LeStateID,LessonType,Lessons,ClassID,EndDate from LessonTime where LessonTimeID=@LessonTimeID";
                    DataSet DS = new DataSet();
                    OleDbDataAdapter OleDA = new OleDbDataAdapter();
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                    OleDA.SelectCommand = Comm;
                    OleDA.Fill(DS);
                    DataTable DT = DS.Tables[0];
                    int Old_LeStateID = Convert.ToInt32(DT.Rows[0]["LeStateID"]);
                    int Old_LessonType = Convert.ToInt32(DT.Rows[0]["LessonType"]);
                    decimal Old_Lessons = Convert.ToDecimal(DT.Rows[0]["Lessons"]);
                    object Old_EndDate = DT.Rows[0]["EndDate"];
                    int Old_ClassID = Convert.ToInt32(DT.Rows[0]["ClassID"]);

                    if (ClassID != Old_ClassID)//此为防止内核非法修改主键ClassID的真实ID值
                    {
                        throw new Exception("非法访问内核函数。");
                    }

                    // The update is written first so that the recounts that may follow read the
                    // new values.
                    UpdateLessonTime(Comm, ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName,
                                     AssistantID, AssistantName, ClassroomID, Remark, Place, ToLessonTimeID, UserID, LessonTimeID);
                    // The three recounts run only when this condition holds; otherwise the class
                    // totals are left as they are.
                    if (Old_Lessons != Lessons || Old_LessonType != LessonType || Old_EndDate != swq.Data.GetDBDateTime(EndDate))
                    {
                        ProgressManager.Recount_ClassEndDate(Comm, ClassID);//重算下课时间
                        ProgressManager.Recount_ClassProgress(Comm, ClassID);//重算课程进度
                        ProgressManager.Recount_ArrangeLessons(Comm, ClassID);
                    }

                    Tran.Commit();
                }
                catch (OleDbException ex)
                {
                    // As in the insert, only OleDbException reaches Rollback.
                    Tran.Rollback();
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
        /// 修改一条上课时间
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="Subject">课程名称——即上课科目</param>
        /// <param name="StartDate">上课开始时间</param>
        /// <param name="EndDate">上课结束日期（就是最晚下课时间）</param>
        /// <param name="Lessons">课时</param>
        /// <param name="LessonType">计课方式</param>
        /// <param name="TeacherID">老师</param>
        /// <param name="TeacherName">老师姓名</param>
        /// <param name="AssistantID">助教</param>
        /// <param name="AssistantName">助教姓名</param>
        /// <param name="ClassroomID">教室编号</param>
        /// <param name="Remark">备注</param>
        /// <param name="Place">上课地点</param>
        /// <param name="ToLessonTimeID">补课所要补的课程</param>
        /// <param name="UserID">添加者</param>
        /// <param name="LessonTimeID">课程时间</param>
        /// <returns></returns>
        private static bool UpdateLessonTime(OleDbCommand Comm, int ClassID, string Subject, string StartDate, string EndDate, decimal Lessons, int LessonType, int TeacherID, string TeacherName,
            object AssistantID, object AssistantName, int ClassroomID, string Remark, object Place, object ToLessonTimeID, int UserID, int LessonTimeID)
        {
            // The same positional binding applies here. Parameters follow the SET clause order,
            // with @LessonTimeID added last to match the WHERE clause. DateAndTime, CreateType and
            // StudentID are not in the SET list, so they keep their inserted values.
            Comm.CommandText = "Update LessonTime set ClassID=@ClassID,Subject=@Subject,StartDate=@StartDate,EndDate=@EndDate,Lessons=@Lessons,LessonType=@LessonType,"
                               + "TeacherID=@TeacherID,TeacherName=@TeacherName,AssistantID=@AssistantID,AssistantName=@AssistantName,ClassroomID=@ClassroomID,Remark=@Remark,"
                               + "Place=@Place,ToLessonTimeID=@ToLessonTimeID,UserID=@UserID where LessonTimeID=@LessonTimeID";
            Comm.Parameters.Clear();


            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@Subject", OleDbType.VarChar, 100).Value = Subject;
            Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
            Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = EndDate;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;

            Comm.Parameters.Add("@LessonType", OleDbType.Integer).Value = LessonType;

            Comm.Parameters.Add("@TeacherID", OleDbType.Integer).Value = TeacherID;
            Comm.Parameters.Add("@TeacherName", OleDbType.VarChar, 150).Value = TeacherName;
            Comm.Parameters.Add("@AssistantID", OleDbType.Integer).Value = AssistantID;
            Comm.Parameters.Add("@AssistantName", OleDbType.VarChar, 150).Value = AssistantName;
            Comm.Parameters.Add("@ClassroomID", OleDbType.Integer).Value = ClassroomID;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.Parameters.Add("@Place", OleDbType.Integer).Value = Place;
            Comm.Parameters.Add("@ToLessonTimeID", OleDbType.Integer).Value = ToLessonTimeID;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;

            Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;

            Comm.ExecuteNonQuery();

            // Always returns true; failures surface only as exceptions from ExecuteNonQuery.
            return true;
        }


        /// <summary>
        /// 删除某节课时
        /// </summary>
        /// <param name="ClassID">班级编号</param>
        /// <param name="LessonTimeID">课时编号</param>
        public static void DeleteLessonTimeTran(int ClassID, int LessonTimeID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;

                try
                {
                    // The lesson is locked first, then its row is read. The getValues results are
                    // cast directly, so those columns must hold int, int, decimal and int.
                    db.TimeLock.CallTimeLock(Comm, LessonTimeID, KeyName.LessonTimeID);
                    List<Object> Values = pi.db.getValues(Comm, "Select LeStateID,LessonType,Lessons,ClassID from LessonTime where LessonTimeID = @LessonTimeID", true, pi.db.Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                    int LeStateID = (int)Values[0];
                    int LessonType = (int)Values[1];
                    decimal Lessons = (decimal)Values[2];
                    int LessonClassID = (int)Values[3];
                    // A ClassID of -1 means the class is taken from the lesson row. Any other
                    // value must equal the stored class, or the delete is refused.
                    if (ClassID != -1)
                    {
                        if (ClassID != LessonClassID)//此为防止内核非法变更不同班级的课时
                        {
                            throw new Exception("非法访问内核函数。");
                        }
                    }
                    else { ClassID = LessonClassID; }

                    // Ready is called while the lesson row and its Attend rows still exist.
                    // Recount is called only after DeleteLessonTime has removed them. The other
                    // single-lesson delete methods use the same order.
                    DelLessonTime Del = new DelLessonTime();
                    Del.Ready(Comm, LessonTimeID);
                    DeleteLessonTime(Comm, LessonTimeID);
                    Del.Recount(Comm);
                    ProgressManager.Recount_ArrangeLessons(Comm, ClassID);//重算排课
                    ProgressManager.Recount_ClassEndDate(Comm, ClassID);//重算下课时间
                    ProgressManager.Recount_ClassProgress(Comm, ClassID);//重算课程进度


                    Tran.Commit();
                }
                catch (Exception ex)
                {
                    // Here any Exception rolls the transaction back, unlike the insert and update
                    // methods.
                    Tran.Rollback();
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
        /// 删除某节课时
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="LessonTimeID">课程时间</param>
        public static void DeleteLessonTime(OleDbCommand Comm, int LessonTimeID)
        {
            // The ID is an int formatted into the SQL, so no parameters are bound. The Clear drops
            // any left over from earlier statements.
            Comm.CommandText = string.Format("Delete from LessonTime where LessonTimeID={0}", LessonTimeID);
            Comm.Parameters.Clear();
            Comm.ExecuteNonQuery();
            //考虑关联考勤
            Comm.CommandText = string.Format("Delete From Attend where LessonTimeID = {0}", LessonTimeID);
            // The Attend rows for the lesson go on the same command. Both deletes are committed or
            // rolled back by the caller's transaction.
            Comm.ExecuteNonQuery();
        }

        /// <summary>
        /// 删除未考勤并且没有产生任何课时数据的课次
        /// </summary>
        /// <param name="ClassID">班级</param>
        /// <param name="OnlyOverdue">只删除已过日期的课次</param>
        public static bool DeleteLessonTimesTran(int ClassID, bool OnlyOverdue)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    // The time lock here is taken on the class ID, matching the bulk delete by
                    // ClassID below.
                    db.TimeLock.CallTimeLock(Comm, ClassID, KeyName.ClassID);
                    // The recounts follow the bulk delete. This path has no DelLessonTime
                    // Ready/Recount pair.
                    DeleteLessonTimes(Comm, ClassID, OnlyOverdue);
                    ProgressManager.Recount_ClassProgress(Comm, ClassID);//重算课程进度
                    ProgressManager.Recount_ArrangeLessons(Comm, ClassID);//重算排课
                    ProgressManager.Recount_ClassEndDate(Comm, ClassID);//重算下课时间
                    Tran.Commit(); return true;
                }
                catch (Exception ex)
                {
                    Tran.Rollback();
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
        /// 删除未考勤并且没有产生任何课时数据的课次
        /// </summary>
        /// <param name="Comm"></param>
        /// <param name="ClassID">班级</param>
        /// <param name="OnlyOverdue">只删除已过日期的课次</param>
        private static void DeleteLessonTimes(OleDbCommand Comm, int ClassID, bool OnlyOverdue)
        {
            // Both branches delete only lessons with LeStateID 0 whose four count columns add up
            // to 0. In SQL a NULL in any count makes the sum NULL, so such a row is kept. Attend
            // rows are not touched on this path.
            if (OnlyOverdue)
            {
                Comm.CommandText = "Delete from LessonTime where LeStateID = 0 and (FactCount+MakeUpCount+TruancyCount+LeaveCount) = 0 and EndDate < @Now and ClassID=@ClassID";
                Comm.Parameters.Clear();
                // @Now is today's date at midnight, so only lessons ending before today are
                // deleted. With today the 10th, a lesson ending on the 9th at 18:00 goes, while
                // one ending on the 10th at 08:00 stays. @Now is added before @ClassID to match
                // their order in the SQL.
                Comm.Parameters.Add("@Now", OleDbType.DBTimeStamp).Value = cDateTime.Now.Date.ToString();
                Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                Comm.ExecuteNonQuery();
            }
            else
            {
                // Without OnlyOverdue, lessons that meet the same conditions are deleted whatever
                // their EndDate, future ones included.
                Comm.CommandText = "Delete from LessonTime where LeStateID = 0 and (FactCount+MakeUpCount+TruancyCount+LeaveCount) = 0 and ClassID=@ClassID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                Comm.ExecuteNonQuery();
            }
        }


        #region 新增一堆方法
        #region 删除课次
        /// <summary>
        /// 删除课次
        /// </summary>
        /// <param name="ClassID"></param>
        /// <param name="LessonTimeID"></param>
        public static bool DeleteLessonTimeTran_CreateType(int ClassID, int LessonTimeID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    // The ID is formatted into the SQL and the result is cast straight to int.
                    // Anything but a stored int, such as a null result, throws before anything is
                    // deleted or locked.
                    int CreateType = (int)pi.db.getValue(Comm, string.Format("Select CreateType from LessonTime where LessonTimeID = {0}", LessonTimeID), true);//正常课次无需时间锁
                    if (CreateType!=(int)LessonTimeConfig.CreateTypeEnum.排课)
                    {
                        db.TimeLock.CallTimeLock(Comm, LessonTimeID, KeyName.LessonTimeID);
                    }
                    // Unlike DeleteLessonTimeTran, the recounts use the caller's ClassID, which is
                    // not checked against the lesson row.
                    DelLessonTime Del = new DelLessonTime();
                    Del.Ready(Comm, LessonTimeID);
                    DeleteLessonTime(Comm, LessonTimeID);
                    Del.Recount(Comm);
                    ProgressManager.Recount_ClassProgress(Comm, ClassID);//重算课程进度
                    ProgressManager.Recount_ArrangeLessons(Comm, ClassID);//重算排课
                    ProgressManager.Recount_ClassEndDate(Comm, ClassID);//重算下课时间
                    Tran.Commit(); return true;
                }
                catch (Exception ex)
                {
                    // Any exception rolls the transaction back before it is rethrown.
                    Tran.Rollback();
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }
        #endregion

        #region 删除超时无考勤无排课系统生成课时
        /// <summary>
        /// 删除未完成并且没有产生实际课时的课次
        /// </summary>
        /// <param name="LessonTimeID"></param>
        public static bool DeleteNullLessonTimeTran(int LessonTimeID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    // The lesson is locked first. Then its class, state and count sum are read in
                    // a single query.
                    db.TimeLock.CallTimeLock(Comm, LessonTimeID, KeyName.LessonTimeID);

                    //检测
                    Comm.CommandText = "Select ClassID,LeStateID, (FactCount+MakeUpCount+TruancyCount+LeaveCount) as Fact from LessonTime where LessonTimeID = " + LessonTimeID;
                    // The ID is concatenated as an int, so the stale parameters are cleared and
                    // nothing is bound.
                    Comm.Parameters.Clear();
                    int ClassID=0, LeStateID=0, Fact = 0;
                    // At most one row matches the ID. The first two columns are cast to int
                    // directly, so they must hold ints. The sum goes through swq.Data.GetInt32
                    // with 0 as its second argument.
                    OleDbDataReader Reader = Comm.ExecuteReader();
                    while (Reader.Read())
                    {
                        ClassID= (int)Reader[0];
                        LeStateID= (int)Reader[1];
                        Fact=swq.Data.GetInt32(Reader[2], 0);
                    }
                    // The reader must be closed before Comm runs the deletes, because the
                    // connection stays busy while a reader is open.
                    Reader.Close();
                    //必须是未完成并且没有产生实际课时
                    if(LeStateID==0 && Fact == 0)
                    {

                    // The Ready, delete and Recount steps, the three recounts and the commit run
                    // only for a lesson with LeStateID 0 and a count sum of 0. The method returns
                    // true either way.
                    DelLessonTime Del = new DelLessonTime();
                    Del.Ready(Comm, LessonTimeID);
                    DeleteLessonTime(Comm, LessonTimeID);
                    Del.Recount(Comm);
                    ProgressManager.Recount_ClassProgress(Comm, ClassID);//重算课程进度
                    ProgressManager.Recount_ArrangeLessons(Comm, ClassID);//重算排课
                    ProgressManager.Recount_ClassEndDate(Comm, ClassID);//重算下课时间
                    Tran.Commit();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception rolls the transaction back before it is rethrown.
                    Tran.Rollback();
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }
        #endregion

        #endregion
    }
}
