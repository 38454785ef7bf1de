/*
 * Adds or edits a student's fee item, a dated service period bought through a bill item. Without
 * StuFeeItemID in the query string it runs in add mode. The bill item's product, price, amount and
 * unit are shown and kept in ViewState, and SetDate proposes dates and a renewal price for a new
 * item or for extending the existing one. With StuFeeItemID it loads that record for editing after
 * a check against its post school. btnSave_Click checks the price, entry user and post school,
 * then inserts or updates the item and redirects.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using static VELLEREN.db;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class PostStuFeeItem : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);

            // Without this permission the entry time is shown but cannot be changed.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }

            // The calendar setup and the onfocus handlers sit outside the IsPostBack check, so
            // they run on every request.
            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                ddlPostSchool.DataSource =  swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataBind();

                if (Request.QueryString["StuFeeItemID"] == null)
                {
                    DataTable dt = Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"]));
                    if (dt.Rows.Count > 0)
                    {
                        labFeeItemName.Text = dt.Rows[0]["ProductName"].ToString();
                        labUnitPrice.Text = ((decimal)dt.Rows[0]["UnitPrice"]).ToString("c2") ;
                        labAmount.Text = dt.Rows[0]["Amount"].ToString() + dt.Rows[0]["UnitName"].ToString();
                        // ViewState keeps the bill item values across postbacks. SetDate reads
                        // FeeItemID, Amount and UnitName, and NextPrice becomes the proposed
                        // renewal price with two decimals, so 120 becomes "120.00".
                        ViewState["FeeItemID"] = (int)dt.Rows[0]["ProductID"];
                        ViewState["Amount"] = Convert.ToInt32(dt.Rows[0]["Amount"]);
                        ViewState["UnitPrice"] = (decimal)dt.Rows[0]["UnitPrice"];
                        ViewState["UnitName"] = dt.Rows[0]["UnitName"].ToString();
                        ViewState["NextPrice"] = swq.Tools.GetDecimal(dt.Rows[0]["UnitPrice"]).ToString("f2");
                    }

                    // Defaults the entry time to now. SetDate replaces it when the student already
                    // has an item for this product.
                    tbxDateAndTime.Text = DateTime.Now.ToString();
                    // The new-or-renew choice only appears in add mode.
                    trType.Visible = true;
                    // Both branches of SetDate cast UnitName and Amount from ViewState, so this
                    // call needs the bill item row found above.
                    SetDate();
                    
                }
                else
                {
                    DataTable dt = db.StuFeeItem.GetStuFeeItem(int.Parse(Request.QueryString["StuFeeItemID"]));
                    if (dt.Rows.Count > 0)
                    {
                        // Edit mode checks permission against the record's post school before any
                        // of its values reach the form.
                        CallPurview(0, (int)dt.Rows[0]["PostSchoolID"], null);
                        swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"]);
                        tbxStartDate.Text = swq.Tools.DateFormat(dt.Rows[0]["StartDate"],"d");
                        tbxEndDate.Text = swq.Tools.DateFormat(dt.Rows[0]["EndDate"], "d");
                        tbxAmount.Text = dt.Rows[0]["Amount"].ToString();
                        tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                        tbxNextPrice.Text = swq.Tools.GetDecimal(dt.Rows[0]["NextPrice"]).ToString("f2");
                        tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"]);
                        swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"]);
                        // The fee item name, unit price and FeeItemID come from the record's own
                        // bill item, not from the query string.
                        DataTable bdt = Bill.GetBillItem((int)dt.Rows[0]["BillItemID"]);
                        if (bdt.Rows.Count > 0)
                        {
                            labFeeItemName.Text = bdt.Rows[0]["ProductName"].ToString();
                            labUnitPrice.Text = bdt.Rows[0]["UnitPrice"].ToString();
                            ViewState["FeeItemID"] = (int)bdt.Rows[0]["ProductID"];
                        }
                    }
                }
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            if (swq.Tools.GetDecimal(tbxNextPrice.Text) <= 0)
            {
                message.Add("请正确输入续费金额。");
            }

            if (ddlUser.SelectedValue == "0")
            {
                message.Add(Rs.Messages.请选择录入员);
            }

            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                message.Add(Rs.Messages.请选择报名点);
            }
            if (message.CallValidate())
            {
                // An insert happens only in add mode with option 0 chosen. In add mode with option
                // 1, the student's existing item for this product is looked up and updated in
                // place. In edit mode the record named by StuFeeItemID is updated.
                if (Request.QueryString["StuFeeItemID"] == null && rblType.SelectedValue == "0")
                {
                    // ProductID, BillItemID and StudentID must all be present and numeric. The
                    // student's name is read from Student by id and passed with the item.
                    db.StuFeeItem.InsertStuFeeItemTran(int.Parse(Request.QueryString["ProductID"]),
                      int.Parse(Request.QueryString["BillItemID"]),
              int.Parse(Request.QueryString["StudentID"]),
              db.GetValue("Student","StudentName","StudentID",int.Parse(Request.QueryString["StudentID"])).ToString(),
                                    tbxStartDate.Text.Trim(),
                                    tbxEndDate.Text.Trim(),
                                    swq.Tools.GetInt(tbxAmount.Text),
                                    tbxDateAndTime.Text.Trim(),
                                    swq.Tools.GetDecimal(tbxNextPrice.Text),
                                    tbxRemark.Text.Trim(),
                                    int.Parse(ddlPostSchool.SelectedValue),
                                    ddlPostSchool.SelectedItem.Text,
                                    ddlUser.SelectedItem.Text,
                                   int.Parse(ddlUser.SelectedValue));
                    // After an insert the user is sent on with the GetUrl query value.
                    swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
                }
                else
                {
                    int id = 0;
                    if (Request.QueryString["StuFeeItemID"] == null)
                    {
                        // Renewal in add mode finds the id of this student's existing item for the
                        // product.
                        id = db.StuFeeItem.GetStuFeeItemID(int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]));
                    }
                    else
                    {
                        id = int.Parse(Request.QueryString["StuFeeItemID"]);
                    }

                    // Here BillItemID is read with GetInt, while the insert path uses int.Parse.
                    db.StuFeeItem.UpdateStuFeeItemTran(swq.Tools.GetInt(Request.QueryString["BillItemID"]),
                                    tbxStartDate.Text.Trim(),
                                    tbxEndDate.Text.Trim(),
                                    swq.Tools.GetInt(tbxAmount.Text),
                                    tbxDateAndTime.Text.Trim(),
                                    swq.Tools.GetDecimal(tbxNextPrice.Text),
                                    tbxRemark.Text.Trim(),
                                    int.Parse(ddlPostSchool.SelectedValue),
                                    ddlPostSchool.SelectedItem.Text,
                                    ddlUser.SelectedItem.Text,
                                   int.Parse(ddlUser.SelectedValue),
                                   id);
                    swq.Web.InsertSysLog(UserEvent.Update);
                    // After an update the user goes back to this student's fee item list.
                    swq.Web.Goto("StuFeeItem.aspx?StudentID=" + Request.QueryString["StudentID"]);
                }
            }
        }


        /// <summary>
        /// Moves date forward by Amount units of UnitName. 年 adds years, 月 adds months, 季 adds
        /// three months per unit, 周 adds seven days per unit and 天 adds days. Any other unit
        /// returns the date unchanged. For example, Amount 2 with 季 adds 6 months, and Amount 3
        /// with 周 adds 21 days.
        /// </summary>
        private DateTime GetDate(DateTime date,string UnitName,int Amount)
        {
            switch (UnitName)
            {
                case "年":
                    date = date.AddYears(Amount);
                    break;
                case "月":
                    date = date.AddMonths(Amount);
                    break;
                case "季":
                    date = date.AddMonths(3 * Amount);
                    break;
                case "周":
                    date = date.AddDays(7 * Amount);
                    break;
                case "天":
                    date = date.AddDays(Amount);
                    break;
            }
            return date;
        }
        /// <summary>
        /// Proposes the period and price, and does so only in add mode. If the student has no item
        /// for this product, option 0 is chosen, the period runs from today for Amount units of
        /// UnitName, and the bill item's price is proposed. Otherwise option 1 is chosen: the start
        /// date stays, the end moves on by the same span, and the stored time, price, remark,
        /// school and user are copied in.
        /// </summary>
        protected void SetDate()
        {
            if (Request.QueryString["StuFeeItemID"]==null)
            {
                DataTable dt = db.StuFeeItem.GetStuFeeItem(int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]));
                if (dt.Rows.Count == 0)
                {
                    dt = FeeItem.GetFeeItem((int)ViewState["FeeItemID"]);
                    rblType.SelectedValue = "0";
                    tbxStartDate.Text = DateTime.Now.ToString("d");
                    DateTime enddate = GetDate(DateTime.Now, ViewState["UnitName"].ToString(),(int)ViewState["Amount"]);
                    tbxEndDate.Text = enddate.ToString("d");
                    tbxNextPrice.Text = ViewState["NextPrice"].ToString();
                }
                else
                {
                    // The new end is counted from the stored end date, not from today, so a
                    // renewal follows the current period without a gap.
                    DateTime enddate = (DateTime)dt.Rows[0]["EndDate"];
                    enddate = GetDate(enddate, ViewState["UnitName"].ToString(), (int)ViewState["Amount"]);
                    rblType.SelectedValue = "1";
                    tbxStartDate.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("d");
                    tbxEndDate.Text = enddate.ToString("d");
                    tbxDateAndTime.Text = dt.Rows[0]["DateAndTime"].ToString();
                    tbxNextPrice.Text = swq.Tools.GetDecimal(dt.Rows[0]["NextPrice"]).ToString("f2");
                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlPostSchool, dt.Rows[0]["PostSchoolID"]);
                    swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"]);
                }
            }   
        }      
    }
}
