/*
 * Reads, adds and removes rows of the Printing table through the shared db helpers. A document is
 * submitted with InsertPrintingTran, fetched per school with GetPrinting, and removed by PrintID
 * with DeletePrinting once it has been taken, so the table holds only what is still waiting.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 打印队列
        /// <summary>
        /// 待打印的文档队列（Printing）：打印客户端按校区与文档类型取走后删除
        /// </summary>
        public class Print
        {
            /// <summary>
            /// 某校区某类型的待打印文档，DocType 为 0 时取所有类型
            /// </summary>
            public static DataTable GetPrinting(int SchoolID, int DocType)
            {
                // DocType 0 drops the type filter. Both branches sort by PrintID, so documents
                // always come back in the same stable order.
                if (DocType == 0)
                {
                    return Query("Select * from Printing where SchoolID = @SchoolID order by PrintID", Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                return Query("Select * from Printing where SchoolID = @SchoolID and DocType = @DocType order by PrintID",
                    Param("@SchoolID", OleDbType.Integer, SchoolID), Param("@DocType", OleDbType.Integer, DocType));
            }

            /// <summary>
            /// 提交一个文档到打印队列
            /// </summary>
            public static void InsertPrintingTran(string Title, string Content, string DateAndTime, int UserID, string TrueName, int SchoolID, int DocType, string SiteOwnerFile, string Remark)
            {
                // DateAndTime arrives as text. Its column name ends in Time, so ParamOf parses it
                // into a date and sends DBNull when it does not parse.
                RunTran(Comm => InsertRow(Comm, "Printing", "Title,Content,DateAndTime,UserID,TrueName,SchoolID,DocType,SiteOwnerFile,Remark",
                    Title, Content, DateAndTime, UserID, TrueName, SchoolID, DocType, SiteOwnerFile, Remark));
            }

            /// <summary>
            /// 从打印队列中删除一个文档
            /// </summary>
            public static void DeletePrinting(int PrintID)
            {
                exc("Delete from Printing where PrintID = @PrintID", Param("@PrintID", OleDbType.Integer, PrintID));
            }
        }
        #endregion
    }
}
