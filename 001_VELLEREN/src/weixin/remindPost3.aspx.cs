/*
 * Builds a form that creates a new reminder record or edits an existing one, picked by whether the
 * query string carries remindID. On first load it fills the article and template lists, then
 * either sets defaults or reads the stored row and spreads its columns over the controls,
 * unpacking each "$"-joined keyword column through wxTools.GetKeyword. The template choice decides
 * whether the keyword name, data type and number controls are locked to cached template values or
 * left editable: SetState does this on load and ddlTemplates_SelectedIndexChanged does it on
 * postback. BindRemark shows the placeholder variables returned by GetFieldRemark, and
 * btnPost_Click packs the fields back into "$"-joined strings, inserts or updates, drops the
 * "caWXRemind" cache entry, logs and redirects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using static VELLEREN.swq;
using static VELLEREN.db;

namespace VELLEREN.weixin
{
    public partial class remindPost3 : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission call comes before any data is read or bound, so the check runs ahead
            // of everything else on the page.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            JScript.RegPath();

            if (!IsPostBack)
            {
                ddlArticle.DataSource = swq.Cache.Fill(wx_Article.GetArticle(0, UserInfo.UserID), " ");
                ddlArticle.DataTextField = "ArticleName";
                ddlArticle.DataValueField = "ArticleID";
                ddlArticle.DataBind();

                // The dictionary is keyed by template ID, which is how template_id and
                // ddlTemplates' values are looked up later. A special "error" key signals that
                // fetching failed, and its Errmsg is shown instead of filling the list.
                Dictionary<string, TemplateClass> dicTemplates = swq.Cache.GetWXTemplate();
                if (dicTemplates.ContainsKey("error"))
                {
                    labError.Text = "获取模板失败：" + dicTemplates["error"].Errmsg;
                }
                else
                {
                    // A blank first item with an empty value lets the user pick no template.
                    // ddlTemplates_SelectedIndexChanged treats "" as "clear and unlock the keyword
                    // fields".
                    ddlTemplates.Items.Add(new ListItem("", ""));

                    foreach (string k in dicTemplates.Keys)
                    {
                        TemplateClass tc = dicTemplates[k];
                        // Only templates with TemplateType of zero or more are offered; negative
                        // types stay in the cache but never appear in the list.
                        if(tc.TemplateType >=0)
                            ddlTemplates.Items.Add(new ListItem(tc.Title, tc.TemplateID));
                    }
                }

                // No remindID means a new record. The event row is hidden, lock state and details
                // are preselected with 1, and the variable list is built from the remind type that
                // is initially selected.
                if (string.IsNullOrEmpty(Request.QueryString["remindID"]))
                {
                    trEvent.Visible = false;
                    swq.Web.Selected(ddlLockState, 1);
                    swq.Web.Selected(ddlDetails, 1);
                    BindRemark();                    
                }
                else
                {
                    //取提醒对象
                    int remindID = int.Parse(Request.QueryString["remindID"]);
                    // IDs 1 to 100 keep their name read-only; from 101 up the name can be edited.
                    // int.Parse throws on a non-numeric remindID.
                    if (remindID < 101)
                    {
                        tbxRemindName.Enabled = false;
                    }

                    // Rows[0] is read without a row count check, so the ID must match a stored
                    // row. The (int) casts below also need LockState, Details, StartDays,
                    // MaxRemindCount and sms to be non-null integers, or the cast throws.
                    DataTable dt = wx_Remind.GetRemind(int.Parse(Request.QueryString["remindID"]));
                    int dtRemindID = (int)dt.Rows[0]["RemindID"];
                    tbxRemindName.Text = dt.Rows[0]["RemindName"].ToString();
                    tbxContent.Text = dt.Rows[0]["Content"].ToString();
                    string RemindType = dt.Rows[0]["RemindType"].ToString();
                    string template_id = dt.Rows[0]["template_id"].ToString();
                    int dtLockState = (int)dt.Rows[0]["LockState"];
                    int dtDetails = (int)dt.Rows[0]["Details"];
                    swq.Web.Selected(ddlRemindType, RemindType);
                    swq.Web.Selected(ddlLockState, dtLockState);
                    swq.Web.Selected(ddlDetails, dtDetails);
                    // firstDATA and remarkDATA use the same "$"-joined layout that btnPost_Click
                    // writes, so GetKeyword splits them into Coder, Color and the other parts.
                    wxTools.Keyword keyFirst = wxTools.GetKeyword(dt.Rows[0]["firstDATA"]);
                    wxTools.Keyword keyRemark = wxTools.GetKeyword(dt.Rows[0]["remarkDATA"]);


                    // These locals refer to the same panel controls, so setting Visible on them
                    // hides the page's panels directly.
                    Panel panStartDays1 = panStartDays;
                    Panel panHours1 = panHours;
                    Panel panTimes1 = panTimes;
                    Panel panMaxCount1 = panMaxCount;
                    Panel panSMS1 = panSMS;

                    int StartDays = (int)dt.Rows[0]["StartDays"];
                    string RemindTime = dt.Rows[0]["RemindTime"].ToString();
                    // The default of two "0" parts means an empty RemindTime still gives two
                    // entries for the switch below. "8:30" becomes ["8","30"], and "9-18" becomes
                    // ["9","18"]. If both separators occur, the '-' split runs second and wins. A
                    // value with neither separator leaves the defaults.
                    string[] arrTimes = {"0","0"};
                    if (!string.IsNullOrEmpty(RemindTime))
                    {
                        if (RemindTime.Contains(":"))
                        {
                            arrTimes = RemindTime.Split(':');
                        }
                        if (RemindTime.Contains("-"))
                        {
                            arrTimes = RemindTime.Split('-');
                        }
                    }
                    swq.Web.Selected(ddlMaxCount, dt.Rows[0]["MaxRemindCount"]);
                    // Any non-zero sms value counts as checked.
                    cbxSMS.Checked = (int)dt.Rows[0]["sms"]==0?false:true;
                    // The switch uses the row's own RemindID, not the query string value, to
                    // decide which schedule controls apply. IDs other than 10, 11 and 12 get no
                    // schedule controls at all.
                    switch (dtRemindID)
                    {
                        // The time is stored as "hour:minute" (for example "7:45" gives hour 7 and
                        // minute 45). Start days, the hour range and max count do not apply to
                        // this ID.
                        case 10://课前提醒
                            swq.Web.Selected(ddlHour, arrTimes[0]);
                            swq.Web.Selected(ddlMin, arrTimes[1]);
                            panStartDays1.Visible = false;
                            panHours1.Visible = false;
                            panMaxCount1.Visible = false;
                            break;
                        // Same "hour:minute" time as case 10, plus the stored StartDays offset.
                        // Only the hour range and max count panels are hidden.
                        case 11://班级提醒
                            swq.Web.Selected(ddlStartDays, StartDays);
                            swq.Web.Selected(ddlHour, arrTimes[0]);
                            swq.Web.Selected(ddlMin, arrTimes[1]);
                            panHours1.Visible = false;
                            panMaxCount1.Visible = false;
                            break;
                        // Here the two parts are a start and an end hour, matching the "start-end"
                        // string btnPost_Click builds when remindID is 12. "8-20" selects 8 in
                        // ddlHS and 20 in ddlHE.
                        case 12://行为提醒
                            swq.Web.Selected(ddlHS, arrTimes[0]);
                            swq.Web.Selected(ddlHE, arrTimes[1]);
                            panStartDays1.Visible = false;
                            panTimes1.Visible = false;
                            panMaxCount1.Visible = false;
                            break;
                        // All schedule panels, the SMS panel and the event row are hidden, and SMS
                        // is unchecked. A later save therefore writes sms as 0 for these IDs.
                        default:
                            panStartDays1.Visible = false;
                            panHours1.Visible = false;
                            panTimes1.Visible = false;
                            panMaxCount1.Visible = false;
                            cbxSMS.Checked = false;
                            panSMS1.Visible = false;
                            trEvent.Visible = false;
                            break;
                    }
                    
                    tbxTemplateID.Text = template_id;

                    tbxFirst.Text = keyFirst.Coder;
                    tbxFirstColor.Text = keyFirst.Color;
                    // ColorTranslator.FromHtml turns the stored color text into the box's
                    // background swatch. An empty string yields Color.Empty; text it cannot parse
                    // throws.
                    tbxFirstColor.BackColor = ColorTranslator.FromHtml(keyFirst.Color);
                    tbxRemark.Text = keyRemark.Coder;
                    tbxRemarkColor.Text = keyRemark.Color;
                    tbxRemarkColor.BackColor = ColorTranslator.FromHtml(keyRemark.Color);

                    // The five keyword columns use the layout Coder$Color$Name$DataType$Num,
                    // written that way by btnPost_Click.
                    wxTools.Keyword key1 = wxTools.GetKeyword(dt.Rows[0]["Keyword1"]);
                    wxTools.Keyword key2 = wxTools.GetKeyword(dt.Rows[0]["Keyword2"]);
                    wxTools.Keyword key3 = wxTools.GetKeyword(dt.Rows[0]["Keyword3"]);
                    wxTools.Keyword key4 = wxTools.GetKeyword(dt.Rows[0]["Keyword4"]);
                    wxTools.Keyword key5 = wxTools.GetKeyword(dt.Rows[0]["Keyword5"]);

                    tbxKeyword1Coder.Text = key1.Coder;
                    tbxKeyword2Coder.Text = key2.Coder;
                    tbxKeyword3Coder.Text = key3.Coder;
                    tbxKeyword4Coder.Text = key4.Coder;
                    tbxKeyword5Coder.Text = key5.Coder;

                    tbxKeyword1Color.Text = key1.Color;
                    tbxKeyword2Color.Text = key2.Color;
                    tbxKeyword3Color.Text = key3.Color;
                    tbxKeyword4Color.Text = key4.Color;
                    tbxKeyword5Color.Text = key5.Color;

                    tbxKeyword1Name.Text = key1.Word;
                    tbxKeyword2Name.Text = key2.Word;
                    tbxKeyword3Name.Text = key3.Word;
                    tbxKeyword4Name.Text = key4.Word;
                    tbxKeyword5Name.Text = key5.Word;

                    tbxKeyword1Color.BackColor = ColorTranslator.FromHtml(key1.Color);
                    tbxKeyword2Color.BackColor = ColorTranslator.FromHtml(key2.Color);
                    tbxKeyword3Color.BackColor = ColorTranslator.FromHtml(key3.Color);
                    tbxKeyword4Color.BackColor = ColorTranslator.FromHtml(key4.Color);
                    tbxKeyword5Color.BackColor = ColorTranslator.FromHtml(key5.Color);

                    swq.Web.Selected(ddlDataType1, key1.DataType);
                    swq.Web.Selected(ddlDataType2, key2.DataType);
                    swq.Web.Selected(ddlDataType3, key3.DataType);
                    swq.Web.Selected(ddlDataType4, key4.DataType);
                    swq.Web.Selected(ddlDataType5, key5.DataType);

                    swq.Web.Selected(ddlNum1, key1.Num);
                    swq.Web.Selected(ddlNum2, key2.Num);
                    swq.Web.Selected(ddlNum3, key3.Num);
                    swq.Web.Selected(ddlNum4, key4.Num);
                    swq.Web.Selected(ddlNum5, key5.Num);


                    swq.Web.Selected(ddlTemplates, template_id);


                    // If the first two stored keyword names are both empty and the stored template
                    // is still in the cache, the template ID and all five names are taken from the
                    // cached template definition.
                    if (string.IsNullOrEmpty(key1.Word) && string.IsNullOrEmpty(key2.Word))
                    {
                        if (dicTemplates.ContainsKey(template_id))
                        {
                            TemplateClass tc = dicTemplates[template_id];
                            tbxTemplateID.Text = tc.TemplateID;

                            tbxKeyword1Name.Text = tc.Key1.Name;
                            tbxKeyword2Name.Text = tc.Key2.Name;
                            tbxKeyword3Name.Text = tc.Key3.Name;
                            tbxKeyword4Name.Text = tc.Key4.Name;
                            tbxKeyword5Name.Text = tc.Key5.Name; 
                            
                        }
                    }
                    
                    // SetState runs after the template is selected and the names are filled, so
                    // the lock state matches what picking that template would produce. BindRemark
                    // runs after ddlRemindType was set from the row, so it sees the stored type.
                    SetState(template_id);
                    BindRemark();

                    swq.Web.Selected(ddlArticle, dt.Rows[0]["ArticleID"]);

                }
            }
        }

        /// <summary>
        /// 选取提醒对象后获得可使用数据
        /// </summary>
        private void BindRemark()
        {
            // Builds the variable help from the currently selected remind type and writes it to
            // labCoder and tbxCoder. It is called on first load and whenever the type changes.
            string value = "";
            string rt = ddlRemindType.SelectedValue;
            // "event" and "active" take their variable list from the reminder ID, so these
            // branches need remindID in the query string. The type list is then locked so it
            // cannot be changed.
            if (rt == "event" || rt == "active")
            {
                int remindId = int.Parse(Request.QueryString["remindID"]);
                value = GetFieldRemark(remindId);
                labCoder.Text = value;
                ddlRemindType.Enabled = false;
            }
            else
            {
                // Other types look up their variables by the type string itself. Items at index 3
                // and 4 are disabled so they cannot be picked here, which requires the list to
                // have at least five items.
                value = GetFieldRemark(rt);
                labCoder.Text = value;
                ddlRemindType.Items[3].Enabled = false;
                ddlRemindType.Items[4].Enabled = false;

            }

            tbxCoder.Text = "";
            //填充数据项
            string[] hrefs = value.Split(new char[] { '，' });
            foreach (string s in hrefs)
            {
                tbxCoder.Text += s + "\n";
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Nothing is saved unless ms.CallValidate() returns true.
            Message ms = new Message();
            if (ms.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["remindID"]))
                {
                    // Each keyword is packed as Coder$Color$Name$DataType$Num, which Page_Load
                    // unpacks with GetKeyword. Coder "{姓名}", color "#FF0000", name "姓名" and empty
                    // selections give "{姓名}$#FF0000$姓名$$". The first line has an empty third part
                    // and the remark's third part is fixed to 备注. A "$" typed into any field adds
                    // an extra part. The insert carries no schedule, SMS or max count values.
                    wx_Remind.Insertwx_RemindTran(tbxRemindName.Text.Trim(), ddlRemindType.SelectedValue
                        , tbxTemplateID.Text.Trim(), tbxFirst.Text.Trim() + "$" + tbxFirstColor.Text.Trim() + "$" ?? ""
                        , tbxRemark.Text.Trim() + "$" + tbxRemarkColor.Text.Trim() + "$备注"
                        , tbxKeyword1Coder.Text.Trim() + "$" + tbxKeyword1Color.Text.Trim() + "$" + tbxKeyword1Name.Text.Trim() + "$" + ddlDataType1.SelectedValue.Trim() + "$" + ddlNum1.SelectedValue.Trim()
                        , tbxKeyword2Coder.Text.Trim() + "$" + tbxKeyword2Color.Text.Trim() + "$" + tbxKeyword2Name.Text.Trim() + "$" + ddlDataType2.SelectedValue.Trim() + "$" + ddlNum2.SelectedValue.Trim()
                        , tbxKeyword3Coder.Text.Trim() + "$" + tbxKeyword3Color.Text.Trim() + "$" + tbxKeyword3Name.Text.Trim() + "$" + ddlDataType3.SelectedValue.Trim() + "$" + ddlNum3.SelectedValue.Trim()
                        , tbxKeyword4Coder.Text.Trim() + "$" + tbxKeyword4Color.Text.Trim() + "$" + tbxKeyword4Name.Text.Trim() + "$" + ddlDataType4.SelectedValue.Trim() + "$" + ddlNum4.SelectedValue.Trim()
                        , tbxKeyword5Coder.Text.Trim() + "$" + tbxKeyword5Color.Text.Trim() + "$" + tbxKeyword5Name.Text.Trim() + "$" + ddlDataType5.SelectedValue.Trim() + "$" + ddlNum5.SelectedValue.Trim()
                        , ""
                        , int.Parse(ddlDetails.SelectedValue), tbxContent.Text.Trim()
                        , int.Parse(ddlArticle.SelectedValue), int.Parse(ddlLockState.SelectedItem.Value) );

                    // The cached reminder data is removed after the write, so the next read
                    // reloads it from storage.
                    swq.Cache.RemoveCache("caWXRemind");
                    swq.Web.InsertSysLog(UserEvent.Add);
                    swq.Web.Goto();
                }
                else
                {
                    // HttpRequest.QueryString matches keys case-insensitively, so "RemindID" reads
                    // the same value that the other branches read as "remindID".
                    int remindID = int.Parse(Request.QueryString["RemindID"]);
                    // The first update writes the text, template and keyword fields in the same
                    // "$" layout as the insert. The second update call below writes the schedule
                    // fields.
                    wx_Remind.UpdateRemindTran(tbxRemindName.Text.Trim(), ddlRemindType.SelectedValue
                        , tbxTemplateID.Text.Trim(), tbxFirst.Text.Trim() + "$" + tbxFirstColor.Text.Trim() + "$" ?? ""
                        , tbxRemark.Text.Trim() + "$" + tbxRemarkColor.Text.Trim() + "$备注"
                        , tbxKeyword1Coder.Text.Trim() + "$" + tbxKeyword1Color.Text.Trim() + "$" + tbxKeyword1Name.Text.Trim() + "$" + ddlDataType1.SelectedValue.Trim() + "$" + ddlNum1.SelectedValue.Trim()
                        , tbxKeyword2Coder.Text.Trim() + "$" + tbxKeyword2Color.Text.Trim() + "$" + tbxKeyword2Name.Text.Trim() + "$" + ddlDataType2.SelectedValue.Trim() + "$" + ddlNum2.SelectedValue.Trim()
                        , tbxKeyword3Coder.Text.Trim() + "$" + tbxKeyword3Color.Text.Trim() + "$" + tbxKeyword3Name.Text.Trim() + "$" + ddlDataType3.SelectedValue.Trim() + "$" + ddlNum3.SelectedValue.Trim()
                        , tbxKeyword4Coder.Text.Trim() + "$" + tbxKeyword4Color.Text.Trim() + "$" + tbxKeyword4Name.Text.Trim() + "$" + ddlDataType4.SelectedValue.Trim() + "$" + ddlNum4.SelectedValue.Trim()
                        , tbxKeyword5Coder.Text.Trim() + "$" + tbxKeyword5Color.Text.Trim() + "$" + tbxKeyword5Name.Text.Trim() + "$" + ddlDataType5.SelectedValue.Trim() + "$" + ddlNum5.SelectedValue.Trim()
                        , ""
                        , int.Parse(ddlDetails.SelectedValue), tbxContent.Text.Trim()
                        , int.Parse(ddlArticle.SelectedValue), remindID);

                    //周期和几点
                    string times = "";
                    // The schedule string must match the parsing in Page_Load. ID 12 stores
                    // "startHour-endHour" (for example "8-20"), and every other ID stores
                    // "hour:minute" (for example "8:30"). Hidden panels still post their dropdown
                    // values, so those values are written too.
                    int maxCount = int.Parse(ddlMaxCount.SelectedValue);
                    if (remindID == 12)
                    {
                        times = ddlHS.SelectedValue + "-" + ddlHE.SelectedValue;
                    }
                    else
                    {
                        times = ddlHour.SelectedValue + ":" + ddlMin.SelectedValue;
                    }
                    // Writes the schedule string, template ID, start days, max count, SMS as 1 or
                    // 0, and lock state for this reminder.
                    bool b = wx_Remind.UpdateRemindTran(0, times, 0,
                        tbxTemplateID.Text, int.Parse(ddlStartDays.SelectedValue),
                        0, "", maxCount, cbxSMS.Checked?1:0, int.Parse(ddlLockState.SelectedItem.Value), remindID );


                    swq.Cache.RemoveCache("caWXRemind");
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }

            }

                
        }


        /// <summary>
        /// 根据RemindID取得数据域
        /// </summary>
        /// <param name="rid"></param>
        /// <returns></returns>
        public string GetFieldRemark(int rid)
        {
            // Maps a reminder ID to its variable help text. Most IDs load a WXDataField of one
            // DataType and return its FiledRemark. IDs 10 and 12 return a fixed list of student
            // and balance variables. Any ID not listed returns "", so BindRemark shows an empty
            // help list.
            switch (rid)
            {
                // IDs 1 and 101 to 103 share the attendance fields with ID 2.
                case 1:
                case 101:
                case 102:
                case 103:
                    WXDataField da1 = new WXDataField();
                    da1.Load(WXDataField.DataType.Attend, 0);
                    return da1.FiledRemark;
                case 2:
                    WXDataField da2 = new WXDataField();
                    da2.Load(WXDataField.DataType.Attend, 0);
                    return da2.FiledRemark;
                case 3:
                    WXDataField da3 = new WXDataField();
                    da3.Load(WXDataField.DataType.Student, 0);
                    return da3.FiledRemark;
                case 4:
                    WXDataField da4 = new WXDataField();
                    da4.Load(WXDataField.DataType.StuClass, 0);
                    return da4.FiledRemark;
                case 5:
                    WXDataField da5 = new WXDataField();
                    da5.Load(WXDataField.DataType.Payment, 0);
                    return da5.FiledRemark;
                case 6:
                    WXDataField da6 = new WXDataField();
                    da6.Load(WXDataField.DataType.Bill, 0);
                    return da6.FiledRemark;
                case 7:
                    WXDataField da7 = new WXDataField();
                    da7.Load(WXDataField.DataType.HomeWork, 0);
                    return da7.FiledRemark;
                case 8:
                    WXDataField da8 = new WXDataField();
                    da8.Load(WXDataField.DataType.Holiday, 0);
                    return da8.FiledRemark;
                case 9:
                    WXDataField da9 = new WXDataField();
                    da9.Load(WXDataField.DataType.ChangeLesson, 0);
                    return da9.FiledRemark;
                case 10:
                    return "支持的变量{学号}、{姓名}、{别名}、{称呼}、{校区}、{可用金额}、{信用金额}、{消费金额}。";
                case 11:
                    WXDataField da11 = new WXDataField();
                    // This is the only case that calls Load with a third argument.
                    da11.Load(WXDataField.DataType.ClassReminder, 0, 0);
                    return da11.FiledRemark;
                case 12:
                    return "支持的变量{学号}、{姓名}、{别名}、{称呼}、{校区}、{可用金额}、{信用金额}、{消费金额}。";
                case 13:
                    WXDataField da13 = new WXDataField();
                    da13.Load(WXDataField.DataType.ClassPerformance, 0);
                    return da13.FiledRemark;
                case 14:
                    WXDataField da14 = new WXDataField();
                    da14.Load(WXDataField.DataType.WorksDisplay, 0);
                    return da14.FiledRemark;
                // ID 15 uses the same student fields as ID 3.
                case 15:
                    WXDataField da15 = new WXDataField();
                    da15.Load(WXDataField.DataType.Student, 0);
                    return da15.FiledRemark;
                default:
                    return "";
            }
        }

        /// <summary>
        /// 根据关键字action取得数据域
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public string GetFieldRemark(string action)
        {
            // Maps a remind type string to its variable help text. "ann", any unlisted value and
            // null all fall to the default, which loads the student fields.
            switch (action)
            {
                case "ann":
                default:
                    WXDataField da1 = new WXDataField();
                    da1.Load(WXDataField.DataType.Student, 0);
                    return da1.FiledRemark;
                case "stuclass":
                    WXDataField da4 = new WXDataField();
                    da4.Load(WXDataField.DataType.StuClass, 0);
                    return da4.FiledRemark;
                case "attend":
                    WXDataField da2 = new WXDataField();
                    da2.Load(WXDataField.DataType.Attend, 0);
                    return da2.FiledRemark;
                case "bill":
                    WXDataField da6 = new WXDataField();
                    da6.Load(WXDataField.DataType.Bill, 0);
                    return da6.FiledRemark;
            }
        }

        /// <summary>
        /// One handler serves the five keyword dropdowns and dispatches on the sender's ID. It
        /// writes the selected field name in braces into the matching Coder box, so "姓名" becomes
        /// "{姓名}". Senders with any other ID change nothing.
        /// </summary>
        protected void ddlKeyword1_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddlKeyword = (DropDownList)sender;
            switch (ddlKeyword.ID)
            {
                case "ddlKeyword1":
                    tbxKeyword1Coder.Text = "{" + ddlKeyword.SelectedValue + "}";
                    break;
                case "ddlKeyword2":
                    tbxKeyword2Coder.Text = "{" + ddlKeyword.SelectedValue + "}";
                    break;
                case "ddlKeyword3":
                    tbxKeyword3Coder.Text = "{" + ddlKeyword.SelectedValue + "}";
                    break;
                case "ddlKeyword4":
                    tbxKeyword4Coder.Text = "{" + ddlKeyword.SelectedValue + "}";
                    break;
                case "ddlKeyword5":
                    tbxKeyword5Coder.Text = "{" + ddlKeyword.SelectedValue + "}";
                    break;
                default:
                    break;
            }

        }
        protected void ddlRemindType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the type rebuilds the variable help, so tbxCoder is replaced rather than
            // appended to.
            BindRemark();
        }
        protected void ddlTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A non-empty value is a template ID. The indexer throws if the cache no longer holds
            // that key.
            if (ddlTemplates.SelectedValue != "")
            {
                Dictionary<string, TemplateClass> dicTemplates = swq.Cache.GetWXTemplate();  
                TemplateClass tc = dicTemplates[ddlTemplates.SelectedValue];
                tbxTemplateID.Text = tc.TemplateID;

                tbxKeyword1Name.Text = tc.Key1.Name;
                tbxKeyword2Name.Text = tc.Key2.Name;
                tbxKeyword3Name.Text = tc.Key3.Name;
                tbxKeyword4Name.Text = tc.Key4.Name;
                tbxKeyword5Name.Text = tc.Key5.Name;

                // Only TemplateType 1 supplies data type and number for each keyword; other types
                // clear those selections while still taking the names.
                if (tc.TemplateType == 1)
                {
                    swq.Web.Selected(ddlDataType1, tc.Key1.DataType);
                    swq.Web.Selected(ddlDataType2, tc.Key2.DataType);
                    swq.Web.Selected(ddlDataType3, tc.Key3.DataType);
                    swq.Web.Selected(ddlDataType4, tc.Key4.DataType);
                    swq.Web.Selected(ddlDataType5, tc.Key5.DataType);

                    swq.Web.Selected(ddlNum1, tc.Key1.Num);
                    swq.Web.Selected(ddlNum2, tc.Key2.Num);
                    swq.Web.Selected(ddlNum3, tc.Key3.Num);
                    swq.Web.Selected(ddlNum4, tc.Key4.Num);
                    swq.Web.Selected(ddlNum5, tc.Key5.Num);
                }
                else
                {
                    swq.Web.Selected(ddlDataType1, "");
                    swq.Web.Selected(ddlDataType2, "");
                    swq.Web.Selected(ddlDataType3, "");
                    swq.Web.Selected(ddlDataType4, "");
                    swq.Web.Selected(ddlDataType5, "");

                    swq.Web.Selected(ddlNum1, "");
                    swq.Web.Selected(ddlNum2, "");
                    swq.Web.Selected(ddlNum3, "");
                    swq.Web.Selected(ddlNum4, "");
                    swq.Web.Selected(ddlNum5, "");

                }

                // Once a template is chosen, the names, data types and numbers come from it and
                // are locked. SetState locks the same set when a saved template is reloaded.
                tbxKeyword1Name.Enabled = false;
                tbxKeyword2Name.Enabled = false;
                tbxKeyword3Name.Enabled = false;
                tbxKeyword4Name.Enabled = false;
                tbxKeyword5Name.Enabled = false;
                ddlDataType1.Enabled = false;
                ddlDataType2.Enabled = false;
                ddlDataType3.Enabled = false;
                ddlDataType4.Enabled = false;
                ddlDataType5.Enabled = false;
                ddlNum1.Enabled = false;
                ddlNum2.Enabled = false;
                ddlNum3.Enabled = false;
                ddlNum4.Enabled = false;
                ddlNum5.Enabled = false;
            }
            else
            {
                // Choosing the blank item clears the template ID and every keyword setting and
                // unlocks them for manual entry.
                tbxTemplateID.Text = "";

                tbxKeyword1Name.Text = "";
                tbxKeyword2Name.Text = "";
                tbxKeyword3Name.Text = "";
                tbxKeyword4Name.Text = "";
                tbxKeyword5Name.Text = "";

                swq.Web.Selected(ddlDataType1, "");
                swq.Web.Selected(ddlDataType2, "");
                swq.Web.Selected(ddlDataType3, "");
                swq.Web.Selected(ddlDataType4, "");
                swq.Web.Selected(ddlDataType5, "");

                swq.Web.Selected(ddlNum1, "");
                swq.Web.Selected(ddlNum2, "");
                swq.Web.Selected(ddlNum3, "");
                swq.Web.Selected(ddlNum4, "");
                swq.Web.Selected(ddlNum5, "");

                tbxKeyword1Name.Enabled = true;
                tbxKeyword2Name.Enabled = true;
                tbxKeyword3Name.Enabled = true;
                tbxKeyword4Name.Enabled = true;
                tbxKeyword5Name.Enabled = true;
                ddlDataType1.Enabled = true;
                ddlDataType2.Enabled = true;
                ddlDataType3.Enabled = true;
                ddlDataType4.Enabled = true;
                ddlDataType5.Enabled = true;
                ddlNum1.Enabled = true;
                ddlNum2.Enabled = true;
                ddlNum3.Enabled = true;
                ddlNum4.Enabled = true;
                ddlNum5.Enabled = true;
            }

            // For a new reminder only, the name follows the chosen template's title, so picking
            // the blank item sets it to "". Edited reminders keep their name.
            if (string.IsNullOrEmpty(Request.QueryString["remindID"]))
            {
                tbxRemindName.Text = ddlTemplates.SelectedItem.Text;
            }


        }

        /// <summary>
        /// Locks the fifteen keyword controls when TemplateID is a key in the cached templates and
        /// unlocks them otherwise, including for an empty ID. It does not check TemplateType, so a
        /// stored template that is hidden from the list still locks the fields.
        /// </summary>
        protected void SetState(string TemplateID)
        {
            Dictionary<string, TemplateClass> dicTemplates = swq.Cache.GetWXTemplate();
            if (dicTemplates.ContainsKey(TemplateID))
            {

                tbxKeyword1Name.Enabled = false;
                tbxKeyword2Name.Enabled = false;
                tbxKeyword3Name.Enabled = false;
                tbxKeyword4Name.Enabled = false;
                tbxKeyword5Name.Enabled = false;
                ddlDataType1.Enabled = false;
                ddlDataType2.Enabled = false;
                ddlDataType3.Enabled = false;
                ddlDataType4.Enabled = false;
                ddlDataType5.Enabled = false;
                ddlNum1.Enabled = false;
                ddlNum2.Enabled = false;
                ddlNum3.Enabled = false;
                ddlNum4.Enabled = false;
                ddlNum5.Enabled = false;
            }
            else
            {
                tbxKeyword1Name.Enabled = true;
                tbxKeyword2Name.Enabled = true;
                tbxKeyword3Name.Enabled = true;
                tbxKeyword4Name.Enabled = true;
                tbxKeyword5Name.Enabled = true;
                ddlDataType1.Enabled = true;
                ddlDataType2.Enabled = true;
                ddlDataType3.Enabled = true;
                ddlDataType4.Enabled = true;
                ddlDataType5.Enabled = true;
                ddlNum1.Enabled = true;
                ddlNum2.Enabled = true;
                ddlNum3.Enabled = true;
                ddlNum4.Enabled = true;
                ddlNum5.Enabled = true;
            }
        }

    }
}
