/*
 * Reads attendance rows through OleDb, checks that referenced IDs exist before other code writes
 * them, and builds empty DataTable schemas for bill and course-scheduling data. JsonData opens its
 * own connection for each call, using a connection string captured when the class is first used,
 * and returns the first filled table. ConstraintManager.ExistForeignKey instead runs every lookup
 * through a command the caller supplies, so the caller decides which connection the checks use.
 * Assigning one of its write-only properties runs the matching lookup and reports a missing row
 * through ErrorManger.Throw. DataFrameworks methods never touch the database; each returns a new
 * empty table or set for callers to fill.
 */
using System;
using System.Web;
using System.Data;
using System.Data.OleDb;
using VELLEREN.Kernel;

namespace VELLEREN.Kernel
{
	/// <summary>
	/// Static query helpers that each return a DataTable built from one SELECT or delegated to
	/// StudentManager.
	/// </summary>
	public class JsonData
	{
        /// <summary>
        /// Static initializers run once, on first use of JsonData, so this keeps whatever
        /// db.ConnectionString returned at that moment; each query below opens a fresh connection
        /// from it.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        private static int tranTimeOut = db.TranTimeOut; 

		//获取 课堂考勤数据
		public static DataTable GetAttend(int AttendID)
		{
            // The using block disposes the connection on every exit, including when Fill throws.
            // Open is never called because OleDbDataAdapter.Fill opens a closed connection itself
            // and closes it again afterwards.
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                // The comma join with the StuClassID condition is an inner join, so an Attend row
                // only comes back if a matching StuClass row exists. Each row carries the
                // student's ID and name ahead of every Attend column. When AttendID matches
                // nothing, the result is an empty table that still has its columns defined.
                comm.CommandText = @"Select 
                                        StuClass.StudentID,
                                        StuClass.StudentName,
                                        Attend.*
                                        from Attend,StuClass
                                        where 
                                        Attend.StuClassID = StuClass.StuClassID
                                        and Attend.AttendID = @AttendID";
                OleDbDataAdapter adap = new OleDbDataAdapter();
                adap.SelectCommand = comm;
                // OleDb binds parameters by position rather than by name, so this single parameter
                // fills the one placeholder. Adding it after the adapter takes the command still
                // works, because the adapter holds the same command object.
                comm.Parameters.Add("@AttendID", OleDbType.Integer).Value =  AttendID;
                DataSet ds = new DataSet();
                adap.Fill(ds);
                // A single SELECT fills exactly one table, so index 0 is the whole result.
                DataTable dt = ds.Tables[0];
                return dt;
            }
		}

