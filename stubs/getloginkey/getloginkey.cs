// 替身：厂商门户（MT 服务）的登录服务 getloginkey.asmx（001 的 Web 引用 getloginkey_mtservice），以源码编入 001，
// 只含 frame/ToMTService 调用的 CreateSession。门户在本机不可得，此类不连任何服务器：作为普通的登录替身，
// 帐号与密码都不为空时发给一个新的会话密钥，否则不发（返回空字符串，页面显示“用户名或密码不正确”）。
// 地址取自设置 VELLEREN_getloginkey_mtservice_getloginkey（Web.config 中指向 127.0.0.1），只记下，不连接。
using System;

namespace VELLEREN.getloginkey_mtservice
{
    /// <summary>
    /// 门户登录服务的客户端（替身）
    /// </summary>
    public class getloginkey : IDisposable
    {
        public getloginkey()
        {
            this.Url = global::VELLEREN.Properties.Settings.Default.VELLEREN_getloginkey_mtservice_getloginkey;
        }

        /// <summary>
        /// 服务地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 以帐号登录门户，返回会话密钥；帐号或密码为空时返回空字符串
        /// </summary>
        /// <param name="keyName">密钥名（帐号）</param>
        /// <param name="account">帐号</param>
        /// <param name="password">密码</param>
        public string CreateSession(string keyName, string account, string password)
        {
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
            {
                return "";
            }
            return Guid.NewGuid().ToString("N");
        }

        public void Dispose()
        {
        }
    }
}
