/*
 * Helpers for installing and removing the product. They list the files and folders of a directory
 * by relative path, run SQL against a chosen database, and install and call a procedure in master
 * that ends every session on a database. They also update entries in the target web.config, grant
 * Everyone full control of files and folders, and write or delete the product's registry entries.
 * The install-side methods read the target path, name and version from Run and set flags on Run,
 * or add entries to Run.RegistryKeys, for what they create. The removal-side methods build key
 * names from Config instead. ExecuteKillSPid must create KillSPid before Exepro can run it; Exepro
 * skips the call when the procedure is absent.
 */
using System;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.IO;
using System.Collections.Generic;
using UnInstall;

namespace IxtaRex
{
    class InstallerTools
    {
        /// <summary>
        /// Recursive pre-order walk that fills dirs and files with paths relative to DirName. The
        /// first call passes a null Recursion for the root itself; later calls pass the growing
        /// relative subpath. Example: for C:\src holding a.txt and folder bin with b.dll, files
        /// gets "a.txt", dirs gets "bin", and the nested call adds "bin\b.dll".
        /// </summary>
        public static void GetFileSys(string DirName, string Recursion, List<string> dirs, List<string> files)
        {
            string tempRecursion = "";
            DirectoryInfo dinfo = null;
            // Only null marks the root call; an empty DirName with a non-null Recursion treats
            // Recursion as the whole path.
            if (Recursion == null)
            {
                dinfo = new DirectoryInfo(DirName);
            }
            else
            {
                if (DirName != "")
                {
                    tempRecursion = Recursion;
                    dinfo = new DirectoryInfo(DirName + @"\" + Recursion);
                }
                else
                {
                    tempRecursion = Recursion;
                    dinfo = new DirectoryInfo(Recursion);
                }
            }
            // GetFileSystemInfos throws when the directory is missing; the exception propagates
            // and the lists keep whatever was already added.
            foreach (FileSystemInfo fsinfo in dinfo.GetFileSystemInfos())
            {
                if (fsinfo is FileInfo)
                {
                    FileInfo fi = (FileInfo)fsinfo;
                    if (tempRecursion != "")
                    {
                        files.Add(tempRecursion + @"\" + fi.Name);
                    }
                    else
                    {
                        files.Add(fi.Name);
                    }
                }
                else
                {
                    DirectoryInfo di = (DirectoryInfo)fsinfo;
                    if (tempRecursion != "")
                    {
                        // The folder is added before its contents are walked, so every parent path
                        // comes before its children in dirs.
                        dirs.Add(tempRecursion + @"\" + di.Name);
                        // DirName is passed on unchanged so every entry stays relative to the
                        // original root.
                        GetFileSys(DirName, tempRecursion + @"\" + di.Name, dirs, files);
                    }
                    else
                    {
                        dirs.Add(di.Name);
                        GetFileSys(DirName, di.Name, dirs, files);
                    }
                }
            }
        }

        /// <summary>
        /// Non-recursive variant: adds only the bare names of files directly in DirName, skipping
        /// subfolders.
        /// </summary>
        public static void GetFileSys(string DirName, List<string> files)
        {
            DirectoryInfo dinfo = null;
            dinfo = new DirectoryInfo(DirName);
            foreach (FileSystemInfo fsinfo in dinfo.GetFileSystemInfos())
            {
                if (fsinfo is FileInfo)
                {
                    FileInfo fi = (FileInfo)fsinfo;
                    files.Add(fi.Name);
                }
            }
        }

        /// <summary>
        /// 执行Sql输入语句
        /// </summary>
        /// <param name="connString">连接字符串</param>
        /// <param name="databaseName">数据库名称</param>
        /// <param name="sql">Sql输入语句</param>
        public static void ExecuteSql(string ConnString, string DatabaseName, string Sql)
        {
            // The whole Sql string is sent as one batch through ExecuteNonQuery, and any failure
            // propagates to the caller.
            using (SqlConnection conn = new SqlConnection(ConnString))
            {

                SqlCommand cmd = new SqlCommand(Sql, conn);
                cmd.Connection.Open();
                // Switching the database after Open makes the statement run in DatabaseName
                // whatever catalog ConnString names; if that database is missing this throws
                // outside the try, and the using block still disposes the connection.
                cmd.Connection.ChangeDatabase(DatabaseName);
                try
                {
                    cmd.ExecuteNonQuery();                   
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    cmd.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Installs KillSPid in master in two round trips: first drop any existing copy, then
        /// create it. CREATE PROCEDURE has to start its own batch, hence the separate commands. The
        /// outer catch swallows every failure, so callers cannot tell whether the procedure now
        /// exists.
        /// </summary>
        public static void ExecuteKillSPid(string ConnString)
        {
            try
            {
                string Sql = "\r\nif exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[KillSPid]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)\r\ndrop procedure [dbo].[KillSPid]";
                // This connection is not in a using block; the finally below closes it.
                SqlConnection conn = new SqlConnection(ConnString);
                SqlCommand cmd = new SqlCommand(Sql, conn);
                cmd.Connection.Open();
                cmd.Connection.ChangeDatabase("master");

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    cmd.Connection.Close();
                }

                // The procedure opens a cursor over the sysprocesses rows whose dbid matches the
                // named database and issues kill for each spid until @@fetch_status reports -1 (no
                // more rows). REPLACE doubles any quote in the name so it stays inside the string
                // literal.
                Sql = "CREATE PROCEDURE dbo.KillSPid"
                     + "\r\n("
                     + "\r\n @dbname varchar(20) --数据库的名称"
                     + "\r\n)"
                     + "\r\nAS"
                     + "\r\nBEGIN"
                     + "\r\n DECLARE @sql nvarchar(500)"
                     + "\r\n DECLARE @spid int"
                     + "\r\n SET @sql='declare getspid cursor for select spid from sysprocesses where dbid=db_id('''+REPLACE(@dbname,'''','''''')+''')'"
                     + "\r\n EXECUTE (@sql)"
                     + "\r\n OPEN getspid"
                     + "\r\n FETCH NEXT FROM getspid INTO @spid"
                     + "\r\n WHILE @@fetch_status<>-1"
                     + "\r\n  BEGIN"
                     + "\r\n   EXECUTE('kill '+@spid)"
                     + "\r\n   FETCH NEXT FROM getspid INTO @spid"
                     + "\r\n  END"
                     + "\r\n CLOSE getspid"
                     + "\r\n DEALLOCATE getspid"
                     + "\r\nEND";
                // A fresh connection is used because the first one was closed in the finally
                // above.
                conn = new SqlConnection(ConnString);
                cmd = new SqlCommand(Sql, conn);
                cmd.Connection.Open();
                cmd.Connection.ChangeDatabase("master");
                try
                {
                    cmd.ExecuteNonQuery();                    
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    cmd.Connection.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置web配置文件中nodeName的内容
        /// </summary>
        /// <param name="Server">数据库服务器</param>
        /// <param name="Database">数据库名称</param>
        public static void SetWebConfig(string Server, string Uid, string Password, string Database)
        {
            // Run.TargetPath is joined to "web.config" without a separator, so it must already end
            // with a backslash. Example: SoftName "Shop", server ".", database "ShopDb", uid "u1",
            // password "p1" set key "Shop_ConnectionString" to "Server = .;Database = ShopDb;uid =
            // u1;pwd =p1".
            try
            {
                if (!Directory.Exists(Run.TargetPath))
                {
                    Directory.CreateDirectory(Run.TargetPath);
                    // The flag is set only when this call created the folder; an existing folder
                    // leaves it as it was.
                    Run.IsCreateTargetPath = true;
                }
                WebConfig webconfig = new WebConfig(Run.TargetPath + "web.config");
                webconfig.GetConnectionStrings(Run.SoftName + "_ConnectionString");
                webconfig.SetConnectionStringsNode(Run.SoftName + "_ConnectionString", string.Format("Server = {0};Database = {1};uid = {2};pwd ={3}", Server, Database, Uid, Password));
                webconfig.Save();              
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 设置web配置文件中nodeName的内容
        /// </summary>
        /// <param name="SystemVirtualPath">系统虚拟路径</param>
        public static void SetWebConfig(string SystemVirtualPath)
        {
            try
            {
                if (!Directory.Exists(Run.TargetPath))
                {
                    Directory.CreateDirectory(Run.TargetPath);
                    Run.IsCreateTargetPath = true;
                }
                WebConfig webconfig = new WebConfig(Run.TargetPath + "web.config");
                // The setting is written only when the file already has a non-empty
                // SystemVirtualPath and the new value is non-empty; otherwise the file is not
                // saved at all.
                if (!string.IsNullOrEmpty(webconfig.GetAppSettings("SystemVirtualPath")))
                {
                    if (!string.IsNullOrEmpty(SystemVirtualPath))
                    {
                        webconfig.SetAppSettingsNode("SystemVirtualPath", SystemVirtualPath);
                        webconfig.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 给目录设置权限
        /// </summary>
        /// <param name="DirectoryPath">目录路径</param>
        public static void AddDirectorySecurity(string DirectoryPath)
        {
            // Adds two Allow rules for Everyone. The first grants full control on the folder and
            // its subfolders; the second, inherit-only, passes full control down to subfolders and
            // files. A missing path or any failure is silently ignored.
            try
            {
                if (Directory.Exists(DirectoryPath))
                {
                    DirectoryInfo di = new DirectoryInfo(DirectoryPath);
                    // The comparison is exact, so the attribute is cleared only when ReadOnly is
                    // the only flag set.
                    if (di.Attributes == System.IO.FileAttributes.ReadOnly)
                    {
                        di.Attributes = System.IO.FileAttributes.Normal;
                    }
                    System.Security.AccessControl.DirectorySecurity ds = di.GetAccessControl();
                    ds.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Everyone", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                    System.Security.AccessControl.FileSystemAccessRule rule = new System.Security.AccessControl.FileSystemAccessRule("Everyone", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.InheritOnly, System.Security.AccessControl.AccessControlType.Allow);
                    ds.AddAccessRule(rule);
                    di.SetAccessControl(ds);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 给文件设置权限
        /// </summary>
        /// <param name="FilePath">文件路径</param>
        public static void AddFileSecurity(string FilePath)
        {
            try
            {
                // A file takes a single Everyone full-control rule with no inheritance flags; a
                // missing file or any failure is ignored.
                if (File.Exists(FilePath))
                {
                    FileInfo fi = new FileInfo(FilePath);
                    if (fi.Attributes == System.IO.FileAttributes.ReadOnly)
                    {
                        fi.Attributes = System.IO.FileAttributes.Normal;
                    }
                    System.Security.AccessControl.FileSecurity fs = fi.GetAccessControl();
                    fs.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Everyone", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                    fi.SetAccessControl(fs);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 创建开始菜单程序组和快捷方式
        /// </summary>
        public static void CreateProgramsShortcut()
        {
            // The flag is set before the shortcut is created, so it stays true even if creation
            // throws, and UnInstallData.Save is then never reached.
            Run.IsCreateProgramsShortcut = true;
            Shortcut.CreateProgramsShortcut();
            UnInstallData.Save();
        }

        /// <summary>
        /// 写入注册表信息
        /// </summary>
        public static void WriteRegistryKey()
        {
            // Records both subkeys in Run.RegistryKeys first, then writes them. The key name joins
            // SoftName and VersionID with no separator, e.g. "Shop" and "2.0" give "Shop2.0".
            // Writing under HKEY_LOCAL_MACHINE needs administrative rights; a failure propagates
            // with the list entries already added and IsWriteRegistry still unset.
            RegistryKeyInfo RegistryKey;

            RegistryKey = new RegistryKeyInfo();
            RegistryKey.Type = RegistryType.HKEY_CURRENT_USER;
            RegistryKey.ParentPath = @"Software";
            RegistryKey.Key = string.Format("{0}{1}", Run.SoftName, Run.VersionID);
            RegistryKey.KeyOrValue = KeyOrValue.SubKey;
            Run.RegistryKeys.Add(RegistryKey);

            RegistryKey = new RegistryKeyInfo();
            RegistryKey.Type = RegistryType.HKEY_LOCAL_MACHINE;
            RegistryKey.ParentPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            RegistryKey.Key = string.Format("{0}{1}", Run.SoftName, Run.VersionID);
            RegistryKey.KeyOrValue = KeyOrValue.SubKey;
            Run.RegistryKeys.Add(RegistryKey);

            RegistryKey RK = Registry.CurrentUser;
            RK = Registry.CurrentUser.CreateSubKey(string.Format("Software\\{0}{1}", Run.SoftName, Run.VersionID));
            RK.SetValue("Version", Run.VersionID);
            RK.SetValue("UnXmlPath", Run.TargetPath + "Install_Log.config");
            // An int argument is stored as a REG_DWORD.
            RK.SetValue("UpdateMinute", 120);
            RK.Close();

            RK = Registry.LocalMachine;
            RK = Registry.LocalMachine.CreateSubKey(string.Format("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0}{1}", Run.SoftName, Run.VersionID));
            // DisplayIcon, DisplayName and UninstallString under the Uninstall key are the values
            // Windows reads to list and remove installed programs.
            RK.SetValue("DisplayIcon", Run.TargetPath + @"Images\ICO.ico");
            RK.SetValue("DisplayName", string.Format("{0} {1}", Run.ChineseName, Run.DatabaseType));
            RK.SetValue("UninstallString", Run.TargetPath + "UnInstall.exe");
            RK.Close();

            Run.IsWriteRegistry = true;
        }

        /// <summary>
        /// 注册系统服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="type">服务类型</param>
        /// <param name="start">服务开启方式</param>
        public static void SetService(string serviceName, int type, int start)
        {
            try
            {
                // For a service that does not exist OpenSubKey returns null, the SetValue call
                // throws, and the empty catch turns the whole call into a no-op. Start follows the
                // Windows service values, e.g. 2 automatic, 3 manual, 4 disabled.
                RegistryKey RK = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, true);//获取指明服务的注册表子项
                RK.SetValue("Type", type);
                RK.SetValue("Start", start);
                RK.Close();
            }
            catch { };
        }
        /// <summary>
        /// Removes the startup entry named SoftName + VersionYear + "Update" from the machine-wide
        /// Run key when it is present. Nothing here catches errors, so a missing key or lacking
        /// rights reaches the caller.
        /// </summary>
        public static void DeleteRun()
        {
            RegistryKey HKLM = Registry.LocalMachine;
            RegistryKey dkLM = HKLM.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (dkLM.GetValue(Config.SoftName + Config.VersionYear + "Update") != null)
            {
                dkLM.DeleteValue(Config.SoftName + Config.VersionYear + "Update", false);
            }
            dkLM.Close();
            HKLM.Close();            
        }
        /// <summary>
        /// 杀进程
        /// </summary>
        /// <param name="path"></param>
        public static void KillProcess(string path)
        {
            // Matches each process's main module path against path, ignoring case. Processes whose
            // module cannot be read throw and are skipped by the empty catch. Only the first match
            // is killed and waited for, followed by a two-second pause; any other instances keep
            // running.
            System.Diagnostics.Process[] pro = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process prc in pro)
            {
                try
                {
                    if (prc.MainModule.FileName.ToLower() == path.ToLower())
                    {
                        //如果发现进程则杀死并且跳出循环
                        prc.Kill();
                        prc.WaitForExit();
                        prc.Close();
                        System.Threading.Thread.Sleep(2000);
                        break;
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// 删除注册表键
        /// </summary>
        public static void DeleteRegistryKey()
        {
            // Deletes the two subkeys WriteRegistryKey creates, named from Config.SoftName +
            // Config.VersionID, which must give the same string as Run.SoftName + Run.VersionID.
            // DeleteSubKey throws when the subkey is missing, and the HKEY_LOCAL_MACHINE deletion
            // is then skipped.
            RegistryKey RK = Registry.CurrentUser;
            RK = Registry.CurrentUser.CreateSubKey("Software");
            RK.DeleteSubKey(Config.SoftName + Config.VersionID);
            RK.Close();

            RK = Registry.LocalMachine;
            RK = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            RK.DeleteSubKey(Config.SoftName + Config.VersionID);
            RK.Close();
        }

        /// <summary>
        /// 运行卸载存储过程
        /// </summary>
        /// <param name="ConnString"></param>
        /// <returns></returns>
        public static bool Exepro(string ConnString)
        {
            // The target database is taken from the connection's own catalog, so ConnString must
            // name the database whose sessions are to be ended. Open sits outside the try, so a
            // connection failure throws instead of returning false.
            using (SqlConnection con = new SqlConnection(ConnString))
            {
                con.Open();
                string catalog = con.Database;
                // Switching this session to master first keeps its own spid out of the rows
                // KillSPid selects. When the procedure is absent the batch does nothing and the
                // method still returns true.
                string sql = "use master; if exists(select 1 from sysobjects where name='KillSPid' and type='p') exec KillSPid @dbname";
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@dbname", catalog);
                try
                {
                    cmd.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
