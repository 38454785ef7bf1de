// 替身：Windows 上 .NET 的 RegAsm.exe 在本机没有。只做 009 调用的 "/u 程序集路径"：
// 从 Mono 的注册表（HKEY_CLASSES_ROOT）删去该程序集中 COM 可见类的 CLSID 键和 ProgId 键。
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace RegAsm
{
    static class Program
    {
        /// <summary>
        /// RegAsm /u "程序集"：注销程序集中的 COM 类；成功返回 0，出错返回 100。
        /// </summary>
        static int Main(string[] args)
        {
            string file = null;
            bool unregister = false;
            foreach (string arg in args)
            {
                if (arg.Equals("/u", StringComparison.OrdinalIgnoreCase) || arg.Equals("/unregister", StringComparison.OrdinalIgnoreCase)) unregister = true;
                else file = arg;
            }
            if (!unregister || file == null)
            {
                Console.Error.WriteLine("RegAsm : error RA0000 : 此替身只支持 /u <程序集>");
                return 100;
            }
            if (!File.Exists(file))
            {
                Console.Error.WriteLine("RegAsm : error RA0000 : 无法找到文件 '" + file + "'");
                return 100;
            }

            Type[] types;
            try
            {
                types = Assembly.LoadFrom(file).GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }

            int count = 0;
            foreach (Type t in types)
            {
                if (t == null || !t.IsClass || !t.IsPublic || t.IsAbstract) continue;
                object[] guid = t.GetCustomAttributes(typeof(GuidAttribute), false);
                object[] visible = t.GetCustomAttributes(typeof(ComVisibleAttribute), false);
                // Only classes with their own Guid attribute are unregistered, and an
                // assembly-level ComVisible is not consulted, whereas RegAsm also handles
                // COM-visible classes without a Guid, using a generated one, and honors the
                // assembly default.
                if (guid.Length == 0 || (visible.Length > 0 && !((ComVisibleAttribute)visible[0]).Value)) continue;

                string clsid = "{" + ((GuidAttribute)guid[0]).Value.ToUpperInvariant() + "}";
                object[] progid = t.GetCustomAttributes(typeof(ProgIdAttribute), false);
                string name = progid.Length > 0 ? ((ProgIdAttribute)progid[0]).Value : t.FullName;

                RegistryKey clsids = Registry.ClassesRoot.OpenSubKey("CLSID", true);
                if (clsids != null)
                {
                    clsids.DeleteSubKeyTree(clsid, false);
                    clsids.Close();
                }
                Registry.ClassesRoot.DeleteSubKeyTree(name, false);
                count++;
            }

            Console.WriteLine("已成功注销类型（" + count + " 个）");
            return 0;
        }
    }
}
