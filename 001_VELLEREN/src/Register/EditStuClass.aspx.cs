/*
 * Assigns one purchased bill item to a class for a student and sets how the purchase is counted.
 * The first GET caches the bill item's unit, amount, total and service end in ViewState and fills
 * ddlClass. Choosing a class reloads the student-class record, may repair it, and configures
 * EditQuantifiedCol1 from both sources. Submitting validates the editor and the class choice, then
 * hands everything to Kernel.StuClassManager.ReStuClassTran. Each ddlClass value has the form
 * ClassID$StuClassID$ClassType and every handler splits it on '$', so Bind and the other methods
 * depend on that format.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
	public class EditStuClass:autoUserInfo
	{
 
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.DropDownList ddlClass;
		protected System.Web.UI.WebControls.DropDownList ddlScState;
		protected UserCol.EditQuantifiedCol EditQuantifiedCol1;
		protected System.Web.UI.WebControls.DropDownList ddlContinueReg;
		protected System.Web.UI.WebControls.DropDownList ddlUser;
		protected System.Web.UI.WebControls.Button btnSubmit;
		protected System.Web.UI.WebControls.FormView fvClass;

		protected void Page_Load(object sender, EventArgs e)
		{
			// ModuleType picks both the permission checks and the page title; any module other
			// than Affairs falls through to the Register checks.
			switch (this.ModuleType)
			{
				case ModuleType.Affairs:
					CallPurviewGroup(PurviewGroup.教务管理权限);
					CallPurview(Purviews.教务_教务_选班处理);
					Title = "选班办理-教务";
					break;
				case ModuleType.Register:
				default:
					CallPurviewGroup(PurviewGroup.咨询报名权限);
					CallPurview(Purviews.客服_前台文员_学员选班登记);
					Title = "选班办理-客服";
					break;
			}
			
			JScript.wpCalendar();
			if (!IsPostBack)
			{
				// On the first request the query must carry BillItemID, ProductID and StudentID;
				// int.Parse throws if one is missing, and Rows[0] throws if the bill item does not
				// exist.
				ddlContinueReg.SelectedValue = "2";
				Bind(true);
				int BillItemID = int.Parse(Request.QueryString["BillItemID"]);
				DataTable dtBillItem = db.Bill.GetBillItem(BillItemID);
				decimal UnitPrice = (decimal)dtBillItem.Rows[0]["UnitPrice"];
				decimal Amount = (decimal)dtBillItem.Rows[0]["Amount"];
				decimal Discount = (decimal)dtBillItem.Rows[0]["Discount"];
				object ServiceEnd=dtBillItem.Rows[0]["ServiceEnd"];//到课时或到期时间

				int intUnitID = (int)dtBillItem.Rows[0]["UnitID"];//购买单位
				string strUnitName = (string)dtBillItem.Rows[0]["UnitName"];//购买单位

				ViewState["UnitID"] = intUnitID;//购买单位
				ViewState["UnitName"] = strUnitName;//购买单位
				ViewState["Amount"] = Amount;//购买数量
				// Example: UnitPrice 100, Amount 10 and Discount 50 give 1050, because Discount is
				// added as stored.
				ViewState["allPrice"] = UnitPrice * Amount + Discount;//总金额
				ViewState["ServiceEnd"]=ServiceEnd;//到课时或到期时间
				
				// Page-level DataBind runs after ViewState is filled and binds ddlUser together
				// with the other data-bound controls.
				ddlUser.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetUsers(),Rs.Strings.请选择);
				DataBind();
			}
		}

        /// <summary>
        /// Rebuilds ddlClass from scratch for the query's product and student, passing normalState
        /// through to GetStuClass. The placeholder at index 0 has the value "0" with no '$', so it
        /// fails both the three-part check in btnSubmit_Click and the non-zero check in
        /// ddlClass_SelectedIndexChanged.
        /// </summary>
        private void Bind(bool normalState)
        {

            ddlClass.Items.Clear();
            DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["StudentID"]), normalState);
            ddlClass.Items.Add(new ListItem(Rs.Strings.请选择,"0"));
            foreach (DataRow dr in dt.Rows)
            {
                // Example value: ClassID 12, StuClassID 345 and ClassType 1 give "12$345$1". The
                // text starts with the ClassID, followed by the start date as MM-dd, the class
                // name and the time rule.
                ddlClass.Items.Add(new ListItem(
                    dr["ClassID"].ToString() + ("\0 [" + Convert.ToDateTime(dr["StartDate"]).ToString("MM-dd") + "," + dr["ClassName"].ToString() + "," + dr["TimeRule"].ToString() + "]"),
                    dr["ClassID"].ToString() + "$" + dr["StuClassID"].ToString() + "$" + dr["ClassType"].ToString()
                    )
                );
            }
        }

		protected void btnSubmit_Click(object sender, EventArgs e)
		{
			int intUnitID=(int)ViewState["UnitID"];//购买单位
			Message msg = new Message();
			// Lesson count and expiry date are each required only for their own QType, and only
			// while the matching sync checkbox is unticked.
			if(EditQuantifiedCol1.UIQuantifiedType==QType.Number)
			{
				if(EditQuantifiedCol1.LessonValue<=0&&!EditQuantifiedCol1.colSyncClassLessons.Checked)
				{
					msg.Add("请选择课时。");
				}
			}
			if (EditQuantifiedCol1.UIQuantifiedType == QType.Time)
			{
				if(EditQuantifiedCol1.colExpiryDate.Text.Trim()==""&&!EditQuantifiedCol1.colSyncClassTime.Checked)
					msg.Add("请选择到期时间。");
			}
			if (ddlClass.SelectedItem == null || ddlClass.SelectedItem.Value.Split('$').Length < 3)
				msg.Add("请选择班级。");
			// All three checks add to one Message, so several errors can show at once before
			// anything is saved.
			if (msg.CallValidate())
			{
				int action = int.Parse(ddlContinueReg.SelectedValue);
				int StuClassID = int.Parse(ddlClass.SelectedItem.Value.Split('$')[0]);
				int StudentStuClassID = int.Parse(ddlClass.SelectedItem.Value.Split('$')[1]);
				int ClassType = int.Parse(ddlClass.SelectedItem.Value.Split('$')[2]);
				QType qType = EditQuantifiedCol1.UIQuantifiedType;//分班类型
				object lesson = EditQuantifiedCol1.LessonValue;//课时
				object myDate = swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(EditQuantifiedCol1.DateValue));


				// The second '$' segment (the student's StuClassID) and BillItemID identify what
				// changes; the sync-time checkbox is passed as 1 or 0.
				Kernel.StuClassManager.ReStuClassTran(action,(decimal)lesson,myDate,EditQuantifiedCol1.colSyncClassTime.Checked?1:0,StudentStuClassID,int.Parse(Request.QueryString["BillItemID"]));


				swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
			}
		}

		/// <summary>
		/// Loads the class for the selected item's second segment into fvClass and copies its type,
		/// student count, planned count and name into ViewState; ddlClass_SelectedIndexChanged
		/// reads ClassType back from there.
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
			if(ddlClass.SelectedItem!=null && swq.Tools.GetInt(ddlClass.SelectedItem.Value.Split('$')[0])!=0)
			{
				ClassInfo();
				int StudentStuClassID=int.Parse(ddlClass.SelectedItem.Value.Split('$')[1]);
				DataTable dt=db.StuClass.GetStuClass(StudentStuClassID,KeyName.StuClassID);
				if(dt.Rows.Count>0)
				{
					// A record whose QType differs from its UnitID counts as inconsistent. Both
					// repair updates run first, then the exception stops this request, so the
					// user's retry sees the repaired row.
					if((int)dt.Rows[0]["QType"]!=(int)dt.Rows[0]["UnitID"])
					{
                        db.StuClass.UpdateLastBillItemID(StudentStuClassID);
                        db.StuClass.UpdateStuClassQType(StudentStuClassID);
						throw new Exception("发现异常数据，系统已自动修复，请重试操作。");
					}
					// These values come from the bill item cached on the first request, not from
					// the selected class.
					int intUnitID = (int) ViewState["UnitID"]; //购买单位
					string strUnitName = (string) ViewState["UnitName"]; //购买单位
					decimal Amount = (decimal) ViewState["Amount"]; //购买数量
					object ServiceEnd = ViewState["ServiceEnd"]; //到课时或到期时间
					EditQuantifiedCol1.Visible = true;
					EditQuantifiedCol1.UIQuantifiedType = (QType) (int) dt.Rows[0]["QType"];
					EditQuantifiedCol1.ClassType = (int) ViewState["ClassType"];
					EditQuantifiedCol1.UnitID = intUnitID;
					EditQuantifiedCol1.UnitName = strUnitName;
					EditQuantifiedCol1.Amount = Amount;
					EditQuantifiedCol1.StuClassID = StudentStuClassID;
					EditQuantifiedCol1.colSyncClassLessons.Checked = ((int) dt.Rows[0]["SyncClassLessons"] == 0 ? 0 : 1) != 0;
					EditQuantifiedCol1.colSyncClassTime.Checked = ((int) dt.Rows[0]["SyncClassTime"] == 0 ? 0 : 1) != 0;
					// Zero or negative lessons show as empty; otherwise trailing zeros are
					// dropped, so 12.5000 shows as 12.5.
					EditQuantifiedCol1.colMaxLessons.Text = (decimal) dt.Rows[0]["Lessons"] <= 0
						                                        ? ""
						                                        : ((decimal) dt.Rows[0]["Lessons"]).ToString("0.####");
					// A DateTime service end from the bill item takes precedence; any other value,
					// such as DBNull, falls back to the class record's ExpiryDate.
					EditQuantifiedCol1.colValidDate.Text = ServiceEnd is DateTime
						                                       ? ServiceEnd.ToString()
						                                       : dt.Rows[0]["ExpiryDate"].ToString();
					// For any unit other than 2, the lesson box is locked to the purchased Amount.
					if ((int) ViewState["UnitID"] != 2)
					{
						EditQuantifiedCol1.colLessons.Enabled = false;
						EditQuantifiedCol1.colLessons.Text = Amount.ToString();
					}
					EditQuantifiedCol1.DataBind();
				}
			}
			else
			{
				EditQuantifiedCol1.Visible = false;
			}
		}

		protected void ddlScState_SelectedIndexChanged(object sender, EventArgs e)
		{
			// ddlScState values must be text that bool.Parse accepts, such as True or False.
			Bind(bool.Parse(ddlScState.SelectedValue));
		}
	}
}
