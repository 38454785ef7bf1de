/*
 * Edits which class a student's bill item is assigned to, and how its lessons or expiry are
 * counted. The first load reads the bill item named by BillItemID and keeps its unit, amount and
 * total price in ViewState. Picking a class loads its details and fills the quantity control,
 * suggesting a lesson count from that total price. Submit checks the choices, splits the class
 * item's "ClassID$StuClassID$ClassType" value and saves everything in one transactional update
 * before going back to the student's class list.
 */
#region

using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN.Mobile.User_Col;
using VELLEREN.UserCol;
using System.Data;
using QuantifiedType = VELLEREN.QType;
using Rs = VELLEREN.SafeConverter;

#endregion

namespace VELLEREN.Mobile.Affairs
{
  public partial class EditStuClass : m.autoUserInfo
  { 
    /// <summary>
    /// Permission checks run on every request, before anything is read or bound.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
      CallPurviewGroup(PurviewGroup.教务管理权限);
      CallPurview(Purviews.教务_教务_选班处理);
      col_Header1.SelectedModule = Module.jiaowu;
      col_StuControlPanel1.SelectedButton = ControlPanelButtons.xuanban;
      col_StuControlPanel1.SelectedModule = col_Header1.SelectedModule;

      swq.JScript.wpCalendar();
      if (!IsPostBack)
      {
        ddlContinueReg.SelectedValue = "2";
        // Fills ddlClass with classes in the default state (true); ddlScState later rebinds it
        // with a chosen state.
        Bind(true);
        int BillItemID = Int32.Parse(Request.QueryString["BillItemID"]);
        DataTable dt = db.Bill.GetBillItem(BillItemID);
        decimal UnitPrice = (decimal)dt.Rows[0]["UnitPrice"];
        int Amount = (int)dt.Rows[0]["Amount"];
        decimal Favorable = (decimal)dt.Rows[0]["Favorable"];
        int UnitID = (int)dt.Rows[0]["UnitID"];
        string UnitName = (string)dt.Rows[0]["UnitName"];
        // These values must survive postbacks: ddlClass_SelectedIndexChanged and btnSubmit_Click
        // cast them straight back, so they are only present if this first-load block ran.
        ViewState["UnitID"] = UnitID;
        ViewState["UnitName"] = UnitName;
        ViewState["Amount"] = Amount;
        // Total price of the bill item, e.g. UnitPrice 50, Amount 10, Favorable 20 gives 520; it
        // is later divided by an average unit price to suggest a lesson count.
        ViewState["allPrice"] = UnitPrice * Amount + Favorable;
        ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
        // Page-wide DataBind, which also binds ddlUser to the data source set just above.
        DataBind();
      }     
    }
    private void Bind(bool normalState)
    {
      ddlClass.Items.Clear();
      //获取班级信息  
      DataTable dt = db.TimeClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["StudentID"]), normalState);
      // The placeholder's value "0" has no '$' parts, so submit rejects it and the selection
      // handler hides the quantity control.
      ddlClass.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
      foreach (DataRow dr in dt.Rows)
      {
        // Each value packs three ids as "ClassID$StuClassID$ClassType", e.g. "12$345$1"; the
        // handlers below rely on this order when splitting.
        ddlClass.Items.Add(new ListItem(dr["ClassName"].ToString(), dr["ClassID"].ToString() + "$" + dr["StuClassID"].ToString() + "$" + dr["ClassType"].ToString()));
      }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
      int UnitID = (int)ViewState["UnitID"];
      //基本检查
      var msg = new Message(true);
      // Fewer than three '$' parts means the placeholder or no item is selected.
      if (ddlClass.SelectedItem == null || ddlClass.SelectedItem.Value.Split('$').Length < 3)
      {
        msg.Add("请选择班级。");
      }
      if (EditQuantifiedCol1.UIQuantifiedType == QuantifiedType.Number)
      {
        if (EditQuantifiedCol1.colLessons.SelectedItem == null && !EditQuantifiedCol1.colSyncClassLessons.Checked)
        {
          msg.Add("请选择课时。");
        }
      }
      if (EditQuantifiedCol1.UIQuantifiedType == QuantifiedType.Time)
      {
        if (EditQuantifiedCol1.colExpiryDate.Text.Trim() == "" && !EditQuantifiedCol1.colSyncClassTime.Checked)
        {
          msg.Add("请选择到期时间。");
        }
      }
      // The save runs only when CallValidate returns true.
      if (msg.CallValidate())
      {
        //ClassID$报名表_ID$ClassType
        int ClassID = int.Parse(ddlClass.SelectedItem.Value.Split('$')[0]);
        int StuClassID =int.Parse(ddlClass.SelectedItem.Value.Split('$')[1]);
        int ClassType = int.Parse(ddlClass.SelectedItem.Value.Split('$')[2]);
        QuantifiedType QuantifiedType = EditQuantifiedCol1.UIQuantifiedType;
        object Lessons = EditQuantifiedCol1.LessonValue;
        // The chosen date is moved to the end of its day, and an empty value becomes a database
        // null.
        object ExpiryDate = swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(EditQuantifiedCol1.DataValue));
        db.TimeClass.UpdateStuClassTran(int.Parse(ddlContinueReg.SelectedValue), (int)QuantifiedType, (int)Lessons, ExpiryDate, EditQuantifiedCol1.colSyncClassLessons.Checked ? 1 : 0, EditQuantifiedCol1.colSyncClassTime.Checked ? 1 : 0, ClassID, StuClassID, ClassType, int.Parse(Request.QueryString["BillItemID"]));
        // Returns to the student's class list through the "topUrl" target.
        swq.Web.Goto("topUrl", string.Format("StuClass.aspx?StudentID={0}", Request.QueryString["StudentID"]));
      }
    }
    /// <summary>
    /// Looks the class up by the second part of the item value. It stores ClassType and the counts
    /// in ViewState only when a row comes back; the selection handler reads ClassType right after
    /// calling this.
    /// </summary>
    private void ClassInfo()
    {
      DataTable dt = db.TimeClass.GetClass(swq.Tools.GetInt(ddlClass.SelectedItem.Value.Split('$')[1]));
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

    #region 事件
    /// <summary>
    /// 班级选择
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlClass_SelectedIndexChanged(object sender, EventArgs e)
    {
      // A first part of 0 (the placeholder) hides the quantity control instead.
      if (ddlClass.SelectedItem != null && swq.Tools.GetInt(ddlClass.SelectedItem.Value.Split('$')[0]) != 0)
      {
        ClassInfo();
        int StuClassID = Int32.Parse(ddlClass.SelectedItem.Value.Split('$')[1]);
        EditQuantifiedCol1.colLessons.Items.Clear();
        DataTable dtStuClass = db.StuClass.GetStuClass(StuClassID, KeyName.StuClassID);
        if (dtStuClass.Rows.Count > 0)
        {
          int UnitID = (int)ViewState["UnitID"];
          string UnitName = (string)ViewState["UnitName"];
          int Amount = (int)ViewState["Amount"];
          EditQuantifiedCol1.Visible = true;
          EditQuantifiedCol1.UIQuantifiedType = (QuantifiedType)(int)dtStuClass.Rows[0]["QuantifiedType"];
          EditQuantifiedCol1.ClassType = (int)ViewState["ClassType"];
          EditQuantifiedCol1.UnitID = UnitID;
          EditQuantifiedCol1.TermUnit = UnitName;
          EditQuantifiedCol1.Amount = Amount;
          EditQuantifiedCol1.StuClassID = StuClassID;
          EditQuantifiedCol1.colSyncClassLessons.Checked = (int)dtStuClass.Rows[0]["SyncClassLessons"] == 0 ? false : true;
          EditQuantifiedCol1.colSyncClassTime.Checked = (int)dtStuClass.Rows[0]["SyncClassTime"] == 0 ? false : true;
          EditQuantifiedCol1.colMaxLessons.Text = dtStuClass.Rows[0]["Lessons"].ToString();
          EditQuantifiedCol1.colValidDate.Text = dtStuClass.Rows[0]["ExpiryDate"].ToString();
          // A unit id of 1 gets a choosable lesson list; any other unit id shows the billed Amount
          // as its only, fixed choice.
          if ((int)ViewState["UnitID"] == 1)
          {
            EditQuantifiedCol1.colLessons.Items.Add("0");
            int MaxLessons = Convert.ToInt32(dtStuClass.Rows[0]["Class_Lessons"]);
            int Lessons=0;
            if (Convert.ToInt32(dtStuClass.Rows[0]["Class_Lessons"]) < Convert.ToInt32(dtStuClass.Rows[0]["Lessons"]))
            {
              Lessons = 0;
            }
            else
            {
              Lessons = Convert.ToInt32(dtStuClass.Rows[0]["Class_Lessons"]) - Convert.ToInt32(dtStuClass.Rows[0]["Lessons"]);
            }
            // With Class_Lessons 3 the list becomes 0, 1, 2, 3.
            for (int i = 0; i < MaxLessons; i++)
            {
              EditQuantifiedCol1.colLessons.Items.Add((i + 1).ToString());
            }
            decimal UnitPrice = db.Bill.GetAverageUnitPrice(StuClassID);
            // A zero average price is replaced by 1 to avoid dividing by zero. For example, 520 /
            // 50 = 10.4 rounds to 10; decimal Math.Round rounds halves to even, so 10.5 also gives
            // 10.
            Lessons = (int)Math.Round((decimal)ViewState["allPrice"] / (UnitPrice == 0 ? 1 : UnitPrice));
            swq.Web.Selected(EditQuantifiedCol1.colLessons, Lessons);
          }
          else
          {
            EditQuantifiedCol1.colLessons.Items.Add(new ListItem(Amount.ToString()));
            EditQuantifiedCol1.colLessons.Enabled = false;
          }
          EditQuantifiedCol1.DataBind();         
        }
      }
      else
      {
        EditQuantifiedCol1.Visible = false;
      }
    }

    /// <summary>
    /// 入班状态选择
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlScState_SelectedIndexChanged(object sender, EventArgs e)
    {
      // bool.Parse needs the selected value to be "true" or "false"; any other value throws.
      Bind(bool.Parse(ddlScState.SelectedValue));
    }
    #endregion
  }
}
