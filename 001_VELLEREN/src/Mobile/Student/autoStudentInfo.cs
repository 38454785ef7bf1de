/*
 * Base page for the student mobile pages. On Load it builds a stuInfo from the request cookies,
 * optionally redirects guests to the mobile login page, and registers a script holding the message
 * endpoint and the unread count. stuInfo holds the whole login state: each Login read checks the
 * ID and password cookies against the database, and Quit expires those cookies. base64Face turns
 * the student's photo into a data URI for inline display.
 */
using System;
using System.Web;
using VELLEREN.Web.UI;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

namespace VELLEREN.Mobile.Student
{
	public class autoStudentInfo:Page
	{
		/// <summary>
		/// When true, page_load redirects guests itself; when false, the page has to call VLogin.
		/// </summary>
		private bool _auto=true;
        public stuInfo StuInfo=null;
		/// <summary>
		/// Every constructor hooks page_load to Load; StuInfo stays null until that handler runs.
		/// </summary>
		public autoStudentInfo():base(true,true)
		{
			this.Page.Load+=new EventHandler(page_load);
		}
		
		public autoStudentInfo(bool auto):base(true,true)
		{
			_auto = auto;
			this.Page.Load+=new EventHandler(page_load);
		}

		public autoStudentInfo(bool mobile,bool auto) : base(mobile,true)
        {
            _auto = auto;
            this.Page.Load += new EventHandler(page_load);
        }

		private void page_load(object sender, EventArgs e)
		{
			StuInfo=new stuInfo();
			if(!StuInfo.Login)
			{
				if(_auto)
				{
						// The current path and query go along as geturl so login can return here.
						// Response.Redirect ends the request.
						Response.Redirect(seltevio.SystemVirtualPath + "mobile/login.aspx?default=2&geturl=" + Server.UrlEncode(HttpContext.Current.Request.Url.PathAndQuery));
				}
			}

            // Registered once per page. For a guest who is not redirected, the script uses
            // StudentID 0.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("__mt_requesturl"))
            {
                int newMsgCount = db.App.GetNewMsgCount(StuInfo.StudentID, 1);  //未读消息数; 手机版没有弹窗消息提醒;

                string msgScript = string.Format("var __mt_requesturl='{0}';var __mt_newmsgcount={1};", seltevio.URLAuthority + seltevio.SystemVirtualPath + "mobile/msg/request.ashx?usertype=1&userid=" + StuInfo.StudentID, newMsgCount);

                this.Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__mt_requesturl", msgScript, true);
            }
		}

		public void VLogin()
		{
			if(!StuInfo.Login)
			{
					Response.Redirect(seltevio.SystemVirtualPath+"mobile/login.aspx?default=2&geturl="+Server.UrlEncode(HttpContext.Current.Request.Url.PathAndQuery));
			}
		}

        /// <summary>
        /// Lookup order is FaceManager's stored string, then the database photo, then the bundled
        /// face.jpg. A database photo is saved back to FaceManager, with write failures ignored.
        /// Guests get an empty string.
        /// </summary>
        public string base64Face()
        {
            if (StuInfo.Login)
            {
                string photo = Kernel.FaceManager.readFace(StuInfo.StudentID.ToString());

                if (photo == "")
                {
                    byte[] b = db.Student.GetPhoto(StuInfo.StudentID);

                    if (b != null)
                    {
                        photo = Convert.ToBase64String(b);
                        try
                        {
                            Kernel.FaceManager.writeFace(StuInfo.StudentID.ToString(), photo);
                        }
                        catch { }
                    }
                }

                if (photo != "")
                {
                    string face = "data:image/jpeg;base64," + photo;
                    return face;
                }
                else
                {
                    string fn = seltevio.SystemPhysicalPath + @"Mobile/Student/themes/face.jpg";
                    byte[] b = seltevio.IO.FileToBytes(fn);
                    string face = "data:image/jpeg;base64," + Convert.ToBase64String(b);
                    return face;
                }
            }
            return "";
        }

        public string ShowUserFace(string userface)
        {
            return seltevio.SystemVirtualPath + @"images/userface/big/" + userface;
        }

        
        /// <summary>
        /// Every value is read from the current request's cookies named with the Partition suffix;
        /// nothing is held in fields.
        /// </summary>
        public class stuInfo
        {
            public int StudentID
            {
                get
                {
                    // A missing cookie gives 0; a non-numeric value makes int.Parse throw.
                    if (HttpContext.Current.Request.Cookies["StudentID"+seltevio.Partition] != null)
                        return int.Parse(HttpContext.Current.Request.Cookies["StudentID" + seltevio.Partition].Value);
                    else
                        return 0;
                }
            }

            public string StudentName
            {
                get
                {
                    if (HttpContext.Current.Request.Cookies["StudentName" + seltevio.Partition] != null)
                        return HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.Cookies["StudentName" + seltevio.Partition].Value);
                    else
                        return "";
                }

            }

            public string StuPassword
            {
                get
                {
                    if (HttpContext.Current.Request.Cookies["StuPassword" + seltevio.Partition] != null)
                        return HttpContext.Current.Request.Cookies["StuPassword" + seltevio.Partition].Value;
                    else
                        return "";
                }

                set
                {
                    HttpContext.Current.Response.Cookies["StuPassword" + seltevio.Partition].Value = value;
                }
            }

            /// <summary>
            /// True only when StuLogin is on, StudentID is positive and ExistStudent accepts the ID
            /// and password cookies. Each read queries the database.
            /// </summary>
            public bool Login
            {
                get
                {
                    if (seltevio.StuLogin)
                    {
                        if (StudentID <= 0)
                            return false;
                        if (db.Student.ExistStudent(StudentID, StuPassword))
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
            }

            /// <summary>
            /// Setting Expires a day in the past makes the browser discard all three cookies.
            /// </summary>
            public void Quit()
            {
                HttpContext.Current.Response.Cookies["StudentID" + seltevio.Partition].Expires = cDateTime.Now.AddDays(-1);
                HttpContext.Current.Response.Cookies["StuPassword" + seltevio.Partition].Expires = cDateTime.Now.AddDays(-1);
                HttpContext.Current.Response.Cookies["StudentName" + seltevio.Partition].Expires = cDateTime.Now.AddDays(-1);
            }


        }
    }
	
}
