/*
 * Lets an SMS sending client log in, poll for queued messages, fetch a batch and report each
 * send's result. Login uses the same user and purview check as the Class service. It stores the
 * ticket under api_Ticket, though, with the ticket name set to UserName|UserID. IsLogin later
 * decrypts that ticket and compares its name with the plain cookies, and every queue method
 * requires IsLogin.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Security;
using System.Data;

namespace VELLEREN.WebAPI
{
    /// <summary>
    /// SMS 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SMS : System.Web.Services.WebService
    {
        [WebMethod(Description = "登录验证，密码需要使用MD5加密16位，SchoolID为0时表示全局权限。")]
        public int Login(string UserName, string Password, int SchoolID, decimal Version)
        {
            return login(UserName, Password, SchoolID, Version);
        }

        /// <summary>
        /// Return codes match the Class service login. A positive value is the user ID. With
        /// Version &gt; 0 every failure ends as -202, and with Version 0 a missing purview gives
        /// -1.
        /// </summary>
        public int login(string UserName, string Password, int SchoolID, decimal Version)
        {
            int ReturnNum = db.Users.UserAPILogin(UserName, Password);

            bool Purview = IsPurview(Purviews.其它_普通用户_允许API调用, ReturnNum, SchoolID);

            if (Purview == false)
            {
                if (Version > 0)
                {
                    ReturnNum = -200;
                }
                else
                {
                    ReturnNum = -1;
                }
            }
            if (ReturnNum > 0)
            {
                HttpContext.Current.Response.Cookies["api_UserID" + swq.Partition].Value = ReturnNum.ToString();
                HttpContext.Current.Response.Cookies["api_UserName" + swq.Partition].Value = UserName;
                // The ticket name joins the name and the ID with a bar, for example abc|15, and
                // the ticket lasts FormsAuthentication.Timeout minutes.
                HttpContext.Current.Response.Cookies["api_Ticket" + swq.Partition].Value = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(UserName + "|" + ReturnNum.ToString(), false, (int)FormsAuthentication.Timeout.TotalMinutes));
            }
            else
            {
                if (Version > 0)
                {
                    ReturnNum = -202;
                }
            }

            return ReturnNum;
        }

        [WebMethod(Description = "判断是否已登录。")]
        public bool IsLogin()
        {
            HttpCookie ticketCookie = HttpContext.Current.Request.Cookies["api_Ticket" + swq.Partition];
            if (HttpContext.Current.Request.Cookies["api_UserName" + swq.Partition] != null && HttpContext.Current.Request.Cookies["api_UserID" + swq.Partition] != null && ticketCookie != null)
            {
                FormsAuthenticationTicket ticket = null;
                // Decrypt throws on text that is not a valid ticket. The catch turns that into a
                // failed login instead of a SOAP fault.
                try { ticket = FormsAuthentication.Decrypt(ticketCookie.Value); }
                catch { ticket = null; }
                // This ties the plain cookies to the ticket. Changing api_UserID to 16 while the
                // ticket still names abc|15 fails the check.
                return ticket != null && ticket.Name == HttpContext.Current.Request.Cookies["api_UserName" + swq.Partition].Value + "|" + HttpContext.Current.Request.Cookies["api_UserID" + swq.Partition].Value;
            }
            return false;
        }

        [WebMethod(Description = "判断是否存在短信。")]
        public bool ExistSMS()
        {
            if (IsLogin() == false)
            {
                return false;
            }

            return swq.Cache.ExistSMS;
        }

        [WebMethod(Description = "刷新是否存在短信缓存。")]
        public void RestartExistSMS()
        {
            // Only logged-in callers can remove the caExistSMS cache entry, so ExistSMS then no
            // longer reads that stored value.
            if (IsLogin())
                swq.Cache.RemoveCache("caExistSMS");
        }

        [WebMethod(Description = "返回指定数量的短信。")]
        public DataTable GetSendings(int Amount, string macID)
        {
            if (IsLogin() == false)
            {
                return null;
            }

            // The batch size comes from swq.smsSendBatchAmount.
            return db.Sending.GetSendings(swq.smsSendBatchAmount);
        }

        [WebMethod(Description = "设置发送结果。")]
        public void SendResult(int smsID, bool Success, int errorNum)
        {
            if (IsLogin())
                db.SMSAPI.InsertSendLogTran(smsID, Success, errorNum);
        }

        /// <summary>
        /// EnableSession is required here. Without it the Session property is null, and the
        /// not-logged-in branch would throw.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "返回文本登录状态。")]
        public string LoginText()
        {
            if (IsLogin())
            {
                return "已登录" + HttpContext.Current.Request.Cookies["api_UserName" + swq.Partition].Value; ;
            }
            return "未登录" + Session.SessionID;
        }

        /// <summary>
        /// This is the same 1-based lookup as in the Class service: purview value n reads Items[n -
        /// 1], and a missing cache or a short list denies.
        /// </summary>
        private bool IsPurview(Purviews purviewName, int UserID, int SchoolID)
        {
            UserPurview psc = PurviewData.GetPurviewCache(UserID, SchoolID);
            if (psc != null)
            {
                if (psc.Purview.Items.Count >= (int)purviewName)
                {
                    return psc.Purview.Items[(int)purviewName - 1] != 0;
                }
            }
            return false;
        }

        [WebMethod(Description = "根据学号、密码返回默认手机号。")]
        public string GetMobileTel(int StudentID, string Password)
        {
            string returnValuw = db.Student.GetPhone(StudentID, Password);
            return returnValuw;
        }
    }
}
