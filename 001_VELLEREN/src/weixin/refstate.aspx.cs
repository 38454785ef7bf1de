/*
 * Recomputes the mtwxState flag of students and of users from the bind list that the SMS service's
 * GetWXYBinds returns, type 1 for students and 3 for users. Both handlers run the same three
 * passes on their own table: mark each returned id with -1, reset every other row to 0, then turn
 * the marks into 1. Page_Load requires the system-settings purview group first.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using static VELLEREN.swq;

namespace VELLEREN.weixin
{
    public class refstate : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Button btnAcc;
        protected Button btnUserAcc;
        protected Label labMsg;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
        }

        protected void btnAcc_Click(object sender, EventArgs e)
        {
            smsInterface.sms s = new smsInterface.sms();
            DataTable dt = s.GetWXYBinds(swq.smsAccount, swq.smsPassword, 1);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // The cast unboxes the cid value, so that column must hold an Int32; any other
                    // stored type throws InvalidCastException.
                    int c = (int)dr["cid"];
                    int res = pi.db.exc("update student set mtwxState = -1 where studentid=@studentid", new OleDbParameter("@studentid", c));
                }
                // The -1 sentinel keeps matched rows apart during the reset: with binds for ids 5
                // and 9, those two rows sit at -1, every other row becomes 0 here, and the next
                // statement lifts 5 and 9 to 1.
                pi.db.exc("update student set mtwxState = 0 where mtwxState > -1");
                pi.db.exc("update student set mtwxState = 1 where mtwxState = -1");             
            }
            else
            {
                // An empty bind list means nobody is bound, so every row is cleared.
                pi.db.exc("update student set mtwxState = 0");
            }
            btnAcc.Enabled = false;
            // The count reported is the number of rows the service returned, not the number of
            // table rows updated.
            labMsg.Text = "成功重计" + dt.Rows.Count + "条学员信息。";
        }

        protected void btnUserAcc_Click(object sender, EventArgs e)
        {
            smsInterface.sms s = new smsInterface.sms();
            DataTable dt = s.GetWXYBinds(swq.smsAccount, swq.smsPassword, 3);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int c = (int)dr["cid"];
                    int res = pi.db.exc("update users set mtwxState = -1 where userid=@userid", new OleDbParameter("@userid", c));
                }
                pi.db.exc("update users set mtwxState = 0 where mtwxState > -1");
                pi.db.exc("update users set mtwxState = 1 where mtwxState = -1");
            }
            else
            {
                pi.db.exc("update users set mtwxState = 0");
            }
            btnUserAcc.Enabled = false;
            labMsg.Text = "成功重计" + dt.Rows.Count + "条员工信息。";
        }
    }
}
