// 替身：Windows 外壳的 .lnk 快捷方式写入器（原为 IShellLink COM 的包装，Mono 上没有）。
// 只有 005/006 调用的成员；Save 按 Shell Link 二进制格式（MS-SHLLINK）写出一个不带 ID 列表的
// .lnk 文件：文件头加上说明、目标路径、工作目录、参数、图标几段字符串。
using System;
using System.IO;
using System.Text;

namespace WindowsShortcut
{
    /// <summary>
    /// 一个快捷方式：目标、参数、工作目录、图标、说明，Save 写到指定的 .lnk 文件。
    /// </summary>
    class Shortcut
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconLocation { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// 写出 .lnk 文件，已有的同名文件被覆盖。
        /// </summary>
        public void Save(string linkFile)
        {
            string[] texts = { Description, Path, WorkingDirectory, Arguments, IconLocation };
            // HasName, HasRelativePath, HasWorkingDir, HasArguments, HasIconLocation 各占一位，再加 IsUnicode
            int flags = 0x80;
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i])) flags |= 0x04 << i;
            }
            using (BinaryWriter w = new BinaryWriter(File.Create(linkFile)))
            {
                w.Write(0x4C);
                w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                w.Write(flags);
                w.Write(0x20);                      // FILE_ATTRIBUTE_ARCHIVE
                long now = DateTime.Now.ToFileTime();
                w.Write(now); w.Write(now); w.Write(now);
                w.Write(0);                         // 目标文件大小
                w.Write(0);                         // 图标序号
                w.Write(1);                         // SW_SHOWNORMAL
                w.Write((short)0);                  // 热键
                w.Write(new byte[10]);              // 保留
                foreach (string text in texts)
                {
                    if (string.IsNullOrEmpty(text)) continue;
                    w.Write((ushort)text.Length);
                    w.Write(Encoding.Unicode.GetBytes(text));
                }
                w.Write(0);                         // 结束块
            }
        }
    }
}
