/*
 * Records, edits and deletes sales and return bills together with their line items, stock
 * movements, course packages and payments, each public operation inside one OleDb transaction.
 * InsertBillTran, InsertOutBillTran1, UpdateBillTran and DeleteBillTran open their own connection
 * and pass a single OleDbCommand, already bound to the transaction, to every helper. The command's
 * text and parameters are reset by each step. Steps must therefore run one after another.
 * BillItemManger diffs the submitted line table against the stored BillItem rows and applies the
 * inserts, updates and deletes, with their side effects on stock, StuCourse and StuService. The
 * header row is written first and finished afterwards with payment IDs and counts. GetPackage,
 * CreateBillID, GetExpiryDate, GetUnitPrice and GetMorePrice are stand-alone pricing and ID
 * helpers that open no transaction of their own.
 */
using System;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;


namespace VELLEREN.Kernel
{
    public class BillManager
    {
        #region InsertBill 插入订单

        /// <summary>
        /// Copied once from VELLEREN.db when the class is first touched. A later change to the
        /// source value is not picked up by this class.
        /// </summary>
        private static string connectionString = VELLEREN.db.ConnectionString;
        /// <summary>
        /// Applied as CommandTimeout to every transactional command opened here, so long multi-step
        /// bills share one limit.
        /// </summary>
        private static int tranTimeOut = VELLEREN.db.TranTimeOut;
        /// <summary>
        /// 插入订单
        /// </summary>
        /// <param name="BillID">订单号</param>
        /// <param name="IsSell">是销售。否则是退货</param>
        /// <param name="StudentID">学员ID</param>
        /// <param name="DateAndTime">时间</param>
        /// <param name="Pay">原价</param>
        /// <param name="Discount">折扣</param>
        /// <param name="Payables">应付</param>
        /// <param name="ThenPaid">现付</param>
        /// <param name="GiveChange">找零</param>
        /// <param name="Remark">备注</param>
        /// <param name="PostSchoolID">校区ID</param>
        /// <param name="PostSchoolName">校区名</param>
        /// <param name="UserID">操作员ID</param>
        /// <param name="TrueName">操作员名</param>
        /// <param name="PayMethodID">支付方式ID</param>
        /// <param name="PayMethodName">支付方式名</param>
        /// <param name="dataCurrent">结算单明细</param>
        public static DataFrameworkManager InsertBillTran(bool IsSell, long BillID, int StudentID, string DateAndTime, decimal Pay, decimal Discount, decimal Payables, decimal ThenPaid, decimal GiveChange, string Remark, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, int PayMethodID, string PayMethodName, DataTable dataCurrent)
        {
            // A fresh connection per call keeps each bill operation in its own transaction. The
            // command created below is the only one used, so every later query and helper call
            // runs inside Tran.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                // The transaction must be attached to the command before the first
                // ExecuteNonQuery. OleDb rejects a command on a connection with a pending
                // transaction unless Transaction is set.
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;

                try
                {
                    // A bill with no lines is refused before anything is written. Both null and
                    // zero rows are caught here.
                    if (dataCurrent == null || dataCurrent.Rows.Count == 0)
                    {
                        ErrorManger.Throw("明细数据集不能为空。");
                    }

                    #region 退货

                    // For a return, every submitted row must carry a positive BillItemID. The
                    // stored lines with those IDs are inspected so that items already turned into
                    // services or handed out cannot be refunded.
                    if (!IsSell)
                    {
                        #region 检查未处理的产品

                        StringID sbi = new StringID();
                        foreach (DataRow dr in dataCurrent.Rows)
                        {
                            // A cast rather than a conversion: the BillItemID column must hold an
                            // int, and a DBNull or other type throws InvalidCastException here.
                            int BillItemID = (int)dr["BillItemID"];
                            if (BillItemID > 0)
                            {
                                sbi.Items.Add(BillItemID);
                            }
                            else
                            {
                                ErrorManger.Throw("存在无效参数。");
                            }
                        }

                        if (sbi.Items.Count > 0)
                        {
                            // The ID list built by StringID is pasted straight into the IN clause.
                            // It holds only the int IDs collected above.
                            DataTable dt = pi.db.getDT(Comm, "Select * from BillItem where BillItemID in (" + sbi.Ids + ")");
                            foreach (DataRow dr in dt.Rows)
                            {
                                int BillItemID = (int)dr["BillItemID"];
                                int ProductID = (int)dr["ProductID"];
                                int ProductType = (int)dr["ProductType"];
                                int ServiceID = swq.Data.GetInt32(dr["ServiceID"], 0);
                                int ServiceState = swq.Data.GetInt32(dr["ServiceState"], 0);

                                // ProductType 1, 2 and 8 are the only types with a refund rule
                                // here. Any other type passes the check unchanged.
                                switch (ProductType)
                                {
                                    // A course line blocks the return only when it has a linked
                                    // ServiceID and ServiceState equals 1. A ServiceID of 5 with
                                    // state 0, for example, passes.
                                    case 1:
                                        if (ServiceID > 0 && ServiceState == 1)
                                        {
                                            ErrorManger.Throw("已创建课时包不能退费。");
                                        }
                                        break;
                                    // Any positive ServiceState blocks a fee line. Unlike the
                                    // course case, no ServiceID is required.
                                    case 2:
                                        if (ServiceState > 0)
                                        {
                                            ErrorManger.Throw("已处理的服务不能退费。");
                                        }
                                        break;
                                    // A commodity line with a positive ServiceState must have its
                                    // state cleared first. The message asks for the goods to be
                                    // taken back before the refund.
                                    case 8:
                                        if (ServiceState > 0)
                                        {
                                            ErrorManger.Throw("已发放的商品必需收回后才能退费。");
                                        }
                                        break;
                                }

                            }
                        }
                        #endregion
                    }

                    #endregion

                    #region ||插入订单明细

                    // The checker is built on the transaction's command. The student, school and
                    // operator are set once before the per-row keys below.
                    ConstraintManager.ExistForeignKey extraw = new ConstraintManager.ExistForeignKey(Comm);
                    extraw.StudentID = StudentID;
                    extraw.SchoolID = PostSchoolID;
                    extraw.UserID = UserID;

                    foreach (DataRow dr in dataCurrent.Rows)
                    {
                        int BillItemID = (int)dr["BillItemID"];
                        int ProductID = (int)dr["ProductID"];
                        int ProductType = (int)dr["ProductType"];
                        int ServiceID = swq.Data.GetInt32(dr["ServiceID"], 0);
                        int KeyID = swq.Data.GetInt32(dr["KeyID"], 0);

                        // Only rows that already have a stored line (ID above 0) set BillItemID.
                        // New rows, with 0 or below, skip it.
                        if (BillItemID > 0) extraw.BillItemID = BillItemID;

                        // A ProductType of 0 or less is refused for every row. Positive types
                        // other than 1, 2 and 8 reach the switch and set nothing.
                        if (ProductType <= 0)
                        {
                            ErrorManger.Throw("产品类型不正确。");
                        }

                        // Each product type maps ProductID and ServiceID onto its own pair of
                        // checker properties. Course 1 uses CourseID and StuCourseID, fee 2 uses
                        // OtherFeeID and StuServiceID, and commodity 8 uses CommodityID and
                        // StoCommodityID.
                        switch (ProductType)
                        {
                            case 1:
                                extraw.CourseID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StuCourseID = ServiceID;
                                }
                                break;
                            case 2:
                                extraw.OtherFeeID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StuServiceID = ServiceID;
                                }
                                break;
                            case 8:
                                extraw.CommodityID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StoCommodityID = ServiceID;
                                }
                                break;
                        }
                    }

                    #endregion


