/*
 * Loads an install log, Install_Log.config in the program's startup folder, into static lists of
 * files, folders, shortcuts and registry entries the first time any member of UnXml is touched.
 * GetDataSet builds the expected schema before ReadXml, so every table exists and the typed
 * columns are filled. The static constructor then copies each table's rows into the matching list,
 * turning registry rows into RegistryKeyInfo values through GetRegistryType. The lists are shared
 * static state exposed through read-write properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;

namespace UnInstall
{
    class UnXml
    {
        private static List<string> _InstallFiles = new List<string>();
        private static List<string> _InstallDirs = new List<string>();
        private static List<string> _DesktopShortcuts = new List<string>();
        private static List<string> _ProgramsShortcuts = new List<string>();
        private static List<RegistryKeyInfo> _RegistryKeys = new List<RegistryKeyInfo>();
        private static string _ProgramsPath = "";

        /// <summary>
        /// Runs once, before the first use of any static member; if the file is missing or
        /// malformed, ReadXml throws and every later access to UnXml fails with
        /// TypeInitializationException.
        /// </summary>
        static UnXml()
        {
            DataSet dataset = GetDataSet();
            // Because the schema is already in place, a section absent from the file just leaves
            // its table empty, and the loops below add nothing.
            dataset.ReadXml(Application.StartupPath + "\\Install_Log.config");

            DataTable dataTable = dataset.Tables["Base"];

            dataTable = dataset.Tables["Files"];
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // Rows are added in file order, and duplicates are kept.
                _InstallFiles.Add(dataTable.Rows[i]["Path"].ToString());
            }

            dataTable = dataset.Tables["Dirs"];
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                _InstallDirs.Add(dataTable.Rows[i]["Path"].ToString());
            }

            dataTable = dataset.Tables["DesktopShortcuts"];
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                _DesktopShortcuts.Add(dataTable.Rows[i]["Path"].ToString());
            }

            dataTable = dataset.Tables["ProgramsShortcuts"];
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                _ProgramsShortcuts.Add(dataTable.Rows[i]["Path"].ToString());
            }

            dataTable = dataset.Tables["RegistryKeys"];
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                RegistryKeyInfo key = new RegistryKeyInfo();
                key.Type = GetRegistryType(dataTable.Rows[i]["Type"].ToString());
                key.ParentPath = dataTable.Rows[i]["ParentPath"].ToString();
                key.Key = dataTable.Rows[i]["Key"].ToString();
                // Value is a Boolean column: true maps to KeyOrValue.Value and false to
                // KeyOrValue.SubKey; a row without Value holds DBNull, which Convert.ToBoolean
                // rejects with an exception.
                key.KeyOrValue = Convert.ToBoolean(dataTable.Rows[i]["Value"]) ? KeyOrValue.Value : KeyOrValue.SubKey;

                _RegistryKeys.Add(key);
            }

        }

        /// <summary>
        /// Matching is exact and case-sensitive; anything else, e.g. HKLM or hkey_current_user,
        /// falls back to HKEY_LOCAL_MACHINE.
        /// </summary>
        public static RegistryType GetRegistryType(string rt)
        {
            switch (rt)
            {
                case "HKEY_CLASSES_ROOT":
                    return RegistryType.HKEY_CLASSES_ROOT;
                case "HKEY_CURRENT_USER":
                    return RegistryType.HKEY_CURRENT_USER;
                case "HKEY_LOCAL_MACHINE":
                    return RegistryType.HKEY_LOCAL_MACHINE;
                case "HKEY_USERS":
                    return RegistryType.HKEY_USERS;
                case "HKEY_CURRENT_CONFIG":
                    return RegistryType.HKEY_CURRENT_CONFIG;
                default:
                    return RegistryType.HKEY_LOCAL_MACHINE;
            }

        }

        /// <summary>
        /// Each getter hands out the shared list itself, so a caller that adds or removes items
        /// changes what every other caller sees; each setter replaces the list outright.
        /// </summary>
        public static List<string> InstallFiles
        {
            get { return _InstallFiles; }
            set { _InstallFiles = value; }
        }

        public static List<string> InstallDirs
        {
            get { return _InstallDirs; }
            set { _InstallDirs = value; }
        }

        public static List<string> DesktopShortcuts
        {
            get { return _DesktopShortcuts; }
            set { _DesktopShortcuts = value; }
        }

        public static List<string> ProgramsShortcuts
        {
            get { return _ProgramsShortcuts; }
            set { _ProgramsShortcuts = value; }
        }

        public static List<RegistryKeyInfo> RegistryKeys
        {
            get { return _RegistryKeys; }
            set { _RegistryKeys = value; }
        }

        public static string ProgramsPath
        {
            get { return _ProgramsPath; }
            set { _ProgramsPath = value; }
        }

        /// <summary>
        /// Predefining these tables means the lookups by name in the static constructor never
        /// return null, and the Value column is read as a bool.
        /// </summary>
        private static DataSet GetDataSet()
        {
            DataSet dataset = new DataSet();
            DataTable table = new DataTable();
            table.TableName = "Base";
            table.Columns.Add("ProgramsPath", Type.GetType("System.String"));
            dataset.Tables.Add(table);

            table = new DataTable();
            table.TableName = "Files";
            table.Columns.Add("Path", Type.GetType("System.String"));
            dataset.Tables.Add(table);

            table = new DataTable();
            table.TableName = "Dirs";
            table.Columns.Add("Path", Type.GetType("System.String"));
            dataset.Tables.Add(table);

            table = new DataTable();
            table.TableName = "DesktopShortcuts";
            table.Columns.Add("Path", Type.GetType("System.String"));
            dataset.Tables.Add(table);

            table = new DataTable();
            table.TableName = "ProgramsShortcuts";
            table.Columns.Add("Path", Type.GetType("System.String"));
            dataset.Tables.Add(table);

            table = new DataTable();
            table.TableName = "RegistryKeys";
            table.Columns.Add("Type", Type.GetType("System.String"));
            table.Columns.Add("ParentPath", Type.GetType("System.String"));
            table.Columns.Add("Key", Type.GetType("System.String"));
            table.Columns.Add("Value", Type.GetType("System.Boolean"));
            dataset.Tables.Add(table);


            return dataset;
        }


    }




    /// <summary>
    /// One registry entry from the log: the hive, the parent path, the name, and whether that name
    /// is a subkey or a value.
    /// </summary>
    public struct RegistryKeyInfo
    {
        public RegistryType Type;
        public string ParentPath;
        public string Key;
        public KeyOrValue KeyOrValue;
    }

    /// <summary>
    /// Hive names as they appear in the log's Type column; GetRegistryType maps the text to these.
    /// </summary>
    public enum RegistryType
    {
        HKEY_CLASSES_ROOT,
        HKEY_CURRENT_USER,
        HKEY_LOCAL_MACHINE,
        HKEY_USERS,
        HKEY_CURRENT_CONFIG
    }

    public enum KeyOrValue
    {
        SubKey,
        Value
    }

    public enum DatabaseType
    {
        Access,
        SqlServer
    }

    public enum VirtualPathType
    {
        VirtualPath,
        SiteRoot
    }

    public enum RunEnvionment
    {
        IIS,
        Cassini
    }

    public enum InsallerSqlType
    {
        Create,
        Connect,
        None
    }

    public enum ConnectType
    {
        Attach,
        Accounts
    }
}
