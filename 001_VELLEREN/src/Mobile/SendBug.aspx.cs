/*
 * Sends the error report that Error.aspx cached under "caBug" plus swq.Partition to the BugService
 * web service, along with a summary of installation settings. A signed-in user's id and name go
 * with the cached report; anonymous visitors send user "0" named "mt" and no report text.
 */
using System;
using System.Web;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile
{
    public partial class SendBug : m.staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            object caBug = Cache["caBug" + swq.Partition];
            // Connectivity is checked against SWServiceURL before the service proxy is pointed at
            // the same URL.
            if (!swq.Tools.WebState(swq.SWServiceURL, 15))
                Message.Show(Rs.Messages.无法连接官网, true);
            BugService.BugService s = new BugService.BugService();
            s.Url = swq.SWServiceURL;

            int iscode = 1;
            if (!Chl.IsSN) iscode = 0;
            // The summary has one "key:value" line per setting, joined with newlines.
            string mtcode = string.Format(
            "curl:{0}\nsn:{1}\nrt:{2}\ntel:{3}\nurl:{4}\nstu:{5}\ncla:{6}\nvt:{7}\ndll:{8}",
            swq.URLAuthority, swq.SN, swq.RegType, swq.Tel, swq.SiteUrl,
            swq.MaxStudentCount, swq.MaxClassCount, (int)swq.VersionType, swq.Tools.GetDllCode());

            string ret = "";
            if (UserInfo.Login)
                ret = s.InsertMessage(swq.SchoolName, UserInfo.UserID.ToString(), UserInfo.TrueName, swq.SoftName + swq.Version, swq.VersionType.ToString(),
                    iscode,
                    (caBug == null ? "" : caBug.ToString()) + "\n" + mtcode,
                    Chl.MacCode.ToString());
            else
                ret = s.InsertMessage(swq.SchoolName, "0", "mt", swq.SoftName + swq.Version, swq.VersionType.ToString(),
                    iscode,
                      " \n" + mtcode,
                    Chl.MacCode.ToString());
            // An empty reply means success and drops the cached report; any other text is shown as
            // the reason for failure.
            if (string.IsNullOrEmpty(ret))
            {
                Cache.Remove("caBug" + swq.Partition);
                Message.Show(Rs.Messages.发送成功, true);
            }
            else
            {
                Message.Show("发送失败：" + ret, true);
            }
        }
    }
}
