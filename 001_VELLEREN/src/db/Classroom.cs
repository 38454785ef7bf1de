/*
 * Creates, edits and deletes classroom rows. Each operation runs its checks, the name change in
 * other tables and the row change inside one RunTran call, on the shared command Comm.
 */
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
                // Orders is one more than the current largest ClassroomID, read on the same Comm
                // just before the insert. For example, with IDs up to 7 the new classroom gets
                // Orders 8, so it sorts after the existing ones.
                return RunTran(Comm => InsertRow(Comm, "Classroom", "ClassroomName,Seating,SchoolID,Orders", ClassroomName, Seating, SchoolID, GetMaxID(Comm, "Classroom", "ClassroomID") + 1) > 0);
            }

            /// <summary>
            /// 修改教室；名称改了时一并改各处的教室名（Constraint.UpdateClassroom）
            /// </summary>
            public static bool UpdateClassroomTran(string ClassroomName, int Seating, int SchoolID, int LockState, int ClassroomID)
            {
                return RunTran(Comm =>
                {
                    // Runs before the row update, on the same Comm, so the new name is carried to
                    // other tables within the same RunTran call as the classroom row change.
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
                    // A Class row or a LessonTime row that refers to the ID blocks the delete. The
                    // exception is thrown before the delete statement runs, so no row is removed.
                    if (GetCount(Comm, "Class", "ClassroomID", ClassroomID) > 0 || GetCount(Comm, "LessonTime", "ClassroomID", ClassroomID) > 0)
                        throw new Exception("该教室已有班级或排课，不能删除。");
                    return exc(Comm, "Delete from Classroom where ClassroomID = @ClassroomID", true, Param("@ClassroomID", OleDbType.Integer, ClassroomID)) > 0;
                });
            }
        }
        #endregion
    }
}
