using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Data;
using Microsoft.Web.Administration;

namespace IxtaRex
{
    /// <summary>
    /// IIS Server 管理器
    /// </summary>
    class ServerManager
    {
        /// <summary>
        /// The IIS 7+ branches use this to index Sites, and it stays null when no site matches the
        /// given ID.
        /// </summary>
        private string _SiteName;
        private long _SiteID;
        private int _Port;
        private string _Protocol;
        /// <summary>
        /// Set once in the constructor. Every method compares it with 7 to choose its branch, so an
        /// object never mixes the two APIs.
        /// </summary>
        private decimal _iismajor;
        /// <summary>
        /// Assigned only on the pre-7 branch of the constructor. The methods use it only on their
        /// own pre-7 branches.
        /// </summary>
        private IISManager iis;

        /// <summary>
        /// IIS 主端口
        /// </summary>
        public int Port { get { return _Port; } }

        /// <summary>
        /// 端口使用的协议类型。 http  https
        /// </summary>
        public string Protocol { get { return _Protocol; } }
        
        /// <summary>
        /// 根据网站ID构造，读取该网站的名称、端口、协议
        /// </summary>
        public ServerManager(long SiteID)
        {

            _iismajor = GetIISMajor();
            if (_iismajor >= 7)
            {
            //获取端口。
                Microsoft.Web.Administration.ServerManager iis
                    = new Microsoft.Web.Administration.ServerManager();
                // A linear scan matching the site ID. The first match supplies the name used for
                // every later Sites[...] lookup.
                for (int i = 0; i < iis.Sites.Count; i++)
                {
                    if (iis.Sites[i].Id == SiteID) { _SiteName = iis.Sites[i].Name; break; }
                }
                BindingCollection b = iis.Sites[_SiteName].Bindings;
                // Only the first binding is read. BindingInformation has the form "IP:port:host",
                // so "*:8080:" splits into "8080" at index 1, and GetInt then gives 8080.
                Microsoft.Web.Administration.Binding B = b[0];
                _Port = GetInt(B.BindingInformation.Split(':')[1]);
                _Protocol = B.Protocol;
                _SiteID = SiteID;
            }
            else
            {
                //IIS Server 管理器
                DirectoryEntry iis = new DirectoryEntry("IIS://localhost/W3SVC");

                //获取计算机上的所有网站
                IEnumerator iis_child = iis.Children.GetEnumerator();
                // Walks every child node of W3SVC. Only IIsWebServer nodes are sites, and each
                // one's node name is its numeric ID.
                while (iis_child.MoveNext())
                {
                    //单个的网站
                    //IIsWebServer：不需要转型，直接获取节点属性集合 
                    //IIsWebServerSetting：需要转型获取节点属性集合
                    DirectoryEntry child = (DirectoryEntry)iis_child.Current;
                    if (child.SchemaClassName == "IIsWebServer")
                    {
                        //默认站点 站点ID=1
                        if (child.Name != null && child.Name.Trim() != ""
                            && child.Name.Trim() == SiteID.ToString())
                        {
                            System.DirectoryServices.PropertyCollection iisProperty = child.Properties;//先获取属性集合
                            // ServerComment holds the site's display name.
                            _SiteName = iisProperty["ServerComment"][0].ToString();
                            break;
                        }
                    }

                }//#while

                this.iis = new IISManager("127.0.0.1", SiteID);
                DirectoryEntry website = new DirectoryEntry("IIS://localhost/W3SVC/" + SiteID);
                System.DirectoryServices.PropertyCollection websiteProperty = website.Properties;
                // ServerBindings entries look like "IP:port:host", so ":80:" gives "80" at index
                // 1. int.Parse throws if that part is not numeric.
                _Port = int.Parse(websiteProperty["ServerBindings"][0].ToString().Split(':')[1]); //ServerBindings:[IP SockAddress]:Port:HostName 
                // This branch does not read a protocol from the bindings and always reports http.
                _Protocol = "http";
                _SiteID = SiteID;
            }
        }

        /// <summary>
        /// 获取ＩＩＳ网站列表
        /// </summary>
        public static DataTable GetSites()
        {
            DataTable dtWebSites = new DataTable();
            // The check is static here because GetSites runs without an instance and so without
            // _iismajor.
            if (GetIISMajorVersion() >= 7)
            {
                dtWebSites.Columns.Add("Name");
                dtWebSites.Columns.Add("Value");
                Microsoft.Web.Administration.ServerManager iis = new Microsoft.Web.Administration.ServerManager();
                for (int i = 0; i < iis.Sites.Count; i++)
                {
                    DataRow dr = dtWebSites.NewRow();
                    dr["Name"] = iis.Sites[i].Name;
                    // Value holds the site ID, which callers can pass to the constructor.
                    dr["Value"] = iis.Sites[i].Id;
                    dtWebSites.Rows.Add(dr);
                }
            }
            else 
            {
                dtWebSites =  IISManager.GetWebSite();
            }
            return dtWebSites;
        }

