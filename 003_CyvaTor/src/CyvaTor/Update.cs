/*
 * Compares the application folder with a file list published by the update server, downloads files
 * that are missing or whose MD5 differs, and moves them into place before restarting the program.
 * Loading the form starts testServer on a worker thread, which hashes every local file into a
 * table keyed by relative path, compares it with the server's XML list and fills files; only a
 * non-empty list enables the start button. The button runs Start on another thread, which fetches
 * each file into the update subfolder through DownFile and moves it over the live copy. Server
 * names may carry suffixes that Filter strips to get the local name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Data;
using System.Windows.Forms;

using System.Drawing.Imaging;

namespace CyvaTor
{
    public partial class Update : Form
    {
        /// <summary>
        /// Raw server-side names, suffixes included, of files that need updating; filled by
        /// testServer and read by Start, which can only run once the button is enabled after the
        /// list is complete.
        /// </summary>
        List<string> files = new List<string>();

        /// <summary>
        /// 升级服地址
        /// </summary>
        string serviceUrl = "http://updates.example:3366";

        /// <summary>
        /// When true, Start ends the process right after requesting the restart, so DialogResult is
        /// never set.
        /// </summary>
        public bool Exit = true;

        public bool CloseExit;

        public Update()
        {
            // testServer and Start run on worker threads and write to the list box, labels and
            // progress bars directly; this turns off the check that would otherwise throw on those
            // calls.
            CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
        }

        #region 窗体 btn事件

        /// <summary>
        /// 窗体加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Update_Load(object sender, EventArgs e)
        {
            this.Text = "更新程序需要更新自己";
            labTotalBar.Text = "总进度：";
            labCBar.Text = "当前：";
            btnStartUpdate.Text = "开始升级(&S)";
            // The server check runs off the UI thread so a slow connection does not freeze the
            // form.
            var trd = new System.Threading.Thread(testServer);
            trd.Start();
        }

        private void btnStartUpdate_Click(object sender, EventArgs e)
        {
            btnStartUpdate.Enabled = false;
            System.Threading.Thread trd = new System.Threading.Thread(Start);
            trd.Start();
        }

        #endregion

        #region 下载
        private void testServer()
        {
            // Placeholder at index 0, removed again once the comparison finishes; if an exception
            // occurs it stays above the error text.
            lbxFileList.Items.Insert(0, "正在连接服务器……");
            try
            {
                string localpath = Application.StartupPath + "\\";
                var localDt = FileMd5();
                this.SetFileInfo(localDt, localpath, null);

                string xml = GetXML(string.Format("{0}/update2.0/list.aspx", this.serviceUrl), "utf-8");
                var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
                var remoteDt = new DataTable();
                // Column 0 of each row is the server-side name and column 1 its hash, compared as
                // a string against the Base64 MD5 held for the local file.
                remoteDt.ReadXml(stream);
                string updatepath = localpath + "update\\";
                foreach (DataRow dr in remoteDt.Rows)
                {
                    string name = (string)dr[0];
                    // Skips any name that would resolve outside the application folder or the
                    // update folder, with or without its suffix stripped, for example one climbing
                    // out with "..\".
                    if (!IsUnderFolder(localpath, Filter(name)) || !IsUnderFolder(updatepath, name) || !IsUnderFolder(updatepath, Filter(name)))
                    {
                        continue;
                    }
                    // A file is listed when there is no local row for its stripped name, or when
                    // the local hash differs from the server's.
                    if (localDt.Rows.Find(Filter((string)dr[0])) == null)
                    {
                        lbxFileList.Items.Add(Filter((string)dr[0]));
                        files.Add((string)dr[0]);
                    }
                    else if ((string)localDt.Rows.Find(Filter((string)dr[0]))[1] != (string)dr[1])
                    {
                        lbxFileList.Items.Add(Filter((string)dr[0]));
                        files.Add((string)dr[0]);
                    }
                }
                lbxFileList.Items.RemoveAt(0);
                if (files.Count > 0)
                {
                    lbxFileList.Items.Insert(0, "需要更新的文件：");
                    btnStartUpdate.Enabled = true;
                }
                else
                {
                    lbxFileList.Items.Add("您的版本已最新！");
                }
            }
            catch (Exception ex)
            {
                lbxFileList.Items.Add("出错：" + ex.Message);
            }
        }

        #endregion

        #region 开始下载

        /// <summary>
        /// 开始下载
        /// </summary>
        private void Start()
        {
            totalBar.Minimum = 0; //进度条左端
            // One step per file, so Value = i + 1 after each move reaches Maximum on the last
            // file.
            totalBar.Maximum = (Int32)files.Count; //进度条右端
            totalBar.Step = 1; //设置每次增加的大小
            string savepath = Application.StartupPath + "\\update\\";
            for (int i = 0; i < files.Count; i++)
            {
                string url = files[i].ToString();
                string savedir = Path.GetDirectoryName(savepath + url);
                if (!Directory.Exists(savedir))
                {
                    Directory.CreateDirectory(savedir);
                }
                labFileName.Text = "下载文件：" + Filter(url);
                // DownFile saves under the stripped name, so the move below uses Filter(url) to
                // find the downloaded copy.
                DownFile(string.Format("{0}/update2.0/files/", this.serviceUrl) + url.Replace("\\", "/"), savepath + url);

                url = Filter(url);
                string path = Application.StartupPath + "\\" + url;
                Directory.CreateDirectory(Path.GetDirectoryName(path));

                // 如果下載的文件是update.exe等檔案，需要特殊複製
                // 正在运行的update.exe文件不允许被覆盖或删除
                // 更新前，Update.exe需要复制
                if (Path.GetFileName(path).ToLower() == "update.exe")
                {
                    // File.Move throws when the destination exists, so a leftover copy from an
                    // earlier update is removed first.
                    if (File.Exists(Application.StartupPath + "\\~update.exe"))
                    {
                        File.Delete(Application.StartupPath + "\\~update.exe");
                    }
                    File.Move(Application.StartupPath + "\\" + "update.exe", Application.StartupPath + "\\" + "~update.exe");
                }

                // File.Move does not overwrite, so the current local copy is deleted before the
                // new one is moved over it.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(savepath + url, Application.StartupPath + "\\" + url);
                totalBar.Value = i + 1;
            }
            MessageBox.Show("更新完成！");
            CloseExit = false; //調用 Update 后自動關閉程式，不需彈出更新完成窗口
            // The restart is requested before Exit is checked; with Exit false the form stays open
            // and reports OK to its caller instead.
            Application.Restart();
            if (Exit)
            {
                Environment.Exit(0);
            }
            this.DialogResult = DialogResult.OK;
        }

        #endregion

        #region 下载单一文件
        private void DownFile(string Url, string savePath)
        {
            WebClient wd = new WebClient();
            long len;
            //获取远程文件尺寸
            using (WebResponse wp = System.Net.WebRequest.Create(Url).GetResponse())
            {
                // ContentLength is -1 when the server sends no length; both that and 0 fall back
                // to a single DownloadData call with no progress shown.
                len = wp.ContentLength;
                if (len <= 0)
                {
                    wp.Close();
                    File.WriteAllBytes(Filter(savePath), wd.DownloadData(Url));
                    return;
                }
            }
            fileBar.Minimum = 0;
            fileBar.Maximum = (Int32)len;
            fileBar.Step = 1;
            int num = 0;

            //打开远程文件的Stream
            Stream my = wd.OpenRead(Url);
            //创建StreamReader
            StreamReader ds = new StreamReader(my);
            // The whole file is buffered in memory; the loop below fills it from the response
            // stream in chunks of whatever size Read returns.
            byte[] bs = new byte[len];
            int nSize = bs.Length;
            int pos = 0;
            bool isOK = true;
            while (nSize > 0)
            {
                int n = my.Read(bs, pos, nSize);
                // A zero read before the buffer is full means the stream ended early; the partial
                // data is discarded and the download restarts from the beginning.
                if (n == 0)
                {
                    //　下载失败,重来一次
                    isOK = false;
                    break;
                }
                pos += n;
                nSize -= n;
                num += n;
                if (num <= len)
                {
                    fileBar.Value = num;
                }
                // Shown in whole kilobytes by integer division, for example pos 5000 of len 20480
                // reads "4/20Kb".
                labFileSize.Text = (pos / 1024) + "/" + (len / 1024) + "Kb";
            }
            if (isOK == true)
            {
                //创建文件
                FileStream fs = new FileStream(Filter(savePath), FileMode.Create, FileAccess.Write);
                fs.Write(bs, 0, pos);
                my.Close();
                fs.Close();
            }
            else
            {
                my.Close();
                // Calls itself again, so every early end of stream repeats the whole two-request
                // download.
                DownFile(Url, savePath);
            }
        }

        #endregion

        /// <summary>
        /// 判断相对路径是否位于指定目录之内
        /// </summary>
        private static bool IsUnderFolder(string baseDir, string relative)
        {
            try
            {
                // Both paths are normalized so ".." segments are resolved before the prefix
                // comparison.
                string root = Path.GetFullPath(baseDir);
                if (!root.EndsWith("\\"))
                {
                    root += "\\";
                }
                string full = Path.GetFullPath(baseDir + relative);
                // The length check rejects a relative part that resolves to the folder itself, so
                // an empty name returns false; any exception from an invalid path also yields
                // false.
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region 过滤文件后缀
        /// <summary>
        /// 过滤文件名后缀
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string Filter(string fileName)
        {
            // Suffixes are stripped in order, so "a.sw.zip.up" first loses ".up" and then
            // ".sw.zip", giving "a".
            if (fileName.EndsWith(".up"))
            {
                fileName = fileName.Substring(0, fileName.Length - 3);
            }
            if (fileName.EndsWith(".sw.zip"))
            {
                fileName = fileName.Substring(0, fileName.Length - 7);
            }
            if (fileName.EndsWith(".sw.txt"))
            {
                fileName = fileName.Substring(0, fileName.Length - 7);
            }
            return fileName;
        }
        #endregion

        #region 查找目录下文件算出md5 存入DataTable
        private void SetFileInfo(DataTable dt, string dirpath, string dirpath2)
        {
            // dirpath2 is the path relative to dirpath, such as "lib", which gives rows like
            // "lib\x.dll"; null or empty means the root.
            dirpath2 = string.IsNullOrEmpty(dirpath2) ? "" : dirpath2 + "\\";
            var dir = new DirectoryInfo(dirpath + dirpath2);
            foreach (FileSystemInfo fsi in dir.GetFileSystemInfos())
            {
                if (fsi is FileInfo)
                {
                    //過濾掉文件
                    if ("|.cs|.csproj|.user|.sln|.suo|.disco|.wsdl|.map|.log|.pdb|".Contains(string.Format("|{0}|", fsi.Extension.ToLower())))
                    {
                        continue;
                    }
                    string filepath = dirpath2 + fsi.Name;
                    // The row key is the relative path, matching the form of the server's names
                    // after Filter.
                    string Md5 = MD5GenerateHash(dirpath + filepath);
                    DataRow drow = dt.NewRow();
                    drow[0] = filepath;
                    drow[1] = Md5;
                    dt.Rows.Add(drow);
                }
                else if (fsi is DirectoryInfo)
                {
                    //過濾掉目錄
                    if ("|obj|properties|resources|aspnet_client|app_class|app_data|silver|".Contains(string.Format("|{0}|", fsi.Name.ToLower())))
                    {
                        continue;
                    }
                    var dirname = dirpath2 + fsi.Name;
                    // Recurses with the longer relative path while dirpath stays the root, so
                    // every row key is relative to the application folder.
                    SetFileInfo(dt, dirpath, dirname);
                }
            }
        }

        /// <summary>
        /// Md5加密函数
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public static string Md5(string Str)
        {
            if (Str != null && Str != "")
            {
                Str = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Str.Trim(), "MD5");
                // The hash comes back as 32 hex characters; this keeps the 16 in the middle,
                // lowercased, and returns null or empty input unchanged.
                Str = Str.Substring(8, 16).ToLower();
            }
            return Str;
        }

        /// <summary>
        /// 用途：计算文件MD5
        /// 参数：[filename]:文件名
        /// 返回：Base64编码的Md5码
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string MD5GenerateHash(string FileName)
        {
            FileStream file = File.OpenRead(FileName);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();
            // Base64 of the 16-byte digest, 24 characters, which is the form testServer compares
            // against the server's column 1.
            return Convert.ToBase64String(retVal);
        }

        public DataTable FileMd5()
        {
            DataTable dtSrc = new DataTable();
            dtSrc.TableName = "filemd5";
            dtSrc.Columns.Add("Path", Type.GetType("System.String"));
            dtSrc.Columns.Add("Md5", Type.GetType("System.String"));
            // Keying on Path lets testServer look a file up with Rows.Find; DataTable string
            // comparisons are case-insensitive by default.
            dtSrc.PrimaryKey = new DataColumn[] { dtSrc.Columns[0] };
            return dtSrc;
        }

        /// <summary>
        /// 获取远程网站xml
        /// </summary>
        /// <param name="url"></param>
        /// <param name="encoding"></param>
        public string GetXML(string url, string encoding)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                    CookieContainer cc = new CookieContainer();
                    req.CookieContainer = cc;
                    req.UserAgent = "CyvaTor";
                    // Timeout is in milliseconds, so 20 seconds.
                    req.Timeout = 20000;
                    HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(encoding));
                        string data = sr.ReadToEnd();
                        sr.Close();
                        resp.Close();
                        return data;
                    }
                    else
                    {
                        // Null here or for an empty url makes the byte conversion in testServer
                        // throw, and that message is shown in the list.
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        private void linkDownload_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }


        private void Update_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ensures a close without an explicit result reaches the caller as Cancel, while an OK
            // set by Start is kept.
            if (this.DialogResult == System.Windows.Forms.DialogResult.None)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

    }
}
