/*
 * Lists and edits the events that trigger automatic messages. The two update overloads differ only
 * in whether the template Content is written.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 短信事件
        /// <summary>
        /// 自动发短信的事件（SendEvent）：事件名、短信模板、是否启用与触发的最小数量
        /// </summary>
        public class SendEvent
        {
            /// <summary>
            /// 全部事件
            /// </summary>
            public static DataTable GetSendEvent()
            {
                // Ordered by SendEventID so the events always appear in the same order.
                return Query("Select * from SendEvent order by SendEventID");
            }

            /// <summary>
            /// 修改事件的名称、模板、启用状态与最小数量
            /// </summary>
            public static bool UpdateSendEventTran(string SendEventName, string Content, int LockState, int MinAmount, int SendEventID)
            {
                return RunTran(Comm =>
                {
                    // The updated row count is ignored, so this overload returns true even when no
                    // event has this ID.
                    UpdateRow(Comm, "SendEvent", "SendEventName,Content,LockState,MinAmount", "SendEventID", SendEventName, Content, LockState, MinAmount, SendEventID);
                    return true;
                });
            }

            /// <summary>
            /// 修改事件的名称、启用状态与最小数量（短信模板另行设置时）
            /// </summary>
            public static bool UpdateSendEventTran(string SendEventName, int LockState, int MinAmount, int SendEventID)
            {
                return RunTran(Comm =>
                {
                    // Content is left as it is; the overload above is the one that changes the
                    // template.
                    UpdateRow(Comm, "SendEvent", "SendEventName,LockState,MinAmount", "SendEventID", SendEventName, LockState, MinAmount, SendEventID);
                    return true;
                });
            }
        }
        #endregion
    }
}
