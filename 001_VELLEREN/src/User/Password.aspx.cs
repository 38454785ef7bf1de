/*
 * Lets the signed-in user change their login name, face image and password. Page_Load registers a
 * small script that previews the chosen face when the list changes, and fills the form only on
 * first load. btnPost_Click checks the name and passwords, then calls one of two
 * UpdateUserPasswordTran overloads, depending on whether a new password was confirmed. On success
 * it copies the new name and face into UserInfo and drops the user's cached purviews.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.User
{
    public partial class Password : autoUserInfo
    {
        protected void Page_Load( object sender, EventArgs e )
        {
            CallPurview(Purviews.其它_普通用户_密码修改);

            StringBuilder sb = new StringBuilder();
            // The generated faceShow function writes an img tag into the imgFace element, with
            // UserFacePath plus the selected option value as its source.
            sb.Append( "<script language=JavaScript>" );
            sb.Append( "function faceShow(src){" );
            sb.Append( "imgFace.innerHTML = \"<img src=../" + swq.UserFacePath + "\"+src+\" width='20'>\";" );
            sb.Append( "}" );
            sb.Append( "</script>" );
            string sFunctionString = sb.ToString();
            // The block is keyed by "faceShow", so it is added once per page even though Page_Load
            // runs on every postback.
            if ( !this.ClientScript.IsClientScriptBlockRegistered( "faceShow" ) )
            {
                this.ClientScript.RegisterClientScriptBlock( typeof( string ), "faceShow", sFunctionString );
            }
            this.userface.Attributes.Add( "onchange", "faceShow(this.value);" );
            
            if ( !IsPostBack )
            {
                this.tbxUserName.Text = UserInfo.UserName;
                if ( this.userface.Items.FindByValue( UserInfo.UserFace ) != null )
                {
                    this.userface.Items.FindByValue( UserInfo.UserFace ).Selected = true;
                }
                this.imgFace.Text = "<img src=../" + swq.UserFacePath + UserInfo.UserFace + ">";
            }

            // This runs on every request, so the name box is enabled only for users with the
            // account-edit purview; otherwise it keeps whatever Enabled value the markup gives it.
            if (IsPurview(Purviews.其它_普通用户_帐号修改))
            {
                this.tbxUserName.Enabled = true;
            }
        }

        protected void btnPost_Click( object sender, EventArgs e )
        {
            if ( this.tbxUserName.Text.Trim() == "" )
            {
                Message.Show( Rs.Messages.请输入登录名 );
            }
            if ( tbxPassword.Text.Trim() != tbxPassword2.Text.Trim() )
            {
                Message.Show( Rs.Messages.两次密码不同 );
            }
            bool IsPost = false;
            // When the name is unchanged, the user's own row already counts once, so only a count
            // above 1 means another account holds it. A changed name must not exist at all.
            if ( db.Users.GetUserName( UserInfo.UserID ) == this.tbxUserName.Text.Trim() )
            {
                if ( db.GetCount( "Users", "UserName", this.tbxUserName.Text.Trim() ) > 1 )
                {
                    Message.Show( Rs.Messages.登录名存在 );
                }
                else
                {
                    IsPost = true;
                }
            }
            else
            {
                if ( db.IsExist( "Users", "UserName", this.tbxUserName.Text.Trim() ) )
                {
                    Message.Show( Rs.Messages.登录名存在 );
                }
                else
                {
                    IsPost = true;
                }
            }
            if ( IsPost )
            {
                bool IsUpdate = false;
                string strPassword;
                string strUserName;
                // An empty confirmation box means no password change: only the name and face are
                // saved, through the overload that takes no password.
                if ( tbxPassword2.Text.Trim() == "" )
                {
                    if (IsPurview(Purviews.其它_普通用户_帐号修改))
                    {
                        strUserName = this.tbxUserName.Text;
                    }
                    else
                    {
                        strUserName = UserInfo.UserName;
                    }
                    IsUpdate = db.Users.UpdateUserPasswordTran( strUserName, this.userface.SelectedValue, UserInfo.UserID );
                }
                else
                {
                    if ( swq.Tools.Md5( this.tbxOldPassword.Text.Trim() ) != db.GetValue( "Users", "Password", "UserID", UserInfo.UserID ).ToString() )
                    {
                        Message.Show( "原始密码不正确。" );
                    }

                    if (IsPurview(Purviews.其它_普通用户_帐号修改))
                    {
                        strUserName = this.tbxUserName.Text;
                    }
                    else
                    {
                        strUserName = UserInfo.UserName;
                    }
                    // The MD5 hex digest is 32 characters. Substring(8, 16) keeps characters 8 to
                    // 23 and ToLower puts them in lower case, so a 16-character value is stored.
                    strPassword = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile( tbxPassword2.Text.Trim(), "MD5" );
                    strPassword = strPassword.Substring( 8, 16 ).ToLower();

                    IsUpdate = db.Users.UpdateUserPasswordTran( strUserName, strPassword, this.userface.SelectedValue, UserInfo.UserID );
                }
                if ( IsUpdate )
                {
                    UserInfo.UserName = strUserName;
                    UserInfo.UserFace = this.userface.SelectedValue;
                    this.imgFace.Text = "<img src=../" + swq.UserFacePath + this.userface.SelectedValue + ">";
                    this.labMsg.Text = Rs.Messages.设置成功;

                    // Removing the cached purviews makes the next request reload them for this
                    // user.
                    swq.Cache.RemoveUserPurviewCache( UserInfo.UserID );
                }
            }
        }
    }
}