                    // The indexes used below follow the column order of the SELECT. Index 2,
                    // CreditMoney, is selected but not read.
                    List<object> StudentInfo = pi.db.getValues(Comm, "Select StudentName,ConsumedMoney,CreditMoney,AvailableMoney from Student where StudentID=@StudentID", true, pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
                    // A direct cast, so a student without a stored name (DBNull) throws
                    // InvalidCastException here.
                    string StudentName = (string)StudentInfo[0];
                    decimal ConsumedMoney = swq.Data.GetDecimal(StudentInfo[1], 0);
                    decimal AvailableMoney = swq.Data.GetDecimal(StudentInfo[3], 0);

                    // The stored Payed amount is what was handed over plus the change. For
                    // example, ThenPaid 90 and GiveChange 10 give Payed 100.
                    decimal Payed = ThenPaid + GiveChange;

                    #region SchoolSerialID
                    // PayCount is 1 for every method except 3 and 5, which the payment switch
                    // below labels as gift and free bill. Those two get 0.
                    int PayCount = 1;
                    if (PayMethodID == 3 || PayMethodID == 5)
                    {
                        PayCount = 0;
                    }

                    // The next per-school serial is one above the school's current maximum, read
                    // inside the transaction.
                    int SchoolSerialID = pi.db.getInt(Comm, "Select Max(SchoolSerialID) from Bill where PostSchoolID = " + PostSchoolID);
                    if (SchoolSerialID == 0)
                    {
                        // The first bill of a school starts a block built from the school ID
                        // followed by six zeros. School 12 yields "12000000", parsed as 12000000,
                        // plus 1, giving 12000001. The next bill there gets 12000002. A school ID
                        // of four or more digits overflows int and makes int.Parse throw.
                        SchoolSerialID = int.Parse(PostSchoolID.ToString() + "000000") + 1;
                    }
                    else
                    {
                        SchoolSerialID++;
                    }
                    #endregion

                    #region ||结算单
                    // ToPaymentID, PaymentID and PaymentState are inserted as 0 and filled in by
                    // the later UPDATE once the payment exists.
                    Comm.CommandText = "Insert into Bill( BillID, BillTypeID, StudentID, StudentName, DateAndTime, Pay, Discount, Payables, Payed, ThenPaid, GiveChange, PayMethodID, PayMethodName, ToPaymentID, PaymentID, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, PaymentState, PayCount, SchoolSerialID, InsertTime)"
                    + "values( @BillID, @BillTypeID, @StudentID, @StudentName, @DateAndTime, @Pay, @Discount, @Payables, @Payed, @ThenPaid, @GiveChange, @PayMethodID, @PayMethodName, @ToPaymentID, @PaymentID, @Remark, @PostSchoolID, @PostSchoolName, @UserID, @TrueName, @PaymentState, @PayCount, @SchoolSerialID, @InsertTime)";

                    // OleDb binds parameters by position, not by name. The Add calls below must
                    // keep the exact order of the placeholders in the VALUES list.
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
                    Comm.Parameters.Add("@BillTypeID", OleDbType.BigInt).Value = IsSell ? 1 : 0;
                    Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                    Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                    // DateAndTime is passed as the caller's string and left to the provider to
                    // convert to a timestamp. An empty string here is replaced only by the later
                    // UPDATE.
                    Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                    Comm.Parameters.Add("@Pay", OleDbType.Currency).Value = Pay;
                    Comm.Parameters.Add("@Discount", OleDbType.Currency).Value = Discount;
                    Comm.Parameters.Add("@Payables", OleDbType.Currency).Value = Payables;
                    Comm.Parameters.Add("@Payed", OleDbType.Currency).Value = Payed;
                    Comm.Parameters.Add("@ThenPaid", OleDbType.Currency).Value = ThenPaid;
                    Comm.Parameters.Add("@GiveChange", OleDbType.Currency).Value = GiveChange;
                    Comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                    Comm.Parameters.Add("@PayMethodName", OleDbType.VarChar, 50).Value = PayMethodName;
                    Comm.Parameters.Add("@ToPaymentID", OleDbType.Integer).Value = 0;
                    Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = 0;
                    Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                    Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                    Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
                    Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                    Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                    Comm.Parameters.Add("@PaymentState", OleDbType.Integer).Value = 0;
                    Comm.Parameters.Add("@PayCount", OleDbType.Integer).Value = PayCount;
                    Comm.Parameters.Add("@SchoolSerialID", OleDbType.Integer).Value = SchoolSerialID;
                    // The insert time comes from cDateTime.Now rendered as a string, not from the
                    // caller's DateAndTime.
                    Comm.Parameters.Add("@InsertTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();

                    Comm.ExecuteNonQuery();
                    #endregion

                    // The header row must already exist here, because BillItemManger reads the
                    // bill's BillTypeID back before touching any line. The returned manager is
                    // handed back to the caller after commit.
                    DataFrameworkManager BillItemManger = VELLEREN.Kernel.BillManager.BillItemManger(Comm, BillID, dataCurrent, IsSell);

                    //-------------> 支付
                    int PaymentID = 0;
                    int ToPaymentID = 0;
                    int PaymentState = 0;
                    // The chosen method decides whether a payment record is created and how
                    // PaymentState is set. Methods 3 and 5 create none and leave both payment IDs
                    // at 0.
                    switch (PayMethodID)
                    {
                        case 1://即充即扣
                            // Method 1 passes true with the fixed remark "即充即扣_" instead of the
                            // caller's Remark.
                            string[] pid1 = PaymentManager.InsertPayment(Comm, StudentID, StudentName, true, IsSell, PayMethodID, PayMethodName, AvailableMoney, Payed, DateAndTime, "即充即扣_", PostSchoolID, PostSchoolName, UserID, TrueName, BillID, PaymentCreateType.消费单);
                            // InsertPayment answers with two numeric strings. Element 1 becomes
                            // the bill's PaymentID and element 0 its ToPaymentID. Both must parse
                            // as int or int.Parse throws.
                            PaymentID = int.Parse(pid1[1]);
                            ToPaymentID = int.Parse(pid1[0]);
                            // With Payables 100: Payed 80 gives state 2, Payed 100 gives state 1,
                            // and Payed 120 gives state 3.
                            if (Payed < Payables)
                            {
                                PaymentState = 2;
                            }
                            else
                            {
                                if (Payed == Payables) PaymentState = 1; else PaymentState = 3;
                            }

                            break;
                        case 2://非即充即扣收款
                            // Method 2 is the only one that passes false as the fourth argument.
                            // Its state is fixed at 1 regardless of the amounts.
                            string[] pid2 = PaymentManager.InsertPayment(Comm, StudentID, StudentName, false, IsSell, PayMethodID, PayMethodName, AvailableMoney, Payed, DateAndTime, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, BillID, PaymentCreateType.消费单);
                            PaymentID = int.Parse(pid2[1]);
                            ToPaymentID = int.Parse(pid2[0]);
                            PaymentState = 1;
                            break;
                        // Gift and free bills skip the payment entirely. The bill keeps
                        // PaymentState 0, matching the PayCount of 0 set earlier.
                        case 3://赠送
                        case 5://免单
                            //不计次数不用管它
                            PaymentState = 0;
                            break;
                        default:
                            // Every method ID not listed, including 4, takes this path. It passes
                            // true like method 1 but uses the caller's Remark, and its state is
                            // fixed at 1.
                            string[] pid4 = PaymentManager.InsertPayment(Comm, StudentID, StudentName, true, IsSell, PayMethodID, PayMethodName, AvailableMoney, Payed, DateAndTime, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, BillID, PaymentCreateType.消费单);
                            PaymentID = int.Parse(pid4[1]);
                            ToPaymentID = int.Parse(pid4[0]);
                            PaymentState = 1;
                            break;
                    }

                    #region 处理缴费

                    // An empty or null DateAndTime falls back to the current time. Because the
                    // UPDATE below writes it, the stored bill date is never left empty by this
                    // step.
                    string LogDate = string.IsNullOrEmpty(DateAndTime) ? cDateTime.Now.ToString() : DateAndTime;

                    // The header is completed only after the payment exists, since the payment IDs
                    // are returned by InsertPayment.
                    pi.db.exc(Comm, "Update Bill set DateAndTime = @DateAndTime,ToPaymentID=@ToPaymentID,PaymentID=@PaymentID, PaymentState = @PaymentState  where  BillID = @BillID", true
                        , pi.db.Param("@DateAndTime", OleDbType.DBTimeStamp, LogDate)
                        , pi.db.Param("@ToPaymentID", OleDbType.Integer, ToPaymentID)
                        , pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID)
                        , pi.db.Param("@PaymentState", OleDbType.Integer, PaymentState)
                        , pi.db.Param("@BillID", OleDbType.BigInt, BillID)
                        );

                    #endregion

                    // Only sales change the student's bill count, by +1. Returns leave it
                    // unchanged.
                    if (IsSell)
                    {
                        ProgressManager.Student_BillCount(Comm, 1, StudentID);
                    }

                    // ItemsCount is the number of submitted rows, not a count of stored BillItem
                    // rows.
                    pi.db.exc(Comm, "Update Bill set ItemsCount=@ItemsCount where BillID = @BillID", true
                        , pi.db.Param("@ItemsCount", OleDbType.Integer, dataCurrent.Rows.Count)
                        , pi.db.Param("@BillID", OleDbType.BigInt, BillID)
                        );


                    // Nothing is committed until header, lines, payment and counters have all been
                    // written. A failure before this point leaves no partial bill.
                    Tran.Commit();

                    return BillItemManger;
                }
                catch (OleDbException Exc)
                {
                    Tran.Rollback();

                    throw Exc;
                }
                finally
                {
                    // Disposing the command and closing the connection run on both success and
                    // failure. The using block disposes the connection again afterwards.
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }
        #endregion

