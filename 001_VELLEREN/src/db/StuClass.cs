/*
 * Reads and writes student class selections (StuClass). Queries join Class, Course and Student,
 * and tie selections to bill items (BillItem) and lesson packages (StuCourse). InsertStuClassTran
 * checks for a duplicate first, reads the student name and unit price, and finds any package the
 * bill item produced. It then inserts the row, takes the new ID, links it through ServeStuClass
 * and syncs one-to-one classes through SyncClass. Last, it recounts class and student totals, all
 * on one transaction's command. UpdateLastBillItemID should run before UpdateStuClassQType, which
 * reads the LastBillItemID it sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using VELLEREN.Kernel;

namespace VELLEREN
{
    public partial class db
    {
        #region 选班
        /// <summary>
        /// 学员选班表
        /// </summary>
        public class StuClass
        {
            /// <summary>
            /// 选班及其班级、科目的字段
            /// </summary>
            /// <summary>
            /// 消费明细（BillItem）不是生成课时包的那条：生成课时包的明细 ServiceID 记的是课时包编号，不是选班编号
            /// </summary>
            internal const string NotPackageItem = "not exists (Select StuCourseID from StuCourse where StuCourse.StuCourseID = BillItem.ServiceID and StuCourse.BillItemID = BillItem.BillItemID)";

            /// <summary>
            /// The left join keeps selections whose class row is missing, with null class columns.
            /// Class.Lessons and CourseProgress are renamed so they do not clash with the
            /// same-named StuClass columns that StuClass.* brings.
            /// </summary>
            const string Fields = "Select StuClass.*, Class.CourseID, Class.CourseName, Class.ClassType, Class.TeacherID, Class.TeacherName, Class.HeadTeacherID, Class.TimeRule, Class.StartDate, Class.EndDate, Class.StuCount, Class.PlanCount, Class.Lessons as Class_Lessons, Class.CourseProgress as Class_CourseProgress from StuClass left join Class on StuClass.ClassID = Class.ClassID";

            /// <summary>
            /// 获取一条选班
            /// </summary>
            public static DataTable GetStuClass(int StuClassID)
            {
                // The result has zero or one row, since StuClassID is the key.
                return Query(Fields + " where StuClass.StuClassID = @StuClassID", Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 按主键名取选班：选班编号、学号、班级编号或消费明细编号（该明细续报的选班，或以它的课时包上课的选班）；含班级的课时 Class_Lessons、科目的计量单位 UnitID、班主任与学员的别名
            /// </summary>
            public static DataTable GetStuClass(int KeyID, KeyName Key)
            {
                string where;
                // Most cases use the single @KeyID parameter; the BillItemID case replaces this
                // array.
                OleDbParameter[] ps = { Param("@KeyID", OleDbType.Integer, KeyID) };
                switch (Key)
                {
                    case KeyName.StudentID: where = "StuClass.StudentID = @KeyID"; break;
                    case KeyName.ClassID: where = "StuClass.ClassID = @KeyID"; break;
                    case KeyName.BillItemID:
                        // 以课时包上课：课时包记下选班（StuCourse.StuClassID），或选班记下课时包（StuClass.StuCourseID，一对一开班只记这个）；
                        // 续报的明细记下选班（ServiceID），选班的 LastBillItemID 只记最近一条
                        where = "(StuClass.LastBillItemID = @KeyID or StuClass.StuClassID in (Select StuClassID from StuCourse where BillItemID = @KeyID2) or StuClass.StuCourseID in (Select StuCourseID from StuCourse where BillItemID = @KeyID3)"
                            + " or StuClass.StuClassID in (Select ServiceID from BillItem where BillItemID = @KeyID4 and ProductType = 1 and " + NotPackageItem + "))";
                        // Each of the four references gets its own parameter with the same value,
                        // listed in placeholder order, since OleDb binds by position.
                        ps = new OleDbParameter[] { ps[0], Param("@KeyID2", OleDbType.Integer, KeyID), Param("@KeyID3", OleDbType.Integer, KeyID), Param("@KeyID4", OleDbType.Integer, KeyID) };
                        break;
                    case KeyName.StuCourseID: where = "StuClass.StuCourseID = @KeyID"; break;
                    // StuClassID and any other KeyName value fall back to the selection number.
                    default: where = "StuClass.StuClassID = @KeyID"; break;
                }
                // Ordering by DateAndTime descending puts the newest selection first, so callers
                // taking row 0 get the latest.
                return Query("Select StuClass.*, Class.CourseID, Class.CourseName, Class.ClassType, Class.TeacherID, Class.TeacherName, Class.HeadTeacherID, Class.TimeRule, Class.StartDate, Class.EndDate, Class.Lessons as Class_Lessons, Course.UnitID, Course.UnitName, Student.Byname from ((StuClass left join Class on StuClass.ClassID = Class.ClassID) left join Course on Class.CourseID = Course.CourseID) left join Student on StuClass.StudentID = Student.StudentID where " + where + " order by StuClass.DateAndTime desc", ps);
            }

            /// <summary>
            /// 学员的选班（SchoolID 为选班所在校区，SchoolID、StudentID 为 0 时不限）
            /// </summary>
            public static DataTable GetStuClass(int SchoolID, int StudentID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                // Starting from 1 = 1 lets each filter be appended with " and". With both
                // arguments at 0 every selection is returned.
                string sql = Fields + " where 1 = 1";
                if (SchoolID > 0) { sql += " and StuClass.SchoolID = @SchoolID"; ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID)); }
                if (StudentID > 0) { sql += " and StuClass.StudentID = @StudentID"; ps.Add(Param("@StudentID", OleDbType.Integer, StudentID)); }
                // Parameters are added in the same order as their placeholders, which positional
                // binding needs.
                return Query(sql + " order by StuClass.DateAndTime desc", ps.ToArray());
            }

            /// <summary>
            /// 学员在某科目班级中的选班；normalState 为 true 时只取在读（ScStateID = 1）的
            /// </summary>
            public static DataTable GetStuClass(int CourseID, int StudentID, bool normalState)
            {
                // With normalState false, every state is returned.
                return Query(Fields + " where Class.CourseID = @CourseID and StuClass.StudentID = @StudentID" + (normalState ? " and StuClass.ScStateID = 1" : "") + " order by StuClass.DateAndTime desc",
                    Param("@CourseID", OleDbType.Integer, CourseID),
                    Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 学员所在的班级：选班的各列，班级的列以 c_ 开头
            /// </summary>
            public static DataTable GetClasses(int StudentID)
            {
                // The comma join acts as an inner join, so selections without an existing class
                // are left out, unlike the Fields queries.
                return Query("Select StuClass.*, Class.TeacherID as c_TeacherID, Class.TeacherName as c_TeacherName, Class.HeadTeacherID as c_HeadTeacherID, Class.HeadTeacherName as c_HeadTeacherName, Class.ClassType as c_ClassType, Class.Lessons as c_Lessons, Class.CourseProgress as c_Progress, Class.ArrangeLessons as c_Arrange, Class.TimeRule as c_TimeRule, Class.StartDate as c_StartDate, Class.EndDate as c_EndDate, Class.CourseID as c_CourseID, Class.CourseName as c_CourseName, Class.ClassroomID as c_ClassroomID, Class.ClassroomName as c_ClassroomName, Class.SchoolID as c_SchoolID, Class.SchoolName as c_SchoolName from StuClass, Class where StuClass.ClassID = Class.ClassID and StuClass.StudentID = @StudentID order by StuClass.DateAndTime desc",
                    Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 选班所在的班级
            /// </summary>
            public static DataTable GetClass(int StuClassID)
            {
                return Query("Select Class.* from Class, StuClass where Class.ClassID = StuClass.ClassID and StuClass.StuClassID = @StuClassID",
                    Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 校区开设某科目的班级数（校区为 0 时不限）
            /// </summary>
            public static int GetClassCount(int SchoolID, int CourseID)
            {
                // A SchoolID of 0 or below drops the school filter and counts across all schools.
                if (SchoolID > 0)
                    return getInt("Select count(*) from Class where CourseID = @CourseID and SchoolID = @SchoolID", true,
                        Param("@CourseID", OleDbType.Integer, CourseID), Param("@SchoolID", OleDbType.Integer, SchoolID));
                return getInt("Select count(*) from Class where CourseID = @CourseID", true, Param("@CourseID", OleDbType.Integer, CourseID));
            }

            /// <summary>
            /// 选班所对应的消费：金额 Price、优惠 Fav、平均单价 Avg_UnitPrice、数量 Amo
            /// </summary>
            public static DataTable GetBillItem(int StuClassID)
            {
                // ISNULL turns an empty set into zeros. For items 10 × 100 and 5 × 120 this gives
                // Price 1600, Avg_UnitPrice 110 and Amo 15.
                return Query("Select ISNULL(sum(UnitPrice * Amount), 0) as Price, ISNULL(sum(Discount), 0) as Fav, ISNULL(avg(UnitPrice), 0) as Avg_UnitPrice, ISNULL(sum(Amount), 0) as Amo from BillItem where ServiceID = @StuClassID and ProductType = 1",
                    Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 选班已转入的金额（异动的 IntoAccount 之和）
            /// </summary>
            public static DataTable GetChange(int StuClassID)
            {
                // Only changes where this selection is the receiving side (NewStuClassID) are
                // summed; Lessons moved in are returned too.
                return Query("Select ISNULL(sum(IntoAccount), 0) as IntoAccount, ISNULL(sum(Lessons), 0) as Lessons from Change where NewStuClassID = @StuClassID",
                    Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 能否把选班改到另一个班级：1 已上过课，2 学员已在目标班级，0 可以
            /// </summary>
            public static int accNewClass(int StuClassID, int ClassID)
            {
                // Attendance is checked first, so 1 is returned even when the second condition
                // also holds.
                if (getInt("Select count(*) from Attend where StuClassID = @StuClassID", true, Param("@StuClassID", OleDbType.Integer, StuClassID)) > 0)
                    return 1;
                // The selection itself is excluded, so naming its current class gives 0.
                // @StuClassID2 repeats the ID for the subquery because binding is positional.
                if (getInt("Select count(*) from StuClass where ClassID = @ClassID and StuClassID <> @StuClassID and StudentID = (Select StudentID from StuClass where StuClassID = @StuClassID2)", true,
                    Param("@ClassID", OleDbType.Integer, ClassID), Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@StuClassID2", OleDbType.Integer, StuClassID)) > 0)
                    return 2;
                return 0;
            }

            /// <summary>
            /// 把选班的最后消费明细改为为它服务的最新一条（生成课时包的明细 ServiceID 记的是课时包编号，不算）
            /// </summary>
            public static void UpdateLastBillItemID(int StuClassID)
            {
                // With serving items 40 and 52 the result is 52. Package-creating items are
                // skipped, and with no match the value becomes 0.
                exc("Update StuClass set LastBillItemID = ISNULL((Select max(BillItemID) from BillItem where ServiceID = @ServiceID and ProductType = 1"
                    + " and " + NotPackageItem + "), 0) where StuClassID = @StuClassID",
                    Param("@ServiceID", OleDbType.Integer, StuClassID), Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 按最后消费明细的计量单位修正选班的计量方式 QType
            /// </summary>
            public static void UpdateStuClassQType(int StuClassID)
            {
                // When LastBillItemID matches no item, for example 0, the subquery is null and
                // QType keeps its current value.
                exc("Update StuClass set QType = ISNULL((Select UnitID from BillItem where BillItem.BillItemID = StuClass.LastBillItemID), QType) where StuClassID = @StuClassID",
                    Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 修改续报标志
            /// </summary>
            public static bool UpdateContinueReg(int ContinueReg, int StuClassID)
            {
                // False means no row has that StuClassID.
                return exc("Update StuClass set ContinueReg = @ContinueReg where StuClassID = @StuClassID",
                    Param("@ContinueReg", OleDbType.Integer, ContinueReg), Param("@StuClassID", OleDbType.Integer, StuClassID)) > 0;
            }

            /// <summary>
            /// 按消费明细为学员选班，SyncLessons、SyncTime 记为选班的 SyncClassLessons、SyncClassTime；为 1 时把一对一班级的课时、结课日期同步为本选班的，返回选班编号
            /// </summary>
            public static int InsertStuClassTran(int BillItemID, int StudentID, int ClassID, string ClassName, string DateAndTime, int QType, int Lessons, object ExpiryDate, int SyncLessons, int SyncTime, int ScStateID, int ContinueReg, string Remark, int SchoolID, string SchoolName, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                // Lessons is widened to decimal, and DBNull CourseProgress is stored as 0.
                return InsertStuClassTran(BillItemID, StudentID, ClassID, ClassName, DateAndTime, QType, (decimal)Lessons, ExpiryDate, SyncLessons, SyncTime, ScStateID, DBNull.Value, ContinueReg, Remark, SchoolID, SchoolName, PostSchoolID, PostSchoolName, UserID, TrueName);
            }

            /// <summary>
            /// 按消费明细为学员选班，并记下已上课时 CourseProgress（DBNull 为 0），明细已生成课时包时选班以它上课；返回选班编号
            /// </summary>
            public static int InsertStuClassTran(int BillItemID, int StudentID, int ClassID, string ClassName, string DateAndTime, int QType, decimal Lessons, object ExpiryDate, int SyncLessons, int SyncTime, int ScStateID, object CourseProgress, int ContinueReg, string Remark, int SchoolID, string SchoolName, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                return RunTran(Comm =>
                {
                    // The duplicate check runs before any write and throws, so a student can hold
                    // only one selection per class through this path.
                    if (getInt(Comm, "Select count(*) from StuClass where StudentID = @StudentID and ClassID = @ClassID", true, Param("@StudentID", OleDbType.Integer, StudentID), Param("@ClassID", OleDbType.Integer, ClassID)) > 0)
                        throw new Exception(string.Format("学员已在班号为{0}的班级中。", ClassID));
                    // The student's name is copied into the selection row.
                    string StudentName = GetValue(Comm, "Student", "StudentName", "StudentID", StudentID).ToString();
                    // UnitPrice is 0 when BillItemID is 0 or below, or when the lookup returns
                    // null.
                    decimal UnitPrice = BillItemID > 0 ? Convert.ToDecimal(getValue(Comm, "Select UnitPrice from BillItem where BillItemID = @BillItemID", true, Param("@BillItemID", OleDbType.Integer, BillItemID)) ?? 0m) : 0m;
                    // 明细已生成课时包（前台买课不选班）：同开单选班（StuBuyManager.AddClass），选班以这个课时包上课，明细仍记课时包，选班不记消费明细
                    int StuCourseID = BillItemStuCourseID(Comm, BillItemID);
                    // LastBillItemID is stored as 0 when a package exists, so the selection
                    // reaches that bill item only through the package.
                    exc(Comm, "Insert into StuClass(StuCourseID, StudentID, StudentName, UnitPrice, ClassID, ClassName, DateAndTime, ExpiryDate, QType, Lessons, CourseProgress, ScStateID, ContinueReg, LastBillItemID, Remark, SchoolID, SchoolName, PostSchoolID, PostSchoolName, UserID, TrueName, SyncClassLessons, SyncClassTime)" +
                        "values(@StuCourseID, @StudentID, @StudentName, @UnitPrice, @ClassID, @ClassName, @DateAndTime, @ExpiryDate, @QType, @Lessons, @CourseProgress, @ScStateID, @ContinueReg, @LastBillItemID, @Remark, @SchoolID, @SchoolName, @PostSchoolID, @PostSchoolName, @UserID, @TrueName, @SyncClassLessons, @SyncClassTime)", true,
                        Param("@StuCourseID", OleDbType.Integer, StuCourseID),
                        Param("@StudentID", OleDbType.Integer, StudentID),
                        Param("@StudentName", OleDbType.VarWChar, 50, StudentName),
                        Param("@UnitPrice", OleDbType.Currency, UnitPrice),
                        Param("@ClassID", OleDbType.Integer, ClassID),
                        Param("@ClassName", OleDbType.VarWChar, 100, ClassName),
                        Param("@DateAndTime", OleDbType.DBTimeStamp, DateAndTime),
                        Param("@ExpiryDate", OleDbType.DBTimeStamp, ExpiryDate ?? DBNull.Value),
                        Param("@QType", OleDbType.Integer, QType),
                        Param("@Lessons", OleDbType.Currency, Lessons),
                        Param("@CourseProgress", OleDbType.Currency, CourseProgress == null || Convert.IsDBNull(CourseProgress) ? 0m : Convert.ToDecimal(CourseProgress)),
                        Param("@ScStateID", OleDbType.Integer, ScStateID),
                        Param("@ContinueReg", OleDbType.Integer, ContinueReg),
                        Param("@LastBillItemID", OleDbType.Integer, StuCourseID > 0 ? 0 : BillItemID),
                        Param("@Remark", OleDbType.VarWChar, 500, Remark),
                        Param("@SchoolID", OleDbType.Integer, SchoolID),
                        Param("@SchoolName", OleDbType.VarWChar, 50, SchoolName),
                        Param("@PostSchoolID", OleDbType.Integer, PostSchoolID),
                        Param("@PostSchoolName", OleDbType.VarWChar, 50, PostSchoolName),
                        Param("@UserID", OleDbType.Integer, UserID),
                        Param("@TrueName", OleDbType.VarWChar, 50, TrueName),
                        Param("@SyncClassLessons", OleDbType.Integer, SyncLessons),
                        Param("@SyncClassTime", OleDbType.Integer, SyncTime));
                    // The new ID is taken as the largest StuClassID within the same transaction,
                    // and the linking steps below need it.
                    int StuClassID = GetMaxID(Comm, "StuClass", "StuClassID");
                    // This runs after the insert because both branches write the new StuClassID
                    // into another table.
                    ServeStuClass(Comm, BillItemID, StuCourseID, StuClassID, ClassName);
                    SyncClass(Comm, ClassID, Lessons, ExpiryDate, SyncLessons, SyncTime);
                    // The recounts come last so they include the new row.
                    ProgressManager.Recount_ClassStuCount(Comm, ClassID);
                    ProgressManager.Recount_StuClassCount(Comm, StudentID);
                    ProgressManager.Recount_LastClassName(Comm, StudentID);
                    return StuClassID;
                });
            }

            /// <summary>
            /// 消费明细生成的课时包（前台买课不选班时生成）的编号，没有为 0
            /// </summary>
            internal static int BillItemStuCourseID(OleDbCommand Comm, int BillItemID)
            {
                // The query is skipped for BillItemID of 0 or below.
                return BillItemID > 0 ? getInt(Comm, "Select StuCourseID from StuCourse where BillItemID = @BillItemID", true, Param("@BillItemID", OleDbType.Integer, BillItemID)) : 0;
            }

            /// <summary>
            /// 消费明细服务于选班：明细已生成课时包 StuCourseID 时，课时包归此选班、只供本班（本班课程），选班的课时、单价、到期日按课时包重算，明细仍记课时包；
            /// 否则明细记为服务于此选班
            /// </summary>
            internal static void ServeStuClass(OleDbCommand Comm, int BillItemID, int StuCourseID, int StuClassID, string ClassName)
            {
                // A package takes priority: the bill item is left as it is and the package is
                // moved to this selection.
                if (StuCourseID > 0)
                {
                    exc(Comm, "Update StuCourse set StuClassID = @StuClassID, ClassName = @ClassName, UseScope = @UseScope where StuCourseID = @StuCourseID", true,
                        Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@ClassName", OleDbType.VarWChar, 100, ClassName),
                        Param("@UseScope", OleDbType.Integer, (int)StuCourseScope.本班课程), Param("@StuCourseID", OleDbType.Integer, StuCourseID));
                    // Runs after the package points at the selection, so the refresh sees it.
                    StuCourseManager.Refresh_StuClassCourse(Comm, StuClassID);
                }
                else if (BillItemID > 0)
                    exc(Comm, "Update BillItem set ServiceID = @ServiceID, ServiceState = 1 where BillItemID = @BillItemID", true,
                        Param("@ServiceID", OleDbType.Integer, StuClassID), Param("@BillItemID", OleDbType.Integer, BillItemID));
            }

            /// <summary>
            /// 一对一班级（ClassType 1）随选班同步课时与结课日期；班课勾选同步时是选班随班级（ProgressManager），班级不改
            /// </summary>
            internal static void SyncClass(OleDbCommand Comm, int ClassID, decimal Lessons, object ExpiryDate, int SyncLessons, int SyncTime)
            {
                // ClassType = 1 in the where clause means group classes are never changed, even
                // with the flag at 1.
                if (SyncLessons == 1)
                    exc(Comm, "Update Class set Lessons = @Lessons where ClassID = @ClassID and ClassType = 1", true,
                        Param("@Lessons", OleDbType.Currency, Lessons), Param("@ClassID", OleDbType.Integer, ClassID));
                if (SyncTime == 1)
                    exc(Comm, "Update Class set EndDate = @EndDate where ClassID = @ClassID and ClassType = 1", true,
                        Param("@EndDate", OleDbType.DBTimeStamp, ExpiryDate ?? DBNull.Value), Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 修改选班（班级、日期、计量方式、课时、有效期、状态、续报、校区、录入员）
            /// </summary>
            public static bool UpdateStuClassTran(int StudentID, int ClassID, string ClassName, string DateAndTime, int QType, int Lessons, object ExpiryDate, int SyncLessons, int SyncTime, int ScStateID, int ContinueReg, string Remark, int SchoolID, string SchoolName, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, int StuClassID)
            {
                return RunTran(Comm =>
                {
                    // The old class is read before the update so both classes can be recounted
                    // when the selection moves.
                    int OldClassID = Convert.ToInt32(GetValue(Comm, "StuClass", "ClassID", "StuClassID", StuClassID));
                    // StudentID is part of the condition, so no row changes when the selection
                    // belongs to a different student.
                    exc(Comm, "Update StuClass set ClassID = @ClassID, ClassName = @ClassName, DateAndTime = @DateAndTime, QType = @QType, Lessons = @Lessons, ExpiryDate = @ExpiryDate, ScStateID = @ScStateID, ContinueReg = @ContinueReg, Remark = @Remark, SchoolID = @SchoolID, SchoolName = @SchoolName, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName, UserID = @UserID, TrueName = @TrueName, SyncClassLessons = @SyncClassLessons, SyncClassTime = @SyncClassTime where StuClassID = @StuClassID and StudentID = @StudentID", true,
                        Param("@ClassID", OleDbType.Integer, ClassID),
                        Param("@ClassName", OleDbType.VarWChar, 100, ClassName),
                        Param("@DateAndTime", OleDbType.DBTimeStamp, DateAndTime),
                        Param("@QType", OleDbType.Integer, QType),
                        Param("@Lessons", OleDbType.Currency, (decimal)Lessons),
                        Param("@ExpiryDate", OleDbType.DBTimeStamp, ExpiryDate ?? DBNull.Value),
                        Param("@ScStateID", OleDbType.Integer, ScStateID),
                        Param("@ContinueReg", OleDbType.Integer, ContinueReg),
                        Param("@Remark", OleDbType.VarWChar, 500, Remark),
                        Param("@SchoolID", OleDbType.Integer, SchoolID),
                        Param("@SchoolName", OleDbType.VarWChar, 50, SchoolName),
                        Param("@PostSchoolID", OleDbType.Integer, PostSchoolID),
                        Param("@PostSchoolName", OleDbType.VarWChar, 50, PostSchoolName),
                        Param("@UserID", OleDbType.Integer, UserID),
                        Param("@TrueName", OleDbType.VarWChar, 50, TrueName),
                        Param("@SyncClassLessons", OleDbType.Integer, SyncLessons),
                        Param("@SyncClassTime", OleDbType.Integer, SyncTime),
                        Param("@StuClassID", OleDbType.Integer, StuClassID),
                        Param("@StudentID", OleDbType.Integer, StudentID));
                    SyncClass(Comm, ClassID, Lessons, ExpiryDate, SyncLessons, SyncTime);
                    ProgressManager.Recount_ClassStuCount(Comm, ClassID);
                    // The old class is recounted only when the class changed, since otherwise
                    // ClassID was already recounted.
                    if (OldClassID != ClassID) ProgressManager.Recount_ClassStuCount(Comm, OldClassID);
                    ProgressManager.Recount_LastClassName(Comm, StudentID);
                    return true;
                });
            }

            /// <summary>
            /// 修改选班的评价：成绩 Score～Score5、评价日期、证书名称与编号、评语、等级（日期为 DBNull 时全部清空）
            /// </summary>
            public static void UpdateStuClassTran(object Score, object Score1, object Score2, object Score3, object Score4, object Score5, object OpinionDate, object CertName, object CertNumber, object Opinion, object Grade, int StuClassID)
            {
                // Null arguments are written as DBNull, so any field passed as null is cleared.
                RunTran(Comm => exc(Comm, "Update StuClass set Score = @Score, Score1 = @Score1, Score2 = @Score2, Score3 = @Score3, Score4 = @Score4, Score5 = @Score5, OpinionDate = @OpinionDate, CertName = @CertName, CertNumber = @CertNumber, Opinion = @Opinion, Grade = @Grade where StuClassID = @StuClassID", true,
                    Param("@Score", OleDbType.Currency, Score ?? DBNull.Value),
                    Param("@Score1", OleDbType.Currency, Score1 ?? DBNull.Value),
                    Param("@Score2", OleDbType.Currency, Score2 ?? DBNull.Value),
                    Param("@Score3", OleDbType.Currency, Score3 ?? DBNull.Value),
                    Param("@Score4", OleDbType.Currency, Score4 ?? DBNull.Value),
                    Param("@Score5", OleDbType.Currency, Score5 ?? DBNull.Value),
                    Param("@OpinionDate", OleDbType.DBTimeStamp, OpinionDate ?? DBNull.Value),
                    Param("@CertName", OleDbType.VarWChar, 100, CertName ?? DBNull.Value),
                    Param("@CertNumber", OleDbType.VarWChar, 50, CertNumber ?? DBNull.Value),
                    Param("@Opinion", OleDbType.VarWChar, 2000, Opinion ?? DBNull.Value),
                    Param("@Grade", OleDbType.VarWChar, 20, Grade ?? DBNull.Value),
                    Param("@StuClassID", OleDbType.Integer, StuClassID)));
            }

            /// <summary>
            /// 删除学员选班（StuClassManager.DeleteStuClassTran）
            /// </summary>
            public static bool DeleteStuClassTran(int StudentID, int StuClassID)
            {
                // The whole delete is handed to StuClassManager, which returns the result.
                return StuClassManager.DeleteStuClassTran(StudentID, StuClassID);
            }
        }
        #endregion
    }
}
