/*
 * Models what one class enrolment paid per lesson as an ordered list of segments built fresh from
 * BillItem rows. Refunds cut segments from the newest end, and attendance uses them up from the
 * oldest. GetSegments is the only source of segments. TakeFromEnd and TakePrice both change the
 * list they receive, so each caller builds its own. CreateLessonPriceArray stores the current list
 * as text, and accAttendPrice rewrites Attend.Price by walking the list in class order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 选班的课时课价模型：选班的每一笔课程消费（BillItem.ProductType = 1，ServiceID 为选班编号）按先后排成一段段课时，
    /// 每段的课价为该笔的（单价×数量＋优惠）÷数量。考勤按上课先后依次占用课时并取得课价；退费从最后购买的课时退起，
    /// 退掉的数量记在 BillItem.BackAmount（负数）与 BackLesson 表。
    /// 模型以“课价×课时;…”的文字记在 StuClass.LessonPriceArray。
    /// </summary>
    public class LessonPriceManger
    {
        #region 课价段
        /// <summary>
        /// 选班尚未退掉的课时的课价段（购买先后）：每段为 {课价, 课时, 消费明细编号}，课时为数量加上已退数量 BackAmount（为负）；
        /// ChangeID 大于 0 时把这张退费单退掉的课时算回去（用于修改退费）
        /// </summary>
        private static List<decimal[]> GetSegments(OleDbCommand Comm, int StuClassID, int ChangeID)
        {
            // Each entry is decimal[3] {price per lesson, remaining lessons, BillItemID}. The id
            // is kept as a decimal, and readers cast it back to int.
            List<decimal[]> list = new List<decimal[]>();
            // 生成课时包的消费明细，ServiceID 记的是课时包编号，不是选班编号
            DataTable dt = pi.db.getDT(Comm, "Select BillItemID, UnitPrice, Amount, Discount, BackAmount from BillItem where ProductType = 1 and ServiceID = @StuClassID"
                + " and " + db.StuClass.NotPackageItem + " order by BillItemID asc", false, true,
                pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            foreach (DataRow dr in dt.Rows)
            {
                decimal amount = swq.Data.GetDecimal(dr["Amount"], 0);
                // Rows with zero or negative Amount are skipped, which also keeps the division
                // below from dividing by zero.
                if (amount <= 0) continue;
                // The Discount is spread over the amount: UnitPrice 100, Amount 10 and Discount
                // -50 give (1000 - 50) / 10 = 95 per lesson.
                decimal price = (swq.Data.GetDecimal(dr["UnitPrice"], 0) * amount + swq.Data.GetDecimal(dr["Discount"], 0)) / amount;
                // BackAmount holds refunded lessons as a negative number, so BackAmount -3 leaves
                // 10 - 3 = 7 lessons on this row.
                decimal left = amount + swq.Data.GetDecimal(dr["BackAmount"], 0);
                if (ChangeID > 0)
                    left += swq.Data.GetDecimal(pi.db.getValue(Comm, "Select Sum(Amount) from BackLesson where ChangeID = @ChangeID and BillItemID = @BillItemID", true,
                        pi.db.Param("@ChangeID", OleDbType.Integer, ChangeID),
                        pi.db.Param("@BillItemID", OleDbType.Integer, (int)dr["BillItemID"])), 0);
                if (left > 0) list.Add(new decimal[] { price, left, (int)dr["BillItemID"] });
            }
            return list;
        }

        /// <summary>
        /// 选班尚未退掉的课时的课价段（购买先后），每段为 {课价, 课时, 消费明细编号}
        /// </summary>
        public static List<decimal[]> GetLessonPrice(OleDbCommand Comm, int StuClassID)
        {
            return GetSegments(Comm, StuClassID, 0);
        }

        /// <summary>
        /// 从段的末尾去掉 lessons 个课时，返回去掉的部分（由后往前）
        /// </summary>
        private static List<decimal[]> TakeFromEnd(List<decimal[]> segments, decimal lessons)
        {
            List<decimal[]> taken = new List<decimal[]>();
            // Walks back from the newest segment. With segments 95×7 and 80×4, taking 6 yields
            // 80×4 then 95×2 and leaves 95×5. If more lessons are asked for than remain,
            // everything is taken and the result covers fewer lessons.
            for (int i = segments.Count - 1; i >= 0 && lessons > 0; i--)
            {
                decimal n = Math.Min(segments[i][1], lessons);
                taken.Add(new decimal[] { segments[i][0], n, segments[i][2] });
                segments[i][1] -= n;
                lessons -= n;
            }
            // Emptied segments are removed, so the list afterwards holds only lessons still left.
            segments.RemoveAll(s => s[1] <= 0);
            return taken;
        }
        #endregion

        #region 退费课价
        /// <summary>
        /// 退 Lessons 个课时对应的课价明细（自开连接）
        /// </summary>
        public static DataTable GetBackLessonInfo(int StuClassID, decimal Lessons)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                // The command runs on the opened connection, and the returned table is filled
                // before the using block closes it.
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                return GetBackLessonInfo(Comm, StuClassID, Lessons);
            }
        }

        /// <summary>
        /// 退 Lessons 个课时对应的课价明细（BillItemID、UnitPrice、Amount），从最后购买、尚未退过的课时退起
        /// </summary>
        public static DataTable GetBackLessonInfo(OleDbCommand Comm, int StuClassID, decimal Lessons)
        {
            return GetBackLessonInfo(Comm, StuClassID, Lessons, null, 0);
        }

        /// <summary>
        /// 修改退费单 ChangeID 时退 Lessons 个课时的课价明细（这张退费单原先退的课时算作未退）
        /// </summary>
        public static DataTable GetBackLessonInfo(OleDbCommand Comm, int StuClassID, decimal Lessons, string DateAndTime, int ChangeID)
        {
            DataTable dt = new DataTable("BackLessonInfo");
            dt.Columns.Add("BillItemID", typeof(int));
            dt.Columns.Add("UnitPrice", typeof(decimal));
            dt.Columns.Add("Amount", typeof(decimal));
            foreach (decimal[] s in TakeFromEnd(GetSegments(Comm, StuClassID, ChangeID), Lessons))
            {
                dt.Rows.Add((int)s[2], s[0], s[1]);
            }
            return dt;
        }
        #endregion

        #region 课价模型与考勤课价
        /// <summary>
        /// 重建选班的课价模型（扣除已退课时）并记入 StuClass.LessonPriceArray
        /// </summary>
        public static string CreateLessonPriceArray(OleDbCommand Comm, int StuClassID)
        {
            List<decimal[]> segments = GetSegments(Comm, StuClassID, 0);
            StringBuilder sb = new StringBuilder();
            foreach (decimal[] s in segments)
            {
                // Each segment is written as price×lessons;, for example 95×7;80×4;, with the
                // price kept to four decimals and lessons to two. An enrolment with no segments
                // stores an empty string.
                sb.AppendFormat("{0:0.####}×{1:0.##};", s[0], s[1]);
            }
            pi.db.exc(Comm, "Update StuClass set LessonPriceArray = @LessonPriceArray where StuClassID = @StuClassID", true,
                pi.db.Param("@LessonPriceArray", OleDbType.VarWChar, sb.ToString()),
                pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            return sb.ToString();
        }

        /// <summary>
        /// 按课价模型重算选班各次考勤的课时费（上课先后依次占用课时；超出已购课时的部分为 0）；
        /// 没有课价段的选班（以课时包选班，消费明细不记在选班上）保留点名时按课时包记下的课时费
        /// </summary>
        public static void accAttendPrice(OleDbCommand Comm, int StuClassID)
        {
            List<decimal[]> segments = GetSegments(Comm, StuClassID, 0);
            if (segments.Count == 0) return;
            // Only attendance with positive Lessons is priced. Rows are taken in lesson start
            // order with AttendID as a tie-break, so earlier classes use the oldest purchased
            // lessons.
            DataTable dt = pi.db.getDT(Comm, "Select Attend.AttendID, Attend.Lessons from Attend, LessonTime where Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = @StuClassID and Attend.Lessons > 0 order by LessonTime.StartDate asc, Attend.AttendID asc", false, true,
                pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            // i is shared across rows through ref, so each attendance resumes at the segment where
            // the previous one stopped.
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                decimal price = TakePrice(segments, ref i, swq.Data.GetDecimal(dr["Lessons"], 0));
                pi.db.exc(Comm, "Update Attend set Price = @Price where AttendID = @AttendID", true,
                    pi.db.Param("@Price", OleDbType.Currency, price),
                    pi.db.Param("@AttendID", OleDbType.Integer, (int)dr["AttendID"]));
            }
        }

        /// <summary>
        /// 从第 i 段起依次占用课价段的 Lessons 课时，返回这些课时的课时费（不足一课时的按所占部分计价；超出课价段的部分为 0）
        /// </summary>
        public static decimal TakePrice(List<decimal[]> segments, ref int i, decimal Lessons)
        {
            decimal price = 0;
            // Example: with segments 95×7 and 80×4 and i = 0, taking 1.5 lessons costs 142.5 and
            // leaves 95×5.5. Taking 6.5 more uses 5.5 at 95 and 1 at 80, costs 602.5 and moves i
            // to 1. Once i passes the last segment, the remaining lessons add nothing.
            while (Lessons > 0 && i < segments.Count)
            {
                decimal n = Math.Min(Lessons, segments[i][1]);
                price += n * segments[i][0];
                segments[i][1] -= n;
                Lessons -= n;
                // i only moves on when a segment is used up, so the next call resumes a partly
                // used segment.
                if (segments[i][1] <= 0) i++;
            }
            return price;
        }
        #endregion
    }
}
