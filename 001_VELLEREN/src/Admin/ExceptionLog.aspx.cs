/*
 * Lists the .log files in the ../Log folder, newest first, and lets an administrator delete one.
 * Page_Load first checks permissions and tries to create the folder if it is missing. If the
 * folder still does not exist, it reports the path through Message.ShowTransfer. The grid is bound
 * only on the first load, and again after each delete.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

namespace VELLEREN.Admin
{
    public partial class ExceptionLog : VELLEREN.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_系统清理);

            string path = Server.MapPath("../Log");
            if (!Directory.Exists(path))
            {
                // A failure to create the folder is ignored here. The check that follows reports
                // it instead.
                try { Directory.CreateDirectory(path); }
                catch { }
            }
            if (!Directory.Exists(path))
            {
                Message.ShowTransfer("日志路径：" + path + " 不存在。");
            }

            if (!IsPostBack)
            {
                Bind();
            }
        }

        private string GetExtension()
        {
            return ".log";
        }

        //数据辅助
        private DataTable GetData()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("DateAndTime", Type.GetType("System.DateTime"));
            dt.Columns.Add("FileName", Type.GetType("System.String"));
            return dt;
        }

        //绑定
        private void Bind()
        {
            DataTable dt = GetData();
            DirectoryInfo dtf = new DirectoryInfo(Server.MapPath("../Log"));
            foreach (FileSystemInfo file in dtf.GetFiles("*" + GetExtension()))
            {
                DataRow dr = dt.NewRow();
                // The date text is taken from the first ten characters of the file name and
                // converted when stored in the DateTime column that the sort uses.
                dr[0] = GetDate(file.Name);
                dr[1] = file.Name;
                dt.Rows.Add(dr);
            }

            DataView dv = dt.DefaultView;
            dv.Sort = "DateAndTime desc";

            GridView1.DataSource = dv;
            GridView1.DataBind();
        }

        //从字符串中分析出日期信息
        private string GetDate(string fileName)
        {
            // Expects the file name to start with ten characters of date text.
            string date = fileName.Substring(0, 10);
            return date;
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The row's data key is used as the file name inside ../Log.
            string fileName = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string filePath = Server.MapPath("../Log/" + fileName);
            File.Delete(filePath);
            // The grid is rebound so the deleted file disappears from the list.
            Bind();
        }
    }
}
