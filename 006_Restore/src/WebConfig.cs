/*
 * Loads a .config-style XML file and reads or writes entries under configuration/connectionStrings
 * and configuration/appSettings. All lookups compare the name or key case-insensitively and
 * consider only add elements. The Set methods change the first match or append a new add element
 * when none matches. Changes stay in memory until Save writes the document back to the path given
 * to the constructor.
 */
using System;
using System.Xml;
using System.IO;

/// <summary>
///WebConfig 的摘要说明
/// </summary>
class WebConfig {
    /// <summary>
    /// Leaves both the document and the path null. XmlDocument must be assigned before any lookup,
    /// and Save has no path to write to.
    /// </summary>
    public WebConfig() {

    }
    public WebConfig(string path) {
        _path = path;
        FileInfo myFile = new FileInfo(path);
        _XmlDocument = new XmlDocument();
        // With a null resolver, external DTDs and entities referenced by the file are not fetched
        // while loading.
        _XmlDocument.XmlResolver = null;
        _XmlDocument.Load(myFile.FullName);
    }
    private XmlDocument _XmlDocument;
    private string _path;

    public XmlDocument XmlDocument {
        set { _XmlDocument = value; }
        get { return _XmlDocument; }
    }
    public string GetConnectionStrings(string name) {
        try {
            foreach (XmlNode node in XmlDocument["configuration"]["connectionStrings"]) {
                if (node.Name == "add") {
                    // An add element without a name attribute makes GetNamedItem return null and
                    // throws. The exception is rethrown to the caller.
                    if (node.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower()) {
                        return node.Attributes.GetNamedItem("connectionString").Value;
                    }
                }
            }
            // Null means no add element matched; an empty string means the entry exists with an
            // empty value.
            return null;
        } catch (Exception ex) {
            throw ex;
        }
    }
    public string GetAppSettings(string key) {
        try {
            foreach (XmlNode node in XmlDocument["configuration"]["appSettings"]) {
                if (node.Name == "add") {
                    if (node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower()) {
                        return node.Attributes.GetNamedItem("value").Value;
                    }
                }
            }
            return null;
        } catch (Exception ex) {
            throw ex;
        }
    }
    /// <summary>
    /// Appends without checking for an existing key, so calling it twice creates duplicates; the
    /// lookups then see only the first.
    /// </summary>
    public void AddAppSettingsNode(string key, string value) {
        XmlElement xe = XmlDocument.CreateElement("", "add", "");

        XmlAttribute xa = XmlDocument.CreateAttribute("key");
        xa.Value = key;
        xe.Attributes.Append(xa);

        xa = XmlDocument.CreateAttribute("value");
        xa.Value = value;
        xe.Attributes.Append(xa);

        XmlDocument["configuration"]["appSettings"].AppendChild(xe);
    }
    public void AddConnectionStringsNode(string name, string value) {
        XmlElement xe = XmlDocument.CreateElement("", "add", "");

        XmlAttribute xa = XmlDocument.CreateAttribute("name");
        xa.Value = name;
        xe.Attributes.Append(xa);

        xa = XmlDocument.CreateAttribute("connectionString");
        xa.Value = value;
        xe.Attributes.Append(xa);

        XmlDocument["configuration"]["connectionStrings"].AppendChild(xe);
    }
    /// <summary>
    /// Only the first case-insensitive match is changed. The new value is written into the existing
    /// node, whose key keeps its original casing.
    /// </summary>
    public void SetAppSettingsNode(string key, string value) {
        try {
            bool isSet = false;
            foreach (XmlNode node in XmlDocument["configuration"]["appSettings"]) {
                if (node.Name == "add") {
                    if (node.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower()) {
                        node.Attributes.GetNamedItem("value").Value = value;
                        isSet = true;
                        break;
                    }
                }
            }
            if (!isSet) {
                AddAppSettingsNode(key, value);
            }
        } catch (Exception ex) {
            throw ex;
        }
    }
    public void SetConnectionStringsNode(string key, string value) {
        try {
            bool isSet = false;
            foreach (XmlNode node in XmlDocument["configuration"]["connectionStrings"]) {
                if (node.Name == "add") {
                    if (node.Attributes.GetNamedItem("name").Value.ToLower() == key.ToLower()) {
                        node.Attributes.GetNamedItem("connectionString").Value = value;
                        isSet = true;
                        break;
                    }
                }
            }
            if (!isSet) {
                this.AddConnectionStringsNode(key, value);
            }
        } catch (Exception ex) {
            throw ex;
        }
    }
    /// <summary>
    /// Writes to the constructor's path, overwriting the file.
    /// </summary>
    public void Save() {
        _XmlDocument.Save(_path);
    }

}
