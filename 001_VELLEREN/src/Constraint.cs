/*
 * Checks whether a record can be removed, and copies renamed display names into the tables that
 * hold them, all through one OleDbCommand the caller passes in. The Del methods describe each
 * dependent table as a '∫'-separated entry and hand the list to ExeDelete. ExeDelete only counts
 * matching rows and throws one exception that names every table still referring to the ID; none of
 * these methods issues a Delete. The Update methods read the stored name with GetValue and, only
 * when it differs, pass table/ID column/name column entries to ExeUpdate, which rewrites the
 * copies. Each method replaces Comm.CommandText and its parameters, so any connection or
 * transaction on the command belongs to the caller.
 */
using System;
using System.Collections.Generic;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN
{
    public partial class db
    {
        public partial class Constraint
        {
            /// <summary>
            /// Collects the ID of every stock row in the storeroom and runs the stock dependency
            /// check on each. The first stock row with dependents makes DelStoCommodity throw, so
            /// reaching the return means none of them has any. StoreroomID goes into the SQL text
            /// as an int, so no parameter is needed for this select.
            /// </summary>
            public static bool DelStoreroom_StoCommodity(System.Data.OleDb.OleDbCommand Comm, int StoreroomID)
            {
                // The IDs are buffered here before any check runs because the checks reuse Comm,
                // and OleDb can't run another query on it while this reader is still open.
                StringID sids = new StringID();
                Comm.CommandText = "Select StoCommodityID from StoCommodity where StoreroomID=" + StoreroomID ;
                System.Data.OleDb.OleDbDataReader reader = Comm.ExecuteReader();
                while (reader.Read())
                {
                    // The cast requires StoCommodityID to come back as a 32-bit integer; any other
                    // numeric type throws InvalidCastException.
                    sids.Items.Add((int)reader[0]);
                }
                // The reader must be closed before the loop below executes further commands on the
                // same connection.
                reader.Close();
                foreach (int StoCommodityID in sids.Items)
                {
                    DelStoCommodity(Comm, StoCommodityID);
                }
                return true;

            }



            #region 供应商
            /// <summary>
            /// A provider is blocked while any Batch row carries its ProviderID. The first segment
            /// of each entry is only the label shown in the error message.
            /// </summary>
            public static bool DelProvider(System.Data.OleDb.OleDbCommand Comm, int ProviderID)
            {
                List<string> tables = new List<string>();
                tables.Add("进书信息∫Batch∫ProviderID");
                return ExeDelete(Comm, tables, ProviderID);
            }
            #endregion

            #region 商品
            /// <summary>
            /// BillItem rows count only with ProductType=8, the same type UpdateCommodity uses for
            /// commodity lines, so an equal ProductID under another type doesn't block. The result
            /// of ExeDelete can be ignored because it either returns true or throws. The
            /// commodity's stock rows are then checked one by one.
            /// </summary>
            public static bool DelCommodity(System.Data.OleDb.OleDbCommand Comm, int CommodityID)
            {
                List<string> tables = new List<string>();
                tables.Add("消费明细表∫BillItem∫ProductID∫ProductType=8");
                tables.Add("进货明细表∫BatchItem∫CommodityID");
                tables.Add("盘点表∫Scrapped∫CommodityID");
                tables.Add("领用表∫UseCommodity∫CommodityID");
                ExeDelete(Comm, tables, CommodityID);
                return DelCommodity_StoCommodity(Comm, CommodityID);
            }
            #endregion

            #region 商品库存
            /// <summary>
            /// Same pattern as DelStoreroom_StoCommodity, but it selects stock rows by CommodityID.
            /// A commodity with no stock rows passes with only this select.
            /// </summary>
            public static bool DelCommodity_StoCommodity(System.Data.OleDb.OleDbCommand Comm, int CommodityID)
            {
                StringID sids = new StringID();
                Comm.CommandText = "Select StoCommodityID from StoCommodity where CommodityID=" + CommodityID;
                System.Data.OleDb.OleDbDataReader reader = Comm.ExecuteReader();
                while (reader.Read())
                {
                    sids.Items.Add((int)reader[0]);
                }
                reader.Close();
                foreach (int StoCommodityID in sids.Items)
                {
                    DelStoCommodity(Comm, StoCommodityID);
                }
                return true;

            }

            /// <summary>
            /// Checks the six tables that can refer to a single stock row. All six are counted
            /// before ExeDelete throws, so the message names each one that has rows.
            /// </summary>
            public static bool DelStoCommodity(System.Data.OleDb.OleDbCommand Comm, int StoCommodityID)
            {
                List<string> tables = new List<string>();

                tables.Add("进货明细表∫BatchItem∫StoCommodityID");

                // Here the BillItem match is on ServiceID together with ProductType=8, not on
                // ProductID as in DelCommodity.
                tables.Add("消费明细表∫BillItem∫ServiceID∫ProductType=8");

                tables.Add("积分表∫PointExchange∫StoCommodityID");

                tables.Add("盘点表∫Scrapped∫StoCommodityID");

                tables.Add("调拨表∫TuneOut∫StoCommodityID");
                
                tables.Add("领用表∫UseCommodity∫StoCommodityID");

                return ExeDelete(Comm, tables, StoCommodityID);
            }
            #endregion

            #region 商品类别
            /// <summary>
            /// A commodity type can't be removed while any Commodity row still points to it.
            /// </summary>
            public static bool DelCommodityType(System.Data.OleDb.OleDbCommand Comm, int CommodityTypeID)
            {
                List<string> tables = new List<string>();
                tables.Add("商品表∫Commodity∫CommodityTypeID");
                return ExeDelete(Comm, tables, CommodityTypeID);
            }
            #endregion

            #region 消费明细项
            public static bool DelBillItem(System.Data.OleDb.OleDbCommand Comm, int BillItemID)
            {
                List<string> tables = new List<string>();
                // Lesson packages tied to the bill item block only once lessons were consumed or
                // returned. The parentheses keep the or inside the extra condition, giving "where
                // BillItemID = @ID  and (ConsumeLessons>0 or BackLessons>0)".
                tables.Add("课时包表∫StuCourse∫BillItemID∫(ConsumeLessons>0 or BackLessons>0)");
                tables.Add("收费项表∫StuService∫BillItemID");
                return ExeDelete(Comm, tables, BillItemID);
            }
            #endregion

            #region 其它费
            /// <summary>
            /// Returns true without any query, so every OtherFeeUnitID passes.
            /// </summary>
            public static bool DelOtherFeeUnit(System.Data.OleDb.OleDbCommand Comm, int OtherFeeUnitID)
            {//没有依赖项了。
                return true;
            }
            #endregion
          
            private static bool ExeDelete(System.Data.OleDb.OleDbCommand Comm, List<string> list, int ID)
            {
                if(list.Count>0)
                {
                    // The parameter is set once and reused by every query in the loop. Clearing
                    // first drops whatever an earlier call on the same command left, because OleDb
                    // binds parameters by position, not by name.
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = ID;
                }

                string msg = null;
                for (int i = 0; i < list.Count; i++)
                {
                    // Entries need three or four segments to produce a query.
                    string[] args = list[i].Split('∫');
                    string sql = "";
                    if (args.Length == 3)
                    {
                        sql = string.Format("Select Count(*) From {0} where {1} = @ID", args[1], args[2]);
                    }
                    else if(args.Length == 4)
                    {
                        sql = string.Format("Select Count(*) From {0} where {1} = @ID {2}", args[1], args[2],string.IsNullOrEmpty(args[3])?"":" and "+args[3]);
                    }
                    Comm.CommandText = sql;
                    // Count(*) must come back as an Int32 for this unboxing cast to succeed.
                    int c = (int)Comm.ExecuteScalar();
                    if (c > 0)
                    {
                        // msg starts as null and string concatenation treats null as empty, so msg
                        // stays null only while every count is zero. Each table with rows appends
                        // one formatted piece with its label, table, column and count.
                        msg += string.Format(Rs.Messages.依赖此记录, args[0], args[1], args[2], c);
                    }
                }
                if (msg != null)
                {
                    // All blocking tables are reported in one exception wrapped in the 破坏数据完整性
                    // message. The "Send" entry set to false travels in its Data for whoever
                    // catches it.
                    System.Exception ex = new Exception(string.Format(Rs.Messages.破坏数据完整性, msg));
                    ex.Data.Add("Send", false);
                    throw ex;
                }
                return true;
            }

            private static bool ExeDelete(System.Data.OleDb.OleDbCommand Comm, List<string> list, long ID)
            {
                if(list.Count>0)
                {
                    Comm.Parameters.Clear();
                    // As in the int overload, the single parameter is shared by all queries in the
                    // loop.
                    Comm.Parameters.Add("@ID", System.Data.OleDb.OleDbType.BigInt).Value = ID;
                }

                string msg = null;
                for (int i = 0; i < list.Count; i++)
                {
                    string[] args = list[i].Split('∫');
                    string sql = "";
                    if(args.Length==3)
                    {
                        sql = string.Format("Select Count(*) From {0} where {1} = @ID", args[1], args[2]);
                    }
                    else if(args.Length==4)
                    {
                        sql = string.Format("Select Count(*) From {0} where {1} = @ID {2}", args[1], args[2], string.IsNullOrEmpty(args[3])?"":" and "+args[3]);
                    }
                    Comm.CommandText = sql;
                    int c = (int)Comm.ExecuteScalar();
                    if (c > 0)
                    {
                        msg += string.Format(Rs.Messages.依赖此记录, args[0], args[1], args[2], c);
                    }
                }
                if (msg != null)
                {
                    System.Exception ex = new Exception(string.Format(Rs.Messages.破坏数据完整性, msg));
                    ex.Data.Add("Send", false);
                    throw ex;
                }
                return true;
            }

            private static bool ExeDelete(System.Data.OleDb.OleDbCommand Comm, List<string> list, string ID)
            {
                if(list.Count>0)
                {
                    Comm.Parameters.Clear();
                    // No size is given here, unlike the name parameters in ExeUpdate.
                    Comm.Parameters.Add("@ID", System.Data.OleDb.OleDbType.VarChar).Value = ID;
                }
                string msg = null;
                for (int i = 0; i < list.Count; i++)
                {
                    string[] args = list[i].Split('∫');
                    string sql = "";
                    if (args.Length == 3)
                    {
                        sql = string.Format("Select Count(*) From {0} where {1} = @ID", args[1], args[2]);
                    }
                    else if (args.Length == 4)
                    {
                        sql = string.Format("Select Count(*) From {0} where {1} = @ID {2}", args[1], args[2], string.IsNullOrEmpty(args[3])?"":" and "+args[3]);
                    }
                    Comm.CommandText = sql;
                    int c = (int)Comm.ExecuteScalar();
                    if (c > 0)
                    {
                        msg += string.Format(Rs.Messages.依赖此记录, args[0], args[1], args[2], c);
                    }
                }
                if (msg != null)
                {
                    System.Exception ex = new Exception(string.Format(Rs.Messages.破坏数据完整性, msg));
                    ex.Data.Add("Send", false);
                    throw ex;
                }
                return true;
            }

            #region 潜在课程
            /// <summary>
            /// Blocks removal while any Potential row refers to the course ID.
            /// </summary>
            public static bool DelPotCourse(System.Data.OleDb.OleDbCommand Comm, int CourseID)
            {
                List<string> tables = new List<string>();
                tables.Add("咨询表∫Potential∫CourseID");
                return ExeDelete(Comm, tables, CourseID);
            }
            #endregion

            #region 学员状态
            /// <summary>
            /// A status is in use if either Potential or Reply rows carry it. Both are counted, so
            /// the message can name both tables.
            /// </summary>
            public static bool DelStatus(System.Data.OleDb.OleDbCommand Comm, int StatusID)
            {
                List<string> tables = new List<string>();
                tables.Add("咨询表∫Potential∫StatusID");
                tables.Add("回访表∫Reply∫StatusID");
                return ExeDelete(Comm, tables, StatusID);
            }
            #endregion

            #region 原因
            /// <summary>
            /// Same two tables as DelStatus, matched on StatusReasonID.
            /// </summary>
            public static bool DelStatusReason(System.Data.OleDb.OleDbCommand Comm, int StatusReasonID)
            {
                List<string> tables = new List<string>();
                tables.Add("咨询信息∫Potential∫StatusReasonID");
                tables.Add("潜在回访信息∫Reply∫StatusReasonID");
                return ExeDelete(Comm, tables, StatusReasonID);
            }
            #endregion

            #region 报表数据集
            /// <summary>
            /// A report dataset is blocked by any Report row that uses it.
            /// </summary>
            public static bool DelDataSet(System.Data.OleDb.OleDbCommand Comm, int DataSetID)
            {
                List<string> tables = new List<string>();
                tables.Add("报表∫Report∫DataSetID");
                return ExeDelete(Comm, tables, DataSetID);
            }
            #endregion

            #region 学员类型
            /// <summary>
            /// Student rows link to the role through their StudentType column, so that column is
            /// compared with StuRoleID.
            /// </summary>
            public static bool DelStuRole(System.Data.OleDb.OleDbCommand Comm, int StuRoleID)
            {
                List<string> tables = new List<string>();
                tables.Add("学员表∫Student∫StudentType");
                return ExeDelete(Comm, tables, StuRoleID);
            }
            #endregion

            #region 课时包
            /// <summary>
            /// A lesson package is blocked by attendance rows or returned-lesson rows that
            /// reference it.
            /// </summary>
            public static bool DelStuCourse(System.Data.OleDb.OleDbCommand Comm, int StuCourseID)
            {
                List<string> tables = new List<string>();
                tables.Add("考勤表∫Attend∫StuCourseID");
                tables.Add("退课表∫BackLessons∫StuCourseID");
                return ExeDelete(Comm, tables, StuCourseID);
            }
            #endregion

            #region 中心
            /// <summary>
            /// Compares the stored school name with the new one and, when they differ, rewrites the
            /// copied name in every listed table; an unchanged name costs a single lookup. The
            /// comparison is ordinal, so a change of letter case alone still triggers the rewrite.
            /// </summary>
            public static void UpdateSchool(System.Data.OleDb.OleDbCommand Comm, int SchoolID, string SchoolName)
            {
                string oldName = GetValue(Comm, "School", "SchoolName", "SchoolID", SchoolID).ToString();
                if (oldName != SchoolName)
                {
                    List<string> tables = new List<string>();
                    // Update entries have no label: the segments are table, ID column and name
                    // column. For example, "Cake∫SchoolID∫SchoolName" becomes "Update [Cake] Set
                    // [SchoolName]=@Text where SchoolID = @ID".
                    tables.Add("Cake∫SchoolID∫SchoolName");
                    tables.Add("Class∫SchoolID∫SchoolName");
                    tables.Add("CoursePrice∫SchoolID∫SchoolName");
                    tables.Add("Income∫SchoolID∫SchoolName");
                    tables.Add("Potential∫SchoolID∫SchoolName");
                    tables.Add("StuClass∫SchoolID∫SchoolName");
                    tables.Add("Student∫SchoolID∫SchoolName");
                    tables.Add("Users∫SchoolID∫SchoolName");
                    //提交数据冗余
                    tables.Add("BackLessons∫PostSchoolID∫PostSchoolName");
                    // These entries match on PostSchoolID and set PostSchoolName. StuClass appears
                    // in both groups because it holds both column pairs.
                    tables.Add("Bill∫PostSchoolID∫PostSchoolName");
                    tables.Add("Leave∫PostSchoolID∫PostSchoolName");
                    tables.Add("Payment∫PostSchoolID∫PostSchoolName");
                    tables.Add("PointExchange∫PostSchoolID∫PostSchoolName");
                    tables.Add("Reply∫PostSchoolID∫PostSchoolName");
                    tables.Add("StuClass∫PostSchoolID∫PostSchoolName");
                    tables.Add("StuCourse∫PostSchoolID∫PostSchoolName");
                    tables.Add("StuFiles∫PostSchoolID∫PostSchoolName");
                    tables.Add("StuPoints∫PostSchoolID∫PostSchoolName");
                    tables.Add("StuReply∫PostSchoolID∫PostSchoolName");
                    tables.Add("StuService∫PostSchoolID∫PostSchoolName");
                    tables.Add("StuServiceSub∫PostSchoolID∫PostSchoolName");
                    ExeUpdate(Comm, tables, SchoolID, SchoolName);
                }
            }
            #endregion

            #region 教室
            /// <summary>
            /// Only Class keeps a copy of the classroom name, so a rename touches that one table.
            /// </summary>
            public static void UpdateClassroom(System.Data.OleDb.OleDbCommand Comm, int ClassroomID, string ClassroomName)
            {
                string oldName = GetValue(Comm, "Classroom", "ClassroomName", "ClassroomID", ClassroomID).ToString();
                if (oldName != ClassroomName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Class∫ClassroomID∫ClassroomName");
                    ExeUpdate(Comm, tables, ClassroomID, ClassroomName);
                }
            }
            #endregion

            #region 用户
            /// <summary>
            /// A user's TrueName is copied into many tables and under several roles. Every entry is
            /// matched against the same UserID value, whatever its ID column is called.
            /// </summary>
            public static void UpdateUser(System.Data.OleDb.OleDbCommand Comm, int UserID, string TrueName)
            {
                string oldName = GetValue(Comm, "Users", "TrueName", "UserID", UserID).ToString();
                if (oldName != TrueName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Ann∫UserID∫TrueName");
                    tables.Add("BackLessons∫UserID∫TrueName");
                    tables.Add("Batch∫UserID∫TrueName");
                    tables.Add("Bill∫UserID∫TrueName");
                    tables.Add("Cake∫UserID∫TrueName");
                    tables.Add("Class∫UserID∫TrueName");
                    tables.Add("ImportLog∫UserID∫TrueName");
                    tables.Add("Income∫UserID∫TrueName");
                    tables.Add("Leave∫UserID∫TrueName");
                    tables.Add("Online∫UserID∫TrueName");
                    tables.Add("Payment∫UserID∫TrueName");
                    tables.Add("PointExchange∫UserID∫TrueName");
                    tables.Add("Potential∫UserID∫TrueName");
                    tables.Add("Reply∫UserID∫TrueName");
                    tables.Add("Scrapped∫UserID∫TrueName");
                    tables.Add("Sending∫UserID∫TrueName");
                    tables.Add("SendLog∫UserID∫TrueName");
                    tables.Add("StuClass∫UserID∫TrueName");
                    tables.Add("StuCourse∫UserID∫TrueName");
                    tables.Add("Student∫UserID∫TrueName");
                    tables.Add("StuFiles∫UserID∫TrueName");
                    tables.Add("StuPoints∫UserID∫TrueName");
                    tables.Add("StuReply∫UserID∫TrueName");
                    tables.Add("StuService∫UserID∫TrueName");
                    tables.Add("StuServiceSub∫UserID∫TrueName");
                    tables.Add("SysLog∫UserID∫TrueName");
                    tables.Add("Task∫UserID∫TrueName");
                    tables.Add("TaskReply∫UserID∫TrueName");
                    tables.Add("Timecard∫UserID∫TrueName");
                    tables.Add("TuneOut∫UserID∫TrueName");
                    tables.Add("UseCommodity∫UserID∫TrueName");
                    tables.Add("UserReward∫UserID∫TrueName");
                    // These entries reuse the user ID under other column names. Class and
                    // LessonTime appear more than once because one row can hold several people.
                    tables.Add("Class∫HeadTeacherID∫HeadTeacherName");
                    tables.Add("Class∫TeacherID∫TeacherName");
                    tables.Add("EvalTeacher∫TeacherID∫TeacherName");
                    tables.Add("LessonTime∫TeacherID∫TeacherName");
                    tables.Add("LessonTime∫AssistantID∫AssistantName");
                    tables.Add("Cake∫ToUserID∫ToTrueName");
                    tables.Add("Task∫ToUserID∫ToTrueName");
                    tables.Add("UseCommodity∫ToUserID∫ToTrueName");
                    tables.Add("Student∫ConsultantID∫ConsultantName");
                    ExeUpdate(Comm, tables, UserID, TrueName);
                }
            }
            #endregion

            #region 媒体
            /// <summary>
            /// Renaming a media source rewrites MediaName in Student and Potential.
            /// </summary>
            public static void UpdateMedia(System.Data.OleDb.OleDbCommand Comm, int MediaID, string MediaName)
            {
                string oldName = GetValue(Comm, "Media", "MediaName", "MediaID", MediaID).ToString();
                if (oldName != MediaName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Student∫MediaID∫MediaName");
                    tables.Add("Potential∫MediaID∫MediaName");
                    ExeUpdate(Comm, tables, MediaID, MediaName);
                }
            }
            #endregion

            #region 学员
            /// <summary>
            /// Rewrites StudentName in the eight listed tables that keep a copy keyed by StudentID.
            /// </summary>
            public static void UpdateStudent(System.Data.OleDb.OleDbCommand Comm, int StudentID, string StudentName)
            {
                string oldName = GetValue(Comm, "Student", "StudentName", "StudentID", StudentID).ToString();
                if (oldName != StudentName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Bill∫StudentID∫StudentName");
                    tables.Add("EvalTeacher∫StudentID∫StudentName");
                    tables.Add("Leave∫StudentID∫StudentName");
                    tables.Add("Payment∫StudentID∫StudentName");
                    tables.Add("PaymentLog∫StudentID∫StudentName");
                    tables.Add("PointExchange∫StudentID∫StudentName");
                    tables.Add("StuClass∫StudentID∫StudentName");
                    tables.Add("StuService∫StudentID∫StudentName");
                    ExeUpdate(Comm, tables, StudentID, StudentName);
                }
            }
            #endregion

            #region 课程科目
            /// <summary>
            /// Only Course keeps a copy of the course type name.
            /// </summary>
            public static void UpdateCourseType(System.Data.OleDb.OleDbCommand Comm, int CourseTypeID, string CourseTypeName)
            {
                string oldName = GetValue(Comm, "CourseType", "CourseTypeName", "CourseTypeID", CourseTypeID).ToString();
                if (oldName != CourseTypeName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Course∫CourseTypeID∫CourseTypeName");
                    ExeUpdate(Comm, tables, CourseTypeID, CourseTypeName);
                }
            }
            #endregion

            #region 课程
            /// <summary>
            /// BillItem stores courses under ProductID with ProductType=1, so the fourth segment
            /// limits the rename to course lines. Other products that share the same ID are left
            /// unchanged.
            /// </summary>
            public static void UpdateCourse(System.Data.OleDb.OleDbCommand Comm, int CourseID, string CourseName)
            {
                string oldName = GetValue(Comm, "Course", "CourseName", "CourseID", CourseID).ToString();
                if (oldName != CourseName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Class∫CourseID∫CourseName");
                    tables.Add("BillItem∫ProductID∫ProductName∫ProductType=1");
                    tables.Add("StuCourse∫CourseID∫CourseName");
                    ExeUpdate(Comm, tables, CourseID, CourseName);
                }
            }
            #endregion

            #region 其它收费
            /// <summary>
            /// Other-fee lines in BillItem use ProductType=2, which keeps this rename away from
            /// course and commodity lines.
            /// </summary>
            public static void UpdateOtherFee(System.Data.OleDb.OleDbCommand Comm, int OtherFeeID, string OtherFeeName)
            {
                string oldName = GetValue(Comm, "OtherFee", "OtherFeeName", "OtherFeeID", OtherFeeID).ToString();
                if (oldName != OtherFeeName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("BillItem∫ProductID∫ProductName∫ProductType=2");
                    ExeUpdate(Comm, tables, OtherFeeID, OtherFeeName);
                }
            }
            #endregion

            #region 付款方式
            /// <summary>
            /// Only Payment keeps a copy of the payment method name.
            /// </summary>
            public static void UpdatePayMethod(System.Data.OleDb.OleDbCommand Comm, int PayMethodID, string PayMethodName)
            {
                string oldName = GetValue(Comm, "PayMethod", "PayMethodName", "PayMethodID", PayMethodID).ToString();
                if (oldName != PayMethodName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Payment∫PayMethodID∫PayMethodName");
                    ExeUpdate(Comm, tables, PayMethodID, PayMethodName);
                }
            }
            #endregion

            #region 班级
            /// <summary>
            /// Also rewrites LastClassName on students whose LastClassID is this class.
            /// </summary>
            public static void UpdateClass(System.Data.OleDb.OleDbCommand Comm, int ClassID, string ClassName)
            {
                string oldName = GetValue(Comm, "Class", "ClassName", "ClassID", ClassID).ToString();
                if (oldName != ClassName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("StuClass∫ClassID∫ClassName");
                    tables.Add("Student∫LastClassID∫LastClassName");
                    ExeUpdate(Comm, tables, ClassID, ClassName);

                }
            }

            /// <summary>
            /// Moves every StuClass row of the class to the given school, writing both SchoolID and
            /// SchoolName. The SchoolID &lt;&gt; condition skips rows already at that school, so
            /// calling it again changes nothing. The two IDs go into the SQL text as ints, while
            /// the name is passed as a parameter.
            /// </summary>
            public static void UpdateStuClass(System.Data.OleDb.OleDbCommand Comm, int SchoolID, string SchoolName, int ClassID)
            {
                Comm.CommandText = string.Format("Update StuClass set SchoolID={1},SchoolName=@SchoolName where ClassID={0} and SchoolID <> {1}", ClassID, SchoolID);
                // Clearing ensures nothing left by an earlier call on the shared command shifts
                // the positional binding of @SchoolName.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@SchoolName", System.Data.OleDb.OleDbType.VarChar, 50).Value = SchoolName;
                Comm.ExecuteNonQuery();
            }
            #endregion

            #region 奖状
            /// <summary>
            /// Only UserReward keeps a copy of the reward name.
            /// </summary>
            public static void UpdateReward(System.Data.OleDb.OleDbCommand Comm, int RewardID, string RewardName)
            {
                string oldName = GetValue(Comm, "Reward", "RewardName", "RewardID", RewardID).ToString();
                if (oldName != RewardName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("UserReward∫RewardID∫RewardName");
                    ExeUpdate(Comm, tables, RewardID, RewardName);
                }
            }

            #endregion


            #region 账户情况表
            /// <summary>
            /// Only Income keeps a copy of the account name.
            /// </summary>
            public static void UpdateAccount(System.Data.OleDb.OleDbCommand Comm, int AccountID, string AccountName)
            {
                string oldName = GetValue(Comm, "Account", "AccountName", "AccountID", AccountID).ToString();
                if (oldName != AccountName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Income∫AccountID∫AccountName");
                    ExeUpdate(Comm, tables, AccountID, AccountName);
                }
            }
            #endregion

            #region 收支分类
            /// <summary>
            /// Only Income keeps a copy of the income class name.
            /// </summary>
            public static void UpdateIncomeClass(System.Data.OleDb.OleDbCommand Comm, int IncomeClassID, string IncomeClassName)
            {
                string oldName = GetValue(Comm, "IncomeClass", "IncomeClassName", "IncomeClassID", IncomeClassID).ToString();
                if (oldName != IncomeClassName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Income∫IncomeClassID∫IncomeClassName");
                    ExeUpdate(Comm, tables, IncomeClassID, IncomeClassName);
                }
            }
            #endregion

            #region 库房
            /// <summary>
            /// Only StoCommodity keeps a copy of the storeroom name.
            /// </summary>
            public static void UpdateStoreroom(System.Data.OleDb.OleDbCommand Comm, int StoreroomID, string StoreroomName)
            {

                string oldName = GetValue(Comm, "Storeroom", "StoreroomName", "StoreroomID", StoreroomID).ToString();
                if (StoreroomName != oldName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("StoCommodity∫StoreroomID∫StoreroomName");
                    ExeUpdate(Comm, tables, StoreroomID, StoreroomName);
                }
            }
            #endregion

            #region 供应商
            /// <summary>
            /// Only Batch keeps a copy of the provider name.
            /// </summary>
            public static void UpdateProvider(System.Data.OleDb.OleDbCommand Comm, int ProviderID, string ProviderName)
            {

                string oldName = GetValue(Comm, "Provider", "ProviderName", "ProviderID", ProviderID).ToString();
                if (ProviderName != oldName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Batch∫ProviderID∫ProviderName");
                    ExeUpdate(Comm, tables, ProviderID, ProviderName);
                }
            }
            #endregion

            #region 商品
            /// <summary>
            /// Five tables keep the commodity name. BillItem is again limited to ProductType=8,
            /// matching DelCommodity.
            /// </summary>
            public static void UpdateCommodity(System.Data.OleDb.OleDbCommand Comm, int CommodityID, string CommodityName)
            {
                string oldName = GetValue(Comm, "Commodity", "CommodityName", "CommodityID", CommodityID).ToString();
                if (CommodityName != oldName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("BatchItem∫CommodityID∫CommodityName");
                    tables.Add("BillItem∫ProductID∫ProductName∫ProductType=8");
                    tables.Add("UseCommodity∫CommodityID∫CommodityName");
                    tables.Add("Scrapped∫CommodityID∫CommodityName");
                    tables.Add("StoCommodity∫CommodityID∫CommodityName");
                    ExeUpdate(Comm, tables, CommodityID, CommodityName);
                }
            }

            #endregion

            #region 商品类别
            /// <summary>
            /// Only Commodity keeps a copy of the commodity type name.
            /// </summary>
            public static void UpdateCommodityType(System.Data.OleDb.OleDbCommand Comm, int CommodityTypeID, string CommodityTypeName)
            {
                string oldName = GetValue(Comm, "CommodityType", "CommodityTypeName", "CommodityTypeID", CommodityTypeID).ToString();
                if (oldName != CommodityTypeName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Commodity∫CommodityTypeID∫CommodityTypeName");
                    ExeUpdate(Comm, tables, CommodityTypeID, CommodityTypeName);
                }
            }
            #endregion

            #region 潜在课程
            public static void UpdatePotCourse(System.Data.OleDb.OleDbCommand Comm, int CourseID, string CourseName)
            {
                // The stored name is read from PotCourse, while the copies live in Potential under
                // CourseID/CourseName.
                string oldName = GetValue(Comm, "PotCourse", "CourseName", "CourseID", CourseID).ToString();
                if (oldName != CourseName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Potential∫CourseID∫CourseName");
                    ExeUpdate(Comm, tables, CourseID, CourseName);
                }
            }
            #endregion

            #region 学员状态
            /// <summary>
            /// Rewrites StatusName in both tables that DelStatus checks.
            /// </summary>
            public static void UpdateStatus(System.Data.OleDb.OleDbCommand Comm, int StatusID, string StatusName)
            {
                string oldName = GetValue(Comm, "Status", "StatusName", "StatusID", StatusID).ToString();
                if (oldName != StatusName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Potential∫StatusID∫StatusName");
                    tables.Add("Reply∫StatusID∫StatusName");
                    ExeUpdate(Comm, tables, StatusID, StatusName);
                }
            }
            #endregion

            #region 原因
            /// <summary>
            /// Rewrites StatusReasonName in Potential and Reply.
            /// </summary>
            public static void UpdateStatusReason(System.Data.OleDb.OleDbCommand Comm, int StatusReasonID, string StatusReasonName)
            {
                string oldName = GetValue(Comm, "StatusReason", "StatusReasonName", "StatusReasonID", StatusReasonID).ToString();
                if (oldName != StatusReasonName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Potential∫StatusReasonID∫StatusReasonName");
                    tables.Add("Reply∫StatusReasonID∫StatusReasonName");
                    ExeUpdate(Comm, tables, StatusReasonID, StatusReasonName);
                }
            }
            #endregion

            #region 报表数据集
            /// <summary>
            /// Only Report keeps a copy of the dataset name.
            /// </summary>
            public static void UpdateDataSet(System.Data.OleDb.OleDbCommand Comm, int DataSetID, string DataSetName)
            {
                string oldName = GetValue(Comm, "DataSet", "DataSetName", "DataSetID", DataSetID).ToString();
                if (oldName != DataSetName)
                {
                    List<string> tables = new List<string>();
                    tables.Add("Report∫DataSetID∫DataSetName");
                    ExeUpdate(Comm, tables, DataSetID, DataSetName);
                }
            }
            #endregion

            private static void ExeUpdate(System.Data.OleDb.OleDbCommand Comm, List<string> list, int ID, string Text)
            {
                if(list.Count>0)
                {
                    Comm.Parameters.Clear();
                    // @Text is added before @ID because OleDb binds by position and @Text appears
                    // first in the generated Update. Swapping these two lines would bind the
                    // values to the wrong placeholders. The name is declared with a size of 50.
                    Comm.Parameters.Add("@Text", System.Data.OleDb.OleDbType.VarChar, 50).Value = Text;
                    Comm.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = ID;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    string[] args = list[i].Split('∫');
                    string sql = "";
                    if (args.Length == 3)
                    {
                        sql = string.Format("Update [{0}] Set [{2}]=@Text  where {1} = @ID", args[0], args[1], args[2]);
                    }
                    else if(args.Length==4)
                    {
                        sql = string.Format("Update [{0}] Set [{2}]=@Text  where {1} = @ID {3}", args[0], args[1], args[2], string.IsNullOrEmpty(args[3])?"":" and "+args[3]);
                    }
                    Comm.CommandText = sql;
                    Comm.ExecuteNonQuery();
                }
            }

            private static void ExeUpdate(System.Data.OleDb.OleDbCommand Comm, List<string> list, string ID, string newValue)
            {
                if (list.Count > 0)
                {
                    Comm.Parameters.Clear();
                    // The value parameter again comes first, to match its position before @ID in
                    // the statement.
                    Comm.Parameters.Add("@newValue", System.Data.OleDb.OleDbType.VarChar, 50).Value = newValue;
                    Comm.Parameters.Add("@ID", System.Data.OleDb.OleDbType.VarChar).Value = ID;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    string[] args = list[i].Split('∫');
                    string sql = "";
                    if (args.Length == 3)
                    {
                        sql = string.Format("Update [{0}] Set [{2}]=@newValue  where {1} = @ID", args[0], args[1], args[2]);
                    }
                    else if (args.Length == 4)
                    {
                        sql = string.Format("Update [{0}] Set [{2}]=@newValue  where {1} = @ID {3}", args[0], args[1], args[2], string.IsNullOrEmpty(args[3]) ? "" : " and " + args[3]);
                    }
                    Comm.CommandText = sql;
                    Comm.ExecuteNonQuery();
                }
            }
        }
    }
}
