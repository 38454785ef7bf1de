/*
 * Reads and updates student records in an OLE DB database, building SQL text from optional filters
 * and binding values as parameters. The outer class lists the students of a class who can still
 * attend a given lesson. Grade promotes students one grade per school year, either by stepping
 * through the grade chain or by estimating a grade from the birthday. Repeat looks for existing
 * students who share contact details, optionally narrowed by name. Both batch methods in Grade
 * stamp Upgrade with a year, and Grade.Upgrade reselects only rows stamped with last year or with
 * no stamp.
 */
using static VELLEREN.swq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace VELLEREN.Kernel
{
    public class StudentManager
    {
        /// <summary>
        /// Copied once from db in the static constructor, so later changes to db's connection
        /// string are not seen by StudentManager or by Grade, which reads this field too.
        /// </summary>
        private static string connectionString;
        /// <summary>
        /// Command timeout for the per-row update loops in Grade, copied once like the connection
        /// string.
        /// </summary>
        private static int tranTimeOut;
        static StudentManager()
        {
            connectionString = db.ConnectionString;
            tranTimeOut = db.TranTimeOut;

        }

        /// <summary>
        /// Lists the class's students with no Attend row for this lesson, ordered by name; returns
        /// null when the lesson row is missing or its StartDate is not a DateTime.
        /// </summary>
        public static DataTable GetStudent(int LessonTimeID, bool StuClassState, bool DisablePassTime, bool LessonNormal)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                try
                {
                    // Kept as object so that a missing row (null) and a DBNull start date can both
                    // be rejected by the type test below.
                    var vStartDate = (object)null;
                    int vClassID = 0;
                    // If several rows matched, the loop keeps the values of the last one read;
                    // LessonTimeID is concatenated as an int, not bound as a parameter.
                    Comm.CommandText = @"Select LessonTime.ClassID,LessonTime.StartDate from LessonTime where LessonTimeID=" + LessonTimeID;
                    OleDbDataReader dr = Comm.ExecuteReader();
                    while (dr.Read())
                    {
                        vClassID = dr.GetInt32(0);
                        vStartDate = dr[1];
                    }
                    dr.Close();
                    // A DBNull or absent StartDate lands here, and this check also guards the
                    // DateTime casts used for the date parameters further down.
                    if (!(vStartDate is DateTime))
                    {
                        return null;
                    }
                    // RichStudentName appends the remaining lessons, e.g. Lessons 20 and
                    // CourseProgress 5 give the name followed by "(15)"; ltrim removes the leading
                    // space Str puts before non-negative numbers. Each true flag ANDs one more
                    // filter, and the last one takes its clause text from Data.GetValidStuClass.
                    Comm.CommandText = @"Select StuClass.StuClassID,StuClass.StudentID,StuClass.StudentName,StuClass.QType,StuClass.Lessons,StuClass.CourseProgress,(StuClass.StudentName+'('+ltrim(Str(StuClass.Lessons - StuClass.CourseProgress))+')') as RichStudentName,StuClass.DateAndTime,StuClass.ScStateID,StuClass.ExpiryDate 
                                                                From StuClass
                                                                where  StuClass.StuClassID not in(Select StuClassID from Attend where Attend.LessonTimeID=@LessonTimeID) 
                                                                and StuClass.ClassID=@ClassID"
                        + (StuClassState ? @" and StuClass.ScStateID = 1" : "")
                        + (DisablePassTime ? @" and StuClass.DateAndTime < @LessonDate" : "")
                        + (LessonNormal ? @" and " + Data.GetValidStuClass(null, "@StartDate", StudentClassState.未上完_课时未结束同时未过期) : "")
                        + " order by StuClass.StudentName asc";

                    OleDbDataAdapter Odap = new OleDbDataAdapter();
                    Odap.SelectCommand = Comm;

                    // The same command ran the first query, so the parameters are cleared and then
                    // added in the order their placeholders first appear in the text; keep that
                    // order when adding new clauses.
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                    Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = vClassID;
                    // Added only when its placeholder is in the SQL, so the parameter list matches
                    // whichever optional clauses were included.
                    if (DisablePassTime)
                    {
                        Comm.Parameters.Add("@LessonDate", OleDbType.DBTimeStamp).Value = ((DateTime)vStartDate).ToString();
                    }
                    if (LessonNormal)
                    {
                        Comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = ((DateTime)vStartDate).ToString();
                    }

                    DataSet Ds = new DataSet();
                    Odap.Fill(Ds);
                    // Only the first table of the filled DataSet is returned; the single SELECT
                    // yields exactly that table.
                    DataTable Dt = Ds.Tables[0];
                    return Dt;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Runs on success and on failure; the using block also disposes Conn
                    // afterwards.
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Holds the grade sequence and the batch jobs that move students along it.
        /// </summary>
        public class Grade
        {
            /// <summary>
            /// Maps each grade to the one after it; the oldest grade maps to "", so a student
            /// promoted past it ends with an empty grade, and "" is not a key.
            /// </summary>
            public static Dictionary<string, string> grades;
            /// <summary>
            /// Ordered from youngest to oldest, 20 entries; BirthdayUpgrade uses the list index as
            /// the estimated grade for a computed age.
            /// </summary>
            public static List<string> GradeNames;
            static Grade()
            {
                grades = new Dictionary<string, string>();
                grades.Add("大四", "");
                grades.Add("大三", "大四");
                grades.Add("大二", "大三");
                grades.Add("大一", "大二");
                grades.Add("高三", "大一");
                grades.Add("高二", "高三");
                grades.Add("高一", "高二");
                grades.Add("九年级", "高一");
                grades.Add("八年级", "九年级");
                grades.Add("七年级", "八年级");
                grades.Add("六年级", "七年级");
                grades.Add("五年级", "六年级");
                grades.Add("四年级", "五年级");
                grades.Add("三年级", "四年级");
                grades.Add("二年级", "三年级");
                grades.Add("一年级", "二年级");
                grades.Add("幼儿大班", "一年级");
                grades.Add("幼儿中班", "幼儿大班");
                grades.Add("幼儿小班", "幼儿中班");
                grades.Add("宝宝班", "幼儿小班");

                GradeNames = new List<string>();
                GradeNames.Add("宝宝班");
                GradeNames.Add("幼儿小班");
                GradeNames.Add("幼儿中班");
                GradeNames.Add("幼儿大班");
                GradeNames.Add("一年级");
                GradeNames.Add("二年级");
                GradeNames.Add("三年级");
                GradeNames.Add("四年级");
                GradeNames.Add("五年级");
                GradeNames.Add("六年级");
                GradeNames.Add("七年级");
                GradeNames.Add("八年级");
                GradeNames.Add("九年级");
                GradeNames.Add("高一");
                GradeNames.Add("高二");
                GradeNames.Add("高三");
                GradeNames.Add("大一");
                GradeNames.Add("大二");
                GradeNames.Add("大三");
                GradeNames.Add("大四");
            }

            /// <summary>
            /// Runs only when the current month is UpgradeDate's month or one of the two after it,
            /// and only when candidate students remain.
            /// </summary>
            public static void Upgrade()
            {
                // Only months are compared, and AddMonths carries across the year end, e.g. an
                // UpgradeDate in November allows November, December and January.
                if (cDateTime.Now.Month == swq.UpgradeDate.Month || cDateTime.Now.Month == swq.UpgradeDate.AddMonths(1).Month || cDateTime.Now.Month == swq.UpgradeDate.AddMonths(2).Month)
                    if (UpgradeCount() > 0)
                    {
                        // Each call handles one batch; promoted rows get the current year in
                        // Upgrade, so later calls reach the rows that remain.
                        Upgrade(2000);  //每次最大2000，避免内存溢出
                    }
            }

            public static int UpgradeCount()
            {
                // Candidates are students whose Upgrade is last year or null and whose DateAndTime
                // is before UpgradeDate; Upgrade(int) selects with the same filter.
                var sql = "Select count(*) from Student where (Upgrade = @OldYear or Upgrade is null) and DateAndTime < @JiuYue";
                var IsSql = true;
                OleDbParameter[] param = new OleDbParameter[] { db.Param("@OldYear", OleDbType.Integer, cDateTime.Now.AddYears(-1).Year),
                    db.Param("@JiuYue", OleDbType.DBTimeStamp, swq.UpgradeDate.ToString()) };
                return db.getInt(sql, IsSql, param);
            }

            public static bool Upgrade(int maxNum)
            {
                // maxNum is concatenated into TOP, and the highest StudentIDs are taken first.
                var sql = "Select top " + maxNum.ToString() + " StudentID,DateAndTime,Upgrade,[Grade] from Student where (Upgrade = @OldYear or Upgrade is null) and DateAndTime < @JiuYue order by StudentID desc";
                var IsSql = true;
                var IsTran = true;
                OleDbParameter[] param = new OleDbParameter[] { db.Param("@OldYear", OleDbType.Integer, cDateTime.Now.AddYears(-1).Year),
                    db.Param("@JiuYue", OleDbType.DBTimeStamp, swq.UpgradeDate.ToString()) };
                DataTable students = db.getDT(sql, IsSql, IsTran, param);

                // One connection and command are reused for every row; the connection is opened
                // just around each update and closed after it.
                using (OleDbConnection Conn = new OleDbConnection(StudentManager.connectionString))
                using (OleDbCommand Comm = new OleDbCommand())
                {
                    Comm.Connection = Conn;
                    Comm.CommandTimeout = StudentManager.tranTimeOut;
                    try
                    {
                        foreach (DataRow student in students.Rows)
                        {
                            int studentID = (int)student["StudentID"];
                            // Read through Data.GetString with "" as the fallback argument, so an
                            // empty grade goes to the else branch, because "" is not a key.
                            var grade = swq.Data.GetString(student["Grade"], "");
                            if (grades.ContainsKey(grade))
                            {
                                Conn.Open();
                                // The extra Grade = @OldGrade test means the row changes only if
                                // its grade still matches what was read; either branch sets
                                // Upgrade to the current year, which drops the row from the next
                                // selection.
                                db.exc(Comm, "Update Student set Upgrade = @NowYear,[Grade] = @NewGrade where [Grade] = @OldGrade and StudentID = @StudentID", IsSql, db.Param("@NowYear", OleDbType.Integer, cDateTime.Now.Year), db.Param("@NewGrade", OleDbType.VarChar, grades[grade]), db.Param("@OldGrade", OleDbType.VarChar, grade), db.Param("@StudentID", OleDbType.Integer, studentID));
                                Conn.Close();
                            }
                            else
                            {
                                // A grade that is not in the chain is kept unchanged, and the row
                                // is only stamped with the year, so it is not picked again this
                                // year.
                                Conn.Open();
                                db.exc(Comm, "Update Student set Upgrade = @NowYear where StudentID = @StudentID", IsSql, db.Param("@NowYear", OleDbType.Integer, cDateTime.Now.Year), db.Param("@StudentID", OleDbType.Integer, studentID));
                                Conn.Close();
                            }
                        }
                        return true;
                    }
                    catch (OleDbException e)
                    {
                        throw e;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            public static int ChangeGrade(string Grade, string NewGrade)
            {
                using (OleDbConnection Conn = new OleDbConnection(StudentManager.connectionString))
                using (OleDbCommand Comm = new OleDbCommand())
                {
                    Conn.Open();
                    Comm.Connection = Conn;
                    Comm.CommandText = "Update Student set Grade=@NewGrade where Grade=@Grade";

                    Comm.Parameters.Add("@NewGrade", OleDbType.VarChar).Value = NewGrade;
                    Comm.Parameters.Add("@Grade", OleDbType.VarChar).Value = Grade;
                    return Comm.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// Assigns a grade to each student with an empty grade and a birthday, working out the
            /// grade from age and the current month.
            /// </summary>
            public static bool BirthdayUpgrade()
            {
                var sql = "Select StudentID,Birthday,Upgrade from Student where [Grade]='' and Birthday is not null order by StudentID desc";
                var IsSql = true;
                var IsTran = true;
                DataTable students = db.getDT(sql, IsSql, IsTran);

                using (OleDbConnection Conn = new OleDbConnection(StudentManager.connectionString))
                using (OleDbCommand Comm = new OleDbCommand())
                {
                    Comm.Connection = Conn;
                    Comm.CommandTimeout = StudentManager.tranTimeOut;
                    try
                    {
                        foreach (DataRow student in students.Rows)
                        {
                            int studentID = (int)student["StudentID"];
                            var birthday = (DateTime)student["Birthday"];
                            // Age is the school level counted from the first entry of GradeNames.
                            // With a year gap of 9, a March birthday and a current month of
                            // October: 9 - 3 = 6, the birthday is not after August, the current
                            // month is, so 7, which selects the eighth entry of GradeNames.
                            int age = cDateTime.Now.Year - birthday.Year - 3;
                            // Students born after August start school one year later.
                            if (birthday.Month > 8)
                                age--;
                            // After August the new school year has begun, so one more level is
                            // counted.
                            if (cDateTime.Now.Month > 8)
                                age++;
                            // Ages outside 0..19 give "", so those rows keep an empty grade and
                            // are selected again on the next call.
                            string grade = age < 0 || age >= GradeNames.Count ? "" : GradeNames[age];
                            Conn.Open();
                            // Upgrade is stamped with the year the current school year began, the
                            // current year after August and the previous year before that, so
                            // Grade.Upgrade treats the row like one promoted in that year.
                            db.exc(Comm, "Update Student set Upgrade = @Upgrade,[Grade] = @Grade where StudentID = @StudentID", IsSql, db.Param("@Upgrade", OleDbType.Integer, cDateTime.Now.Month > 8 ? cDateTime.Now.Year : (cDateTime.Now.Year - 1)), db.Param("@Grade", OleDbType.VarChar, grade), db.Param("@StudentID", OleDbType.Integer, studentID));
                            Conn.Close();
                        }
                        return true;
                    }
                    catch (OleDbException e)
                    {
                        throw e;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Finds students who may already exist, matching on contact details and, when allowed, on
        /// the name.
        /// </summary>
        public class Repeat
        {
            /// <summary>
            /// Returns StudentID, StudentName and ConsultantName of matches, newest first. Tel,
            /// Tel1 to Tel3, Phone, Email, QQ and IDcard must not be null because Trim is called on
            /// each; Name may be null.
            /// </summary>
            public static DataTable GetStudent(string Name, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string Email, string QQ, string IDcard)
            {
                using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;

                    string Condition = null;
                    //检查姓名是否带著先生女士
                    if (!string.IsNullOrEmpty(Name))
                    {
                        // Names ending in a form of address, or two-character names ending in 生,
                        // are cleared so they add no name filter.
                        if (Name.EndsWith("先生") || Name.EndsWith("女士") || Name.EndsWith("小姐") || Name.EndsWith("太太")
                            || (Name.Length == 2 && Name.EndsWith("生")))
                        {
                            Name = "";
                        }
                    }
                    if (!swq.DupName)//不允许重名
                    {
                        Name = "";
                    }

                    // Each phone value is checked against all seven phone columns, so a number
                    // saved in any phone field counts as a match.
                    if (!string.IsNullOrEmpty(Tel.Trim()))
                    {
                        // Or returns " " while Condition is still empty and " or " afterwards, so
                        // the first clause gets a leading space and later ones are joined with OR.
                        Condition = Condition + Or(Condition) + "Student.Tel = @Tel or Student.Tel1 = @Tel or Student.Tel2 = @Tel or Student.Tel3 = @Tel or Student.Phone = @Tel or Student.FatherPhone = @Tel or Student.MotherPhone = @Tel";
                        Comm.Parameters.Add("@Tel", OleDbType.VarChar).Value = Tel;
                    }
                    if (!string.IsNullOrEmpty(Tel1.Trim()))
                    {
                        Condition = Condition + Or(Condition) + "Student.Tel = @Tel1 or Student.Tel1 = @Tel1 or Student.Tel2 = @Tel1 or Student.Tel3 = @Tel1 or Student.Phone = @Tel1 or Student.FatherPhone = @Tel1 or Student.MotherPhone = @Tel1";
                        Comm.Parameters.Add("@Tel1", OleDbType.VarChar).Value = Tel1;
                    }
                    if (!string.IsNullOrEmpty(Tel2.Trim()))
                    {
                        Condition = Condition + Or(Condition) + "Student.Tel = @Tel2 or Student.Tel1 = @Tel2 or Student.Tel2 = @Tel2 or Student.Tel3 = @Tel2 or Student.Phone = @Tel2 or Student.FatherPhone = @Tel2 or Student.MotherPhone = @Tel2";
                        Comm.Parameters.Add("@Tel2", OleDbType.VarChar).Value = Tel2;
                    }
                    if (!string.IsNullOrEmpty(Tel3.Trim()))
                    {
                        Condition = Condition + Or(Condition) + "Student.Tel = @Tel3 or Student.Tel1 = @Tel3 or Student.Tel2 = @Tel3 or Student.Tel3 = @Tel3 or Student.Phone = @Tel3 or Student.FatherPhone = @Tel3 or Student.MotherPhone = @Tel3";
                        Comm.Parameters.Add("@Tel3", OleDbType.VarChar).Value = Tel3;
                    }
                    if (!string.IsNullOrEmpty(Phone.Trim()))
                    {
                        Condition = Condition + Or(Condition) + "Student.Tel = @Phone or Student.Tel1 = @Phone or Student.Tel2 = @Phone or Student.Tel3 = @Phone or Student.Phone = @Phone or Student.FatherPhone = @Phone or Student.MotherPhone = @Phone";
                        Comm.Parameters.Add("@Phone", OleDbType.VarChar).Value = Phone;
                    }
                    if (!string.IsNullOrEmpty(Email.Trim()))
                    {
                        Condition = Condition + Or(Condition) + "Student.Email = @Email";
                        Comm.Parameters.Add("@Email", OleDbType.VarChar).Value = Email;
                    }
                    if (!string.IsNullOrEmpty(QQ.Trim()))
                    {
                        Condition = Condition + Or(Condition) + "Student.QQ = @QQ";
                        Comm.Parameters.Add("@QQ", OleDbType.VarChar).Value = QQ;
                    }
                    if (!string.IsNullOrEmpty(IDcard.Trim()))
                    {
                        Condition = Condition + Or(Condition) + "Student.IDcard = @IDcard";
                        Comm.Parameters.Add("@IDcard", OleDbType.VarChar).Value = IDcard;
                    }
                    // The name only narrows a contact match; a name alone never builds a
                    // condition. For example, a Tel and the name give "( … Tel clauses … ) and
                    // Student.StudentName = @StudentName".
                    if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Condition))//重名
                    {
                        Condition = "(" + Condition + ")" + And(Condition) + "Student.StudentName = @StudentName";
                        Comm.Parameters.Add("@StudentName", OleDbType.VarChar).Value = Name;
                    }
                    if (string.IsNullOrEmpty(Condition))
                    {
                        // With no usable input the query still runs but matches nothing, so
                        // callers get an empty table with the expected columns rather than every
                        // student.
                        Condition = "1=2";
                    }

                    Comm.CommandText = "Select Student.StudentID,Student.StudentName,Student.ConsultantName from Student" + (string.IsNullOrEmpty(Condition) ? "" : " where " + Condition) + " order by DateAndTime desc";

                    Comm.Connection = Conn;
                    OleDbDataAdapter Odap = new OleDbDataAdapter();
                    Odap.SelectCommand = Comm;

                    DataSet Ds = new DataSet();
                    Odap.Fill(Ds);

                    DataTable Dt = Ds.Tables[0];

                    return Dt;

                }
            }

            /// <summary>
            /// Uses the caller's command and connection and clears any parameters already on it;
            /// returns the first StudentID found through Data.GetInt32 with 0 as its fallback
            /// argument, and no ORDER BY decides which row comes first.
            /// </summary>
            public static int GetStudent(OleDbCommand Comm, bool CustomStudentID, int StudentID, string StudentName, string Tel, string Phone, string Email, string QQ, string IDcard)
            {
                Comm.Parameters.Clear();
                string strSQL = null;
                // With a custom ID above zero only the ID is used, and the name and contact fields
                // are ignored.
                if (CustomStudentID && StudentID > 0)
                {
                    strSQL = "Student.StudentID = @StudentID";
                    Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                else
                {
                    // Added first because @StudentName comes first in the final WHERE text;
                    // StudentName must not be null here.
                    Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName.Trim();
                    if (!string.IsNullOrEmpty(Tel.Trim()))
                    {
                        // Unlike the table lookup above, only the Tel and Phone columns are
                        // checked here.
                        strSQL = strSQL + swq.Data.Or(strSQL) + "Student.Tel = @Tel or Student.Phone = @Tel";
                        Comm.Parameters.Add("@Tel", OleDbType.VarChar).Value = Tel;
                    }
                    if (!string.IsNullOrEmpty(Phone.Trim()))
                    {
                        strSQL = strSQL + swq.Data.Or(strSQL) + "Student.Tel = @Phone or Student.Phone = @Phone";
                        Comm.Parameters.Add("@Phone", OleDbType.VarChar).Value = Phone;
                    }
                    if (!string.IsNullOrEmpty(Email.Trim()))
                    {
                        strSQL = strSQL + swq.Data.Or(strSQL) + "Student.Email = @Email";
                        Comm.Parameters.Add("@Email", OleDbType.VarChar).Value = Email;
                    }
                    if (!string.IsNullOrEmpty(QQ.Trim()))
                    {
                        strSQL = strSQL + swq.Data.Or(strSQL) + "Student.QQ = @QQ";
                        Comm.Parameters.Add("@QQ", OleDbType.VarChar).Value = QQ;
                    }
                    if (!string.IsNullOrEmpty(IDcard.Trim()))
                    {
                        strSQL = strSQL + swq.Data.Or(strSQL) + "Student.IDcard = @IDcard";
                        Comm.Parameters.Add("@IDcard", OleDbType.VarChar).Value = IDcard;
                    }
                    // No contact detail makes the bracket "1=2", so a name alone never matches.
                    if (string.IsNullOrEmpty(strSQL))
                    {
                        strSQL = "1=2";
                    }
                    strSQL = "Student.StudentName = @StudentName and (" + strSQL + ")";
                }

                // strSQL is never empty at this point, so the WHERE clause is always added.
                Comm.CommandText = "Select Student.StudentID from Student " + (string.IsNullOrEmpty(strSQL) ? "" : " where " + strSQL);
                return Data.GetInt32(Comm.ExecuteScalar(), 0);
            }

            /// <summary>
            /// Returns " " for null, empty or whitespace SQL and " and " otherwise, so the
            /// connector is left out before the first clause.
            /// </summary>
            private static string And(string Sql)
            {
                if (string.IsNullOrEmpty(Sql))
                {
                    return " ";
                }
                else
                {
                    if (Sql.Trim() == "")
                    {
                        return " ";
                    }
                    else
                    {
                        return " and ";
                    }
                }
            }

            /// <summary>
            /// Same rule as And, but returns " or " once SQL has content.
            /// </summary>
            private static string Or(string Sql)
            {
                if (string.IsNullOrEmpty(Sql))
                {
                    return " ";
                }
                else
                {
                    if (Sql.Trim() == "")
                    {
                        return " ";
                    }
                    else
                    {
                        return " or ";
                    }
                }
            }
        }

    }
}
