/*
 * Maps chart item indexes to a fixed palette of twelve colours and wraps around, so every index
 * gets a colour.
 */
using System.Drawing;

namespace NorvoVio
{
    /// <summary>
    /// 绘图用的工具方法
    /// </summary>
    public class Tools
    {
        private static readonly Color[] colors = new Color[]
        {
            Color.FromArgb(79, 129, 189), Color.FromArgb(192, 80, 77), Color.FromArgb(155, 187, 89),
            Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70),
            Color.FromArgb(44, 77, 117), Color.FromArgb(119, 44, 42), Color.FromArgb(95, 117, 48),
            Color.FromArgb(77, 59, 98), Color.FromArgb(39, 106, 124), Color.FromArgb(182, 87, 8)
        };

        /// <summary>
        /// 图表第itemIndex项的颜色，项数多于调色板时循环使用
        /// </summary>
        public static Color GetColor(int itemIndex)
        {
            if (itemIndex < 0)
                itemIndex = -itemIndex;
            // Example: index 13 gives 13 % 12 = 1, the second colour; index -1 is mirrored to 1
            // and gives the same colour.
            return colors[itemIndex % colors.Length];
        }
    }
}
