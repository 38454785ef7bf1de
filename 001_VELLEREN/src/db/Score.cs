/*
 * Reads and edits score rows for one class selection (StuClassID). Each write is a single
 * statement run through RunTran.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 成绩
        /// <summary>
        /// 学员在班级（选班 StuClassID）中各项目的成绩（Score）
        /// </summary>
        public class Score
        {
            /// <summary>
            /// 一个选班的全部成绩
            /// </summary>
            public static DataTable GetScore(int StuClassID)
            {
                // Rows come in date order, and ScoreID breaks ties so scores on the same date keep
                // their insertion order.
                return Query("Select * from Score where StuClassID = @StuClassID order by DateAndTime, ScoreID", Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 添加成绩
            /// </summary>
            public static void InsertScoreTran(string ScoreName, string DateAndTime, decimal Score, string Remark, int StuClassID)
            {
                // DateAndTime is passed through as text, and Score is stored as a decimal.
                RunTran(Comm => InsertRow(Comm, "Score", "ScoreName,DateAndTime,Score,Remark,StuClassID", ScoreName, DateAndTime, Score, Remark, StuClassID));
            }

            /// <summary>
            /// 修改成绩
            /// </summary>
            public static void UpdateScoreTran(string ScoreName, string DateAndTime, decimal Score, string Remark, int ScoreID)
            {
                // StuClassID is not among the updated columns, so this method cannot move a score
                // to another class.
                RunTran(Comm => UpdateRow(Comm, "Score", "ScoreName,DateAndTime,Score,Remark", "ScoreID", ScoreName, DateAndTime, Score, Remark, ScoreID));
            }

            /// <summary>
            /// 删除成绩
            /// </summary>
            public static bool DeleteScoreTran(int ScoreID)
            {
                // Returns true when a row with this ScoreID existed and was deleted.
                return RunTran(Comm => exc(Comm, "Delete from Score where ScoreID = @ScoreID", true, Param("@ScoreID", OleDbType.Integer, ScoreID)) > 0);
            }
        }
        #endregion
    }
}
