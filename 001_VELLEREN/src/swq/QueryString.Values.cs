/*
 * Reads a query-string parameter and wraps it as a StringID of IDs.
 */
namespace VELLEREN
{
    public partial class QueryString
    {
        /// <summary>
        /// 以逗号分隔的编号参数
        /// </summary>
        public StringID GetValues(string name)
        {
            return new StringID(GetValue(name));
        }
    }
}
