/*
 * Edits an existing report data set or creates a new one; edit mode applies whenever the DataSetID
 * query value is present. On first load in edit mode, the name, parameter selections, content and
 * remark are filled from the database. Stored content shorter than 10 characters is replaced by
 * ReportClass.GetDataSet. Saving updates or inserts the record with filtered content and, in edit
 * mode, also hands the raw content to ReportClass.SaveDataSet. The restore button only loads a
 * downloaded default into the editor and never saves it.
 */
using System;
using System.Data;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN.Report
{
    /// <summary>
    /// 数据集编辑模块
    /// </summary>
    public partial class PostDataSet : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            #region 判定是否某个权限集
            CallPurviewGroup(PurviewGroup.行政管理权限);
            #endregion
            #region 判定是否某个权限集
            CallPurview(Purviews.行政_报表开发者_数据集);
            #endregion
            if (!Page.IsPostBack)
            {
                #region  自定义代码分割处理,需要请删除

                if (!string.IsNullOrEmpty(Request.QueryString["DataSetID"]))
                {
                    labTitle.Text = "编辑数据集";
                    DataTable dt = db.ReportDataSet.GetDataSet(int.Parse(Request.QueryString["DataSetID"]));
                    if (dt.Rows.Count > 0)
                    {
                        tbxDataSetName.Text = dt.Rows[0]["DataSetName"].ToString();
                        swq.Web.Selected(ddlParamName, dt.Rows[0]["ParamName"]);
                        swq.Web.Selected(ddlParamType, dt.Rows[0]["ParamType"]);
                        string content = dt.Rows[0]["Content"].ToString();
                        // For example, empty content or "select" (6 characters) is replaced by the
                        // ReportClass copy for the same ID.
                        if (string.IsNullOrEmpty(content) || content.Length < 10)
                        {
                            content = ReportClass.GetDataSet(int.Parse(Request.QueryString["DataSetID"]));
                        }
                        tbxContent.Text = content;
                        tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    }
                }
                #endregion
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            #region 自动代码分割处理,需要请删除
            if (!string.IsNullOrEmpty(Request.QueryString["DataSetID"]))//编辑模式
            {
                // The database gets the trimmed text after filterFormatSymbol, while SaveDataSet
                // below receives the untrimmed, unfiltered editor text.
                db.ReportDataSet.UpdateDataSetTran(tbxDataSetName.Text, ddlParamName.SelectedValue, int.Parse(ddlParamType.SelectedValue), swq.Tools.filterFormatSymbol(tbxContent.Text.Trim(), true), tbxRemark.Text, 1, int.Parse(Request.QueryString["DataSetID"]));
                #region 保存数据集
                ReportClass.SaveDataSet(int.Parse(Request.QueryString["DataSetID"]), tbxContent.Text);
                #endregion
            }
            else
            {
                db.ReportDataSet.InsertDataSetTran(tbxDataSetName.Text, ddlParamName.SelectedValue, int.Parse(ddlParamType.SelectedValue), swq.Tools.filterFormatSymbol(tbxContent.Text.Trim(), true), tbxRemark.Text, 1);
            }
            #endregion
            // action=small ends with a script message instead of navigating away through
            // swq.Web.Goto.
            if (Request.QueryString["action"] == "small")
            {
                Message.Show("保存成功！", MessageMode.Script);
                return;
            }
            swq.Web.Goto();
        }
        /// <summary>
        /// 恢复默认数据集
        /// </summary>
        protected void btnRestoreDef_Click(object sender, EventArgs e)
        {
            #region 恢复原始数据集，需要时请删除
            if (!string.IsNullOrEmpty(Request.QueryString["DataSetID"]))//编辑模式
            {
                // The query string carries swq.SoftName, the version values, Chl.MacCode and the
                // data set ID from the page's query.
                string url = string.Format("http://service.example:3366/defaultset/downfile.ashx?action=dataset&softname={0}&mv={1}&vt={2}&mac={3}&id={4}&v={5}", new object[] { swq.SoftName, swq.MajorVersion, swq.VersionTypeID, Chl.MacCode, Request.QueryString["DataSetID"], swq.Version });
                System.Net.WebClient client = new System.Net.WebClient();
                client.Encoding = System.Text.Encoding.GetEncoding("utf-8");
                string content = client.DownloadString(new Uri(url));//桥连接默认数据集
                client.Dispose();
                // A body starting with "error:" is a failure, and the rest of it is shown; any
                // other body is taken as the data set text.
                if (content.StartsWith("error:"))
                {
                    Message.Show("恢复失败：" + content.Replace("error:", ""), MessageMode.Script);
                }
                else
                {
                    // Only the editor changes here; nothing is stored until the form is posted.
                    tbxContent.Text = content.Trim();//加载数据集到编辑框中
                    Message.Show("恢复成功，新的报表内容已载入到编辑框，如果您想撤销请不要点击保存或提交。", MessageMode.Script);
                }
            }
            #endregion
        }
    }
}