        #region UpdateBill 修改订单
        /// <summary>
        /// 修改订单
        /// </summary>
        /// <param name="IsSell">是销售。否则是退货</param>
        /// <param name="DateAndTime">时间</param>
        /// <param name="Pay">原价</param>
        /// <param name="Discount">折扣</param>
        /// <param name="Payables">应付</param>
        /// <param name="ThenPaid">现付</param>
        /// <param name="GiveChange">找零</param>
        /// <param name="PayMethodID">支付方式ID</param>
        /// <param name="PayMethodName">支付方式名</param>
        /// <param name="Remark">备注</param>
        /// <param name="PostSchoolID">校区ID</param>
        /// <param name="PostSchoolName">校区名</param>
        /// <param name="UserID">操作员ID</param>
        /// <param name="TrueName">操作员名</param>
        /// <param name="BillID">订单号</param>
        /// <param name="dataCurrent">结算单明细</param>
        public static bool UpdateBillTran(bool IsSell, string DateAndTime, decimal Pay, decimal Discount, decimal Payables, decimal ThenPaid, decimal GiveChange, int PayMethodID, string PayMethodName, string Remark, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, long BillID, DataTable dataCurrent)
        {
            // Payed is derived the same way as on insert: ThenPaid plus GiveChange.
            decimal Payed = ThenPaid + GiveChange;

            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;

                try
                {
                    // The lock call on this bill ID is made before any of the bill's data is read.
                    db.TimeLock.CallTimeLock(Comm, BillID, KeyName.BillID);

                    #region 检查数据约束
                    // Unlike on insert, no StudentID is set, since the bill's student is not
                    // changed by this update. There is also no check that ProductType is positive.
                    ConstraintManager.ExistForeignKey extraw = new ConstraintManager.ExistForeignKey(Comm);
                    extraw.SchoolID = PostSchoolID;
                    extraw.UserID = UserID;

                    foreach (DataRow dr in dataCurrent.Rows)
                    {
                        int BillItemID = (int)dr["BillItemID"];
                        int ProductID = (int)dr["ProductID"];
                        int ProductType = (int)dr["ProductType"];
                        int ServiceID = swq.Data.GetInt32(dr["ServiceID"], 0);

                        if (BillItemID > 0) extraw.BillItemID = BillItemID;

                        switch (ProductType)
                        {
                            case 1:
                                extraw.CourseID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StuCourseID = ServiceID;
                                }
                                break;
                            case 2:
                                extraw.OtherFeeID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StuServiceID = ServiceID;
                                }
                                break;
                            case 8:
                                extraw.CommodityID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StoCommodityID = ServiceID;
                                }
                                break;
                        }
                    }//foreach
                    #endregion

                    #region 处理数据验证

                    // The stored bill is joined to its student so that the old payment figures and
                    // the current balance come back in one read. The indexes below follow the
                    // SELECT column order.
                    List<object> oldBillInfo = pi.db.getValues(Comm, "Select Bill.BillTypeID,Bill.StudentID,Bill.Payed,Bill.PaymentID,Bill.DateAndTime,Bill.PostSchoolID,Bill.PayCount,Student.AvailableMoney from Bill,Student where Bill.StudentID = Student.StudentID and BillID=@BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));

                    // The stored type is checked against IsSell. A sale can't be edited into a
                    // return or the other way round.
                    int Old_BillTypeID = Convert.ToInt16(oldBillInfo[0]);
                    if (swq.Data.GetBoolean(Old_BillTypeID) != IsSell)
                    {
                        ErrorManger.Throw("购买或退货类型不正确。");
                    }

                    int Old_StudentID = (int)oldBillInfo[1];
                    decimal Old_Payed = Convert.ToDecimal(oldBillInfo[2]);
                    int Old_PaymentID = (int)oldBillInfo[3];
                    DateTime? Old_DateAndTime = Convert.ToDateTime(oldBillInfo[4]);
                    int Old_PostSchoolID = (int)oldBillInfo[5];
                    int Old_PayCount = (int)oldBillInfo[6];
                    decimal Student_AvailableMoney = Convert.ToDecimal(oldBillInfo[7]);

                    //余额不足以扣费
                    if (IsSell && Student_AvailableMoney + Old_Payed < Payed)
                    {
                        ErrorManger.Throw("金额不足，请先充值。");
                    }

                    if (!IsSell)
                    {
                        // Only returns adjust the existing payment here. Since IsSell is false in
                        // this branch, the amount passed is Payed unchanged. Sales are recounted
                        // after the lines instead.
                        PaymentManager.UpdatePayment(Comm, IsSell ? -Payed : Payed, DateAndTime, PostSchoolID, PostSchoolName, true, Old_PaymentID);
                    }

                    #endregion

                    #region 更新订单
                    // StudentID, SchoolSerialID, PayCount and the payment IDs are not part of this
                    // UPDATE, so they keep their inserted values.
                    Comm.CommandText = "Update Bill set BillTypeID = @BillTypeID, DateAndTime = @DateAndTime, Pay = @Pay, Discount = @Discount, Payables = @Payables, Payed = @Payed, ThenPaid = @ThenPaid, GiveChange = @GiveChange, PayMethodID = @PayMethodID,  PayMethodName = @PayMethodName, Remark = @Remark, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName, UserID = @UserID, TrueName = @TrueName where  BillID = @BillID";

                    // The Add order must follow the SET list and then the WHERE clause, because
                    // OleDb matches parameters by position.
                    Comm.Parameters.Clear();
                    Comm.Parameters.Add("@BillTypeID", OleDbType.BigInt).Value = IsSell ? 1 : 0;
                    Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                    Comm.Parameters.Add("@Pay", OleDbType.Currency).Value = Pay;
                    Comm.Parameters.Add("@Discount", OleDbType.Currency).Value = Discount;
                    Comm.Parameters.Add("@Payables", OleDbType.Currency).Value = Payables;
                    Comm.Parameters.Add("@Payed", OleDbType.Currency).Value = Payed;
                    Comm.Parameters.Add("@ThenPaid", OleDbType.Currency).Value = ThenPaid;
                    Comm.Parameters.Add("@GiveChange", OleDbType.Currency).Value = GiveChange;
                    Comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                    Comm.Parameters.Add("@PayMethodName", OleDbType.VarChar, 50).Value = PayMethodName;
                    Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                    Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                    Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
                    Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                    Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                    Comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;

                    Comm.ExecuteNonQuery();
                    #endregion

                    //处理明细
                    DataFrameworkManager BillItemManger = VELLEREN.Kernel.BillManager.BillItemManger(Comm, BillID, dataCurrent, IsSell);

                    //处理缴费
                    if (IsSell)
                    {
                        // For sales, the payment-to-bill figures are recounted only after the new
                        // lines are stored. The recount then sees the edited amounts.
                        ProgressManager.Recount_PaymentToBill(Comm, 0, 0, BillID, SqlAction.Update);
                    }

                    // As on insert, ItemsCount is set from the submitted row count after the lines
                    // are applied.
                    pi.db.exc(Comm, "Update Bill set ItemsCount=@ItemsCount where BillID = @BillID", true
                        , pi.db.Param("@ItemsCount", OleDbType.Integer, dataCurrent.Rows.Count)
                        , pi.db.Param("@BillID", OleDbType.BigInt, BillID));

                    // A committed update returns true. Every failure leaves by an exception, so
                    // false is never returned.
                    Tran.Commit();

                    return true;
                }
                catch (OleDbException Exc)
                {
                    Tran.Rollback();

                    throw Exc;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }
        #endregion

        #region ||插入退货订单

        /// <summary>
        /// Follows the same steps as InsertBillTran but skips the check that blocks refunds of
        /// processed items. Header, lines, payment, state and counters are written in the same
        /// order.
        /// </summary>
        public static DataFrameworkManager InsertOutBillTran1(bool IsSell, long BillID, int StudentID, string DateAndTime, decimal Pay, decimal Discount, decimal Payables, decimal ThenPaid, decimal GiveChange, string Remark, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, int PayMethodID, string PayMethodName, DataTable dataCurrent)
        {
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;

                try
                {
                    // An empty line table is refused here as well, before any write.
                    if (dataCurrent == null || dataCurrent.Rows.Count == 0)
                    {
                        ErrorManger.Throw("明细数据集不能为空。");
                    }

                    #region ||插入订单明细

                    ConstraintManager.ExistForeignKey extraw = new ConstraintManager.ExistForeignKey(Comm);
                    extraw.StudentID = StudentID;
                    extraw.SchoolID = PostSchoolID;
                    extraw.UserID = UserID;

                    foreach (DataRow dr in dataCurrent.Rows)
                    {
                        int BillItemID = (int)dr["BillItemID"];
                        int ProductID = (int)dr["ProductID"];
                        int ProductType = (int)dr["ProductType"];
                        int ServiceID = swq.Data.GetInt32(dr["ServiceID"], 0);

                        if (BillItemID > 0) extraw.BillItemID = BillItemID;

                        // Rows with a ProductType of 0 or below are refused, as on the regular
                        // insert.
                        if (ProductType <= 0)
                        {
                            ErrorManger.Throw("产品类型不正确。");
                        }

                        switch (ProductType)
                        {
                            case 1:
                                extraw.CourseID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StuCourseID = ServiceID;
                                }
                                break;
                            case 2:
                                extraw.OtherFeeID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StuServiceID = ServiceID;
                                }
                                break;
                            case 8:
                                extraw.CommodityID = ProductID;
                                if (ServiceID > 0)
                                {
                                    extraw.StoCommodityID = ServiceID;
                                }
                                break;
                        }
                    }

                    #endregion


                    // Only StudentName and AvailableMoney are used later. Index 3 is the balance
                    // passed to InsertPayment.
                    List<object> StudentInfo = pi.db.getValues(Comm, "Select StudentName,ConsumedMoney,CreditMoney,AvailableMoney from Student where StudentID=@StudentID", true, pi.db.Param("@StudentID", OleDbType.Integer, StudentID));
                    string StudentName = (string)StudentInfo[0];
                    decimal ConsumedMoney = swq.Data.GetDecimal(StudentInfo[1], 0);
                    decimal AvailableMoney = swq.Data.GetDecimal(StudentInfo[3], 0);

                    decimal Payed = ThenPaid + GiveChange;

                    #region SchoolSerialID
                    // Methods 3 and 5 again give PayCount 0. Every other method gives 1.
                    int PayCount = 1;
                    if (PayMethodID == 3 || PayMethodID == 5)
                    {
                        PayCount = 0;
                    }

                    int SchoolSerialID = pi.db.getInt(Comm, "Select Max(SchoolSerialID) from Bill where PostSchoolID = " + PostSchoolID);
                    if (SchoolSerialID == 0)
                    {
                        // The same serial scheme applies: school 12 with no bills yet starts at
                        // 12000001.
                        SchoolSerialID = int.Parse(PostSchoolID.ToString() + "000000") + 1;
                    }
                    else
                    {
                        SchoolSerialID++;
                    }
                    #endregion

                    #region ||结算单
                    Comm.CommandText = "Insert into Bill( BillID, BillTypeID, StudentID, StudentName, DateAndTime, Pay, Discount, Payables, Payed, ThenPaid, GiveChange, PayMethodID, PayMethodName, ToPaymentID, PaymentID, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, PaymentState, PayCount, SchoolSerialID, InsertTime)"
                    + "values( @BillID, @BillTypeID, @StudentID, @StudentName, @DateAndTime, @Pay, @Discount, @Payables, @Payed, @ThenPaid, @GiveChange, @PayMethodID, @PayMethodName, @ToPaymentID, @PaymentID, @Remark, @PostSchoolID, @PostSchoolName, @UserID, @TrueName, @PaymentState, @PayCount, @SchoolSerialID, @InsertTime)";

                    Comm.Parameters.Clear();
                    // Parameters are again added in placeholder order, since OleDb ignores the
                    // names.
                    Comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
                    Comm.Parameters.Add("@BillTypeID", OleDbType.BigInt).Value = IsSell ? 1 : 0;
                    Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                    Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
                    Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                    Comm.Parameters.Add("@Pay", OleDbType.Currency).Value = Pay;
                    Comm.Parameters.Add("@Discount", OleDbType.Currency).Value = Discount;
                    Comm.Parameters.Add("@Payables", OleDbType.Currency).Value = Payables;
                    Comm.Parameters.Add("@Payed", OleDbType.Currency).Value = Payed;
                    Comm.Parameters.Add("@ThenPaid", OleDbType.Currency).Value = ThenPaid;
                    Comm.Parameters.Add("@GiveChange", OleDbType.Currency).Value = GiveChange;
                    Comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                    Comm.Parameters.Add("@PayMethodName", OleDbType.VarChar, 50).Value = PayMethodName;
                    Comm.Parameters.Add("@ToPaymentID", OleDbType.Integer).Value = 0;
                    Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = 0;
                    Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                    Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                    Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
                    Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                    Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
                    Comm.Parameters.Add("@PaymentState", OleDbType.Integer).Value = 0;
                    Comm.Parameters.Add("@PayCount", OleDbType.Integer).Value = PayCount;
                    Comm.Parameters.Add("@SchoolSerialID", OleDbType.Integer).Value = SchoolSerialID;
                    Comm.Parameters.Add("@InsertTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();

                    Comm.ExecuteNonQuery();
                    #endregion

                    // The header must exist before the lines, because BillItemManger re-reads
                    // BillTypeID from it.
                    DataFrameworkManager BillItemManger = VELLEREN.Kernel.BillManager.BillItemManger(Comm, BillID, dataCurrent, IsSell);

                    //-------------> 支付
                    int PaymentID = 0;
                    int ToPaymentID = 0;
                    int PaymentState = 0;
                    switch (PayMethodID)
                    {
                        case 1://即充即扣
                            string[] pid1 = PaymentManager.InsertPayment(Comm, StudentID, StudentName, true, IsSell, PayMethodID, PayMethodName, AvailableMoney, Payed, DateAndTime, "即充即扣_", PostSchoolID, PostSchoolName, UserID, TrueName, BillID, PaymentCreateType.消费单);
                            PaymentID = int.Parse(pid1[1]);
                            ToPaymentID = int.Parse(pid1[0]);
                            // State 2 means underpaid, 1 exactly paid and 3 overpaid, measured
                            // against Payables for method 1 only.
                            if (Payed < Payables)
                            {
                                PaymentState = 2;
                            }
                            else
                            {
                                if (Payed == Payables) PaymentState = 1; else PaymentState = 3;
                            }

                            break;
                        case 2://非即充即扣收款
                            string[] pid2 = PaymentManager.InsertPayment(Comm, StudentID, StudentName, false, IsSell, PayMethodID, PayMethodName, AvailableMoney, Payed, DateAndTime, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, BillID, PaymentCreateType.消费单);
                            PaymentID = int.Parse(pid2[1]);
                            ToPaymentID = int.Parse(pid2[0]);
                            PaymentState = 1;
                            break;
                        case 3://赠送
                        case 5://免单
                            //不计次数不用管它
                            PaymentState = 0;
                            break;
                        default:
                            string[] pid4 = PaymentManager.InsertPayment(Comm, StudentID, StudentName, true, IsSell, PayMethodID, PayMethodName, AvailableMoney, Payed, DateAndTime, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, BillID, PaymentCreateType.消费单);
                            PaymentID = int.Parse(pid4[1]);
                            ToPaymentID = int.Parse(pid4[0]);
                            PaymentState = 1;
                            break;
                    }

                    #region 处理缴费

                    // An empty DateAndTime is again replaced by the current time before the header
                    // is completed.
                    string LogDate = string.IsNullOrEmpty(DateAndTime) ? cDateTime.Now.ToString() : DateAndTime;

                    pi.db.exc(Comm, "Update Bill set DateAndTime = @DateAndTime,ToPaymentID=@ToPaymentID,PaymentID=@PaymentID, PaymentState = @PaymentState  where  BillID = @BillID", true
                        , pi.db.Param("@DateAndTime", OleDbType.DBTimeStamp, LogDate)
                        , pi.db.Param("@ToPaymentID", OleDbType.Integer, ToPaymentID)
                        , pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID)
                        , pi.db.Param("@PaymentState", OleDbType.Integer, PaymentState)
                        , pi.db.Param("@BillID", OleDbType.BigInt, BillID)
                        );

                    #endregion

                    // The bill count goes up only when IsSell is true, even though this method is
                    // the return path.
                    if (IsSell)
                    {
                        ProgressManager.Student_BillCount(Comm, 1, StudentID);
                    }

                    pi.db.exc(Comm, "Update Bill set ItemsCount=@ItemsCount where BillID = @BillID", true
                        , pi.db.Param("@ItemsCount", OleDbType.Integer, dataCurrent.Rows.Count)
                        , pi.db.Param("@BillID", OleDbType.BigInt, BillID)
                        );


                    // The commit is the single point where the whole return becomes visible.
                    Tran.Commit();

                    return BillItemManger;
                }
                catch (OleDbException Exc)
                {
                    Tran.Rollback();

                    throw Exc;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        #endregion

        #region GetPackage 课程的价格套餐
        /// <summary>
        /// 课程在校区的价格套餐（PackageID、PackageName、UnitPrice，主键 PackageID）：PackageID 0 为课程的标准单价，
        /// 其余为 CoursePrice 中本课程、全部校区（SchoolID 0）或该校区的套餐价
        /// </summary>
        public static DataTable GetPackage(int CourseID, int SchoolID)
        {
            // OleDb binds parameters by position, so CourseID is supplied twice, once for each
            // placeholder. Row PackageID 0 is the course's own name and unit price. The other rows
            // are CoursePrice entries for the course that are either school-wide (SchoolID 0) or
            // specific to the given school.
            DataTable dt = VELLEREN.db.Query("Select 0 as PackageID, CourseName as PackageName, UnitPrice from Course where CourseID = @CourseID" +
                " union all Select CoursePriceID as PackageID, CoursePriceName as PackageName, UnitPrice from CoursePrice where CourseID = @CourseID2 and (SchoolID = 0 or SchoolID = @SchoolID)",
                VELLEREN.db.Param("@CourseID", OleDbType.Integer, CourseID), VELLEREN.db.Param("@CourseID2", OleDbType.Integer, CourseID), VELLEREN.db.Param("@SchoolID", OleDbType.Integer, SchoolID));
            // Setting the key throws if two rows share a PackageID. This happens only if a
            // CoursePriceID of 0 exists beside the course row.
            dt.PrimaryKey = new DataColumn[] { dt.Columns["PackageID"] };
            return dt;
        }
        #endregion

        #region DeleteBill 删除订单
        /// <summary>
        /// 删除订单
        /// </summary>
        /// <param name="BillID">订单号</param>
        public static bool DeleteBillTran(long BillID)
        {
            // The whole delete, including the line rollback, payments and recounts, runs in one
            // transaction so that a failure leaves the bill intact.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = Tran;

                try
                {
                    // The lock call on the bill ID comes first, as in UpdateBillTran.
                    db.TimeLock.CallTimeLock(Comm, BillID, KeyName.BillID);

                    // The indexes follow the SELECT column order. Each value is cast directly, so
                    // a DBNull in any of them throws InvalidCastException.
                    List<object> Old_BillInfo = pi.db.getValues(Comm, "Select StudentID,Payed,PaymentID,BillTypeID,PayCount from Bill where BillID=@BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));

                    int StudentID = (int)Old_BillInfo[0];
                    decimal Payed = (decimal)Old_BillInfo[1];
                    int PaymentID = (int)Old_BillInfo[2];
                    // A BillTypeID of 0 means a return. Any other value means a sale, matching the
                    // 1 or 0 written on insert.
                    bool IsSell = (int)Old_BillInfo[3] == 0 ? false : true;
                    int Old_PayCount = (int)Old_BillInfo[4];

                    // Lines go first: their undo logic reads the BillItem rows and needs the sale
                    // or return flag. The bill row must still exist at this point.
                    DeleteBillItems(Comm, BillID, IsSell);

                    if (IsSell)
                    {
                        // This reverses the +1 made when the sale was inserted. Returns never
                        // counted.
                        ProgressManager.Student_BillCount(Comm, -1, StudentID);
                    }

                    // The payments tied to this bill are removed before the bill row itself.
                    PaymentManager.DeletePayments(Comm, BillID);

                    pi.db.exc(Comm, "Delete from Bill where BillID = @BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));

                    // The student's purse is recounted only after payments and bill are gone, so
                    // the balance no longer includes them.
                    ProgressManager.Recount_StuPurse(Comm, StudentID, swq.AllowNegative);
                    // The coupon call receives 0 and the bill ID, after the bill row is deleted.
                    db.wx_Coupon.UpdateCoupon(Comm, 0, BillID);

                    Tran.Commit();

                    return true;
                }
                catch (OleDbException Exc)
                {
                    Tran.Rollback();

                    throw Exc;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }
        #endregion

        #region BillItemManger
        /// <summary>
        /// Applies the difference between the submitted line table and the stored lines of one
        /// bill, using the caller's transaction command. Sales and returns take separate branches
        /// with their own stock and service side effects. The returned manager carries DataCurrent,
        /// in which new sale lines that were written to BillItem already hold their new
        /// BillItemIDs.
        /// </summary>
        internal static DataFrameworkManager BillItemManger(OleDbCommand Comm, long BillID, DataTable dataCurrent, bool IsSell)
        {
            #region 检查是否同一类型的订单
            // The stored header's type must match IsSell, so a sale's lines can't be processed as
            // a return. Insert callers rely on the header having just been written.
            List<object> Old_BillInfo2 = pi.db.getValues(Comm, "Select BillTypeID from Bill where BillID=@BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));
            int Old_BillTypeID2 = Convert.ToInt16(Old_BillInfo2[0]);
            if (swq.Data.GetBoolean(Old_BillTypeID2) != IsSell)
            {
                ErrorManger.Throw("购买或退货类型不正确。", false);
            }
            #endregion

            // Stored lines are read in BillItemID order and keyed by BillItemID, so
            // FindSourseValue can look up a line's old values by ID.
            DataTable dataSourse = pi.db.getDT(Comm, "Select BillItem.* From BillItem where BillID = @BillID order by BillItemID", false, true, pi.db.Param("@BillID", System.Data.OleDb.OleDbType.BigInt, BillID));
            dataSourse.PrimaryKey = new DataColumn[] { dataSourse.Columns["BillItemID"] };

            // The manager receives the submitted rows, the framework for sales or returns, and the
            // stored rows. After Comparison it is asked for new, updated and deleted rows.
            DataFrameworkManager dfm = new DataFrameworkManager();
            dfm.DataCurrent = dataCurrent;
            if (IsSell)
            {
                dfm.DataFramework = DataFrameworks.BillSellFramework();
            }
            else
            {
                dfm.DataFramework = DataFrameworks.BillOutFramework();
            }
            dfm.dataSourse = dataSourse;
            dfm.Comparison();

            #region IsSell
            if (IsSell)
            {
                #region 新增
                foreach (DataRow dr in dfm.NewRows())
                {
                    int ProductType = (int)dr["ProductType"];

                    // Commodity lines keep the submitted ServiceID. They get no service dates, and
                    // stock is reduced by the sold Amount.
                    if (ProductType == 8)
                    {
                        int ServiceID = (int)dr["ServiceID"];

                        //出库-减少库存
                        VELLEREN.Kernel.BillManager.InsertBillItem(Comm, BillID, (int)dr["ProductID"], (string)dr["ProductName"], (int)dr["ProductType"], swq.Data.GetInt32(dr["QType"], 0), (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], (int)dr["UnitID"], (string)dr["UnitName"], System.Convert.DBNull, System.Convert.DBNull, (int)dr["ServiceID"], (int)dr["KeyID"], System.Convert.DBNull);
                        // Selling 3 units passes -3, lowering the stock entry named by ServiceID.
                        // The new line's ID is not written back for commodity rows.
                        db.Commodity.accStoAmount(Comm, -(decimal)dr["Amount"], ServiceID);
                    }
                    else
                    {
                        #region 插入
                        // For a course line, QType is taken from UnitID instead of the submitted
                        // QType.
                        int QType = swq.Data.GetInt32(dr["QType"], 0);
                        if (ProductType == 1)
                        {
                            QType = (int)dr["UnitID"];
                        }

                        // Non-commodity lines are stored with no ServiceID. The service dates come
                        // from the row's ServiceStart and ServiceEnd.
                        int bid = InsertBillItem(Comm, BillID, (int)dr["ProductID"], (string)dr["ProductName"], (int)dr["ProductType"], QType, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], (int)dr["UnitID"], (string)dr["UnitName"], swq.Data.InputDateTime(dr["ServiceStart"]), swq.Data.InputDateTime(dr["ServiceEnd"]), System.Convert.DBNull, (int)dr["KeyID"], System.Convert.DBNull);

                        if (ProductType == 1)
                        {//课时包要处理继续报名字段
                            // ContinueReg is copied only when DataCurrent has that column and the
                            // row's value is an int. Otherwise the line keeps the -1 set by
                            // InsertBillItem.
                            if (dfm.DataCurrent.Columns.Contains("ContinueReg"))
                            {
                                if (dr["ContinueReg"] is int)
                                {
                                    int ContinueReg = (int)dr["ContinueReg"];
                                    // The values are formatted into the SQL directly. Both are
                                    // ints here: the row value and the new ID.
                                    pi.db.exc(Comm, string.Format("Update BillItem set ContinueReg = {0} where BillItemID = {1}", ContinueReg, bid));
                                }
                            }
                        }

                        // The row's temporary ID, for example 0 or a negative placeholder, locates
                        // the matching DataCurrent row. That row and dr both receive the new
                        // database ID.
                        int dataCurrentID = (int)dr["BillItemID"];
                        DataRow[] dataCurrentDrs = dfm.DataCurrent.Select("BillItemID=" + dataCurrentID);
                        if (dataCurrentDrs != null && dataCurrentDrs.Length != 0)
                        {
                            // Only the first DataCurrent row found with the temporary ID is
                            // updated.
                            dataCurrentDrs[0]["BillItemID"] = bid;//回填
                        }
                        dr["BillItemID"] = bid;//回填
                        #endregion
                    }
                }
                #endregion

                #region 修改
                // Each changed stored line is rewritten with its new price, amount and discount.
                // Extra work depends on the product type.
                foreach (DataRow dr in dfm.UpdateRows())
                {
                    switch ((int)dr["ProductType"])
                    {
                        case 8:
                            // Commodity updates pass DBNull for the service dates, clearing them
                            // on the stored line.
                            int Cid = (int)dr["ServiceID"];
                            decimal srcAmount = (decimal)dfm.FindSourseValue((int)dr["BillItemID"])["Amount"];

                            UpdateBillItem(Comm, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], System.Convert.DBNull, System.Convert.DBNull, (int)dr["BillItemID"]);

                            // Stock moves by the difference only. With an old Amount of 5 and a
                            // new one of 8, -(8 - 5) = -3 is applied. With a new Amount of 2, +3
                            // goes back to stock.
                            if (srcAmount != (decimal)dr["Amount"])
                            {
                                //库存-增量
                                db.Commodity.accStoAmount(Comm, -((decimal)dr["Amount"] - srcAmount), Cid);
                            }
                            break;
                        case 1:
                            // A course line may be edited only if no package was created from it,
                            // or if nothing changed in price, amount and discount, or if the
                            // package has no consumed or returned lessons. In the last case the
                            // package is repriced.
                            bool updated = false;
                            List<object> billItemObj = pi.db.getValues(Comm, "Select ServiceState, UnitPrice, Amount, Discount, ServiceID, ProductName from BillItem where ProductType = 1 and BillItemID=" + (int)dr["BillItemID"]);
                            int oldServiceID = swq.Tools.GetInt(billItemObj[4], 0);
                            string oldProductName = swq.Data.GetString(billItemObj[5], "");
                            // A line counts as processed when its stored ServiceState is 1 and it
                            // has a positive ServiceID, which is the StuCourse ID.
                            if ((int)billItemObj[0] == 1 && oldServiceID > 0)
                            {
                                // When price, amount and discount are all unchanged, the existing
                                // package needs no recalculation and the edit is allowed.
                                if ((decimal)billItemObj[1] == (decimal)dr["UnitPrice"] && (decimal)billItemObj[2] == (decimal)dr["Amount"] && (decimal)billItemObj[3] == (decimal)dr["Discount"])
                                {
                                    updated = true;
                                }
                                else
                                {
                                    List<object> StuCourseObj = pi.db.getValues(Comm, "Select ConsumeLessons,BackLessons from StuCourse where StuCourseID = " + oldServiceID);
                                    decimal ConsumeLessons = (decimal)StuCourseObj[0];
                                    decimal BackLessons = (decimal)StuCourseObj[1];
                                    // A package can be repriced only while both ConsumeLessons and
                                    // BackLessons are exactly 0.
                                    if (ConsumeLessons == 0 && BackLessons == 0)
                                    {
                                        // The package total is unit price times amount plus
                                        // Discount. For example, UnitPrice 200, Amount 10 and
                                        // Discount 50 give 2050.
                                        decimal TotalFee = (decimal)dr["UnitPrice"] * (decimal)dr["Amount"] + (decimal)dr["Discount"];

                                        // The package's unit price and lesson count come from
                                        // GetBillItemUnitPrice for the line's unit and course.
                                        // Only TotalFee is computed here.
                                        VELLEREN.Kernel.StuCourseManager.BillItemUnit unit = VELLEREN.Kernel.StuCourseManager.GetBillItemUnitPrice(Comm, (int)dr["UnitID"], (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], (int)dr["ProductID"]);

                                        pi.db.exc(Comm,"Update StuCourse set UnitPrice=@UnitPrice,Lessons=@Lessons,TotalFee=@TotalFee where StuCourseID=" + oldServiceID, true,
                                            pi.db.Param("@UnitPrice", OleDbType.Decimal, unit.UnitPrice),
                                            pi.db.Param("@Lessons", OleDbType.Decimal, unit.Lessons),
                                            pi.db.Param("@TotalFee", OleDbType.Decimal, TotalFee)
                                            );
                                        // 课时包所属的选班（续报的备用包）也重算，同删除账单
                                        int PackStuClassID = Convert.ToInt32(pi.db.getValue(Comm, "Select StuClassID from StuCourse where StuCourseID = @StuCourseID", true, pi.db.Param("@StuCourseID", OleDbType.Integer, oldServiceID)));
                                        // The package's class figures and its attendance prices
                                        // are recalculated after the new totals are stored.
                                        Kernel.StuCourseManager.Recount_StuClassCourse(Comm, oldServiceID, 0, PackStuClassID);
                                        Kernel.StuCourseManager.Recount_AttendPrice(Comm, oldServiceID);
                                        updated = true;
                                    }
                                }
                            }
                            else
                            {
                                updated = true;
                            }
                            // A processed package with consumed or returned lessons leaves updated
                            // false, and the edit is refused with the course name.
                            if (!updated)
                            {
                                ErrorManger.Throw(string.Format("课程【{0}】已被使用，禁止修改。", oldProductName));
                            }
                            // The stored line is rewritten only after the package checks, with the
                            // submitted service dates.
                            UpdateBillItem(Comm, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], swq.Data.InputDateTime(dr["ServiceStart"]), swq.Data.InputDateTime(dr["ServiceEnd"]), (int)dr["BillItemID"]);
                            break;
                        default:
                            UpdateBillItem(Comm, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], swq.Data.InputDateTime(dr["ServiceStart"]), swq.Data.InputDateTime(dr["ServiceEnd"]), (int)dr["BillItemID"]);
                            break;
                    }

                }
                #endregion

                #region 删除
                // Each removed sale line has its effects reversed before, or together with, the
                // BillItem delete.
                foreach (DataRow dr in dfm.DeleteRows())
                {
                    switch ((int)dr["ProductType"])
                    {
                        // The sold Amount is returned to stock: deleting a line of 4 units adds 4.
                        case 8:
                            int Cid = (int)dr["ServiceID"];

                            //回退库存
                            db.Commodity.accStoAmount(Comm, (decimal)dr["Amount"], Cid);

                            DeleteBillItem(Comm, (int)dr["BillItemID"]);
                            break;
                        case 1:
                            List<object> billItemObj = pi.db.getValues(Comm, "Select ServiceState, UnitPrice, Amount, Discount, ServiceID, ProductName from BillItem where ProductType = 1 and BillItemID=" + (int)dr["BillItemID"]);
                            int ServiceState = (int)billItemObj[0];
                            int StuCourseID = swq.Tools.GetInt(billItemObj[4], 0);
                            string ProductName = swq.Data.GetString(billItemObj[5], "");
                            // A processed course line (state 1) can be deleted only with its
                            // package. The package goes only if no lessons were consumed or
                            // returned.
                            if (ServiceState == 1)
                            {
                                List<object> StuCourseObj = pi.db.getValues(Comm, "Select ConsumeLessons,BackLessons from StuCourse where StuCourseID = " + StuCourseID);
                                decimal ConsumeLessons = (decimal)StuCourseObj[0];
                                decimal BackLessons = (decimal)StuCourseObj[1];
                                if (ConsumeLessons == 0 && BackLessons == 0)
                                {
                                    // 课时包所属的选班（续报的备用包）也重算，同删除账单
                                    int PackStuClassID = Convert.ToInt32(pi.db.getValue(Comm, "Select StuClassID from StuCourse where StuCourseID = @StuCourseID", true, pi.db.Param("@StuCourseID", OleDbType.Integer, StuCourseID)));
                                    pi.db.exc(Comm, "Delete from StuCourse where StuCourseID=" + StuCourseID);
                                    Kernel.StuCourseManager.Recount_StuClassCourse(Comm, StuCourseID, 0, PackStuClassID);
                                    // Class rows that pointed at the deleted package are set to
                                    // StuCourseID 0.
                                    pi.db.exc(Comm, "Update StuClass set StuCourseID=0 where StuCourseID=" + StuCourseID);
                                }
                                else
                                {
                                    ErrorManger.Throw(string.Format("课程【{0}】已被使用，禁止修改。", ProductName));
                                }
                            }
                            // An unprocessed course line skips the package step and goes straight
                            // to constraint cleanup and delete.
                            db.Constraint.DelBillItem(Comm, (int)dr["BillItemID"]);
                            DeleteBillItem(Comm, (int)dr["BillItemID"]);
                            break;
                        case 2:
                            db.Constraint.DelBillItem(Comm, (int)dr["BillItemID"]);
                            DeleteBillItem(Comm, (int)dr["BillItemID"]);
                            //处理收费项目的状态
                            int oldServiceState = (int)dfm.FindSourseValue((int)dr["BillItemID"])["ServiceState"];
                            // The fee line's old state comes from the stored copy. When it was
                            // processed (1), the StuService entry is pointed back at its previous
                            // bill line.
                            if (oldServiceState == 1)
                            {
                                int StuServiceID = (int)dr["ServiceID"];
                                int oldBillItemID = db.StuService.GetLastBillItemID(Comm, StuServiceID);
                                db.StuService.UpdateStuService(Comm, oldBillItemID, StuServiceID);
                            }
                            break;
                        default:
                            // Any other product type gets only constraint cleanup and the line
                            // delete.
                            db.Constraint.DelBillItem(Comm, (int)dr["BillItemID"]);
                            DeleteBillItem(Comm, (int)dr["BillItemID"]);
                            break;
                    }

                }
                #endregion
            }
            #endregion

            #region IsNotSell
            else
            {
                #region 退货处理
                // Each new return line must reference the sold line through SellID. A missing or
                // non-positive SellID aborts with a plain Exception.
                foreach (DataRow dr in dfm.NewRows())
                {
                    int fk = swq.Data.GetInt32(dr["SellID"], 0);

                    if (fk <= 0)
                    {
                        throw new Exception("退货数据集异常，SellID不能为空！");
                    }

                    if ((int)dr["ProductType"] == 8)
                    {

                        int ServiceID = (int)dr["ServiceID"];
                        // Return lines are stored with QType -1, KeyID 0 and SellID set to the
                        // sold line. Only commodities keep a ServiceID.
                        int bid = InsertBillItem(Comm, BillID, (int)dr["ProductID"], (string)dr["ProductName"], (int)dr["ProductType"], -1, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], (int)dr["UnitID"], (string)dr["UnitName"], System.Convert.DBNull, System.Convert.DBNull, (int)dr["ServiceID"], 0, fk);

                        //入库-增加库存
                        db.Commodity.accStoAmount(Comm, (decimal)dr["Amount"], ServiceID);

                        // The sold line referenced by SellID gets ServiceState -1 once the return
                        // line exists.
                        ProgressManager.BillItem_Edit_ServiceState(Comm, -1, fk);
                    }
                    else
                    {
                        // Non-commodity return lines carry no ServiceID and no dates, and cause no
                        // stock change.
                        int bid = InsertBillItem(Comm, BillID, (int)dr["ProductID"], (string)dr["ProductName"], (int)dr["ProductType"], -1, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], (int)dr["UnitID"], (string)dr["UnitName"], System.Convert.DBNull, System.Convert.DBNull, System.Convert.DBNull, 0, fk);

                        ProgressManager.BillItem_Edit_ServiceState(Comm, -1, fk);
                    }
                }


                // Return edits use the overload without dates, so the stored service dates are not
                // touched.
                foreach (DataRow dr in dfm.UpdateRows())
                {
                    if ((int)dr["ProductType"] == 8)
                    {
                        int Cid = (int)dr["ServiceID"];
                        decimal srcAmount = (decimal)dfm.FindSourseValue((int)dr["BillItemID"])["Amount"];

                        UpdateBillItem(Comm, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], (int)dr["BillItemID"]);

                        // For a return the stock moves the opposite way to a sale. An old returned
                        // Amount of 2 and a new one of 5 add +3 to stock.
                        if (srcAmount != (decimal)dr["Amount"])
                        {
                            //库存+增量
                            db.Commodity.accStoAmount(Comm, (decimal)dr["Amount"] - srcAmount, Cid);
                        }
                    }
                    else
                    {
                        UpdateBillItem(Comm, (decimal)dr["UnitPrice"], (decimal)dr["Amount"], (decimal)dr["Discount"], (int)dr["BillItemID"]);
                    }
                }

                // Removing a return line needs a valid SellID, so that the sold line's state can
                // be reset.
                foreach (DataRow dr in dfm.DeleteRows())
                {
                    int fk = swq.Data.GetInt32(dr["SellID"], 0);

                    if (fk <= 0)
                    {
                        throw new Exception("退货数据集异常，SellID不能为空！");
                    }

                    // The return line is deleted before its side effects. The row still holds
                    // Amount, ServiceID and SellID for the steps below.
                    DeleteBillItem(Comm, (int)dr["BillItemID"]);

                    if ((int)dr["ProductType"] == 8)
                    {
                        int Cid = (int)dr["ServiceID"];

                        //入库-减少库存
                        db.Commodity.accStoAmount(Comm, -(decimal)dr["Amount"], Cid);
                        // Goods that came back into stock are taken out again, and the sold line's
                        // state goes back to 0, so it can be returned again.
                        ProgressManager.BillItem_Edit_ServiceState(Comm, 0, fk);//退货项目
                    }
                    else
                    {
                        //退掉退款的服务的计次
                        ProgressManager.BillItem_Edit_ServiceState(Comm, 0, fk);//退货项目

                        // For non-commodity returns, constraint cleanup runs after the line is
                        // already deleted.
                        db.Constraint.DelBillItem(Comm, (int)dr["BillItemID"]);
                    }
                }
                #endregion
            }
            #endregion

            return dfm;
        }

        /// <summary>
        /// Writes one BillItem row with the given command and returns its new ID. ContinueReg
        /// always starts at -1. ServiceState starts at 0 except in the commodity case below.
        /// </summary>
        internal static Int32 InsertBillItem(OleDbCommand Comm, long BillID, Int32 ProductID, String ProductName, Int32 ProductType, Int32 QType, Decimal UnitPrice, Decimal Amount, Decimal Discount, Int32 UnitID, String UnitName, Object ServiceStart, Object ServiceEnd, Object ServiceID, Object KeyID, Object SellID)
        {
            Comm.CommandText = "Insert into BillItem( BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, Discount, UnitID, UnitName, ServiceStart, ServiceEnd, ServiceID, KeyID, SellID, ContinueReg, ServiceState)"
                               + "values( @BillID, @ProductID, @ProductName, @ProductType, @QType, @UnitPrice, @Amount, @Discount, @UnitID, @UnitName, @ServiceStart, @ServiceEnd, @ServiceID, @KeyID, @SellID, @ContinueReg, @ServiceState)";

            Comm.Parameters.Clear();

            Comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
            Comm.Parameters.Add("@ProductID", OleDbType.Integer).Value = ProductID;
            Comm.Parameters.Add("@ProductName", OleDbType.VarChar, 50).Value = ProductName;
            Comm.Parameters.Add("@ProductType", OleDbType.Integer).Value = ProductType;
            Comm.Parameters.Add("@QType", OleDbType.Integer).Value = QType;
            Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
            Comm.Parameters.Add("@Amount", OleDbType.Decimal).Value = Amount;
            Comm.Parameters.Add("@Discount", OleDbType.Currency).Value = Discount;
            Comm.Parameters.Add("@UnitID", OleDbType.Integer).Value = UnitID;
            Comm.Parameters.Add("@UnitName", OleDbType.VarChar, 50).Value = UnitName;
            // A DateTime start or end is passed as its string form. Any other value, such as
            // DBNull or a string, is passed as is.
            Comm.Parameters.Add("@ServiceStart", OleDbType.DBTimeStamp).Value = (ServiceStart is DateTime) ? ServiceStart.ToString() : ServiceStart;
            Comm.Parameters.Add("@ServiceEnd", OleDbType.DBTimeStamp).Value = (ServiceEnd is DateTime) ? ServiceEnd.ToString() : ServiceEnd;
            Comm.Parameters.Add("@ServiceID", OleDbType.Integer).Value = ServiceID;
            Comm.Parameters.Add("@KeyID", OleDbType.Integer).Value = KeyID;
            Comm.Parameters.Add("@SellID", OleDbType.Integer).Value = SellID;
            Comm.Parameters.Add("@ContinueReg", OleDbType.Integer).Value = -1;

            int ConfigSet = 0;
            // DBNull is a single shared instance, so the reference comparison matches exactly when
            // the caller passed System.Convert.DBNull as SellID. This is true for sales and false
            // for returns.
            if (ProductType == 8 && SellID == System.Convert.DBNull)
            {
                // New commodity sale lines start with ServiceState 1 when the CommodityGiveState
                // setting is positive, and 0 otherwise.
                ConfigSet = swq.CommodityGiveState > 0 ? 1 : 0;
            }
            Comm.Parameters.Add("@ServiceState", OleDbType.Integer).Value = ConfigSet;

            Comm.ExecuteNonQuery();

            // The new line's ID is read back as the identity generated by this connection's last
            // insert, so inserts made on other connections do not affect it.
            Comm.CommandText = "Select @@IDENTITY";
            Comm.Parameters.Clear();
            return System.Convert.ToInt32(Comm.ExecuteScalar());
        }

        /// <summary>
        /// Rewrites price, amount, discount and both service dates of one line. The dates are
        /// passed as given, so DBNull clears them.
        /// </summary>
        internal static bool UpdateBillItem(OleDbCommand Comm, Decimal UnitPrice, Decimal Amount, Decimal Discount, Object ServiceStart, Object ServiceEnd, Int32 BillItemID)
        {
            Comm.CommandText = "Update BillItem set  UnitPrice = @UnitPrice, Amount = @Amount, Discount = @Discount, ServiceStart = @ServiceStart, ServiceEnd = @ServiceEnd where  BillItemID = @BillItemID";

            Comm.Parameters.Clear();
            Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
            Comm.Parameters.Add("@Amount", OleDbType.Decimal).Value = Amount;
            Comm.Parameters.Add("@Discount", OleDbType.Currency).Value = Discount;
            Comm.Parameters.Add("@ServiceStart", OleDbType.DBTimeStamp).Value = ServiceStart;
            Comm.Parameters.Add("@ServiceEnd", OleDbType.DBTimeStamp).Value = ServiceEnd;
            Comm.Parameters.Add("@BillItemID", OleDbType.Integer).Value = BillItemID;

            Comm.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Rewrites only price, amount and discount, leaving the service dates untouched. Return
        /// edits use this overload.
        /// </summary>
        internal static bool UpdateBillItem(OleDbCommand Comm, Decimal UnitPrice, Decimal Amount, Decimal Discount, Int32 BillItemID)
        {
            Comm.CommandText = "Update BillItem set  UnitPrice = @UnitPrice, Amount = @Amount, Discount = @Discount where  BillItemID = @BillItemID";

            Comm.Parameters.Clear();
            Comm.Parameters.Add("@UnitPrice", OleDbType.Currency).Value = UnitPrice;
            Comm.Parameters.Add("@Amount", OleDbType.Decimal).Value = Amount;
            Comm.Parameters.Add("@Discount", OleDbType.Currency).Value = Discount;
            Comm.Parameters.Add("@BillItemID", OleDbType.Integer).Value = BillItemID;

            Comm.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Removes one line and its Cake rows. The parameter is added once and serves both
        /// statements, which bind the same single placeholder.
        /// </summary>
        internal static bool DeleteBillItem(OleDbCommand Comm, Int32 BillItemID)
        {
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@BillItemID", OleDbType.Integer).Value = BillItemID;

            Comm.CommandText = "Delete from BillItem where  BillItemID = @BillItemID";
            Comm.ExecuteNonQuery();

            Comm.CommandText = "Delete from Cake where  BillItemID = @BillItemID";
            Comm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Undoes and removes every line of a bill. It works from a snapshot read first: constraint
        /// cleanup, then Cake and BillItem deletes, then per-line reversal of stock, package and
        /// service state.
        /// </summary>
        internal static bool DeleteBillItems(OleDbCommand Comm, long BillID, bool IsSell)
        {
            // All lines are loaded into a DataTable before anything is deleted, so the reversal
            // pass can still read their values afterwards.
            Comm.CommandText = "Select BillItem.BillItemID,BillItem.UnitPrice,BillItem.Amount,BillItem.Discount,BillItem.ServiceID,BillItem.SellID,BillItem.ProductType,BillItem.ServiceState,BillItem.UnitID,BillItem.UnitName,BillItem.ServiceID,BillItem.ProductName from BillItem where BillItem.BillID = @BillID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
            OleDbDataAdapter odda = new OleDbDataAdapter();
            odda.SelectCommand = Comm;
            DataSet ds = new DataSet();
            odda.Fill(ds);

            DataTable dt = ds.Tables[0];

            //被删除的项
            foreach (DataRow dr in dt.Rows)
            {
                // ProductType is cast straight to the enum. A value with no named member reaches
                // the default case and is refused there.
                ProductType pt = (ProductType)dr["ProductType"];
                int BillItemID = (int)dr["BillItemID"];

                switch (pt)
                {
                    // Commodity lines need no constraint cleanup. Their stock is handled after the
                    // deletes.
                    case ProductType.商品:
                        break;
                    case ProductType.课程:
                        db.Constraint.DelBillItem(Comm, BillItemID);
                        break;
                    case ProductType.收费项:
                        db.Constraint.DelBillItem(Comm, BillItemID);
                        break;
                    default:
                        ErrorManger.Throw("不存在的产品类型。");
                        break;
                }
            }

            //删除明细
            Comm.Parameters.Clear();
            // The parameter is added once without a value. Each pass of the loop sets it to the
            // next line's ID before its Cake delete.
            Comm.Parameters.Add("@BillItemID", OleDbType.Integer);

            foreach (DataRow dr in dt.Rows)
            {
                Comm.Parameters[0].Value = (int)dr["BillItemID"];
                pi.db.exc(Comm, "Delete from Cake where  BillItemID = @BillItemID", false);
            }

            // All BillItem rows of the bill are removed in one statement, after their Cake rows.
            pi.db.exc(Comm, "Delete from BillItem where  BillID = @BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));


            // This second pass reverses each deleted line's effects, using the values captured
            // before the delete.
            foreach (DataRow dr in dt.Rows)
            {
                ProductType pt = (ProductType)dr["ProductType"];
                int ServiceState = (int)dr["ServiceState"];
                decimal Amount = (decimal)dr["Amount"];
                int ServiceID = swq.Data.GetInt32(dr["ServiceID"], 0);
                int SellID = swq.Data.GetInt32(dr["SellID"], 0);

                switch (pt)
                {
                    case ProductType.商品:
                        //处理发放数量的回退
                        if (IsSell)
                        {
                            // Deleting a sale returns the sold Amount to stock. Deleting a return
                            // removes the returned Amount again and resets the sold line's state
                            // to 0.
                            db.Commodity.accStoAmount(Comm, Amount, ServiceID);
                        }
                        else
                        {
                            if (SellID <= 0)
                            {
                                throw new Exception("退货数据集异常，SellID不能为空！");
                            }

                            db.Commodity.accStoAmount(Comm, -Amount, ServiceID);
                            ProgressManager.BillItem_Edit_ServiceState(Comm, 0, SellID);
                        }
                        break;
                    // A course return resets its sold line. A processed course sale or return then
                    // also removes its package, as long as no lessons were consumed or returned.
                    case ProductType.课程:
                        if (!IsSell)
                        {
                            if (SellID <= 0)
                            {
                                throw new Exception("退货数据集异常，SellID不能为空！");
                            }

                            ProgressManager.BillItem_Edit_ServiceState(Comm, 0, SellID);
                        }

                        if (ServiceState == 1)//已处理
                        {
                            int QType = (int)dr["UnitID"];
                            int ServiceId = (int)dr["ServiceID"];

                            List<object> StuCourseObj = pi.db.getValues(Comm, "Select ConsumeLessons,BackLessons,StuClassID from StuCourse where StuCourseID = " + ServiceId);
                            decimal ConsumeLessons = (decimal)StuCourseObj[0];
                            decimal BackLessons = (decimal)StuCourseObj[1];
                            int StuClassID = (int)StuCourseObj[2];
                            // The package, its class recount and the class link go together. Used
                            // packages stop the whole delete with the course name.
                            if (ConsumeLessons == 0 && BackLessons == 0)
                            {
                                pi.db.exc(Comm, "Delete from StuCourse where StuCourseID=" + ServiceId);
                                Kernel.StuCourseManager.Recount_StuClassCourse(Comm, ServiceId, 0, StuClassID);
                                pi.db.exc(Comm, "Update StuClass set StuCourseID=0 where StuCourseID=" + ServiceId);
                            }
                            else
                            {
                                ErrorManger.Throw(string.Format("课程【{0}】已被使用，禁止修改。", dr["ProductName"]));
                            }
                        }
                        break;
                    // A fee return resets its sold line. A processed fee line then points its
                    // StuService back to the bill line before this one.
                    case ProductType.收费项:
                        if (!IsSell)
                        {
                            if (SellID <= 0)
                            {
                                throw new Exception("退货数据集异常，SellID不能为空！");
                            }

                            ProgressManager.BillItem_Edit_ServiceState(Comm, 0, SellID);
                        }

                        if ((int)dr["ServiceState"] == 1)//已处理
                        {
                            object StuServiceID = dr["ServiceID"];
                            int BillItemID = (int)dr["BillItemID"];
                            // The StuService entry is updated only when ServiceID holds an int. A
                            // DBNull ServiceID skips it.
                            if (StuServiceID is int)
                            {
                                int oldBillItemID = db.StuService.GetLastBillItemID(Comm, (int)StuServiceID, BillItemID);
                                db.StuService.UpdateStuService(Comm, oldBillItemID, (int)StuServiceID);
                            }
                        }
                        break;
                    default:
                        ErrorManger.Throw("不存在的产品类型。");
                        break;
                }
            }

            return true;
        }
        #endregion

        #region 生成订单号
        /// <summary>
        /// 生成订单号
        /// </summary>
        /// <returns>订单号</returns>
        public static long CreateBillID()
        {
            // The day as a yyyyMMdd int and the same day followed by six zeros are passed to
            // GetMaxBillID. The new ID is its result plus 1.
            return db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1;
        }
        #endregion

        #region ExpiryDateAdd 根据中文日期相加
        /// <summary>
        /// 根据中文日期相加
        /// </summary>
        /// <param name="StartDate">起始日期</param>
        /// <param name="Amount">添加量</param>
        /// <param name="UnitName">数量单位</param>
        /// <returns>过期日期</returns>
        public static string GetExpiryDate(object StartDate, string UnitName, int Amount)
        {
            // The 学期 unit has no fixed length, so no expiry date is produced. Null also comes back
            // when StartDate is not a DateTime.
            if (UnitName == "学期") return null;

            if (StartDate is DateTime)
            {
                DateTime dateTime = (DateTime)StartDate;
                // A unit name not listed here leaves the date unchanged, so the start date itself
                // is returned.
                switch (UnitName)
                {
                    case "天":
                        dateTime = dateTime.AddDays(Amount);
                        break;
                    case "周":
                        // One 周 is seven days: Amount 3 adds 21 days.
                        dateTime = dateTime.AddDays(7 * Amount);
                        break;
                    case "月":
                        // AddMonths clamps to the month's end. A start on the 31st plus one 月
                        // lands on the last day of a shorter month.
                        dateTime = dateTime.AddMonths(Amount);
                        break;
                    case "季":
                        // One 季 is three months: Amount 2 adds 6 months.
                        dateTime = dateTime.AddMonths(3 * Amount);
                        break;
                    case "年":
                        dateTime = dateTime.AddYears(Amount);
                        break;
                }
                // The result is the date's string in the current culture, not a DateTime.
                return dateTime.ToString();
            }
            else return null;
        }
        #endregion

        #region GetUnitPrice 自动分摊单价
        /// <summary>
        /// Splits a total price into a unit price rounded up to the cent and reports the excess
        /// over the total. An Amount of 0 throws DivideByZeroException.
        /// </summary>
        public static autoUnitPrice GetUnitPrice(Decimal AllPrice, Decimal Amount)
        {
            autoUnitPrice val = new autoUnitPrice();

            decimal Fav = 0;
            decimal New = AllPrice / Amount;

            // Math.Round may round down, so a cent is added whenever the rounded value is below
            // the exact one. For AllPrice 100 and Amount 3, 33.333… becomes 33.33 and then 33.34.
            decimal NewRound = Math.Round(New, 2);
            if (NewRound < New)
            {
                NewRound += 0.01M;
            }

            // Continuing the example, 33.34 × 3 = 100.02, which is above the total of 100.
            decimal NewTotal = NewRound * Amount;

            // The overshoot becomes Fav: 100.02 - 100 gives 0.02. An exact split such as 90 over 3
            // gives 30 and a Fav of 0.
            if (AllPrice < NewTotal)
            {
                Fav = NewTotal - AllPrice;
            }

            val.NewUnitPrice = NewRound;
            val.Fav = Fav;

            return val;
        }
        /// <summary>
        /// Result holder for GetUnitPrice: the rounded-up unit price and the cent overshoot it
        /// causes.
        /// </summary>
        public class autoUnitPrice
        {
            public Decimal NewUnitPrice = 0;
            public Decimal Fav = 0;
        }
        #endregion

        #region 课程指定单价
        /// <summary>
        /// 按数量取课程单价，未设置时取课程单价
        /// </summary>
        /// <param name="CourseID">课程ID</param>
        /// <param name="SchoolID">校区ID</param>
        /// <param name="Amount">数量</param>
        /// <returns>单价</returns>
        public static decimal GetMorePrice(int CourseID, int SchoolID, decimal Amount)
        {
            // Result stays 0 when no tier matches, which triggers the fallback to the course's own
            // price at the end.
            decimal Result = 0;
            DataRow Course = null;
            // The cached course table is tried first. Only when it has no row for the ID is the
            // course loaded from the database.
            DataRow[] CourseRows = swq.Cache.GetCourse().Select("CourseID = " + CourseID);
            if (CourseRows.Length == 0)
            {
                Course = db.Course.GetCourse(CourseID).Rows[0];
            }
            else
            {
                Course = CourseRows[0];
            }

            if (Course != null)
            {
                //课程单价
                decimal CourseUnitPrice = (decimal)Course["UnitPrice"];

                //课程多价
                DataTable CoursePrice = swq.Cache.GetCoursePrice();
                if (CoursePrice != null)
                {
                    // Only unnamed price rows count as quantity tiers. School-wide tiers (SchoolID
                    // 0) are read first, and a later matching row overwrites an earlier one.
                    DataRow[] PriceRows = CoursePrice.Select("(CoursePriceName = '' or CoursePriceName is null) and CourseID = " + CourseID + " and SchoolID = 0");
                    foreach (DataRow dr in PriceRows)
                    {
                        decimal StartAmount = (decimal)dr["StartAmount"];
                        decimal EndAmount = (decimal)dr["EndAmount"];

                        // An EndAmount of 0 means the tier has no upper bound. With tiers 1–10 at
                        // 50 and 11–0 at 45, an Amount of 12 picks 45.
                        if (Amount >= StartAmount && (Amount <= EndAmount || EndAmount == 0))
                        {
                            Result = (decimal)dr["UnitPrice"];
                        }
                    }

                    // Tiers for the given school are checked after the school-wide ones, so a
                    // match here wins. A school tier 10–20 at 40 would turn the 45 above into 40.
                    if (SchoolID > 0)
                    {
                        PriceRows = CoursePrice.Select("(CoursePriceName = '' or CoursePriceName is null) and CourseID = " + CourseID + " and SchoolID = " + SchoolID);
                        foreach (DataRow dr in PriceRows)
                        {
                            decimal StartAmount = (decimal)dr["StartAmount"];
                            decimal EndAmount = (decimal)dr["EndAmount"];

                            if (Amount >= StartAmount && (Amount <= EndAmount || EndAmount == 0))
                            {
                                Result = (decimal)dr["UnitPrice"];
                            }
                        }
                    }
                }

                // A matched tier with a UnitPrice of 0 can't be told apart from no match, so it
                // also falls back to the course price.
                if (Result == 0)
                {
                    Result = CourseUnitPrice;
                }
            }

            return Result;
        }
        #endregion
    }
}
