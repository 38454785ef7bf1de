/*
 * Renders one slide record as two JavaScript arrays, image URLs and their links, for the record
 * named by SlideID. An OpenDisplay of 0 hides the control. Otherwise, non-empty Image1 to Image5
 * entries are collected in slot order, three fixed default images are used when none are set, and
 * the script is registered through swq.JScript.AddJs.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Text;

namespace VELLEREN.Moblie.User_Col
{
    public partial class col_Slide : System.Web.UI.UserControl
    {

        public int SlideID {
            get
            {
                // SlideID is kept in ViewState so it survives postbacks. A missing or non-int
                // value reads 0, which makes Page_Load skip all loading.
                return ViewState["SlideID"] is int ? (int)ViewState["SlideID"] : 0;
            }
            set
            {
                ViewState["SlideID"] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            if (SlideID > 0)
            {
                // Rows[0] requires that a slide with this id exists.
                DataTable dtSlide = VELLEREN.db.Slide.GetSlide(SlideID);
                DataRow drSlide = dtSlide.Rows[0];
                // The unboxing cast requires OpenDisplay to be stored as a 32-bit int; a value of
                // 0 hides the whole control.
                if ((int)drSlide["OpenDisplay"] == 0)
                {
                    Visible = false;
                }
                else
                {
                    DataTable dtImage = new DataTable();
                    dtImage.Columns.Add("Title", typeof(string));
                    dtImage.Columns.Add("Image", typeof(string));
                    dtImage.Columns.Add("Url", typeof(string));
                    // Slots 1 to 5 are checked in order and empty image slots are skipped. If only
                    // Image1 and Image3 are set, two rows result in that order, each with its own
                    // slot's title and url.
                    for (int i = 1; i < 6; i++)
                    {
                        if (!string.IsNullOrEmpty(drSlide["Image" + i].ToString()))
                        {
                            DataRow dr = dtImage.NewRow();
                            dr[0] = drSlide["Title" + i].ToString();
                            dr[1] = drSlide["Image" + i].ToString();
                            dr[2] = drSlide["Url" + i].ToString();
                            dtImage.Rows.Add(dr);
                        }
                    }
                    // With no image set, three default images with empty titles and links are
                    // used, so the arrays are never empty.
                    if (dtImage.Rows.Count == 0)
                    {
                        DataRow dr = dtImage.NewRow();
                        dr[0] = "";
                        dr[1] = "http://images.example/slides/default/p1.jpg";
                        dr[2] = "";
                        dtImage.Rows.Add(dr);
                        dr = dtImage.NewRow();
                        dr[0] = "";
                        dr[1] = "http://images.example/slides/default/p2.jpg";
                        dr[2] = "";
                        dtImage.Rows.Add(dr);
                        dr = dtImage.NewRow();
                        dr[0] = "";
                        dr[1] = "http://images.example/slides/default/p3.jpg";
                        dr[2] = "";
                        dtImage.Rows.Add(dr);

                    }

                    StringBuilder sbJS = new StringBuilder();
                    StringArr images_url = new StringArr();
                    StringArr images_link = new StringArr();
                    // Both arrays are filled in one loop, so images_url[i] and images_link[i]
                    // always refer to the same row. The Title column is not emitted.
                    foreach (DataRow datarow in dtImage.Rows)
                    {
                        images_url.Items.Add(datarow[1].ToString());
                        images_link.Items.Add(datarow[2].ToString());
                    }

                    // The script declares two global variables, images_url and images_link, whose
                    // contents are whatever StringIds produces for each list.
                    sbJS.Append("var images_url = [");
                    sbJS.Append(images_url.StringIds);
                    sbJS.Append("];");
                    sbJS.AppendLine();
                    sbJS.Append("var images_link = [");
                    sbJS.Append(images_link.StringIds);
                    sbJS.Append("];");

                    swq.JScript.AddJs("__mt_funimage", sbJS.ToString());
                }
            }
        }
    }
}
