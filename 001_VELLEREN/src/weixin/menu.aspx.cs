/*
 * Edits the WeChat official account's custom menu through a grid of wxmenu controls: three
 * top-level slots (wxmenu1 to wxmenu3), each with five sub slots (wxmenuN_1 to wxmenuN_5). Bind
 * reads the live menu through weixinAPI.Menus.GetMenu and pushes each button into its slot with
 * setMenu. btnPost_Click walks the same slots back through getMenu and GetMenu, serializes the
 * result and sends it with CreateMenu. The slot naming ties both directions together: button index
 * i and sub button index n map to control wxmenu{i+1}_{n+1}.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Menu = VELLEREN.weixinAPI.Menus.Menu;
using ResponseTopMenu = VELLEREN.weixinAPI.Menus.ResponseTopMenu;
using ResponseMenu = VELLEREN.weixinAPI.Menus.ResponseMenu;
using ResponseInfo = VELLEREN.weixinAPI.ResponseInfo;

namespace VELLEREN.weixin
{
    public partial class menu : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run first on every request, postbacks included.
            base.CallPurviewGroup(PurviewGroup.媒体管理权限);
            base.CallPurview(Purviews.媒体_媒体管理员_微信基础设置);
            // A postback raised with the event argument "cd" re-reads the menu from WeChat and
            // overwrites the slot controls with it; any other argument is ignored here.
            string eventArgument = this.Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(eventArgument))
            {
                switch (eventArgument)
                {
                    case "cd":
                        this.Bind();
                        break;
                }
            }
            // On first load the slots are filled from the live menu. On ordinary postbacks they
            // keep the posted values, so btnPost_Click sees the user's edits rather than the
            // stored menu.
            if (!IsPostBack)
            {
                this.Bind();
            }
        }

        /// <summary>
        /// 生成菜单
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Top-level slots with an empty name are dropped, so filling only slots 1 and 3 yields
            // a two-button menu in that order.
            List<Menu> p = new List<Menu>();
            Menu m1 = getMenu(1);
            Menu m2 = getMenu(2);
            Menu m3 = getMenu(3);
            if (!string.IsNullOrEmpty(m1.name)) {
                p.Add(m1);
            }
            if (!string.IsNullOrEmpty(m2.name))
            {
                p.Add(m2);
            }
            if (!string.IsNullOrEmpty(m3.name))
            {
                p.Add(m3);
            }

            ResponseTopMenu rm = new ResponseTopMenu();
            // When every slot is empty, button keeps whatever a new ResponseTopMenu starts with,
            // and the JSON is still sent.
            if(p.Count>0)
            rm.button =p;
            string js = weixinAPI.GetJson(rm);

            ResponseInfo rs = weixinAPI.Menus.CreateMenu(js);
            // Only a zero errcode produces feedback; any other result leaves the page without a
            // message.
            if (rs.errcode == 0) {
                Message.Show("保存成功。", MessageMode.Script);
            }
        }

        /// <summary>
        /// Builds the top-level menu for slot id, then reads sub slots 1 to 5 (the bound 6 is
        /// exclusive), but only when the top name is set. sub_button stays unset when no sub slot
        /// has a name, so the entry goes out as a plain button.
        /// </summary>
        private Menu getMenu(int id)
        {
            wxmenu col = (wxmenu)Page.FindControl("wxmenu" + id);
            Menu m = GetMenu(col);
            if (!string.IsNullOrEmpty(m.name)) {
                List<Menu> smList = new List<Menu>();
                for (int i = 1; i <6; i++)
                {
                    wxmenu smcol = (wxmenu)Page.FindControl("wxmenu" +id+"_"+ i);
                    Menu sm = GetMenu(smcol);
                    if (!string.IsNullOrEmpty(sm.name)) {
                        smList.Add(sm);
                    }
                }
                if (smList.Count > 0)
                {
                    m.sub_button = smList;
                }
            }
            return m;
        }
        /// <summary>
        /// Reads one slot's inputs into a Menu. When a name is present, the first block copies
        /// every field; the switch then rewrites name plus only the fields that type uses. For
        /// example, type "view" named "Shop" refreshes name and url, while key, media_id and the
        /// rest keep the first block's values. With an empty name, a listed type still sets name to
        /// the empty trimmed text, which getMenu and btnPost_Click treat as an empty slot. With an
        /// empty name and an unlisted type, only type is set.
        /// </summary>
        private Menu GetMenu(wxmenu col)
        {
            Menu m = new Menu();
            TextBox tbxName = (TextBox)col.FindControl("tbxName");
            DropDownList ddlType = (DropDownList)col.FindControl("ddlType");
            TextBox tbxKey = (TextBox)col.FindControl("tbxKey");
            TextBox tbxUrl = (TextBox)col.FindControl("tbxUrl");
            TextBox tbxMedia_ID = (TextBox)col.FindControl("tbxMedia_ID");
            TextBox tbxAppID = (TextBox)col.FindControl("tbxAppID");
            TextBox tbxPagePath = (TextBox)col.FindControl("tbxPagePath");
            if (tbxName.Text.Trim() != "")
            {
                m.name = tbxName.Text.Trim(); ;
                m.type = ddlType.SelectedValue;
                m.key = tbxKey.Text.Trim();
                m.url = tbxUrl.Text.Trim();
                m.media_id = tbxMedia_ID.Text.Trim();
                m.appid = tbxAppID.Text.Trim();
                m.pagepath = tbxPagePath.Text.Trim();
            }
            m.type = ddlType.SelectedValue;
            switch (ddlType.SelectedValue)
            {
                case "click":
                case "scancode_push":
                case "scancode_waitmsg":
                case "pic_sysphoto":
                case "pic_photo_or_album":
                case "pic_weixin":
                case "location_select":
                    m.name = tbxName.Text.Trim();
                    m.key = tbxKey.Text.Trim();
                    break;
                case "view":
                    m.name = tbxName.Text.Trim();
                    m.url = tbxUrl.Text.Trim();
                    break;
                case "media_id":
                case "view_limited":
                    m.name = tbxName.Text.Trim();
                    m.media_id = tbxMedia_ID.Text.Trim();
                    break;
                case "miniprogram":
                    m.name = tbxName.Text.Trim();
                    m.url = tbxUrl.Text.Trim();
                    m.appid = tbxAppID.Text.Trim();
                    m.pagepath = tbxPagePath.Text.Trim();
                    break;
            }
            return m;
        }

        /// <summary>
        /// Writes a Menu back into slot wxmenu{id}. col.Bind() is called only after every input
        /// holds the new values.
        /// </summary>
        private void setMenu(string id, Menu m)
        {
            wxmenu col = (wxmenu)Page.FindControl("wxmenu" + id);
            TextBox tbxName = (TextBox)col.FindControl("tbxName");
            DropDownList ddlType = (DropDownList)col.FindControl("ddlType");
            TextBox tbxKey = (TextBox)col.FindControl("tbxKey");
            TextBox tbxUrl = (TextBox)col.FindControl("tbxUrl");
            TextBox tbxMedia_ID = (TextBox)col.FindControl("tbxMedia_ID");
            TextBox tbxAppID = (TextBox)col.FindControl("tbxAppID");
            TextBox tbxPagePath = (TextBox)col.FindControl("tbxPagePath");
            tbxName.Text = m.name;
            tbxKey.Text = m.key;
            tbxUrl.Text = m.url;
            ddlType.SelectedValue = m.type;
            tbxMedia_ID.Text = m.media_id;
            tbxAppID.Text = m.appid;
            tbxPagePath.Text = m.pagepath;
            col.Bind();

        }

        /// <summary>
        /// Fills slots in the order the API returns them. The page has only three top slots with
        /// five sub slots each, so every index used here must stay within those controls.
        /// </summary>
        private void Bind()
        {
            ResponseMenu rmenu = weixinAPI.Menus.GetMenu();
            if (rmenu.errcode == 0)
            {
                ResponseTopMenu m = rmenu.menu;
                if (m != null && m.button != null)
                {
                    for (int i = 0; i < m.button.Count; i++)
                    {
                        Menu cm = m.button[i];
                        setMenu((i + 1).ToString(), cm);
                        if (cm.sub_button != null)
                        {
                            for (int n = 0; n < cm.sub_button.Count; n++)
                            {
                                setMenu(string.Format("{0}_{1}", i + 1, n + 1), cm.sub_button[n]);
                            }
                        }
                    }
                }
                // On success the notice is hidden and emptied, so an earlier error text is
                // removed.
                Ann1.Visible = false;
                Ann1.Text = "";
            }
            else {
                // Error code 46003 gets a prompt to build the menu with the generate button; any
                // other code shows its number and errmsg.
                if (rmenu.errcode == 46003)
                {
                    this.Ann1.Visible = true;
                    this.Ann1.Text = string.Format("您可以点击【生成菜单】快捷生成菜单。");
                }
                else { 
                    this.Ann1.Visible = true;
                    this.Ann1.Text = string.Format("微信设置错误。错误码{0}，详细原因{1}。", rmenu.errcode, rmenu.errmsg);
                }
            }
        }
    }
}
