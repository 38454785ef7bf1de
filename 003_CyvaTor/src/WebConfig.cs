/*
 * Wraps an XmlDocument for a config file whose configuration root holds connectionStrings and
 * appSettings sections. Lookups scan a section's add elements, compare the name or key
 * case-insensitively, and return the first match. Set updates that match or appends a new add
 * element. Changes stay in memory until Save writes them to the path given to the constructor. The
 * parameterless constructor leaves both document and path unset, so XmlDocument must be assigned
 * before any other call, and Save has no path.
 */
using System;
using System.Xml;
using System.IO;

class WebConfig
{
    XmlDocument _XmlDocument;
    string _path;
    public WebConfig()
    {

    }
    public WebConfig(string path)
    {
        _path = path;
        FileInfo file = new FileInfo(path);
        _XmlDocument = new XmlDocument();
        _XmlDocument.Load(file.FullName);
    }
    public XmlDocument XmlDocument
    {
        get { return _XmlDocument; }
        set { _XmlDocument = value; }
    }
    /// <summary>
    /// 获取连接字符串
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetConnectionStrings(string name)
    {
        try
        {
            // The indexer returns the first child element with that name, or null, so a missing
            // section makes this throw. Non-add children such as comments fail the Name test
            // before their attributes are read. An add element without a name attribute throws.
            foreach (XmlNode node in XmlDocument["configuration"]["connectionStrings"])
            {
                if (node.Name == "add" && node.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                {
                    return node.Attributes.GetNamedItem("connectionString").Value;
                }
            }
            // null means no entry matched.
            return null;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    /// <summary>
    /// 获取应用程序设置
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetAppSettings(string key)
    {
        try
        {
            foreach (XmlNode node in XmlDocument["configuration"]["appSettings"])
            {
                if (node.Name == "add" && node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                {
                    return node.Attributes.GetNamedItem("value").Value;
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    /// <summary>
    /// 添加应用程序设置
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void AddAppSettingsNode(string key, string value)
    {
        // There is no duplicate check: a second add with an existing key is appended, and
        // GetAppSettings keeps returning the first one.
        XmlElement add = XmlDocument.CreateElement("", "add", "");
        XmlAttribute xa = XmlDocument.CreateAttribute("key");
        xa.Value = key;
        add.Attributes.Append(xa);
        xa = XmlDocument.CreateAttribute("value");
        xa.Value = value;
        add.Attributes.Append(xa);
        XmlDocument["configuration"]["appSettings"].AppendChild(add);	
    }
    /// <summary>
    /// 添加连接字符串
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    public void AddConnectionStringsNode(string name, string value)
    {
        XmlElement add = XmlDocument.CreateElement("", "add", "");
        XmlAttribute xa = XmlDocument.CreateAttribute("name");
        xa.Value = name;
        add.Attributes.Append(xa);
        xa = XmlDocument.CreateAttribute("connectionString");
        xa.Value = value;
        add.Attributes.Append(xa);
        XmlDocument["configuration"]["connectionStrings"].AppendChild(add);
    }
    ///<summary>
    ///设置应用程序设置
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void SetAppSettingsNode(string key, string value)
    {
        try
        {
            bool isKeyExists = false;
            foreach (XmlNode node in XmlDocument["configuration"]["appSettings"])
            {
                if (node.Name == "add" && node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
                {
                    // Throws if the matching add element has no value attribute.
                    node.Attributes.GetNamedItem("value").Value = value;
                    isKeyExists = true;
                    break;
                }
            }
            if (!isKeyExists)
            {
                AddAppSettingsNode(key, value);
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        _XmlDocument.Save(_path);
    }
}
