namespace CyvaTor.Properties
{
    /// <summary>
    /// 强类型资源类（Resources.resx）
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        /// <summary>
        /// 返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("CyvaTor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 解压 .rar 的 Rar.exe（Mono 下为 stubs/Rar 的替身）
        /// </summary>
        internal static byte[] Rar
        {
            get
            {
                return (byte[])ResourceManager.GetObject("Rar");
            }
        }
    }
}
