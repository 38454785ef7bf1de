/*
 * Writes new student records to an OLE DB database, reads back a student's stored photo, and runs
 * the transaction around updating a student. ExistPhoto and GetPhoto each open their own
 * connection and run one parameterised query keyed by StudentID. Inserts start at the short
 * InsertStudentTran overload, which adds the request's client address, a login time and a zero
 * login count before calling the long overload. The long overload opens one connection and
 * transaction and reuses a single command for every step: freeing a reused SignInID, settling the
 * consultant or marking a linked Potential row, then the Student insert built by InsertStudent.
 * UpdateStudentTran follows the same pattern for an existing StudentID, and both roll back only on
 * OleDbException before rethrowing.
 */
using System;


using System.Data;

using System.Data.Odbc;

using System.Data.OleDb;

using System.Data.SqlClient;


using System.Windows.Forms;

namespace VELLEREN
{
    public partial class db
    {
        public partial class Student
        {
            #region InsertStudent

            /// <summary>
            /// Reads the ExistPhoto flag of one student. It needs exactly one matching row holding
            /// a boolean. With no matching row, Read returns false and the reader[0] access throws
            /// InvalidOperationException. A NULL flag arrives as DBNull, and the Boolean cast then
            /// throws InvalidCastException, so the method never returns false for a missing
            /// student.
            /// </summary>
            public static bool ExistPhoto(int StudentID)
            {
                // Each call opens its own connection, and the using block closes it even when the
                // read or the cast throws.
                using (OleDbConnection conn = new OleDbConnection(db.connectionString))
                {
                    String strCommText;

                    strCommText = "Select Student.ExistPhoto From Student where StudentID = @StudentID";

                    OleDbCommand command = new OleDbCommand(strCommText, conn);
                    // The OLE DB provider binds parameters by their position in the collection,
                    // not by name, so this single value fills the one placeholder.
                    command.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                    conn.Open();
                    OleDbDataReader reader = command.ExecuteReader();
                    reader.Read();
                    Boolean result = (Boolean)reader[0];
                    // The reader is closed before returning, and the connection is closed when the
                    // using block ends.
                    reader.Close();
                    return result;
                }
            }

            /// <summary>
            /// Returns the stored Photo bytes of one student, or null. It takes its own connection
            /// and does not join any transaction that another method has open.
            /// </summary>
            public static byte[] GetPhoto(int StudentID)
            {
                using (OleDbConnection conn = new OleDbConnection(db.connectionString))
                {
                    String strCommText;

                    strCommText = "Select Student.Photo From Student where StudentID = @StudentID";

                    OleDbCommand command = new OleDbCommand(strCommText, conn);
                    command.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                    conn.Open();
                    byte[] buf = null;
                    // ExecuteScalar gives the first column of the first row. It returns null when
                    // no student matches and DBNull when the Photo column is NULL.
                    Object obj = command.ExecuteScalar();
                    // Only a byte array is kept, so a missing row and a NULL photo both come back
                    // as null. Callers must test for null, not for an empty array.
                    if (obj is byte[])
                        buf = (byte[])obj;
                    return buf;
                }
            }

