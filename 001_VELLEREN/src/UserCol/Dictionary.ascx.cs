/*
 * Offers a drop-down list of dictionary names under a text input, using an UpdatePanel postback.
 * The client function OpenDictionarys posts back to UpdatePanel2 with "inputId$type".
 * UpdatePanel2_Load then reads that type's rows, builds a table of names and sends a startup
 * script. That script places the element divSelect below the input and writes a clicked name into
 * the input.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 基础词典组件
    /// </summary>
    public partial class Dictionary : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The event argument joins the input's id and the dictionary type with '$', and
            // UpdatePanel2_Load splits it again. The select flag declared at the end is read by
            // CloseDictionarys, which keeps the list open while it is true.
            string js = @"
            function OpenDictionarys(the,type)
            {{
                __doPostBack('" + this.ClientID + @"$UpdatePanel2',the.id+""$""+type);
            }}

            function   getTop(e){{   
            var   t=e.offsetTop   
            while(e=e.offsetParent)t+=e.offsetTop;   
            return   t;   
            }  } 

            function   getLeft(e){{   
            var   l=e.offsetLeft   
            while(e=e.offsetParent)l+=e.offsetLeft;   
            return   l;   
            }}

            function CloseDictionarys()
            {{
            if(!select)
            {{
                divSelect.style.display = 'none';
                }}
            }}

            var select = false;
            ";

            ScriptManager.RegisterClientScriptBlock(this, typeof(string), "__sw_js", js, true);
        }



        protected void UpdatePanel2_Load(object sender, EventArgs e)
        {
            // For "txtName$3", ps becomes ["txtName", "3"] and type 3 is loaded. An empty
            // argument, or an id that itself contains '$', gives a part count other than two, and
            // nothing is shown. A non-numeric type makes int.Parse throw.
            string args = Request["__EVENTARGUMENT"];
            if (string.IsNullOrEmpty(args)) return;
            string[] ps = args.Split('$');
            if (ps.Length != 2) return;


            db.Dictionary.ClearDictionary(int.Parse(ps[1]));
            System.Data.DataTable dt = swq.Cache.GetDictionary(int.Parse(ps[1]));
            if (dt.Rows.Count > 0)
            {
                string cls = "";
                foreach (System.Data.DataRow _dr in dt.Rows)
                {
                    // Single quotes are stripped from names so the Select('...') literal in
                    // onclick stays closed, and then the name is HTML-encoded. Both the cell text
                    // and the click value use the name, not DictionaryID.
                    cls += string.Format("<tr " +
                        "onmouseover=\"currentDropClass = this.className; this.className='dropmousebg';\" " +
                        "onmouseout=\"this.className = currentDropClass;\"><td " +
                        "onclick=\"Select('{1}');\" style=\"cursor:pointer; cursor:hand\">{1}</td></tr>"
                        , _dr["DictionaryID"], Server.HtmlEncode(_dr["DictionaryName"].ToString().Replace("'", "")));
                }

                // Double quotes are escaped because the whole table is placed inside the
                // JavaScript string literal assigned to links.
                cls = "<table style=\\\"width:100%;border:0px\\\" cellspacing=\\\"0\\\" cellspacing=\\\"2\\\">" + cls.Replace("\"", "\\\"") + "</table>";

                string targetId = HttpUtility.JavaScriptStringEncode(ps[0]);

                string js = @"
                                    function Select(name)
                                    {
                                    document.getElementById(""" + targetId + @""").value=name;
                                    divSelect.style.display = 'none';
                                    }
                                    var the = document.getElementById(""" + targetId + @""");
                                    var x = getLeft(the);
                                    var y = getTop(the)+ the.offsetHeight;
                                    divSelect.style.left = x+""px"";
                                    divSelect.style.width = (the.offsetWidth-2)+""px"";
                                    divSelect.style.top = y+""px"";
                                    divSelect.innerHTML = links;
                                    divSelect.style.display = 'block';";

                // links is assigned before the rest of the script runs, because that script writes
                // links into divSelect.
                ScriptManager.RegisterStartupScript(this, typeof(string), "__sw_links", string.Format("links = \"{0}\"; {1}", cls, js), true);
            }
        }
    }
}
