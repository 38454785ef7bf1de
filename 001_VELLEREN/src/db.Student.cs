/*
 * Runs the student-related data-layer work over OleDb: matching a new student against prospect
 * rows in Potential, filtered and paged student lists, password checks and changes, and student
 * lists for the attendance devices. accStatusID borrows the caller's command so it runs inside the
 * caller's transaction. Every other method opens and disposes its own connection. SQL text is
 * built by joining optional conditions with the private And/Or helpers. Each parameter is added in
 * the same order its placeholder appears in the text, because OleDb binds parameters by position.
 * GetData alone makes an HTTP GET request and returns the page text.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Web;
using System.Net;
using System.IO;
using System.Text;
using System.Web.UI;
namespace VELLEREN
{
	 /// <summary>
	 ///db是表示数据层的类型
	 /// </summary>
	public partial class db
	{



     public partial class Student
     {
         /// <summary>
         /// Links a student to matching prospect rows in Potential and returns the UserID of the
         /// latest matching prospect, or 0 when nothing matches. It runs three statements on the
         /// caller's Comm, and through it the caller's connection and transaction: a select of
         /// matching PotentialIDs, an update of those rows, and a select of the most recent one.
         /// Comm.Parameters and Comm.CommandText are overwritten, so the caller must not expect
         /// them to survive. Every string argument must be non-null, because Trim is called on each
         /// one.
         /// </summary>
         public static int accStatusID(System.Data.OleDb.OleDbCommand Comm,string Tel , string Phone, string Tel1, string Tel2, string Tel3, string FatherPhone, string MotherPhone, string Email, string QQ, int StudentID, int EffectiveDays, DateTime dateAndTime)
         {
             // Stays 0 unless the last query returns a row, so 0 means either no prospect matched
             // or none passed the date and effective-days filters.
             int UserID = 0;
             //根据学员的电话、邮箱、QQ查找潜在学员，并更改状态为"转化学员"
             //传入Command对象，实现事务处理
             Comm.Parameters.Clear();

             string sql = null;
             // A contact value that is empty or only whitespace adds no condition. Each value that
             // is present is matched against all five phone columns of Potential, so a number
             // stored in any slot is found.
             if (!string.IsNullOrEmpty(Tel.Trim()))
             {
                 // Or returns a bare space for the first clause and " or " after that. With Tel
                 // and QQ given, the filter becomes " Potential.Tel = @Tel or … or Potential.QQ =
                 // @QQ".
                 sql += db.Student.Or(sql) + "Potential.Tel = @Tel or Potential.Tel1 = @Tel or Potential.Tel2 = @Tel or Potential.Tel3 = @Tel or Potential.Phone = @Tel";
                 Comm.Parameters.Add("@Tel", OleDbType.VarChar).Value = Tel;
             }

             if (!string.IsNullOrEmpty(Tel1.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.Tel = @Tel1 or Potential.Tel1 = @Tel1 or Potential.Tel2 = @Tel1 or Potential.Tel3 = @Tel1 or Potential.Phone = @Tel1";
                 Comm.Parameters.Add("@Tel1", OleDbType.VarChar).Value = Tel1;
             }

             if (!string.IsNullOrEmpty(Tel2.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.Tel = @Tel2 or Potential.Tel1 = @Tel2 or Potential.Tel2 = @Tel2 or Potential.Tel3 = @Tel2 or Potential.Phone = @Tel2";
                 Comm.Parameters.Add("@Tel2", OleDbType.VarChar).Value = Tel2;
             }

             if (!string.IsNullOrEmpty(Tel3.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.Tel = @Tel3 or Potential.Tel1 = @Tel3 or Potential.Tel2 = @Tel3 or Potential.Tel3 = @Tel3 or Potential.Phone = @Tel3";
                 Comm.Parameters.Add("@Tel3", OleDbType.VarChar).Value = Tel3;
             }

             if (!string.IsNullOrEmpty(Phone.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.Tel = @Phone or Potential.Tel1 = @Phone or Potential.Tel2 = @Phone or Potential.Tel3 = @Phone or Potential.Phone = @Phone";
                 Comm.Parameters.Add("@Phone", OleDbType.VarChar).Value = Phone;
             }

             if (!string.IsNullOrEmpty(FatherPhone.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.Tel = @FatherPhone or Potential.Tel1 = @FatherPhone or Potential.Tel2 = @FatherPhone or Potential.Tel3 = @FatherPhone or Potential.Phone = @FatherPhone";
                 Comm.Parameters.Add("@FatherPhone", OleDbType.VarChar).Value = FatherPhone;
             }

             if (!string.IsNullOrEmpty(MotherPhone.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.Tel = @MotherPhone or Potential.Tel1 = @MotherPhone or Potential.Tel2 = @MotherPhone or Potential.Tel3 = @MotherPhone or Potential.Phone = @MotherPhone";
                 Comm.Parameters.Add("@MotherPhone", OleDbType.VarChar).Value = MotherPhone;
             }

             // Email and QQ are compared only with their own column, not with the phone columns.
             if (!string.IsNullOrEmpty(Email.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.Email = @Email";
                 Comm.Parameters.Add("@Email", OleDbType.VarChar).Value = Email;
             }

             if (!string.IsNullOrEmpty(QQ.Trim()))
             {
                 sql += db.Student.Or(sql) + "Potential.QQ = @QQ";
                 Comm.Parameters.Add("@QQ", OleDbType.VarChar).Value = QQ;
             }
             // When every contact value is blank, "1=2" is used as the filter so the select
             // matches no row. Without it, the select would have no where clause and would return
             // every prospect.
             if (string.IsNullOrEmpty(sql))
             {
                 sql = "1=2";
             }
             // sql is never empty at this point, so the statement always has a where clause.
             Comm.CommandText = "Select PotentialID from Potential" + (string.IsNullOrEmpty(sql) ? "" : " where " + sql);

             // Collects every matching PotentialID; str.Ids is later placed inside the in (...)
             // list of the update and of the follow-up select.
             var str = new VELLEREN.StringID();
             System.Data.OleDb.OleDbDataReader dr=Comm.ExecuteReader();
             while (dr.Read())
             {
                 str.Items.Add(Convert.ToInt32(dr[0]));
             }
             dr.Close();
             // With no matching prospect, nothing is updated and the method returns 0.
             if (str.Items.Count > 0)
             {
                 //更新潜在学员状态为"转化学员"
                 var StatusName = db.GetValue(Comm, "Status", "StatusName", "StatusID", 3).ToString();//获取转化学员的状态名称

                 // Sets the matched prospects to status 3 and links them to StudentID. Rows
                 // already in status 2 are left alone, as are rows whose DateAndTime is later than
                 // dateAndTime. The three parameters below are added in the order their
                 // placeholders appear in the statement.
                 Comm.CommandText = @"Update Potential set StatusID = 3 , StatusName = @StatusName , StudentID = @StudentID, OldStudent = 1 where PotentialID in (" + str.Ids + @")
                                                and StatusID <> 2
                                                and Potential.DateAndTime <= @DateAndTime";
                 
                // Clears the select's contact parameters, which would otherwise be bound by
                // position ahead of the update's own parameters.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@StatusName", OleDbType.VarChar,50).Value = StatusName;
                Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                // The time is passed as its string form into a DBTimeStamp parameter, so the
                // provider parses it back into a date.
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = (dateAndTime).ToString();
                 Comm.ExecuteNonQuery();

                 //查找签到者的课程顾问
                 sql = null;
                 // Starts a fresh parameter list for the select that picks the prospect's UserID.
                 Comm.Parameters.Clear();
                 // Limits the search to the same matched ids and to rows created no later than
                 // dateAndTime, as the update did. Rows skipped by the update because of status 2
                 // can still be chosen here.
                 sql = "Potential.PotentialID in (" + str.Ids + @") and Potential.DateAndTime <= @DateAndTime";
                 Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = (dateAndTime).ToString();
                 // An EffectiveDays of 0 or less means no time window. With EffectiveDays 30, only
                 // prospects whose LastPostTime is within 30 days before dateAndTime qualify.
                 if (sql != null && EffectiveDays > 0)
                 {
                     sql += db.Student.And(sql) + "Potential.LastPostTime >= @EffectiveDaysDate";
                     Comm.Parameters.Add("@EffectiveDaysDate", OleDbType.DBTimeStamp).Value = dateAndTime.AddDays(-EffectiveDays).ToString();
                 }
                 // top 1 with LastPostTime descending picks the prospect that was touched most
                 // recently. The filter keeps that row's UserID, even when older matches exist.
                 Comm.CommandText=("Select top 1 Potential.UserID,Potential.LastPostID from Potential " + (string.IsNullOrEmpty(sql) ? "" : " where " + sql) + " order by Potential.LastPostTime desc");
                 dr = Comm.ExecuteReader();
                 // At most one row comes back, so the loop assigns UserID at most once.
                 while (dr.Read())
                 {
                     UserID = Convert.ToInt32(dr[0]);
                 }
                 dr.Close();
             }
             return UserID;
         }


         #region 公共函数

         /// <summary>
         /// Returns the joiner placed before the next OR clause. A null, empty or whitespace-only
         /// Sql gets " ", so the first clause needs no leading "or". Otherwise it returns " or ".
         /// </summary>
         private static string Or(string Sql)
         {
             if (string.IsNullOrEmpty(Sql))
             {
                 return " ";
             }
             else
             {
                 if (Sql.Trim() == "") { return " "; } else { return " or "; }
             }
         }
         #endregion
         #region GetStudent 获取学员
         /// <summary>
         /// 获取学员
         /// </summary>
         /// <param name="record">实体对象</param>
         /// <param name="SchoolID">校区编号</param>
         /// <param name="UserID">客服编号</param>
         /// <param name="ConsultantID">课程顾问</param>
         /// <param name="TeacherID">授课老师</param>
         /// <param name="StudentName">学员姓名</param>
         /// <param name="StudentID">学员编号</param>
         /// <param name="Tel">电话号码</param>
         /// <param name="SignInID">签到号码</param>
         /// <returns></returns>
         public static System.Data.DataTable GetStudent(VirtualRecord record, int SchoolID, int UserID, int ConsultantID, int TeacherID, string StudentName, int StudentID, string Tel,  string SignInID, int OrderByID)
         {
             // Builds a filtered student query and hands it to VELLEREN.Pager.accRecord together
             // with record, which produces the returned table. Only arguments above zero, or
             // strings that are non-empty, add a condition. With no filters, the query selects
             // every student. The connection stays open for the call to accRecord and is disposed
             // when the using block ends.
             using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
             {
                 conn.Open();
                 System.Data.OleDb.OleDbCommand Comm = new System.Data.OleDb.OleDbCommand();
                 Comm.Connection = conn;

                 string sql = null;

                 //授课老师
                 if (TeacherID > 0)
                 {
                     // Keeps students who have an attendance record on a lesson time taught by
                     // TeacherID, through Attend, LessonTime and StuClass.
                     sql += db.Student.And(sql) + " Student.StudentID in (Select StuClass.StudentID from Attend,LessonTime,StuClass where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = StuClass.StuClassID and LessonTime.TeacherID = @TeacherID)";
                     Comm.Parameters.Add("@TeacherID", OleDbType.Integer).Value = TeacherID;
                 }
                 //学员姓名
                 if (!string.IsNullOrEmpty(StudentName))
                 {
                     // The same "%name%" pattern is applied to StudentName and to PYSimple, so
                     // either column can match. It is bound as two separate parameters, one for
                     // each placeholder, because OleDb binds by position.
                     sql += db.Student.And(sql) + " (Student.StudentName like @StudentName or Student.PYSimple like @PYSimple)";
                     Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                     Comm.Parameters.Add("@PYSimple", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                 }
                 //电话号码
                 if (!string.IsNullOrEmpty(Tel))
                 {
                     // One phone value is checked against seven Student phone columns, including
                     // the parents' numbers.
                     sql += db.Student.And(sql) + "(Student.Tel = @Tel or Student.Phone = @Tel or Student.Tel1 = @Tel or Student.Tel2 = @Tel or Student.Tel3 = @Tel or Student.FatherPhone = @Tel or Student.MotherPhone = @Tel)";
                     Comm.Parameters.Add("@Tel", OleDbType.VarChar, 50).Value = Tel;
                 }
                 //校区
                 if (SchoolID > 0)
                 {
                     // The school filter applies only when neither a sign-in card nor a StudentID
                     // is given. A lookup by card or by id therefore finds the student in any
                     // school.
                     if (string.IsNullOrEmpty(SignInID))
                     {
                         if (!(StudentID > 0))
                         {
                             sql += db.Student.And(sql) + "Student.SchoolID = @SchoolID";
                             Comm.Parameters.Add("@SchoolID", System.Data.OleDb.OleDbType.Integer).Value = SchoolID;
                         }
                     }
                 }
                 //客服
                 if (UserID > 0)
                 {
                     sql += db.Student.And(sql) + " Student.UserID=@UserID";
                     Comm.Parameters.Add("@UserID", System.Data.OleDb.OleDbType.Integer).Value = UserID;
                 }
                 //课程顾问
                 if (ConsultantID > 0)
                 {
                     sql += db.Student.And(sql) + " Student.ConsultantID=@ConsultantID";
                     Comm.Parameters.Add("@ConsultantID", System.Data.OleDb.OleDbType.Integer).Value = ConsultantID;
                 }
                 //学员编号
                 if (StudentID > 0)
                 {
                     // Conditions are joined with And, so every supplied filter must hold at once.
                     sql += db.Student.And(sql) + " Student.StudentID = @StudentID";
                     Comm.Parameters.Add("@StudentID", System.Data.OleDb.OleDbType.Integer).Value = StudentID;
                 }

                 //签到卡
                 if (!string.IsNullOrEmpty(SignInID))
                 {
                     sql += db.Student.And(sql) + " Student.SignInID = @SignInID";
                     Comm.Parameters.Add("@SignInID", System.Data.OleDb.OleDbType.VarChar, 50).Value = SignInID;
                 }
                 string orderBy = "";
                 //排序
                 switch (OrderByID)
                 {
                     // Only OrderByID 3 sorts by StudentID. Every other value, including unknown
                     // ones, sorts by DateAndTime with the newest first.
                     case 0:
                         orderBy = "Student.DateAndTime desc";
                         break;
                     case 1:
                         orderBy = "Student.DateAndTime desc";
                         break;
                     case 2:
                         orderBy = "Student.DateAndTime desc";
                         break;
                     case 3:
                         orderBy = "Student.StudentID desc";
                         break;
                     default:
                         orderBy = "Student.DateAndTime desc";
                         break;
                 }
                 // Builds the final select over the collected filter. The where keyword is added
                 // only when at least one condition was collected.
                 sql = @"Select 
                                    Student.StudentID,
                                    Student.StudentName,
                                    Student.Byname,
                                    Student.Appellation,
                                    Student.Sex,
                                    Student.StudentType,
                                    Student.Birthday,
                                    Student.SchoolName,
                                    Student.DateAndTime,
                                    Student.LastClassName,
                                    Student.StuClassCount,
                                    Student.ConsultantID,
                                    Student.ConsultantName,
                                    Student.MediaID,
                                    Student.MediaName,
                                    Student.Tel,
                                    Student.Phone, 
                                    Student.SignInSMS,
                                    Student.UserID,
                                    Student.TrueName,
                                    Student.BillCount,
                                    Student.ConsumedMoney,
                                    Student.CreditMoney,
                                    Student.AvailableMoney,
                                    Student.GiveMoney,
                                    Student.LastPostName,
                                    Student.LastPostTime,
                                    Student.ReCount,
                                    Student.NextReplyDate,
                                    Student.LastPostID,
                                    Student.LastPostContent,
                                    Student.LockState,
                                    Student.RegType,
                                    Student.wxState,
                                    Student.mtwxState,
                                    Student.IDcard,
                                    Student.SignInID,
                                    Student.FingerState,
                                    Student.FingerCode,
                                    Student.SchoolID,
                                    Student.Remark,
                                    Student.InsertTime from Student" + (string.IsNullOrEmpty(sql) ? "" : " where " + sql) + @" order by " + orderBy;
                 Comm.CommandText = sql;
                 // Paging, and any other use of record, is handled by Pager.accRecord on this
                 // command, which still has the open connection.
                 System.Data.DataTable Dt = VELLEREN.Pager.accRecord(Comm, record);
                 return Dt;
             }
         }

         
         /// <summary>
         /// Works like the shorter GetStudent overload, with extra filters for age range, School,
         /// Grade, Class and MediaID. It also returns the School, Grade and Class columns. An age
         /// of -1 means "not set" for either bound.
         /// </summary>
         public static System.Data.DataTable GetStudent(VirtualRecord record, int SchoolID, int UserID, int ConsultantID, int TeacherID, string StudentName, int StudentID, string Tel, string SignInID, 
             int AgeStart, int AgeEnd, string School, string Grade, string Class, int MediaID, int OrderByID)
         {
             using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
             {
                 conn.Open();
                 System.Data.OleDb.OleDbCommand Comm = new System.Data.OleDb.OleDbCommand();
                 Comm.Connection = conn;

                 string sql = null;

                 //授课老师
                 if (TeacherID > 0)  
                 {
                     sql += db.Student.And(sql) + " Student.StudentID in (Select StuClass.StudentID from Attend,LessonTime,StuClass where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = StuClass.StuClassID and LessonTime.TeacherID = @TeacherID)";
                     Comm.Parameters.Add("@TeacherID", System.Data.OleDb.OleDbType.Integer).Value = TeacherID;
                 }
                 //学员姓名
                 if (!string.IsNullOrEmpty(StudentName))
                 {
                     sql += db.Student.And(sql) + " (Student.StudentName like @StudentName or Student.PYSimple like @PYSimple)";
                     Comm.Parameters.Add("@StudentName", System.Data.OleDb.OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                     Comm.Parameters.Add("@PYSimple", System.Data.OleDb.OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                 }
                 //电话号码
                 if (!string.IsNullOrEmpty(Tel))
                 {
                     sql += db.Student.And(sql) + "(Student.Tel = @Tel or Student.Phone = @Tel or Student.Tel1 = @Tel or Student.Tel2 = @Tel or Student.Tel3 = @Tel or Student.FatherPhone = @Tel or Student.MotherPhone = @Tel)";
                     Comm.Parameters.Add("@Tel", System.Data.OleDb.OleDbType.VarChar, 50).Value = Tel;
                 }
                 //校区
                 if (SchoolID > 0)
                 {
                     if (string.IsNullOrEmpty(SignInID))
                     {
                         if (!(StudentID > 0))
                         {
                             sql += db.Student.And(sql) + "Student.SchoolID = @SchoolID";
                             Comm.Parameters.Add("@SchoolID", System.Data.OleDb.OleDbType.Integer).Value = SchoolID;
                         }
                     }
                 }
                 //客服
                 if (UserID > 0)
                 {
                     sql += db.Student.And(sql) + " Student.UserID=@UserID";
                     Comm.Parameters.Add("@UserID", System.Data.OleDb.OleDbType.Integer).Value = UserID;
                 }
                 //课程顾问
                 if (ConsultantID > 0)
                 {
                     sql += db.Student.And(sql) + " Student.ConsultantID=@ConsultantID";
                     Comm.Parameters.Add("@ConsultantID", System.Data.OleDb.OleDbType.Integer).Value = ConsultantID;
                 }
                 //学员编号
                 if (StudentID > 0)
                 {
                     sql += db.Student.And(sql) + " Student.StudentID = @StudentID";
                     Comm.Parameters.Add("@StudentID", System.Data.OleDb.OleDbType.Integer).Value = StudentID;
                 }

                 //签到卡
                 if (!string.IsNullOrEmpty(SignInID))
                 {
                     sql += db.Student.And(sql) + " Student.SignInID = @SignInID";
                     Comm.Parameters.Add("@SignInID", System.Data.OleDb.OleDbType.VarChar, 50).Value = SignInID;
                 }

                 //年龄开始
                 if (AgeStart > -1)
                 {
                     // With both bounds set, a range with AgeEnd below AgeStart adds no age filter
                     // at all.
                     if(AgeEnd == -1 || AgeEnd >= AgeStart)
                     {
                         int YearNow = cDateTime.Now.Year;
                         int YearStart = 0;
                         int YearEnd = 0;
                         // A missing AgeEnd turns the filter into a single age, AgeStart.
                         if (AgeEnd == -1) { AgeEnd = AgeStart; }
                         // Ages become birth years. With current year Y, AgeStart 5 and AgeEnd 8,
                         // the filter keeps birthdays on or after 1 Jan of Y-8 and before 1 Jan of
                         // Y-4. The age is counted by calendar year, not by exact birthday.
                         YearStart = YearNow - AgeStart;
                         YearEnd = YearNow - AgeEnd;
                         // The older bound, AgeEnd, gives the earlier date, so it fills
                         // @YearStart. The younger bound, plus one year, gives the exclusive upper
                         // date for @YearEnd.
                         DateTime YearStartDateTime = new DateTime(YearEnd,1,1);
                         DateTime YearEndDateTime = new DateTime(YearStart + 1, 1, 1);
                         sql += db.Student.And(sql) + " Student.Birthday >= @YearStart and Student.Birthday < @YearEnd";
                         Comm.Parameters.Add("@YearStart", OleDbType.DBTimeStamp).Value = YearStartDateTime.ToString();
                         Comm.Parameters.Add("@YearEnd", OleDbType.DBTimeStamp).Value = YearEndDateTime.ToString();
                     }
                 }
                 else
                 {
                     // With only AgeEnd set, AgeStart is treated as 0. The range then runs from 1
                     // Jan of Y-AgeEnd up to, but not including, 1 Jan of Y+1.
                     if (AgeEnd > -1)
                     {
                         int YearNow = cDateTime.Now.Year;
                         int YearStart = 0;
                         int YearEnd = 0;
                         AgeStart = 0;
                         YearStart = YearNow - AgeStart;
                         YearEnd = YearNow - AgeEnd;
                         DateTime YearStartDateTime = new DateTime(YearEnd, 1, 1);
                         DateTime YearEndDateTime = new DateTime(YearStart + 1, 1, 1);
                         sql += db.Student.And(sql) + " Student.Birthday >= @YearStart and Student.Birthday < @YearEnd";
                         Comm.Parameters.Add("@YearStart", OleDbType.DBTimeStamp).Value = YearStartDateTime.ToString();
                         Comm.Parameters.Add("@YearEnd", OleDbType.DBTimeStamp).Value = YearEndDateTime.ToString();
                     }
                 }

                 //就读学校
                 if (!string.IsNullOrEmpty(School))
                 {
                     // School, Grade and Class are substring matches, each wrapped in "%…%".
                     sql += db.Student.And(sql) + " Student.School like @School";
                     Comm.Parameters.Add("@School", OleDbType.VarChar, 50).Value = "%" + School + "%";
                 }

                 //年级
                 if (!string.IsNullOrEmpty(Grade))
                 {
                     sql += db.Student.And(sql) + " Student.Grade like @Grade";
                     Comm.Parameters.Add("@Grade", OleDbType.VarChar, 50).Value = "%" + Grade + "%";
                 }

                 //班级
                 if (!string.IsNullOrEmpty(Class))
                 {
                     sql += db.Student.And(sql) + " Student.Class like @Class";
                     Comm.Parameters.Add("@Class", OleDbType.VarChar, 50).Value = "%" + Class + "%";
                 }
                 //广告渠道
                 if (MediaID > 0)
                 {
                     // MediaID is written into the text as an integer and adds no parameter, so
                     // the positions of the parameters already added are unchanged.
                     sql += db.Student.And(sql) + " Student.MediaID = " + MediaID;
                 }

                 // Sort rules are the same as in the shorter overload: 3 sorts by StudentID,
                 // everything else by DateAndTime descending.
                 string orderBy = "";
                 //排序
                 switch (OrderByID)
                 {
                     case 0:
                         orderBy = "Student.DateAndTime desc";
                         break;
                     case 1:
                         orderBy = "Student.DateAndTime desc";
                         break;
                     case 2:
                         orderBy = "Student.DateAndTime desc";
                         break;
                     case 3:
                         orderBy = "Student.StudentID desc";
                         break;
                     default:
                         orderBy = "Student.DateAndTime desc";
                         break;
                 }
                 sql = @"Select 
                                    Student.StudentID,
                                    Student.StudentName,
                                    Student.Byname,
                                    Student.Appellation,
                                    Student.Sex,
                                    Student.StudentType,
                                    Student.Birthday,
                                    Student.SchoolName,
                                    Student.DateAndTime,
                                    Student.School,
                                    Student.Grade,
                                    Student.Class,
                                    Student.LastClassName,
                                    Student.StuClassCount,
                                    Student.ConsultantID,
                                    Student.ConsultantName,
                                    Student.MediaID,
                                    Student.MediaName,
                                    Student.Tel,
                                    Student.Phone, 
                                    Student.SignInSMS,
                                    Student.UserID,
                                    Student.TrueName,
                                    Student.BillCount,
                                    Student.ConsumedMoney,
                                    Student.CreditMoney,
                                    Student.AvailableMoney,
                                    Student.GiveMoney,
                                    Student.LastPostName,
                                    Student.LastPostTime,
                                    Student.ReCount,
                                    Student.NextReplyDate,
                                    Student.LastPostID,
                                    Student.LastPostContent,
                                    Student.LockState,
                                    Student.RegType,
                                    Student.wxState,
                                    Student.mtwxState,
                                    Student.IDcard,
                                    Student.SignInID,
                                    Student.FingerState,
                                    Student.FingerCode,
                                    Student.SchoolID,
                                    Student.Remark,
                                    Student.InsertTime from Student" + (string.IsNullOrEmpty(sql) ? "" : " where " + sql) + @" order by " + orderBy;
                 Comm.CommandText = sql;
                 // Paging, and any other use of record, is handled by Pager.accRecord while the
                 // connection is open.
                 System.Data.DataTable Dt = VELLEREN.Pager.accRecord(Comm, record);
                 return Dt;
             }
         }
         #endregion

         /// <summary>
         /// Returns the joiner placed before the next AND clause: " " while Sql is null, empty or
         /// whitespace, otherwise " and ".
         /// </summary>
         private static string And(string Sql)
         {
             if (string.IsNullOrEmpty(Sql))
             {
                 return " ";
             }
             else
             {
                 if (Sql.Trim() == "") { return " "; } else { return " and "; }
             }
         }

         /// <summary>
         /// 是否系统中存在该账号
         /// </summary>
         /// <param name="StudentID"></param>
         /// <param name="Password"></param>
         /// <returns></returns>
         public static bool ExistStudent(int StudentID, string Password)
         {
             // Returns true when the stored password for StudentID is non-empty and Password
             // equals either the result of swq.Tools.Md5_32 applied to swq.Tools.Md5 of the stored
             // value, or the stored value itself. A missing student or an empty stored password
             // gives false.
             using (OleDbConnection conn = new OleDbConnection(db.connectionString))
             {
                 string sql = "Select [Password] From Student where StudentID = @StudentID";
                 OleDbCommand Comm = new OleDbCommand(sql, conn);
                 Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                 conn.Open();
                 OleDbDataReader Dr = Comm.ExecuteReader();
                 string StuPassword = null;
                 // If more than one row came back, the last one read would be the one compared.
                 while (Dr.Read())
                 {
                     StuPassword = swq.Data.GetString(Dr[0],"");
                 }
                 Dr.Close();

                 // The transformed comparison is tried first, and the plain comparison only when
                 // it fails.
                 if (!string.IsNullOrEmpty(StuPassword))
                 {
                     //如果密码不为空，比对密码的密文是否与sql检索出来的一致
                     if (swq.Tools.Md5_32(swq.Tools.Md5(StuPassword)) == Password)
                     {
                         return true;
                     }
                     else
                     {
                         //如果不一致则比对代码是否和sql检索出来的相同（兼容之前的版本）
                         if (StuPassword == Password)
                         {
                             return true;
                         }
                         else
                         {
                             return false;
                         }
                     }
                 }
                 else { return false; }
             }

         }
         #region 获取网页数据 static string GetData(string url)
         /// <summary>
         /// 获取网页数据 get方式
         /// </summary>
         /// <param name="url"></param>
         /// <param name="agent"></param>
         /// <param name="cookie"></param>
         /// <returns></returns>
         public static string GetData(string url, string agent, ref CookieContainer cookie)
         {
             // Returns the response body, passed through swq.Tools.UBBEncode, for a 200 response.
             // Any other status returns the encoded status description. If an exception is raised,
             // it returns "error:" followed by the message, without encoding.
             string html = "";
             try
             {

                 // The request carries a new, empty container. The caller's cookie container only
                 // receives cookies and never supplies them.
                 CookieContainer cookieContainer = new CookieContainer();
                 HttpWebRequest web = (HttpWebRequest)(HttpWebRequest.Create(url));

                 if (!string.IsNullOrEmpty(agent))
                     web.UserAgent = agent;//输入浏览器访问

                 // The timeout is 60000 ms, so the request fails with an exception after 60
                 // seconds without a response; the catch below then returns the error text.
                 web.Timeout = 60000;//响应等待时间

                 web.CookieContainer = (cookieContainer);

                 // GetResponse throws a WebException for error statuses such as 404 or 500. Those
                 // cases come back through the catch branch, not through the else branch.
                 HttpWebResponse response = (HttpWebResponse)(web.GetResponse());//获取到请求返回的结果
                 if (response.StatusCode == HttpStatusCode.OK)
                 {

                     // Response cookies are stored under a fixed host, not under the requested
                     // url, so later lookups in cookie must use that host.
                     cookie.Add(new Uri("http://service.eduhost.example"), response.Cookies);
                     StreamReader strD = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                     html = strD.ReadToEnd();
                     strD.Close();
                 }
                 else
                 {
                     // This branch is reached only for non-200 statuses that GetResponse does not
                     // throw on.
                     html = response.StatusDescription;
                 }
                 response.Close();

             }
             catch (Exception e)
             {
                 return "error:" + e.Message;
             }

             // Encoding is applied to both the body and the status text, but not to the error
             // string.
             return swq.Tools.UBBEncode (html);
         }
         #endregion

         #region 获取学员手机号码 GetPhone(int StudentID, string Password)
         /// <summary>
         /// 获取学员手机号码
         /// </summary>
         /// <param name="StudentID"></param>
         /// <param name="Password"></param>
         /// <returns></returns>
         public static string GetPhone(int StudentID, string Password)
         {
             // Returns the student's Phone only when both StudentID and the exact Password match.
             // Otherwise it returns "". Only the first row is read.
             using (OleDbConnection conn = new OleDbConnection(db.connectionString))
             {
                 string sql = "Select Phone From Student where StudentID = @StudentID and Password = @Password";
                 OleDbCommand Comm = new OleDbCommand(sql, conn);
                 Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                 Comm.Parameters.Add("@Password", OleDbType.VarChar, 50).Value = Password;
                 conn.Open();
                 OleDbDataReader Dr = Comm.ExecuteReader();
                 // Dr.Read() is false when there is no match, which gives the empty string.
                 string Phone = Dr.Read() ? swq.Data.GetString(Dr[0], "") : "";
                 Dr.Close();
                 return Phone;
             }
         }
         #endregion
         #region 获取学员密码 GetPassword(int StudentID)
         /// <summary>
         /// 获取学员密码
         /// </summary>
         /// <param name="StudentID"></param>
         /// <returns></returns>
         public static string GetPassword(int StudentID)
         {
             // Returns the stored Password for StudentID, or null when no row exists.
             using (OleDbConnection conn = new OleDbConnection(db.connectionString))
             {
                 string Password=null;
                 string sql = "Select [Password] From Student where StudentID = @StudentID";
                 OleDbCommand Comm = new OleDbCommand(sql, conn);
                 Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                 conn.Open();
                 OleDbDataReader Dr = Comm.ExecuteReader();
                 while(Dr.Read())
                 {
                    Password = swq.Data.GetString(Dr[0], "");
                 }
                 Dr.Close();
                 // null means no such student, as opposed to the value read from an existing row.
                 return Password;
             }
         }
         #endregion

         #region 获取学员密码 GetPassword(int StudentID, string Phone)
         /// <summary>
         /// 获取学员密码
         /// </summary>
         /// <param name="StudentID"></param>
         /// <param name="Phone"></param>
         /// <returns></returns>
         public static string GetPassword(int StudentID, string Phone)
         {
             // Like GetPassword(StudentID), but the row must also have exactly the given Phone. A
             // mismatch on either value returns null.
             using (OleDbConnection conn = new OleDbConnection(db.connectionString))
             {
                 string Password = null;
                 string sql = "Select [Password] From Student where StudentID = @StudentID and Phone = @Phone";
                 OleDbCommand Comm = new OleDbCommand(sql, conn);
                 Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                 Comm.Parameters.Add("@Phone", OleDbType.VarChar,50).Value = Phone;
                 conn.Open();
                 OleDbDataReader Dr = Comm.ExecuteReader();
                 while (Dr.Read())
                 {
                     Password = swq.Data.GetString(Dr[0], "");
                 }
                 Dr.Close();
                 return Password;
             }
         }
         #endregion

         #region 更改学员密码 UpdateStudentPasswordTran(string OldPassword, string Password, int StudentID)
         /// <summary>
         /// 更改学员密码
         /// </summary>
         /// <param name="OldPassword"></param>
         /// <param name="Password"></param>
         /// <param name="StudentID"></param>
         /// <returns></returns>
         public static bool UpdateStudentPasswordTran(string OldPassword, string Password, int StudentID)
         {
             // Runs UpdateStudentPassword inside its own transaction on a fresh connection, and
             // returns whether a row was changed.
             using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.connectionString))
             {
                 conn.Open();
                 System.Data.OleDb.OleDbCommand Comm = new System.Data.OleDb.OleDbCommand();
                 Comm.Connection = conn;
                 //启动事务处理
                 System.Data.OleDb.OleDbTransaction Tran = conn.BeginTransaction();
                 // db.TranTimeOut bounds how long the command may run before the provider gives
                 // up.
                 Comm.CommandTimeout = db.TranTimeOut;
                 Comm.Transaction = Tran;
                 try
                 {
                     // The transaction is committed even when no row matched, which commits
                     // nothing and returns false.
                     bool updated = VELLEREN.db.Student.UpdateStudentPassword(Comm,OldPassword, Password, StudentID);
                     Tran.Commit();
                     return updated;
                 }
                 catch (System.Data.OleDb.OleDbException e)
                 {
                     // Only OleDbException triggers the explicit rollback before the error is
                     // rethrown. Other exceptions skip it and go straight to finally.
                     Tran.Rollback();
                     throw e;
                 }
                 finally
                 {
                     // Runs on every path, after the return value or the exception has been
                     // decided.
                     Comm.Dispose();
                     conn.Close();
                 }
             }
         }

         /// <summary>
         /// Changes the password on the caller's Comm, and through it the caller's connection and
         /// transaction. It returns true only when some row had both this StudentID and this
         /// OldPassword.
         /// </summary>
         internal static bool UpdateStudentPassword(System.Data.OleDb.OleDbCommand Comm, string OldPassword, string Password, int StudentID)
         {
             // Putting the old password in the where clause makes a wrong OldPassword update zero
             // rows, with no separate read.
             Comm.CommandText = "Update Student set  [Password] = @Password where  [Password] = @OldPassword and StudentID = @StudentID";
             // Drops parameters from earlier use of the shared command, so the three below bind to
             // the placeholders in order.
             Comm.Parameters.Clear();
             Comm.Parameters.Add("@Password", System.Data.OleDb.OleDbType.VarChar, 50).Value = Password;
             Comm.Parameters.Add("@OldPassword", System.Data.OleDb.OleDbType.VarChar, 50).Value = OldPassword;
             Comm.Parameters.Add("@StudentID", System.Data.OleDb.OleDbType.Integer).Value = StudentID;
             //原密码不符时不更新
             return Comm.ExecuteNonQuery() > 0;
         }
         #endregion

         #region 考勤机操作

         #region GetStudentFinger
         /// <summary>
         /// Returns StudentID, StudentName and FingerCode for students with LockState 1 and
         /// FingerState 1 and a non-empty FingerCode. Each must also have a StuClass row in
         /// SchoolID that either has lessons left under Qtype 1 or was attended within the last 12
         /// months.
         /// </summary>
         public static System.Data.DataTable GetStudentFinger(int SchoolID)
         {
             using (OleDbConnection conn = new OleDbConnection(db.connectionString))
             {
                 // "Lessons left" means Lessons > CourseProgress. The LastAttendDate test keeps
                 // students active in the past year even after their lessons are used up.
                 string sql = @"Select Student.StudentID,Student.StudentName,Student.FingerCode from Student 
                                    where Student.StudentID in (
                                    SELECT StuClass.StudentID from StuClass 
                                    where 
                                    ((StuClass.Qtype = 1 and StuClass.Lessons > StuClass.CourseProgress) or StuClass.LastAttendDate > @LastAttendDate)
                                    and StuClass.SchoolID = @SchoolID)

                                    and Student.LockState = 1 
                                    and Student.FingerState = 1 
                                    and Student.FingerCode is not null 
                                    and Student.FingerCode <> ''";
                 OleDbCommand Comm = new OleDbCommand(sql, conn);
                 // @LastAttendDate is added before @SchoolID because its placeholder comes first
                 // in the text.
                 OleDbParameter LastAttendDate = Comm.Parameters.Add("@LastAttendDate", System.Data.OleDb.OleDbType.DBTimeStamp);

                 DateTime LastAttendDateValue = cDateTime.Now;
                 // The cutoff is exactly 12 calendar months before cDateTime.Now, passed as its
                 // string form.
                 LastAttendDateValue = LastAttendDateValue.AddMonths(-12);
                 LastAttendDate.Value =LastAttendDateValue.ToString();
                 Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                 OleDbDataAdapter oda = new OleDbDataAdapter();
                 oda.SelectCommand = Comm;
                 DataSet ds = new DataSet();
                 // Fill opens the connection itself, since it was never opened here, and the using
                 // block disposes it. A query with no matches still yields Tables[0] with zero
                 // rows.
                 oda.Fill(ds);
                 DataTable dt = ds.Tables[0];
                 return dt;
             }
         }
         #endregion

         #region GetStudentFace
         /// <summary>
         /// Uses the same active-student rule as GetStudentFinger, but requires only LockState 1
         /// and a non-null Photo, and returns StudentID, StudentName and Photo.
         /// </summary>
         public static System.Data.DataTable GetStudentFace(int SchoolID)
         {
             using (OleDbConnection conn = new OleDbConnection(db.connectionString))
             {
                 // There are no finger conditions here, so students without a fingerprint are
                 // still returned when they have a photo.
                 string sql = @"Select Student.StudentID,Student.StudentName,Student.Photo from Student 
                                    where Student.StudentID in (
                                    SELECT StuClass.StudentID from StuClass 
                                    where 
                                    ((StuClass.Qtype = 1 and StuClass.Lessons > StuClass.CourseProgress) or StuClass.LastAttendDate > @LastAttendDate)
                                    and StuClass.SchoolID = @SchoolID)
 
                                    and Student.LockState = 1 
                                    and Student.Photo is not null";
                 OleDbCommand Comm = new OleDbCommand(sql, conn);
                 OleDbParameter LastAttendDate = Comm.Parameters.Add("@LastAttendDate", System.Data.OleDb.OleDbType.DBTimeStamp);

                 DateTime LastAttendDateValue = cDateTime.Now;
                 LastAttendDateValue = LastAttendDateValue.AddMonths(-12);
                 LastAttendDate.Value = LastAttendDateValue.ToString();
                 Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                 OleDbDataAdapter oda = new OleDbDataAdapter();
                 oda.SelectCommand = Comm;
                 DataSet ds = new DataSet();
                 oda.Fill(ds);
                 DataTable dt = ds.Tables[0];
                 return dt;
             }
         }
         #endregion

         /// <summary>
         /// Returns only the StudentID column, for the same set of students that GetStudentFace
         /// returns. That covers active students in SchoolID with LockState 1 and a non-null Photo,
         /// using the same 12-month cutoff.
         /// </summary>
         public static System.Data.DataTable GetStudentIDS(int SchoolID)
         {
             using (OleDbConnection conn = new OleDbConnection(db.connectionString))
             {
                 // The filter repeats the one in GetStudentFace, so the two methods return the
                 // same students as long as both are changed together.
                 string sql = @"Select Student.StudentID from Student 
                                    where Student.StudentID in (
                                    SELECT StuClass.StudentID from StuClass 
                                    where 
                                    ((StuClass.Qtype = 1 and StuClass.Lessons > StuClass.CourseProgress) or StuClass.LastAttendDate > @LastAttendDate)
                                    and StuClass.SchoolID = @SchoolID)
 
                                    and Student.LockState = 1 
                                    and Student.Photo is not null";
                 OleDbCommand Comm = new OleDbCommand(sql, conn);
                 OleDbParameter LastAttendDate = Comm.Parameters.Add("@LastAttendDate", System.Data.OleDb.OleDbType.DBTimeStamp);

                 DateTime LastAttendDateValue = cDateTime.Now;
                 LastAttendDateValue = LastAttendDateValue.AddMonths(-12);
                 LastAttendDate.Value = LastAttendDateValue.ToString();
                 Comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                 OleDbDataAdapter oda = new OleDbDataAdapter();
                 oda.SelectCommand = Comm;
                 DataSet ds = new DataSet();
                 oda.Fill(ds);
                 DataTable dt = ds.Tables[0];
                 return dt;
             }
         }
         #endregion

     }
	}
}
