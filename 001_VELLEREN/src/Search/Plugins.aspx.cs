/*
 * Installs or updates a search application fetched through appPlatform.App into the local search
 * table. Page_Load checks the ticks query value against the cached AddPlugIns value, then sends
 * free apps (Price <= 0) to SetupApp and paid apps to a login call. SetupApp either inserts a new
 * search or, when an older local version exists, stores the fetched table in ViewState and shows
 * the update button. btnUpdate_Click runs on a later postback and reads that ViewState table, so
 * it only works after SetupApp has offered an update.
 */
using static VELLEREN.swq;
using System;
using System.Data;

namespace VELLEREN.Search
{
    /// <summary>
    /// 系统插件:添加。
    /// </summary>
    public class InstallPlugIns : staticUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl labUpdate;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing cache entry counts as 0, so the page only continues when the query string
            // carries the same ticks value that was cached.
            var ticks = (long?)System.Web.HttpRuntime.Cache["AddPlugIns"] ?? 0;
            if (ticks != long.Parse(Request.QueryString["ticks"])) { Response.Write(UserInfo.UserID); return; }
            UserInfo = new swq.UserInfo();
            if (swq.VersionType == VersionType.Trial) { labMsg.Text = "试用版无法获得应用服务。"; return; }
            try
            {
                int appID = int.Parse(Request.QueryString["AppID"]);
                var app = new appPlatform.App();
                var dt = app.GetApp(appID);
                // Only the first row of the app table is read, and its Price decides between
                // installing directly and logging in.
                if ((decimal)dt.Rows[0]["Price"] <= 0)
                {
                    SetupApp(app, appID);
                }
                else
                {
                    int code = app.Login(swq.smsAccount, swq.smsPassword);
                    // Only codes 0 and -1 set a message; code 1 and any other code leave labMsg
                    // unchanged.
                    switch (code)
                    {
                        case 1: break;//成功登录
                        case 0: labMsg.Text = "登录失败，帐号或密码不正确。"; break;
                        case -1: labMsg.Text = "帐户已被禁用。"; break;
                    }
                }
            }
            catch (Exception err) { labMsg.Text = "安装失败：" + err.Message; }
        }

        private void SetupApp(appPlatform.App app, int appID)
        {
            // dtt is the locally installed copy of this AppID and dt is the package returned for
            // this machine code; the branch below depends on whether dtt has a row.
            var dtt = db.Search.GetApp(appID);
            var dt = app.SetupApp(Chl.MacCode, appID);
            if (dt == null) { labMsg.Text = "安装失败，您的软件不合法，已被蓝湾记录，请购买正版软件。"; return; }
            var drr = dt.Rows[0];
            if (dtt.Rows.Count == 0)
            {
                var searchID = db.Search.InsertSearch(drr["AppName"].ToString(), int.Parse(drr["AppType"].ToString()), drr["Params"].ToString(), drr["Content"].ToString(), drr["ShowContent"].ToString(), drr["SetGroup"].ToString(), 1, drr["Remark"].ToString(), 0, "", decimal.Parse(drr["Version"].ToString()), appID, 2, drr["Author"].ToString());
                labMsg.Text = "安装成功。对应内部查询编号：" + searchID + "。";
                swq.Cache.RemoveCache("caSearch");
                swq.Web.InsertSysLog(string.Format("员工{0}，安装了一个查询应用，编号为：{1}。", UserInfo.TrueName, searchID), UserEvent.Update);
            }
            else
            {
                var drd = dtt.Rows[0];
                var div = decimal.Parse(drd["Version"].ToString());//旧版。
                var dii = decimal.Parse(drr["Version"].ToString());//新版。
                // Versions are compared as decimals, so 1.10 equals 1.1; when the local version is
                // newer, no message is set.
                if (div == dii)
                {
                    labMsg.Text = string.Format("您已安装此应用，并且版本已最新。 内部编号：{0}  名称：{1}。", drd["SearchID"], drd["SearchName"]);
                }
                if (div < dii)
                {
                    labMsg.Text = "您已安装此应用，但版本已过时，是否更新为最新版？";
                    btnUpdate.Visible = true;
                    labUpdate.Visible = true;
                    // The fetched table is kept in ViewState so btnUpdate_Click can apply it on
                    // the next postback without fetching it again.
                    ViewState["app"] = dt;
                }
            }
        }


        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            // Throws if ViewState has no "app" entry.
            var drr = ((DataTable)ViewState["app"]).Rows[0];
            db.Search.UpdateSearch(drr["AppName"].ToString(), int.Parse(drr["AppType"].ToString()), drr["Params"].ToString(), drr["Content"].ToString(), drr["ShowContent"].ToString(), drr["SetGroup"].ToString(), drr["Remark"].ToString(), decimal.Parse(drr["Version"].ToString()), drr["Author"].ToString(), int.Parse(drr["AppID"].ToString()));
            labMsg.Text = "更新完成。";
            btnUpdate.Visible = false;
            labUpdate.Visible = false;
            // Clearing caSearch makes later readers reload the search list with the updated row.
            swq.Cache.RemoveCache("caSearch");
            swq.Web.InsertSysLog(string.Format("员工{0}，更新了一个应用，AppID为：{1}。", UserInfo.TrueName, drr["AppID"].ToString()), UserEvent.Update);
        }
    }
}
