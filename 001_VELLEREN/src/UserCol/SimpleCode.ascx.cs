/*
 * Lets a user type a short code and selects the matching entry in a list control in the same
 * naming container. Candidates come from a DataTable given as DataSource, reduced to value/text
 * pairs and kept in view state, or else from the list's own items. When the textbox text changes,
 * the code is matched in three passes from exact to contains, and the list selection moves if the
 * value is in the list. The control then raises its own TextChanged with the typed code and the
 * matched value, even when nothing matched.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 简码类型
    /// </summary>
    public enum CodeType
    {
        /// <summary>
        /// 员工
        /// </summary>
        Users = 1
    }

    /// <summary>
    /// 简码输入：输入名称（或其开头、其中一段）后在所关联的下拉列表中选中匹配项
    /// </summary>
    public partial class SimpleCode : System.Web.UI.UserControl
    {
        protected TextBox tbxCode;

        #region 属性
        /// <summary>
        /// 候选数据（含 …ID 与 …Name 列）；为空时以关联列表自身的项为候选
        /// </summary>
        public object DataSource
        {
            get { return ViewState["DataSource"]; }
            // Only the pairs are stored, not the table, so view state holds two strings per row.
            // Any value that is not a DataTable, null included, clears the candidates.
            set { ViewState["DataSource"] = value is DataTable ? Items((DataTable)value) : null; }
        }

        /// <summary>
        /// 关联下拉列表的 ID（同一命名容器内）
        /// </summary>
        public string UsersControlID
        {
            get { return ViewState["UsersControlID"] as string ?? ""; }
            set { ViewState["UsersControlID"] = value; }
        }

        /// <summary>
        /// 简码类型
        /// </summary>
        public CodeType CodeType
        {
            get { return ViewState["CodeType"] is CodeType ? (CodeType)ViewState["CodeType"] : CodeType.Users; }
            set { ViewState["CodeType"] = value; }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            tbxCode.Attributes["placeholder"] = CodeType == CodeType.Users ? "员工简码" : "简码";
        }

        /// <summary>
        /// 候选数据存为 值/文本 对
        /// </summary>
        private static Pair[] Items(DataTable dt)
        {
            DataColumn id = null, name = null;
            foreach (DataColumn c in dt.Columns)
            {
                // The first column whose name ends with ID, in any case, supplies values, and the
                // first ending with Name supplies text. Columns UserID, LoginName, TrueName use
                // UserID and LoginName. A table lacking either gives no candidates.
                if (id == null && c.ColumnName.EndsWith("ID", StringComparison.OrdinalIgnoreCase)) id = c;
                if (name == null && c.ColumnName.EndsWith("Name", StringComparison.OrdinalIgnoreCase)) name = c;
            }
            if (id == null || name == null) return new Pair[0];
            Pair[] items = new Pair[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                items[i] = new Pair(dt.Rows[i][id].ToString(), dt.Rows[i][name].ToString());
            }
            return items;
        }

        /// <summary>
        /// 先在候选数据中找，找不到再在关联列表自身的项中找（候选数据的名称列可能不是列表所显示的，如员工的登录名与姓名）
        /// </summary>
        private string Find(string code)
        {
            Pair[] items = ViewState["DataSource"] as Pair[];
            ListControl list = NamingContainer.FindControl(UsersControlID) as ListControl;
            // The list's own items are searched only when the candidates give no match. A
            // candidate match therefore wins even if its value is not in the list, and then
            // nothing is selected.
            string value = items == null ? null : Find(items, code);
            if (value == null && list != null)
            {
                items = new Pair[list.Items.Count];
                for (int i = 0; i < list.Items.Count; i++) items[i] = new Pair(list.Items[i].Value, list.Items[i].Text);
                value = Find(items, code);
            }
            return value;
        }

        /// <summary>
        /// 依次找：值（编号）或名称相同、名称以之开头、名称含有之，返回值；找不到为 null
        /// </summary>
        private static string Find(Pair[] items, string code)
        {
            // Each pass scans all items before the next, looser pass. An exact name anywhere beats
            // an earlier prefix match: with Wangli listed before Wang, code "wang" picks Wang in
            // pass 0. Names are compared ignoring case, values case-sensitively.
            for (int pass = 0; pass < 3; pass++)
            {
                foreach (Pair p in items)
                {
                    string text = (string)p.Second;
                    if (pass == 0 && (text.Equals(code, StringComparison.OrdinalIgnoreCase) || code.Equals(p.First))
                        || pass == 1 && text.StartsWith(code, StringComparison.OrdinalIgnoreCase)
                        || pass == 2 && text.IndexOf(code, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return (string)p.First;
                    }
                }
            }
            return null;
        }

        protected void tbxCode_TextChanged(object sender, EventArgs e)
        {
            string code = tbxCode.Text.Trim();
            // A blank code changes no selection and raises no event.
            if (code == "") return;
            string value = Find(code);
            ListControl list = NamingContainer.FindControl(UsersControlID) as ListControl;
            if (value != null && list != null && list.Items.FindByValue(value) != null)
            {
                list.ClearSelection();
                list.Items.FindByValue(value).Selected = true;
            }
            TextChangedEventArgs ee = new TextChangedEventArgs();
            ee.Text = code;
            ee.SelectedValue = value;
            // Raised even when value is null, so handlers must check SelectedValue.
            OnTextChanged(ee);
        }

        #region 事件
        public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

        /// <summary>
        /// 输入简码并选中后触发
        /// </summary>
        public event TextChangedEventHandler TextChanged;

        protected virtual void OnTextChanged(TextChangedEventArgs e)
        {
            if (TextChanged != null)
                TextChanged(this, e);
        }

        public class TextChangedEventArgs : System.EventArgs
        {
            /// <summary>
            /// 输入的简码
            /// </summary>
            public string Text;

            /// <summary>
            /// 选中项的值；没有匹配时为 null
            /// </summary>
            public string SelectedValue;
        }
        #endregion
    }
}
