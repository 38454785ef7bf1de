/*
 * Packs a directory tree into one gzip file and unpacks it again. Compress gathers every file
 * under the folder as an entry of name, bytes and relative folder path, serializes the list with
 * BinaryFormatter into memory, and gzips it to the target file; empty folders are not stored.
 * DeCompress restricts deserialization to the entry types and refuses entries that resolve outside
 * the target folder. It then creates folders and writes files, overwriting existing ones. Paths
 * are joined by plain concatenation, so dirPath must end with a separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;
using System.Runtime.Serialization;

namespace TELBENIA
{
    public class TELBENIACompress
    {
        /// <summary>
        /// Recursive walk where dirpath2 is the path relative to the root, using '/' separators.
        /// Example: root "d:/in/" and file d:/in/x/y.txt give FilePath "x/" and FileName "y.txt";
        /// files at the root get FilePath "". Each file is read fully into memory.
        /// </summary>
        static void SetSerializeFileInfo(string dirpath, string dirpath2, List<SerializeFileInfo> sfiles)
        {
            dirpath2 = string.IsNullOrEmpty(dirpath2) ? "" : dirpath2 + "/";
            DirectoryInfo di = new DirectoryInfo(dirpath + dirpath2);
            FileSystemInfo[] fsis = di.GetFileSystemInfos();
            foreach (FileSystemInfo fsi in fsis)
            {
                if (fsi is FileInfo)
                {
                    byte[] bytes = File.ReadAllBytes(dirpath + dirpath2 + fsi.Name);
                    SerializeFileInfo sfi = new SerializeFileInfo(fsi.Name, bytes, dirpath2);
                    sfiles.Add(sfi);
                }
                else if (fsi is DirectoryInfo)
                {
                    SetSerializeFileInfo(dirpath, dirpath2 + fsi.Name, sfiles);
                }
            }
        }
        public static void Compress(string dirPath, string fileName)
        {
            List<SerializeFileInfo> sfiles = new List<SerializeFileInfo>();
            SetSerializeFileInfo(dirPath, null, sfiles);
            IFormatter iform = new BinaryFormatter();
            using (Stream s = new MemoryStream())
            {
                iform.Serialize(s, sfiles);
                // Rewinds after serializing; otherwise CreateCompressFile would read from the end
                // and write an empty archive.
                s.Position = 0;
                CreateCompressFile(s, fileName);
            }
        }
        public static void DeCompress(string fileName, string dirPath)
        {
            using (Stream inFile = File.OpenRead(fileName))
            {
                using (Stream s = new MemoryStream())
                {
                    // leaveOpen is true, so the file stream is disposed by the outer using.
                    using (GZipStream decompress = new GZipStream(inFile, CompressionMode.Decompress, true))
                    {
                        byte[] buffer = new byte[4096];
                        int read;
                        while ((read = decompress.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            s.Write(buffer, 0, read);
                        }
                    }
                    s.Flush();
                    // Rewinds so that the deserializer reads from the start.
                    s.Position = 0;
                    DeSerializeFiles(s, dirPath);
                }
            }
        }
        static void DeSerializeFiles(Stream s, string dirPath)
        {
            IFormatter iform = new BinaryFormatter();
            iform.Binder = new SerializeFileInfoBinder();
            List<SerializeFileInfo> sfiles = (List<SerializeFileInfo>)iform.Deserialize(s);
            foreach (SerializeFileInfo sfi in sfiles)
            {
                // Both the folder and the final file path are checked, and GetFileName drops any
                // directory part stored in the file name. Example: FilePath "../x/" resolves above
                // dirPath and throws SerializationException.
                EnsureInsideDir(dirPath, dirPath + sfi.FilePath);
                EnsureInsideDir(dirPath, dirPath + sfi.FilePath + Path.GetFileName(sfi.FileName));
                if (!Directory.Exists(dirPath+sfi.FilePath))
                {
                    Directory.CreateDirectory(dirPath + sfi.FilePath);
                }
                using (FileStream ifile = new FileStream(dirPath + sfi.FilePath + Path.GetFileName(sfi.FileName), FileMode.Create, FileAccess.Write))
                {
                    ifile.Write(sfi.FileBuffer, 0, sfi.FileBuffer.Length);
                    ifile.Close();
                }
            }
        }
        static void EnsureInsideDir(string dirPath, string path)
        {
            // An empty dirPath means the current directory, with a trailing separator added so the
            // prefix test cannot match a sibling folder name. The comparison ignores case, and the
            // second condition accepts a path equal to the base without its trailing separator.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(dirPath) ? "." + Path.DirectorySeparatorChar : dirPath);
            if (string.IsNullOrEmpty(dirPath) && !basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." + Path.DirectorySeparatorChar : path);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && !string.Equals(fullPath + Path.DirectorySeparatorChar, basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new SerializationException("Package entry lies outside the target folder: " + path);
            }
        }
        [Serializable]
        class SerializeFileInfo
        {
            string fileName;
            byte[] fileBuffer;
            string filePath;
            public SerializeFileInfo(string name, byte[] buffer, string path)
            {
                fileName = name;
                fileBuffer = buffer;
                filePath = path;
            }
            public string FileName { get { return fileName; } }
            public byte[] FileBuffer { get { return fileBuffer; } }
            public string FilePath { get { return filePath; } }
        }
        class SerializeFileInfoBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // List<T> serializes its backing array, which is why SerializeFileInfo[] is
                // allowed. Any other type, or one that Type.GetType cannot resolve (null), throws
                // and aborts unpacking.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == typeof(List<SerializeFileInfo>) || type == typeof(SerializeFileInfo) || type == typeof(SerializeFileInfo[]))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in package: " + typeName);
            }
        }
        /// <summary>
        /// Disposing the GZipStream before the file stream writes the gzip trailer into the file.
        /// </summary>
        static void CreateCompressFile(Stream source, string destinationName)
        {
            using (Stream destination = new FileStream(destinationName, FileMode.Create, FileAccess.Write))
            {
                using (GZipStream output = new GZipStream(destination, CompressionMode.Compress))
                {
                    byte[] buffer = new byte[4096];
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        output.Write(buffer, 0, read);
                    }
                }
            }
        }
    }
}
