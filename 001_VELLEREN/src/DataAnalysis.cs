/*
 * Repairs stored values that can drift from the rows they summarise: a class's StuCount and the
 * Qtype of a student's class enrolment. GetStuCountCorrect lists the classes whose stored count
 * differs. RepairStuCountTran and RepairQtypeTran each fix one record in their own connection and
 * transaction, and commit even when nothing needed changing.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class DataAnalysis
        {
            #region StuClass
            /// <summary>
            /// 修正学员的报读类型
            /// </summary>
            public static bool RepairQtypeTran(int StuClassID)
            {
                using (OleDbConnection ThisConnection = new OleDbConnection(connectionString))
                {
                    ThisConnection.Open();
                    // Command and transaction are bound to this connection only, so the repair
                    // doesn't join any transaction the caller holds.
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = ThisConnection;
                    OleDbTransaction myTrans;
                    myTrans = ThisConnection.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = myTrans;

                    try
                    {
                        // ExecuteScalar returns the first column of the first row, so when several
                        // course lines (ProductType=1) point at the enrolment, only one UnitID is
                        // used. With no row it returns null and the update is skipped.
                        Comm.CommandText = @"Select BillItem.UnitID from BillItem where BillItem.ProductType = 1 and BillItem.ServiceID = " + StuClassID;
                        object UnitID = Comm.ExecuteScalar();
                        if(UnitID != null && UnitID != Convert.DBNull)
                        {
                            Comm.CommandText = "Update StuClass set Qtype = "+UnitID+"  where StuClassID = " + StuClassID;
                            Comm.ExecuteNonQuery();
                        }
                        // Commit runs whether or not an update happened, and the method returns
                        // true in both cases.
                        myTrans.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        // Only an OleDbException rolls back here; the exception is then rethrown
                        // to the caller.
                        myTrans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        ThisConnection.Close();
                    }
                }
            }
            #endregion

            #region StuCount
            /// <summary>
            /// Fill opens and closes the connection itself, so it is never opened explicitly. The
            /// subquery counts StuClass rows with ScStateID = 1 per class: a class storing 12 with
            /// 10 such rows is returned, while one storing 10 with 10 is not.
            /// </summary>
            public static DataTable GetStuCountCorrect()
            {
                using (OleDbConnection ThisConnection = new OleDbConnection(connectionString))
                {
                    string sql = @"
                                Select * from
                                (
                                Select Class.ClassID,Class.ClassName,Class.StuCount,
                                (Select Count(*) from StuClass where Class.ClassID = StuClass.ClassID and StuClass.ScStateID = 1) as RealStuCount 
                                from Class 
                                ) as mtb
                                where StuCount > RealStuCount or StuCount < RealStuCount 
                                ";
                    OleDbCommand Comm = new OleDbCommand(sql, ThisConnection);
                    OleDbDataAdapter DataCommand = new OleDbDataAdapter();
                    DataCommand.SelectCommand = Comm;
                    DataSet ds = new DataSet();
                    DataCommand.Fill(ds);
                    DataTable tbl = ds.Tables[0];
                    return tbl;
                }
            }


            /// <summary>
            /// Writes the current number of StuClass rows with ScStateID = 1 into Class.StuCount. A
            /// class with no such rows gets 0, because Count(*) yields zero.
            /// </summary>
            public static bool RepairStuCountTran(int ClassID)
            {
                using (OleDbConnection ThisConnection = new OleDbConnection(connectionString))
                {
                    ThisConnection.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = ThisConnection;
                    OleDbTransaction myTrans;
                    myTrans = ThisConnection.BeginTransaction();
                    Comm.CommandTimeout = tranTimeOut;
                    Comm.Transaction = myTrans;

                    try
                    {
                        Comm.CommandText = @"Select Count(*) from Class,StuClass where Class.ClassID = StuClass.ClassID and StuClass.ScStateID = 1 and Class.ClassID = " + ClassID;
                        object kk = Comm.ExecuteScalar();
                        if(kk != Convert.DBNull)
                        {
                            // The count is inserted as text, so a ClassID with no Class row makes
                            // this update change nothing.
                            Comm.CommandText = "Update Class set StuCount = "+kk.ToString()+"  where ClassID = " + ClassID;
                            Comm.ExecuteNonQuery();
                        }
                        myTrans.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        myTrans.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        ThisConnection.Close();
                    }
                }
            }
            #endregion
        }
    }
}
