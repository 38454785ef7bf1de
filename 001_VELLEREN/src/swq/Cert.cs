/*
 * Reads an access certificate from a browser cookie and decides whether a given user may use it.
 * The constructor splits the cookie value on "|||" once. Every property then checks ExistCert
 * again, so a missing, malformed or stale cookie gives false, an empty list and a refused user.
 * IsRead combines the allow/deny flag with whether the user, or one of the user's groups, appears
 * in the list.
 */
using System;
using System.Web;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 访问凭证：浏览器中的 Cookie "Cert_" + Partition，内容为 Md5(凭证密码)|||允许(1)或禁止(0)|||类型$编号|…（类型 0 为用户组，1 为员工）
        /// </summary>
        public class Cert
        {
            string[] parts;

            /// <summary>
            /// 读取当前浏览器的凭证
            /// </summary>
            public Cert()
            {
                HttpCookie cookie = ReadCookie("Cert_" + Partition);
                // A missing cookie or value turns into an empty string, which splits into a single
                // part and so fails the three-part check in ExistCert.
                string value = cookie == null ? "" : cookie.Value ?? "";
                parts = value.Split(new string[] { "|||" }, StringSplitOptions.None);
            }

            /// <summary>
            /// 是否有有效的凭证（凭证密码与系统设置相同）
            /// </summary>
            public bool ExistCert
            {
                // This is also false while CertPwd is empty, and changing CertPwd makes cookies
                // hashed from the old value fail.
                get { return parts.Length == 3 && CertPwd != "" && parts[0] == Tools.Md5(CertPwd); }
            }

            /// <summary>
            /// 列出的用户与用户组是允许（true）还是禁止（false）
            /// </summary>
            public bool Allow
            {
                get { return ExistCert && parts[1] == "1"; }
            }

            /// <summary>
            /// 列出的用户与用户组：类型$编号|…
            /// </summary>
            public string userAndGroup
            {
                get { return ExistCert ? parts[2] : ""; }
            }

            /// <summary>
            /// 员工能否使用此凭证：列出的员工或其用户组允许时可用，禁止时不可用
            /// </summary>
            public bool IsRead(UserInfo userInfo)
            {
                if (!ExistCert) return false;
                bool listed = false;
                foreach (string item in userAndGroup.Split('|'))
                {
                    string[] vs = item.Split('$');
                    if (vs.Length != 2) continue;
                    int id = Tools.GetInt(vs[1]);
                    if (vs[0] == "1" && id == userInfo.UserID) listed = true;
                    if (vs[0] == "0" && userInfo.UserGroupContains(id)) listed = true;
                }
                // The allow flag flips the meaning of the list: with allow, only listed users
                // pass, and with deny, everyone except listed users passes; items not in type$id
                // form were skipped above.
                return Allow ? listed : !listed;
            }
        }
    }
}
