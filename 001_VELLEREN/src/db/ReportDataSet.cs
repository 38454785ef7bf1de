/*
 * Reads and maintains the query definitions in the DataSet table that custom reports draw on. Each
 * write runs in one RunTran transaction. Renames are passed to Constraint.UpdateDataSet, and
 * deletes are first checked with Constraint.DelDataSet on the same command, so the related change
 * and the row change commit or roll back together.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 报表数据集
        /// <summary>
        /// 自定义报表的数据集（DataSet 表）：查询语句 Content 及其参数名、参数类型
        /// </summary>
        public class ReportDataSet
        {
            /// <summary>
            /// 取一个数据集
            /// </summary>
            public static DataTable GetDataSet(int DataSetID)
            {
                return Query("Select * from DataSet where DataSetID = @DataSetID", Param("@DataSetID", OleDbType.Integer, DataSetID));
            }

            /// <summary>
            /// 只按名称添加数据集（排在最后，其余待编辑）
            /// </summary>
            public static bool InsertDataSetTran(string DataSetName)
            {
                // The row starts with empty query fields, ParamType 0 and LockState 1. The method
                // only returns true, because a failure surfaces as an exception from RunTran.
                InsertDataSetTran(DataSetName, "", 0, "", "", 1);
                return true;
            }

            /// <summary>
            /// 添加数据集，排在最后
            /// </summary>
            public static void InsertDataSetTran(string DataSetName, string ParamName, int ParamType, string Content, string Remark, int LockState)
            {
                RunTran(Comm =>
                {
                    // Orders is one more than GetMaxID's result for DataSetID, read in the same
                    // transaction before the insert.
                    int Orders = GetMaxID(Comm, "DataSet", "DataSetID") + 1;
                    return InsertRow(Comm, "DataSet", "DataSetName,ParamName,ParamType,Content,Remark,LockState,Orders",
                        DataSetName, ParamName, ParamType, Content, Remark, LockState, Orders);
                });
            }

            /// <summary>
            /// 修改数据集；改名时一并改报表中记的数据集名
            /// </summary>
            public static void UpdateDataSetTran(string DataSetName, string ParamName, int ParamType, string Content, string Remark, int LockState, int DataSetID)
            {
                RunTran(Comm =>
                {
                    // Called before the row is rewritten and within the same transaction, so a
                    // failure in either rolls back both.
                    Constraint.UpdateDataSet(Comm, DataSetID, DataSetName);
                    return UpdateRow(Comm, "DataSet", "DataSetName,ParamName,ParamType,Content,Remark,LockState", "DataSetID",
                        DataSetName, ParamName, ParamType, Content, Remark, LockState, DataSetID);
                });
            }

            /// <summary>
            /// 删除数据集（有报表使用时不删）
            /// </summary>
            public static bool DeleteDataSetTran(int DataSetID)
            {
                return RunTran(Comm =>
                {
                    // When the check returns false, the lambda returns before deleting and RunTran
                    // still commits. The caller gets false and the row is left in place.
                    if (!Constraint.DelDataSet(Comm, DataSetID)) return false;
                    exc(Comm, "Delete from DataSet where DataSetID = @DataSetID", true, Param("@DataSetID", OleDbType.Integer, DataSetID));
                    return true;
                });
            }
        }
        #endregion
    }
}
