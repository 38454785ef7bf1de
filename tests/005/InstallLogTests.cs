/*
 * Saves an install log from values set on Run, resets those values and reads them back with
 * Run.Initialize to check the round trip. The log in the program folder is saved beforehand and
 * then restored, or deleted if there was none. A collection with parallel runs disabled keeps
 * other tests that use the same file out of the way.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using IxtaRex;
using UnInstall;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 程序目录下的 Install_Log.config 也是 009 的测试所用，写它的测试不与其他测试并行。
    /// </summary>
    [CollectionDefinition("安装日志", DisableParallelization = true)]
    public class InstallLogCollection
    {
    }

    /// <summary>
    /// 005：安装程序写下安装日志；006 恢复工具以 Run.Initialize 读回。
    /// </summary>
    [Collection("安装日志")]
    public class InstallLogTests
    {
        [Fact]
        public void Install_log_saved_by_installer_is_read_back_by_restore()
        {
            string log = Path.Combine(Application.StartupPath, "Install_Log.config");
            // null records that no log existed, so finally deletes the one this test created
            // instead of writing an empty file back.
            string before = File.Exists(log) ? File.ReadAllText(log) : null;
            try
            {
                Run.TargetPath = Application.StartupPath + "\\";
                Run.ServicePort = 8081;
                Run.IsCreateService = true;
                Run.DesktopShortcuts = new List<string> { "d.lnk" };
                Run.RegistryKeys = new List<RegistryKeyInfo> { new RegistryKeyInfo { Type = RegistryType.HKEY_LOCAL_MACHINE, ParentPath = "SOFTWARE", Key = "K", KeyOrValue = KeyOrValue.Value } };
                UnInstallData.Save();

                // Every field is reset to a value different from the saved one, so each assertion
                // below passes only if Initialize read it from the log.
                Run.TargetPath = "";
                Run.ServicePort = 80;
                Run.IsCreateService = false;
                Run.DesktopShortcuts = new List<string>();
                Run.RegistryKeys = new List<RegistryKeyInfo>();
                // The software name, service, database type and run environment come from the
                // installer's settings, not from anything this test set.
                Run.Initialize();

                // 软件信息取自安装时的 Setup.ini
                Assert.Equal("VELLEREN", Run.SoftName);
                Assert.Equal("WebService1", Run.ServiceName);
                Assert.Equal(DatabaseType.SqlServer, Run.DatabaseType);
                Assert.Equal(RunEnvionment.Cassini, Run.RunEnvionment);
                Assert.Equal(Application.StartupPath + "\\", Run.TargetPath);
                Assert.Equal(8081, Run.ServicePort);
                Assert.True(Run.IsCreateService);
                Assert.Equal("d.lnk", Assert.Single(Run.DesktopShortcuts));
                RegistryKeyInfo key = Assert.Single(Run.RegistryKeys);
                Assert.Equal(RegistryType.HKEY_LOCAL_MACHINE, key.Type);
                Assert.Equal(KeyOrValue.Value, key.KeyOrValue);
            }
            finally
            {
                if (before != null) File.WriteAllText(log, before); else File.Delete(log);
            }
        }
    }
}
