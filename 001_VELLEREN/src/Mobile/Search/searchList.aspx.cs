/*
 * Lists the saved searches open to the current user. Page_Load checks the search permission, then
 * on first load reads the DefaultPGID cookie set by the home page, defaulting to 0. It checks that
 * purview group and binds the repeater to that group's cached searches. getType turns a row's
 * search type into the label shown in the list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data;
using VELLEREN.Kernel;

namespace VELLEREN.Mobile.Search
{
    public partial class searchList : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.其它_普通用户_查询分析);
            swq.JScript.regWin();
            if (!IsPostBack)
            {
                int quPGID = 0;
                // int.Parse throws when the cookie holds a non-numeric value.
                if (Request.Cookies["DefaultPGID" + swq.Partition] != null) quPGID = int.Parse(Request.Cookies["DefaultPGID" + swq.Partition].Value);
                CallPurviewGroup(quPGID);
                Bind(quPGID);
                DataBind();
            }
        }

        private void Bind(int groupID)
        {
            // -1 selects all searches. Any other value, including the default 0, filters by group.
            DataTable dt = swq.Cache.Fill(groupID == -1 ? swq.Cache.GetSearch() : swq.Cache.GetSearch(groupID), null);
            repBlock.DataSource = dt;
            repBlock.DataBind();
        }
        /// <summary>
        /// Only int values are mapped: Sql gives "内容", Url gives "链接", and anything else, including
        /// null, gives an empty string.
        /// </summary>
        public string getType(object value)
        {
            if (value is int)
            {
                switch ((int)value)
                {
                    case (int)SearchClass.SearchType.Sql:
                        return "内容";
                    case (int)SearchClass.SearchType.Url:
                        return "链接";
                    default:
                        return "";
                }

            }
            return "";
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
