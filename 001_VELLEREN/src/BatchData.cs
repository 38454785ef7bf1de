/*
 * Prices and records automated course transactions for a student: buying a seat in a class,
 * renewing an existing enrollment, moving unconsumed lessons to another class, and estimating what
 * an enrollment is worth if it ends early. Base holds the shared pieces: a tiered unit-price
 * lookup over cached tables, an empty line-item table, the next bill number and a term end date.
 * Each purchase flow runs in stages guarded by an isError flag: build a one-row item table, insert
 * a bill, then insert or update the enrollment. When a later stage throws, the bill and any change
 * record written earlier are deleted. Refund values depend on the unit type: a share of the paid
 * total prorated by lessons, a sum over per-lesson price tiers, or, in ChangeAPI, a share by
 * remaining days.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using static VELLEREN.db;

namespace VELLEREN
{
    /// <summary>
    /// 批处理部分
    /// </summary>
    public class BatchData
    {
        public BatchData()
        {
        }

        /// <summary>
        /// 基本部分
        /// </summary>
        public class Base
        {
            /// <summary>
            /// 获取多元计费的单价
            /// </summary>
            /// <param name="CourseID">课程编号</param>
            /// <param name="SchoolID">校区编号</param>
            /// <param name="Amount">计费单位数量</param>
            /// <returns></returns>
            public static decimal GetMorePrice(int CourseID, int SchoolID, int Amount)
            {
                // Stays 0 until a matching tier is found. A value of 0 also triggers the fallback
                // to the course's base price below, so a tier priced at 0 acts like no tier.
                decimal UnitPrice = 0;
                // Takes the first cached course row with this CourseID; its UnitPrice is the
                // fallback price.
                DataRow Course = swq.Cache.GetCourse().Select("CourseID = " + CourseID)[0];
                if (Course != null)
                {
                    decimal dcmBasePrice = (decimal)Course["UnitPrice"];
                    DataTable dtMore = swq.Cache.GetCoursePrice();
                    if (dtMore != null)
                    {
                        // First pass uses tiers with SchoolID 0, which apply to any campus. A tier
                        // matches when Amount lies in StartAmount..EndAmount inclusive, and
                        // EndAmount 0 means no upper bound. When several rows match, the last one
                        // visited wins. Example: tiers 1-10 at 100 and 11-0 at 90 give 90 for
                        // Amount 12.
                        DataRow[] drsMore = dtMore.Select("CourseID = " + CourseID + " and SchoolID = 0");
                        foreach (DataRow dr in drsMore)
                        {
                            int Start = (int)dr["StartAmount"];
                            int End = (int)dr["EndAmount"];
                            if (Amount >= Start && (Amount <= End || End == 0))
                            {
                                UnitPrice = (decimal)dr["UnitPrice"];
                            }
                        }

                        // Second pass runs only for a real campus. Any matching campus-specific
                        // tier overwrites the first-pass price, so campus tiers take precedence;
                        // when none matches, the generic price stays.
                        if (SchoolID > 0)
                        {
                            drsMore = dtMore.Select("CourseID = " + CourseID + " and SchoolID = " + SchoolID);
                            foreach (DataRow dr in drsMore)
                            {
                                int Start = (int)dr["StartAmount"];
                                int End = (int)dr["EndAmount"];
                                if (Amount >= Start && (Amount <= End || End == 0))
                                {
                                    UnitPrice = (decimal)dr["UnitPrice"];
                                }
                            }
                        }
                    }
                    // No tier matched, or a matched tier had price 0, so the course's base
                    // UnitPrice is used.
                    if (UnitPrice == 0) UnitPrice = dcmBasePrice;
                }

                return UnitPrice;
            }


            /// <summary>
            /// 参加购买交易的商品
            /// </summary>
            public static DataTable ItemData()
            {
                //参加购买交易的商品
                DataTable fun = new DataTable();
                // Column set shared by every bill insert here: one row per product line, with
                // BillItemID and BillID left as 0 by callers. ChangeClass builds an identical
                // private copy, so the two schemas have to stay the same.
                fun.Columns.Add("BillItemID", Type.GetType("System.Int32"));
                fun.Columns.Add("ProductType", Type.GetType("System.Int32"));
                fun.Columns.Add("ProductID", Type.GetType("System.Int32"));
                fun.Columns.Add("ProductName", Type.GetType("System.String"));
                fun.Columns.Add("BillID", Type.GetType("System.Int64"));
                fun.Columns.Add("UnitID", Type.GetType("System.Int32"));
                fun.Columns.Add("UnitName", Type.GetType("System.String"));
                fun.Columns.Add("UnitPrice", Type.GetType("System.Decimal"));
                fun.Columns.Add("Favorable", Type.GetType("System.Decimal"));
                fun.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
                fun.Columns.Add("Amount", Type.GetType("System.Int32"));
                fun.Columns.Add("StoCommodityID", Type.GetType("System.Int32"));
                fun.Columns.Add("StoreroomName", Type.GetType("System.String"));
                return fun;
            }

            /// <summary>
            /// 创建票据编号
            /// </summary>
            /// <returns></returns>
            public static Int64 CreateBillID()
            {
                // Next bill number is one more than what GetMaxBillID returns for today's keys.
                // The keys are today's date as a yyyyMMdd int and the same digits followed by six
                // zeros as a long.
                return db.Bill.GetMaxBillID(
                        int.Parse(cDateTime.Now.ToString("yyyyMMdd")),
                        long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")
                        ) + 1;
            }

            /// <summary>
            /// 获取结束日期
            /// </summary>
            /// <param name="StartDate">日期</param>
            /// <param name="TermUnit">单位</param>
            /// <param name="Amount">数量</param>
            /// <returns></returns>
            public static string GetExpiryDate(object StartDate, string TermUnit, int Amount)
            {
                // Non-date input, such as DBNull from an enrollment without an end date, returns
                // null instead of a date string.
                if (StartDate is DateTime)
                {
                    DateTime StartDateTime = (DateTime)StartDate;
                    // Extends the start by Amount units of TermUnit. Example: Amount 2 with "季"
                    // adds 6 months. An unrecognised unit leaves the date unchanged.
                    switch (TermUnit)
                    {
                        case "天":
                            StartDateTime = StartDateTime.AddDays(Amount);
                            break;
                        case "周":
                            StartDateTime = StartDateTime.AddDays(7 * Amount);
                            break;
                        case "月":
                            StartDateTime = StartDateTime.AddMonths(Amount);
                            break;
                        case "季":
                            StartDateTime = StartDateTime.AddMonths(3 * Amount);
                            break;
                        case "年":
                            StartDateTime = StartDateTime.AddYears(Amount);
                            break;
                        default:
                            break;
                    }
                    // The shifted date goes to swq.Tools.GetDayMaxTime as a string, and its result
                    // is returned as-is.
                    return swq.Tools.GetDayMaxTime(StartDateTime.ToString());
                }
                return null;
            }
        }

        /// <summary>
        /// 买班级
        /// </summary>
        public class BillStuClass
        {
            /// <summary>
            /// Enrolls StudentID in ClassID in three stages: validate and prepare, insert a bill
            /// with one line item, then insert the enrollment row. Returns "OK" or the first error
            /// message. Amount counts billing units.
            /// </summary>
            public static string BuyClass(int StudentID, int ClassID, int Amount)
            {
                bool isError = false;
                string msg = "OK";
                
                #region 准备数据
                // An existing enrollment of this student in this class marks an error. The class
                // data below is still loaded; only the bill and enrollment stages are skipped.
                bool hasIfStuClass = db.IsExist("StuClass", "ClassID", ClassID.ToString(), "StudentID=" + StudentID);
                if (hasIfStuClass)
                {
                    msg = "班级已经存在。";
                    isError = true;
                }
                // Non-positive amounts become 1, so the quantity never drives the price to zero or
                // below.
                if (Amount <= 0) Amount = 1;
                // Operator is fixed to user 1; that user's TrueName is written on the bill and the
                // enrollment.
                int UserID = 1;
                string TrueName = db.GetValue("Users", "TrueName", "UserID", 1).ToString();
                int CourseID = 0;
                string CourseName = "";
                int SchoolID = 0;
                string SchoolName = "";
                long BillID = 0;
                decimal Favorable = 0;
                // Only the first row of the class lookup is used. It supplies course, campus,
                // start date, unit and term data.
                DataTable dtClass = db.Class.GetClass(ClassID);
                DateTime StartDate = (DateTime)dtClass.Rows[0]["StartDate"];
                CourseID = (int)dtClass.Rows[0]["CourseID"];
                CourseName = dtClass.Rows[0]["CourseName"].ToString();
                SchoolID = (int)dtClass.Rows[0]["SchoolID"];
                SchoolName = dtClass.Rows[0]["SchoolName"].ToString();
                ClassID = (int)dtClass.Rows[0]["ClassID"];
                string ClassName = dtClass.Rows[0]["ClassName"].ToString();
                int Lessons = (int)dtClass.Rows[0]["Lessons"];
                int UnitID = (int)dtClass.Rows[0]["UnitID"];
                string UnitName = (string)dtClass.Rows[0]["UnitName"];
                string TermUnit = (string)dtClass.Rows[0]["TermUnit"];
                // UnitID 1 always bills a single unit. UnitID 2 makes the enrollment's lesson
                // count equal the units bought. Other UnitIDs keep both values as given.
                if (UnitID == 1) Amount = 1;
                if (UnitID == 2) Lessons = Amount;
                string LessonUnitName = CourseUnit.getUnitName(UnitName, TermUnit);
                // Example: tier price 50 and Amount 10 give MoneyAmount 500. Favorable is always 0
                // here, so ActualAmount equals MoneyAmount.
                decimal UnitPrice = Base.GetMorePrice(CourseID, SchoolID, Amount);
                decimal MoneyAmount = UnitPrice * Amount;
                decimal ActualAmount = MoneyAmount + Favorable;
                #endregion

                #region 报名
                if (!isError)
                {
                    try
                    {
                        // One-row item table for the course; ProductType 1 and StoCommodityID 0
                        // are fixed for these course lines.
                        DataTable fun = Base.ItemData();
                        DataRow drItem = fun.NewRow();
                        drItem["BillItemID"] = 0;
                        drItem["ProductID"] = CourseID;
                        drItem["ProductName"] = CourseName;
                        drItem["BillID"] = 0;
                        drItem["UnitID"] = UnitID;
                        drItem["UnitName"] = LessonUnitName;
                        drItem["UnitPrice"] = UnitPrice;
                        drItem["Favorable"] = Favorable;
                        drItem["TotalPrice"] = ActualAmount;
                        drItem["Amount"] = Amount;
                        drItem["StoCommodityID"] = 0;
                        drItem["StoreroomName"] = "";
                        drItem["ProductType"] = 1;
                        fun.Rows.Add(drItem);
                        // Bill number is computed inline the same way as Base.CreateBillID.
                        // InsertBillTran returns the new BillID, which is used below to find the
                        // line item.
                        BillID = db.Bill.InsertBillTran(
                            true,
                            db.Bill.GetMaxBillID(
                            int.Parse(cDateTime.Now.ToString("yyyyMMdd")),
                            long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1,
                            StudentID, cDateTime.Now.ToString(), MoneyAmount, Favorable, ActualAmount, "自动处理", SchoolID, SchoolName,
                            UserID,
                            TrueName,
                                false,
                                "",
                            fun);
                    }
                    catch (Exception ex)
                    {
                        // A failed bill insert leaves nothing to undo. Only the message is kept,
                        // and the enrollment stage is skipped.
                        msg = ex.Message;
                        isError = true;
                    }
                }
                #endregion

                #region 班级开班
                if (!isError)
                {
                    try
                    {
                        // End date comes from LessonUnitName. A recognised term unit gives the
                        // class start plus one such unit; otherwise it stays DBNull. Example: "季"
                        // gives StartDate plus 3 months. The argument after the timestamp is 1 for
                        // DBNull and 2 for a date.
                        object ExpiryDate = System.Convert.DBNull;
                        switch (LessonUnitName)
                        {
                            case "周": ExpiryDate = StartDate.AddDays(7); break;
                            case "天": ExpiryDate = StartDate.AddDays(1); break;
                            case "月": ExpiryDate = StartDate.AddMonths(1); break;
                            case "季": ExpiryDate = StartDate.AddMonths(3); break;
                            case "年": ExpiryDate = StartDate.AddYears(1); break;
                        }
                        // Line item inserted with the bill is read back so the enrollment can
                        // reference it.
                        int BillItemID = (int)db.BillItem.GetBillItem(BillID)["BillItemID"];
                        int StuClassID = db.StuClass.InsertStuClassTran(BillItemID, StudentID, ClassID, ClassName, cDateTime.Now.ToString(), ExpiryDate == System.Convert.DBNull ? 1 : 2,
                         Lessons, ExpiryDate, 0, 0, 1, 1, "自助选班", SchoolID, SchoolName, SchoolID, SchoolName, UserID, TrueName);

                        // After the enrollment exists, ClearLockClass is called for this class and
                        // student.
                        Kernel.StuBuyManager.ClearLockClass(ClassID, StudentID);
                    }
                    catch (Exception ex)
                    {
                        // Enrollment failed after the bill was written. The bill is deleted so no
                        // charge remains without an enrollment, and the error text is returned.
                        db.Bill.DeleteBillTran(BillID);
                        msg = ex.Message;
                    }
                }
                #endregion

                return msg;
            }


        }

        /// <summary>
        /// 续课
        /// </summary>
        public class ContinueStuClass
        {
            /// <summary>
            /// Renews enrollment StuClassID for Amount more units. It prices the units and inserts
            /// a bill, then pushes the enrollment's end date and lesson data forward, deleting the
            /// bill if that update fails. Unlike BuyClass, Amount is used as given and no duplicate
            /// check runs.
            /// </summary>
            public static string BuyStuClass(int StudentID, int StuClassID, int Amount)
            {
                bool isError = false;
                string msg = "OK";
                int UserID = 1;
                string TrueName = db.GetValue("Users", "TrueName", "UserID", 1).ToString();
                int CourseID = 0;
                string CourseName = "";
                int SchoolID = 0;
                string SchoolName = "";
                long BillID = 0;
                decimal Favorable = 0;
                // Reads the current enrollment for its end date and lesson count, then loads its
                // class for course, campus and unit data.
                DataTable dtStuClass = db.StuMobile.GetStuClass(StuClassID, StudentID);
                object ExpiryDate = dtStuClass.Rows[0]["ExpiryDate"];
                int Lessons = (int)dtStuClass.Rows[0]["Lessons"];

                DataTable dtClass = db.Class.GetClass((int)dtStuClass.Rows[0]["ClassID"]);
                DateTime StartDate = (DateTime)dtClass.Rows[0]["StartDate"];
                CourseID = (int)dtClass.Rows[0]["CourseID"];
                CourseName = dtClass.Rows[0]["CourseName"].ToString();
                SchoolID = (int)dtClass.Rows[0]["SchoolID"];
                SchoolName = dtClass.Rows[0]["SchoolName"].ToString();
                int ClassID = (int)dtClass.Rows[0]["ClassID"];
                string ClassName = dtClass.Rows[0]["ClassName"].ToString();
                int UnitID = (int)dtClass.Rows[0]["UnitID"];
                string UnitName = (string)dtClass.Rows[0]["UnitName"];
                string TermUnit = (string)dtClass.Rows[0]["TermUnit"];
                int ClassType = (int)dtClass.Rows[0]["ClassType"];
                string LessonUnitName = CourseUnit.getUnitName(UnitName, TermUnit);
                // Same pricing as a new purchase: tier price for Amount, times Amount, with no
                // discount.
                decimal UnitPrice = Base.GetMorePrice(CourseID, SchoolID, Amount);
                decimal MoneyAmount = UnitPrice * Amount;
                decimal ActualAmount = MoneyAmount + Favorable;

                #region 
                if (!isError)
                {
                    try
                    {
                        DataTable fun = Base.ItemData();
                        DataRow drItem = fun.NewRow();
                        drItem["BillItemID"] = 0;
                        drItem["ProductID"] = CourseID;
                        drItem["ProductName"] = CourseName;
                        drItem["BillID"] = 0;
                        drItem["UnitID"] = UnitID;
                        drItem["UnitName"] = LessonUnitName;
                        drItem["UnitPrice"] = UnitPrice;
                        drItem["Favorable"] = Favorable;
                        drItem["TotalPrice"] = ActualAmount;
                        drItem["Amount"] = Amount;
                        drItem["StoCommodityID"] = 0;
                        drItem["StoreroomName"] = "";
                        drItem["ProductType"] = 1;
                        fun.Rows.Add(drItem);
                        // Bill number comes from Base.CreateBillID, which gives the same value as
                        // the inline computation in BuyClass.
                        BillID = db.Bill.InsertBillTran(
                            true,
                            Base.CreateBillID(),
                            StudentID, cDateTime.Now.ToString(), MoneyAmount, Favorable, ActualAmount, "自动处理", SchoolID, SchoolName,
                            UserID,
                            TrueName,
                                false,
                                "",
                            fun);
                    }
                    catch (Exception ex)
                    {
                        msg = ex.Message;
                        isError = true;
                    }
                }
                #endregion

                #region 班级开班
                if (!isError)
                {
                    try
                    {
                        // New end date extends the current end date, not today, by Amount
                        // TermUnits. A null end date gives a null NewExpiryDate.
                        string NewExpiryDate = Base.GetExpiryDate(ExpiryDate, TermUnit, Amount);
                        int BillItemID = (int)db.BillItem.GetBillItem(BillID)["BillItemID"];
                        // For UnitID 1 the call passes 2 and the existing lesson count. For other
                        // units it passes 1 and Amount as the lesson figure.
                        db.TimeClass.UpdateStuClassTran(2, UnitID == 1 ? 2 : 1, UnitID == 1 ? Lessons : Amount, NewExpiryDate, 0, 0,
                            ClassID, StuClassID, ClassType, BillItemID);
                    }
                    catch (Exception ex)
                    {
                        // Same compensation as BuyClass: the bill just inserted is deleted and the
                        // error text returned.
                        db.Bill.DeleteBillTran(BillID);
                        msg = ex.Message;
                    }
                }
                #endregion

                return msg;
            }
        }

        /// <summary>
        /// 转班
        /// </summary>
        public class ChangeClass
        {

            #region
            /*移动转班*/

            #region 开始转班 Start(int UserID, string TrueName, int StuClassID, int toClassID)
            private string Start(int UserID, string TrueName, int StuClassID, int toClassID)
            {
                // Moves a student's unconsumed lessons from enrollment StuClassID to class
                // toClassID in four stages. It reads the target class and refund data, records a
                // change with the lessons and value leaving, bills that value into the new class,
                // then creates the new enrollment and links it to the change. When a later stage
                // fails, it deletes the records that earlier stages wrote.
                int CourseID = 0;
                string CourseName = "";
                int SchoolID = 0;
                string SchoolName = "";
                int ClassID = 0;
                string ClassName = "";
                long BillID = 0;
                int ChangeID = 0;
                string msg = "成功。";
                bool isError = false;
                #region 准备参数信息
                if (!isError)
                {
                    // Target class must not have ClassType 1. That rule is checked, but the rest
                    // of the preparation still runs.
                    DataTable dtToClass = db.Class.GetClass(toClassID);
                    CourseID = (int)dtToClass.Rows[0]["CourseID"];
                    CourseName = dtToClass.Rows[0]["CourseName"].ToString();
                    SchoolID = (int)dtToClass.Rows[0]["SchoolID"];
                    SchoolName = dtToClass.Rows[0]["SchoolName"].ToString();
                    ClassID = (int)dtToClass.Rows[0]["ClassID"];
                    ClassName = dtToClass.Rows[0]["ClassName"].ToString();

                    /*检查班级类型*/
                    if ((int)dtToClass.Rows[0]["ClassType"] == 1)
                    {
                        msg = "不能转到一对一个人班中。";
                        isError = true;
                    }
                }

                // Passing -1 asks for all unconsumed lessons. The result gives the lesson count
                // and value carried over, plus the student and unit type of the old enrollment.
                ChangeParams pm = accIntoAccountAndLessons(-1, StuClassID);
                int outLessons = pm.outLessons;
                decimal intoAccount = pm.intoAccount;
                int UnitID = pm.UnitID;
                int StudentID = pm.StudentID;
                decimal cPrice = 0;
                decimal Fav = 0;
                decimal UnitPrice = 0;


                // Student may not already be enrolled in the target class.
                bool IfStuClass = db.IsExist("StuClass", "ClassID", ClassID.ToString(), "StudentID=" + StudentID);
                if (IfStuClass)
                {
                    msg = "班级已经存在。";
                    isError = true;
                }

                #endregion
                #region 转出班级
                if (!isError)
                {
                    try
                    {
                        // UnitID 2 picks a two-decimal per-lesson price whose total covers
                        // intoAccount, then books the excess as a negative Fav. Example: 100 over
                        // 3 lessons rounds to 33.33; 99.99 < 100, so it rises to 33.34, giving
                        // cPrice 100.02 and Fav -0.02, and the bill nets to 100. If outLessons is
                        // 0, the division throws and the catch turns it into the message.
                        if (UnitID == 2)
                        {
                            decimal tmpp = Math.Round(intoAccount / outLessons, 2);
                            if ((tmpp * outLessons) < intoAccount)
                            {
                                while ((tmpp * outLessons) < intoAccount)
                                {
                                    tmpp = tmpp + 0.01M;
                                }
                            }
                            UnitPrice = tmpp;
                            cPrice = UnitPrice * outLessons;
                            Fav = -(cPrice - intoAccount);
                        }

                        DataTable dtChangeInfo = pm.backinfo;
                        // Records the transfer-out with type 3, the lesson count and the carried
                        // value. For UnitID 2 the tier rows from the refund step go along; for
                        // other units backinfo is null.
                        ChangeID = db.Change.InsertChangeTran(
                            StuClassID, 3, cDateTime.Now.ToString(),
                            outLessons,
                            intoAccount, DBNull.Value, DBNull.Value,
                            UserID, TrueName, "自动转班", false, UnitID, DBNull.Value, dtChangeInfo);
                    }
                    catch (Exception ex)
                    {
                        msg = ex.Message;
                        isError = true;
                    }
                }
                #endregion

                #region 转入班级 生成新班记录 关联前班

                if (!isError)
                {
                    try
                    {
                        // New line item carries the same value. UnitID 2 bills outLessons at
                        // UnitPrice with Fav; other units bill one unit priced at intoAccount
                        // under "学期".
                        DataTable fun = ItemData();
                        DataRow drItem = fun.NewRow();
                        drItem["BillItemID"] = 0;
                        drItem["ProductID"] = CourseID;
                        drItem["ProductName"] = CourseName;
                        drItem["BillID"] = 0;
                        drItem["UnitID"] = UnitID;
                        drItem["UnitName"] = UnitID == 2 ? "课时" : "学期";
                        drItem["UnitPrice"] = UnitID == 2 ? UnitPrice : intoAccount;
                        drItem["Favorable"] = UnitID == 2 ? Fav : 0;
                        drItem["TotalPrice"] = intoAccount;
                        drItem["Amount"] = UnitID == 2 ? outLessons : 1;
                        drItem["StoCommodityID"] = 0;
                        drItem["StoreroomName"] = "";
                        drItem["ProductType"] = 1;
                        
                        fun.Rows.Add(drItem);
                        // Bill total is cPrice for UnitID 2 and intoAccount otherwise. With Fav
                        // added, the actual amount is intoAccount in both cases.
                        BillID = db.Bill.InsertBillTran(true,
                            db.Bill.GetMaxBillID(
                            int.Parse(cDateTime.Now.ToString("yyyyMMdd")),
                            long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1,
                            StudentID, cDateTime.Now.ToString(), UnitID == 2 ? cPrice : intoAccount, Fav, intoAccount, "自动处理", SchoolID, SchoolName,
                            UserID,
                            TrueName,
                                false,
                                "",
                            fun);

                    }
                    catch (Exception ex)
                    {
                        // Bill insert failed, so the change record from the previous stage is
                        // removed.
                        db.Change.DeleteChangeTran(ChangeID);
                        msg = ex.Message;
                        isError = true;
                    }
                    #endregion
                }

                #region 购买班级
                if (!isError)
                {
                    try
                    {
                        int BillItemID = (int)db.BillItem.GetBillItem(BillID)["BillItemID"];
                        // New enrollment gets outLessons lessons, no end date and type argument 1.
                        // UpdateChange then links the change record to it.
                        int stuClassID = db.StuClass.InsertStuClassTran(BillItemID, StudentID, ClassID, ClassName, cDateTime.Now.ToString(), 1,
                            outLessons, DBNull.Value, 0, 0, 1, 1, "自动处理", SchoolID, SchoolName, SchoolID, SchoolName, UserID, TrueName);
                        db.Change.UpdateChange(stuClassID, ChangeID);
                    }
                    catch (Exception ex)
                    {
                        // Both the bill and the change are deleted, then the exception is rethrown
                        // instead of returned as a message, so callers see failures at this stage
                        // as exceptions.
                        db.Bill.DeleteBillTran(BillID);
                        db.Change.DeleteChangeTran(ChangeID);
                        throw ex;
                    }
                }
                #endregion
                return msg;
            }
            #endregion

            #region ItemData 参加购买交易的商品
            /// <summary>
            /// Builds the same column set as Base.ItemData.
            /// </summary>
            private DataTable ItemData()
            {
                //参加购买交易的商品
                DataTable fun = new DataTable();
                fun.Columns.Add("BillItemID", Type.GetType("System.Int32"));
                fun.Columns.Add("ProductType", Type.GetType("System.Int32"));
                fun.Columns.Add("ProductID", Type.GetType("System.Int32"));
                fun.Columns.Add("ProductName", Type.GetType("System.String"));
                fun.Columns.Add("BillID", Type.GetType("System.Int64"));
                fun.Columns.Add("UnitID", Type.GetType("System.Int32"));
                fun.Columns.Add("UnitName", Type.GetType("System.String"));
                fun.Columns.Add("UnitPrice", Type.GetType("System.Decimal"));
                fun.Columns.Add("Favorable", Type.GetType("System.Decimal"));
                fun.Columns.Add("TotalPrice", Type.GetType("System.Decimal"));
                fun.Columns.Add("Amount", Type.GetType("System.Int32"));
                fun.Columns.Add("StoCommodityID", Type.GetType("System.Int32"));
                fun.Columns.Add("StoreroomName", Type.GetType("System.String"));

                return fun;
            }
            #endregion

            #region fundAccount 退出退费
            /// <summary>
            /// Computes how many lessons leave enrollment StuClassID and what they are worth.
            /// lessons &gt;= 0 is used as the count. A negative value means all unconsumed lessons,
            /// Lessons minus CourseProgress, floored at 0. The value starts from the enrollment's
            /// bill item totals.
            /// </summary>
            private ChangeParams accIntoAccountAndLessons(int lessons, int StuClassID)
            {
                ChangeParams cp = new ChangeParams();
                int outLessons = 0;
                decimal intoAccount = 0;
                string msg = "";
                DataTable dtStuClass = db.StuClass.GetStuClass(StuClassID, KeyName.StuClassID);
                int UnitID = swq.Tools.GetInt(dtStuClass.Rows[0]["UnitID"]);
                int StudentID = (int)dtStuClass.Rows[0]["StudentID"];
                DataTable dtBillItem = db.StuClass.GetBillItem(StuClassID);
                DataTable dtLastChange = db.StuClass.GetChange(StuClassID);
                decimal Price = System.Convert.ToDecimal(dtBillItem.Rows[0]["Price"]);
                decimal Fav = System.Convert.ToDecimal(dtBillItem.Rows[0]["Fav"]);
                decimal Avg_UnitPrice = System.Convert.ToDecimal(dtBillItem.Rows[0]["Avg_UnitPrice"]);
                int Amo = System.Convert.ToInt32(dtBillItem.Rows[0]["Amo"]);

                // IntoAccount of the enrollment's latest change, or 0 when null. It is subtracted
                // from Price + Fav before prorating.
                decimal lastIntoAccount = swq.Data.GetDecimal(dtLastChange.Rows[0]["IntoAccount"], 0);

                int classLessons = (int)dtStuClass.Rows[0]["Lessons"];
                int CourseProgress = (int)dtStuClass.Rows[0]["CourseProgress"];

                int backLessons = 0;

                if (lessons >= 0)
                {
                    backLessons = lessons;
                }
                else
                {
                    backLessons = classLessons - CourseProgress;
                }
                if (backLessons < 0) backLessons = 0;
                outLessons = backLessons;
                // UnitID 1 prorates the bill value by lessons. UnitID 2 sums per-lesson price
                // tiers. Any other unit leaves intoAccount at 0 and the message empty.
                switch (UnitID)
                {
                    case 1:
                        // Nothing consumed and every lesson leaving, so the whole remaining value
                        // moves. It is rounded to two decimals by formatting with "f2" and parsing
                        // back.
                        if (CourseProgress == 0 && backLessons == classLessons)
                        {
                            intoAccount = decimal.Parse((Price + Fav - lastIntoAccount).ToString("f2"));
                            decimal tmpPrice = ((Price + Fav - lastIntoAccount) / classLessons);
                            msg = string.Format("{0:c2} × {1};", tmpPrice, backLessons);
                            if (Fav != 0)
                            {
                                msg = msg + string.Format("存在优惠{0}，系统已按减优惠计算退费。", Math.Abs(Fav));
                            }
                        }
                        else
                        {
                            // Partial case: value per class lesson times lessons leaving. Example:
                            // Price 1000, Fav -100, no earlier transfer, 20 lessons and progress 5
                            // give 45 × 15 = 675.00. A class with 0 lessons makes the division
                            // throw.
                            decimal tmpPrice = (Price + Fav - lastIntoAccount) / classLessons;
                            intoAccount = decimal.Parse((tmpPrice * backLessons).ToString("f2"));
                            msg = string.Format("{0:c2} × {1};", tmpPrice, backLessons);
                            if (Fav != 0)
                            {
                                msg = msg + string.Format("存在优惠{0:c2}，系统已按优惠后单价计算。", Math.Abs(Fav));
                            }
                        }
                        break;
                    case 2:
                        // Tier rows for the lessons leaving, each with UnitPrice and Amount. They
                        // are also returned as backinfo for the change record.
                        DataTable dt = Kernel.LessonPriceManger.GetBackLessonInfo(StuClassID, backLessons);
                        cp.backinfo = dt;
                        int l = backLessons;
                        decimal sumpri = 0;
                        // Adds tier prices one lesson at a time, in row order, until backLessons
                        // are used up; the message still lists every row. Example: rows 60 × 3 and
                        // 50 × 5 with 4 lessons leaving give 180 + 50 = 230.
                        foreach (DataRow dr in dt.Rows)
                        {
                            decimal tmpprice = (decimal)dr["UnitPrice"];
                            int amount = (int)dr["Amount"];
                            msg += string.Format("{0:c2} × {1};", tmpprice, amount);
                            for (int x = 0; x < amount; x++)
                            {
                                if (l > 0)
                                {
                                    sumpri = sumpri + tmpprice;
                                    l = l - 1;
                                }
                            }
                        }
                        intoAccount = decimal.Parse(swq.Data.GetDecimal(sumpri, 0).ToString("f2"));
                        if (Fav != 0)
                        {
                            msg = msg + string.Format("存在优惠{0:c2}，系统已按优惠后单价计算。", Math.Abs(Fav));
                        }
                        break;

                }
                cp.outLessons = outLessons;
                cp.intoAccount = intoAccount;
                cp.StudentID = StudentID;
                cp.UnitID = UnitID;
                cp.msg = msg;
                return cp;
            }
            #endregion

            /// <summary>
            /// Result of the refund calculation used by Start; backinfo is set only for UnitID 2.
            /// </summary>
            public struct ChangeParams
            {
                public int outLessons;
                public decimal intoAccount;
                public int UnitID;
                public int StudentID;
                public string msg;
                public DataTable backinfo;
            }

            #endregion
        }

    }

    /// <summary>
    /// Result of ChangeAPI.accIntoAccountAndLessons. Account keeps -1 when the unit or
    /// quantification type matches no branch. ExpiryDate ends up as a string, empty when the
    /// enrollment has none.
    /// </summary>
    public class ChangeFeeAndLessons
    {
        #region 参数
        /// <summary>
        /// 应收
        /// </summary>
        public decimal Account = -1;
        /// <summary>
        /// 退课时
        /// </summary>
        public int Lessons = -1;
        /// <summary>
        /// 量化类型1课时量化  2 无课时量化
        /// </summary>
        public int QuantifiedType = -1;
        /// <summary>
        /// 信息 
        /// </summary>
        public string Msg = "";
        /// <summary>
        /// 详细信息
        /// </summary>
        public DataTable backInfo = null;
        /// <summary>
        /// 课时单位1课时  2课
        /// </summary>
        public int UnitID = -1;
        /// <summary>
        /// 学员编号
        /// </summary>
        public int StudentID = -1;
        /// <summary>
        /// 结班日期  判断多个班级大课时
        /// </summary>
        public object ExpiryDate = null;
        /// <summary>
        /// 课时单位转中文 如 学期 课时 ... 方便最后一次转班提示
        /// </summary>
        public string UnitName = "";
        #endregion
    }

    /// <summary>
    /// 退费、课时计算服务
    /// </summary>
    public class ChangeAPI
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="backLessons"></param>
        /// <param name="StuClassID"></param>
        /// <returns></returns>
        public static ChangeFeeAndLessons accIntoAccountAndLessons(int backLessons, int StuClassID)
        {
            // Estimates the value and lesson count leaving enrollment StuClassID and writes
            // nothing. backLessons >= 0 is taken as the count; a negative value means all
            // unconsumed lessons, floored at 0. Unlike ChangeClass, the unit type comes from the
            // bill item named by the enrollment's LastBillItemID, and amounts are not rounded.
            ChangeFeeAndLessons _Rtn = new ChangeFeeAndLessons();
            
            DataTable dtStuClass = db.StuClass.GetStuClass(StuClassID, KeyName.StuClassID);
            DateTime AddDateAndTime = (DateTime)dtStuClass.Rows[0]["DateAndTime"];
            int Stu_StudentID = (int)dtStuClass.Rows[0]["StudentID"];
            int QuantifiedType = (int)dtStuClass.Rows[0]["QuantifiedType"]; // 量化类型 课时 非课时
            object ExpiryDate = dtStuClass.Rows[0]["ExpiryDate"];
            // A null LastBillItemID reads as 0. The lookup returns UnitID first and UnitName
            // second.
            int section = swq.Data.GetInt32(dtStuClass.Rows[0]["LastBillItemID"], 0);
            List<object> Objs = db.GetValues("BillItem", "UnitID,UnitName", "BillItemID", section);
            int UnitId = (int)Objs[0];
            string Unitname = Objs[1].ToString();

            _Rtn.QuantifiedType = QuantifiedType;

            int classLessons = (int)dtStuClass.Rows[0]["Lessons"];
            int CourseProgress = (int)dtStuClass.Rows[0]["CourseProgress"];

            DataTable dtBillItem = db.StuClass.GetBillItem(StuClassID);
            DataTable dtLastChange = db.StuClass.GetChange(StuClassID);
            decimal Price = System.Convert.ToDecimal(dtBillItem.Rows[0]["Price"]);
            decimal Fav = System.Convert.ToDecimal(dtBillItem.Rows[0]["Fav"]);
            decimal Avg_UnitPrice = System.Convert.ToDecimal(dtBillItem.Rows[0]["Avg_UnitPrice"]);
            int Amo = System.Convert.ToInt32(dtBillItem.Rows[0]["Amo"]);

            // IntoAccount of the latest change, or 0 when null, is subtracted from Price + Fav in
            // every branch that uses the bill value.
            decimal lastIntoAccount = swq.Data.GetDecimal(dtLastChange.Rows[0]["IntoAccount"], 0);
            int backLesson = 0;

            if (backLessons >= 0)
            {
                backLesson = backLessons;
            }
            else
            {
                backLesson = classLessons - CourseProgress;
            }
            if (backLesson < 0) backLesson = 0;
            
            switch (UnitId)
            {
                #region 按课时
                case 1:
                    // QuantifiedType 1 prorates by lessons as in ChangeClass, and type 2 prorates
                    // by calendar days. Other types leave Account at -1.
                    switch (QuantifiedType)
                    {
                        case 1:
                            if (CourseProgress == 0 && backLesson == classLessons)
                            {
                                // Full remaining value when nothing was consumed and every lesson
                                // leaves; unlike ChangeClass, there is no two-decimal rounding.
                                _Rtn.Account = Price + Fav - lastIntoAccount;
                                decimal tmpPrice = ((Price + Fav - lastIntoAccount) / classLessons);
                                _Rtn.Msg = string.Format("{0:c2} × {1};", tmpPrice, backLesson);
                                if (Fav != 0)
                                {
                                    _Rtn.Msg = _Rtn.Msg + string.Format("存在优惠{0:c2}，系统已按减优惠计算退费。", Math.Abs(Fav));
                                }
                            }
                            else
                            {
                                // Example: 900 of value over 20 lessons with 15 leaving gives 45 ×
                                // 15 = 675.
                                decimal tmpPrice = (Price + Fav - lastIntoAccount) / classLessons;
                                _Rtn.Account = tmpPrice * backLesson;
                                _Rtn.Msg = string.Format("{0:c2} × {1};", tmpPrice, backLesson);
                                if (Fav != 0)
                                {
                                    _Rtn.Msg = _Rtn.Msg + string.Format("存在优惠{0:c2}，系统已按优惠后单价计算。", Math.Abs(Fav));
                                }
                            }
                            break;
                        case 2: // 非课时量化
                            decimal dcmPaymentAmount = Price + Fav - lastIntoAccount; // 应得金额 = 购买金额 - 之前转班剩余 + 优惠(正数)

                            // Days from enrollment to end date and from now to end date, both
                            // whole days because TimeSpan.Days truncates. The cast throws if the
                            // enrollment has no end date.
                            int TotalDays = ((DateTime)ExpiryDate - AddDateAndTime).Days; // 总天数
                            int RemainingDays = ((DateTime)ExpiryDate - cDateTime.Now).Days;
                            decimal dcmRefundAmount = 0;
                            // Refund by days applies only when days remain and less than the whole
                            // span remains; otherwise it stays 0. Example: 900 paid, a 90-day span
                            // and 30 days left give 300.
                            if (RemainingDays > 0 && TotalDays > RemainingDays)
                            {
                                dcmRefundAmount = ((decimal)RemainingDays / (decimal)TotalDays * dcmPaymentAmount);
                            }
                            // With no lessons attended, the full paid value is offered whatever
                            // the dates; otherwise the day share is used.
                            if (CourseProgress > 0)
                                _Rtn.Account = dcmRefundAmount;
                            else
                                _Rtn.Account = dcmPaymentAmount;

                            // Message shows the paid value, end date, remaining days floored at 0,
                            // lessons attended, the day share and the recommended figure. It
                            // contains an HTML line break for display.
                            _Rtn.Msg = string.Format("实收：{0:c2}，到期时间：{1:d}，剩余{2}天，已上课时{3}，<br />按天数应退{4:c2}，系统推荐退费：{5:c2}。", 
                                dcmPaymentAmount, ExpiryDate, RemainingDays >= 0 ? RemainingDays : 0, CourseProgress, dcmRefundAmount, CourseProgress > 0 ? dcmRefundAmount : dcmPaymentAmount);
                            break;
                    }
                    break;
                #endregion

                #region 按课
                case 2:

                    // Same tiered sum as ChangeClass uses for UnitID 2, without the two-decimal
                    // rounding.
                    DataTable dt = Kernel.LessonPriceManger.GetBackLessonInfo(StuClassID, backLesson);
                    _Rtn.backInfo = dt;
                    int l = backLesson;
                    decimal sumpri = 0;

                    StringBuilder Msg = new StringBuilder(); 
                    foreach (DataRow dr in dt.Rows)
                    {
                        decimal tmpprice = (decimal)dr["UnitPrice"];
                        int amount = (int)dr["Amount"];

                        Msg.AppendFormat("{0:c2} × {1};", tmpprice, amount);

                        for (int x = 0; x < amount; x++)
                        {
                            if (l > 0)
                            {
                                sumpri = sumpri + tmpprice;
                                l = l - 1;
                            }
                        }
                    }
                    _Rtn.Account = swq.Data.GetDecimal((object)sumpri, 0);
                    _Rtn.Msg = Msg.ToString();
                    if (Fav != 0)
                    {
                        _Rtn.Msg = _Rtn.Msg + string.Format("存在优惠{0:c2}，系统已按优惠后单价计算。", Math.Abs(Fav));
                    }
                    break;
                #endregion
            }

            _Rtn.Lessons = backLesson;
            _Rtn.UnitID = UnitId;
            _Rtn.StudentID = Stu_StudentID;
            // End date is returned as text, empty when the column is DBNull.
            _Rtn.ExpiryDate = ExpiryDate == DBNull.Value ? "" : ExpiryDate.ToString();
            _Rtn.UnitName = Unitname;
            return _Rtn;
        }
    }

}