            /// <summary>
            /// Convenience entry for adding a student during a web request. It fills in the three
            /// login columns that the caller does not supply and forwards everything else
            /// unchanged. It returns whatever the long overload returns, which is true or an
            /// exception.
            /// </summary>
            public static Boolean InsertStudentTran
            (
                int StudentID,
                String StudentName,
                String PYSimple,
                String Byname,
                String Appellation,
                int Sex,
                int StudentType,
                Object Birthday,
                int SchoolID,
                String SchoolName,
                Object Photo,
                String Password,
                int Points,
                String DateAndTime,
                String Tel,
                String Phone,
                String Tel1,
                String Tel2,
                String Tel3,
                String QQ,
                String Email,
                String HomeAddress,
                String PostCode,
                String School,
                String Grade,
                String Class,
                String Company,
                String Headship,
                String Diploma,
                Object VIPLastDate,
                int SignInSMS,
                String FatherName,
                String FatherPhone,
                String FatherUnit,
                String FatherHeadship,
                String MotherName,
                String MotherPhone,
                String MotherUnit,
                String MotherHeadship,
                String IDcard,
                String Custom1,
                String Custom2,
                String Custom3,
                String Custom4,
                String Custom5,
                String SignInID,
                Object ConsultantID,
                Object ConsultantName,
                int MediaID,
                String MediaName,
                String Remark,
                Object NextReplyDate,
                int FingerState,
                String FingerCode,
                int UserID,
                String TrueName,

                String Country,
                String Nation,

                String Province,
                String City,
                String Area,
                String Street,

                String Consignee,
                String ConsigneePhone,

                String WeiXin,

                int Height,
                int Weight,

                int LockState,

                int RegType,

                int PotentialID
            )
            {
                // HttpContext.Current is set only while ASP.NET is serving a request. Called
                // outside one, this line throws NullReferenceException before any database work
                // begins.
                String LastLoginIP = System.Web.HttpContext.Current.Request.UserHostAddress;
                // The login time is kept as text and later bound to a DBTimeStamp parameter. Its
                // string form must therefore be one the provider can convert to a date.
                String LastLoginTime = cDateTime.Now.ToString();
                // A newly inserted student starts with zero logins.
                int Logins = 0;

                // Forwards every argument in its original order, with LastLoginIP, LastLoginTime
                // and Logins placed between RegType and PotentialID, matching the long overload's
                // signature.
                return
                    InsertStudentTran
                    (
                StudentID,
                StudentName,
                PYSimple,
                Byname,
                Appellation,
                Sex,
                StudentType,
                Birthday,
                SchoolID,
                SchoolName,
                Photo,
                Password,
                Points,
                DateAndTime,
                Tel,
                Phone,
                Tel1,
                Tel2,
                Tel3,
                QQ,
                Email,
                HomeAddress,
                PostCode,
                School,
                Grade,
                Class,
                Company,
                Headship,
                Diploma,
                VIPLastDate,
                SignInSMS,
                FatherName,
                FatherPhone,
                FatherUnit,
                FatherHeadship,
                MotherName,
                MotherPhone,
                MotherUnit,
                MotherHeadship,
                IDcard,
                Custom1,
                Custom2,
                Custom3,
                Custom4,
                Custom5,
                SignInID,
                ConsultantID,
                ConsultantName,
                MediaID,
                MediaName,
                Remark,
                NextReplyDate,
                FingerState,
                FingerCode,
                UserID,
                TrueName,

                Country,
                Nation,

                Province,
                City,
                Area,
                Street,

                Consignee,
                ConsigneePhone,

                WeiXin,

                Height,
                Weight,

                LockState,

                RegType,

                LastLoginIP,
                LastLoginTime,
                Logins,
                PotentialID
                    );
            }

