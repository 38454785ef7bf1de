/*
 * Keeps prospect records in the Potential table up to date and finds likely duplicates among them.
 * Grade moves each record's grade forward once per school year. Upgrade checks the month and the
 * count. Upgrade(int) then promotes a batch through the grades map and stamps the year in the
 * Upgrade column, so the same row is not taken twice. BirthdayUpgrade fills empty grades from
 * birth dates using the ordered GradeNames list. Repeat.GetPotential builds one parameterised
 * query from whichever contact fields are filled, joining them with the Or and And helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN.Kernel {
	public class PotentialManager {
		private static string connectionString;
		private static int tranTimeOut;
		/// <summary>
		/// Copies the connection settings from db. Grade reads these fields through
		/// PotentialManager, which runs this constructor first.
		/// </summary>
		static PotentialManager() {
			connectionString = db.ConnectionString;
			tranTimeOut = db.TranTimeOut;
		}

		public class Grade {
			/// <summary>
			/// Builds both lookup tables. grades maps each grade to the next one up, and the
			/// highest grade maps to an empty string. GradeNames lists the same grades from
			/// youngest to oldest, so a list index can stand for years of schooling.
			/// </summary>
			static Grade() {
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
			/// Runs only in September, and then promotes at most 2000 rows. The bool result is
			/// dropped, and rows left over still match the filter for a later call.
			/// </summary>
			public static void Upgrade() {
				if (cDateTime.Now.Month == 9)
					if (UpgradeCount() > 0) Upgrade(2000);
			}

			/// <summary>
			/// Uses the same filter as Upgrade(int): rows stamped a year ago or never stamped, and
			/// created before swq.UpgradeDate. Example: in 2024 a row stamped 2023 matches, but a
			/// row stamped 2024 does not.
			/// </summary>
			public static int UpgradeCount() {
				return db.getInt("Select count(*) from Potential where (Upgrade = @OldYear or Upgrade is null) and DateAndTime < @JiuYue", true,
					db.Param("@OldYear", OleDbType.Integer, cDateTime.Now.AddYears(-1).Year),
					db.Param("@JiuYue", OleDbType.DBTimeStamp, swq.UpgradeDate.ToString())
				);
			}

			public static bool Upgrade(int maxNum) {
				// maxNum goes into the TOP clause, taking the newest IDs first. All rows are read
				// into memory before any update runs.
				DataTable dt = db.getDT("Select top " + maxNum.ToString() + " PotentialID,DateAndTime,Upgrade,[Grade] from Potential where (Upgrade = @OldYear or Upgrade is null) and DateAndTime < @JiuYue order by PotentialID desc", true, true,
					db.Param("@OldYear", OleDbType.Integer, cDateTime.Now.AddYears(-1).Year),
					db.Param("@JiuYue", OleDbType.DBTimeStamp, swq.UpgradeDate.ToString())
				);
				using (OleDbConnection conn = new OleDbConnection(PotentialManager.connectionString)) {
					OleDbCommand comm = new OleDbCommand();
					comm.Connection = conn;
					comm.CommandTimeout = PotentialManager.tranTimeOut;

					try {
						foreach (DataRow drw in dt.Rows) {
							int id = (int)drw["PotentialID"];
							string grade = swq.Data.GetString(drw["Grade"], "");
							// Known grades move one step up. The extra [Grade] = @OldGrade
							// condition leaves a row alone if its grade changed since it was read.
							// The highest grade moves to an empty string, and BirthdayUpgrade
							// later selects such rows when a birthday is set.
							if (grades.ContainsKey(grade)) {
								// The connection is opened and closed around each row's update,
								// and the finally block closes it again if an update throws.
								conn.Open();
								db.exc(comm, "Update Potential set Upgrade = @NowYear,[Grade] = @NewGrade where [Grade] = @OldGrade and PotentialID = @PotentialID", true,
									db.Param("@NowYear", OleDbType.Integer, cDateTime.Now.Year),
									db.Param("@NewGrade", OleDbType.VarChar, grades[grade]),
									db.Param("@OldGrade", OleDbType.VarChar, grade),
									db.Param("@PotentialID", OleDbType.Integer, id)
								);
								conn.Close();
							} else {
								conn.Open();
								db.exc(comm, "Update Potential set Upgrade = @NowYear where PotentialID = @PotentialID", true,
									db.Param("@NowYear", OleDbType.Integer, cDateTime.Now.Year),
									db.Param("@PotentialID", OleDbType.Integer, id)
								);
								conn.Close();
							}
						}
						return true;
					} catch (OleDbException ex) {
						throw ex;
					} finally {
						comm.Dispose();
						conn.Close();
					}
				}
			}

			/// <summary>
			/// Renames a grade on every row that holds it and returns the number of rows changed.
			/// The grades map and GradeNames stay as they are.
			/// </summary>
			public static int ChangeGrade(string Grade, string NewGrade) {
				using (OleDbConnection conn = new OleDbConnection(PotentialManager.connectionString)) {
					conn.Open();
					OleDbCommand comm = new OleDbCommand();
					comm.Connection = conn;
					comm.CommandText = "Update Potential set Grade=@NewGrade where Grade=@Grade";
					comm.Parameters.Add("@NewGrade", OleDbType.VarChar).Value = NewGrade;
					comm.Parameters.Add("@Grade", OleDbType.VarChar).Value = Grade;
					return comm.ExecuteNonQuery();
				}
			}

			public static bool BirthdayUpgrade() {
				DataTable dt = db.getDT("Select PotentialID,Birthday,Upgrade from Potential where [Grade]='' and Birthday is not null order by PotentialID desc", true, true);
				using (OleDbConnection conn = new OleDbConnection(PotentialManager.connectionString)) {
					OleDbCommand comm = new OleDbCommand();
					comm.Connection = conn;
					comm.CommandTimeout = PotentialManager.tranTimeOut;

					try {
						foreach (DataRow drw in dt.Rows) {
							int id = (int)drw["PotentialID"];
							DateTime birthday = (DateTime)drw["Birthday"];

							// Turns the birth year into a GradeNames index, and a birth month
							// after August lowers it by one. Example: it is October 2024 and the
							// birthday is in May 2018. The first step gives (2024-2018-2)-1 = 3.
							// May does not lower it, and the October date raises it to 4, which
							// picks the fifth name in the list.
							int g = (cDateTime.Now.Year - birthday.Year - 2) - 1;
							if (birthday.Month > 8) g--;
							if (cDateTime.Now.Month > 8) g++;
							// Indexes below zero or past the end give an empty grade, so the row
							// is selected again on the next call.
							string grade = (g >= 0 && g < GradeNames.Count) ? GradeNames[g] : "";
							conn.Open();
							// The stamp is this year from September on and last year before that,
							// matching what the yearly Upgrade filter expects.
							db.exc(comm, "Update Potential set Upgrade = @Upgrade,[Grade] = @Grade where PotentialID = @PotentialID", true,
								db.Param("@Upgrade", OleDbType.Integer, cDateTime.Now.Month > 8 ? cDateTime.Now.Year : cDateTime.Now.Year - 1),
								db.Param("@Grade", OleDbType.VarChar, grade),
								db.Param("@PotentialID", OleDbType.Integer, id)
							);
							conn.Close();
						}
						return true;
					} catch (OleDbException ex) {
						throw ex;
					} finally {
						comm.Dispose();
						conn.Close();
					}
				}
			}

			/// <summary>
			/// Filled by the static constructor and read by the upgrade methods.
			/// </summary>
			public static Dictionary<string, string> grades;
			public static List<string> GradeNames;
		}

		public class Repeat {
			/// <summary>
			/// Returns ID and name columns of rows sharing any given contact value, newest first.
			/// Every string argument except Name is trimmed, so none of them may be null.
			/// </summary>
			public static DataTable GetPotential(string Name, string Tel, string Phone, string Tel1, string Tel2, string Tel3, string Email, string QQ, int EffectiveDays, DateTime dateAndTime) {
				using (OleDbConnection conn = new OleDbConnection(db.ConnectionString)) {
					conn.Open();
					OleDbCommand comm = new OleDbCommand();
					comm.Connection = conn;
					string WhereSql = null;
					if (!string.IsNullOrEmpty(Name)) {
						// Names ending in a form of address are dropped from matching, as are
						// two-character names ending in the given character. Every name is dropped
						// when swq.DupName is false.
						if (Name.EndsWith("先生") || Name.EndsWith("女士") || Name.EndsWith("小姐") || Name.EndsWith("太太") || (Name.Length == 2 && Name.EndsWith("生"))) Name = "";
					}
					if (!swq.DupName) Name = "";
					if (!string.IsNullOrEmpty(Tel.Trim())) {
						// Each phone value is compared against all five phone columns, so a number
						// stored in any slot matches.
						WhereSql = WhereSql + Or(WhereSql) + "Potential.Tel = @Tel or Potential.Tel1 = @Tel or Potential.Tel2 = @Tel or Potential.Tel3 = @Tel or Potential.Phone = @Tel";
						comm.Parameters.Add("@Tel", OleDbType.VarChar).Value = Tel;
					}
					if (!string.IsNullOrEmpty(Tel1.Trim())) {
						WhereSql = WhereSql + Or(WhereSql) + "Potential.Tel = @Tel1 or Potential.Tel1 = @Tel1 or Potential.Tel2 = @Tel1 or Potential.Tel3 = @Tel1 or Potential.Phone = @Tel1";
						comm.Parameters.Add("@Tel1", OleDbType.VarChar).Value = Tel1;
					}
					if (!string.IsNullOrEmpty(Tel2.Trim())) {
						WhereSql = WhereSql + Or(WhereSql) + "Potential.Tel = @Tel2 or Potential.Tel1 = @Tel2 or Potential.Tel2 = @Tel2 or Potential.Tel3 = @Tel2 or Potential.Phone = @Tel2";
						comm.Parameters.Add("@Tel2", OleDbType.VarChar).Value = Tel2;
					}
					if (!string.IsNullOrEmpty(Tel3.Trim())) {
						WhereSql = WhereSql + Or(WhereSql) + "Potential.Tel = @Tel3 or Potential.Tel1 = @Tel3 or Potential.Tel2 = @Tel3 or Potential.Tel3 = @Tel3 or Potential.Phone = @Tel3";
						comm.Parameters.Add("@Tel3", OleDbType.VarChar).Value = Tel3;
					}
					if (!string.IsNullOrEmpty(Phone.Trim())) {
						WhereSql = WhereSql + Or(WhereSql) + "Potential.Tel = @Phone or Potential.Tel1 = @Phone or Potential.Tel2 = @Phone or Potential.Tel3 = @Phone or Potential.Phone = @Phone";
						comm.Parameters.Add("@Phone", OleDbType.VarChar).Value = Phone;
					}
					if (!string.IsNullOrEmpty(Email.Trim())) {
						WhereSql = WhereSql + Or(WhereSql) + "Potential.Email = @Email";
						comm.Parameters.Add("@Email", OleDbType.VarChar).Value = Email;
					}
					if (!string.IsNullOrEmpty(QQ.Trim())) {
						WhereSql = WhereSql + Or(WhereSql) + "Potential.QQ = @QQ";
						comm.Parameters.Add("@QQ", OleDbType.VarChar).Value = QQ;
					}
					// The date limit applies only to the contact matches, which are wrapped in
					// parentheses first. Example: with dateAndTime 10 March and EffectiveDays 30,
					// rows last posted on or after 8 February are kept.
					if (WhereSql != null && EffectiveDays > 0) {
						WhereSql = "(" + WhereSql + ")" + And(WhereSql) + "Potential.LastPostTime >= @EffectiveDaysDate";
						comm.Parameters.Add("@EffectiveDaysDate", OleDbType.DBTimeStamp).Value = dateAndTime.AddDays(-EffectiveDays).ToString();
					}
					if (!string.IsNullOrEmpty(Name)) {
						// A kept name is joined with AND. When contact values are given, both must
						// match; without them the name alone decides.
						WhereSql = (string.IsNullOrEmpty(WhereSql) ? "" : "(" + WhereSql + ")") + And(WhereSql) + "Potential.PotentialName = @PotentialName";
						comm.Parameters.Add("@PotentialName", OleDbType.VarChar).Value = Name;
					}
					// With no usable criterion, the always-false condition returns an empty table
					// instead of every row.
					if (string.IsNullOrEmpty(WhereSql)) {
						WhereSql = "1=2";
					}
					comm.CommandText = "Select Potential.PotentialID,Potential.PotentialName,Potential.TrueName from Potential" + (string.IsNullOrEmpty(WhereSql) ? "" : " where " + WhereSql) + " order by DateAndTime desc";
					comm.Connection = conn;
					OleDbDataAdapter adapter = new OleDbDataAdapter();
					// AddWithKey brings the primary-key schema along with the rows.
					adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
					adapter.SelectCommand = comm;
					DataSet ds = new DataSet();
					adapter.Fill(ds);
					DataTable dt = ds.Tables[0];
					return dt;
				}
			}

			/// <summary>
			/// Gives a bare space while the clause is blank, so the first condition gets no leading
			/// keyword. Or does the same with " or ".
			/// </summary>
			private static string And(string Sql) {
				if (string.IsNullOrEmpty(Sql)) {
					return " ";
				}
				if (Sql.Trim() == "") {
					return " ";
				}
				return " and ";
			}

			private static string Or(string Sql) {
				if (string.IsNullOrEmpty(Sql)) {
					return " ";
				}
				if (Sql.Trim() == "") {
					return " ";
				}
				return " or ";
			}
		}
	}
}
