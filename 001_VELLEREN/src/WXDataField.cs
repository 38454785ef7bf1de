/*
 * Builds the set of placeholder variables for one message type, fills their values from a single
 * database row plus caller-supplied extras, and substitutes them into template text. Load
 * registers DataField entries in a fixed order, assembles a SELECT from the entries that carry a
 * real column, runs it, and stores a formatted value in each entry through GetFieldValue. Replace
 * then swaps each {中文名} marker for its stored value. GetRemindData combines Replace with a remind
 * row read through swq.Cache to produce the first, keyword1 to keyword5, remark and content texts.
 * Load must run before Replace or GetRemindData; until then there are no entries and markers are
 * left untouched.
 */
using System;
using Rs = VELLEREN.SafeConverter;
using System.Data;
using System.Text;
using static VELLEREN.swq;
using NorvoVio;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VELLEREN.weixin;
using static VELLEREN.weixinAPI;
namespace VELLEREN
{
	public class WXDataField
	{
		#region 成员变量
		/// <summary>
		/// Holds the extras from the last Load call and is exposed through Attachs, where
		/// GetRemindData reads its inputKey fields. It starts as an empty Attach, so Attachs is
		/// never null before Load.
		/// </summary>
		private Attach _attach = new Attach();
		/// <summary>
		/// Text of the last SELECT built by Load. It is set even when the key is not positive and
		/// no query runs, and Replace includes it in its error log.
		/// </summary>
		public string Sql = "";
		/// <summary>
		/// Ordered variable list. Load only appends to it, so a second Load on the same instance
		/// adds a second copy of every field, and GetValue keeps returning the first copy's value.
		/// </summary>
		private WXDataFieldCollection items = new WXDataFieldCollection();
		#endregion
		#region 结构体
		/// <summary>
		/// One template variable: the table and column it is read from (blank for values computed
		/// in GetFieldValue), its Chinese placeholder name, and the formatted value set by Load.
		/// </summary>
		public class DataField
		{
			public string TableName = "";
			/// <summary>
			/// FieldName is the last word of FieldSqlName, which is the column name as it appears
			/// in the result row; a blank FieldName keeps the entry out of the SELECT.
			/// </summary>
			public string FieldName = "";
			/// <summary>
			/// Column text exactly as written after the table prefix, alias included; Load puts it
			/// into the SELECT list.
			/// </summary>
			public string FieldSqlName = "";
			public string FieldChinaName = "";
			public object FieldValue;
			public DataField(string fieldAllName, string fieldChinaName)
			{
				// A blank full name marks a computed variable. TableName and FieldName stay empty,
				// which keeps the entry out of the SELECT list in Load.
				if(fieldAllName.Trim() == "")
				{
					FieldChinaName = fieldChinaName;
				}
				else
				{
					// Non-blank names are split as Table.Column, so they must contain a dot; any
					// text after a second dot is not used.
					TableName = fieldAllName.Split('.')[0];
					string fname = fieldAllName.Split('.')[1].Trim();
					FieldSqlName = fname;
					string[] str = fname.Split(' ');
					// The last space-separated word becomes FieldName, so an alias wins:
					// "Attend.Lessons as Effective_Lessons" gives TableName "Attend", FieldSqlName
					// "Lessons as Effective_Lessons" and FieldName "Effective_Lessons". That is
					// the column name GetFieldValue looks up in the row.
					FieldName = str[str.Length - 1];
					FieldChinaName = fieldChinaName;
				}
			}

		}
		#endregion
		#region 属性

		/// <summary>
		/// Replacing the collection discards the fields Load added; a later Load appends to
		/// whatever collection is set here.
		/// </summary>
		public WXDataFieldCollection Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}
		#endregion

