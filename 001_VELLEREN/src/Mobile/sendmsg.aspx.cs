/*
 * Sends notices to a set of students from a mobile page. On the first request, Page_Load filters
 * the enabled remind types by the action parameter, loads the article list and finds the
 * recipients from the query string or a saved search. It then writes them to a temp file named by
 * data_temp_filename. Postbacks and btnPost_Click read that file back, so the recipient list stays
 * fixed between requests. btnPost_Click stores a message record for template types and then queues
 * the notice for every recipient through swq.SystemMsg.Send_PublicAnn.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN;
using VELLEREN.Kernel;
namespace VELLEREN.Mobile
{
    public partial class sendmsg : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            swq.JScript.regRemindJS();
            if (!this.IsPostBack)
            {
                // Only rows with LockState = 1 are offered. The action attend adds the stuclass
                // and attend types to ann, stuclass adds stuclass, and any other or missing action
                // gives ann alone.
                DataTable dtRemind = swq.Cache.GetWXRemind();
                if (Request.QueryString["action"] != null)
                {
                    switch (Request.QueryString["action"])
                    {
                        case "attend":
                            dtRemind.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann','stuclass','attend')";
                            break;
                        case "stuclass":
                            dtRemind.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann','stuclass')";
                            break;
                        default:
                            dtRemind.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann')";
                            break;
                    }
                }
                else
                {
                    dtRemind.DefaultView.RowFilter = "LockState = 1 and RemindType in('ann')";
                }

                // rblMsgType is a drop-down list whose value is the RemindID that btnPost_Click
                // parses.
                this.rblMsgType.DataSource = dtRemind.DefaultView;
                this.rblMsgType.DataTextField = "RemindName";
                this.rblMsgType.DataValueField = "RemindID";
                this.rblMsgType.DataBind();

                this.ddlArticle.DataSource = swq.Cache.Fill(db.wx_Article.GetArticle(0, UserInfo.UserID), "请选择图文");
                this.ddlArticle.DataTextField = "ArticleName";
                this.ddlArticle.DataValueField = "ArticleID";
                this.ddlArticle.DataBind();

                DataTable dt = null;
                // With action attend, recipients come from StuClassID and LessonTimeID, which must
                // be an integer. Otherwise StudentID is checked, then StuClassID, which replaces
                // the StudentID result when both are given.
                if (Request.QueryString["action"] != null && Request.QueryString["action"] == "attend")
                {
                    dt = db.Student.GetClassStudents(Request["StuClassID"], int.Parse(Request.QueryString["LessonTimeID"]));
                }
                else
                {
                    if (!string.IsNullOrEmpty(Request["StudentID"]))
                    {
                        dt = db.SMSDataSet.GetStudents(Request["StudentID"]);
                    }
                    if (!string.IsNullOrEmpty(Request["StuClassID"]))
                    {
                        dt = db.Student.GetClassStudents(Request["StuClassID"]);
                    }
                }

                // With no source in the query, the session entry Search plus swq.Partition names a
                // file whose content is passed to GetStudents. The entry is then cleared, so a
                // saved search is used only once.
                if (dt == null)//批量搜索
                {
                    if (Session["Search" + swq.Partition] != null)
                    {
                        string file = (string)Session["Search" + swq.Partition];
                        string str = Data2File.ReadFile(file);
                        dt = db.SMSDataSet.GetStudents(str);
                        Session["Search" + swq.Partition] = null;
                    }
                    else
                    {
                        Message.Show("缺少参数！");
                    }
                }

                // The DataSet is written to the temp file before binding, and postbacks rebind
                // from that file instead of querying again.
                if (dt != null)
                {
                    Data2File.Write(dt.DataSet, this.data_temp_filename);
                    this.repStudents.DataSource = dt;
                    this.repStudents.DataBind();
                }
            }
            else
            {
                this.repStudents.DataSource = Data2File.Read(this.data_temp_filename).Tables[0];
                this.repStudents.DataBind();
            }

            weixinJSSDK.RegConfig();
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            // A message type is the only required input.
            if (this.rblMsgType.SelectedItem == null)
            {
                msg.Add("请选择消息类型。");
            }

            if (msg.CallValidate())
            {
                DataSet ds = Data2File.Read(this.data_temp_filename);
                DataTable dt = ds.Tables[0];

                int remindid = int.Parse(this.rblMsgType.SelectedValue);

                int messageid = 0;

                // A Details value above 0 marks a template message. Only then is a wx_Msgs record
                // inserted and its ID passed on; otherwise messageid stays 0.
                int isremindwx = pi.db.getInt("select Details from wx_Remind where remindid=" + remindid);
                if (isremindwx > 0)//如果 是模板消息
                {
                    string messageContent = weixinAPI.Template.GetMsgText(remindid, true, this.tbxKeyword1Coder.Text, this.tbxKeyword2Coder.Text, this.tbxKeyword3Coder.Text, this.tbxKeyword4Coder.Text, this.tbxKeyword5Coder.Text);

                    StringID sd = new StringID();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The cast needs StudentID to be stored as int in the temp file's table.
                        sd.Items.Add((int)dr["StudentID"]);
                    }
                    int classid = 0;
                    string classname = "";
                    // classid and the class name come from the classid query value when it is
                    // present; otherwise they stay 0 and empty.
                    if (!string .IsNullOrEmpty (Request.QueryString["classid"]))
                    {
                        classid = swq.Tools.GetInt(Request.QueryString["classid"]);
                        classname = db.GetValue("Class", "ClassName", "ClassID", classid).ToString();
                    }

                    //消息添加，用于消息管理的
                    messageid = db.wx_Msgs.InsertMsgsTran(this.rblMsgType.SelectedItem.Text
                        , messageContent
                        , classid, classname, cDateTime.Now.ToString(), sd.Ids, 1
                        , swq.Tools.GetInt(rblMsgType.SelectedValue), swq.Tools.GetInt(Request.QueryString["lessontimeid"])
                        , swq.Tools.GetInt(hfdArticleType.Value), tbxArticleContent.Text.Trim(), new StringArr(hfdArticleImages.Value).Ids, hfdVoiceID.Value //保存图文或者图片或者音乐进表
                        , swq.Tools.GetInt(ddlArticle.SelectedValue)
                        , "", 0, UserInfo.SchoolID, UserInfo.UserID);
                }

                {
                    int remind = int.Parse(this.rblMsgType.SelectedValue);
                    // This runs for template and plain types alike. The count shown afterwards is
                    // the number of rows in the temp file.
                    swq.SystemMsg.Send_PublicAnn(dt, remind,
                        this.tbxKeyword1Coder.Text.Trim(), this.tbxKeyword2Coder.Text.Trim()
                        , this.tbxKeyword3Coder.Text.Trim(), this.tbxKeyword4Coder.Text.Trim()
                        , this.tbxKeyword5Coder.Text.Trim(), this.tbxArticleContent.Text.Trim()
                        , swq.Tools.GetInt(Request.QueryString["classid"]), UserInfo.SchoolID, UserInfo.UserID
                        , messageid, false);
                }

                Message.Show("成功提交" + dt.Rows.Count + "条消息进入队列。", true);
            }
        }

        /// <summary>
        /// The GUID is created on first access and kept in ViewState, so one page instance keeps
        /// the same file across postbacks while other page loads get their own. For example, user
        /// 12 gets ds_wx_send_12_, then 32 hex digits, then .tmp.
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                if (this.ViewState["data_temp_key"] == null)
                {
                    this.ViewState["data_temp_key"] = Guid.NewGuid().ToString("N");
                }
                return string.Format("ds_wx_send_{0}_{1}.tmp", this.UserInfo.UserID, this.ViewState["data_temp_key"]);
            }
        }
    }
}
