/*
 * A student page base that turns off the automatic login redirect, leaving each page to call
 * VLogin where login is required.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN.Web.UI;


namespace VELLEREN.Mobile.Student
{
	public class staticStudentInfo : autoStudentInfo
	{
		public staticStudentInfo():base(true,false)
		{
			
		}
	}
}
