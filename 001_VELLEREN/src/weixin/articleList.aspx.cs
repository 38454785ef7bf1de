/*
 * Lists wx_Article rows in a paged grid, twenty per page, ordered by Orders, and lets a row be
 * deleted. A classid query value limits the list to one class and also decides which permission
 * group and purview are called; without it every article is shown. Page_Load makes the purview
 * calls, then runs Bind on first load. Bind passes one VirtualRecord through the query helper and
 * then the pager builder, and a delete rebinds through the same path.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
#region using
using System.Data;
using System.Data.OleDb;
using static VELLEREN.swq;
using static VELLEREN.weixinAPI;
#endregion

namespace VELLEREN.weixin
{
    public partial class articleList : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Request.QueryString["classid"]))
            {
                CallPurviewGroup(PurviewGroup.媒体管理权限);
                CallPurview(Purviews.媒体_媒体管理员_微信基础设置);
            }
            else
            {
                CallPurviewGroup(PurviewGroup.老师工作台权限);
                CallPurview(Purviews.教师_教师_查看我的班级);
            }
            JScript.regWin();
            if (!IsPostBack)
            {
                Bind();
                DataBind();
            }
        }

        private void Bind()
        {

            // The same v_record goes to Pager.accRecord inside bind and then to Pager.PagerButton,
            // so the pager markup is built only after the query has run against it.
            VirtualRecord v_record = new VirtualRecord();
            v_record.PageSize = 20;
            v_record.AllShow = true;
            this.GridView1.DataSource = bind(v_record, swq.Tools.GetInt(Request.QueryString["classid"]));
            this.GridView1.DataBind();

            this.litPagerButton.Text = Pager.PagerButton(v_record);
        }
        private DataTable bind(VirtualRecord record, int ClassID)
        {
            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                con.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = con;
                // ClassID 0 returns every article; any other value, e.g. 5, adds "where ClassID =
                // 5" before the ordering.
                if (ClassID == 0)
                    cmd.CommandText = "Select * from wx_Article order by Orders asc";
                else
                    cmd.CommandText = "Select * from wx_Article where ClassID = " + ClassID + " order by Orders asc";
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        /// <summary>
        /// The grid markup uses this to label a type value: int 0 and int 1 get fixed labels, and
        /// any other int or a non-int such as DBNull gives an empty string.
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
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // DataKeys holds the key of each bound row, so e.RowIndex maps the clicked row to its
            // article key. Bind runs after the delete so the grid no longer shows that row, and
            // the log entry is written last.
            int key = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.wx_Article.DeleteArticleTran(key);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }


        protected void btnClear_Click(object sender, EventArgs e)
        {
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
    }
}
