// 替身：IIS 5/6 元数据库（ADSI，IIS://…）的管理类 IISManager 与其虚拟目录描述 VirtualDirectory。
// Mono 上没有 IIS，ADSI 的 IIS:// 路径也打不开；这里改在 stubs/IIS/ServerManager.cs 的同一个
// applicationHost.config 文件上建立、删除、查找虚拟目录。只有 005 ServerManager.cs 调用的成员。
using System.Data;

namespace IxtaRex
{
    /// <summary>
    /// 一个虚拟目录的设置。
    /// </summary>
    class VirtualDirectory
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string DefaultDoc { get; set; }
        public bool AccessRead { get; set; }
        public bool AccessScript { get; set; }
        public bool AccessWrite { get; set; }
        public string AnonymousUserName { get; set; }
        public string AnonymousUserPass { get; set; }
        public string AppFriendlyName { get; set; }
    }

    /// <summary>
    /// 某台主机上某个网站的虚拟目录管理。
    /// </summary>
    class IISManager
    {
        private readonly string _Host;
        private readonly long _SiteID;
        private Microsoft.Web.Administration.ServerManager _Server;

        public IISManager(string host, long siteId)
        {
            _Host = host;
            _SiteID = siteId;
        }

        /// <summary>
        /// 网站列表：Name 为网站名，Value 为网站 ID。
        /// </summary>
        public static DataTable GetWebSite()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Value");
            Microsoft.Web.Administration.SiteCollection sites = new Microsoft.Web.Administration.ServerManager().Sites;
            for (int i = 0; i < sites.Count; i++)
            {
                dt.Rows.Add(sites[i].Name, sites[i].Id);
            }
            return dt;
        }

        /// <summary>
        /// The host passed to the constructor plays no part in this stub. Every call works on the
        /// local applicationHost.config that the stubbed ServerManager opens.
        /// </summary>
        public void Connect()
        {
            _Server = new Microsoft.Web.Administration.ServerManager();
        }

        public void Close()
        {
            _Server = null;
        }

        private Microsoft.Web.Administration.Site Site
        {
            get
            {
                Microsoft.Web.Administration.SiteCollection sites = _Server.Sites;
                for (int i = 0; i < sites.Count; i++)
                {
                    if (sites[i].Id == _SiteID) return sites[i];
                }
                throw new System.ArgumentException("网站不存在：" + _SiteID);
            }
        }

        /// <summary>
        /// Only Name and Path are stored in this stub. The default document, access flags,
        /// anonymous user and application name in vird are not written anywhere.
        /// </summary>
        public void Create(VirtualDirectory vird)
        {
            Site.Applications.Add("/" + vird.Name, vird.Path);
            _Server.CommitChanges();
        }

        public void Delete(string name)
        {
            Microsoft.Web.Administration.Application app = Site.Applications["/" + name];
            if (app != null)
            {
                Site.Applications.Remove(app);
                _Server.CommitChanges();
            }
        }

        public bool Exists(string name)
        {
            return Site.Applications["/" + name] != null;
        }
    }
}
