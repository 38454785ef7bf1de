/*
 * Renders one WeChat message page for the message whose ID is decoded from the id query value. It
 * loads the message row, records or refreshes the viewer's read record, and then either redirects
 * away (to GotoUrl or a linked article) or fills the literals with encoded text, image tags and
 * detail content. ShowRe returns a ReadID that Page_Load keeps in ViewState, so that btnPost_Click
 * can later save the user's rating and reply against that same record on postback. Title, CID and
 * MsgID also live in ViewState, so the first-request branch must run before a postback reads them.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using static VELLEREN.swq;

namespace VELLEREN.weixin
{
    public class msg : m.staticUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Literal litContent;
        protected System.Web.UI.WebControls.Literal litPicUrls;
        protected System.Web.UI.WebControls.Label labArticleCoutent;
        protected System.Web.UI.WebControls.Literal litArticleContent;
        protected System.Web.UI.HtmlControls.HtmlGenericControl showReContent;
        protected System.Web.UI.WebControls.Literal litReContent;
        protected System.Web.UI.HtmlControls.HtmlGenericControl reContent;
        protected System.Web.UI.WebControls.RadioButtonList rblLevel;
        protected System.Web.UI.WebControls.TextBox tbxReContent;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
           

            // Both reply panels start hidden on every request, postbacks included; only the
            // first-request branch or ShowRe turns them back on.
            showReContent.Visible = false;
            reContent.Visible = false;

            // The JSSDK config is registered on every request, postbacks included, unless a public
            // query value is present.
            if (string.IsNullOrEmpty(Request.QueryString["public"]))
            {
                //微信JSSDK
                weixinJSSDK.RegConfig();
            }

            if (!this.IsPostBack)
            {
                int msgID = swq.Tools.De_baseID(Request.QueryString["id"]);
                DataTable dt = db.wx_Msgs.GetMsg(msgID);
                // When no row is found, the page shows a deleted-content note and returns before
                // ViewState or any other control is filled.
                if (dt == null || dt.Rows.Count == 0)
                {
                    Response.Clear();
                    this.Title = "消息-微信消息";
                    this.litContent.Text = "内容已删除。";
                    return;
                }

                // The title is kept in ViewState because the last line of Page_Load reads it on
                // every request, including postbacks that skip this branch.
                this.ViewState["Title"] = dt.Rows[0]["MsgName"].ToString();

                string gotoUrl = dt.Rows[0]["GotoUrl"].ToString();
                // These direct casts expect non-null integer columns; a DBNull value would throw
                // InvalidCastException.
                int articleid = (int)dt.Rows[0]["ArticleID"];
                int articleType = (int)dt.Rows[0]["ArticleType"];
                int download = (int)dt.Rows[0]["DownLoad"];
                string content = dt.Rows[0]["ArticleContent"].ToString();
                string picurls = dt.Rows[0]["PicUrls"].ToString();
                string voiceID = dt.Rows[0]["VoiceID"].ToString();
                object photo = dt.Rows[0]["Photo"];
                int msgType = (int)dt.Rows[0]["MsgType"];
                bool isReply = Request.QueryString["reply"] == "1";
                // GetInt is given 0 as its fallback. This CID only keys the wx_SubMsgs lookup; a
                // logged-in user's read record uses the session's own CID.
                this.ViewState["CID"] = swq.Tools.GetInt(Request.QueryString["cid"], 0);
                this.ViewState["MsgID"] = msgID;

                // The reply form shows only when reply=1, and ShowRe hides it again once a reply
                // already exists.
                reContent.Visible = isReply; 
                // Without public or cid, the viewer must be logged in; otherwise they are sent to
                // the OAuth login handler, with the current path and query as geturl.
                if (string.IsNullOrEmpty(Request.QueryString["public"]) && string.IsNullOrEmpty(Request.QueryString["cid"]))
                {
                    swq.wxUserInfo userInfo = new swq.wxUserInfo();
                    if (userInfo.Login)
                        this.ViewState["ReadID"] = ShowRe(msgID, userInfo.CID, userInfo.UserType, userInfo.Openid, articleid);
                    else
                    {
                        if(string.IsNullOrEmpty(Request.QueryString["cid"]))
                            Response.Redirect(swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=go&geturl=" + swq.Web.PathAndQuery());
                        else
                            this.ViewState["ReadID"] = ShowRe (msgID,  int.Parse(Request.QueryString["cid"] ?? "0"),  int.Parse(Request.QueryString["usertype"] ?? "0") ,Request.QueryString["openid"] ?? "" ,  articleid);
                    }
                }
                else
                {
                    // With public or cid present, a read is recorded only for a logged-in user;
                    // anonymous viewers get no ReadID, so btnPost_Click does nothing for them.
                    swq.wxUserInfo userInfo = new swq.wxUserInfo();
                    if (userInfo.Login)
                        this.ViewState["ReadID"] = ShowRe(msgID, userInfo.CID, userInfo.UserType, userInfo.Openid, articleid);
                }



                // Redirects come after the read record is written, so the visit is counted even
                // when the page forwards elsewhere. GotoUrl is checked before the article, so it
                // wins when both are set.
                if (!string.IsNullOrEmpty(gotoUrl))
                {
                    Response.Redirect(gotoUrl);
                }

                //显示图文
                if (articleid > 0)
                {
                    Response.Redirect(URLAuthority + SystemVirtualPath + "weixin/articleshow.aspx?articleid=" + articleid);
                }

                // A wx_SubMsgs row for this CID and message overrides the message's own content.
                // When the cid query is missing, the lookup runs with cid 0.
                DataTable dt2 = pi.db.getDT(string.Format("select * from wx_SubMsgs where cid={0} and msgid={1}", this.ViewState["CID"], this.ViewState["MsgID"]));
                if (dt2.Rows.Count > 0)
                {
                    // Full-width semicolons become line breaks before encoding, so "a；b" is shown
                    // as "a", then "b" on the next line.
                    this.litContent.Text = swq.Tools.HtmlEncode(dt2.Rows[0]["Content"].ToString().Replace("；", "\n"));
                }
                else
                {
                    this.litContent.Text = swq.Tools.HtmlEncode(dt.Rows[0]["Content"].ToString());
                }


                // Only type 1 produces visible output here: either image tags from PicUrls or the
                // stored Photo.
                switch (articleType)
                {
                    case 1:
                        if (picurls.Length > 0)
                        {
                            StringArr picurlsArr = new StringArr(picurls);
                            StringArr surlsArr = new StringArr();

                            // In download mode, images come from downmedia by file name. An entry
                            // without an extension becomes msgID_entry.jpg, so message 12 with
                            // entry "abc" gives "12_abc.jpg".
                            if (download == 1 || swq.wx == 1)
                            {
                                foreach (string picurl in picurlsArr.Items)
                                {
                                    string picid = picurl;
                                    if (System.IO.Path.GetExtension(picurl) == "")
                                        picid = msgID + "_" + picurl+ ".jpg";

                                    this.litPicUrls.Text += "<img class='img_prev' src='" + URLAuthority + SystemVirtualPath + "weixin/downmedia/" + picid + "' alt='' />";
                                    surlsArr.Items.Add(picid);
                                }
                                // Client script receives the resolved file names as _mt_wx_surls,
                                // built from the StringArr's Ids.
                                swq.JScript.AddJs("_mt_wx_urls", "var  _mt_wx_surls ='" + surlsArr.Ids + "';");

                            }
                            else
                            { //显示直接输出图片
                                // Otherwise each raw entry is passed unchanged as mediaid to
                                // outputimage.ashx.
                                foreach (string picurl in picurlsArr.Items)
                                {
                                    this.litPicUrls.Text += "<img class='img_prev' src='"+ URLAuthority + SystemVirtualPath + "weixin/outputimage.ashx?mediaid=" + picurl + "' alt='' />";
                                }
                                swq.JScript.AddJs("_mt_wx_urls", "var  _mt_wx_surls ='" + picurlsArr.Ids + "';");
                            }
                        }
                        else
                        {
                            // With no PicUrls, a Photo blob is inlined as base64 data; a DBNull
                            // value is not byte[], so no image is shown.
                            if (photo is byte[])
                            {
                                string url = swq.Web.GetBase64Photo((byte[])photo);
                                this.litPicUrls.Text += "<img class='img_prev' src='" + url + "' alt='' />";
                            }
                        }
                        break;
                    case 2:
                        if (voiceID.Length > 0)
                        {
                        }
                        break;
                }
                // Detail text follows the same precedence as the summary. If a sub-message row
                // exists, its DetailsContent is used even when empty, and ArticleContent is then
                // ignored.
                switch (articleType)
                {
                    case 1:
                        if (dt2.Rows.Count > 0)
                        {
                            string ids = dt2.Rows[0]["DetailsContent"].ToString();
                            if (!string.IsNullOrEmpty(ids))
                            {
                                this.labArticleCoutent.Text = "详细内容";
                                this.litArticleContent.Text = swq.Tools.HtmlEncode(ids);
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(content))
                            {
                                this.labArticleCoutent.Text = "详细内容";
                                this.litArticleContent.Text = swq.Tools.HtmlEncode(content);
                            }
                        }
                        break;
                }
            }

            this.Title = this.ViewState["Title"].ToString();
        }

        /// <summary>
        /// The pattern needs at least one character on each side of a tag, so "&lt;b&gt;x" does not
        /// match but "a&lt;b&gt;x" does.
        /// </summary>
        public bool checkHtml(string htmlStr)
        {
            string pattern = @".<[^>]+>.";
            return Regex.IsMatch(htmlStr, pattern);
        }


        /// <summary>
        /// Returns an empty string for null, returns text unchanged when checkHtml finds a tag, and
        /// otherwise HTML-encodes it.
        /// </summary>
        public string HtmlEncode(object code)
        {
            if (code == null)
                return "";
            string codestr = code.ToString();
            if (checkHtml(codestr))
            {
                return codestr;
            }

            return swq.Tools.HtmlEncode(codestr);
        }

        /// <summary>
        /// Returns 0 without touching the database when CID is not positive or openID is empty.
        /// Otherwise it reuses an existing read record, updating its read count, or inserts a new
        /// one, and returns that record's ReadID.
        /// </summary>
        public int ShowRe(int msgID, int CID, int UserType, string openID,int articleID)
        {
            if (!(CID > 0))
                return 0;

            if (string.IsNullOrEmpty(openID))
                return 0;

            DataTable dt = db.wx_Read.GetRead(msgID, CID, UserType);
            if (dt.Rows.Count > 0)
            {
                int readID = (int)dt.Rows[0]["ReadID"];

                // A null IsRe reads as 0, which counts as not replied. When a reply exists, it is
                // shown and the reply form is hidden.
                if (swq.Data.GetInt32(dt.Rows[0]["IsRe"], 0) == 0)
                {
                    showReContent.Visible = false;
                }
                else
                {
                    this.litReContent.Text = swq.Tools.HtmlEncode(dt.Rows[0]["Content"].ToString());
                    showReContent.Visible = true;
                    reContent.Visible = false;
                }

                //更新阅读次数
                db.wx_Read.Updatewx_ReadTran(readID);


                return readID;
            }
            else
            {
                //新用户
                int readID = db.wx_Read.InsertReadTran(0,msgID, articleID,cDateTime.Now.ToString(), CID, UserType, openID, cDateTime.Now.ToString(),1);

                // A new reader cannot have a reply yet, so the reply panel stays hidden.
                showReContent.Visible = false;

                return readID;
            }
        }

        /// <summary>
        /// Acts only when a ReadID is in ViewState and the reply text is non-blank after trimming.
        /// rblLevel must have a numeric selection, because int.Parse throws otherwise.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            if (this.ViewState["ReadID"] != null)
            {
                if (this.tbxReContent.Text.Trim().Length > 0)
                {
                    //更新回复信息
                    db.wx_Read.Updatewx_ReadTran(int.Parse(this.rblLevel.SelectedValue), this.tbxReContent.Text, "", "", cDateTime.Now.ToString(), 1,(int)this.ViewState["ReadID"]);

                    // The form is hidden after saving, so the same reply is not posted twice.
                    reContent.Visible = false;
                }
            }
        }
}
}
