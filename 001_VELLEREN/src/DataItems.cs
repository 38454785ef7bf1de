/*
 * Compares an earlier DataTable with a later one and sorts the differences into three result
 * tables. dataSimilar serves as the template: its columns decide what is checked and copied, and
 * its first primary-key column matches rows between dataSourse and dataCurrent. All three tables
 * must be set before Comparison runs. Comparison then rebuilds newRows, updateRows and deleteRows
 * from scratch, and NewRows, UpdateRows and DeleteRows expose their rows. Before the first
 * Comparison, those three are empty tables with no columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace VELLEREN
{
    public class DataItems
    {
        /// <summary>
        /// These three tables hold the earlier data, the later data and the template that defines
        /// columns and key. Comparison only reads them. The result tables below are replaced by
        /// schema-only clones of the template on each Comparison.
        /// </summary>
        public DataTable dataSourse = null;
        public DataTable dataCurrent = null;
        public DataTable dataSimilar = null;


         //新的数据项：
         public DataTable newRows = new DataTable();

         //变化的数据项：
         public DataTable updateRows = new DataTable();

         //删除的数据项：
         public DataTable deleteRows = new DataTable();


       
       
        public DataTable DataSourse
        {
            get
            {
                return dataSourse;
            }
            set
            {
                dataSourse = value;
            }
        }
        

        public DataTable DataCurrent
        {
            get
            {
                return dataCurrent;
            }
            set
            {
                dataCurrent = value;
            }
        }
        

        public DataTable DataSimilar
        {
            get
            {
                return dataSimilar;
            }
            set
            {
                dataSimilar = value;
            }
        }


        //进行异同处理比较工作：
        public void Comparison()
        {
            if (dataSourse == null)
            {
                throw new Exception("请设置源数据。");
            }
            if (dataCurrent == null)
            {
                throw new Exception("请设置当前数据。");
            }

            if (dataSimilar == null)
            {
                throw new Exception("请设置框架。");
            }


            // Only the template's columns are validated, compared and copied. Extra columns in the
            // source or current table are ignored.
            List<string> columnNames = new List<string>();
            foreach (DataColumn dc in dataSimilar.Columns)
            {
                columnNames.Add(dc.ColumnName);
            }


            //检查原始表和当前表是否符合以上标准。
            foreach (string s in columnNames)
            {
                if (!dataSourse.Columns.Contains(s))
                {
                    throw new Exception("原始数据源不标准。找不到列：" + s);
                }
                if (!dataCurrent.Columns.Contains(s))
                {
                    throw new Exception("当前数据源不标准。找不到列：" + s);
                }
            }


            //取得框架表的主键列：
            string primary = "";
            if (dataSimilar.PrimaryKey.Length == 0)
            {
                throw new Exception("请设置主键列。");
            }

            // Only the first key column is used, so a composite key in the template matches rows
            // by its first column alone.
            primary = dataSimilar.PrimaryKey[0].ColumnName;


            //开始第一步，先获得比较数据主键列的集合。

            List<string> listSourseKeys = new List<string>();
            List<string> ListCurrrentKeys = new List<string>();

            // Keys are gathered as strings, so values of different types that print the same, such
            // as 1 and "1", count as the same key.
            foreach (DataRow dr in dataSourse.Rows)
            {
                listSourseKeys.Add( dr[primary].ToString());
            }

            foreach (DataRow dr in dataCurrent.Rows)
            {
                ListCurrrentKeys.Add(dr[primary].ToString());
            }


            //按框架结构初始化新增、变化和删除的数据集合
            newRows = dataSimilar.Clone();
            // Clone copies the template's structure without its rows, so results from an earlier
            // call are discarded.
            updateRows= dataSimilar.Clone();
            deleteRows = dataSimilar.Clone();



            foreach (DataRow dr in dataCurrent.Rows)
            {
                if (!listSourseKeys.Contains(dr[primary].ToString()))
                {
                    DataRow drNew = newRows.NewRow();
                    foreach (string s in columnNames)
                    {
                        drNew[s] = dr[s];
                    }

                    newRows.Rows.Add(drNew);

                }
                else
                {
                    // Rows.Find searches by dataSourse's own primary key, which must be set or the
                    // call throws MissingPrimaryKeyException. The key is passed in its original
                    // type, not as the string used above.
                    DataRow drSourse = dataSourse.Rows.Find(dr[primary]);

                    bool change = false;

             

                    foreach (string s in columnNames)
                    {
                        
                        // object.Equals compares the boxed cell values, so two DBNull cells count
                        // as equal while 1 as int and 1 as long do not. The first differing column
                        // ends the scan.
                        if (!object.Equals(drSourse[s], dr[s]))
                        {
                            change = true;
                            break;
                        }

                    }

                    if (change)
                    {
                        DataRow drChange = updateRows.NewRow();
                        foreach (string s in columnNames)
                        {
                            drChange[s] = dr[s];
                        }

                        updateRows.Rows.Add(drChange);
                    }
                }
            }




            // This second pass copies into deleteRows every source row whose key never appears in
            // the current table.
            foreach (DataRow dr in dataSourse.Rows)
            {
                if (!ListCurrrentKeys.Contains(dr[primary].ToString()))
                {

                    DataRow drDelete = deleteRows.NewRow();

                    foreach (string s in columnNames)
                    {
                        drDelete[s] = dr[s];
                    }
                    deleteRows.Rows.Add(drDelete);

                }
            }
        }


        public DataRowCollection NewRows()
        {
            return this.newRows.Rows;
        }


        public DataRowCollection UpdateRows()
        {
            return this.updateRows.Rows;
        }

        public DataRowCollection DeleteRows()
        {
            return this.deleteRows.Rows;
        }





        /// <summary>
        /// Looks up a source row through the source table's primary key; it does not need a prior
        /// Comparison call.
        /// </summary>
        public DataRow FindSourseValue(object keyValue)
        {
           return  this.dataSourse.Rows.Find(keyValue);
           
        }
    }
}
