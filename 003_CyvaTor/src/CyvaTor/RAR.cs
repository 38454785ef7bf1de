using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using System.Windows.Forms;
using CyvaTor.Properties;
using System.IO;

namespace CyvaTor
{
    public class RAR
    {
        public static void WinRAR(string RaRPath, string ToPath)
        {
            string Path = Application.StartupPath + "\\Update";
            Directory.CreateDirectory(Path);
            // The bundled extractor is written only when missing; an existing Rar.exe is reused as
            // it is.
            if (!File.Exists(Path + "\\Rar.exe"))
            {
                byte[] buff = Resources.Rar;
                FileStream fs = new FileStream(Path + "\\Rar.exe", FileMode.OpenOrCreate, FileAccess.Write);
                fs.Write(buff, 0, buff.Length);
                fs.Close();
            }
            Directory.CreateDirectory(ToPath);
            Process rar = new Process();
            rar.StartInfo.FileName = Path + "\\Rar.exe";
            // Paths are quoted so spaces survive. x keeps the archive's folder structure, -inul
            // suppresses all messages, and -y answers yes to every prompt, including overwrites.
            rar.StartInfo.Arguments = string.Format("x -inul -y {0} {1}", "\"" + RaRPath + "\"",
                                "\"" + ToPath + "\"");
            rar.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            rar.Start();
            // Blocks until extraction ends, so the extracted files exist when this returns.
            rar.WaitForExit();
            rar.Close();
        }
        public static object GetInstallPath()
        {
            string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\WinRAR archiver";
            RegistryKey RK = Registry.LocalMachine;
            RegistryKey SK = RK.OpenSubKey(path);
            object Text = null;
            // Returns null when the uninstall key or its UninstallString value is absent.
            if (SK != null)
            {
                Text = SK.GetValue("UninstallString", null);
                SK.Close();
                RK.Close();
            }
            return Text;
        }
    }
}
