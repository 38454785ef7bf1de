/*
 * Takes a feedback subject, type and body from the signed-in user and, once both text fields are
 * non-blank, sends them to a remote bug service. A diagnostic payload goes with them, describing
 * the installation and the user. The click handler collects missing-field messages first and
 * builds the payload only if that check passes. After the call it clears the form and shows a
 * script-mode confirmation.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;

namespace VELLEREN.User
{
	public class PostUseReport : autoUserInfo
	{
		protected HtmlLink linkStyle;
		protected HtmlForm Form1;
		protected TextBox tbxReportName;
		protected RequiredFieldValidator _tbxReportName;
		protected DropDownList ddlUseReportType;
		protected TextBox tbxReportContent;
		protected RequiredFieldValidator _tbxReportContent;
		protected Button btnPost;
		protected DataList DataList1;
		
		#region 按钮事件	

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack) 
			{
				Bind();
			}
		}	

		private void Bind()
		{
			
		}

		protected void btnPost_Click(object sender, System.EventArgs e)
		{
            // Each blank field adds its own message before CallValidate is asked, so a submit with
            // both fields empty reports both problems at once instead of stopping at the first.
            Message _msg = new Message();
			if (tbxReportName.Text.Trim() == "")
			{
				_msg.Add("请输入反馈主题！");
			}
			if (tbxReportContent.Text.Trim() == "")
			{
				_msg.Add("请输入反馈内容！");
			}
            if (_msg.CallValidate())
			{
                // The payload is a pipe-separated list of Key=value pairs, and each value is
                // Base64 of its UTF-8 text. A value holding "|" or "=" therefore cannot break the
                // split. The last pair, Mobile, has no trailing pipe.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.AppendFormat("VersionType={0}|", swq.Tools.EncodeBase64("utf-8", swq.VersionType.ToString()));
                sb.AppendFormat("MajorVersion={0}|", swq.Tools.EncodeBase64("utf-8", swq.MajorVersion.ToString()));
                sb.AppendFormat("FileVersion={0}|", swq.Tools.EncodeBase64("utf-8", swq.FileVersion.ToString()));
                sb.AppendFormat("MacCode={0}|", swq.Tools.EncodeBase64("utf-8", Chl.MacCode.ToString()));
                sb.AppendFormat("SN={0}|", swq.Tools.EncodeBase64("utf-8", swq.SN));
                sb.AppendFormat("RegType={0}|", swq.Tools.EncodeBase64("utf-8", swq.RegType.ToString()));
                sb.AppendFormat("SoftName={0}|", swq.Tools.EncodeBase64("utf-8", swq.SoftName));
                // Only two names are ever sent: any database type other than Access is reported as
                // "SqlServer".
                sb.AppendFormat("DatabaseType={0}|", swq.Tools.EncodeBase64("utf-8", swq.DatabaseType == DatabaseType.Access ? "Access" : "SqlServer"));
                sb.AppendFormat("MaxStudentCount={0}|", swq.Tools.EncodeBase64("utf-8", swq.MaxStudentCount.ToString()));
                sb.AppendFormat("MaxClassCount={0}|", swq.Tools.EncodeBase64("utf-8", swq.MaxClassCount.ToString()));
                sb.AppendFormat("DllCode={0}|", swq.Tools.EncodeBase64("utf-8", swq.Tools.GetDllCode()));

                sb.AppendFormat("Url={0}|", swq.Tools.EncodeBase64("utf-8", Page.Request.Url.ToString()));
                sb.AppendFormat("UserID={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.UserID.ToString()));
                sb.AppendFormat("TrueName={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.TrueName));
                sb.AppendFormat("GroupNames={0}|", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.GroupNames));
                sb.AppendFormat("WXID={0}|", swq.Tools.EncodeBase64("utf-8", "UserInfo.PurviewInfo.wxid"));
                sb.AppendFormat("Mobile={0}", swq.Tools.EncodeBase64("utf-8", UserInfo.PurviewInfo.mobile));

                // The whole pipe-joined string is Base64-encoded once more, so the receiver
                // decodes twice: first the full string, then each value after splitting on "|" and
                // "=".
                string ReportContent = swq.Tools.EncodeBase64("utf-8", sb.ToString());
                                
                VELLEREN.BugService.BugService cc = new VELLEREN.BugService.BugService();
                // Subject and content are trimmed exactly as in the checks above, so the stored
                // text matches what was validated.
                cc.InsertUseReportTran(tbxReportName.Text.Trim(),ddlUseReportType.SelectedValue,tbxReportContent.Text.Trim(),"",swq.smsAccount,swq.smsPassword,ReportContent);

				Bind();
				// The boxes are cleared only after the service call returns; if that call throws,
				// the user's text stays in place and no success message appears.
				tbxReportName.Text = "";
				tbxReportContent.Text = "";
				Message.Show("提交反馈成功！",MessageMode.Script);
            }	
		}
		
		#endregion

	}

}
