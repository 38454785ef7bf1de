/*
 * Answers requests with one JSON object holding the option lists a client asks for. The lowercased
 * "datas" query value is wrapped in a StringArr. Each known key found in its Items fills the
 * matching property of a Basic response with a SelectList built from a cached DataTable. errcode 0
 * and errmsg "ok" are always sent.
 */
namespace VELLEREN.wxweb
{
    using VELLEREN.api;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Web;

    public class basic : basePage
    {
        public override void ProcessRequest(HttpContext context)
        {
            // The base processing runs first for every request, before the method check below.
            base.ProcessRequest(context);
            context.Response.ContentType = "text/plain";
            string text = context.Request.QueryString["access_token"];
            string text2 = context.Request.QueryString["action"];
            string text3 = context.Request.RequestType.ToLower();
            // Only GET is handled. For other methods the response keeps the text/plain type and
            // nothing is written here.
            if (context.Request.HttpMethod == "GET")
            {
                // A missing datas parameter becomes an empty string. Lowercasing lets a client
                // send keys in any case, since every check below compares against lowercase names.
                StringArr arr = new StringArr((context.Request.QueryString["datas"] ?? "").ToLower());
                VELLEREN.wxweb.basic.Basic data = new VELLEREN.wxweb.basic.Basic();
                data.errcode = 0;
                data.errmsg = "ok";
                // list and list2 are created once for the first section, and every later section
                // assigns new instances before filling them, which keeps each property on its own
                // list. A new section that skipped that step would add its items to, and retitle,
                // a list an earlier section already stored.
                SelectList list = new SelectList();
                List<ListItem> list2 = new List<ListItem>();
                if (arr.Items.Contains("user"))
                {
                    list.title = "请选择员工";
                    DataTable table = swq.Cache.FillSchoolUsers(0, "", "");
                    foreach (DataRow row in table.Rows)
                    {
                        ListItem item = new ListItem();
                        // Each row yields one item: the ID column becomes value and the name
                        // column becomes title, both through ToString, so a DBNull comes out as an
                        // empty string.
                        item.value = row["UserID"].ToString();
                        item.title = row["TrueName"].ToString();
                        list2.Add(item);
                    }
                    list.items = list2;
                    data.User = list;
                }
                // Sections run in this fixed order whatever the order of keys in datas. A key that
                // appears twice still fills its list only once, since Contains only tests
                // presence.
                if (arr.Items.Contains("school"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择校区";
                    DataTable table2 = swq.Cache.GetSchool();
                    foreach (DataRow row2 in table2.Rows)
                    {
                        ListItem item2 = new ListItem();
                        item2.value = row2["SchoolID"].ToString();
                        item2.title = row2["SchoolName"].ToString();
                        list2.Add(item2);
                    }
                    list.items = list2;
                    data.School = list;
                }
                if (arr.Items.Contains("course"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择课程";
                    DataTable table3 = swq.Cache.GetCourse();
                    foreach (DataRow row3 in table3.Rows)
                    {
                        ListItem item3 = new ListItem();
                        item3.value = row3["CourseID"].ToString();
                        item3.title = row3["CourseName"].ToString();
                        list2.Add(item3);
                    }
                    list.items = list2;
                    data.Course = list;
                }
                if (arr.Items.Contains("coursetype"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择课程分类";
                    DataTable table4 = swq.Cache.GetCourseType();
                    foreach (DataRow row4 in table4.Rows)
                    {
                        ListItem item4 = new ListItem();
                        item4.value = row4["CourseTypeID"].ToString();
                        item4.title = row4["CourseTypeName"].ToString();
                        list2.Add(item4);
                    }
                    list.items = list2;
                    data.CourseType = list;
                }
                if (arr.Items.Contains("courseprice"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择课程分类";
                    DataTable table5 = swq.Cache.GetCoursePrice();
                    foreach (DataRow row5 in table5.Rows)
                    {
                        ListItem item5 = new ListItem();
                        item5.value = row5["CoursePriceID"].ToString();
                        item5.title = row5["CoursePriceName"].ToString();
                        list2.Add(item5);
                    }
                    list.items = list2;
                    data.CoursePrice = list;
                }
                if (arr.Items.Contains("classroom"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择教室";
                    DataTable table6 = swq.Cache.GetClassroom();
                    foreach (DataRow row6 in table6.Rows)
                    {
                        ListItem item6 = new ListItem();
                        item6.value = row6["ClassroomID"].ToString();
                        item6.title = row6["ClassroomName"].ToString();
                        list2.Add(item6);
                    }
                    list.items = list2;
                    data.Classroom = list;
                }
                if (arr.Items.Contains("periodtime"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择时段";
                    DataTable table7 = swq.Cache.GetPeriodTime();
                    foreach (DataRow row7 in table7.Rows)
                    {
                        ListItem item7 = new ListItem();
                        item7.value = row7["PeriodTimeID"].ToString();
                        item7.title = row7["PeriodTimeName"].ToString();
                        list2.Add(item7);
                    }
                    list.items = list2;
                    data.PeriodTime = list;
                }
                if (arr.Items.Contains("paymethod"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择支付方式";
                    DataTable table8 = swq.Cache.GetPayMethod();
                    foreach (DataRow row8 in table8.Rows)
                    {
                        ListItem item8 = new ListItem();
                        item8.value = row8["PayMethodID"].ToString();
                        item8.title = row8["PayMethodName"].ToString();
                        list2.Add(item8);
                    }
                    list.items = list2;
                    data.PayMethod = list;
                }
                if (arr.Items.Contains("media"))
                {
                    list = new SelectList();
                    list2 = new List<ListItem>();
                    list.title = "请选择媒体";
                    DataTable table9 = swq.Cache.GetMedia();
                    foreach (DataRow row9 in table9.Rows)
                    {
                        ListItem item9 = new ListItem();
                        item9.value = row9["MediaID"].ToString();
                        item9.title = row9["MediaName"].ToString();
                        list2.Add(item9);
                    }
                    list.items = list2;
                    data.Media = list;
                }
                // GetJson serializes the whole Basic object. Response.End then stops the request,
                // so nothing else is written after the JSON.
                context.Response.Write(JsonTools.GetJson(data));
                context.Response.End();
            }
        }

        /// <summary>
        /// errcode and errmsg come from JsonTools.ResponseInfo. Each SelectList property is set
        /// only when its key is present in datas.
        /// </summary>
        public class Basic : JsonTools.ResponseInfo
        {
            public SelectList User { get; set; }

            public SelectList School { get; set; }

            public SelectList Course { get; set; }

            public SelectList Media { get; set; }

            public SelectList CourseType { get; set; }

            public SelectList Classroom { get; set; }

            public SelectList CoursePrice { get; set; }

            public SelectList PeriodTime { get; set; }

            public SelectList PayMethod { get; set; }
        }

        /// <summary>
        /// One option of a list: value holds the row's ID column as text, and title holds its name
        /// column.
        /// </summary>
        public class ListItem
        {
            public string title { get; set; }

            public string value { get; set; }
        }

        /// <summary>
        /// A titled option list. It derives from JsonTools.ResponseInfo like the envelope, though
        /// the handler never sets those inherited members on it.
        /// </summary>
        public class SelectList : JsonTools.ResponseInfo
        {
            public List<ListItem> items { get; set; }

            public string title { get; set; }
        }
    }
}
