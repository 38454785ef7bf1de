/*
 * Helpers that build SQL condition text and turn database or imported values into typed values.
 * The SQL part returns string fragments meant to be joined into WHERE clauses, and the
 * GetValidStuClass overloads all lead into the three-argument form, which limits the operator to a
 * fixed set. The conversion part treats null and DBNull alike and falls back to a caller default
 * instead of throwing. The row helpers read imported DataTables by column name and normalise
 * numbers written the Excel way and sex values.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web.UI.WebControls;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// SQL 片段与数据值转换
        /// </summary>
        public static class Data
        {
            #region SQL 片段
            /// <summary>
            /// 条件连接：已有条件时返回 " and "，否则返回空字符串
            /// </summary>
            public static string And(string where)
            {
                // This lets a clause be built piece by piece, as where += And(where) + condition,
                // so the first condition gets no leading connector.
                return string.IsNullOrEmpty(where) ? "" : " and ";
            }

            /// <summary>
            /// 条件连接：已有条件时返回 " or "，否则返回空字符串
            /// </summary>
            public static string Or(string where)
            {
                return string.IsNullOrEmpty(where) ? "" : " or ";
            }

            /// <summary>
            /// 选班课时状态的条件：已上课时 CourseProgress 与总课时 Lessons 按 op 比较（"&lt;" 未上完、"=" 上完、"&gt;" 超出；
            /// 学员考勤页的课程状态 1～3 依次传入这三个）。给了日期参数时同时看到期日 ExpiryDate（为空不过期）：
            /// op 为 "&lt;"、"&lt;=" 时须未过期，其余时已过期也算
            /// </summary>
            /// <param name="Table">选班表名或别名，空时为 StuClass</param>
            /// <param name="DateParam">日期参数名（如 "@Now"），空时不看到期日</param>
            /// <param name="op">比较符：&lt;、&lt;=、=、&gt;=、&gt;</param>
            public static string GetValidStuClass(string Table, string DateParam, string op)
            {
                string t = string.IsNullOrEmpty(Table) ? "StuClass" : Table;
                // Only the five listed operators reach the SQL text; anything else, including
                // null, is replaced by "<".
                if (op != "<" && op != "<=" && op != "=" && op != ">=" && op != ">") op = "<";
                string lessons = "(" + t + ".CourseProgress " + op + " " + t + ".Lessons)";
                // Without a date parameter only the lesson counts matter: table "s" with op "="
                // gives (s.CourseProgress = s.Lessons).
                if (string.IsNullOrEmpty(DateParam)) return lessons;
                string valid = "(" + t + ".ExpiryDate is null or " + t + ".ExpiryDate >= " + DateParam + ")";
                // For < and <= the class must also be unexpired, joined with "and". For =, >= and
                // > an expired class also qualifies, giving "lessons or not valid": op ">" with
                // @Now matches classes past their lesson count or with an ExpiryDate before @Now.
                if (op == "<" || op == "<=") return "(" + lessons + " and " + valid + ")";
                return "(" + lessons + " or not " + valid + ")";
            }

            /// <summary>
            /// 未上完且未过期的选班条件（表为 StuClass）
            /// </summary>
            public static string GetValidStuClass(string DateParam)
            {
                return GetValidStuClass(null, DateParam, "<");
            }

            /// <summary>
            /// 选班课时状态的条件（表为 StuClass），见 GetValidStuClass(Table, DateParam, op)
            /// </summary>
            public static string GetValidStuClass(string DateParam, string op)
            {
                return GetValidStuClass(null, DateParam, op);
            }

            /// <summary>
            /// 选班课时状态的条件（表为 StuClass）；CheckExpiry 为 false 时不看到期日
            /// </summary>
            public static string GetValidStuClass(string DateParam, bool CheckExpiry, string op)
            {
                // When CheckExpiry is false, DateParam is dropped, which produces the condition on
                // lesson counts alone.
                return GetValidStuClass(null, CheckExpiry ? DateParam : null, op);
            }

            /// <summary>
            /// 某种选班状态的条件
            /// </summary>
            public static string GetValidStuClass(string Table, string DateParam, StudentClassState State)
            {
                return GetValidStuClass(Table, DateParam, "<");
            }

            /// <summary>
            /// 类型转换表达式 CAST(字段 AS 类型)
            /// </summary>
            public static string CAST(string type, string field)
            {
                // The type comes first and the field second: CAST("int", "x") gives CAST(x AS
                // int).
                return string.Format("CAST({0} AS {1})", field, type);
            }

            /// <summary>
            /// 日期字段与参数是同一天的条件
            /// </summary>
            public static string CompareDateValue(string field, string param)
            {
                // Access compares DateValue of both sides; otherwise DATEDIFF counts day
                // boundaries and must be zero, so two times within the same day still match.
                if (DatabaseType == DatabaseType.Access)
                {
                    return string.Format("DateValue({0}) = DateValue({1})", field, param);
                }
                return string.Format("DATEDIFF(d, {0}, {1}) = 0", field, param);
            }
            #endregion

            #region 值转换
            /// <summary>
            /// 转换为布尔值，空值为 false
            /// </summary>
            public static bool GetBoolean(object value)
            {
                return GetBoolean(value, false);
            }

            /// <summary>
            /// 转换为布尔值（数值非零为 true，如考勤状态 AtStateID；true/false），空值或不能转换时返回默认值
            /// </summary>
            public static bool GetBoolean(object value, bool def)
            {
                if (value == null || value is DBNull) return def;
                if (value is bool) return (bool)value;
                // Strings are trimmed and lowercased, so " True " is true. Other text goes to a
                // decimal parse, where any non-zero number such as "2" or "-0.5" is true and
                // "0.00" is false; text like "yes" returns def.
                string s = value.ToString().Trim().ToLower();
                if (s == "1" || s == "true") return true;
                if (s == "0" || s == "false") return false;
                decimal n;
                if (decimal.TryParse(s, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out n)) return n != 0;
                return def;
            }

            /// <summary>
            /// 转换为整数，空值为 0
            /// </summary>
            public static int GetInt32(object value)
            {
                return GetInt32(value, 0);
            }

            /// <summary>
            /// 转换为整数，空值或不能转换时返回默认值
            /// </summary>
            public static int GetInt32(object value, int def)
            {
                if (value == null || value is DBNull) return def;
                if (value is int) return (int)value;
                decimal d;
                // The invariant decimal parse accepts group separators and fractions, and the cast
                // then truncates toward zero: "1,234.9" becomes 1234. A number outside the int
                // range throws OverflowException from the cast instead of returning def.
                if (decimal.TryParse(value.ToString().Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return (int)d;
                return def;
            }

            /// <summary>
            /// 转换为长整数，空值或不能转换时返回默认值
            /// </summary>
            public static long GetInt64(object value, long def)
            {
                if (value == null || value is DBNull) return def;
                long r;
                // Unlike GetInt32, this uses long.TryParse with integer style and the current
                // culture, so "12.0" or "1,000" returns def.
                return long.TryParse(value.ToString().Trim(), out r) ? r : def;
            }

            /// <summary>
            /// 转换为金额，空值为 0
            /// </summary>
            public static decimal GetDecimal(object value)
            {
                return GetDecimal(value, 0m);
            }

            /// <summary>
            /// 转换为金额，空值或不能转换时返回默认值
            /// </summary>
            public static decimal GetDecimal(object value, decimal def)
            {
                if (value == null || value is DBNull) return def;
                if (value is decimal) return (decimal)value;
                decimal r;
                // The invariant culture fixes '.' as the decimal point and ',' as the group
                // separator, whatever the server's settings are.
                return decimal.TryParse(value.ToString().Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out r) ? r : def;
            }

            /// <summary>
            /// 转换为字符串，空值为空字符串
            /// </summary>
            public static string GetString(object value)
            {
                return GetString(value, "");
            }

            /// <summary>
            /// 转换为字符串，空值时返回默认值
            /// </summary>
            public static string GetString(object value, string def)
            {
                // Non-null values keep their ToString form without trimming.
                return (value == null || value is DBNull) ? def : value.ToString();
            }

            /// <summary>
            /// 转换为日期，空值或不能转换时返回默认值
            /// </summary>
            public static DateTime GetDateTime(object value, DateTime def)
            {
                if (value == null || value is DBNull) return def;
                if (value is DateTime) return (DateTime)value;
                DateTime r;
                // Text is parsed with the server's current culture, so the same string can give
                // different dates under different culture settings.
                return DateTime.TryParse(value.ToString().Trim(), out r) ? r : def;
            }

            /// <summary>
            /// 日期参数值：是日期时返回日期，否则返回 DBNull
            /// </summary>
            public static object InputDateTime(object value)
            {
                // An existing DateTime passes through unchanged; anything that cannot be parsed,
                // including null, becomes DBNull.Value, ready to bind as a parameter value.
                if (value is DateTime) return value;
                DateTime r;
                if (value != null && !(value is DBNull) && DateTime.TryParse(value.ToString().Trim(), out r)) return r;
                return DBNull.Value;
            }

            /// <summary>
            /// 日期参数值（同 InputDateTime），用于写入数据行
            /// </summary>
            public static object GetDBDateTime(object value)
            {
                return InputDateTime(value);
            }

            /// <summary>
            /// 日期的当天最后时刻（23:59:59）；不是日期时返回 DBNull
            /// </summary>
            public static object GetDayMaxTime(object value)
            {
                object d = InputDateTime(value);
                if (d is DBNull) return d;
                // Adding one day to the date's midnight and stepping back one second maps any time
                // on a day to 23:59:59 of that day, so a <= comparison takes in the whole day
                // except fractions of its last second.
                return ((DateTime)d).Date.AddDays(1).AddSeconds(-1);
            }
            #endregion

            #region 数据行
            /// <summary>
            /// 删除首列（主键）等于指定值的行
            /// </summary>
            public static void Remove(DataTable table, int id)
            {
                // The loop walks backwards so that RemoveAt does not shift rows not yet visited,
                // and every matching row is removed, not only the first. A null or unparsable
                // first column becomes int.MinValue and so is kept unless id is int.MinValue
                // itself.
                for (int i = table.Rows.Count - 1; i >= 0; i--)
                {
                    if (GetInt32(table.Rows[i][0], int.MinValue) == id)
                    {
                        table.Rows.RemoveAt(i);
                    }
                }
            }

            /// <summary>
            /// 取导入数据行中某列的值，没有此列或为空时返回 DBNull
            /// </summary>
            public static object GetValue(DataRow row, string column)
            {
                // A missing column and a blank or whitespace-only cell both come back as DBNull,
                // and strings are trimmed, so an import treats "  " the same as an absent value.
                if (!row.Table.Columns.Contains(column)) return DBNull.Value;
                object value = row[column];
                if (value == null || value is DBNull || value.ToString().Trim() == "") return DBNull.Value;
                return value is string ? ((string)value).Trim() : value;
            }

            /// <summary>
            /// 取导入数据行中某列的值，没有此列或为空时返回默认值
            /// </summary>
            public static object GetValue(DataRow row, string column, object def)
            {
                object value = GetValue(row, column);
                return value is DBNull ? def : value;
            }

            /// <summary>
            /// 取导入数据行中的号码列：去掉 Excel 数值的小数部分与科学计数法
            /// </summary>
            public static object GetStrNumValue(DataRow row, string column)
            {
                object value = GetValue(row, column, "");
                // Numbers read from a spreadsheet can arrive as double; ToString("0") writes them
                // without a fraction or exponent and rounds any fraction, so 12.6 gives "13".
                if (value is double || value is decimal)
                {
                    return Convert.ToDecimal(value).ToString("0");
                }
                string s = value.ToString();
                decimal d;
                // Text in scientific notation such as "1.2345E+10" is parsed with Float style and
                // written out in full as "12345000000"; the > 0 check needs at least one character
                // before E+.
                if (s.IndexOf("E+", StringComparison.OrdinalIgnoreCase) > 0 && decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return d.ToString("0");
                }
                return s;
            }

            /// <summary>
            /// 取导入数据行中的性别：男为 1，女为 0，其它为默认值
            /// </summary>
            public static object GetSexValue(DataRow row, string column, int def)
            {
                string s = GetValue(row, column, "").ToString();
                // Matching is exact after trimming: "男" or "1" gives 1, "女" or "0" gives 0, and
                // anything else, including an empty or missing cell, gives def.
                if (s == "男" || s == "1") return 1;
                if (s == "女" || s == "0") return 0;
                return def;
            }

            /// <summary>
            /// 按表头文字显示或隐藏表格列
            /// </summary>
            public static void ColumnVisible(GridView grid, string headerText, bool visible)
            {
                Web.ColumnVisible(grid, headerText, visible);
            }
            #endregion
        }
    }
}
