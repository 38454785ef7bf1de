/*
 * Defines a small value holder that pairs a count of login errors with a timestamp; both fields
 * are public and set together by the constructor.
 */
namespace VELLEREN.webapi
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Services;

    [WebService(Namespace="http://tempuri.org/")]
    [WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class LoginErrorInfo
    {
        /// <summary>
        /// Starts at 0 and is overwritten by the constructor, so every constructed instance carries
        /// the caller's count.
        /// </summary>
        public int Errors = 0;
        public DateTime Time = DateTime.MinValue;

        public LoginErrorInfo(int errors, DateTime time)
        {
            this.Errors = errors;
            this.Time = time;
        }
    }
}