            /// <summary>
            /// Adds one student as a single transaction: frees a reused SignInID, settles the
            /// consultant or converts a Potential row, then inserts the Student row. Either all of
            /// these writes commit or, on OleDbException, all are rolled back. It returns true on
            /// success and otherwise throws, so it never returns false.
            /// </summary>
            public static Boolean InsertStudentTran
            (
                int StudentID,
                String StudentName,
                String PYSimple,
                String Byname,
                String Appellation,
                int Sex,
                int StudentType,
                Object Birthday,
                int SchoolID,
                String SchoolName,
                Object Photo,
                String Password,
                int Points,
                String DateAndTime,
                String Tel,
                String Phone,
                String Tel1,
                String Tel2,
                String Tel3,
                String QQ,
                String Email,
                String HomeAddress,
                String PostCode,
                String School,
                String Grade,
                String Class,
                String Company,
                String Headship,
                String Diploma,
                Object VIPLastDate,
                int SignInSMS,
                String FatherName,
                String FatherPhone,
                String FatherUnit,
                String FatherHeadship,
                String MotherName,
                String MotherPhone,
                String MotherUnit,
                String MotherHeadship,
                String IDcard,
                String Custom1,
                String Custom2,
                String Custom3,
                String Custom4,
                String Custom5,
                String SignInID,
                Object ConsultantID,
                Object ConsultantName,
                int MediaID,
                String MediaName,
                String Remark,
                Object NextReplyDate,
                int FingerState,
                String FingerCode,
                int UserID,
                String TrueName,

                String Country,
                String Nation,

                String Province,
                String City,
                String Area,
                String Street,

                String Consignee,
                String ConsigneePhone,

                String WeiXin,

                int Height,
                int Weight,

                int LockState,

                int RegType,

                String LastLoginIP,
                String LastLoginTime,
                int Logins,

                int PotentialID
            )
            {
                using (OleDbConnection conn = new OleDbConnection(db.connectionString))
                {
                    // The connection is opened before BeginTransaction, which requires an open
                    // connection.
                    conn.Open();

                    // One command object carries every statement in this transaction. Each step
                    // replaces CommandText and clears Parameters first, so values from the
                    // previous statement are not bound to the next.
                    OleDbCommand comm = new OleDbCommand();
                    comm.Connection = conn;

                    // Once a local transaction is pending, OleDbCommand refuses to execute unless
                    // its Transaction is set. The command is tied to tran here, before any
                    // statement runs.
                    OleDbTransaction tran = conn.BeginTransaction();
                    // The timeout is raised to the shared db.tranTimeOut value, because several
                    // statements run on this one command.
                    comm.CommandTimeout = db.tranTimeOut;
                    comm.Transaction = tran;

                    try
                    {
                        // A non-empty SignInID is taken away from every Student row and every
                        // Users row that already holds it, so after the insert the new student is
                        // its only holder. A null or empty SignInID skips both updates.
                        if (!String.IsNullOrEmpty(SignInID))
                        {
                            comm.CommandText = "Update Student set SignInID = '' where SignInID = @SignInID";
                            comm.Parameters.Clear();
                            comm.Parameters.Add("@SignInID", OleDbType.VarChar).Value = SignInID;
                            comm.ExecuteNonQuery();

                            // Users rows share the same SignInID namespace as students, so they
                            // are cleared too. Parameters are cleared again, because the command
                            // still holds the previous binding.
                            comm.CommandText = "Update Users set SignInID = '' where SignInID = @SignInID";
                            comm.Parameters.Clear();
                            comm.Parameters.Add("@SignInID", OleDbType.VarChar).Value = SignInID;
                            comm.ExecuteNonQuery();
                        }

                        // A PotentialID of zero or less means the student is not converted from a
                        // Potential row, so the consultant may be filled in from accStatusID's
                        // result. A positive PotentialID takes the else branch and leaves
                        // ConsultantID as the caller passed it.
                        if (PotentialID <= 0)
                        {
                            // accStatusID receives the shared command, so its work runs inside
                            // this transaction. It is called even when ConsultantID is already
                            // set, in which case its result goes unused. DateTime.Parse throws
                            // FormatException for an unparseable DateAndTime, and that exception
                            // is not an OleDbException.
                            int afterOpenUserID =
                                accStatusID(comm, Tel, Phone, Tel1, Tel2, Tel3, FatherPhone, MotherPhone, Email, QQ, StudentID, swq.PreDays, DateTime.Parse(DateAndTime));
                            // Only an int ConsultantID of zero or less is replaced; a positive id
                            // or a non-int value such as DBNull is kept. For example, ConsultantID
                            // 0 with mode 2 and afterOpenUserID 0 ends with ConsultantID = UserID
                            // and ConsultantName = TrueName.
                            if (ConsultantID is int && ((int)ConsultantID <= 0))
                                switch (swq.ConsultantGatherMode)
                                {
                                    // Mode 1 uses only the id from accStatusID. For example,
                                    // afterOpenUserID 7 gives ConsultantID 7 with the TrueName
                                    // that db.GetValue returns for UserID 7, while afterOpenUserID
                                    // 0 stores NULL in both columns.
                                    case 1:
                                        {
                                            if (afterOpenUserID > 0)
                                            {
                                                ConsultantID = afterOpenUserID;
                                                ConsultantName = db.GetValue("Users", "TrueName", "UserID", afterOpenUserID).ToString();
                                            }
                                            else
                                            {
                                                ConsultantID = Convert.DBNull;
                                                ConsultantName = Convert.DBNull;
                                            }
                                            break;
                                        }
                                    // Mode 2 behaves like mode 1 when afterOpenUserID is positive,
                                    // but otherwise falls back to the acting user, UserID and
                                    // TrueName, instead of NULL.
                                    case 2:
                                        {
                                            if (afterOpenUserID > 0)
                                            {
                                                ConsultantID = afterOpenUserID;
                                                ConsultantName = db.GetValue("Users", "TrueName", "UserID", afterOpenUserID).ToString();
                                            }
                                            else
                                            {
                                                ConsultantID = UserID;
                                                ConsultantName = TrueName;
                                            }
                                            break;
                                        }
                                }
                        }
                        else
                        {
                            // The status name is looked up through comm, so it is read inside the
                            // open transaction. ToString requires GetValue to return a non-null
                            // value for StatusID 3.
                            String StatusName = db.GetValue(comm, "Status", "StatusName", "StatusID", 3).ToString();
                            // PotentialID is an int, so joining it into the text adds only digits.
                            // The row moves to status 3, is linked to the new StudentID and is
                            // flagged OldStudent = 1. The parameters below must be added in
                            // placeholder order, @StatusName before @StudentID.
                            comm.CommandText = @"Update Potential set StatusID = 3 , StatusName = @StatusName , StudentID = @StudentID, OldStudent = 1 where PotentialID in (" + PotentialID + ")";
                            comm.Parameters.Clear();
                            comm.Parameters.Add("@StatusName", OleDbType.VarChar, 50).Value = StatusName;
                            comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                            comm.ExecuteNonQuery();
                        }

                        // This covers both branches and any ConsultantGatherMode other than 1 or
                        // 2: an int ConsultantID still at zero or less is stored as NULL, together
                        // with its name. For example, mode 3 with ConsultantID 0 reaches here
                        // unchanged and leaves with both values set to DBNull.
                        if (ConsultantID is int && ((int)ConsultantID <= 0))
                        {
                            ConsultantID = Convert.DBNull;
                            ConsultantName = Convert.DBNull;
                        }

                        // The insert runs on the same transaction-bound command. The final 0 fills
                        // InsertStudent's ImportBatchID parameter, so every student added this way
                        // gets ImportBatchID 0, and PotentialID itself is not passed on.
                        InsertStudent(comm,
                            StudentID,
                            StudentName,
                            PYSimple,
                            Byname,
                            Appellation,
                            Sex,
                            StudentType,
                            Birthday,
                            SchoolID,
                            SchoolName,
                            Photo,
                            Password,
                            Points,
                            DateAndTime,
                            Tel,
                            Phone,
                            Tel1,
                            Tel2,
                            Tel3,
                            QQ,
                            Email,
                            HomeAddress,
                            PostCode,
                            School,
                            Grade,
                            Class,
                            Company,
                            Headship,
                            Diploma,
                            VIPLastDate,
                            SignInSMS,
                            FatherName,
                            FatherPhone,
                            FatherUnit,
                            FatherHeadship,
                            MotherName,
                            MotherPhone,
                            MotherUnit,
                            MotherHeadship,
                            IDcard,
                            Custom1,
                            Custom2,
                            Custom3,
                            Custom4,
                            Custom5,
                            SignInID,
                            ConsultantID,
                            ConsultantName,
                            MediaID,
                            MediaName,
                            Remark,
                            NextReplyDate,
                            FingerState,
                            FingerCode,
                            UserID,
                            TrueName,

                            Country,
                            Nation,

                            Province,
                            City,
                            Area,
                            Street,

                            Consignee,
                            ConsigneePhone,

                            WeiXin,

                            Height,
                            Weight,

                            LockState,

                            RegType,

                            LastLoginIP,
                            LastLoginTime,
                            Logins,
                            0
                        );

                        // The commit is reached only after every statement above has succeeded.
                        tran.Commit();
                        return true;
                    }
                    catch (OleDbException err)
                    {
                        // Rolling back undoes the SignInID clearing, the Potential update and the
                        // Student insert together.
                        tran.Rollback();
                        // After the rollback, the same exception still reaches the caller.
                        throw err;
                    }
                    finally
                    {
                        // This runs after both commit and rollback. The using block also disposes
                        // the connection once it closes here.
                        comm.Dispose();
                        conn.Close();
                    }
                }
            }

