/*
 * Manages an upload folder tree under RootPath. It creates, deletes, renames and uploads items on
 * disk, and keeps a per-folder thumbs.xml index in step with each change. Public operations
 * resolve a caller path with GetPath and check it against the current user's allowed root with
 * IsInsideFolder. They then touch the file system and call the lower-case addItem, deleteItem or
 * updateItem helpers to patch the index. The index is a DataSet with the schema from FileSystem;
 * CreateImageXml builds it in full when it is missing, and GetFileSystem reads it back with
 * folders first. UserID and Admin live in HttpContext.Current.Items, so they hold for one request
 * only and must be set before any check runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Drawing.Imaging;
namespace VELLEREN.HtmlBox
{
    public class IO
    {
        private static int userid = 0;
        public static int UserID
        {
            // A request that never sets UserID reads 0. The permission checks treat 0 as no
            // per-user restriction, limiting only to RootPath.
            get { object v = HttpContext.Current.Items["HtmlBox.IO.UserID"]; return v == null ? 0 : (int)v; }
            set { HttpContext.Current.Items["HtmlBox.IO.UserID"] = value; }
        }

        private static bool admin = false;
        public static bool Admin
        {
            // An unset value reads false. A non-admin with UserID above 0 is confined to the
            // subfolder named by that id.
            get { object v = HttpContext.Current.Items["HtmlBox.IO.Admin"]; return v != null && (bool)v; }
            set { HttpContext.Current.Items["HtmlBox.IO.Admin"] = value; }
        }

        public static string RootPath
        {
            get
            {
                // The result always ends in a slash, so GetPath and the name concatenations
                // elsewhere can append segments directly.
                return swq.SystemVirtualPath + "UploadFiles/";
            }
        }

        public static string GetPath(string path)
        {
            // Null or empty input gives RootPath itself; otherwise the path is combined under
            // RootPath, so "12/photos" becomes RootPath's 12/photos folder with a trailing slash.
            // Callers append file names or thumbs.xml straight onto the result.
            string mapath = "";
            if (string.IsNullOrEmpty(path))
            {
                mapath = RootPath;
            }
            else {
                mapath = System.Web.VirtualPathUtility.Combine(RootPath, path);
            }
            // VirtualPathUtility.Combine does not add a trailing slash, so one is appended here.
            if (!mapath.EndsWith("/")) mapath += "/";
            return mapath;
        }

        private static bool IsInsideFolder(string virtualPath)
        {
            // A non-admin with UserID above 0 may only reach paths under GetPath(UserID); admins
            // and UserID 0 may reach anything under RootPath. Create, delete, rename and upload
            // all call this check.
            try
            {
                string basePath = (!Admin && UserID > 0) ? GetPath(UserID.ToString()) : RootPath;
                // GetFullPath resolves ".." segments. The appended separator stops a sibling such
                // as ...\123\ from matching the root ...\12\ as a plain string prefix.
                string root = Path.GetFullPath(HttpContext.Current.Server.MapPath(basePath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(HttpContext.Current.Server.MapPath(virtualPath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // The comparison ignores case, as the Windows file system treats names.
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any failure while mapping or normalizing the path, such as a path MapPath
                // rejects, counts as outside.
                return false;
            }
        }
        /// <summary>
        /// 获取xml文件类型数据表
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static  DataTable GetXML(string path)
        {
            // Returns the folder's index table with folders sorted before files.
            string newpath = GetPath(path);
            // The folder is created if missing only when path is null, empty, "/" or a single
            // backslash. For any other path a missing folder makes CreateImageXml throw when it
            // scans the directory.
            if (!(!string.IsNullOrEmpty(path) && !(path == "/")) || path=="\\")
            {
                if (!Directory.Exists(HttpContext.Current.Server.MapPath(newpath)))
                {
                    Directory.CreateDirectory(HttpContext.Current.Server.MapPath(newpath));
                }
            }
            // The index is built from disk only once per folder. Later changes patch it through
            // addItem, deleteItem and updateItem, and DeleteThumbs forces a full rebuild on the
            // next call.
            if (!File.Exists(HttpContext.Current.Server.MapPath(newpath + "thumbs.xml")))
            {
                CreateImageXml(newpath);
            }
            DataSet dsFile = GetFileSystem(newpath);
            return dsFile.Tables[0];
        }

        /// <summary>
        /// 上传文件后更新xml数据表
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public static void AddItem(string path, string name, int type)
        {
            // Patches only the index. The item must already be on disk, because addItem reads its
            // creation time and, for files, its image data.
            string mapath = GetPath(path);
            addItem(mapath, name, type);
        }
        /// <summary>
        /// 判文件夹存不存在
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool Directory_Exists(string path)
        {
            string mapath = GetPath(path);
            return Directory.Exists(HttpContext.Current.Server.MapPath(mapath));
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CreateDirectory(string path)
        {
            // A non-admin with UserID above 0 must name a path under their own id. For UserID 12,
            // "12/photos" passes, but "" and "123/x" are rejected. Admins and UserID 0 skip this
            // prefix test and are limited only by IsInsideFolder.
            if (!Admin)
            {
                if (UserID > 0)
                {
                    if ((string.IsNullOrEmpty(path)) || (!path.StartsWith(UserID.ToString() + "/"))) { return false; }
                    
                }
            }
            
            string mapath = GetPath(path);
            // The second check on the resolved path catches ".." segments that pass the prefix
            // test, such as "12/../13".
            if (!IsInsideFolder(mapath)) { return false; }
            try
            {
                // Directory.CreateDirectory also creates missing parents and succeeds if the
                // folder already exists. The new folder is not added to thumbs.xml here.
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mapath));
                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// 删除xml
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool DeleteThumbs(string path)
        {
            string mapath = GetPath(path);
            // The next GetXML for this folder rebuilds the index from disk. File.Delete does not
            // throw when the file is absent.
            File.Delete(HttpContext.Current.Server.MapPath(mapath + "thumbs.xml"));
            return true;
        }
        public static long GetSize()
        {
            // Counts every byte under RootPath, across all user folders, whatever UserID is set.
            return GetDirectoryLength(HttpContext.Current.Server.MapPath(RootPath));
        }

        public static long GetTotalSize() {
            // Scales swq.UploadTotalSize by 1024 × 1024 into bytes, the unit GetSize returns; a
            // setting of 50 gives 52,428,800.
            return swq.UploadTotalSize * 1024 * 1024;
        }

        /// <summary>
        /// 删除xml文件的子项目
        /// </summary>
        /// <param name="path"></param>
        /// <param name="type">文件类型</param>
        public static void DeleteItem(string path, string name, int type)
        {

            // Applies the same per-user prefix rule as CreateDirectory; a rejected call returns
            // without any effect or signal.
            if (!Admin)
            {
                if (UserID > 0)
                {
                    if ((string.IsNullOrEmpty(path)) || (!path.StartsWith(UserID.ToString() + "/"))){ return; }
                    
                }
            }
            
            string mapath = GetPath(path);
            // The check covers the item itself, so a name such as "../x" that leaves the allowed
            // folder is refused.
            if (!IsInsideFolder(mapath + name)) { return; }
            // Type 1 deletes a file; any other value deletes a folder together with all its
            // contents.
            if (type == 1)
            {
                File.Delete(HttpContext.Current.Server.MapPath(mapath + name));
            } else{
                Directory.Delete(HttpContext.Current.Server.MapPath(mapath + name), true);
            }
            // The index is patched only after the disk delete succeeds. An exception from the
            // delete propagates and leaves thumbs.xml unchanged.
            deleteItem(mapath, name, type);
        }


        /// <summary>
        /// 更改xml文件的子项目
        /// </summary>
        /// <param name="path"></param>
        /// <param name="oldname">旧名称</param>
        /// <param name="newname">新名称</param>
        /// <param name="type">文件类型</param>
        public static void UpdateItem(string path, string oldname, string newname, int type)
        {
            // Applies the same per-user prefix rule as CreateDirectory.
            if (!Admin)
            {
                if (UserID > 0)
                {
                    if ((string.IsNullOrEmpty(path)) || (!path.StartsWith(UserID.ToString() + "/"))) { return; }
                    
                }
            }
            
            string mapath = GetPath(path);
            // Both the old and new names are checked, so a rename cannot move an item out of the
            // allowed folder.
            if (!IsInsideFolder(mapath + oldname) || !IsInsideFolder(mapath + newname)) { return; }
            if (type == 1)
            {
                File.Move(HttpContext.Current.Server.MapPath(mapath + oldname), HttpContext.Current.Server.MapPath(mapath + newname));

            }
            else
            {
                Directory.Move(HttpContext.Current.Server.MapPath(mapath + oldname), HttpContext.Current.Server.MapPath(mapath + newname));
            }
            // The index row keeps its thumbnail and sizes; only its Name changes.
            updateItem(mapath, oldname, newname, type);
        }


        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="fu"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool UploadFile(FileUpload fu, string path)
        {
            try
            {
                // This is the client-supplied name; Path.GetFileName below drops any directory
                // part before the name goes into the index.
                string fileName = fu.FileName;
                string mapath = GetPath(path);
                if (!IsInsideFolder(mapath)) { return false; }
                // ImageUpload gets the posted file, ImageWidth and ImageHeight of 1440, image
                // mode, compression on, AutoDir and AutoName off, and mapath as SavePath. UpImage
                // then saves it.
                ImageUpload iu = new ImageUpload();
                iu.PostedFile=fu.PostedFile;
                iu.ImageWidth = 1440;
                iu.ImageHeight = 1440;
                iu.UpMode = ImageUpload.ImageUpMode.Image;
                iu.SavePath = mapath;
                iu.AutoDir = false;
                iu.AutoName = false;
                iu.Compress = true;
                iu.UpImage();
                // addItem opens the file at mapath plus this name to read its dimensions and build
                // the thumbnail, so it must run after UpImage.
                addItem(mapath, Path.GetFileName(fileName), 1);
                return true;
            }
            catch
            {
                // Any failure reports false, including an exception thrown by addItem. In that
                // case the file may already be saved without an index row.
                return false;
            }
        }

        /// <summary>
        /// 取得文件类型表
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static DataSet GetFileSystem(string path)
        {
            // Starting from the fixed schema gives the XML rows typed columns and the (Name, Type)
            // key that Rows.Find relies on. With no thumbs.xml, the result is an empty table with
            // that schema.
            DataSet dsFile = FileSystem();
            if (File.Exists(HttpContext.Current.Server.MapPath(path + "thumbs.xml")))
            {
                /*先把文件读出来进行排序优化*/
                dsFile.ReadXml(HttpContext.Current.Server.MapPath(path + "thumbs.xml"));
                DataTable dt = dsFile.Tables[0];
                // Select with an empty filter returns all rows sorted by Type ascending, so
                // folders (0) come before files (1).
                DataRow[] drs = dt.Select("", "Type");
                // Clone copies the columns and primary key without rows. The sorted rows are
                // copied into it, and it replaces the original, so Tables[0] is the sorted table.
                DataTable dtClone = dt.Clone();
                for (int i = 0; i < drs.Length; i++)
                {
                    DataRow dr = dtClone.NewRow();
                    foreach (DataColumn dc in dtClone.Columns)
                    {
                        dr[dc.ColumnName] = drs[i][dc.ColumnName];
                    }
                    dtClone.Rows.Add(dr);
                }
                dsFile.Tables.Remove(dt);
                dsFile.Tables.Add(dtClone);
            }
            return dsFile;
        }
        /// <summary>
        /// 获取磁盘目录下文件大小
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static long GetDirectoryLength(string dirPath)
        {
            // A missing folder counts as 0 bytes.
            if (!Directory.Exists(dirPath))
                return 0;
            long len = 0;
            DirectoryInfo di = new DirectoryInfo(dirPath);
            foreach (FileInfo fi in di.GetFiles())
            {
                len += fi.Length;
            }
            DirectoryInfo[] dis = di.GetDirectories();
            if (dis.Length > 0)
            {
                for (int i = 0; i < dis.Length; i++)
                {
                    // Recursing into every subfolder makes the total cover the whole tree: 3 KB of
                    // files here plus 5 KB in one child gives 8 KB.
                    len += GetDirectoryLength(dis[i].FullName);
                }
            }
            return len;
        }
        /// <summary>
        /// Rescans a folder that has no thumbs.xml. Subfolders become Type 0 rows with zero sizes,
        /// and .jpg, .gif and .png files become Type 1 rows with byte length, pixel size and an 80
        /// by 80 thumbnail. Other files stay out of the index, and a matching file that cannot be
        /// decoded as an image throws.
        /// </summary>
        public static void CreateImageXml(string path)
        {
            DirectoryInfo di = new DirectoryInfo(HttpContext.Current.Server.MapPath(path));
            DataSet dsFile = FileSystem();
            foreach (DirectoryInfo dirinfo in di.GetDirectories())
            {

                DataRow drFile = dsFile.Tables[0].NewRow();
                drFile["Name"] = dirinfo.Name;
                drFile["Type"] = 0;
                drFile["Length"] = 0;
                drFile["Width"] = 0;
                drFile["Height"] = 0;
                drFile["CreationTime"] = dirinfo.CreationTime;
                dsFile.Tables[0].Rows.Add(drFile);
            }
            FileInfo[] fArr = di.GetFiles("*.jpg");
            foreach (FileInfo fileinfo in fArr)
            {
                FileStream ssjpg = fileinfo.OpenRead();
                System.Drawing.Image imagejpg = System.Drawing.Image.FromStream(ssjpg);
                DataRow drFile = dsFile.Tables[0].NewRow();
                drFile["Name"] = fileinfo.Name;
                drFile["Type"] = 1;
                drFile["Length"] = ssjpg.Length;
                drFile["Width"] = imagejpg.Width;
                drFile["Height"] = imagejpg.Height;
                // The thumbnail is read from the same open stream. The image and stream are
                // disposed only after the row is added.
                drFile["ThumbnailImage"] = GetThumbnailImage(ssjpg, 80, 80);
                drFile["CreationTime"] = fileinfo.CreationTime;
                dsFile.Tables[0].Rows.Add(drFile);
                imagejpg.Dispose();
                ssjpg.Close();
                ssjpg.Dispose();
            }
            fArr = di.GetFiles("*.gif");
            foreach (FileInfo fileinfo in fArr)
            {
                FileStream ssgif = fileinfo.OpenRead();
                System.Drawing.Image imagegif = System.Drawing.Image.FromStream(ssgif);
                DataRow drFile = dsFile.Tables[0].NewRow();
                drFile["Name"] = fileinfo.Name;
                drFile["Type"] = 1;
                drFile["Length"] = ssgif.Length;
                drFile["Width"] = imagegif.Width;
                drFile["Height"] = imagegif.Height;
                drFile["ThumbnailImage"] = GetThumbnailImage(ssgif, 80, 80);
                drFile["CreationTime"] = fileinfo.CreationTime;
                dsFile.Tables[0].Rows.Add(drFile);
                imagegif.Dispose();
                ssgif.Close();
                ssgif.Dispose();
            }

            fArr = di.GetFiles("*.png");
            foreach (FileInfo fileinfo in fArr)
            {
                FileStream ssgif = fileinfo.OpenRead();
                System.Drawing.Image imagegif = System.Drawing.Image.FromStream(ssgif);
                DataRow drFile = dsFile.Tables[0].NewRow();
                drFile["Name"] = fileinfo.Name;
                drFile["Type"] = 1;
                drFile["Length"] = ssgif.Length;
                drFile["Width"] = imagegif.Width;
                drFile["Height"] = imagegif.Height;
                drFile["ThumbnailImage"] = GetThumbnailImage(ssgif, 80, 80);
                drFile["CreationTime"] = fileinfo.CreationTime;
                dsFile.Tables[0].Rows.Add(drFile);
                imagegif.Dispose();
                ssgif.Close();
                ssgif.Dispose();
            }
            di = null;
            // The index is written only after all three passes. An exception midway leaves no
            // thumbs.xml, so the next GetXML rescans.
            dsFile.WriteXml(HttpContext.Current.Server.MapPath(path + "thumbs.xml"));
            dsFile.Dispose();
        }
        /// <summary>
        /// Every index read and write shares this schema. The primary key is Name plus Type, so a
        /// folder and a file may share a name, and each Rows.Find must pass both values in that
        /// order.
        /// </summary>
        public static DataSet FileSystem()
        {
            DataSet dsFile = new DataSet();
            System.Data.DataTable dtFile = new System.Data.DataTable();
            dtFile.Columns.Add("Name", System.Type.GetType("System.String"));
            dtFile.Columns.Add("Type", System.Type.GetType("System.Int32"));
            dtFile.Columns.Add("Length", System.Type.GetType("System.Int32"));
            dtFile.Columns.Add("Width", System.Type.GetType("System.Int32"));
            dtFile.Columns.Add("Height", System.Type.GetType("System.Int32"));
            dtFile.Columns.Add("ThumbnailImage", System.Type.GetType("System.Byte[]"));
            dtFile.Columns.Add("CreationTime", System.Type.GetType("System.DateTime"));
            dtFile.PrimaryKey = new DataColumn[2] { dtFile.Columns["Name"], dtFile.Columns["Type"] };
            dsFile.Tables.Add(dtFile);
            return dsFile;
        }
        /// <summary>
        /// 文件操作
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public static void deleteItem(string path, string name, int type)
        {
            // Maps 0 to a folder and any other value to a file, matching the 0 and 1 stored in the
            // Type column.
            type = type == 0 ? 0 : 1;
            DataSet dsFile = GetFileSystem(path);
            DataTable dt = dsFile.Tables[0];
            DataRow dr = dt.Rows.Find(new object[] { name, type });
            // The index is rewritten only when a row was removed; a missing row is not an error.
            if (dr != null)
            {
                dt.Rows.Remove(dr);
                dsFile.WriteXml(HttpContext.Current.Server.MapPath(path + "thumbs.xml"));
            }
            dsFile.Dispose();
        }
        public static void addItem(string path, string name, int type)
        {
            type = type == 0 ? 0 : 1;
            DataSet dsFile = GetFileSystem(path);
            DataTable dt = dsFile.Tables[0];
            DataRow dr = dt.Rows.Find(new object[] { name, type });
            // An existing (Name, Type) row means the add is ignored, so repeated adds write
            // nothing.
            if (dr == null)
            {
                if (type == 0)
                {
                    // The row takes dirInfo.Name, the last segment of the combined path.
                    DirectoryInfo dirInfo = new DirectoryInfo(HttpContext.Current.Server.MapPath(path + name));
                    DataRow drFile = dt.NewRow();
                    drFile["Name"] = dirInfo.Name;
                    drFile["Type"] = 0;
                    drFile["Length"] = 0;
                    drFile["Width"] = 0;
                    drFile["Height"] = 0;
                    drFile["CreationTime"] = dirInfo.CreationTime;
                    dt.Rows.Add(drFile);
                    dsFile.WriteXml(HttpContext.Current.Server.MapPath(path + "thumbs.xml"));
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(HttpContext.Current.Server.MapPath(path + name));
                    FileStream fs = fileInfo.OpenRead();
                    System.Drawing.Image image = System.Drawing.Image.FromStream(fs);
                    DataRow drFile = dt.NewRow();
                    drFile["Name"] = fileInfo.Name;
                    drFile["Type"] = 1;
                    // The length is cast to int to fit the Int32 Length column.
                    drFile["Length"] = (int)fs.Length;
                    drFile["Width"] = image.Width;
                    drFile["Height"] = image.Height;
                    drFile["CreationTime"] = fileInfo.CreationTime;
                    drFile["ThumbnailImage"] = GetThumbnailImage(fs, 80, 80);
                    dt.Rows.Add(drFile);
                    image.Dispose();
                    fs.Close();
                    dsFile.WriteXml(HttpContext.Current.Server.MapPath(path + "thumbs.xml"));
                }
                dsFile.Dispose();
            }
        }

        public static void updateItem(string path, string oldname, string newname, int type)
        {
            type = type == 0 ? 0 : 1;
            DataSet dsFile = GetFileSystem(path);
            DataTable dt = dsFile.Tables[0];
            // If oldname has no row, nothing is written.
            DataRow dr = dt.Rows.Find(new object[] { oldname, type });
            if (dr != null)
            {
                if (type == 0)
                {
                    dr["Name"] = newname;
                    dsFile.WriteXml(HttpContext.Current.Server.MapPath(path + "thumbs.xml"));
                }
                else
                {
                    dr["Name"] = newname;
                    dsFile.WriteXml(HttpContext.Current.Server.MapPath(path + "thumbs.xml"));
                }
                dsFile.Dispose();
            }
        }
        /// <summary>
        /// Encodes a JPEG thumbnail at quality 70 on a white background, scaled to fit within Width
        /// by Height with the aspect ratio kept. Returns null on any failure.
        /// </summary>
        private static byte[] GetThumbnailImage(System.IO.Stream DataStream, int Width, int Height)
        {
            try
            {
                //创建画布

                int ImageQuality = 70;
                System.Drawing.Image image, bitmap = null;
                image = System.Drawing.Image.FromStream(DataStream);

                // Images smaller than the box in both directions are not enlarged: 50 by 40 with
                // an 80 by 80 box stays 50 by 40.
                if (image.Width < Width && image.Height < Height)
                {
                    Width = image.Width;
                    Height = image.Height;
                }
                int ow, oh;

                // Landscape images fix the width: 800 by 600 gives 80 by round(600·80/800) = 60.
                // Otherwise the height is fixed: 600 by 900 gives round(600·80/900) = 53 by 80,
                // and a 100 by 100 square gives 80 by 80.
                if (image.Width > image.Height)
                {
                    ow = Width;
                    oh = Convert.ToInt32(System.Math.Round((float)image.Height * Width / image.Width));
                }
                else
                {
                    oh = Height;
                    ow = Convert.ToInt32(System.Math.Round((float)image.Width * Height / image.Height));
                }
                System.IO.Stream stream = new System.IO.MemoryStream();
                Size size = new Size(ow, oh);
                bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
                Graphics g = System.Drawing.Graphics.FromImage(bitmap);

                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                // Clearing to white first makes transparent areas of GIF or PNG sources come out
                // white in the JPEG.
                g.Clear(Color.White);

                g.DrawImage(image, new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);

                ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

                ImageCodecInfo ici = null;
                // Picks the JPEG encoder by MIME type; the quality parameter set below is passed
                // to it on save.
                foreach (ImageCodecInfo codec in codecs)
                {
                    if (codec.MimeType == "image/jpeg")
                        ici = codec;
                }
                EncoderParameters ep = new EncoderParameters();
                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, ImageQuality);

                bitmap.Save(stream, ici, ep);

                image.Dispose();
                bitmap.Dispose();

                // Rewinds before copying the encoded bytes out of the memory stream.
                stream.Position = 0;
                byte[] b = new byte[stream.Length];
                stream.Read(b, 0, (int)stream.Length);
                stream.Close();
                return b;
            }
            catch
            {
                return null;
            }
        }

    } 
}
