/*
 * Writes a JPEG thumbnail for the file named by the "name" query value, taken from a file listing
 * for the "path" query value. GetDS keeps one listing in the HTTP cache under "xmlDataSet" and
 * rebuilds it through CXML when none is cached or the cached one was built for another path. CXML
 * logs in through CreateStorage, fetches the listing with GetXML and adds a one-row table
 * recording the path. It caches the pair for 60 seconds only when the listing has rows and at
 * least one of them has Type 1. FileSystem and FileConfig only build empty keyed table schemas.
 */
using System;
using System.Data;

namespace VELLEREN.HtmlBox
{
    public class GetImage: System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            DataSet DS=GetDS();
            DataTable dataTable = DS.Tables[0];
            // Rows.Find needs a primary key on table 0, and the two values are matched in key
            // order, so this looks for the row with that name and Type 1. With no match, or no
            // bytes in ThumbnailImage, nothing is written.
            DataRow dataRow = dataTable.Rows.Find(new object[]{Request.QueryString["name"], 1});
            if (dataRow != null)
            {
                if (dataRow["ThumbnailImage"] is byte[])
                {
                    Response.ContentType = "image/jpeg";
                    byte[] bytes = (byte[])dataRow["ThumbnailImage"];
                    Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }
        public DataSet FileSystem(){
            DataSet DS=new DataSet();
            DataTable FileTable = new DataTable();
            FileTable.Columns.Add("Name",System.Type.GetType("System.String"));
            FileTable.Columns.Add("Type", System.Type.GetType("System.Int32"));
            FileTable.Columns.Add("Length", System.Type.GetType("System.Int32"));
            FileTable.Columns.Add("Width", System.Type.GetType("System.Int32"));
            FileTable.Columns.Add("Height", System.Type.GetType("System.Int32"));
            FileTable.Columns.Add("ThumbnailImage", System.Type.GetType("System.Byte[]"));
            FileTable.Columns.Add("CreationTime", System.Type.GetType("System.DateTime"));
            // Name and Type together form the key, so one name may appear once per Type.
            FileTable.PrimaryKey = new DataColumn[]{FileTable.Columns["Name"],FileTable.Columns["Type"]};
            DS.Tables.Add(FileTable);
            return DS;
        }
        public VELLEREN.CloudStorage.Storage CreateStorage()
        {
            VELLEREN.CloudStorage.Storage storageWebServer = new VELLEREN.CloudStorage.Storage();
            storageWebServer.Url = swq.CloudStorageUrl;
            storageWebServer.CookieContainer = new System.Net.CookieContainer();

            // 登录到服务器并指定版本号
            int ret = storageWebServer.Login(swq.smsAccount, swq.smsPassword, swq.Version);

            // A return of 0 from Login is treated as failure and yields null instead of a client.
            if (ret == 0)
                return null;

            return storageWebServer;
        }

        public DataSet GetDS()
        {
            DataSet DS = new DataSet();


            // Application.Lock makes the check-and-rebuild below run for one request at a time,
            // including the remote fetch inside CXML.
            Application.Lock();
            if (System.Web.HttpContext.Current.Cache["xmlDataSet"] != null)
            {
                DS = (DataSet)System.Web.HttpContext.Current.Cache["xmlDataSet"];
                // A cached set with two tables is reused only if its recorded path equals the
                // requested one, with a missing path counting as "". A set with any other table
                // count is returned as is. Looking up "path" finds the "Path" column because
                // DataColumnCollection falls back to a case-insensitive match.
                if (DS.Tables.Count == 2)
                {
                    DataRow FileConfigRow = DS.Tables[1].Rows[0];
                    string Path = (string)FileConfigRow["path"];
                    string QueryPath = Request.QueryString["path"] ?? "";
                    if (Path != QueryPath)
                    {
                        DS = CXML();
                    }
                }

            }
            else
            {
                DS = CXML();
            }
            Application.UnLock();
            return DS;
        }
        public DataSet CXML()
        {

            DataSet DS = new DataSet();


            VELLEREN.CloudStorage.Storage storageWebServer = CreateStorage();
            DataTable XMLData = storageWebServer.GetXML(Request.QueryString["path"]);
            DS.Tables.Add(XMLData);

            DataTable FileConfigTable = FileConfig();
            DataRow FileconfigRow = FileConfigTable.NewRow();
            FileconfigRow["Name"] = "";
            FileconfigRow["Path"] = (Request.QueryString["path"] ?? "");
            FileConfigTable.Rows.Add(FileconfigRow);
            DS.Tables.Add(FileConfigTable);

            bool success = true;

            // When the listing is empty or has no Type 1 row, it is still returned but not cached,
            // so the next request fetches again. The cache entry expires 60 seconds after
            // insertion, however often it is read.
            if (XMLData.Rows.Count == 0)
            {
                success = false;
            }
            if (XMLData.Select("Type = 1").Length == 0)
            {
                success = false;
            }
            if (success)
                System.Web.HttpContext.Current.Cache.Insert("xmlDataSet", DS, null, System.DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);

            return DS;
        }
        public DataTable FileConfig()
        {
            DataTable FileConfig = new DataTable();
            FileConfig.Columns.Add("Name", typeof(string));
            FileConfig.Columns.Add("Path", typeof(string));
            FileConfig.PrimaryKey = new DataColumn[] { FileConfig.Columns["Path"] };
            return FileConfig;
        }
    }
}
