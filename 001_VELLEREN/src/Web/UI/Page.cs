/*
 * Page base class whose constructors hook Load, Error and PreRender. At Load it decides whether
 * the request is a browser refresh, starts the shared background timers once under an application
 * lock, injects desktop or mobile head markup, and adjusts known controls by ID. A refresh ticket
 * ties Load and PreRender together: InitPageRefresh compares the ticket posted back in a hidden
 * field with the last one kept in session, and CounterSave raises the session counter and writes
 * the next ticket. The Layer helpers build paths relative to the request's folder depth, and
 * InitializeCulture sets the thread cultures from swq settings.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Threading;

using static VELLEREN.swq;

namespace VELLEREN.Web.UI
{
    public class Page : System.Web.UI.Page
    {
        /// <summary>
        /// Mobile picks the mobile head markup and adds "Mobile/" to the error page path; IsStudent
        /// adds "Student/" to that path.
        /// </summary>
        private bool Mobile = false;
        private bool IsStudent = false;
        public bool autoMobile = false;

        #region ****** 页面计数器保存 ************

        #region >>>>>> 常用静态变量 >>>>>>

        /// <summary>
        /// All four keys end with swq.Partition, so each partition value keeps its own session and
        /// request-item entries.
        /// </summary>
        private string RefreshTicketCounter = "___RefreshTicketCounter" + swq.Partition;
        private string CurrentRefreshTicketEntry = "___CURRENTREFRESHTICKET" + swq.Partition;
        private string PageRefreshEntry = "___IsPageRefresh" + swq.Partition;
        private string LastRefreshTicketEntry = "___LASTREFRESHTICKET" + swq.Partition;

        #endregion

        #endregion

        /// <summary>
        /// The handlers are attached in the constructor, so page_Load is already on the Load event
        /// before any handler wired up later in the page life cycle.
        /// </summary>
        public Page()
        {
            this.Page.Load += new EventHandler( page_Load );
            this.Error += new EventHandler( page_Error );
            this.PreRender += new EventHandler( page_PreRender );
        }

        /// <summary>
        /// These overloads attach the same handlers as the parameterless constructor and also set
        /// the Mobile and IsStudent flags.
        /// </summary>
        public Page( bool mobile )
        {
            this.Mobile = mobile;
            this.Page.Load += new EventHandler( page_Load );
            this.Error += new EventHandler( page_Error );
            this.PreRender += new EventHandler( page_PreRender );
        }

        public Page( bool mobile, bool isStudent )
        {
            this.Mobile = mobile;
            this.IsStudent = isStudent;
            this.Page.Load += new EventHandler( page_Load );
            this.Error += new EventHandler( page_Error );
            this.PreRender += new EventHandler( page_PreRender );
        }

        /// <summary>
        /// 本类加入的都是不含服务器控件的 HTML 片段，作为文字控件加入（Mono 的 TemplateControl.ParseControl 生成的代码不能编译）
        /// </summary>
        public new Control ParseControl( string content )
        {
            // Declared with new, so it replaces ParseControl only for calls made through this
            // type; calls through a base-typed reference still reach TemplateControl.ParseControl.
            return new LiteralControl( content );
        }

        private void page_Load( object sender, EventArgs e )
        {
            // This must run before anything reads IsPageRefresh. It reads the ticket that
            // CounterSave wrote at the previous PreRender.
            InitPageRefresh();
            // The lock makes the null check and the construction of each static timer a single
            // step across concurrent requests, so two first requests cannot both see Timer as
            // null. AsyncDataClock is started whatever the settings are.
            Application.Lock();
            if ( swq.SMSState && ( swq.smsSendMode == 1 || swq.smsSendMode == 2 ) )
            {
                if ( SMSSend.Timer == null )
                {
                    new SMSSend();
                }
            }
            if ( swq.wx > 0 )
            {
                if ( WXSend.Timer == null )
                {
                    new WXSend();
                }
            }
            if ( swq.eventClock )
            {
                if ( EventClock.Timer == null )
                {
                    new EventClock();
                }
            }
            if ( AsyncDataClock.Timer == null )
            {
                new AsyncDataClock();
            }
            Application.UnLock();

            // Only pages with a server form get the scroll-position restore and the trailing HTML
            // comment.
            if ( this.Page.Form != null )
            {
                this.Page.MaintainScrollPositionOnPostBack = true;
                this.Page.Controls.Add( this.ParseControl( "\n<!--  Powered By: VELLEREN v" + swq.Version + " " + swq.VersionType.ToString() + "  Copyright: ©2015 - 2020 quametia.com All rights reserved.  -->" ) );
            }

            swq.JScript.RegBaseFunction();

            // Pages without a server head get none of the injected markup.
            if ( Header != null )
            {
                if ( !this.Mobile )
                {
                    HtmlLink linkStyle = (HtmlLink)Header.FindControl( "linkStyle" );
                    if ( linkStyle != null )
                    {
                        // 服务器控件的地址按执行的页面解析，而 accLayer 按请求的目录计层：Server.Transfer 到根目录的 Error.aspx 时，
                        // 子目录页面的“../”会超出根目录，故用站点绝对地址（accTheme）
                        linkStyle.Href = accTheme( "css.css" );
                    }

                    // Double braces are literal braces for string.Format. With FontName "Arial"
                    // and FontSize 12 the rule reads font-family:Arial; font-size:12px;.
                    string fontStyle = "\r\n                                    <style>\r\n                                    table, body, input, textarea, select{{ font-family:{0}; font-size:{1}px; }}\r\n                                    </style>\r\n                                    ";
                    fontStyle = string.Format( fontStyle, swq.FontName, swq.FontSize );
                    Header.Controls.Add( this.ParseControl( fontStyle ) );

                    string favicon = swq.SystemVirtualPath + "favicon.ico";
                    Header.Controls.Add( this.ParseControl( "<link rel=\"shortcut icon\" href=\"" + favicon + "\" />\r\n" ) );
                    Header.Controls.Add( this.ParseControl( "<link rel=\"icon\" href=\"" + swq.SystemVirtualPath + swq.LoginLogo + "\" />\r\n" ) );
                    Header.Controls.Add( this.ParseControl( "<link rel=\"apple-touch-icon\" href=\"" + swq.SystemVirtualPath + swq.LoginLogo + "\"/>\r\n" ) );
                    Header.Controls.Add( this.ParseControl( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", swq.SystemVirtualPath + "jscript/jquery-1.11.0.min.js" ) ) );
                    Header.Controls.Add( this.ParseControl( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", accLayer( "Themes/bootstrap/dist/js/bootstrap.min.js" ) ) ) );
                    Header.Controls.Add( this.ParseControl( "<link rel=\"stylesheet\"  type=\"text/css\" href=\"" + accLayer( "Themes/bootstrap/dist/css/bootstrap.css" ) + "\"/>\r\n" ) );

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine();
                    sb.AppendLine( "<!--[if lt IE 9]>" );
                    sb.AppendLine( "    <script src=\"" + accLayer( "Themes/bootstrap/html5shiv.js" ) + "\"></script>" );
                    sb.AppendLine( "    <script src=\"" + accLayer( "Themes/bootstrap/respond.min.js" ) + "\"></script>" );
                    sb.AppendLine( "<![endif]-->" );
                    sb.AppendLine();
                    Header.Controls.Add( this.ParseControl( sb.ToString() ) );

                    // This tag is added last but inserted at index 0, so it becomes the first
                    // child of the head.
                    Header.Controls.AddAt( 0, this.ParseControl( "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge,chrome=1\">\r\n" ) );
                }
                else
                {
                    HtmlLink mobileCss = (HtmlLink)Header.FindControl( "mobileCss" );
                    if ( mobileCss != null )
                    {
                        if ( IsStudent )
                        {
                            mobileCss.Href = "";
                        }
                        else
                        {
                            mobileCss.Href = "";
                        }
                    }

                    string favicon = swq.SystemVirtualPath + "favicon.ico";
                    // AddHeader inserts before the head's last control, so these calls keep their
                    // order and all land ahead of that control.
                    AddHeader( "\r\n<link rel=\"shortcut icon\" href=\"" + favicon + "\" />\r\n" );
                    AddHeader( "<link rel=\"icon\" href=\"" + swq.SystemVirtualPath + swq.LoginLogo + "\" />\r\n" );
                    AddHeader( "<link rel=\"apple-touch-icon\" href=\"" + swq.SystemVirtualPath + swq.LoginLogo + "\"/>\r\n" );
                    AddHeader( "\r\n" );
                    AddHeader( "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=0\">\r\n" );
                    AddHeader( "<meta name=\"format-detection\" content=\"telephone=yes\">\r\n" );
                    AddHeader( "<meta name=\"apple-mobile-web-app-capable\" content=\"yes\">\r\n" );
                    AddHeader( "<meta name=\"apple-mobile-web-app-status-bar-style\" content=\"black\">\r\n" );
                    AddHeader( "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge,chrome=1\">\r\n" );
                    AddHeader( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", GetMobilePath( "JScript/Cookie.js" ) ) );
                    AddHeader( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", GetMobilePath( "jscript/jquery-1.11.0.min.js" ) ) );
                    AddHeader( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", accLayer( "Themes/bootstrap/dist/js/bootstrap.min.js" ) ) );
                    AddHeader( "<link rel=\"stylesheet\"  type=\"text/css\" href=\"" + accLayer( "Themes/bootstrap/dist/css/bootstrap.css" ) + "\"/>\r\n" );
                    AddHeader( "<link rel=\"stylesheet\"  type=\"text/css\" href=\"" + accLayer( "weixin/css/weui.min.css" ) + "\"/>\r\n" );
                    AddHeader( "<link rel=\"stylesheet\"  type=\"text/css\" href=\"" + accLayer( "weixin/css/jquery-weui.min.css" ) + "\"/>\r\n" );
                    AddHeader( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", accLayer( "weixin/js/jweixin-1.4.0.js" ) ) );
                    AddHeader( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", accLayer( "mobile/jscript/mt-mobile.js" ) ) );
                    AddHeader( "<link rel=\"stylesheet\"  type=\"text/css\" href=\"" + GetMobilePath( "themes/css.css" ) + "\"/>\r\n" );
                    // AddPageButtom places this script just before the page's last top-level
                    // control instead of in the head.
                    AddPageButtom( string.Format( "<script src=\"{0}\" type=\"text/javascript\"></script>\r\n", accLayer( "weixin/js/jquery-weui.js" ) ) );
                    // A blank line is put first in the head; the tags added above stay in order
                    // behind it.
                    Header.Controls.AddAt( 0, this.ParseControl( "\r\n" ) );
                }
            }

            if ( this.Page.Form != null )
            {
                // Only direct children of the form are visited, so a GridView nested in another
                // container is neither changed here nor given the PreRender hook.
                foreach ( Control control in this.Page.Form.Controls )
                {
                    if ( control is GridView )
                    {
                        GridView gv = (GridView)control;
                        // A CellSpacing of -1 leaves the property unset so the control does not
                        // render it, and the explicit attribute sets cellspacing to 0 instead.
                        gv.GridLines = GridLines.None;
                        gv.CellSpacing = -1;
                        gv.Attributes.Add( "cellspacing", "0" );
                        gv.PreRender += new EventHandler( gv_PreRender );
                    }
                }
            }

            // FindControl on the page also reaches GridView1 when it is not a direct child of the
            // form, though this path adds no gv_PreRender hook.
            GridView gridView1 = (GridView)this.Page.FindControl( "GridView1" );
            if ( gridView1 != null )
            {
                gridView1.GridLines = GridLines.None;
                gridView1.CellSpacing = -1;
                gridView1.Attributes.Add( "cellspacing", "0" );
            }

            FormView fvStudent = (FormView)this.Page.FindControl( "fvStudent" );
            if ( fvStudent != null )
            {
                fvStudent.GridLines = GridLines.None;
                fvStudent.CellSpacing = -1;
                fvStudent.Attributes.Add( "cellspacing", "0" );
            }

            TextBox tbxSignInID = (TextBox)this.Page.FindControl( "tbxSignInID" );
            if ( tbxSignInID != null )
            {
                // Browser autocomplete is turned off for these ID and barcode entry boxes.
                tbxSignInID.AutoCompleteType = AutoCompleteType.Disabled;
            }
            TextBox tbxBarcode = (TextBox)this.Page.FindControl( "tbxBarcode" );
            if ( tbxBarcode != null )
            {
                tbxBarcode.AutoCompleteType = AutoCompleteType.Disabled;
            }
            TextBox tbxStudentID = (TextBox)this.Page.FindControl( "tbxStudentID" );
            if ( tbxStudentID != null )
            {
                tbxStudentID.AutoCompleteType = AutoCompleteType.Disabled;
            }

            HyperLink hlkSMS = (HyperLink)this.Page.FindControl( "hlkSMS" );
            if ( hlkSMS != null )
            {
                // hlkSMS is always hidden; hlkWX shows only when swq.wx is nonzero.
                hlkSMS.Visible = false;
            }
            HyperLink hlkWX = (HyperLink)this.Page.FindControl( "hlkWX" );
            if ( hlkWX != null )
            {
                hlkWX.Visible = swq.wx != 0;
            }

            // Each date box that exists gets an AutoComplete="off" attribute; IDs with no matching
            // control are skipped.
            StringArr dateBoxes = new StringArr();
            dateBoxes.Items.Add( "tbxStartDate" );
            dateBoxes.Items.Add( "tbxEndDate" );
            dateBoxes.Items.Add( "tbxDateAndTime" );
            dateBoxes.Items.Add( "tbxExpiryDate" );
            foreach ( string id in dateBoxes.Items )
            {
                TextBox tbx = (TextBox)this.Page.FindControl( id );
                if ( tbx != null )
                {
                    tbx.Attributes.Add( "AutoComplete", "off" );
                }
            }

            // With no geturl in the query string, the back control is shown disabled. Its class
            // gets exactly one " disabled", and its second child, when that child is an
            // HtmlControl, loses its onclick.
            Control back = this.Page.FindControl( "__mt_labBack" );
            if ( back is HtmlContainerControl )
            {
                HtmlContainerControl labBack = (HtmlContainerControl)back;
                if ( labBack != null )
                {
                    if ( string.IsNullOrEmpty( Request.QueryString["geturl"] ) )
                    {
                        labBack.Disabled = true;
                        // Removing the marker and then appending it keeps a single copy: "btn
                        // disabled" becomes "btn", then "btn disabled" again.
                        labBack.Attributes["class"] = labBack.Attributes["class"].Replace( " disabled", "" ) + " disabled";
                        if ( labBack.Controls.Count > 1 && labBack.Controls[1] is HtmlControl )
                        {
                            HtmlControl inner = (HtmlControl)labBack.Controls[1];
                            inner.Disabled = true;
                            inner.Attributes["onclick"] = "";
                        }
                    }
                }
            }
            else
            {
                // This branch runs only when the control is not an HtmlContainerControl. A null
                // result casts to null and is skipped by the check below.
                HtmlButton btnBack = (HtmlButton)back;
                if ( btnBack != null )
                {
                    if ( string.IsNullOrEmpty( Request.QueryString["geturl"] ) )
                    {
                        btnBack.Disabled = true;
                        btnBack.Attributes["class"] = btnBack.Attributes["class"].Replace( " disabled", "" ) + " disabled";
                        if ( btnBack.Controls.Count > 1 && btnBack.Controls[1] is HtmlControl )
                        {
                            HtmlControl inner = (HtmlControl)btnBack.Controls[1];
                            inner.Disabled = true;
                            inner.Attributes["onclick"] = "";
                        }
                    }
                }
            }

            if ( this.Context != null )
            {
                ScriptManager scriptManager = (ScriptManager)this.Page.FindControl( "ScriptManager1" );
                if ( scriptManager != null )
                {
                    // Lets the ScriptManager redirect on errors exactly when custom errors are on;
                    // page_Error reads this flag.
                    scriptManager.AllowCustomErrorsRedirect = this.Context.IsCustomErrorEnabled;
                }
            }
        }

        /// <summary>
        /// Inserts at Count - 1, just ahead of the head's last control. With a head holding
        /// [title], AddHeader(a) then AddHeader(b) gives [a, b, title]. The head needs at least one
        /// control, because Count - 1 must not be negative.
        /// </summary>
        public void AddHeader( string code )
        {
            if ( Header != null ) Header.Controls.AddAt( Header.Controls.Count - 1, this.ParseControl( code ) );
        }

        public void AddPageButtom( string code )
        {
            // Uses the same placement as AddHeader, but in the page's top-level control
            // collection.
            this.Page.Controls.AddAt( this.Page.Controls.Count - 1, this.ParseControl( code ) );
        }

        private void gv_PreRender( object sender, EventArgs e )
        {
            GridView gv = (GridView)sender;
            // The header and footer get thead and tfoot sections only when there are data rows.
            // UseAccessibleHeader renders the header cells as th.
            if ( gv.Rows.Count > 0 )
            {
                gv.UseAccessibleHeader = true;
                gv.HeaderRow.TableSection = TableRowSection.TableHeader;
                gv.FooterRow.TableSection = TableRowSection.TableFooter;
            }
        }

        private void page_Error( object sender, EventArgs e )
        {
            // Acts only when custom errors are on. The last exception goes to swq.LastError and
            // the browser is sent to Error.aspx, for example SystemVirtualPath +
            // "Mobile/Student/Error.aspx" for a mobile student page. A ScriptManager that
            // disallows custom error redirects leaves the error alone here.
            if ( this.Context != null && this.Context.IsCustomErrorEnabled )
            {
                ScriptManager scriptManager = ScriptManager.GetCurrent( this.Page );
                if ( scriptManager != null )
                {
                    if ( scriptManager.AllowCustomErrorsRedirect )
                    {
                        swq.LastError = Server.GetLastError();
                        System.Web.HttpContext.Current.Response.Redirect( swq.SystemVirtualPath + ( this.Mobile ? "Mobile/" : "" ) + ( IsStudent ? "Student/" : "" ) + "Error.aspx" );
                    }
                }
                else
                {
                    swq.LastError = Server.GetLastError();
                    System.Web.HttpContext.Current.Response.Redirect( swq.SystemVirtualPath + ( this.Mobile ? "Mobile/" : "" ) + ( IsStudent ? "Student/" : "" ) + "Error.aspx" );
                }
            }
        }

        private void page_PreRender( object sender, EventArgs e )
        {
            // Raises the counter after the Load handlers have run and emits the ticket that the
            // next post will return.
            CounterSave();
        }

        /// <summary>
        /// Undoes the disabling done at Load for pages without geturl, so the back control
        /// navigates to url through __mt_location.
        /// </summary>
        public void SetBackDef( string url )
        {
            HtmlContainerControl labBack = (HtmlContainerControl)this.Page.FindControl( "__mt_labBack" );
            if ( labBack != null )
            {
                if ( string.IsNullOrEmpty( Request.QueryString["geturl"] ) )
                {
                    labBack.Disabled = false;
                    // Removes the marker added at Load, so "btn disabled" becomes "btn".
                    labBack.Attributes["class"] = labBack.Attributes["class"].Replace( " disabled", "" );
                    if ( labBack.Controls.Count > 1 && labBack.Controls[1] is HtmlControl )
                    {
                        HtmlControl inner = (HtmlControl)labBack.Controls[1];
                        inner.Disabled = false;
                        inner.Attributes["onclick"] = "__mt_location('" + url + "');";
                    }
                }
            }
        }

        #region >>>>>> 私有方法 >>>>>>>

        /// <summary>
        /// 当前回话中存入的页面当前计数器值
        /// </summary>
        private int RefreshCounter
        {
            get
            {
                // A missing or non-int session value reads as 0.
                return (Session[RefreshTicketCounter] is int) ? (int)Session[RefreshTicketCounter] : 0;
            }

            set
            {
                Session[RefreshTicketCounter] = value;
            }
        }

        /// <summary>
        /// 启动时 增量
        /// </summary>
        private void CounterStart()
        {
            RefreshCounter++;
        }

        /// <summary>
        /// 页面完成载入时计数器保存 
        /// 增量、隐藏域写入
        /// </summary>
        private void CounterSave()
        {
            // The counter is incremented first and then written, so the hidden field carries the
            // new value, which the next post hands back to CurrentTicket.
            RefreshCounter++;
            ClientScript.RegisterHiddenField( CurrentRefreshTicketEntry, RefreshCounter.ToString() );
        }

        /// <summary>
        /// 判断是否是刷新页面
        /// </summary>
        public bool IsPageRefresh
        {
            get
            {
                // False until InitPageRefresh has stored a value for this request.
                object ret = System.Web.HttpContext.Current.Items[PageRefreshEntry];
                if ( ret == null ) return false;
                else return (bool)ret;
            }
        }

        /// <summary>
        /// 取得或设置上一次的票面数 
        /// </summary>
        private int LastTicket
        {
            get
            {
                return (Session[LastRefreshTicketEntry] is int) ? (int)Session[LastRefreshTicketEntry] : 0;
            }
            set
            {
                Session[LastRefreshTicketEntry] = value;
            }
        }

        /// <summary>
        /// 取得当前的票面数 
        /// </summary>
        private int CurrentTicket
        {
            get
            {
                // Request's indexer looks the key up across the query string, form, cookies and
                // server variables; swq.Tools.GetInt converts the text.
                return swq.Tools.GetInt( Request[CurrentRefreshTicketEntry] );
            }
        }

        /// <summary>
        /// 在页面初始化时，判断是否是刷新 
        /// 如果是刷新，则不增量更新页面票面值 
        /// </summary>
        private void InitPageRefresh()
        {
            int lastTicket = LastTicket;
            int currentTicket = CurrentTicket;
            // Trace, taking a missing field as 0: on a first GET, current 0 and last 0 is not a
            // refresh, and PreRender writes 1. The post then carries 1, which beats last 0, so
            // last becomes 1 and PreRender writes 2. Resending that same post carries 1 again,
            // which is not above last 1, so it counts as a refresh. A request with no field after
            // LastTicket has passed 0 also counts as a refresh.
            if ( currentTicket > lastTicket || (currentTicket == lastTicket && currentTicket == 0) )
            {
                LastTicket = currentTicket;
                System.Web.HttpContext.Current.Items[PageRefreshEntry] = false;
            }
            else
            {
                System.Web.HttpContext.Current.Items[PageRefreshEntry] = true;
            }
        }
        #endregion

        /// <summary>
        /// 验证页面POST是否重复 
        /// </summary>
        public void VerifyPost()
        {
            // The application lock is held across the check. The hash covers every form value
            // whose key does not start with "__", which leaves out ASP.NET's own hidden fields
            // such as __VIEWSTATE, plus the path and query.
            Application.Lock();

            string strPost = "";
            foreach ( string inputkey in Request.Form.Keys )
            {
                if ( !inputkey.StartsWith( "__" ) )
                {
                    strPost += Request.Form[ inputkey ];
                }
            }
            strPost += Request.Url.PathAndQuery;

            int intPost = strPost.GetHashCode();

            if ( Session["post"] != null && Session["posttime"] != null && Session["post"] is int && Session["posttime"] is DateTime )
            {
                // A post is a repeat when its hash equals the stored one within VerifyPostSeconds
                // of the stored time. A repeat does not refresh the stored time. With 10 seconds,
                // the same post sent at 0 s and again at 5 s is rejected the second time, while at
                // 11 s it is accepted and restarts the window.
                if ( (int)Session["post"] == intPost && ((DateTime)Session["posttime"]).AddSeconds( swq.VerifyPostSeconds ) >= DateTime.Now )
                {
                    Message.Show( "请勿重复提交信息！" );
                    return;
                }
                else
                {
                    Session["posttime"] = DateTime.Now;
                    Session["post"] = intPost;
                }
            }
            else
            {
                Session["posttime"] = DateTime.Now;
                Session["post"] = intPost;
            }

            Application.UnLock();
        }

        #region >>>>>> Layer >>>>>>

        /// <summary>
        /// 目录次序特殊计数属性
        /// </summary>
        public int LayerIndex
        {
            get
            {
                string path = swq.SystemVirtualPath;
                // A FilePath equal to or shorter than the root yields 0, which means no "../"
                // prefix.
                if ( Request.FilePath.Length > path.Length )
                {
                    // Counts the folders below SystemVirtualPath. With "/" and FilePath
                    // "/User/AnnShow.aspx", the remainder "User/AnnShow.aspx" splits into 2 parts,
                    // giving 1; a page at the root gives 0.
                    return Request.FilePath.Substring( path.Length, Request.FilePath.Length - path.Length ).Split( '/' ).Length - 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 当前页面的字符目录特殊字符属性
        /// </summary>
        public string Layer
        {
            get
            {
                return GetLayer( LayerIndex );
            }
        }

        /// <summary>
        /// 获取固定层次的特殊字符字符串表示
        /// </summary>
        /// <param name="I">目录层数</param>
        /// <returns></returns>
        public static string GetLayer( int I )
        {
            string callvalue = null;
            if ( I > 0 )
            {
                for ( int i = 0; i < I; i++ )
                {
                    callvalue += "../";
                }
            }
            else
            {
                if ( I == 0 )
                {
                    callvalue = "";
                }
            }
            return callvalue;
        }

        /// <summary>
        /// 相对当前级别
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string accLayer( string path )
        {
            if ( !string.IsNullOrEmpty( path ) )
            {
                string tmp = path.ToLower().Trim();

                // The scheme test uses a lower-cased, trimmed copy, but the path is returned as
                // given. Relative paths get the Layer prefix, so a page one folder down gets "../"
                // + "Themes/x.css". Null or empty input returns null.
                if ( !tmp.StartsWith( "http://" ) && !tmp.StartsWith( "https://" ) && !tmp.StartsWith( "ftp://" ) )
                {
                    return this.Layer + path;
                }
                else
                {
                    return path;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 相对主题目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string accTheme( string path )
        {
            // Unlike accLayer, the result is rooted at SystemVirtualPath and does not depend on
            // the page's folder depth.
            return swq.SystemVirtualPath + "Themes/" + swq.ThemeName + "/" + path;
        }

        /// <summary>
        /// 获取重写页面的页面名
        /// </summary>
        /// <returns></returns>
        public string getMTPageName()
        {
            string path = swq.SystemVirtualPath;
            string pagename = Request.Url.AbsolutePath;

            // With SystemVirtualPath "/app/" and path "/app/User/Password.aspx", the result is
            // "User_Password.aspx". A path outside the root keeps its leading slash, which becomes
            // "_".
            if ( pagename.StartsWith( path ) )
            {
                pagename = pagename.Substring( path.Length );
            }

            pagename = pagename.Replace( "/", "_" );
            return pagename;
        }

        /// <summary>
        /// 跳转到伪静态页面
        /// </summary>
        public void toRewritePage()
        {
            string url = swq.SystemVirtualPath + "RewritePages/" + this.getMTPageName();
            // When JudgeRewriteFileExists is set, the redirect happens only if the rewritten file
            // exists on disk; otherwise it always happens. Request.Url.Query already includes its
            // leading "?".
            if ( swq.JudgeRewriteFileExists )
            {
                if ( System.IO.File.Exists( Server.MapPath( url ) ) )
                {
                    Response.Redirect( url + Request.Url.Query );
                }
            }
            else
            {
                Response.Redirect( url + Request.Url.Query );
            }
        }

        /// <summary>
        /// 获取移动端相对路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public String GetMobilePath( String path )
        {
            // Always rooted at SystemVirtualPath + "Mobile/", whatever the page's depth.
            return swq.SystemVirtualPath + "Mobile/" + path;
        }
        #endregion

        protected override void InitializeCulture()
        {
            base.InitializeCulture();

            // A named Language sets the UI culture. The format culture comes from Area, or else
            // from the current culture's name.
            if ( swq.Language != "Auto" )
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo( swq.Language );
                System.Globalization.CultureInfo ci;
                if ( swq.Area != "Auto" )
                {
                    // CreateSpecificCulture returns a new, writable culture, so the DateTimeFormat
                    // overrides below can be set on it.
                    ci = System.Globalization.CultureInfo.CreateSpecificCulture( swq.Area );
                }
                else
                {
                    ci = System.Globalization.CultureInfo.CreateSpecificCulture( System.Threading.Thread.CurrentThread.CurrentCulture.Name );
                }
                if ( !string.IsNullOrEmpty( swq.ShortDatePattern ) ) ci.DateTimeFormat.ShortDatePattern = swq.ShortDatePattern;
                if ( !string.IsNullOrEmpty( swq.LongTimePattern ) ) ci.DateTimeFormat.LongTimePattern = swq.LongTimePattern;
                if ( !string.IsNullOrEmpty( swq.AMDesignator ) ) ci.DateTimeFormat.AMDesignator = swq.AMDesignator;
                if ( !string.IsNullOrEmpty( swq.PMDesignator ) ) ci.DateTimeFormat.PMDesignator = swq.PMDesignator;
                if ( !string.IsNullOrEmpty( swq.CurrencySymbol ) )
                {
                    // A fresh NumberFormatInfo carries invariant defaults, so setting a currency
                    // symbol also resets the culture's other number settings, such as the decimal
                    // separator, to invariant values.
                    System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                    nfi.CurrencySymbol = swq.CurrencySymbol;
                    ci.NumberFormat = nfi;
                }

                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }
            else
            {
                // With Language "Auto" the UI culture is left as it is; only the format culture is
                // rebuilt, from Area or the current culture, with the same overrides.
                System.Globalization.CultureInfo ci;
                ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
                if ( swq.Area != "Auto" )
                {
                    ci = System.Globalization.CultureInfo.CreateSpecificCulture( swq.Area );
                }
                else
                {
                    ci = System.Globalization.CultureInfo.CreateSpecificCulture( System.Threading.Thread.CurrentThread.CurrentCulture.Name );
                }
                if ( !string.IsNullOrEmpty( swq.ShortDatePattern ) ) ci.DateTimeFormat.ShortDatePattern = swq.ShortDatePattern;
                if ( !string.IsNullOrEmpty( swq.LongTimePattern ) ) ci.DateTimeFormat.LongTimePattern = swq.LongTimePattern;
                if ( !string.IsNullOrEmpty( swq.AMDesignator ) ) ci.DateTimeFormat.AMDesignator = swq.AMDesignator;
                if ( !string.IsNullOrEmpty( swq.PMDesignator ) ) ci.DateTimeFormat.PMDesignator = swq.PMDesignator;
                if ( !string.IsNullOrEmpty( swq.CurrencySymbol ) )
                {
                    System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                    nfi.CurrencySymbol = swq.CurrencySymbol;
                    ci.NumberFormat = nfi;
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }
        }
    }
}
