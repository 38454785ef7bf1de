/*
 * Stores the ad boards of the mini site (Slide), each row holding up to five title, image and link
 * sets plus the OpenDisplay flag. Inserts, updates and deletes each run inside RunTran on one
 * command. An insert reads the largest SlideID twice within that transaction: once to set the sort
 * position and once to return the new row's number.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 广告板
        /// <summary>
        /// 微站的广告板（Slide）：最多五幅，每幅有标题、图片与链接；OpenDisplay 为是否显示
        /// </summary>
        public class Slide
        {
            /// <summary>
            /// The value order of InsertSlideTran and UpdateSlideTran must match this list exactly.
            /// Orders is added only on insert, so editing a board keeps its position.
            /// </summary>
            private const string Columns = "SlideName,SlideMode,Title1,Image1,Url1,Title2,Image2,Url2,Title3,Image3,Url3,Title4,Image4,Url4,Title5,Image5,Url5,OpenDisplay";

            /// <summary>
            /// 取一个广告板
            /// </summary>
            public static DataTable GetSlide(int SlideID)
            {
                return Query("Select * from Slide where SlideID = @SlideID", Param("@SlideID", OleDbType.Integer, SlideID));
            }

            /// <summary>
            /// 添加广告板，排在最后，返回编号
            /// </summary>
            public static int InsertSlideTran(string SlideName, int SlideMode, string Title1, string Image1, string Url1, string Title2, string Image2, string Url2, string Title3, string Image3, string Url3, string Title4, string Image4, string Url4, string Title5, string Image5, string Url5, int OpenDisplay)
            {
                return RunTran(Comm =>
                {
                    // The position comes from the largest SlideID, not the largest Orders. With a
                    // largest ID of 7 the new board gets Orders 8.
                    int Orders = GetMaxID(Comm, "Slide", "SlideID") + 1;
                    InsertRow(Comm, "Slide", Columns + ",Orders", SlideName, SlideMode, Title1, Image1, Url1, Title2, Image2, Url2, Title3, Image3, Url3, Title4, Image4, Url4, Title5, Image5, Url5, OpenDisplay, Orders);
                    // The largest SlideID read in the same transaction after the insert is
                    // returned as the new board's number.
                    return GetMaxID(Comm, "Slide", "SlideID");
                });
            }

            /// <summary>
            /// 修改广告板
            /// </summary>
            public static void UpdateSlideTran(string SlideName, int SlideMode, string Title1, string Image1, string Url1, string Title2, string Image2, string Url2, string Title3, string Image3, string Url3, string Title4, string Image4, string Url4, string Title5, string Image5, string Url5, int OpenDisplay, int SlideID)
            {
                // The values follow Columns, and the last value SlideID fills the key column named
                // by "SlideID".
                RunTran(Comm => UpdateRow(Comm, "Slide", Columns, "SlideID", SlideName, SlideMode, Title1, Image1, Url1, Title2, Image2, Url2, Title3, Image3, Url3, Title4, Image4, Url4, Title5, Image5, Url5, OpenDisplay, SlideID));
            }

            /// <summary>
            /// 删除广告板
            /// </summary>
            public static void DeleteSlideTran(int SlideID)
            {
                // Only the board row is removed; positions of the other boards are left as they
                // are.
                RunTran(Comm => exc(Comm, "Delete from Slide where SlideID = @SlideID", true, Param("@SlideID", OleDbType.Integer, SlideID)));
            }
        }
        #endregion
    }
}
