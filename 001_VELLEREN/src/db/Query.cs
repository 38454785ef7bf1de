/*
 * Shared helpers that every table class in db builds on. RunTran wraps a unit of work in one
 * connection and transaction. InsertRow and UpdateRow turn a comma-separated column list and
 * matching values into a parameterised statement run on the caller's command, and ParamOf picks
 * each parameter's type from its value and name. OleDb binds parameters by position, so every
 * helper adds them in the order their markers appear in the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// 各表类共用的事务、查询、分页与按列插入/修改
    /// </summary>
    public partial class db
    {
        /// <summary>
        /// 在一个事务中执行：打开连接、开始事务，成功提交，出错时回滚后抛出
        /// </summary>
        internal static T RunTran<T>(Func<OleDbCommand, T> work)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = TranTimeOut;
                Comm.Transaction = Tran;
                // Commit runs only when work returns normally. Any exception rolls back everything
                // done on Comm and is rethrown unchanged, so callers see the original error and
                // nothing partial is saved.
                try
                {
                    T r = work(Comm);
                    Tran.Commit();
                    return r;
                }
                catch
                {
                    Tran.Rollback();
                    throw;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// 不指定类型的参数，按值的类型传递（null 为 DBNull）；列名以 Date、Time 结尾或为 Birthday 时，文字按日期传递（空为 DBNull），
        /// 其余文字按文字传递（备注中的“2026-12-20”照原样保存）
        /// </summary>
        internal static OleDbParameter ParamOf(string name, object value)
        {
            // The name includes the @ prefix, so column DateAndTime gives @DateAndTime, which ends
            // in Time and is therefore parsed as a date.
            if (value is string && (name.EndsWith("Date") || name.EndsWith("Time") || name == "@Birthday"))
            {
                DateTime d;
                value = DateTime.TryParse((string)value, out d) ? (object)d : DBNull.Value;
            }
            OleDbParameter p = new OleDbParameter();
            p.ParameterName = name;
            // Only strings get an explicit type. For other values, including a parsed DateTime,
            // OleDb infers the type from the value.
            if (value is string) p.OleDbType = OleDbType.VarWChar;
            p.Value = value ?? DBNull.Value;
            return p;
        }

        /// <summary>
        /// 在调用者的事务中插入一行：Columns 以逗号分隔，Values 与之一一对应
        /// </summary>
        internal static int InsertRow(OleDbCommand Comm, string Table, string Columns, params object[] Values)
        {
            string[] cols = Columns.Split(',');
            List<OleDbParameter> ps = new List<OleDbParameter>();
            // Values must hold at least as many items as there are columns, in the same order. For
            // "Title,Content" the statement becomes Insert into
            // T(Title,Content)values(@Title,@Content).
            for (int i = 0; i < cols.Length; i++) ps.Add(ParamOf("@" + cols[i].Trim(), Values[i]));
            return exc(Comm, "Insert into " + Table + "(" + Columns + ")values(@" + string.Join(",@", Array.ConvertAll(cols, c => c.Trim())) + ")", true, ps.ToArray());
        }

        /// <summary>
        /// 在调用者的事务中修改一行：Columns 以逗号分隔，Values 与之一一对应，最后一个值为 KeyField 的值
        /// </summary>
        internal static int UpdateRow(OleDbCommand Comm, string Table, string Columns, string KeyField, params object[] Values)
        {
            string[] cols = Columns.Split(',');
            List<OleDbParameter> ps = new List<OleDbParameter>();
            for (int i = 0; i < cols.Length; i++) ps.Add(ParamOf("@" + cols[i].Trim(), Values[i]));
            // The key parameter is added last because its marker comes last in the SQL. With
            // Columns "A,B" and KeyField ID, Values needs three items and the text is Update T set
            // A = @A, B = @B where ID = @ID.
            ps.Add(ParamOf("@" + KeyField, Values[cols.Length]));
            return exc(Comm, "Update " + Table + " set " + string.Join(", ", Array.ConvertAll(cols, c => c.Trim() + " = @" + c.Trim())) + " where " + KeyField + " = @" + KeyField, true, ps.ToArray());
        }

        /// <summary>
        /// 按条件与排序分页查询（Pager.accRecord）
        /// </summary>
        internal static DataTable PageQuery(VirtualRecord record, string sql, params OleDbParameter[] parameters)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand(sql, Conn);
                foreach (OleDbParameter p in parameters) Comm.Parameters.Add(p);
                // accRecord runs while the connection is open, and the connection is closed when
                // the using block ends after the table is returned.
                return Pager.accRecord(Comm, record);
            }
        }

        /// <summary>
        /// 以逗号分隔的编号（不是整数的略去）化为 in (…) 中的参数名 @P0,@P1…，参数加入 ps；没有编号时为空串
        /// </summary>
        internal static string IdParams(string IDs, List<OleDbParameter> ps)
        {
            List<string> marks = new List<string>();
            foreach (string s in (IDs ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                // Entries that are not integers are skipped without using up a number, so "3, x,7"
                // gives @P0,@P1 bound to 3 and 7.
                if (!int.TryParse(s.Trim(), out id)) continue;
                marks.Add("@P" + marks.Count);
                ps.Add(Param(marks[marks.Count - 1], OleDbType.Integer, id));
            }
            return string.Join(",", marks.ToArray());
        }

        /// <summary>
        /// 库存单据（报损、领用等以 StoCommodityID 指向库存的表）是否属于该校区的仓库；SchoolID 为 0 时只看单据是否存在
        /// </summary>
        internal static bool StoreroomPurview(OleDbCommand Comm, string Table, string KeyName, int KeyID, int SchoolID)
        {
            string sql = "Select count(*) from " + Table + ", StoCommodity, Storeroom where " + Table + ".StoCommodityID = StoCommodity.StoCommodityID " +
                         "and StoCommodity.StoreroomID = Storeroom.StoreroomID and " + Table + "." + KeyName + " = @KeyID";
            // With a school, @SchoolID is added after @KeyID to match where the markers sit in the
            // text. Any matching row gives true.
            if (SchoolID > 0)
            {
                return getInt(Comm, sql + " and Storeroom.SchoolID = @SchoolID", true, Param("@KeyID", OleDbType.Integer, KeyID), Param("@SchoolID", OleDbType.Integer, SchoolID)) > 0;
            }
            return getInt(Comm, sql, true, Param("@KeyID", OleDbType.Integer, KeyID)) > 0;
        }

        /// <summary>
        /// 带参数的查询
        /// </summary>
        internal static DataTable Query(string sql, params OleDbParameter[] parameters)
        {
            return getDT(sql, false, false, parameters);
        }
    }
}
