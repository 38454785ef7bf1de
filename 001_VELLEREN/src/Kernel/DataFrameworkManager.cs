/*
 * Compares an original table and a current table against a framework table, and sorts the
 * differences into tables of new, changed and removed rows. The framework's columns and its first
 * primary-key column define what is compared. A caller sets the three inputs through the fields or
 * properties, calls Comparison, then reads the results through NewRows, UpdateRows and DeleteRows.
 * Before any call those return empty collections; afterwards they return the rows built by the
 * last call. FindSourseValue looks a row up in the original table by key, so that table needs a
 * primary key of its own.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 数据框架管理器
    /// </summary>
    public class DataFrameworkManager
    {
        /// <summary>
        /// 原始数据
        /// </summary>
        public DataTable dataSourse = null;
        /// <summary>
        /// 当前数据
        /// </summary>
        public DataTable dataCurrent = null;
        /// <summary>
        /// 框架数据
        /// </summary>
        public DataTable dataFramework = null;

        /// <summary>
        /// 新增行
        /// </summary>
        public DataTable newRows = new DataTable();
        /// <summary>
        /// 更新行
        /// </summary>
        public DataTable updateRows = new DataTable();
        /// <summary>
        /// 删除行
        /// </summary>
        public DataTable deleteRows = new DataTable();

        /// <summary>
        /// 数据框架管理器
        /// </summary>
        public DataFrameworkManager()
        {
        }

        /// <summary>
        /// 原始数据
        /// </summary>
        public DataTable DataSourse { get { return dataSourse; } set { dataSourse = value; } }
        /// <summary>
        /// 当前数据
        /// </summary>
        public DataTable DataCurrent { get { return dataCurrent; } set { dataCurrent = value; } }
        /// <summary>
        /// 框架
        /// </summary>
        public DataTable DataFramework { get { return dataFramework; } set { dataFramework = value; } }

        /// <summary>
        /// 框架比较法
        /// </summary>
        public void Comparison()
        {
            // All three tables must be set and the framework must declare a primary key. Otherwise
            // a plain Exception is thrown before any result table is replaced, so earlier results
            // stay readable.
            if (dataSourse == null) { throw new Exception("请设置源数据。"); }
            if (dataCurrent == null) { throw new Exception("请设置当前数据。"); }
            if (dataFramework == null) { throw new Exception("请设置框架。"); }
            if (dataFramework.PrimaryKey.Length == 0) { throw new Exception("框架没有设置主键列。"); }

            // Column names come only from the framework. Extra columns in the source or current
            // tables play no part in matching, comparing or copying.
            List<string> fielsNames = new List<string>();
            string primarykey = "";
            List<string> sourseValues = new List<string>();
            List<string> currentValues = new List<string>();

            //迭代列名
            foreach (DataColumn column in dataFramework.Columns) { fielsNames.Add(column.ColumnName); }
            // Every framework column must exist in both the source and current tables. The first
            // missing one stops the comparison with an exception naming the table and the column.
            foreach (String fieldName in fielsNames)
            {
                if (!dataSourse.Columns.Contains(fieldName)) { throw new Exception("原始数据源不标准。找不到列：" + fieldName); }
                if (!dataCurrent.Columns.Contains(fieldName)) { throw new Exception("当前数据源不标准。找不到列：" + fieldName); }
            }

            // Only the first key column is used. With a composite key, rows are matched on that
            // one column alone.
            primarykey = dataFramework.PrimaryKey[0].ColumnName;

            //迭代原始数据
            foreach (DataRow row in dataSourse.Rows) { sourseValues.Add(row[primarykey].ToString()); }
            //迭代当前数据
            foreach (DataRow row in dataCurrent.Rows) { currentValues.Add(row[primarykey].ToString()); }

            //迭代当前数据
            newRows = dataFramework.Clone();
            // Clone copies the framework schema with no rows. Each call therefore starts the three
            // result tables empty and drops the previous results.
            updateRows = dataFramework.Clone();
            deleteRows = dataFramework.Clone();
            foreach (DataRow currentrow in dataCurrent.Rows)
            {
                // Keys are compared by their ToString text, so an int 7 in one table matches a
                // string "7" in the other. A current key with no equal text among the source keys
                // makes the row new.
                if (!sourseValues.Contains(currentrow[primarykey].ToString()))//原始无记录
                {
                    DataRow newrow = newRows.NewRow();
                    foreach (string fn in fielsNames) { newrow[fn] = currentrow[fn]; }
                    newRows.Rows.Add(newrow);
                }
                else
                {
                    // The source row is matched by the same key text used in the check above.
                    DataRow sourserow = null;
                    foreach (DataRow r in dataSourse.Rows) { if (r[primarykey].ToString() == currentrow[primarykey].ToString()) { sourserow = r; break; } }
                    bool update = false;
                    foreach (string fieldname in fielsNames)
                    {
                        // Values are compared with object.Equals on the stored values. DBNull
                        // against DBNull counts as equal. An int 1 against a long 1 counts as
                        // different, so that row becomes an update. The first differing column is
                        // enough.
                        if (!sourserow[fieldname].Equals(currentrow[fieldname])) { update = true; break; }
                    }
                    if (update)
                    {
                        // Changed rows carry the current values, not the source values.
                        DataRow updaterow = updateRows.NewRow();
                        foreach (string fieldname in fielsNames) { updaterow[fieldname] = currentrow[fieldname]; }
                        updateRows.Rows.Add(updaterow);
                    }
                }
            }

            //迭代原始数据
            foreach (DataRow sourserow in dataSourse.Rows)
            {
                // A source key whose text is absent from the current keys marks a deletion. The
                // row copies the source values because no current row exists.
                if (!currentValues.Contains(sourserow[primarykey].ToString()))//当前无记录
                {
                    DataRow deleterow = deleteRows.NewRow();
                    foreach (string fieldname in fielsNames) { deleterow[fieldname] = sourserow[fieldname]; }
                    deleteRows.Rows.Add(deleterow);
                }
            }
        }

        /// <summary>
        /// 取得新增行的数据
        /// </summary>
        /// <returns></returns>
        public DataRowCollection NewRows()
        {
            return newRows.Rows;
        }

        /// <summary>
        /// 取得修改行的数据
        /// </summary>
        /// <returns></returns>
        public DataRowCollection UpdateRows()
        {
            return updateRows.Rows;
        }

        /// <summary>
        /// 取得删除行的数据
        /// </summary>
        /// <returns></returns>
        public DataRowCollection DeleteRows()
        {
            return deleteRows.Rows;
        }


        /// <summary>
        /// Rows.Find needs dataSourse to have its own primary key set. When no row has the key, it
        /// returns null.
        /// </summary>
        public DataRow FindSourseValue(object keyValue)
        {
            return dataSourse.Rows.Find(keyValue);
        }
    }
}
