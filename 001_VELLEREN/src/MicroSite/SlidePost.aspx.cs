/*
 * Creates or edits one slide record holding a name, a mode, five title/image/url triples and an
 * OpenDisplay value. The SlideID query value decides the mode throughout: when absent the slide is
 * new, and when present that slide is loaded on first request and updated on save. After either
 * write the "caSlide" cache entry is removed and the browser is sent to SlideList.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;

namespace VELLEREN.MicroSite
{
    public partial class SlidePost : autoUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(VELLEREN.PurviewGroup.媒体管理权限);
            CallPurview(VELLEREN.Purviews.媒体_媒体管理员_微信端广告板);
            JScript.RegPath();
            // Fields are filled only on the first request, so values the user typed survive the
            // postback that raises btnPost_Click.
            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["SlideID"]))
                {
                    // int.Parse throws on a non-numeric SlideID, and Rows[0] requires that the
                    // slide exists.
                    DataTable dtSlide = db.Slide.GetSlide(int.Parse(Request.QueryString["SlideID"]));
                    tbxSlideName.Text = dtSlide.Rows[0]["SlideName"].ToString();
                    swq.Web.Selected(rblSlideMode, dtSlide.Rows[0]["SlideMode"]);
                    tbxTitle1.Text = dtSlide.Rows[0]["Title1"].ToString();
                    tbxImage1.Text = dtSlide.Rows[0]["Image1"].ToString();
                    tbxUrl1.Text = dtSlide.Rows[0]["Url1"].ToString();
                    tbxTitle2.Text = dtSlide.Rows[0]["Title2"].ToString();
                    tbxImage2.Text = dtSlide.Rows[0]["Image2"].ToString();
                    tbxUrl2.Text = dtSlide.Rows[0]["Url2"].ToString();
                    tbxTitle3.Text = dtSlide.Rows[0]["Title3"].ToString();
                    tbxImage3.Text = dtSlide.Rows[0]["Image3"].ToString();
                    tbxUrl3.Text = dtSlide.Rows[0]["Url3"].ToString();
                    tbxTitle4.Text = dtSlide.Rows[0]["Title4"].ToString();
                    tbxImage4.Text = dtSlide.Rows[0]["Image4"].ToString();
                    tbxUrl4.Text = dtSlide.Rows[0]["Url4"].ToString();
                    tbxTitle5.Text = dtSlide.Rows[0]["Title5"].ToString();
                    tbxImage5.Text = dtSlide.Rows[0]["Image5"].ToString();
                    tbxUrl5.Text = dtSlide.Rows[0]["Url5"].ToString();
                    // ddlLockSite carries the OpenDisplay value and is read back as the last data
                    // argument on save.
                    swq.Web.Selected(ddlLockSite, dtSlide.Rows[0]["OpenDisplay"]);
                }
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            int SlideID = 0;
            // Without SlideID the slide is inserted; with it, the same trimmed values go to
            // UpdateSlideTran with the id passed last.
            if (string.IsNullOrEmpty(Request.QueryString["SlideID"]))
            {
                // The arguments are positional: name, mode, then title, image and url for slides 1
                // to 5, then the dropdown value. Each int.Parse requires a numeric selection in
                // the radio list and the dropdown.
                SlideID = db.Slide.InsertSlideTran(tbxSlideName.Text.Trim(),
                    int.Parse(rblSlideMode.SelectedValue),
                    tbxTitle1.Text.Trim(),
                    tbxImage1.Text.Trim(),
                    tbxUrl1.Text.Trim(),
                    tbxTitle2.Text.Trim(),
                    tbxImage2.Text.Trim(),
                    tbxUrl2.Text.Trim(),
                    tbxTitle3.Text.Trim(),
                    tbxImage3.Text.Trim(),
                    tbxUrl3.Text.Trim(),
                    tbxTitle4.Text.Trim(),
                    tbxImage4.Text.Trim(),
                    tbxUrl4.Text.Trim(),
                    tbxTitle5.Text.Trim(),
                    tbxImage5.Text.Trim(),
                    tbxUrl5.Text.Trim(),
                    int.Parse(ddlLockSite.SelectedValue)
                    );
            }
            else
            {
                SlideID = int.Parse(Request.QueryString["SlideID"]);
                db.Slide.UpdateSlideTran(tbxSlideName.Text.Trim(),
                  int.Parse(rblSlideMode.SelectedValue),
                  tbxTitle1.Text.Trim(),
                  tbxImage1.Text.Trim(),
                  tbxUrl1.Text.Trim(),
                  tbxTitle2.Text.Trim(),
                  tbxImage2.Text.Trim(),
                  tbxUrl2.Text.Trim(),
                  tbxTitle3.Text.Trim(),
                  tbxImage3.Text.Trim(),
                  tbxUrl3.Text.Trim(),
                  tbxTitle4.Text.Trim(),
                  tbxImage4.Text.Trim(),
                  tbxUrl4.Text.Trim(),
                  tbxTitle5.Text.Trim(),
                  tbxImage5.Text.Trim(),
                  tbxUrl5.Text.Trim(),
                  int.Parse(ddlLockSite.SelectedValue),
                  int.Parse(Request.QueryString["SlideID"])
                  );
            }
            // The cache is cleared after either write so that readers of "caSlide" pick up the
            // change.
            swq.Cache.RemoveCache("caSlide");
            swq.Web.Goto(string.Format("SlideList.aspx"));
        }

    }
}
