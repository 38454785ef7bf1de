/*
 * Quantity editor that opens in edit mode and carries the id of the class enrolment being changed
 * in ViewState.
 */
using System;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 修改已有报班的计量（课时数、到期日），默认为编辑模式
    /// </summary>
    public partial class EditQuantifiedCol : QuantifiedCol
    {
        /// <summary>
        /// 所改的报班编号
        /// </summary>
        public int StuClassID
        {
            // Reads 0 until a value has been set.
            get { return ViewState["StuClassID"] is int ? (int)ViewState["StuClassID"] : 0; }
            set { ViewState["StuClassID"] = value; }
        }

        public EditQuantifiedCol()
        {
            IsEdit = true;
        }
    }
}
