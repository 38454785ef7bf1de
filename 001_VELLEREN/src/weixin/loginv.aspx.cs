/*
 * Lets a signed-in WeChat user authorize a pending login. The page reads the user's bindings by
 * OpenID: one binding gets a confirm button, several get a repeater to pick an identity. Either
 * path ends in Login, which checks that the chosen student or staff ID still exists. It then
 * caches [user type, ID, empty] for 60 seconds under a key built from the query-string key, which
 * is the entry loginListening looks for. Users who are not signed in see the follow QR code
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using NPOI.SS.Formula.Functions;


namespace VELLEREN.weixin
{
    public partial class loginv : m.staticUserInfo 
    {
        /// <summary>
        /// Created with each page instance; its Login and Openid values drive every branch below.
        /// </summary>
        private swq.wxUserInfo wu = new swq.wxUserInfo();
        
        protected void Page_Load(object sender, EventArgs e)
        {
            string key = Request.QueryString["key"] ?? "";

            // Only the first GET sets up the view; postbacks from btnV or repBinds rely on
            // ViewState and the repeater's own state.
            if (!IsPostBack)
            {                
                if (wu.Login)
                {
                    DataTable dt = db.wx_Binds.GetBinds(wu.Openid ?? "");

                    if (dt.Rows.Count > 0)
                    {
                        // With exactly one binding, the identity is kept in ViewState so
                        // btnV_Click can use it on postback without another lookup.
                        if (dt.Rows.Count == 1)
                        {
                            labMsg.Text = "PC端正在登录："+swq.SystemName;
                            this.ViewState["OpenID"] = dt.Rows[0]["OpenID"];
                            this.ViewState["CID"] = dt.Rows[0]["CID"];
                            this.ViewState["UserType"] = dt.Rows[0]["UserType"];
                        }
                        else
                        {
                            // With several bindings ViewState stays empty, so btnV would do
                            // nothing; it is hidden and the user chooses through repBinds.
                            repBinds.DataSource = db.wx_Binds.GetBinds(wu.Openid ?? "");
                            repBinds.DataBind();
                            btnV.Visible = false;
                            divBinds.Visible = true;
                            labMsg.Text = "请选择身份。";
                        }
                    }
                    else
                    {
                        //清除登陆状态
                        wu.Quit();
                    }

                }
                else
                {
                    
                    labMsg.Text = "您尚未关注本校公众号，请长按下方二维码扫码关注。";
                    divAWM.Visible = true;
                    imgCode.Src = swq.SystemVirtualPath + swq.wx_2code;
                }
            }
        }

        protected void btnV_Click(object sender, EventArgs e)
        {
            // ViewState holds the identity only when Page_Load found a single binding; otherwise
            // the click has no effect.
            if (this.ViewState["OpenID"] != null)
            {
                this.Login(this.ViewState["OpenID"].ToString(), (int)this.ViewState["CID"], (int)this.ViewState["UserType"]);
            }
        }

        protected void repBinds_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "select")
            {
                // The argument splits on '$' into three parts; the first is not passed on, since
                // Login looks bindings up by wu.Openid. Non-numeric second or third parts make
                // int.Parse throw.
                string ag = e.CommandArgument.ToString();
                string[] arrag = ag.Split('$');

                string o = arrag[0];
                int cid = int.Parse(arrag[1]);
                int ut = int.Parse(arrag[2]);

                // User types other than 学员 and 员工 fall through without any message.
                switch (ut)
                {
                    case (int)swq.UserType.学员:

                        Login(wu.Openid, cid, ut);
                        break;

                    case (int)swq.UserType.员工:

                        // For staff the Users row is checked first, so a missing user gets a
                        // message instead of an authorization.
                        List<Object> list = pi.db.getItems("Select UserName,Password from Users where UserID=" + cid);

                        if (list != null && list.Count > 0)
                        {
                            Login(wu.Openid, cid, ut);
                        }
                        else
                        {
                            Message.Show("员工不存在。");
                        }
                        break;
                }
            }
        }

        private void Login(string OpenID,int CID, int UserType)
        {
            string key = Request.QueryString["key"] ?? "";

            // Nothing is written to labMsg when wu.Login is false. The bindings are re-read, so a
            // binding removed after the page loaded stops the authorization.
            if (wu.Login)
            {
                DataTable dt = db.wx_Binds.GetBinds(wu.Openid??"");

                if (dt.Rows.Count > 0)
                {
                    bool isexist = false;

                    if (UserType == (int)swq.UserType.学员)
                        isexist = pi.db.isExist("Select StudentID from Student where StudentID = " + CID);
                    else
                        isexist = pi.db.isExist("Select UserID from Users where UserID = " + CID);

                    if (isexist)
                    {
                        string strKey = key;
                        List<string> lstInfo = new List<string>(); 

                        // The trailing '|' makes Split return three items with the last one empty;
                        // for example type 1 and ID 12 give ["1","12",""]. The length check
                        // therefore always passes, and loginListening reads only the first two
                        // items.
                        string strInfo = $"{UserType}|{CID}|";
                        string[] arrInfo = strInfo.Split('|');
                        if (arrInfo.Length == 3)
                        {
                            try
                            {
                                lstInfo.Add(arrInfo[0]); lstInfo.Add(arrInfo[1]); lstInfo.Add(arrInfo[2]);
                                string cacheKey = "caLoginV_" + swq.Tools.Md5(strKey) + swq.Partition;
                                // Absolute expiry of 60 seconds: the matching loginListening
                                // request must arrive within that window, and it removes the entry
                                // on first read. Insert replaces any entry already stored under
                                // the same key.
                                HttpRuntime.Cache.Insert(cacheKey, lstInfo, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                                labMsg.Text = "授权成功。";
                            }
                            catch (Exception ex)
                            {
                                labMsg.Text = "授权失败，错误码：" + ex.Message;
                            }
                        }
                    }
                    else
                    {
                        labMsg.Text = "绑定信息失效，请重新绑定帐号。";
                    }

                }
                else
                {
                    labMsg.Text = "用户信息不存在。";
                }
            }
        }

        protected void btnAddBind_Click(object sender, EventArgs e)
        {
            // Sends the user to the OAuth handler in bind mode to add another binding.
            Response.Redirect("oauth_login.ashx?action=bind");
        }
    }
}
