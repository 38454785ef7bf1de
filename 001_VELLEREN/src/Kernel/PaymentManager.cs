/*
 * Records, edits and deletes rows of the Payment table over OLE DB, keeping linked rows, student
 * balances and bills in step. The public methods ending in Tran each open a connection and
 * transaction, run the internal helpers on one shared command, and commit. The internal methods
 * take an existing command, so callers can combine them inside their own transaction. Write paths
 * finish with ProgressManager recounts of the student's purse, credit expiry or bill. A payment
 * may point at a partner row through RelaPaymentID: updates give the partner the opposite amount,
 * and deletes remove both sides.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// Holds no instance state; every member is static, and all database work goes through the
    /// OleDbCommand each method creates or receives.
    /// </summary>
    public class PaymentManager
    {
        /// <summary>
        /// Static initializers run once, when the class is first used, so later changes to
        /// db.ConnectionString are not seen by the Tran methods that open connections with this
        /// value.
        /// </summary>
        private static string connectionString = db.ConnectionString;
        /// <summary>
        /// Applied as CommandTimeout on every transaction command created here, so a long recount
        /// or insert fails after this many seconds rather than waiting.
        /// </summary>
        private static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// Changes amount, date and posting school of one payment inside the caller's transaction.
        /// Comm must already carry a connection and transaction, because its CommandText and
        /// Parameters are overwritten at each step.
        /// </summary>
        internal static bool UpdatePayment(System.Data.OleDb.OleDbCommand Comm, decimal PayMoney, string DateAndTime, int PostSchoolID, string PostSchoolName, bool editLock, int PaymentID)
        {
            // Columns come back in the order of the select list, so the casts below rely on row[0]
            // to row[4] matching that order.
            List<object> row = pi.db.getValues(Comm, "Select PaymentTypeID,StudentID,PayMoney,LockState,RelaPaymentID from Payment where PaymentID=@PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });

            int PaymentTypeID = (int)row[0];
            int StudentID = (int)row[1];
            decimal PayMoneyOld = (decimal)row[2];
            int LockState = (int)row[3];
            int RelaPaymentID = (int)row[4];

            // A changed amount is refused when LockState is 0 and the caller did not pass
            // editLock. Rewriting the same amount, or changing only the date or school, goes
            // through whatever the lock state is.
            if (PayMoneyOld != PayMoney && !editLock && LockState == 0)
            {
                Exception ex = new Exception("业务帐单已被锁定，不能修改金额！");
                // The "Send" = false entry travels with the exception in its Data dictionary, so
                // code that catches it can read that flag.
                ex.Data.Add("Send", false);
                throw ex;
            }

            Comm.CommandText = "Update Payment set  PayMoney = @PayMoney, DateAndTime = @DateAndTime, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName where  PaymentID = @PaymentID";
            // Parameters are cleared before each new statement because OLE DB binds them by
            // position, so leftovers from the previous query would shift the values.
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@PayMoney", OleDbType.Currency).Value = PayMoney;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
            Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
            Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
            Comm.ExecuteNonQuery();

            // The partner row receives the negated amount. For example, if this row is set to 200,
            // the row named by RelaPaymentID becomes -200, so the pair still sums to zero.
            if (RelaPaymentID > 0)
            {
                //同时变更多得记录
                Comm.CommandText = "Update Payment set  PayMoney = @PayMoney, DateAndTime = @DateAndTime, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName where  PaymentID = @RelaPaymentID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@PayMoney", OleDbType.Currency).Value = -PayMoney;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
                Comm.Parameters.Add("@RelaPaymentID", OleDbType.Integer).Value = RelaPaymentID;
                Comm.ExecuteNonQuery();
            }

            // The purse recount runs after both updates, so it reads the amounts already written
            // in this transaction.
            ProgressManager.Recount_StuPurse(Comm, StudentID, swq.AllowNegative);
            return true;
        }

        /// <summary>
        /// Variant of the update that leaves the posting school alone and can also replace Remark.
        /// PaymentID 0 returns false before any query is sent.
        /// </summary>
        internal static bool UpdatePayment(System.Data.OleDb.OleDbCommand Comm, decimal PayMoney, string DateAndTime, string Remark, bool editLock, int PaymentID)
        {
            if (PaymentID == 0)
                return false;

            List<object> row = pi.db.getValues(Comm, "Select PaymentTypeID,StudentID,PayMoney,LockState,RelaPaymentID from Payment where PaymentID=@PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });

            int PaymentTypeID = (int)row[0];
            int StudentID = (int)row[1];
            decimal PayMoneyOld = (decimal)row[2];
            int LockState = (int)row[3];
            int RelaPaymentID = (int)row[4];

            if (PayMoneyOld != PayMoney && !editLock && LockState == 0)
            {
                Exception ex = new Exception("业务帐单已被锁定，不能修改金额！");
                ex.Data.Add("Send", false);
                throw ex;
            }

            // An empty or null Remark keeps the stored remark; only a non-empty one overwrites it.
            if (string.IsNullOrEmpty(Remark))
            {
                Comm.CommandText = "Update Payment set  PayMoney = @PayMoney, DateAndTime = @DateAndTime where  PaymentID = @PaymentID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@PayMoney", OleDbType.Currency).Value = PayMoney;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
                Comm.ExecuteNonQuery();
            }
            else
            {
                Comm.CommandText = "Update Payment set  PayMoney = @PayMoney, DateAndTime = @DateAndTime, Remark = @Remark where  PaymentID = @PaymentID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@PayMoney", OleDbType.Currency).Value = PayMoney;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@Remark", OleDbType.VarChar).Value = Remark;
                Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
                Comm.ExecuteNonQuery();
            }

            // The partner row is given only the negated amount and the date; its remark is left
            // unchanged.
            if (RelaPaymentID > 0)
            {
                //同时变更多得记录
                Comm.CommandText = "Update Payment set  PayMoney = @PayMoney, DateAndTime = @DateAndTime where  PaymentID = @RelaPaymentID";
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@PayMoney", OleDbType.Currency).Value = -PayMoney;
                Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                Comm.Parameters.Add("@RelaPaymentID", OleDbType.Integer).Value = RelaPaymentID;
                Comm.ExecuteNonQuery();
            }

            ProgressManager.Recount_StuPurse(Comm, StudentID, swq.AllowNegative);
            return true;
        }

        #region InsertPayment
        /// <summary>
        /// Inserts one Payment row and returns its new PaymentID. Before the insert, every existing
        /// payment of the student is set to LockState 0.
        /// </summary>
        internal static int InsertPayment(System.Data.OleDb.OleDbCommand Comm, int StudentID, string StudentName, int PaymentTypeID, string PaymentTypeName
                                    , int PayMethodID, string PayMethodName, decimal PayMoney, string DateAndTime
                                    , string Remark, object CreditExpiration, int PostSchoolID, string PostSchoolName, int UserID
                                    , string TrueName, int RelaPaymentID, long BillID, PaymentCreateType CreateType = PaymentCreateType.默认)
        {
            pi.db.exc(Comm, "Update Payment set LockState = 0 where StudentID = @StudentID", true,
                new OleDbParameter[] { pi.db.Param("@StudentID", OleDbType.Integer, StudentID) });

            //上课校区流水
            int SchoolSerialID = 0;
            // Only payment types 1 and 2 receive a per-school serial number; other types are
            // stored with SchoolSerialID 0.
            if (PaymentTypeID == 1 || PaymentTypeID == 2)
            {
                SchoolSerialID = pi.db.getInt(Comm, "Select Max(SchoolSerialID) from Payment where PostSchoolID = @PostSchoolID", true,
                    new OleDbParameter[] { pi.db.Param("@PostSchoolID", OleDbType.Integer, PostSchoolID) });
                if (SchoolSerialID == 0)
                {
                    // With no earlier serial for the school, numbering starts at the school id
                    // followed by six digits. For PostSchoolID 12, "12" + "000000" parses to
                    // 12000000, plus 1 gives 12000001; the next such payment then gets 12000002.
                    SchoolSerialID = int.Parse(PostSchoolID.ToString() + "000000") + 1;
                }
                else
                {
                    SchoolSerialID = SchoolSerialID + 1;
                }
            }

            Comm.CommandText = "Insert into Payment(" +
                " StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime" +
                ", Remark, CreditExpiration, PostSchoolID, PostSchoolName, UserID, TrueName, RelaPaymentID, BillID" +
                ", CreateType, SchoolSerialID, InsertTime" +
                ")values(" +
                " @StudentID, @StudentName, @PaymentTypeID, @PaymentTypeName, @PayMethodID, @PayMethodName, @PayMoney, @DateAndTime" +
                ", @Remark, @CreditExpiration, @PostSchoolID, @PostSchoolName, @UserID, @TrueName, @RelaPaymentID, @BillID" +
                ", @CreateType, @SchoolSerialID, @InsertTime" +
                ")";

            Comm.Parameters.Clear();
            Comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
            Comm.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = StudentName;
            Comm.Parameters.Add("@PaymentTypeID", OleDbType.Integer).Value = PaymentTypeID;
            Comm.Parameters.Add("@PaymentTypeName", OleDbType.VarChar, 50).Value = PaymentTypeName;
            Comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
            Comm.Parameters.Add("@PayMethodName", OleDbType.VarChar, 50).Value = PayMethodName;
            Comm.Parameters.Add("@PayMoney", OleDbType.Currency).Value = PayMoney;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            // CreditExpiration is an object so callers can pass either a date string or
            // DBNull.Value; it is bound as-is to a timestamp parameter.
            Comm.Parameters.Add("@CreditExpiration", OleDbType.DBTimeStamp).Value = CreditExpiration;
            Comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
            Comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
            Comm.Parameters.Add("@RelaPaymentID", OleDbType.Integer).Value = RelaPaymentID;
            Comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
            Comm.Parameters.Add("@CreateType", OleDbType.Integer).Value = (int)CreateType;
            Comm.Parameters.Add("@SchoolSerialID", OleDbType.Integer).Value = SchoolSerialID;
            // InsertTime takes the program's own cDateTime.Now as text, not a database clock.
            Comm.Parameters.Add("@InsertTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();

            Comm.ExecuteNonQuery();

            // The identity generated by this connection is taken as the id of the row just
            // inserted on this transaction.
            Comm.CommandText = "Select @@IDENTITY";
            Comm.Parameters.Clear();
            int PaymentID = System.Convert.ToInt32(Comm.ExecuteScalar());

            // The student's credit expiry is recounted only for type 3 rows whose expiration was
            // passed as a string. The purse-payment overload always passes DBNull.Value and so
            // never reaches this.
            if (PaymentTypeID == 3 && CreditExpiration is string)
            {
                ProgressManager.Recount_StuCreditExpiration(Comm, StudentID);
            }

            ProgressManager.Recount_StuPurse(Comm, StudentID, swq.AllowNegative);

            return PaymentID;
        }

        /// <summary>
        /// Records a sale or refund through the student's purse and returns two ids as strings: [0]
        /// is any automatic recharge row (or "0"), [1] is the purse charge or refund row.
        /// </summary>
        public static string[] InsertPayment(System.Data.OleDb.OleDbCommand Comm, int StudentID, string StudentName, bool autoRech, bool IsSell
                                    , int PayMethodID, string PayMethodName, decimal availableMoney, decimal Payed, string DateAndTime
                                    , string Remark, int PostSchoolID, string PostSchoolName, int UserID
                                    , string TrueName, long BillID, PaymentCreateType CreateType)
        {
            int rechargeID = 0;

            // For a sale without auto-recharge, the purse must cover the amount. For example, an
            // availableMoney of 80 against a Payed of 100 throws, and nothing is inserted.
            if (IsSell)
            {
                if (!autoRech)
                {
                    if (availableMoney < Payed)
                    {
                        Exception ex = new Exception("金额不足，请先充值。");
                        ex.Data.Add("Send", false);
                        throw ex;
                    }
                }
                else
                {
                    // With auto-recharge, a type 1 top-up of exactly Payed is inserted first, so
                    // the purse charge that follows is balanced by it.
                    rechargeID = InsertPayment(Comm, StudentID, StudentName, 1, "交费", PayMethodID, PayMethodName, Payed, DateAndTime
                        , Remark + "充值", DBNull.Value, PostSchoolID, PostSchoolName, UserID, TrueName, 0, BillID, CreateType);
                }
            }

            int chargeID = 0;
            int purseMethodID = 2;
            string purseMethodName = "钱包";
            // The pay method with id 2 is always used for the purse side. Its display name is
            // looked up from the cached pay-method table, and the literal default is kept when no
            // row with that key is found.
            DataRow methodRow = swq.Cache.GetPayMethod().Rows.Find(purseMethodID);
            if (methodRow != null)
            {
                purseMethodName = (string)methodRow["PayMethodName"];
            }

            if (IsSell)
            {
                // Inside this branch IsSell is true, so the amount is -Payed. The charge row
                // carries rechargeID as its RelaPaymentID, and its remark names that id, tying the
                // two rows together for later updates and deletes.
                chargeID = InsertPayment(Comm, StudentID, StudentName, 5, "业务扣费", purseMethodID, purseMethodName, IsSell ? -Payed : Payed, DateAndTime
                    , Remark + "扣费" + (rechargeID > 0 ? "_关联：" + rechargeID : ""), DBNull.Value, PostSchoolID, PostSchoolName, UserID, TrueName, rechargeID, BillID, CreateType);
            }
            else
            {
                // Refunds are stored as type 6 with the positive amount and no related row.
                chargeID = InsertPayment(Comm, StudentID, StudentName, 6, "业务退费", purseMethodID, purseMethodName, IsSell ? -Payed : Payed, DateAndTime
                    , Remark + "扣费", DBNull.Value, PostSchoolID, PostSchoolName, UserID, TrueName, 0, BillID, CreateType);
            }

            // The two ids are joined with '|' and split again. For example, rechargeID 0 and
            // chargeID 57 give "0|57", and then {"0", "57"}.
            return string.Concat(rechargeID, "|", chargeID).Split('|');
        }
        #endregion

        /// <summary>
        /// Takes one payment for a bill as a sale, in its own transaction, and returns the id of
        /// the recharge row. When the purse pays, no recharge is made and the result is 0.
        /// </summary>
        public static int GoPaymentTran(int StudentID, string StudentName, int PaymentTypeID, string PaymentTypeName, int PayMethodID, string PayMethodName
                                    , decimal PayMoney, string DateAndTime, string Remark, object CreditExpiration, int PostSchoolID, string PostSchoolName
                                    , int UserID, string TrueName, long BillID, PaymentCreateType CreateType)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction tran = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;
                comm.Transaction = tran;

                try
                {
                    // The checker is handed the ids this payment refers to; BillID is only
                    // assigned when positive, so a payment without a bill leaves that property
                    // unset.
                    ConstraintManager.ExistForeignKey checker = new ConstraintManager.ExistForeignKey(comm);
                    checker.StudentID = StudentID;
                    checker.SchoolID = PostSchoolID;
                    checker.UserID = UserID;
                    if (BillID > 0L)
                        checker.BillID = BillID;
                    checker.PayMethodID = PayMethodID;
                    checker.PaymentTypeID = PaymentTypeID;

                    bool autoRecharge = true;
                    decimal availableMoney = 0m;

                    // Pay method 2 means paying from the purse: no automatic recharge, and the
                    // student's current availableMoney is read so the sell overload can refuse an
                    // amount larger than the balance.
                    if (PayMethodID == 2)
                    {
                        PayMethodID = 2;
                        PayMethodName = "钱包";
                        PaymentTypeID = 5;
                        PaymentTypeName = "业务扣费";
                        Remark = string.IsNullOrEmpty(Remark) ? "从钱包支付_" : Remark;
                        autoRecharge = false;
                        availableMoney = (decimal)pi.db.getValue(comm, "Select availableMoney from Student where StudentID = @StudentID", true,
                            new OleDbParameter[] { pi.db.Param("@StudentID", OleDbType.Integer, StudentID) });
                    }
                    else
                    {
                        // Any other method recharges and charges in the same call, and gets a
                        // default remark when none is given.
                        Remark = string.IsNullOrEmpty(Remark) ? "即充即扣_" : Remark;
                    }

                    string[] ids = InsertPayment(comm, StudentID, StudentName, autoRecharge, true, PayMethodID, PayMethodName, availableMoney, PayMoney
                        , DateAndTime, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, BillID, CreateType);
                    // The string pair from the sell overload is parsed back here; index 0 is the
                    // recharge and index 1 the charge.
                    int rechargeID = int.Parse(ids[0]);
                    int chargeID = int.Parse(ids[1]);

                    // Both new ids and the bill are passed to the bill recount before commit, so
                    // the bill and its payments are committed together.
                    ProgressManager.Recount_PaymentToBill(comm, rechargeID, chargeID, BillID, SqlAction.Insert);

                    tran.Commit();
                    return rechargeID;
                }
                catch (OleDbException)
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    // The command is disposed and the connection closed on every path, including
                    // after a commit or rethrow.
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one payment of the caller's chosen type in its own transaction and returns the
        /// new PaymentID. The row has no related payment, since RelaPaymentID is passed as 0.
        /// </summary>
        public static int InsertPaymentTran(int StudentID, string StudentName, int PaymentTypeID, string PaymentTypeName, int PayMethodID, string PayMethodName
                                    , decimal PayMoney, string DateAndTime, string Remark, object CreditExpiration, int PostSchoolID, string PostSchoolName
                                    , int UserID, string TrueName, long BillID, PaymentCreateType CreateType)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction tran = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;
                comm.Transaction = tran;

                try
                {
                    ConstraintManager.ExistForeignKey checker = new ConstraintManager.ExistForeignKey(comm);
                    checker.StudentID = StudentID;
                    checker.SchoolID = PostSchoolID;
                    checker.UserID = UserID;
                    if (BillID > 0L)
                        checker.BillID = BillID;
                    checker.PayMethodID = PayMethodID;
                    checker.PaymentTypeID = PaymentTypeID;

                    // Loans (type 3) must carry a repayment date; the check runs before the
                    // insert, so a missing date writes nothing.
                    if (PaymentTypeID == 3)
                    {
                        CheckCreditExpiration(CreditExpiration);
                    }

                    int PaymentID = InsertPayment(comm, StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney
                        , DateAndTime, Remark, CreditExpiration, PostSchoolID, PostSchoolName, UserID, TrueName, 0, BillID, CreateType);

                    tran.Commit();
                    return PaymentID;
                }
                catch (OleDbException)
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Rejects a missing repayment date by calling ErrorManger.Throw. A null, DBNull or empty
        /// string is refused; any other value, including a non-string object, passes without being
        /// parsed.
        /// </summary>
        private static void CheckCreditExpiration(object CreditExpiration)
        {
            if (CreditExpiration is string)
            {
                if (string.IsNullOrEmpty((string)CreditExpiration))
                {
                    ErrorManger.Throw("类型为借款，必须指定还款日期。");
                }
            }
            else if (CreditExpiration == null || CreditExpiration == DBNull.Value)
            {
                ErrorManger.Throw("类型为借款，必须指定还款日期。");
            }
        }

        /// <summary>
        /// Edits pay method, amount, date, remark, credit date and posting school of one payment in
        /// its own transaction, then recounts purse and bill only if the amount or method changed.
        /// </summary>
        public static bool UpdatePaymentTran(decimal PayMoney, int PayMethodID, string PayMethodName, string DateAndTime, string Remark, object CreditExpiration
                                    , int PostSchoolID, string PostSchoolName, bool editLock, int PaymentID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction tran = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;
                comm.Transaction = tran;

                try
                {
                    // The time lock for this PaymentID is taken first, before any read of the row.
                    db.TimeLock.CallTimeLock(comm, PaymentID, KeyName.PaymentID);

                    ConstraintManager.ExistForeignKey checker = new ConstraintManager.ExistForeignKey(comm);
                    // Only school and pay method are handed to the checker; student and type come
                    // from the stored row and are not changed here.
                    checker.SchoolID = PostSchoolID;
                    checker.PayMethodID = PayMethodID;

                    List<object> row = pi.db.getValues(comm, "Select BillID,PaymentTypeID,RelaPaymentID,StudentID,PayMoney,PayMethodID,LockState from Payment where PaymentID = @PaymentID", true,
                        new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });

                    // BillID is kept as an object because the column may hold DBNull for a payment
                    // with no bill.
                    object BillID = row[0];
                    int PaymentTypeID = (int)row[1];
                    int RelaPaymentID = (int)row[2];
                    int StudentID = (int)row[3];
                    decimal PayMoneyOld = (decimal)row[4];
                    int PayMethodIDOld = (int)row[5];
                    int LockState = (int)row[6];

                    if (PayMoneyOld != PayMoney && !editLock && LockState == 0)
                    {
                        Exception ex = new Exception("业务帐单已被锁定，不能修改金额！");
                        ex.Data.Add("Send", false);
                        throw ex;
                    }

                    // For a loan, the student's own CreditExpiration and CreditRemark are
                    // overwritten with this payment's date and remark. Every other type has its
                    // stored credit date cleared to DBNull.
                    if (PaymentTypeID == 3)
                    {
                        CheckCreditExpiration(CreditExpiration);

                        pi.db.exc(comm, "Update Student set  CreditExpiration = @CreditExpiration,CreditRemark = @CreditRemark where  StudentID = @StudentID", true,
                            new OleDbParameter[]
                            {
                                pi.db.Param("@CreditExpiration", OleDbType.DBTimeStamp, CreditExpiration),
                                pi.db.Param("@CreditRemark", OleDbType.VarChar, 500, Remark),
                                pi.db.Param("@StudentID", OleDbType.Integer, StudentID)
                            });
                    }
                    else
                    {
                        CreditExpiration = DBNull.Value;
                    }

                    comm.CommandText = "Update Payment set  PayMethodID = @PayMethodID, PayMethodName = @PayMethodName, PayMoney = @PayMoney, DateAndTime = @DateAndTime, Remark = @Remark, CreditExpiration = @CreditExpiration, PostSchoolID = @PostSchoolID, PostSchoolName = @PostSchoolName where  PaymentID = @PaymentID";
                    comm.Parameters.Clear();
                    comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                    comm.Parameters.Add("@PayMethodName", OleDbType.VarChar).Value = PayMethodName;
                    comm.Parameters.Add("@PayMoney", OleDbType.Currency).Value = PayMoney;
                    comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
                    comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
                    comm.Parameters.Add("@CreditExpiration", OleDbType.DBTimeStamp).Value = CreditExpiration;
                    comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                    comm.Parameters.Add("@PostSchoolName", OleDbType.VarChar, 50).Value = PostSchoolName;
                    comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
                    comm.ExecuteNonQuery();

                    // Nothing further is recounted when only date, remark, credit date or school
                    // changed, since those do not alter balances.
                    if (PayMoneyOld != PayMoney || PayMethodIDOld != PayMethodID)
                    {
                        // When a recharge (type 1) changes, every type 5 charge whose
                        // RelaPaymentID points at it is set to the negated amount. For example, a
                        // recharge edited from 100 to 150 sets its linked charge to -150.
                        if (PaymentTypeID == 1)
                        {
                            pi.db.exc(comm, "Update Payment set PayMoney = @PayMoney where RelaPaymentID > 0 and RelaPaymentID = @PaymentID and PaymentTypeID=5", true,
                                new OleDbParameter[]
                                {
                                    pi.db.Param("@PayMoney", OleDbType.Decimal, -PayMoney),
                                    pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID)
                                });
                        }

                        ProgressManager.Recount_StuPurse(comm, StudentID, swq.AllowNegative);

                        // The bill recount is skipped when the stored BillID is null or DBNull.
                        if (BillID != null && !System.Convert.IsDBNull(BillID))
                        {
                            ProgressManager.Recount_PaymentToBill(comm, 0, 0, System.Convert.ToInt64(BillID), SqlAction.Update);
                        }
                    }

                    tran.Commit();
                    return true;
                }
                catch (OleDbException)
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes one payment, its linked rows and any effect on its bill in a single transaction.
        /// StudentID 0 or less skips the ownership check inside DeletePayment.
        /// </summary>
        public static bool DeletePaymentTran(int StudentID, int PaymentID)
        {
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                OleDbTransaction tran = conn.BeginTransaction();
                comm.CommandTimeout = tranTimeOut;
                comm.Transaction = tran;

                try
                {
                    db.TimeLock.CallTimeLock(comm, PaymentID, KeyName.PaymentID);

                    // DeletePayment returns 0 when the row had no bill, so the bill recount below
                    // is skipped in that case.
                    long BillID = DeletePayment(comm, StudentID, PaymentID);
                    if (BillID > 0L)
                    {
                        ProgressManager.Recount_PaymentToBill(comm, 0, 0, BillID, SqlAction.Delete);
                    }

                    tran.Commit();
                    return true;
                }
                catch (OleDbException)
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Checks the id and the owning student, then hands the removal to RemovePayment and
        /// returns the row's BillID.
        /// </summary>
        internal static long DeletePayment(System.Data.OleDb.OleDbCommand Comm, int StudentID, int PaymentID)
        {
            // A PaymentID of 0 or less is passed to ErrorManger.Throw before any query.
            if (!(PaymentID > 0))
                ErrorManger.Throw("删除参数不正确。");

            List<object> row = pi.db.getValues(Comm, "Select PaymentTypeID,StudentID,PayMoney,RelaPaymentID,BillID from Payment where PaymentID=@PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });

            int PaymentTypeID = (int)row[0];
            int PaymentStudentID = (int)row[1];
            decimal PayMoney = (decimal)row[2];
            int RelaPaymentID = (int)row[3];
            // A missing BillID is read with a default of 0L, which callers treat as "no bill".
            long BillID = swq.Data.GetInt64(row[4], 0L);

            // A positive StudentID must equal the payment's own student. Otherwise the payment's
            // student is used, so the later recounts always target the row's real owner.
            if (StudentID > 0)
            {
                if (StudentID != PaymentStudentID)
                    ErrorManger.Throw("学号不合法。");
            }
            else
            {
                StudentID = PaymentStudentID;
            }

            RemovePayment(Comm, PaymentID, RelaPaymentID, PaymentTypeID, StudentID);

            return BillID;
        }

        /// <summary>
        /// Same removal as the overload above, but with no student check; the student always comes
        /// from the stored row.
        /// </summary>
        internal static long DeletePayment(System.Data.OleDb.OleDbCommand Comm, int PaymentID)
        {
            if (!(PaymentID > 0))
                ErrorManger.Throw("删除参数不正确。");

            List<object> row = pi.db.getValues(Comm, "Select PaymentTypeID,StudentID,PayMoney,RelaPaymentID,BillID from Payment where PaymentID=@PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });

            int PaymentTypeID = (int)row[0];
            int StudentID = (int)row[1];
            decimal PayMoney = (decimal)row[2];
            int RelaPaymentID = (int)row[3];
            long BillID = swq.Data.GetInt64(row[4], 0L);

            RemovePayment(Comm, PaymentID, RelaPaymentID, PaymentTypeID, StudentID);

            return BillID;
        }

        /// <summary>
        /// Order matters here: all rows are deleted first, then credit expiry and purse are
        /// recounted without them, and only then is the lock flag moved to the newest remaining
        /// payment.
        /// </summary>
        private static void RemovePayment(OleDbCommand Comm, int PaymentID, int RelaPaymentID, int PaymentTypeID, int StudentID)
        {
            pi.db.exc(Comm, "Delete from Payment where  PaymentID = @PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });
            // Also removes rows that name this payment as their partner, such as a purse charge
            // linked to a recharge being deleted.
            pi.db.exc(Comm, "Delete from Payment where  RelaPaymentID = @PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });

            // And removes the row this payment points to. Deleting a charge therefore takes its
            // recharge with it, so neither side is left without the other.
            if (RelaPaymentID > 0)
            {
                pi.db.exc(Comm, "Delete from Payment where  PaymentID = @RelaPaymentID", true,
                    new OleDbParameter[] { pi.db.Param("@RelaPaymentID", OleDbType.Integer, RelaPaymentID) });
            }

            if (PaymentTypeID == 3)
            {
                ProgressManager.Recount_StuCreditExpiration(Comm, StudentID);
            }

            ProgressManager.Recount_StuPurse(Comm, StudentID, swq.AllowNegative);

            UnlockLastPayment(Comm, StudentID);
        }

        /// <summary>
        /// Sets LockState to 1 on the student's highest-numbered remaining payment. InsertPayment
        /// resets all of them to 0, so after these calls only that newest row carries 1.
        /// </summary>
        private static void UnlockLastPayment(OleDbCommand Comm, int StudentID)
        {
            int lastPaymentID = pi.db.getInt(Comm, "Select max(PaymentID) from Payment where StudentID = @StudentID", true,
                new OleDbParameter[] { pi.db.Param("@StudentID", OleDbType.Integer, StudentID) });
            pi.db.exc(Comm, "Update Payment set LockState = 1 where PaymentID = @PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, lastPaymentID) });
        }

        /// <summary>
        /// Removes every payment of a bill inside the caller's transaction and always returns true.
        /// The bill's own PaymentID column names one extra payment whose type and partner decide
        /// further deletes.
        /// </summary>
        internal static bool DeletePayments(System.Data.OleDb.OleDbCommand Comm, long BillID)
        {
            List<object> row = pi.db.getValues(Comm, "Select PaymentID,PayCount,StudentID from Bill where BillID=@BillID", true,
                new OleDbParameter[] { pi.db.Param("@BillID", OleDbType.BigInt, BillID) });

            // A null PaymentID on the bill reads as 0, which later skips the deletes that target
            // it.
            int PaymentID = swq.Data.GetInt32(row[0], 0);
            int PayCount = (int)row[1];
            int StudentID = (int)row[2];

            int PaymentTypeID = 0;
            decimal PayMoney = 0m;
            int RelaPaymentID = 0;

            row = pi.db.getValues(Comm, "Select PaymentTypeID,PayMoney,RelaPaymentID from Payment where PaymentID=@PaymentID", true,
                new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });
            // If that payment no longer exists, type, amount and partner stay 0, so only the
            // BillID delete and the lock step take effect.
            if (row.Count > 0)
            {
                PaymentTypeID = (int)row[0];
                PayMoney = (decimal)row[1];
                RelaPaymentID = swq.Data.GetInt32(row[2], 0);
            }

            // Rows are deleted by BillID first, then by the bill's PaymentID and its partner,
            // since those may not carry this BillID.
            pi.db.exc(Comm, "Delete from Payment where  BillID = @BillID", true,
                new OleDbParameter[] { pi.db.Param("@BillID", OleDbType.BigInt, BillID) });

            if (PaymentID > 0)
            {
                pi.db.exc(Comm, "Delete from Payment where  PaymentID = @PaymentID", true,
                    new OleDbParameter[] { pi.db.Param("@PaymentID", OleDbType.Integer, PaymentID) });
            }

            if (RelaPaymentID > 0)
            {
                pi.db.exc(Comm, "Delete from Payment where  PaymentID = @RelaPaymentID", true,
                    new OleDbParameter[] { pi.db.Param("@RelaPaymentID", OleDbType.Integer, RelaPaymentID) });
            }

            // Credit expiry is recounted only when the bill's named payment was a loan (type 3).
            if (PaymentTypeID == 3)
            {
                ProgressManager.Recount_StuCreditExpiration(Comm, StudentID);
            }

            // The newest remaining payment of the student is given LockState 1 after all the
            // deletes above.
            UnlockLastPayment(Comm, StudentID);

            return true;
        }
    }
}
