/*
 * Shows either a plain multi-line text box or an iframe edit area, chosen by swq.ColorCode, and
 * exposes one Text value for both. In the iframe mode the text lives in the hidden field
 * hidContent. A startup script built in JS fills the iframe body from that field, copies the
 * body's innerText back on blur, and passes the body to the client function whose name is the
 * Rendering value. A second hidden field keeps the iframe's scroll offset across postbacks.
 * BackColor and Rendering persist in ViewState, while Width and Height are written as inline
 * styles on the wrapper div.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.db;
using Unit = System.Web.UI.WebControls.Unit;

namespace VELLEREN.UserCol
{
    public partial class CodeBox : System.Web.UI.UserControl
    {
        /// <summary>
        /// JS runs on every load, postbacks included, before the two editors are swapped, so the
        /// script is registered whichever mode is shown.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            JS();

            if (ColorBox)
            {
                tbxHtmlEdit.Visible = false;
                HtmlEdit.Visible = true;
            }
            else
            {
                tbxHtmlEdit.Visible = true;
                HtmlEdit.Visible = false;
            }
        }

        public System.Drawing.Color BackColor
        {
            get
            {
                // Stored as an HTML color string; a missing or empty entry reads back as white, so
                // the iframe body gets a white background unless one is set.
                return string.IsNullOrEmpty((string)ViewState["BackColor"]) ? System.Drawing.Color.White : System.Drawing.ColorTranslator.FromHtml((string)ViewState["BackColor"]);
            }
            set
            {
                ViewState["BackColor"] = System.Drawing.ColorTranslator.ToHtml(value);
            }
        }


        public bool ColorBox
        {
            get
            {
                // Read from swq.ColorCode on each access; nothing in this control's ViewState can
                // change it for one instance.
                return swq.ColorCode;
            }
        }

        public Unit Width
        {
            get
            {
                // Reads the editor element's width, which the setter always fixes at 100%; the
                // width passed to the setter is kept on div_HtmlBox instead.
                return Unit.Parse(HtmlEdit.Style["width"]);
            }
            set
            {
                // The wrapper div takes the requested size and the editor fills it, so resizing
                // only has to touch div_HtmlBox.
                div_HtmlBox.Style.Add("width", value.ToString());
                HtmlEdit.Style.Add("width", "100%");
            }
        }

        public Unit Height
        {
            get
            {
                // Unlike Width, this reads back the wrapper div, so it returns the value given to
                // the setter.
                return Unit.Parse(div_HtmlBox.Style["height"]);
            }
            set
            {
                div_HtmlBox.Style.Add("height", value.ToString());
                HtmlEdit.Style.Add("height", "100%");
            }
        }

        public string Text
        {
            get
            {
                // In iframe mode the value comes from hidContent, which the client script updates
                // on blur; the iframe's own content is not part of the posted form.
                if (ColorBox)
                    return hidContent.Value;
                else
                    return tbxHtmlEdit.Text;
            }
            set
            {
                if (ColorBox)
                {
                    hidContent.Value = value;
                }
                else
                {
                    // Seven line breaks are appended to the text box value, and the getter returns
                    // them too, so setting and then reading Text gives back a longer string.
                    tbxHtmlEdit.Text = value + "\r\n\r\n\r\n\r\n\r\n\r\n\r\n";
                }
            }
        }

        /// <summary>
        /// 编辑器模式
        /// RenderingSource，RenderingHTML,Html
        /// </summary>
        public string Rendering
        {
            get
            {
                // Defaults to RenderingSource. JS inserts this string as the name of a client
                // function called with the editor body, so it must name a function present on the
                // page.
                return string.IsNullOrEmpty((string)ViewState["Rendering"]) ? "RenderingSource" : (string)ViewState["Rendering"];
            }
            set
            {
                ViewState["Rendering"] = value;
            }
        }

        public void JS()
        {

            // Placeholders: {0} is the function-name prefix, {1} the iframe, {2} the hidden
            // content field, {3} the background color, {4} the rendering function, {5} the scroll
            // field, and {6} and {7} are browser flags. Initialize switches the iframe document to
            // design mode, writes an empty page, styles the body and hooks the scroll and blur
            // handlers. It then loads the saved text as innerText, applies the rendering function
            // and restores the scroll offset. Because innerText is used in both directions, only
            // plain text reaches the server, and any markup the rendering function adds is
            // re-applied on each load.
            string jsCode = @"

                    function {0}_Change()
                    {
                        var editor = document.getElementById(""{1}"");
                        var editorDoc = editor.contentWindow.document;
                        var editorWindow = editor.contentWindow;
                        document.forms[0].{2}.value = editorDoc.body.innerText;
                        {4}(editorDoc.body);
                    }

                    function  {0}_Initialize(){  
                        var editor = document.getElementById(""{1}"");
                        var editorDoc = editor.contentWindow.document;
                        var editorWindow = editor.contentWindow;
                        editorDoc.designMode = 'on';

                        editorDoc.open();
                        editorDoc.write('<html><head></head><body style=\'margin:0px;padding:0px;\'></body></html>');
                        editorDoc.close(); 

                        editorDoc.body.style.fontSize='9pt';
                        editorDoc.body.style.margin='2px';
                        editorDoc.body.style.fontFamily = '宋体';
                        editorDoc.body.style.backgroundColor = '{3}';
                        editorDoc.body.style.marginTop = '5px';
                        editorDoc.body.style.padding = '0px';
                        editorDoc.body.style.marginBottom = '60px';

                        editorDoc.body.onPaste = parent.pased;

                        //var ie = {6};
                        //var iev = {7};
                        //if(ie && iev >= 10)
                        //{
                        //    editorWindow.onkeydown={0}_OnKeyDown; //换行
                        //}else
                        //{
                        //    editorDoc.body.onkeydown={0}_OnKeyDown; //换行
                        //}

                        editorWindow.onscroll = {0}_Onscroll; //记录拉条位置
                        editorDoc.body.onblur = {0}_Change; //编辑后调用样式
                        editorWindow.onblur = {0}_Change; //编辑后调用样式


                        editorDoc.body.innerText = document.forms[0].{2}.value;
                        {4}(editorDoc.body);
                        editorDoc.body.contentEditable=true;

                        {0}_Onload();
                        
                    }

                    function {0}_Onscroll()
                    {
                        var editor = document.getElementById(""{1}"");
                        var editorDoc = editor.contentWindow.document;
                        document.forms[0].{5}.value = editorDoc.body.scrollTop;
                    }

                    function {0}_Onload()
                    {
                        var editor = document.getElementById(""{1}"");
                        var editorDoc = editor.contentWindow.document;
                        var editorWindow = editor.contentWindow;

                        var height = document.forms[0].{5}.value;
                        editorWindow.scrollBy(0, height);
                        editorDoc.body.scrollTop = height;
                    }

                    //function {0}_OnKeyDown()
                    //{
                    //    var editor = document.getElementById(""{1}"");
                    //    var editorDoc = editor.contentWindow.document;
                    //    var editorWindow = editor.contentWindow;

                    //    if(editor.event.keyCode == 13)
                    //    {
                    //        {0}_insertHTML(""<br>"");

                    //        var ie = {6};
                    //        if(ie)
                    //        {
                    //            return false;
                    //        }
                    //        else
                    //        {
                    //            return true;
                    //        }
                    //    }
                    //}


                    //function {0}_insertHTML(html)
                    //{
                    //    var editor = document.getElementById(""{1}"");
                    //    var editorDoc = editor.contentWindow.document;
                    //    var editorWindow = editor.contentWindow;

                    //    var rng = null;

                    //    if(editorDoc.createRange)//ff和标准2级dom
                    //    {
                    //        rng = editorDoc.createRange();
                    //    }
                    //    else if(editorDoc.selection && editorDoc.selection.createRange) //ie
                    //    {
                    //        rng =editorDoc.selection.createRange();
                    //    }

                    //    if (rng!=null)
                    //    rng.pasteHTML(html);
                    //}



                    {0}_Initialize();";

            // Plain Replace is used instead of string.Format because the script contains many
            // literal braces. Prefixing function names with the control's ClientID lets several
            // CodeBoxes share one page without their functions overwriting each other.
            jsCode = jsCode.Replace("{0}", this.ClientID);
            jsCode = jsCode.Replace("{1}", HtmlEdit.ClientID);
            jsCode = jsCode.Replace("{2}", hidContent.ClientID);
            jsCode = jsCode.Replace("{3}", System.Drawing.ColorTranslator.ToHtml(BackColor));
            jsCode = jsCode.Replace("{4}", Rendering);
            jsCode = jsCode.Replace("{5}", __valretec_SCROLLPOSITIONY.ClientID);
            // Emitted as the JavaScript literal true or false.
            jsCode = jsCode.Replace("{6}", ((swq.Web.CurrentBrowser() == BrowserType.IE || (swq.Web.CurrentBrowser() == BrowserType.se360))) ? "true" : "false");




            // Browser.Version is parsed to a number; a null or any value that fails to parse
            // becomes 0 in the catch.
            string version = System.Web.HttpContext.Current.Request.Browser.Version;

            decimal sws;
            try
            {
                sws = decimal.Parse(version);
            }
            catch
            {
                sws = 0;
            }
            jsCode = jsCode.Replace("{7}", sws.ToString());



            // Keyed by ClientID, so each instance registers its script once per page even if JS is
            // called again.
            if (!this.Page.ClientScript.IsStartupScriptRegistered(this.ClientID + "__CodeBox"))
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(string), this.ClientID + "__CodeBox", jsCode, true);
            }


            // The RenderingSource.js include is shared by all instances under one fixed key and is
            // resolved against swq.SystemVirtualPath.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered("__swjs_enderingSource"))
            {
                this.Page.ClientScript.RegisterClientScriptInclude("__swjs_enderingSource",swq.SystemVirtualPath+"JScript/RenderingSource.js");
            }
        }
    }
}
