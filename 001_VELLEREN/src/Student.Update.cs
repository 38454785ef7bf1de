/*
 * Saves and removes student records in an OleDb database. Two UpdateStudent overloads each rebuild
 * a parameterized UPDATE with an optional photo slot and execute it on a command the caller
 * supplies. UpdateStudentTran and DeleteStudentTran open their own connection and transaction.
 * They run several statements in sequence on one shared OleDbCommand, then commit them together or
 * roll them back on an OleDbException. Every helper that takes an OleDbCommand overwrites its
 * CommandText and parameters, so each step re-creates what it needs. The remaining methods clear a
 * photo, record a login, and read a student's contact fields before passing them to another
 * accStatusID overload.
 */
using System;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 学员
        /// <summary>
        /// 学员
        /// </summary>
        public partial class Student
        {
            #region UpdateStudent 编辑学员
            /// <summary>
            /// 编辑学员
            /// </summary>
            /// <returns></returns>
            public static Boolean UpdateStudent(OleDbCommand Comm, string StudentName, string PYSimple, string Byname, string Appellation, int Sex, int StudentType, object Birthday, int SchoolID, string SchoolName, object Photo, string Password, int Points, string DateAndTime, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string QQ, string Email, string HomeAddress, string PostCode, string School, string Grade, string Class, string Company, string Headship, string Diploma, object VIPLastDate, int SignInSMS, string FatherName, string FatherPhone, string FatherUnit, string FatherHeadship, string MotherName, string MotherPhone, string MotherUnit, string MotherHeadship, string IDcard, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string SignInID, object ConsultantID, object ConsultantName, int MediaID, string MediaName, string Remark, object NextReplyDate, int FingerState, string FingerCode, int UserID, string TrueName, string Country, string Nation, string Province, string City, string Area, string Street, string Consignee, string ConsigneePhone, string WeiXin, int Height, int Weight, int LockState, int StudentID)
            {
                // Full update over every column the shorter overload below writes, plus PYSimple,
                // Byname, Appellation, Points, DateAndTime, VIPLastDate, Custom1 to Custom5,
                // ConsultantID, ConsultantName, Remark, NextReplyDate, FingerState, FingerCode,
                // UserID, TrueName and WeiXin. To add a column, insert its SET item and its Add
                // call at the same relative position in both places. The brackets around Password
                // keep the column name from being read as an SQL keyword.
                string SqlStr = "Update Student set StudentName=@StudentName,PYSimple=@PYSimple,Byname=@Byname,Appellation=@Appellation,Sex=@Sex,StudentType=@StudentType,Birthday=@Birthday,SchoolID=@SchoolID,SchoolName=@SchoolName,{0}[Password]=@Password,Points=@Points,DateAndTime=@DateAndTime,Tel=@Tel,Phone=@Phone,Tel1=@Tel1,Tel2=@Tel2,Tel3=@Tel3,QQ=@QQ,Email=@Email,HomeAddress=@HomeAddress,PostCode=@PostCode,School=@School,Grade=@Grade,Class=@Class,Company=@Company,Headship=@Headship,Diploma = @Diploma, VIPLastDate = @VIPLastDate, SignInSMS = @SignInSMS, FatherName = @FatherName, FatherPhone = @FatherPhone, FatherUnit = @FatherUnit, FatherHeadship = @FatherHeadship, MotherName = @MotherName, MotherPhone = @MotherPhone, MotherUnit = @MotherUnit, MotherHeadship = @MotherHeadship, IDcard=@IDcard, Custom1 = @Custom1, Custom2 = @Custom2, Custom3 = @Custom3, Custom4 = @Custom4, Custom5 = @Custom5,SignInID=@SignInID,ConsultantID=@ConsultantID,ConsultantName=@ConsultantName,MediaID=@MediaID,MediaName=@MediaName,Remark=@Remark,NextReplyDate=@NextReplyDate,FingerState=@FingerState,FingerCode=@FingerCode,UserID=@UserID,TrueName=@TrueName, Country = @Country, Nation = @Nation, Province = @Province, City = @City, Area = @Area, Street = @Street, Consignee = @Consignee, ConsigneePhone = @ConsigneePhone, WeiXin = @WeiXin, Height = @Height, Weight = @Weight, LockState = @LockState where StudentID=@StudentID";

                // Puts the optional Photo and ExistPhoto assignments into the {0} slot. With null
                // both are left out, so the stored photo and its flag stay as they are.
                SqlStr = string.Format(SqlStr, Photo == null ? "" : "Photo=@Photo,ExistPhoto=@ExistPhoto,");

                // The command is rebuilt on each call, so whatever statement the caller last ran
                // on Comm is replaced here.
                Comm.CommandText = SqlStr;
                // The caller's command may still hold parameters from an earlier statement in the
                // same transaction. Without this Clear they would take the first positions and
                // shift every value below.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                Comm.Parameters.Add("@PYSimple", OleDbType.VarChar, 50).Value = PYSimple;
                Comm.Parameters.Add("@Byname", OleDbType.VarChar, 50).Value = Byname;
                Comm.Parameters.Add("@Appellation", OleDbType.VarChar, 50).Value = Appellation;
                Comm.Parameters.Add("@Sex", OleDbType.Integer).Value = Sex;
                Comm.Parameters.Add("@StudentType", OleDbType.Integer).Value = StudentType;
                // Birthday is object-typed, like ConsultantID, ConsultantName, VIPLastDate and
                // NextReplyDate, so a caller can pass DBNull.Value to store NULL. An int or
                // DateTime argument could not carry that.
                Comm.Parameters.Add("@Birthday", OleDbType.DBTimeStamp).Value = Birthday;
                Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                Comm.Parameters.Add("@SchoolName", OleDbType.VarChar, 50).Value = SchoolName;
                // These Adds must come right after SchoolName, and only when the Photo slot was
                // filled. Otherwise every later value would bind to the wrong column.
                if (Photo != null)
                {
                    Comm.Parameters.Add("@Photo", OleDbType.VarBinary).Value = Photo;
                    // ExistPhoto is set to true whenever new photo bytes are written.
                    // DeleteStudentPhoto is the method in this document that sets it back to 0
                    // with Photo null.
                    Comm.Parameters.Add("@ExistPhoto", OleDbType.Boolean).Value = true;
                }
                Comm.Parameters.Add("@Password", OleDbType.VarChar, 50).Value = Password;
                Comm.Parameters.Add("@Points", OleDbType.Integer).Value = Points;
                // DateAndTime arrives as a string but is declared DBTimeStamp. The provider
                // converts it when the command runs, so a string it cannot read as a date makes
                // ExecuteNonQuery throw.
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@Tel", OleDbType.VarChar, 50).Value = Tel;
                Comm.Parameters.Add("@Phone", OleDbType.VarChar, 50).Value = Phone;
                Comm.Parameters.Add("@Tel1", OleDbType.VarChar, 50).Value = Tel1;
                Comm.Parameters.Add("@Tel2", OleDbType.VarChar, 50).Value = Tel2;
                Comm.Parameters.Add("@Tel3", OleDbType.VarChar, 50).Value = Tel3;
                Comm.Parameters.Add("@QQ", OleDbType.VarChar, 15).Value = QQ;
                Comm.Parameters.Add("@Email", OleDbType.VarChar, 150).Value = Email;
                Comm.Parameters.Add("@HomeAddress", OleDbType.VarChar, 200).Value = HomeAddress;
                Comm.Parameters.Add("@PostCode", OleDbType.VarChar, 20).Value = PostCode;
                Comm.Parameters.Add("@School", OleDbType.VarChar, 50).Value = School;
                Comm.Parameters.Add("@Grade", OleDbType.VarChar, 50).Value = Grade;
                Comm.Parameters.Add("@Class", OleDbType.VarChar, 50).Value = Class;
                Comm.Parameters.Add("@Company", OleDbType.VarChar, 50).Value = Company;
                Comm.Parameters.Add("@Headship", OleDbType.VarChar, 50).Value = Headship;
                Comm.Parameters.Add("@Diploma", OleDbType.VarChar, 50).Value = Diploma;
                // Birthday and NextReplyDate are bound as given, but this value first passes
                // through swq.Data.GetDayMaxTime.
                Comm.Parameters.Add("@VIPLastDate", OleDbType.DBTimeStamp).Value = swq.Data.GetDayMaxTime(VIPLastDate);
                Comm.Parameters.Add("@SignInSMS", OleDbType.Integer).Value = SignInSMS;
                Comm.Parameters.Add("@FatherName", OleDbType.VarChar, 50).Value = FatherName;
                Comm.Parameters.Add("@FatherPhone", OleDbType.VarChar, 50).Value = FatherPhone;
                Comm.Parameters.Add("@FatherUnit", OleDbType.VarChar, 150).Value = FatherUnit;
                Comm.Parameters.Add("@FatherHeadship", OleDbType.VarChar, 50).Value = FatherHeadship;
                Comm.Parameters.Add("@MotherName", OleDbType.VarChar, 50).Value = MotherName;
                Comm.Parameters.Add("@MotherPhone", OleDbType.VarChar, 50).Value = MotherPhone;
                Comm.Parameters.Add("@MotherUnit", OleDbType.VarChar, 150).Value = MotherUnit;
                Comm.Parameters.Add("@MotherHeadship", OleDbType.VarChar, 50).Value = MotherHeadship;
                Comm.Parameters.Add("@IDcard", OleDbType.VarChar, 20).Value = IDcard;
                Comm.Parameters.Add("@Custom1", OleDbType.VarChar, 255).Value = Custom1;
                Comm.Parameters.Add("@Custom2", OleDbType.VarChar, 255).Value = Custom2;
                Comm.Parameters.Add("@Custom3", OleDbType.VarChar, 255).Value = Custom3;
                Comm.Parameters.Add("@Custom4", OleDbType.VarChar, 255).Value = Custom4;
                Comm.Parameters.Add("@Custom5", OleDbType.VarChar, 255).Value = Custom5;
                Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 20).Value = SignInID;
                // Declared Integer although the argument is an object. Whatever object the caller
                // passes is converted at execution time.
                Comm.Parameters.Add("@ConsultantID", OleDbType.Integer).Value = ConsultantID;
                Comm.Parameters.Add("@ConsultantName", OleDbType.VarChar, 50).Value = ConsultantName;
                Comm.Parameters.Add("@MediaID", OleDbType.Integer).Value = MediaID;
                Comm.Parameters.Add("@MediaName", OleDbType.VarChar, 50).Value = MediaName;
                Comm.Parameters.Add("@Remark", OleDbType.VarChar, 4000).Value = Remark;
                Comm.Parameters.Add("@NextReplyDate", OleDbType.DBTimeStamp).Value = NextReplyDate;
                Comm.Parameters.Add("@FingerState", OleDbType.Integer).Value = FingerState;
                Comm.Parameters.Add("@FingerCode", OleDbType.VarChar, -1).Value = FingerCode;
                Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                Comm.Parameters.Add("@Country", OleDbType.VarChar, 200).Value = Country;
                Comm.Parameters.Add("@Nation", OleDbType.VarChar, 50).Value = Nation;
                Comm.Parameters.Add("@Province", OleDbType.VarChar, 150).Value = Province;
                Comm.Parameters.Add("@City", OleDbType.VarChar, 50).Value = City;
                Comm.Parameters.Add("@Area", OleDbType.VarChar, 50).Value = Area;
                Comm.Parameters.Add("@Street", OleDbType.VarChar, 255).Value = Street;
                Comm.Parameters.Add("@Consignee", OleDbType.VarChar, 50).Value = Consignee;
                Comm.Parameters.Add("@ConsigneePhone", OleDbType.VarChar, 50).Value = ConsigneePhone;
                Comm.Parameters.Add("@WeiXin", OleDbType.VarChar, 50).Value = WeiXin;
                Comm.Parameters.Add("@Height", OleDbType.Integer).Value = Height;
                Comm.Parameters.Add("@Weight", OleDbType.Integer).Value = Weight;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                // StudentID must be the last Add because @StudentID is the last placeholder,
                // sitting in the WHERE clause after every SET item.
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;

                // Errors from the provider propagate to the caller unchanged. Inside
                // UpdateStudentTran's catch, an OleDbException leads to a rollback of the whole
                // transaction.
                Comm.ExecuteNonQuery();

                // Returns true as soon as ExecuteNonQuery does not throw. The affected row count
                // is ignored, so an unknown StudentID still yields true with no row changed.
                return true;
            }

            /// <summary>
            /// 事务 编辑学员
            /// </summary>
            /// <returns></returns>
            public static Boolean UpdateStudentTran(string StudentName, int Sex, int StudentType, object Birthday, int SchoolID, string SchoolName, object Photo, string Password, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string QQ, string Email, string HomeAddress, string PostCode, string School, string Grade, string Class, string Company, string Headship, string Diploma, int SignInSMS, string FatherName, string FatherPhone, string FatherUnit, string FatherHeadship, string MotherName, string MotherPhone, string MotherUnit, string MotherHeadship, string IDcard, string SignInID, int MediaID, string MediaName, string Country, string Nation, string Province, string City, string Area, string Street, string Consignee, string ConsigneePhone, int Height, int Weight, int LockState, int StudentID)
            {
                // The connection is owned here and closed at the end. The using block also
                // disposes it if Open or BeginTransaction throws before the try starts.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    //开始事务
                    OleDbTransaction tran = Conn.BeginTransaction();
                    // tranTimeOut applies to every statement run through this command, including
                    // those issued inside TimeLock and Constraint.
                    Comm.CommandTimeout = tranTimeOut;
                    // ADO.NET requires a command on a connection with a pending transaction to
                    // carry that transaction. Without this line the first ExecuteNonQuery would
                    // throw InvalidOperationException.
                    Comm.Transaction = tran;

                    try
                    {
                        // Runs first, on the same command and transaction, so any rows it writes
                        // are committed or rolled back together with the update.
                        TimeLock.CallTimeLock(Comm, StudentID, KeyName.StudentID);

                        // Receives the new StudentName before the Student row itself is changed,
                        // and shares the transaction with it.
                        Constraint.UpdateStudent(Comm, StudentID, StudentName);

                        // Null or empty SignInID skips both clearing statements, so students and
                        // users holding an empty value are left alone.
                        if (!string.IsNullOrEmpty(SignInID))
                        {
                            // Takes the sign-in ID away from every other student holding it, so
                            // after the update at most this student carries it. StudentID is an
                            // int, so concatenating it yields only digits. Example: SignInID "A7"
                            // on students 3 and 9, saving student 3 blanks it on student 9 only.
                            Comm.CommandText = "Update Student set SignInID = '' where SignInID = @SignInID and StudentID <> " + StudentID;
                            Comm.Parameters.Clear();
                            // No size is given, so the provider infers it from the string value.
                            Comm.Parameters.Add("@SignInID", OleDbType.VarChar).Value = SignInID;
                            Comm.ExecuteNonQuery();

                            // Frees it from any user's sign-in card as well, as adding a student
                            // does.
                            Comm.CommandText = "Update Users set SignInID = '' where SignInID = @SignInID";
                            Comm.Parameters.Clear();
                            Comm.Parameters.Add("@SignInID", OleDbType.VarChar).Value = SignInID;
                            Comm.ExecuteNonQuery();
                        }

                        //就调用更新学员的方法
                        UpdateStudent(Comm, StudentName, Sex, StudentType, Birthday, SchoolID, SchoolName, Photo, Password, Tel, Phone, Tel1, Tel2, Tel3, QQ, Email, HomeAddress, PostCode, School, Grade, Class, Company, Headship, Diploma, SignInSMS, FatherName, FatherPhone, FatherUnit, FatherHeadship, MotherName, MotherPhone, MotherUnit, MotherHeadship, IDcard, SignInID, MediaID, MediaName, Country, Nation, Province, City, Area, Street, Consignee, ConsigneePhone, Height, Weight, LockState, StudentID);

                        // Nothing written since BeginTransaction becomes visible until this call:
                        // the time lock, the constraint step, both SignInID clears and the student
                        // update.
                        tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        // Undoes every step taken so far, then rethrows. On failure callers get an
                        // exception, never a false result.
                        tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        // Runs on success as well as on failure. The using block would close Conn
                        // anyway.
                        Comm.Dispose();
                        Conn.Close();
                    }

                }
            }

            /// <summary>
            /// 编辑学员
            /// </summary>
            /// <returns></returns>
            public static Boolean UpdateStudent(OleDbCommand Comm, string StudentName, int Sex, int StudentType, object Birthday, int SchoolID, string SchoolName, object Photo, string Password, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string QQ, string Email, string HomeAddress, string PostCode, string School, string Grade, string Class, string Company, string Headship, string Diploma, int SignInSMS, string FatherName, string FatherPhone, string FatherUnit, string FatherHeadship, string MotherName, string MotherPhone, string MotherUnit, string MotherHeadship, string IDcard, string SignInID, int MediaID, string MediaName, string Country, string Nation, string Province, string City, string Area, string Street, string Consignee, string ConsigneePhone, int Height, int Weight, int LockState, int StudentID)
            {
                // Shorter update used by UpdateStudentTran. It leaves PYSimple, Byname,
                // Appellation, Points, DateAndTime, VIPLastDate, Custom1 to Custom5, ConsultantID,
                // ConsultantName, Remark, NextReplyDate, FingerState, FingerCode, UserID, TrueName
                // and WeiXin as stored.
                string SqlStr = "Update Student set StudentName=@StudentName,Sex=@Sex,StudentType=@StudentType,Birthday=@Birthday,SchoolID=@SchoolID,SchoolName=@SchoolName,{0}[Password]=@Password,Tel=@Tel,Phone=@Phone,Tel1=@Tel1,Tel2=@Tel2,Tel3=@Tel3,QQ=@QQ,Email=@Email,HomeAddress=@HomeAddress,PostCode=@PostCode,School=@School,Grade=@Grade,Class=@Class,Company=@Company,Headship=@Headship,Diploma = @Diploma, SignInSMS = @SignInSMS, FatherName = @FatherName, FatherPhone = @FatherPhone, FatherUnit = @FatherUnit, FatherHeadship = @FatherHeadship, MotherName = @MotherName, MotherPhone = @MotherPhone, MotherUnit = @MotherUnit, MotherHeadship = @MotherHeadship, IDcard=@IDcard, SignInID=@SignInID,MediaID=@MediaID,MediaName=@MediaName,Country = @Country, Nation = @Nation, Province = @Province, City = @City, Area = @Area, Street = @Street, Consignee = @Consignee, ConsigneePhone = @ConsigneePhone, Height = @Height, Weight = @Weight, LockState = @LockState where StudentID=@StudentID";

                // Example: with a non-null Photo the text reads
                // "...SchoolName=@SchoolName,Photo=@Photo,ExistPhoto=@ExistPhoto,[Password]=@Password..."
                // and two extra Adds follow SchoolName. With null it reads
                // "...SchoolName=@SchoolName,[Password]=@Password...".
                SqlStr = string.Format(SqlStr, Photo == null ? "" : "Photo=@Photo,ExistPhoto=@ExistPhoto,");

                // As above, parameters bind by position. The Add calls below follow the
                // placeholder order in SqlStr, including the optional Photo slot after
                // SchoolName.
                Comm.CommandText = SqlStr;
                // Clears parameters left by the statements UpdateStudentTran ran just before, such
                // as the @SignInID of the clearing updates.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                Comm.Parameters.Add("@Sex", OleDbType.Integer).Value = Sex;
                Comm.Parameters.Add("@StudentType", OleDbType.Integer).Value = StudentType;
                Comm.Parameters.Add("@Birthday", OleDbType.DBTimeStamp).Value = Birthday;
                Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                Comm.Parameters.Add("@SchoolName", OleDbType.VarChar, 50).Value = SchoolName;
                if (Photo != null)
                {
                    Comm.Parameters.Add("@Photo", OleDbType.VarBinary).Value = Photo;
                    Comm.Parameters.Add("@ExistPhoto", OleDbType.Boolean).Value = true;
                }
                Comm.Parameters.Add("@Password", OleDbType.VarChar, 50).Value = Password;
                Comm.Parameters.Add("@Tel", OleDbType.VarChar, 50).Value = Tel;
                Comm.Parameters.Add("@Phone", OleDbType.VarChar, 50).Value = Phone;
                Comm.Parameters.Add("@Tel1", OleDbType.VarChar, 50).Value = Tel1;
                Comm.Parameters.Add("@Tel2", OleDbType.VarChar, 50).Value = Tel2;
                Comm.Parameters.Add("@Tel3", OleDbType.VarChar, 50).Value = Tel3;
                Comm.Parameters.Add("@QQ", OleDbType.VarChar, 15).Value = QQ;
                Comm.Parameters.Add("@Email", OleDbType.VarChar, 150).Value = Email;
                Comm.Parameters.Add("@HomeAddress", OleDbType.VarChar, 200).Value = HomeAddress;
                Comm.Parameters.Add("@PostCode", OleDbType.VarChar, 20).Value = PostCode;
                Comm.Parameters.Add("@School", OleDbType.VarChar, 50).Value = School;
                Comm.Parameters.Add("@Grade", OleDbType.VarChar, 50).Value = Grade;
                Comm.Parameters.Add("@Class", OleDbType.VarChar, 50).Value = Class;
                Comm.Parameters.Add("@Company", OleDbType.VarChar, 50).Value = Company;
                Comm.Parameters.Add("@Headship", OleDbType.VarChar, 50).Value = Headship;
                Comm.Parameters.Add("@Diploma", OleDbType.VarChar, 50).Value = Diploma;
                Comm.Parameters.Add("@SignInSMS", OleDbType.Integer).Value = SignInSMS;
                Comm.Parameters.Add("@FatherName", OleDbType.VarChar, 50).Value = FatherName;
                Comm.Parameters.Add("@FatherPhone", OleDbType.VarChar, 50).Value = FatherPhone;
                Comm.Parameters.Add("@FatherUnit", OleDbType.VarChar, 150).Value = FatherUnit;
                Comm.Parameters.Add("@FatherHeadship", OleDbType.VarChar, 50).Value = FatherHeadship;
                Comm.Parameters.Add("@MotherName", OleDbType.VarChar, 50).Value = MotherName;
                Comm.Parameters.Add("@MotherPhone", OleDbType.VarChar, 50).Value = MotherPhone;
                Comm.Parameters.Add("@MotherUnit", OleDbType.VarChar, 150).Value = MotherUnit;
                Comm.Parameters.Add("@MotherHeadship", OleDbType.VarChar, 50).Value = MotherHeadship;
                Comm.Parameters.Add("@IDcard", OleDbType.VarChar, 20).Value = IDcard;
                // This student's SignInID is written after UpdateStudentTran has blanked the same
                // value on other students and users, so the ID ends up on this row alone.
                Comm.Parameters.Add("@SignInID", OleDbType.VarChar, 20).Value = SignInID;
                Comm.Parameters.Add("@MediaID", OleDbType.Integer).Value = MediaID;
                Comm.Parameters.Add("@MediaName", OleDbType.VarChar, 50).Value = MediaName;
                Comm.Parameters.Add("@Country", OleDbType.VarChar, 200).Value = Country;
                Comm.Parameters.Add("@Nation", OleDbType.VarChar, 50).Value = Nation;
                Comm.Parameters.Add("@Province", OleDbType.VarChar, 150).Value = Province;
                Comm.Parameters.Add("@City", OleDbType.VarChar, 50).Value = City;
                Comm.Parameters.Add("@Area", OleDbType.VarChar, 50).Value = Area;
                Comm.Parameters.Add("@Street", OleDbType.VarChar, 255).Value = Street;
                Comm.Parameters.Add("@Consignee", OleDbType.VarChar, 50).Value = Consignee;
                Comm.Parameters.Add("@ConsigneePhone", OleDbType.VarChar, 50).Value = ConsigneePhone;
                Comm.Parameters.Add("@Height", OleDbType.Integer).Value = Height;
                Comm.Parameters.Add("@Weight", OleDbType.Integer).Value = Weight;
                Comm.Parameters.Add("@LockState", OleDbType.Integer).Value = LockState;
                // Last, matching the WHERE placeholder at the end of SqlStr.
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;

                Comm.ExecuteNonQuery();

                // True whenever the statement ran without throwing, whether or not a row matched
                // StudentID.
                return true;
            }

            #endregion

            #region DeleteStudentPhoto 删除学员照片
            /// <summary>
            /// 删除学员头像
            /// </summary>
            /// <param name="StudentID"></param>
            /// <returns></returns>
            public static Boolean DeleteStudentPhoto(int StudentID)
            {
                // No transaction here. The time lock and the photo update each take effect on
                // their own.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {

                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;

                    // Called before Parameters gets its @StudentID entry, on a fresh command, so
                    // the time lock runs before the photo is cleared.
                    TimeLock.CallTimeLock(Comm, StudentID, KeyName.StudentID);
                    // Sets both columns together, so ExistPhoto is never left true for a row whose
                    // Photo is null.
                    Comm.CommandText = "Update Student set Photo=null,ExistPhoto=0 where StudentID=@StudentID";
                    Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                    Comm.ExecuteNonQuery();
                }

                // Runs after the using block has closed the connection, on its own path. It is
                // reached only if the photo update did not throw. If AddFace throws, the photo is
                // already cleared.
                db.FaceLog.AddFace(StudentID, 1, "", null, 0);

                return true;
            }
            #endregion

            #region DeleteStudentTran 事务 删除学员
            /// <summary>
            /// 删除学员
            /// </summary>
            /// <param name="StudentID"></param>
            /// <returns></returns>
            public static Boolean DeleteStudentTran(int StudentID)
            {
                // Removes a student and the rows tied to it in several tables. All statements
                // share one transaction, so an OleDbException leaves every table as it was.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();

                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    //开始事务
                    OleDbTransaction tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = tran;

                    try
                    {
                        // These defaults survive when no Student row exists, so the finger step
                        // below is then skipped.
                        int FingerState = 0;
                        string FingerCode = "";
                        // Read before the delete, because after DeleteStudent the row and its
                        // finger data are gone. StudentID is an int, so the concatenated text
                        // holds only digits.
                        Comm.CommandText = "Select FingerState,FingerCode from Student where StudentID =" + StudentID;
                        OleDbDataReader dr = Comm.ExecuteReader();
                        // If more than one row comes back, the last row's values win.
                        while (dr.Read())
                        {
                            FingerState = Convert.ToInt32(dr[0]);
                            FingerCode = dr[1].ToString();
                        }
                        // The reader must be closed before the command or connection runs anything
                        // else. An open DataReader keeps the connection busy and the next Execute
                        // would throw.
                        dr.Close();

                        // Order matters: lock, then the Constraint step, then the row delete. Each
                        // reuses Comm and replaces its text and parameters.
                        TimeLock.CallTimeLock(Comm, StudentID, KeyName.StudentID);
                        Constraint.DelStudent(Comm, StudentID);
                        DeleteStudent(Comm, StudentID);

                        // Requires both a state of 1 and a non-empty code, as read before the
                        // delete. Example: state 1 with code "" skips the call.
                        if (FingerState == 1 && FingerCode != "")
                        {
                            // Runs on the same command and transaction after the Student row is
                            // deleted, using only the values captured earlier.
                            Finger.AddFinger(Comm, StudentID, "", 0, 1);
                        }

                        // Dependent rows are removed table by table. Each statement clears and
                        // re-adds @StudentID because the previous step may have left other
                        // parameters on the shared command.
                        Comm.CommandText = "Delete from StuReply where StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        Comm.ExecuteNonQuery();

                        Comm.CommandText = "Delete from PaymentLog where StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        Comm.ExecuteNonQuery();

                        Comm.CommandText = "Delete from Leave where StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        Comm.ExecuteNonQuery();

                        Comm.CommandText = "Delete from StuPoints where StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        Comm.ExecuteNonQuery();

                        Comm.CommandText = "Delete from EvalTeacher where StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        Comm.ExecuteNonQuery();

                        // A table with no rows for this student just affects zero rows; that is
                        // not an error and does not stop the commit.
                        Comm.CommandText = "Delete from  SubStuAccount where StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        Comm.ExecuteNonQuery();


                        // The Student row and every dependent delete become permanent together
                        // here.
                        tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        // Restores the Student row and all deleted dependent rows, then rethrows.
                        // The method never returns false.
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
            /// 删除学员
            /// </summary>
            /// <param name="StudentID"></param>
            /// <returns></returns>
            public static void DeleteStudent(OleDbCommand Comm, int StudentID)
            {
                // Works on the caller's command and transaction and overwrites its text and
                // parameters. A missing StudentID deletes nothing and raises no error.
                Comm.CommandText = "Delete From Student where StudentID = @StudentID";
                Comm.Parameters.Clear();
                // Added first and then assigned by name. The effect matches the one-line
                // Add(...).Value form used elsewhere.
                Comm.Parameters.Add("@StudentID", OleDbType.Integer);
                Comm.Parameters["@StudentID"].Value = StudentID;
                Comm.ExecuteNonQuery();
            }
            #endregion

            #region LoginLog 登录日志
            /// <summary>
            /// 登录日志
            /// </summary>
            /// <returns></returns>
            public static bool LoginLog(int StudentID)
            {
                // Records a plain login without touching the wx_Binds table.
                return LoginLog(StudentID, false, false);
            }
            public static bool LoginLog(int StudentID, bool wx, bool qywx)
            {
                // Each statement commits on its own; there is no transaction spanning the Student
                // and wx_Binds updates.
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // Logins is incremented in SQL, so concurrent logins each add one. A NULL
                    // Logins stays NULL, because NULL + 1 is NULL.
                    string strSql = "Update Student set LastLoginIP = @LastLoginIP,  LastLoginTime = @LastLoginTime, Logins = Logins + 1 where StudentID = @StudentID";
                    OleDbCommand comm = new OleDbCommand(strSql, conn);
                    // Reads the client address from HttpContext.Current. Outside a web request
                    // that property is null and this line throws NullReferenceException.
                    comm.Parameters.Add("@LastLoginIP", OleDbType.VarChar, 20).Value = System.Web.HttpContext.Current.Request.UserHostAddress;
                    // The current time is bound as a string and converted to a timestamp by the
                    // provider when the command runs.
                    comm.Parameters.Add("@LastLoginTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                    comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;

                    // Opened only after the command is built. The same open connection then serves
                    // the optional wx_Binds update.
                    conn.Open();
                    comm.ExecuteNonQuery();
                    if (wx)
                    {
                        pi.db.exc("update Student set wxState=1 where StudentID=" + StudentID);
                        // Touches only wx_Binds rows whose UserType is 1 and whose CID equals this
                        // StudentID. With no match it changes nothing and still returns true.
                        strSql = "Update wx_Binds set IP = @IP,  LastLoginDate = @LastLoginDate, Logins = Logins + 1 where UserType = 1 and CID = @StudentID";
                        comm = new OleDbCommand(strSql, conn);
                        comm.Parameters.Clear();
                        comm.Parameters.Add("@IP", OleDbType.VarChar, 20).Value = System.Web.HttpContext.Current.Request.UserHostAddress;
                        comm.Parameters.Add("@LastLoginDate", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                        // Parameters are added in the order IP, LastLoginDate, StudentID, matching
                        // the placeholders' order in strSql.
                        comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        comm.ExecuteNonQuery();
                    }

                    // True whenever no statement threw, whether or not any row matched.
                    return true;
                }
            }
            #endregion

            /// <summary>
            /// Gathers the student's phone, email and QQ values and passes them on with swq.PreDays
            /// and the parsed DateAndTime. It runs on the caller's command and any transaction set
            /// on it.
            /// </summary>
            public static void accStatusID(OleDbCommand Comm, int StudentID, string DateAndTime)
            {
                // These stay empty strings when the student row is missing, and the overload then
                // receives nine empty values.
                string Tel = "";
                string Phone = "";
                string Tel1 = "";
                string Tel2 = "";
                string Tel3 = "";
                string FatherPhone = "";
                string MotherPhone = "";
                string Email = "";
                string QQ = "";

                // StudentID is an int, so the concatenated SQL holds only digits.
                Comm.CommandText = "Select Tel, Phone, Tel1, Tel2, Tel3, FatherPhone, MotherPhone, Email, QQ from Student where StudentID =" + StudentID;
                OleDbDataReader dr1 = Comm.ExecuteReader();
                while (dr1.Read())
                {
                    // ToString turns a DBNull column into an empty string, so NULL and empty are
                    // passed on the same way.
                    Tel = dr1[0].ToString();
                    Phone = dr1[1].ToString();
                    Tel1 = dr1[2].ToString();
                    Tel2 = dr1[3].ToString();
                    Tel3 = dr1[4].ToString();
                    FatherPhone = dr1[5].ToString();
                    MotherPhone = dr1[6].ToString();
                    Email = dr1[7].ToString();
                    QQ = dr1[8].ToString();
                }
                // Closed before the delegated call reuses Comm. An open reader would make its next
                // Execute throw.
                dr1.Close();


                // DateTime.Parse uses the current culture. It throws FormatException for text it
                // cannot read and ArgumentNullException for null, after the select has already
                // run.
                accStatusID(Comm, Tel, Phone, Tel1, Tel2, Tel3, FatherPhone, MotherPhone, Email, QQ, StudentID, swq.PreDays, DateTime.Parse(DateAndTime));

            }

        }
        #endregion
    }
}
