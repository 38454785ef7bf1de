// 替身：ASP.NET 的图表控件（System.Web.UI.DataVisualization.Charting）在 Mono 中没有，这里不重做绘图。
// 只含 001 的查询页（baseSearch、Search/Search、Report/SilverReport、EasyAnalyzer、Mobile/*/Search）用到的成员；
// Chart 是一个普通的 WebControl，把标题和各序列的数据点画成“标签 / 数值”的简单 HTML 表格，页面照样显示数据。
// 以源码编入 001（stubs/Charting）。
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    #region 枚举

    /// <summary>
    /// 图表类型（数值与原控件相同，页面以整数保存所选类型）
    /// </summary>
    public enum SeriesChartType
    {
        Point = 0,
        Bubble = 2,
        Line = 3,
        Bar = 7,
        StackedBar = 8,
        StackedBar100 = 9,
        Column = 10,
        StackedColumn = 11,
        StackedColumn100 = 12,
        Area = 13,
        StackedArea = 15,
        StackedArea100 = 16,
        Pie = 17,
        Doughnut = 18,
        Stock = 19,
        Candlestick = 20
    }

    /// <summary>
    /// 坐标轴间隔的自动方式
    /// </summary>
    public enum IntervalAutoMode
    {
        FixedCount,
        VariableCount
    }

    /// <summary>
    /// 坐标轴标签的自动调整方式
    /// </summary>
    [Flags]
    public enum LabelAutoFitStyles
    {
        None = 0,
        DecreaseFont = 2
    }

    /// <summary>
    /// X 值的类型
    /// </summary>
    public enum ChartValueType
    {
        Auto = 0
    }

    #endregion

    #region 图表元素

    /// <summary>
    /// 有名称的图表元素（序列、图例、绘图区、标题）
    /// </summary>
    public abstract class ChartNamedElement
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// 按名称查找元素的集合；名称不存在时新建一个（页面标记中可不写各元素）
    /// </summary>
    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement, new()
    {
        /// <summary>
        /// A name not yet in the collection makes this getter add and return a new element with
        /// that name. The library's indexer throws an ArgumentException instead, so a misspelt
        /// series or area name that would fail there passes silently here.
        /// </summary>
        public T this[string name]
        {
            get
            {
                foreach (T item in this)
                {
                    if (item.Name == name) return item;
                }
                T created = new T();
                created.Name = name;
                Add(created);
                return created;
            }
        }
    }

    /// <summary>
    /// 数据点
    /// </summary>
    public class DataPoint
    {
        public DataPoint()
        {
            YValues = new double[1];
        }

        public string AxisLabel { get; set; }
        public string LegendText { get; set; }
        public string LabelToolTip { get; set; }
        public double[] YValues { get; set; }
        public Color Color { get; set; }
        public int BorderWidth { get; set; }
        public bool IsValueShownAsLabel { get; set; }
    }

    /// <summary>
    /// 数据点集合
    /// </summary>
    public class DataPointCollection : Collection<DataPoint>
    {
    }

    /// <summary>
    /// 数据序列
    /// </summary>
    public class Series : ChartNamedElement
    {
        public Series()
        {
            Points = new DataPointCollection();
        }

        /// <summary>
        /// Left unset, ChartType is Point (0) here, while the library's Series defaults to Column.
        /// Code that reads the stored type back sees the difference.
        /// </summary>
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public string AxisLabel { get; set; }
        public string Label { get; set; }
        public string ToolTip { get; set; }
        public Color LabelForeColor { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public DataPointCollection Points { get; private set; }
    }

    public class SeriesCollection : ChartNamedElementCollection<Series>
    {
    }

    /// <summary>
    /// 图例
    /// </summary>
    public class Legend : ChartNamedElement
    {
        public Legend()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }
        public string DockedToChartArea { get; set; }
    }

    public class LegendCollection : ChartNamedElementCollection<Legend>
    {
    }

    /// <summary>
    /// 三维效果设置
    /// </summary>
    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
    }

    /// <summary>
    /// 坐标轴
    /// </summary>
    public class Axis
    {
        public double Interval { get; set; }
        public IntervalAutoMode IntervalAutoMode { get; set; }
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
    }

    /// <summary>
    /// 绘图区
    /// </summary>
    public class ChartArea : ChartNamedElement
    {
        public ChartArea()
        {
            Area3DStyle = new ChartArea3DStyle();
            AxisX = new Axis();
            AxisY = new Axis();
        }

        public ChartArea3DStyle Area3DStyle { get; private set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
    }

    public class ChartAreaCollection : ChartNamedElementCollection<ChartArea>
    {
    }

    /// <summary>
    /// 标题
    /// </summary>
    public class Title : ChartNamedElement
    {
        public Title()
        {
        }

        public Title(string text)
        {
            Name = text;
            Text = text;
        }

        public string Text { get; set; }
    }

    public class TitleCollection : ChartNamedElementCollection<Title>
    {
        /// <summary>
        /// 以文字新建标题并加入
        /// </summary>
        public Title Add(string text)
        {
            Title title = new Title(text);
            Add(title);
            return title;
        }
    }

    #endregion

    /// <summary>
    /// 图表控件：依次输出标题，以及每个序列一个“标签 / 数值”表格
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class Chart : WebControl
    {
        public Chart() : base(HtmlTextWriterTag.Div)
        {
            Series = new SeriesCollection();
            Legends = new LegendCollection();
            ChartAreas = new ChartAreaCollection();
            Titles = new TitleCollection();
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public SeriesCollection Series { get; private set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public LegendCollection Legends { get; private set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ChartAreaCollection ChartAreas { get; private set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TitleCollection Titles { get; private set; }

        /// <summary>
        /// Of everything a page sets, only title texts, each point's AxisLabel (or LegendText) and
        /// its first Y value reach the output. Chart type, colours, legends, chart areas, axes, 3D
        /// style and point labels or tooltips are kept but have no effect, whereas the library
        /// draws with all of them.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Title title in Titles)
            {
                if (string.IsNullOrEmpty(title.Text)) continue;
                writer.RenderBeginTag(HtmlTextWriterTag.H4);
                writer.WriteEncodedText(title.Text);
                writer.RenderEndTag();
            }
            foreach (Series series in Series)
            {
                if (series.Points.Count == 0) continue;
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "chart");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                foreach (DataPoint point in series.Points)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(point.AxisLabel ?? point.LegendText ?? "");
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(point.YValues.Length > 0 ? point.YValues[0].ToString(CultureInfo.InvariantCulture) : "");
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}
