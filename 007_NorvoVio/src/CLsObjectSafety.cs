using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace NorvoVio
{
    /// <summary>
    /// 封裝Coms eb Class
    /// </summary>
    [ComVisibleAttribute(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public class CLsObjectSafety
    {
        /// <summary>
        /// The values 1 and 2 are separate bits and can be combined with bitwise OR.
        /// </summary>
        public const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
        public const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 2;
    }
}