		#region 加载
		/// <summary>
		/// 加载数据
		/// </summary>
		public DataTable Load(DataType type, long keyid)
		{
			// The shorter overloads all funnel into the four-argument Load, supplying either a
			// fresh empty Attach or a one-element key array.
			return Load(type, keyid, new Attach());
		}
		public DataTable Load(DataType type, long keyid,Attach attach)
		{
			return Load(type, attach, new long[]{keyid});
		}
		public DataTable Load(DataType type ,params long[] parameters)
		{
			return Load(type,new Attach(),parameters);
		}
		/// <summary>
		/// Fills items for the given type and, when the first key is positive, loads its row and
		/// stores every field's value. parameters[0] is the key for every type, so an empty array
		/// throws. Returns the query's DataTable, or null when the first key is zero or negative;
		/// in that case items and Sql are still built, which is enough for GetFiledChinaNames and
		/// FiledRemark.
		/// </summary>
		public DataTable Load(DataType type,Attach attach, params long[] parameters)
		{
			// Stored for Attachs and GetRemindData; GetFieldValue receives the same object through
			// its parameter.
			_attach = attach;
			string whereSql = "";
            long keyid  = parameters[0];
            switch (type)
            {
                // The message types fed from a single Student row list the student columns first.
                // They then add blank-named variables whose values GetFieldValue takes from
                // attach, or from cDateTime.Now for "时间".
                case DataType.HomeWork:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Byname", "别名"));
                        items.Add(new DataField("Student.Appellation", "称呼"));
                        items.Add(new DataField("", "作业内容"));
                        items.Add(new DataField("", "作业要求"));
                        items.Add(new DataField("", "截止时间"));
                        items.Add(new DataField("", "校区"));
                        items.Add(new DataField("", "时间"));
                        items.Add(new DataField("", "老师"));
                        whereSql = @"from Student
                                            where Student.StudentID = "+keyid;
                        break;
                    }
                case DataType.Holiday:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Byname", "别名"));
                        items.Add(new DataField("Student.Appellation", "称呼"));
                        items.Add(new DataField("", "放假原因"));
                        items.Add(new DataField("", "校区"));
                        items.Add(new DataField("", "时间"));
                        items.Add(new DataField("", "老师"));
                        whereSql = @"from Student
                                            where Student.StudentID = "+keyid;
                        break;
                    }
                case DataType.ChangeLesson:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Byname", "别名"));
                        items.Add(new DataField("Student.Appellation", "称呼"));
                        items.Add(new DataField("", "所在班级"));
                        items.Add(new DataField("", "调课原因"));
                        items.Add(new DataField("", "时间调整到"));
                        items.Add(new DataField("", "校区"));
                        items.Add(new DataField("", "时间"));
                        items.Add(new DataField("", "老师"));
                        whereSql = @"from Student
                                            where Student.StudentID = "+keyid;
                        break;
                    }
                case DataType.ClassPerformance:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Byname", "别名"));
                        items.Add(new DataField("Student.Appellation", "称呼"));
                        items.Add(new DataField("", "上课表现"));
                        items.Add(new DataField("", "校区"));
                        items.Add(new DataField("", "时间"));
                        items.Add(new DataField("", "老师"));
                        whereSql = @"from Student
                                            where Student.StudentID = "+keyid;
                        break;
                    }
                case DataType.WorksDisplay:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Byname", "别名"));
                        items.Add(new DataField("Student.Appellation", "称呼"));
                        items.Add(new DataField("", "作品说明"));
                        items.Add(new DataField("", "校区"));
                        items.Add(new DataField("", "时间"));
                        items.Add(new DataField("", "老师"));
                        whereSql = @"from Student
                                            where Student.StudentID = "+keyid;
                        break;
                    }
                // Student and User have no case in GetFieldValue, so every value here goes through
                // the generic formatting at its end.
                case DataType.Student:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Password", "密码"));
                        items.Add(new DataField("Student.SchoolName", "校区"));
                        whereSql = "from Student where Student.StudentID = " + keyid;
                        break;
                    }
                case DataType.User:
                    {
                        items.Add(new DataField("Users.UserID", "学号"));
                        items.Add(new DataField("Users.TrueName", "姓名"));
                        items.Add(new DataField("Users.SchoolName", "校区"));
                        whereSql = "from Users where Users.UserID = " + keyid;
                        break;
                    }
                case DataType.Payment:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Byname", "别名"));
                        items.Add(new DataField("Student.Appellation", "称呼"));
                        items.Add(new DataField("Payment.PaymentID", "单号"));
                        // An empty Chinese name keeps the column in the SELECT but hides it from
                        // GetFiledChinaNames and FiledRemark.
                        items.Add(new DataField("Payment.PaymentTypeID", ""));
                        items.Add(new DataField("Payment.PaymentTypeName", "类型"));
                        items.Add(new DataField("Payment.PayMethodID", ""));
                        items.Add(new DataField("Payment.PayMethodName", "付款方式"));
                        items.Add(new DataField("Payment.PayMoney", "金额"));
                        items.Add(new DataField("Payment.DateAndTime", "时间"));
                        items.Add(new DataField("Payment.Remark", "备注"));
                        items.Add(new DataField("Payment.PostSchoolName", "校区"));
                        items.Add(new DataField("Payment.TrueName", "录入员"));
                        whereSql = @"from Student,Payment
                                            where 
                                            Student.StudentID = Payment.StudentID
                                            and Payment.PaymentID = "+keyid;
                        break;
                    }
                case DataType.Bill:
                    {
                        items.Add(new DataField("Student.StudentID", "学号"));
                        items.Add(new DataField("Student.StudentName", "姓名"));
                        items.Add(new DataField("Student.Byname", "别名"));
                        items.Add(new DataField("Student.Appellation", "称呼"));
                        items.Add(new DataField("Bill.BillID", "单号"));
                        items.Add(new DataField("Bill.BillTypeID", ""));
                        items.Add(new DataField("Bill.PayMethodID", ""));
                        items.Add(new DataField("Bill.PayMethodName", "付款方式"));
                        items.Add(new DataField("Bill.Pay", "总金额"));
                        items.Add(new DataField("Bill.Discount", "优惠"));
                        items.Add(new DataField("Bill.Payables", "应付金额"));
                        items.Add(new DataField("Bill.Payed", "实付金额"));
                        items.Add(new DataField("Bill.DateAndTime", "时间"));
                        items.Add(new DataField("Bill.Remark", "备注"));
                        items.Add(new DataField("Bill.PostSchoolName", "校区"));
                        items.Add(new DataField("Bill.TrueName", "录入员"));
                        items.Add(new DataField("", "欠费金额"));
                        // The Bill key is quoted when swq.DatabaseType converts to 0 and left bare
                        // otherwise; no other type quotes its key.
                        whereSql = @"from Student,Bill
                                            where 
                                            Student.StudentID = Bill.StudentID
                                            and Bill.BillID = " + (Convert.ToInt32(swq.DatabaseType) == 0 ? "'" + keyid + "'" : keyid.ToString());
                        break;
                    }										
				// Reads two keys: parameters[0] is matched against LessonTime.LessonTimeID and
				// parameters[1] against StuClass.StuClassID, so a call with one key throws. The
				// LessonTimeID is the keyid that decides whether the query runs.
				case DataType.ClassReminder:
					{
						items.Add(new DataField("Student.StudentID","学号"));
						items.Add(new DataField("Student.StudentName","姓名"));
						items.Add(new DataField("Student.Byname","别名"));
						items.Add(new DataField("Student.Appellation","称呼"));
						items.Add(new DataField("StuClass.SchoolName","上课校区"));
						items.Add(new DataField("StuClass.ClassName","班级名称"));
						items.Add(new DataField("StuClass.ClassID","班号"));
						items.Add(new DataField("StuClass.StuClassID","选班号"));
						items.Add(new DataField("StuClass.ExpiryDate","到期时间"));
						items.Add(new DataField("StuClass.CourseProgress","已上课时"));
						items.Add(new DataField("StuClass.Lessons","已购课时"));
						items.Add(new DataField("LessonTime.TeacherName","讲师"));
						items.Add(new DataField("Classroom.ClassroomName","上课教室"));
						items.Add(new DataField("LessonTime.StartDate","上课时间"));
						items.Add(new DataField("LessonTime.EndDate","下课时间"));
						// These blank-named entries are computed in GetFieldValue from Lessons,
						// CourseProgress, QType, ExpiryDate, StartDate, EndDate and StuClassID, so
						// those columns must stay in the list above.
						items.Add(new DataField("","剩余课时"));
						items.Add(new DataField("","课时提醒"));
						items.Add(new DataField("","上课日期"));
						items.Add(new DataField("","上课时段"));
						items.Add(new DataField("","减缺剩余课时"));
						items.Add(new DataField("","缺课时"));
						// QType is selected so LessonTip can read dr["QType"]; its blank Chinese
						// name keeps it out of the variable list.
						items.Add(new DataField("StuClass.QType",""));
						whereSql = @"from Student,StuClass,LessonTime,Classroom
                                            where 
                                            Student.StudentID = StuClass.StudentID
                                            and LessonTime.ClassroomID = Classroom.ClassroomID
                                            and LessonTime.ClassID = StuClass.ClassID
                                            and LessonTime.LessonTimeID = "+parameters[0] + " and StuClass.StuClassID ="+parameters[1];
						break;
					}
				case DataType.Attend:
					{
						items.Add(new DataField("Student.StudentID","学号"));
						items.Add(new DataField("Student.StudentName","姓名"));
						items.Add(new DataField("Student.Byname","别名"));
						items.Add(new DataField("Student.Appellation","称呼"));
						items.Add(new DataField("StuClass.SchoolName","上课校区"));
						items.Add(new DataField("StuClass.ClassName","班级名称"));
						items.Add(new DataField("StuClass.ClassID","班号"));
						items.Add(new DataField("StuClass.StuClassID","选班号"));
						items.Add(new DataField("StuClass.ExpiryDate","到期时间"));
						items.Add(new DataField("StuClass.CourseProgress","已上课时"));
						items.Add(new DataField("StuClass.Lessons","已购课时"));
						items.Add(new DataField("Attend.AtStateID","考勤状态"));
						// The same column is selected twice under two aliases, so each of the two
						// variables finds its own FieldName in the row.
						items.Add(new DataField("Attend.Lessons as Effective_Lessons","有效课时"));
						items.Add(new DataField("Attend.Lessons as Attend_Lessons","消耗课时"));
						items.Add(new DataField("Attend.Price","消耗学费"));
						items.Add(new DataField("LessonTime.TeacherName","讲师"));
						items.Add(new DataField("Classroom.ClassroomName","上课教室"));
						items.Add(new DataField("LessonTime.StartDate","上课时间"));
						items.Add(new DataField("LessonTime.EndDate","下课时间"));
						items.Add(new DataField("","剩余课时"));
						items.Add(new DataField("","课时提醒"));
						items.Add(new DataField("","上课日期"));
						items.Add(new DataField("","上课时段"));
						items.Add(new DataField("","减缺剩余课时"));
						items.Add(new DataField("","缺课时"));
						items.Add(new DataField("StuClass.QType",""));
						items.Add(new DataField("Attend.SignOn",""));
						items.Add(new DataField("Attend.SignOut",""));
						whereSql = @"from Student,Attend,StuClass,LessonTime,Classroom
                                            where 
                                            Student.StudentID = StuClass.StudentID
                                            and Attend.StuClassID = StuClass.StuClassID 
                                            and LessonTime.LessonTimeID = Attend.LessonTimeID
                                            and LessonTime.ClassroomID = Classroom.ClassroomID
                                            and Attend.AttendID = "+keyid;
						break;
					}
				case DataType.StuClass:
					{
						items.Add(new DataField("Student.StudentID","学号"));
						items.Add(new DataField("Student.StudentName","姓名"));
						items.Add(new DataField("Student.Byname","别名"));
						items.Add(new DataField("Student.Appellation","称呼"));
						items.Add(new DataField("StuClass.Lessons","总课时"));
						items.Add(new DataField("StuClass.CourseProgress","课时进度"));
						items.Add(new DataField("StuClass.ExpiryDate","到期时间"));
						items.Add(new DataField("StuClass.ClassName","班级名称"));
						items.Add(new DataField("StuClass.SchoolName","上课校区"));
						// StuClass has no case in GetFieldValue, so ExpiryDate and the other
						// values here use only the generic formatting, not the 到期时间 format used
						// for Attend.
						items.Add(new DataField("Class.StartDate","开课时间"));
						items.Add(new DataField("Class.ClassroomName","教室"));
						items.Add(new DataField("Class.TeacherName","讲师"));
						items.Add(new DataField("Class.TimeRule","上课规律"));
						items.Add(new DataField("StuClass.QType",""));
						whereSql = @" from Student,StuClass,Class 
                                            where 
                                            Student.StudentID = StuClass.StudentID 
                                            and StuClass.ClassID = Class.ClassID 
                                            and StuClass.StuClassID = "+keyid;
						break;
					}
			}
            // Appended after every type's fields. These four are computed from the clock or
            // bcUserInfo.userInfo rather than the row, yet they are only filled along with the
            // others when the query returns one row.
            items.Add(new DataField("", "当前日期"));
			items.Add(new DataField("", "当前时间"));
			items.Add(new DataField("", "当前校区"));
			items.Add(new DataField("", "发送者"));
            string sql = "Select ";
			StringArr arr = new StringArr();
			// Only entries with a column name join the list, each as Table.FieldSqlName so aliases
			// carry through. The FROM/WHERE text chosen in the switch is appended after the column
			// list that StringArr produces.
			foreach(DataField df in items)
			{
				if(df.FieldName.Trim().Length > 0) 
					arr.Items.Add(df.TableName+"."+df.FieldSqlName);
			}
			sql = sql + " " + arr.Ids + " ";
			sql += whereSql;
			Sql = sql;
            // A non-positive key skips the database entirely and leaves every FieldValue null,
            // which GetValue turns into an empty string.
            if (keyid > 0)
            {
                DataTable dt = pi.db.getDT(sql);
                // Values are filled only when exactly one row matches; no row or several rows
                // leave FieldValue null, but the table is still returned. An exception from
                // GetFieldValue, such as a failed cast, is not caught here and leaves the
                // remaining fields unset.
                if (dt != null && dt.Rows.Count == 1)
                {
                    DataRow dr = dt.Rows[0];
                    foreach (DataField df in items)
                    {
                        df.FieldValue = GetFieldValue(type, dr, df, attach);
                    }
                }
                return dt;
            }
            else
            {
                return null;
            }
		}
        #endregion
		#region 获取
		/// <summary>
		/// Produces the display text for one field in a fixed order: clock and user variables
		/// first, then type-specific computed or attach-supplied values keyed by Chinese name, then
		/// the raw column value formatted generically. dr may be null, in which case only the
		/// branches that do not read dr succeed.
		/// </summary>
		public string GetFieldValue(DataType type, DataRow dr, DataField df, Attach attach)
		{
			object objValue = null;
			// objValue stays null when the field has no column in the row, which is the case for
			// every blank-named entry.
			if(dr != null && dr.Table.Columns.Contains(df.FieldName))
			{
				if(dr.Table.Columns.Contains(df.FieldName))objValue = dr[df.FieldName];
			}
			if(df.FieldChinaName == "当前日期")
			{
				return DateTime.Now.ToString("yyyy年MM月dd日");
			}
			else if(df.FieldChinaName == "当前时间")
			{
				// Minutes and seconds use single-letter patterns, so they are not zero-padded.
				return DateTime.Now.ToString("yyyy年MM月dd日 HH:m:s");
			}
			else if(df.FieldChinaName == "当前校区")
			{
				// No current user gives "系统". A user with SchoolID above zero gives that school's
				// name, or an empty string when the name is null. Any other SchoolID gives "全局".
				if(bcUserInfo.userInfo != null)
				{
					if(bcUserInfo.userInfo.SchoolID > 0)
					{
						return bcUserInfo.userInfo.SchoolName??"";
					}else
					{
						return "全局";
					}
				}else
				{
					return "系统";
				}
				
			}
			else if(df.FieldChinaName == "发送者")
			{
				if(bcUserInfo.userInfo != null) return bcUserInfo.userInfo.TrueName??""; else return "系统";
			}
			else
			{
				// Each type block returns for the names it handles and otherwise breaks out to the
				// generic formatting below. Types without a block (Student, User, Payment,
				// StuClass) always reach it.
				switch(type)
				{
					case DataType.ClassReminder:
					case DataType.Attend:
						{
							switch(df.FieldChinaName)
							{
								case "考勤状态":
									// The raw AtStateID value is passed to Rs.Items.GetAtState,
									// and its result is returned as is.
									return Rs.Items.GetAtState(objValue);
								case "剩余课时":
									// Lessons minus CourseProgress, trimmed of trailing zeros by
									// "0.####": 20 and 7.5 give "12.5", 20 and 8 give "12". The
									// direct decimal casts need both columns to hold non-null
									// decimals.
									return((decimal)dr["Lessons"]-(decimal)dr["CourseProgress"]).ToString("0.####");
								case "课时提醒":
									// QType must hold an int, while ExpiryDate may be DBNull;
									// LessonTip picks the wording from QType.
									return LessonTip((int)dr["QType"],((decimal)dr["Lessons"]-(decimal)dr["CourseProgress"]),dr["ExpiryDate"]);
								case "上课日期":
									return((DateTime)dr["StartDate"]).Date.ToString("yyyy年M月d日");
								case "上课时间":
								case "下课时间":
									// Both names map to DateTime columns, so objValue is cast
									// directly and shown as hours and minutes only.
									return((DateTime)objValue).ToString("HH:mm");
								case "上课时段":
									// Joins the start and end times with a hyphen, for example
									// "09:00-10:30".
									return((DateTime)dr["StartDate"]).ToString("HH:mm")+ "-" + ((DateTime)dr["EndDate"]).ToString("HH:mm");
								case "到期时间":
									return objValue is DateTime ? ((DateTime)objValue).ToString("yy年M月d日") : "";
								// Sums LessonTime.Lessons over this StuClassID's attendance
								// records twice: o1 with AtStateID 1 to 3 on LessonType 0, and o2
								// with AtStateID 4 or 5 on LessonType 1. It returns o2 minus o1,
								// and each sum goes through Data.GetDecimal with 0 as the
								// fallback. For o1 = 3 and o2 = 5 the result is "2".
								case "缺课时":
									{
										object o1 = pi.db.getValue("Select SUM(LessonTime.Lessons) from LessonTime,Attend where LessonTime.LessonTimeID = Attend.LessonTimeID and Attend.AtStateID in (1,2,3) and LessonTime.LessonType = 0 and Attend.StuClassID = " + dr["StuClassID"]);
										object o2 = pi.db.getValue("Select SUM(LessonTime.Lessons) from LessonTime,Attend where LessonTime.LessonTimeID = Attend.LessonTimeID and Attend.AtStateID in (4,5) and LessonTime.LessonType = 1 and Attend.StuClassID = " + dr["StuClassID"]);
										return (Data.GetDecimal(o2,0)-Data.GetDecimal(o1,0)).ToString();
									}
								// Subtracts the same two sums from the remaining lessons. Lessons
								// 20 and CourseProgress 8 give t2 = 12, and with t3 = 3 and t4 = 5
								// the result is 12 − (5 − 3) = 10. Unlike 剩余课时, this result is not
								// trimmed with "0.####".
								case "减缺剩余课时":
									{
										object o1 = pi.db.getValue("Select SUM(LessonTime.Lessons) from LessonTime,Attend where LessonTime.LessonTimeID = Attend.LessonTimeID and Attend.AtStateID in (1,2,3) and LessonTime.LessonType = 0 and Attend.StuClassID = " + dr["StuClassID"]);
										object o2 = pi.db.getValue("Select SUM(LessonTime.Lessons) from LessonTime,Attend where LessonTime.LessonTimeID = Attend.LessonTimeID and Attend.AtStateID in (4,5) and LessonTime.LessonType = 1 and Attend.StuClassID = " + dr["StuClassID"]);
										decimal t3 = Data.GetDecimal(o1,0);
										decimal t4 = Data.GetDecimal(o2,0);
										decimal t2 = (decimal)dr["Lessons"]-(decimal)dr["CourseProgress"];
										return (t2-(t4-t3)).ToString();
									}
							}
							break;
						}
					case DataType.Bill:
						{
							switch(df.FieldChinaName)
							{
								case "欠费金额":
									// The "c2" format writes Payables minus Payed as currency with
									// two decimals for the current culture; Payables 500 and Payed
									// 320 give 180 in that form.
									return((decimal)dr["Payables"]-(decimal)dr["Payed"]).ToString("c2");
							}
							break;
						}
					// For these message types, the blank-named variables are copied from the
					// Attach given to Load. "时间" is the moment of formatting from cDateTime.Now,
					// not a stored value.
					case DataType.ChangeLesson:
						{
							switch(df.FieldChinaName)
							{
								case "所在班级":
									return attach.所在班级;
								case "调课原因":
									return attach.调课原因;
								case "时间调整到":
									return attach.时间调整到;
								case "校区":
									return attach.校区;
								case "老师":
									return attach.老师;
								case "时间":
									return cDateTime.Now.ToString();
							}
							break;
						}
					case DataType.HomeWork:
						{
							switch(df.FieldChinaName)
							{
								case "作业内容":
									return attach.作业内容;
								case "作业要求":
									return attach.作业要求;
								case "截止时间":
									return attach.截止时间;
								case "校区":
									return attach.校区;
								case "老师":
									return attach.老师;
								case "时间":
									return cDateTime.Now.ToString();
							}
							break;
						}
					case DataType.WorksDisplay:
						{
							switch(df.FieldChinaName)
							{
								case "作品说明":
									return attach.作品说明;
								case "校区":
									return attach.校区;
								case "老师":
									return attach.老师;
								case "时间":
									return cDateTime.Now.ToString();
							}
							break;
						}
					case DataType.Holiday:
						{
							switch(df.FieldChinaName)
							{
								case "放假原因":
									return attach.放假原因;
								case "校区":
									return attach.校区;
								case "老师":
									return attach.老师;
								case "时间":
									return cDateTime.Now.ToString();
							}
							break;
						}
					case DataType.ClassPerformance:
						{
							switch(df.FieldChinaName)
							{
								case "上课表现":
									return attach.上课表现;
								case "校区":
									return attach.校区;
								case "老师":
									return attach.老师;
								case "时间":
									return cDateTime.Now.ToString();
							}
							break;
						}
				}
				// Generic path: decimals are reformatted only when FieldName contains "课时",
				// DateTime values pass through swq.Tools.GetClearTimeZone, and Data.GetString
				// renders the result with "" as the fallback.
				if(objValue is decimal)
				{
					if(df.FieldName.Contains("课时")) objValue = ((decimal)objValue).ToString("0.####");
				}
				if(objValue is DateTime)
				{
					objValue = swq.Tools.GetClearTimeZone(objValue);
				}
				return Data.GetString(objValue,"");
			}
		}

		/// <summary>
		/// 支持的变量中文名
		/// </summary>
		public StringArr GetFiledChinaNames
		{
			// Lists every non-blank Chinese name in the order Load appended them, so it reflects
			// whatever Load last added.
			get
			{
				StringArr arr = new StringArr();
				foreach(DataField df in items)
				{
					if(df.FieldChinaName.Trim() != "")
					{
						arr.Items.Add(df.FieldChinaName);
					}
				}
				return arr;
			}
		}
		/// <summary>
		/// 短讯支持的变量标识 {姓名}
		/// </summary>
		public string FiledRemark
		{
			get
			{
				StringArr arr = new StringArr();
				// The full-width comma joins the markers, giving text such as "{学号}，{姓名}", which
				// is the form Replace accepts.
				arr.SplitChar = '，';
				foreach(DataField df in items)
				{
					if(df.FieldChinaName.Trim() != "")
					{
						arr.Items.Add("{" + df.FieldChinaName + "}");
					}
				}
				return arr.Ids;
			}
		}
		/// <summary>
		/// 通过变量中文名返回变量值
		/// </summary>
		public object GetValue(string cnname)
		{
			// Null or blank names return an empty string without searching.
			if(cnname == null)
			{
				return "";
			}
			else if(cnname.Trim().Length == 0)
			{
				return "";
			}
			else
			{
				object val = "";
				// Matches the Chinese name exactly, and the first entry wins. An unmatched name
				// and a null FieldValue both yield an empty string, so callers cannot tell a
				// missing variable from an empty one.
				foreach(DataField df in items)
				{
					if(df.FieldChinaName == cnname)
					{
						val = df.FieldValue??"";
						break;
					}
				}
				return val;
			}
			
		}
		/// <summary>
		/// 替换变量值
		/// </summary>
		public string Replace(string coder)
		{
			// Null or blank template text yields an empty string; otherwise every field is
			// substituted in item order and the rewritten text is returned.
			if(coder == null) return "";
			else
			{
				if(coder.Trim().Length == 0)
				{
					return "";
				}
				else
				{
					string name = "";
					string value = "";
					foreach(DataField df in items)
					{
						name = df.FieldChinaName;
						// If reading the value throws, the error is logged through swq.Web.SetLog
						// with the name, the current value variable and Sql, and substitution
						// still runs for this field.
						try
						{
							value = GetValue(df.FieldChinaName).ToString();
						}
						catch(Exception ex)
						{
							swq.Web.SetLog(string.Format("name={0},value={1},sql={2}.",name,value,this.Sql) + ex.ToString());
						}
						// The pattern allows spaces inside the braces and ignores case, so "{ 姓名
						// }" and "{姓名}" are both replaced. For an entry with a blank name, the
						// pattern matches empty braces such as "{}".
						coder = Regex.Replace(coder,@"{ *"+name+@" *}",value,RegexOptions.IgnoreCase);
					}
					return coder;
				}
				
			}
			
		}
		/// <summary>
		/// Returns the Attach stored by the last Load, or an empty one if Load has not run.
		/// </summary>
		public Attach Attachs
		{
			get{return _attach;}
		}
		/// <summary>
		/// Builds the lesson reminder text from QType. Type 1 gives the remaining count, followed
		/// by the validity date when enddate is a DateTime. Type 2 gives nothing without a date;
		/// with one, it gives the expiry date followed by the maximum count when num is above zero.
		/// Any other type gives an empty string. Type 1 with num 12 and no date gives "剩余课时12".
		/// </summary>
		private static string LessonTip(int type,decimal num,object enddate)
		{
			string str = "";
			bool hasdate = enddate is DateTime;
			switch(type)
			{
				case 1 :
					str = "剩余课时" + num + (hasdate?"，有效时间" + ((DateTime)enddate).ToString("yy年M月d日"):"");
					break;
				case 2 :
					if(hasdate)
					{
						str = "到期时间" + ((DateTime)enddate).ToString("yy年M月d日") + (num>0?"，最大课时："+num:"");
					}
					break;
			}
			return str;
		}
		#endregion

		/// <summary>
		/// Caller-supplied values for variables that are not in the database; every field starts as
		/// an empty string. GetFieldValue reads the Chinese-named fields by message type, and
		/// GetRemindData uses inputKey1 to inputKey5 as replacement templates for keyword1 to
		/// keyword5.
		/// </summary>
		public class Attach
		{
			public string 所在班级 = "";
			public string 调课原因 = "";
			public string 时间调整到 = "";
			public string 作业内容 = "";
			public string 作业要求 = "";
			public string 截止时间 = "";
			public string 作品说明 = "";
			public string 放假原因 = "";
			public string 上课表现 = "";
			public string 校区 = "";
			public string 老师 = "";
			public string inputKey1 = "";
			public string inputKey2 = "";
			public string inputKey3 = "";
			public string inputKey4 = "";
			public string inputKey5 = "";
		}

		#region 获取发送字段

		/// <summary>
		/// 获取发送字段
		/// </summary>
		public static MBMsg.DataInfo GetRemindData(int RemindID,WXDataField wdf)
		{
			// The remind row is found by primary key in the cached table, so RemindID must exist
			// there; otherwise Rows.Find returns null and the indexer below throws.
			DataTable dt = swq.Cache.GetWXRemind();
			DataRow dr = dt.Rows.Find(RemindID);
			string templateId = dr["template_id"].ToString();
			string content = dr["Content"].ToString();
			// Each column holds coder$color$word text parsed by GetKeyword; a column without '$'
			// gives an empty Keyword.
			Keyword first = GetKeyword(dr["firstDATA"]);
			Keyword remark = GetKeyword(dr["remarkDATA"]);
			Keyword key1 = GetKeyword(dr["Keyword1"]);
			Keyword key2 = GetKeyword(dr["Keyword2"]);
			Keyword key3 = GetKeyword(dr["Keyword3"]);
			Keyword key4 = GetKeyword(dr["Keyword4"]);
			Keyword key5 = GetKeyword(dr["Keyword5"]);

			#region 支持模板样式

			// Without a template_id, the DataType and Num of keywords 1 to 5 come from the default
			// template for this RemindID, when the template cache contains it. These override the
			// values parsed from the row, and the default id itself is not put into the returned
			// data.
			if(string.IsNullOrEmpty(templateId))
			{
				templateId = DefTemp.GetDefTemp(RemindID);
				Dictionary<string,TemplateClass> Templates = swq.Cache.GetWXTemplate();
				if(Templates != null && Templates.ContainsKey(templateId))
				{
					TemplateItem item1 = Templates[templateId].Key1;
					TemplateItem item2 = Templates[templateId].Key2;
					TemplateItem item3 = Templates[templateId].Key3;
					TemplateItem item4 = Templates[templateId].Key4;
					TemplateItem item5 = Templates[templateId].Key5;
					key1.DataType = item1.DataType;
					key2.DataType = item2.DataType;
					key3.DataType = item3.DataType;
					key4.DataType = item4.DataType;
					key5.DataType = item5.DataType;
					key1.Num = item1.Num;
					key2.Num = item2.Num;
					key3.Num = item3.Num;
					key4.Num = item4.Num;
					key5.Num = item5.Num;
				}
			}

			#endregion

			// A non-blank inputKey from the Attach given to wdf's Load replaces that keyword's
			// template text, trimmed; color, DataType and Num still come from the row or template.
			if(wdf.Attachs.inputKey1.Trim()!="")key1.Coder = wdf.Attachs.inputKey1.Trim();
			if(wdf.Attachs.inputKey2.Trim()!="")key2.Coder = wdf.Attachs.inputKey2.Trim();
			if(wdf.Attachs.inputKey3.Trim()!="")key3.Coder = wdf.Attachs.inputKey3.Trim();
			if(wdf.Attachs.inputKey4.Trim()!="")key4.Coder = wdf.Attachs.inputKey4.Trim();
			if(wdf.Attachs.inputKey5.Trim()!="")key5.Coder = wdf.Attachs.inputKey5.Trim();
			MBMsg.DataInfo data = new MBMsg.DataInfo();
			// Every piece of text goes through wdf.Replace, so wdf must already be loaded for its
			// placeholders to resolve. first and remark carry only text and color.
			data.first = new MBMsg.ValueInfo(wdf.Replace(first.Coder),first.Color);
			data.keyword1 = new MBMsg.ValueInfo(wdf.Replace(key1.Coder)??"",key1.Color,key1.DataType,key1.Num);
			data.keyword2 = new MBMsg.ValueInfo(wdf.Replace(key2.Coder)??"",key2.Color,key2.DataType,key2.Num);
			data.keyword3 = new MBMsg.ValueInfo(wdf.Replace(key3.Coder)??"",key3.Color,key3.DataType,key3.Num);
			data.keyword4 = new MBMsg.ValueInfo(wdf.Replace(key4.Coder)??"",key4.Color,key4.DataType,key4.Num);
			data.keyword5 = new MBMsg.ValueInfo(wdf.Replace(key5.Coder)??"",key5.Color,key5.DataType,key5.Num);
			data.remark = new MBMsg.ValueInfo(wdf.Replace(remark.Coder),remark.Color);
			data.content = wdf.Replace(content);
			return data;
		}
		/// <summary>
		/// 获取关键词1至5
		/// </summary>
		public static List<Keyword> GetKeywords(int RemindID)
		{
			// Same lookup as GetRemindData, without template defaults or Attach overrides; returns
			// keyword1 to keyword5 in order.
			DataTable dt = swq.Cache.GetWXRemind();
			DataRow dr = dt.Rows.Find(RemindID);

			Keyword first = GetKeyword(dr["firstDATA"]);
			Keyword remark = GetKeyword(dr["remarkDATA"]);
			Keyword key1 = GetKeyword(dr["Keyword1"]);
			Keyword key2 = GetKeyword(dr["Keyword2"]);
			Keyword key3 = GetKeyword(dr["Keyword3"]);
			Keyword key4 = GetKeyword(dr["Keyword4"]);
			Keyword key5 = GetKeyword(dr["Keyword5"]);

			List<WXDataField.Keyword> List = new List<Keyword>();
			List.Add(key1);
			List.Add(key2);
			List.Add(key3);
			List.Add(key4);
			List.Add(key5);

			return List;
		}
		/// <summary>
		/// Parses coder$color$word, optionally followed by $dataType$num. "{姓名}$#173177$姓名" gives
		/// Coder "{姓名}", Color "#173177" and Word "姓名"; a blank color becomes "#000000".
		/// </summary>
		public static Keyword GetKeyword(object value) 
		{
			Keyword result = new Keyword();
			// Null, DBNull and text without '$' all return a Keyword whose fields are empty
			// strings.
			if(value != DBNull.Value && value != null &&value.ToString().Contains("$")) 
			{
				string[] ms = value.ToString().Split('$');
				if(ms.Length>= 3)
				{
					result.Coder = ms[0].Trim();
					if(string.IsNullOrEmpty(ms[1].Trim()))
					{
						result.Color = "#000000";
					}
					else
					{
						result.Color = ms[1].Trim();
					}
					result.Word = ms[2].Trim();
					// DataType and Num are read only when five or more parts exist; with exactly
					// four parts, the fourth is ignored.
					if(ms.Length >= 5)
					{
						result.DataType = ms[3].Trim();
						result.Num = ms[4].Trim();
					}
				}
				else
				{
					// Text with a single '$' (two parts) is kept whole, '$' included, as the
					// Coder.
					result.Coder = value.ToString().Trim();
				}
			}
			return result;
		}
		/// <summary>
		/// Plain holder for one template line. All fields default to empty strings, and the
		/// three-argument constructor leaves DataType and Num empty.
		/// </summary>
		public class Keyword
		{
			public Keyword() {}
			public Keyword(string coder, string color, string word)
			{
				Coder = coder;
				Color = color;
				Word = word;
			}
			public string Coder = "";
			public string Color = "";
			public string Word = "";
			public string DataType = "";
			public string Num = "";
		}
		#endregion

		/// <summary>
		/// Minimal list wrapper: Add keeps insertion order, and there is no removal or clearing.
		/// The public GetEnumerator lets foreach iterate it even though no enumerable interface is
		/// declared.
		/// </summary>
		[Serializable]
		public class WXDataFieldCollection
		{
			private List<DataField> items = new List<DataField>();
			public WXDataFieldCollection() { }
			public void Add(DataField df)
			{
				items.Add(df);
			}
			public void Add(string fieldAllName, string fieldChinaName)
			{
				items.Add(new DataField(fieldAllName,fieldChinaName));
			}
			public IEnumerator<DataField> GetEnumerator()
			{
				foreach(DataField item in items)
				{
					yield return item;
				}
			} 
		}
		/// <summary>
		/// Selects the field set in Load and the formatting branch in GetFieldValue.
		/// </summary>
		public enum DataType
		{
			Attend,
            StuClass,
            Student,
            User,
            Payment,
            Bill,
			HomeWork,
			Holiday,
			ChangeLesson,
			ClassPerformance,
			ClassReminder,
			WorksDisplay
		}
	}
}
