using System.Data;
using System.IO;
using System.Text;

namespace VELLEREN
{
    /// <summary>
    /// 查询结果与选中编号的临时文件（导出、批量操作时在回发之间保存）
    /// </summary>
    public class Data2File
    {
        /// <summary>
        /// 只给文件名（如 dsEasyAnalyzer_01_1.tmp）时，文件在站点的 Temp 目录中
        /// </summary>
        private static string TempFile(string FileName)
        {
            return Path.IsPathRooted(FileName) ? FileName : Path.Combine(swq.SystemPhysicalPath + "Temp", FileName);
        }

        /// <summary>
        /// 把数据集连同架构写入 XML 文件
        /// </summary>
        public static void Write(DataSet ds, string FileName)
        {
            FileName = TempFile(FileName);
            string dir = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            ds.WriteXml(FileName, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// 读回 Write 写的数据集；文件不存在时返回 null（调用处以 ds == null 判断数据源无效）
        /// </summary>
        public static DataSet Read(string FileName)
        {
            FileName = TempFile(FileName);
            if (!File.Exists(FileName)) return null;
            DataSet ds = new DataSet();
            ds.ReadXml(FileName, XmlReadMode.ReadSchema);
            return ds;
        }

        /// <summary>
        /// 把文字写入文件
        /// </summary>
        public static void WriteFile(string Text, string FileName)
        {
            FileName = TempFile(FileName);
            string dir = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FileName, Text ?? "", Encoding.UTF8);
        }

        /// <summary>
        /// 读回 WriteFile 写的文字；文件不存在时返回空串
        /// </summary>
        public static string ReadFile(string FileName)
        {
            FileName = TempFile(FileName);
            return File.Exists(FileName) ? File.ReadAllText(FileName, Encoding.UTF8) : "";
        }
    }
}
