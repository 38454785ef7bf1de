/*
 * Lists the students of one class on the mobile site, twenty per page. Page_Load checks the 教务管理权限
 * group and reads the ClassID query value. It writes that ID into a page script variable. On the
 * first load it restores the order mode from a cookie or the query string, then calls Bind. Bind
 * creates a VirtualRecord and passes it to bind, which builds a StuClass–Student join filtered by
 * class and by the chosen mode and runs it through Pager.accRecord. Changing the dropdown saves
 * the choice in a cookie and binds again.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using NorvoVio;

namespace VELLEREN.Mobile.Class
{
    public partial class ClassStudents : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            col_Header1.SelectedModule = Mobile.User_Col.Module.jiaowu;
            col_ClassControlPanel1.SelectedButton = Mobile.User_Col.ClassControlPanelButtons.xueyuan;

            ReportServer1.RegListPrint();

            // Rows[0] assumes GetClass returned the class. Int32.Parse throws when ClassID is
            // absent or not a number, so the page fails before any output is prepared.
            System.Data.DataTable dtClass = db.Class.GetClass(Int32.Parse(Request.QueryString["ClassID"]));
            int classtypeid = (int)dtClass.Rows[0]["ClassType"];

            //增加给js代码传入班级ID参数
            if (swq.wx == 1)
            {
                // wxupload is the inverse of swq.wx: 0 when it equals 1, and 1 for any other
                // value.
                swq.JScript.AddJs("_mt_classid", "var ClassID = " + Request.QueryString["classid"] + "; var wxupload=0;");
            }
            else
            {
                swq.JScript.AddJs("_mt_classid", "var ClassID = " + Request.QueryString["classid"] + "; var wxupload=1;");
            }
            if (!IsPostBack)
            {
                hlkWX.DataBind();
                hlkSMS.DataBind();

                ReportControl1.Location = 4;
                // The query-string OrderMode is applied after the cookie, so it wins when both are
                // present.
                if (Request.Cookies["ClassStudents_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassStudents_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }

                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            record.Mobile = true;//设置为手机版
            // Query-string lookups ignore case, so 'ClassID' here and 'classid' in the script line
            // read the same value.
            repBlock.DataSource = this.bind(record, int.Parse(Request.QueryString["ClassID"]), int.Parse(ddlOrderMode.SelectedValue));
            repBlock.DataBind();
            // The pager buttons are built only after bind has passed the same record through
            // accRecord.
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record, Int32 ClassID, Int32 OrderByID)
        {
            using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand();
                cm.Connection = cn;
                // The join condition is always present, so every later filter is joined to it with
                // swq.Data.And.
                string strwhere = "StuClass.StudentID = Student.StudentID";

                // A ClassID of zero or less adds no class filter and no @ClassID parameter.
                if (ClassID > 0)
                {
                    strwhere += swq.Data.And(strwhere) + "StuClass.ClassID=@ClassID";
                    cm.Parameters.Add("@ClassID", System.Data.OleDb.OleDbType.Integer).Value = ClassID;
                }
                string orderbywhere = "";
                // Cases 0, 2 and any unknown value keep rows with ScStateID 1, case 1 adds no
                // filter, and case 3 keeps ScStateID above 2. For example, OrderByID 7 falls to
                // default and yields 'StuClass.ScStateID = 1'.
                switch (OrderByID)
                {
                    case 0: //默认
                    case 2:
                    default:
                        orderbywhere = "StuClass.ScStateID = 1";
                        break;
                    case 1: //全部
                        orderbywhere = "";
                        break;
                    case 3: //待定学员
                        orderbywhere = "StuClass.ScStateID > 2";
                        break;
                    case 4: //新生
                        // OleDb matches parameters by position, so @ClassID must be added before
                        // @Now, in the same order their placeholders appear in the text.
                        orderbywhere = swq.Data.GetValidStuClass("@Now", "<");
                        cm.Parameters.Add("@Now", System.Data.OleDb.OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                        break;
                    case 5: //退学
                        orderbywhere = swq.Data.GetValidStuClass("@Now", ">");
                        cm.Parameters.Add("@Now", System.Data.OleDb.OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                        break;

                }
                // The 全部 mode leaves the filter empty, so only the join and class conditions
                // remain.
                if (!string.IsNullOrEmpty(orderbywhere))
                    strwhere += swq.Data.And(strwhere) + orderbywhere;
                // strwhere now holds the whole SELECT. It always starts with the join condition,
                // so the where branch is always taken.
                strwhere = @"Select StuClass.*,Student.ReCount,Student.Byname, Student.Remark as Stu_Remark, Student.Sex, Student.StudentType, Student.SignInID, Student.Phone, Student.SignInSMS, Student.FingerState, Student.FingerCode, Student.wxState, Student.mtwxState from StuClass,Student " + (string.IsNullOrEmpty(strwhere) ? "" : " where " + strwhere);

                cm.CommandText = strwhere;
                // The command runs on the connection opened above, and the using block closes that
                // connection after accRecord returns.
                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }
        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An expiry of DateTime.MaxValue keeps the choice across sessions, and Page_Load
            // selects it again on the next first load.
            Response.Cookies["ClassStudents_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["ClassStudents_Order"].Expires = DateTime.MaxValue;
            Bind();
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
        }
    }
}
