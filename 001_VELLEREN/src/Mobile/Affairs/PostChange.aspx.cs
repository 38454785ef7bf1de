/*
 * Records a change (异动) to a student's class enrolment, or edits an existing one, together with
 * the lessons and amount refunded. With no ChangeID the page starts from StuClassID and BindClass
 * fills the quantity control with the lessons that remain. accIntoAccountAndLessons then computes
 * a suggested refund and stores the type and back-info in ViewState for submit. With a ChangeID
 * the saved record is loaded instead. Submit validates the input and either inserts a change
 * through a transaction or updates the existing one, then returns to Change.aspx.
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
  public partial class PostChange : m.autoUserInfo
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      CallPurviewGroup(PurviewGroup.教务管理权限);
      CallPurview(Purviews.教务_教务_异动处理);
      col_Header1.SelectedModule = Module.jiaowu;
      col_StuControlPanel1.SelectedButton = ControlPanelButtons.xuanban;
      col_StuControlPanel1.SelectedModule = col_Header1.SelectedModule;  

      swq.JScript.wpCalendar();
      // These control settings and the lesson-list handler are applied on every request, because a
      // handler attached in code must be attached again on each postback to fire.
      QuantifiedCol1.colExpiryDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
      QuantifiedCol1.colLessons.AutoPostBack = true;
      QuantifiedCol1.colLessons.SelectedIndexChanged += new EventHandler(colLessons_SelectedIndexChanged);
      // The change type is forced to "5" and locked on every load; a ChangeType in the query
      // string can still reselect it below on the first load.
      ddlChangeType.SelectedValue = "5";
      ddlChangeType.Enabled = false;
      if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
      {
        tbxDateAndTime.Enabled = false;
      }
      if (!IsPostBack)
      {
        ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
        ddlUser.DataBind();
        if (string.IsNullOrEmpty(Request.QueryString["ChangeID"]))
        {
          tbxDateAndTime.Text = cDateTime.Now.ToString();
          // Passes the preset time to SetNowDateTime; the insert later reads it back through
          // GetNowDateTime.
          SetNowDateTime(tbxDateAndTime.Text);
          QuantifiedCol1.UIQuantifiedType = QuantifiedType.Number;
          QuantifiedCol1.DataBind();
          if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
          {
            DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
            labStudentID.Text = dt.Rows[0]["StudentID"].ToString();
            labStudentName.Text = dt.Rows[0]["StudentName"].ToString();
            labStudentID.Enabled = false;
            labStudentName.Enabled = false;
            BindClass();
          }
        }
        else
        {
          DataTable dt = db.Change.GetChange(int.Parse(Request.QueryString["ChangeID"]));
          if (dt.Rows.Count != 0)
          {
            labStudentID.Text = dt.Rows[0]["StudentID"].ToString();
            labStudentName.Text = dt.Rows[0]["StudentName"].ToString();
            swq.Web.Selected(ddlChangeType, dt.Rows[0]["ChangeType"]);
            tbxDateAndTime.Text = Convert.ToDateTime(dt.Rows[0]["DateAndTime"]).ToString();
            if (dt.Rows[0]["GetDateTime"] != Convert.DBNull)
            {
              tbxGetDateTime.Text = Convert.ToDateTime(dt.Rows[0]["GetDateTime"]).ToShortDateString();
            }
            // The lesson choices run from 0 to Lessons + outLessons; for example 4 and 6 give 0 to
            // 10, with 4 preselected.
            int UpperLimit = (int)dt.Rows[0]["Lessons"] + (int)dt.Rows[0]["outLessons"];
            QuantifiedCol1.colLessons.Items.Clear();
            for (int i = 0; i <= UpperLimit; i++)
            {
              QuantifiedCol1.colLessons.Items.Add(i.ToString());
            }
            swq.Web.Selected(QuantifiedCol1.colLessons, dt.Rows[0]["Lessons"]);
            tbxIntoAccount.Text = Convert.ToDecimal(dt.Rows[0]["IntoAccount"]).ToString("f2");
            swq.Web.Selected(ddlNewStuClass, dt.Rows[0]["NewStuClassID"]);
            tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
            swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);      
            labStudentID.Enabled = false;
            labStudentName.Enabled = false;
            // UnitID is read from the enrolment record and kept for submit; unit 2 locks the
            // lesson choice.
            ViewState["UnitID"] = (int)db.StuClass.GetStuClass((int)dt.Rows[0]["StuClassID"], KeyName.StuClassID).Rows[0]["UnitID"];
            if ((int)ViewState["UnitID"] == 2)
            {
              QuantifiedCol1.colLessons.Enabled = false;
            }
          }
        }
        swq.Web.Selected(ddlChangeType, Request.QueryString["ChangeType"]);            
        // Shows or hides the pick-up date and new-class rows for the selected type.
        TableView();
      }
    }
    #region 异动类型提示

    protected void ChangeType_SelectedIndexChanged(object sender, EventArgs e)
    {
      TableView();
    }

    private void TableView()
    {
      // A new change shows only the date row, and only for type "4". An edited one shows the
      // new-class row for "3" and both rows for "4".
      if (string.IsNullOrEmpty(Request.QueryString["ChangeID"]))
      {
       if (ddlChangeType.SelectedValue == "4")
        {
          trGetDate.Visible = true;
          trNewClass.Visible = false;
        }
        else
        {
          trGetDate.Visible = false;
          trNewClass.Visible = false;
        }
      }
      else
      {
        if (ddlChangeType.SelectedValue == "3")
        {
          trGetDate.Visible = false;
          trNewClass.Visible = true;
        }
        else if (ddlChangeType.SelectedValue == "4")
        {
          trGetDate.Visible = true;
          trNewClass.Visible = true;
        }
        else
        {
          trGetDate.Visible = false;
          trNewClass.Visible = false;
        }
      }
    }
    private void ClassView()
    {
      DataTable dt = db.Change.GetClass(swq.Tools.GetInt(Request.QueryString["StuClassID"]));
      fvClass.DataSource = dt;
      fvClass.DataBind();
      if (dt.Rows.Count > 0)
      {
        // Checks the change permission against the class's school before anything else uses the
        // row.
        CallPurview(0, (int)dt.Rows[0]["SchoolID"], Purviews.教务_教务_异动处理);
        accStuPhoto(Int32.Parse(labStudentID.Text));
      }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
      decimal Lessons = swq.Tools.GetDecimal(QuantifiedCol1.colLessons.SelectedValue);
      decimal UsedMoney = swq.Tools.GetDecimal(tbxIntoAccount.Text);
      decimal maxMoney = db.Change.GetStuClassMoney(Int32.Parse(Request.QueryString["StuClassID"]));
      decimal maxLessons = db.Change.GetStuClassLessons(Int32.Parse(Request.QueryString["StuClassID"]));
      var msg = new Message(true);
      if (ddlUser.SelectedValue == "0")
        msg.Add(Rs.Messages.请选择录入员);
      if (ddlChangeType.SelectedItem == null)
        msg.Add("请选择类型！");
      if (tbxRemark.Text.Trim() == "")
        msg.Add(Rs.Messages.请输入内容);
      if (tbxDateAndTime.Text.Trim() == "")
        msg.Add(Rs.Messages.请输入日期);
      // ViewState["QuantifiedType"] is only set by accIntoAccountAndLessons; when it is 1 and the
      // amount box is editable, an amount above 0 with 0 lessons is refused.
      if (ViewState["QuantifiedType"] != null && (int)ViewState["QuantifiedType"] == 1)
      {
        if (tbxIntoAccount.Enabled == true)
        {
          if (Lessons <= 0 && UsedMoney > 0)
          {
            msg.Add("0课时，不能退费！");
          }
        }
      }
      //退费金额不能为负数
      if(UsedMoney<0)
      {
        msg.Add("退费金额不能为负数！");
      }
      // Only new changes are checked against the refundable money and lessons of the enrolment.
      if ((string.IsNullOrEmpty(Request.QueryString["ChangeID"])))
      {
        //检查退费金额
        if (UsedMoney > maxMoney)
        {
          msg.Add("退费金额过大！");
        }
        if (ViewState["QuantifiedType"] != null && (int)ViewState["QuantifiedType"] == 1)
        {
         
          if (Lessons > maxLessons)
          {
            msg.Add(string.Format("最多只能退{0}课时！", maxLessons));
          }
        }
      }
      if (msg.CallValidate())
      {
        object GetDate = Convert.DBNull;
        object NewCsID = Convert.DBNull;
        //新班ID
        if (ddlNewStuClass.SelectedItem == null || ddlNewStuClass.SelectedValue == "0")
        {
          NewCsID = Convert.DBNull;
        }
        else
        {
          NewCsID = ddlNewStuClass.SelectedValue;
        }
        #region 检查异动类型
        // Types above 4 never keep a new class, and only type 4 stores the entered date.
        if (int.Parse(ddlChangeType.SelectedValue) > 4)
        {
          NewCsID = Convert.DBNull;
        }
        if (int.Parse(ddlChangeType.SelectedValue) == 4)
        {
          if (tbxGetDateTime.Text.Trim() != "")
          {
            GetDate = tbxGetDateTime.Text;
          }
        }
        #endregion
        if (Request.QueryString["ChangeID"] == null)
        {
          VerifyPost();
          DataTable _backinfo = (DataTable)ViewState["backinfo"];
          // The back-info computed by accIntoAccountAndLessons goes into the insert. The flag is
          // false only when the lessons returned equal the whole refundable count.
          db.Change.InsertChangeTran(int.Parse(Request.QueryString["StuClassID"]), int.Parse(ddlChangeType.SelectedValue), GetNowDateTime(tbxDateAndTime.Text), QuantifiedCol1.LessonValue, swq.Tools.GetDecimal(tbxIntoAccount.Text), GetDate, NewCsID, Convert.ToInt32(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, tbxRemark.Text, (Lessons == maxLessons ? false : true), (int)ViewState["UnitID"], swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DataValue)), _backinfo);          
          swq.Web.Goto("Change.aspx");
        }
        else
        {
          bool result = db.Change.UpdateChangeTran(int.Parse(ddlChangeType.SelectedValue), tbxDateAndTime.Text, swq.Tools.GetInt(QuantifiedCol1.LessonValue), swq.Tools.GetDecimal(tbxIntoAccount.Text), GetDate, NewCsID, Convert.ToInt32(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, tbxRemark.Text, (int)ViewState["UnitID"], swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DataValue)), Convert.ToInt32(Request.QueryString["ChangeID"]));
          // The log entry and redirect happen only when the update reports success; otherwise the
          // page stays.
          if (result)
          {
            swq.Web.InsertSysLog(UserEvent.Update);
            swq.Web.Goto("Change.aspx");
          }
        }
      }
    }
    #endregion	

    #region 退出班级

    /// <summary>
    /// Builds the form for a new change from StuClassID. It fills the new-class list, configures
    /// the quantity control from the enrolment and offers the remaining lessons.
    /// </summary>
    protected void BindClass()
    {
      if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
      {
        ClassView();
        //绑定班级
        DataRow[] dr;
        dr = db.Change.GetNewStuClass(Int32.Parse(Request.QueryString["StuClassID"])).Select();
        ddlNewStuClass.Items.Clear();
        ddlNewStuClass.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
        foreach (DataRow newdr in dr)
        {
          ddlNewStuClass.Items.Add(new ListItem(newdr["ClassName"].ToString(), newdr["StuClassID"].ToString()));
        }
        DataTable dt = db.StuClass.GetStuClass(Int32.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
        int UnitID = (int)dt.Rows[0]["UnitID"];
        ViewState["UnitID"] = UnitID;
        QuantifiedCol1.IsEdit = true;
        QuantifiedCol1.IsChange = true;
        QuantifiedCol1.UnitID = UnitID;
        QuantifiedCol1.ClassType = (int)dt.Rows[0]["ClassType"];

        // Uses the course's TermUnit, or the enrolment's UnitName when the course has none.
        QuantifiedCol1.TermUnit = swq.Data.GetString(db.GetValue("Course", "TermUnit", "CourseID", (int)dt.Rows[0]["CourseID"]), "");
        if (QuantifiedCol1.TermUnit == "") QuantifiedCol1.TermUnit = dt.Rows[0]["UnitName"].ToString();

        QuantifiedCol1.colProgress.MinNum = Convert.ToInt16(dt.Rows[0]["CourseProgress"]);
        QuantifiedCol1.colProgress.MaxNum = Convert.ToInt16(dt.Rows[0]["Lessons"]);
        
        QuantifiedCol1.UIQuantifiedType = (QuantifiedType)((int)dt.Rows[0]["QuantifiedType"]);
        // Remaining lessons = Lessons - CourseProgress. For example 10 - 3.5 = 6.5 gives the items
        // 0 to 6 plus "6.5", and "6.5" is preselected.
        decimal Lessons = Convert.ToDecimal(dt.Rows[0]["Lessons"])-Convert.ToDecimal(dt.Rows[0]["CourseProgress"]);
        QuantifiedCol1.colLessons.Items.Clear();
        for (int i = 0; i <= Lessons; i++)
        {
          QuantifiedCol1.colLessons.Items.Add(i.ToString());
        }
        if (Lessons != decimal.Truncate(Lessons)) QuantifiedCol1.colLessons.Items.Add(Lessons.ToString("0.##"));
        swq.Web.Selected(QuantifiedCol1.colLessons, Lessons.ToString("0.##"));
        if (dt.Rows[0]["ExpiryDate"] is DateTime) QuantifiedCol1.colExpiryDate.Text = ((DateTime)dt.Rows[0]["ExpiryDate"]).ToString("d");
        QuantifiedCol1.DataBind();
        // Unit 2 makes the amount editable, unit 1 locks it, and other units leave both controls
        // unchanged.
        switch (UnitID)
        {
          case 2:
            tbxIntoAccount.Enabled = true;
            QuantifiedCol1.colLessons.Enabled = true;
            break;
          case 1:
            tbxIntoAccount.Enabled = false;
            QuantifiedCol1.colLessons.Enabled = true;
            break;
        }
        // Inside this branch StuClassID is present, so this runs whenever no ChangeID is given.
        // The -1 argument gives the initial suggestion.
        if (string.IsNullOrEmpty(Request.QueryString["StuClassID"]) ||string.IsNullOrEmpty(Request.QueryString["ChangeID"]))
        {
          accIntoAccountAndLessons(-1);
        }
      }
      else
      {
        fvClass.DataSource = null;
        fvClass.DataBind();
      }
    }

    private void colLessons_SelectedIndexChanged(object sender, EventArgs e)
    {
          // Recomputes the suggested refund for the newly chosen lesson count.
          accIntoAccountAndLessons(swq.Tools.GetDecimal(QuantifiedCol1.colLessons.SelectedValue));
    }

    #endregion
    #region 头像
    private void accStuPhoto(int StudentID)
    {
    }
    #endregion
    protected void tbxLessons_TextChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Gets the suggested amount, quantity type, back-info and message for the given lessons from
    /// Kernel.ChangeManager. It keeps the type and back-info in ViewState because submit validates
    /// and saves with them.
    /// </summary>
    private void accIntoAccountAndLessons(decimal backLessons)
    {
      Kernel.ChangeFeeAndLessons feeAndLessons = Kernel.ChangeManager.accIntoAccountAndLessons(backLessons,Int32.Parse(Request.QueryString["StuClassID"]));
      tbxIntoAccount.Text = feeAndLessons.OptimizeValue.ToString("f2");
      ViewState["QuantifiedType"] = feeAndLessons.QType;
      ViewState["backinfo"] = feeAndLessons.backInfo;
      labMsg.Text = feeAndLessons.Msg;
    }

    /// <summary>
    /// Repeats submit's amount checks as script messages while the amount is typed. It always
    /// compares against the refundable money, and its result does not block saving.
    /// </summary>
    protected void tbxIntoAccount_TextChanged(object sender, EventArgs e)
    {
      decimal Lessons = swq.Tools.GetDecimal(QuantifiedCol1.colLessons.SelectedValue);
      decimal UsedMoney = swq.Tools.GetDecimal(tbxIntoAccount.Text);
      decimal maxMoney = db.Change.GetStuClassMoney(Int32.Parse(Request.QueryString["StuClassID"]));
      var msg = new Message(true);
      msg.Mode = MessageMode.Script;
      if (ViewState["QuantifiedType"] != null && (int)ViewState["QuantifiedType"] == 1)
      {
        if (tbxIntoAccount.Enabled == true)
        {
          if (Lessons <= 0 && UsedMoney > 0)
          {
            msg.Add("0课时，不能退费！");
          }
        }
      }
      //退费金额不能为负数
      if (UsedMoney < 0)
      {
        msg.Add("退费金额不能为负数！");
      }
      //检查退费金额
      if (UsedMoney > maxMoney)
      {
        msg.Add("退费金额过大！");
      }
      msg.CallValidate();       
    }
}
}
