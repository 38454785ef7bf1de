/*
 * Streams the signed-in student's photo as a JPEG. When the Photo column holds bytes, they are
 * written to the response and kept in the ASP.NET cache. Otherwise the default face image is sent
 * and the cached entry removed. A student with no row gets an empty body.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.OleDb;
using seltevio = VELLEREN.swq;

namespace VELLEREN.Mobile.Student
{
    public partial class GetStudentPhoto : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Write();
        }

        public void SetStuPhoto(byte[] b)
        {
            // The expiration is sliding: the entry lives CacheTimeOut minutes after its last
            // access, with no absolute limit.
            HttpRuntime.Cache.Insert("caStudentPhoto"+seltevio.Partition, b, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, seltevio.CacheTimeOut, 0));
        }

        public byte[] GetStuPhoto()
        {
            // Returns null when nothing is cached.
            if (Cache["caStudentPhoto"+seltevio.Partition] != null)
            {
                return (byte[])Cache["caStudentPhoto" + seltevio.Partition];
            }
            else
                return null;
        }

        public void ClearStuPhoto()
        {
            Cache.Remove("caStudentPhoto"+seltevio.Partition);
        }

        public void Write()
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                OleDbCommand Cmd = new OleDbCommand("Select Photo from Student where StudentID = @StudentID", Conn);
                Cmd.Parameters.Add(new OleDbParameter("@StudentID", this.StuInfo.StudentID));
                Conn.Open();
                OleDbDataReader dr = Cmd.ExecuteReader();
                if (dr.Read())
                {
                    // A NULL photo reads as DBNull rather than byte[], so it takes the
                    // default-image branch.
                    if (dr[0] is byte[])
                    {
                        Response.ContentType = "image/jpeg";
                        byte[] b = (Byte[])dr[0];
                        Response.OutputStream.Write(b, 0, b.Length);
                        this.SetStuPhoto(b);
                    }
                    else
                    {
                        Response.ContentType = "image/jpeg";
                        Response.WriteFile(Server.MapPath(seltevio.SystemVirtualPath + "Mobile/Student/themes/face.jpg"));
                        this.ClearStuPhoto();
                    }
                }
                dr.Close();
            }
        }

        /// <summary>
        /// Writes the given bytes as JPEG without touching the cache or the database.
        /// </summary>
        public void Write(byte[] b)
        {
            Response.ContentType = "image/jpeg";
            Response.OutputStream.Write(b, 0, b.Length);
        }
    }
}
