/*
 * Derives a handler that skips the base login check by passing false.
 */
using static VELLEREN.swq;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;


namespace VELLEREN.wxweb
{
    public class staticPage : basePage
    {
        public staticPage() : base(false) { }
    }
}
