/*
 * Does nothing on each load except mark the laoshi module as selected in the shared header, so the
 * page has no data or permission logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Teacher
{
    public partial class Index : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.laoshi;
        }
    }
}
