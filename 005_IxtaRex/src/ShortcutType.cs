namespace IxtaRex
{
    /// <summary>
    /// 快捷方式的种类：桌面一个，开始菜单程序组中各项各一个。
    /// </summary>
    enum ShortcutType
    {
        /// <summary>
        /// 桌面快捷方式
        /// </summary>
        DesktopText,
        /// <summary>
        /// 程序组中的主程序
        /// </summary>
        ProgramsText,
        /// <summary>
        /// 更新升级
        /// </summary>
        ProgramsUpdate,
        /// <summary>
        /// 网络设置
        /// </summary>
        ProgramsNetwork,
        /// <summary>
        /// Web服务器管理
        /// </summary>
        ProgramsManger,
        /// <summary>
        /// 使用帮助
        /// </summary>
        ProgramsHelp,
        /// <summary>
        /// 卸载
        /// </summary>
        ProgramsUnInstall
    }
}
