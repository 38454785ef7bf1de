/*
 * Writes Install_Log.config into Application.StartupPath and then reads the parsed lists from the
 * static UnXml members. The file must be written before those members are read. The log has two
 * file entries, one desktop shortcut, two registry entries and no directory entries.
 */
using System.IO;
using System.Windows.Forms;
using UnInstall;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 009：卸载程序读取安装日志 Install_Log.config。
    /// </summary>
    public class UnXmlTests
    {
        [Fact]
        public void Install_log_lists_files_shortcuts_and_registry_keys()
        {
            File.WriteAllText(Path.Combine(Application.StartupPath, "Install_Log.config"),
                "<NewDataSet><Base><ProgramsPath>P</ProgramsPath></Base>" +
                "<Files><Path>a.dll</Path></Files><Files><Path>b.exe</Path></Files>" +
                "<DesktopShortcuts><Path>d.lnk</Path></DesktopShortcuts>" +
                "<RegistryKeys><Type>HKEY_CURRENT_USER</Type><ParentPath>Software</ParentPath><Key>X</Key><Value>true</Value></RegistryKeys>" +
                "<RegistryKeys><Type>hkey_users</Type><ParentPath>Software</ParentPath><Key>Y</Key><Value>false</Value></RegistryKeys>" +
                "</NewDataSet>");

            Assert.Equal(new[] { "a.dll", "b.exe" }, UnXml.InstallFiles);
            // The log has no directory entries, so InstallDirs is expected to be an empty
            // collection, not null.
            Assert.Empty(UnXml.InstallDirs);
            Assert.Equal("d.lnk", Assert.Single(UnXml.DesktopShortcuts));
            Assert.Equal(2, UnXml.RegistryKeys.Count);
            Assert.Equal(RegistryType.HKEY_CURRENT_USER, UnXml.RegistryKeys[0].Type);
            // The Value element "true" maps to KeyOrValue.Value.
            Assert.Equal(KeyOrValue.Value, UnXml.RegistryKeys[0].KeyOrValue);
            // 大小写不符的根键按 HKEY_LOCAL_MACHINE 处理
            Assert.Equal(RegistryType.HKEY_LOCAL_MACHINE, UnXml.RegistryKeys[1].Type);
            // The Value element "false" gives KeyOrValue.SubKey, and the lowercase "hkey_users"
            // root falls back to HKEY_LOCAL_MACHINE.
            Assert.Equal(KeyOrValue.SubKey, UnXml.RegistryKeys[1].KeyOrValue);
        }
    }
}
