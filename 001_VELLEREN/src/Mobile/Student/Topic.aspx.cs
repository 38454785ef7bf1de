/*
 * Shows the student's app topics and clears their pending app sends. On every request, postbacks
 * included, it checks swq.Cache for the student. If present, it deletes up to 50 pending sends, or
 * removes the cache entry once none remain. The list is then rebound. The client function
 * doRefresh posts back through btnUpdate, whose handler rebinds, so script can refresh the list.
 */
using System;
using System.Data;
using VELLEREN;
using VELLEREN.Mobile;

namespace VELLEREN.Mobile.Student
{
    public partial class Topic : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The key check makes sure doRefresh is registered only once per page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("__mt_doRefresh"))
            {
                string jscript = "function doRefresh() {" + ClientScript.GetPostBackEventReference(btnUpdate, "") + "}";
                Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_doRefresh", jscript, true);
            }

            bool appuser_exists = swq.Cache.ExistAppUser(StuInfo.StudentID, (int)OfUserType.学生);
            if (appuser_exists)
            {
                DataTable sending = db.LocalMsg.GetAppSendings(50, StuInfo.StudentID, (int)OfUserType.学生);
                if (sending.Rows.Count > 0)
                {
                    foreach (DataRow sendingitem in sending.Rows)
                    {
                        // Sends are deleted one at a time by AppMsgID. The cache entry is cleared
                        // only on a later request that finds none left.
                        db.LocalMsg.DeleteAppSending((int)sendingitem["AppMsgID"]);
                    }
                }
                else
                {
                    swq.Cache.DelAppUser(StuInfo.StudentID, (int)OfUserType.学生);
                }
            }
            Bind();
        }
        private void Bind()
        {
            DataTable tab = db.App.GetAppTopic(StuInfo.StudentID, (int)OfUserType.学生);
            if (tab.Rows.Count > 0)
            {
                divNullMsg.Visible = false;
            }
            else
            {
                divNullMsg.Visible = true;
            }
            repBlock.DataSource = tab;
            repBlock.DataBind();
        }
        /// <summary>
        /// The stored file name is appended as given under the site's virtual path and the big face
        /// folder.
        /// </summary>
        public string ShowUserFace(string userface)
        {
            return swq.SystemVirtualPath + "images/userface/big/" + userface;
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            Bind();
        }
    }
}
