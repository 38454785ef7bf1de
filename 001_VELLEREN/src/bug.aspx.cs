/*
 * Sends an error report to a remote bug service each time the page loads. It reads the report text
 * that the error page cached under a per-partition key and appends license and site details. It
 * then calls InsertMessage on the service. An empty reply counts as success and removes the cached
 * entry, so the same report is not sent again.
 */
using System; 
using System.Collections.Generic; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.WebControls; 
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN
{
    public partial class SendBug : staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This key is written by the error page. The value is null when nothing is stored
            // under it.
            object log = Cache["caBug" + swq.Partition];
            // A failed check only shows a message, and the send below still runs.
            if (!swq.Tools.WebState(swq.SWServiceURL, 15))
            {
                Message.Show(Rs.Messages.无法连接官网);
            }
            VELLEREN.BugService.BugService bserver = new BugService.BugService();
            bserver.Url = swq.SWServiceURL;
            // regMode is 1 when Chl.IsSN is true and 0 otherwise.
            int regMode = 1;
            bool testState = Chl.IsSN;

            if (!testState)
            {
                regMode = 0;
            }
            string details = string.Format("curl:{0}\nsn:{1}\nrt:{2}\ntel:{3}\nurl:{4}\nstu:{5}\ncla:{6}\nvt:{7}\ndll:{8}", swq.URLAuthority, swq.SN, swq.RegType, swq.Tel, swq.SiteUrl, swq.MaxStudentCount, swq.MaxClassCount, (int)(swq.VersionType), swq.Tools.GetDllCode());
            string result = "";
            // Only logged-in users get the cached report text attached. Anonymous sends use user
            // id "0" and only the details block.
            if (UserInfo.Login)
                result = bserver.InsertMessage(swq.SchoolName, UserInfo.UserID.ToString(), UserInfo.TrueName, swq.SoftName + swq.Version, (swq.VersionType).ToString(), regMode, (log == null ? "" : log.ToString()) + "\n" + details, Chl.MacCode.ToString());
            else
                result = bserver.InsertMessage(swq.SchoolName, "0", "mt", swq.SoftName + swq.Version, (swq.VersionType).ToString(), regMode, " \n" + details, Chl.MacCode.ToString());

            // An empty result means success. Any other text is shown as the failure reason, and
            // the cached report is kept.
            if (string.IsNullOrEmpty(result))
            {
                Cache.Remove("caBug" + swq.Partition);
                Message.Show(Rs.Messages.发送成功);
            }
            else
            {
                Message.Show("发送失败：" + result);
            }
        }
    }
}
