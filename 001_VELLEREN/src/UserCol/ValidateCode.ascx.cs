/*
 * Checks a user's typed captcha against a code held in session state. On load it points an image
 * at the code handler and registers script that reloads that image with a random query value. The
 * session key joins a fixed prefix, swq.Partition and this control's Partition, so controls with
 * different Partition values keep separate codes.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    public class ValidateCode : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.TextBox tbxValidateNum;
        protected System.Web.UI.WebControls.Image imgCode;
        protected System.Web.UI.WebControls.RequiredFieldValidator __tbxValidateNum;
        protected System.Web.UI.WebControls.RegularExpressionValidator _tbxValidateNum;

        /// <summary>
        /// 验证码分块。可以决定同一界面的多个验证码
        /// </summary>
        public string Partition
        {
            // Kept in view state so it survives postbacks; a missing value reads as null, which
            // joins the session key as an empty string.
            get { return ViewState["Partition"] is string ? (string)ViewState["Partition"] : null; }
            set { ViewState["Partition"] = value; }
        }

        public string ValidateNo
        {
            get
            {
                // With no stored code this returns an empty string, which makes Validate fail.
                if (HttpContext.Current.Session["ValationNo" + swq.Partition + Partition] == null)
                {
                    return "";
                }
                else
                {
                    return HttpContext.Current.Session["ValationNo" + swq.Partition + Partition].ToString();
                }
            }
        }

        public string InputCode
        {
            get
            {
                return tbxValidateNum.Text.Trim();
            }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get { return ViewState["ErrorMessage"] is string ? (string)ViewState["ErrorMessage"] : null; }
            set { ViewState["ErrorMessage"] = value; }
        }

        public bool Validate()
        {
            // The comparison ignores case, so a stored "aB3" matches the input "ab3".
            if (!string.IsNullOrEmpty(ValidateNo) && ValidateNo.ToLower() == InputCode.ToLower())
            {
                // Both branches remove the stored code, so a second call with no new code stored
                // returns false.
                Clear();
                return true;
            }
            else
            {
                Clear();
                return false;
            }
        }

        public void Clear()
        {
            Session.Remove("ValationNo" + swq.Partition + Partition);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Null means no custom message was set, so both validators fall back to the default
            // prompt.
            if (ErrorMessage == null)
            {
                __tbxValidateNum.ErrorMessage = "请输入验证码！";
                _tbxValidateNum.ErrorMessage = "请输入验证码！";
            }
            else
            {
                __tbxValidateNum.ErrorMessage = ErrorMessage;
                _tbxValidateNum.ErrorMessage = ErrorMessage;
            }

            imgCode.ImageUrl = "../GetCode.ashx?Partition=" + Partition;


            // string.Format fills {0}, {1} and {2} below, and the doubled braces come out as
            // literal braces in the script.
            string js = @"
                        var partition = ""{0}"";
                        function ChangeVerifyCode(img) {{
                            if(img != null)
                            {{
                                img.vlaue = """";
                                img.focus = """";
                                img.src = '{2}GetCode.ashx?partition=' + partition + ""&time="" + Math.random();
                            }}
                        }}

                        ChangeVerifyCode(document.getElementById(""{1}""));";
            // The fixed key means the page emits this script once, even when several instances of
            // the control load.
            if (!Page.ClientScript.IsStartupScriptRegistered("__swjs_ValidateNo"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "__swjs_ValidateNo", string.Format(js, Partition, imgCode.ClientID, swq.SystemVirtualPath), true);
            }
        }
    }
}
