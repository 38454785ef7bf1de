/*
 * Two ASP.NET Web Forms pages are driven by query-string ids, and each Page_Load checks
 * permissions on every request before doing any data work. PostOpinion loads one student-class
 * record by StuClassID into score, grade, certificate and opinion fields, a progress control and
 * an attendance percentage. It lists that record's sub-score rows in an editable GridView and
 * writes the whole record back on submit. Adding or editing a sub-score also stores its name as a
 * "name‖9" dictionary entry and clears the "caDictionary" cache for the dictionary-backed name
 * box. StuCoupon lists a student's coupons and issues one from a chosen group after checking
 * quota, date window and existing holdings.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN.Register
{
    /// <summary>
    /// Edits the evaluation of one student-class record, identified by the StuClassID query value
    /// that every handler parses again with int.Parse; a missing or non-numeric value throws.
    /// </summary>
    public class PostOpinion : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected ScriptManager ScriptManager1;
        protected TextBox tbxStudentID;
        protected Literal litStudentName;
        /// <summary>
        /// Gets its MinNum from CourseProgress and its MaxNum from Lessons in Page_Load, along with
        /// the record's QType and start and expiry dates.
        /// </summary>
        protected VELLEREN.UserCol.Progress Progress1;
        protected TextBox tbxKLessons;
        protected TextBox tbxBLessons;
        protected TextBox tbxAttendance;
        protected TextBox tbxOpinionDate;
        protected TextBox tbxScore;
        protected TextBox tbxScore1;
        protected Literal Literal1;
        protected TextBox tbxScore2;
        protected Literal Literal2;
        protected TextBox tbxScore3;
        protected Literal Literal3;
        protected TextBox tbxScore4;
        protected Literal Literal4;
        protected TextBox tbxScore5;
        protected Literal Literal5;
        protected TextBox tbxScoreName;
        protected TextBox tbxSubScore;
        protected TextBox tbxRemark;
        protected Button btnAddItem;
        protected GridView GridView1;
        protected DropDownList ddlGrade;
        protected TextBox tbxCertName;
        protected TextBox tbxCertNumber;
        protected TextBox tbxOpinion;
        protected Button btnSubmit;
        protected UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;

        /// <summary>
        /// The permission check runs on postbacks too, while form fields are filled only on the
        /// first request so that posted edits are not overwritten. ModuleType.Affairs and any
        /// unlisted module type use the affairs group; only Teacher uses the teacher group.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (this.ModuleType)
            {
                case ModuleType.Affairs:
                default:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员评分管理);
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    CallPurview(Purviews.教师_教师_给学员评分);
                    break;
            }

            if (!IsPostBack)
            {
                VSchool(KeyName.StuClassID, int.Parse(Request.QueryString["StuClassID"]));
                DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);
                // When no row is found, the fields stay empty, but the sub-score grid is still
                // bound below.
                if (dt.Rows.Count > 0)
                {
                    tbxStudentID.Text = dt.Rows[0]["StudentID"].ToString();
                    litStudentName.Text = dt.Rows[0]["StudentName"].ToString() + "(" + dt.Rows[0]["Byname"].ToString() + ")";
                    // The lesson total shown is KLessons plus QLessons; both are cast directly to
                    // decimal, so these columns must hold non-null decimals.
                    tbxKLessons.Text = ((decimal)dt.Rows[0]["KLessons"] + (decimal)dt.Rows[0]["QLessons"]).ToString();
                    tbxBLessons.Text = dt.Rows[0]["BLessons"].ToString();

                    // A null or DBNull OpinionDate falls back to the current cDateTime time as the
                    // suggested date.
                    tbxOpinionDate.Text = dt.Rows[0]["OpinionDate"] is DateTime ? dt.Rows[0]["OpinionDate"].ToString() : cDateTime.Now.ToString();
                    // The "f2" format gives two decimals, and a DBNull score formats as an empty
                    // string.
                    tbxScore.Text = string.Format("{0:f2}",dt.Rows[0]["Score"]);
                    tbxScore1.Text = string.Format("{0:f2}", dt.Rows[0]["Score1"]);
                    tbxScore2.Text = string.Format("{0:f2}", dt.Rows[0]["Score2"]);
                    tbxScore3.Text = string.Format("{0:f2}", dt.Rows[0]["Score3"]);
                    tbxScore4.Text = string.Format("{0:f2}", dt.Rows[0]["Score4"]);
                    tbxScore5.Text = string.Format("{0:f2}", dt.Rows[0]["Score5"]);
                    swq.Web.Selected(ddlGrade, dt.Rows[0]["Grade"]);
                    tbxCertName.Text = dt.Rows[0]["CertName"].ToString();
                    tbxCertNumber.Text =dt.Rows[0]["CertNumber"].ToString() ;
                    tbxOpinion.Text = dt.Rows[0]["Opinion"].ToString();
                    decimal effective = Convert.ToDecimal(dt.Rows[0]["CourseProgress"]);
                    decimal lessons = Convert.ToDecimal(dt.Rows[0]["Lessons"]);
                    decimal klessons = (decimal)dt.Rows[0]["KLessons"] + (decimal)dt.Rows[0]["QLessons"];
                    decimal blessons = (decimal)dt.Rows[0]["BLessons"];
                    // Clamping BLessons to the lesson total keeps klessons - blessons at zero or
                    // above, so missing is never below effective; for example, a total of 10 with
                    // BLessons 12 clamps to 10 and missing equals effective.
                    if (blessons > klessons)
                    {
                        blessons = klessons;
                    }
                    decimal missing = klessons - blessons + effective;
                    Progress1.MinNum = effective;
                    Progress1.MaxNum = lessons;
                    Progress1.QType = (QType)dt.Rows[0]["QType"];
                    Progress1.StartDate = dt.Rows[0]["DateAndTime"];
                    Progress1.ExpiryDate = dt.Rows[0]["ExpiryDate"];
                    // Attendance is computed only for QType.課时 as effective / missing * 100. For
                    // example, effective 8, total 12 and BLessons 2 give missing 18 and "44.44".
                    // When missing is zero or less, the expression becomes 0 / 1, which yields
                    // "0.00" and avoids a division by zero.
                    if ((int)dt.Rows[0]["QType"] == (int)QType.课时)
                        tbxAttendance.Text = ((missing > decimal.Zero ? effective : decimal.Zero) / (missing > decimal.Zero ? missing : decimal.One) * 100).ToString("f2");
                    else
                        tbxAttendance.Text = "-";
                }
                Bind();
            }
            // Runs on every request with category 9, the same 9 appended to names saved by
            // btnAddItem_Click and GridView1_RowUpdating.
            swq.Web.setDictionary(tbxScoreName, 9);
        }

        /// <summary>
        /// Reloads the sub-score rows for this StuClassID; every grid handler calls it after
        /// changing EditIndex or the data so that the grid matches both.
        /// </summary>
        private void Bind()
        {
            GridView1.DataSource = db.Score.GetScore(int.Parse(Request.QueryString["StuClassID"]));
            GridView1.DataBind();
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The edit template only renders after a rebind with the new EditIndex.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The row's edit template must contain controls with these four IDs, or the casts
            // below get null.
            GridViewRow row = GridView1.Rows[e.RowIndex];
            TextBox txtScoreName = (TextBox)row.FindControl("tbxScoreName");
            TextBox txtDateAndTime = (TextBox)row.FindControl("tbxDateAndTime");
            TextBox txtScore = (TextBox)row.FindControl("tbxScore");
            TextBox txtRemark = (TextBox)row.FindControl("tbxRemark");
            // The score key comes from DataKeys, so the grid's DataKeyNames must name the score id
            // column.
            int ScoreID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.Score.UpdateScoreTran(txtScoreName.Text, txtDateAndTime.Text, swq.Tools.GetDecimal(txtScore.Text), txtRemark.Text, ScoreID);
            //更新字典
            string ScoreName = string.Format("{0}‖9", txtScoreName.Text.Trim());
            // The trimmed name is stored with the "‖9" suffix so that it joins the category used
            // by setDictionary(tbxScoreName, 9); the cache is cleared after the write so that the
            // next read rebuilds it with the new name.
            db.Dictionary.setDictionary(ScoreName);
            swq.Cache.RemoveCache("caDictionary");
            // Resetting EditIndex to -1 before rebinding returns the row to display mode.
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // Only a true result from DeleteScoreTran rebinds and logs; on false the grid is left
            // as it was.
            if (db.Score.DeleteScoreTran(id))
            {
                GridView1.EditIndex = -1;
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        /// <summary>
        /// Adds a sub-score stamped with the current time. A blank or whitespace-only name returns
        /// without saving anything.
        /// </summary>
        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            if (tbxScoreName.Text.Trim() == "")return ;
            db.Score.InsertScoreTran(tbxScoreName.Text.Trim(), cDateTime.Now.ToString(), swq.Tools.GetDecimal(tbxSubScore.Text), tbxRemark.Text, int.Parse(Request.QueryString["StuClassID"]));
            //更新字典
            string ScoreName = string.Format("{0}‖9", tbxScoreName.Text.Trim());
            db.Dictionary.setDictionary(ScoreName);         
            //清除Cache
            swq.Cache.RemoveCache("caDictionary");
            // Only the score and name boxes are cleared; the remark text stays for the next entry.
            tbxSubScore.Text = "";
            tbxScoreName.Text = "";
            Bind();
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            // The opinion is limited to 4000 characters, and the message reports the overflow; for
            // example, 4010 characters reports 10.
            if (tbxOpinion.Text.Length > 4000)
            {
                msg.Add("评价内容不应大于4000字符，已超出" + (tbxOpinion.Text.Length - 4000) + "字。");
            }

            // The record is written only when CallValidate passes; otherwise nothing is saved and
            // the page does not navigate.
            if (msg.CallValidate())
            {
                // A non-empty date saves all entered values. An empty grade selection is stored as
                // DBNull rather than an empty string.
                if (tbxOpinionDate.Text.Trim() != "")
                {
                    db.StuClass.UpdateStuClassTran(
                        swq.Tools.GetDecimal(tbxScore.Text),
                        swq.Tools.GetDecimal(tbxScore1.Text),
                        swq.Tools.GetDecimal(tbxScore2.Text),
                        swq.Tools.GetDecimal(tbxScore3.Text),
                        swq.Tools.GetDecimal(tbxScore4.Text),
                        swq.Tools.GetDecimal(tbxScore5.Text),
                        tbxOpinionDate.Text,
                        tbxCertName.Text,
                        tbxCertNumber.Text,
                        tbxOpinion.Text,
                        ddlGrade.SelectedValue.Trim() == "" ? DBNull.Value : (object)ddlGrade.SelectedValue,
                        int.Parse(Request.QueryString["StuClassID"]));
                }
                else
                {
                    // An empty opinion date clears the evaluation: all scores, the date, the
                    // certificate fields, the opinion and the grade are written as DBNull for this
                    // StuClassID.
                    db.StuClass.UpdateStuClassTran(DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        DBNull.Value,
                        int.Parse(Request.QueryString["StuClassID"]));
                }
                // The log entry and the Goto redirect run after either branch.
                swq.Web.InsertSysLog(UserEvent.Update);
                swq.Web.Goto();
            }
        }
    }

    /// <summary>
    /// Shows the coupons of the student in the StudentID query value and issues new ones from the
    /// selected coupon group.
    /// </summary>
    public class StuCoupon : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlCoupon;
        protected Button btnAdd;
        protected Literal litMsg;
        protected Repeater Repeater1;

        /// <summary>
        /// The dropdown and the coupon list are filled on the first request. A request whose
        /// _eventArgument is "coupon" rebinds the dropdown again from GetUsableCouponGroup.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_优惠券发放);
            if (!IsPostBack)
            {
                ddlCoupon.DataSource = db.wx_Coupon.GetUsableCouponGroup();
                ddlCoupon.DataBind();
                Bind();
            }
            switch (_eventArgument)
            {
                case "coupon":
                    ddlCoupon.DataSource = db.wx_Coupon.GetUsableCouponGroup();
                    ddlCoupon.DataBind();
                    break;
            }
        }

        private void Bind()
        {
            // Page size 100 and AllShow are handed to Pager.accRecord together with the query.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 100;
            record.AllShow = true;
            Repeater1.DataSource = bind(record, int.Parse(Request.QueryString["StudentID"]));
            Repeater1.DataBind();
        }

        /// <summary>
        /// Joins each coupon to its group to get the group's Cover and keeps only rows whose State
        /// is 0 or 1, newest StartDate first.
        /// </summary>
        private DataTable bind(VirtualRecord record, int StudentID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandText = @"Select 
                                                            wx_Coupon.*,
                                                            wx_CouponGroup.Cover 
                                                            from wx_Coupon,wx_CouponGroup 
                                                            where wx_Coupon.CouponGroupID = wx_CouponGroup.CouponGroupID 
                                                            
                                                            and wx_Coupon.StudentID = "
                                                            + StudentID + " and wx_Coupon.State in (0,1) order by wx_Coupon.StartDate desc";
                cmd.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        /// <summary>
        /// Maps state and end date to a label. With an end date still ahead, 0 gives 未使用 and 1
        /// gives 已使用; once the end date has passed, 0 gives 已过期 and 1 still gives 已使用. Any other
        /// state gives "". Both arguments are cast directly, so they must be an int and a DateTime.
        /// </summary>
        public string CouponState(object value,object enddate)
        {
            int val = (int)value;
            var date = (DateTime)enddate;
            if (date > cDateTime.Now)
            {
                switch (val)
                {
                    case 0:
                        return "未使用";
                    case 1:
                        return "已使用";
                }
            }
            else
            {
                switch (val)
                {
                    case 0:
                        return "已过期";
                    case 1:
                        return "已使用";
                }
            }
            return "";
        }

        /// <summary>
        /// Uses the same decision table as CouponState but returns CSS class pairs, so a label and
        /// its style always agree; an unmatched state gets only the base "kuai" class.
        /// </summary>
        public string CouponStateStyle(object value, object enddate)
        {
            int val = (int)value;
            var date = (DateTime)enddate;
            if (date > cDateTime.Now)
            {
                switch (val)
                {
                    case 0:
                        return "kuai wsy";
                    case 1:
                        return "kuai ysy";
                }
            }
            else
            {
                switch (val)
                {
                    case 0:
                        return "kuai ygq";
                    case 1:
                        return "kuai ysy";
                }
            }
            return "kuai";
        }

        /// <summary>
        /// Only boxed ints 0 and 1 map to a label; anything else, including DBNull, returns "".
        /// </summary>
        public string getType(object value)
        {
            if (value is int)
            {
                switch ((int)value)
                {
                    case 0:
                        return "内容";
                    case 1:
                        return "链接";
                }
            }
            return "";
        }

        protected void Repeater1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header and footer items carry no DataItem, so only data rows are styled here.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drv = (DataRowView)e.Item.DataItem;
                HtmlGenericControl divImage = (HtmlGenericControl)e.Item.FindControl("divImage");
                HtmlGenericControl divText = (HtmlGenericControl)e.Item.FindControl("divText");
                LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                // Cover is cast directly to string, and State to int, so both columns must hold
                // non-null values.
                string Cover = (string)drv["Cover"];
                int State = (int)drv["State"];
                // Coupons in the used state lose their delete link, so only the other listed
                // states can be deleted from this list.
                if(State == (int)StateType.已使用)
                {
                    lbnDelete.Visible = false;
                }
                if (!string.IsNullOrEmpty(Cover))
                {
                    divImage.Visible = true;
                    // The Cover value is written as the background-image style value as it stands,
                    // and the text block is hidden in its place.
                    divImage.Style.Add("background-image", Cover);
                    divText.Visible = false;
                }
                else
                {
                    divImage.Visible = false;
                    divText.Visible = true;
                }
            }
        }

        /// <summary>
        /// Issues a coupon from the selected group. The first row of GetCouponGroup must exist
        /// because its Amount, Progress, dates and image paths are read directly.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            if (ddlCoupon.SelectedItem == null)
            {
                msg.Add("请选择优惠券！");
            }
            if (msg.CallValidate())
            {
                int GroupId = int.Parse(ddlCoupon.SelectedValue);
                int StudentId = int.Parse(Request.QueryString["StudentID"]);
                DataTable groupdt = db.wx_Coupon.GetCouponGroup(GroupId);
                int max = (int)groupdt.Rows[0]["Amount"];
                // Progress is compared with Amount as a quota; for example, Amount 100 with
                // Progress 100 takes the ended branch.
                int num = (int)groupdt.Rows[0]["Progress"];
                //活动结束的情况
                if (num >= max)
                {
                    var path = groupdt.Rows[0]["Fail"].ToString();
                    // In the failure branches the list is hidden so that only the message is
                    // visible; the Fail image is used when set, otherwise a text message.
                    Repeater1.Visible = false;
                    if (!string.IsNullOrEmpty(path))
                    {
                        litMsg.Text = string.Format("<img src='{0}' />", path);
                    }
                    else
                    {
                        litMsg.Text = string.Format("<div class='msg'>{0}</div>", "活动已结束。");
                    }
                }
                else if (((DateTime)groupdt.Rows[0]["StartDate"]) > cDateTime.Now || ((DateTime)groupdt.Rows[0]["EndDate"]) < cDateTime.Now)
                {
                    // A group whose StartDate is still in the future, or whose EndDate has already
                    // passed, is treated the same as a used-up quota.
                    var path = groupdt.Rows[0]["Fail"].ToString();
                    Repeater1.Visible = false;
                    if (!string.IsNullOrEmpty(path))
                    {
                        litMsg.Text = string.Format("<img src='{0}' />", path);
                    }
                    else
                    {
                        litMsg.Text = string.Format("<div class='msg'>{0}</div>", "活动已结束。");
                    }
                }
                else
                {
                    //领取优惠券
                    swq.wxUserInfo user = new swq.wxUserInfo();
                    // Any existing coupon of this group for the student, in any state, blocks a
                    // second one, so each student holds at most one coupon per group.
                    var count = pi.db.isExist("Select CouponID from wx_Coupon where StudentID = " + StudentId + " and CouponGroupID = " + GroupId);
                    if (!count)
                    {
                        // The coupon copies its money values and validity dates from the group and
                        // is marked with AddType.教务人员发放; the remaining arguments are passed as 0,
                        // "", "" and 0L.
                        db.wx_Coupon.InsertCouponTran(
                        GroupId,
                        StudentId,
                        cDateTime.Now.ToString(),
                        (decimal)groupdt.Rows[0]["AmountOfMoney"],
                        (decimal)groupdt.Rows[0]["MaxBuyMoney"],
                        groupdt.Rows[0]["StartDate"].ToString(),
                        groupdt.Rows[0]["EndDate"].ToString(),
                        (int)AddType.教务人员发放,
                        0,
                        "",
                        "",
                        0L);
                        // The list is rebound before the success message so that the new coupon
                        // appears in the same response.
                        Bind();
                        var path = groupdt.Rows[0]["Succeed"].ToString();
                        if (!string.IsNullOrEmpty(path))
                        {
                            litMsg.Text = string.Format("<img src='{0}' />", path);
                        }
                        else
                        {
                            litMsg.Text = string.Format("<div class='msg'>{0}</div>", "领券成功！");
                        }
                    }
                    else
                    {
                        // An existing coupon shows the Fail image or the 已领 text, and the list
                        // stays visible here, unlike the ended branches.
                        var path = groupdt.Rows[0]["Fail"].ToString();
                        if (!string.IsNullOrEmpty(path))
                        {
                            litMsg.Text = string.Format("<img src='{0}' />", path);
                        }
                        else
                        {
                            litMsg.Text = string.Format("<div class='msg'>{0}</div>", "已领。");
                        }
                    }
                }
            }
        }

        protected void Repeater1_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // The Delete command's CommandArgument carries the coupon id. The list is rebound and
            // the deletion logged without checking the result of DeleteCouponTran.
            if (e.CommandName == "Delete")
            {
                int CouponId = Convert.ToInt32(e.CommandArgument);
                db.wx_Coupon.DeleteCouponTran(CouponId);
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
    }
}
