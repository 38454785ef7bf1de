/*
 * Pairs a login error count with the time it applies to, as a public holder whose constructor sets
 * both values at once.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.WebAPI
{
    [WebService(Namespace = "http://tempuri.org/")]
    [ToolboxItem(false)]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class LoginErrorInfo
    {
        public int Errors = 0;
        /// <summary>
        /// Stays DateTime.MinValue only when no time is given; the constructor always overwrites
        /// both fields.
        /// </summary>
        public DateTime Time = DateTime.MinValue;
        public LoginErrorInfo(int errors, DateTime time)
        {
            Errors = errors;
            Time = time;
        }
    }
}
