/*
 * Serves caller lookup to a school client. Its two login methods are gated by swq.SupportCaller
 * and then defer to the WebServiceSchoolBase login. The lookups only answer once IsSchoolLogin
 * succeeds. GetCallerInfo splits an incoming number into a fixed-line path, which tries several
 * spellings, or a plain path through GetTelInfo. Both paths search students before potentials and
 * stop at the first DataSet whose first table has rows.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using System.Xml.Serialization;
using System.ComponentModel;
using static VELLEREN.swq;

using System.Web.Services;

using System.ComponentModel;
using System.Xml.Serialization;
using VELLEREN.Kernel;
namespace VELLEREN.webapi
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Caller : WebServiceSchoolBase
    {
        [WebMethod(Description = "校区登录验证，密码需要使用MD5加密16位。")]
        public int SchoolLogin(int SchoolID, String Password, String Params, Decimal Version)
        {
            // When swq.SupportCaller is off, -1000 comes back before any credential check, so the
            // base login never runs.
            if (!swq.SupportCaller)
            {
                return -1000;
            }

            return base.SchoolLogin(SchoolID, Password, Params, Version);
        }

        [WebMethod(Description = "校区登录验证，密码需要使用MD5加密16位，兼容3.0客户端。")]
        public int Login(String UserName, String Password, Decimal Version)
        {
            if (!swq.SupportCaller)
            {
                return -1000;
            }

            return base.Login(UserName, Password, Version);
        }

        [WebMethod(Description = "根据手机号返回相关信息。")]
        public DataSet GetCallerInfo(String TelNumber)
        {
            // Callers that are not logged in get null rather than an empty DataSet.
            if (!IsSchoolLogin()) return null;
            if (TelNumber.StartsWith("0"))
            {
                // A length above 3 means at least four characters, so both the three- and
                // four-character Substring calls below stay in range.
                if (TelNumber.Length > 3)
                {
                    String AreaCode = "";
                    String PhoneNumber = "";
                    // A three-character prefix found in the pipe-delimited list is split off as a
                    // three-digit area code, and anything else as four digits; e.g. 01012345678
                    // gives 010 and 12345678, while 05711234567 gives 0571 and 1234567.
                    if ("|010|020|021|022|023|024|025|027|028|029|".Contains(TelNumber.Substring(0, 3)))
                    {
                        AreaCode = TelNumber.Substring(0, 3);
                        PhoneNumber = TelNumber.Substring(3);
                    }
                    else
                    {
                        AreaCode = TelNumber.Substring(0, 4);
                        PhoneNumber = TelNumber.Substring(4);
                    }
                    // Only a 7- or 8-digit remainder counts as a fixed line; any other length,
                    // including the empty remainder of a four-character input, falls back to
                    // GetTelInfo.
                    if (PhoneNumber.Length == 7 || PhoneNumber.Length == 8)//固定电话
                    {
                        // Four lookups run in order and stop at the first with rows: student by
                        // the raw number, student by area-hyphen-number, then potential by each
                        // form. If all are empty, the last, empty potential result is returned.
                        DataSet SignInfo = db.Student.GetCallerStudent(TelNumber);
                        if (SignInfo.Tables[0].Rows.Count == 0)
                        {
                            SignInfo = db.Student.GetCallerStudent(AreaCode + "-" + PhoneNumber);
                        }
                        if (SignInfo.Tables[0].Rows.Count == 0)
                        {
                            SignInfo = db.Potential.GetCallerPotential(TelNumber);
                        }
                        if (SignInfo.Tables[0].Rows.Count == 0)
                        {
                            SignInfo = db.Potential.GetCallerPotential(AreaCode + "-" + PhoneNumber);
                        }
                        return SignInfo;
                    }
                    else//手机号码
                    {
                        return GetTelInfo(TelNumber);
                    }
                }
                else
                {
                    return GetTelInfo(TelNumber);
                }
            }
            else
            {
                return GetTelInfo(TelNumber);
            }
        }

        /// <summary>
        /// The potential lookup runs only when the student table is empty, so a number present on
        /// both sides resolves to the student.
        /// </summary>
        private DataSet GetTelInfo(String TelNumber)
        {
            DataSet SignInfo = db.Student.GetCallerStudent(TelNumber);
            if (SignInfo.Tables[0].Rows.Count == 0)
            {
                SignInfo = db.Potential.GetCallerPotential(TelNumber);
            }
            return SignInfo;
        }

        [WebMethod(Description = "根据学号返回学员信息。")]
        public DataTable GetStudentInfo(int StudentID)
        {
            if (!IsSchoolLogin()) return null;
            return db.Student.GetStudent(StudentID);
        }
    }
}
