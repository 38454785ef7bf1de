/*
 * Anonymous handler that texts a numeric verification code to a phone already registered as a
 * student or user. The request's acode must be a key in WeiXin.oauth_response.opens with a count
 * of at most 20. It must also equal the hash code of the session user's Openid. The code and phone
 * are then stored in session, and the acode's counter is raised.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace VELLEREN.weixin
{
    /// <summary>
    /// 微信验证功能 发送验证码至手机  匿名
    /// </summary>
    public class sendvsms : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            swq.wxUserInfo wui = new swq.wxUserInfo();

            // A missing acode becomes 0, and a non-numeric one makes int.Parse throw. If acode is
            // not a key in opens, nothing is logged or written.
            int acode = int.Parse(context.Request.QueryString["acode"] ?? "0");
            
            if (WeiXin.oauth_response.opens.ContainsKey(acode))
            {
                if (WeiXin.oauth_response.opens[acode] > 20)
                {
                    swq.Web.SetLog("验证码发送超量。" + wui.Openid);
                }
                else if (acode == wui.Openid.GetHashCode())
                {
                    context.Response.ContentType = "text/plain";

                    string phone = context.Request.QueryString["phone"] ?? "";

                    phone = phone.Trim();

                    if (!string.IsNullOrEmpty(phone))
                    {
                        if (db.Student.ExistPhone(phone) + db.Users.ExistPhone(phone) > 0)
                        {
                            //在主数据表中存在 则发送至手机
                            int code;
                            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                            {
                                byte[] bytes = new byte[4];
                                rng.GetBytes(bytes);
                                // Four random bytes read as an unsigned int, modulo 89999, give 0
                                // to 89998, so the code lies between 10000 and 99998. For example,
                                // a draw of 90000 gives 10001.
                                code = 10000 + (int)(BitConverter.ToUInt32(bytes, 0) % 89999);
                            }

                            context.Session["code"] = code;

                            context.Session["phone"] = phone;
                            swq.SystemMsg.Send_VCode(phone, code);

                            // The counter rises only after a code is sent, so unknown or empty
                            // phones do not count towards the limit of 20 checked above.
                            WeiXin.oauth_response.opens[acode]++;
                        }
                        else
                        {
                            swq.Web.SetLog( "手机号：" + phone + "不存在。");
                        }
                    }
                    else
                    {
                        swq.Web.SetLog("手机号不存在。" );
                    }
                }
                else
                {
                    swq.Web.SetLog("验证码发送未通过审核。" + wui.Openid + "|" + acode + "|" + wui.Openid.GetHashCode());
                }

            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
