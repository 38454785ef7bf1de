/*
 * On the first, non-postback load, the page reports installation details to remote services and
 * then tidies the temp folder. For trial versions it first checks that the service URL is
 * reachable, then posts a message with site, license and user details. Next it tries up to three
 * base addresses in turn through Conn, stopping at the first one whose reply does not start with
 * "error:". Conn stores any announcement or media text on swq and caches the media reply and its
 * hash in files under swq.SystemTempPath. The hash is sent back on the next request. Finally, .tmp
 * files older than an hour are deleted.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace VELLEREN.frame
{
    public class SendMsg : autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Everything below runs only on the initial request, so postbacks skip both the
            // reporting and the cleanup.
            if (!IsPostBack)
            {
                // The SOAP call is made only for trial versions, and only when swq.Tools.WebState
                // reports true for the service URL.
                if (swq.VersionType == VersionType.Trial)
                {
                    //测试用户发送系统消息
                    if (swq.Tools.WebState(swq.SWServiceURL, 4))
                    {
                        BugService.BugService mtservice = new BugService.BugService();
                        mtservice.Url = swq.SWServiceURL;

                        // threeDay is 1 when Chl.IsSN is true and 0 otherwise, and it is passed as
                        // the sixth argument to InsertMessage.
                        int threeDay = 1;
                        if (Chl.IsSN == false)
                        {
                            threeDay = 0;
                        }

                        // words packs the license and site fields as newline-separated key:value
                        // lines, with the version type sent as its integer value.
                        string words = string.Format(
                            "curl:{0}\nsn:{1}\nrt:{2}\ntel:{3}\nurl:{4}\nstu:{5}\ncla:{6}\nvt:{7}\ndll:{8}",
                            swq.URLAuthority, swq.SN, swq.RegType, swq.Tel, swq.SiteUrl, swq.MaxStudentCount, swq.MaxClassCount, (int)swq.VersionType, swq.Tools.GetDllCode());
                        string resultr = mtservice.InsertMessage(swq.SchoolName, UserInfo.UserID.ToString(), UserInfo.TrueName, swq.SoftName + swq.Version, swq.VersionType.ToString(), threeDay, words, Chl.MacCode.ToString());

                    }
                }

                // Conn returns "error" only when the reply starts with "error:", and only then is
                // the next base address tried, so at most three requests are made. An exception
                // from any of them ends the chain and is logged, and ClearTempFiles still runs
                // afterwards.
                try
                {
                    string url = Conn(swq.Tools.DecodeBase64("utf-8", db.Parameter003));
                    if (url == "error")
                    {
                        string url1 = Conn(swq.Tools.DecodeBase64("utf-8", db.Parameter004));
                        if (url1 == "error")
                        {
                            Conn(swq.Tools.DecodeBase64("utf-8", db.Parameter005));
                        }
                    }
                }
                catch (Exception ex)
                {
                    swq.Web.SetLog(ex);
                }

                ClearTempFiles();

            }
        }

        /// <summary>
        /// Builds the request URL by appending a decoded format string to baseu and filling its
        /// placeholders in order. Index 0 is empty, followed by the version type as an int, the
        /// major and file versions, the machine code, serial, registration type and product name.
        /// Then come a database flag of 1 when DatabaseType is 0 and 2 otherwise, the two limits,
        /// the URL-encoded current request URL, the DLL code, and the last cached reply hash.
        /// </summary>
        private string Conn(string baseu)
        {
            string url = string.Format(baseu + swq.Tools.DecodeBase64("utf-8", db.Parameter006),
                "", (int)swq.VersionType, swq.MajorVersion, swq.FileVersion, Chl.MacCode,
                swq.SN, swq.RegType, swq.SoftName, (int)swq.DatabaseType == 0 ? 1 : 2,
                swq.MaxStudentCount, swq.MaxClassCount, HttpContext.Current.Server.UrlEncode(Request.Url.ToString()), swq.Tools.GetDllCode(), getLateUdateV());
            // The reply is classified by prefix. Any reply not starting with "error:" yields "ok"
            // even when no prefix below matches, and in that case nothing is stored.
            string rs = swq.Tools.GetMTMsg_NotUBB(url, "mt001");
            if (rs.StartsWith("error:"))
            {
                return "error";
            }
            else
            {
                if (rs.StartsWith("ann:"))
                {
                    // "ann:" replies are UBB-encoded before storage, while "sy:" replies are
                    // stored unchanged with their prefix included.
                    swq.SuwangMsg = swq.Tools.UBBEncode(rs);
                }
                if (rs.StartsWith("sy:"))
                {
                    swq.SuwangMsg = rs;
                }
                if (rs.StartsWith("media:"))
                {
                    // Replace removes every "media:" occurrence, not only the leading one. The
                    // result goes to swq.MTAD and serviceinfo.txt, while the hash of the full
                    // reply becomes the final placeholder of the next request.
                    swq.MTAD = rs.Replace("media:", "");
                    WriteServiceInfo(rs.Replace("media:", ""));
                    setLateUdateV(rs.GetHashCode().ToString());
                }
                return "ok";
            }
        }

        /// <summary>
        /// Returns the cached media text, or an empty string when serviceinfo.txt does not exist.
        /// </summary>
        private string ReadServiceInfo()
        {
            string result = "";
            string logfilename = swq.SystemTempPath + "serviceinfo.txt";
            if (System.IO.File.Exists(logfilename))
            {
                StreamReader objReader = System.IO.File.OpenText(logfilename);
                result = objReader.ReadToEnd();
                objReader.Close();
                objReader.Dispose();
            }
            return result;
        }

        private void WriteServiceInfo(string content)
        {
            string logfilename = swq.SystemTempPath + "serviceinfo.txt";
            // With append set to false, the file is overwritten, so it holds only the latest
            // reply, written as UTF-8.
            StreamWriter wr = new StreamWriter(logfilename, false, System.Text.Encoding.UTF8);
            wr.Write(content);
            wr.Close();
            wr.Dispose();
        }
        /// <summary>
        /// Returns the stored hash, or an empty string before the first media reply, so the first
        /// request carries an empty final parameter.
        /// </summary>
        private string getLateUdateV()
        {
            string result = "";
            string logfilename = swq.SystemTempPath + "serviceupdatev.txt";
            if (System.IO.File.Exists(logfilename))
            {
                StreamReader objReader = System.IO.File.OpenText(logfilename);
                result = objReader.ReadToEnd();
                objReader.Close();
                objReader.Dispose();
            }
            return result;
        }

        private void setLateUdateV(string v)
        {
            string logfilename = swq.SystemTempPath + "serviceupdatev.txt";
            StreamWriter wr = new StreamWriter(logfilename, false, System.Text.Encoding.UTF8);
            wr.Write(v);
            wr.Close();
            wr.Dispose();
        }

        /// <summary>
        /// Names are collected during the scan and deleted afterwards. A .tmp file qualifies when
        /// its last write time plus one hour is earlier than cDateTime.Now; for example, a file
        /// written at 10:00 is removed from 11:00:01 on. Any failure stops the remaining deletions
        /// and is logged.
        /// </summary>
        private void ClearTempFiles()
        {
            try
            {
                //清理临时文件
                List<string> filenames = new List<string>();
                DirectoryInfo dir = new DirectoryInfo(swq.SystemTempPath);
                FileSystemInfo[] fileinfo = dir.GetFiles("*.tmp");

                foreach (FileSystemInfo fs in fileinfo)
                {
                    if (fs.LastWriteTime.AddHours(1) < cDateTime.Now)
                    {
                        filenames.Add(fs.Name);
                    }
                }

                foreach (string fname in filenames)
                {
                    File.Delete(swq.SystemTempPath + fname);
                }
            }
            catch (Exception ex)
            {
                swq.Web.SetLog(ex);
            }
        }

        /// <summary>
        /// Fetches url with reqcookie and a 60-second timeout, and appends agent to the default
        /// user agent. On 200 it adds the response cookies to cookie under a fixed portal URI and
        /// returns the UTF-8 body. For any other status that does not throw, it returns the status
        /// description instead, and both results are UBB-encoded. An exception returns "error:"
        /// plus its message, without encoding.
        /// </summary>
        public static string GetData(string url, string agent, CookieContainer reqcookie, ref CookieContainer cookie)
        {
            string data = "";
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                if (!string.IsNullOrEmpty(agent))
                    req.UserAgent += agent;
                req.Timeout = 60000;
                req.CookieContainer = reqcookie;
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                if (rsp.StatusCode == HttpStatusCode.OK)
                {
                    cookie.Add(new Uri("http://portal.example"), rsp.Cookies);
                    StreamReader reader = new StreamReader(rsp.GetResponseStream(), System.Text.Encoding.UTF8);
                    data = reader.ReadToEnd();
                    reader.Close();
                }
                else
                {
                    data = rsp.StatusDescription;
                }
                rsp.Close();
            }
            catch (Exception ex)
            { return "error:" + ex.Message; }
            return swq.Tools.UBBEncode(data);
        }

        /// <summary>
        /// The override has an empty body and does not call the base, so no load-complete work from
        /// autoUserInfo runs for this page.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }
    }
}
