/*
 * Rewrites report SQL in which columns are wrapped in display pseudo-functions such as GetSex(col)
 * as Name. The constructor records which output column each function names, then strips the
 * wrapper so the database returns the raw value, and can substitute school, user and student
 * tokens. GetRecordCount wraps the rewritten query in a count, and GetNewSourse runs it and turns
 * each recorded column into display text through GetText. For Access, date parameters become #…#
 * literals in the SQL before running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Data;
using Rs = VELLEREN.SafeConverter;



namespace VELLEREN
{
    public class SqlFunction
    {

        /// <summary>
        /// Each name's position is its key in GetText's switch, so the two must stay in step:
        /// GetSex is index 1, FormatTime is 14.
        /// </summary>
        private string[] functionString = "FormatDate|GetSex|GetYN|GetLockState|GetLeState|GetAtState|GetScState|GetSourceType|GetStudentType|GetLessonType|GetWise|GetBatchType|GetLogType|GetWeekText|FormatTime".Split(new Char[] { '|' });

        private string outSql;

        /// <summary>
        /// Maps each output column name, with quotes and square brackets trimmed, to the index of
        /// the function that formats it. When two functions name the same column, the one earlier
        /// in functionString keeps it.
        /// </summary>
        private Dictionary<string, int> items = null;

        /// <summary>
        /// Items must be read from the original text, because ChearFunction removes the wrappers
        /// they are found in.
        /// </summary>
        public SqlFunction(string sourceSql)
        {
            items = GetItems(sourceSql);
            outSql = ChearFunction(sourceSql);
        }

        public SqlFunction(string sourceSql, int SchoolID,int UserID,int StudentID)
        {

            items = GetItems(sourceSql);
            outSql = ChearFunction(sourceSql);
            // Tokens match case-insensitively. A SchoolID of 0 is replaced by the comma-separated
            // IDs of every cached school, such as "3,7,12", and with no schools the token becomes
            // an empty string.
            this.outSql = Regex.Replace(this.outSql, "{@SchoolID}", SchoolID == 0 ? this.GetSchoolItems() : Convert.ToString(SchoolID), RegexOptions.IgnoreCase);
            this.outSql = Regex.Replace(this.outSql, "{@UserID}", Convert.ToString(UserID), RegexOptions.IgnoreCase);
            this.outSql = Regex.Replace(this.outSql, "{@StudentID}", Convert.ToString(StudentID), RegexOptions.IgnoreCase);
        }

        public string OutSql
        {
            get { return outSql; }
        }


        /// <summary>
        /// Counts rows without altering Comm. Its parameters are copied into new objects because an
        /// OleDbParameter held by one collection cannot be added to another. Copies are keyed by
        /// lower-cased name, so two names differing only in case make Dictionary.Add throw.
        /// </summary>
        public int GetRecordCount(OleDbCommand Comm)
        {

            #region "复制参数"

            Dictionary<string, OleDbParameter> Ps = new Dictionary<string, OleDbParameter>();

            foreach (OleDbParameter p in Comm.Parameters)
            {
                OleDbParameter NewP = new OleDbParameter(p.ParameterName, p.OleDbType, p.Size);
                NewP.Value = p.Value;
                Ps.Add(NewP.ParameterName.ToLower(), NewP);
            }
            #endregion

            string newSql = this.outSql;

            if (swq.DatabaseType == DatabaseType.Access)
            {
                if (Comm.Parameters.Contains("@startdate"))
                {
                    // The date goes into the SQL text in the current culture's format, and its
                    // copy is dropped so it is not bound as well.
                    newSql = Regex.Replace(newSql, "@startdate", "#" + Convert.ToDateTime(Comm.Parameters["@startdate"].Value).ToString() + "#", RegexOptions.IgnoreCase);
                    Ps.Remove("@startdate");
                }
                if (Comm.Parameters.Contains("@enddate"))
                {
                    newSql = Regex.Replace(newSql, "@enddate", "#" + Convert.ToDateTime(Comm.Parameters["@enddate"].Value).ToString() + "#", RegexOptions.IgnoreCase);
                    Ps.Remove("@enddate");
                }
            }

            string newSql2 = newSql;
            string order = "(select 0)";
            // Everything from the first "order by", in any case, is cut before wrapping. For
            // example, "select a from t order by a" becomes "select count(*) from (select a from t
            // ) as mtb". A query with " over" keeps it, as Search's column list does.
            int oI = newSql2.IndexOf(" over", StringComparison.CurrentCultureIgnoreCase) > -1 ? -1 : newSql2.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase);
            if (oI > -1)
            {
                order = newSql2.Substring(oI + 8);
                newSql2 = newSql2.Substring(0, oI);
            }
            newSql2 = "select count(*) from (" + newSql2 + ") as mtb";
            int i = 0;
            OleDbParameter[] ps2 = new OleDbParameter[Ps.Count];
            foreach (string key in Ps.Keys)
            {
                ps2[i] = Ps[key];
                i++;
            }
            // OleDb binds parameters by position, so the order of ps2 must follow the placeholders
            // in the SQL.
            int ret = pi.db.getInt(newSql2, false, ps2);
            return ret;
        }

        /// <summary>
        /// Unlike GetRecordCount, this inlines the Access dates into this instance's SQL and
        /// removes them from Comm itself, changing both OutSql and the caller's command.
        /// GetRecordCount still works afterwards, because the literals are already in place.
        /// </summary>
        public DataSet GetNewSourse(OleDbCommand Comm)
        {
            if (swq.DatabaseType == DatabaseType.Access)
            {
                if (Comm.Parameters.Contains("@startdate"))
                {
                    this.outSql = Regex.Replace(this.outSql, "@startdate", "#" + Convert.ToDateTime(Comm.Parameters["@startdate"].Value).ToString() + "#", RegexOptions.IgnoreCase);
                    if (Comm.Parameters.Contains("@startdate")) Comm.Parameters.Remove(Comm.Parameters["@startdate"]);
                }
                if (Comm.Parameters.Contains("@enddate"))
                {
                    this.outSql = Regex.Replace(this.outSql, "@enddate", "#" + Convert.ToDateTime(Comm.Parameters["@enddate"].Value).ToString() + "#", RegexOptions.IgnoreCase);
                    if (Comm.Parameters.Contains("@enddate")) Comm.Parameters.Remove(Comm.Parameters["@enddate"]);
                }
            }

            DataTable ItemRows = db.Search.ExeSql(Comm, this.outSql).Tables[0];
            DataSet Sources = new DataSet();
            // Clone copies only the schema, which is why recorded columns can be switched to
            // string before any row is added.
            DataTable OutTable = ItemRows.Clone();
            Sources.Tables.Add(OutTable);
            IDictionaryEnumerator ItemsEnumerator = (IDictionaryEnumerator)items.GetEnumerator();
            while (ItemsEnumerator.MoveNext())
            {
                DataColumn Col = OutTable.Columns[ItemsEnumerator.Key.ToString()];
                Col.DataType = System.Type.GetType("System.String");
            }


            // Unrecorded columns keep their raw value, while recorded ones receive GetText's
            // string for the raw value.
            for (int m = 0; m < ItemRows.Rows.Count; m++)
            {
                DataRow NewRow = OutTable.NewRow();
                foreach (DataColumn Col in ItemRows.Columns)
                {
                    if (!items.ContainsKey(Col.ColumnName))
                    {
                        NewRow[Col.ColumnName] = ItemRows.Rows[m][Col.ColumnName];
                    }
                    else
                    {
                        int key = items[Col.ColumnName];
                        NewRow[Col.ColumnName] = GetText(key, ItemRows.Rows[m][Col.ColumnName]);
                    }
                }
                OutTable.Rows.Add(NewRow);
            }
            return Sources;
        }

        /// <summary>
        /// An empty school table yields an empty string.
        /// </summary>
        private string GetSchoolItems( )
        {

            /*6.0.7528.33090 经过相关长时间实践分析，选择在服务器端调用数据查询方式
             数据量不多时显示效果会更佳，说明由客户端查询条件导致查询结果返回速度过慢，在区县查询学习状况时等待时间明显延长。
             * */
            DataTable Rows = swq.Cache.GetSchool();

            string Schools = "";
            if (Rows.Rows.Count > 0)
            {
                for (int i = 0; i < Rows.Rows.Count; i++)
                {
                    Schools+=Rows.Rows[i]["SchoolID"].ToString()+",";
                }
            }
            if (Schools.Length > 0)
            {
                //去逗号“，”
                Schools = Schools.Substring(0, Schools.Length - 1);
            }
            return Schools;
        }

        private string chearfunction(Match m)
        {
            return m.Groups["value"].Value + " as " + m.Groups["name"].Value;
        }


        /// <summary>
        /// Each case-sensitive call followed by "as name" is reduced to its argument:
        /// "FormatDate(s.Birthday) as Birth" becomes "s.Birthday as Birth". The argument cannot
        /// contain ')', the name ends at a space, comma, line break or ')', and calls without an
        /// alias are left as they are.
        /// </summary>
        private string ChearFunction(string Sql)
        {
            foreach (string fs in functionString)
            {
                Sql = Regex.Replace(Sql, fs +"\\((?<value>[^\\)]+)\\) *as *(?<name>[^ \\,\\n\\r)]+)", new MatchEvaluator(chearfunction));
            }
            return Sql;
        }

        /// <summary>
        /// The counter advances once per function name, matched or not, so each stored value equals
        /// that name's index in functionString.
        /// </summary>
        private Dictionary<string, int> GetItems(string Sql)
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            int i = 0;
            foreach (string fs in functionString)
            {
                MatchCollection ms = Regex.Matches(Sql, fs +"\\((?<value>[^\\)]+)\\) *as *(?<name>[^ \\,\\n\\r)]+)");
                foreach (Match m in ms)
                {
                    string att = m.Groups["name"].Value.Trim('[', ']', '"', '\'');
                    if (!dictionary.ContainsKey(att))
                    {
                        dictionary.Add(att, i);
                    }
                }
                ms = null;
                i++;
            }
            return dictionary;
        }

        /// <summary>
        /// Null becomes null. Key 0 gives the culture's short date, 14 gives a 24-hour time, and an
        /// unknown key also gives null. Student types come from CacheItems rather than Rs.Items.
        /// </summary>
        private string GetText(int Key,object Value)
        {
            if (Value == DBNull.Value) return null;
            switch (Key)
            {
                case 0:
                    return Convert.ToDateTime(Value).ToString("d");
                case 1:
                    return Rs.Items.GetSex(Value);
                case 2:
                    return Rs.Items.GetYN(Value);
                case 3:
                    return Rs.Items.GetLockState(Value);
                case 4:
                    return Rs.Items.GetLeState(Value);
                case 5:
                    return Rs.Items.GetAtState(Value);
                case 6:
                    return Rs.Items.GetScState(Value);
                case 7:
                    return Rs.Items.GetSourceType(Value);
                case 8:
                    return CacheItems.GetStudentType(Value);
                case 9:
                    return Rs.Items.GetLessonType(Value);
                case 10:
                    return Rs.Items.GetWise(Value);
                case 11:
                    return Rs.Items.GetBatchType(Value);
                case 12:
                    return Rs.Items.GetLogType(Value);
                case 13:
                    return Rs.Items.GetWeekText(Value);
                case 14:
                    return Convert.ToDateTime(Value).ToString("HH:mm:ss");
            }
            return null;
        }
    }
}
