/*
 * Base page that ties each request to the logged-in user. The constructor flags decide whether an
 * anonymous visitor is sent to the login page during PreInit, and the lazily created UserInfo is
 * what every later check reads. The IsPurview family answer yes or no from the user's flag lists,
 * campus and record owner. The CallPurview family run the same tests and, on failure, pass a text
 * to Message and end the response. The page also picks its module from the query string, decides
 * the entry time saved with a record, masks phone numbers and names, and redirects to the
 * configured site host.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;

namespace VELLEREN
{
    /// <summary>
    /// 页面基类：登录用户、权限检查、模块、录入时间。autoUserInfo/staticUserInfo/errorUserInfo 及其移动端版本由此派生。
    /// </summary>
    public class bcUserInfo : Web.UI.Page
    {
        #region 构造

        /// <summary>
        /// _force and _mobile are fixed by the constructor: _force triggers the login redirect in
        /// OnPreInit, and _mobile picks the Mobile login page and the mobile Message.
        /// </summary>
        private bool _force;
        private bool _read;
        private bool _mobile;
        private swq.UserInfo _UserInfo;

        /// <summary>
        /// 必须登录的页面
        /// </summary>
        /// <param name="mobile">移动端页面</param>
        public bcUserInfo(bool mobile) : this(true, true, mobile)
        {
        }

        /// <summary>
        /// 页面
        /// </summary>
        /// <param name="force">必须登录，未登录转到登录页</param>
        /// <param name="read">读取登录用户（可不登录）</param>
        /// <param name="mobile">移动端页面</param>
        public bcUserInfo(bool force, bool read, bool mobile) : base(mobile)
        {
            _force = force;
            _read = read;
            _mobile = mobile;
            // Hooks page_LoadComplete here so that derived pages only override it and never
            // subscribe themselves.
            this.LoadComplete += new EventHandler(page_LoadComplete);
        }

        /// <summary>
        /// 必须登录的页面在未登录时转到登录页（移动端为 Mobile/Login.aspx）
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            // The check runs in PreInit, before controls are built; Redirect with endResponse true
            // stops the request, so base.OnPreInit and the rest of the page never run for an
            // anonymous visitor.
            if (_force && !UserInfo.Login)
            {
                // The requested path and query are URL-encoded into geturl so the login page can
                // return there; for example /Class/List.aspx?id=3 becomes
                // geturl=%2fClass%2fList.aspx%3fid%3d3.
                Response.Redirect(swq.SystemVirtualPath + (_mobile ? "Mobile/Login.aspx" : "Login.aspx") + "?geturl=" + HttpUtility.UrlEncode(Request.Url.PathAndQuery), true);
                return;
            }
            base.OnPreInit(e);
        }

        /// <summary>
        /// 页面载入完成，派生页可重写
        /// </summary>
        public virtual void page_LoadComplete(object sender, EventArgs e)
        {
        }

        #endregion

        #region 登录用户

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public swq.UserInfo UserInfo
        {
            get
            {
                // Created on first use and reused for the rest of the request, so every check on
                // one page sees the same user object.
                if (_UserInfo == null) _UserInfo = new swq.UserInfo();
                return _UserInfo;
            }
            set
            {
                _UserInfo = value;
            }
        }

        /// <summary>
        /// 当前请求页面的登录用户；不在页面请求中时为 null
        /// </summary>
        public static swq.UserInfo userInfo
        {
            get
            {
                // Lets static code reach the user by taking the page that handles the current
                // request; the result is null outside a request or when the handler is not a
                // bcUserInfo.
                HttpContext c = HttpContext.Current;
                bcUserInfo page = c == null ? null : c.Handler as bcUserInfo;
                return page == null ? null : page.UserInfo;
            }
        }

        #endregion

        #region 权限

        /// <summary>
        /// 权限不足时转到错误页
        /// </summary>
        private void Refuse(string text)
        {
            // The text is handed to Message, then Response.End stops the request, so no code after
            // a failed CallPurview runs.
            Message m = new Message(this, _mobile);
            m.Add(text);
            m.CallValidate();
            Response.End();
        }

        /// <summary>
        /// 本次回发的事件参数（__EVENTARGUMENT），没有时为 null
        /// </summary>
        protected string _eventArgument
        {
            // postEventArgumentID names the posted event-argument field; Request.Params also
            // searches the query string, cookies and server variables.
            get { return Request.Params.Get(postEventArgumentID); }
        }

        /// <summary>
        /// 是否有此权限
        /// </summary>
        public bool IsPurview(Purviews purview)
        {
            // Anonymous users have no permissions at all. Otherwise enum value N is granted only
            // when Items[N - 1] is 1, and values below 1 or past the end of the list are false.
            if (!UserInfo.Login) return false;
            StringID p = UserInfo.PurviewInfo.Purview;
            int i = (int)purview;
            return i >= 1 && i <= p.Items.Count && p.Items[i - 1] == 1;
        }

        /// <summary>
        /// 是否有此权限组（模块）
        /// </summary>
        public bool IsPurviewGroup(PurviewGroup group)
        {
            // Same flag lookup as IsPurview, but on the module list.
            if (!UserInfo.Login) return false;
            StringID p = UserInfo.PurviewInfo.PurviewGroup;
            int i = (int)group;
            return i >= 1 && i <= p.Items.Count && p.Items[i - 1] == 1;
        }

        /// <summary>
        /// 数据行的校区是否在当前用户可操作的范围：当前校区为 0（全局）时看可读校区，否则须为当前校区
        /// </summary>
        private bool IsSchool(int SchoolID)
        {
            // A row with SchoolID 0 belongs to no campus, so any logged-in user may act on it.
            if (SchoolID == 0) return true;
            // When the user works at campus 0, the allowed set comes from ReadSchools, where an
            // entry 0 grants every campus; for example, ReadSchools {2, 5} allows rows of campus 5
            // but not campus 3.
            if (UserInfo.SchoolID == 0)
            {
                StringID rs = UserInfo.PurviewInfo.ReadSchools;
                return rs.Items.Contains(0) || rs.Items.Contains(SchoolID);
            }
            // Otherwise the row must belong to exactly the current campus.
            return UserInfo.SchoolID == SchoolID;
        }

        /// <summary>
        /// 能否操作某条数据：校区须在范围内；UserID 大于 0 时须为本人录入，且为当天录入（InsertTime 为空时不查时间）
        /// </summary>
        public bool IsPurview(int UserID, int SchoolID)
        {
            return IsPurview(UserID, SchoolID, null);
        }

        /// <summary>
        /// 能否操作某条数据：校区须在范围内；UserID 大于 0 时须为本人录入，且为当天录入（InsertTime 为空时不查时间）
        /// </summary>
        public bool IsPurview(int UserID, int SchoolID, object InsertTime)
        {
            if (!UserInfo.Login) return false;
            if (!IsSchool(SchoolID)) return false;
            // A UserID of 0 or less means there is no owner to check, so only the campus decides.
            if (UserID > 0)
            {
                if (UserID != UserInfo.UserID) return false;
                // Only a DateTime value is compared, so null or DBNull skips the date test; a row
                // entered yesterday at 23:59 fails today even a minute later.
                if (InsertTime is DateTime && ((DateTime)InsertTime).Date != cDateTime.Now.Date) return false;
            }
            return true;
        }

        /// <summary>
        /// 能否操作某条数据，并须有此权限
        /// </summary>
        public bool IsPurview(int UserID, int SchoolID, object InsertTime, Purviews purview)
        {
            // The permission flag is tested first, and && skips the row test when the flag is
            // missing.
            return IsPurview(purview) && IsPurview(UserID, SchoolID, InsertTime);
        }

        /// <summary>
        /// 检查权限，没有时转到错误页
        /// </summary>
        public void CallPurview(Purviews purview)
        {
            if (!IsPurview(purview)) Refuse("您没有此项权限：" + purview.ToString());
        }

        /// <summary>
        /// 检查结果为 false 时以这段文字转到错误页
        /// </summary>
        public void CallPurview(bool allow, string text)
        {
            if (!allow) Refuse(text);
        }

        /// <summary>
        /// 检查数据行的校区与录入人，没有权限时转到错误页
        /// </summary>
        public void CallPurview(int UserID, int SchoolID)
        {
            CallPurview(UserID, SchoolID, null);
        }

        /// <summary>
        /// 检查数据行的校区、录入人与录入时间，没有权限时转到错误页
        /// </summary>
        public void CallPurview(int UserID, int SchoolID, object InsertTime)
        {
            if (!IsPurview(UserID, SchoolID, InsertTime)) Refuse("您不能操作此数据（校区、录入人或录入时间不符）。");
        }

        /// <summary>
        /// 检查权限及数据行的校区与录入人（不查录入时间），没有权限时转到错误页
        /// </summary>
        public void CallPurview(int UserID, int SchoolID, Purviews purview)
        {
            CallPurview(UserID, SchoolID, null, purview);
        }

        /// <summary>
        /// 检查权限及数据行的校区、录入人与录入时间，没有权限时转到错误页
        /// </summary>
        public void CallPurview(int UserID, int SchoolID, object InsertTime, Purviews purview)
        {
            // Two separate checks make the refusal text say whether the permission or the row
            // failed; each refusal ends the response, so the second check runs only when the first
            // passes.
            CallPurview(purview);
            CallPurview(UserID, SchoolID, InsertTime);
        }

        /// <summary>
        /// 检查权限组（模块），没有时转到错误页
        /// </summary>
        public void CallPurviewGroup(PurviewGroup group)
        {
            if (!IsPurviewGroup(group)) Refuse("您没有此模块的权限：" + group.ToString());
        }

        /// <summary>
        /// 检查权限组（模块，编号见 PurviewGroup），没有时转到错误页
        /// </summary>
        public void CallPurviewGroup(int group)
        {
            // Any int is cast to the enum; a number with no flag in the list is refused like a
            // missing module.
            CallPurviewGroup((PurviewGroup)group);
        }

        /// <summary>
        /// 检查数据所在校区是否为当前用户可操作的校区（KeyName.SchoolID 时编号就是校区）
        /// </summary>
        public void VSchool(KeyName kn, long KeyID)
        {
            if (kn == KeyName.SchoolID)
            {
                // For a campus key the key itself is the campus number, and owner 0 skips the
                // owner and date checks.
                CallPurview(0, (int)KeyID, null);
                return;
            }
            // 异动记录不在 GetPurviewKeyData 之列：按它所在选班的校区（db.SchoolSource）
            if (kn == KeyName.ChangeID)
            {
                CallPurview(0, db.SchoolSource.ChangeSchoolID((int)KeyID), null);
                return;
            }
            // Every other key type is resolved through GetPurviewKeyData, and only the SchoolID it
            // returns is checked.
            db.PurviewKeyClass pkc = db.PurviewKey.GetPurviewKeyData(KeyID, kn);
            CallPurview(0, pkc.SchoolID, null);
        }

        /// <summary>
        /// 提醒等按“允许/禁止”与“0$组编号|1$用户编号”列表判断当前用户能否查看
        /// </summary>
        public bool IsRead(bool Allow, string GroupAndUsers)
        {
            bool found = false;
            // Entries are split on '|' or ',' and each must be type$number; entries of any other
            // shape, or with a non-numeric number, are ignored. Type 0 matches one of the user's
            // group numbers, and any other type matches the user's own ID.
            foreach (string item in (GroupAndUsers ?? "").Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] s = item.Split('$');
                if (s.Length != 2) continue;
                int id;
                if (!int.TryParse(s[1], out id)) continue;
                if (s[0] == "0" ? UserInfo.PurviewInfo.UserGroup.Items.Contains(id) : id == UserInfo.UserID) found = true;
            }
            // Allow makes the list a whitelist, otherwise a blacklist: with "0$3|1$12", a user in
            // group 3 can read when Allow is true and cannot when it is false. An empty list gives
            // false for Allow and true otherwise.
            return Allow ? found : !found;
        }

        #endregion

        #region 模块

        /// <summary>
        /// 部门（左侧菜单页与自定义查询的 SetGroup），编号与权限组 PurviewGroup 相同
        /// </summary>
        public enum DataGroupType
        {
            /// <summary>客服</summary>
            Service = 1,
            /// <summary>老师工作台</summary>
            Teacher = 2,
            /// <summary>教务</summary>
            Affairs = 3,
            /// <summary>财务</summary>
            Finance = 4,
            /// <summary>仓库</summary>
            Storeroom = 5,
            /// <summary>人事</summary>
            Personnel = 6,
            /// <summary>行政</summary>
            Policy = 7,
            /// <summary>短信与媒体</summary>
            Sms = 8,
            /// <summary>系统</summary>
            System = 9
        }

        /// <summary>
        /// Null until SetModuleType or the setter runs.
        /// </summary>
        private ModuleType? _ModuleType;

        /// <summary>
        /// 页面所属模块：地址参数 module 优先，否则为 SetModuleType 或赋值所设
        /// </summary>
        public ModuleType ModuleType
        {
            get
            {
                int m;
                // A module number in the query string wins only if it is a defined ModuleType;
                // module=abc or an undefined number falls through to the stored value.
                if (int.TryParse(Request.QueryString["module"], out m) && Enum.IsDefined(typeof(ModuleType), m))
                {
                    return (ModuleType)m;
                }
                // Register is the default when neither the query string nor a stored value gives a
                // module.
                return _ModuleType ?? ModuleType.Register;
            }
            set
            {
                _ModuleType = value;
            }
        }

        /// <summary>
        /// 设置地址中没有 module 参数时的模块
        /// </summary>
        public void SetModuleType(ModuleType mt)
        {
            _ModuleType = mt;
        }

        #endregion

        #region 录入时间

        /// <summary>
        /// 记下页面显示的录入日期
        /// </summary>
        public void SetNowDateTime(string shown)
        {
            // Kept in ViewState so that the value shown on first render comes back on postback,
            // where GetNowDateTime compares it with the posted one to see whether the user edited
            // the date.
            ViewState["__mt_NowDateTime"] = shown;
        }

        /// <summary>
        /// 保存时的录入时间：日期未改动时为当前时间；改动且有“允许修改录入日期”权限时为所填时间（只填日期的加当前时刻），否则为当前时间
        /// </summary>
        public string GetNowDateTime(string posted)
        {
            DateTime now = cDateTime.Now;
            string shown = ViewState["__mt_NowDateTime"] as string;
            DateTime d;
            // The posted value is used only if it differs from what was shown, the user may change
            // entry dates, and it parses; any failure falls back to the current time.
            if (posted != shown && IsPurview(Purviews.其它_普通用户_允许修改录入日期) && DateTime.TryParse(posted, out d))
            {
                // A date-only entry parses to midnight and gets the current time of day added, so
                // with the clock at 14:30:05 it is saved as that date at 14:30:05; an entered time
                // other than midnight is kept as typed.
                return (d.TimeOfDay == TimeSpan.Zero ? d.Add(now.TimeOfDay) : d).ToString("yyyy-MM-dd HH:mm:ss");
            }
            return now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion

        #region 隐私

        /// <summary>
        /// 隐藏电话号码中间的数字，保留前 keep 位与后 4 位
        /// </summary>
        public string PrivacyTelNumber(object tel, int keep)
        {
            string t = Convert.ToString(tel);
            // Strings too short to hide anything are returned whole: with keep 3, the 11-digit
            // 12345678901 becomes 123****8901, while 7 characters or fewer come back unchanged.
            if (t.Length <= keep + 4) return t;
            return t.Substring(0, keep) + new string('*', t.Length - keep - 4) + t.Substring(t.Length - 4);
        }

        /// <summary>
        /// 隐藏姓名，保留前 keep 个字
        /// </summary>
        public string PrivacyName(object name, int keep)
        {
            string n = Convert.ToString(name);
            // At least one character is always kept, so a two-character name with keep 0 becomes
            // its first character plus one *.
            if (keep < 1) keep = 1;
            if (n.Length <= keep) return n;
            return n.Substring(0, keep) + new string('*', n.Length - keep);
        }

        #endregion

        #region 跳转与设置

        /// <summary>
        /// 访问地址与站点地址（SiteUrl）的主机不同时永久跳转到站点地址
        /// </summary>
        public void Go301()
        {
            string site = swq.SiteUrl;
            // With no SiteUrl configured, no redirect happens.
            if (string.IsNullOrEmpty(site)) return;
            Uri u;
            // Authority covers host and port and is compared ignoring case; only an absolute
            // SiteUrl on a different authority triggers the 301, which keeps the requested path
            // and query.
            if (Uri.TryCreate(site, UriKind.Absolute, out u) && !string.Equals(u.Authority, Request.Url.Authority, StringComparison.OrdinalIgnoreCase))
            {
                Response.RedirectPermanent(u.GetLeftPart(UriPartial.Authority) + Request.Url.PathAndQuery, true);
            }
        }

        /// <summary>
        /// 登录前确认授权状态已载入（绑定本机且主机变化时重新载入）
        /// </summary>
        public void updateConfig()
        {
            // Chl.Initialization runs when Chl.State is false, or when RegType is 1 and swq.Host
            // no longer equals Chl.MacAddress.
            if (!Chl.State || (swq.RegType == 1 && swq.Host != Chl.MacAddress))
            {
                Chl.Initialization();
            }
        }

        #endregion
    }
}
