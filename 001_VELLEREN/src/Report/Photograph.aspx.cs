/*
 * Builds the launch URL for the local print client and hands it to the browser. The URL takes one
 * of two forms, chosen by swq.PrintType. The LocalBHO form sends the client to report/getxml.ashx,
 * passing this page's own query string on. The LocalApp form carries the user's identity and
 * picture size as one Base64 block. A startup script defines loadPrintUrl, which passes the URL to
 * __mt_Link only after VerifyPlugins succeeds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.Report
{
public class Photograph : VELLEREN.autoUserInfo
{
	protected void Page_Load(object sender, System.EventArgs e)
	{
        swq.JScript.VerifyPlugins();

        int doctype = 0;
        // DocType falls back to 0 when absent, but int.Parse throws on a present non-numeric
        // value.
        if (!string.IsNullOrEmpty(Request.QueryString["DocType"]))
            doctype = int.Parse(Request.QueryString["DocType"]);

        string baseaddress = swq.URLAuthority + swq.SystemVirtualPath;

        string url = "";

        if (swq.PrintType == VELLEREN.UserCol.PrintType.LocalBHO)
        {
            url +=
            string.Format(
                "cytania://type=2&lowestversion={0}&encoding={1}&baseaddress={2}&xmlurl={3}&doctype={4}&printmode={5}&geturl={6}",
                (swq.ClientControlVersion),
                ("utf-8"),
                Server.UrlEncode(baseaddress),
                Server.UrlEncode("report/getxml.ashx" + Request.Url.Query),
                doctype,
                Server.UrlEncode(Request.QueryString["PrintMode"] ?? swq.PrintMode.ToString()),
                Server.UrlEncode("report/geturl.aspx")
                );
        }
        if (swq.PrintType == VELLEREN.UserCol.PrintType.LocalApp)
        {
            // LocalApp replaces url outright. If PrintType matches neither branch, url stays empty
            // and __mt_Link receives an empty string.
            url = string.Format(
                    "type=2&lowestversion={0}&encoding={1}&baseaddress={2}&uid={3}&u={4}&p={5}&sid={6}&picwidth={7}&picheight={8}",
                    (swq.ClientControlVersion),
                    ("utf-8"),
                    Server.UrlEncode(baseaddress),
                    UserInfo.UserID,
                    UserInfo.UserName,
                    UserInfo.Password,
                    UserInfo.SchoolID,
                    swq.PicWidth, swq.PicHeight
                    );
            url = "velleren://" + swq.Tools.EncodeBase64("utf-8", url);
        }
        // The doubled braces in the format string produce literal JavaScript braces around the
        // inserted call.
        ClientScript.RegisterStartupScript(typeof(string),
                "__swc",
                string.Format("function loadPrintUrl() {{if (VerifyPlugins()) {{{0}}} }}", "__mt_Link(\"" + url + "\");"), true);

    }
}
}
