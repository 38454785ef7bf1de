/*
 * COM interface through which a browser host checks and sets the control's safety options.
 */
using System.Runtime.InteropServices;

namespace NorvoVio
{
    /// <summary>
    /// COM的IObjectSafety接口（IE据此判断控件可安全地脚本调用与初始化）
    /// </summary>
    [ComVisible(true)]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// On an IUnknown-based interface, COM calls methods by declaration order, so these two
        /// must stay in this order.
        /// </summary>
        [PreserveSig]
        void GetInterfacceSafyOptions(int riid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        [PreserveSig]
        void SetInterfaceSafetyOptions(int riid, int dwOptionsSetMask, int dwEnabledOptions);
    }
}
