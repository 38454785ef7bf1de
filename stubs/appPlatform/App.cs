// 替身：厂商的应用平台（查询应用商店，app.asmx；001 的 Web 引用 appPlatform），以源码编入 001，只含 Search/Plugins、
// Search/PostSearch 调用的成员。应用的出售与授权在厂商处，本机不可得：此替身作为售卖与授权服务总是拒绝——
// 平台上没有可取的应用（GetApp 返回空表），安装/恢复不给内容（SetupApp 返回 null，页面显示“安装失败”），
// 付费登录不接受帐号（Login 返回 0）。地址取自设置 VELLEREN_appPlatform_App，只记下，不连接。
using System;
using System.Data;

namespace VELLEREN.appPlatform
{
    /// <summary>
    /// 应用平台的客户端（替身）
    /// </summary>
    public class App : IDisposable
    {
        public App()
        {
            this.Url = global::VELLEREN.Properties.Settings.Default.VELLEREN_appPlatform_App;
        }

        /// <summary>
        /// 服务地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 应用的信息（列 AppID、AppName、AppType、Price、Version、Author）；替身的平台上没有应用，返回空表
        /// </summary>
        public DataTable GetApp(int appID)
        {
            DataTable dt = new DataTable("App");
            dt.Columns.Add("AppID", typeof(int));
            dt.Columns.Add("AppName", typeof(string));
            dt.Columns.Add("AppType", typeof(int));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Columns.Add("Version", typeof(decimal));
            dt.Columns.Add("Author", typeof(string));
            return dt;
        }

        /// <summary>
        /// 为本机（机器码）安装应用，返回应用的内容；替身总是拒绝，返回 null
        /// </summary>
        public DataTable SetupApp(int macCode, int appID)
        {
            return null;
        }

        /// <summary>
        /// 以帐号登录平台（1 成功，0 帐号或密码不正确，-1 帐户被禁用）；替身总是返回 0
        /// </summary>
        public int Login(string account, string password)
        {
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
