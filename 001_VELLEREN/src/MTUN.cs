/*
 * Provides shared web-page plumbing: page bases that differ only in the flags they pass to
 * bcUserInfo, a Message collector, and StringID. Message reports validation errors as a
 * client-script prompt, a redirect to Error.aspx, or a server transfer to it. StringID turns a
 * separator-joined integer list into an int collection and back. The pages built on these follow
 * one order: Login gathers every input problem into a Message and calls CallValidate, and only
 * when that returns true does it build the user or student session and navigate away. UserPurview
 * is what Login reads to choose the starting school, through its ReadSchools list. A Message in
 * Redirect or Transfer mode ends the current request, so code after a failing CallValidate or Show
 * does not run.
 */
namespace VELLEREN
{
    using Microsoft.SqlServer.Server;
    using static VELLEREN.SafeConverter;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The three top-level page bases differ only in the arguments they hand to the bcUserInfo
    /// constructor; a page picks its behaviour by which one it derives from, as _Default,
    /// GetStudentPhoto and Login do with staticUserInfo.
    /// </summary>
    public class autoUserInfo : bcUserInfo
    {
        public autoUserInfo() : base(false) { }
    }
    public class staticUserInfo : bcUserInfo
    {
        public staticUserInfo() : base(false, true, false) { }
    }
    public class errorUserInfo : bcUserInfo
    {
        public errorUserInfo() : base(false , false,false) { }
    }
    /// <summary>
    /// m holds same-named variants of the three bases; each passes true where the top-level version
    /// passes false (the single flag for autoUserInfo, the third argument for the other two), so a
    /// page chooses between the sets by qualifying the base name with m.
    /// </summary>
    public class m
    {
        public class autoUserInfo : bcUserInfo
        {
            public autoUserInfo() : base(true) { }
        }
        public class staticUserInfo : bcUserInfo
        {
            public staticUserInfo() : base(false, true, true) { }
        }
        public class errorUserInfo : bcUserInfo
        {
            public errorUserInfo() : base(false, false, true) { }
        }
    }
    /// <summary>
    /// Marked Serializable, like StringID which its fields hold, so the whole object graph can be
    /// serialized.
    /// </summary>
    [Serializable]
    
    public class UserPurview
    {
        public StringID UserGroup;
        public StringID Purview;
        public StringID PurviewGroup;
        public StringID PurviewRole;
        public string GroupNames;
        public string Password;
        public string mobile;

