/*
 * Lists, uploads and deletes one student's stored files and shows how much of the storage quota is
 * used. Bind pages the StudentID's file rows into the grid and redraws the usage bar. btnPost
 * saves an upload under a monthly App_Data folder and inserts its record, and RowDeleting removes
 * a record. Used space is cached under one key, and each saved upload and successful delete clears
 * it so that ShowSize and VSize recompute it from IO.GetSize.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using VELLEREN.Register;
using System.IO;
using VELLEREN;
using VELLEREN.HtmlBox;
using seltevio = VELLEREN.swq;



namespace VELLEREN.Register
{
    public partial class StuFiles : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (this.ModuleType)
            {
                case VELLEREN.ModuleType.Register: CallPurviewGroup(PurviewGroup.咨询报名权限); Title = "学员档案管理-客服"; break;
                case VELLEREN.ModuleType.Affairs: CallPurviewGroup(PurviewGroup.教务管理权限); Title = "学员档案管理-教务"; break;
                case VELLEREN.ModuleType.Finance: CallPurviewGroup(PurviewGroup.财务管理权限); Title = "学员档案管理-财务"; break;
            }
            // The school list and grid are filled only on first load; postbacks rely on view state
            // to keep them, and the edit, cancel and delete handlers call Bind themselves.
            if (!IsPostBack)
            {
                ddlSchool.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), " ");
                ddlSchool.DataBind();
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();

            record.PageSize = 20;
            // The page query value is 1-based while CurrentPageIndex is 0-based: ?page=3 gives
            // index 2, and no page value gives index 0.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;

            GridView1.DataSource = bind(record);
            GridView1.DataBind();

            // PagerButton runs after bind, so it gets the same record that bind has just passed to
            // Pager.accRecord with the query.
            litPagerButton.Text = Pager.PagerButton(record);
            ShowSize();
        }

        private DataTable bind(VirtualRecord record)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand();
                comm.Connection = conn;
                // SchoolID is joined in from Student because RowDataBound needs it for each row's
                // permission check; a non-numeric StudentID makes int.Parse throw here.
                string sql = @"Select StuFiles.*,Student.SchoolID
                        from StuFiles,Student where StuFiles.StudentID = Student.StudentID and StuFiles.StudentID = " + int.Parse(Request.QueryString["StudentID"]);

                comm.CommandText = sql;

                DataTable dt = Pager.accRecord(comm, record);

                return dt;
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // A school must be chosen first; the value "0" counts as no selection.
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedValue == "0")
            {
                Message.Show("请选择校区。", MessageMode.Script, true);
                return;
            }
            // The action permission is checked per module before any file is read.
            switch (this.ModuleType)
            {
                case VELLEREN.ModuleType.Register: CallPurview(Purviews.客服_前台文员_学员文件上传); break;
                case VELLEREN.ModuleType.Affairs: CallPurview(Purviews.教务_教务_学员文件管理); break;
            }
            if (FileUpload1.HasFile)
            {
                // An empty title defaults to the uploaded file's name without extension, e.g.
                // "report.pdf" becomes "report".
                if (tbxFileName.Text.Trim() == "")
                {
                    tbxFileName.Text = Path.GetFileNameWithoutExtension(FileUpload1.FileName);
                }
                if (FileUpload1.FileName.Contains(";"))
                {
                    Message.Show("非法路径。", MessageMode.Script, true);
                    return;
                }
                // VSize compares the cached used size with the total as they stand, without adding
                // this file's size.
                if (!VSize())
                {
                    Message.Show("空间不足。", MessageMode.Script, true);
                    return;
                }
                string fileType = FileUpload1.PostedFile.ContentType;
                // The posted content type picks the branch: any of these image types goes to the
                // image branch below, and everything else must carry an allowed document
                // extension.
                if (!fileType.Equals("image/pjpeg") && !fileType.Equals("image/x-png") && !fileType.Equals("image/gif") && !fileType.Equals("image/bmp") && !fileType.Equals("image/jpg") && !fileType.Equals("image/jpeg") && !fileType.Equals("image/png"))
                {
                    if (FileUpload1.FileName.Length > 0 && "|.doc|.docx|.wps|.xls|.xlsx|.pdf|.rar|.zip|".Contains(Path.GetExtension(FileUpload1.FileName.ToLower())) == false)
                    {
                        Message.Show("文件格式不支持（必须是：doc；docx；wps；xls；xlsx；pdf；rar；zip格式）。", MessageMode.Script, true);
                        return;
                    }
                    // Integer division drops the remainder, so the limit applies only from 11
                    // whole megabytes: 11,000,000 bytes gives 10 and is accepted, while 11,534,336
                    // gives 11 and is refused.
                    if (FileUpload1.PostedFile.ContentLength / 1024 / 1024 > 10)
                    {
                        Message.Show("单个文件不能大于10M。", MessageMode.Script, true);
                        return;
                    }
                    int stuid = int.Parse(Request.QueryString["StudentID"]);
                    string ex = Path.GetExtension(FileUpload1.FileName);
                    // Stored names are the student id, an underscore, the upload time to the
                    // second and the original extension, e.g. 42_, then the timestamp, then .pdf,
                    // inside a folder per year and month under IO.RootPath.
                    string filepath1 = stuid + "_" + System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ex;
                    string dir = IO.RootPath + "App_Data/" + System.DateTime.Now.ToString("yyyy-MM") + "/";
                    filepath1 = dir + filepath1;
                    Directory.CreateDirectory(Server.MapPath(dir));
                    FileUpload1.PostedFile.SaveAs(Server.MapPath(filepath1));
                    // The virtual path, not the mapped one, goes into the record, so StuFileShow
                    // can map it again with Server.MapPath; the size is stored in whole kilobytes.
                    db.StuFile.InsertStuFileTran(stuid, tbxFileName.Text, filepath1,
                    FileUpload1.PostedFile.ContentLength / 1024, ex, int.Parse(ddlSchool.SelectedValue),
                    ddlSchool.SelectedItem.Text, UserInfo.UserID, UserInfo.TrueName);

                    // Clearing the size cache makes the next ShowSize or VSize call recompute used
                    // space including the new file.
                    string cacheName = GetCacheName();
                    System.Web.HttpContext.Current.Cache.Remove(cacheName);
                    SizeCacheClear();

                    seltevio.Web.Goto();
                }
                else
                {
                    // Image content types still need a .jpg, .gif or .png extension; a .bmp file,
                    // for example, is refused here.
                    if (FileUpload1.FileName.Length > 0 && "|.jpg|.gif|.png|".Contains(Path.GetExtension(FileUpload1.FileName.ToLower())) == false)
                    {
                        Message.Show("图片上传路径或格式不正确(必须是：jpg；gif；png格式)。", MessageMode.Script, true);
                        return;
                    }
                    int stuid = int.Parse(Request.QueryString["StudentID"]);
                    string ex = Path.GetExtension(FileUpload1.FileName);
                    string filepath1 = stuid + "_" + System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ex;
                    string dir = IO.RootPath + "App_Data/" + System.DateTime.Now.ToString("yyyy-MM") + "/";

                    // ImageUpload writes the picture itself into the given folder under the given
                    // name, with automatic folder and naming off, bounds of 1440 by 1440 and
                    // compression on.
                    ImageUpload i = new ImageUpload();
                    i.PostedFile = FileUpload1.PostedFile;
                    i.ImageWidth = 1440;
                    i.ImageHeight = 1440;
                    i.UpMode = ImageUpload.ImageUpMode.Image;
                    i.SavePath = dir;
                    i.NewFileName = filepath1;
                    i.AutoDir = false;
                    i.AutoName = false;
                    i.Compress = true;
                    i.UpImage();

                    // The record stores dir plus name, the same layout as the document branch,
                    // while the size is the posted size in kilobytes rather than the size after
                    // compression.
                    db.StuFile.InsertStuFileTran(stuid, tbxFileName.Text, dir + filepath1,
                    FileUpload1.PostedFile.ContentLength / 1024, ex, int.Parse(ddlSchool.SelectedValue),
                   ddlSchool.SelectedItem.Text, UserInfo.UserID, UserInfo.TrueName);

                    string cacheName = GetCacheName();
                    System.Web.HttpContext.Current.Cache.Remove(cacheName);
                    SizeCacheClear();
                    seltevio.Web.Goto();
                }
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];

            int mid = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int sid = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // Permission is checked against the file's stored uploader, school and insert time
            // before deleting; Affairs checks by school with user 0 and its own file-management
            // permission.
            db.PurviewKeyClass pc = db.PurviewKey.GetPurviewKeyData(sid, KeyName.StuFileID);

            switch (this.ModuleType)
            {
                case VELLEREN.ModuleType.Register: CallPurview(pc.UserID, pc.SchoolID, pc.InsertTime); break;
                case VELLEREN.ModuleType.Affairs: CallPurview(0, pc.SchoolID, pc.InsertTime, Purviews.教务_教务_学员文件管理); break;
                case VELLEREN.ModuleType.Finance: CallPurview(pc.UserID, pc.SchoolID, pc.InsertTime); break;
            }

            // Only a successful delete clears the size cache, rebinds the grid and writes the log
            // entry.
            if (db.StuFile.DeleteStuFile(sid))
            {
                SizeCacheClear();
                Bind();

                seltevio.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        /// <summary>
        /// Builds a cache name from a fixed input, so every call returns the same name; btnPost
        /// removes that entry after each upload.
        /// </summary>
        private string GetCacheName()
        {
            string str = "";
            string cacheName = seltevio.Tools.Md5(str);
            return cacheName;
        }

        /// <summary>
        /// Returns the used storage size cached under "cache_filesize". On a miss it calls
        /// IO.GetSize and stores the result with a 24-hour sliding expiration.
        /// HttpContext.Current.Cache and HttpRuntime.Cache are the same application cache, so the
        /// reads and the insert share this entry.
        /// </summary>
        public long SizeCache()
        {
            string key = "cache_filesize";
            if (System.Web.HttpContext.Current.Cache[key] != null)
            {
                return (long)System.Web.HttpContext.Current.Cache[key];
            }
            else
            {
                long size = IO.GetSize();
                System.Web.HttpRuntime.Cache.Insert(key, size, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(24, 0, 0));
                return size;
            }
        }

        /// <summary>
        /// Drops the cached used size so the next SizeCache call recomputes it; this is called
        /// after every upload and every successful delete.
        /// </summary>
        public void SizeCacheClear()
        {
            string key = "cache_filesize";
            if (System.Web.HttpContext.Current.Cache[key] != null)
            {
                System.Web.HttpContext.Current.Cache.Remove(key);
            }
        }

        /// <summary>
        /// Shows used against total space in whole megabytes: 5,767,168 used bytes gives 5 on the
        /// bar.
        /// </summary>
        public void ShowSize()
        {
            long totalsize = IO.GetTotalSize();
            long filesize = SizeCache();
            Progress1.MinNum = (int)(filesize / 1024 / 1024);
            Progress1.MaxNum = (int)(totalsize / 1024 / 1024);
            Progress1.Text = "M";
        }

        /// <summary>
        /// True while used space is strictly below the total; equal sizes already count as full.
        /// </summary>
        public bool VSize()
        {
            long tatalsize = IO.GetTotalSize();
            long size = SizeCache();
            if (size < tatalsize)
            {
                return true;
            }
            return false;
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                System.Data.DataRowView dr = (System.Data.DataRowView)e.Row.DataItem;
                int sid = (int)dr["StudentID"];
                int userid = (int)dr["UserID"];
                int schoolid = (int)dr["SchoolID"];
                DateTime dtime = (DateTime)dr["DateAndTime"];

                // Rows failing isAllow go to VisualDelButtons and rows failing isAccess go to
                // VisualShowButtons. Register checks against the row's uploader, Affairs by school
                // with user 0, and Finance mixes both.
                bool isAllow = false;
                bool isAccess = false;
                switch (this.ModuleType)
                {
                    case VELLEREN.ModuleType.Register:
                        isAllow = IsPurview(userid, schoolid, dtime);
                        isAccess = IsPurview(userid, schoolid, null);
                        break;
                    case VELLEREN.ModuleType.Affairs:
                        isAllow = IsPurview(0, schoolid, dtime, Purviews.教务_教务_学员文件管理);
                        isAccess = IsPurview(0, schoolid, null);
                        break;
                    case VELLEREN.ModuleType.Finance:
                        isAllow = IsPurview(userid, schoolid, dtime);
                        isAccess = IsPurview(0, schoolid, null);
                        break;
                    default: isAllow = false; isAccess = false; break;
                }

                if (!isAllow)
                { seltevio.Web.VisualDelButtons(e.Row); }

                if (!isAccess)
                { seltevio.Web.VisualShowButtons(e.Row); }

            }
        }
    }
}
