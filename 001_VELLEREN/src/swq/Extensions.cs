namespace VELLEREN
{
    /// <summary>
    /// 数据值的扩展方法（如 dr["Price"].GetDecimal()）
    /// </summary>
    public static class DataExtensions
    {
        /// <summary>
        /// 数据值转为 decimal；空值（null、DBNull）时为 0
        /// </summary>
        public static decimal GetDecimal(this object value)
        {
            return swq.Data.GetDecimal(value);
        }
    }
}
