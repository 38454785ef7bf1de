// 替身：IIS 7+ 的配置接口 Microsoft.Web.Administration（IIS 自带的程序集，NuGet 不提供，Mono 上没有 IIS）。
// 只有 005 ServerManager.cs 调用的成员。网站、绑定、应用程序存放在一个 applicationHost.config 形式的
// XML 文件里（默认 ~/.config/IIS/applicationHost.config，环境变量 IIS_APPLICATIONHOST 可另指）；
// 文件不存在时只有 IIS 装好后的默认网站（ID 1，*:80:）。CommitChanges 写回文件。
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    class ServerManager
    {
        private readonly XmlDocument _Doc = new XmlDocument();
        private readonly string _Path;

        public ServerManager()
        {
            _Path = Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST");
            if (string.IsNullOrEmpty(_Path))
            {
                _Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IIS", "applicationHost.config");
            }
            if (File.Exists(_Path))
            {
                _Doc.Load(_Path);
            }
            else
            {
                _Doc.LoadXml("<configuration><system.applicationHost><sites>"
                    + "<site name=\"Default Web Site\" id=\"1\"><application path=\"/\"><virtualDirectory path=\"/\" physicalPath=\"C:\\inetpub\\wwwroot\" /></application>"
                    + "<bindings><binding protocol=\"http\" bindingInformation=\"*:80:\" /></bindings></site>"
                    + "</sites></system.applicationHost></configuration>");
            }
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(_Doc.SelectSingleNode("/configuration/system.applicationHost/sites")); }
        }

        public void CommitChanges()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_Path));
            _Doc.Save(_Path);
        }
    }

    /// <summary>
    /// 包装一个 XML 元素的配置对象。
    /// </summary>
    class ConfigurationElement
    {
        internal readonly XmlElement Element;
        internal ConfigurationElement(XmlNode element) { Element = (XmlElement)element; }
        internal string this[string attribute]
        {
            get { return Element.GetAttribute(attribute); }
            set { Element.SetAttribute(attribute, value); }
        }
        internal List<XmlElement> Children(string name)
        {
            List<XmlElement> list = new List<XmlElement>();
            foreach (XmlNode node in Element.ChildNodes)
            {
                if (node.Name == name) list.Add((XmlElement)node);
            }
            return list;
        }
    }

    class SiteCollection : ConfigurationElement
    {
        internal SiteCollection(XmlNode e) : base(e) { }
        public int Count { get { return Children("site").Count; } }
        public Site this[int index] { get { return new Site(Children("site")[index]); } }
        public Site this[string name]
        {
            get
            {
                XmlElement e = Children("site").Find(x => x.GetAttribute("name") == name);
                return e == null ? null : new Site(e);
            }
        }
    }

    class Site : ConfigurationElement
    {
        internal Site(XmlNode e) : base(e) { }
        public string Name { get { return this["name"]; } }
        public long Id { get { return long.Parse(this["id"]); } }
        /// <summary>
        /// A site with no bindings element gives a wrapper around null in this stub, so indexing
        /// Bindings throws NullReferenceException. IIS returns an empty collection instead.
        /// </summary>
        public BindingCollection Bindings { get { return new BindingCollection(Element["bindings"]); } }
        public ApplicationCollection Applications { get { return new ApplicationCollection(Element); } }
    }

    class BindingCollection : ConfigurationElement
    {
        internal BindingCollection(XmlNode e) : base(e) { }
        public Binding this[int index] { get { return new Binding(Children("binding")[index]); } }
    }

    class Binding : ConfigurationElement
    {
        internal Binding(XmlNode e) : base(e) { }
        public string Protocol { get { return this["protocol"]; } }
        public string BindingInformation { get { return this["bindingInformation"]; } }
    }

    class ApplicationCollection : ConfigurationElement
    {
        internal ApplicationCollection(XmlNode site) : base(site) { }
        public Application this[int index] { get { return new Application(Children("application")[index]); } }
        public Application this[string path]
        {
            get
            {
                XmlElement e = Children("application").Find(x => string.Equals(x.GetAttribute("path"), path, StringComparison.OrdinalIgnoreCase));
                return e == null ? null : new Application(e);
            }
        }

        /// <summary>
        /// 新建应用程序，其根虚拟目录指向 physicalPath。
        /// </summary>
        public Application Add(string path, string physicalPath)
        {
            // A path that already exists is added again as a second application element in this
            // stub. IIS refuses a duplicate application path.
            XmlElement app = Element.OwnerDocument.CreateElement("application");
            app.SetAttribute("path", path);
            XmlElement vdir = Element.OwnerDocument.CreateElement("virtualDirectory");
            vdir.SetAttribute("path", "/");
            vdir.SetAttribute("physicalPath", physicalPath);
            app.AppendChild(vdir);
            Element.InsertBefore(app, Element["bindings"]);
            return new Application(app);
        }

        public void Remove(Application application)
        {
            Element.RemoveChild(application.Element);
        }
    }

    class Application : ConfigurationElement
    {
        internal Application(XmlNode e) : base(e) { }
        public string Path { get { return this["path"]; } }
        public List<VirtualDirectory> VirtualDirectories
        {
            // The returned list is a fresh copy, so adding to it changes nothing in the
            // configuration here. IIS's VirtualDirectoryCollection.Add does add a directory.
            get { return Children("virtualDirectory").ConvertAll(x => new VirtualDirectory(x)); }
        }
    }

    class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XmlNode e) : base(e) { }
        public string PhysicalPath
        {
            get { return this["physicalPath"]; }
            set { this["physicalPath"] = value; }
        }
    }
}
