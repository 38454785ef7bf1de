/*
 * Keeps the StuFiles records of uploaded student files and removes them again, pairing each row
 * with a file on disk. Inserting only writes the row, stamped with the current time. Deleting
 * first reads the row to learn the stored virtual path, then removes the row in a transaction, and
 * last maps that path and deletes the physical file.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Web;

namespace VELLEREN
{
    public partial class db
    {
        #region 学员档案文件
        /// <summary>
        /// 学员的档案文件（StuFiles 表）：文件存放在站点 App_Data 下，表中记虚拟路径、大小（KB）与扩展名
        /// </summary>
        public class StuFile
        {
            /// <summary>
            /// 取一个档案文件
            /// </summary>
            public static DataTable GetStuFile(int StuFileID)
            {
                return Query("Select * from StuFiles where StuFileID = @StuFileID", Param("@StuFileID", OleDbType.Integer, StuFileID));
            }

            /// <summary>
            /// 登记上传的档案文件
            /// </summary>
            public static void InsertStuFileTran(int StudentID, string FileName, string FilePath, int FileSize, string Extension, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                RunTran(Comm => InsertRow(Comm, "StuFiles", "StudentID,FileName,FilePath,FileSize,Extension,PostSchoolID,PostSchoolName,UserID,TrueName,DateAndTime",
                    StudentID, FileName, FilePath, FileSize, Extension, PostSchoolID, PostSchoolName, UserID, TrueName, DateTime.Now));
            }

            /// <summary>
            /// 删除档案文件的记录及磁盘上的文件
            /// </summary>
            public static bool DeleteStuFile(int StuFileID)
            {
                // The row is read before the delete so that FilePath is still available. An
                // unknown StuFileID returns false and changes nothing.
                DataTable dt = GetStuFile(StuFileID);
                if (dt.Rows.Count == 0) return false;
                RunTran(Comm => exc(Comm, "Delete from StuFiles where StuFileID = @StuFileID", true, Param("@StuFileID", OleDbType.Integer, StuFileID)));
                string path = dt.Rows[0]["FilePath"].ToString();
                // The disk file is removed only when the path is non-empty and a web request is
                // current, because MapPath needs the request context. Otherwise only the record is
                // removed and the file stays.
                if (path != "" && HttpContext.Current != null)
                {
                    path = HttpContext.Current.Server.MapPath(path);
                    // A file that is already missing is skipped rather than raising an error.
                    if (File.Exists(path)) File.Delete(path);
                }
                return true;
            }
        }
        #endregion
    }
}
