// 替身：WinRAR 的命令行程序 Rar.exe。003 的 RAR.WinRAR 把它写到 Update\Rar.exe，
// 以“x -inul -y 压缩包 目标目录”运行；这里用 SharpCompress 解开压缩包（rar、zip 等），
// 保留目录结构并覆盖已有文件。SharpCompress.dll 在上一级目录（更新程序旁）。
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Rar
{
    static class Program
    {
        static int Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveBeside;
            List<string> paths = new List<string>();
            string command = null;
            foreach (string a in args)
            {
                if (command == null)
                {
                    command = a;
                }
                else if (!a.StartsWith("-"))
                {
                    paths.Add(a);
                }
            }
            if (command != "x" || paths.Count < 1)
            {
                Console.Error.WriteLine("用法：Rar x [-inul] [-y] 压缩包 [目标目录]");
                return 7;
            }
            try
            {
                Extract.All(paths[0], paths.Count > 1 ? paths[1] : Directory.GetCurrentDirectory());
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }

        /// <summary>
        /// 在本程序目录及其上一级目录中找依赖的程序集
        /// </summary>
        static Assembly ResolveBeside(object sender, ResolveEventArgs e)
        {
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string name = new AssemblyName(e.Name).Name + ".dll";
            foreach (string d in new string[] { dir, Path.GetDirectoryName(dir) })
            {
                if (d != null && File.Exists(Path.Combine(d, name)))
                {
                    return Assembly.LoadFrom(Path.Combine(d, name));
                }
            }
            return null;
        }
    }
}