        /// <summary>
        /// 创建虚拟路径
        /// </summary>
        /// <param name="VirtualName">虚拟路径名</param>
        /// <param name="TargetDirPath">虚拟路径指向的目标目录</param>
        public void CreateVirtualDir(string VirtualName, string TargetDirPath)
        {
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager iis = new Microsoft.Web.Administration.ServerManager();
                // The application path is "/" plus the name, so "Abc" becomes "/Abc" under the
                // site root, mapped to TargetDirPath. Nothing is saved until CommitChanges.
                Microsoft.Web.Administration.Application vird = iis.Sites[_SiteName].Applications.Add("/" + VirtualName, TargetDirPath);
                iis.CommitChanges();//提交
            }
            else
            {
                // The IISManager is opened before Create and closed afterwards. DeleteVirtualDir
                // and IsVirtualDir follow the same Connect/Close pairing.
                iis.Connect();
                //获取匿名用户账户
                DirectoryEntry DE = new DirectoryEntry("IIS://127.0.0.1/W3SVC/" + _SiteID + "/root");
                System.DirectoryServices.PropertyCollection pc = DE.Properties;
                // The anonymous account is copied from the site's root so that the new directory
                // runs under the same anonymous identity.
                string AnonymousUserName = pc["AnonymousUserName"].Value.ToString();
                string AnonymousUserPass = pc["AnonymousUserPass"].Value.ToString();
                DE.Close();
                DE.Dispose();

                VirtualDirectory vird = new VirtualDirectory();
                vird.Name = VirtualName;
                vird.Path = TargetDirPath;
                // The new directory gets Default.aspx as its default document, with read and
                // script access granted and write access withheld.
                vird.DefaultDoc = "Default.aspx";
                vird.AccessRead = true;
                vird.AccessScript = true;
                vird.AccessWrite = false;
                vird.AnonymousUserName = AnonymousUserName;
                vird.AnonymousUserPass = AnonymousUserPass;
                // The friendly name joins three Config values. Example: ChineseName "Abc",
                // VersionYear "2010", TypeName "1" gives "Abc20101".
                vird.AppFriendlyName = string.Format("{0}{1}{2}", Config.ChineseName, Config.VersionYear, Config.TypeName);
                iis.Create(vird);
                iis.Close();
            }//#if iismajor
        }

