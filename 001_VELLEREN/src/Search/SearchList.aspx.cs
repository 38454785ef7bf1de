/*
 * Lists the saved queries from the Search table in a paged grid and lets an administrator reorder,
 * add, edit or delete them. Page_Load checks the permission, stores the current tick count in the
 * application cache and builds the plug-in link, then binds on the first request only. Bind
 * fetches one page through bind and Pager, and the row events rebind after each successful reorder
 * or delete. Rows with an id of 100 or less have their delete button hidden, and plug-in rows lose
 * edit and delete when plug-ins are off.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN.Kernel;
using System.Data.OleDb;
using NPOI.SS.UserModel;
using System.IO;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.XPath;
using VELLEREN.Search;

namespace VELLEREN.Search
{
    public partial class SearchList : autoUserInfo
    {
        #region 页面加载
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.行政_报表开发者_查询管理);
            btnApp.Visible = false;
            long ticks = DateTime.Now.Ticks;
            // The tick count is kept under "AddPlugIns" with a sliding expiry of 600 minutes (ten
            // hours), and the same value travels in the link's ticks parameter.
            HttpRuntime.Cache.Insert("AddPlugIns", ticks, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 600, 0));
            QueryString qs = new QueryString(Request.Url.Query);
            qs.Add("ticks", ticks.ToString());
            // The placeholders are not in argument order: {3} is the encoded site root and {4} the
            // ticks, so adding an argument means renumbering both.
            string appUrl = string.Format("http://service.vendor.example/serpages/OnlinePlugIns.aspx?softname={0}&v={1}&vtid={2}&ticks={4}&url={3}",
                swq.SoftName, swq.Version, swq.VersionTypeID, Server.UrlPathEncode(swq.URLAuthority + swq.SystemVirtualPath), ticks);
            hlkApp.NavigateUrl = appUrl;
            hlkApp.Target = "_blank";
            if (!IsPostBack)
            {
                Bind();
            }
        }
        #endregion

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            // Page size of 20; Pager.PagerButton reads the same record to render the page links,
            // so it has to run after bind has used it.
            record.PageSize = 20; record.AllShow = true;
            GridView1.DataSource= bind(record);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // Locked entries are left out unless swq.LockedVisible is set; ascending Orders is
                // the order that the Up and Do commands rearrange.
                cmd.CommandText = "Select * from Search " + (swq.LockedVisible ? "" : " where Search.LockState = 1 ") + " order by Orders asc";
                // The connection is disposed when the using block ends, but the returned DataTable
                // stays usable.
                DataTable dt = Pager.accRecord(cmd, record);//分页
                return dt;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Both add buttons share this handler; any sender other than btnAdd goes to the
            // plug-in form, and either way the current path is passed as geturl.
            if (((Button)sender).ID == "btnAdd")
            {
                Response.Redirect("PostSearch.aspx?geturl=" + swq.Web.PathAndQuery());
            }
            else
            {
                Response.Redirect("PostSearchPlugIns.aspx?geturl=" + swq.Web.PathAndQuery());
            }
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                // Rebinds only when SetOrders reports success, so a failed move leaves the grid as
                // it was.
                if (swq.Web.SetOrders("Search", "SearchID", GridView1, e))
                {
                    Bind();
                }
            }
        }

        #region 查询
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                // RowCreated also runs when the grid is recreated on postback, so each Up or Do
                // command carries the index of its own row into GridView1_RowCommand.
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // Database rows with ids of 100 or less are not deleted here, matching the hidden
            // delete buttons in GridView1_RowDataBound; the cache entry and the plug-in file below
            // are removed for any id.
            if (id > 100)
            {
                if (db.Search.DeleteSearch(id))
                {
                    Bind();
                }
            }
            swq.Cache.RemoveCache("caSearch");
            // Example: id 205 maps to PlugIns205.aspx in the PlugIns folder; File.Delete does not
            // throw when that file does not exist.
            string fileName = swq.Path.autoPath(swq.SystemVirtualPath + "PlugIns/", "PlugIns" + id + ".aspx");
            
            File.Delete(Server.MapPath(fileName));
        }

        #endregion

        protected void UserSQL_CheckedChanged(object sender, EventArgs e)
        {
            Bind();
        }

        protected void btnGo_Click(object sender, EventArgs e)
        {
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int id = (int)drv["SearchID"];
                // Ids up to 100 lose their delete button, the same limit GridView1_RowDeleting
                // applies.
                if ( id <= 100)
                {
                   swq.Web.VisualDelButtons(e.Row);
                }
                // With plug-ins switched off, plug-in rows (SearchType 1) can be neither edited
                // nor deleted.
                if (!swq.PlugIns)
                {
                    if ((int)drv["SearchType"] == 1)
                    {
                        swq.Web.VisualEditButtons(e.Row);
                        swq.Web.VisualDelButtons(e.Row);
                    }
                }
            }
        }

        public string url(int SearchType, string Params, int SearchID)
        {
            // Example: SearchType 0, SearchID 7 and a virtual path of "/" give
            // "/Search/Search.aspx?SearchID=7"; any other type links to Params inside the PlugIns
            // folder beside Search.
            string url = SearchType == 0 ? "Search.aspx?SearchID={0}" : "../PlugIns/" + Params;
            url = swq.SystemVirtualPath + "Search/" + string.Format(url, SearchID);
            // The link is opened through onClickLink on the grandparent frame, so the page expects
            // to be hosted two frames deep.
            return string.Format("parent.parent.onClickLink(this, '{0}');", url);
        }

        protected void btnApp_Click(object sender, EventArgs e)
        {
            long ticks = DateTime.Now.Ticks;
            // Repeats the cache stamp from Page_Load with a fresh tick value, then redirects
            // instead of setting a link; this target uses port 3366.
            HttpRuntime.Cache.Insert("AddPlugIns", ticks, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 600, 0));
            QueryString qs = new QueryString(Request.Url.Query);
            qs.Add("ticks", ticks.ToString());
            Response.Redirect(string.Format("http://service.vendor.example:3366/serpages/OnlinePlugIns.aspx?softname={0}&v={1}&vtid={2}&ticks={4}&url={3}",
                swq.SoftName, swq.Version, swq.VersionTypeID, Server.UrlPathEncode(swq.URLAuthority + swq.SystemVirtualPath), ticks));
        }
    }
}
