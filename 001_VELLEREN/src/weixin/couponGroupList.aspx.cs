/*
 * Lists coupon groups in a grid, newest StartDate first, once the media-permission checks pass,
 * and lets a row be deleted by its data key. Bind sets up the paging record and bind runs the
 * query through Pager.accRecord. The same record then feeds the pager buttons. getType and
 * GetTakeType turn stored codes into labels for the grid markup.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using VELLEREN.api;

namespace VELLEREN.weixin
{
    public partial class couponGroupList : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, postbacks included, before any data is
            // read.
            CallPurviewGroup(PurviewGroup.媒体管理权限);
            CallPurview(Purviews.媒体_媒体管理员_微信优惠券管理);
            swq.JScript.regWin();
            if (!IsPostBack)
            {
                Bind();

                DataBind();
            }
        }
        void Bind()
        {
            VirtualRecord vrecord = new VirtualRecord();
            vrecord.PageSize = 20;

            vrecord.AllShow = true;
            // Pager.PagerButton reads the same VirtualRecord instance that was passed to the
            // query, so it has to run after the query.
            GridView1.DataSource = bind(vrecord);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(vrecord);
        }

        //按日期倒序
        DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                // The connection is disposed when the using block ends, which is after
                // Pager.accRecord has produced the DataTable that is returned.
                conn.Open();
                OleDbCommand command = new OleDbCommand();
                command.Connection = conn;

                command.CommandText = "Select * from wx_CouponGroup order by StartDate desc";

                DataTable dt = Pager.accRecord(command, record);

                return dt;
            }
        }

        public string getType(object value)
        {
            if (value is int)
            {
                // Only a boxed int 0 or 1 gets a label. Null, other numeric types and any other
                // int give an empty string.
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
            // Despite its name, rowIndex holds the row's data key, which is what
            // DeleteCouponGroupTran receives. The grid is rebound after the delete so the removed
            // group no longer shows.
            int rowIndex = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            db.wx_Coupon.DeleteCouponGroupTran(rowIndex);

            Bind();

            swq.Web.InsertSysLog(UserEvent.Delete);
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)//当绑定行时
            {

            }
        }

        /// <summary>
        /// 获取获取类型
        /// </summary>
        public string GetTakeType(object TakeType)
        {
            // Codes 0, 1 and 2 map to the three labels. Any other result yields an empty string.
            switch (swq.Data.GetInt32(TakeType, 0))
            {
                case 0:
                    return "微信/内部发放";
                case 1:
                    return "微信";
                case 2:
                    return "内部发放";
            }
            return "";
        }

    }
}
