/*
 * Manages students' lesson packages (StuCourse rows) in an OleDb database. It creates packages
 * from purchased bill items, edits and deletes them, refunds lessons, and decides which package or
 * wallet charge pays for an attendance. Each public *Tran method opens its own connection and
 * transaction, puts both on one OleDbCommand, and passes that command to the internal helpers. The
 * writes made through that command therefore commit together, and they are rolled back when an
 * OleDbException is caught. After a package changes, Recount_StuClassCourse and
 * Refresh_StuClassCourse rebuild the class enrolments that draw on it through
 * CreateVirtualStuClass, and UseState rewrites the package's usage counters.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections.Generic;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Kernel
{
	/// <summary>
    /// A StuCourse DataBase Tool Class.
	/// </summary>
    public class StuCourseManager
    {
        /// <summary>
        /// Both values are read once, when the class is first used, and every method shares them.
        /// tranTimeOut becomes the command timeout of each transaction opened below.
        /// </summary>
        static string connectionString = db.ConnectionString;
        static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// Result of GetBillItemUnitPrice: the bill item's total fee, the number of lessons it
        /// buys, and the per-lesson price truncated to two decimals.
        /// </summary>
        public class BillItemUnit
        {
            public decimal TotalFee = 0;
            public decimal Lessons = 0;
            public decimal UnitPrice = 0;
            public BillItemUnit()
            { }
        }

        /// <summary>
        /// Target state of one class enrolment. CreateVirtualStuClass builds it and
        /// Refresh_StuClassCourse writes it back. Custom is the switch: when it is false the other
        /// fields keep their defaults and nothing is written.
        /// </summary>
        public class VirtualStuClassParameter
        {
            public decimal Lessons = 0;//当前班级课时
            public decimal UnitPrice = 0;
            public int StuCourseID = 0;//变更前StuCourseID
            public int NewStuCourseID = 0;//变更后StuCourseID
            /// <summary>
            /// True only when the enrolment should be rewritten. It is false for enrolments of 旁听
            /// type, and for enrolments that have no package where none was found.
            /// </summary>
            public bool Custom = false;
            /// <summary>
            /// Set when more than one usable package exists for the enrolment, or when a package
            /// was found for an enrolment that had none.
            /// </summary>
            public bool SpareTip = false;
            /// <summary>
            /// DBNull until a package end date is found, so it can go straight into a DBTimeStamp
            /// parameter.
            /// </summary>
            public Object EndDate = DBNull.Value;

            public int ClassID = 0;
            /// <summary>
            /// A value of 0 makes Refresh_StuClassCourse unbind the package and reset the
            /// enrolment's Lessons to CourseProgress.
            /// </summary>
            public int ScStateID = 0;
            public VirtualStuClassParameter() { }
        }

        /// <summary>
        /// Outcome of AttendLessonInfo: which package pays for one attendance and at what price, or
        /// which wallet payment was written instead.
        /// </summary>
        public class AttendLessonAndPay
        {
            public decimal UnitPrice = 0;
            public int StuCourseID = 0;
            public int PaymentID = 0;
            /// <summary>
            /// True when a lesson package covers the attendance, and false when the wallet was
            /// charged.
            /// </summary>
            public bool ExistTip = false;
            public bool Payed = false;
            /// <summary>
            /// AttendLessonInfo starts this at -10 and sets it to 0 on every successful path.
            /// </summary>
            public int ErrorCode = 0;//-1、课时不足;-2、课时包不存在;-3、余额不足;-10、考勤失败
            public string ErrorMsg = "";
            public Object EndDate = DBNull.Value;
            public AttendLessonAndPay() { }
        }

        #region "Select,GetStuCourse"

        /// <summary>
        /// Reads one package together with a computed Remainder column. The connection is not
        /// opened here because DataAdapter.Fill opens and closes a closed connection itself. Any
        /// exception returns null and an unknown id returns an empty table, so callers must check
        /// for both.
        /// </summary>
        public static DataTable GetStuCourse(Int32 StuCourseID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                try
                {
                    // BackLessons holds the negated sum of refunded lessons, so adding it
                    // subtracts refunds. With Lessons 20, ConsumeLessons 5 and 3 lessons refunded
                    // (stored as -3), Remainder is 20 - 5 - 3 = 12.
                    string sql = @"Select StuCourse.*,(StuCourse.Lessons-StuCourse.ConsumeLessons+StuCourse.BackLessons) as Remainder from StuCourse " +
                                 " where " +
                                 " StuCourse.StuCourseID = @StuCourseID";
                    OleDbCommand comm = new OleDbCommand(sql, conn);

                    comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;

                    OleDbDataAdapter da = new OleDbDataAdapter();
                    da.SelectCommand = comm;

                    DataSet dsDataSet = new DataSet();
                    da.Fill(dsDataSet);
                    DataTable dtReturn = dsDataSet.Tables[0];
                    return dtReturn;
                }
                catch
                {
                    return null;
                }
            }
        }
        #endregion

        #region "存储事务处理,InsertStuCourseTran, InsertStuCourse"
        /// <summary>
        /// Creates a package from a purchased bill item in one transaction. It reads the item and
        /// its bill, fills a missing school, operator and dates from them, and derives lessons and
        /// unit price. It then inserts the StuCourse row, marks the bill item as served and, when a
        /// class is given, refreshes that enrolment. Returns the new StuCourseID.
        /// </summary>
        public static Int32 InsertStuCourseTran(Int32 BillItemID, String Title, Int32 CourseType, String StartDate, String EndDate, Int32 UseScope, Int32 LockState, String Remark, Int32 StuClassID, String ClassName, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                // A failed open is rethrown before any transaction exists, so there is nothing to
                // roll back at that point.
                try
                { conn.Open(); }
                catch { throw; }
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction ot = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;

                // Every helper below receives this same command, so all their statements run
                // inside this transaction.
                comm.Transaction = ot;
                try
                {
                    // The l[...] indexes below rely on the column positions in this select. Adding
                    // or reordering a column shifts every index.
                    List<Object> l = db.getItems(@"Select 
                                                                                BillItem.BillItemID,
                                                                                BillItem.BillID,
                                                                                BillItem.UnitID,
                                                                                BillItem.UnitName,
                                                                                BillItem.QType,
                                                                                BillItem.Amount, 
                                                                                BillItem.UnitPrice,
                                                                                BillItem.Discount,
                                                                                BillItem.ServiceStart,
                                                                                BillItem.ServiceEnd,
                                                                                BillItem.ProductID,
                                                                                BillItem.ProductName,
                                                                                Bill.PostSchoolID,
                                                                                Bill.PostSchoolName,
                                                                                Bill.StudentID,
                                                                                Bill.StudentName
                                                                                from BillItem,Bill where BillItem.BillID = Bill.BillID and BillItem.BillItemID = " + BillItemID);
                    Int32 UnitID = (Int32)l[2];
                    String UnitName = (String)l[3];
                    Int32 QType = (Int32)l[4];
                    Decimal Amount = (Decimal)l[5];

                    Decimal _UnitPrice = (Decimal)l[6];
                    Decimal _DisCount = (Decimal)l[7];
                    // Discount is added, not subtracted: price 100, amount 12 and discount -50
                    // give 1150. This raw total is stored as TotalFee, while Lessons and UnitPrice
                    // come from GetBillItemUnitPrice.
                    Decimal TotalFee = _UnitPrice * Amount + _DisCount;
                    Object _StartDate = l[8];
                    Object _EndDate = l[9];
                    Int32 ProductID = (Int32)l[10];
                    String ProductName = (String)l[11];

                    // A positive PostSchoolID from the caller wins. Otherwise the bill supplies
                    // both school id and name, and a name that is still empty is then looked up by
                    // id.
                    if (PostSchoolID <= 0)
                    {
                        PostSchoolID = (Int32)l[12];
                        PostSchoolName = (String)l[13];
                    }
                    Int32 StudentID = (Int32)l[14];

                    if (String.IsNullOrEmpty(PostSchoolName))
                    {
                        PostSchoolName = (String)pi.db.getValue("Select SchoolName from School where SchoolID = " + PostSchoolID);
                    }

                    if (String.IsNullOrEmpty(TrueName))
                    {
                        TrueName = (String)pi.db.getValue("Select TrueName from Users where UserID = " + UserID);
                    }

                    // Empty dates fall back to the bill item's service period, turned into text
                    // because InsertStuCourse takes strings.
                    if (String.IsNullOrEmpty(StartDate))
                    {
                        StartDate = _StartDate.ToString();
                    }

                    if (String.IsNullOrEmpty(EndDate))
                    {
                        EndDate = _EndDate.ToString();
                    }
                    if (l.Count == 0)
                    {
                        ErrorManger.Throw("购买信息不存在。");
                    }
                    
                    // This overload opens a separate connection for the course lesson count, so
                    // that lookup is not part of this transaction.
                    BillItemUnit u = GetBillItemUnitPrice(UnitID, _UnitPrice, Amount, _DisCount, ProductID);

                    // A new package starts with ConsumeLessons 0 and ConsumeFee 0.
                    Int32 StuCourseID = InsertStuCourse(comm, BillItemID, StudentID, Title, CourseType, ProductID, ProductName, TotalFee, u.Lessons, u.UnitPrice, 0, 0, UnitID, UnitName, StartDate, EndDate, UseScope, LockState, Remark, StuClassID, ClassName, PostSchoolID, PostSchoolName, UserID, TrueName);
                    // Links the bill item to the new package with state 1. DeleteStuCourseTran
                    // reverses this with id 0 and state 0.
                    ProgressManager.BillItem_Edit_ServiceState(comm, StuCourseID, 1, BillItemID);
                    if (StuClassID > 0)
                    {
                        // Only the given enrolment is refreshed. Refresh_StuClassCourse then
                        // chooses its usable package and rewrites usage counters.
                        Refresh_StuClassCourse(comm, StuClassID);
                    }
                    ot.Commit();
                    return StuCourseID;
                }
                catch (OleDbException ex)
                {
                    ot.Rollback();
                    throw ex;
                }
                finally
                {
                    // The command is disposed and the connection closed whether the work committed
                    // or failed. The using block also disposes the connection.
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Variant in which the caller supplies lessons, unit price, and the lessons and fee
        /// already consumed. Only the course and the bill item's fee data are read, so the item
        /// must be a ProductType 1 purchase joined to an existing Course. Returns the new
        /// StuCourseID.
        /// </summary>
        public static Int32 InsertStuCourseTran1(Int32 BillItemID, Int32 StudentID, String Title, Int32 CourseType, Decimal Lessons, Decimal UnitPrice, Decimal ConsumeLessons, Decimal ConsumeFee, String StartDate, String EndDate, Int32 UseScope, Int32 LockState, String Remark, Int32 StuClassID, String ClassName, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                try
                { conn.Open(); }
                catch { throw; }
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction ot = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;

                comm.Transaction = ot;
                try
                {
                    // This query runs on the transaction's command. An empty list means no
                    // matching course purchase exists.
                    List<Object> l = pi.db.getValues(comm, "Select Course.CourseID,Course.CourseName,BillItem.UnitPrice, BillItem.Amount, BillItem.Discount, BillItem.UnitID, BillItem.UnitName,BillItem.ServiceStart, BillItem.ServiceEnd from BillItem,Course where BillItem.ProductID = Course.CourseID and BillItem.ProductType = 1 and BillItem.BillItemID=" + BillItemID);
                    if (l.Count == 0)
                    {
                        ErrorManger.Throw("购买信息不存在。");
                    }

                    // Index order follows the select list: course, then price, amount and
                    // discount, then unit, then service dates.
                    Int32 CourseID = (Int32)l[0];
                    String CourseName = (String)l[1];
                    Decimal _UnitPrice = (Decimal)l[2];
                    Decimal Amount = (Decimal)l[3];
                    Decimal _DisCount = (Decimal)l[4];
                    Int32 UnitID = (Int32)l[5];
                    String UnitName = (String)l[6];
                    Object _StartDate = swq.Data.GetDBDateTime(l[7].ToString());
                    Object _EndDate = swq.Data.GetDBDateTime(l[8].ToString());
                    // Same fee rule as InsertStuCourseTran: unit price times amount, plus
                    // discount.
                    Decimal TotalFee = _UnitPrice * Amount + _DisCount;

                    // The caller's StartDate and EndDate are stored as passed, and the caller's
                    // Lessons and UnitPrice replace any derived values.
                    Int32 StuCourseID = InsertStuCourse(comm, BillItemID, StudentID, Title, CourseType, CourseID, CourseName, TotalFee, Lessons, UnitPrice, ConsumeLessons, ConsumeFee, UnitID, UnitName, StartDate, EndDate, UseScope, LockState, Remark, StuClassID, ClassName, PostSchoolID, PostSchoolName, UserID, TrueName);
                    ProgressManager.BillItem_Edit_ServiceState(comm, StuCourseID, 1, BillItemID);

                    if (StuClassID > 0)
                    {
                        Refresh_StuClassCourse(comm, StuClassID);
                    }

                    ot.Commit();
                    return StuCourseID;
                }
                catch (OleDbException ex)
                {
                    ot.Rollback();
                    throw ex;
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one StuCourse row on the caller's command and returns its identity. OleDb binds
        /// parameters by position, not by name. The Add calls must therefore stay in the same order
        /// as the values list; moving one writes values into the wrong columns without any error.
        /// </summary>
        static internal Int32 InsertStuCourse(OleDbCommand Comm, Int32 BillItemID, Int32 StudentID, String Title, Int32 CourseType, Int32 CourseID, String CourseName, Decimal TotalFee, Decimal Lessons, Decimal UnitPrice, Decimal ConsumeLessons, Decimal ConsumeFee, Int32 UnitID, String UnitName, String StartDate, String EndDate, Int32 UseScope, Int32 LockState, String Remark, Int32 StuClassID, String ClassName, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName)
        {
            Comm.CommandText = @"Insert into StuCourse( " +
                "BillItemID, StudentID, Title, CourseType, CourseID, CourseName, TotalFee, Lessons, UnitPrice, ConsumeLessons, ConsumeFee, UnitID, UnitName, DateAndTime, StartDate, EndDate, UseScope, LockState, Remark, StuClassID, StuClassCount, ClassName, PostSchoolID, PostSchoolName, UserID, TrueName)" +
                "values(" +
                " @BillItemID, @StudentID, @Title, @CourseType, @CourseID, @CourseName, @TotalFee, @Lessons, @UnitPrice, @ConsumeLessons, @ConsumeFee, @UnitID, @UnitName, @DateAndTime, @StartDate, @EndDate, @UseScope, @LockState, @Remark, @StuClassID, @StuClassCount, @ClassName, @PostSchoolID, @PostSchoolName, @UserID, @TrueName)";
            // The shared command still carries the previous statement's parameters, so they are
            // cleared before new ones are added.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@BillItemID", OleDbType.Integer).Value = BillItemID;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.Parameters.Add("@Title", OleDbType.VarChar, 255).Value = Title;
            Comm.Parameters.Add("@CourseType", OleDbType.Integer).Value = CourseType;
            Comm.Parameters.Add("@CourseID", OleDbType.Integer).Value = CourseID;
            Comm.Parameters.Add("@CourseName", OleDbType.VarChar, 50).Value = CourseName;
            Comm.Parameters.Add("@TotalFee", OleDbType.Currency).Value = TotalFee;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
            Comm.Parameters.Add("@ConsumeLessons", OleDbType.Decimal).Value = ConsumeLessons;
            Comm.Parameters.Add("@ConsumeFee", OleDbType.Currency).Value = ConsumeFee;
            Comm.Parameters.Add("@UnitID", OleDbType.Integer).Value = UnitID;
            Comm.Parameters.Add("@UnitName", OleDbType.VarChar, 20).Value = UnitName;
            // DateAndTime records the moment of insertion.
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
           Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = swq.Data.InputDateTime(StartDate);
            Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value =  swq.Data.GetDayMaxTime(EndDate);
            Comm.Parameters.Add("@UseScope", OleDbType.Integer).Value = UseScope;
            Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            // StuClassCount starts at 0 and is later rewritten by UseState.
            Comm.Parameters.Add("@StuClassCount", OleDbType.Integer).Value = 0;
            Comm.Parameters.Add("@ClassName", OleDbType.VarChar, 255).Value = ClassName;
            Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
            Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 255).Value = PostSchoolName;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 255).Value = TrueName;
            Comm.ExecuteNonQuery();
            // The new id is read as the identity generated by this connection's last insert, so
            // inserts made on other connections do not affect it.
            Comm.CommandText = "Select @@IDENTITY";
            Comm.Parameters.Clear();
            return Convert.ToInt32(Comm.ExecuteScalar());
        }
        #endregion

        #region "存储事务处理,UpdateStuCourseTran, UpdateStuCourse"
        /// <summary>
        /// Edits the descriptive fields of a package in one transaction. The old StuClassID is read
        /// before the update, so both the old and the new enrolment can be recounted. Afterwards,
        /// Attend prices are recomputed from the package's unit price.
        /// </summary>
        public static Boolean UpdateStuCourseTran(String Title, String StartDate, String EndDate, Int32 UseScope, Int32 LockState, String Remark, Int32 StuClassID, String ClassName, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName, Int32 StuCourseID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                try
                { conn.Open(); }
                catch { throw; }
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction ot = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;

                comm.Transaction = ot;
                try
                {
                    // This read must come before UpdateStuCourse, which overwrites StuClassID.
                    Int32 OldStuClassID = (Int32)pi.db.getValue(comm, "Select StuClassID from StuCourse where StuCourseID=" + StuCourseID);

                    UpdateStuCourse(comm, Title, StartDate, EndDate, UseScope, LockState, Remark, StuClassID, ClassName, PostSchoolID, PostSchoolName, UserID, TrueName, StuCourseID);
                    // Recounts each trial or regular enrolment bound to the package, plus the old
                    // and new class ids, each exactly once.
                    Recount_StuClassCourse(comm, StuCourseID, OldStuClassID, StuClassID);
                    // With a package unit price of 95.83, an Attend row of 2 lessons is rewritten
                    // to a price of 191.66.
                    Recount_AttendPrice(comm, StuCourseID);
                    ot.Commit();
                    return true;
                }
                catch (OleDbException ex)
                {
                    ot.Rollback();
                    throw ex;
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        static internal Boolean UpdateStuCourse(OleDbCommand Comm, String Title, String StartDate, String EndDate, Int32 UseScope, Int32 LockState, String Remark, Int32 StuClassID, String ClassName, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName, Int32 StuCourseID)
        {
            Comm.CommandText = @"Update StuCourse set " +
                "Title = @Title, StartDate = @StartDate, EndDate = @EndDate, UseScope = @UseScope, LockState = @LockState, Remark = @Remark, StuClassID = @StuClassID, ClassName = @ClassName, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName, UserID = @UserID, TrueName = @TrueName where " +
                " StuCourseID = @StuCourseID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@Title", OleDbType.VarChar, 255).Value = Title;
            Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = swq.Data.InputDateTime(StartDate);
            Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = swq.Data.GetDayMaxTime(EndDate);
            Comm.Parameters.Add("@UseScope", OleDbType.Integer).Value = UseScope;
            Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.Parameters.Add("@ClassName", OleDbType.VarChar, 255).Value = ClassName;
            Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
            Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 255).Value = PostSchoolName;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 255).Value = TrueName;
            Comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;
            Comm.ExecuteNonQuery();
            return true;
        }
        /// <summary>
        /// Overload that also edits CourseType, Lessons and UnitPrice. It recounts the old and new
        /// enrolments like the other overload but does not recompute Attend prices.
        /// </summary>
        public static Boolean UpdateStuCourseTran(String Title, Int32 CourseType, Decimal Lessons, Decimal UnitPrice, String StartDate, String EndDate, Int32 UseScope, Int32 LockState, String Remark, Int32 StuClassID, String ClassName, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName, Int32 StuCourseID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                try
                { conn.Open(); }
                catch { throw; }
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction ot = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;

                comm.Transaction = ot;
                try
                {
                    // Read before the update, for the same reason as in the other overload.
                    Int32 OldStuClassID = (Int32)pi.db.getValue(comm, "Select StuClassID from StuCourse where StuCourseID=" + StuCourseID);

                    UpdateStuCourse(comm, Title, CourseType, Lessons, UnitPrice, StartDate, EndDate, UseScope, LockState, Remark, StuClassID, ClassName, PostSchoolID, PostSchoolName, UserID, TrueName, StuCourseID);
                    Recount_StuClassCourse(comm, StuCourseID, OldStuClassID, StuClassID);

                    ot.Commit();
                    return true;
                }
                catch (OleDbException ex)
                {
                    ot.Rollback();
                    throw ex;
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                }
            }
        }


        static internal Boolean UpdateStuCourse(OleDbCommand Comm, String Title, Int32 CourseType, Decimal Lessons, Decimal UnitPrice, String StartDate, String EndDate, Int32 UseScope, Int32 LockState, String Remark, Int32 StuClassID, String ClassName, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName, Int32 StuCourseID)
        {
            Comm.CommandText = @"Update StuCourse set " +
                "Title = @Title, CourseType = @CourseType, Lessons = @Lessons, UnitPrice = @UnitPrice, StartDate = @StartDate, EndDate = @EndDate, UseScope = @UseScope, LockState = @LockState, Remark = @Remark, StuClassID = @StuClassID, ClassName = @ClassName, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName, UserID = @UserID, TrueName = @TrueName where " +
                " StuCourseID = @StuCourseID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@Title", OleDbType.VarChar, 255).Value = Title;
            Comm.Parameters.Add("@CourseType", OleDbType.Integer).Value = CourseType;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
            Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = swq.Data.InputDateTime(StartDate);
            Comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = swq.Data.GetDayMaxTime(EndDate);
            Comm.Parameters.Add("@UseScope", OleDbType.Integer).Value = UseScope;
            Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.Parameters.Add("@ClassName", OleDbType.VarChar, 255).Value = ClassName;
            Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
            Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 255).Value = PostSchoolName;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 255).Value = TrueName;
            Comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;
            Comm.ExecuteNonQuery();
            return true;
        }
        #endregion

        #region "存储事务处理,DeleteStuCourseTran, DeleteStuCourse"
        /// <summary>
        /// Deletes a package in one transaction. It reads the package's bill item and class, runs
        /// the delete constraint check, removes the row, clears the bill item's service link and
        /// recounts the enrolment that used the package.
        /// </summary>
        public static Boolean DeleteStuCourseTran(Int32 StuCourseID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                try
                { conn.Open(); }
                catch { throw; }
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction ot = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;

                comm.Transaction = ot;
                // This call sits outside the try block, so the catch and finally below do not
                // cover it.
                db.TimeLock.CallTimeLock(comm, StuCourseID, KeyName.StuCourseID);
                try
                {
                    Int32 StuClassID = 0;

                    // The BillItemID read here is needed after the row is gone, to reset the bill
                    // item.
                    List<Object> l = pi.db.getValues(comm, "Select StuCourse.BillItemID,StuCourse.StuClassID from StuCourse where StuCourseID = " + StuCourseID);
                    // An unknown id goes to ErrorManger.Throw with the id formatted into the
                    // message.
                    if (l.Count == 0)
                        ErrorManger.Throw(String.Format("编号为{0}的课时包不存在。", StuCourseID));
                    else
                    {
                        StuClassID = (Int32)l[1];
                    }
                    Int32 BillItemID = (Int32)l[0];
                    // The constraint check runs on the same transaction, before the row is
                    // removed.
                    db.Constraint.DelStuCourse(comm, StuCourseID);
                    DeleteStuCourse(comm, StuCourseID);
                    // Id 0 and state 0 undo the link that InsertStuCourseTran set with state 1.
                    ProgressManager.BillItem_Edit_ServiceState(comm, 0, 0, BillItemID);
                    if (StuClassID > 0)
                    {
                        // The former class is passed as the new id, so it is refreshed even when
                        // no StuClass row still points at the package.
                        Recount_StuClassCourse(comm, StuCourseID, 0, StuClassID);
                    }

                    ot.Commit();
                    return true;
                }
                catch (OleDbException ex)
                {
                    ot.Rollback();
                    throw ex;
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Removes only the StuCourse row. DeleteStuCourseTran runs the constraint check before it
        /// and the recounts after it.
        /// </summary>
        static internal Boolean DeleteStuCourse(OleDbCommand Comm, Int32 StuCourseID)
        {
            Comm.CommandText = "Delete from StuCourse where " +
                " StuCourseID = @StuCourseID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;
            Comm.ExecuteNonQuery();
            return true;
        }
        #endregion

        #region "StuCourse
        /// <summary>
        /// Creates a package for a bill item with default settings: 课程包 type, 指定单价 scope, 正常 lock
        /// state, no class and no dates. InsertStuCourseTran fills the dates from the bill item and
        /// the names through lookups. SchoolID becomes PostSchoolID, so a value of 0 or less makes
        /// the bill's school apply. Returns "OK" once the insert has returned.
        /// </summary>
        public static String AddStuCourse(Int32 BillItemID, Int32 SchoolID, Int32 UserID)
        {
            String OperationMsg = "OK";
            List<Object> l = db.getItems(@"Select 
                                                                                BillItem.BillItemID,
                                                                                BillItem.BillID,
                                                                                BillItem.UnitID,
                                                                                BillItem.UnitName,
                                                                                BillItem.QType,
                                                                                BillItem.Amount, 
                                                                                BillItem.UnitPrice,
                                                                                BillItem.Discount,
                                                                                BillItem.ServiceStart,
                                                                                BillItem.ServiceEnd,
                                                                                BillItem.ProductID,
                                                                                BillItem.ProductName,
                                                                                Bill.PostSchoolID,
                                                                                Bill.PostSchoolName,
                                                                                Bill.StudentID,
                                                                                Bill.StudentName
                                                                                from BillItem,Bill where BillItem.BillID = Bill.BillID and BillItem.BillItemID = " + BillItemID);

            Decimal Amount = (Decimal)l[5];
            String StudentName = (String)l[11];

            // The title joins the value at index 11 of the select with the amount in parentheses,
            // followed by 课时.
            String Title = StudentName + "-(" + Amount + "课时)";
            Int32 CourseType = (Int32)CourseCategory.课程包;
            String StartDate = null;
            String EndDate = null;
            Int32 UseScope = (Int32)StuCourseScope.指定单价;
            Int32 LockState = (Int32)StuCourseState.正常;
            String Remark = "";
            Int32 StuClassID = 0;
            String ClassName = "";
            String TrueName = null;

            Int32 StuCourseID = InsertStuCourseTran(BillItemID, Title, CourseType, StartDate, EndDate, UseScope, LockState, Remark, StuClassID, ClassName, SchoolID, null, UserID, TrueName);
            return OperationMsg;
        }

        #endregion

        /// <summary>
        /// Rewrites the Price of each Attend row of the package as the package's current UnitPrice
        /// times that row's Lessons. Ids of 0 or less change nothing.
        /// </summary>
        public static void Recount_AttendPrice(OleDbCommand Comm, Decimal StuCourseID)
        {
            if (StuCourseID > 0)
            {
                // The package must exist, because the result is cast directly to Decimal.
                Decimal UnitPrice = (Decimal)pi.db.getValue(Comm, "Select UnitPrice from StuCourse where StuCourseID=" + StuCourseID);
                Comm.CommandText = "Update Attend set Price=@Price*Lessons where StuCourseID=" + StuCourseID;
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@Price", OleDbType.Decimal).Value = UnitPrice;
                Comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns a course's per-lesson price. UnitID 1 means the course price is already per
        /// lesson. Any other unit divides the course price by its lesson count; for example, 1500
        /// over 10 lessons gives 150. A lesson count of 0 or less goes to ErrorManger.Throw instead
        /// of dividing.
        /// </summary>
        public static Decimal GetCourseUnitPrice1(OleDbCommand Comm, Int32 CourseID)
        {
            List<Object> l = pi.db.getValues(Comm, "Select UnitID, UnitPrice, Lessons from Course where Course.CourseID =" + CourseID);
            Int32 UnitID = (Int32)l[0];
            Decimal UnitPrice = (Decimal)l[1];
            Decimal _Lessons = (Decimal)l[2];

            if (UnitID == 1)
            {
                return UnitPrice;
            }
            else
            {
                if (_Lessons <= 0)
                {
                    ErrorManger.Throw("按期收费必须指定课时数。");
                    return 0;
                }
                return UnitPrice / _Lessons;
            }
        }

        /// <summary>
        /// Convenience overload that opens its own connection, outside any caller transaction, for
        /// the course lesson lookup.
        /// </summary>
        public static BillItemUnit GetBillItemUnitPrice(Int32 UnitID, Decimal _UnitPrice, Decimal Amount, Decimal Discount, Int32 CourseID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                return GetBillItemUnitPrice(comm, UnitID, _UnitPrice, Amount, Discount, CourseID);
            }
        }

        /// <summary>
        /// Splits a bill item's total into lessons and a per-lesson price. UnitID 1 counts Amount
        /// directly as lessons. Other units multiply Amount by the course's lesson count. The unit
        /// price is truncated, not rounded, to two decimals: it is scaled by 100, cast to Int32,
        /// and divided by 100 again.
        /// </summary>
        public static BillItemUnit GetBillItemUnitPrice(OleDbCommand Comm, Int32 UnitID, Decimal _UnitPrice, Decimal Amount, Decimal Discount, Int32 CourseID)
        {
            BillItemUnit u = new BillItemUnit();
            if (UnitID == 1)
            {
                Decimal TotalFee = _UnitPrice * Amount + Discount;
                Decimal __UnitPrice = TotalFee / Amount;
                // Example: a total of 1150 over 12 lessons is 95.8333; times 100 gives 9583.33,
                // the cast gives 9583, and dividing by 100 gives 95.83.
                _UnitPrice = (Decimal)(Int32)(__UnitPrice * 100) / 100;
                u.UnitPrice = _UnitPrice;
                u.TotalFee = TotalFee;
                u.Lessons = Amount;
            }
            else
            {
                Decimal TotalFee = _UnitPrice * Amount + Discount;
                // Example: 2 periods of a 10-lesson course give 20 lessons. With price 1500 and
                // discount -100, the total is 2900 and the unit price is 145.
                Decimal Amount2 = (Decimal)pi.db.getValue(Comm, "Select Lessons from Course where Course.CourseID =" + CourseID) * Amount;
                // A lesson count of 0 or less is replaced by 1, so the whole total becomes the
                // unit price.
                if (Amount2 <= 0) Amount2 = 1;
                Decimal __UnitPrice = TotalFee / Amount2;
                _UnitPrice = (Decimal)(Int32)(__UnitPrice * 100) / 100;
                u.UnitPrice = _UnitPrice;
                u.TotalFee = TotalFee;
                u.Lessons = Amount2;
            }
            return u;
        }

        /// <summary>
        /// Opens its own connection and passes it to the command overload.
        /// </summary>
        public static DataTable GetUsableStuCourse(Int32 StudentID, Int32 CourseID, Int32 StuClassID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                return GetUsableStuCourse(comm, StudentID, CourseID, StuClassID);
            }
        }

        /// <summary>
        /// Lists the student's packages with lessons left and 正常 lock state that may pay for the
        /// given course and enrolment. Rows are ordered by UseScope, then StartDate, then id, so
        /// the first row has the lowest scope value and the oldest start. Each row is tested
        /// against its own UseScope, and unsuitable rows are removed.
        /// </summary>
        public static DataTable GetUsableStuCourse(OleDbCommand Comm, Int32 StudentID, Int32 CourseID, Int32 StuClassID)
        {
            Decimal UnitPrice = 0;
            // With no course (the desk one-to-one page, whose course is chosen after the package),
            // 指定课程 and 指定单价 packages both pass.
            if (CourseID > 0)
                UnitPrice = (Decimal)pi.db.getValue(Comm, "Select UnitPrice from Course where CourseID=" + CourseID);

            // UnitPrice in the result comes from the Course table, not from the package, so 指定单价
            // compares the list prices of the two courses.
            DataTable dt = pi.db.getDT(@"Select 
                                                                StuCourse.StuCourseID,StuCourse.Title,StuCourse.CourseID,StuCourse.CourseName,StuCourse.UseScope,(StuCourse.Lessons-StuCourse.ConsumeLessons+StuCourse.BackLessons) as Remainder,StuCourse.StuClassID,
                                                                Course.UnitID,Course.UnitPrice,Course.Lessons AS Course_Lessons
                                                                from StuCourse,Course 
                                                                where StuCourse.CourseID = Course.CourseID
                                                                and (StuCourse.Lessons+BackLessons) > StuCourse.ConsumeLessons 
                                                                and StuCourse.LockState = " + (Int32)StuCourseState.正常 + @" 
                                                                and StuCourse.StudentID=" + StudentID + " order by StuCourse.UseScope asc,StuCourse.StartDate asc,StuCourse.StuCourseID asc", true);
            // Delete on an unchanged row only marks it, so rows can be deleted during the
            // enumeration. AcceptChanges below then removes the marked rows.
            foreach (DataRow row in dt.Rows)
            {
                Int32 _CourseID = (Int32)row["CourseID"];
                Int32 _UseScope = (Int32)row["UseScope"];
                Int32 _StuClassID = (Int32)row["StuClassID"];
                switch (_UseScope)
                {
                    // 本班课程 packages are kept only when bound to exactly this enrolment, and only
                    // when that id is nonzero.
                    case (Int32)StuCourseScope.本班课程:
                        if (_StuClassID != StuClassID || StuClassID == 0)
                        {
                            row.Delete();
                        }
                        break;
                    // 指定课程 packages are kept when no course is given or when the course matches.
                    case (Int32)StuCourseScope.指定课程:
                        if (CourseID > 0 && !(CourseID == _CourseID))
                        {
                            row.Delete();
                        }
                        break;
                    case (Int32)StuCourseScope.指定单价:
                        Decimal _UnitPrice = (Decimal)row["UnitPrice"];
                        if (CourseID > 0 && UnitPrice != _UnitPrice)
                        {
                            row.Delete();
                        }
                        break;
                    // 全部课程 and any unlisted scope value keep the row.
                    case (Int32)StuCourseScope.全部课程:
                        break;
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Opens its own connection and passes it to the enrolment overload.
        /// </summary>
        public static DataTable GetUsableStuCourse(Int32 StuClassID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                return GetUsableStuCourse(comm, StuClassID);
            }
        }

        /// <summary>
        /// Same filtering as the student overload, but the student and course are found from the
        /// enrolment through StuClass, Class and Course. The 指定单价 test here always compares prices,
        /// because the course is read from the class.
        /// </summary>
        public static DataTable GetUsableStuCourse(OleDbCommand Comm, Int32 StuClassID)
        {
            List<Object> l = pi.db.getValues(Comm, @"Select 
                                                                StuClass.StudentID,StuClass.ClassID,
                                                                Class.CourseID,
                                                                Course.UnitPrice,Course.Lessons,Course.UnitID,Course.UnitName
                                                                from StuClass,Class,Course 
                                                                where 
                                                                StuClass.ClassID = Class.ClassID
                                                                and Class.CourseID = Course.CourseID 
                                                                and StuClass.StuClassID=" + StuClassID);

            // The enrolment must exist; an empty list makes these indexes fail.
            Int32 StudentID = (Int32)l[0];
            Int32 ClassID = (Int32)l[1];
            Int32 CourseID = (Int32)l[2];
            Decimal UnitPrice = (Decimal)l[3];

            DataTable dt = pi.db.getDT(Comm, @"Select 
                                                                StuCourse.StuCourseID, StuCourse.StuClassID,StuCourse.Title,StuCourse.CourseID,StuCourse.CourseName,StuCourse.UseScope,(StuCourse.Lessons-StuCourse.ConsumeLessons+BackLessons) as Remainder,
                                                                Course.UnitID,Course.UnitPrice,Course.Lessons AS Course_Lessons
                                                                from StuCourse,Course 
                                                                where StuCourse.CourseID = Course.CourseID
                                                                and (StuCourse.Lessons+BackLessons) > StuCourse.ConsumeLessons 
                                                                and StuCourse.LockState = " + (Int32)StuCourseState.正常 + @" 
                                                                and StuCourse.StudentID=" + StudentID + " order by StuCourse.UseScope asc,StuCourse.StartDate asc,StuCourse.StuCourseID asc", true);
            foreach (DataRow row in dt.Rows)
            {
                Int32 _CourseID = (Int32)row["CourseID"];
                Int32 _UseScope = (Int32)row["UseScope"];
                // StuClassID is read through GetInt32 with 0 as the default, while the student
                // overload casts it directly.
                Int32 _StuClassID = swq.Data.GetInt32(row["StuClassID"], 0);
                switch (_UseScope)
                {
                    case (Int32)StuCourseScope.本班课程:
                        if (_StuClassID != StuClassID || StuClassID == 0)
                        {
                            row.Delete();
                        }
                        break;
                    case (Int32)StuCourseScope.指定课程:
                        if (CourseID > 0 && !(CourseID == _CourseID))
                        {
                            row.Delete();
                        }
                        break;
                    case (Int32)StuCourseScope.指定单价:
                        Decimal _UnitPrice = (Decimal)row["UnitPrice"];
                        if (UnitPrice != _UnitPrice)
                        {
                            row.Delete();
                        }
                        break;
                    case (Int32)StuCourseScope.全部课程:
                        break;
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Recomputes a package's consumed lessons and fee from its Attend rows in states 1, 2 and
        /// 3, then refreshes its progress and each enrolment bound to it. Ids of 0 or less return
        /// false and change nothing.
        /// </summary>
        internal static Boolean Recount_StuCourse_ConsumeLessons(OleDbCommand Comm, Int32 StuCourseID)
        {
            if (StuCourseID > 0)
            {
                List<Object> l = pi.db.getValues(Comm, "Select Sum(Lessons),Sum(Price) from Attend where AtStateID in (1,2,3) and StuCourseID=" + StuCourseID);
                // A sum over no Attend rows comes back null, which is why it goes through
                // GetDecimal with 0 as the default.
                Decimal Lessons = swq.Data.GetDecimal(l[0], 0);
                Decimal Price = swq.Data.GetDecimal(l[1], 0);
                pi.db.exc(Comm, "Update StuCourse set ConsumeLessons = @ConsumeLessons,ConsumeFee=@ConsumeFee where StuCourseID=" + StuCourseID, true,
                    pi.db.Param("@ConsumeLessons", OleDbType.Decimal, Lessons),
                    pi.db.Param("@ConsumeFee", OleDbType.Decimal, Price)
                );

                ProgressManager.Recount_StuCourse_Progress(Comm, StuCourseID);

                // Zeros mean no old or new class: only enrolments currently bound to the package
                // are refreshed, or, when there are none, UseState alone runs.
                Recount_StuClassCourse(Comm, StuCourseID, 0, 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the 试听 and 正式 enrolments bound to the package and adds OldStuClassID and
        /// StuClassID when positive, skipping duplicates. Each collected enrolment is then
        /// refreshed. For example, enrolments 5 and 7 with old 7 and new 9 refresh 5, 7 and 9. With
        /// an empty set, the package's usage counters are still rewritten. Always returns true.
        /// </summary>
        public static Boolean Recount_StuClassCourse(OleDbCommand Comm, Int32 StuCourseID, Int32 OldStuClassID, Int32 StuClassID)
        {
            StringID sid = new StringID();
            // 旁听 enrolments are not collected here, so they are refreshed only when passed as the
            // old or new id.
            DataTable _dt = pi.db.getDT(Comm, "Select StuClassID from StuClass where StuType in (" + (Int32)StuClassType.试听 + "," + (Int32)StuClassType.正式 + ") and StuCourseID=" + StuCourseID);
            foreach (DataRow row in _dt.Rows)
            {
                sid.Items.Add((Int32)row["StuClassID"]);
            }
            if (OldStuClassID > 0)
            {
                if (!sid.Items.Contains(OldStuClassID)) sid.Items.Add(OldStuClassID);
            }
            if (StuClassID > 0)
            {
                if (!sid.Items.Contains(StuClassID)) sid.Items.Add(StuClassID);
            }
            foreach (Int32 stuclassid in sid.Items)
            {
                Refresh_StuClassCourse(Comm, stuclassid);
            }
            if (sid.Items.Count == 0)
            {
                UseState(Comm, StuCourseID);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds one enrolment from CreateVirtualStuClass. Passing -1 for type and package makes
        /// both be read from the StuClass row. When the result is not Custom, nothing is written.
        /// </summary>
        internal static Boolean Refresh_StuClassCourse(OleDbCommand Comm, Int32 StuClassID)
        {
            VirtualStuClassParameter vscp = CreateVirtualStuClass(Comm, -1, -1, StuClassID);
            if (vscp.Custom)
            {
                // Binds the enrolment to the newly found package when one was chosen, otherwise
                // keeps the current one, and copies the computed lessons, price and expiry.
                pi.db.exc(Comm, "Update StuClass set StuCourseID = @StuCourseID, Lessons = @Lessons, UnitPrice = @UnitPrice, ExpiryDate = @ExpiryDate where StuClassID = " + StuClassID, true,
                    pi.db.Param("@StuCourseID", OleDbType.Integer, vscp.NewStuCourseID > 0 ? vscp.NewStuCourseID : vscp.StuCourseID),
                    pi.db.Param("@Lessons", OleDbType.Decimal, vscp.Lessons),
                    pi.db.Param("@UnitPrice", OleDbType.Decimal, vscp.UnitPrice),
                    pi.db.Param("@ExpiryDate", OleDbType.DBTimeStamp, swq.Data.InputDateTime(vscp.EndDate))
                    );
                // Only 固定班 classes get their Lessons overwritten with this enrolment's total.
                pi.db.exc(Comm, "Update Class set Lessons = @Lessons where ClassType = " + (Int32)ClassType.固定班 + " and ClassID = " + vscp.ClassID, true,
                    pi.db.Param("@Lessons", OleDbType.Decimal, vscp.Lessons));
                // With ScStateID 0, the enrolment is unbound and its Lessons reset to
                // CourseProgress, replacing the values written just above. Otherwise ChangeDate is
                // cleared.
                if (vscp.ScStateID == 0)
                {
                    pi.db.exc(Comm, "Update StuClass set  StuCourseID = 0, Lessons = CourseProgress where  StuClassID =" + StuClassID, true);
                }
                else
                {
                    pi.db.exc(Comm, "Update StuClass set  ChangeDate = null where  StuClassID =" + StuClassID);
                }
                // When the package changed, both the old and the new package get their usage
                // counters rewritten, since one lost the enrolment and the other gained it. When
                // they are the same, this runs once.
                if (vscp.NewStuCourseID > 0)
                {
                    if (vscp.NewStuCourseID != vscp.StuCourseID)
                    {
                        UseState(Comm, vscp.NewStuCourseID);
                        UseState(Comm, vscp.StuCourseID);
                    }
                    else
                    {
                        UseState(Comm, vscp.NewStuCourseID);
                    }
                }
                else
                {
                    if (vscp.StuCourseID > 0) UseState(Comm, vscp.StuCourseID);
                }
            }
            return true;
        }

        /// <summary>
        /// Opens its own connection and passes it to the command overload.
        /// </summary>
        public static VirtualStuClassParameter CreateVirtualStuClass(Int32 StuType, Int32 StuCourseID, Int32 StuClassID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                return CreateVirtualStuClass(comm, StuType, StuCourseID, StuClassID);
            }
        }

        /// <summary>
        /// Works out what an enrolment should hold: the package it draws from, its price and
        /// expiry, and a lesson total. The total is the lessons already attended plus all lessons
        /// left in usable packages. Passing -1 for both StuType and StuCourseID reads them from the
        /// StuClass row; any other values are used as given. A StuClassID of 0 or less returns
        /// Custom false at once.
        /// </summary>
        static internal VirtualStuClassParameter CreateVirtualStuClass(OleDbCommand Comm, Int32 StuType, Int32 StuCourseID, Int32 StuClassID)
        {
            VirtualStuClassParameter vsp = new VirtualStuClassParameter();
            if (StuClassID > 0)
            {
                vsp.Custom = true;
                Decimal Lessons = 0;
                Decimal CourseProgress = 0;
                Decimal UnitPrice = 0;
                Object ExpiryDate = DBNull.Value;

                Int32 NewStuCourseID = 0;
                Int32 ClassID = 0;
                Int32 ScStateID = 0;
                List<Object> l = pi.db.getValues(Comm, "Select StuType,StuCourseID,Lessons,CourseProgress,UnitPrice,ExpiryDate,ClassID,ScStateID from StuClass where StuClassID=" + StuClassID);
                if (l.Count > 0)
                {
                    // Both must be -1. When only one is -1, the arguments are kept, and a
                    // StuCourseID of -1 takes the no-package branch below.
                    if (StuCourseID == -1 && StuType == -1)
                    {
                        StuType = Convert.ToInt32(l[0]);
                        StuCourseID = (Int32)l[1];
                    }
                    Lessons = Convert.ToDecimal(l[2]);
                    CourseProgress = Convert.ToDecimal(l[3]);
                    UnitPrice = Convert.ToDecimal(l[4]);
                    ExpiryDate = l[5];
                    ClassID = (Int32)l[6];
                    ScStateID = (Int32)l[7];
                }

                DataTable dt = null;
                if (StuCourseID > 0)
                {
                    // Usable means lessons left and 正常 lock state. The set holds the named package
                    // plus any package bound to this enrolment, oldest first.
                    dt = pi.db.getDT(Comm, "Select StuCourseID,Lessons,ConsumeLessons,BackLessons,UnitPrice,(Lessons-ConsumeLessons+BackLessons) as Remainder,StuCourse.EndDate from StuCourse where (StuClassID=" + StuClassID + " or StuCourseID=" + StuCourseID + ") and (Lessons-ConsumeLessons+BackLessons) > 0 and LockState = " + (Int32)StuCourseState.正常 + "  order by InsertTime asc");
                    if (dt.Rows.Count > 0)
                    {
                        // Price and expiry come from the named package only while it is still
                        // usable; otherwise the enrolment's stored values remain.
                        DataRow[] _dr = dt.Select("StuCourseID=" + StuCourseID);
                        if (_dr.Length > 0)
                        {
                            UnitPrice = (Decimal)_dr[0]["UnitPrice"];
                            ExpiryDate = _dr[0]["EndDate"];
                        }
                    }
                    if (dt.Rows.Count > 1)
                    {
                        vsp.SpareTip = true;
                    }
                }
                else
                {
                    // With no package bound, the oldest usable package bound to the enrolment
                    // becomes NewStuCourseID and supplies the price and expiry.
                    dt = pi.db.getDT(Comm, "Select StuCourseID,Lessons,ConsumeLessons,BackLessons,UnitPrice,(Lessons-ConsumeLessons+BackLessons) as Remainder,StuCourse.EndDate from StuCourse where StuClassID=" + StuClassID + " and (Lessons-ConsumeLessons+BackLessons) > 0 and LockState = " + (Int32)StuCourseState.正常 + "  order by InsertTime asc");
                    if (dt.Rows.Count > 0)
                    {
                        NewStuCourseID = (Int32)dt.Rows[0][0];
                        UnitPrice = Convert.ToDecimal(dt.Rows[0][4]);
                        ExpiryDate = dt.Rows[0]["EndDate"];
                        vsp.SpareTip = true;
                    }
                }
                // Each usable package adds its remainder: remainders of 12 and 10 give 22.
                Decimal _Remainder = 0;
                foreach (DataRow row in dt.Rows)
                {
                    _Remainder += (Decimal)row["Remainder"];
                }

                // An enrolment with no package and nothing found stays untouched, and 旁听
                // enrolments are never customised.
                if (StuCourseID == 0 && !vsp.SpareTip)
                {
                    vsp.Custom = false;
                }
                else
                {
                    if (StuType == (Int32)StuClassType.旁听)
                    {
                        vsp.Custom = false;
                    }
                }

                if (vsp.Custom)
                {
                    // Example: 8 lessons attended in states 1, 2 or 3 plus 22 remaining give
                    // Lessons 30.
                    Object _Lessons = pi.db.getValue(Comm, "select sum(Lessons) from attend where AtStateID in (1,2,3) and StuClassID=" + StuClassID);
                    vsp.Custom = true;
                    vsp.Lessons = swq.Data.GetDecimal(_Lessons, 0) + _Remainder;
                    vsp.UnitPrice = UnitPrice;
                    vsp.EndDate = ExpiryDate;
                    vsp.StuCourseID = StuCourseID;
                    vsp.NewStuCourseID = NewStuCourseID;
                    vsp.ClassID = ClassID;
                    vsp.ScStateID = ScStateID;
                }
                return vsp;
            }
            else
            {
                vsp.Custom = false;
                return vsp;
            }
        }

        /// <summary>
        /// Decides how one attendance of CurrentLessons lessons is paid for an enrolment. First the
        /// package bound to the enrolment is tried, then other usable packages bound to it, oldest
        /// first. The first one with enough lessons is chosen, and the enrolment is rebound to it
        /// when it differs. The wallet is charged only when the enrolment had no bound package and
        /// none was found. Callers read ErrorCode, Payed and ExistTip.
        /// </summary>
        static internal AttendLessonAndPay AttendLessonInfo(OleDbCommand Comm, Int32 StuClassID, Int32 AtStateID, Decimal CurrentLessons, Int32 UserID, String TrueName)
        {
            ConstraintManager.ExistForeignKey ef = new ConstraintManager.ExistForeignKey(Comm);

            ef.StuClassID = StuClassID;

            ef.UserID = UserID;

            AttendLessonAndPay alap = new AttendLessonAndPay();
            alap.ErrorCode = -10;
            MagazineClip m = MagazineClip.None;

            DataTable dt = null;
            Decimal Remainder = 0;

            Int32 StuCourseID = 0;
            Decimal UnitPrice = 0;

            Int32 StuType = 0;

            Int32 StudentID = 0;
            String StudentName = "";

            Int32 SchoolID = 0;
            String SchoolName = "";
            List<Object> l = pi.db.getValues(Comm, "Select StuType,StuCourseID,Lessons,CourseProgress,UnitPrice,StudentID,StudentName,SchoolID,SchoolName from StuClass where StuClassID=" + StuClassID);
            if (l.Count > 0)
            {
                StuType = Convert.ToInt32(l[0]);
                StuCourseID = Convert.ToInt32(l[1]);
                Decimal Lessons = Convert.ToDecimal(l[2]);
                Decimal CourseProgress = Convert.ToDecimal(l[3]);
                UnitPrice = Convert.ToDecimal(l[4]);

                StudentID = Convert.ToInt32(l[5]);
                StudentName = (String)l[6];

                SchoolID = Convert.ToInt32(l[7]);
                SchoolName = (String)l[8];
            }
            // StuCourseID stays 0 when the enrolment row is absent or has no package, and this
            // block is then skipped.
            if (StuCourseID > 0)
            {
                dt = pi.db.getDT(Comm, "Select StuCourseID,Lessons,ConsumeLessons,BackLessons,UnitPrice,(Lessons-ConsumeLessons+BackLessons) as Remainder,StuCourse.EndDate from StuCourse where StuCourseID=" + StuCourseID + " and (Lessons-ConsumeLessons+BackLessons) > 0 and LockState = " + (Int32)StuCourseState.正常 + "  order by InsertTime asc");
                if (dt.Rows.Count > 0)
                {
                    Remainder = (Decimal)dt.Rows[0]["Remainder"];
                    // Example: 3 lessons left and an attendance of 2 select this package; 1 lesson
                    // left marks it unavailable with -1.
                    if (Remainder >= CurrentLessons)
                    {
                        alap.StuCourseID = StuCourseID;
                        alap.UnitPrice = (Decimal)dt.Rows[0]["UnitPrice"];
                        alap.EndDate = dt.Rows[0]["EndDate"];
                        alap.ExistTip = true;
                        alap.Payed = true;
                        alap.ErrorCode = 0;
                        m = MagazineClip.Available;
                    }
                    else
                    {
                        m = MagazineClip.Unavailable;
                        alap.ErrorCode = -1;
                    }
                }
                else
                {
                    m = MagazineClip.Unavailable;
                    alap.ErrorCode = -2;
                }
            }
            // Runs both for a bound package that fell short and for an enrolment with no package.
            // The bound package is excluded from this search.
            if (m != MagazineClip.Available)
            {

                dt = pi.db.getDT(Comm, "Select StuCourseID,Lessons,ConsumeLessons,BackLessons,UnitPrice,(Lessons-ConsumeLessons+BackLessons) as Remainder,StuCourse.EndDate from StuCourse where StuClassID=" + StuClassID + " and StuCourseID<>" + StuCourseID + " and (Lessons-ConsumeLessons+BackLessons) > 0 and LockState = " + (Int32)StuCourseState.正常 + "  order by InsertTime asc");
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        Remainder = (Decimal)row["Remainder"];
                        if (Remainder >= CurrentLessons)
                        {
                            alap.StuCourseID = (Int32)row["StuCourseID"];
                            alap.UnitPrice = (Decimal)row["UnitPrice"];
                            alap.EndDate = row["EndDate"];
                            alap.ExistTip = true;
                            alap.Payed = true;
                            alap.ErrorCode = 0;
                            m = MagazineClip.Available;

                            //如果是学生锁定课时清算，有可能更换了课时包，班级的课时包信息必须更新              

                            pi.db.exc(Comm, "Update StuClass set StuCourseID = @StuCourseID, UnitPrice = @UnitPrice, ExpiryDate = @ExpiryDate where StuClassID = " + StuClassID, true,
                                pi.db.Param("@StuCourseID", OleDbType.Integer, alap.StuCourseID),
                                pi.db.Param("@UnitPrice", OleDbType.Decimal, alap.UnitPrice),
                                pi.db.Param("@ExpiryDate", OleDbType.DBTimeStamp, swq.Data.InputDateTime(alap.EndDate))
                            );

                            // Use progress is recounted for the package given up and for the
                            // package taken.
                            ProgressManager.Recount_StuCourse_UseProgress(Comm, StuCourseID);
                            ProgressManager.Recount_StuCourse_UseProgress(Comm, alap.StuCourseID);

                            break;
                        }
                    }

                }
                // When nothing fits, ErrorCode ends as -2, even if the bound package was found
                // short before.
                if (!(m == MagazineClip.Available))
                {
                    alap.ErrorCode = -2;
                }
            }



            // MagazineClip stays None only when the enrolment had no bound package and the search
            // found none. A bound package that fell short does not lead to a wallet charge.
            if (m == MagazineClip.None)
            {
                Boolean _YesNo = true;
                // When negative balances are not allowed, the wallet must cover UnitPrice times
                // CurrentLessons. 免课 and 替班 skip this check. Failing it sets -3 and leaves Payed
                // false.
                if (!swq.AllowNegative)
                {
                    Decimal CurrentMoney = (Decimal)pi.db.getValue(Comm, "Select AvailableMoney from Student where StudentID = " + StudentID);
                    if (CurrentMoney < UnitPrice * CurrentLessons && AtStateID != (Int32)AttendState.免课 && AtStateID != (Int32)AttendState.替班)
                    {
                        _YesNo = false;
                        alap.ErrorCode = -3;
                    }
                }
                if (_YesNo)
                {
                    // An operator id of 0 or less becomes user 1, whose TrueName is then looked up
                    // when none was given.
                    if (!(UserID > 0))
                    {
                        UserID = 1;
                    }
                    if (String.IsNullOrEmpty(TrueName))
                    {
                        TrueName = pi.db.getValue(Comm, "Select TrueName from Users where UserID = " + UserID).ToString();
                    }
                    // 免课 and 替班 are charged at price 0, but a zero-amount payment row is still
                    // written. The balance check above is skipped for these states.
                    if (AtStateID == (Int32)AttendState.免课 || AtStateID == (Int32)AttendState.替班)
                    {
                        UnitPrice = 0;
                    }
                    // The payment amount is negative, a deduction: UnitPrice 80 and 2 lessons
                    // write -160. The note gets a 试听- prefix for trial enrolments, and the price
                    // comes from the enrolment, not from a package.
                    Int32 PaymentID = PaymentManager.InsertPayment(Comm, StudentID, StudentName, (Int32)CashFlowType.业务扣费, "业务扣费", (Int32)TradType.收支, "钱包", -UnitPrice * CurrentLessons, cDateTime.Now.ToString(), (StuType == (Int32)StuClassType.试听 ? "试听-" : "") + "考勤-" + Rs.Items.GetAtState(AtStateID), DBNull.Value, SchoolID, SchoolName, UserID, TrueName, 0, 0, PaymentCreateType.考勤);
                    alap.PaymentID = PaymentID;
                    alap.UnitPrice = UnitPrice;
                    alap.ExistTip = false;
                    alap.Payed = true;
                    alap.ErrorCode = 0;
                }
            }
            return alap;
        }

        #region "存储事务处理,InsertBackLesson, InsertBackLesson"
        /// <summary>
        /// Refunds of unused package lessons. Each refund is a BackLessons row plus a wallet
        /// payment. StuCourse.BackLessons is rewritten each time as the negated sum of the
        /// package's refund rows, so the remainder formula subtracts them.
        /// </summary>
        public class BackLessons
        {
            /// <summary>
            /// Refunds BackLessons lessons of a package in one transaction. It fills missing school
            /// and operator names, computes the refund amount, writes the payment and the refund
            /// row, rewrites StuCourse.BackLessons and recounts the package's enrolments.
            /// </summary>
            public static Boolean InsertBackLessonTran(Int32 StuCourseID, Decimal BackLessons, String Remark, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    try
                    { conn.Open(); }
                    catch { throw; }
                    OleDbCommand comm = new OleDbCommand();
                    comm.Connection = conn;
                    OleDbTransaction ot = conn.BeginTransaction();
                    comm.CommandTimeout = tranTimeOut;

                    comm.Transaction = ot;
                    try
                    {


                        if (String.IsNullOrEmpty(PostSchoolName))
                        {
                            PostSchoolName = pi.db.getValue(comm, "Select SchoolName from School where SchoolID = " + PostSchoolID).ToString();
                        }

                        if (String.IsNullOrEmpty(TrueName))
                        {
                            TrueName = pi.db.getValue(comm, "Select TrueName from Users where UserID = " + UserID).ToString();
                        }

                        // The join with Student means the package's student must exist for any
                        // values to come back.
                        List<Object> l = pi.db.getValues(comm, @"Select 
                                                                                                        StuCourse.BillItemID, StuCourse.UnitPrice, StuCourse.TotalFee, StuCourse.Lessons, StuCourse.ConsumeLessons, 
                                                                                                        StuCourse.BackLessons, (StuCourse.Lessons-StuCourse.ConsumeLessons+StuCourse.BackLessons) as Remainder, 
                                                                                                        Student.StudentID, Student.StudentName,StuCourse.StuClassID
                                                                                                        from StuCourse,Student 
                                                                                                        where StuCourse.StudentID = Student.StudentID 
                                                                                                        and StuCourse.StuCourseID=" + StuCourseID);
                        Int32 _BillItemID = Convert.ToInt32(l[0]);
                        Decimal UnitPrice = Convert.ToDecimal(l[1]);
                        Decimal TotalFee = Convert.ToDecimal(l[2]);
                        Decimal Lessons = Convert.ToDecimal(l[3]);
                        Decimal ConsumeLessons = Convert.ToDecimal(l[4]);
                        Decimal _BackLessons = Convert.ToDecimal(l[5]);
                        Decimal Remainder = Convert.ToDecimal(l[6]);
                        Int32 StudentID = (Int32)l[7];
                        String StudentName = l[8].ToString();
                        Int32 StuClassID = (Int32)l[9];
                        Decimal PayFee = 0;
                        // A full refund of an untouched package returns TotalFee exactly, because
                        // the truncated unit price would lose cents: 12 × 95.83 is 1149.96 against
                        // a total of 1150. Partial refunds pay lessons times unit price.
                        if (BackLessons == Lessons && ConsumeLessons == 0)
                        {
                            PayFee = TotalFee;
                        }
                        else
                        {
                            PayFee = BackLessons * UnitPrice;
                        }
                        // The lessons left must cover the refund. With 20 bought, 5 consumed and 3
                        // already refunded (stored as -3), at most 12 more can be refunded.
                        if (Lessons + _BackLessons - ConsumeLessons < BackLessons)
                        {
                            ErrorManger.Throw("课时超出总量。");
                        }

                        Int32 PaymentID = 0;
                        // The refund is a positive wallet amount, opposite in sign to attendance
                        // deductions. Its id is stored on the refund row so DeleteBackLessonTran
                        // can remove the payment later.
                        PaymentID = PaymentManager.InsertPayment(comm, StudentID, StudentName, (Int32)CashFlowType.业务退费, "业务退费", (Int32)TradType.收支, "钱包", PayFee, cDateTime.Now.ToString(), String.Format("退课时：{0}×{1:c2}={2:c2}", BackLessons, UnitPrice, PayFee), DBNull.Value, PostSchoolID, PostSchoolName, UserID, TrueName, 0, 0, PaymentCreateType.退课时);

                        InsertBackLesson(comm, _BillItemID, StuCourseID, BackLessons, UnitPrice, PayFee, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, PaymentID);
                        // Summing all refund rows, instead of adding to the old value, keeps
                        // BackLessons equal to the table's total. The minus sign makes the stored
                        // value negative.
                        Object _LessonsPlus = pi.db.getValue(comm, "Select Sum(Lessons) from BackLessons where StuCourseID=" + StuCourseID);
                        pi.db.exc(comm, "Update StuCourse set BackLessons=@BackLessons where StuCourseID=" + StuCourseID, true,
                            pi.db.Param("@BackLessons", OleDbType.Decimal, -swq.Data.GetDecimal(_LessonsPlus, 0)));

                        // The package's own class is passed as the new id, so that enrolment is
                        // refreshed with the reduced remainder.
                        Recount_StuClassCourse(comm, StuCourseID, 0, StuClassID);

                        ot.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        ot.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// Inserts a refund row with positive Lessons. Parameters bind by position, so their
            /// order must match the values list.
            /// </summary>
            static internal Boolean InsertBackLesson(OleDbCommand Comm, Int32 BillItemID, Int32 StuCourseID, Decimal Lessons, Decimal UnitPrice, Decimal TotalPrice, String Remark, Int32 PostSchoolID, String PostSchoolName, Int32 UserID, String TrueName, Int32 PaymentID)
            {
                Comm.CommandText = @"Insert into BackLessons( " +
                    "BillItemID, StuCourseID, Lessons, UnitPrice, TotalPrice, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, PaymentID)" +
                    "values(" +
                    " @BillItemID, @StuCourseID, @Lessons, @UnitPrice, @TotalPrice, @Remark, @PostSchoolID, @PostSchoolName, @UserID, @TrueName, @PaymentID)";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@BillItemID", OleDbType.Integer).Value = BillItemID;
                Comm.Parameters.Add("@StuCourseID", OleDbType.Integer).Value = StuCourseID;
                Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
                Comm.Parameters.Add("@TotalPrice", OleDbType.Currency).Value = TotalPrice;
                Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
                Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
                Comm.ExecuteNonQuery();
                return true;
            }


            /// <summary>
            /// Undoes one refund in one transaction. It deletes the row, recomputes
            /// StuCourse.BackLessons from the remaining rows, deletes the linked payment when there
            /// is one, and recounts the package's enrolment.
            /// </summary>
            public static Boolean DeleteBackLessonTran(Int32 BackLessonID)
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    try
                    { conn.Open(); }
                    catch { throw; }
                    OleDbCommand comm = new OleDbCommand();
                    comm.Connection = conn;
                    OleDbTransaction ot = conn.BeginTransaction();
                    comm.CommandTimeout = tranTimeOut;

                    comm.Transaction = ot;
                    try
                    {
                        List<Object> l = pi.db.getValues(comm, "Select BillItemID, StuCourseID, PaymentID from BackLessons where BackLessonID=" + BackLessonID);
                        Int32 StuCourseID = (Int32)l[1];
                        Int32 PaymentID = (Int32)l[2];
                        // The class id is read before any change and is passed as the new class to
                        // the recount below.
                        Int32 StuClassID = Convert.ToInt32(pi.db.getValue(comm, "Select StuClassID from StuCourse where StuCourseID = @StuCourseID", true, pi.db.Param("@StuCourseID", OleDbType.Integer, StuCourseID)));

                        DeleteBackLesson(comm, BackLessonID);
                        // With no refunds left, the sum is null and BackLessons becomes 0.
                        Object _BackLessons = pi.db.getValue(comm, "Select Sum(Lessons) from BackLessons where StuCourseID=" + StuCourseID);
                        pi.db.exc(comm, "Update StuCourse set BackLessons=@BackLessons where StuCourseID=" + StuCourseID, true,
                            pi.db.Param("@BackLessons", OleDbType.Decimal, -swq.Data.GetDecimal(_BackLessons, 0))
                            );
                        // PaymentID 0 means the refund row has no payment to remove.
                        if (PaymentID > 0)
                            PaymentManager.DeletePayment(comm, PaymentID);

                        // 与退课时一样，课时包所属的选班也重算课时
                        Recount_StuClassCourse(comm, StuCourseID, 0, StuClassID);

                        ot.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        ot.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// Removes only the refund row. DeleteBackLessonTran rewrites the totals afterwards.
            /// </summary>
            static internal Boolean DeleteBackLesson(OleDbCommand Comm, Int32 BackLessonID)
            {
                Comm.CommandText = "Delete from BackLessons where " +
                    " BackLessonID = @BackLessonID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@BackLessonID", OleDbType.Integer).Value = BackLessonID;
                Comm.ExecuteNonQuery();
                return true;
            }
        }
        #endregion


        /// <summary>
        /// Rewrites a package's usage counters. StuClassCount is the number of enrolments that
        /// point at it. UseState is 已使用 when the package itself is bound to a class or any
        /// enrolment points at it, otherwise 未使用.
        /// </summary>
        public static void UseState(OleDbCommand Comm, Int32 StuCourseID)
        {
            //课时包被班使用次数
            Int32 _TotalUseClassCount = pi.db.getInt(Comm, "Select Count(*) from StuCourse where StuClassID > 0 and StuCourseID = " + StuCourseID);
            //课时包被学生使用次数
            Int32 _TotalStuClassCount = pi.db.getInt(Comm, "Select Count(*) from StuClass where StuCourseID = " + StuCourseID);

            // Example: two enrolments bound and no class on the package give StuClassCount 2 and
            // UseState 已使用.
            pi.db.exc(Comm, "update StuCourse set StuClassCount = " + _TotalStuClassCount + " where StuCourseID = " + StuCourseID);

            Int32 _UseState = (_TotalUseClassCount + _TotalStuClassCount > 0) ? (Int32)StuCourseUseState.已使用 : (Int32)StuCourseUseState.未使用;
            pi.db.exc(Comm, "update StuCourse set UseState = " + _UseState + " where StuCourseID = " + StuCourseID);
        }
    }
}
