/*
 * Reads SMS templates, either the enabled list for choosing one or a single row by number.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 短信模板
        /// <summary>
        /// 发短信时可选的模板（SmsTemplate）：模板名、内容与短信类别 UserLevel
        /// </summary>
        public class SmsTemplate
        {
            /// <summary>
            /// 启用的全部模板
            /// </summary>
            public static DataTable GetSmsTemplate()
            {
                // Only LockState 1 rows are returned. SmsTemplateID breaks ties between equal
                // Orders so the order is stable.
                return Query("Select * from SmsTemplate where LockState = 1 order by Orders, SmsTemplateID");
            }

            /// <summary>
            /// 取一个模板
            /// </summary>
            public static DataTable GetSmsTemplate(int SmsTemplateID)
            {
                // There is no LockState filter, so a disabled template can still be read by its
                // number.
                return Query("Select * from SmsTemplate where SmsTemplateID = @SmsTemplateID", Param("@SmsTemplateID", OleDbType.Integer, SmsTemplateID));
            }
        }
        #endregion
    }
}
