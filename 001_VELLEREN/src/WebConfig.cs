/*
 * Edits a web.config file held as an XML document, and also acts as a configuration section
 * handler that records the application's virtual path. An instance built with a path loads the
 * file. The Get methods read one attribute of the first matching add element through XPath, and
 * the Add methods append new add elements. The Set methods update a matching element in place or
 * fall back to the matching Add method. Edits stay in memory until Save writes the document to
 * _path, so Save must come last. The section-handler part works through static fields shared by
 * the whole process, where Create stores the context and VirtualPath reads it.
 */
using System;
using System.Linq;
using System.Xml;
using System.Web;
using System.Web.Caching;
using System.Configuration;
using System.Collections.Specialized;
using System.Web.Configuration;
namespace VELLEREN
{/// <summary>
 /// WebConfig 的摘要说明
 /// </summary>
    public class WebConfig : IConfigurationSectionHandler
    {
        /// <summary>
        /// The file Save writes to. The constructor may replace the given path with the real name
        /// of a file in the same directory.
        /// </summary>
        string _path;
        XmlDocument _XmlDocument;
        /// <summary>
        /// With this constructor the document and path stay null. XmlDocument must be assigned
        /// before any Get, Add or Set call, and Save has no path to write to.
        /// </summary>
        public WebConfig() { }
        /// <summary>
        /// 构造函数。可指定web.config的绝对路径。（如果web.config在虚拟目录的子目录，可设置此参数）
        /// </summary>
        /// <param name="path">web.config的绝对路径</param>
        /// 
        public WebConfig(string path)
        {
            _path = path;
            // The directory must exist, otherwise GetFiles throws DirectoryNotFoundException.
            System.IO.FileInfo oFileInfo = new System.IO.FileInfo(path);
            // 调用处写作 "web.config"：取目录中大小写不同的同名文件，保存时写回站点的 Web.config 而不是另建一个文件
            foreach (System.IO.FileInfo f in oFileInfo.Directory.GetFiles())
            {
                if (string.Equals(f.Name, oFileInfo.Name, StringComparison.OrdinalIgnoreCase))
                {
                    _path = f.FullName;
                    oFileInfo = f;
                    break;
                }
            }
            _XmlDocument = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities the file refers to.
            _XmlDocument.XmlResolver = null;
            // When no file matched, this loads the path as given and throws FileNotFoundException
            // if it does not exist.
            _XmlDocument.Load(oFileInfo.FullName);
        }
        /// <summary>
        /// Assigning a document here changes what every method reads and edits and what Save
        /// writes.
        /// </summary>
        public XmlDocument XmlDocument
        {
            get { return _XmlDocument; }
            set { _XmlDocument = value; }
        }
        /// <summary>
        /// 获取connectionStrings的节点中，指定key的connectionString(一个数据库连接服务设置)
        /// </summary>
        /// <param name="name">元素。connectionStrings/add的name属性值</param>
        /// <returns>connectionStrings/add的connectionStrings属性值</returns>
       
        public string GetConnectionStrings(string name)
        {
            try
            {
                // The name sits inside a single-quoted XPath literal, so it must not contain an
                // apostrophe or SelectSingleNode throws an XPathException. The match is
                // case-sensitive and only the first matching element is read. A missing element or
                // missing connectionString attribute gives null.
                XmlNode oXmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/connectionStrings/add[@name='{0}']", name));
                return oXmlNode == null ? null : (oXmlNode.Attributes["connectionString"] == null ? null : oXmlNode.Attributes["connectionString"].Value);
            }
            catch (Exception E) { throw E; }
        }
        public string GetProviderName(string name)
        {
            try
            {
                // Same lookup as GetConnectionStrings, but returns providerName.
                XmlNode oXmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/connectionStrings/add[@name='{0}']", name));
                return oXmlNode == null ? null : (oXmlNode.Attributes["providerName"] == null ? null : oXmlNode.Attributes["providerName"].Value);
            }
            catch (Exception E) { throw E; }
        }

