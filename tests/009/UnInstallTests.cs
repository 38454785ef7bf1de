/*
 * Builds a throwaway installation and checks that uninstalling it removes program files, the
 * desktop shortcut and both registry keys while keeping UnInstall.exe and the config files. It
 * creates a unique temp folder, copies the real NorvoVio.dll from the test output, writes empty
 * placeholder files and a shortcut, and then records the folder under an HKEY_CURRENT_USER key. It
 * then calls UnInstall.UnInstallClient with the same key name and asserts on what is left. The
 * finally block removes everything the test made, whether the assertions pass or not. Because the
 * test writes HKEY_LOCAL_MACHINE, it needs rights to change that hive.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 009：卸载打印客户端（测试自建的安装目录与测试专用的注册表键）。
    /// </summary>
    public class UnInstallTests
    {
        [Fact]
        public void Uninstall_removes_dll_files_shortcut_and_keys_but_keeps_uninstaller_and_configs()
        {
            string keyName = "NorvoVio5.0.Tests009";
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder
            // and leftovers from an earlier run can't clash with it.
            string dir = Path.Combine(Path.GetTempPath(), "Tests009_" + Guid.NewGuid().ToString("N"));
            // NorvoVio.dll is copied from this folder, so it must be present in the test output.
            string bin = Path.GetDirectoryName(typeof(UnInstallTests).Assembly.Location);
            string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "麦田打印服务器.lnk");
            Directory.CreateDirectory(Path.Combine(dir, "Images"));
            // CreateDirectory does nothing if the desktop folder exists, and it creates the folder
            // on accounts that lack one.
            Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
            // 按 007 的安装：NorvoVio.dll 与 Print.config 在 InstallerPath 中
            File.Copy(Path.Combine(bin, "NorvoVio.dll"), Path.Combine(dir, "NorvoVio.dll"));
            File.WriteAllText(Path.Combine(dir, "Print.config"), "<NewDataSet />");
            // Only the existence of these placeholder files matters, so they are left empty.
            File.WriteAllText(Path.Combine(dir, "UnInstall.exe"), "");
            File.WriteAllText(Path.Combine(dir, "NorvoVio.app.config"), "");
            File.WriteAllText(Path.Combine(dir, "PrintServer.exe"), "");
            File.WriteAllText(Path.Combine(dir, "Images", "ICO.ico"), "");
            File.WriteAllText(shortcut, "");
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + keyName);
            // The stored path ends with a separator, for example "...\Tests009_3f2a...\".
            key.SetValue("InstallerPath", dir + Path.DirectorySeparatorChar);
            key.Close();
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + keyName).Close();
            // RegAsm 的替身（stubs/RegAsm）随 009 构建
            Environment.SetEnvironmentVariable("windir", Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "stubs", "RegAsm", "bin")));
            try
            {
                Assert.True(global::UnInstall.UnInstall.UnInstallClient(keyName));

                Assert.False(File.Exists(Path.Combine(dir, "NorvoVio.dll")));
                Assert.False(File.Exists(Path.Combine(dir, "PrintServer.exe")));
                Assert.False(Directory.Exists(Path.Combine(dir, "Images")));
                Assert.True(File.Exists(Path.Combine(dir, "Print.config")));
                Assert.True(File.Exists(Path.Combine(dir, "UnInstall.exe")));
                Assert.True(File.Exists(Path.Combine(dir, "NorvoVio.app.config")));
                Assert.False(File.Exists(shortcut));
                Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\" + keyName));
                Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + keyName));
            }
            finally
            {
                // Passing false means a key the uninstaller already removed doesn't throw, which
                // is the expected case when the test passes.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + keyName, false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + keyName, false);
                if (File.Exists(shortcut)) File.Delete(shortcut);
                // The delete is recursive, so it also removes the config files and UnInstall.exe
                // that the uninstaller keeps.
                Directory.Delete(dir, true);
            }
        }
    }
}
