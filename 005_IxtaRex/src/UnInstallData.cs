/*
 * Writes the install log Install_Log.config into TargetPath, and provides the table schema that
 * Run.Initialize reuses to read it back. Save fills one Base row from Config and Run. It then adds
 * one row per recorded file, folder, desktop shortcut, Start-menu shortcut and registry key.
 * Anything appended to Run's lists after Save runs is not logged. The column names and types in
 * GetDataSet must match the lookups and Convert calls in Run.Initialize.
 */
using System;
using System.Data;
using UnInstall;
namespace IxtaRex
{
    class UnInstallData
    {
        public static void Save()
        {
            // A fresh DataSet on each call, so WriteXml replaces the previous log rather than
            // adding to it.
            DataSet ds = GetDataSet();
            DataTable dt = ds.Tables["Base"];
            DataRow dr = dt.NewRow();
            // Identity fields come from Config. VersionYear, TypeName and ConnectType are written,
            // but Run.Initialize does not read them back.
            dr["SoftName"] = Config.SoftName;
            dr["ChineseName"] = Config.ChineseName;
            dr["DeskTopText"] = Config.DeskTopText;
            dr["ProgramsText"] = Config.ProgramsText;
            dr["VersionID"] = Config.VersionID;
            dr["VersionYear"] = Config.VersionYear;
            dr["TypeName"] = Config.TypeName;
            // Enums are stored by name so that Enum.Parse in Run.Initialize can restore them.
            dr["DatabaseType"] = Config.DatabaseType.ToString();
            dr["ConnectType"] = Config.ConnectType.ToString();
            // Taken from Config.RunEnvionment. Run.Initialize restores it into Run.RunEnvionment.
            dr["RunEnvionment"] = Config.RunEnvionment.ToString();
            dr["ServiceName"] = Config.ServiceName;
            dr["TargetPath"] = Run.TargetPath;
            dr["VirtualPath"] = Run.VirtualPath;
            // Stored in an Int32 column; the bool and SiteID values below go into Boolean and
            // Int64 columns.
            dr["ServicePort"] = Run.ServicePort;
            dr["InstallSourcePath"] = Run.InstallSourcePath;
            dr["IsCreateVirtualPath"] = Run.IsCreateVirtualPath;
            dr["IsCreateTargetPath"] = Run.IsCreateTargetPath;
            dr["IsCreateDatabase"] = Run.IsCreateDatabase;
            dr["IsCreateService"] = Run.IsCreateService;
            dr["IsCreateDesktopShortcut"] = Run.IsCreateDesktopShortcut;
            dr["IsCreateProgramsShortcut"] = Run.IsCreateProgramsShortcut;
            dr["IsWriteRegistry"] = Run.IsWriteRegistry;
            dr["VirtualPathType"] = Run.VirtualPathType.ToString();
            dr["SiteRootPath"] = Run.SiteRootPath;
            dr["SiteID"] = Run.SiteID;
            dr["ProgramsPath"] = Run.ProgramsPath;
            // Exactly one Base row is written, which matches Initialize reading Rows[0].
            dt.Rows.Add(dr);

             dt = ds.Tables["Files"];
            // One row per path, in list order. An empty list leaves the table with no rows.
            for (int i = 0; i < Run.InstallFiles.Count; i++)
            {
                dr = dt.NewRow();
                dr["Path"] = Run.InstallFiles[i].ToString();
                dt.Rows.Add(dr);
            }

            dt = ds.Tables["Dirs"];
            for (int i = 0; i < Run.InstallDirs.Count; i++)
            {
                dr = dt.NewRow();
                dr["Path"] = Run.InstallDirs[i].ToString();
                dt.Rows.Add(dr);
            }

            dt = ds.Tables["DesktopShortcuts"];
            for (int i = 0; i < Run.DesktopShortcuts.Count; i++)
            {
                dr = dt.NewRow();
                dr["Path"] = Run.DesktopShortcuts[i].ToString();
                dt.Rows.Add(dr);
            }

            dt = ds.Tables["ProgramsShortcuts"];
            for (int i = 0; i < Run.ProgramsShortcuts.Count; i++)
            {
                dr = dt.NewRow();
                dr["Path"] = Run.ProgramsShortcuts[i].ToString();
                dt.Rows.Add(dr);
            }

            dt = ds.Tables["RegistryKeys"];
            for (int i = 0; i < Run.RegistryKeys.Count; i++)
            {
                RegistryKeyInfo info = Run.RegistryKeys[i];
                dr = dt.NewRow();
                // Stored as the hive name, because Run.Initialize parses it back with Enum.Parse.
                dr["Type"] = GetRegistryTypeString(info.Type);
                dr["ParentPath"] = info.ParentPath;
                dr["Key"] = info.Key;
                // true marks a value and false a subkey, the same mapping Initialize reverses.
                dr["Value"] = info.KeyOrValue == KeyOrValue.Value;
                dt.Rows.Add(dr);
            }
            // Written as plain XML with no schema. The file name is appended directly to
            // TargetPath.
            ds.WriteXml(Run.TargetPath + "Install_Log.config");
        }

