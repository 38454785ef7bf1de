/*
 * Dialog that gathers SQL Server connection settings, pre-filled from the installed web.config,
 * and lets the user test them, start a database restore, or accept them. The test and continue
 * buttons both call testDB, which returns a status array: "-1" plus an error message, "0" if the
 * database is missing, or "1" if it exists. Continue saves the settings through
 * InstallerTools.SetWebConfig only on status "1". The restore button first checks the registry for
 * a SQL Server instance, then opens RestoreDB with the current field values.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using IxtaRex;

namespace Restore
{
    public partial class SQLManger : Form
    {
        public SQLManger()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The connection string is read by position, not by key: segments 0 to 3 are taken as
        /// server, database, user and password. For example, "data source=.\SQLEXPRESS;initial
        /// catalog=Db;user id=sa;password=pw" fills the boxes with ".\SQLEXPRESS", "Db", "sa" and
        /// "pw".
        /// </summary>
        private void SQLManger_Load(object sender, EventArgs e)
        {
            FileInfo fl = new FileInfo(Run.TargetPath + "web.config");
            if (fl.Exists)
            {
                WebConfig wc = new WebConfig(Run.TargetPath + "web.config");
                string name = wc.GetConnectionStrings(Run.SoftName + "_ConnectionString");
                string[] name1 = name.Split(';');

                // With fewer than four segments, the designer defaults stay in the boxes.
                if (name1.Length > 3)
                {
                    // Split('=')[1] keeps the trimmed text after the first '=' and before any
                    // second one.
                    string Server = name1[0].Split('=')[1].Trim();
                    string DbName = name1[1].Split('=')[1].Trim();
                    string DbUser = name1[2].Split('=')[1].Trim();
                    string DbUserPassword = name1[3].Split('=')[1].Trim();
                    tbxServer.Text = Server;
                    tbxDatabase.Text = DbName;
                    tbxUserName.Text = DbUser;
                    tbxPassword.Text = DbUserPassword;
                }
            }
            else
            {
                MessageBox.Show("配置文件web.config不存在。");
            }
        }

        private void btnTestConnect_Click(object sender, EventArgs e)
        {
            string[] testinfo = testDB();
            switch (testinfo[0])
            {
                case "-1":
                    MessageBox.Show(testinfo[1], "出错：", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case "0":
                    MessageBox.Show("连接成功，但数据库不存在！");
                    break;
                case "1":
                    MessageBox.Show("连接成功。");
                    break;
            }
        }
        #region 还原数据库
        /// <summary>
        /// RestoreDB gets the values as currently typed, not as loaded. It opens only when
        /// GetSQLServerExpress finds one of its registry keys.
        /// </summary>
        private void btnDBSet_Click(object sender, EventArgs e)
        {
            bool WB = GetSQLServerExpress();

            if (!WB)
            {
                MessageBox.Show("程序未检测到SQL SERVER SQLEXPRESS数据库系统。");
            }
            else
            {
                RestoreDB bk = new RestoreDB();
                bk.Server = tbxServer.Text;
                bk.Database = tbxDatabase.Text;
                bk.UserName = tbxUserName.Text;
                bk.Password = tbxPassword.Text;
                bk.ShowDialog();
            }
        }
        #endregion

        /// <summary>
        /// Unlike the test button, status "1" here saves the settings. Setting DialogResult then
        /// ends the modal dialog with OK.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            string[] testinfo = testDB();
            switch (testinfo[0])
            {
                case "-1":
                    MessageBox.Show(testinfo[1], "出错：", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case "0":
                    MessageBox.Show("连接成功，但数据库不存在，请先恢复数据库！");
                    break;
                case "1":
                    InstallerTools.SetWebConfig(tbxServer.Text, tbxUserName.Text, tbxPassword.Text, tbxDatabase.Text);
                    DialogResult = DialogResult.OK;
                    break;
            }
        }

        /// <summary>
        /// Returns { status, message }. If the scalar result is not an int, both entries stay null,
        /// so neither caller's switch matches and nothing is shown.
        /// </summary>
        private string[] testDB()
        {
            string[] info = new string[2];
            // No database is named here. The login is proven first, and the query then runs
            // against master.
            string s = string.Format("data source={0};user id={1};password={2};persist security info=false;packet size=4096", tbxServer.Text, tbxUserName.Text, tbxPassword.Text);
            using (SqlConnection con = new SqlConnection(s))
            {
                try
                {
                    con.Open();
                    SqlCommand com = new SqlCommand("SELECT Count(*) FROM dbo.sysdatabases WHERE name = @name", con);
                    com.Parameters.AddWithValue("@name", tbxDatabase.Text);
                    // sysdatabases is read from master, so the connection switches there before
                    // the count runs. The typed name is passed as a parameter.
                    com.Connection.ChangeDatabase("master");
                    object o = com.ExecuteScalar();
                    if (o is int)
                    {
                        if ((int)o == 0) { info[0] = "0"; info[1] = ""; }
                        else { info[0] = "1"; info[1] = ""; }
                    }
                }
                catch (Exception ss)
                {
                    // Any failure, from opening the connection through running the query, becomes
                    // status "-1" with the exception message.
                    info[0] = "-1"; info[1] = ss.Message;
                }
            }
            return info;
        }

        /// <summary>
        /// Returns true if either the named SQLEXPRESS instance key or the default-instance key
        /// exists under HKEY_LOCAL_MACHINE. Only the keys' presence is checked.
        /// </summary>
        private bool GetSQLServerExpress()
        {
            bool result = false;
            RegistryKey registryKey = Registry.LocalMachine;
            RegistryKey key1 = registryKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\SQLEXPRESS\MSSQLServer\CurrentVersion");
            if (key1 != null)
            {
                result = true;
            }
            else
            {
                RegistryKey key2 = registryKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQLServer");
                if (key2 != null)
                {
                    result = true;
                }
            }
            registryKey.Close();
            return result;
        }

    }
}
