/*
 * Adds a SetSignTime overload to SignInRows.Item. It builds a Kernel.SignInTimeSet from parms and
 * classType, copies its three offsets onto the item, and passes them to the integer overload.
 */
namespace VELLEREN
{
    public partial class SignInRows
    {
        public partial class Item
        {
            /// <summary>
            /// 按班级的签到参数（为空或不全时用校区设置）定出签到、签退时段：
            /// 签到自上课前 UpStart 分钟起，至下课前 UpEndAndDownStart 分钟止；签退自此起，至下课后 DownEnd 分钟止。
            /// StartDate、EndDate 须先设好。
            /// </summary>
            public void SetSignTime(string parms, int classType)
            {
                Kernel.SignInTimeSet set = new Kernel.SignInTimeSet(parms, classType);
                UpStart = set.UpStart;
                UpEndAndDownStart = set.UpEndAndDownStart;
                DownEnd = set.DownEnd;
                SetSignTime(UpStart, UpEndAndDownStart, DownEnd);
            }
        }
    }
}
