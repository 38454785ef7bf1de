/*
 * Caches one string per openid as a text file named openid plus ".face" under the mapped "temp/"
 * directory. Reading, writing and deleting each build that path through faceFile and swallow any
 * exception, so callers get an empty string or a silent no-op on failure.
 */
using System;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 人脸缓存管理
    /// </summary>
    public class FaceManager
    {
        /// <summary>
        /// 取用缓存
        /// </summary>
        public static string readFace(string openid)
        {
            // Stays empty when the file is absent or when building the path or reading throws.
            string face = "";
            try
            {
                String fileName = faceFile(openid);
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(fileName);
                    face = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch
            {

            }

            return face;

        }

        /// <summary>
        /// 缓存一个用户的脸
        /// </summary>
        public static void writeFace(string openid, string img)
        {
            try
            {
                String fileName = faceFile(openid);
                System.IO.StreamWriter sw = null;
                // CreateText replaces any earlier cache, and WriteLine appends a line break, so
                // readFace returns the text with that trailing break.
                sw = System.IO.File.CreateText(fileName);
                sw.WriteLine(img);
                sw.Flush();
                sw.Close();
            }
            catch
            {

            }
        }

        /// <summary>
        /// 删除用户脸的缓存
        /// </summary>
        public static void delFace(string openid)
        {
            try
            {
                String fileName = faceFile(openid);
                System.IO.File.Delete(fileName);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 用户脸缓存文件路径（限定在缓存目录内）
        /// </summary>
        private static string faceFile(string openid)
        {
            String path = swq.Path.SystemMapPath("temp/");
            String fileName = path + openid + ".face";
            // An empty mapped path falls back to the current directory; the trailing separator
            // keeps a sibling like "tempX" from passing the prefix check.
            String baseFull = System.IO.Path.GetFullPath(String.IsNullOrEmpty(path) ? "." : path);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += System.IO.Path.DirectorySeparatorChar;
            }
            String full = System.IO.Path.GetFullPath(fileName);
            // For example, openid "../x" resolves outside the base directory and throws, which
            // each caller's catch turns into empty or no-op.
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException();
            }
            // Returns the joined path, not the normalized full path.
            return fileName;
        }
    }
}
