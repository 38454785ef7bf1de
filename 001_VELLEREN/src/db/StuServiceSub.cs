/*
 * Records, edits and deletes the ledger rows of a student's service, and keeps the service's
 * remaining amount in step with them. Inserting and deleting each run inside one RunTran block on
 * a shared command. The ledger row is written or removed first, then Apply changes
 * StuService.Amount by the opposite sign. A SubType 0 entry also overwrites the service's
 * NextPrice and, when a valid date is given, its EndDate. Deleting an entry restores only the
 * amount, not those two fields.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 学员服务流水
        /// <summary>
        /// 学员服务的流水：SubType 0 为退回（退费：减数量、改续费单价与到期日），其它为消耗（减数量）
        /// </summary>
        public class StuServiceSub
        {
            /// <summary>
            /// 按流水减去按次服务（QType 1）的数量（Sign 为 1 记入，-1 冲回）；按时段的服务没有数量
            /// </summary>
            static void Apply(OleDbCommand Comm, int StuServiceID, int SubType, decimal Amount, int Sign)
            {
                // The change applied is -Sign × Amount, so entering 3 (Sign 1) adds -3 and
                // reversing it (Sign -1) adds +3. Rows whose QType is not 1 match nothing and stay
                // unchanged.
                exc(Comm, "Update StuService set Amount = Amount + @Amount where StuServiceID = @StuServiceID and QType = 1", true,
                    Param("@Amount", OleDbType.Currency, -Sign * Amount), Param("@StuServiceID", OleDbType.Integer, StuServiceID));
            }

            /// <summary>
            /// 记一笔服务流水
            /// </summary>
            public static void InsertStuServiceSubTran(int StuServiceID, int SubType, decimal Amount, decimal NextPrice, string DateAndTime, string EndDate, string Remark, int UserID, string TrueName, int PostSchoolID, string PostSchoolName)
            {
                RunTran(Comm =>
                {
                    InsertRow(Comm, "StuServiceSub", "StuServiceID,SubType,Amount,NextPrice,DateAndTime,EndDate,Remark,UserID,TrueName,PostSchoolID,PostSchoolName,InsertTime",
                        StuServiceID, SubType, Amount, NextPrice, DateAndTime, EndDate, Remark, UserID, TrueName, PostSchoolID, PostSchoolName, DateTime.Now);
                    // Runs on the same Comm as the insert, so the ledger row and the amount change
                    // happen inside one RunTran call.
                    Apply(Comm, StuServiceID, SubType, Amount, 1);
                    DateTime end;
                    if (SubType == 0)
                    {
                        exc(Comm, "Update StuService set NextPrice = @NextPrice where StuServiceID = @StuServiceID", true,
                            Param("@NextPrice", OleDbType.Currency, NextPrice), Param("@StuServiceID", OleDbType.Integer, StuServiceID));
                        // An empty or unparsable EndDate skips only the EndDate update. NextPrice
                        // has already been written above.
                        if (DateTime.TryParse(EndDate, out end))
                            exc(Comm, "Update StuService set EndDate = @EndDate where StuServiceID = @StuServiceID", true,
                                Param("@EndDate", OleDbType.DBTimeStamp, end), Param("@StuServiceID", OleDbType.Integer, StuServiceID));
                    }
                    return true;
                });
            }

            /// <summary>
            /// 修改流水的日期、备注与所在校区
            /// </summary>
            public static bool UpdateStuServiceSubTran(string DateAndTime, string Remark, int PostSchoolID, string PostSchoolName, int StuServiceSubID)
            {
                // Returns true only when UpdateRow reports at least one changed row. SubType and
                // Amount cannot be changed here, so the service amount needs no adjustment.
                return RunTran(Comm => UpdateRow(Comm, "StuServiceSub", "DateAndTime,Remark,PostSchoolID,PostSchoolName", "StuServiceSubID", DateAndTime, Remark, PostSchoolID, PostSchoolName, StuServiceSubID) > 0);
            }

            /// <summary>
            /// 删除流水，服务的数量随之冲回
            /// </summary>
            public static bool DeleteStuServiceSubTran(int StuServiceSubID)
            {
                return RunTran(Comm =>
                {
                    // The row is read before it is deleted because its service, type and amount
                    // are needed to reverse it. An unknown ID returns false and changes nothing.
                    System.Collections.Generic.List<object> v = getValues(Comm, "Select StuServiceID, SubType, Amount from StuServiceSub where StuServiceSubID = @ID", true, Param("@ID", OleDbType.Integer, StuServiceSubID));
                    if (v.Count == 0) return false;
                    exc(Comm, "Delete from StuServiceSub where StuServiceSubID = @ID", true, Param("@ID", OleDbType.Integer, StuServiceSubID));
                    // Sign -1 adds the amount back to a QType 1 service. NextPrice and EndDate set
                    // by a SubType 0 entry keep their new values.
                    Apply(Comm, Convert.ToInt32(v[0]), Convert.ToInt32(v[1]), Convert.ToDecimal(v[2]), -1);
                    return true;
                });
            }
        }
        #endregion
    }
}