        /// <summary>
        /// Returns the hive name for each listed hive. Any other value is written as
        /// "HKEY_CURRENT_USER", so it is restored as that hive.
        /// </summary>
        private static string GetRegistryTypeString(RegistryType rt)
        {
            switch (rt)
            {
                case RegistryType.HKEY_CLASSES_ROOT:
                    return "HKEY_CLASSES_ROOT";
                case RegistryType.HKEY_CURRENT_CONFIG:
                    return "HKEY_CURRENT_CONFIG";
                case RegistryType.HKEY_CURRENT_USER:
                    return "HKEY_CURRENT_USER";
                case RegistryType.HKEY_LOCAL_MACHINE:
                    return "HKEY_LOCAL_MACHINE";
                case RegistryType.HKEY_USERS:
                    return "HKEY_USERS";
                default:
                    return "HKEY_CURRENT_USER";
            }
        }


        /// <summary>
        /// Internal so that Run.Initialize can build the same tables before ReadXml. The typed
        /// columns let XML text convert back to numbers and booleans.
        /// </summary>
        internal static DataSet GetDataSet()
        {
            DataSet ds = new DataSet();

            DataTable dt = new DataTable();
            dt.TableName = "Base";
            dt.Columns.Add("SoftName", System.Type.GetType("System.String"));
            dt.Columns.Add("ChineseName", System.Type.GetType("System.String"));
            dt.Columns.Add("DeskTopText", System.Type.GetType("System.String"));
            dt.Columns.Add("ProgramsText", System.Type.GetType("System.String"));
            dt.Columns.Add("VersionID", System.Type.GetType("System.String"));
            dt.Columns.Add("VersionYear", System.Type.GetType("System.String"));
            dt.Columns.Add("TypeName", System.Type.GetType("System.String"));
            dt.Columns.Add("DatabaseType", System.Type.GetType("System.String"));
            dt.Columns.Add("ConnectType", System.Type.GetType("System.String"));
            dt.Columns.Add("RunEnvionment", System.Type.GetType("System.String"));
            dt.Columns.Add("ServiceName", System.Type.GetType("System.String"));
            dt.Columns.Add("TargetPath", System.Type.GetType("System.String"));
            dt.Columns.Add("VirtualPath", System.Type.GetType("System.String"));
            // Int32 here, and Int64 for SiteID, to match the Convert.ToInt32 and Convert.ToInt64
            // calls in Run.Initialize.
            dt.Columns.Add("ServicePort", System.Type.GetType("System.Int32"));
            dt.Columns.Add("InstallSourcePath", System.Type.GetType("System.String"));
            dt.Columns.Add("IsCreateVirtualPath", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("IsCreateTargetPath", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("IsCreateDatabase", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("IsCreateService", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("IsCreateDesktopShortcut", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("IsCreateProgramsShortcut", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("IsWriteRegistry", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("VirtualPathType", System.Type.GetType("System.String"));
            dt.Columns.Add("SiteRootPath", System.Type.GetType("System.String"));
            dt.Columns.Add("SiteID", System.Type.GetType("System.Int64"));
            dt.Columns.Add("ProgramsPath", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);

            // The Files, Dirs, DesktopShortcuts and ProgramsShortcuts tables each have a single
            // Path column, which Run.ReadPaths reads.
            dt = new DataTable();
            dt.TableName = "Files";
            dt.Columns.Add("Path", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "Dirs";
            dt.Columns.Add("Path", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "DesktopShortcuts";
            dt.Columns.Add("Path", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);

            dt = new DataTable();
            dt.TableName = "ProgramsShortcuts";
            dt.Columns.Add("Path", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);

            // Type holds the hive name and Value holds the value-or-subkey flag. Initialize reads
            // all four columns by name.
            dt = new DataTable();
            dt.TableName = "RegistryKeys";
            dt.Columns.Add("Type", System.Type.GetType("System.String"));
            dt.Columns.Add("ParentPath", System.Type.GetType("System.String"));
            dt.Columns.Add("Key", System.Type.GetType("System.String"));
            dt.Columns.Add("Value", System.Type.GetType("System.Boolean"));
            ds.Tables.Add(dt);

            return ds;
        }
    }
}
