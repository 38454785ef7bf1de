/*
 * Six millimetre values filled by Element.GetPhysicalMargins and Element.GetPageMargins.
 */
namespace NorvoVio
{
    /// <summary>
    /// 打印区域，共6个
    /// </summary>
    public class Margins
    {
        public float Top;
        public float Bottom;
        public float Left;
        public float Right;
        public float Width;
        public float Height;
    }
}