        /// <summary>
        /// 删除虚拟路径
        /// </summary>
        /// <param name="VirtualName">虚拟路径名</param>
        public void DeleteVirtualDir(string VirtualName)
        {
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager iis = new Microsoft.Web.Administration.ServerManager();
                // Looks the application up by the same "/"+name path that CreateVirtualDir uses.
                // Remove and CommitChanges run only when the lookup returns an application, so a
                // name that is not found changes nothing.
                Microsoft.Web.Administration.Application vird = iis.Sites[_SiteName].Applications["/" + VirtualName];
                if (vird != null)
                {
                    iis.Sites[_SiteName].Applications.Remove(vird);
                    iis.CommitChanges();//提交
                }
            }
            else
            {
                iis.Connect();
                iis.Delete(VirtualName);
                iis.Close();
            }//#if iismajor
        }

    /// <summary>
    /// 更改网站根 指向
    /// </summary>
    /// <param name="TargetDirPath">网站根指向的目标目录</param>
    public void ChangesSiteRoot(string TargetDirPath)
    {
        if (_iismajor >= 7)
        {
            Microsoft.Web.Administration.ServerManager iis = new Microsoft.Web.Administration.ServerManager();
            // The first application's first virtual directory is taken as the site root.
            // GetSiteRootPath reads the same location, so it returns what this method writes.
            iis.Sites[_SiteName].Applications[0].VirtualDirectories[0].PhysicalPath = TargetDirPath;
            iis.CommitChanges();//提交
        }
        else
        {
            //获取匿名用户账户
            DirectoryEntry DE = new DirectoryEntry("IIS://127.0.0.1/W3SVC/" + _SiteID + "/root");
            System.DirectoryServices.PropertyCollection pc = DE.Properties;
            string AnonymousUserName = pc["AnonymousUserName"].Value.ToString();
            string AnonymousUserPass = pc["AnonymousUserPass"].Value.ToString();

            // Rewrites the root's path property. CommitChanges then saves it to the metabase
            // before the entry is released.
            pc["path"].Value = TargetDirPath;
            DE.CommitChanges();
            DE.Close();
            DE.Dispose();
        }//#if _iismajor
    }//FunEnd ChangesSiteRoot

        /// <summary>
        /// 虚拟路径是否存在
        /// </summary>
        /// <param name="VirtualName">指定虚拟路径名字</param>
        /// <returns>bool</returns>
        public bool IsVirtualDir(string VirtualName)
        {
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager iis = new Microsoft.Web.Administration.ServerManager();
                // The same "/"+name lookup as CreateVirtualDir and DeleteVirtualDir, so all three
                // agree on what counts as existing.
                Microsoft.Web.Administration.Application vird = iis.Sites[_SiteName].Applications["/" + VirtualName];
                if (vird != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                iis.Connect();
                bool bln = iis.Exists(VirtualName);
                iis.Close();
                if (bln) { return true; } else { return false; }
            }//#if iismajor
        }

        /// <summary>
        /// 获取网站的根目录 
        /// </summary>
        /// <returns>string</returns>
        public string GetSiteRootPath()
        {
            string _SiteRootPath = "";
            if (_iismajor >= 7)
            {
                Microsoft.Web.Administration.ServerManager iis = new Microsoft.Web.Administration.ServerManager();
                // The same root location that ChangesSiteRoot updates.
                _SiteRootPath = iis.Sites[_SiteName].Applications[0].VirtualDirectories[0].PhysicalPath;
            }
            else
            {
                DirectoryEntry W3SVC = new DirectoryEntry("IIS://127.0.0.1/W3SVC/" + _SiteID + "/root");
                System.DirectoryServices.PropertyCollection pc = W3SVC.Properties;
                _SiteRootPath = pc["path"].Value.ToString();
                W3SVC.Close();
                W3SVC.Dispose();
            }//#if _iismajor
            return _SiteRootPath;
        }

        /// <summary>
        /// Reads the MajorVersion value under the W3SVC parameters key, returning 0 when that value
        /// is missing. If the key itself is absent, OpenSubKey returns null and the GetValue call
        /// throws.
        /// </summary>
        private decimal GetIISMajor()
        {
            //运行的ＩＩＳ版本
            string key = @"SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";
            RegistryKey registry = Registry.LocalMachine;
            RegistryKey rsSub = registry.OpenSubKey(key);
            object version = rsSub.GetValue("MajorVersion", 0);
            rsSub.Close();
            registry.Close();
            return Convert.ToDecimal(version);
        }//FunEnd IIS版本

        /// <summary>
        /// 取出字符串中的整数，如果有多个整数会自动连接起来
        /// </summary>
        /// <param name="Str">含有整数的字符串</param>
        private int GetInt(string Str)
        {
            // Maps FindNumber's -1, which means no digits were found, to 0. Example: "*:8080:"
            // gives 8080, while "*::" gives 0.
            Str = FindNumber(Str).ToString();
            if (Str.Trim() == "") Str = "0";
            if (Str == "-1") Str = "0";
            return Convert.ToInt32(Str);
        }

        /// <summary>
        /// Joins every digit character in the string and keeps a leading minus sign. Example:
        /// "a1b2" gives 12, "-x5" gives -5, and null or blank input gives -1.
        /// </summary>
        private int FindNumber(string Str)
        {
            string Tmp_Text = null;
            if (Str != null && Str.Trim() != "")
            {
                Str = Str.Trim();
                if (Str.Length == 0) return -1;
                if (Str.Substring(0, 1) == "-")
                {
                    for (int i = 1; i < Str.Length; i++)
                    {
                        if (Char.IsNumber(Str, i))
                        {
                            Tmp_Text = Tmp_Text + Str.Substring(i, 1);
                        }
                    }
                    Tmp_Text = "-" + Tmp_Text;
                }
                else
                {
                    for (int i = 0; i < Str.Length; i++)
                    {
                        if (Char.IsNumber(Str, i))
                        {
                            Tmp_Text = Tmp_Text + Str.Substring(i, 1);
                        }
                    }
                }
            }
            else
            {
                Tmp_Text = "-1";
            }
            // A non-blank string with no digits leaves Tmp_Text null, which is also turned into -1
            // here.
            if (Tmp_Text == null) Tmp_Text = "-1";
            return Convert.ToInt32(Tmp_Text);
        }

        /// <summary>
        /// 获取IIS主版本号
        /// </summary>
        public static decimal GetIISMajorVersion()
        {
            //运行的ＩＩＳ版本
            string key = @"SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";
            // The same registry read as GetIISMajor, kept static so that GetSites can call it
            // without an instance.
            RegistryKey registry = Registry.LocalMachine;
            RegistryKey rsSub = registry.OpenSubKey(key);
            object version = rsSub.GetValue("MajorVersion", 0);
            rsSub.Close();
            registry.Close();
            return Convert.ToDecimal(version);
        }//FunEnd IIS版本
    }//ServerManager
}
