/*
 * Reads, creates, edits and deletes a student's class enrolments (StuClass rows) over OLE DB, and
 * also offers two sign-up flows that bill the student and create a lesson package.
 * InsertStuClassTran, UpdateStuClassTran, DeleteStuClassTran and InsertOneClassTran each open
 * their own connection and transaction. They validate the referenced rows through ErrorManger and
 * then call internal workers that take the shared OleDbCommand, so other transactions can chain
 * the same workers. After each write the code calls ProgressManager and StuCourseManager methods
 * so that class head-counts, a student's class count and last class name, and package usage follow
 * the change. AddClass and AddNewClass chain several separately committed steps, catch the
 * exceptions of their main steps and return "OK" or the failure message.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Collections.Generic;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// All members are static and keep nothing between calls apart from the two settings below;
    /// each call either builds its own connection or works on a command handed in by its caller.
    /// </summary>
    public class StuClassManager
    {
        /// <summary>
        /// Copied once when the class is first initialised; it is the connection string for every
        /// connection this class builds itself.
        /// </summary>
        static string connectionString = db.ConnectionString;
        /// <summary>
        /// Applied as CommandTimeout to the command of every transaction opened in this class.
        /// </summary>
        static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// 获取某一学员额选班记录
        /// </summary>
        /// <param name="SchoolID">校区编号</param>
        /// <param name="StudentID">学号</param>
        /// <param name="CourseID">课程编号</param>
        /// <param name="UseScope">使用范围</param>
        /// <returns>选班数据集</returns>
        public static DataTable GetStuClass(int SchoolID,int StudentID, int CourseID, int UseScope)
        {
            // Refuses to query with neither a school filter nor a student filter: when both are
            // zero or negative the method returns null, not an empty table, so callers must test
            // for null. A positive value for either one is enough to continue.
            if (SchoolID<=0 && StudentID<=0 )
                return null;

            // The connection is never opened here; OleDbDataAdapter.Fill opens a closed connection
            // itself and closes it again, and the using block then disposes it.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {             
                //创建一个数据命令
                OleDbCommand Comm = new OleDbCommand();
                //创建一个数据适配器
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                adapter.SelectCommand = Comm;
                Comm.Connection = Conn;

                // Starts as null; in C# null + string yields the string, so the first += needs no
                // empty-string start. Before each new condition is appended, Data.And is given the
                // text built so far.
                string crlWhere = null;

                // UseScope picks the course filter: 2 keeps classes whose course has the same unit
                // price as CourseID's course, 3 adds no course filter, and any other value (0 or 1
                // included) requires the class to be exactly that course.
                switch (UseScope)
                {
                    case 2://匹配同一单价的班级
                        {
                            // The subquery compares Course.UnitPrice, which the main query joins
                            // in through Class.CourseID, so classes of other courses at the same
                            // price are returned too.
                            crlWhere += Data.And(crlWhere) + "Course.UnitPrice = (Select UnitPrice from Course where CourseID = @CourseID)";

                            Comm.Parameters.Add("@CourseID", OleDbType.Integer).Value = CourseID;

                        }
                        break;
                    case 3://不限课程，全部匹配
                        break;
                    default://匹配指定课程
                        {
                            crlWhere += Data.And(crlWhere) + "Class.CourseID = @CourseID" ;

                            Comm.Parameters.Add("@CourseID", OleDbType.Integer).Value = CourseID;
                        }
                        break;
                }

                // OleDb binds parameters by position, not by name, so each Add must follow the
                // order in which its placeholder appears in the final SQL; the course, school and
                // student clauses are appended in the same order as their parameters. Example:
                // UseScope 1, CourseID 5, SchoolID 0 and StudentID 9 give Class.CourseID =
                // @CourseID and StuClass.StudentID = @StudentID, with the parameters [5, 9].
                if (SchoolID > 0)
                {
                    crlWhere += Data.And(crlWhere) + "StuClass.SchoolID = @SchoolID";

                    Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                if (StudentID > 0)
                {
                    crlWhere += Data.And(crlWhere) + "StuClass.StudentID = @StudentID";
                    Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }

                // The variable is reused for the whole statement: the fixed joins of StuClass,
                // Class, Student and Course come first, and the collected conditions, if there are
                // any, follow after " and ". With UseScope 3 and only SchoolID set, the tail is "
                // and StuClass.SchoolID = @SchoolID". Rows come newest first by
                // StuClass.DateAndTime. Class.Lessons is aliased Class_Lessons because StuClass.*
                // already carries its own Lessons column.
                crlWhere = @"Select StuClass.*,
                                            Class.CourseID,Class.TeacherID,Class.HeadTeacherID,Class.ClassType,Class.Lessons as Class_Lessons,Class.CourseProgress as Class_CourseProgress,
                                            Course.UnitPrice,
                                            Student.Sex,Student.Byname
                                            from StuClass,Class,Student,Course
                                            where StuClass.ClassID = Class.ClassID and Course.CourseID = Class.CourseID 
                                            and StuClass.StudentID=Student.StudentID  " + (string.IsNullOrEmpty(crlWhere) ? "" : " and " + crlWhere) + " order by StuClass.DateAndTime desc";

                Comm.CommandText = crlWhere;

                DataSet ds = new DataSet();
                adapter.Fill(ds);
                // For a select, Fill creates the result table even when no row matches, so
                // Tables[0] exists and callers get an empty table rather than null in that case.
                DataTable dt = ds.Tables[0];
                return dt;
            }

         }

        /// <summary>
        /// 插入学员选班(事务)
        /// </summary>
        /// <param name="StuCourseID">课程包编号</param>
        /// <param name="LessonClip">课节折抵</param>
        /// <param name="StudentID">学号</param>
        /// <param name="StudentName">姓名</param>
        /// <param name="StuType">学生类型</param>
        /// <param name="UnitPrice">单价</param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="ClassName">班级名称</param>
        /// <param name="DateAndTime">交费日期</param>
        /// <param name="ExpiryDate">过期日期</param>
        /// <param name="QType">品质</param>
        /// <param name="ScStateID">班级状态编号</param>
        /// <param name="Remark">备注</param>
        /// <param name="PostSchoolID">所在校区编号</param>
        /// <param name="PostSchoolName">所在校区名称</param>
        /// <param name="UserID">操作员编号</param>
        /// <param name="TrueName">操作员姓名</param>
        /// <returns>选班编号</returns>
        public static int InsertStuClassTran(int StuCourseID, int LessonClip, int StudentID,string StudentName,
                                                   int StuType, decimal UnitPrice, int ClassID,string ClassName, string DateAndTime,
                                                   object ExpiryDate,  int QType, decimal Lessons, int ScStateID, string Remark,
                                                   int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
        {
            // All checks, the insert, the package binding and the recounts run on this one command
            // and transaction, so on success they commit together.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {

                Conn.Open();
                //创建一个数据命令
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                //创建事务
                OleDbTransaction myTrans = Conn.BeginTransaction();
                // tranTimeOut replaces the default command timeout for every statement in this
                // transaction.
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = myTrans;
                try
                {
                    // The same four ErrorManger checks run again inside InsertStuClass; both sets
                    // run on this transaction.
                    ErrorManger.ExistStudent(Comm, StudentID);
                    ErrorManger.ExistClass(Comm, ClassID);
                    ErrorManger.ExistUser(Comm, UserID);
                    ErrorManger.ExistSchool(Comm, PostSchoolID);
                    //续报次数
                    int ContinueReg = 1;
                    // Calls the overload without SchoolID. That overload reads the class's school
                    // itself, refuses duplicates and occupied one-to-one classes, fills blank
                    // names and runs the recounts.
                    int StuClassID = InsertStuClass(Comm, StuCourseID, LessonClip, StudentID, StudentName, StuType, UnitPrice, ClassID, ClassName, DateAndTime, ExpiryDate, QType, Lessons, ScStateID, ContinueReg, Remark, PostSchoolID, PostSchoolName, UserID, TrueName);

                    // Only a positive StuCourseID names a package; 0 or less leaves the enrolment
                    // unbound and skips both the package update and the refresh.
                    if (StuCourseID > 0)
                    {
                        //更新课时包课耗
                        pi.db.exc(Comm, string.Format(@"update StuCourse set StuClassID = {0},UseState = 1 where StuCourseID = {1}",
                            StuClassID,
                            StuCourseID));
                        // 同编辑选班与课时包绑定选班：选班的课时、单价、到期日按课时包重算
                        StuCourseManager.Refresh_StuClassCourse(Comm, StuClassID);
                    }

                    myTrans.Commit();
                    return StuClassID;
                }
                catch (OleDbException Ex)
                {
                    myTrans.Rollback();
                    throw Ex;
                }

                finally
                {
                    // Runs after either outcome; closing here ends the connection before the using
                    // block disposes it, and disposing a closed connection is harmless.
                    Comm.Dispose();
                    Conn.Close();
                }

            }

        }

        /// <summary>
        /// 插入学员选班(无事务,供其他事务调用)
        /// </summary>
        /// <param name="Comm">数据库命令</param>
        /// <param name="StuCourseID">课程包编号</param>
        /// <param name="LessonClip">课节折抵</param>
        /// <param name="StudentID">学号</param>
        /// <param name="StudentName">姓名</param>
        /// <param name="StuType">学生类型</param>
        /// <param name="UnitPrice">单价</param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="ClassName">班级名称</param>
        /// <param name="DateAndTime">交费日期</param>
        /// <param name="ExpiryDate">过期日期</param>
        /// <param name="QType">品质</param>
        /// <param name="ScStateID">班级状态编号</param>
        /// <param name="ContinueReg">续报次数</param>
        /// <param name="Remark">备注</param>
        /// <param name="PostSchoolID">所在校区编号</param>
        /// <param name="PostSchoolName">所在校区名称</param>
        /// <param name="UserID">操作员编号</param>
        /// <param name="TrueName">操作员姓名</param>
        /// <returns>选班编号</returns>
        internal static int InsertStuClass(OleDbCommand Comm, int StuCourseID, int LessonClip, int StudentID, string StudentName,
                                                   int StuType, decimal UnitPrice, int ClassID, string ClassName, string DateAndTime,
                                                   object ExpiryDate, int QType, decimal Lessons, int ScStateID, int ContinueReg, string Remark,
                                                   int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
        {
            
            // Repeated here because other transactions call this overload directly, without going
            // through the checks in InsertStuClassTran.
            ErrorManger.ExistStudent(Comm, StudentID);
            ErrorManger.ExistClass(Comm, ClassID);
            ErrorManger.ExistUser(Comm, UserID);
            ErrorManger.ExistSchool(Comm, PostSchoolID);

            // A student may hold only one enrolment per class; any existing StuClass row with this
            // ClassID and StudentID is handed to ErrorManger.Throw.
            int Exists = (int)pi.db.getValue(Comm, "Select count(*) from StuClass where ClassID =" + ClassID + " and StudentID = " + StudentID );
            if (Exists > 0)
                ErrorManger.Throw( string.Format("学员已存在。", ""));



            // objs holds, in this order, the class's ClassType, Lessons and ClassName; the code
            // below reads them as objs[0], objs[1] and objs[2].
            List<object> objs = pi.db.getValues(Comm, "Select ClassType,Lessons,ClassName from Class where ClassID=" + ClassID);

            // Blank names are filled from their owning tables, so callers may pass "" or null and
            // the enrolment row still stores the names.
            if (string.IsNullOrEmpty(StudentName))
            {
                StudentName = pi.db.getValue(Comm, "Select StudentName from Student where StudentID = " + StudentID ).ToString();

            }

            if (string.IsNullOrEmpty(ClassName))
            {
                ClassName = objs[2].ToString();
            }

            if (string.IsNullOrEmpty(PostSchoolName))
            {
                PostSchoolName = pi.db.getValue(Comm, "Select SchoolName from School where SchoolID = " + PostSchoolID ).ToString();
            }

            if (string.IsNullOrEmpty(TrueName))
            {
                TrueName = pi.db.getValue(Comm, "Select TrueName from Users where UserID = " + UserID ).ToString();
            }


            // The enrolment's SchoolID and SchoolName come from the class, not from PostSchoolID;
            // the post school is stored beside them as a separate pair.
            List<object> objs2 = pi.db.getValues(Comm, "Select SchoolID,SchoolName from Class where ClassID=" + ClassID);

            int SchoolID = (int)objs2[0];
            string SchoolName = (string)objs2[1];

            //判断是否为一对一
            if ((int)objs[0] == 1)
            {
                // ClassType 1 is the one-to-one case, where the class may have no enrolment at
                // all. The duplicate test above only covered this student, so here any row for
                // this ClassID stops the insert.
                int cnt = (int)pi.db.getValue(Comm, "select Count(*) from StuClass where ClassID="+ClassID);

                if (cnt > 0)
                {
                    ErrorManger.Throw("一对一班级已存在学员。", false);
                }

                // For a one-to-one class, a Lessons value of zero or less falls back to the
                // class's own lesson count. Example: Lessons 0 with Class.Lessons 20 stores 20,
                // while Lessons 12 is kept as 12. Group classes keep whatever Lessons the caller
                // passed.
                if (Lessons <= 0)
                {
                    Lessons = (decimal)objs[1];
                }
            }

            // Hands off to the overload that writes the row, now with the class's school added
            // ahead of the post school.
            int StuClassID = InsertStuClass(Comm, StuCourseID, LessonClip, StudentID, StudentName, StuType, UnitPrice, ClassID, ClassName, DateAndTime, ExpiryDate, QType, Lessons, ScStateID, ContinueReg, Remark, SchoolID, SchoolName, PostSchoolID, PostSchoolName, UserID, TrueName);
            // The recounts run after the insert so that the new row is counted;
            // Recount_StuCourse_UseProgress is called with StuCourseID even when it is 0.
            ProgressManager.Recount_ClassStuCount(Comm, ClassID);
            ProgressManager.Recount_StuClassCount(Comm, StudentID);
            ProgressManager.Recount_LastClassName(Comm, StudentID);
            ProgressManager.Recount_StuCourse_UseProgress(Comm, StuCourseID);
            return StuClassID;

        }

        /// <summary>
        /// 插入学员选班(应供CRM内部调用)
        /// </summary>
        /// <param name="Comm">数据库命令</param>
        /// <param name="StuCourseID">课程包编号</param>
        /// <param name="LessonClip">课节折抵</param>
        /// <param name="StudentID">学号</param>
        /// <param name="StudentName">姓名</param>
        /// <param name="StuType">学生类型</param>
        /// <param name="UnitPrice">单价</param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="ClassName">班级名称</param>
        /// <param name="DateAndTime">交费日期</param>
        /// <param name="ExpiryDate">过期日期</param>
        /// <param name="SchoolID">校区编号</param>
        /// <param name="SchoolName">校区名称</param>
        /// <param name="QType">品质</param>
        /// <param name="ScStateID">班级状态编号</param>
        /// <param name="ContinueReg">续报次数</param>
        /// <param name="Remark">备注</param>
        /// <param name="PostSchoolID">所在校区编号</param>
        /// <param name="PostSchoolName">所在校区名称</param>
        /// <param name="UserID">操作员编号</param>
        /// <param name="TrueName">操作员姓名</param>
        /// <returns>选班编号</returns>
        internal static int InsertStuClass(OleDbCommand Comm, int StuCourseID, int LessonClip, int StudentID, string StudentName,
                                                   int StuType, decimal UnitPrice, int ClassID, string ClassName, string DateAndTime,
                                                   object ExpiryDate, int QType, decimal Lessons, int ScStateID, int ContinueReg, string Remark,
                                                   int SchoolID, string SchoolName, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
        {
            //创建一个Transact-SQL语句
            Comm.CommandText = @"Insert into StuClass( StuCourseID, LessonClip, StudentID, StudentName, StuType, UnitPrice, ClassID, ClassName, DateAndTime, ExpiryDate, QType, Lessons, ScStateID, ContinueReg, Remark, SchoolID, SchoolName, PostSchoolID, PostSchoolName, UserID, TrueName)values( @StuCourseID, @LessonClip, @StudentID, @StudentName, @StuType, @UnitPrice, @ClassID, @ClassName, @DateAndTime, @ExpiryDate, @QType, @Lessons, @ScStateID, @ContinueReg, @Remark, @SchoolID, @SchoolName, @PostSchoolID, @PostSchoolName, @UserID, @TrueName)";
            // The command is shared with earlier statements, so its parameter list is cleared
            // before the 21 parameters of this insert are added.
            Comm.Parameters.Clear();
            // OleDb binds by position, so these Add calls follow the column order of the values
            // list exactly; adding or moving a column means moving its Add in step.
            Comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;
            Comm.Parameters.Add("@LessonClip", OleDbType.Integer).Value = LessonClip;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
            Comm.Parameters.Add("@StuType", OleDbType.Integer).Value = StuType;
            // UnitPrice is bound as Currency and Lessons as Decimal, so a fractional lesson count
            // such as 1.5 can be stored.
            Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@ClassName", OleDbType.VarChar, 50).Value = ClassName;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            // ExpiryDate arrives as an object and passes through Data.InputDateTime before
            // binding, while DateAndTime is bound as the caller's string.
            Comm.Parameters.Add("@ExpiryDate", OleDbType.DBTimeStamp).Value = Data.InputDateTime(ExpiryDate);
            Comm.Parameters.Add("@QType", OleDbType.Integer).Value = QType;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@ScStateID", OleDbType.Integer).Value = ScStateID;
            Comm.Parameters.Add("@ContinueReg", OleDbType.Integer).Value = ContinueReg;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
            Comm.Parameters.Add("@SchoolName", OleDbType.VarChar, 50).Value = SchoolName;
            Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
            Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
            Comm.ExecuteNonQuery();

            // The new id is read back as the last identity value generated on this connection,
            // inside the same transaction.
            Comm.CommandText = "Select @@IDENTITY";
            // Cleared again so the insert's parameters are not sent with the identity query, and
            // are not left behind for the next statement on this command.
            Comm.Parameters.Clear();
            // ExecuteScalar returns an object; Convert.ToInt32 accepts whichever numeric type the
            // provider uses for @@IDENTITY.
            return Convert.ToInt32(Comm.ExecuteScalar());

        }

        /// <summary>
        /// 修改学员选班(事务)
        /// </summary>
        /// <param name="StuCourseID">课程包编号</param>
        /// <param name="LessonClip">课节折抵</param>
        /// <param name="StudentID">学号</param>
        /// <param name="StudentName">姓名</param>
        /// <param name="StuType">学生类型</param>
        /// <param name="UnitPrice">单价</param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="ClassName">班级名称</param>
        /// <param name="DateAndTime">交费日期</param>
        /// <param name="ExpiryDate">过期日期</param>
        /// <param name="QType">品质</param>
        /// <param name="ScStateID">班级状态编号（现在状态）</param>
        /// <param name="Remark">备注</param>
        /// <param name="PostSchoolID">所在校区编号</param>
        /// <param name="UserID">操作员编号</param>
        /// <param name="TrueName">操作员姓名</param>
        /// <param name="StuClassID">选班编号</param>
        /// <returns>true成功，false失败</returns>
        public static bool UpdateStuClassTran(int StuCourseID, int LessonClip, int StudentID,string StudentName,
                                                   int StuType,  decimal UnitPrice, int ClassID, string ClassName, string DateAndTime, 
                                                   object ExpiryDate,  int QType, decimal Lessons,int ScStateID, string Remark, 
                                                   int PostSchoolID, string PostSchoolName, int UserID, string TrueName, int StuClassID)
        {
            // Follows the same pattern as InsertStuClassTran: its own connection and one
            // transaction for the checks, the update and every recount.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {

                Conn.Open();
                //创建一个数据命令
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                //创建事务
                OleDbTransaction MyTrans = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = MyTrans;
                try
                {

                    ErrorManger.ExistStudent(Comm, StudentID);
                    ErrorManger.ExistClass(Comm, ClassID);
                    ErrorManger.ExistUser(Comm, UserID);
                    ErrorManger.ExistSchool(Comm, PostSchoolID);
                    // Blank names passed in are replaced with the values from Student, Class,
                    // School and Users before the row is written.
                    if (string.IsNullOrEmpty(StudentName))
                    {
                        StudentName = pi.db.getValue(Comm, "Select StudentName from Student where StudentID = " + StudentID ).ToString();
                    }
                    if (string.IsNullOrEmpty(ClassName))
                    {

                        ClassName = pi.db.getValue(Comm, "Select ClassName from Class where ClassID = " + ClassID ).ToString();
                    }
                    if (string.IsNullOrEmpty(PostSchoolName))
                    {
                        PostSchoolName = pi.db.getValue(Comm, "Select SchoolName from School where SchoolID = " + PostSchoolID ).ToString();
                    }

                    if (string.IsNullOrEmpty(TrueName))
                    {
                        TrueName = pi.db.getValue(Comm, "Select TrueName from Users where UserID = " + UserID ).ToString();
                    }

                    
                    // The previous package and state are read before UpdateStuClass overwrites
                    // them; they decide whether ChangeDate is stamped and which packages are
                    // recounted.
                    List<object> objs = pi.db.getValues(Comm, "Select StuCourseID,ScStateID from StuClass where StuClassID = " + StuClassID);

                    int PresStuCourseID = (int)objs[0];
                    int PresScStateID = (int)objs[1];

                    UpdateStuClass(Comm, StuCourseID, LessonClip, StudentID, StudentName, StuType, UnitPrice, ClassID, ClassName, DateAndTime, ExpiryDate, QType, Lessons, ScStateID,  Remark, PostSchoolID, PostSchoolName, UserID, TrueName, StuClassID);
                    // ChangeDate is stamped only when the state moves to 0 from some other state.
                    // Example: previous state 1 and new state 0 stamps the current time, while 0
                    // to 0 keeps the earlier ChangeDate.
                    if (ScStateID == 0 && PresScStateID !=0)
                    {
                        pi.db.exc(Comm, "Update StuClass set  ChangeDate = @ChangeDate where  StuClassID =" + StuClassID, true, pi.db.Param("@ChangeDate", OleDbType.DBTimeStamp, cDateTime.Now.ToString()));

                    }
                    // These recounts use the ClassID and StudentID passed in, which are the values
                    // just written by the update.
                    ProgressManager.Recount_ClassStuCount(Comm, ClassID);
                    ProgressManager.Recount_StuClassCount(Comm, StudentID);
                    ProgressManager.Recount_LastClassName(Comm, StudentID);
                    // Runs after UpdateStuClass, so it works from the StuCourseID that was just
                    // stored.
                    StuCourseManager.Refresh_StuClassCourse(Comm, StuClassID);

                    // When the package changed, the old and new packages are both recounted and
                    // both have their use state refreshed, so the package this enrolment released
                    // is updated as well; otherwise only the current package is refreshed.
                    if (PresStuCourseID != StuCourseID)
                    {
                        ProgressManager.Recount_StuCourse_UseProgress(Comm, PresStuCourseID);
                        ProgressManager.Recount_StuCourse_UseProgress(Comm, StuCourseID);
                        StuCourseManager.UseState(Comm, PresStuCourseID);
                        StuCourseManager.UseState(Comm, StuCourseID);

                    }
                    else
                    {
                        ProgressManager.Recount_StuCourse_UseProgress(Comm, StuCourseID);
                        StuCourseManager.UseState(Comm, StuCourseID);
                    }


                    // Only a one-to-one class (ClassType 1) has its Lessons overwritten with the
                    // enrolment's Lessons; for any other type the where clause matches no row, so
                    // the two stay equal only for one-to-one classes.
                    pi.db.exc(Comm, "Update Class set Lessons = @Lessons where ClassType = 1 and ClassID = "+ClassID, true, pi.db.Param("@Lessons",OleDbType.Decimal,Lessons));
                     
                     

                    MyTrans.Commit();
                    return true;
                }
                catch (OleDbException Ex)
                {
                    MyTrans.Rollback();
                    throw Ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
 
            }
          

        }

        /// <summary>
        /// 修改学员选班(无事务，供其他地方内部调用)
        /// </summary>
        /// <param name="Comm">数据库命令</param>
        /// <param name="StuCourseID">课程包编号</param>
        /// <param name="LessonClip">课节折抵</param>
        /// <param name="StudentID">学号</param>
        /// <param name="StudentName">姓名</param>
        /// <param name="StuType">学生类型</param>
        /// <param name="UnitPrice">单价</param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="ClassName">班级名称</param>
        /// <param name="DateAndTime">交费日期</param>
        /// <param name="ExpiryDate">过期日期</param>
        /// <param name="QType">品质</param>
        /// <param name="ScStateID">班级状态编号</param>
        /// <param name="Remark">备注</param>
        /// <param name="PostSchoolID">所在校区编号</param>
        /// <param name="PostSchoolName">所在校区名称</param>
        /// <param name="UserID">操作员编号</param>
        /// <param name="TrueName">操作员姓名</param>
        /// <param name="StuClassID">选班编号</param>
        /// <returns>true成功，false失败</returns>
        internal static bool UpdateStuClass(OleDbCommand Comm, int StuCourseID, int LessonClip, int StudentID, string StudentName,
                                                   int StuType, decimal UnitPrice, int ClassID, string ClassName, string DateAndTime,
                                                   object ExpiryDate,  int QType, decimal Lessons,int ScStateID ,string Remark, 
                                                   int PostSchoolID, string PostSchoolName, int UserID, string TrueName, int StuClassID)
        {
            //创建一个Transact-SQL语句
            Comm.CommandText = "Update StuClass set  StuCourseID = @StuCourseID, LessonClip = @LessonClip, StudentID = @StudentID, StudentName = @StudentName, StuType = @StuType, UnitPrice = @UnitPrice, ClassID = @ClassID, ClassName = @ClassName, DateAndTime = @DateAndTime, ExpiryDate = @ExpiryDate, QType = @QType, Lessons = @Lessons, ScStateID = @ScStateID, Remark = @Remark, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName, UserID = @UserID, TrueName = @TrueName where  StuClassID = @StuClassID";
            // Clears the parameters left on this shared command by earlier statements before
            // binding the 19 values.
            Comm.Parameters.Clear();
            // Binding is positional: the Add order follows the SET list and ends with @StuClassID
            // for the where clause. ContinueReg, SchoolID and SchoolName are not in the SET list,
            // so an update leaves them as they were inserted.
            Comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;
            Comm.Parameters.Add("@LessonClip", OleDbType.Integer).Value = LessonClip;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
            Comm.Parameters.Add("@StuType", OleDbType.Integer).Value = StuType;
            Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@ClassName", OleDbType.VarChar, 50).Value = ClassName;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@ExpiryDate", OleDbType.DBTimeStamp).Value = Data.InputDateTime(ExpiryDate);
            Comm.Parameters.Add("@QType", OleDbType.Integer).Value = QType;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@ScStateID", OleDbType.Integer).Value = ScStateID;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
            Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.ExecuteNonQuery();
            // Returns true whenever ExecuteNonQuery does not throw, including when no row has this
            // StuClassID.
            return true;

        }

        /// <summary>
        /// 删除学员选班(事务)
        /// </summary>
        /// <param name="StuClassID">选班编号</param>
        /// <returns>true成功，false失败</returns>
        public static bool DeleteStuClassTran(int StuClassID)
        {
            // -1 tells the two-argument overload to take the student from the enrolment row
            // instead of checking it against one.
            return DeleteStuClassTran(-1,StuClassID);
        }

        /// <summary>
        /// 删除学员选班(事务)
        /// </summary>
        /// <param name="StudentID">学号（为-1时，取选班记录中的学号）</param>
        /// <param name="StuClassID">选班编号</param>
        /// <returns>true成功，false失败</returns>
        public static bool DeleteStuClassTran(int StudentID,int StuClassID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                //创建事务
                OleDbTransaction MyTrans = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = MyTrans;
                db.TimeLock.CallTimeLock(Comm, StuClassID, KeyName.StuClassID);

                // One join returns the class, its type, the enrolment's student and its package.
                // An empty list means there is no enrolment with this id, or there is one whose
                // class row no longer joins, and this is handed to ErrorManger.Throw.
                List<object> objs = pi.db.getValues(Comm, "Select StuClass.ClassID,Class.ClassType,StuClass.StudentID,StuCourseID from StuClass,Class where StuClass.ClassID = Class.ClassID and StuClass.StuClassID = " + StuClassID);
                if (objs.Count == 0)
                    ErrorManger.Throw(string.Format("编号为{0}的选班信息不存在。", StuClassID));    
                
      

                int ClassID = (int)objs[0];
                int ClassType = (int)objs[1];
                int StuStudentID = (int)objs[2];
                int StuCourseID = (int)objs[3];
                // StudentID -1 accepts the stored student. Any other value must equal the stored
                // one, so a caller that passes a student confirms that the enrolment belongs to
                // that student.
                if (StudentID == -1)
                {
                    StudentID = StuStudentID;
                   
                }
                if (StudentID != StuStudentID)
                {
                    throw new Exception("输入的学号与选班编号不符！");
                }
                
                


                try
                {
                    db.Constraint.DelStuClass(Comm, StuClassID);
                    //删除选班
                    DeleteStuClass(Comm, StuClassID);
                    // A group class (ClassType 0) is kept and only has its head-count recounted.
                    // Any other type is handled as a one-to-one class, whose lesson times and
                    // class row are deleted along with its only enrolment.
                    if (ClassType == 0)
                    {
                        ProgressManager.Recount_ClassStuCount(Comm, ClassID);
                    }
                    else
                    {
                        pi.db.exc(Comm, "Delete From LessonTime where ClassID= @ClassID", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
                        db.Class.DeleteClass(Comm, ClassID);
                    }

                    // Called after the delete with the id of the removed enrolment.
                    ProgressManager.Recount_StuCourseStuClassID(Comm, StuClassID);


                    // After the check above, StudentID equals the enrolment's student, so these
                    // recounts target the right student even when -1 was passed.
                    ProgressManager.Recount_StuClassCount(Comm, StudentID);
                    ProgressManager.Recount_LastClassName(Comm, StudentID);
                        // Uses the StuCourseID read before the delete, because the row that held
                        // it is already gone at this point.
                        StuCourseManager.UseState(Comm, StuCourseID);

                    MyTrans.Commit();
                    return true;
                }
                catch (OleDbException Ex)
                {
                    MyTrans.Rollback();
                    throw Ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
 
            }
          

        }

        /// <summary>
        /// 删除学员选班
        /// </summary>
        ///<param name="Comm">数据库连接</param>
        /// <param name="StuClassID">选班编号</param>
        public static void DeleteStuClass(OleDbCommand Comm,int StuClassID)
        {
            //创建一个Transact-SQL语句
            Comm.CommandText = "Delete From StuClass where StuClassID = @StuClassID";
            // Clears the parameters left on the shared command and deletes by id only; the
            // recounts are left to the caller, as DeleteStuClassTran runs them.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.ExecuteNonQuery();

        }

        /// <summary>
        /// 报班
        /// </summary>
        /// <param name="StudentID"></param>
        /// <param name="ClassID"></param>
        /// <param name="DateAndTime"></param>
        /// <param name="Amount"></param>
        /// <param name="UnitPrice"></param>
        /// <param name="expiryDate"></param>
        /// <param name="Arrearage">是否提交欠费</param>
        /// <param name="Remark"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static string AddClass(int StudentID, int ClassID, string DateAndTime, decimal Amount, decimal UnitPrice,decimal AllPrice, object expiryDate, bool Arrearage, string Remark, int UserID)
        {
            // Filled in when the bill is built; this flow always uses payment method 1.
            int PayMethodID = 0;
            string PayMethodName = "";


            // Each failed check below sets hasError and overwrites result, so the last failure's
            // message is the one returned. Example: a student already in a one-to-one class first
            // gets "班级已经存在。" and then "一对一班级已绑定其他学员。", and the second message is returned.
            bool hasError = false;

            string result = "OK";

            //目前仅验证下列
            bool isExistP = db.IsExist("StuClass", "ClassID", ClassID.ToString(), "StudentID=" + StudentID);
            // The check only records the failure and processing continues; nothing is billed or
            // written while hasError is true.
            if (isExistP)
            {
                result = "班级已经存在。";
                hasError = true;

            }
            string TrueName = db.GetValue("Users", "TrueName","UserID",UserID).ToString();
             
            int CourseID=0;
            string CourseName = "";
            int SchoolID = 0;
            string SchoolName = "";
            string ClassName = "";
            string UnitName = "";
            long BillID = 0;

            int ClassType =0;
            //检查班号是否存在
            DataTable dt_class = db.Class.GetClass(ClassID);
            // A missing class is the only check that returns at once, because the rest of the
            // method reads the class row.
            if (dt_class == null || dt_class.Rows.Count == 0)
                return "给定的班号找不到对应的班级。";

            // ClassType, Lessons and UnitID are cast straight from the first class row, so these
            // columns must not be null.
            ClassType = (int)dt_class.Rows[0]["ClassType"];

            //一对一必须是一课时,只能有一个人

            decimal Lessons = (decimal)dt_class.Rows[0]["Lessons"];
            int UnitID  = (int)dt_class.Rows[0]["UnitID"];

            // One-to-one rules: the class must have no enrolment yet, the amount is forced to the
            // class's lesson count whatever the caller sent, and the course unit must be 1.
            // Because Amount is set here, the -1 default below never applies to a one-to-one
            // class.
            if (ClassType == 1)
            {
                bool IsExist = db.IsExist( "StuClass", "ClassID", ClassID.ToString());
                if (IsExist)
	            {
                    result = "一对一班级已绑定其他学员。";
                    hasError=true;
                }
                if (Amount != Lessons)
                { 
                    Amount = Lessons;
                }
                if (UnitID != 1)
                {
                    result = "一对一班级课程单位却不为课时。";
                    hasError = true;
                }
            }


            DateTime ClassStartDate = (DateTime)dt_class.Rows[0]["StartDate"];
            CourseID = (int)dt_class.Rows[0]["CourseID"];
            CourseName = dt_class.Rows[0]["CourseName"].ToString();
            SchoolID = (int)dt_class.Rows[0]["SchoolID"];
            SchoolName = dt_class.Rows[0]["SchoolName"].ToString();
            ClassID = (int)dt_class.Rows[0]["ClassID"];
            ClassName = dt_class.Rows[0]["ClassName"].ToString();
            UnitName = (string)dt_class.Rows[0]["UnitName"];
            //如果传入的课时数为-1，则获取默认的课时数


            if (Amount == -1)
            {

                // Amount -1 asks for the default quantity: the class's lesson count when the unit
                // is 1, otherwise 1. Example: UnitID 1 with Lessons 24 gives 24, and UnitID 2
                // gives 1.
                if (UnitID == 1)
                {
                    Amount = Lessons;//数据库中存储的该班级的课时
                }
                else
                {
                    Amount = 1;
                }
            }


            // Fav collects discounts as negative amounts, so that Money = Total + Fav subtracts
            // them later.
            decimal Fav = 0;
            // When both prices are -1, BillManager.GetMorePrice picks the price for this amount. A
            // fixed total (AllPrice > -1) on a unit-1 course is split by BillManager.GetUnitPrice
            // into a unit price and a discount. Any other combination keeps UnitPrice as passed.
            // Example: UnitPrice 100 with AllPrice -1 takes neither branch and stays 100.
            if (UnitPrice == -1 && AllPrice == -1)
            {
                //如果@UnitPrice是-1的时候就使用最新的课程单价
                //如果数量达到课程设定的特价的时候需要使用该特价作为单价

                UnitPrice = BillManager.GetMorePrice(CourseID,SchoolID , Amount);
               
            }
            else
            {
                if (UnitID == 1 && AllPrice > -1)
                {
                    BillManager.autoUnitPrice auto = BillManager.GetUnitPrice(AllPrice, Amount);
                    UnitPrice = auto.NewUnitPrice;
                    // auto.Fav is negated so that it adds to Fav as a reduction.
                    Fav = -auto.Fav;
                    //如果是课时小班课，总价是固定的
                }
            }



            //优惠折扣。使用优惠券
            int CouponID = 0;
            // The coupon lookup is given the undiscounted amount Amount × UnitPrice; only the
            // first returned row is used, and its AmountOfMoney is subtracted through Fav.
            DataTable dt = db.wx_Coupon.GetCoupon(Amount * UnitPrice, StudentID);
            if (dt.Rows.Count > 0)
            {
                Fav += -(decimal)dt.Rows[0]["AmountOfMoney"];
                CouponID = (int)dt.Rows[0]["CouponID"];
            }
            // Example: Amount 10, UnitPrice 100 and a 50 coupon give Total 1000, Fav -50 and Money
            // 950; Fav becomes the bill item's Discount and Money its TotalPrice.
            decimal Total = UnitPrice * Amount;
            decimal Money = Total + Fav;

           
            
            if (!hasError)
            {//报班
                try
                {
                    // The bill carries this one course item, in the row shape returned by
                    // DataFrameworks.BillItemFramework, with the unit, price, discount and amount
                    // worked out above.
                    DataTable Tempdt = DataFrameworks.BillItemFramework();
                    DataRow dr = Tempdt.NewRow();
                    dr["BillItemID"] = 0 ;
                    dr["ProductID"] =  CourseID;
                    dr["ProductName"] = CourseName ;
                    dr["BillID"] = 0 ;
                    dr["UnitID"] =  UnitID ;
                    dr["UnitName"] = UnitName ;
                    dr["UnitPrice"] = UnitPrice ;
                    dr["Discount"] = Fav ;
                    dr["TotalPrice"] = Money ;
                    dr["Amount"] = Amount;
                    dr["ServiceID"] = 0;
                    dr["ServiceName"] = "" ;
                    dr["ContinueReg"] =  1 ;
                    dr["ServiceEnd"] = Data.GetDBDateTime(expiryDate);
                    dr["ProductType"] =  1 ;
                    dr["KeyID"] = 0;


                    Tempdt.Rows.Add(dr);

                    // Payment method 1 is fixed; its name comes from the cached pay-method table,
                    // or "现金" when the cache has no row for it.
                    PayMethodID = 1;
                    DataRow PayMethodDR = swq.Cache.GetPayMethod().Rows.Find(PayMethodID);
                    if (PayMethodDR != null)
                    {
                        PayMethodName = (string)PayMethodDR["PayMethodName"];
                    }
                    else
                    {
                        PayMethodName = "现金";
                    }

                    BillID = BillManager.CreateBillID();

                    // PayMethodID is 1, not 3, so the ternary passes Money as the paid amount.
                    BillManager.InsertBillTran(true, BillID, StudentID, DateAndTime, Total, Fav, Money, 
                        PayMethodID == 3 ? 0 : Money, 0, Remark + "-自动处理", SchoolID, SchoolName, UserID, TrueName, PayMethodID, PayMethodName, Tempdt);

                    // With Arrearage set, the type-1 payment stored for this bill is looked up and
                    // removed through PaymentManager.DeletePaymentTran; the delete runs only when
                    // the lookup yields a positive int.
                    if (Arrearage)
                    {
                        object o = pi.db.getValue("Select PaymentID from Payment where BillID = @BillID and PaymentTypeID = 1", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                        if (o is int && (int)o >0)
                            PaymentManager.DeletePaymentTran(-1,(int)o);
                    }
                }
                catch (Exception Ex)
                {
                    // A failure anywhere in billing goes to seltevio.Web.SetLog and its message
                    // becomes the result; the coupon and enrolment steps are then skipped.
                    seltevio.Web.SetLog(Ex);
                    result = Ex.Message;
                    hasError = true;
                }
            }
            if (!hasError)
            {
                //使用优惠券支付后修改优惠券状态
                try
                {
                    // The coupon is marked against the new bill only after billing succeeded; if
                    // this step fails, no code here removes the bill.
                    if(CouponID >0)
                     db.wx_Coupon.UpdateCouponTran(BillID, 1, CouponID);                 
                }                
                catch (Exception Ex)
                {
                    seltevio.Web.SetLog(Ex);
                    result = Ex.Message;
                    hasError = true;
                    
                }
            }

            if (!hasError)
            {
                decimal DealCouponAmountOfMoney = Fav;
                // The id of the new bill's item is read back so that the lesson package can be
                // created for it.
                int BillItemID = (int)db.BillItem.GetBillItem(BillID)["BillItemID"];

                // DBNull.ToString() returns an empty string, so Lock.ToString() passes an empty
                // lock date to the package.
                object Lock = System.Convert.DBNull;//枷锁日期为空
                object EndDate = Data.GetDBDateTime(expiryDate);
                int UnitID2 = UnitID;
                int ClassTimeRestriction = 0;
                int ContinueReg = 0;
                // Auto comes from StuCourseManager.GetBillItemUnitPrice, given the unit, price,
                // amount, discount and course; its UnitPrice, not the UnitPrice above, is what the
                // enrolment stores.
                StuCourseManager.BillItemUnit Auto = StuCourseManager.GetBillItemUnitPrice(UnitID2, UnitPrice, Amount,
                    DealCouponAmountOfMoney, CourseID);
                int StuType = 1;
                //生成课时包
                int StuCourseID = StuCourseManager.InsertStuCourseTran(BillItemID, CourseName
                 + "课包", 1, Lock.ToString(), EndDate.ToString(),
                 ClassTimeRestriction, 1, "", ContinueReg, ClassName, SchoolID, SchoolName, UserID, TrueName);

                //生成选班
                int ScStateID = 1;//班级状态，1在班


                try
                {
                    // InsertStuClassTran commits on its own connection and gets the new
                    // StuCourseID, so within its transaction it binds the package to the enrolment
                    // and marks the package in use.
                    int StuClassID = InsertStuClassTran(StuCourseID, 1, StudentID, "",StuType, Auto.UnitPrice, ClassID, ClassName, cDateTime.Now.ToString(), EndDate, UnitID2, Amount, ScStateID, "", SchoolID, SchoolName, UserID, TrueName);

                    // Runs only after the enrolment has been created.
                    StuBuyManager.ClearLockClass(ClassID, StudentID);
                }
                catch (Exception Ex)
                {
                    seltevio.Web.SetLog(Ex);
                    // If the enrolment cannot be created, the bill is removed again through
                    // BillManager.DeleteBillTran; hasError is not set here, but result already
                    // carries the failure message.
                    BillManager.DeleteBillTran(BillID);
                    result = Ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// 以已开出账单中的一条课程明细给学员选班：生成课时包与选班（已在此班则续报）。Amount 为 -1 时取明细的数量，
        /// expiryDate 为 DBNull 时取明细的服务截止日期。成功返回 "OK"，否则返回原因
        /// </summary>
        public static string AddNewClass(long BillID, int BillItemID, int StudentID, int ClassID, decimal Amount, object expiryDate)
        {
            DataTable dt_class = db.Class.GetClass(ClassID);
            if (dt_class == null || dt_class.Rows.Count == 0)
                return "给定的班号找不到对应的班级。";
            DataTable dt_item = db.Bill.GetBillItem(BillItemID);
            // Convert.ToInt64 compares the item's BillID whatever numeric type the column has; an
            // item from another bill is rejected before anything is written.
            if (dt_item == null || dt_item.Rows.Count == 0 || Convert.ToInt64(dt_item.Rows[0]["BillID"]) != BillID)
                return "给定的消费明细不属于此账单。";
            DataRow c = dt_class.Rows[0];
            DataRow item = dt_item.Rows[0];
            //学员已在此班：未用过的明细按续报处理（同桌面版开单选班 StuBuyManager.AddClass）
            if (db.IsExist("StuClass", "ClassID", ClassID.ToString(), "StudentID=" + StudentID))
                return swq.Data.GetInt32(item["ServiceState"], 0) == 0 ? StuBuyManager.AddClass(BillItemID, ClassID, (int)c["SchoolID"], (int)item["UserID"]) : "班级已经存在。";
            // A one-to-one class accepts a single enrolment, so any existing row for the class
            // refuses this one.
            if ((int)c["ClassType"] == 1 && db.IsExist("StuClass", "ClassID", ClassID.ToString()))
                return "一对一班级已绑定其他学员。";

            // UnitID, UserID and TrueName all come from the bill item, so the package and the
            // enrolment are recorded under the item's operator.
            int UnitID = (int)item["UnitID"];
            // Amount -1 takes the item's quantity. Any other value sets only the enrolment's
            // Lessons; the price calculation below always uses the item's own Amount.
            if (Amount == -1)
                Amount = Convert.ToDecimal(item["Amount"]);
            // A null or DBNull expiryDate takes the item's ServiceEnd; any other value passes
            // through Data.GetDBDateTime.
            object EndDate = expiryDate == null || expiryDate == DBNull.Value ? item["ServiceEnd"] : Data.GetDBDateTime(expiryDate);
            int SchoolID = (int)c["SchoolID"];
            string SchoolName = c["SchoolName"].ToString();
            string ClassName = c["ClassName"].ToString();
            int UserID = (int)item["UserID"];
            string TrueName = item["TrueName"].ToString();
            // InsertStuClassTran commits on its own connection, so if a later step fails the
            // method returns the message and the enrolment already made stays in place.
            try
            {
                // The enrolment price is derived from the item's own UnitPrice, Amount and
                // Discount, together with its unit and the class's course.
                StuCourseManager.BillItemUnit Auto = StuCourseManager.GetBillItemUnitPrice(UnitID, Convert.ToDecimal(item["UnitPrice"]), Convert.ToDecimal(item["Amount"]),
                    Convert.ToDecimal(item["Discount"]), (int)c["CourseID"]);
                //生成课时包
                int StuCourseID = StuCourseManager.InsertStuCourseTran(BillItemID, c["CourseName"] + "课包", 1, "", EndDate.ToString(),
                    0, 1, "", 0, ClassName, SchoolID, SchoolName, UserID, TrueName);
                //生成选班，状态 1 在班
                InsertStuClassTran(StuCourseID, 1, StudentID, "", 1, Auto.UnitPrice, ClassID, ClassName, cDateTime.Now.ToString(), EndDate, UnitID, Amount, 1, "",
                    SchoolID, SchoolName, UserID, TrueName);
                //明细记为新增报班（同桌面版开单选班 StuBuyManager.AddClass），续费统计按它计数
                db.Bill.UpdateContinueReg(1, BillItemID);
                // Runs last, after the enrolment and the item's ContinueReg have been written.
                StuBuyManager.ClearLockClass(ClassID, StudentID);
            }
            catch (Exception Ex)
            {
                // The failure is passed to seltevio.Web.SetLog and its message returned; steps
                // that already committed stay committed.
                seltevio.Web.SetLog(Ex);
                return Ex.Message;
            }
            return "OK";
        }

        /// <summary>
        /// 以一笔消费明细续报已有的选班（转班转回原班时也用它）：选班回到正常态（1）并重计班级人数，课时加上 Lessons，有效期改为 ExpiryDate（DBNull 时不改），续报标记记为 ContinueReg，
        /// 最近消费明细记为 BillItemID 且该明细记为服务于此选班；SyncTime 记为选班的 SyncClassTime，为 1 时一对一班级的结课日期同步为此有效期。
        /// 明细已生成课时包（前台买课不选班）时同开单续报（StuBuyManager.AddClass）：课时包归此选班，选班按课时包重算，明细仍记课时包，最近消费明细不改
        /// </summary>
        public static bool ReStuClassTran(int ContinueReg, decimal Lessons, object ExpiryDate, int SyncTime, int StuClassID, int BillItemID)
        {
            // The body runs with the command supplied by db.RunTran and returns true when it
            // reaches its end.
            return db.RunTran(Comm =>
            {
                // The enrolment's class, student and class name are read first; they feed the
                // recounts and ServeStuClass after the update.
                DataTable dt = pi.db.getDT(Comm, "Select ClassID, StudentID, ClassName from StuClass where StuClassID = @StuClassID", false, true,
                    pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
                if (dt.Rows.Count == 0)
                    ErrorManger.Throw(string.Format("选班号为{0}的选班不存在。", StuClassID));
                // expiry is false for null or DBNull; in that case the ExpiryDate column is left
                // out of the update and the class sync is skipped.
                bool expiry = ExpiryDate != null && !Convert.IsDBNull(ExpiryDate);
                // A non-zero StuCourseID means the bill item already has a package; LastBillItemID
                // is then left unchanged.
                int StuCourseID = db.StuClass.BillItemStuCourseID(Comm, BillItemID);
                // Parameters are collected in the same order as their placeholders in the
                // statement below, because OleDb binds by position. Example: StuCourseID 0 with a
                // date gives Lessons, ContinueReg, LastBillItemID, SyncClassTime, ExpiryDate,
                // StuClassID; StuCourseID 5 with DBNull gives Lessons, ContinueReg, SyncClassTime,
                // StuClassID.
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(pi.db.Param("@Lessons", OleDbType.Currency, Lessons));
                ps.Add(pi.db.Param("@ContinueReg", OleDbType.Integer, ContinueReg));
                if (StuCourseID == 0) ps.Add(pi.db.Param("@LastBillItemID", OleDbType.Integer, BillItemID));
                ps.Add(pi.db.Param("@SyncClassTime", OleDbType.Integer, SyncTime));
                if (expiry) ps.Add(pi.db.Param("@ExpiryDate", OleDbType.DBTimeStamp, ExpiryDate));
                ps.Add(pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
                // Lessons is added to the stored count rather than replacing it, so 10 stored plus
                // 6 gives 16; ScStateID is always set back to 1.
                pi.db.exc(Comm, "Update StuClass set Lessons = Lessons + @Lessons, ContinueReg = @ContinueReg" + (StuCourseID > 0 ? "" : ", LastBillItemID = @LastBillItemID") + ", SyncClassTime = @SyncClassTime, ScStateID = 1"
                    + (expiry ? ", ExpiryDate = @ExpiryDate" : "") + " where StuClassID = @StuClassID", true, ps.ToArray());
                // The recounts run after the state reset, so the enrolment is counted again.
                ProgressManager.Recount_ClassStuCount(Comm, (int)dt.Rows[0]["ClassID"]);
                ProgressManager.Recount_StuClassCount(Comm, (int)dt.Rows[0]["StudentID"]);
                db.StuClass.ServeStuClass(Comm, BillItemID, StuCourseID, StuClassID, dt.Rows[0]["ClassName"].ToString());
                // The class sync receives the new expiry and SyncTime, and runs only when an
                // expiry was given.
                if (expiry)
                    db.StuClass.SyncClass(Comm, (int)dt.Rows[0]["ClassID"], 0, ExpiryDate, 0, SyncTime);
                return true;
            });
        }

        /// <summary>
        /// 插入学员选班（属于一对一班级，事务,同时插入班级表的记录和选班表的记录）
        /// </summary>
        /// <param name="StuCourseID">课程包编号</param>
        /// <param name="StudentID">学号</param>
        /// <param name="ClassID">班级编号</param>
        /// <param name="ClassName">班级名称</param>
        /// <param name="CourseID">课程编号</param>
        /// <param name="CourseName">课程名称</param>
        /// <param name="ClassType">班级类型</param>
        /// <param name="TeacherID">主讲编号</param>
        /// <param name="TeacherName">主讲姓名</param>
        /// <param name="HeadTeacherID">班主任编号</param>
        /// <param name="HeadTeacherName">班主任姓名</param>
        /// <param name="TimeRule">设置</param>
        /// <param name="ClassroomID">教室编号</param>
        /// <param name="ClassroomName">教室名称</param>
        /// <param name="StartDate">开课日期</param>
        /// <param name="EndDate">结课日期</param>
        /// <param name="PlanCount">计划跟踪次数</param>
        /// <param name="Lessons">课时</param>
        /// <param name="ExpiryDate">过期日期</param>
        /// <param name="LessonMinute">课消率（钟）</param>
        /// <param name="LessonFee">课酬</param>
        /// <param name="TALessonFee">助教课酬</param>
        /// <param name="Custom1">自定义内容1</param>
        /// <param name="Custom2">自定义内容2</param>
        /// <param name="Custom3">自定义内容3</param>
        /// <param name="Custom4">自定义内容4</param>
        /// <param name="Custom5">自定义内容5</param>
        /// <param name="SetParameters">系统设置参数</param>
        /// <param name="AutoAbsent">自动缺课</param>
        /// <param name="AutoLT">自动迟到</param>
        /// <param name="Remark">备注</param>
        /// <param name="SchoolID">校区编号</param>
        /// <param name="SchoolName">校区名称</param>
        /// <param name="UserID">操作员编号</param>
        /// <param name="TrueName">操作员姓名</param>
        /// <param name="DateAndTime">创建时间</param>
        /// <param name="SourceClassID">源班级编号</param>
        /// <param name="ContinueReg">续报次数</param>
        /// <param name="PostSchoolID">所在校区编号</param>
        /// <param name="PostSchoolName">所在校区名称</param>
        /// <returns>选班编号</returns>
        public static int InsertOneClassTran(int StuCourseID, int StudentID, int ClassID, string ClassName, int CourseID, string CourseName, int ClassType,
                                                     int TeacherID, string TeacherName, int HeadTeacherID, string HeadTeacherName, string TimeRule, int ClassroomID,
                                                     string ClassroomName, string StartDate, object EndDate, int PlanCount, decimal Lessons,
                                                    object ExpiryDate, int LessonMinute, decimal LessonFee, decimal TALessonFee, 
                                                     string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, 
                                                     string SetParameters, int AutoAbsent, int AutoLT, string Remark, int SchoolID, string SchoolName,
                                                     string DateAndTime, 
                                                    object SourceClassID, 
                                                     int ContinueReg,
                                                     int PostSchoolID, string PostSchoolName, 
                                                     int UserID, string TrueName)
        {
            // Creates a class and its single enrolment in one transaction on a connection of its
            // own.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {

                Conn.Open();
                //创建一个数据命令
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                //创建事务
                OleDbTransaction MyTrans = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = MyTrans;
                try
                {
                    // CourseID and both schools are checked because the class row is created here
                    // rather than read; HeadTeacherID is checked only when it is positive.
                    ErrorManger.ExistStudent(Comm, StudentID);
                    ErrorManger.ExistCourse(Comm, CourseID);
                    ErrorManger.ExistUser(Comm, UserID);
                    if (HeadTeacherID > 0)
                        ErrorManger.ExistUser(Comm, HeadTeacherID);
                    ErrorManger.ExistSchool(Comm, SchoolID);
                    ErrorManger.ExistSchool(Comm, PostSchoolID);

                    // Any existing enrolment of this student in ClassID stops the call before the
                    // class is created.
                    List<object> objs = pi.db.getValues(Comm, string.Format(@"Select StuClass.StudentName from StuClass where StuClass.StudentID = {0} and StuClass.ClassID ={1}",
                        StudentID,
                        ClassID));
                    if (objs.Count > 0)
                        ErrorManger.Throw(string.Format("班号为{0}的班级已存在。", ClassID));

                    objs = pi.db.getValues(Comm, string.Format(@"Select Student.StudentName from Student where Student.StudentID = {0}",
                        StudentID));
                    // No student name is passed in, so it is read from Student.
                    string StudentName = objs[0].ToString();

                    // The enrolment's unit price is taken from the lesson package; with no package
                    // (0, 从钱包扣款) it is the course's price per lesson.
                    decimal UnitPrice;
                    if (StuCourseID == 0)
                    {
                        UnitPrice = StuCourseManager.GetCourseUnitPrice1(Comm, CourseID);
                    }
                    else
                    {
                        DataTable dt = StuCourseManager.GetStuCourse(StuCourseID);
                        // An unknown package id goes to ErrorManger.Throw; otherwise the package's
                        // UnitPrice column is cast straight to decimal.
                        if (dt.Rows.Count == 0)
                            ErrorManger.Throw(string.Format("编号为{0}的课时包不存在。", StuCourseID));
                        UnitPrice = (decimal)dt.Rows[0]["UnitPrice"];
                    }
                    //创建班级
                    db.Class.InsertClass(Comm, ClassID,
                        ClassName, CourseID, CourseName, ClassType,
                          TeacherID, TeacherName, HeadTeacherID, HeadTeacherName, TimeRule, ClassroomID,
                          ClassroomName, StartDate, EndDate, PlanCount, Lessons,

                          LessonMinute, LessonFee, TALessonFee, 0, Custom1, Custom2, Custom3,
                          Custom4, Custom5, SetParameters, AutoAbsent, AutoLT,
                          Remark, SchoolID, SchoolName, UserID, TrueName);

                    // The class row has to exist before InsertStuClass runs, because that call
                    // reads the type, lessons, name and school from Class. It also applies the
                    // one-to-one limit when ClassType is 1 and stores the class's school on the
                    // enrolment.
                    int QType = 1;

                    //创建选班
                    int StuClassID = InsertStuClass(Comm, StuCourseID, 1, StudentID, StudentName, 1, UnitPrice, ClassID, ClassName, DateAndTime, ExpiryDate, QType, Lessons, 1, ContinueReg, Remark, PostSchoolID, PostSchoolName, UserID, TrueName);

                    // InsertStuClass has already run these recounts once, so they run a second
                    // time here; Recount_Potential_StatusID, given the enrolment time, is the
                    // extra step this path adds.
                    ProgressManager.Recount_ClassStuCount(Comm, ClassID);
                    ProgressManager.Recount_StuClassCount(Comm, StudentID);
                    ProgressManager.Recount_LastClassName(Comm, StudentID);
                    ProgressManager.Recount_Potential_StatusID(Comm, StudentID, DateAndTime);
                    // Called even when StuCourseID is 0.
                    StuCourseManager.UseState(Comm, StuCourseID);

                    MyTrans.Commit();
                    return StuClassID;
                }
                catch (OleDbException Ex)
                {
                    MyTrans.Rollback();
                    throw Ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }

            }

        }

        /// <summary>
        /// 获取一个学员选班相关的课时包，包括课程负债余额和未核消的课时包
        /// </summary>
        /// <param name="StuClassID">选班编号</param>
        /// <returns>课程负债余额列表</returns>
        public static DataTable GetStuClassPackage(int StuClassID)
        {
            // The connection is not opened here and the adapter is only assigned; the query itself
            // goes through pi.db.getDT with this command.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                //创建一个数据命令
                OleDbCommand Comm = new OleDbCommand();
                //创建一个数据适配器
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                adapter.SelectCommand = Comm;
                Comm.Connection = Conn;

                // Attendance rows of this enrolment with AtStateID 1, 2 or 3 are summed per
                // package, giving one row per StuCourseID with its total Lessons; a package with
                // no such attendance gets no row.
                DataTable dt = pi.db.getDT(Comm, string.Format(@"Select StuCourseID,sum(Lessons) as Lessons from Attend where StuClassID = {0} and Attend.AtStateID in (1,2,3) group by StuCourseID",StuClassID),false,true);

                return dt;
                
            }


        }



    }
}
