/*
 * Page that lists, adds, edits and deletes point records for the student given by the StudentID
 * query value. Page_Load first checks permissions and sets the title for the ModuleType branch.
 * Bind shows the student's name and current points, stores SchoolID in ViewState and fills
 * GridView1 with one page of StuPoints rows, newest first. Every change goes through db.StuPoints
 * and then rebinds. GridView1_RowDataBound uses the stored SchoolID to decide per row whether the
 * edit and delete buttons are passed to swq.Web.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Register
{
    public class PointsManage : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Label labStudentName;
        protected Label labPoints;
        protected TextBox tbxPoints;
        protected TextBox tbxRemark;
        protected Button btnPost;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The Register branch also covers any ModuleType that has no case of its own.
            switch (ModuleType)//根据系统类型进入不同权限分支
            {
                case ModuleType.Register:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员积分管理);
                    Title = "积分管理-客服";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员积分管理);
                    Title = "积分管理-教务";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员积分管理);
                    Title = "积分管理-财务";
                    break;
            }

            // A request whose event argument is "bind" rebinds the list; any other value is
            // ignored.
            string Action = Request.Params.Get(postEventArgumentID);
            if (!String.IsNullOrEmpty(Action))
            {
                switch (Action)
                {
                    case "bind": Bind(); break;
                }
            }

            if (!IsPostBack)
            {
                Bind();//绑定数据
            }
        }
        //绑定数据
        void Bind()
        {
            // Needs a student row for StudentID, and StudentName must hold a string for the cast.
            System.Data.DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            labStudentName.Text = (string)dt.Rows[0]["StudentName"];
            labPoints.Text = dt.Rows[0]["Points"].ToString();
            ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];

            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The page query value starts at 1 and the record index at 0, so page=3 gives index 2
            // and a missing page value gives 0.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        //绑定数据
        System.Data.DataTable bind(VirtualRecord record)
        {
            // StudentID goes through int.Parse before being joined into the query text;
            // Pager.accRecord runs the command and returns the page described by record.
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand();
                cm.Connection = conn;
                string cm_str = @"Select StuPoints.* 
                        from StuPoints
                        where StuPoints.StudentID = " + int.Parse(Request.QueryString["StudentID"]) + @" order by StuPoints.DateAndTime desc";
                cm.CommandText = cm_str;
                System.Data.DataTable DataTable1 = Pager.accRecord(cm, record);
                return DataTable1;
            }
        }
        //增加一条积分记录
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            // Any value for which swq.Tools.GetInt returns 0 is rejected; negative values pass
            // this check.
            if (swq.Tools.GetInt(tbxPoints.Text) == 0)
            {
                msg.Add("积分不能为零！");
            }
            if (tbxRemark.Text.Trim() == "")
            {
                msg.Add("请输入增加积分原因！");
            }
            if (msg.CallValidate())
            {
                // The current time and the signed-in user's ID and TrueName are stored with the
                // record.
                db.StuPoints.InsertStuPointsTran(int.Parse(Request.QueryString["StudentID"]), swq.Tools.GetInt(tbxPoints.Text), cDateTime.Now.ToString(), tbxRemark.Text.Trim(), UserInfo.UserID, UserInfo.TrueName);

                Bind();//绑定数据
            }
        }
        //一是事件的实现
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // With manual binding the grid shows the edit template only after Bind supplies the
            // data again.
            this.GridView1.EditIndex = e.NewEditIndex;
            Bind();//绑定数据
        }
        //更新
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = this.GridView1.Rows[e.RowIndex];//找到正在编辑的行  
            // The record ID is taken from DataKeys at the row index, not from a cell.
            int StuPointsID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            TextBox tbxPoints = (TextBox)row.FindControl("tbxPoints");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");

            bool b = db.StuPoints.UpdateStuPointsTran(swq.Tools.GetInt(tbxPoints.Text), tbxRemark.Text.Trim(), StuPointsID
                );
            // Only a successful update leaves edit mode, rebinds and logs; otherwise the row stays
            // in edit mode.
            if (b)
            {
                GridView1.EditIndex = -1;
                Bind();//绑定数据
                //插入日志
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }
        //取消编辑
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            this.GridView1.EditIndex = -1;
            Bind();//绑定数据
        }
        //删除一行      
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int StuPointsID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            if (db.StuPoints.DeleteStuPointsTran(StuPointsID))
            {
                Bind();//绑定数据
                //插入日志
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        //绑定数据
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                System.Data.DataRowView drv = (System.Data.DataRowView)e.Row.DataItem;

                int UserID = (int)drv["UserID"];
                // SchoolID was put in ViewState by Bind before DataBind raised this event.
                int SchoolID = (int)ViewState["SchoolID"];
                System.DateTime InsertTime = (System.DateTime)drv["InsertTime"];

                // b starts false, and only the Finance branch can change it, through IsPurview
                // with the row's UserID, the student's SchoolID and the row's InsertTime. Whenever
                // b is false, which includes every Register and Affairs row, VisualEditButtons and
                // VisualDelButtons are applied to the row.
                bool b = false;
                switch (ModuleType)
                {
                    case ModuleType.Register:
                        b = false;
                        break;
                    case ModuleType.Affairs:
                        b = false;
                        break;
                    case ModuleType.Finance:
                        b = IsPurview(UserID, SchoolID, InsertTime);
                        break;
                }
                if (!b)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }
    }
}
