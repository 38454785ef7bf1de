/*
 * Ties the bill item named by BillItemID to one of the student's class enrolments for the
 * ProductID in the query, and sets the lessons or expiry that enrolment gets. Page_Load reads the
 * bill item once and keeps its unit, amount, total and service end in ViewState. Choosing a class
 * in ddlClass loads that enrolment and fills EditQuantifiedCol1 from both the enrolment and the
 * stored bill values. btnSubmit validates the editor and calls StuClassManager.ReStuClassTran.
 * Each ddlClass value packs three ids separated by $, and every handler splits them back out.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using static VELLEREN.swq;
using VELLEREN.Kernel;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Register
{
    public partial class EditStuClass : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Register and any unrecognised module type share the default branch; only Affairs
            // checks the other permission group and sets the other title.
            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员选班登记);
                    this.Title = "选班办理-客服";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_选班处理);
                    this.Title = "选班办理-教务";
                    break;
            }
            

            col_Header1.SelectedModule = User_Col.Module.kefu;
            col_StuControlPanel1.SelectedButton = User_Col.ControlPanelButtons.xuanban;
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                // The default of 2 is later parsed and passed as the first argument to
                // ReStuClassTran.
                ddlContinueReg.SelectedValue = "2";
                Bind(true);
                // The bill row is read only here. Its values go into ViewState because
                // ddlClass_SelectedIndexChanged and btnSubmit_Click run on later postbacks and
                // read them back.
                int billItemID = int.Parse(Request.QueryString["BillItemID"]);
                DataTable billInfo = db.Bill.GetBillItem(billItemID);
                decimal billPrice = (decimal)billInfo.Rows[0]["UnitPrice"];
                decimal billAmount = (decimal)billInfo.Rows[0]["Amount"];
                decimal billDiscount = (decimal)billInfo.Rows[0]["Discount"];
                object ServiceEnd = billInfo.Rows[0]["ServiceEnd"];
                int unitID = (int)billInfo.Rows[0]["UnitID"];
                string unitName = (string)billInfo.Rows[0]["UnitName"];
                ViewState["UnitID"] = unitID;
                ViewState["UnitName"] = unitName;
                ViewState["Amount"] = billAmount;
                // allPrice is unit price times amount plus discount; for example, 100 × 10 + 50 =
                // 1050.
                ViewState["allPrice"] = (billPrice * billAmount) + billDiscount;
                ViewState["ServiceEnd"] = ServiceEnd;
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // Binding the whole page fills ddlUser along with the other data-bound controls.
                DataBind();
            }
        }
        /// <summary>
        /// Rebuilds ddlClass from the student's classes for the ProductID. On later calls,
        /// normalState comes from ddlScState.
        /// </summary>
        private void Bind(bool normalState)
        {
            ddlClass.Items.Clear();
            DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]),
                int.Parse(Request.QueryString["StudentID"]), normalState);
            // The placeholder value 0 has no $ parts, so submitting it fails the three-part check,
            // and selecting it hides the editor.
            ddlClass.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
            foreach (DataRow dr in dt.Rows)
            {
                // The value has the form ClassID$StuClassID$ClassType, such as 12$345$1, and
                // handlers read indexes 0, 1 and 2 of its split. The text shows the class id, the
                // start date as MM-dd, the name and the time rule.
                ddlClass.Items.Add(new ListItem(
                    dr["ClassID"] + "\0 [" + Convert.ToDateTime(dr["StartDate"]).ToString("MM-dd") + "," + dr["ClassName"] + "," + dr["TimeRule"] + "]",
                    dr["ClassID"] + "$" + dr["StuClassID"] + "$" + dr["ClassType"]));
            }
        }


        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            int unitID = (int)ViewState["UnitID"];
            Message Msg = new Message();
            Msg.Mobile = true;
                // A Number enrolment needs a positive lesson value unless lessons are synced with
                // the class. A Time enrolment needs an expiry date unless time is synced.
                if (EditQuantifiedCol1.UIQuantifiedType == QType.Number)
                {
                    if (EditQuantifiedCol1.LessonValue <= 0 && !EditQuantifiedCol1.colSyncClassLessons.Checked)
                    {
                        Msg.Add("请选择课时。");
                    }
                }
                if (EditQuantifiedCol1.UIQuantifiedType == QType.Time)
                {
                    if (EditQuantifiedCol1.colExpiryDate.Text.Trim() == "" && !EditQuantifiedCol1.colSyncClassTime.Checked)
                    {
                        Msg.Add("请选择到期时间。");
                    }
                }
            // Fewer than three $ parts means nothing or the placeholder is selected.
            if (ddlClass.SelectedItem == null || ddlClass.SelectedItem.Value.Split('$').Length < 3)
                Msg.Add("请选择班级。");
            if (Msg.CallValidate())
            {
                int ClassID = int.Parse(ddlClass.SelectedItem.Value.Split('$')[0]);
                int StuClassID = int.Parse(ddlClass.SelectedItem.Value.Split('$')[1]);
                int ClassType = int.Parse(ddlClass.SelectedItem.Value.Split('$')[2]);
                QType qType = EditQuantifiedCol1.UIQuantifiedType;
                decimal Number = EditQuantifiedCol1.LessonValue;
                // GetDayMaxTime moves the chosen date to the end of its day before AllowDBNull
                // prepares it for the database.
                object EndDate = swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(EditQuantifiedCol1.DateValue));
                // The sync-time checkbox is passed as 1 or 0. The StuClassID from the selected
                // item and the BillItemID from the query name the records the transaction works
                // on.
                StuClassManager.ReStuClassTran(
                  int.Parse(ddlContinueReg.SelectedValue),
                  Number,
                 EndDate,
                     EditQuantifiedCol1.colSyncClassTime.Checked?1:0
                     ,StuClassID, int.Parse(Request.QueryString["BillItemID"])
                     );
                // Once the transaction returns, navigation goes through swq.Web.Goto with the
                // GetUrl query value.
                swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
            }
        }

        /// <summary>
        /// Loads the class by the StuClassID part of the selected value and binds fvClass.
        /// ClassType, StuCount, PlanCount and ClassName are stored in ViewState only when a row
        /// comes back.
        /// </summary>
        private void ClassInfo()
        {
            DataTable dt = db.StuClass.GetClass(swq.Tools.GetInt(ddlClass.SelectedItem.Value.Split('$')[1]));
            fvClass.DataSource = dt;
            fvClass.DataBind();

            if (dt.Rows.Count > 0)
            {
                ViewState["ClassType"] = (int)dt.Rows[0]["ClassType"];
                ViewState["StuCount"] = (int)dt.Rows[0]["StuCount"];
                ViewState["PlanCount"] = (int)dt.Rows[0]["PlanCount"];
                ViewState["ClassName"] = dt.Rows[0]["ClassName"].ToString();
            }
        }
        protected void ddlClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The placeholder parses to 0 and sends control to the branch that hides the editor.
            if (ddlClass.SelectedItem != null && swq.Tools.GetInt(ddlClass.SelectedItem.Value.Split('$')[0]) != 0)
            {
                ClassInfo();
                int StuClassID = int.Parse(ddlClass.SelectedItem.Value.Split('$')[1]);
                DataTable dtStuClass = db.StuClass.GetStuClass(StuClassID, KeyName.StuClassID);
                if (dtStuClass.Rows.Count > 0)
                {
                    // When the stored QType differs from UnitID, two repair updates run and then
                    // an exception is thrown. Nothing below runs in that case, so the user has to
                    // select again.
                    if ((int)dtStuClass.Rows[0]["QType"] != (int)dtStuClass.Rows[0]["UnitID"])
                    {
                        db.StuClass.UpdateLastBillItemID(StuClassID);
                        db.StuClass.UpdateStuClassQType(StuClassID);
                        throw new Exception("发现异常数据，系统已自动修复，请重试操作。");
                    }
                    int unitID = (int)ViewState["UnitID"];
                    string unitName = (string)ViewState["UnitName"];
                    decimal Amount = (decimal)ViewState["Amount"];
                    object ServiceEnd = ViewState["ServiceEnd"];
                    // The editor is filled from the enrolment row and the bill values stored in
                    // Page_Load. ClassType is read from ViewState, which relies on ClassInfo
                    // having found a row.
                    EditQuantifiedCol1.Visible = true;
                    EditQuantifiedCol1.UIQuantifiedType = (QType)(int)dtStuClass.Rows[0]["QType"];
                    EditQuantifiedCol1.ClassType = (int)ViewState["ClassType"];
                    EditQuantifiedCol1.UnitID = unitID;
                    EditQuantifiedCol1.UnitName = unitName;
                    EditQuantifiedCol1.Amount = Amount;
                    EditQuantifiedCol1.StuClassID = StuClassID;
                    // Any nonzero sync flag checks its box.
                    EditQuantifiedCol1.colSyncClassLessons.Checked = (int)dtStuClass.Rows[0]["SyncClassLessons"] == 0 ? false : true;
                    EditQuantifiedCol1.colSyncClassTime.Checked = (int)dtStuClass.Rows[0]["SyncClassTime"] == 0 ? false : true;
                    EditQuantifiedCol1.colMaxLessons.Text = dtStuClass.Rows[0]["Lessons"].ToString();
                    // The bill's ServiceEnd is shown when it is a date; otherwise the enrolment's
                    // ExpiryDate is shown.
                    EditQuantifiedCol1.colValidDate.Text = ServiceEnd is DateTime ? ServiceEnd.ToString() : dtStuClass.Rows[0]["ExpiryDate"].ToString();
                    // For any unit other than 2, the lesson box is fixed to the billed amount and
                    // disabled.
                    if ((int)ViewState["UnitID"] == 2)
                    { }
                    else
                    {
                        EditQuantifiedCol1.colLessons.Text = Amount.ToString();
                        EditQuantifiedCol1.colLessons.Enabled = false;
                    }

                    EditQuantifiedCol1.DataBind();
                }
            }
            else
            {
                this.EditQuantifiedCol1.Visible = false;
            }
        }
        protected void ddlScState_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the list with the parsed state, which clears the old items and leaves the
            // placeholder selected.
            Bind(bool.Parse(ddlScState.SelectedValue));
        }
    }
}
