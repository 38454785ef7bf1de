/*
 * Applies a lesson-fee formula to chosen classes for one month. First load fills the year, month,
 * school and user lists and shows the parameter row for the current formula. Search loads matching
 * classes into lbxAllClass. Add and Del move entries between lbxAllClass and lbxSelectClass. Save
 * builds a fee table from the selected class IDs with CreateLessonFee, then passes it to the
 * SetLessonFee overload chosen by the formula index. Rows 0 to 5 of tbF must line up with
 * ddlFormula's indexes 0 to 5.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using System.Web.Configuration;

namespace VELLEREN.Finance
{
    /// <summary>
    /// 修改课酬类。
    /// </summary>
    public partial class EditLesson : autoUserInfo
    {
        #region PageLoad

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_财务统计);
            if (!IsPostBack)
            {
                int year = cDateTime.Now.Year;
                // The loop adds twenty years centred on the current one. i = 0 gives year - 10 and
                // i = 19 gives year + 9, and the current year is then preselected.
                for (int i = 0; i < 20; i++)
                {
                    ddlYear.Items.Add((year - 10 + i).ToString());
                }
                swq.Web.Selected(ddlYear, year);
                swq.Web.Selected(ddlMonth, cDateTime.Now.Month);

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                // Teacher and assistant lists are filled with identical arguments. The
                // "IsTeacher=1" filter is passed only when swq.FilterUsers is true; otherwise the
                // filter is an empty string.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, (swq.FilterUsers ? "IsTeacher=1" : ""), " ");
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, (swq.FilterUsers ? "IsTeacher=1" : ""), " ");
                ddlSchool.DataBind();
                ddlTeacher.DataBind();
                ddlAssistant.DataBind();

                // The handler is called directly because no change event fires on first load.
                // Without it, the tbF rows would not be narrowed to the current formula's row.
                ddlFormula_SelectedIndexChanged(ddlFormula, new EventArgs());
            }
        }

        #endregion

        #region FunctionButton

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            BindClass();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            string ids = swq.Tools.CopySelected(lbxAllClass, lbxSelectClass);
        }

        protected void btnDel_Click(object sender, EventArgs e)
        {
            swq.Tools.CopySelected(lbxSelectClass, lbxAllClass);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Saving requires at least one selected class; otherwise it shows a message and stops.
            if (lbxSelectClass.Items.Count == 0)
            {
                Ann1.Text = "请先选择班级。";
                return;
            }

            // A SelectedIndex of -1 means no formula is chosen, and the method then does nothing
            // and shows nothing.
            if (ddlFormula.SelectedIndex > -1)
            {
                string ids = swq.Tools.GetListValues(lbxSelectClass);

                // The comma-style ID string from lbxSelectClass is used only when StrIntArray
                // accepts it.
                if (swq.Tools.StrIntArray(ids))
                {
                    // The range runs from the first of the chosen month to GetMonthEnd of it. Both
                    // dates are passed as DateTime.ToString text, so their format follows the
                    // current culture.
                    DateTime monthStart = new DateTime(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue), 1);
                    DateTime monthEnd = swq.Tools.GetMonthEnd(monthStart);

                    DataTable dt;
                    // Teacher and assistant go through GetInt here, while BindClass uses int.Parse
                    // on the same lists. The trailing 1 matches BindClass's last argument. A null
                    // table skips the formula step.
                    dt = db.LessonTime.CreateLessonFee(ids, swq.Tools.GetInt(ddlTeacher.SelectedValue), (swq.Tools.GetInt(ddlAssistant.SelectedValue)), monthStart.ToString(), monthEnd.ToString(), int.Parse(ddlLessonType.SelectedValue), 1);

                    if (dt != null)
                    {
                        // Every case passes ddlTo's value plus only its own text boxes. Case 0
                        // puts the two fee amounts before ddlTo, the other cases put ddlTo first,
                        // and case 5 uses SetLessonFee_P.
                        switch (ddlFormula.SelectedIndex)
                        {
                            case 0: //固定课时的课酬
                                db.LessonTime.SetLessonFee(dt, swq.Tools.GetDecimal(tbxLessonFee.Text), swq.Tools.GetDecimal(tbxTALessonFee.Text), int.Parse(ddlTo.SelectedValue));
                                break;
                            case 1:
                                db.LessonTime.SetLessonFee(dt, int.Parse(ddlTo.SelectedValue));
                                break;
                            case 2: //每次课的课酬
                                db.LessonTime.SetLessonFee(dt, int.Parse(ddlTo.SelectedValue), swq.Tools.GetDecimal(tbxOneC.Text));
                                break;
                            case 3: //梯度1
                                db.LessonTime.SetLessonFee(dt, int.Parse(ddlTo.SelectedValue), swq.Tools.GetInt(tbxA.Text), swq.Tools.GetInt(tbxB.Text), swq.Tools.GetDecimal(tbxC.Text));
                                break;
                            case 4: //梯度2
                                db.LessonTime.SetLessonFee(dt, int.Parse(ddlTo.SelectedValue), swq.Tools.GetInt(tbxC0.Text), swq.Tools.GetDecimal(tbxC1.Text), swq.Tools.GetDecimal(tbxC2.Text), swq.Tools.GetDecimal(tbxC3.Text));
                                break;
                            case 5: //按科目课酬 
                                db.LessonTime.SetLessonFee_P(dt, int.Parse(ddlTo.SelectedValue), swq.Tools.GetDecimal(tbxP.Text));
                                break;
                        }
                    }
                }

                Ann1.Text = "执行成功。";
            }
        }

        protected void ddlFormula_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All six rows are hidden first, then only the row whose index equals the selected
            // formula is shown. This needs tbF to have at least six rows and a selection to exist.
            tbF.Rows[0].Visible = false;
            tbF.Rows[1].Visible = false;
            tbF.Rows[2].Visible = false;
            tbF.Rows[3].Visible = false;
            tbF.Rows[4].Visible = false;
            tbF.Rows[5].Visible = false;

            tbF.Rows[ddlFormula.SelectedIndex].Visible = true;
        }

        #endregion

        private void BindClass()
        {
            // The month range is built the same way as in btnSave_Click. School, teacher,
            // assistant and lesson type must hold numeric values, because int.Parse throws
            // otherwise. The values 0 and -1 are passed as they stand.
            DateTime monthStart = new DateTime(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue), 1);
            DateTime monthEnd = swq.Tools.GetMonthEnd(monthStart);
            lbxAllClass.DataSource = db.Class.GetClass(
                int.Parse(ddlSchool.SelectedValue),
                int.Parse(ddlTeacher.SelectedValue),
                int.Parse(ddlAssistant.SelectedValue),
                0,
                -1,
                monthStart.ToString(),
                monthEnd.ToString(),
                int.Parse(ddlLessonType.SelectedValue),
                1);
            lbxAllClass.DataBind();
        }

    }
}
