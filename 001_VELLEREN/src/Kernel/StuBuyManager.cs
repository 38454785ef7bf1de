/*
 * Records student purchases of classes. Each Buy method reads coupon and class data, builds a
 * one-row bill item table and inserts the bill through BillManager. It then marks the coupon as
 * used against the new bill. BuyToClass and BuyStuClass also enroll the student through AddClass
 * and delete the bill when enrollment is refused. Seat holds are GrabClass rows, and
 * InsertLockClass and both ClearLockClass overloads reset Class.ProspectStuCount to the number of
 * those rows. Results come back as strings, either "OK", "OK,<BillID>" or an error message, and
 * the lock methods open their own OleDb connection and transaction.
 */
using System;
using System.Collections.Generic;
using static VELLEREN.swq;
using System.Data;
using System.Data.OleDb;
namespace VELLEREN.Kernel
{
    public class StuBuyManager
    {
        /// <summary>
        /// Read from db once, when the class is first used, and shared by every lock method that
        /// opens its own connection.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        /// <summary>
        /// Command timeout applied to each transaction opened in this class.
        /// </summary>
        private static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// Bills a new class purchase without enrolling the student. It checks for a duplicate
        /// enrollment, prices the item, inserts a one-row bill and consumes the coupon. On success
        /// it returns "OK,&lt;BillID&gt;", otherwise a message. Unlike BuyToClass, it stores
        /// ClassID in the item's KeyID and never calls AddClass.
        /// </summary>
        public static string BuyToBill(int StudentID, int ClassID, decimal Amount, decimal UnitPrice, int PayMethodID, string PayMethodName)
        {
            bool ErrMark = false;
            string Msg = "OK";
            // A student already in the class gets this message and ErrMark is set, which skips the
            // bill and coupon steps. The class and coupon lookups below still run.
            if (db.IsExist("StuClass", "ClassID", ClassID.ToString(), "StudentID=" + StudentID))
            {
                Msg = "班级已经存在。";
                ErrMark = true;
            }
            // A zero or negative quantity is treated as one unit.
            if (Amount <= 0) Amount = 1;
            // Bills are recorded under operator 1, with that user's TrueName looked up.
            int UserID = 1;
            string TrueName = db.GetValue("Users", "TrueName", "UserID", 1).ToString();
            int CourseID = 0;
            string CourseName = "";
            int SchoolID = 0;
            string SchoolName = "";
            string FieldName = "";
            long BillID = 0;
            decimal DiscountPrice = 0;
            int CouponID = 0;
            // The coupon is chosen against the total before any unit adjustment below, and only
            // the first returned row is used.
            DataTable dtCoupon = db.wx_Coupon.GetCoupon(Amount * UnitPrice, StudentID);
            if (dtCoupon.Rows.Count > 0)
            {
                // The coupon amount is stored negated so it can be added as a discount. For
                // example, AmountOfMoney 50 gives DiscountPrice −50.
                DiscountPrice = -(decimal)dtCoupon.Rows[0]["AmountOfMoney"];
                CouponID = (int)dtCoupon.Rows[0]["CouponID"];
            }
            // Rows[0] is read without a count check, so a ClassID with no class row throws out of
            // the method before any bill is written.
            DataTable dt = db.Class.GetClass(ClassID);
            DateTime StartDate = (DateTime)dt.Rows[0]["StartDate"];
            CourseID = (int)dt.Rows[0]["CourseID"];
            CourseName = dt.Rows[0]["CourseName"].ToString();
            SchoolID = (int)dt.Rows[0]["SchoolID"];
            SchoolName = dt.Rows[0]["SchoolName"].ToString();
            // ClassID is overwritten with the value from the class row.
            ClassID = (int)dt.Rows[0]["ClassID"];
            FieldName = dt.Rows[0]["ClassName"].ToString();
            decimal Lessons = (decimal)dt.Rows[0]["Lessons"];
            int UnitID = (int)dt.Rows[0]["UnitID"];
            string UnitName = (string)dt.Rows[0]["UnitName"];
            // With UnitID 1 the purchased quantity becomes the lesson count. With UnitID 2 the
            // quantity is forced to 1, so the item costs exactly one UnitPrice.
            if (UnitID == 1) Lessons = Amount;
            if (UnitID == 2) Amount = 1;
            // Example: UnitPrice 100, Amount 3 and a coupon of 50 give BillItemPayment 300 and
            // TotalOne 250 (300 + −50). With UnitID 2 the same input gives 100 and 50.
            decimal BillItemPayment = UnitPrice * Amount;
            decimal TotalOne = BillItemPayment + DiscountPrice;
            if (!ErrMark)
            {
                try
                {
                    // BillItemID and BillID stay 0 on the row. The bill number is created
                    // afterwards and passed to InsertBillTran separately.
                    DataTable BillItems = DataFrameworks.BillItemFramework();
                    DataRow dr = BillItems.NewRow();
                    dr["BillItemID"] = 0;
                    dr["ProductID"] = CourseID;
                    dr["ProductName"] = CourseName;
                    dr["BillID"] = 0;
                    dr["UnitID"] = UnitID;
                    dr["UnitName"] = UnitName;
                    dr["UnitPrice"] = UnitPrice;
                    dr["Discount"] = DiscountPrice;
                    dr["TotalPrice"] = TotalOne;
                    dr["Amount"] = Amount;
                    dr["ServiceID"] = 0;
                    dr["ServiceName"] = "";
                    // ContinueReg 1 matches what AddClass writes for a student with no prior
                    // lessons or progress. BuyStuClassToBill writes 2 instead.
                    dr["ContinueReg"] = 1;
                    dr["ProductType"] = 1;
                    dr["KeyID"] = ClassID;
                    BillItems.Rows.Add(dr);
                    BillID = BillManager.CreateBillID();
                    // For PayMethodID 3 the argument after TotalOne is 0 instead of TotalOne.
                    // Bills of methods 3 and 4 that show nothing paid are the ones ClearNotPayment
                    // later deletes once they are old enough.
                    BillManager.InsertBillTran(true, BillID, StudentID, cDateTime.Now.ToString(), BillItemPayment, DiscountPrice,
                        TotalOne, PayMethodID == 3 ? 0 : TotalOne, 0, "自动处理", SchoolID, SchoolName,
                        UserID, TrueName, PayMethodID, PayMethodName, BillItems);
                    // The success message carries the new bill number after a comma, so callers
                    // must split it rather than compare it with "OK".
                    Msg = "OK," + BillID;
                }
                catch (Exception De)
                {
                    // An insert failure is logged, its message becomes the return value, and the
                    // coupon step is skipped.
                    swq.Web.SetLog(De);
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            if (!ErrMark)
            {
                try
                {
                    // The coupon is marked only after the bill exists, because the update needs
                    // BillID. With no coupon row CouponID stays 0 and no update is made.
                    if (CouponID > 0)
                        db.wx_Coupon.UpdateCouponTran(BillID, 1, CouponID);
                }
                catch (Exception De)
                {
                    // A coupon failure returns the exception message. This method makes no call to
                    // delete the bill at this point.
                    swq.Web.SetLog(De);
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            return Msg;
        }

        /// <summary>
        /// Bills and enrolls in one call. Pricing and bill insertion follow BuyToBill, except that
        /// KeyID is 0. AddClass then enrolls the student: on "OK" the student's seat hold is
        /// released, and on any other result the bill is deleted. Success returns plain "OK" rather
        /// than the bill number, because AddClass's result replaces "OK,&lt;BillID&gt;".
        /// </summary>
        public static string BuyToClass(int StudentID, int ClassID, decimal Amount,
            decimal UnitPrice, int PayMethodID, string PayMethodName)
        {
            bool ErrMark = false;
            string Msg = "OK";
            // The same duplicate-enrollment check as BuyToBill blocks the bill, coupon and
            // enrollment steps.
            if (db.IsExist("StuClass", "ClassID", ClassID.ToString(), "StudentID=" + StudentID))
            {
                Msg = "班级已经存在。";
                ErrMark = true;
            }
            if (Amount <= 0) Amount = 1;
            int UserID = 1;
            string TrueName = db.GetValue("Users", "TrueName", "UserID", 1).ToString();
            int CourseID = 0;
            string CourseName = "";
            int SchoolID = 0;
            string SchoolName = "";
            string FieldName = "";
            long BillID = 0;
            decimal DiscountPrice = 0;
            int CouponID = 0;
            // The coupon is looked up on the raw total and negated into DiscountPrice, exactly as
            // in BuyToBill.
            DataTable dtCoupon = db.wx_Coupon.GetCoupon(Amount * UnitPrice, StudentID);
            if (dtCoupon.Rows.Count > 0)
            {
                DiscountPrice = -(decimal)dtCoupon.Rows[0]["AmountOfMoney"];
                CouponID = (int)dtCoupon.Rows[0]["CouponID"];
            }
            DataTable dt = db.Class.GetClass(ClassID);
            DateTime StartDate = (DateTime)dt.Rows[0]["StartDate"];
            CourseID = (int)dt.Rows[0]["CourseID"];
            CourseName = dt.Rows[0]["CourseName"].ToString();
            SchoolID = (int)dt.Rows[0]["SchoolID"];
            SchoolName = dt.Rows[0]["SchoolName"].ToString();
            ClassID = (int)dt.Rows[0]["ClassID"];
            FieldName = dt.Rows[0]["ClassName"].ToString();
            decimal Lessons = (decimal)dt.Rows[0]["Lessons"];
            int UnitID = (int)dt.Rows[0]["UnitID"];
            string UnitName = (string)dt.Rows[0]["UnitName"];
            if (UnitID == 1) Lessons = Amount;
            if (UnitID == 2) Amount = 1;
            decimal BillItemPayment = UnitPrice * Amount;
            decimal TotalOne = BillItemPayment + DiscountPrice;
            if (!ErrMark)
            {
                try
                {
                    DataTable BillItems = DataFrameworks.BillItemFramework();
                    DataRow dr = BillItems.NewRow();
                    dr["BillItemID"] = 0;
                    dr["ProductID"] = CourseID;
                    dr["ProductName"] = CourseName;
                    dr["BillID"] = 0;
                    dr["UnitID"] = UnitID;
                    dr["UnitName"] = UnitName;
                    dr["UnitPrice"] = UnitPrice;
                    dr["Discount"] = DiscountPrice;
                    dr["TotalPrice"] = TotalOne;
                    dr["Amount"] = Amount;
                    dr["ServiceID"] = 0;
                    dr["KeyID"] = 0;
                    dr["ServiceName"] = "";
                    dr["ContinueReg"] = 1;
                    dr["ProductType"] = 1;
                    BillItems.Rows.Add(dr);
                    // The bill number is created before the insert so that the coupon and
                    // enrollment steps can refer to the same bill.
                    BillID = BillManager.CreateBillID();
                    BillManager.InsertBillTran(true, BillID, StudentID, cDateTime.Now.ToString(), BillItemPayment, DiscountPrice,
                        TotalOne, PayMethodID == 3 ? 0 : TotalOne, 0, "自动处理", SchoolID, SchoolName,
                        UserID, TrueName, PayMethodID, PayMethodName, BillItems);
                    Msg = "OK," + BillID;
                }
                catch (Exception De)
                {
                    swq.Web.SetLog(De);
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            if (!ErrMark)
            {
                try
                {
                    // Skipped when no coupon applied. A failure sets ErrMark, so enrollment is not
                    // attempted.
                    if(CouponID>0)
                    db.wx_Coupon.UpdateCouponTran(BillID, 1, CouponID);
                }
                catch (Exception De)
                {
                    swq.Web.SetLog(De);
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            if (!ErrMark)
            {
                try
                {
                    // The bill holds one item, so the bill's item row is the one just inserted.
                    // Its ID ties the StuCourse and StuClass records AddClass writes to this bill.
                    int BillItemID = (int)db.BillItem.GetBillItem(BillID)["BillItemID"];
                    // AddClass reports "class full", a taken one-to-one class and its own errors
                    // as a message rather than an exception, so any result but "OK" deletes the
                    // bill as a thrown error does.
                    Msg = AddClass(BillItemID, ClassID, SchoolID, UserID);
                    // ClearLockClass removes this student's GrabClass row and recounts
                    // ProspectStuCount, turning the hold AddClass discounted into the enrolled
                    // seat.
                    if (Msg == "OK")
                        ClearLockClass(ClassID, StudentID);
                    else
                        BillManager.DeleteBillTran(BillID);
                }
                catch (Exception De)
                {
                    // An exception from the item lookup, AddClass or ClearLockClass lands here; it
                    // is logged and the bill is deleted.
                    swq.Web.SetLog(De);
                    BillManager.DeleteBillTran(BillID);
                    Msg = De.Message;
                }
            }
            return Msg;
        }

        /// <summary>
        /// Bills a top-up for an existing enrollment found by StuClassID and StudentID, without
        /// feeding lessons into the class. It returns "OK,&lt;BillID&gt;" or a message. Unlike
        /// BuyToBill and BuyToClass, it makes no duplicate check and does not normalise Amount or
        /// adjust it by unit.
        /// </summary>
        public static string BuyStuClassToBill(int StudentID, int StuClassID, decimal Amount,
            decimal UnitPrice, int PayMethodID, string PayMethodName)
        {
            bool ErrMark = false;
            string Msg = "OK";
            int UserID = 1;
            string TrueName = db.GetValue("Users", "TrueName", "UserID", 1).ToString();
            int CourseID = 0;
            string CourseName = "";
            int SchoolID = 0;
            string SchoolName = "";
            string FieldName = "";
            long BillID = 0;
            decimal DiscountPrice = 0;
            // Rows[0] is read without a count check, so a lookup that returns no row throws before
            // any bill is created.
            DataTable dt = db.StuMobile.GetStuClass(StuClassID, StudentID);
            int QType = (int)dt.Rows[0]["QType"];
            object ExpiryDate = dt.Rows[0]["ExpiryDate"];
            decimal Lessons = (decimal)dt.Rows[0]["Lessons"];
            int CouponID = 0;
            DataTable dtCoupon = db.wx_Coupon.GetCoupon(Amount * UnitPrice, StudentID);
            if (dtCoupon.Rows.Count > 0)
            {
                DiscountPrice = -(decimal)dtCoupon.Rows[0]["AmountOfMoney"];
                CouponID = (int)dtCoupon.Rows[0]["CouponID"];
            }
            // The class is found through the ClassID stored on the enrollment rather than a
            // passed-in ID.
            DataTable dtClass = db.Class.GetClass((int)dt.Rows[0]["ClassID"]);
            DateTime StartDate = (DateTime)dtClass.Rows[0]["StartDate"];
            CourseID = (int)dtClass.Rows[0]["CourseID"];
            CourseName = dtClass.Rows[0]["CourseName"].ToString();
            SchoolID = (int)dtClass.Rows[0]["SchoolID"];
            SchoolName = dtClass.Rows[0]["SchoolName"].ToString();
            int ClassID = (int)dtClass.Rows[0]["ClassID"];
            FieldName = dtClass.Rows[0]["ClassName"].ToString();
            int UnitID = (int)dtClass.Rows[0]["UnitID"];
            string UnitName = (string)dtClass.Rows[0]["UnitName"];
            int ClassType = (int)dtClass.Rows[0]["ClassType"];
            // Amount is used as given, so an Amount of 0 gives a zero BillItemPayment and a
            // TotalOne equal to DiscountPrice.
            decimal BillItemPayment = UnitPrice * Amount;
            decimal TotalOne = BillItemPayment + DiscountPrice;
            //BillItem开始对象
            if (!ErrMark)
            {
                try
                {
                    DataTable BillItems = DataFrameworks.BillItemFramework();
                    DataRow dr = BillItems.NewRow();
                    dr["BillItemID"] = 0;
                    dr["ProductID"] = CourseID;
                    dr["ProductName"] = CourseName;
                    dr["BillID"] = 0;
                    dr["UnitID"] = UnitID;
                    dr["UnitName"] = UnitName;
                    dr["UnitPrice"] = UnitPrice;
                    dr["Discount"] = DiscountPrice;
                    dr["TotalPrice"] = TotalOne;
                    dr["Amount"] = Amount;
                    dr["ServiceID"] = 0;
                    dr["KeyID"] = ClassID;
                    dr["ServiceName"] = "";
                    // ContinueReg 2 here, whereas BuyToBill, BuyToClass and BuyStuClass write 1.
                    dr["ContinueReg"] = 2;
                    dr["ProductType"] = 1;
                    BillItems.Rows.Add(dr);
                    BillID = BillManager.CreateBillID();
                    DataFrameworkManager dfs = BillManager.InsertBillTran(true, BillID, StudentID, cDateTime.Now.ToString(), BillItemPayment, DiscountPrice,
                        TotalOne, PayMethodID == 3 ? 0 : TotalOne, 0, "自动处理", SchoolID, SchoolName,
                        UserID, TrueName, PayMethodID, PayMethodName, BillItems);
                    Msg = "OK," + BillID;
                }
                catch (Exception De)
                {
                    // This catch does not log the exception; it only records the message and sets
                    // ErrMark.
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            if (!ErrMark)
            {
                try
                {
                    if (CouponID > 0)
                        db.wx_Coupon.UpdateCouponTran(BillID, 1, CouponID);
                }
                catch (Exception De)
                {
                    swq.Web.SetLog(De);
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            // Any failure in the bill or coupon step deletes by BillID. If CreateBillID itself
            // threw, BillID is still 0 when this runs.
            if (ErrMark)
            {
                BillManager.DeleteBillTran(BillID);
            }
            return Msg;
        }

        /// <summary>
        /// Tops up an existing enrollment: it bills the lessons and then feeds them into the class
        /// through AddClass. A refusal or error from AddClass deletes the bill.
        /// </summary>
        public static string BuyStuClass(int StudentID, int StuClassID, decimal Amount,
            decimal UnitPrice, int PayMethodID, string PayMethodName)
        {
            bool ErrMark = false;
            string Msg = "OK";
            int UserID = 1;
            string TrueName = db.GetValue("Users", "TrueName", "UserID", 1).ToString();
            int CourseID = 0;
            string CourseName = "";
            int SchoolID = 0;
            string SchoolName = "";
            string FieldName = "";
            long BillID = 0;
            decimal DiscountPrice = 0;
            // Rows[0] is read without a count check, as in BuyStuClassToBill.
            DataTable dt = db.StuMobile.GetStuClass(StuClassID, StudentID);
            int QType = (int)dt.Rows[0]["QType"];
            object ExpiryDate = dt.Rows[0]["ExpiryDate"];
            decimal Lessons = (decimal)dt.Rows[0]["Lessons"];
            int CouponID = 0;
            DataTable dtCoupon = db.wx_Coupon.GetCoupon(Amount * UnitPrice, StudentID);
            if (dtCoupon.Rows.Count > 0)
            {
                DiscountPrice = -(decimal)dtCoupon.Rows[0]["AmountOfMoney"];
                CouponID = (int)dtCoupon.Rows[0]["CouponID"];
            }
            DataTable dtClass = db.Class.GetClass((int)dt.Rows[0]["ClassID"]);
            DateTime StartDate = (DateTime)dtClass.Rows[0]["StartDate"];
            CourseID = (int)dtClass.Rows[0]["CourseID"];
            CourseName = dtClass.Rows[0]["CourseName"].ToString();
            SchoolID = (int)dtClass.Rows[0]["SchoolID"];
            SchoolName = dtClass.Rows[0]["SchoolName"].ToString();
            int ClassID = (int)dtClass.Rows[0]["ClassID"];
            FieldName = dtClass.Rows[0]["ClassName"].ToString();
            int UnitID = (int)dtClass.Rows[0]["UnitID"];
            string UnitName = (string)dtClass.Rows[0]["UnitName"];
            int ClassType = (int)dtClass.Rows[0]["ClassType"];
            decimal BillItemPayment = UnitPrice * Amount;
            decimal TotalOne = BillItemPayment + DiscountPrice;
            //BillItem开始对象
            if (!ErrMark)
            {
                try
                {
                    DataTable BillItems = DataFrameworks.BillItemFramework();
                    DataRow dr = BillItems.NewRow();
                    dr["BillItemID"] = 0;
                    dr["ProductID"] = CourseID;
                    dr["ProductName"] = CourseName;
                    dr["BillID"] = 0;
                    dr["UnitID"] = UnitID;
                    dr["UnitName"] = UnitName;
                    dr["UnitPrice"] = UnitPrice;
                    dr["Discount"] = DiscountPrice;
                    dr["TotalPrice"] = TotalOne;
                    dr["Amount"] = Amount;
                    dr["ServiceID"] = 0;
                    // KeyID 0 and ContinueReg 1 are written here. AddClass then rewrites
                    // ContinueReg from the enrollment's lessons and progress.
                    dr["KeyID"] = 0;
                    dr["ServiceName"] = "";
                    dr["ContinueReg"] = 1;
                    dr["ProductType"] = 1;
                    BillItems.Rows.Add(dr);
                    BillID = BillManager.CreateBillID();
                    BillManager.InsertBillTran(true, BillID, StudentID, cDateTime.Now.ToString(), BillItemPayment, DiscountPrice,
                        TotalOne, PayMethodID == 3 ? 0 : TotalOne, 0, "自动处理", SchoolID, SchoolName,
                        UserID, TrueName, PayMethodID, PayMethodName, BillItems);
                    Msg = "OK," + BillID;
                }
                catch (Exception De)
                {
                    // Not logged, unlike the coupon and enrollment failures in BuyToClass.
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            if (!ErrMark)
            {
                try
                {
                    if (CouponID > 0)
                        db.wx_Coupon.UpdateCouponTran(BillID, 1, CouponID);
                }
                catch (Exception De)
                {
                    swq.Web.SetLog(De);
                    Msg = De.Message;
                    ErrMark = true;
                }
            }
            if (!ErrMark)
            {
                try
                {
                    // The bill has a single item, so this ID is the one just inserted.
                    int BillItemID = (int)db.BillItem.GetBillItem(BillID)["BillItemID"];
                    // AddClass reports refusals and its own errors as a message, so any result but
                    // "OK" deletes the bill as a thrown error does.
                    Msg = AddClass(BillItemID, ClassID, SchoolID, UserID);
                    // Only the bill is touched on refusal. This method makes no GrabClass cleanup,
                    // unlike BuyToClass.
                    if (Msg != "OK")
                        BillManager.DeleteBillTran(BillID);
                }
                catch (Exception De)
                {
                    // An exception deletes the bill without logging it.
                    BillManager.DeleteBillTran(BillID);
                    Msg = De.Message;
                }
            }
            return Msg;
        }

        /// <summary>
        /// 开班操作(新的BillItem Field)方法
        /// </summary>
        /// <param name="BillItemID"></param>
        /// <param name="ClassID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static string AddClass(int BillItemID, int ClassID, int SchoolID, int UserID)
        {
            string Msg = "OK";
            string SchoolName = "";
            // A positive SchoolID takes its name from School. Zero or less falls back to the
            // class's own school after the class row is read.
            if (SchoolID > 0)
            {
                SchoolName = pi.db.getValue("Select SchoolName from School where SchoolID = " + SchoolID).ToString();
            }
            // Columns are read by position, so the select list must stay in the order the indexes
            // below expect. Positions 0, 1, 12 and 13 are fetched but not read.
            List<object> billItem = db.getItems(@"Select 
                                                                                BillItem.BillItemID,
                                                                                BillItem.BillID,
                                                                                BillItem.UnitID,
                                                                                BillItem.UnitName,
                                                                                BillItem.QType,
                                                                                BillItem.Amount, 
                                                                                BillItem.UnitPrice,
                                                                                BillItem.Discount,
                                                                                BillItem.ServiceStart,
                                                                                BillItem.ServiceEnd,
                                                                                BillItem.ProductID,
                                                                                BillItem.ProductName,
                                                                                Bill.PostSchoolID,
                                                                                Bill.PostSchoolName,
                                                                                Bill.StudentID,
                                                                                Bill.StudentName
                                                                                from BillItem,Bill where BillItem.BillID = Bill.BillID and BillItem.BillItemID = " + BillItemID);
            //单位ID，单位名称，说课类型，数量，单价，折扣，有效开始日期，有效结束日期，产品ID，产品名称
            int UnitID = (int)billItem[2];
            string UnitName = (string)billItem[3];
            int QType = (int)billItem[4];
            decimal Amount = (decimal)billItem[5];
            decimal UnitPrice = (decimal)billItem[6];
            decimal Discount = (decimal)billItem[7];
            object ServiceStart = billItem[8];
            object ServiceEnd = billItem[9];
            int ProductID = (int)billItem[10];
            string ProductName = (string)billItem[11];
            //订单属性
            int StudentID = (int)billItem[14];
            string StudentName = (string)billItem[15];
            // The class row is also read by position: index 1 is the class name, and 5 and 6 are
            // the school ID and name used when SchoolID was not positive.
            List<object> cls = db.getItems(@"Select 
                                                                                Class.ClassID, 
                                                                                Class.ClassName, 
                                                                                Class.CourseID, 
                                                                                Class.CourseName, 
                                                                                Class.Lessons, 
                                                                                Class.SchoolID, 
                                                                                Class.SchoolName,
                                                                                Class.StartDate
                                                                                from Class where Class.ClassID = " + ClassID);
            string ClassName = (string)cls[1];
            if (SchoolID <= 0)
            {
                SchoolID = (int)cls[5];
                SchoolName = (string)cls[6];
            }
            try
            {

                // Works out a per-unit price from the item's unit, price, quantity, discount and
                // product. Only its UnitPrice is used, when creating a new StuClass row.
                StuCourseManager.BillItemUnit uprice = StuCourseManager.GetBillItemUnitPrice(UnitID, UnitPrice, Amount, Discount, ProductID);
                // Whether the student already has a StuClass row for this class decides between
                // topping up and a new enrollment.
                List<object> stuClass = pi.db.getValues("Select StuClassID,Lessons,CourseProgress from StuClass where StuClass.StudentID = @StudentID and StuClass.ClassID = @ClassID", true,
                                                                                pi.db.Param("@StudentID", OleDbType.Integer, StudentID),
                                                                                pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
                if (stuClass.Count > 0)
                {
                    //已经开过班
                    int status = 0;
                    int StuClassID = (int)stuClass[0];
                    decimal lessons = (decimal)stuClass[1];
                    decimal Progress = (decimal)stuClass[2];
                    string OperatorName = (string)pi.db.getValue("Select TrueName from Users where UserID = " + UserID);
                    // For an existing enrollment a StuCourse row is attached to that StuClassID
                    // directly, and no seat check is made.
                    int StuCourseID = StuCourseManager.InsertStuCourseTran(BillItemID, ProductName + "课包", 1, ServiceStart.ToString(), ServiceEnd.ToString(), status, 1, "", StuClassID, ClassName, SchoolID, SchoolName, UserID, OperatorName);
                    // Remaining lessons or progress above zero mark the bill item as continuing
                    // (ContinueReg 2). An enrollment with both at zero is marked 1.
                    if (lessons > 0 || Progress > 0)
                    {
                        pi.db.exc(string.Format(@"Update BillItem set ContinueReg = 2 where BillItemID = {0}", BillItemID));
                    }
                    else
                    {
                        pi.db.exc(string.Format(@"Update BillItem set ContinueReg = 1 where BillItemID = {0}", BillItemID));
                    }
                }
                else
                {
                    //没开过班
                    stuClass = pi.db.getValues("Select PlanCount,ProspectStuCount,StuCount,ClassType from Class where ClassID = @ClassID", true,
                                                                                pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
                    // A new enrollment needs a free seat: PlanCount − ProspectStuCount − StuCount
                    // > 0, where the buyer's own hold (released by the callers afterwards) is the
                    // seat being taken and is not counted against the class.
                    int ownHold = (int)pi.db.getValue("Select Count(*) from GrabClass where ClassID = @ClassID and StudentID = @StudentID", true,
                                                                                pi.db.Param("@ClassID", OleDbType.Integer, ClassID),
                                                                                pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
                    // Example: PlanCount 20, ProspectStuCount 5 (one of them the buyer's hold) and
                    // StuCount 15 give 20 − (5 − 1) − 15 = 1, which passes. A buyer with no hold
                    // gives 20 − 5 − 15 = 0, and "full" is returned.
                    if ((int)stuClass[0] - ((int)stuClass[1] - ownHold) - (int)stuClass[2] > 0)
                    {
                        int ClassType = (int)stuClass[3];
                        // For ClassType 1, a StuClass row of any student for the class refuses the
                        // new enrollment.
                        if (ClassType == 1)
                        {
                            bool ExistsClass = db.IsExist("StuClass", "ClassID", ClassID.ToString());
                            if (ExistsClass)
                            {
                                return "一对一班级已绑定其他学员。";
                            }
                        }
                        int status = 0;
                        int courseCount = 0;
                        string OperatorName = (string)pi.db.getValue("Select TrueName from Users where UserID = " + UserID);
                        // StuCourse is inserted first with courseCount 0 in the StuClassID
                        // position, because the StuClass insert needs StuCourseID. The update
                        // after the StuClass insert then writes in the real StuClassID.
                        int StuCourseID = StuCourseManager.InsertStuCourseTran(BillItemID, ProductName + "课包", 1, ServiceStart.ToString(), ServiceEnd.ToString(), status, 1, "", courseCount, ClassName, SchoolID, SchoolName, UserID, OperatorName);
                        int Locking = 1;
                        // The new StuClass row starts with Locking 1, the computed unit price, now
                        // as the start time, the item's ServiceEnd, its QType and the billed
                        // Amount.
                        int StuClassID = StuClassManager.InsertStuClassTran(StuCourseID, Locking, StudentID, StudentName, 1, uprice.UnitPrice, ClassID, ClassName, cDateTime.Now.ToString(), ServiceEnd, QType, Amount, 1, "", SchoolID, SchoolName, UserID, OperatorName);
                        pi.db.exc("update StuCourse set StuClassID = " + StuClassID + " where StuCourseID = " + StuCourseID);
                        pi.db.exc(string.Format(@"Update BillItem set ContinueReg = 1 where BillItemID = {0}", BillItemID));
                    }
                    else
                    {
                        // Refusals return directly, bypassing Msg. Callers treat any result other
                        // than "OK" as a failure.
                        return "班级已招满。";
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and returned as the message rather than rethrown, so callers
                // see them only as strings.
                swq.Web.SetLog(e);
                Msg = e.Message;
            }
            return Msg;
        }

        /// <summary>
        /// Deletes bills of payment method 3 or 4 that still have payables, show nothing paid and
        /// are older than the cutoff. Example: minutes 30 at 10:00 removes such bills dated before
        /// 9:30.
        /// </summary>
        public static void ClearNotPayment(int minutes)
        {
            string sql = @"select BillID from bill where (PayMethodID = 3 or PayMethodID = 4) and Payables > 0 and Payed = 0 and DateAndTime < @DateNow";
            
            DataTable dt = pi.db.getDT(sql, false,true, pi.db.Param("@DateNow", 
                OleDbType.DBTimeStamp,cDateTime.Now.AddMinutes(-minutes).ToString()));
            foreach (DataRow dr in dt.Rows)
            {
                // Each bill is deleted in its own try, so one failure is logged and the remaining
                // bills are still processed.
                try
                {
                    swq.Web.SetLog(string.Format("过期未支付订单{0}被删除。", dr["BillID"]));
                    // Convert.ToInt64 accepts whichever integer type the provider returns for
                    // BillID.
                    BillManager.DeleteBillTran(Convert.ToInt64(dr["BillID"]));
                }
                catch (Exception ex)
                {
                    swq.Web.SetLog(string.Format("过期未支付订单{0}删除失败。" + ex.ToString(), dr["BillID"]));
                }
            }
        }

        /// <summary>
        /// Runs the unpaid-bill cleanup first, which is outside this transaction. It then deletes
        /// holds older than the given minutes and rebuilds ProspectStuCount for each affected
        /// class, all in one transaction. It returns true after commit; an OleDb error rolls back
        /// and is rethrown.
        /// </summary>
        public static bool ClearLockClass(int minutes)
        {
            ClearNotPayment(minutes);
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction myTransaction = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = myTransaction;
                try
                {
                    List<int> ids = new List<int>();
                    // Rows come ordered by ClassID and share the transaction opened above.
                    List<object> ret = pi.db.getRows(Comm, "Select GrabClassID,ClassID,StudentID from GrabClass where DateAndTime < @DateNow order by ClassID asc",true,pi.db.Param("@DateNow", OleDbType.DBTimeStamp, cDateTime.Now.AddMinutes(-minutes).ToString()));
                    foreach (List<object> row in ret)
                    {
                        int GrabClassID = (int)row[0];
                        int ClassID = (int)row[1];
                        int StudentID = (int)row[2];

                        pi.db.exc(Comm,"Delete from GrabClass where grabClassID = @grabClassID",true,pi.db.Param("@grabClassID",OleDbType.Integer,GrabClassID));
                        // Class IDs are collected without duplicates, so each class is recounted
                        // once however many of its holds expired.
                        if (!ids.Contains(ClassID))
                            ids.Add(ClassID);
                    }
                    foreach (int ID in ids)
                    {
                        // ProspectStuCount is set to the count of remaining holds rather than
                        // decremented, so it matches GrabClass after the deletes. Example: a class
                        // with 4 holds, 3 of them expired, is set to 1.
                        int count =(int) pi.db.getValue(Comm,"Select Count(*) from GrabClass where ClassID = @ClassID",true,pi.db.Param("@ClassID",OleDbType.Integer,ID));
                        pi.db.exc(Comm, "Update Class set ProspectStuCount = @All where ClassID = @ClassID", true,
                                                    pi.db.Param("@All", OleDbType.Integer, count),
                                                    pi.db.Param("@ClassID", OleDbType.Integer, ID));
                        Comm.ExecuteNonQuery();
                    }
                    myTransaction.Commit();
                    return true;
                }
                catch (OleDbException e)
                {
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Releases one student's hold on a class and recounts ProspectStuCount in one transaction.
        /// BuyToClass calls it after a successful enrollment.
        /// </summary>
        public static bool ClearLockClass(int ClassID,int StudentID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction myTransaction = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = myTransaction;
                try
                {
                    // Removes every row for the class and student pair. When no row exists, the
                    // recount still runs.
                    pi.db.exc(Comm, "Delete from GrabClass where ClassID = @ClassID and StudentID = @StudentID", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID), pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
                    // The count is taken after the delete on the same transaction, so the stored
                    // figure excludes the released hold.
                    int count = (int)pi.db.getValue(Comm, "Select Count(*) from GrabClass where ClassID = @ClassID", true, pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
                    pi.db.exc(Comm, "Update Class set ProspectStuCount = @All where ClassID = @ClassID", true, pi.db.Param("@All", OleDbType.Integer, count), pi.db.Param("@ClassID", OleDbType.Integer, ClassID));
                    Comm.ExecuteNonQuery();
                    myTransaction.Commit();
                    return true;
                }
                catch (OleDbException e)
                {
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Places or refreshes a seat hold when the class shows a free seat. It returns 1 after
        /// commit, or 0 when no seat is free. Unlike InsertLockClass(int, int), it leaves
        /// ProspectStuCount unchanged.
        /// </summary>
        public static int AddLockClass(int ClassID, int StudentID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction myTransaction = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = myTransaction;
                try
                {
                    String DateAndTime = cDateTime.Now.ToString();
                    // Free seats are PlanCount minus holds minus enrolled students. Example: 10 −
                    // 3 − 7 = 0 returns 0.
                    Comm.CommandText = "Select (PlanCount - ProspectStuCount - StuCount) as Num from Class where ClassID = " + ClassID;
                    int Num = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                    if (Num > 0)
                    {
                        Comm.CommandText = "Select Count(*) from GrabClass where ClassID = @ClassID and StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        int count = (int)Comm.ExecuteScalar();
                        // An existing hold for the student is refreshed rather than duplicated,
                        // which restarts the age that ClearLockClass(minutes) checks.
                        if (count == 0)
                        {
                            InsertLockClass(Comm, ClassID, StudentID, DateAndTime);
                        }
                        else
                        {
                            UpdateLockClass(Comm, DateAndTime, ClassID, StudentID);
                        }
                    }
                    else
                    {
                        // Returning here leaves the transaction uncommitted. Nothing has been
                        // written on this path.
                        return 0;
                    }
                    myTransaction.Commit();
                    return 1;
                }
                catch (OleDbException e)
                {
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Uses the same seat check and hold placement as AddLockClass, then recounts
        /// ProspectStuCount. It throws instead of returning when no seat is free.
        /// </summary>
        public static bool InsertLockClass(int ClassID, int StudentID)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction myTransaction = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = myTransaction;
                try
                {
                    String DateAndTime = cDateTime.Now.ToString();
                    Comm.CommandText = "Select (PlanCount - ProspectStuCount - StuCount) as Num from Class where ClassID = " + ClassID;
                    int Num = swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                    if (Num > 0)
                    {
                        Comm.CommandText = "Select Count(*) from GrabClass where ClassID = @ClassID and StudentID = @StudentID";
                        Comm.Parameters.Clear();
                        Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                        Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                        int count = (int)Comm.ExecuteScalar();
                        if (count == 0)
                        {
                            InsertLockClass(Comm, ClassID, StudentID, DateAndTime);
                        }
                        else
                        {
                            UpdateLockClass(Comm, DateAndTime, ClassID, StudentID);
                        }
                        // The recount includes the new hold, so later seat checks see one fewer
                        // free seat. Example: PlanCount 10, StuCount 5 and 2 holds become 3 holds,
                        // and the next check gives 10 − 3 − 5 = 2.
                        Comm.CommandText = "Select Count(*) from GrabClass where ClassID = " + ClassID;
                        count = (int)Comm.ExecuteScalar();
                        Comm.CommandText = "Update Class set ProspectStuCount = " + count + " where ClassID = " + ClassID;
                        Comm.ExecuteNonQuery();
                    }
                    else
                    {
                        // This exception carries Data "Send" = false. It is not an OleDbException,
                        // so it passes the catch without a rollback and reaches the caller.
                        Exception e = new Exception("名额已用完。");
                        e.Data.Add("Send", false);
                        throw e;
                    }
                    myTransaction.Commit();
                    return true;
                }
                catch (OleDbException e)
                {
                    myTransaction.Rollback();
                    throw e;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs on the caller's command and transaction, and the caller commits. Parameters are
        /// cleared because the command is reused. OleDb binds parameters by position, so the Add
        /// order must follow the placeholder order.
        /// </summary>
        internal static bool InsertLockClass(OleDbCommand Comm, int ClassID, int StudentID, String DateAndTime)
        {
            Comm.CommandText = "Insert into GrabClass(ClassID, StudentID, DateAndTime)values( @ClassID, @StudentID, @DateAndTime)";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// DateAndTime is added first because it is the first placeholder in the statement under
        /// positional binding.
        /// </summary>
        internal static bool UpdateLockClass(OleDbCommand Comm, String DateAndTime, int ClassID, int StudentID)
        {
            Comm.CommandText = "Update GrabClass set DateAndTime = @DateAndTime where ClassID = @ClassID and StudentID = @StudentID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Deletes on the caller's transaction, with parameters cleared and added in placeholder
        /// order, as in the other helpers.
        /// </summary>
        internal static bool DeleteLockClass(OleDbCommand Comm, int ClassID, int StudentID)
        {
            Comm.CommandText = "Delete from GrabClass where ClassID = @ClassID and StudentID = @StudentID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.ExecuteNonQuery();
            return true;
        }
    }
}
