/*
 * Defines the measuring modes and a control for entering how much is bought: a lesson count from a
 * drop-down, an expiry date, and options to follow the class's lessons or time. The page sets
 * view-state properties (mode, unit names, amount, class type, edit and change flags), then calls
 * DataBind. DataBind builds the lesson list when the control owns it, selects any pending value
 * and shows only the rows the mode and flags need. LessonValue may be set before the list exists,
 * because the value waits in pendingLessonValue until DataBind can select it.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN
{
    /// <summary>
    /// 计量方式：课时、时段、期（课程单位的编号与之相同）
    /// </summary>
    public enum QType
    {
        /// <summary>
        /// 按课时
        /// </summary>
        Number = 1,
        /// <summary>
        /// The Chinese-named members share values with the English ones, so either name stands for
        /// the same enum value.
        /// </summary>
        课时 = 1,

        /// <summary>
        /// 按时段（有效期）
        /// </summary>
        Time = 2,
        时段 = 2,

        /// <summary>
        /// 按期（随班级）
        /// </summary>
        Class = 3,
        期 = 3
    }
}

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 报班、异动时的计量输入：课时数、到期日、同步班级课时/时间
    /// </summary>
    public partial class QuantifiedCol : System.Web.UI.UserControl
    {
        #region 子控件
        /// <summary>
        /// 课时数
        /// </summary>
        public DropDownList colLessons;

        /// <summary>
        /// 到期日期
        /// </summary>
        public TextBox colExpiryDate;

        /// <summary>
        /// 同步班级课时
        /// </summary>
        public CheckBox colSyncClassLessons;

        /// <summary>
        /// 同步班级时间
        /// </summary>
        public CheckBox colSyncClassTime;

        /// <summary>
        /// 当前总课时
        /// </summary>
        public Label colMaxLessons;

        /// <summary>
        /// 当前有效期
        /// </summary>
        public Label colValidDate;

        /// <summary>
        /// 已上课时进度
        /// </summary>
        public Progress colProgress;

        protected Literal litUnit;
        protected HtmlTableRow trLessons;
        protected HtmlTableRow trExpiryDate;
        protected HtmlTableRow trSync;
        protected HtmlTableRow trCurrent;
        protected HtmlTableRow trProgress;
        #endregion

        /// <summary>
        /// 本次请求所设、尚未在列表中选中的课时
        /// </summary>
        private string pendingLessonValue;

        #region 属性
        /// <summary>
        /// 计量方式
        /// </summary>
        public QType UIQuantifiedType
        {
            get { return ViewState["QType"] is QType ? (QType)ViewState["QType"] : VELLEREN.QType.Number; }
            set { ViewState["QType"] = value; }
        }

        /// <summary>
        /// 计量方式（同 UIQuantifiedType）
        /// </summary>
        public QType QType
        {
            get { return UIQuantifiedType; }
            set { UIQuantifiedType = value; }
        }

        /// <summary>
        /// 课时数：所选课时，未选时为 0
        /// </summary>
        public decimal LessonValue
        {
            get
            {
                decimal d;
                // A value set earlier in this request takes priority over the list's selection, so
                // reading right after setting works even before the list is built. A missing or
                // non-numeric value reads as 0.
                string v = pendingLessonValue ?? (colLessons.SelectedItem != null ? colLessons.SelectedValue : null);
                return decimal.TryParse(v, out d) ? d : decimal.Zero;
            }
            set
            {
                // Formatting with 0.## drops trailing zeros so the text matches list values: 3.50m
                // becomes "3.5" and 2m becomes "2", like the whole-number items DataBind lists.
                string v = value.ToString("0.##");
                pendingLessonValue = v;
                SelectLessons(v);
            }
        }

        /// <summary>
        /// 到期日期（文本，空为无）
        /// </summary>
        public string DateValue
        {
            get { return colExpiryDate.Text.Trim(); }
            set { colExpiryDate.Text = value; }
        }

        /// <summary>
        /// 到期日期（同 DateValue）
        /// </summary>
        public string DataValue
        {
            get { return DateValue; }
            set { DateValue = value; }
        }

        /// <summary>
        /// 单位编号
        /// </summary>
        public int UnitID
        {
            get { return ViewState["UnitID"] is int ? (int)ViewState["UnitID"] : 0; }
            set { ViewState["UnitID"] = value; }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName
        {
            get { return ViewState["UnitName"] as string ?? ""; }
            set { ViewState["UnitName"] = value; }
        }

        /// <summary>
        /// 课程的计量单位名称（空时用 UnitName）
        /// </summary>
        public string TermUnit
        {
            get { return ViewState["TermUnit"] as string ?? ""; }
            set { ViewState["TermUnit"] = value; }
        }

        /// <summary>
        /// 购买数量
        /// </summary>
        public decimal Amount
        {
            get { return ViewState["Amount"] is decimal ? (decimal)ViewState["Amount"] : decimal.Zero; }
            set { ViewState["Amount"] = value; }
        }

        /// <summary>
        /// 班级类型：0 普通班，其它为一对一
        /// </summary>
        public int ClassType
        {
            get { return ViewState["ClassType"] is int ? (int)ViewState["ClassType"] : 0; }
            set { ViewState["ClassType"] = value; }
        }

        /// <summary>
        /// 编辑已有报班（显示当前课时、有效期与进度）
        /// </summary>
        public bool IsEdit
        {
            get { return ViewState["IsEdit"] is bool ? (bool)ViewState["IsEdit"] : false; }
            set { ViewState["IsEdit"] = value; }
        }

        /// <summary>
        /// 异动办理（不同步班级）
        /// </summary>
        public bool IsChange
        {
            get { return ViewState["IsChange"] is bool ? (bool)ViewState["IsChange"] : false; }
            set { ViewState["IsChange"] = value; }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 课时列表是否为本控件按数量列出的（页面自己填的列表不重列）
        /// </summary>
        private bool AutoItems
        {
            // An empty list counts as owned by this control. Otherwise ownership is proven only
            // when the comma-joined values equal the key saved the last time DataBind built the
            // list, so a list the page filled or changed itself is left alone.
            get { return colLessons.Items.Count == 0 || (ViewState["AutoItems"] as string) == ItemsKey(); }
        }

        private string ItemsKey()
        {
            string[] values = new string[colLessons.Items.Count];
            for (int i = 0; i < values.Length; i++) values[i] = colLessons.Items[i].Value;
            return string.Join(",", values);
        }

        /// <summary>
        /// 选中课时；页面自己填的列表中没有的值补在末尾，本控件列出的列表待 DataBind 时重列
        /// </summary>
        private void SelectLessons(string v)
        {
            ListItem li = colLessons.Items.FindByValue(v);
            if (li == null)
            {
                // On a list this control builds, a missing value is not added here; DataBind
                // rebuilds the list to include it and selects it then from pendingLessonValue.
                if (AutoItems) return;
                li = new ListItem(v);
                colLessons.Items.Add(li);
            }
            // ClearSelection comes first because a DropDownList may have only one selected item.
            colLessons.ClearSelection();
            li.Selected = true;
        }

        /// <summary>
        /// 按计量方式显示各行；课时列表由本控件列出时，列 0 到购买数量、总课时、所设课时中最大者，所设课时与购买数量带小数时也列出
        /// </summary>
        public override void DataBind()
        {
            if (AutoItems)
            {
                decimal value;
                // A null or non-numeric pending value leaves value at 0, which adds nothing beyond
                // the Amount and progress bounds.
                decimal.TryParse(pendingLessonValue, out value);
                // The list reaches the largest of amount, pending value and progress maximum.
                // Example: Amount 10, pending 12.5 and MaxNum 8 give max 12.5, so 0 through 13 are
                // listed and "12.5" is appended because it has a fraction.
                decimal max = Math.Max(Amount, Math.Max(value, Convert.ToDecimal(colProgress.MaxNum)));
                System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
                for (int i = 0; i <= (int)Math.Ceiling(max); i++)
                {
                    items.Add(i.ToString());
                }
                if (value != decimal.Truncate(value)) items.Add(value.ToString("0.##"));
                // The Amount != value test keeps a fractional amount from being listed twice when
                // it equals the pending value.
                if (Amount != decimal.Truncate(Amount) && Amount != value) items.Add(Amount.ToString("0.##"));
                // 经数据绑定列出，页面在 DataBind 前所设的 colLessons.Text 随之选中
                colLessons.DataSource = items;
                colLessons.DataBind();
                // Saving the generated values lets AutoItems recognise this list on later
                // postbacks, when the items come back from view state.
                ViewState["AutoItems"] = ItemsKey();
            }
            if (pendingLessonValue != null) SelectLessons(pendingLessonValue);
            // Cleared so that a later LessonValue read uses the list's actual selection.
            pendingLessonValue = null;

            litUnit.Text = Server.HtmlEncode(TermUnit != "" ? TermUnit : UnitName);
            // Time mode hides the lesson count.
            trLessons.Visible = UIQuantifiedType != VELLEREN.QType.Time;
            // Sync options appear only for an ordinary class (ClassType 0) and outside a change
            // transaction.
            trSync.Visible = ClassType == 0 && !IsChange;
            trCurrent.Visible = IsEdit;
            trProgress.Visible = IsEdit && colProgress.Visible;
            // The progress control shows time only in Time mode; Number and Class modes both count
            // lessons.
            colProgress.QType = UIQuantifiedType == VELLEREN.QType.Time ? VELLEREN.QType.Time : VELLEREN.QType.Number;
        }
    }

    /// <summary>
    /// 课时列表：选择改变时也引发 TextChanged，如 .NET 的列表控件（Mono 的只引发 SelectedIndexChanged）；异动页（Affairs/PostChange）据此重算退费
    /// </summary>
    public class LessonList : DropDownList
    {
        /// <summary>
        /// SelectedIndexChanged handlers run first, then TextChanged handlers, with the same event
        /// arguments.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            OnTextChanged(e);
        }
    }
}
