/*
 * Talks to a verification server over HTTP. Verify sends the program's version and returns 1 when
 * the first '|'-separated field of the reply is "1", otherwise 0, including on any error. SNFormat
 * normalizes a serial number, and GetXml loads a reply into a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Data;
using System.Text;
using System.Xml;

namespace CyvaTor
{
    class VerifySoft
    {
        public static int Verify()
        {
            bool result = false;
            try
            {
                // The soft* query fields are sent empty.
                List<string> datas = GetGlobal(string.Format("http://verify.example:3366/update2.0/Verify.aspx?version={0}&softmac={1}&softname={2}&softversion={3}&isreg={4}",swq.MyVersion,"","","","") );
                if (datas != null && datas.Count>0 && datas[0]=="1")
                {
                    result = true;
                }
            }
            catch { }
            if (result)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Trims the input first. Then 16 characters with no '-' become four upper-case groups,
        /// e.g. "abcd1234efgh5678" gives "ABCD-1234-EFGH-5678"; 19 characters containing '-' are
        /// only uppercased. Null or empty input gives null, and anything else gives "".
        /// </summary>
        public static string SNFormat(string sn)
        {
            if (string.IsNullOrEmpty(sn))
            {
                return null;
            }
            sn = sn.Trim();
            if (sn.Length == 16 && !sn.Contains("-"))
            {
                string p1 = sn.Substring(0, 4);
                string p2 = sn.Substring(4, 4);
                string p3 = sn.Substring(8, 4);
                string p4 = sn.Substring(12, 4);
                return string.Format("{0}-{1}-{2}-{3}", p1,p2,p3,p4).ToUpper();
            }
            else if (sn.Length == 19 && sn.Contains("-"))
            {
                return sn.ToUpper();
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Any failure leaves html empty, and splitting "" still yields one empty field, so the
        /// list is never empty. Callers must check field values, not Count.
        /// </summary>
        public static List<string> GetGlobal(string url)
        {
            List<string> arr = new List<string>();
            string html = "";
            try
            {
                CookieContainer cc = new CookieContainer();
                HttpWebRequest r = (HttpWebRequest)WebRequest.Create(url);
                r.UserAgent = "update ";
                r.Timeout = 5000;
                r.CookieContainer = cc;
                HttpWebResponse d0 = (HttpWebResponse)r.GetResponse();
                StreamReader sr = new StreamReader(d0.GetResponseStream(), System.Text.Encoding.UTF8);
                html = sr.ReadToEnd();
                sr.Close();
                d0.Close();
            }
            catch { }
            foreach (string s in html.Split(new char[] { '|' }))
            {
                arr.Add(s);
            }
            return arr;
        }
        /// <summary>
        /// There is no catch here, so network and XML errors reach the caller. DTD processing is
        /// ignored and no resolver is set, so external entities are not resolved.
        /// </summary>
        public static DataTable GetXml(string url)
        {
            CookieContainer cc = new CookieContainer();
            HttpWebRequest r = (HttpWebRequest)WebRequest.Create(url);
            r.UserAgent = "update ";
            r.Timeout = 5000;
            r.CookieContainer = cc;
            HttpWebResponse d0 = (HttpWebResponse)r.GetResponse();
            StreamReader sr = new StreamReader(d0.GetResponseStream(), System.Text.Encoding.UTF8);
            string xml = sr.ReadToEnd();
            sr.Close();
            d0.Close();
            
            Stream s = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml));
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            DataTable dt = new DataTable();
            using (XmlReader reader = XmlReader.Create(s, settings))
            {
                dt.ReadXml(reader);
            }
            return dt;
        }
    }
}
