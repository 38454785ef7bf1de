/*
 * Serves an authenticated HTTP endpoint for payment work, chosen by the "action" query value and
 * the HTTP method. GET requests look up course unit prices and package price lists. POST requests
 * either record a single wallet payment or build a multi-item bill. For a bill, each item is first
 * checked and turned into a row of an in-memory item table. That table is then inserted with a
 * fresh bill number taken under a process-wide lock, and course rows that name a class are then
 * enrolled. Every reply is a JSON object built on JsonTools.ResponseInfo, whose errcode is 0 on
 * success.
 */
using System;
using System.Data;
using System.Web;

using System.Text;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using VELLEREN;
using VELLEREN.Kernel;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.api
{
    /// <summary>
    /// Handles one request per instance, because IsReusable returns false; the only state shared
    /// between requests is the static lock below.
    /// </summary>
    public class payment : IHttpHandler
    {
        /// <summary>
        /// Static, so every handler instance in this process serializes on the same object while
        /// reading the current maximum bill number and inserting the bill.
        /// </summary>
        private static readonly object billIdLock = new object();

        /// <summary>
        /// The access token is checked before anything else; after that the HTTP method and the
        /// action choose exactly one branch, and an unknown method or action writes nothing.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string access_token = context.Request.QueryString["access_token"];
            string action = context.Request.QueryString["action"];
            //验证accetoken
            JsonTools.ResponseInfo respinfo = JsonTools.VAccessToken(access_token);
            // Any nonzero errcode from the token check is sent back as the whole response.
            if (respinfo.errcode != 0)
            {
                context.Response.Write(JsonTools.GetJson(respinfo));
                // Response.End stops the request here, so neither the GET branch nor the POST
                // branch below runs for a rejected token.
                context.Response.End();
            }

            //验证REST方法
            if (context.Request.HttpMethod == "GET")
            {
                // Query values that are missing default to "0" through the ?? fallbacks, so an
                // absent id is treated as zero rather than null.
                switch (action)
                {
                    //缴费项相关查询
                    case "getunitprice":
                        //判断项目类型：课、报盇、服务、仓库物品
                        int producttype = int.Parse(context.Request.QueryString["producttype"]??"0");
                        int productid = int.Parse(context.Request.QueryString["productid"] ?? "0");
                        int packageid = int.Parse(context.Request.QueryString["packageid"] ?? "0");
                        int schoolid = int.Parse(context.Request.QueryString["schoolid"] ?? "0");
                        decimal amount = decimal.Parse(context.Request.QueryString["amount"] ?? "0");
                        // Only product type 1 writes a reply; types 2, 8 and any other value leave
                        // the case and the response body empty.
                        switch (producttype)
                        {
                            case 1:
                                //课
                                if (packageid > 0)
                                {
                                    // Takes the package rows for this course and school, then
                                    // filters them by packageid; an empty match ends the request
                                    // with an error before the course is read.
                                    DataTable dtpackage = BillManager.GetPackage(productid, schoolid);
                                    DataRow[] drpackage = dtpackage.Select("packageid=" + packageid);
                                    if (drpackage.Length == 0)
                                    {
                                        context.Response.Write(JsonTools.GetErrorJson(-1, "子价格不存在。"));
                                        context.Response.End();
                                    }
                                    //返回单价
                                    List<object> li = pi.db.getItems("select unitid,unitname,lockstate from course where courseid=" + productid);
                                    // An unknown courseid ends the request here, so the li indexes
                                    // below always have a row to read.
                                    if (li.Count == 0)
                                    {
                                        context.Response.Write(JsonTools.GetErrorJson(-1, "课程不存在。"));
                                        context.Response.End();
                                    }
                                    UnitPriceInfo upinfo = new UnitPriceInfo();
                                    // li holds the selected columns in select-list order: unitid,
                                    // unitname, then lockstate, which is returned as state.
                                    upinfo.unitid = Convert.ToInt16(li[0]);
                                    upinfo.unitname = li[1].ToString();
                                    upinfo.state = Convert.ToInt16(li[2]);
                                    // With a package the price is the package row's UnitPrice, and
                                    // the requested amount plays no part.
                                    upinfo.unitprice = (decimal)drpackage[0]["UnitPrice"];
                                    upinfo.errcode = 0;
                                    upinfo.errmsg = "ok";
                                    context.Response.Write(JsonTools.GetJson(upinfo));
                                    context.Response.End();
                                }
                                else
                                {
                                    // Without a package the same course fields are read, but the
                                    // price comes from BillManager.GetMorePrice, which is also
                                    // given the requested amount and the school.
                                    List<object> li = pi.db.getItems("select unitid,unitname,lockstate from course where courseid=" + productid);
                                    if (li.Count == 0)
                                    {
                                        context.Response.Write(JsonTools.GetErrorJson(-1, "课程不存在。"));
                                        context.Response.End();
                                    }
                                    UnitPriceInfo upinfo = new UnitPriceInfo();
                                    upinfo.unitid = Convert.ToInt16(li[0]);
                                    upinfo.unitname = li[1].ToString();
                                    upinfo.state = Convert.ToInt16(li[2]);
                                    //多折扣单价
                                    upinfo.unitprice = BillManager.GetMorePrice(productid, schoolid, amount);
                                    upinfo.errcode = 0;
                                    upinfo.errmsg = "ok";
                                    context.Response.Write(JsonTools.GetJson(upinfo));
                                    context.Response.End();
                                }
                                break;
                            case 2:
                                break;
                            case 8:
                                break;
                            default:
                                break;
                        }
                        break;
                    //获取子价格列表
                    case "getpackagelist":
                        // Lists every package of a course at a school as id, name and unit price.
                        PackageList pl = new PackageList();
                        List<PackageInfo> pil = new List<PackageInfo>();
                        int cid = int.Parse(context.Request.QueryString["courseid"] ?? "0");
                        int sid = int.Parse(context.Request.QueryString["schoolid"] ?? "0");
                        DataTable dt = BillManager.GetPackage(cid, sid);
                        foreach (DataRow dr in dt.Rows)
                        {
                            PackageInfo pinfo = new PackageInfo();
                            // PackageID is narrowed with Convert.ToInt16, so it must fit in a
                            // 16-bit value before it is widened back into the int property.
                            pinfo.packageid = Convert.ToInt16(dr["PackageID"]);
                            pinfo.packageame = dr["PackageName"].ToString();
                            pinfo.unitprice = (decimal)dr["UnitPrice"];
                            pil.Add(pinfo);
                        }
                        pl.packagelist = pil;
                        pl.errcode = 0;
                        pl.errmsg = "ok";
                        // An empty list still goes out, but with errcode -1 and a message in place
                        // of "ok".
                        if (pil.Count == 0)
                        {
                            pl.errcode = -1;
                            pl.errmsg = "子价格/套餐价不存在。";
                        }
                        context.Response.Write(JsonTools.GetJson(pl));
                        context.Response.End();
                        break;
                    default:
                        break;
                }
            }
            // The checks are separate ifs rather than else-if, but a GET branch that replied has
            // already ended the request.
            if (context.Request.HttpMethod == "POST")
            {
                switch (action)
                {
                    case "payment"://单笔收款
                        //读取参数
                        byte[] tdata = context.Request.BinaryRead(context.Request.ContentLength);
                        string tbody = Encoding.UTF8.GetString(tdata);
                        PostPayment ptpost = (PostPayment)JsonTools.GetResponseValue(tbody, new PostPayment());
                        int paytype = ptpost.paytype;
                        decimal paymoney = ptpost.paymoney;
                        int paymethodid = ptpost.paymethodid;
                        int stuid =ptpost.studentid; 
                        int schid =ptpost.schoolid ;
                        int urid = ptpost.userid;
                        string remark = ptpost.remark??"";
                        string creditexpiration =ptpost.creditexpiration;
                        int sms =ptpost.sms;
                        try
                        {
                            // Validation failures come back inside the returned object with
                            // errcode -1003, while exceptions are logged and sent as errcode -1
                            // with the exception text.
                            Paymented pe = Payment(paytype, paymoney, paymethodid, creditexpiration, stuid, schid, urid, remark, sms);
                            context.Response.Write(JsonTools.GetJson(pe));
                        }
                        catch (Exception ex)
                        {
                            swq.Web.SetLog(ex);
                            context.Response.Write(JsonTools.GetErrorJson(-1, ex.Message));
                        }
                        break;
                    case "bill"://缴费收款                        
                        // Builds the bill in four steps: add and check the items, resolve names,
                        // insert under the lock, then enroll classes. Bill number and SMS state
                        // are collected in bd along the way.
                        Billed bd = new Billed();
                        //读取参数
                        byte[] data = context.Request.BinaryRead(context.Request.ContentLength);
                        string body = Encoding.UTF8.GetString(data);
                        //转换成实体
                        DataTable dti = ItemData();
                        // Running totals over the items; for example, two items of 100 x 2 and 30
                        // x 1 give a tprice of 230.
                        decimal tprice = 0;
                        decimal tdisc = 0;
                        BillInfo bdata = (BillInfo)JsonTools.GetResponseValue(body, new BillInfo());
                        List<BillItemInfo> billitemlist = bdata.billitemlist;
                        foreach (BillItemInfo item in billitemlist)
                        {
                            // Items are checked in order, and the first failing one becomes the
                            // whole reply and stops the request, so no bill is written for a
                            // partly bad list.
                            JsonTools.ResponseInfo tiresp = AddItem(dti, item);
                            if (tiresp.errcode != 0)
                            {
                                context.Response.Write(JsonTools.GetJson(tiresp));
                                context.Response.End();
                                return;
                            }
                            //统计
                            tprice += item.unitprice * item.amount;
                            // Item discounts are summed. If that sum is zero, the bill-level
                            // discount from the request is used instead, even when items carry 10
                            // and -10 that cancel out.
                            tdisc += item.discount;
                        }
                        //优惠转移 
                        tdisc = tdisc == 0 ? bdata.discount : tdisc;
                        //供缴费使用的员工姓名
                        string vuname = pi.db.getItems("select truename from users where lockstate = 1 and userid = "+ bdata.userid)[0].ToString();
                        //供缴费使用的校区名字
                        string vschname = swq.Cache.GetSchool().Rows.Find(bdata.schoolid)["SchoolName"].ToString();
                        // Declared outside the lock because the class-enrollment loop after the
                        // lock also needs the bill number.
                        long maxbillid;
                        // Reading the maximum and inserting happen inside one lock, so two bill
                        // requests in this process cannot both read the same maximum and both use
                        // maximum + 1.
                        lock (billIdLock)
                        {
                        // The current day is passed twice, once as a yyyyMMdd integer and once as
                        // that text with six zeros appended as a long, and the result plus one
                        // becomes the new bill number.
                        maxbillid = db.Bill.GetMaxBillID(Int32.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1;
                        bd.billid = maxbillid;
                        try
                        {
                            // tprice + tdisc is passed for two amount arguments. For example,
                            // tprice 200 and tdisc -20 give 180 for both. After the insert, the
                            // bill SMS result sets smssend to 1 or 0.
                            DataFrameworkManager info = BillManager.InsertBillTran(true, maxbillid, bdata.studentid, cDateTime.Now.ToString(), tprice, tdisc, tprice + tdisc, tprice + tdisc, 0, bdata.remark, bdata.schoolid, vschname, bdata.userid, vuname, 2, "钱包", dti);
                            //发短信
                            bd.smssend = swq.SystemMsg.Event_Bill(maxbillid, tprice, tdisc, tprice + tdisc, bdata.studentid) ? 1 : 0;
                        }
                        catch (Exception ex)
                        {
                            swq.Web.SetLog(ex);
                            context.Response.Write(JsonTools.GetErrorJson(-1, ex.Message));
                            context.Response.End();
                        }
                        }
                      

                        //批量选班、发短信
                        try
                        {
                            // Enrollment runs only after the bill insert, because each class is
                            // tied to the new bill number and to a row of the item table.
                            foreach (DataRow row in dti.Rows)
                            {
                                //选班级
                                int tclassid = swq.Data.GetInt32(row["ClassID"], -1);
                                // ClassID falls back to -1 through GetInt32 when unreadable, so
                                // the test below skips such rows.
                                int tctype = int.Parse(row["ProductType"].ToString());
                                // Only course rows (ProductType 1) that name a positive class are
                                // enrolled; other items go through without any enrollment step.
                                if (tctype == 1 && tclassid > 0)
                                {
                                    int tbillitemid = Int32.Parse(row["BillItemID"].ToString());
                                    // Enrolls the student in the class against this bill and the
                                    // row's BillItemID, passing -1 and DBNull for the remaining
                                    // two arguments.
                                    string sch_ret = StuClassManager.AddNewClass(maxbillid, tbillitemid, bdata.studentid, tclassid, -1, DBNull.Value);
                                    // The result text is compared without regard to case; anything
                                    // other than "ok" is returned to the caller, prefixed with a
                                    // note that class selection failed.
                                    if (sch_ret.ToLower() != "ok")
                                    {
                                        context.Response.Write(JsonTools.GetErrorJson(-1, "选班失败:" + sch_ret));
                                        context.Response.End();
                                        break;
                                    }
                                    //发短信
                                    bool schb = swq.SystemMsg.Event_StuClass(tclassid, bdata.studentid);
                                    //补短信状态
                                    if (bd.smssend == 0)
                                        bd.smssend = schb ? 1 : 0;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            swq.Web.SetLog(ex);
                            context.Response.Write(JsonTools.GetErrorJson(-1, ex.Message));
                            context.Response.End();
                        }
                       
                        // The success reply carries the new bill number and the SMS flag.
                        bd.errcode = 0;
                        bd.errmsg = "ok";
                        context.Response.Write(JsonTools.GetJson(bd));
                        break;
                    default:
                        break;
                }

            }
        }


        /// <summary>
        /// Checks a single wallet payment in two rounds, then inserts it and may send an SMS.
        /// Problems go into msg rather than being thrown, and they are returned together.
        /// </summary>
        protected Paymented Payment(int PaymentType, decimal PayMoney, int PayMethodID, string CreditExpiration, int StudentID, int SchoolID, int UserID, string Remark ,int sms)
        {
            Paymented pm = new Paymented();
            Message msg = new Message();
            string pmd = "";
            string schn = "";
            string stun = "";
            string uname = "";
            string sptype = "";

            // First round: cheap checks on the arguments alone. Every failure is added, so one
            // reply can list several problems.
            if (!(SchoolID > 0)) { msg.Add(Rs.Messages.请选择校区); }
            if (!(StudentID > 0)) { msg.Add("请选择学员。"); }
            if (PayMoney == 0) { msg.Add("金额不能为零。"); }
            if (!(PayMethodID > 0)) { msg.Add("请选择收款方式！"); }
            if (PaymentType == 3 && (CreditExpiration ?? "").Trim() == "") { msg.Add("请输入还款日期！"); }
            //判断PaymentType是正负
            bool ispm = true;
            // Chooses the sign the amount must have. Types not listed, for example 5, keep the
            // default of true and must be non-negative.
            switch (PaymentType)
            {
                case 1://充值
                    ispm = true;
                    break;
                case 2://退款
                    ispm = false;
                    break;
                case 3://信用缴清
                    ispm = true;
                    break;
                case 4://缴清退信用
                    ispm = false;
                    break;
                case 7://赠送
                    ispm = true;
                    break;
                case 8://欠费
                    ispm = false;
                    break;
                case 9://优惠
                    ispm = false;
                    break;
                case 10://转出
                    ispm = true;
                    break;
                default:
                    break;

            }
            //验证数据合法性
            if (ispm && PayMoney < 0) { msg.Add("请输入正数。"); }
            // Type 2 with +50 fails this check, and type 1 with -50 fails the one above; zero was
            // already rejected earlier.
            if (!ispm && PayMoney > 0) { msg.Add("请输入负数。"); }
            // Gifts (type 7) need the system-wide setting swq.GiveEnabled.
            if (PaymentType == 7 && !swq.GiveEnabled) { msg.Add("系统当前设置不允许赠送。"); }

            //判断信用金额
            if (PaymentType == 3)
            {
                // Credit limit, checked only when swq.CreditStuMax is positive. For example, a
                // limit of 500 with 400 already used rejects a credit of 150, since 550 > 500.
                if (Math.Abs(PayMoney) > 0)
                {
                    if (swq.CreditStuMax > 0)
                    {
                        // The student's current CreditMoney is summed; GetDecimal converts the
                        // result of GetSUM to a decimal.
                        decimal credit = swq.Data.GetDecimal(db.GetSUM("Student", "CreditMoney", "StudentID=" + StudentID));
                        // In the message, {1} is the currency symbol printed in front of both the
                        // limit {0} and the amount already used {2}.
                        if (credit + Math.Abs(PayMoney) > swq.CreditStuMax) { msg.Add(string.Format("信用总金额不得大于{1}{0}，已用额度{1}{2}。", swq.CreditStuMax, swq.CurrentCurrencySymbol, credit)); }
                    }
                }
                if ((CreditExpiration ?? "").Trim() == "")
                {
                    msg.Add("请输入归还日期。");
                }
            }
            //判断赠送限额
            if (PaymentType == 7)
            {
                if (Math.Abs(PayMoney) > 0)
                {
                    // Gift cap, checked only when swq.GivePercent is positive: gifts so far plus
                    // this gift may not exceed the given fraction of the type 1 and 2 payment
                    // total.
                    if (swq.GivePercent > 0)
                    {
                        object given = db.getItems("Select GiveMoney from Student where StudentID = " + StudentID)[0];
                        object total = db.getItems("Select SUM(PayMoney) from Payment where PaymentTypeID in (1,2) and StudentID = " + StudentID)[0];

                        // A student with no gifts or no payments gets DBNull from the queries; it
                        // is turned into 0 so the comparison below still works.
                        if (Convert.IsDBNull(given)) given = 0;
                        if (Convert.IsDBNull(total)) total = 0;

                        // For example, a total of 1000, a GivePercent of 0.1 and 50 already given
                        // reject a gift of 60, because 110 > 100; the message shows the fraction
                        // times 100, here 10%.
                        if (PayMoney + Convert.ToDecimal(given) > Convert.ToDecimal(total) * swq.GivePercent) { msg.Add(string.Format("赠送金额不得大于{0}%。", swq.GivePercent * 100)); }
                    }
                }
            }

            // Second round runs only when msg.Validate holds after the first; it looks up display
            // names and checks the type and method codes.
            if (msg.Validate)
            {
                //根据ID取名称
                DataRow pmr = swq.Cache.GetPayMethod().Rows.Find(PayMethodID);
                // The payment method and the school must exist in their cached tables with
                // LockState 1; their names are kept for the insert.
                if (pmr != null && (int)pmr["LockState"] == 1)
                {
                    pmd = pmr["PayMethodName"].ToString();
                }
                else
                {
                    msg.Add("支付方式不合法。");
                }
                //校区是否有效
                DataRow schr = swq.Cache.GetSchool().Rows.Find(SchoolID);
                if (schr != null && (int)schr["LockState"] == 1)
                {
                    schn = schr["SchoolName"].ToString();
                }
                else
                {
                    msg.Add("校区不合法。");
                }
                //学员是否有效
                List<object> li = pi.db.getItems("Select StudentName from Student where StudentID =" + StudentID);
                // The student must exist; its name is stored with the payment.
                if (li != null && li.Count > 0)
                {
                    stun = li[0].ToString();
                }
                else
                {
                    msg.Add("学员不存在。");
                }
				// A non-positive UserID is replaced by 1 before the staff lookup.
				if(!(UserID > 0)) UserID = 1;
                //员工是否有效
                List<object> ltr = pi.db.getItems("Select TrueName from Users where UserID =" + UserID);
                if (ltr != null && ltr.Count > 0)
                {
                    uname = ltr[0].ToString();
                }
                else
                {
                    msg.Add("员工不存在。");
                }
                // Rs.Items.GetPaymentType maps the type code to its name; an empty result means
                // the code is rejected.
                sptype = Rs.Items.GetPaymentType(PaymentType);
                if (sptype == "")
                {
                    msg.Add("充值类型不合法。");
                }
                //充值类型是否符合允许类型
                StringID id = new StringID("1,3,7,8,9,10");

                // Only types 1, 3, 7, 8, 9 and 10 pass here, so types 2 and 4 are rejected even
                // though the sign switch above handles them.
                if (!id.Items.Contains(PaymentType))
                {
                    msg.Add("充值类型不在允许的范围。");
                }

                //付款方式符合允许方式
                id = new StringID("3,4,5");
                // The method codes 3, 4 and 5 are refused outright, whatever the type.
                if (id.Items.Contains(PayMethodID))
                {
                    msg.Add("付款方式不在允许的范围。");
                }
                //添加PaymentTypeID PayMethodID的映射
                if (!VPaymentType(PaymentType, PayMethodID))
                {
                    msg.Add("充值类型与收费方式不匹配。");
                }
            }
            // Insert only when both rounds left msg valid; otherwise errcode -1003 and the
            // collected messages are returned.
            if (msg.Validate)
            {

                if (StudentID > 0)
                {
                    // The expiration date is stored only for type 3; every other type passes
                    // DBNull.
                    int newid = VELLEREN.Kernel.PaymentManager.InsertPaymentTran(StudentID, stun, PaymentType, sptype, PayMethodID, pmd, PayMoney, cDateTime.Now.ToString(), Remark, PaymentType == 3 ? (object)CreditExpiration : DBNull.Value, SchoolID, schn, UserID, uname, 0, PaymentCreateType.默认);

                    pm.paymentid = newid;
                    // An sms of -1 means use the system default: it becomes 1 when
                    // swq.SMSSelectBox is set, and only a value of 1 sends the payment SMS.
                    if (sms == -1) { if (swq.SMSSelectBox) { sms = 1; } }
                    if (sms == 1) { swq.SystemMsg.Event_Payment(newid, sptype, pmd, PayMoney, StudentID); }
                    pm.errmsg = "ok";
                }
            }
            else
            {
                pm.errcode = -1003;
                pm.errmsg = msg.errmsg;
            }

            return pm;
        }

        /// <summary>
        /// Checks that a payment type may use a payment method. Types 2 and 3 refuse methods 2 to
        /// 5; types 4, 7, 8, 9 and 10 accept only method 2; all other types refuse 2 and 5. For
        /// example, type 7 with method 2 passes, and type 1 with method 2 fails.
        /// </summary>
        protected bool VPaymentType(int PaymentType, int PayMethodID)
        {
            switch (PaymentType)
            {
                case 2://退款
                case 3://信用缴清
                    int[] x1 = { 2, 3, 4, 5 };
                    foreach (int i in x1)
                    {
                        if (i == PayMethodID) { return false; }
                    }
                    break;
                case 4://缴清退信用
                case 7://赠送
                case 8://欠费
                case 9://优惠
                case 10://转出
                    if (PayMethodID != 2) { return false; }
                    break;
                default:
                    int[] x3 = { 2, 5 };
                    foreach (int i in x3)
                    {
                        if (i == PayMethodID) { return false; }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Chooses the row builder by product type; any type other than 1, 2 or 8 gets errcode -1
        /// and no row is added.
        /// </summary>
        private JsonTools.ResponseInfo AddItem(DataTable dt, BillItemInfo bi)
        {
            switch (bi.producttype)
            {
                case 1:
                    return AddCourseItem(dt, bi);
                case 2:
                    return AddOtherItem(dt, bi);
                case 8:
                    return AddStoItem(dt, bi);
            }
            JsonTools.ResponseInfo resp = new JsonTools.ResponseInfo();
            resp.errcode = -1;
            resp.errmsg = "不存在。";
            return resp;
        }

        /// <summary>
        /// Checks a course item and appends its row. Through its class the item also carries class
        /// data, and that class must belong to the named course.
        /// </summary>
        private JsonTools.ResponseInfo AddCourseItem(DataTable dt, BillItemInfo bi)
        {
            if (bi.producttype != 1)
            {
                return JsonTools.GetError(ErrorCode.参数不正确, "产品类型不正确。");
            }
            List<object> list = null;
            int courelass = 0;
            string classname = "";
            int serviceid = 0;
            string servicename = "";
            int qtype = 0;
            int unitid = 0;
            string unitname = "";
            string packname = "";
            if (bi.packageid > 0)
            {
                //获取套餐名称
                //套餐如果指定了班级：套餐数据应该是班级所在校区的数量，
                //当班级作废时，套餐数据随之改变，但系统不会记录原来班级所在校区套餐数量
                //当用户换校区或作废后生成新的班级，系统会根据新的校区取价格，而不是原班级的价格
                int tmpsch = bi.schoolid;
                // When a class is given, packages are priced at the class's school rather than at
                // the item's schoolid, as the comment above explains.
                if (bi.classid > 0)
                {
                    tmpsch = pi.db.getInt("select schoolid from class where classid =" + bi.classid);
                }
                DataTable dtpackage = BillManager.GetPackage(bi.productid, tmpsch);
                DataRow[] drpackage = dtpackage.Select("packageid=" + bi.packageid);
                // A packageid that is missing from that school's packages fails the item.
                if (drpackage.Length == 0)
                {
                    return JsonTools.GetError(ErrorCode.参数不正确, "套餐不存在。");
                }
                packname = drpackage[0]["PackageName"].ToString();
            }
            if (bi.classid > 0)
            {
                // The join returns nine columns in select-list order. They are cast directly
                // below, so each column's database type must match its cast.
                list = db.getItems("Select \r\n                Class.ClassID, \r\n                Class.ClassName, \r\n                Class.CourseID, \r\n                Class.CourseName, \r\n                Class.Lessons, \r\n                Class.CourseProgress,\r\n                Course.UnitID as QType,\r\n                Course.UnitID,\r\n                Course.UnitName\r\n                from Class,Course  \r\n                where Class.CourseID = Course.CourseID\r\n                and Class.ClassID = " + bi.classid);
                if (list.Count == 0)
                {
                    return JsonTools.GetError(ErrorCode.参数不正确, "班级不存在。");
                }
                courelass = (int)list[0];
                classname = (string)list[1];
                serviceid = (int)list[2];
                servicename = (string)list[3];
                decimal tutal = (decimal)list[4];
                decimal prog = (decimal)list[5];
                qtype = (int)list[6];
                unitid = (int)list[7];
                unitname = (string)list[8];
                // Column 2 is the class's CourseID, which must equal the requested product, so a
                // class from another course is refused.
                if (serviceid != bi.productid)
                {
                    return JsonTools.GetError(ErrorCode.参数不正确, "班级不属于设置课程。");
                }
                decimal tmpr = 1;
                if (qtype == 1)
                {
                    decimal tmps = tutal - prog;
                    if (tmps > 0)
                        tmpr = tmps;
                    else
                    {
                        tmpr = 10;
                    }
                }
                else
                {
                    tmpr = 1;
                }
                
            }
            else
            {
                // With no class, only the course fields are read, and the class name stays empty.
                list = db.getItems("Select \r\n                Course.CourseID, \r\n                Course.CourseName, \r\n                Course.UnitID as QType,\r\n                Course.UnitID,\r\n                Course.UnitName\r\n                from Course  \r\n                where CourseID = " + bi.productid);
                if (list.Count == 0)
                {
                    return JsonTools.GetError(ErrorCode.参数不正确, "课程不存在。");
                }
                serviceid = (int)list[0];
                servicename = (string)list[1];
                qtype = (int)list[2];
                unitid = (int)list[3];
                unitname = (string)list[4];
            }
            DataRow dr = dt.NewRow();
            // 新明细的编号为 0、-1、-2…（同手机版收费页），BillManager 把大于 0 的当作已有的明细
            dr["BillItemID"] = -dt.Rows.Count;
            dr["ProductID"] = bi.productid;
            dr["ProductName"] = servicename;
            dr["PackageID"] = bi.packageid;
            dr["PackageName"] = packname;
            dr["QType"] = qtype;
            dr["BillID"] = 0;
            dr["UnitID"] = unitid;
            dr["UnitName"] = unitname;

            dr["UnitPrice"] = bi.unitprice;
            dr["Discount"] = bi.discount;
            // TotalPrice excludes the discount, for example 50 x 3 = 150; the discount is stored
            // in its own column.
            dr["TotalPrice"] = bi.unitprice * bi.amount;

            dr["Amount"] = bi.amount;
            dr["ClassID"] = bi.classid;
            dr["ServiceID"] = 0;
            dr["ServiceName"] = classname;
            // A missing date string becomes DBNull; a present one is converted by the DateTime
            // column when the row is added.
            dr["ServiceStart"] = (object)bi.startdate ?? DBNull.Value;
            dr["ServiceEnd"] = (object)bi.enddate ?? DBNull.Value;
            dr["ProductType"] = bi.producttype;

            dt.Rows.Add(dr);
            return JsonTools.GetError(ErrorCode.成功, "ok");
        }

        /// <summary>
        /// Checks an item from the OtherFee table and appends its row; such rows never carry a
        /// package or class.
        /// </summary>
        private JsonTools.ResponseInfo AddOtherItem(DataTable dt, BillItemInfo bi)
        {
            if (bi.producttype != 2)
            {
                return JsonTools.GetError(ErrorCode.参数不正确, "产品类型不正确。");
            }
            int qtype = 0;
            int unitid = 0;
            string unitname = "";
            string servicename = "";
            DataTable dtservice = db.OtherFee.GetOtherFee(bi.productid);
            if (dtservice.Rows.Count == 0)
            {
                return JsonTools.GetError(ErrorCode.参数不正确, "收费项不存在。");
            }
            // QType is read from the fee record with Convert.ToInt16, so it must fit in 16 bits.
            qtype = Convert.ToInt16(dtservice.Rows[0]["QType"]);
            servicename = dtservice.Rows[0]["OtherFeeName"].ToString();
            unitname = dtservice.Rows[0]["UnitName"].ToString();
            //定价
            unitid = 3;

            DataRow dr = dt.NewRow();
            dr["BillItemID"] = -dt.Rows.Count;
            dr["ProductID"] = bi.productid;
            dr["ProductName"] = servicename;
            dr["PackageID"] = 0;
            dr["PackageName"] = "";
            dr["QType"] = qtype;
            dr["BillID"] = 0;
            dr["UnitID"] = unitid;
            dr["UnitName"] = unitname;
            dr["UnitPrice"] = bi.unitprice;
            dr["Discount"] = bi.discount;
            dr["TotalPrice"] = bi.unitprice * bi.amount;

            dr["Amount"] = bi.amount;
            dr["ClassID"] = 0;
            dr["ServiceID"] = 0;
            dr["ServiceName"] = "";
            dr["ServiceStart"] = (object)bi.startdate ?? DBNull.Value;
            dr["ServiceEnd"] = (object)bi.enddate ?? DBNull.Value;
            dr["ProductType"] = bi.producttype;

            dt.Rows.Add(dr);
            return JsonTools.GetError(ErrorCode.成功, "ok");
        }

        /// <summary>
        /// Checks a storeroom commodity item and appends its row; a positive storeroomid is
        /// required before any lookup.
        /// </summary>
        private JsonTools.ResponseInfo AddStoItem(DataTable dt, BillItemInfo bi)
        {
            if (bi.producttype != 8)
            {
                return JsonTools.GetError(ErrorCode.参数不正确, "产品类型不正确。");
            }
            if (bi.storeroomid <= 0)
            {
                return JsonTools.GetError(ErrorCode.参数不正确, "仓库参数不正确。");
            }
            int qtype = 0;
            int unitid = 0;
            string unitname = "";
            string name = "";
            int serviceid = 0;
            string servicename = "";


            DataTable dtservice = db.Commodity.GetCommodity(bi.productid);
            if (dtservice.Rows.Count == 0)
            {
                return JsonTools.GetError(ErrorCode.数据不存在, "商品不存在。");
            }
            name = dtservice.Rows[0]["CommodityName"].ToString();
            unitname = dtservice.Rows[0]["UnitName"].ToString();
            unitid = 0; //定价
            // ServiceID holds the id returned for this commodity in this storeroom, and
            // ServiceName holds the storeroom's name.
            serviceid = db.StoCommodity.GetStoCommodityID(bi.productid, bi.storeroomid);
            servicename = pi.db.getItems("select storeroomname from storeroom where storeroomid=" + bi.storeroomid)[0].ToString();
            
            DataRow dr = dt.NewRow();
            dr["BillItemID"] = -dt.Rows.Count;
            dr["ProductID"] = bi.productid;
            dr["ProductName"] = name;
            dr["PackageID"] = 0;
            dr["PackageName"] = "";
            dr["QType"] = qtype;
            dr["BillID"] = 0;
            dr["UnitID"] = unitid;
            dr["UnitName"] = unitname;
            //单价
            dr["UnitPrice"] = bi.unitprice;
            dr["Discount"] = bi.discount;
            dr["TotalPrice"] = bi.unitprice * bi.amount;

            dr["Amount"] = bi.amount;
            dr["ClassID"] = 0;
            dr["ServiceID"] = serviceid;
            dr["ServiceName"] = servicename;
            dr["ServiceStart"] = (object)bi.startdate ?? DBNull.Value;
            dr["ServiceEnd"] = (object)bi.enddate ?? DBNull.Value;
            dr["ProductType"] = bi.producttype;

            dt.Rows.Add(dr);
            return JsonTools.GetError(ErrorCode.成功, "ok");
        }

        /// <summary>
        /// Builds the empty item table whose columns the AddXItem methods fill and the bill insert
        /// reads.
        /// </summary>
        private DataTable ItemData()
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("BillItemID", Type.GetType("System.Int32"));
            dt.Columns.Add("ProductType", Type.GetType("System.Int32"));
            dt.Columns.Add("ProductID", Type.GetType("System.Int32"));
            dt.Columns.Add("ProductName", Type.GetType("System.String"));
            dt.Columns.Add("PackageID", Type.GetType("System.Int32"));
            dt.Columns.Add("PackageName", Type.GetType("System.String"));
            dt.Columns.Add("QType", Type.GetType("System.Int32"));
            dt.Columns.Add("BillID", Type.GetType("System.Int64"));
            dt.Columns.Add("UnitID", Type.GetType("System.Int32"));
            dt.Columns.Add("UnitName", Type.GetType("System.String"));
            dt.Columns.Add("UnitPrice", Type.GetType("System.Decimal"));
            dt.Columns.Add("Discount", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
            dt.Columns.Add("Amount", Type.GetType("System.Decimal"));
            dt.Columns.Add("ServiceID", Type.GetType("System.Int32"));
            dt.Columns.Add("ClassID", Type.GetType("System.Int32"));
            // BillManager 的明细框架另要 KeyID 与 ContinueReg：班级编号同时作 KeyID（同手机版收费页的明细）
            dt.Columns.Add("KeyID", Type.GetType("System.Int32"), "IsNull(ClassID, 0)");
            // KeyID is an expression column that equals ClassID, or 0 when ClassID is null, so it
            // is never assigned directly. No AddXItem method sets ContinueReg, so it stays null.
            dt.Columns.Add("ContinueReg", Type.GetType("System.Int32"));
            dt.Columns.Add("ServiceName", Type.GetType("System.String"));
            dt.Columns.Add("ServiceStart", Type.GetType("System.DateTime"));
            dt.Columns.Add("ServiceEnd", Type.GetType("System.DateTime"));

            return dt;

        }

        /// <summary>
        /// False, so ASP.NET creates a new handler for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        #region 内部类/结构
        /// <summary>
        /// Reply to getunitprice; state carries the course's lockstate.
        /// </summary>
        public class UnitPriceInfo : JsonTools.ResponseInfo
        {
            public int unitid { get; set; }
            public string unitname { get; set; }
            public decimal unitprice { get; set; }
            public int state { get; set; }
        }

        /// <summary>
        /// Reply to getpackagelist; the list is still present when errcode is -1.
        /// </summary>
        public class PackageList : JsonTools.ResponseInfo
        {
            public List<PackageInfo> packagelist { get; set; }
        }
        public class PackageInfo
        {
            public int packageid { get; set; }
            public string packageame { get; set; }
            public decimal unitprice { get; set; }
        }

        /// <summary>
        /// JSON body of the payment action. Property names are the JSON keys, and sms follows the
        /// -1, 0 and 1 rules of Payment.
        /// </summary>
        public class PostPayment
        {
            public int paytype { get; set; }
            public decimal paymoney { get; set; }
            public int paymethodid { get; set; }
            public string creditexpiration { get; set; }
            public int studentid { get; set; }
            public int schoolid { get; set; }
            public int userid { get; set; }
            public string remark { get; set; }
            public int sms { get; set; }
        }
        /// <summary>
        /// Reply to the bill action, holding the new bill number and whether any SMS was sent.
        /// </summary>
        public class Billed : JsonTools.ResponseInfo
        {
            public Int64 billid { get; set; }
            public int smssend { get; set; }
        }
        public class Paymented : JsonTools.ResponseInfo
        {
            public int paymentid { get; set; }
            public int smssend { get; set; }
        }
        /// <summary>
        /// One bill line from the request. Which fields are used depends on producttype: package
        /// and class for courses, storeroomid for commodities.
        /// </summary>
        public class BillItemInfo
        {
            public int producttype { get; set; }
            public int productid { get; set; }
            public int packageid { get; set; }
            public decimal unitprice { get; set; }
            public decimal discount { get; set; }
            public decimal amount { get; set; }
            public int classid { get; set; }
            public int storeroomid { get; set; }
            public string startdate { get; set; }
            public string enddate { get; set; }
            public int schoolid { get; set; }
        }
        /// <summary>
        /// JSON body of the bill action. discount is used only when the item discounts sum to zero,
        /// and sms is not read by the bill branch.
        /// </summary>
        public class BillInfo
        {
            public int studentid { get; set; }
            public decimal discount { get; set; }
            public int schoolid { get; set; }
            public int userid { get; set; }
            public string remark { get; set; }
            public int sms { get; set; }
            public List<BillItemInfo> billitemlist { get; set; }
        }
        #endregion
    }
}
