using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 教室
        /// <summary>
        /// 教室表
        /// </summary>
        public class Classroom
        {
            /// <summary>
            /// 新建教室
            /// </summary>
            public static bool InsertClassroomTran(string ClassroomName, int Seating, int SchoolID)
            {
                return RunTran(Comm => InsertRow(Comm, "Classroom", "ClassroomName,Seating,SchoolID,Orders", ClassroomName, Seating, SchoolID, GetMaxID(Comm, "Classroom", "ClassroomID") + 1) > 0);
            }

            /// <summary>
            /// 修改教室；名称改了时一并改各处的教室名（Constraint.UpdateClassroom）
            /// </summary>
            public static bool UpdateClassroomTran(string ClassroomName, int Seating, int SchoolID, int LockState, int ClassroomID)
            {
                return RunTran(Comm =>
                {
                    Constraint.UpdateClassroom(Comm, ClassroomID, ClassroomName);
                    return UpdateRow(Comm, "Classroom", "ClassroomName,Seating,SchoolID,LockState", "ClassroomID", ClassroomName, Seating, SchoolID, LockState, ClassroomID) > 0;
                });
            }

            /// <summary>
            /// 删除教室；已有班级或排课用它时不能删除
            /// </summary>
            public static bool DeleteClassroomTran(int ClassroomID)
            {
                return RunTran(Comm =>
                {
                    if (GetCount(Comm, "Class", "ClassroomID", ClassroomID) > 0 || GetCount(Comm, "LessonTime", "ClassroomID", ClassroomID) > 0)
                        throw new Exception("该教室已有班级或排课，不能删除。");
                    return exc(Comm, "Delete from Classroom where ClassroomID = @ClassroomID", true, Param("@ClassroomID", OleDbType.Integer, ClassroomID)) > 0;
                });
            }
        }
        #endregion

        #region 收费项目
        /// <summary>
        /// 收费项目表
        /// </summary>
        public class FeeItem
        {
            /// <summary>
            /// 获取收费项目
            /// </summary>
            public static DataTable GetFeeItem(int FeeItemID)
            {
                return Query("Select * from FeeItem where FeeItemID = @FeeItemID", Param("@FeeItemID", OleDbType.Integer, FeeItemID));
            }

            /// <summary>
            /// 新建收费项目
            /// </summary>
            public static bool InsertFeeItemTran(string FeeItemName, decimal Price)
            {
                return RunTran(Comm => InsertRow(Comm, "FeeItem", "FeeItemName,Price,Orders", FeeItemName, Price, GetMaxID(Comm, "FeeItem", "FeeItemID") + 1) > 0);
            }

            /// <summary>
            /// 修改收费项目
            /// </summary>
            public static bool UpdateFeeItemTran(string FeeItemName, decimal Price, int LockState, int FeeItemID)
            {
                return RunTran(Comm => UpdateRow(Comm, "FeeItem", "FeeItemName,Price,LockState", "FeeItemID", FeeItemName, Price, LockState, FeeItemID) > 0);
            }

            /// <summary>
            /// 删除收费项目；已有消费明细（ProductType 2）用它时不能删除
            /// </summary>
            public static bool DeleteFeeItemTran(int FeeItemID)
            {
                return RunTran(Comm =>
                {
                    if (getInt(Comm, "Select count(*) from BillItem where ProductType = 2 and ProductID = @FeeItemID", true, Param("@FeeItemID", OleDbType.Integer, FeeItemID)) > 0)
                        throw new Exception("该收费项目已有消费记录，不能删除。");
                    return exc(Comm, "Delete from FeeItem where FeeItemID = @FeeItemID", true, Param("@FeeItemID", OleDbType.Integer, FeeItemID)) > 0;
                });
            }
        }
        #endregion

        #region 消费明细
        /// <summary>
        /// 消费明细表
        /// </summary>
        public class BillItem
        {
            /// <summary>
            /// 账单的第一条消费明细；账单没有明细时抛出异常
            /// </summary>
            public static DataRow GetBillItem(long BillID)
            {
                DataTable dt = Query("Select * from BillItem where BillID = @BillID order by BillItemID", Param("@BillID", OleDbType.BigInt, BillID));
                if (dt.Rows.Count == 0) throw new Exception(string.Format("账单{0}没有消费明细。", BillID));
                return dt.Rows[0];
            }

            /// <summary>
            /// 修改消费明细的利润与备注
            /// </summary>
            public static bool UpdateBillItemTran(decimal Profit, string Remark, int BillItemID)
            {
                return RunTran(Comm => UpdateRow(Comm, "BillItem", "Profit,Remark", "BillItemID", Profit, Remark, BillItemID) > 0);
            }
        }
        #endregion
    }
}