        /// <summary>
        /// 获取appSettings节点中，指定key的value(设置数据如：视频服务器路径等)
        /// </summary>
        /// <param name="key">元素。appSettings/add的key属性值</param>
        /// <returns>appSettings/add的Value属性值</returns>
        public string GetAppSettings(string key)
        {
            try
            {
                // XPath equality is case-sensitive, but SetAppSettingsNode matches keys ignoring
                // case. So a key stored as "Mode" is updated by SetAppSettingsNode("mode") yet not
                // found by GetAppSettings("mode").
                XmlNode oXmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/appSettings/add[@key='{0}']", key));
                return oXmlNode == null ? null : (oXmlNode.Attributes["value"] == null ? null : oXmlNode.Attributes["value"].Value);
            }
            catch (Exception E) { throw E; }
        }

        public string GethttpHandlers(string path)
        {
            try
            {
                // Returns the handler's type attribute only for an exact path match.
                XmlNode oXmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/system.web/httpHandlers/add[@path='{0}']", path));
                return oXmlNode == null ? null : (oXmlNode.Attributes["type"] == null ? null : oXmlNode.Attributes["type"].Value);
            }
            catch (Exception E) { throw E; }
        }

        public string GetPages_Controls(string _namespace)
        {
            try
            {
                // Finds the control registration by namespace and returns its assembly attribute.
                XmlNode oXmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/system.web/pages/controls/add[@namespace='{0}']", _namespace));
                return oXmlNode == null ? null : (oXmlNode.Attributes["assembly"] == null ? null : oXmlNode.Attributes["assembly"].Value);
            }
            catch (Exception E) { throw E; }
        }

        public string GetCustomErrors(string _namespace)
        {
            try
            {
                // Gives null when customErrors or its mode attribute is absent.
                XmlNode oXmlNode = XmlDocument.SelectSingleNode(string.Format("configuration/system.web/customErrors", _namespace));
                return oXmlNode == null ? null : (oXmlNode.Attributes["mode"] == null ? null : oXmlNode.Attributes["mode"].Value);
            }
            catch (Exception E) { throw E; }
        }

        /// <summary>
        /// 向web.config中添加appSettings的add元素
        /// </summary>
        /// <param name="key">add的key属性值</param>
        /// <param name="value">add的value属性值</param>
        public void AddAppSettingsNode(string key, string value)
        {
            // There is no duplicate check: adding an existing key appends a second element, and
            // GetAppSettings still returns the first one. appSettings must already exist, or the
            // indexer yields null and AppendChild throws NullReferenceException.
            XmlElement oXmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute oXmlAttribute_key = XmlDocument.CreateAttribute("key");
            oXmlAttribute_key.Value = key;
            oXmlElement.Attributes.Append(oXmlAttribute_key);
            XmlAttribute oXmlAttribute_value = XmlDocument.CreateAttribute("value");
            oXmlAttribute_value.Value = value;
            oXmlElement.Attributes.Append(oXmlAttribute_value);
            XmlDocument["configuration"]["appSettings"].AppendChild(oXmlElement);
        }
        public void AddConnectionStringsNode(string name, string value)
        {
            XmlElement oXmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute oXmlAttribute_name = XmlDocument.CreateAttribute("name");
            oXmlAttribute_name.Value = name;
            oXmlElement.Attributes.Append(oXmlAttribute_name);
            XmlAttribute oXmlAttribute_value = XmlDocument.CreateAttribute("connectionString");
            oXmlAttribute_value.Value = value;
            oXmlElement.Attributes.Append(oXmlAttribute_value);
            // connectionStrings must already exist under configuration, and, as with appSettings,
            // an existing name is added again rather than replaced.
            XmlDocument["configuration"]["connectionStrings"].AppendChild(oXmlElement);
        }
        public void AddhttpHandlersNode(string path, string verb, string type)
        {
            XmlElement oXmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute oXmlAttribute_path = XmlDocument.CreateAttribute("path");
            oXmlAttribute_path.Value = path;
            oXmlElement.Attributes.Append(oXmlAttribute_path);

            XmlAttribute oXmlAttribute_verb = XmlDocument.CreateAttribute("verb");
            oXmlAttribute_verb.Value = verb;
            oXmlElement.Attributes.Append(oXmlAttribute_verb);

            XmlAttribute oXmlAttribute_type = XmlDocument.CreateAttribute("type");
            oXmlAttribute_type.Value = type;
            oXmlElement.Attributes.Append(oXmlAttribute_type);

            // New handler entries always get validate="false", and SethttpHandlersNode leaves this
            // attribute alone on entries it updates.
            XmlAttribute oXmlAttribute_validate = XmlDocument.CreateAttribute("validate");
            oXmlAttribute_validate.Value = "false";
            oXmlElement.Attributes.Append(oXmlAttribute_validate);
            // Both system.web and httpHandlers must already exist, or this throws
            // NullReferenceException.
            XmlDocument["configuration"]["system.web"]["httpHandlers"].AppendChild(oXmlElement);
        }

