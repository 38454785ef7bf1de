/*
 * Serves print data to clients. GetFiles returns the pending print rows for a school and document
 * type once, deleting them and clearing their cache flag. GetReport rebuilds a UserInfo from the
 * stored user row, applies the caller's school, and passes it to PrintXML to produce report
 * content.
 */
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

using static VELLEREN.swq;

namespace VELLEREN.webapi
{
  /// <summary>
  /// Print 的摘要说明
  /// </summary>
  [WebService(Namespace = "http://tempuri.org/")]
  [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
  [System.ComponentModel.ToolboxItem(false)]
  public class Print : WebServiceSchoolBase
  {
    [WebMethod(Description="返回图片基路径。")]
    public string GetBaseAddress()
    {
      string imagepath = swq.URLAuthority + swq.SystemVirtualPath;
      return imagepath;
    }

    [WebMethod(Description="根据校区、文档类型返回打印报表。类型为0返回所有报表")]
    public DataTable GetFiles(int schoolid, int doctype)
    {
      if (!IsLogin())
      {
        return null;
      }
      // Without the cache flag the store is not read and null is returned.
      bool bln = swq.Cache.ExistPrintFiles(schoolid, doctype);
      if (bln)
      {
        DataTable dt = db.Print.GetPrinting(schoolid, doctype);
        foreach (DataRow dr in dt.Rows)
        {
          int printid = (int)dr["PrintID"];
          // Rows are deleted while the loaded table is kept, so the caller still gets every row
          // just read.
          db.Print.DeletePrinting(printid);
        }
        swq.Cache.DelPrintFiles(schoolid, doctype);
        return dt;
      }
      else
      {
        return null;
      }
    }

    [WebMethod(Description="获取打印报表。")]
    string GetReport(int ReportID, string KeyID, int UserID, string Password32, int SchoolID, string SchoolName)
    {
      DataTable dtUser = swq.Users.GetUser32Pwd(UserID, Password32);
      UserInfo userInfo = UserCookie(dtUser);
      userInfo.SchoolID = SchoolID;
      userInfo.SchoolName = SchoolName;

      return PrintXML.GetReportContent(ReportID, KeyID, userInfo);
    }


    /// <summary>
    /// Reads only Rows[0], so the lookup must return a row; the stored password is passed through
    /// Md5_32 and the current session ID is attached.
    /// </summary>
    private UserInfo  UserCookie(DataTable dtUser)
    {
      UserInfo user = new UserInfo();
      user.UserID = (int)dtUser.Rows[0]["UserID"];
      user.UserName = dtUser.Rows[0]["UserName"].ToString();
      user.TrueName = dtUser.Rows[0]["TrueName"].ToString();
      user.UserFace = dtUser.Rows[0]["UserFace"].ToString();
      user.SchoolID = (int)dtUser.Rows[0]["SchoolID"];
      user.SchoolName = dtUser.Rows[0]["SchoolName"].ToString();
      user.Password = swq.Tools.Md5_32(dtUser.Rows[0]["Password"].ToString());
      user.SessionID = Session.SessionID;
      return user;
    }

  }

}