        //获取 课堂考勤数据
        public static DataTable GetAttendList(int LessonTimeID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                // Same query shape as GetAttend, but filtered by LessonTimeID, so it returns one
                // row per attendance record of that lesson time. For example, a lesson time with
                // three students recorded yields three rows.
                comm.CommandText = @"Select 
                                        StuClass.StudentID,
                                        StuClass.StudentName,
                                        Attend.*
                                        from Attend,StuClass
                                        where 
                                        Attend.StuClassID = StuClass.StuClassID
                                        and Attend.LessonTimeID = @LessonTimeID";
                OleDbDataAdapter adap = new OleDbDataAdapter();
                adap.SelectCommand = comm;
                // As above, the one positional parameter matches the one placeholder in the WHERE
                // clause.
                comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                DataSet ds = new DataSet();
                adap.Fill(ds);
                DataTable dt = ds.Tables[0];
                return dt;
            }
        }
        //获取 课堂考勤数据
        public static DataTable GetAttendBook(int LessonTimeID)
        {

            // Delegates entirely to StudentManager.GetStudent, passing the lesson time ID and
            // three true flags; the shape and content of the returned table are decided there.
            DataTable dt1 = StudentManager.GetStudent(LessonTimeID, true, true,true);
            return dt1;
        }
	}

    /// <summary>
    /// Only holds the nested ExistForeignKey checker and has no members of its own.
    /// </summary>
    public class ConstraintManager
    {
        /// <summary>
        /// Usage: construct with a command, then assign IDs to the properties. Each assignment is a
        /// check, not a stored value, since every property has only a setter. Several assignments
        /// in a row run several lookups in the order they are written.
        /// </summary>
        public class ExistForeignKey
        {
            /// <summary>
            /// The caller's command, reused for every lookup. The checks pass it to pi.db helpers
            /// instead of creating their own connection.
            /// </summary>
            private OleDbCommand _Comm;
            /// <summary>
            /// When _fvt is None, every database-backed check in this class returns at once. The
            /// fixed-list checks for PaymentTypeID, AtStateID and ChangeType do not read it.
            /// </summary>
            private ForeignKeyVerifyType _fvt;
            /// <summary>
            /// Defaults to ForeignKeyVerifyType.SQL, so checks run unless the two-argument
            /// constructor passes None.
            /// </summary>
            public ExistForeignKey(OleDbCommand Comm){
                _Comm = Comm;
                _fvt = ForeignKeyVerifyType.SQL;
            }

            public ExistForeignKey(OleDbCommand Comm, ForeignKeyVerifyType fvt)
            {
                _Comm = Comm;
                _fvt = fvt;
            }

            /// <summary>
            /// Lets a caller swap the command after construction. Later checks use the new command;
            /// checks already run are unaffected.
            /// </summary>
            public OleDbCommand Comm{
                set{
                    _Comm = value;
                }
            }

            /// <summary>
            /// Assigning a ClassroomID counts the Classroom rows with that key, and the value
            /// itself is not kept. With verification set to None it returns before _Comm is
            /// touched.
            /// </summary>
            public int ClassroomID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int ClassroomID = value;
                    // Every database-backed setter below follows this pattern: one parameterised
                    // Count(*) through pi.db.isExist, then ErrorManger.Throw with the ID in the
                    // message when no row is found.
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Classroom where ClassroomID = @ClassroomID", true, 
                        pi.db.Param("@ClassroomID", OleDbType.Integer,ClassroomID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的教室不存在。", ClassroomID));
                    }
                }
            }

            public int ClassID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int ClassID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Class where ClassID = @ClassID", true,
                        pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的班级不存在。", ClassID));
                    }
                }
            }

            public int StuClassID{
                set{
                    // Same pattern against the StuClass table; a value of 0 or a negative number
                    // simply finds no row and is reported like any other missing ID.
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int StuClassID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from StuClass where StuClassID = @StuClassID", true,
                        pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的选班号不存在。", StuClassID));
                    }
                }
            }

            public int StuCourseID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int StuCourseID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from StuCourse where StuCourseID = @StuCourseID", true,
                        pi.db.Param("@StuCourseID", OleDbType.Integer, StuCourseID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的课时包不存在。", StuCourseID));
                    }
                }
            }

            public int LessonTimeID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int LessonTimeID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from LessonTime where LessonTimeID = @LessonTimeID", true, 
                        pi.db.Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的选班号不存在。", LessonTimeID));
                    }
                }
            }

            /// <summary>
            /// BillID is the only long key checked here, so it is sent as OleDbType.BigInt; every
            /// other single-ID setter sends Integer.
            /// </summary>
            public long BillID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    long BillID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Bill where BillID = @BillID", true,
                        pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的消费单号不存在。", BillID));
                    }
                }
            }

            public int BillItemID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int BillItemID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from BillItem where BillItemID = @BillItemID", true,
                        pi.db.Param("@BillItemID", OleDbType.Integer, BillItemID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的明细单号不存在。", BillItemID));
                    }
                }
            }

            public int AttendID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int AttendID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Attend where AttendID = @AttendID", true,
                        pi.db.Param("@AttendID", OleDbType.Integer, AttendID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的考勤号不存在。", AttendID));
                    }
                }
            }

            public int StudentID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int StudentID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Student where StudentID = @StudentID", true,
                        pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("学号为{0}的学号不存在。", StudentID));
                    }
                }
            }

            /// <summary>
            /// TeacherID, UserID and AssistantID all look up the Users table by UserID and differ
            /// only in message wording. Any existing user ID therefore passes all three, whatever
            /// that user's role.
            /// </summary>
            public int TeacherID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int TeacherID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Users where UserID = @UserID", true,
                        pi.db.Param("@UserID", OleDbType.Integer, TeacherID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("工号为{0}的老师不存在。", TeacherID));
                    }
                }
            }

            public int UserID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int UserID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Users where UserID = @UserID", true,
                        pi.db.Param("@UserID", OleDbType.Integer, UserID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("工号为{0}的员工不存在。", UserID));
                    }
                }
            }

            public int AssistantID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int AssistantID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Users where UserID = @UserID", true,
                        pi.db.Param("@UserID", OleDbType.Integer, AssistantID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("工号为{0}的助教不存在。", AssistantID));
                    }
                }
            }

            public int CourseID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int CourseID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Course where CourseID = @CourseID", true,
                        pi.db.Param("@CourseID", OleDbType.Integer, CourseID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的课程不存在。", CourseID));
                    }
                }
            }

            public int SchoolID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int SchoolID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from School where SchoolID = @SchoolID", true,
                        pi.db.Param("@SchoolID", OleDbType.Integer, SchoolID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的校区不存在。", SchoolID));
                    }
                }
            }

            public int OtherFeeID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int OtherFeeID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from OtherFee where OtherFeeID = @OtherFeeID", true,
                        pi.db.Param("@OtherFeeID", OleDbType.Integer, OtherFeeID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的收费项不存在。", OtherFeeID));
                    }
                }
            }

            /// <summary>
            /// Same pattern against Commodity; StoCommodityID below checks a separate StoCommodity
            /// table with its own key.
            /// </summary>
            public int CommodityID
            {
                set
                {
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int CommodityID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from Commodity where CommodityID = @CommodityID", true,
                        pi.db.Param("@CommodityID", OleDbType.Integer, CommodityID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的商品不存在。", CommodityID));
                    }
                }
            }

            public int StoCommodityID
            {
                set
                {
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int StoCommodityID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from StoCommodity where StoCommodityID = @StoCommodityID", true,
                        pi.db.Param("@StoCommodityID", OleDbType.Integer, StoCommodityID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的商品与仓库记录不存在。", StoCommodityID));
                    }
                }
            }



            public int StuServiceID{
                set{
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int StuServiceID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from StuService where StuServiceID = @StuServiceID", true,
                        pi.db.Param("@StuServiceID", OleDbType.Integer, StuServiceID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的收费项处理记录不存在。", StuServiceID));
                    }
                }
            }

            public int CoursePriceID
            {
                set
                {
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int CoursePriceID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from CoursePrice where CoursePriceID = @CoursePriceID", true,
                        pi.db.Param("@CoursePriceID", OleDbType.Integer, CoursePriceID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的课程子价格不存在。", CoursePriceID));
                    }
                }
            }

            public int PayMethodID
            {
                set
                {
                    if (_fvt == ForeignKeyVerifyType.None) return;
                    int PayMethodID = value;
                    bool Exist = pi.db.isExist(_Comm, "Select Count(*) from PayMethod where PayMethodID = @PayMethodID", true,
                        pi.db.Param("@PayMethodID", OleDbType.Integer, PayMethodID));
                    if (!Exist)
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的收款方式不存在。", PayMethodID));
                    }
                }
            }

            

            /// <summary>
            /// Checks against a fixed list instead of the database: StringID parses the comma list,
            /// and Items.Contains decides membership. Values 1 through 12 pass, while 0 or 13 are
            /// reported. It runs even when _fvt is None and never uses _Comm.
            /// </summary>
            public int PaymentTypeID{
                set{
                    StringID sid = new StringID("1,2,3,4,5,6,7,8,9,10,11,12");
                    if (!sid.Items.Contains(value))
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的支付记录类型不存在。", value));
                    }
                }
            }



            /// <summary>
            /// Same fixed-list approach: only 1 to 5 are accepted, so 3 passes and 6 is reported.
            /// </summary>
            public int AtStateID{
                set{
                    StringID sid = new StringID("1,2,3,4,5");
                    if (!sid.Items.Contains(value))
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的考勤状态不存在。", value));
                    }
                }
            }

            /// <summary>
            /// Accepts only 3, 4, 5 and 6. The values 1 and 2 are reported even though they sit
            /// just below the accepted range.
            /// </summary>
            public int ChangeType{
                set{
                    StringID sid = new StringID("3,4,5,6");
                    if (!sid.Items.Contains(value))
                    {
                        ErrorManger.Throw(string.Format("编号为{0}的异动类型不存在。", value));
                    }
                }
            }

            #region 批量验证
            /// <summary>
            /// Batch check: a single query counts the Class rows whose ID appears in sid.Ids and
            /// compares that count with the number of parsed items. A list of 4 IDs where only 3
            /// exist gives 3 against 4 and is reported. The check passes only when the two numbers
            /// are equal, so it relies on sid.Ids and sid.Items describing the same IDs.
            /// </summary>
            public void Class(StringID sid)
            {
                if (_fvt == ForeignKeyVerifyType.None) return;
                // getValue returns an object, and the cast to int expects the count to come back
                // as a 32-bit integer.
                int Count = (int)pi.db.getValue(_Comm, "Select Count(ClassID) from Class where ClassID in (" + sid.Ids + ")");
                if (Count != sid.Items.Count)
                {
                    ErrorManger.Throw("非法班级集合，全部或部分班级不存在。");
                }
            }

            /// <summary>
            /// Same count-and-compare check against Classroom; one query covers the whole list
            /// instead of one query per ID.
            /// </summary>
            public void Classroom(StringID sid)
            {
                if (_fvt == ForeignKeyVerifyType.None) return;
                int Count = (int)pi.db.getValue(_Comm, "Select Count(ClassroomID) from Classroom where ClassroomID in (" + sid.Ids + ")");
                if (Count != sid.Items.Count)
                {
                    ErrorManger.Throw("非法教室集合，全部或部分教室不存在。");
                }
            }

            /// <summary>
            /// Same count-and-compare check against BillItem.
            /// </summary>
            public void BillItem(StringID sid)
            {
                if (_fvt == ForeignKeyVerifyType.None) return;
                int Count = (int)pi.db.getValue(_Comm, "Select Count(BillItemID) from BillItem where BillItemID in (" + sid.Ids + ")");
                if (Count != sid.Items.Count)
                {
                    ErrorManger.Throw("非法消费明细集合，全部或部分消费明细不存在。");
                }
            }

            /// <summary>
            /// Same count-and-compare check against StuClass.
            /// </summary>
            public void StuClass(StringID sid)
            {
                if (_fvt == ForeignKeyVerifyType.None) return;
                int Count = (int)pi.db.getValue(_Comm, "Select Count(StuClassID) from StuClass where StuClassID in (" + sid.Ids + ")");
                if (Count != sid.Items.Count)
                {
                    ErrorManger.Throw("非法选班集合，全部或部分选班不存在。");
                }
            }

            /// <summary>
            /// Checks the Users table, like the UserID setter, but for a whole list in one query.
            /// </summary>
            public void User(StringID sid)
            {
                if (_fvt == ForeignKeyVerifyType.None) return;
                int Count = (int)pi.db.getValue(_Comm, "Select Count(UserID) from Users where UserID in (" + sid.Ids + ")");
                if (Count != sid.Items.Count)
                {
                    ErrorManger.Throw("非法员工集合，全部或部分工号不存在。");
                }
            }
            #endregion


        }
    }

    /// <summary>
    /// Factory methods for schema-only tables. Each call builds a new instance, so filling one
    /// table never affects another.
    /// </summary>
    public class DataFrameworks
    {
        /// <summary>
        /// Row shape for sold bill items. Making BillItemID the primary key also makes that column
        /// reject nulls. Adding a second row with the same BillItemID raises a ConstraintException,
        /// and Rows.Find can locate a row by that key.
        /// </summary>
        public static DataTable BillSellFramework()
        {
            DataTable dt = new DataTable();
            // System.Type.GetType with these framework type names resolves to the same types as
            // typeof(int), typeof(string), and so on.
            dt.Columns.Add("BillItemID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductName", System.Type.GetType("System.String"));
            dt.Columns.Add("QType", System.Type.GetType("System.Int32")); //1 次数 2 节课 3 总课时
            dt.Columns.Add("UnitID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("UnitName", System.Type.GetType("System.String"));
            dt.Columns.Add("UnitPrice", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Amount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Discount", System.Type.GetType("System.Decimal")); //折扣
            dt.Columns.Add("ServiceID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("KeyID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductType", System.Type.GetType("System.Int32"));  //商品 课程 物品 其他
            dt.Columns.Add("ContinueReg", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceStart", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("ServiceEnd", System.Type.GetType("System.DateTime"));
            dt.PrimaryKey = new DataColumn[] {dt.Columns["BillItemID"]};
            return dt;
        }

        /// <summary>
        /// Outgoing variant of the sell table: it drops QType, KeyID and the service date range and
        /// adds SellID. BillItemID is again the primary key, so the same duplicate and null rules
        /// apply.
        /// </summary>
        public static DataTable BillOutFramework()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("BillItemID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductName", System.Type.GetType("System.String"));
            dt.Columns.Add("UnitID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("UnitName", System.Type.GetType("System.String"));
            dt.Columns.Add("UnitPrice", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Amount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Discount", System.Type.GetType("System.Decimal")); //折扣
            dt.Columns.Add("ServiceID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductType", System.Type.GetType("System.Int32"));  //商品 物品 
            dt.Columns.Add("ContinueReg", System.Type.GetType("System.Int32"));
            dt.Columns.Add("SellID", System.Type.GetType("System.Int32"));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["BillItemID"] };
            return dt;
        }

        /// <summary>
        /// Web variant of the sell table. It adds BillID as Int64, matching the long BillID checked
        /// above, plus TotalPrice and ServiceName. It is keyed on BillItemID like the other sell
        /// tables.
        /// </summary>
        public static DataTable WebBillSellFramework()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("BillItemID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductName", System.Type.GetType("System.String"));
            dt.Columns.Add("QType", System.Type.GetType("System.Int32")); //1 次数 2 节课 3 总课时
            dt.Columns.Add("BillID", System.Type.GetType("System.Int64"));
            dt.Columns.Add("UnitID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("UnitName", System.Type.GetType("System.String"));
            dt.Columns.Add("UnitPrice", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Amount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Discount", System.Type.GetType("System.Decimal")); //折扣
            dt.Columns.Add("TotalPrice", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("KeyID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceName", System.Type.GetType("System.String")); //课程包名
            dt.Columns.Add("ProductType", System.Type.GetType("System.Int32"));  //课时 物品 其他
            dt.Columns.Add("ContinueReg", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceStart", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("ServiceEnd", System.Type.GetType("System.DateTime"));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["BillItemID"] };
            return dt;
        }

        /// <summary>
        /// Wraps a single schedule table in a DataSet, so callers reach it as Tables[0]. Each row
        /// pairs a class and a weekly time slot with teacher, assistant and classroom IDs and their
        /// display names. No primary key is set, so duplicate rows are allowed.
        /// </summary>
        public static DataSet AutoCourseFramework()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("ClassID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("PeriodTimeID", System.Type.GetType("System.Int32")); 
            dt.Columns.Add("PeriodTimeName", System.Type.GetType("System.String")); 
            dt.Columns.Add("Minute", System.Type.GetType("System.Int32"));  
            dt.Columns.Add("Lessons", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Week", System.Type.GetType("System.Int32"));
            dt.Columns.Add("TeacherID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("TeacherName", System.Type.GetType("System.String")); 
            dt.Columns.Add("AssistantID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AssistantName", System.Type.GetType("System.String"));
            dt.Columns.Add("ClassroomID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ClassroomName", System.Type.GetType("System.String"));
            dt.Columns.Add("Subject", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// Unlike the sell and out tables, this one sets no primary key, so repeated or null
        /// BillItemID values are accepted. Amount is Int32 here, while the other bill tables
        /// declare it as Decimal.
        /// </summary>
        public static DataTable BillItemFramework()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("BillItemID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductType", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ProductName", System.Type.GetType("System.String"));
            dt.Columns.Add("QType", System.Type.GetType("System.Int32")); 
            dt.Columns.Add("BillID", System.Type.GetType("System.Int64"));
            dt.Columns.Add("UnitID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("UnitName", System.Type.GetType("System.String"));
            dt.Columns.Add("UnitPrice", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Discount", System.Type.GetType("System.Decimal")); //折扣
            dt.Columns.Add("TotalPrice", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Amount", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceID", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceName", System.Type.GetType("System.String")); //课程包名
            dt.Columns.Add("ContinueReg", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceStart", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("ServiceEnd", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("KeyID", System.Type.GetType("System.Int32"));
            return dt;
        }

       
    }
}
