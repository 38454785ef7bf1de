using System;
using System.Reflection;
using System.Threading;
using System.Web;

namespace VELLEREN.Host
{
    /// <summary>
    /// ASP.NET 主机的替身部分：.NET 在请求结束（或请求因未处理的异常失败）时释放该请求仍持有的
    /// Application.Lock，页面代码依赖这一点（如 HtmlBox/GetImage、Admin/ExcelImportToClass 在 Lock 与 UnLock
    /// 之间出错时）；Mono 不释放，之后所有调用 Application.Lock 的请求都会一直等到超时。
    /// 本模块在请求结束时释放本线程仍持有的锁，在 Web.config 的 httpModules 中登记。
    /// </summary>
    public class ApplicationLockModule : IHttpModule
    {
        #region IHttpModule
        /// <summary>
        /// 在请求结束时释放锁
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.EndRequest += (sender, e) => Release(((HttpApplication)sender).Application);
        }

        public void Dispose()
        {
        }
        #endregion

        #region 释放
        /// <summary>
        /// 释放本线程对 Application 的锁（Mono 的 HttpApplicationState 以 ReaderWriterLockSlim 字段 _Lock 加锁，可重入）
        /// </summary>
        public static void Release(HttpApplicationState state)
        {
            FieldInfo field = typeof(HttpApplicationState).GetField("_Lock", BindingFlags.NonPublic | BindingFlags.Instance);
            ReaderWriterLockSlim rw = field == null ? null : field.GetValue(state) as ReaderWriterLockSlim;
            while (rw != null && rw.IsWriteLockHeld)
            {
                state.UnLock();
            }
        }
        #endregion
    }
}