        /// <summary>
        /// ReadSchools and SchoolPurviews start empty rather than null, so Login.UserCookie can
        /// read ReadSchools.Items.Count on any instance; the other StringID fields stay null until
        /// assigned.
        /// </summary>
        public StringID ReadSchools = new StringID();
        public Dictionary<int, string[]> SchoolPurviews = new Dictionary<int, string[]>();
    }
    /// <summary>
    /// Collects error strings and, on CallValidate, reports them in the way chosen by Mode; an
    /// empty collection means validation passed.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// msgs holds the entries shown to the user; _errmsg keeps a parallel semicolon-joined copy
        /// that Add appends to but Clear and AddAt leave untouched.
        /// </summary>
        private List<String> msgs;
		private System.Web.UI.Page _Page;
        /// <summary>
        /// Redirect is the default, so unless Mode is set a failing CallValidate sends the browser
        /// to Error.aspx and ends the response.
        /// </summary>
        private MessageMode _Mode = MessageMode.Redirect;
        private string _GetURL = "";
        private string _errmsg = "";
		private bool _No = false;
        private bool _mobile = false;
        private bool _isstudent = false;
        /// <summary>
        /// 3 is the type passed to mt_prompt in the script modes when PromptType is never set.
        /// </summary>
        private int _promptType = 3;
        public Message()
		{
			// Handler as Page yields null when the current handler is not a Page; the script modes
			// then fail at _Page.ClientScript, while Redirect and Transfer use only
			// HttpContext.Current.
			this._Page = HttpContext.Current.Handler as Page;
			this.msgs = new List<string>();
		}
		public Message( System.Web.UI.Page _page)
		{
			this._Page = _page;
			this.msgs = new List<string>();
		}
        public Message(bool mobile)
        {
            this._Page = HttpContext.Current.Handler as Page;
            this.msgs = new List<string>();
            this._mobile = mobile;
        }
        public Message( System.Web.UI.Page _page ,bool mobile)
        {
            this._Page = _page;
            this.msgs = new List<string>();
            this._mobile = mobile;
        }
        public int Count
        {
            get
            {
                return this.msgs.Count;
            }
        }
        /// <summary>
        /// 7 成功 6 圈,checked 5 成功 ok 卷轴 4 asterisk 3 提示 info 2 警告 warning 1 errword 错误 0 问号 help
        /// </summary>
        public int PromptType
        {
            get
            {
                return this._promptType;
            }
            set
            {
                this._promptType = value;
            }
        }
        public bool Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                _mobile = value;
            }
        }
        public bool IsStudent
        {
            get
            {
                return _isstudent;
            }
            set
            {
                _isstudent = value;
            }
        }
        public bool No
		{
            get
            {
                return _No;
            }
			set 
			{
				this._No = value;
			}
		}
		/// <summary>
		/// Write-only; the Show overloads that take a URL set the backing field directly instead.
		/// </summary>
		public String GetURL
		{
			set 
			{
				this._GetURL = value;
			}
		}
		public string errmsg
		{
			get 
			{
				return _errmsg;
			}
			set
			{
				_errmsg = value;
			}
		}
		public  void Add(string item)
        {
			// Each item is also appended with a trailing semicolon, so adding "a" then "b" leaves
			// errmsg as "a;b;".
			this._errmsg += item + ";";
            this.msgs.Add(item);
        }
        public void Clear()
        {
            // Only msgs is emptied; errmsg keeps the text of earlier Add calls.
            this.msgs.Clear();
        }
        public void AddAt(string item, int index)
        {
            // Insert throws ArgumentOutOfRangeException when index is negative or above Count;
            // errmsg is not updated here.
            this.msgs.Insert(index, item);
        }
        public Boolean Validate
        {
            get
            {
				// Unlike CallValidate this has no side effect, so Login uses it to decide whether
				// later checks are still worth running.
				return (this.msgs.Count <= 0);
            }
        }
        public MessageMode Mode
        {
            get
            {
                return this._Mode;
            }
            set
            {
                this._Mode = value;
            }
        }
		public System.Web.UI.Page Page
		{
			get
			{
				return _Page;
			}
		}
        /// <summary>
        /// Returns true and does nothing when no messages were added; otherwise reports them per
        /// Mode and returns false. In Redirect and Transfer modes the response ends, so a caller
        /// only sees false in the script modes or with an unrecognised Mode.
        /// </summary>
        public Boolean CallValidate()
        {
            if (this.msgs.Count > 0)
            {
				// The three script-style modes share one output path here; nothing in this method
				// tells them apart.
				if( this._Mode == MessageMode.Script || this._Mode == MessageMode.InformationClose || this._Mode == MessageMode.SelfClick )
				{
					string msg = "";
					for( int i=0;i<this.msgs.Count;i++)
					{
						// Each entry gets an optional "1." style number, has single quotes escaped
						// as \' so the text stays inside the JavaScript string literal, and ends
						// with a literal backslash-n that the script turns into a line break.
						// Example: entries "a'b" and "c" with No set give 1.a\'b\n2.c\n.
						msg += (this.No?(i+1)+".":"") + this.msgs[i].ToString().Replace("'","\\'") + "\\n" ;
					}
                    // Mobile pages get a plain alert; others call the page-side mt_prompt with
                    // PromptType, e.g. mt_prompt('1.a\'b\n2.c\n',3);.
                    if ( this.Mobile )
                        msg = "alert('" + msg + "');";
                    else
                    {
                        msg = "mt_prompt('" + msg+"'," + PromptType + ");";
                    }

					// When a URL was supplied, the browser navigates there after the prompt
					// statement runs.
					if( this._GetURL!=null && this._GetURL.Trim()!="" )
					{
						msg += "this.location='"+this._GetURL+"';";
					}
					// ClientScript registers one block per type and key, so with the fixed key
					// message_js only the first CallValidate on a page emits a script; the final
					// true wraps it in script tags.
					this._Page.ClientScript.RegisterClientScriptBlock(typeof(string),"message_js",msg,true);
				}
                else if (this._Mode == MessageMode.Redirect)
                {
                    string msg = "";
                    for (int i = 0; i < this.msgs.Count; i++)
                    {
                        // Entries become [li]...[/li] markup, e.g. [li]1.a[/li][li]2.c[/li], which
                        // is then URL-encoded into the Text query value; quotes are not escaped
                        // here because no script literal is built.
                        msg += "[li]" + (this.No ? (i + 1) + "." : "") + this.msgs[i].ToString() + "[/li]";
                    }
                    // The path gets Mobile/ and then Student/ as flagged; passing true ends the
                    // response, so nothing after this call runs.
                    System.Web.HttpContext.Current.Response.Redirect(swq.SystemVirtualPath + (this.Mobile?"Mobile/":"") + (IsStudent?"Student/":"")+ "Error.aspx?Text=" + System.Web.HttpContext.Current.Server.UrlEncode(msg), true);
                }
                else if (this._Mode == MessageMode.Transfer)
                {
                    string msg = "";
                    for (int i = 0; i < this.msgs.Count; i++)
                    {
                        msg += "[li]" + (this.No ? (i + 1) + "." : "") + this.msgs[i].ToString() + "[/li]";
                    }
                    // Server.Transfer runs the error page on the server without a browser round
                    // trip, so the address bar keeps the current URL and the current page's
                    // execution ends.
                    System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath + (this.Mobile ? "Mobile/" : "") + (IsStudent ? "Student/" : "") + "Error.aspx?Text=" + System.Web.HttpContext.Current.Server.UrlEncode(msg));
                }
                else
                {
                    
                }
                // Reached only when execution was not ended, that is in the script modes or with
                // an unrecognised Mode, which shows nothing.
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Every Show overload builds a fresh Message for one value, turns numbering off and calls
        /// CallValidate; properties the overload doesn't set keep their defaults (Redirect mode,
        /// PromptType 3, not mobile, not student). value must not be null because ToString is
        /// called on it.
        /// </summary>
        public static void Show( object value )
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
            msg.CallValidate();
        }
        public static void Show(object value, MessageMode Mode)
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
			msg.Mode = Mode;
            msg.CallValidate();
        }
        /// <summary>
        ///    7 成功 6 圈,checked 5 成功 ok 卷轴 4 asterisk 3 提示 info 2 警告 warning 1 errword 错误 0 问号 help
        /// </summary>
        /// <param name="value"></param>
        /// <param name="PromptType"></param>
        public static void Show(object value, int PromptType)
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
            msg.Mode = MessageMode.Script;
            msg.PromptType = PromptType;
            msg.CallValidate();
        }
        public static void Show(object value, string Url, MessageMode Mode)
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
			// Sets the private field directly since the GetURL property has only a setter; the URL
			// matters only in the script modes.
			msg._GetURL = Url;
			msg.Mode = Mode;
            msg.CallValidate();
        }
        public static void Show(object value, bool mobile )
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
            msg.Mobile = mobile;
            msg.CallValidate();
        }
        public static void Show(object value, MessageMode Mode ,bool mobile)
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
			msg.Mode = Mode;
            msg.Mobile = mobile;
            msg.CallValidate();
        }
        public static void Show(object value, string Url, MessageMode Mode, bool mobile )
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
            msg._GetURL = Url;
            msg.Mode = Mode;
            msg.Mobile = mobile;
            msg.CallValidate();
        }
        public static void Show(object value, bool mobile, bool isStudent)
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
            msg.Mobile = mobile;
            msg.IsStudent = isStudent;
            msg.CallValidate();
        }
        public static void Show(object value, MessageMode Mode, bool mobile, bool isStudent)
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
            msg.Mode = Mode;
            msg.Mobile = mobile;
            msg.IsStudent = isStudent;
            msg.CallValidate();
        }
        public static void Show(object value, string Url, MessageMode Mode, bool mobile, bool isStudent)
        {
            Message msg = new Message();
            msg.Add(value.ToString());
            msg.No = false;
            msg._GetURL = Url;
            msg.Mode = Mode;
            msg.Mobile = mobile;
            msg.IsStudent = isStudent;
            msg.CallValidate();
        }
        /// <summary>
        /// 在当前ie窗口中打开指定路径的程序
        /// 在响应结束之后，将跳转到指定的路径进行系统的跳转
        /// </summary>
        /// <param name="code">错误代码</param>
        public static void ShowRedirect(int code)
        {
            // Response.Redirect without a second argument ends the response; Error.aspx receives
            // the number in the code query value.
            System.Web.HttpContext.Current.Response.Redirect(swq.SystemVirtualPath+string.Format("Error.aspx?code={0}", code));
        }
        /// <summary>
        /// 在未跳转到指定目标页面的情况下，直接通过调用显示的方式，转换到指定的逻辑页面
        /// 与Redirect方式造成的跳转产生的一个请求回合，所重写的地址并不改变，只是对当前的response.write指定的页面信息发生改变
        /// </summary>
        /// <param name="code"></param>
        public static void ShowTransfer(int code)
        {
            // Same target as ShowRedirect but via Server.Transfer, so the browser keeps its
            // current address.
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath+string.Format("Error.aspx?code={0}", code));
        }
        public static void ShowTransfer(int code, ExceptionType ex)
        {
            // The ExceptionType travels as its integer value in the type query value.
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath+string.Format("Error.aspx?code={0}&type={1}", code, (int)ex));
        }
        public static void ShowTransfer(string text)
        {
            // Free text is URL-encoded; ASP.NET query keys are case-insensitive, so this
            // lower-case text and the Text used by CallValidate reach the same key.
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath + string.Format("Error.aspx?text={0}", HttpContext.Current.Server.UrlEncode(text)));
        }
        public static void ShowTransfer(string text,ExceptionType ex )
        {
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath + string.Format("Error.aspx?text={0}&type={1}", HttpContext.Current.Server.UrlEncode(text), (int)ex));
        }
        public static void ShowRedirect(int code,bool mobile)
        {
            // The mobile overloads insert Mobile/ right after the virtual path, matching the
            // prefix CallValidate uses.
            System.Web.HttpContext.Current.Response.Redirect(swq.SystemVirtualPath+(mobile?"Mobile/":"")+string.Format("Error.aspx?code={0}", code));
        }
        /// <summary>
        /// 在未跳转到指定目标页面的情况下，直接通过调用显示的方式，转换到指定的逻辑页面
        /// 与Redirect方式造成的跳转产生的一个请求回合，所重写的地址并不改变，只是对当前的response.write指定的页面信息发生改变
        /// </summary>
        /// <param name="code"></param>
        public static void ShowTransfer(int code, bool mobile)
        {
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath+(mobile?"Mobile/":"")+string.Format("Error.aspx?code={0}", code));
        }
        public static void ShowTransfer(int code, ExceptionType ex, bool mobile)
        {
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath+(mobile?"Mobile/":"")+string.Format("Error.aspx?code={0}&type={1}", code, (int)ex));
        }
        public static void ShowTransfer(string text, bool mobile)
        {
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath + (mobile ? "Mobile/" : "") + string.Format("Error.aspx?text={0}", HttpContext.Current.Server.UrlEncode(text)));
        }
        public static void ShowTransfer(string text, ExceptionType ex, bool mobile)
        {
            System.Web.HttpContext.Current.Server.Transfer(swq.SystemVirtualPath + (mobile ? "Mobile/" : "") + string.Format("Error.aspx?text={0}&type={1}", HttpContext.Current.Server.UrlEncode(text), (int)ex));
        }
	}
    /// <summary>
    /// Holds an ordered list of integer ids parsed from, and rendered back to, a separator-joined
    /// string.
    /// </summary>
    [Serializable]
    public class StringID
    {
        /// <summary>
        /// Stays null only when built from a null CheckBoxList; Ids and StringIds then return an
        /// empty string while Items returns null.
        /// </summary>
        private ItemCollection items = null;
        /// <summary>
        /// Changing the separator after construction affects only how Ids and StringIds render, not
        /// the items already parsed.
        /// </summary>
        public char _splitChar = ',';
        public char SplitChar
        {
            get
            {
                return _splitChar;
            }
            set
            {
                _splitChar = value;
            }
        }
        public Object Obj = null;

        /// <summary>
        /// Thin wrapper over List&lt;int&gt;: keeps insertion order, allows duplicates, Remove
        /// drops only the first matching value, and Sort orders ascending.
        /// </summary>
        [Serializable]
        public class ItemCollection
        {
            private List<int> items = new List<int>();
            public IEnumerator<int> GetEnumerator()
            {
                foreach ( int item in items )
                {
                    yield return item;
                }
            }
            public int this[int i]
            {
                get { return items[i]; }
                set { items[i] = value; }
            }


            public void Add( int id )
            {
                items.Add(id);
            }
            public int Count
            {
                get
                {
                    return items.Count;
                }
            }
            public void Clear()
            {
                items.Clear();
            }
            public void Remove( int item )
            {
                items.Remove(item);
            }
            public void Sort()
            {
                items.Sort();
            }
            public bool Contains( int id )
            {
                return items.Contains(id);
            }

        }
        public StringID()
        {
            items = new ItemCollection();
        }
        /// <summary>
        /// Field initialisers run before this body, so SplitChar here is always the default comma.
        /// </summary>
        public StringID( string Ids )
        {
            items = new ItemCollection();
            // At most one leading and one trailing separator are dropped, then every segment must
            // parse as an int: ",3,5," gives [3,5], while "3,,5" or "3,x" makes int.Parse throw
            // FormatException. A null or empty string gives an empty list.
            if ( !string.IsNullOrEmpty(Ids) )
            {
                if ( Ids.StartsWith(SplitChar.ToString()) )
                {
                    Ids = Ids.Substring(1, Ids.Length - 1);
                }
                if ( Ids.EndsWith(SplitChar.ToString()) )
                {
                    Ids = Ids.Substring(0, Ids.Length - 1);
                }
                string[] id = Ids.Split(SplitChar);
                foreach ( string i in id )
                {
                    items.Add(int.Parse(i));
                }
            }
        }
        public StringID(string Ids,char splitChar)
        {
            // The separator is stored before parsing so trimming and splitting both use it, e.g.
            // "|4|9|" with '|' gives [4,9].
            _splitChar = splitChar;
            items = new ItemCollection();
            if ( !string.IsNullOrEmpty(Ids) )
            {
                if ( Ids.StartsWith(SplitChar.ToString()) )
                {
                    Ids = Ids.Substring(1, Ids.Length - 1);
                }
                if ( Ids.EndsWith(SplitChar.ToString()) )
                {
                    Ids = Ids.Substring(0, Ids.Length - 1);
                }
                string[] id = Ids.Split(SplitChar);
                foreach ( string i in id )
                {
                    items.Add(int.Parse(i));
                }
            }
        }
        /// <summary>
        /// Takes the values of selected items only, in list order; a non-integer Value makes
        /// int.Parse throw.
        /// </summary>
        public StringID(CheckBoxList cbl)
        {
            if ( cbl != null )
            {
                items = new ItemCollection();
                foreach ( ListItem li in cbl.Items )
                {
                    if ( li.Selected )
                        items.Add(int.Parse(li.Value));
                }
            }
        }
        public ItemCollection Items
        {
            get
            {
                return items;
            }
        }
        /// <summary>
        /// 172,163,169,168,167,166,165,164
        /// </summary>
        public string Ids
        {
            // Appends each item followed by the separator, then cuts the last character: [172,163]
            // gives "172,163", and an empty list gives "".
            get
            {
                string Ids = "";
                if ( items != null )
                {
                    for ( int i = 0 ;i < items.Count ; i++ )
                    {
                        Ids += items[i].ToString() + SplitChar;
                    }
                    if ( !string.IsNullOrEmpty(Ids) )
                    {
                        Ids = Ids.Substring(0, Ids.Length - 1);
                    }
                }
                return Ids;
            }
        } 
        /// <summary>
        /// '172','163','169','168','167','166','165','164'
        /// </summary>
        public string StringIds
        {
            // Same as Ids but wraps each id in single quotes, so [172,163] gives '172','163'.
            get
            {
                string Ids = "";
                if ( items != null )
                {
                    for ( int i = 0 ;i < items.Count ; i++ )
                    {
                        Ids += "'"+items[i].ToString() + "'" + SplitChar;
                    }
                    if ( !string.IsNullOrEmpty(Ids) )
                    {
                        Ids = Ids.Substring(0, Ids.Length - 1);
                    }
                }
                return Ids;
            }
        } 
    }
    /// <summary>
    /// Default 的摘要说明。
    /// </summary>
    public class _Default : staticUserInfo
	{
		/// <summary>
		/// Go301 runs first; the redirect to Login.aspx then ends the response.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
        {
            Go301();
            Response.Redirect("Login.aspx"); 
		}
        /// <summary>
        /// Empty override, so the base page's LoadComplete handling does not run for this page;
        /// Login does the same.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }
    }
    public class GetStudentPhoto : staticUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlForm  form1;

		/// <summary>
		/// A sin query value, when present, is the only gate and must equal swq.Tools.Md5 of
		/// swq.myappid; without it a logged-in UserInfo is required. In either failing case the
		/// method returns without writing anything.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["sin"]))
            {
                if (swq.Tools.Md5(swq.myappid) != Request.QueryString["sin"])
                {
                    return;
                }
            }
            else
            {
                if (!UserInfo.Login)
                {
                    return;
                }
            }
            this.Write();
		}
        #region
        public void SetStuPhoto(byte[] b)
        {
            // The key holds the partition but not the student, so each call replaces the bytes
            // stored for the previous photo; expiry is sliding, swq.CacheTimeOut minutes, with no
            // absolute limit.
            HttpRuntime.Cache.Insert("caStudentPhoto" + swq.Partition, b, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, swq.CacheTimeOut, 0));
        }
        /// <summary>
        /// Returns null when nothing is cached or the entry has expired.
        /// </summary>
        public byte[] GetStuPhoto()
        {
            if (Cache["caStudentPhoto" + swq.Partition] != null)
            {
                return (byte[])Cache["caStudentPhoto" + swq.Partition];
            }
            return null;
        }
        public void ClearStuPhoto()
        {
            Cache.Remove("caStudentPhoto" + swq.Partition);
        }
        #endregion
        public void Write()
        {
            // StudentID comes from the query string and int.Parse throws if it is missing or not
            // an integer; the using block closes the connection, and when no row matches nothing
            // is written.
            using (System.Data.OleDb.OleDbConnection dbcon = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                System.Data.OleDb.OleDbCommand dbcom = new System.Data.OleDb.OleDbCommand("Select Photo from Student where StudentID = @StudentID", dbcon);
                dbcom.Parameters.Add(new System.Data.OleDb.OleDbParameter("@StudentID", int.Parse(Request.QueryString["StudentID"])));
                dbcon.Open();
                
                System.Data.OleDb.OleDbDataReader dr = dbcom.ExecuteReader();
                
                if (dr.Read())
                {
                    // A DBNull or any other non-binary value falls through to the theme
                    // placeholder image.
                    if ( dr[0] is byte[] )
                    {
                        // Stored bytes are sent as image/jpeg whatever their actual format, and
                        // are also cached.
                        Response.ContentType = "image/jpeg";
                        byte[] buffer = (byte[])dr[0];
                        Response.OutputStream.Write(buffer, 0, buffer.Length);
                        SetStuPhoto(buffer);
                    }
                    else
                    {
                        Response.ContentType = "image/gif";
                        // Clear discards anything already buffered before the placeholder file is
                        // written, and the cached photo is removed.
                        Response.Clear();
                        Response.WriteFile(Server.MapPath(accTheme("pic.gif")));
                        ClearStuPhoto();
                    }
                }
                dr.Close();
            }
        }
        /// <summary>
        /// Sends caller-supplied bytes as image/jpeg; b must not be null.
        /// </summary>
        public void Write(byte[] b)
        {
            Response.ContentType = "image/jpeg";
            Response.OutputStream.Write(b, 0, b.Length);
        }
    }
    /// <summary>
    /// Handles staff and student sign-in: Page_Load sets up the QR login, device redirect and
    /// display modes, btnSubmit_Click validates input, and UserCookie or the student branch builds
    /// the session. CallCert can end any request that lacks a required certificate.
    /// </summary>
    public class Login : staticUserInfo
    {
        /// <summary>
        /// 用户凭证。
        /// </summary>
        private swq.Cert cert = null;
        /// <summary>
        /// 凭证是否有效。
        /// </summary>
        private bool availableCert = false;
        /// <summary>
        /// 设置标准样式。
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        /// <summary>
        /// 表单。
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl twoCode;
        protected System.Web.UI.WebControls.Literal litRemark;
        /// <summary>
        /// 用户名
        /// </summary>
        protected System.Web.UI.WebControls.TextBox tbxUserName;
        /// <summary>
        /// 验证输入的用户名。
        /// </summary>
        protected System.Web.UI.WebControls.RequiredFieldValidator _tbxUserName;
        /// <summary>
        /// 密码。
        /// </summary>
        protected System.Web.UI.WebControls.TextBox tbxPassword;
        /// <summary>
        /// 验证输入的密码。
        /// </summary>
        protected System.Web.UI.WebControls.RequiredFieldValidator _tbxPassword;
        /// <summary>
        /// 验证码。
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTableRow trValidateNum;
        /// <summary>
        /// 验证码编辑器。
        /// </summary>
        protected VELLEREN.UserCol.ValidateCode ValidateCode1;
        /// <summary>
        /// cookie状态。
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlSaveCookie;
        /// <summary>
        /// 登录按钮
        /// </summary>
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected System.Web.UI.WebControls.HyperLink hlkReg;
        /// <summary>
        /// 当前模式：用户or学员
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hfdLoginType;
        protected System.Web.UI.WebControls.HiddenField hfdShowType;

        protected System.Web.UI.WebControls.Button lbnM;
        /// <summary>
        /// 绑定设置登录页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Go301();
            swq.JScript.RegFunction();
            // A fresh random key each request ties the QR code to the login-listening URL, since
            // both embed it; BitConverter reads the four bytes as a signed Int32, so the key is a
            // decimal string that may be negative.
            byte[] keyBytes = new byte[4];
            using ( RandomNumberGenerator rng = RandomNumberGenerator.Create() )
            {
                rng.GetBytes(keyBytes);
            }
            string key = BitConverter.ToInt32(keyBytes, 0).ToString();
            // The generated script defines a global __mt_wx set to true or false from
            // swq.SupportWX.
            swq.JScript.AddJs("__mt_wx", "var __mt_wx = " + (swq.SupportWX ? "true" : "false").ToLower() + ";");
            // swq.wx picks the QR source: 1 points the QR image at an external login endpoint
            // carrying the key and swq.smsAccount, 2 at this site's weixin/oauth_login.ashx with
            // the key; 0 and any other value leave the QR area unset.
            switch ( swq.wx )
            {
                case 0: break;
                case 1:
                    // The content URL is URL-encoded so it survives as a single query value of
                    // qrcode.ashx.
                    twoCode.Style[HtmlTextWriterStyle.BackgroundImage] = "mobile/qrcode.ashx?width=350&height=350&content=" + Server.UrlEncode("http://service.quametia.example/mtwxy/oauth_login.ashx?action=weblogin&key=" + key + "&username=" + swq.smsAccount);
                    litRemark.Text = "第一次使用请先关注示例公众号并且绑定帐号，然后微信扫一扫即可登录。<a href=\"weixin/bindwx.aspx\" target=\"_blank\">【绑定方法】</a>";
                    // This replaces the text set on the line above, so the shorter text is the one
                    // shown.
                    litRemark.Text = "第一次使用请先关注【示例云校】公众号并绑定帐号。";
                    break;
                case 2:
                    twoCode.Style[HtmlTextWriterStyle.BackgroundImage] = "mobile/qrcode.ashx?width=350&height=350&content=" + Server.UrlEncode(swq.URLAuthority + swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=loginv&key=" + key);
                    litRemark.Text = "第一次使用请先关注本校公众号并且绑定帐号，然后微信扫一扫即可登录。<a href=\"weixin/bindwx.aspx\" target=\"_blank\">【绑定方法】</a>";
                    break;
            }
            // The same key goes into __mt_loginlisteningurl, pairing the page's listener with the
            // QR code generated above.
            string loginListeningUrlScript = string.Format("var __mt_loginlisteningurl='{0}';", swq.URLAuthority + swq.SystemVirtualPath + "weixin/loginlistening.ashx?key=" + key);
            swq.JScript.AddJs("__mt_loginlisteningurl", loginListeningUrlScript);
            // The registration link passes the current path and query as geturl, and stays hidden
            // unless swq.NetReg is set.
            hlkReg.NavigateUrl = string.Format("mobile/reg.aspx?geturl={0}", swq.Web.PathAndQuery());
            hlkReg.Visible = swq.NetReg;
            // Mobile devices are sent to the mobile login unless Session["PC"] is set; lbnM_Click
            // clears that flag.
            if ( Session["PC"] == null )
            {
                if ( swq.Tools.IsMobileDevice() )
                {
                    Response.Redirect("Mobile/Login.aspx");
                }
            }
            // updateConfig runs on every request, before the first-load setup.
            updateConfig();
            if ( !IsPostBack )
            {
                swq.Web.ClearOverdueOnline();
                _tbxUserName.ErrorMessage = "请输入登录名！";
                _tbxPassword.ErrorMessage = "请输入密码！";
                base.DataBind();
                // Show type defaults to 1, or 3 when student login is on; a showtype query value
                // overrides it and, unless it is 3, also becomes the login type. Example:
                // ?showtype=2 sets both to 2 and blanks the online count; ?default=x sets only the
                // login type.
                hfdShowType.Value = "1";
                if ( swq.StuLogin )
                {
                    hfdShowType.Value = "3";
                }
                if ( !string.IsNullOrEmpty(Request.QueryString["default"]) )
                {
                    hfdLoginType.Value = Request.QueryString["default"];
                }
                if ( !string.IsNullOrEmpty(Request.QueryString["showtype"]) )
                {
                    hfdShowType.Value = Request.QueryString["showtype"];
                    if ( hfdShowType.Value != "3" )
                        hfdLoginType.Value = hfdShowType.Value;
                }
                if ( !string.IsNullOrEmpty(Request.QueryString["target"]) )
                {
                    Form.Target = Request.QueryString["target"];
                }
                // Logged-in users still pass through CallCert, which may end the response, before
                // being sent to frame/index.aspx.
                if ( UserInfo != null && UserInfo.Login )
                {
                    CallCert();
                    swq.Web.Goto("frame/index.aspx");
                }
                //设置版权信息
                ViewState["Copyright"] = swq.Copyright;
                if ( Request.QueryString["showtype"] == "2" )
                {
                    ViewState["Online"] = "";
                }
                else
                {
                    // The online count from db.Online is placed into the localised template inside
                    // a label.
                    ViewState["Online"] = string.Format(SafeConverter.Messages.当前在线, "<label class='online_num'>" + db.Online.GetOnlines().ToString() + "</label>");
                }
                // += on an empty ViewState entry concatenates onto null, which starts from an
                // empty string.
                ViewState["PoweredBy"] += "Powered By:<div class='mt'></div> <A href=\"http://www.quametia.example\" target=\"_blank\">" + swq.SoftName + " v" + swq.Version + " " + swq.VersionType + " </A>";
            }
            // Runs on postbacks too, so the captcha row follows swq.ValidateNum on every request.
            if (swq.ValidateNum == true)
            {
                this.trValidateNum.Visible = true;
            }
            else
            {
                this.trValidateNum.Visible = false;
            }
        }

        /// <summary>
        /// Called only after staff credentials pass: copies the first row into swq.UserInfo, checks
        /// certificate rights, records login, online and log entries, picks the current school and
        /// goes to frame/index.aspx. Each Message.Show here uses the default Redirect mode, which
        /// ends the response.
        /// </summary>
        private void UserCookie(System.Data.DataTable dtUser)
        {
            swq.UserInfo userinfo = new swq.UserInfo();
                userinfo.UserID = (int)dtUser.Rows[0]["UserID"];
                userinfo.UserName = dtUser.Rows[0]["UserName"].ToString();
                userinfo.TrueName = dtUser.Rows[0]["TrueName"].ToString();
                userinfo.UserFace = dtUser.Rows[0]["UserFace"].ToString();
                userinfo.SchoolID = (int)dtUser.Rows[0]["SchoolID"];
                userinfo.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
                // UserInfo keeps the stored password value hashed again by Md5_32, not the typed
                // password.
                userinfo.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
                userinfo.SessionID = Session.SessionID;
                // The second ddlSaveCookie entry gives a one-year expiry; otherwise Expires is
                // left unset.
                if ( this.ddlSaveCookie.SelectedIndex == 1 ) userinfo.Expires = cDateTime.Now.AddYears(1);
                if ( availableCert )
                {
                    if ( !cert.IsRead(userinfo) )
                    {
                        userinfo.Quit();
                        Message.Show("证书权限不足。证书管理页面【cert.aspx】。");
                        return;
                    }
                }
                db.Users.UpdateUserLoginTran(cDateTime.Now.ToString(), Request.UserHostAddress, (int)dtUser.Rows[0]["UserID"]);
                db.Online.InsertOnlineTran(Session.SessionID, (int)dtUser.Rows[0]["UserID"], dtUser.Rows[0]["UserName"].ToString(), dtUser.Rows[0]["UserFace"].ToString() == null ? "" : dtUser.Rows[0]["UserFace"].ToString(), Header.Title, Request.UserHostAddress, cDateTime.Now.ToString(), false);
                swq.Web.InsertSysLog(userinfo, UserEvent.Login);
                int uid = (int)dtUser.Rows[0]["UserID"];
                int sid = -1;
                // Reset so the school comes only from the selection rules below, not from the
                // user's row.
                userinfo.SchoolID = 0;
                // A per-partition cookie may name a preferred school; it is kept only if
                // NormalSchool accepts it.
                HttpCookie c = Request.Cookies["DefaultSchoolID" + swq.Partition];
                if ( c != null )
                {
                    sid = swq.Tools.GetInt(c.Value);
                }
                if ( !NormalSchool(sid) )
                {
                    sid = -1;
                }
                UserPurview up = PurviewData.GetPurviewCache(uid);
                if ( up != null && up.ReadSchools.Items.Count > 0 )//按照默认校区或者指定校区或者第一个校区的顺序，得到并设置当前校区
                {
                    // Examples: cookie 5 with ReadSchools [3,5] gives 5; cookie 7 or no cookie
                    // with [3,5] gives 3; no cookie with [0,3] gives 0.
                    if ( !up.ReadSchools.Items.Contains(sid) )
                        sid = -1;
                    if ( sid > -1 )
                    {
                        userinfo.SchoolID = sid;
                    }
                    else
                    {
                        bool isAll = up.ReadSchools.Items.Contains(0);
                        if ( isAll )
                            userinfo.SchoolID = 0;
                        else
                        {
                            userinfo.SchoolID = up.ReadSchools.Items[0];
                        }
                    }
                }
                else
                {
                    // The default Redirect mode ends the response here, so a user without purview
                    // never reaches the cache removal or the navigation.
                    Message.Show("用户没有任何权限。");
                }
                /// 
                /// 到这里，已经记录了用户的Cookies。
                /// 
                swq.Cache.RemoveUserPurviewCache((int)dtUser.Rows[0]["UserID"]);
                swq.Web.Goto("frame/index.aspx");
        }

        /// <summary>
        /// True only when the cached school table has a row with this key whose LockState is 1; an
        /// unknown id such as -1 gives false. Rows.Find needs the table to have a primary key.
        /// </summary>
        private bool NormalSchool(int sid)
        {
            DataRow schoolDR = swq.Cache.GetSchool().Rows.Find(sid);
            if ( schoolDR != null )
            {
                if ( (int)schoolDR["LockState"] == 1 )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// hfdLoginType "1" selects staff login and anything else student login; both gather every
        /// input problem into one Message and check credentials only while it is still empty.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            if ( hfdLoginType.Value == "1" )
            {
                // Runs before validation, so a missing certificate ends the response before any
                // credentials are checked.
                CallCert();
                Message msg = new Message();
                int uid = 0;
                /// 
                /// 验证用户输入的数据是否完全符合了要求。如果有任何一个为空，则弹出提示。
                /// 
                if ( tbxUserName.Text.Trim() == "" )
                {
                    msg.Add("请输入用户名！");
                }
                if ( tbxPassword.Text.Trim() == "" )
                {
                    msg.Add("请输入密码！");
                }
                if(swq.ValidateNum)
                {
                  if ( !ValidateCode1.Validate() )
                    {
                        msg.Add("验证码错误！");
                    }
                }
                 
                // LoginTesting false means the name is currently locked; GetErrorInfo supplies the
                // minutes remaining.
                if ( !VELLEREN.Kernel.ErrorManger.Login.LoginTesting(tbxUserName.Text.Trim()) )
                {
                    VELLEREN.Kernel.ErrorManger.LoginErrorInfo l = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                    msg.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", l.Remaining()));
                }
                // The row is fetched even when earlier checks failed, but it is used only when msg
                // is still empty.
                System.Data.DataTable dtUser = db.Users.GetUser(tbxUserName.Text.Trim());
                /// 
                /// 如果输入的数据通过验证，那么就进用户信息，否则提示出错。
                /// 
                if (msg.Validate)
                {
                        if (dtUser.Rows.Count == 0)
                        {
                            // Each failure is recorded first; GetErrorInfo's Errors is then shown
                            // as attempts left, and at 0 the lock message is shown instead.
                            VELLEREN.Kernel.ErrorManger.Login.AddError(tbxUserName.Text.Trim());
                            VELLEREN.Kernel.ErrorManger.LoginErrorInfo l = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                            if ( l.Errors > 0 )
                            {
                                msg.Add(string.Format("用户名或密码错误！您还有{0}次尝试机会。", l.Errors));
                            }
                            else
                            {
                                msg.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", l.Remaining()));
                            }
                        }
                        else
                        {
                            // The stored Password is compared with swq.Tools.Md5 of the trimmed
                            // input.
                            if (dtUser.Rows[0]["Password"].ToString() != swq.Tools.Md5(tbxPassword.Text.Trim()))
                            {
                                VELLEREN.Kernel.ErrorManger.Login.AddError(tbxUserName.Text.Trim());
                                VELLEREN.Kernel.ErrorManger.LoginErrorInfo l = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                                if ( l.Errors > 0 )
                                {
                                    msg.Add(string.Format("用户名或密码错误！您还有{0}次尝试机会。", l.Errors));
                                }
                                else
                                {
                                    msg.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", l.Remaining()));
                                }
                            }
                                      
                            // Each later check runs only if no earlier message exists, so at most
                            // one of password, account lock and school lock is reported.
                            if (msg.Validate)
                            {
                                if (Convert.ToInt32(dtUser.Rows[0]["LockState"]) == 0)
                                {
                                    msg.Add("帐号已锁定！");
                                }
                            }
                            if ( msg.Validate )
                            {
                                if ( Convert.ToInt32(dtUser.Rows[0]["School_LockState"]) == 0 )
                                {
                                    // For UserID 1 or lower a locked school is activated instead,
                                    // and the caSchool cache entry is removed so NormalSchool sees
                                    // the change.
                                    if ( (int)dtUser.Rows[0]["UserID"] > 1 )
                                    {
                                        msg.Add("校区已锁定！");
                                    }
                                    else
                                    {
                                        db.School.Activation((int)dtUser.Rows[0]["SchoolID"]);
                                        swq.Cache.RemoveCache("caSchool");
                                    }
                                }
                            }
                            uid = Convert.ToInt32(dtUser.Rows[0]["UserID"]);
                        }
                    }
                    // With any message this reports and, in the default Redirect mode, ends the
                    // response; it returns true only when every check passed.
                    if(msg.CallValidate())
                    {
                        UserCookie(dtUser);
                    }
            }
            else
            {
                Message msg = new Message();
                if ( tbxUserName.Text.Trim() == "" ) msg.Add("请输入用户名！");
                if ( tbxPassword.Text.Trim() == "" ) msg.Add("请输入密码！");
                if ( swq.ValidateNum )
                {
                    if(ValidateCode1.Validate() == false) msg.Add("验证码错误！");
                }
                // Student login is refused while disabled; the credential check below still runs
                // only if no message exists.
                if ( swq.StuLogin == false ) msg.Add("学员登录功能未开启！");
                if ( !VELLEREN.Kernel.ErrorManger.Login.LoginTesting(tbxUserName.Text.Trim()) )
                {
                    VELLEREN.Kernel.ErrorManger.LoginErrorInfo l = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                    msg.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", l.Remaining()));
                }
                if ( msg.Validate )
                {
                    // The user name is read as a numeric StudentID via swq.Tools.GetInt, and the
                    // password is passed trimmed.
                    if ( !db.Student.ExistStudent(swq.Tools.GetInt(tbxUserName.Text),tbxPassword.Text.Trim()))
                    {
                            VELLEREN.Kernel.ErrorManger.Login.AddError(tbxUserName.Text.Trim());
                            VELLEREN.Kernel.ErrorManger.LoginErrorInfo l = VELLEREN.Kernel.ErrorManger.Login.GetErrorInfo(tbxUserName.Text.Trim());
                            if ( l.Errors > 0 )
                            {
                                msg.Add(string.Format("用户名或密码错误！您还有{0}次尝试机会。", l.Errors));
                            }
                            else
                            {
                                msg.Add(string.Format("帐号已锁定，请在{0}分钟后重试。", l.Remaining()));
                            }
                    }
                }
                if (msg.CallValidate())
                {
                    // The student session stores Md5_32 of Md5 of the typed password, looks up the
                    // name by StudentID, logs the login and calls delFace with the id before going
                    // to the mobile student home.
                    int sid = swq.Tools.GetInt(tbxUserName.Text.Trim());
                    string pwd = tbxPassword.Text.Trim();
                        swq.StuInfo userinfo = new swq.StuInfo();
                        userinfo.StudentID = sid;
                        userinfo.Password = swq.Tools.Md5_32(swq.Tools.Md5(pwd));
                        userinfo.StudentName = db.GetValue("Student","StudentName","StudentID", sid.ToString()).ToString();
                        db.Student.LoginLog(sid);
                        VELLEREN.Kernel.FaceManager.delFace(sid.ToString());
                        if ( this.ddlSaveCookie.SelectedIndex == 1 ) userinfo.Expires = cDateTime.Now.AddYears(1);
                        swq.Web.Goto("Mobile/Student/index.aspx");
                }
            }
        }
        /// <summary>
        /// Empty override, as on _Default, so the base LoadComplete handling does not run here.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
        }

        protected void lbnM_Click( object sender ,EventArgs e )
        {
            // Clearing Session["PC"] keeps the mobile check in Page_Load active, then the mobile
            // login is opened.
            Session["PC"] = null;
            Response.Redirect(swq.SystemVirtualPath + "mobile/login.aspx");
        }
        /// <summary>
        /// 调用证书处理。
        /// </summary>
        private void CallCert()
        {
            // availableCert becomes true only when certificates are enabled and the request's
            // network matches CertNet: Internet needs 2 or 3, LAN needs 1 or 3, so 3 covers both.
            // A page instance serves one request, so the flag starts false each time.
            if (swq.CertEnabled)
            {
                cert = new swq.Cert();
                if (swq.Users.UserNet == UserNet.Internet)
                {
                    if (swq.CertNet == 2 || swq.CertNet == 3)
                    {
                        // 校验证书。
                        this.availableCert = true;
                    }
                }
                if (swq.Users.UserNet == UserNet.Lan)
                {
                    if (swq.CertNet == 1 || swq.CertNet == 3)
                    {
                        // 校验证书。
                        this.availableCert = true;
                    }
                }
            }
            if (availableCert)
            {
                // cert is created whenever availableCert can be true, so it is non-null here;
                // without an installed certificate the page writes an install link and
                // Response.End stops the request.
                if (!cert.ExistCert)
                {
                    Response.Write("请使用凭证访问，<a href=\"Cert.aspx\">安装凭证</a>。");
                    Response.End();
                }
            }
        }
    }
}
