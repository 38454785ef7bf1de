// 替身 Rar.exe 的解压部分（见 Program.cs）。
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace Rar
{
    static class Extract
    {
        /// <summary>
        /// 解开压缩包的全部文件到目标目录
        /// </summary>
        public static void All(string archivePath, string toPath)
        {
            Directory.CreateDirectory(toPath);
            using (IArchive archive = ArchiveFactory.Open(archivePath))
            {
                foreach (IArchiveEntry entry in archive.Entries)
                {
                    // Directory entries are skipped, so empty folders are not created, unlike rar
                    // x, which makes them.
                    if (!entry.IsDirectory)
                    {
                        entry.WriteToDirectory(toPath, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                    }
                }
            }
        }
    }
}