            /// <summary>
            /// Places the Student insert on a command supplied by the caller. Comm must already
            /// have an open Connection, and inside a transaction its Transaction must be set, as
            /// InsertStudentTran does. CommandText and Parameters are overwritten, so anything left
            /// on Comm is lost. It returns true whenever ExecuteNonQuery does not throw, and the
            /// affected row count is not checked.
            /// </summary>
            public static Boolean InsertStudent
            (
                OleDbCommand Comm,

                int StudentID,
                String StudentName,

                String PYSimple,
                String Byname,
                String Appellation,

                int Sex,
                int StudentType,

                Object Birthday,

                int SchoolID,
                String SchoolName,

                Object Photo,
                String Password,

                int Points,

                String DateAndTime,

                String Tel,
                String Phone,

                String Tel1,
                String Tel2,
                String Tel3,

                String QQ,
                String Email,

                String HomeAddress,
                String PostCode,

                String School,
                String Grade,
                String Class,

                String Company,
                String Headship,

                String Diploma,

                Object VIPLastDate,
                int SignInSMS,

                String FatherName,
                String FatherPhone,
                String FatherUnit,
                String FatherHeadship,

                String MotherName,
                String MotherPhone,
                String MotherUnit,
                String MotherHeadship,

                String IDcard,

                String Custom1,
                String Custom2,
                String Custom3,
                String Custom4,
                String Custom5,

                String SignInID,

                Object ConsultantID,
                Object ConsultantName,

                int MediaID,
                String MediaName,

                String Remark,

                Object NextReplyDate,

                int FingerState,
                String FingerCode,
                int UserID,
                String TrueName,

                String Country,
                String Nation,

                String Province,
                String City,
                String Area,
                String Street,

                String Consignee,
                String ConsigneePhone,

                String WeiXin,

                int Height,
                int Weight,

                int LockState,

                int RegType,

                String LastLoginIP,
                String LastLoginTime,
                int Logins,

                int ImportBatchID
            )
            {
                // The column list, the values list and the Add calls below must stay in the same
                // order, because the OLE DB provider binds by position. Adding a column means
                // three matching edits. Password is bracketed so that it is read as a column name
                // rather than a keyword.
                Comm.CommandText = @"Insert into 
                    Student
                    (
                StudentID,StudentName,PYSimple,Byname,Appellation,Sex,StudentType,Birthday,SchoolID,SchoolName,
                
                Photo,ExistPhoto,[Password],Points,DateAndTime,
                
                Tel,Phone,Tel1,Tel2,Tel3,QQ,Email,HomeAddress,PostCode,

                School,
                Grade,
                Class,
                Company,Headship,Diploma,
                
                VIPLastDate,

                    SignInSMS,
                FatherName,
                    FatherPhone,
                    FatherUnit,
                    FatherHeadship,
                MotherName,
                    MotherPhone,
                    MotherUnit,
                    MotherHeadship,

                IDcard,
                    Custom1,
                    Custom2,
                    Custom3,
                    Custom4,
                    Custom5,
                SignInID,

                ConsultantID,
                    ConsultantName,

                MediaID,
                    MediaName,
                    
                Remark,
                    NextReplyDate,

                    FingerState,
                FingerCode,

                    UserID,
                    TrueName,

                    Country,
                Nation,

                    Province,
                    City,
                    Area,
                    Street,

                    Consignee,
                    ConsigneePhone,

                WeiXin,

                    Height,
                    Weight,

                    LockState,

                    RegType,

                        LastLoginIP,
                        LastLoginTime,
                        Logins,

                        ImportBatchID,

                        InsertTime
                        )
                    values
                        (
                            @StudentID,
                            @StudentName,
                            @PYSimple,
                            @Byname,
                            @Appellation,
                            @Sex,
                            @StudentType,
                            @Birthday,
                            @SchoolID,
                            @SchoolName,

                            @Photo,
                            @ExistPhoto,
                            @Password,
                            @Points,
                            @DateAndTime,

                            @Tel,
                            @Phone,
                            @Tel1,
                            @Tel2,
                            @Tel3,
                            @QQ,
                            @Email,
                            @HomeAddress,
                            @PostCode,

                            @School,
                            @Grade,
                            @Class,

                            @Company,
                            @Headship,

                            @Diploma,

                            @VIPLastDate,

                            @SignInSMS,
                            @FatherName,
                            @FatherPhone,
                            @FatherUnit,
                            @FatherHeadship,
                            @MotherName,
                            @MotherPhone,
                            @MotherUnit,
                            @MotherHeadship,

                            @IDcard,
                            @Custom1,
                            @Custom2,
                            @Custom3,
                            @Custom4,
                            @Custom5,
                            @SignInID,

                            @ConsultantID,
                            @ConsultantName,

                            @MediaID,
                            @MediaName,

                            @Remark,
                            @NextReplyDate,

                            @FingerState,
                            @FingerCode,
                            @UserID,
                            @TrueName,

                            @Country,
                            @Nation,

                            @Province,
                            @City,
                            @Area,
                            @Street,

                            @Consignee,
                            @ConsigneePhone,

                            @WeiXin,

                            @Height,
                            @Weight,

                            @LockState,

                            @RegType,

                            @LastLoginIP,
                            @LastLoginTime,
                            @Logins,

                            @ImportBatchID,

                            @InsertTime
                        )";

                // Clears bindings left from earlier statements on the shared command, such as
                // @SignInID or @StatusName. Without this they would shift every positional value.
                Comm.Parameters.Clear();

                // Each Add matches the next placeholder in the values list, in order.
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                Comm.Parameters.Add("@PYSimple", OleDbType.VarChar, 50).Value = PYSimple;
                Comm.Parameters.Add("@Byname", OleDbType.VarChar, 50).Value = Byname;
                Comm.Parameters.Add("@Appellation", OleDbType.VarChar, 50).Value = Appellation;
                Comm.Parameters.Add("@Sex", OleDbType.Integer).Value = Sex;
                Comm.Parameters.Add("@StudentType", OleDbType.Integer).Value = StudentType;
                // Birthday is typed as object so that callers can pass DBNull for an unknown date.
                // Any other value must be convertible to a timestamp.
                Comm.Parameters.Add("@Birthday", OleDbType.DBTimeStamp).Value = Birthday;
                Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                Comm.Parameters.Add("@SchoolName", OleDbType.VarChar, 50).Value = SchoolName;

                // Photo is either a byte array or DBNull, and it is bound as variable-length
                // binary.
                Comm.Parameters.Add("@Photo", OleDbType.VarBinary).Value = Photo;
                // The comparison is by reference against DBNull.Value, so only DBNull gives
                // ExistPhoto false. A C# null or any byte array, including an empty one, gives
                // true. ExistPhoto reads this flag back later.
                Comm.Parameters.Add("@ExistPhoto", OleDbType.Boolean).Value = Photo == Convert.DBNull ? false : true;
                Comm.Parameters.Add("@Password", OleDbType.VarChar, 50).Value = Password;
                Comm.Parameters.Add("@Points", OleDbType.Integer).Value = Points;
                // DateAndTime arrives as a string and is left to the provider to convert to a
                // timestamp, so it must be in a format the provider accepts.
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

                // VIPLastDate is passed through swq.Data.GetDayMaxTime before it is bound, so the
                // stored value is that helper's result rather than the caller's raw value.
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

                // ConsultantID is object-typed because, by the time it reaches here, it may be an
                // int or DBNull, and ConsultantName follows the same rule.
                Comm.Parameters.Add("@ConsultantID", OleDbType.Integer).Value = ConsultantID;
                Comm.Parameters.Add("@ConsultantName", OleDbType.VarChar, 50).Value = ConsultantName;

                Comm.Parameters.Add("@MediaID", OleDbType.Integer).Value = MediaID;
                Comm.Parameters.Add("@MediaName", OleDbType.VarChar, 50).Value = MediaName;

                Comm.Parameters.Add("@Remark", OleDbType.VarChar, 4000).Value = Remark;

                // NextReplyDate, like Birthday, may be DBNull for no date.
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

                Comm.Parameters.Add("@RegType", OleDbType.Integer).Value = RegType;

                // The address from the short overload is bound with a length of 20.
                Comm.Parameters.Add("@LastLoginIP", OleDbType.VarChar, 20).Value = LastLoginIP;
                Comm.Parameters.Add("@LastLoginTime", OleDbType.DBTimeStamp).Value = LastLoginTime;
                Comm.Parameters.Add("@Logins", OleDbType.Integer).Value = Logins;

                // InsertStudentTran always passes 0 here, and other callers may pass a batch
                // number.
                Comm.Parameters.Add("@ImportBatchID", OleDbType.Integer).Value = ImportBatchID;

                // InsertTime is taken when the statement is built, separately from the caller's
                // DateAndTime, so both moments are recorded.
                Comm.Parameters.Add("@InsertTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();


                // A constraint failure here raises OleDbException. When called from
                // InsertStudentTran, that exception leads to a rollback of the whole transaction.
                Comm.ExecuteNonQuery();
                return true;
            }

            #endregion

            #region UpdateStudent

            /// <summary>
            /// Saves changes to an existing student as one transaction. It runs the TimeLock and
            /// Constraint checks, frees the SignInID from other holders, normalises a zero
            /// consultant and then calls UpdateStudent, all on one command. It commits on success,
            /// rolls back and rethrows on OleDbException, and never returns false.
            /// </summary>
            public static Boolean UpdateStudentTran
            (
                String StudentName,

                String PYSimple,
                String Byname,
                String Appellation,

                int Sex,
                int StudentType,

                Object Birthday,

                int SchoolID,
                String SchoolName,

                Object Photo,
                String Password,

                int Points,

                String DateAndTime,

                String Tel,
                String Phone,

                String Tel1,
                String Tel2,
                String Tel3,

                String QQ,
                String Email,

                String HomeAddress,
                String PostCode,

                String School,
                String Grade,
                String Class,

                String Company,
                String Headship,

                String Diploma,

                Object VIPLastDate,
                int SignInSMS,

                String FatherName,
                String FatherPhone,
                String FatherUnit,
                String FatherHeadship,

                String MotherName,
                String MotherPhone,
                String MotherUnit,
                String MotherHeadship,

                String IDcard,
                String Custom1,
                String Custom2,
                String Custom3,
                String Custom4,
                String Custom5,

                String SignInID,

                Object ConsultantID,
                Object ConsultantName,

                int MediaID,
                String MediaName,
                String Remark,

                Object NextReplyDate,

                int FingerState,
                String FingerCode,

                int UserID,
                String TrueName,

                String Country,
                String Nation,

                String Province,
                String City,
                String Area,
                String Street,

                String Consignee,
                String ConsigneePhone,

                String WeiXin,

                int Height,
                int Weight,

                int LockState,

                int StudentID
            )
            {
                using (OleDbConnection conn = new OleDbConnection(db.connectionString))
                {
                    // The connection is opened first, because BeginTransaction below requires an
                    // open connection.
                    conn.Open();

                    OleDbCommand comm = new OleDbCommand();
                    comm.Connection = conn;

                    // As in the insert path, the command must carry tran before it executes, or
                    // OleDbCommand refuses to run while the transaction is pending.
                    OleDbTransaction tran = conn.BeginTransaction();
                    comm.CommandTimeout = db.tranTimeOut;
                    comm.Transaction = tran;
                    try
                    {
                        // Both checks run first, on the shared command and inside the transaction,
                        // before anything is written. An OleDbException from either one rolls back
                        // without any change.
                        db.TimeLock.CallTimeLock(comm, StudentID, KeyName.StudentID);
                        db.Constraint.UpdateStudent(comm, StudentID, StudentName);

                        if (!String.IsNullOrEmpty(SignInID))
                        {
                            // The student being saved is excluded, so re-saving with its own
                            // SignInID keeps it. StudentID is an int, so only digits are joined
                            // into the text.
                            comm.CommandText = "Update Student set SignInID = '' where SignInID = @SignInID and StudentID <> " + StudentID;
                            comm.Parameters.Clear();
                            comm.Parameters.Add("@SignInID", OleDbType.VarChar).Value = SignInID;
                            comm.ExecuteNonQuery();

                            // Users rows are cleared without any exclusion, because a user and
                            // this student cannot both keep the same SignInID.
                            comm.CommandText = "Update Users set SignInID = '' where SignInID = @SignInID";
                            comm.Parameters.Clear();
                            comm.Parameters.Add("@SignInID", OleDbType.VarChar).Value = SignInID;
                            comm.ExecuteNonQuery();
                        }

                        // Only exactly 0 becomes NULL here. A negative int ConsultantID is passed
                        // on unchanged, whereas the insert path turns any value of zero or less
                        // into NULL.
                        if (ConsultantID is int && ((int)ConsultantID) == 0)
                        {
                            ConsultantID = Convert.DBNull;
                            ConsultantName = Convert.DBNull;
                        }

                        // UpdateStudent receives the same transaction-bound command, with
                        // StudentID as its last argument, after all the field values.
                        UpdateStudent
                        (
                            comm,
                            StudentName,

                            PYSimple,
                            Byname,
                            Appellation,

                            Sex,
                            StudentType,

                            Birthday,

                            SchoolID,
                            SchoolName,

                            Photo,
                            Password,

                            Points,

                            DateAndTime,

                            Tel,
                            Phone,

                            Tel1,
                            Tel2,
                            Tel3,

                            QQ,
                            Email,

                            HomeAddress,
                            PostCode,

                            School,
                            Grade,
                            Class,

                            Company,
                            Headship,

                            Diploma,

                            VIPLastDate,
                            SignInSMS,

                            FatherName,
                            FatherPhone,
                            FatherUnit,
                            FatherHeadship,

                            MotherName,
                            MotherPhone,
                            MotherUnit,
                            MotherHeadship,

                            IDcard,
                            Custom1,
                            Custom2,
                            Custom3,
                            Custom4,
                            Custom5,

                            SignInID,

                            ConsultantID,
                            ConsultantName,

                            MediaID,
                            MediaName,
                            Remark,

                            NextReplyDate,

                            FingerState,
                            FingerCode,

                            UserID,
                            TrueName,

                            Country,
                            Nation,

                            Province,
                            City,
                            Area,
                            Street,

                            Consignee,
                            ConsigneePhone,

                            WeiXin,

                            Height,
                            Weight,

                            LockState,

                            StudentID
                        );

                        // The commit is reached only after the checks, the SignInID clearing and
                        // UpdateStudent have all succeeded.
                        tran.Commit();
                        return true;
                    }
                    catch (OleDbException err)
                    {
                        // The rollback discards the SignInID clearing and any update made through
                        // comm, and the exception is then rethrown to the caller.
                        tran.Rollback();
                        throw err;
                    }
                    finally
                    {
                        // This runs after both commit and rollback, and frees the command and the
                        // connection in every case.
                        comm.Dispose();
                        conn.Close();
                    }
                }
            }


            #endregion
        }
    }
}