        public void AddPages_ControlsNode(string tagPrefix, string _namespace, string assembly)
        {
            XmlElement oXmlElement = XmlDocument.CreateElement("", "add", "");
            XmlAttribute oXmlAttribute_tagPrefix = XmlDocument.CreateAttribute("tagPrefix");
            oXmlAttribute_tagPrefix.Value = tagPrefix;
            oXmlElement.Attributes.Append(oXmlAttribute_tagPrefix);

            XmlAttribute oXmlAttribute_namespace = XmlDocument.CreateAttribute("namespace");
            oXmlAttribute_namespace.Value = _namespace;
            oXmlElement.Attributes.Append(oXmlAttribute_namespace);

            XmlAttribute oXmlAttribute_assembly = XmlDocument.CreateAttribute("assembly");
            oXmlAttribute_assembly.Value = assembly;
            oXmlElement.Attributes.Append(oXmlAttribute_assembly);
            // pages and controls must already exist under system.web.
            XmlDocument["configuration"]["system.web"]["pages"]["controls"].AppendChild(oXmlElement);
        }

       
        /// <summary>
        /// 获取指定key的属性value赋给appSettings节中指定的key的add元素value属性,如果没有这个key则增加
        /// </summary>
        /// <param name="key">元素。appSettings/add的key属性值</param>
        /// <param name="value">元素。appSettings/add的value属性值</param>
        /// 
        public void SetAppSettingsNode(string key, string value)
        {
            try
            {
                bool isExist = false;
                // Only direct children named add are checked, so comments and other elements are
                // skipped. The first add whose key matches ignoring case is updated, and any later
                // duplicates keep their old value.
                foreach (XmlNode item in XmlDocument["configuration"]["appSettings"])
                {
                    if (item.Name == "add")
                    {
                        // An add element without a key attribute makes GetNamedItem return null,
                        // so this throws NullReferenceException. A matched element with no value
                        // attribute throws the same way.
                        if (item.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                        {
                            item.Attributes.GetNamedItem("value").Value = value;
                            isExist = true;
                            break;
                        }
                    }
                }
                if (!isExist)
                {
                    // Reached only when no key matched, so the new entry goes at the end of
                    // appSettings.
                    AddAppSettingsNode(key, value);
                }
            }
            catch (Exception E) { throw E; }
        }
        public void SetAppSettingsNode(string key, string value, string defaultValue)
        {
            try
            {
                bool isExist = false;
                foreach (XmlNode item in XmlDocument["configuration"]["appSettings"])
                {
                    if (item.Name == "add")
                    {
                        if (item.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                        {
                            // An existing key takes value as given, even when it is empty.
                            item.Attributes.GetNamedItem("value").Value = value;
                            isExist = true;
                            break;
                        }
                    }
                }
                if (!isExist)
                {
                    // defaultValue applies only when adding: with the key absent and value "" the
                    // stored value is defaultValue, but with the key present and value "" the
                    // stored value is "".
                    AddAppSettingsNode(key, string.IsNullOrEmpty(value) ? defaultValue : value);
                }
            }
            catch (Exception E) { throw E; }
        }

        public void SethttpHandlersNode(string path, string verb, string type)
        {
            try
            {
                bool isExist = false;
                foreach (XmlNode item in XmlDocument["configuration"]["system.web"]["httpHandlers"])
                {
                    if (item.Name == "add")
                    {
                        // Matches path ignoring case and overwrites verb and type. An existing
                        // entry without either attribute throws NullReferenceException.
                        if (item.Attributes.GetNamedItem("path").Value.ToLower() == path.ToLower())
                        {
                            item.Attributes.GetNamedItem("verb").Value = verb;
                            item.Attributes.GetNamedItem("type").Value = type;
                            isExist = true;
                            break;
                        }
                    }
                }
                if (!isExist)
                {
                    AddhttpHandlersNode(path, verb, type);
                }
            }
            catch (Exception E) { throw E; }
        }

        public void SetPages_ControlsNode(string tagPrefix, string _namespace, string assembly)
        {
            try
            {
                bool isExist = false;
                foreach (XmlNode item in XmlDocument["configuration"]["system.web"]["pages"]["controls"])
                {
                    if (item.Name == "add")
                    {
                        // Entries are matched by namespace, so a new tagPrefix for a registered
                        // namespace updates that element instead of adding another.
                        if (item.Attributes.GetNamedItem("namespace").Value.ToLower() == _namespace.ToLower())
                        {
                            item.Attributes.GetNamedItem("assembly").Value = assembly;
                            item.Attributes.GetNamedItem("tagPrefix").Value = tagPrefix;
                            isExist = true;
                            break;
                        }
                    }
                }
                if (!isExist)
                {
                    AddPages_ControlsNode(tagPrefix, _namespace, assembly);
                }
            }
            catch (Exception E) { throw E; }
        }

        public void SetCustomErrors(string mode)
        {
            try
            {
                // This needs a customErrors element that already has a mode attribute. Otherwise
                // the attribute is null, the assignment throws NullReferenceException, and no
                // attribute is created.
                XmlNode oXmlNode = XmlDocument["configuration"]["system.web"]["customErrors"].Attributes["mode"];
                oXmlNode.Value = mode;
            }
            catch (Exception E) { throw E; }
        }
        /// <summary>
        /// 保存web.config文件
        /// </summary>
        public void Save()
        {
            // Writes the whole in-memory document over _path, and nothing reaches disk before this
            // call.
            _XmlDocument.Save(_path);
        }

        #region 取得虚拟目录
        /// <summary>
        /// Static and shared by every instance in the process. Only Create assigns it, so
        /// VirtualPath returns "/" until Create has run.
        /// </summary>
        private static HttpConfigurationContext _configContext = null;
        /// <summary>
        /// Holds the "VirtualPath" section once it has been fetched by the first VirtualPath
        /// access.
        /// </summary>
        private static NameValueCollection _collection = null;
        /// <summary>
        /// Create实现接口的方法。把配置文件中的section装载成NameValueCollection对象
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="configContext"></param>
        /// <param name="section">节点对象</param>
        /// <returns></returns>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // The as cast yields null for any other context type, which sends VirtualPath back to
            // its "/" result.
            _configContext = configContext as System.Web.Configuration.HttpConfigurationContext;
            NameValueCollection nvc;
            System.Configuration.NameValueSectionHandler nvch
                = new NameValueSectionHandler();
            // NameValueSectionHandler turns the section's add key/value entries into a
            // NameValueCollection, starting from the inherited parent collection.
            nvc = (NameValueCollection)nvch.Create(parent, configContext, section);
            return nvc;
        }
        /// <summary>
        /// 返回虚拟目录,默认为根目录
        /// </summary>
        public static string VirtualPath
        {
            get
            {
                if (_collection == null)
                {
                    // Fetched only while still null, so a missing section, which gives null, is
                    // requested again on every access.
                    _collection
                        = (NameValueCollection)ConfigurationManager
                        .GetSection("VirtualPath");
                }
                if (_configContext != null)
                {
                    // Traced values: "" or "/" gives "/", "/app" gives "/app/", and "/app/" is
                    // returned as it is.
                    if ((_configContext.VirtualPath != null)
                        && ((_configContext.VirtualPath.Trim() == "")
                        || (_configContext.VirtualPath.Trim() == "/")))
                    {
                        return "/";
                    }
                    else
                    {
                        string vp = _configContext.VirtualPath.Trim();
                        // Appends a trailing slash so callers can attach a file name directly.
                        if (vp.Substring(vp.Length - 1, 1) != "/")
                        {
                            vp += "/";
                        }
                        return vp;
                    }
                }
                else
                {
                    // No context has been recorded yet, so the site root is assumed.
                    return "/";
                }
            }

        }
        #endregion

    }
}
