/*
 * Lets an administrator who holds the system-settings and data-management rights merge one
 * school's classes into another. Page_Load fills both school lists on first load. btnPost_Click
 * checks the chosen pair, calls Backup, and only when Backup returns true runs db.Class.MergeClass
 * and logs how many rows moved. Backup writes a timestamped copy into swq.BackupPath, by file copy
 * for Access and through db.Sys.Backup otherwise, and reports through labMsg.
 */
using System;
using System.Web.UI.WebControls;
using System.IO;
using Newtonsoft.Json;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Admin_Tools
{
    public partial class MergeClass : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both rights checks run on every request, postbacks included, before any list is
            // bound or any merge starts.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_数据管理);
            if (!IsPostBack)
            {
                ddlSourceSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSourceSchool.DataBind();
                ddlTargetSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlTargetSchool.DataBind();
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Both selections must be positive and different; any other pair returns silently,
            // with no backup and no message.
            if (int.Parse(ddlSourceSchool.SelectedValue) <= 0) return;
            if (int.Parse(ddlTargetSchool.SelectedValue) <= 0) return;
            if (int.Parse(ddlSourceSchool.SelectedValue) == int.Parse(ddlTargetSchool.SelectedValue)) return;
            // The merge runs only after a successful backup, so a failed backup or a missing
            // backup folder leaves the data untouched.
            bool result=Backup("合并校区前备份");
            if (result)
            {
                swq.Web.InsertSysLog(string.Format("{0}合并校区前备份了数据库。", UserInfo.TrueName), UserEvent.Update, true);
                int res = db.Class.MergeClass(int.Parse(ddlSourceSchool.SelectedValue), int.Parse(ddlTargetSchool.SelectedValue));
                labMsg.Text = string.Format("成功转移{0}条数据！", res);
                // The format uses only placeholders 1 to 3, so the entry holds the row count and
                // the two selected values rather than the school names.
                swq.Web.InsertSysLog(string.Format("将{2}合并到{3}，共转移数据{1}。",
                    UserInfo.TrueName,res,ddlSourceSchool.SelectedValue,ddlTargetSchool.SelectedValue,
                    ddlSourceSchool.SelectedItem.Text,
                    ddlTargetSchool.SelectedItem.Text), UserEvent.Update);
            }
        }

        /// <summary>
        /// 备份数据库。
        /// </summary>
        private bool Backup(string remark)
        {
            bool success = false;
            if (Directory.Exists(accPath(swq.BackupPath)))
            {
                // This pattern always gives exactly 20 characters, the length GetDate cuts from
                // the front of a file name.
                string aDate = cDateTime.Now.ToString("yyyy-MM-dd(HH.mm,ss)");
                string obkFileName = accPath(swq.BackupPath) + aDate + remark + GetExtension();
                if (swq.DatabaseType == DatabaseType.Access)
                {
                    success = true;
                    File.Copy(Server.MapPath(swq.Path.autoPath(swq.SystemVirtualPath, db.FileName)), obkFileName, true);
                    labMsg.Text = Rs.Messages.备份成功;
                    //将备份日志写入数据表。
                    db.Sys.UpdateLastBackupDate();
                }
                else
                {
                    // For non-Access databases, success rests only on what db.Sys.Backup returns;
                    // when it is false, this method leaves labMsg unchanged.
                    bool bak = db.Sys.Backup(obkFileName);
                    if (bak)
                    {
                        success = true;
                        swq.Web.InsertSysLog(UserEvent.Backup);
                        labMsg.Text = Rs.Messages.备份成功;
                        db.Sys.UpdateLastBackupDate();
                    }
                }
            }
            else
            {
                labMsg.Text = "数据库备份路径不存在。";
            }
            return success;
        }

        private string GetDate(string fileName)
        {
            // Turns the 20-character stamp back into date-time text: "(" becomes a space, ")" is
            // dropped, and "." and "," become colons, giving yyyy-MM-dd HH:mm:ss. A name shorter
            // than 20 characters makes Substring throw.
            string s = fileName.Substring(0, 20);
            s = s.Replace("(", " ");
            s = s.Replace(")", "");
            s = s.Replace(".", ":");
            s = s.Replace(",", ":");
            return s;
        }
        private string accPath(string path)
        {
            // A path without a drive part such as "C:\" is taken as relative and mapped to a
            // physical path.
            if (!path.Contains(":\\"))
            {
                path = swq.Path.SystemMapPath(path);
            }
            return path;
        }

        /// <summary>
        /// 根据类型获取扩展名。
        /// </summary>
        private string GetExtension()
        {
            // This uses the same database-type test as Backup, so Access copies end in .asax and
            // all others in .bak.
            if (swq.DatabaseType == DatabaseType.Access)
                return ".asax";
            else
                return ".bak";
        }
    }
}
