/*
 * Lets a logged-in student change their password and manage the bindings that db.wx_Binds lists in
 * repBinds. Bind reads the bindings by openid when swq.wxUserInfo reports Login. Otherwise it
 * reads them by student ID for the swq.WW.微信学员小助手扫描 type. A select command on a row deletes that
 * binding and rebinds the list.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Student
{
    public partial class Password : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                labStudentName.Text = StuInfo.StudentName;
                labStudentID.Text = StuInfo.StudentID.ToString();

                Bind();
            }
        }

        private void Bind()
        {
            swq.wxUserInfo wu = new swq.wxUserInfo();
            if (wu.Login)
            {
                DataTable tab = db.wx_Binds.GetBinds(wu.Openid);
                repBinds.DataSource = tab;
                repBinds.DataBind();
            }
            else
            {
                DataTable tab = db.wx_Binds.GetBinds(StuInfo.StudentID,(int)swq.WW.微信学员小助手扫描);
                repBinds.DataSource = tab;
                repBinds.DataBind();
            }
        }
        /// <summary>
        /// All three inputs are trimmed before they are checked and saved, so leading and trailing
        /// spaces never become part of a password. A false result from UpdateStudentPasswordTran is
        /// reported as a wrong original password.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            if ((tbxOldPassword.Text.Trim() == "") || (tbxPassword.Text.Trim() == "") || (tbxPassword2.Text.Trim() == ""))
            {
                Message.Show("密码不能为空。", true, true);
            }
            if (tbxPassword.Text.Trim() != tbxPassword2.Text.Trim())
            {
                Message.Show(Rs.Messages.两次密码不同, true, true);
            }
            if (!db.Student.UpdateStudentPasswordTran(tbxOldPassword.Text.Trim(),tbxPassword.Text.Trim(),StuInfo.StudentID))
            {
                Message.Show("原始密码不正确。", true, true);
            }
            // Updates the cached student info so it matches the new password.
            StuInfo.StuPassword = tbxPassword.Text.Trim();
            labMsg.Text = Rs.Messages.设置成功;
        }
        protected void repBinds_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "select")
            {
                // The argument has three parts separated by $. For example, "abc$12$3" gives key
                // "abc", StudentID 12 and UsingFor 3. Fewer than three parts, or non-numeric
                // numbers, make the handler throw.
                string[] temp = e.CommandArgument.ToString().Split('$');

                string OpenIdOrSchoolID = temp[0];
                int StudentID = int.Parse(temp[1]);
                int UsingFor = int.Parse(temp[2]);

                // Only the two listed binding types are deleted. For any other UsingFor value the
                // list is just rebound.
                switch (UsingFor)
                {
                    case (int)swq.WW.微信学员小助手扫描:
                        db.wx_Binds.DeleteBindTran(UsingFor, StudentID, OpenIdOrSchoolID);
                        break;
                    case (int)swq.WW.学员登陆微信公众帐号:
                        db.wx_Binds.DeleteBindTran(UsingFor, StudentID, OpenIdOrSchoolID);
                        break;
                }
                Bind();
            }
        }
    }
}
