/*
 * Lets a signed-in student link other student accounts and switch to one of them. btnPost checks
 * the entered number and password, then stores the link under the current StudentID unless it is
 * the same account. Choosing a linked account in the repeater loads that account's stored password
 * and passes it to Login. Login sets the student cookies for that account and goes to index.aspx.
 */
namespace VELLEREN.Mobile.Student {
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    public partial class SubAccount : autoStudentInfo {
        protected void Page_Load(object sender, EventArgs e) {
            if (!IsPostBack) {
                Bind();
            }
        }

        protected void Login(string UserName, string password) {
            Message msg = new Message(true);
            if (UserName.Trim() == "") {
                msg.Add("请输入用户名！");
            }
            if (password.Trim() == "") {
                msg.Add("请输入密码！");
            }
            // The existence check runs even when a field was empty, and its error is added to the
            // same msg as the others.
            bool sss = db.Student.ExistStudent(swq.Tools.GetInt(UserName), password.Trim());
            if (!sss) {
                msg.Add("用户名或密码错误！");
            }

            if (msg.CallValidate()) {

                // Cookie names carry swq.Partition as a suffix. The password cookie holds
                // swq.Tools.Md5_32 applied to swq.Tools.Md5 of the trimmed password, not the plain
                // text.
                Response.Cookies["StudentID" + swq.Partition].Value = swq.Tools.GetInt(UserName.Trim()).ToString();
                Response.Cookies["StuPassword" + swq.Partition].Value = swq.Tools.Md5_32(swq.Tools.Md5(password.Trim()));
                // int.Parse here throws on a non-numeric name, unlike GetInt above. The student
                // name is URL-encoded before it goes into the cookie.
                Response.Cookies["StudentName" + swq.Partition].Value = System.Web.HttpContext.Current.Server.UrlEncode(db.GetValue("Student", "StudentName", "StudentID", int.Parse(UserName.Trim())).ToString());

                swq.Web.Goto("index.aspx");
            }
        }

        protected void btnPost_Click(object sender, EventArgs e) {
            if (db.Student.ExistStudent(swq.Tools.GetInt(tbxUserName.Text), tbxPassword.Text.Trim())) {
                DataTable dt = db.Student.GetStudent(swq.Tools.GetInt(tbxUserName.Text));
                if (dt.Rows.Count > 0) {
                    //保存账户切换
                    if (StuInfo.StudentID != swq.Tools.GetInt(tbxUserName.Text)) {
                        db.Student.InsertSubStuAccountTran(StuInfo.StudentID, swq.Tools.GetInt(tbxUserName.Text), dt.Rows[0]["StudentName"].ToString(), (int)dt.Rows[0]["Sex"], "");
                    }
                    Bind();
                }
            } else {
                Message.Show("绑定失败。", true);
            }
        }

        private void Bind() {
            DataTable dt = db.Student.GetSubStuAccount(StuInfo.StudentID);
            repBlock.DataSource = dt;
            repBlock.DataBind();
        }

        #region 属性：对象ID
        public int id {
            get {
                return Convert.ToInt32(ViewState["id"] == null ? "-1" : ViewState["id"]);
            }
            set {
                ViewState["id"] = value;
            }
        }
        #endregion

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e) {
            if (e.CommandName == "Select") {

                id = int.Parse(e.CommandArgument.ToString());

                // The stored password from the Student row is passed to Login as if it were typed,
                // so switching needs no password entry.
                DataTable dt = db.Student.GetStudent(id);
                if (dt.Rows.Count > 0) {
                    //桥接
                    Login(e.CommandArgument.ToString(), dt.Rows[0]["password"].ToString());
                }
            }
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e) {
        }
    }//class

}//namespace
