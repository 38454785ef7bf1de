/*
 * Imports rows read from spreadsheet DataTables into the OLE DB database as students, classes,
 * courses, users and potential students, and keeps ImportLog rows that describe each batch. The
 * student and potential imports first insert an ImportLog row whose identity becomes the
 * ImportBatchID stamped on every record they insert, then rewrite its Rows count to the number
 * that actually went in. The nested Log class later uses that ID to list or undo a batch. Class,
 * course and user imports run the whole file inside one transaction and return how many rows were
 * skipped as repeats, while student and potential imports commit row by row. Cells are read
 * through GetValue-style helpers that turn blank or missing cells into a default, and names for
 * IDs come from seltevio.Cache tables, with db.GetValue used when the cache has no row.
 */
using System;
using System.Data;
using VELLEREN;
using System.Data.Common;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Web;
using seltevio = VELLEREN.swq;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 从 Excel 导入数据管理类
    /// </summary>
    public class ImportManager
    {
        /// <summary>
        /// Reads, writes and undoes ImportLog rows. The Tran methods open their own connection and
        /// transaction. The internal methods take a caller's OleDbCommand, overwrite its
        /// CommandText and clear its parameters, so they can be chained inside one transaction or,
        /// as the import methods do, run on a command with no transaction at all.
        /// </summary>
        public class Log
        {
            /// <summary>
            /// Returns every ImportLog row with the newest DateAndTime first. Any failure,
            /// including a connection that cannot open, is swallowed and reported as null, so
            /// callers must check for null rather than wait for an exception.
            /// </summary>
            public static DataTable GetImportLog()
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    string SQLStr;
                    try
                    {
                        SQLStr = "Select * from ImportLog order by DateAndTime desc";
                        OleDbCommand Comm = new OleDbCommand(SQLStr, Conn);
                        OleDbDataAdapter Adapter = new OleDbDataAdapter();
                        Adapter.SelectCommand = Comm;
                        DataSet objDataSet = new DataSet();
                        // Fill opens the closed connection itself and closes it again afterwards,
                        // which is why Conn.Open is never called in the two GetImportLog
                        // overloads.
                        Adapter.Fill(objDataSet);
                        DataTable objDataTable = objDataSet.Tables[0];
                        return objDataTable;
                    }
                    catch { return null; }
                }
            }
            /// <summary>
            /// Returns the ImportLog rows of one batch. As with the unfiltered overload, an error
            /// yields null instead of an exception, and an unknown ID yields an empty table.
            /// </summary>
            public static DataTable GetImportLog(int ImportBatchID)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    string SQLStr;
                    try
                    {
                        SQLStr = "Select * from ImportLog  where  ImportBatchID = @ImportBatchID";
                        OleDbCommand Comm = new OleDbCommand(SQLStr, Conn);
                        // OLE DB binds parameters by position rather than by name, so the
                        // @ImportBatchID text in the SQL only marks where the single added
                        // parameter goes.
                        Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;
                        OleDbDataAdapter Adapter = new OleDbDataAdapter();
                        Adapter.SelectCommand = Comm;
                        DataSet objDataSet = new DataSet();
                        Adapter.Fill(objDataSet);
                        DataTable objDataTable = objDataSet.Tables[0];
                        return objDataTable;
                    }
                    catch { return null; }
                }
            }
            /// <summary>
            /// Writes one ImportLog row in its own transaction and returns true. An OleDbException
            /// rolls the row back and is rethrown. The ImportBatchID that InsertImportLog returns
            /// is not passed back to the caller.
            /// </summary>
            public static bool InsertImportLogTran(string FileName, int FileSize, int Rows, ImportType DataType, string DateAndTime, int UserID, string TrueName)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    // The connection must already be open before BeginTransaction, and the command
                    // has to be given the transaction on the next lines, because ADO.NET refuses
                    // to run a command that lacks the pending transaction of its connection.
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        InsertImportLog(Comm, FileName, FileSize, Rows, DataType, DateAndTime, UserID, TrueName);
                        Trans.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        // finally runs after both the return and the rethrow, so the command and
                        // connection are released on every path.
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
            internal static int InsertImportLog(OleDbCommand Comm, string FileName, int FileSize, int Rows, ImportType DataType, string DateAndTime, int UserID, string TrueName)
            {
                Comm.CommandText = "Insert into ImportLog( FileName, FileSize, [Rows], [DataType], DateAndTime, UserID, TrueName)" +
                    "values( @FileName, @FileSize, @Rows, @DataType, @DateAndTime, @UserID, @TrueName)";
                // Parameters left over from whatever the command ran before are cleared first;
                // because binding is positional, leftovers would shift every value by one place.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@FileName", OleDbType.VarChar, 100).Value = FileName;
                Comm.Parameters.Add("@FileSize", OleDbType.Integer).Value = FileSize;
                Comm.Parameters.Add("@Rows", OleDbType.Integer).Value = Rows;
                // The ImportType value is stored as its integer; RollbackTran casts the stored
                // number back to choose which table to clean.
                Comm.Parameters.Add("@DataType", OleDbType.Integer).Value = (int)DataType;
                // DateAndTime arrives as text, such as cDateTime.Now.ToString(), and is bound as a
                // DBTimeStamp, so it must be a string the provider can convert to a date.
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                Comm.ExecuteNonQuery();
                // Clearing the insert parameters leaves the identity query with none bound to it.
                Comm.Parameters.Clear();
                Comm.CommandText = "Select @@IDENTITY";
                return Convert.ToInt32(Comm.ExecuteScalar());
            }
            /// <summary>
            /// Overwrites the Rows count of a batch. The imports call it with the number of rows
            /// that actually went in, for example 10 sheet rows with 2 failures gives Rows = 8. It
            /// always returns true; errors surface as exceptions.
            /// </summary>
            internal static bool UpdateImportLog(OleDbCommand Comm, int Rows, int ImportBatchID)
            {
                Comm.CommandText = "Update ImportLog set [Rows] = @Rows where  ImportBatchID = @ImportBatchID";
                Comm.Parameters.Clear();
                // Parameters are added in the order their placeholders appear in the SQL, Rows
                // first and ImportBatchID second.
                Comm.Parameters.Add("@Rows", OleDbType.Integer).Value = Rows;
                Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;
                Comm.ExecuteNonQuery();
                return true;
            }
            /// <summary>
            /// Deletes the log row of one batch in its own transaction; the records that carry this
            /// ImportBatchID are left in place, unlike RollbackTran, which removes records and
            /// keeps the log row.
            /// </summary>
            public static bool DeleteImportLogTran(int ImportBatchID)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        DeleteImportLog(Comm, ImportBatchID);
                        Trans.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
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
            /// Deletes the log row on the caller's command and transaction; it returns true whether
            /// or not any row matched.
            /// </summary>
            internal static bool DeleteImportLog(OleDbCommand Comm, int ImportBatchID)
            {
                Comm.CommandText = "Delete from ImportLog where  ImportBatchID = @ImportBatchID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;
                Comm.ExecuteNonQuery();
                return true;
            }
            /// <summary>
            /// Undoes one batch in a single transaction: it reads the batch's DataType, deletes
            /// that batch's records that show no activity since import, then sets the log row's
            /// State to 0. For example a 正式学员 batch removes only students whose ReCount, money
            /// fields and BillCount are all zero, so a student billed since import stays. An
            /// OleDbException rolls back both the deletes and the State change and is rethrown.
            /// </summary>
            public static bool RollbackTran(int ImportBatchID)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Trans = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = Trans;
                    try
                    {
                        // The value read from ImportLog is cast straight to int, so the batch's
                        // log row must exist and hold a DataType. A 收费项目 batch deletes nothing,
                        // and a DataType without a case also falls through to the State update.
                        switch ((int)VELLEREN.db.GetValue(Comm, "ImportLog", "DataType", "ImportBatchID", ImportBatchID))
                        {
                            case (int)ImportType.潜在学员:
                                DeletePotential(Comm, ImportBatchID);
                                break;
                            case (int)ImportType.正式学员:
                                DeleteStudent(Comm, ImportBatchID);
                                break;
                            case (int)ImportType.收费项目:
                                break;
                            case (int)ImportType.班级:
                                DeleteClass(Comm, ImportBatchID);
                                break;
                        }
                        // State is changed on the same transaction as the deletes, so the flag and
                        // the deletions commit or roll back together.
                        Comm.CommandText = "Update ImportLog set State = 0 where ImportBatchID = @ImportBatchID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;
                        Comm.ExecuteNonQuery();
                        Trans.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Trans.Rollback();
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
            /// Deletes the batch's potential students whose ReCount is still 0; rows with a nonzero
            /// ReCount are kept.
            /// </summary>
            internal static bool DeletePotential(OleDbCommand Comm, int ImportBatchID)
            {
                Comm.CommandText = "Delete from Potential where ReCount = 0 and ImportBatchID = @ImportBatchID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;
                Comm.ExecuteNonQuery();
                return true;
            }
            /// <summary>
            /// Deletes the batch's students only while every activity field, ReCount,
            /// ConsumedMoney, CreditMoney, AvailableMoney and BillCount, is still zero.
            /// </summary>
            internal static bool DeleteStudent(OleDbCommand Comm, int ImportBatchID)
            {
                Comm.CommandText = "Delete from Student where ReCount = 0 and ConsumedMoney = 0 and CreditMoney = 0 and AvailableMoney = 0 and BillCount = 0 and ImportBatchID = @ImportBatchID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;
                Comm.ExecuteNonQuery();
                return true;
            }
            /// <summary>
            /// Deletes the batch's classes that have no arranged lessons, a StuCount of 0 and no
            /// StuClass row at all; the correlated subquery counts StuClass rows for each candidate
            /// ClassID.
            /// </summary>
            internal static bool DeleteClass(OleDbCommand Comm, int ImportBatchID)
            {
                Comm.CommandText = "Delete from Class where ArrangeLessons = 0 and StuCount = 0 and (Select count(*) from StuClass where StuClass.ClassID = Class.ClassID) = 0 and Class.ImportBatchID = @ImportBatchID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;
                Comm.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>
        /// Imports students row by row and returns a DataSet of two tables: "error", with dt's
        /// columns and a copy of every failed row so the sheet can be fixed and imported again, and
        /// a summary of 学号, 姓名, 班号 and 失败原因. Each row runs through ToClass on its own connections
        /// with no transaction, so rows that succeed stay stored even if a later row throws.
        /// startsid is the next automatic student number.
        /// </summary>
        public static DataSet ImportStudentTran(DataTable dt, int startsid, string fileName, int fileSize, int userID, string trueName, bool filterRepeat, bool inputClass)
        {
            DataTable rdt = new DataTable();
            rdt.Columns.Add("学号", typeof(int));
            rdt.Columns.Add("姓名", typeof(string));
            rdt.Columns.Add("班号", typeof(int));
            rdt.Columns.Add("失败原因", typeof(string));
            DataSet ds = new DataSet();
            // Clone copies dt's columns without its rows, giving the error table the same layout,
            // which lets the loop copy failed cells by index.
            DataTable columnname = dt.Clone();
            columnname.TableName = "error";
            ds.Tables.Add(columnname);
            ds.Tables.Add(rdt);

            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                try
                {
                    Conn.Open();
                    // The log row is written first, with the full row count, so every student
                    // inserted can carry its ImportBatchID. The command has no transaction, so
                    // this row is committed at once, and the connection is closed again before the
                    // loop because ToClass opens its own.
                    int ImportBatchID = Log.InsertImportLog(Comm, fileName, fileSize, dt.Rows.Count, ImportType.正式学员, cDateTime.Now.ToString(), userID, trueName);
                    Conn.Close();

                    foreach (DataRow dr in dt.Rows)
                    {
                        // The class number and name are read here only for the failure summary;
                        // ToClass reads the row again for the import itself.
                        int CourseClassID = Convert.ToInt32(seltevio.Data.GetValue(dr, "班号", 0));
                        string StuName = seltevio.Data.GetValue(dr, "姓名", "").ToString();

                        // Each row starts with the next automatic number. A 学号 cell overrides it
                        // only when it is positive and exactly nine digits, so 123456789 is used
                        // as given while 12345 or a blank cell falls back to startsid.
                        int StudentID = startsid;
                        bool CustomStudentID = false;
                        if (dt.Columns.Contains("学号"))
                        {
                            int studentId = Convert.ToInt32(seltevio.Data.GetValue(dr, "学号", 0));
                            if (studentId > 0 && studentId.ToString().Length == 9)
                            {
                                StudentID = studentId;
                                CustomStudentID = true;
                            }
                        }

                        // 只删本行新建的学员：带学号的行可能指向已有的学员
                        bool existed = VELLEREN.db.IsExist("Student", "StudentID", StudentID);
                        // ToClass returns an empty string on success or the failure reason. It
                        // inserts the student before enrolling it, so an enrollment failure leaves
                        // a stored student behind, which the next line removes unless that
                        // StudentID existed before this row.
                        string mess = ToClass(dr, CustomStudentID, StudentID, filterRepeat, inputClass, ImportBatchID);
                        if (!String.IsNullOrEmpty(mess))
                        {
                            // When ToClass returned before inserting, for example for a missing
                            // class, no student exists under this new StudentID.
                            if (!existed) VELLEREN.db.Student.DeleteStudentTran(StudentID);
                            // An automatic number is reported as 0 because a failed row does not
                            // keep it: startsid is not advanced and the next row reuses the same
                            // number.
                            DataRow drr = rdt.NewRow();
                            //+ 失败数据获取
                            drr[0] = CustomStudentID ? StudentID : 0;
                            drr[1] = StuName;
                            drr[2] = CourseClassID;
                            drr[3] = mess;
                            rdt.Rows.Add(drr);
                            // ↓保存失败记录
                            DataRow derr = columnname.NewRow();
                            // Cells are copied by position, which matches because the error table
                            // was cloned from dt with the same columns in the same order.
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                derr[i] = dr[i];
                            }
                            columnname.Rows.Add(derr);
                        }
                        else
                        {
                            // Only a successful row consumes an automatic number, even when that
                            // row used its own 学号. With startsid 1000 and the second row failing,
                            // the first and third rows get 1000 and 1001.
                            startsid++;
                        }
                    }

                    // The log count is rewritten only when something failed, for example 10 rows
                    // with 3 failures stores 7; with no failures the count written at the start is
                    // already right.
                    if (rdt.Rows.Count > 0)
                    {
                        Conn.Open();
                        Log.UpdateImportLog(Comm, dt.Rows.Count - rdt.Rows.Count, ImportBatchID);
                        Conn.Close();
                    }
                    return ds;
                }
                catch (Exception ex)
                {
                    // The exception is passed on; rows already imported stay stored, and finally
                    // still releases the command and connection.
                    throw ex;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        //导入正式学员
        public static string ToClass(DataRow dr, bool CustomStudentID, int StudentID, bool filterRepeat, bool inputClass, int ImportBatchID)
        {
            // Turns one sheet row into a student plus an enrollment and returns an empty string on
            // success or the failure reason. CourseQty, Price and ShouldMoney start at -1, which
            // is also the default used for their blank cells below, and are handed to
            // StuClassManager.AddClass as read.
            bool NeedSignUp = false;
            bool IsOneToOne = false;
            decimal CourseQty = -1;
            decimal Price = -1;
            decimal ShouldMoney = -1;
            object UseLimit = null;
            string remark = "";

            //获得开放注册的角色编号
            int RoleID = 1;
            // The cached role flagged DefaultRole = 1 supplies the default 类型 for rows that leave
            // that cell empty; drs[0] is read directly, so at least one such role has to be
            // present in the cache.
            DataRow[] drs = seltevio.Cache.GetStuRole().Select("DefaultRole = 1");
            if (drs[0] != null)
                RoleID = (int)drs[0]["StuRoleID"];

            //学员信息
            string StudentName = seltevio.Data.GetValue(dr, "姓名").ToString();
            string PYStr = seltevio.Tools.GetPYString(StudentName);
            int Sex = Convert.ToInt32(seltevio.Data.GetSexValue(dr, "性别", 0));
            string AliasName = seltevio.Data.GetValue(dr, "别名").ToString();
            string Hexadecimalism = seltevio.Data.GetValue(dr, "称呼").ToString();
            int TypeID = Convert.ToInt32(seltevio.Data.GetValue(dr, "类型", RoleID));
            object BirthDate = seltevio.Data.GetValue(dr, "出生日期", DBNull.Value);
            int ApplySchoolID = Convert.ToInt32(seltevio.Data.GetValue(dr, "校区编号", 1));
            // Only the name falls back: the ID from the cell is stored even when the cache has no
            // such school, while the name then comes from db.GetValue for SchoolID 1.
            DataRow sch = seltevio.Cache.GetSchool().Rows.Find(ApplySchoolID);
            string ApplySchoolName = sch == null ? db.GetValue("School", "SchoolName", "SchoolID", 1).ToString() : sch["SchoolName"].ToString();
            object GraduateSchoolID = DBNull.Value;
            int NowIntegration = Convert.ToInt32(seltevio.Data.GetValue(dr, "积分", 0));
            string ApplyMoment = seltevio.Data.GetValue(dr, "报名日期", cDateTime.Now.ToString()).ToString();
            // Phone-like cells are read with GetStrNumValue and passed through
            // seltevio.Tools.ToDBC before storage, the same treatment ImportPotentialTran gives
            // these columns.
            string Tel = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话").ToString());
            string Phone = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "手机").ToString());
            string Phone1 = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话1").ToString());
            string Phone2 = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话2").ToString());
            string Phone3 = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话3").ToString());
            string QQ = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "QQ").ToString());
            string Email = seltevio.Tools.ToDBC(seltevio.Data.GetValue(dr, "电子邮箱").ToString());
            string Address = seltevio.Data.GetValue(dr, "通信地址").ToString();
            string ZIP = seltevio.Tools.ToDBC(seltevio.Data.GetValue(dr, "邮编").ToString());
            string School = seltevio.Data.GetValue(dr, "学校").ToString();
            string SchoolClass = seltevio.Data.GetValue(dr, "年级").ToString();
            string Specialty = seltevio.Data.GetValue(dr, "班级").ToString();
            string Company = seltevio.Data.GetValue(dr, "工作单位").ToString();
            string Duty = seltevio.Data.GetValue(dr, "职务").ToString();
            string Eudcation = seltevio.Data.GetValue(dr, "学历").ToString();

            object VipMoment = seltevio.Data.GetValue(dr, "VIP到期日期", DBNull.Value);
            int VipLevel = 1;
            string FatherName = seltevio.Data.GetValue(dr, "父亲姓名").ToString();
            // Parent phone numbers are read with GetStrNumValue too but are not passed through
            // ToDBC.
            string FatherTel = seltevio.Data.GetStrNumValue(dr, "父亲电话").ToString();
            string FatherCompany = seltevio.Data.GetValue(dr, "父亲工作单位").ToString();
            string FatherDuty = seltevio.Data.GetValue(dr, "父亲职务").ToString();
            string MotherName = seltevio.Data.GetValue(dr, "母亲姓名").ToString();
            string MotherTel = seltevio.Data.GetStrNumValue(dr, "母亲电话").ToString();
            string MotherCompany = seltevio.Data.GetValue(dr, "母亲工作单位").ToString();
            string MotherDuty = seltevio.Data.GetValue(dr, "母亲职务").ToString();
            string UniID = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "身份证号").ToString());
            string Field1 = seltevio.Data.GetValue(dr, "自定义1").ToString();
            string Field2 = seltevio.Data.GetValue(dr, "自定义2").ToString();
            string Field3 = seltevio.Data.GetValue(dr, "自定义3").ToString();
            string Field4 = seltevio.Data.GetValue(dr, "自定义4").ToString();
            string Field5 = seltevio.Data.GetValue(dr, "自定义5").ToString();
            string CardID = seltevio.Tools.ToDBC(seltevio.Data.GetValue(dr, "ID卡号").ToString());
            int ConsultantID = Convert.ToInt32(seltevio.Data.GetValue(dr, "顾问工号", 1));
            // Rows[0] indexes the returned table directly, so the 顾问工号, 1 by default, must name a
            // user that GetUser finds; otherwise the exception leaves ToClass, ImportStudentTran
            // rethrows it, and the import stops at this row with earlier rows kept.
            string ConsultantName = (string)VELLEREN.db.Users.GetUser(ConsultantID).Rows[0]["TrueName"];
            string PassWord = seltevio.Data.GetValue(dr, "密码", "").ToString();
            // The 密码 cell, or an empty string, is passed with StudentID, birth date and both phone
            // numbers to seltevio.Tools.GetStuDefPassword, and its result is what gets stored.
            PassWord = seltevio.Tools.GetStuDefPassword(StudentID, PassWord, BirthDate, Phone, Tel);
            int MediaID = Convert.ToInt32(seltevio.Data.GetValue(dr, "媒体编号", 1));
            // Same rule as the school: the media ID from the cell is kept, and an uncached ID
            // takes its name from db.GetValue for MediaID 1.
            DataRow md = seltevio.Cache.GetMedia().Rows.Find(MediaID);
            string MediaName = md == null ? db.GetValue("Media", "MediaName", "MediaID", 1).ToString() : md["MediaName"].ToString();
            string Remark = seltevio.Data.GetValue(dr, "备注").ToString();
            // The row's 备注 becomes both the student's remark and the enrollment remark later
            // passed to AddClass.
            remark = Remark;
            object NextRetDate = seltevio.Data.GetValue(dr, "下次回访日期", DBNull.Value);
            int FPState = Convert.ToInt32(seltevio.Data.GetValue(dr, "指纹状态", 1));
            string FPCode = seltevio.Data.GetValue(dr, "指纹编码").ToString();
            int ClerkID = Convert.ToInt32(seltevio.Data.GetValue(dr, "录入人工号", 1));
            // The clerk's name is looked up the same way as the consultant's, with the same need
            // for an existing user.
            string ClerkName = (string)VELLEREN.db.Users.GetUser(ClerkID).Rows[0]["TrueName"];
            //邮寄地址
            string Country = seltevio.Data.GetValue(dr, "国家").ToString();
            string Nation = seltevio.Data.GetValue(dr, "民族").ToString();
            string Province = seltevio.Data.GetValue(dr, "省份").ToString();
            string City = seltevio.Data.GetValue(dr, "城市").ToString();
            string Vocces = seltevio.Data.GetValue(dr, "区县").ToString();
            string Street = seltevio.Data.GetValue(dr, "街道").ToString();
            string Consignee = seltevio.Data.GetValue(dr, "收件人").ToString();
            string ReceiveTel = seltevio.Data.GetValue(dr, "收件人电话").ToString();
            string BeeChat = seltevio.Data.GetValue(dr, "微信号").ToString();
            int Hight = Convert.ToInt32(seltevio.Data.GetValue(dr, "身高", 0));
            int Weight = Convert.ToInt32(seltevio.Data.GetValue(dr, "体重", 0));
            //锁定状态
            int Lock = Convert.ToInt32(seltevio.Data.GetValue(dr, "状态", 1));
  
            // cid and the later CourseClassID both read 班号 with default 0, so 0 means the row
            // names no class.
            int cid = Convert.ToInt32(seltevio.Data.GetValue(dr, "班号", 0));
            #region 导入报名信息
            // 导入报名信息
            CourseQty = Convert.ToDecimal(seltevio.Data.GetValue(dr, "课时", -1));
            Price = Convert.ToDecimal(seltevio.Data.GetValue(dr, "单价", -1));
            ShouldMoney = Convert.ToDecimal(seltevio.Data.GetValue(dr, "总价", -1));
            // A blank 有效期 is passed on as null to GetDBDateTime, and whatever that returns is
            // given to AddClass as UseLimit.
            UseLimit = seltevio.Data.GetDBDateTime(seltevio.Data.GetValue(dr, "有效期", null));
            #endregion
            NeedSignUp = false;
            int ReID = 0;
            #region 插入数据
            // The student is inserted on a connection of its own with no transaction, so it is
            // committed immediately; that is what lets ImportStudentTran delete it again when the
            // enrollment below fails.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;

                Conn.Open();

                // A 班号 has to name an existing Class row, and ClassType 1 marks it one-to-one.
                // These checks return before any insert, so such failures leave nothing to clean
                // up, and returning inside the using block still disposes the connection.
                if (cid > 0)
                {
                    //1 检测是否存在班级
                    List<object> res = pi.db.getValues(Comm, "Select ClassType from Class where ClassID=@ClassID", true, pi.db.Param("@ClassID", OleDbType.Integer, cid));
                    if (res.Count == 0)
                    {
                        return "班级不存在。";
                    }
                    else
                    {
                        // res[0] is unboxed straight to int, so ClassType is expected to come back
                        // as an int value.
                        int classtype = (int)res[0];
                        if (classtype == 1)
                        {
                            IsOneToOne = true;
                        }
                    }

                }
                else
                {
                    // With inputClass set every row must carry a class; without it, a row with no
                    // 班号 imports only the student.
                    if (inputClass)
                        return "班号不存在。";
                }

                //如果学号重复，不用执行插入操作
                ReID = StudentManager.Repeat.GetStudent(Comm, CustomStudentID, StudentID, StudentName, Tel, Phone, Email, QQ, UniID);
                if (ReID == 0)
                {
                    // HttpContext.Current is null outside a web request, so this insert needs a
                    // live request; its client address is stored with the current time and
                    // ImportBatchID, the value RollbackTran later filters on.
                    VELLEREN.db.Student.InsertStudent(Comm, StudentID, StudentName, PYStr, AliasName, Hexadecimalism, Sex, TypeID, BirthDate,
                    ApplySchoolID, ApplySchoolName, GraduateSchoolID, PassWord, NowIntegration, ApplyMoment, Tel, Phone, Phone1, Phone2, Phone3, QQ,
                    Email, Address, ZIP, School, SchoolClass, Specialty, Company, Duty, Eudcation, VipMoment, VipLevel, FatherName, FatherTel,
                    FatherCompany, FatherDuty, MotherName, MotherTel, MotherCompany, MotherDuty, UniID, Field1, Field2, Field3, Field4, Field5,
                    CardID, ConsultantID, ConsultantName, MediaID, MediaName, Remark, NextRetDate, FPState, FPCode, ClerkID, ClerkName,
                    Country, Nation, Province, City, Vocces, Street, Consignee, ReceiveTel, BeeChat, Hight, Weight,Lock,
                    3,
                    HttpContext.Current.Request.UserHostAddress, cDateTime.Now.ToString(), 0, ImportBatchID);
                }

                Conn.Close();
            }
            #endregion
            // CourseClassID repeats the 班号 read above as cid, default 0.
            int CourseClassID = Convert.ToInt32(seltevio.Data.GetValue(dr, "班号", 0));
            string ApplyDate = seltevio.Data.GetValue(dr, "报名日期", cDateTime.Now.ToString()).ToString();
            // The one-to-one and ordinary branches run the same steps: a new student is enrolled
            // under StudentID, a reused student under ReID unless already in that class, which is
            // reported as a duplicate. Any AddClass result other than "OK" is returned as the
            // failure reason.
            if (!IsOneToOne)
            {
                // 导入报名信息
                if (CourseClassID > 0)
                {
                    if (ReID == 0)
                    {
                        string mess  = StuClassManager.AddClass(StudentID, CourseClassID, ApplyDate, CourseQty, Price, ShouldMoney,
                            UseLimit, NeedSignUp, remark, ClerkID);
                        if (mess != "OK")
                        {
                            return mess;
                        }
                    }
                    else
                    {
                        // ExistClass keeps a reused student from being enrolled twice in one
                        // class; the message returned marks the row failed, and because that
                        // student existed beforehand ImportStudentTran does not delete it.
                        if (!VELLEREN.db.Student.ExistClass(ReID, CourseClassID))
                        {
                            string mess = StuClassManager.AddClass(ReID, CourseClassID, ApplyDate, CourseQty, Price, ShouldMoney, UseLimit, NeedSignUp, remark, ClerkID);
                            if (mess != "OK")
                            {
                                return mess;
                            }
                        }
                        else
                            return "学员已存在，不能重复导入。";
                    }
                }
                else
                {
                    if (inputClass)
                        return "班号不存在。";
                }
            }
            else
            {
                // 导入报名信息
                if (CourseClassID > 0)
                {
                    if (ReID == 0)
                    {
                        string mess = StuClassManager.AddClass(StudentID, CourseClassID, ApplyDate, CourseQty, Price, ShouldMoney,
                            UseLimit, NeedSignUp, remark, ClerkID);
                        if (mess != "OK")
                        {
                            return mess;
                        }
                        
                    }
                    else
                    {
                        if (!VELLEREN.db.Student.ExistClass(ReID, CourseClassID))
                        {
                            string mess = StuClassManager.AddClass(ReID, CourseClassID, ApplyDate, CourseQty, Price, ShouldMoney, UseLimit, NeedSignUp, remark, ClerkID);
                            if (mess != "OK")
                            {
                                return mess;
                            }
                        }
                        else
                            return "学员已存在，不能重复导入。";
                    }
                }
                else
                {
                    if (inputClass)
                        return "班号不存在。";
                }
            }
            // The empty string is what ImportStudentTran treats as success.
            return "";
        }

        /// <summary>
        /// Read once from VELLEREN.db when ImportManager is first used. The nested Log class reads
        /// these private fields of its enclosing class, so every method shares one connection
        /// string, and the Log Tran methods share the transaction timeout.
        /// </summary>
        private static string connectionString = VELLEREN.db.ConnectionString;
        private static int tranTimeOut = VELLEREN.db.TranTimeOut;

        /// <summary>
        /// Imports classes in one transaction and returns how many rows were skipped because a
        /// class with the same ClassID or ClassName already exists. Any invalid row, such as an
        /// unknown course, school, classroom or teacher, or a course whose unit is not 1, throws
        /// and rolls back every row of the file. startcid gives IDs to rows without a usable 班级编号;
        /// no ImportLog row is written here.
        /// </summary>
        public static int ImportClassTran(DataTable dt, int startcid , string fileName, int fileSize, int userID, string trueName, bool filterRepeat)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Trans = Conn.BeginTransaction();
                // CommandTimeout is in seconds, and 3000 applies to each command run on this
                // transaction.
                Comm.CommandTimeout = 3000;
                Comm.Transaction = Trans;
                try
                {
                    int Repeat = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A blank or zero 班级编号 reads as 0 and is replaced by startcid; any
                        // positive number is kept as the class ID.
                        int ClassID = Convert.ToInt32(GetValue(dr, "班级编号", 0));
                        if (ClassID <= 0 && !(ClassID.ToString().Length == 8))
                        {
                            ClassID = startcid;
                        }
                        string ClassName = GetValue(dr, "班级名称").ToString();

                        int CourseID = Convert.ToInt32(GetValue(dr, "课程编号", 0));
                        string CourseName = GetValue(dr, "课程名称").ToString();

                        // GetClassTypeValue turns 一对一 or "1" into 1 and any other non-empty text
                        // into 0.
                        int ClassType = Convert.ToInt32(GetClassTypeValue(dr, "班级类型", 0));

                        int TrueTeacherID = Convert.ToInt32(GetValue(dr, "主讲老师工号", 0));
                        string TrueTeacherName = GetValue(dr, "主讲老师姓名").ToString();

                        // A blank 班主任工号 stays DBNull; any other value is converted to int so the
                        // later "is int" tests can see it.
                        object TeacherClassID = GetValue(dr, "班主任工号", DBNull.Value);
                        if (TeacherClassID != DBNull.Value) TeacherClassID = Convert.ToInt32(TeacherClassID);
                        object TeacherClassName = GetValue(dr, "班主任姓名", DBNull.Value);
                        string AddInfoDate = GetValue(dr, "开课日期", cDateTime.Now.ToString()).ToString();
                        object ExitInfoDate = GetValue(dr, "结束日期", DBNull.Value);

                        string DoClassMode = GetValue(dr, "上课规律").ToString();

                        int ClassRoomID = Convert.ToInt32(GetValue(dr, "教室编号", 0));
                        string ClassRoomName = GetValue(dr, "教室名称").ToString();

                        int InviteCount = Convert.ToInt32(GetValue(dr, "计划招生数", 0));

                        decimal LessonCount = Convert.ToDecimal(GetValue(dr, "剩余课时", 0));

                        decimal BossFee = Convert.ToDecimal(GetValue(dr, "主讲课时提成", 0));
                        decimal TAFee = Convert.ToDecimal(GetValue(dr, "助教课时提成", 0));

                        int IsAutoSignUp = Convert.ToInt32(GetValue(dr, "学员自助购买", 0));

                        string Field1 = GetValue(dr, "自定义1").ToString();
                        string Field2 = GetValue(dr, "自定义2").ToString();
                        string Field3 = GetValue(dr, "自定义3").ToString();
                        string Field4 = GetValue(dr, "自定义4").ToString();
                        string Field5 = GetValue(dr, "自定义5").ToString();

                        int SchoolID = Convert.ToInt32(GetValue(dr, "校区编号", 0));
                        string SchoolName = GetValue(dr, "校区名称").ToString();
                        string Remark = GetValue(dr, "班级介绍").ToString();
                        // A one-to-one class always plans for exactly one student, whatever 计划招生数
                        // says.
                        if (ClassType == 1)
                        {
                            InviteCount = 1;
                        }
                        // Course, school, classroom and teacher are resolved alike: a positive ID
                        // takes its name from the seltevio.Cache table, or from db.GetValue when
                        // the cache has no row, replacing any name in the sheet. A missing ID is
                        // looked up by name in the cache and then in the database, and a result
                        // still not positive throws, rolling back the whole file.
                        if (CourseID > 0)
                        {
                            DataRow cr = seltevio.Cache.GetCourse().Rows.Find(CourseID);
                            CourseName = cr == null ? db.GetValue("Course", "CourseName", "CourseID", CourseID).ToString() : cr["CourseName"].ToString();
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(CourseName))
                            {
                                // Single quotes are doubled because DataTable.Select parses the
                                // name inside a quoted literal, so a course named Kid's English is
                                // searched as 'Kid''s English'.
                                DataRow[] drss = seltevio.Cache.GetCourse().Select("CourseName='" + CourseName.Replace("'", "''") + "'");
                                if (drss == null || drss.Length == 0) CourseID = (int)db.GetValue("Course", "CourseID", "CourseName", CourseName);
                                else CourseID = (int)drss[0]["CourseID"];
                            }
                            if (CourseID <= 0)
                            {
                                throw new Exception("非法课程名称:" + CourseName + ".");
                            }
                        }
                        // Only courses whose UnitID is 1 are accepted; ImportCourseTran always
                        // creates courses with UnitID 1 and UnitName 课时.
                        int Unitid = (int)db.GetValue("Course", "UnitID", "CourseID", CourseID);
                        if (Unitid != 1)
                        {
                            throw new  Exception("班级课程单位必须是课时。");
                        }
                        // A blank 班级名称 is generated only for IDs of eight or more digits: course
                        // name, two-digit year of cDateTime.Now, a dash, the number in the ID's
                        // fifth to eighth digits without leading zeros, then 个人班 for one-to-one or
                        // 班. For course 数学 and ClassID 12340056 the digits "0056" parse to 56,
                        // giving 数学yy-56班 with yy the current year. Shorter IDs keep an empty
                        // name.
                        if (ClassName.Length == 0)
                        {
                            if (ClassID.ToString().Length >= 8)
                            {
                                if (ClassType == 1)
                                {
                                    ClassName = CourseName + String.Format("{0:yy}-{1}", cDateTime.Now, Convert.ToString(int.Parse(ClassID.ToString().Substring(4, 4)))) + "个人班";
                                }
                                else
                                {
                                    ClassName = CourseName + String.Format("{0:yy}-{1}", cDateTime.Now, Convert.ToString(int.Parse(ClassID.ToString().Substring(4, 4)))) + "班";
                                }
                                
                            }
                        }
                        if (SchoolID > 0)
                        {
                            DataRow sr = seltevio.Cache.GetSchool().Rows.Find(SchoolID);
                            SchoolName = sr == null ? db.GetValue("School", "SchoolName", "SchoolID", SchoolID).ToString() : sr["SchoolName"].ToString();
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(SchoolName))
                            {
                                DataRow[] drss = seltevio.Cache.GetSchool().Select("SchoolName='" + SchoolName.Replace("'", "''") + "'");
                                if (drss == null || drss.Length == 0) SchoolID = (int)db.GetValue("School", "SchoolID", "SchoolName", SchoolName);
                                else SchoolID = (int)drss[0]["SchoolID"];
                            }
                            if (SchoolID <= 0)
                            {
                                throw new Exception("非法校区名称:" + SchoolName + ".");
                            }
                        }
                        if (ClassRoomID > 0)
                        {
                            DataRow cr = seltevio.Cache.GetClassroom().Rows.Find(ClassRoomID);
                            ClassRoomName = cr == null ? db.GetValue("Classroom", "ClassroomName", "ClassroomID", ClassRoomID).ToString() : cr["ClassroomName"].ToString();
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(ClassRoomName))
                            {
                                DataRow[] drss = seltevio.Cache.GetClassroom().Select("ClassroomName='" + ClassRoomName.Replace("'", "''") + "'");
                                if (drss == null || drss.Length == 0) ClassRoomID = (int)db.GetValue("Classroom", "ClassroomID", "ClassroomName", ClassRoomName);
                                else ClassRoomID = (int)drss[0]["ClassroomID"];
                            }
                            if (ClassRoomID <= 0)
                            {
                                throw new  Exception("非法教室名称:" + ClassRoomName + ".");
                            }
                        }
                        if (TrueTeacherID > 0)
                        {
                            DataRow ur = seltevio.Cache.GetUsers().Rows.Find(TrueTeacherID);
                            TrueTeacherName = ur == null ? db.GetValue("Users", "TrueName", "UserID", TrueTeacherID).ToString() : ur["TrueName"].ToString();
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(TrueTeacherName))
                            {
                                DataRow[] drss = seltevio.Cache.GetUsers().Select("TrueName='" + TrueTeacherName.Replace("'", "''") + "'");
                                // When the cache has no user of that name, db.Users.GetUserID is
                                // asked; when it has several, the import stops rather than choose
                                // one.
                                if (drss == null || drss.Length == 0) TrueTeacherID = db.Users.GetUserID(TrueTeacherName);
                                else
                                {
                                    if (drss.Length == 1) TrueTeacherID = (int)drss[0]["UserID"];
                                    else throw new Exception("发现同名主讲老师:" + TrueTeacherName + ".");
                                }
                            }
                            if (TrueTeacherID <= 0)
                            {
                                throw new Exception("非法主讲老师:" + TrueTeacherName + ".");
                            }
                        }
                        // The head teacher is optional: a positive ID or a unique name is resolved
                        // as for the main teacher, but a blank or unresolved value becomes DBNull
                        // instead of throwing. Duplicate names still throw.
                        if (TeacherClassID is int && (int)TeacherClassID > 0)
                        {
                            DataRow ur = seltevio.Cache.GetUsers().Rows.Find(TeacherClassID);
                            TeacherClassName = ur == null ? db.GetValue("Users", "TrueName", "UserID", (int)TeacherClassID).ToString() : ur["TrueName"].ToString();
                        }
                        else
                        {
                            if (TeacherClassName is string && !string.IsNullOrEmpty((string)TeacherClassName))
                            {
                                DataRow[] drss = seltevio.Cache.GetUsers().Select("TrueName='" + ((string)TeacherClassName).Replace("'", "''") + "'");
                                if (drss == null || drss.Length == 0) TeacherClassID = db.Users.GetUserID((string)TeacherClassName);
                                else
                                {
                                    if (drss.Length == 1) TeacherClassID = (int)drss[0]["UserID"];
                                    else throw new Exception("发现同名班主任:" + TeacherClassName + ".");
                                }
                            }
                        }
                        // A non-positive ID becomes DBNull, an empty name becomes DBNull, and a
                        // name whose ID stayed DBNull is dropped as well, so a head-teacher name
                        // is stored only together with an ID.
                        if (TeacherClassID is int && (int)TeacherClassID <= 0)
                        {
                            TeacherClassID = DBNull.Value;
                        }
                        if (TeacherClassName is string && string.IsNullOrEmpty((string)TeacherClassName))
                        {
                            TeacherClassName = DBNull.Value;
                        }
                        else
                        {
                            if (TeacherClassID == DBNull.Value) TeacherClassName = DBNull.Value;
                        }

                        //开课时长从课程获取
                        List<object> lst = pi.db.getValues(Comm, "Select LessonMinute,Lessons from Course where CourseID = " + CourseID);
                        int Lesminute = (int)lst[0];
                        if (LessonCount <= 0)
                        {
                            LessonCount = seltevio.Data.GetDecimal(lst[1]);//课时
                        }

                        // The class is recorded as entered by UserID 1, whose TrueName is read for
                        // UserName.
                        int UserID = 1;//录入人
                        string UserName = (string)VELLEREN.db.Users.GetUser(UserID).Rows[0]["TrueName"];

                        // A row is a repeat when any class already has its ClassID or its
                        // ClassName, so a generated name that collides also skips the row. Repeats
                        // are counted and the loop goes on.
                        int ID = pi.db.getInt(Comm, "Select Count(*) from Class where ClassID=@ClassID or ClassName = @ClassName", true,
                            pi.db.Param("@ClassID", OleDbType.Integer, ClassID),
                            pi.db.Param("@ClassName", OleDbType.VarChar, 100, ClassName));
                        if (ID == 0)
                        {
                            VELLEREN.db.Class.InsertClass(Comm, ClassID, ClassName, CourseID, CourseName, ClassType, TrueTeacherID,
                                TrueTeacherName, TeacherClassID, TeacherClassName, DoClassMode, ClassRoomID, ClassRoomName,
                                AddInfoDate, ExitInfoDate, InviteCount, LessonCount, Lesminute, BossFee, TAFee, IsAutoSignUp,
                                Field1, Field2, Field3, Field4, Field5, "", -1, -1,Remark, SchoolID, SchoolName, UserID, UserName);
                            // startcid advances only on insert, so the automatic ID of a repeated
                            // row is offered to the next row.
                            startcid++;
                        }
                        else
                            Repeat++;
                    }
                    // Commit runs only after every row went through, so one exception anywhere
                    // leaves the database as it was before the call.
                    Trans.Commit();
                    return Repeat;
                }
                catch (Exception ex)
                {
                    Trans.Rollback();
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
        /// Imports courses in one transaction and returns the number of rows skipped as name
        /// repeats. Every course gets UnitID 1 with UnitName 课时, the unit ImportClassTran requires.
        /// An exception on any row rolls back all rows.
        /// </summary>
        public static int ImportCourseTran(DataTable dt, string fileName, int fileSize, int userID, string trueName, bool filterRepeat)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Trans = Conn.BeginTransaction();
                Comm.CommandTimeout = 3000;
                Comm.Transaction = Trans;
                try
                {
                    int Repeat = 0;
                    // Whether the sheet has a 课程编号 column decides, for every row, between an ID
                    // from the sheet and a generated one.
                    bool containsCourseID = dt.Columns.Contains("课程编号");
                    foreach (DataRow dr in dt.Rows)
                    {
                        int CourseID = 0;
                        if (containsCourseID)
                        {
                            CourseID = Convert.ToInt32(seltevio.Data.GetValue(dr, "课程编号", 0));
                        }
                        string CourseName = seltevio.Data.GetValue(dr, "课程名称").ToString();
                        decimal CourseFee = Convert.ToDecimal(seltevio.Data.GetValue(dr, "单价", 0));
                        string UnitName = "课时";
                        int UnitID = 1;
                        // Blank cells default to 60 minutes per lesson, 0 total lessons, fee 0 and
                        // course type 1.
                        int LessonMinute = Convert.ToInt32(seltevio.Data.GetValue(dr, "每课时分钟数", 60));
                        decimal Lessons = Convert.ToDecimal(seltevio.Data.GetValue(dr, "总课时", 0));
                        int CourseTypeID = Convert.ToInt32(seltevio.Data.GetValue(dr, "分类编号", 1));
                        // An uncached 分类编号 keeps its ID while the type name falls back to
                        // db.GetValue for CourseTypeID 1.
                        DataRow cr = seltevio.Cache.GetCourseType().Rows.Find(CourseTypeID);
                        string CourseTypeName = cr == null ? db.GetValue("CourseType", "CourseTypeName", "CourseTypeID", 1).ToString() : cr["CourseTypeName"].ToString();
                        int Repeated = 0;
                        if (filterRepeat)
                        {
                            // Without filterRepeat Repeated stays 0 and every row is inserted.
                            Repeated = FilterRepeat(Comm, CourseName);
                        }
                        if (Repeated == 0)
                        {
                            if (!containsCourseID)
                            {
                                // The value from db.GetMaxID on this command, plus one, is passed
                                // as the new CourseID.
                                int newCourseID = db.GetMaxID(Comm, "Course", "CourseID");
                                VELLEREN.db.Course.InsertCourse(Comm, CourseName, CourseTypeID, CourseTypeName, CourseFee, UnitID, UnitName, LessonMinute, Lessons, "", newCourseID + 1);
                            }
                            else
                            {
                                // With an ID column the cell's 课程编号 is used, and a blank cell
                                // gives 0.
                                VELLEREN.db.Course.InsertCourse(Comm, CourseID, CourseName, CourseTypeID, CourseTypeName, CourseFee, UnitID, UnitName, LessonMinute, Lessons, "", CourseID);
                            }
                        }
                        else
                        {
                            Repeat++;
                        }
                    }
                    Trans.Commit();
                    return Repeat;
                }
                catch (Exception ex)
                {
                    Trans.Rollback();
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
        /// Counts courses with exactly this name on the caller's command, clearing its parameters
        /// first. A blank or whitespace-only name produces the condition 1=2, so the count is 0 and
        /// the row is never treated as a repeat.
        /// </summary>
        public static int FilterRepeat(OleDbCommand Comm, string CourseName)
        {
            Comm.Parameters.Clear();
            string strWhere = null;
            if (!string.IsNullOrEmpty(CourseName.Trim()))
            {
                strWhere = strWhere + seltevio.Data.Or(strWhere) + "Course.CourseName = @CourseName";
                Comm.Parameters.Add("@CourseName", OleDbType.VarChar).Value = CourseName;
            }
            if (string.IsNullOrEmpty(strWhere))
            {
                strWhere = "1=2";
            }
            Comm.CommandText = ("Select Count(Course.CourseID) from Course") + (string.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere);
            return (int)Comm.ExecuteScalar();
        }

        /// <summary>
        /// Imports staff users in one transaction and returns the number of rows skipped as
        /// repeats. Every password is hashed and every user gets avatar 1.gif. An exception on any
        /// row rolls back the whole file.
        /// </summary>
        public static int ImportUsersTran(DataTable dt, string fileName, int fileSize, int userID, string trueName, bool filterRepeat)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Trans = Conn.BeginTransaction();
                Comm.CommandTimeout = 3000;
                Comm.Transaction = Trans;
                try
                {
                    int Repeat = 0;
                    bool containsUserID = dt.Columns.Contains("工号");
                    foreach (DataRow dr in dt.Rows)
                    {
                        int UserId = 0;
                        if (containsUserID)
                        {
                            UserId = Convert.ToInt32(seltevio.Data.GetValue(dr, "工号", 0));
                        }
                        //默认密码为手机号的后六位
                        string pwd = "";
                        // The 手机 cell is passed through seltevio.Tools.ToDBC and trimmed, and its
                        // last six characters become the default password, so 12345678901 gives
                        // 678901; fewer than six characters leave the default empty.
                        string mobile = seltevio.Tools.ToDBC(seltevio.Data.GetValue(dr, "手机", "").ToString()).Trim();
                        if (mobile.Length >= 6)
                        {
                            pwd =  mobile.Substring(mobile.Length - 6, 6);
                        }
                        string UserName = seltevio.Data.GetValue(dr, "员工帐号").ToString();
                        // A 密码 cell overrides that default; whichever text wins, including an
                        // empty one, goes through seltevio.Tools.Md5 before it is stored.
                        string PassWord = seltevio.Tools.Md5(seltevio.Data.GetValue(dr, "密码", pwd).ToString());
                        string TrueName = seltevio.Data.GetValue(dr, "真实姓名").ToString();
                        int Sex = Convert.ToInt32(seltevio.Data.GetSexValue(dr, "性别", 0));
                        object BirthDate = seltevio.Data.GetValue(dr, "出生日期", DBNull.Value);
                        object HireDate = seltevio.Data.GetValue(dr, "任聘日期", cDateTime.Now.ToString());
                        string Phone = seltevio.Data.GetValue(dr, "手机").ToString();
                        int SchoolID = Convert.ToInt32(seltevio.Data.GetValue(dr, "校区编号", 1));
                        // UserId 1 is always placed in school 1, whatever the sheet says.
                        if (UserId == 1)
                            SchoolID = 1;
                        DataRow sr = seltevio.Cache.GetSchool().Rows.Find(SchoolID);
                        // An uncached 校区编号 keeps its ID while the name falls back to db.GetValue
                        // for SchoolID 1.
                        string SchoolName = sr == null ? VELLEREN.db.GetValue("School", "SchoolName", "SchoolID", 1).ToString() : sr["SchoolName"].ToString();
                        int Repeated = 0;
                        if (filterRepeat)
                        {
                            Repeated = FilterRepeat(Comm, UserName, TrueName, Phone);
                        }
                        if (Repeated == 0)
                        {
                            // Without a 工号 column every row inserts a new user. With one, an
                            // existing UserID is updated in place and an unknown one is inserted
                            // under that ID. Both paths pass avatar 1.gif and the same trailing
                            // argument 1.
                            if (!containsUserID)
                            {
                                VELLEREN.db.Users.InsertUser(Comm, UserName, TrueName, PassWord, Sex, "1.gif", Phone, SchoolID, SchoolName,
                                    BirthDate, HireDate, 1);
                            }
                            else
                            {
                                // The UserID is an int, concatenated into the count query as a
                                // number.
                                int c = pi.db.getInt(Comm, "Select Count(*) from Users where UserID=" + UserId);
                                if (c > 0)
                                {
                                    VELLEREN.db.Users.UpdateUser(Comm, UserName, TrueName, PassWord, Sex, "1.gif", Phone, SchoolID, SchoolName,
                                    BirthDate, HireDate, 1, UserId);
                                }
                                else
                                {
                                    VELLEREN.db.Users.InsertUser(Comm, UserId, UserName, TrueName, PassWord, Sex, "1.gif", Phone, SchoolID, SchoolName,
                                    BirthDate, HireDate, 1);
                                }
                            }
                        }
                        else
                        {
                            Repeat++;
                        }
                    }
                    Trans.Commit();
                    return Repeat;
                }
                catch (Exception ex)
                {
                    Trans.Rollback();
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
        /// Counts users whose UserName or Phone equals the row's values, each condition added only
        /// when its value is not blank. With both blank the condition is 1=2 and the count is 0.
        /// Parameters are added in the same order as their placeholders, as positional binding
        /// requires.
        /// </summary>
        public static int FilterRepeat(OleDbCommand Comm, string UserName, string TrueName, string Phone)
        {
            Comm.Parameters.Clear();
            string strWhere = null;
            if (!string.IsNullOrEmpty(UserName.Trim()))
            {
                strWhere = strWhere + seltevio.Data.Or(strWhere) + "Users.UserName = @UserName";
                Comm.Parameters.Add("@UserName", OleDbType.VarChar).Value = UserName;
            }
            if (!string.IsNullOrEmpty(Phone.Trim()))
            {
                strWhere = strWhere + seltevio.Data.Or(strWhere) + "Users.Phone = @Phone";
                Comm.Parameters.Add("@Phone", OleDbType.VarChar).Value = Phone;
            }
            if (string.IsNullOrEmpty(strWhere))
            {
                strWhere = "1=2";
            }
            Comm.CommandText = ("Select Count(Users.UserID) from Users") + (string.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere);
            return (int)Comm.ExecuteScalar();
        }

        /// <summary>
        /// Imports potential students without a transaction, so each InsertPotential commits alone
        /// and an exception part way leaves earlier rows stored. A log row is written first and
        /// every potential carries its ImportBatchID. It returns the number of rows skipped as
        /// duplicates, and the log's Rows is reduced to match, so 10 rows with 3 duplicates leaves
        /// 7.
        /// </summary>
        public static int ImportPotentialTran(DataTable dt, string fileName, int fileSize, int userID, string trueName, bool filterRepeat)
        {
            // Snapshots of recent contacts are loaded once before the loop; rows inserted by this
            // import are not added to them, so two identical rows in the same file are both
            // inserted.
            DataTable pots = GetPotentials(seltevio.PreDays);
            DataTable stus = GetStudents(seltevio.PreDays);
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                // CommandTimeout is in seconds and applies to each command run on this connection.
                Comm.CommandTimeout = 30000;
                try
                {
                    int ImportBatchID = ImportManager.Log.InsertImportLog(Comm, fileName, fileSize, dt.Rows.Count, ImportType.潜在学员, cDateTime.Now.ToString(), userID, trueName);
                    int Repeat = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        string Name = GetValue(dr, "姓名").ToString();
                        int Sex = Convert.ToInt32(GetSexValue(dr, "性别", 0));
                        string Hexadecimalism = GetValue(dr, "称呼").ToString();
                        object BirthDate = GetValue(dr, "出生日期", DBNull.Value);
                        int SchoolID = Convert.ToInt32(GetValue(dr, "校区编号", 1));
                        DataRow sr = seltevio.Cache.GetSchool().Rows.Find(SchoolID);
                        string SchoolName = sr == null ? VELLEREN.db.GetValue("School", "SchoolName", "SchoolID", 1).ToString() : sr["SchoolName"].ToString();
                        int PotentialCourse = Convert.ToInt32(GetValue(dr, "课程编号", 1));
                        DataRow cr = seltevio.Cache.GetPotCourse().Rows.Find(PotentialCourse);
                        string PotentialCourseName = cr == null ? VELLEREN.db.GetValue("Course", "CourseName", "CourseID", 1).ToString() : cr["CourseName"].ToString();
                        int Origin = Convert.ToInt32(GetValue(dr, "来源类型", 0));
                        int OldStudent = Convert.ToInt32(GetValue(dr, "是否老学员", 0));
                        object OldStudentID = GetValue(dr, "原学号", DBNull.Value);
                        int ClientNature = Convert.ToInt32(GetValue(dr, "客户状态", 1));
                        DataRow nr = seltevio.Cache.GetStatus().Rows.Find(ClientNature);
                        string ClientNatureName = nr == null ? VELLEREN.db.GetValue("Status", "StatusName", "StatusID", 1).ToString() : nr["StatusName"].ToString();
                        string AddInfoTime = GetValue(dr, "咨询日期", cDateTime.Now.ToString()).ToString();
                        string DoClassMode = GetValue(dr, "上课规律").ToString();
                        string Tel = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话").ToString());
                        string Phone = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "手机").ToString());
                        string Phone1 = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话1").ToString());
                        string Phone2 = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话2").ToString());
                        string Phone3 = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "电话3").ToString());
                        string QQ = seltevio.Tools.ToDBC(seltevio.Data.GetStrNumValue(dr, "QQ").ToString());
                        string Email = seltevio.Tools.ToDBC(GetValue(dr, "电子邮箱").ToString());
                        string Address = GetValue(dr, "通信地址").ToString();
                        string ZIP = seltevio.Tools.ToDBC(GetValue(dr, "邮编").ToString());
                        string School = GetValue(dr, "学校").ToString();
                        string SchoolClass = GetValue(dr, "年级").ToString();
                        string Specialty = GetValue(dr, "班级").ToString();
                        string Field1 = GetValue(dr, "自定义1").ToString();
                        string Field2 = GetValue(dr, "自定义2").ToString();
                        string Field3 = GetValue(dr, "自定义3").ToString();
                        string Field4 = GetValue(dr, "自定义4").ToString();
                        string Field5 = GetValue(dr, "自定义5").ToString();
                        string CardID = seltevio.Tools.ToDBC(GetValue(dr, "ID卡号").ToString());
                        // Only when seltevio.PotentialMode is 3 does the mode depend on the row: a
                        // positive 录入人工号 gives 0, a blank or non-positive one gives 1. In every
                        // other mode it stays 0.
                        int AcquisitionMode = 0;
                        if (seltevio.PotentialMode == 3)
                        {
                            if (Convert.ToInt32(GetValue(dr, "录入人工号", 0)) > 0)
                            {
                                AcquisitionMode = 0;
                            }
                            else
                            {
                                AcquisitionMode = 1;
                            }
                        }

                        int MediaID = Convert.ToInt32(GetValue(dr, "媒体编号", 1));
                        DataRow md = seltevio.Cache.GetMedia().Rows.Find(MediaID);
                        string MediaName = md == null ? VELLEREN.db.GetValue("Media", "MediaName", "MediaID", 1).ToString() : md["MediaName"].ToString();
                        object NextRetDate = GetValue(dr, "下次回访日期", DBNull.Value);
                        string Remark = GetValue(dr, "备注").ToString();
                        string CollectorName = GetValue(dr, "数据采集人").ToString();
                        // The 数据采集人 text from the sheet is stored alongside the name looked up for
                        // 采集人工号, default 1; that lookup, like the clerk's, requires an existing
                        // user.
                        int CollectorID = Convert.ToInt32(GetValue(dr, "采集人工号", 1));
                        string CollectorName1 = (string)VELLEREN.db.Users.GetUser(CollectorID).Rows[0]["TrueName"];

                        //导入后实行顾问分配。导入时填写谁就分给谁
                        int ClerkID = Convert.ToInt32(GetValue(dr, "录入人工号", 1));
                        string ClerkName = (string)VELLEREN.db.Users.GetUser(ClerkID).Rows[0]["TrueName"];
                        int ConsultantID = ClerkID;
                        string ConsultantName = ClerkName;

                        // The consultation date doubles as the assignment date.
                        string GetDate = AddInfoTime;
                        int Repeated = 0;
                        if (filterRepeat)
                        {
                            // Each non-blank contact is matched against both snapshots: Tel and
                            // Phone are each compared with the Tel and the Phone columns, Email
                            // with Email and QQ with QQ, and every match adds to Repeated. A 电话
                            // equal to one stored student's Phone gives Repeated 1 and the row is
                            // skipped.
                            string tempTel = Tel.Trim();
                            string tempPhone = Phone.Trim();
                            string tempEmail = Email.Trim();
                            string tempQQ = QQ.Trim();
                            if (!string.IsNullOrEmpty(tempTel))
                            {
                                Repeated = pots.Select(string.Format("Tel = '{0}'", tempTel.Replace("'", "''"))).Length;
                                Repeated += pots.Select(string.Format("Phone = '{0}'", Tel.Replace("'", "''"))).Length;
                                Repeated += stus.Select(string.Format("Tel = '{0}'", tempTel.Replace("'", "''"))).Length;
                                Repeated += stus.Select(string.Format("Phone = '{0}'", Tel.Replace("'", "''"))).Length;
                            }
                            if (!string.IsNullOrEmpty(tempPhone))
                            {
                                Repeated += pots.Select(string.Format("Phone = '{0}'", tempPhone.Replace("'", "''"))).Length;
                                Repeated += pots.Select(string.Format("Tel = '{0}'", tempPhone.Replace("'", "''"))).Length;
                                Repeated += stus.Select(string.Format("Phone = '{0}'", tempPhone.Replace("'", "''"))).Length;
                                Repeated += stus.Select(string.Format("Tel = '{0}'", tempPhone.Replace("'", "''"))).Length;
                            }
                            if (!string.IsNullOrEmpty(tempEmail))
                            {
                                Repeated += pots.Select(string.Format("Email = '{0}'", tempEmail.Replace("'", "''"))).Length;
                                Repeated += stus.Select(string.Format("Email = '{0}'", tempEmail.Replace("'", "''"))).Length;
                            }
                            if (!string.IsNullOrEmpty(tempQQ))
                            {
                                Repeated += stus.Select(string.Format("QQ='{0}'", tempQQ.Replace("'", "''"))).Length;
                                Repeated += pots.Select(string.Format("QQ='{0}'", tempQQ.Replace("'", "''"))).Length;
                            }
                        }
                        
                        // With filterRepeat off, Repeated stays 0 and every row is inserted.
                        if (Repeated == 0)
                        {
                            VELLEREN.db.Potential.InsertPotential(Comm, Name, PotentialCourse, PotentialCourseName, Origin, AddInfoTime, Sex, Hexadecimalism, "",
                                BirthDate, OldStudent, OldStudentID, Tel, Phone, Phone1, Phone2, Phone3, QQ, "", Email, Address, ZIP, School,
                                SchoolClass, Specialty, Field1, Field2, Field3, Field4, Field5, DoClassMode, MediaID, MediaName, ConsultantID, ConsultantName, GetDate,
                                Remark, ClientNature, ClientNatureName, Remark, NextRetDate, CollectorName, CollectorID, CollectorName1, ClerkID,
                                ClerkName, SchoolID, SchoolName, AcquisitionMode, ImportBatchID);
                        }
                        else
                        {
                            Repeat++;
                        }
                    }
                    // The log is touched only when duplicates were skipped; otherwise its full row
                    // count is already right.
                    if (Repeat > 0)
                        ImportManager.Log.UpdateImportLog(Comm, dt.Rows.Count - Repeat, ImportBatchID);
                    return Repeat;
                }
                catch (Exception ex)
                {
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
        /// Returns Tel, Phone, Email and QQ of potential students whose LastPostTime falls within
        /// the last PreDays days; PreDays 30 keeps those later than now minus 30 days. PreDays of 0
        /// or less yields the condition 1=2 and an empty table, which turns duplicate filtering in
        /// ImportPotentialTran into a no-op for potentials.
        /// </summary>
        public static DataTable GetPotentials(int PreDays)
        {

            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                string strWhere = null;
                Comm.Parameters.Clear();
                if (PreDays > 0)
                {
                    strWhere = strWhere + seltevio.Data.Or(strWhere) + "Potential.LastPostTime > @PreDays";
                    OleDbParameter param = Comm.Parameters.Add("@PreDays", OleDbType.DBTimeStamp);
                    DateTime dt = cDateTime.Now;
                    dt = dt.AddDays(-PreDays);
                    // The cutoff is passed as text into a DBTimeStamp parameter, so the provider
                    // converts it back to a date.
                    param.Value = dt.ToString();
                }
                if (string.IsNullOrEmpty(strWhere))
                {
                    strWhere = "1=2";
                }
                Comm.CommandText = ("Select Tel,Phone,Email,QQ from Potential") + (string.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere);
                Comm.Connection = Conn;
                OleDbDataAdapter Adapter = new OleDbDataAdapter();
                Adapter.SelectCommand = Comm;
                DataSet objDataSet = new DataSet();
                Adapter.Fill(objDataSet);
                DataTable objDataTable = objDataSet.Tables[0];
                return objDataTable;
            }
        }

        /// <summary>
        /// Same as GetPotentials but over Student, filtering on DateAndTime; PreDays of 0 or less
        /// likewise returns an empty table.
        /// </summary>
        public static DataTable GetStudents(int PreDays)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                string strWhere = null;
                Comm.Parameters.Clear();
                if (PreDays > 0)
                {
                    strWhere = strWhere + seltevio.Data.Or(strWhere) + "Student.DateAndTime > @PreDays";
                    OleDbParameter param = Comm.Parameters.Add("@PreDays", OleDbType.DBTimeStamp);
                    DateTime dt = cDateTime.Now;
                    dt = dt.AddDays(-PreDays);
                    param.Value = dt.ToString();
                }
                if (string.IsNullOrEmpty(strWhere))
                {
                    strWhere = "1=2";
                }
                Comm.CommandText = ("Select Tel,Phone,Email,QQ from Student") + (string.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere);
                Comm.Connection = Conn;
                OleDbDataAdapter Adapter = new OleDbDataAdapter();
                Adapter.SelectCommand = Comm;
                DataSet objDataSet = new DataSet();
                Adapter.Fill(objDataSet);
                DataTable objDataTable = objDataSet.Tables[0];
                return objDataTable;
            }
        }
        
        #region GetFirstColumnValue
        /// <summary>
        /// Uses an empty string as the default, so a missing or blank cell reads as "".
        /// </summary>
        public static object GetValue(DataRow dr, string name)
        {
            return GetValue(dr, name, "");
        }
        /// <summary>
        /// Reads a cell by column name and maps every kind of empty to defaultValue: a missing
        /// column, an empty string, null or DBNull all return it. A string of spaces is not empty
        /// and is returned as is. DateTime cells come back as their ToString text; other values are
        /// returned unchanged.
        /// </summary>
        public static object GetValue(DataRow dr, string name, object defaultValue)
        {
            if (dr.Table.Columns.Contains(name))
            {
                object o = dr[name];
                if (o is DateTime)
                {
                    return o.ToString();
                }
                else if (o is string)
                {
                    if (string.IsNullOrEmpty((string)o)) return defaultValue; else return o;
                }
                else
                {
                    if (o == null || o == DBNull.Value) return defaultValue; else return o;
                }
            }
            else return defaultValue;
        }
        /// <summary>
        /// Maps a 班级类型 cell to 0 or 1: 一对多 or "0" give 0, 一对一 or "1" give 1, and any other
        /// non-empty text gives 0. A blank or missing cell returns defaultValue, and a non-string
        /// cell such as the number 1 is returned unchanged for the caller's Convert.ToInt32.
        /// </summary>
        public static object GetClassTypeValue(DataRow dr, string name, object defaultValue)
        {
            if (dr.Table.Columns.Contains(name))
            {
                object o = dr[name];
                if (o is string)
                {
                    if (string.IsNullOrEmpty((string)o))
                    {
                        return defaultValue;
                    }
                    else
                    {
                        switch (o.ToString())
                        {
                            case "一对多":
                            case "0":
                                return 0;//一对多班
                            case "一对一":
                            case "1":
                                return 1;//一对一班
                            default:
                                return 0;//一对多班
                        }
                    }
                }
                else
                {
                    if (o == null || o == DBNull.Value) return defaultValue; else return o;
                }
            }
            else return defaultValue;
        }
        /// <summary>
        /// Maps a 性别 cell to 0 or 1: 女 or "0" give 0, 男 or "1" give 1, and any other text such as
        /// "M" gives 0. A blank or missing cell returns defaultValue, and a non-string cell is
        /// returned unchanged for the caller's Convert.ToInt32.
        /// </summary>
        public static object GetSexValue(DataRow dr, string name, object defaultValue)
        {
            if (dr.Table.Columns.Contains(name))
            {
                object o = dr[name];
                if (o is string)
                {
                    if (string.IsNullOrEmpty((string)o)) return defaultValue;
                    switch (o.ToString())
                    {
                        case "女":
                        case "0":
                            return 0;
                        case "男":
                        case "1":
                            return 1;
                        default:
                            return 0;
                    }
                }
                else
                {
                    if (o == null || o == DBNull.Value) return defaultValue; else return o;
                }
            }
            else return defaultValue;
        }

        #endregion

    }
}
