/*
 * Serves a per-user image browser: each load copies Admin and UserID onto IO, makes sure the root
 * folder and the "{UserID}/" folder exist, and takes the current folder from the "path" query
 * string. Listings come from GetDS, which returns a DataSet from the ASP.NET cache under an MD5
 * key of CurrentPath, or builds one through CXML and caches it for 60 seconds. The rename, delete,
 * new-folder, refresh and upload handlers each check CanModify, call IO, remove that cache entry
 * and rebind. ShowThumbnail builds each item's HTML from the dt field that Bind fills, so Bind
 * must run before the DataList binds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using static VELLEREN.swq;
using Path = System.IO.Path;
using VELLEREN.UserCol;

namespace VELLEREN.HtmlBox
{
    public class ImageBox : System.Web.UI.UserControl
    {

        /// <summary>
        /// 管理员模式
        /// </summary>
        public bool Admin
        {
            // Reads as false until a value has been stored in ViewState.
            get { return ViewState["Admin"] != null && (bool)ViewState["Admin"]; }
            set { ViewState["Admin"] = value; }
        }
        /// <summary>
        /// 主目录
        /// </summary>
        public string RootPath
        {
            get { return (string)ViewState["RootPath"]; }
            set { ViewState["RootPath"] = value; }
        }

        public int UserID
        {
            // Falls back to 600 when nothing has been stored. The value is also the name of the
            // user's own subfolder under RootPath.
            get { return ViewState["UserID"] == null ? 600 : (int)ViewState["UserID"]; }
            set { ViewState["UserID"] = value; }
        }
        /// <summary>
        /// 当前目录
        /// </summary>
        public string CurrentPath
        {
            get { return (string)ViewState["CurrentPath"]; }
            set { ViewState["CurrentPath"] = value; }
        }
        /// <summary>
        /// 当前目录的真实名
        /// </summary>
        public string FullPath
        {
            get { return (string)ViewState["FullPath"]; }
            set { ViewState["FullPath"] = value; }
        }

        /// <summary>
        /// 如果图片需要自动缩小，那么指定图片的最大宽度
        /// </summary>
        public int ImageMaxWidth
        {
            get { return ViewState["ImageMaxWidth"] == null ? 600 : (int)ViewState["ImageMaxWidth"]; }
            set { ViewState["ImageMaxWidth"] = value; }
        }
        /// <summary>
        /// 如果图片需要自动缩小，那么指定图片的最大高度
        /// </summary>
        public int ImageMaxHeight
        {
            get { return ViewState["ImageMaxHeight"] == null ? 600 : (int)ViewState["ImageMaxHeight"]; }
            set { ViewState["ImageMaxHeight"] = value; }
        }
        /// <summary>
        /// 水印文字
        /// </summary>
        public string WatermarkText
        {
            get { return (string)ViewState["WatermarkText"]; }
            set { ViewState["WatermarkText"] = value; }
        }
        /// <summary>
        /// 水印图片路径
        /// </summary>
        public string WatermarkImagePath
        {
            get { return (string)ViewState["WatermarkImagePath"]; }
            set { ViewState["WatermarkImagePath"] = value; }
        }
        /// <summary>
        /// 自动重命名
        /// </summary>
        public bool AutoName
        {
            get { return ViewState["AutoName"] != null && (bool)ViewState["AutoName"]; }
            set { ViewState["AutoName"] = value; }
        }
        /// <summary>
        /// 预览时选中项的背景色
        /// </summary>
        public System.Drawing.Color SelectedColor
        {
            // Falls back to the system Highlight color when unset.
            get { return ViewState["SelectedColor"] == null ? System.Drawing.Color.FromName("Highlight") : (System.Drawing.Color)ViewState["SelectedColor"]; }
            set { ViewState["SelectedColor"] = value; }
        }

        public string selectedColor
        {
            // Gives SelectedColor as an HTML color string so it can be written into generated
            // markup.
            get { return System.Drawing.ColorTranslator.ToHtml(SelectedColor); }
        }


        protected HtmlInputHidden SelectedType;
        protected HtmlInputHidden SelectedName;
        protected HtmlInputHidden SelectedDiv;
        protected HtmlInputHidden pos;
        protected TextBox tbxNetFolder;
        protected ImageButton ibnUp;
        protected ImageButton ibnNew;
        protected ImageButton ibnRefurbish;
        protected Progress Progress1;
        protected DataList dlFiles;
        protected FileUpload FileUpload1;
        protected Button btnUpFile;

        /// <summary>
        /// Bind fills this field, and ShowThumbnail reads it during DataBind. On postbacks that do
        /// not call Bind it stays null, and ShowThumbnail's try block then swallows the failed
        /// lookup.
        /// </summary>
        DataTable dt = null;

        protected void Page_Load(object sender, EventArgs e)
        {
            

            // Admin and UserID are copied to IO before IO.RootPath is read, and before any handler
            // in this control calls IO.
            PostPageLocation();
            IO.Admin = this.Admin;
            IO.UserID = this.UserID;
            RootPath = IO.RootPath;
            if (!Directory.Exists(Server.MapPath(RootPath)))
            {
                Directory.CreateDirectory(Server.MapPath(RootPath));
            }
            // Creates the user's own folder. With UserID 600 this is RootPath + "600/".
            if (!Directory.Exists(Server.MapPath(RootPath + UserID + "/")))
            {
                Directory.CreateDirectory(Server.MapPath(RootPath + UserID + "/"));
            }

            // A missing path, or one that IsValidPathChars rejects, falls back to the user's
            // folder. An empty path passes IsValidPathChars, so CurrentPath becomes "".
            string queryPath = Request.QueryString["path"];
            if (queryPath == null || !IsValidPathChars(queryPath))
                CurrentPath = UserID + "/";
            else
                CurrentPath = queryPath;

            // Sets the client flag __mt_delbtnshow. Admins always get 1. A non-admin with a
            // positive UserID gets 0 when the path query is present and is empty or outside
            // "{UserID}/", and gets 1 otherwise, including when the path is absent. A non-admin
            // with UserID <= 0 gets no flag registered.
            if (this.Admin == false)
            {
                if (UserID > 0)
                {
                    if (Request.QueryString["path"] != null && (Request.QueryString["path"] == "" || !Request.QueryString["path"].StartsWith(UserID + "/")))
                    {
                        JScript.AddJs("__mt_del", "var __mt_delbtnshow = 0;");
                    }
                    else
                    {
                        JScript.AddJs("__mt_del", "var __mt_delbtnshow = 1;");
                    }
                }
            }
            else
            {
                JScript.AddJs("__mt_del", "var __mt_delbtnshow = 1;");
            }


            System.Web.UI.Page page = System.Web.HttpContext.Current.Handler as System.Web.UI.Page;
            // The empty script block is only a marker. It makes sure the stylesheet link is added
            // to the page header once, even when several of these controls share a page.
            if (!page.ClientScript.IsClientScriptBlockRegistered("__MTjs_css"))
            {
                page.ClientScript.RegisterClientScriptBlock(typeof(string), "__MTjs_css", "", false);
                page.Header.Controls.Add(page.ParseControl("<link id=\"css\" href=\"" + this.TemplateSourceDirectory + "/images/style.css\" type=\"text/css\" rel=\"stylesheet\" />"));
            }
            FullPath = CurrentPath ;

            // Bind runs only on the first request. On postbacks the handlers below rebind after
            // making their changes.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void Bind()
        {
            try
            {
                // Table 0 holds the file rows. CXML appends the size table after it.
                DataSet ds = GetDS();
                dt = ds.Tables[0];
                tbxNetFolder.Text = FullPath;
                dlFiles.DataSource = dt;
                dlFiles.DataBind();

                ShowSize();

            }
            catch (Exception ex)
            {
                // Any failure, including a failed data load, is shown to the user as a browser
                // alert instead of being rethrown.
                Show(ex.Message);
            }
        }

        /// <summary>
        /// 返回上级目录
        /// </summary>
        protected void ibnUp_Click(object sender, ImageClickEventArgs e)
        {
            // Redirects to the parent folder, with the path URL-encoded so slashes and spaces
            // survive the query string.
            Response.Redirect(string.Format("ImageList.aspx?path={0}", Server.UrlEncode(GetUpPath(CurrentPath))));
            return;

        }

        /// <summary>
        /// Expects a path ending in "/". For example, "600/a/b/" loses its slash to give "600/a/b",
        /// then is cut at the last slash to give "600/a/". A single-level path such as "600/"
        /// becomes "". A null or blank path is returned unchanged.
        /// </summary>
        private string GetUpPath(string path)
        {
            if (path != null && path.Trim() != "")
            {
                path = path.Substring(0, path.Length - 1);//去掉最后一个“/”
                if (path.IndexOf('/') != -1)
                {
                    path = path.Substring(0, path.LastIndexOf('/')) + "/";
                }
                else
                {
                    path = "";
                }
            }
            return path;
        }

        protected void dlFiles_UpdateCommand(object source, DataListCommandEventArgs e)
        {
        }

        protected void dlFiles_EditCommand(object source, DataListCommandEventArgs e)
        {
            try
            {
                // Setting EditItemIndex makes that item render its edit template on the rebind.
                dlFiles.EditItemIndex = e.Item.ItemIndex;
                Bind();
            }
            catch (Exception ex)
            {
                string msg = "<script>alert('" + Server.HtmlEncode(ex.Message).Replace("\\", "\\\\") + "');</script>";
                if (!this.Page.ClientScript.IsStartupScriptRegistered("error_js"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "error_js", msg);
                }
            }
        }
        protected void dlFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Resetting the index to -1 leaves edit mode for every item.
                dlFiles.EditItemIndex = -1;
                Bind();
            }
            catch (Exception ex)
            {
                string msg = "<script>alert('" + Server.HtmlEncode(ex.Message).Replace("\\", "\\\\") + "');</script>";
                if (!this.Page.ClientScript.IsStartupScriptRegistered("error_js"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "error_js", msg);
                }
            }
        }
        protected void tbxName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!CanModify(FullPath))
                {
                    throw (new Exception("非法路径。"));
                }
                // The TextBox sits directly inside the DataListItem. Its ItemIndex selects both
                // the DataKeys entry (the old name) and the hfdType hidden field, where 1 marks a
                // file.
                TextBox tbx = (TextBox)sender;
                DataListItem dli = (DataListItem)tbx.Parent;
                string oldName = dlFiles.DataKeys[dli.ItemIndex].ToString();
                // The original extension is kept and added back to the new name. For example, old
                // "cat.jpg" with new text "dog" becomes "dog.jpg".
                string ex = Path.GetExtension(oldName);

                short typeint = short.Parse(((HiddenField)dlFiles.Items[dli.ItemIndex].FindControl("hfdType")).Value);
                if (typeint == 1)//是文件
                {
                    if (tbx.Text.Trim() == "")
                    {
                        throw (new Exception("请输入新的文件名称。"));
                    }
                    if (!IsValidFileChars(tbx.Text.Trim()))
                    {
                        throw (new Exception("非法的文件名称。"));
                    }
                    // The case-insensitive comparison means a change that differs only in letter
                    // case does not trigger a rename.
                    if (tbx.Text.ToLower() != Path.GetFileNameWithoutExtension(oldName).ToString().ToLower())
                    {
                        IO.UpdateItem(FullPath, oldName, tbx.Text.Trim() + ex, 1);
                    }
                }
                else  //是文件夹
                {
                    if (tbx.Text.Trim() == "")
                    {
                        throw (new Exception("请输入新的文件夹名称。"));
                    }
                    if (!IsValidFileChars(tbx.Text.Trim()))
                    {
                        throw (new Exception("非法的文件夹名称。"));
                    }
                    // Folder names may not start or end with a dot. The earlier empty check means
                    // Substring always has at least one character to read.
                    if (tbx.Text.Trim().Substring(0, 1) == ".")
                    {
                        throw (new Exception("非法的文件夹名称。"));
                    }
                    if (tbx.Text.Trim().Substring(tbx.Text.Trim().Length - 1, 1) == ".")
                    {
                        throw (new Exception("非法的文件夹名称。"));
                    }
                    if (tbx.Text.ToLower() != oldName.ToLower())
                    {
                        IO.UpdateItem(FullPath, oldName, tbx.Text.Trim(), 0);
                        // Removes the cached listing for this folder so the next GetDS reads the
                        // new name.
                        string cacheName = GetCacheName();
                        HttpContext.Current.Cache.Remove(cacheName);
                    }
                }
                Bind();
            }
            catch (Exception ex)
            {
                string msg = "<script>alert('" + Server.HtmlEncode(ex.Message).Replace("\\", "\\\\") + "');</script>";
                if (!this.Page.ClientScript.IsStartupScriptRegistered("error_js"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "error_js", msg);
                }
            }
        }

        protected void dlFiles_DeleteCommand(object source, DataListCommandEventArgs e)
        {
            try
            {
                if (!CanModify(FullPath))
                {
                    throw (new Exception("非法路径。"));
                }
                // DataKeys gives the item's name. CommandArgument carries its type, 1 for a file
                // and 0 for a folder, matching the type codes passed to IO.
                string name = (string)dlFiles.DataKeys[e.Item.ItemIndex];
                int type = Convert.ToInt16(e.CommandArgument);
                if (type == 1)
                {
                    IO.DeleteItem(FullPath, name, 1);
                    string cacheName = GetCacheName();
                    HttpContext.Current.Cache.Remove(cacheName);

                }
                else
                {
                    IO.DeleteItem(FullPath, name, 0);

                    string cacheName = GetCacheName();
                    HttpContext.Current.Cache.Remove(cacheName);

                }
                // Deleting changes the stored bytes, so the shared size total is dropped along
                // with this folder's listing cache.
                SizeCacheClear();
                Bind();
            }
            catch (Exception ex)
            {
                string msg = "<script>alert('" + Server.HtmlEncode(ex.Message).Replace("\\", "\\\\") + "');</script>";
                if (!this.Page.ClientScript.IsStartupScriptRegistered("error_js"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "error_js", msg);
                }
            }
        }
        protected void ibnNew_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                if (!CanModify(FullPath))
                {
                    throw (new Exception("非法路径。"));
                }
                // A folder named "NewFolder" is added only when the current folder exists and
                // IO.CreateDirectory returns true. Otherwise nothing changes and nothing is shown.
                if (IO.Directory_Exists(FullPath))
                {
                    bool flag = IO.CreateDirectory(FullPath + "NewFolder");
                    if (flag == true)
                    {
                        IO.AddItem(FullPath, "NewFolder", 0);

                        string cacheName = GetCacheName();
                        HttpContext.Current.Cache.Remove(cacheName);
                        Bind();

                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "<script>alert('" + Server.HtmlEncode(ex.Message).Replace("\\", "\\\\") + "');</script>";
                if (!this.Page.ClientScript.IsStartupScriptRegistered("error_js"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "error_js", msg);
                }
            }
        }

        protected void ibnRefurbish_Click(object sender, ImageClickEventArgs e)
        {
            // Passes FullPath to IO.DeleteThumbs, clears edit and selection state, and drops the
            // cached listing so Bind rebuilds it from IO.
            IO.DeleteThumbs(FullPath);

            dlFiles.EditItemIndex = -1;
            dlFiles.SelectedIndex = -1;
            string cacheName = GetCacheName();
            HttpContext.Current.Cache.Remove(cacheName);
            Bind();
        }

        protected void btnUpFile_Click(object sender, EventArgs e)
        {
            try
            {
                // The file must pass each check in turn: a file is chosen, its name has no ";",
                // the target folder is valid and modifiable, VSize holds, the browser MIME type is
                // in the list, and the extension is .jpg, .gif or .png. The first check that fails
                // shows its message and stops.
                if (string.IsNullOrEmpty(FileUpload1.FileName))
                {
                    Message.Show("请选择文件。", MessageMode.Script, true);
                    return;
                }
                if (FileUpload1.FileName.Contains(";"))
                {
                    Message.Show("非法路径。", MessageMode.Script, true);
                    return;
                }
                // The target folder comes from the editable text box, not from CurrentPath. For
                // that reason it goes through the same path-character and ownership checks here.
                string uploadFolder = tbxNetFolder.Text.Trim();
                if (!IsValidPathChars(uploadFolder) || !CanModify(uploadFolder))
                {
                    Message.Show("非法路径。", MessageMode.Script, true);
                    return;
                }

                if (!VSize())
                {
                    Message.Show("空间不足。", MessageMode.Script, true);
                    return;
                }

                string ContentType = FileUpload1.PostedFile.ContentType;
                if (!ContentType.Equals("image/pjpeg") && !ContentType.Equals("image/x-png") && !ContentType.Equals("image/gif") && !ContentType.Equals("image/bmp") && !ContentType.Equals("image/jpg") && !ContentType.Equals("image/jpeg") && !ContentType.Equals("image/png"))
                {
                    Message.Show("您上传的文件不是标准的图片文件，格式必须是jpg、png、gif、bmp。", MessageMode.Script, true);
                    return;
                }

                if (FileUpload1.FileName.Length > 0 && "|.jpg|.gif|.png|".Contains(Path.GetExtension(FileUpload1.FileName.ToLower())))
                {
                    if (VSize())
                    {
                        IO.UploadFile(FileUpload1, uploadFolder);

                        // Clears both the listing cache and the shared size cache so the progress
                        // bar and the list show the new file.
                        string cacheName = GetCacheName();
                        HttpContext.Current.Cache.Remove(cacheName);

                        SizeCacheClear();
                        Bind();
                    }
                    else
                    {
                        Message.Show("空间不足。", MessageMode.Script, true);
                    }
                }
                else
                {
                    Message.Show("图片上传路径或格式不正确。", MessageMode.Script, true);
                }
            }
            catch (Exception ex)
            {
                string msg = "<script>alert('" + Server.HtmlEncode(ex.Message).Replace("\\", "\\\\") + "');</script>";
                if (!this.Page.ClientScript.IsStartupScriptRegistered("error_js"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "error_js", msg);
                }
            }
        }

        /// <summary>
        /// Builds one item's markup. Type 1 draws an image tile; any other type draws a folder
        /// tile. Positional placeholders in the template are filled by a single string.Format at
        /// the end.
        /// </summary>
        public string ShowThumbnail(int type, object name, int length, object width, object height)
        {
            if (type == 1)
            {
                string imgstr = "";

                try
                {
                    // The table's primary key is matched on the pair (name, 1), so folders and
                    // files with the same name stay separate. A missing row or missing thumbnail
                    // bytes leaves imgstr empty, which gives a tile with an empty background URL.
                    DataRow row = dt.Rows.Find(new object[] { name.ToString(), 1 });
                    if (row != null)
                    {
                        if (row["ThumbnailImage"] is byte[])
                        {
                            byte[] b = (byte[])row["ThumbnailImage"];
                            string s = Convert.ToBase64String(b);

                            // The MIME subtype is taken from the extension. For example, "a.png"
                            // gives "data:image/png;base64,...".
                            imgstr = string.Format("data:image/{0};base64,{1}", Path.GetExtension(name.ToString()).Replace(".", ""), s);
                        }
                    }
                }
                catch { }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("<div id=\"divImage\" class=\"thumbnail\" ");
                sb.AppendLine("unselectable=\"on\" ");
                sb.AppendLine("onclick=\"SelectedDiv(this,1,'{5}');event.cancelBubble=true\" ");
                sb.AppendLine("ondblclick=\"GetURL('{9}{5}');\" ");
                sb.AppendLine("title=\"尺寸：{0} X {1}{12}类型：{2} 图像{12}大小：{3}KB{12}名称：{4}\" ");
                // AppendFormat inserts imgstr into the template right away. Base64 text contains
                // no braces, so the later string.Format leaves it unchanged.
                sb.AppendFormat("style=\"background-image:url('{0}')\" >", imgstr);
                sb.AppendLine("</div>");

                // Placeholder {0} is width and {1} is height. {2} is the type from GetImageType,
                // and {3} is whole kilobytes by integer division, so 1500 bytes shows as 1. {5} is
                // the name with quotes escaped for JavaScript. {9} is RootPath plus FullPath, used
                // by GetURL. {12} is a newline that splits the title tooltip into lines.
                return string.Format(sb.ToString(),
                    width,
                    height,
                    GetImageType(name),
                    length / 1024,
                    name.ToString(),
                    name.ToString().Replace("'", "\\'"),
                    Server.UrlEncode(name.ToString()),
                    Server.UrlEncode(name.ToString()).Replace("'", "\\'"),
                    FullPath,
                    RootPath + FullPath.Replace("\\", "\\\\").Replace("'", "\\'"),

                    Server.UrlEncode(FullPath),
                    Server.UrlEncode(FullPath).Replace("'", "\\'"),
                    "\n"
                    );
            }
            else
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("<div id=\"divImage\" class=\"thumbnail\" ");
                sb.AppendLine("unselectable=\"on\" ");
                sb.AppendLine("onclick=\"SelectedDiv(this,0,'{2}');event.cancelBubble=true\" ");
                // Double-clicking a folder tile navigates to "?path=" plus FullPath plus the
                // folder name plus "/". This keeps the trailing slash that IsValidPathChars
                // requires.
                sb.AppendLine("ondblclick=\"javascript:window.location='?path={0}{1}/';\" ");
                sb.AppendLine("title=\"双击打开\" ");
                sb.AppendLine("style=\"background-image:url(utility/folder.big.gif)\" >");

                sb.AppendLine("</div>");
                return string.Format(sb.ToString(),
                    Server.UrlEncode(FullPath).Replace("'", "\\'"),
                    Server.UrlEncode(name.ToString()).Replace("'", "\\'"),
                    name.ToString().Replace("'", "\\'"));
            }

        } 

        /// <summary>
        /// Admins and users with UserID &lt;= 0 may change any path. Everyone else needs a path
        /// starting with "{UserID}/". Because the slash is included, user 600 matches "600/x/" but
        /// not "6000/". A null path is refused.
        /// </summary>
        private bool CanModify(string path)
        {
            if (this.Admin || UserID <= 0)
            {
                return true;
            }
            return path != null && path.StartsWith(UserID + "/");
        }

        private void Show(string msg)
        {
            string m = "<script>alert('" + Server.HtmlEncode(msg).Replace("\\", "\\\\") + "');</script>";
            // Only the first alert registered under "error_js" in a request is emitted. Any later
            // message in the same request is dropped.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("error_js"))
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(string), "error_js", m);
            }
        }

        private void PostPageLocation()
        {
            // This script writes the element's scroll offset into the hidden pos field on every
            // scroll and restores it when the body loads. As a result, the scroll position
            // survives postbacks.
            string jss =
            @"<script type=""text/javascript"">
	                            <!-- 
	                            document.body.onload = formOnload;
                                ImageBox.onscroll = onscrollform;
                                
                                function onscrollform()
                                {
                                    document.all[""" + pos.ClientID + @"""].value = ImageBox.scrollTop;   
                                }  
                                function formOnload()
                                {     
                                    OnloadForScroll();
                                } 
                                function OnloadForScroll()
                                {
                                    var spos = document.all[""" + pos.ClientID + @"""].value;
                                    ImageBox.scrollTop = spos;
                                }
                                -->
                                </script>";
            // Registered under the key "js", so it is emitted once per page.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("js"))
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(string), "js", jss);
            }
        }

        public string GetImageType(object name)
        {
            // Turns the extension into an upper-case type name. For example, "photo.jpg" gives
            // "JPEG" and "x.png" gives "PNG".
            return Path.GetExtension(name.ToString()).Replace(".", "").ToUpper().Replace("JPG", "JPEG"); ;
        }

        private string GetCacheName()
        {
            string depPath = CurrentPath;
            // Each folder path gets its own cache key, so changes in one folder only invalidate
            // that folder's listing.
            string hashKey = swq.Tools.Md5(depPath);
            return hashKey;
        }
        public DataSet GetDS()
        {
            DataSet ds = new DataSet();
            // The application lock serializes the cache check and CXML across requests, so
            // concurrent requests do not each rebuild the same listing.
            Application.Lock();
            string cacheName = GetCacheName();
            if (HttpContext.Current.Cache[cacheName] != null)
            {
                ds = (DataSet)HttpContext.Current.Cache[cacheName];
            }
            else
            {
                ds = CXML(cacheName);
            }
            Application.UnLock();
            return ds;
        }
        public DataSet CXML(string cacheName)
        {
            // Uses the DataSet that owns the table from IO.GetXML. A size table with one empty row
            // is then added as table 1.
            DataTable dt = IO.GetXML(CurrentPath);
            DataSet ds = dt.DataSet;

            DataTable sizeT = DirSize();
            DataRow nsize = sizeT.NewRow();
            sizeT.Rows.Add(nsize);
            ds.Tables.Add(sizeT);

            bool BL = true;
            // Absolute expiry of 60 seconds: even without a handler removing the entry, the
            // listing is rebuilt at least once a minute.
            if (BL) HttpContext.Current.Cache.Insert(cacheName, ds, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
            return ds;
        }

        public DataTable DirSize()
        {
            // Two Int64 columns and no rows. CXML adds the single empty row.
            DataTable dt = new DataTable();
            dt.Columns.Add("totalsize", System.Type.GetType("System.Int64"));
            dt.Columns.Add("csize", System.Type.GetType("System.Int64"));
            return dt;
        }

        /// <summary>
        /// 判断指定目录里的图片是否改变。
        /// 用于创建缩略图
        /// </summary>
        public bool IsChange(string path)
        {
            // Treats the folder as changed whenever the creation time of thumbs.xml differs from
            // the folder's last write time. Only an exact match counts as unchanged.
            DateTime xmlTime = File.GetCreationTime(Server.MapPath(path + "thumbs.xml"));
            DateTime dirTime = Directory.GetLastWriteTime(Server.MapPath(path));
            if (xmlTime == dirTime)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool IsValidFileChars(string FileName)
        {
            // GetInvalidFileNameChars includes the path separators, so a name passing this check
            // cannot point into another folder. An empty string returns true, which is why the
            // callers test for empty first.
            char[] arrInvalidPathChars = Path.GetInvalidFileNameChars();
            string invalidFileNameChars = "";
            foreach (Char iChar in arrInvalidPathChars)
            {
                invalidFileNameChars += iChar.ToString();
            }
            char[] arrFileName = FileName.ToCharArray();
            foreach (Char iChar in arrFileName)
            {
                if (invalidFileNameChars.Contains(iChar.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsValidPathChars(string path)
        {
            // Null or empty counts as valid and stands for the root level. Otherwise the path is
            // rejected if it contains "../" or "..\\", starts with ".", does not end with "/", or
            // contains an invalid path character. For example, "600/a/" passes while "600/a" and
            // "./x/" fail.
            if (path == null || path == "")
            {
                return true;
            }
            else if (path.Contains("../") || path.Contains("..\\"))
            {
                return false;
            }
            else if (path.Substring(0, 1) == ".")
            {
                return false;
            }
            else if (path.Substring(path.Length - 1, 1) != "/")
            {
                return false;
            }
            else
            {
                char[] arrInvalidPathChars = Path.GetInvalidPathChars();
                string invalidFileNameChars = "";
                foreach (Char iChar in arrInvalidPathChars)
                {
                    invalidFileNameChars += iChar.ToString();
                }
                char[] arrFileName = path.ToCharArray();
                foreach (Char iChar in arrFileName)
                {
                    if (invalidFileNameChars.Contains(iChar.ToString()))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public long SizeCache()
        {
            // One key is shared by every user and control instance in the application. The total
            // is cached with a 24-hour sliding expiry and is recomputed through IO.GetSize only
            // when absent.
            string hashkey = "cache_filesize";
            if (HttpContext.Current.Cache[hashkey] != null)
            {
                return (long)HttpContext.Current.Cache[hashkey];
            }
            else
            {
                long filesize = IO.GetSize();
                System.Web.HttpRuntime.Cache.Insert(hashkey, filesize, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(24, 0, 0));
                return filesize;
            }
        }

        /// <summary>
        /// Called after deletes and uploads so the next SizeCache call recomputes the total.
        /// </summary>
        public void SizeCacheClear()
        {
            string hashkey = "cache_filesize";
            if (HttpContext.Current.Cache[hashkey] != null)
            {
                HttpContext.Current.Cache.Remove(hashkey);
            }
        }
        public void ShowSize()
        {
            long st = IO.GetTotalSize();
            long csst = SizeCache();
            // Converts bytes to whole megabytes by integer division. For example, 5,242,880 bytes
            // gives 5 and 1,048,575 gives 0.
            Progress1.MinNum = (int)(csst / 1048576);
            Progress1.MaxNum = (int)(st / 1048576);
            Progress1.Text = "M";
        }

        public bool VSize()
        {
            long st = IO.GetTotalSize();
            long csst = SizeCache();
            // Returns true only while the cached size is strictly below IO.GetTotalSize(). Equal
            // values count as no space left.
            if (csst < st)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
