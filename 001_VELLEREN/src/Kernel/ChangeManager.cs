/*
 * Calculates and records refunds and class transfers for one student enrolment (a StuClass row)
 * over OLE DB. accIntoAccountAndLessons works out a suggested refund from the enrolment's bill
 * items and earlier Change rows: per lesson when the last bill item's unit is 1, and by remaining
 * days when it is 2. InsertChangeTran, UpdateChangeTran and DeleteChangeTran each run in their own
 * transaction and keep several things in step: the Change row, its payment, the enrolment's
 * lessons, expiry and state, the class headcount, and, for QType 1, the BackLesson rows and
 * BillItem.BackAmount. FastChangeClass chains a refund calculation, InsertChangeTran, a
 * wallet-paid bill from SimpleBill and a target enrolment, in that order; when a later stage fails
 * it removes what the earlier stages wrote. The private helpers reuse the caller's command and
 * clear its parameters on each call, so they run inside the caller's transaction.
 */
using System;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using static VELLEREN.db;
using VELLEREN.Kernel;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 转退费管理模块
    /// </summary>
    public class ChangeManager
    {
        /// <summary>
        /// Read once when the type is initialised; each transactional method below opens a new
        /// connection from it.
        /// </summary>
        static string connectionString = db.ConnectionString;
        /// <summary>
        /// Applied as CommandTimeout to the command of every transaction opened in this class.
        /// </summary>
        static int tranTimeOut = db.TranTimeOut;

        /// <summary>
        /// 通用方法，计算退费+课时，包括过期学员，1对1，多对多，取得系统建议退费
        /// </summary>
        /// <param name="backLessons">退费课时。</param>
        /// <param name="StuClassID">学员班级ID。</param>
        /// <returns>相关数据集。</returns>
        public static ChangeFeeAndLessons accIntoAccountAndLessons(decimal backLessons, int StuClassID)
        {
            // Wraps the command-based overload in a connection and transaction of its own. The
            // work reaches the five-argument overload with DateAndTime null and ChangeID 0, so the
            // unit-1 branch takes the plain GetBackLessonInfo call.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                // The command is given the transaction because OleDb refuses to run a command on a
                // connection with a pending transaction unless Command.Transaction is set.
                OleDbTransaction tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = tran;
                // Only OleDbException is rolled back explicitly; any other exception passes out
                // after the finally block has closed the connection.
                try
                {
                    ChangeFeeAndLessons info = accIntoAccountAndLessons(Comm, backLessons, StuClassID);
                    tran.Commit();
                    return info;
                }
                catch (OleDbException err)
                {
                    tran.Rollback();
                    throw err;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// 通用方法，计算退费+课时，包括过期学员，1对1，多对多，取得系统建议退费
        /// </summary>
        /// <param name="backLessons">退费课时。</param>
        /// <param name="StuClassID">学员班级ID。</param>
        /// <param name="DateAndTime">如果是修改退款的计算，则用原修改退款的实际时间。</param>
        /// <param name="ChangeID">如果是修改退款的计算，则用原修改退款的ChangeID。</param>
        /// <returns>相关数据集。</returns>
        public static ChangeFeeAndLessons accIntoAccountAndLessons(decimal backLessons, int StuClassID, string DateAndTime, int ChangeID)
        {
            // Same wrapper as above, but it passes the original refund's time and ChangeID through
            // so that an existing refund can be recalculated.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = tran;
                try
                {
                    ChangeFeeAndLessons info = accIntoAccountAndLessons(Comm, backLessons, StuClassID, DateAndTime, ChangeID);
                    tran.Commit();
                    return info;
                }
                catch (OleDbException err)
                {
                    tran.Rollback();
                    throw err;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// 通用方法，计算退费+课时，包括过期学员，1对1，多对多，取得系统建议退费
        /// </summary>
        /// <param name="Comm">事务性查询语句器</param>
        /// <param name="backLessons">退费课时。</param>
        /// <param name="StuClassID">学员班级ID。</param>
        /// <returns>相关数据集。</returns>
        public static ChangeFeeAndLessons accIntoAccountAndLessons(OleDbCommand Comm, decimal backLessons, int StuClassID)
        {
            // ChangeID 0 makes the calculation treat this as a new refund rather than a
            // recalculation.
            return accIntoAccountAndLessons(Comm, backLessons, StuClassID, null, 0);
        }

        /// <summary>
        /// 通用方法，计算退费+课时，包括过期学员，1对1，多对多，取得系统建议退费
        /// </summary>
        /// <param name="Comm">事务性查询语句器</param>
        /// <param name="backLessons">退费课时。</param>
        /// <param name="StuClassID">学员班级ID。</param>
        /// <param name="DateAndTime">如果是修改退款的计算，则用原修改退款的实际时间。</param>
        /// <param name="ChangeID">如果是修改退款的计算，则用原修改退款的ChangeID。</param>
        /// <returns>相关数据集。</returns>
        public static ChangeFeeAndLessons accIntoAccountAndLessons(OleDbCommand Comm, decimal backLessons, int StuClassID, string DateAndTime, int ChangeID)
        {
            /*
             * 1、最后一次收费的课程，根据其单位确定本班级类型
             * 2、根据不同班级类型，计算退费
             * 这里会返回用户是否超出实收金额的提示。
             */
            ChangeFeeAndLessons info = new ChangeFeeAndLessons();
            //退款账户处理
            List<object> values;
            // Values are read by position in the order of the select list. The casts that follow
            // need ClassID, StudentID, QType, DateAndTime, Lessons and CourseProgress to be
            // non-null, or they throw InvalidCastException.
            values = pi.db.getValues(Comm, "Select ClassID,StudentID,QType,ExpiryDate,LastBillItemID,DateAndTime,Lessons,CourseProgress from StuClass where StuClassID = @StuClassID"
                , true
                , pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            int ClassID = (int)values[0];//班级ID
            int StudentID = (int)values[1];//学员ID
            int QType = (int)values[2];
            object ExpiryDate = values[3];
            // LastBillItemID may be null and then becomes 0, which leads to the no-bill-item path
            // below.
            int LastBillItemID = seltevio.Data.GetInt32(values[4], 0);
            DateTime LastDateAndTime = (DateTime)values[5];
            // Remainder is StuClass.Lessons. When no lesson count is given, it is offset against
            // CourseProgress to find the lessons still to refund.
            decimal Remainder = (decimal)values[6];
            decimal CourseProgress = (decimal)values[7];

            // Reads the unit of the last bill item; this unit decides which refund rule the switch
            // below applies.
            values = pi.db.getValues(Comm, "Select UnitID,UnitName from BillItem where BillItemID = @BillItemID"
                , true
                , pi.db.Param("@BillItemID", OleDbType.Integer, LastBillItemID));
            // 没有消费明细的选班（LastBillItemID 为 0：从钱包扣款、以课时包选班）没有购买单位，不按单据退费
            int LastUnitID = values.Count > 0 ? (int)values[0] : 0;//学员购买此班级课程的最后一个单据的单位类型1 或 2
            // With no bill item row the unit name stays empty, and FastChangeClass later compares
            // that empty name against the target class's unit name.
            string LastUnitName = values.Count > 0 ? values[1].ToString() : "";

            // QType is reported separately from LastUnitID because the two can disagree;
            // FastChangeClass refuses to transfer when they do.
            info.QType = QType;

            //计算已实收金额(所有单据)
            values = pi.db.getValues(Comm, "Select Sum(UnitPrice * Amount) as Price,Sum(Amount) as Amo,Sum(Discount) as Fav,AVG(UnitPrice) as Avg_UnitPrice from BillItem where BillItem.ProductType = 1 and BillItem.ServiceID=@StuClassID"
                , true
                , pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            // All sums come from ProductType 1 bill items whose ServiceID is this enrolment. A
            // null sum (no rows) defaults to 0, so an enrolment with no bills has a net amount of
            // 0 before refunds.
            decimal orBillItemAllAccountValues = seltevio.Data.GetDecimal(values[0], 0);
            decimal orBillItemAllDiscountValues = seltevio.Data.GetDecimal(values[2], 0);
            decimal orBillItemAllAvgUnitPrice = seltevio.Data.GetDecimal(values[3], 0);
            decimal orBillItemAllAmount = seltevio.Data.GetDecimal(values[1], 0);
            // Gross billed amount (price × quantity, before discount), reported so callers can
            // show it.
            info.orBillItemAllAccount = orBillItemAllAccountValues;

            //计算已退费金额(所有退费)
            values = pi.db.getValues(Comm, "Select Sum(IntoAccount) as IntoAccount,Sum(Lessons) as Lessons from Change where Change.StuClassID=@StuClassID"
                , true
                , pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
            // Total of all earlier refunds for this enrolment, used as a deduction in the net
            // amount below.
            decimal orChangeAllAccountValues = seltevio.Data.GetDecimal(values[0], 0);
            info.orChangeAllAccount = orChangeAllAccountValues;

            // Net refundable ceiling: billed plus discount (stored as a negative number) minus
            // what was already refunded. Example: billed 3000, discount -200, refunded 500 gives
            // 3000 - 200 - 500 = 2300; no suggested refund below may exceed this.
            decimal orAllAccount = orBillItemAllAccountValues + orBillItemAllDiscountValues - orChangeAllAccountValues;
            info.orAllAccount = orAllAccount;


            //普通退费和过期退费考虑到已上课时比较复杂，得分开来考虑。
            decimal accLessons;//计算退费的课时(退课时为负值，不恰当)
            // A non-negative backLessons is taken as the caller's chosen lesson count; a negative
            // value (FastChangeClass passes -1) asks for the count to be derived from the
            // enrolment.
            if (backLessons >= 0)
            {
                accLessons = backLessons;//如果用户选择退费课时，则默认退费时长等于退费课时
            }
            else
            {
                // Example: Remainder 20 with CourseProgress 8 gives 12 lessons to refund.
                accLessons = Remainder - CourseProgress;//剩余课时-已上课时，用于精确退费
            }
            // A negative result, from a caller value or from progress beyond the remainder, is
            // clamped so the refund is never computed on negative lessons.
            if (accLessons < 0) accLessons = 0;

            // Unit 1 prices the refund per lesson, and unit 2 prorates it by days. Unit 0 (no bill
            // item) and any other unit fall to default, which leaves Account, OptimizeValue and
            // Msg at their initial values.
            switch (LastUnitID)
            {
                case 1:
                    //针对1对1课程=课时*课时价格。
                    DataTable dtBackLessonInfo = null;
                    // A positive ChangeID means an existing refund is being recalculated, so the
                    // lookup is given that refund's time and ID.
                    if (ChangeID > 0)
                    {
                        dtBackLessonInfo = LessonPriceManger.GetBackLessonInfo(Comm, StuClassID, accLessons, DateAndTime, ChangeID);
                    }
                    else
                    {
                        dtBackLessonInfo = LessonPriceManger.GetBackLessonInfo(Comm, StuClassID, accLessons);
                    }
                    // The table is kept on the result; InsertChangeTran writes it into BackLesson
                    // and lowers BillItem.BackAmount from it.
                    info.backInfo = dtBackLessonInfo;
                    decimal curSum_;
                    curSum_ = 0;
                    StringBuilder sb = new StringBuilder();
                    // Each row contributes UnitPrice × Amount, and both columns must hold decimals
                    // for the casts. Example: rows 120 × 5 and 100 × 3 sum to 900.
                    foreach (DataRow dr in dtBackLessonInfo.Rows)
                    {
                        decimal UnitPrice = (decimal)dr["UnitPrice"];
                        decimal Amount = (decimal)dr["Amount"];
                        // Builds a readable breakdown such as "<symbol>120.5 × 5;"; the "0.####"
                        // format drops trailing zeros and keeps up to four decimals.
                        sb.AppendFormat("{0} × {1};", seltevio.CurrentCurrencySymbol + UnitPrice.ToString("0.####"), Amount);
                        curSum_ += UnitPrice * Amount;
                    }

                    info.Account = seltevio.Data.GetDecimal(curSum_, 0);
                    info.Msg = sb.ToString();
                    // The discount is shown as an absolute value because it is stored as a
                    // negative number.
                    if (orBillItemAllDiscountValues != 0)
                    {
                        info.Msg += string.Format("存在优惠{0:c}，系统已按优惠后单价计算。", Math.Abs(orBillItemAllDiscountValues));
                    }

                    //如果用户突破了扣费界限
                    if (CourseProgress == 0) info.Account = orAllAccount;
                    // The line above already gives the full net amount when no lessons were
                    // attended. In every case the exact refund is capped at the net ceiling; for
                    // example, rows summing to 2450 against a net of 2300 give 2300.
                    if (info.Account > orAllAccount) info.Account = orAllAccount;

                    // Math.Round with no mode rounds halves to even, so 2300.5 becomes 2300 and
                    // 2301.5 becomes 2302. Rounding up can pass the ceiling (net 2300.6 rounds to
                    // 2301), hence the second cap.
                    info.OptimizeValue = Math.Round(info.Account, 0);
                    if (info.OptimizeValue > orAllAccount)
                    {
                        info.OptimizeValue = orAllAccount;
                    }
                    // The exact value is shown with four decimals and the suggestion with two,
                    // both in the current culture's currency format.
                    info.Msg += string.Format("精确退费{0:c4}，系统推荐退费：{1:c2}。", info.Account, info.OptimizeValue);

                    break;
                // Time-based classes prorate the net amount by the days left until expiry, out of
                // the days bought.
                case 2:
                    //对时间班进行课时退费演算
                    if (Convert.IsDBNull(ExpiryDate))
                    {
                        // Unit 2 has no meaning without an expiry date, so a null expiry stops the
                        // calculation here.
                        throw new Exception("发现异常数据，学期为单位却没有设置到期时间。");
                    }
                    int days = 0;
                    // The days bought run from the enrolment's DateAndTime to expiry, and stay 0
                    // when expiry is not later than that time.
                    if ((DateTime)ExpiryDate > LastDateAndTime)
                    {
                        days = ((DateTime)ExpiryDate - LastDateAndTime).Days;//购课天数(包括非退费点，如果存在过期退费，则计算到过期日)
                    }
                    int days_ = 0;
                    // Days left are counted from cDateTime.Now and stay 0 once the enrolment has
                    // expired.
                    if ((DateTime)ExpiryDate > cDateTime.Now)
                    {
                        days_ = ((DateTime)ExpiryDate - cDateTime.Now).Days;//剩余天数
                    }
                    decimal acc = 0;//退费值
                    // A refund is computed only while days remain and fewer remain than were
                    // bought; otherwise acc stays 0. Example: 365 days bought, 73 left, net 3650
                    // gives 73 / 365 × 3650 = 730.
                    if (days_ > 0 && days > days_)
                    {
                        // The cast to decimal before dividing keeps the ratio from becoming
                        // integer division, which would yield 0.
                        acc = days_ / (decimal)days * orAllAccount;//比率折算成金额
                    }
                    //学员发生退费时，如果已上课时为0，则扣款额为实收额，这是为了对付一些测试性学员
                    if (CourseProgress > 0)
                        info.Account = acc;
                    else
                        info.Account = orAllAccount;
                    // As with unit 1, a student with no attended lessons is offered the full net
                    // amount, and the rounded value is capped at the ceiling.
                    info.OptimizeValue = CourseProgress > 0 ? Math.Round(acc, 0) : orAllAccount;
                    if (info.OptimizeValue > orAllAccount)
                    {
                        info.OptimizeValue = orAllAccount;
                    }
                    // The message contains an HTML line break and is built for display on a web
                    // page.
                    info.Msg = string.Format("实收：{0:c}，到期时间：{1:d}，剩余{2}天，已上课时{3}，<br />按天数应退{4:c}，系统推荐退费：{5:c2}。"
                        , orAllAccount
                        , ExpiryDate
                        , days_ >= 0 ? days_ : 0
                        , CourseProgress
                        , acc
                        , CourseProgress > 0 ? Math.Round(acc, 0) : orAllAccount);
                    break;
                default: break;
            }
            // These fields are filled for every unit, including the default case, so callers
            // always get the lesson count, unit and student.
            info.Lessons = accLessons;
            info.LastUnitID = LastUnitID;
            info.StudentID = StudentID;
            // DB null becomes an empty string; FastChangeClass relies on this when deciding
            // whether to keep an expiry date.
            info.ExpiryDate = ExpiryDate == Convert.DBNull ? "" : ExpiryDate.ToString();
            info.LastUnitName = LastUnitName;
            return info;
        }

        /// <summary>
        /// 快捷转班
        /// </summary>
        public static string FastChangeClass(int StuClassID, int ToClassID, int UserID, string TrueName)
        {
            // The checks below overwrite msg and set terminal without returning, so when several
            // fail, the last one's message is what the caller sees.
            string msg = "成功。";
            #region 参数检查
            // Missing IDs throw, while business rejections further down come back as a message
            // instead.
            if (!(StuClassID > 0))
            {
                throw new Exception("请选择学员。");
            }
            if (!(ToClassID > 0))
            {
                throw new Exception("请选择班级。");
            }
            if (!(UserID > 0))
            {
                throw new Exception("请选择员工。");
            }

            #endregion
            #region 转班逻辑

            // Target class details, used for the checks, the bill and the new enrolment.
            int CourseID = 0;
            string CourseName = "";
            int SchoolID = 0;
            string SchoolName = "";
            string ClassName = "";
            int ClassUnitID = 0;
            string ClassUnitName = "";
            object ClassEndDate = Convert.DBNull;
            //检查目标班级，获得目标班级数据
            #region 检查目标班级
            bool terminal = false;
            // terminal is still false here, so the target class is always loaded.
            if (!terminal)
            {
                // Only the first row is read; a class ID with no row makes Rows[0] throw.
                DataTable dtClassInfo = VELLEREN.db.Class.GetClass(ToClassID);
                CourseID = (int)dtClassInfo.Rows[0]["CourseID"];
                CourseName = dtClassInfo.Rows[0]["CourseName"].ToString();
                SchoolID = (int)dtClassInfo.Rows[0]["SchoolID"];
                SchoolName = dtClassInfo.Rows[0]["SchoolName"].ToString();
                ClassName = dtClassInfo.Rows[0]["ClassName"].ToString();
                ClassUnitID = (int)dtClassInfo.Rows[0]["UnitID"];
                ClassUnitName = (string)dtClassInfo.Rows[0]["UnitName"];
                ClassEndDate = dtClassInfo.Rows[0]["EndDate"];
                // A ClassType of 1 on the target is rejected before any refund is calculated.
                if ((int)dtClassInfo.Rows[0]["ClassType"] == 1)
                {
                    throw new Exception("不能转到一对一班中。");
                }
            }
            #endregion
            //获取信息
            ChangeFeeAndLessons backInfo = ChangeManager.accIntoAccountAndLessons(-1, StuClassID);//获取退费计算
            // The calculation above passed -1, so lessons are remaining minus attended. It runs
            // and commits in its own transaction before any transfer data is written.
            decimal Lessons;//转退课时
            decimal backAccount;//退费（第一次为修正前退费值）
            int LastUnitID;//原班级的类型
            int StudentID;//学员ID
            int QType;//原班级的类型，因为LastUnitID可能差异
            string ExpiryDate;//原班级的到期时间
            string LastUnitName;//原班级的单位名称
            Lessons = backInfo.Lessons;
            backAccount = backInfo.Account;
            LastUnitID = backInfo.LastUnitID;
            StudentID = backInfo.StudentID;
            QType = backInfo.QType;
            ExpiryDate = backInfo.ExpiryDate.ToString();
            LastUnitName = backInfo.LastUnitName;
            // The rounded suggestion replaces the exact amount, so this value is what the Change
            // row records and the new bill charges. InsertChangeTran recalculates it for QType 1
            // and rejects a mismatch.
            backAccount = backInfo.OptimizeValue;
            // When the last bill item's unit and the enrolment's QType disagree, the transfer is
            // blocked until the data is corrected.
            if (!(LastUnitID == QType))
            {
                msg = "原班级选班数据存在错误，请在【系统】【数据清理】【数据校正】修复后再来处理。";
                terminal = true;
            }
            // A target whose end date has passed cannot take the student; a null EndDate skips
            // this check.
            if (ClassEndDate != Convert.DBNull && (DateTime)ClassEndDate < cDateTime.Now)
            {
                msg = "目标班级课程已上完。";
                terminal = true;
            }
            // Source and target must share a unit. For unit 2 the unit names must also match, the
            // source must not be expired, and the student must not already be in the target class.
            if (!(LastUnitID == ClassUnitID))
            {
                msg = "目标班级的单位类型与原班级不同，不能转入。";
                terminal = true;
            }
            else
            {
                if (LastUnitID == 2)
                {
                    if (LastUnitName != ClassUnitName)
                    {
                        msg = "目标班级的单位为【" + ClassUnitName + "】与原班级不同，不能转入。";
                        terminal = true;
                    }
                    // The calculation throws for unit 2 without an expiry, so ExpiryDate is
                    // non-empty here; both the earlier ToString and this Parse use the current
                    // culture.
                    if (DateTime.Parse(ExpiryDate) < cDateTime.Now)
                    {
                        msg = "已过期学员无法快捷转班。";
                        terminal = true;
                    }
                    //检查重复性
                    object orID = pi.db.getValue("Select StuClassID from StuClass where ClassID= @ClassID and StudentID = @StudentID",
                true,
                pi.db.Param("@ClassID", OleDbType.Integer, ToClassID),
                pi.db.Param("@StudentID", OleDbType.Integer, StudentID)
                );
                    // Only a found row yields a boxed int; no row fails the type test and the
                    // transfer continues.
                    if (orID is int)
                    {
                        msg = "按时间收费的学员已存在于目标班级。";
                        terminal = true;
                    }
                }
            }
            //开始转班
            int ChangeID = 0;
            // Three stages follow, each run only while terminal is false: record the refund,
            // create the bill, attach the target enrolment. A failure in a later stage removes
            // what the earlier stages stored.
            if (!terminal)
            {
                try
                {
                    if (QType == 2 && Lessons <= 0)
                    {
                        Lessons = -1;//当课时已使用贸=0时，因为用户选择了退课时，实际退课时为0，不符合插入时候的要求，因此只要保证课时退费结果一致，这样变通处理即可
                    }
                    // For QType 2 the refund's expiry is derived from the current time, while
                    // ExpiryDate keeps the original date for the target enrolment.
                    string newExpiryDate = ExpiryDate;
                    if (QType == 2) //发生过期退费
                        newExpiryDate = swq.Tools.GetClearMaxTime(cDateTime.Now).ToString();
                    //插入退费
                    ChangeID = InsertChangeTran(StuClassID
                            , 3//业务转班 = 3
                            , cDateTime.Now.ToString()//退费实际时间为当前
                            , Lessons//如果是时间班Lessons无效
                            , backAccount//如果选择的退款是时间班是为饭到课时笔值可能有误差，暂定为四舍五入精度保留为分值。
                            , Convert.DBNull//提现金额
                            , Convert.DBNull//新班级
                            , UserID//用户名
                            , TrueName//用户中文名
                            , "自动转班"
                            , false//无论是时间班还是一对一班，永远保留死课时，因为是转过来的，需要转，规则都一样
                            , newExpiryDate);//如果原来是按时间购课的，现在针对退过期的会把有效期延伸到现在

                }
                catch (Exception err)
                {
                    // InsertChangeTran used its own transaction, so a failure here leaves nothing
                    // to undo; it is logged and returned as a message.
                    swq.Web.SetLog(err);
                    msg = "转班过程中发生错误：" + err.Message;
                    terminal = true;
                }
            }

            // Stays 0 until the bill is created; the final stage's cleanup deletes by this ID.
            long BillID = 0;
            if (!terminal)
            {
                try
                {
                    decimal UnitPrice = 0;//单价
                    decimal Discount = 0;//优惠额
                    decimal Amount = 0;//有效课时，即，课时数
                    decimal TotalPrice = 0;//总额

                    // Per-lesson bills need a two-decimal price that covers the refund, so the
                    // price is raised one cent at a time. Example: 1000 over 3 lessons rounds to
                    // 333.33; 999.99 is short, so the price becomes 333.34, the line total
                    // 1000.02, and the discount -0.02. Lessons of 0 makes the division throw,
                    // which the catch below handles.
                    if (LastUnitID == 1)
                    {
                        decimal lessonprice_ = Math.Round(backAccount / Lessons, 2);
                        if (lessonprice_ * Lessons < backAccount)
                        {
                            while (lessonprice_ * Lessons < backAccount)
                            {
                                lessonprice_ += 0.01M;
                            }
                        }
                        TotalPrice = backAccount;
                        Amount = Lessons;
                        UnitPrice = lessonprice_;//保证最高金额。
                        decimal lessonprice__ = UnitPrice * Amount;
                        Discount = -(lessonprice__ - TotalPrice);
                    }
                    else
                    {
                        // Time-based transfers are billed as a single unit priced at the whole
                        // refund, with no discount.
                        TotalPrice = backAccount;
                        Amount = 1;
                        UnitPrice = backAccount;
                        Discount = 0;
                    }
                    //生成销售单
                    BillID = SimpleBill(StudentID, CourseID, CourseName, LastUnitID, LastUnitName, UnitPrice, Discount, Amount, TotalPrice
                        , SchoolID, SchoolName, UserID, TrueName);
                }
                catch (Exception err)
                {
                    // A bill failure deletes the Change row already stored, through its own
                    // transaction, and the error text becomes the returned message.
                    DeleteChangeTran(ChangeID);
                    msg = err.Message;
                    terminal = true;
                }
            }
            if (!terminal)
            {
                // Whether the student already has an enrolment in the target class decides between
                // refreshing it and inserting a new one.
                try
                {
                    //找出新StuClassID所在的记录，如果没有，则要新建
                    int newStuClassID = pi.db.getInt("Select StuClassID from StuClass where ClassID= @ClassID and StudentID = @StudentID",
                        true,
                        pi.db.Param("@ClassID", OleDbType.Integer, ToClassID),
                        pi.db.Param("@StudentID", OleDbType.Integer, StudentID)
                    );
                    //如果关系存在
                    if (newStuClassID > 0)
                    {
                        // SimpleBill writes a single item, so the first bill item of the bill is
                        // the one that links the enrolment to the bill.
                        int newFirstBillItemID = pi.db.getInt("Select BillItemID from BillItem where BillID = @BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                        // The existing enrolment is refreshed with the transferred lessons, the
                        // original expiry (DB null when empty) and the new bill item.
                        StuClassManager.ReStuClassTran(2//如果原班是课时班＝1那么用2，小于0没有意义的
                            , Lessons
                            , ExpiryDate == null || ExpiryDate.Length == 0 ? Convert.DBNull : ExpiryDate//保留原有效期
                            , 0//汇总课时将被重新计算
                            , newStuClassID
                            , newFirstBillItemID);
                    }
                    else
                    {
                        // Same single-item lookup as above, here for a student new to the target
                        // class.
                        int newFirstBillItemID = pi.db.getInt("Select BillItemID from BillItem where BillID = @BillID", true, pi.db.Param("@BillID", OleDbType.BigInt, BillID));
                        // The new enrolment keeps the source QType, the transferred lessons, the
                        // original expiry and the target school, and is linked to the new bill
                        // item.
                        newStuClassID = db.StuClass.InsertStuClassTran(newFirstBillItemID
                                , StudentID
                                , ToClassID
                                , ClassName
                                , cDateTime.Now.ToString()
                                , QType//保留购买班级原班级类型，注意是最初的班级类型，因为可能单位进行了切换，却会使现在的班级类型发生改变
                                , Lessons
                                , ExpiryDate == null || ExpiryDate.Length == 0 ? Convert.DBNull : ExpiryDate//保留原有效期
                                , 0
                                , 0
                                , 1
                                , Convert.DBNull
                                , 1
                                , "自动处理"
                                , SchoolID
                                , SchoolName
                                , SchoolID
                                , SchoolName
                                , UserID
                                , TrueName);
                    }
                    //修正记录3的支付ID，这里直接使用弱联系连接两个表
                    VELLEREN.db.Change.UpdateChange(newStuClassID, ChangeID);
                }
                catch (Exception err)
                {
                    // Unlike the earlier stages, a failure here deletes the bill and then the
                    // Change row, and rethrows instead of returning a message.
                    BillManager.DeleteBillTran(BillID);
                    DeleteChangeTran(ChangeID);
                    throw err;
                }
            }

            #endregion
            // "成功。" unless a check or stage above replaced it.
            return msg;
        }

        /// <summary>
        /// 插入退费事务类型
        /// </summary>
        /// <param name="StuClassID">班级ID。如果是转班，且目标班级不存在时，这是学员的ID。</param>
        /// <param name="ChangeType">退转费类型。</param>
        /// <param name="DateAndTime">添加时间。</param>
        /// <param name="Lessons">退费课时。</param>
        /// <param name="IntoAccount">退费金额。</param>
        /// <param name="GetDateTime">到账日期。</param>
        /// <param name="NewStuClassID">新班级班级ID。</param>
        /// <param name="UserID">用户ID。</param>
        /// <param name="TrueName">用户中文名。</param>
        /// <param name="Remark">备注。</param>
        /// <param name="OverLessons">是否保留课时。</param>
        /// <param name="ExpiryDate">过期时间。</param>
        /// <returns></returns>
        public static int InsertChangeTran(int StuClassID
            , int ChangeType
            , string DateAndTime
            , decimal Lessons
            , object IntoAccount
            , object GetDateTime
            , object NewStuClassID
            , int UserID
            , string TrueName
            , string Remark
            , bool OverLessons
            , object ExpiryDate)
        {
            // Everything in this method shares one transaction: the Change row, the payment,
            // lesson and expiry updates, state, headcount and BackLesson detail.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = tran;
                try
                {
                    // The only use of this object here is to set StuClassID, UserID and ChangeType
                    // on it.
                    ConstraintManager.ExistForeignKey opt = new ConstraintManager.ExistForeignKey(Comm);
                    opt.StuClassID = StuClassID;
                    opt.UserID = UserID;
                    opt.ChangeType = ChangeType;

                    // Student, class, school and QType come from the enrolment; StudentName and
                    // SchoolName are cast to string, so null values there throw.
                    List<object> values = pi.db.getValues(Comm, "Select StuClass.StudentID,StuClass.ClassID,StuClass.StudentName,StuClass.SchoolID,StuClass.SchoolName, StuClass.QType from StuClass where StuClass.StuClassID =@StuClassID"
                        , true
                        , pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
                    int StudentID = (int)values[0];//学员ID
                    int ClassID = (int)values[1];//班级ID
                    string StudentName = (string)values[2];//学员姓名
                    int SchoolID = (int)values[3];//校区ID
                    string SchoolName = (string)values[4];//校区名称
                    int QType = (int)values[5];//班级类型

                    #region 如果是一对一班课，则需要调整退款的账户金额，为实收款和理论金额的低值
                    DataTable backInfo = null;
                    // For QType 1 the refund is recalculated inside this transaction and must
                    // equal the amount the caller passes. IntoAccount has to be a boxed decimal
                    // for this unboxing cast.
                    if (QType == 1)
                    {
                        ChangeFeeAndLessons Info = ChangeManager.accIntoAccountAndLessons(Comm, Lessons, StuClassID);
                        if (Info.OptimizeValue != (decimal)IntoAccount)
                        {
                            // Rejects the request when the suggested refund has moved since the
                            // caller fetched it.
                            ErrorManger.Throw("课时金额已发生改变，请重试。");
                        }

                        // The price list from the recalculation is kept for the BackLesson rows
                        // written further down.
                        backInfo = Info.backInfo;//退款单价清单
                    }

                    #endregion
                    //插入退费支付
                    int PaymentID = PaymentManager.InsertPayment(Comm, StudentID, StudentName, 6, "业务退费", 0, ""
                        , swq.Tools.GetDecimal(IntoAccount.ToString()), DateAndTime, Rs.Items.GetScState(ChangeType), Convert.DBNull, SchoolID, SchoolName
                        , UserID, TrueName, 0, 0);
                    #region 更新班级剩余课时
                    // The payment was inserted just before with the amount parsed from
                    // IntoAccount's text. QType 1 lowers remaining lessons by the refunded count;
                    // other types overwrite Lessons and ExpiryDate directly.
                    if (QType == 1)
                    {
                        ProgressManager.StuClass_Edit_Lessons(Comm, -Lessons, ExpiryDate, StuClassID);
                    }
                    else
                    {
                        //因为到期时间是不能为空的
                        Comm.Parameters.Clear();
                        // The expiry passes through GetDayMaxTime before it is stored.
                        Comm.CommandText = "Update StuClass set Lessons = @Lessons, ExpiryDate = @ExpiryDate where StuClassID = @StuClassID";
                        Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                        Comm.Parameters.Add("@ExpiryDate", OleDbType.DBTimeStamp).Value = seltevio.Data.GetDayMaxTime(ExpiryDate);
                        Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                        Comm.ExecuteNonQuery();
                    }
                    #endregion
                    //插入退费记录
                    int ChangeID = ChangeManager.InsertChange(Comm, StuClassID, ChangeType, DateAndTime, Lessons, IntoAccount, GetDateTime, NewStuClassID, UserID, TrueName, Remark, PaymentID);
                    #region 通过ChangeType和剩余课时修正班级的缴费状态
                    // ChangeType doubles as the enrolment state. QType 1 returns to state 1 when
                    // OverLessons is set; other types return to 1 while expiry is after today.
                    // Example: expiry tomorrow gives 1, expiry today keeps the given type, such as
                    // 3 for a transfer.
                    if (QType == 1)
                    {
                        if (OverLessons) ChangeType = 1;//如果是在展示前选择保留课时，刚改设置为正常态
                    }
                    else
                    {
                        if (Convert.ToDateTime(ExpiryDate).Date > cDateTime.Now.Date) ChangeType = 1;//如果是在展示前选择正常态，则正常态
                    }
                    // States 1 and 2 clear ChangeDate; any other state records DateAndTime there.
                    ChangeManager.accScStateID(Comm, StuClassID, ChangeType, DateAndTime);
                    #endregion
                    #region ―――――――――――――――刷新相关汇总班级当前数量
                    // The headcount is recounted because the enrolment's state may have changed.
                    ProgressManager.Recount_ClassStuCount(Comm, ClassID);//班级
                    #endregion
                    #region ―――――――――――――――刷新相关明细的退费数量。
                    // backInfo exists only for QType 1. Each price row becomes a BackLesson row,
                    // and its Amount is subtracted from the bill item's BackAmount (for example, 5
                    // lessons lower BackAmount by 5); DeleteChangeTran and UpdateChangeTran add it
                    // back.
                    if (backInfo != null)
                    {
                        //插入退费单价清单
                        foreach (DataRow dr in backInfo.Rows)
                        {
                            pi.db.exc(Comm, "Insert into BackLesson(ChangeID,BillItemID,Amount,UnitPrice)values(@ChangeID,@BillItemID,@Amount,@UnitPrice)"
                                , true
                                , pi.db.Param("@ChangeID", OleDbType.Integer, ChangeID)
                                , pi.db.Param("@BillItemID", OleDbType.Integer, dr["BillItemID"])
                                , pi.db.Param("@Amount", OleDbType.Decimal, dr["Amount"])
                                , pi.db.Param("@UnitPrice", OleDbType.Decimal, dr["UnitPrice"]));
                            //更新明细金额
                            pi.db.exc(Comm, "Update BillItem set BackAmount= BackAmount + @Increment where BillItemID = @BillItemID", true, pi.db.Param("@Increment", OleDbType.Decimal, -(decimal)dr["Amount"]), pi.db.Param("@BillItemID", OleDbType.Integer, dr["BillItemID"]));
                        }

                    }
                    #endregion
                    #region 一对一，重建课时课价数组
                    // Runs after the lesson and BackAmount changes in the same transaction, so the
                    // rebuilt price model sees them.
                    if (QType == 1)
                    {
                        LessonPriceManger.CreateLessonPriceArray(Comm, StuClassID);//重建课时课价模型
                        LessonPriceManger.accAttendPrice(Comm, StuClassID);//刷新已上课时和已上课程费用
                    }
                    #endregion
                    // The new ChangeID is returned only after commit; on failure no ID escapes.
                    tran.Commit();
                    return ChangeID;//返回插入的ID。
                }
                catch (OleDbException err)
                {
                    tran.Rollback();
                    throw err;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }
        /// <summary>
        /// 修改退费记录
        /// </summary>
        /// <param name="LastUnitID">参数不在保护规则的，是来自譬如获取过期退费或课时退费</param>
        /// <param name="ExpiryDate">参数不在保护规则的，是来自譬如获取过期退费或课时退费</param>
        /// <param name="ChangeID">参数不在保护规则的，是来自譬如获取过期退费或课时退费</param>
        public static bool UpdateChangeTran(int ChangeType
            , string DateAndTime
            , decimal Lessons
            , object IntoAccount
            , object GetDateTime
            , object NewStuClassID
            , int UserID
            , string TrueName
            , string Remark
            , int LastUnitID//参数不在保护规则的，是来自譬如获取过期退费或课时退费
            , object ExpiryDate//参数不在保护规则的，是来自譬如获取过期退费或课时退费
            , int ChangeID)//参数不在保护规则的，是来自譬如获取过期退费或课时退费
        {
            // Edits an existing refund in one transaction, applying only the difference from the
            // stored values where it can.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = tran;
                try
                {
                    // The lock on ChangeID is taken before any row of the refund is read.
                    TimeLock.CallTimeLock(Comm, ChangeID, KeyName.ChangeID);
                    //检查外键关系，完整性保护
                    ConstraintManager.ExistForeignKey opt = new ConstraintManager.ExistForeignKey(Comm);
                    // The object's IDs are set here; StuClassID is not, as it is known only after
                    // the read below.
                    opt.UserID = UserID;
                    opt.ChangeType = ChangeType;

                    #region 取得需要的参数，如案例ID，购买的课程ID等信息
                    // These defaults remain if no row matches the ChangeID; StuClassID would then
                    // stay 0.
                    int StuClassID = 0;//班级ID
                    decimal LastIntoAccount = 0;//原退费金额
                    decimal Remainder = 0;//原退费课时
                    int StudentID = 0;//学员ID
                    int PaymentID = 0;//支付ID
                    DateTime LastDateAndTime = DateTime.MinValue;//上一次发生交易的时间
                    int LastSchoolID = 0;
                    string LastSchoolName="";
                    int QType = 0;//班级类型

                    // The integer ChangeID is appended to the SQL text instead of being a
                    // parameter, and the parameters are cleared because the command is reused.
                    Comm.CommandText = "Select Change.StuClassID,Change.IntoAccount,Change.Lessons,StuClass.StudentID,Change.PaymentID,Change.DateAndTime,StuClass.SchoolID, StuClass.SchoolName, StuClass.QType from Change,StuClass where Change.StuClassID = StuClass.StuClassID and Change.ChangeID =";
                    Comm.CommandText += ChangeID;
                    Comm.Parameters.Clear();
                    OleDbDataReader dr = Comm.ExecuteReader();
                    // If several rows were returned, the last one's values are kept.
                    while (dr.Read())
                    {
                        StuClassID = (int)dr[0];
                        // Only the amount and lessons are null-checked; the other columns are cast
                        // directly.
                        if (!(dr[1] == Convert.DBNull))
                        {
                            LastIntoAccount = Convert.ToDecimal(dr[1]);//获得上次的退出金额,验证其是否发生改变
                        }
                        if (!(dr[2] == Convert.DBNull))
                        {
                            Remainder = Convert.ToDecimal(dr[2]);
                        }
                        StudentID = (int)dr[3];
                        PaymentID = (int)dr[4];
                        LastDateAndTime = Convert.ToDateTime(dr[5]);
                        LastSchoolID = (int)dr[6];
                        LastSchoolName =(string)dr[7];
                        QType = (int)dr[8];
                    }
                    // The reader has to be closed before the same command and connection run
                    // anything else.
                    dr.Close();
                    // Time-based enrolments cannot be saved without an expiry date.
                    if (QType == 2)
                    {
                        if (ExpiryDate == null || ExpiryDate.ToString().Length == 0) ErrorManger.Throw("到期时间不能为空。");
                    }
                    #endregion
                    #region 修改支付类型
                    //考虑到支付项可能多次结算到同一支付项，因此，只有在金额或时间发生改变时，才要修改支付方式
                    if (LastIntoAccount != swq.Tools.GetDecimal(IntoAccount.ToString())
                        || LastDateAndTime != DateTime.Parse(DateAndTime)
                        )
                    {
                        // The payment is updated only when the amount or the exact timestamp
                        // differs, since a difference of seconds counts as a change.
                        PaymentManager.UpdatePayment(Comm, swq.Tools.GetDecimal(IntoAccount.ToString())
                            , DateAndTime, LastSchoolID, LastSchoolName, true, PaymentID);
                    }
                    #endregion
                    #region 刷新班级剩余课时
                    // Passes old minus new refunded lessons, matching the sign used elsewhere
                    // (InsertChangeTran passes -Lessons, DeleteChangeTran +Lessons). Example: old
                    // 10, new 6 gives +4, so 4 lessons go back to the enrolment.
                    if (QType == 1)
                    {
                        //重新计算大于0的课时,特别注意：退出课时-100s，如果加上所有重新设置项都共享该课时，结果将反而加大课时
                        ProgressManager.StuClass_Edit_Lessons(Comm, Remainder - Lessons, ExpiryDate, StuClassID);
                    }
                    else
                    {
                        //因为到期时间是不能为空的
                        Comm.Parameters.Clear();
                        // Time-based enrolments take the lessons and expiry as given, with the
                        // expiry normalised by GetDayMaxTime.
                        Comm.CommandText = "Update StuClass set Lessons = @Lessons, ExpiryDate = @ExpiryDate where StuClassID = @StuClassID";
                        Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
                        Comm.Parameters.Add("@ExpiryDate", OleDbType.DBTimeStamp).Value = seltevio.Data.GetDayMaxTime(ExpiryDate);
                        Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                        Comm.ExecuteNonQuery();
                    }
                    #endregion
                    //修改退费记录
                    ChangeManager.UpdateChange(Comm, ChangeType, DateAndTime, Lessons, IntoAccount, GetDateTime, NewStuClassID, UserID, TrueName, Remark, PaymentID, ChangeID);
                    #region 通过ChangeType和剩余课时修正班级的缴费状态
                    // After the update, QType 1 returns to state 1 while any lessons remain; other
                    // types do so while expiry is after today.
                    decimal Lessons_ = db.Change.GetStuClassLessons(Comm, StuClassID);
                    if (QType == 1)
                    {
                        if (Lessons_ > 0) ChangeType = 1;//如果是在展示前选择正常态，则正常态
                    }
                    else
                    {
                        if (Convert.ToDateTime(ExpiryDate).Date > cDateTime.Now.Date) ChangeType = 1;//如果是在展示前选择正常态，则正常态
                    }
                    // The state is written first, and the class is then found from the enrolment
                    // so its headcount can be recounted.
                    ChangeManager.accScStateID(Comm, StuClassID, ChangeType, DateAndTime);
                    ProgressManager.Recount_ClassStuCount(Comm, pi.db.getInt(Comm, "Select ClassID from StuClass where StuClassID = " + StuClassID));//状态可能改变，同增删一样重计班级人数
                    #endregion
                    #region 一对一，更新单价清单
                    // The price detail changes only when the lesson count changed. Old BackLesson
                    // amounts are added back to BackAmount and those rows deleted; the list is
                    // then recalculated with this refund's time and ID and written again. Example:
                    // old 5 at 120 becomes new 3, so BackAmount goes +5 then -3.
                    if (Remainder != Lessons) 
                    {
                        if (QType == 1)
                        {
                            //1. 第一步存储原有退款的明细，以便后续还原。
                            DataTable backInfo_ = pi.db.getDT(
                                Comm
                                , "SELECT *,(UnitPrice*Amount) as TotalPrice from BackLesson where ChangeID = @ChangeID"
                                , false
                                , true
                                , pi.db.Param("@ChangeID", OleDbType.Integer, ChangeID)
                                );
                            // Puts back what the original refund took from each bill item, before
                            // its rows are deleted.
                            foreach (DataRow drOld in backInfo_.Rows)
                            {
                                pi.db.exc(Comm, "Update BillItem set BackAmount= BackAmount + @Increment where BillItemID = @BillItemID", true, pi.db.Param("@Increment", OleDbType.Decimal, (decimal)drOld["Amount"]), pi.db.Param("@BillItemID", OleDbType.Integer, drOld["BillItemID"]));
                            }
                        	// The old rows have to be gone before the new detail is inserted under
                        	// the same ChangeID.
                        	pi.db.exc(Comm, "Delete from BackLesson where ChangeID = @ChangeID", true, pi.db.Param("@ChangeID", OleDbType.Integer, ChangeID));

                            //2. 重新获取新的退款明细
                            DataTable dtBackLessonInfo = LessonPriceManger.GetBackLessonInfo(Comm, StuClassID, Lessons, DateAndTime, ChangeID);

                            //3. 第三步，更换为新的完成。
                            foreach (DataRow drNew in dtBackLessonInfo.Rows)
                            {
                                // Each new row is stored and its amount subtracted from the bill
                                // item, the same way InsertChangeTran does it.
                                pi.db.exc(Comm, "Insert into BackLesson(ChangeID,BillItemID,Amount,UnitPrice)values(@ChangeID,@BillItemID,@Amount,@UnitPrice)"
                                    , true
                                    , pi.db.Param("@ChangeID", OleDbType.Integer, ChangeID)
                                    , pi.db.Param("@BillItemID", OleDbType.Integer, drNew["BillItemID"])
                                    , pi.db.Param("@Amount", OleDbType.Decimal, drNew["Amount"])
                                    , pi.db.Param("@UnitPrice", OleDbType.Decimal, drNew["UnitPrice"]));
                                //更新明细金额
                                pi.db.exc(Comm, "Update BillItem set BackAmount= BackAmount + @Increment where BillItemID = @BillItemID", true, pi.db.Param("@Increment", OleDbType.Decimal, -(decimal)drNew["Amount"]), pi.db.Param("@BillItemID", OleDbType.Integer, drNew["BillItemID"]));
                            }
                        }
                    }
                    #endregion
                    #region 一对一，重建课时课价数组
                    // The price model is rebuilt only when the BackLesson detail was rebuilt
                    // above.
                    if (Remainder != Lessons) 
                    {
                        if (QType == 1)
                        {
                            LessonPriceManger.CreateLessonPriceArray(Comm, StuClassID);//重建课时课价模型
                            LessonPriceManger.accAttendPrice(Comm, StuClassID);//刷新已上课时和已上课程费用
                        }
                    }
                    #endregion
                    // Returns true after commit; failures surface as exceptions rather than false.
                    tran.Commit();
                    return true;
                }
                catch (OleDbException err)
                {
                    tran.Rollback();
                    throw err;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        /// <summary>
        /// 重置退款记录
        /// </summary>
        public static bool DeleteChangeTran(int ChangeID)
        {
            // Undoes a refund in one transaction: Change row, payment, lessons, state, headcount
            // and QType 1 price detail.
            using (OleDbConnection Conn = new OleDbConnection(connectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction tran = Conn.BeginTransaction();
                Comm.CommandTimeout = tranTimeOut;
                Comm.Transaction = tran;
                try
                {
                    //分布式锁
                    VELLEREN.db.TimeLock.CallTimeLock(Comm, ChangeID, KeyName.ChangeID);

                    #region 取得需要的参数，如案例ID，购买的课程ID等信息
                    // These stay at their defaults if no row matches; the casts below assume
                    // non-null amount, lessons and IDs.
                    int StuClassID = 0;//班级ID
                    decimal Account = 0;//退费金额
                    decimal Lessons = 0;
                    int StudentID = 0;//学员ID
                    int ClassID = 0;//班级ID
                    int PaymentID = 0;//支付ID
                    string DateAndTime = "";//上一次发生交易的时间
                    int UnitID = 0;//单位类型
                    int QType = 0;

                    // Course is joined to get its UnitID, which later decides whether BackLesson
                    // detail is unwound.
                    Comm.CommandText = @"Select Change.StuClassID,Change.IntoAccount,Change.Lessons,Change.DateAndTime,StuClass.StudentID,StuClass.ClassID,Change.PaymentID,Course.UnitID,StuClass.QType 
                                            from Change,StuClass,Class,Course 
                                            where Change.StuClassID = StuClass.StuClassID 
                                            and StuClass.ClassID = Class.ClassID
                                            and Course.CourseID = Class.CourseID
                                            and Change.ChangeID =";
                    Comm.CommandText += ChangeID;
                    Comm.Parameters.Clear();
                    OleDbDataReader dr = Comm.ExecuteReader();
                    while (dr.Read())
                    {
                        StuClassID = (int)dr[0];
                        Account = (decimal)dr[1];
                        Lessons = (decimal)dr[2];
                        DateAndTime = dr[3].ToString();
                        StudentID = (int)dr[4];
                        ClassID = (int)dr[5];
                        PaymentID = (int)dr[6];
                        UnitID = (int)dr[7];
                        QType = (int)dr[8];
                    }
                    // The reader has to be closed before the command is reused.
                    dr.Close();
                    #endregion
                    #region 刪除退費記錄
                    // The Change row is deleted first; the BackLesson rows remain until the unit-1
                    // step below reads and removes them by the same ChangeID.
                    ChangeManager.DelChange(Comm, ChangeID);
                    #endregion
                    #region 刪除支付記錄
                    // The payment tied to this refund is removed within the same transaction.
                    PaymentManager.DeletePayment(Comm, StudentID, PaymentID);
                    #endregion
                    #region 刷新班级剩余课时
                    // QType 1 gets its refunded lessons back; time-based enrolments keep the
                    // lessons and expiry set when the refund was made.
                    if (QType == 1)
                    {
                        ProgressManager.StuClass_Edit_Lessons(Comm, Lessons, Convert.DBNull, StuClassID);
                    }
                    #endregion
                    #region 重新计算班级的课时状态，将班级状态再改为正常态
                    // The state returns to 1, which also clears ChangeDate.
                    ChangeManager.accScStateID(Comm, StuClassID, 1, DateAndTime);//固定为正常态
                    #endregion
                    #region 刷新相关汇总班级当前数量
                    ProgressManager.Recount_ClassStuCount(Comm, ClassID);
                    #endregion
                    #region 1对1相关，重置所有退款单价清单，刷新退费的销售明细金额
                    // This step keys on the course's UnitID, whereas the lesson and price-model
                    // steps key on the enrolment's QType.
                    if (UnitID == 1)
                    {
                        DataTable dt = pi.db.getDT(
                            Comm
                            , "SELECT *,(UnitPrice*Amount) as TotalPrice from BackLesson where ChangeID = @ChangeID"
                            , false
                            , true
                            , pi.db.Param("@ChangeID", OleDbType.Integer, ChangeID)
                            );
                        foreach (DataRow dr_ in dt.Rows)
                        {
                            //更新明细金额
                            pi.db.exc(Comm, "Update BillItem set BackAmount= BackAmount + @Increment where BillItemID = @BillItemID", true, pi.db.Param("@Increment", OleDbType.Decimal, (decimal)dr_["Amount"]), pi.db.Param("@BillItemID", OleDbType.Integer, dr_["BillItemID"]));
                        }
                    	pi.db.exc(Comm, "Delete from BackLesson where ChangeID = @ChangeID", true, pi.db.Param("@ChangeID", OleDbType.Integer, ChangeID));
                    }
                    #endregion
                    #region 1对1，重新计算班级的课时课价数组
                    // The price model is rebuilt at once; the attendance cost refresh runs only
                    // when AttendIncomeDetails is on, and is queued through AsynUpdate instead
                    // when AsynAttendFee is on.
                    if (QType == 1)
                    {
                        LessonPriceManger.CreateLessonPriceArray(Comm, StuClassID);
                        if (seltevio.AttendIncomeDetails)
                        {
                            //退卡业务使用异步刷新，因为可能发生连续退费，频繁计算成本
                            if (seltevio.AsynAttendFee)
                            {
                                AsynUpdate.InsertAsynUpdate(Comm, 1, StuClassID);
                            }
                            else
                            {
                                LessonPriceManger.accAttendPrice(Comm, StuClassID);
                            }
                        }
                    }
                    #endregion
                    // The method returns true only after commit.
                    tran.Commit();
                    return true;
                }
                catch (OleDbException err)
                {
                    tran.Rollback();
                    throw err;
                }
                finally
                {
                    Comm.Dispose();
                    Conn.Close();
                }
            }
        }

        //----------------------------------------------
        private static int InsertChange(OleDbCommand Comm
            , int StuClassID
            , int ChangeType
            , string DateAndTime
            , decimal Lessons
            , object IntoAccount
            , object GetDateTime
            , object NewStuClassID
            , int UserID
            , string TrueName
            , string Remark
            , int PaymentID)
        {
            // OleDb binds parameters by position, so they are added in the same order as the
            // placeholders in the SQL text.
            Comm.CommandText = "Insert into Change(StuClassID,ChangeType,DateAndTime,Lessons,IntoAccount,GetDateTime,NewStuClassID,UserID,TrueName,Remark,PaymentID)values(@StuClassID,@ChangeType,@DateAndTime,@Lessons,@IntoAccount,@GetDateTime,@NewStuClassID,@UserID,@TrueName,@Remark,@PaymentID)";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            // ChangeType is sent as text of at most five characters.
            Comm.Parameters.Add("@ChangeType", OleDbType.VarChar, 5).Value = ChangeType;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@IntoAccount", OleDbType.Currency).Value = IntoAccount;
            // GetDateTime passes through GetDayMaxTime before it is stored.
            Comm.Parameters.Add("@GetDateTime", OleDbType.DBTimeStamp).Value = seltevio.Data.GetDayMaxTime(GetDateTime);
            Comm.Parameters.Add("@NewStuClassID", OleDbType.Integer).Value = NewStuClassID;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 500).Value = Remark;
            Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
            Comm.ExecuteNonQuery();
            // Runs on the same connection right after the insert, so it returns the identity that
            // insert created.
            Comm.CommandText = "Select @@IDENTITY";
            Comm.Parameters.Clear();
            return Convert.ToInt32(Comm.ExecuteScalar());
        }
        /// <summary>
        /// Overwrites every editable column of one Change row, using the caller's command and
        /// transaction.
        /// </summary>
        private static void UpdateChange(OleDbCommand Comm
            , int ChangeType
            , string DateAndTime
            , decimal Lessons
            , object IntoAccount
            , object GetDateTime
            , object NewStuClassID
            , int UserID
            , string TrueName
            , string Remark
            , int PaymentID
            , int ChangeID)
        {
            // Parameters follow placeholder order, with ChangeID last to match the WHERE clause.
            Comm.CommandText = "Update Change set ChangeType=@ChangeType,DateAndTime=@DateAndTime,Lessons=@Lessons,IntoAccount=@IntoAccount,GetDateTime=@GetDateTime,NewStuClassID=@NewStuClassID,UserID=@UserID,TrueName=@TrueName,Remark=@Remark,PaymentID=@PaymentID where ChangeID=@ChangeID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ChangeType", OleDbType.VarChar, 5).Value = ChangeType;
            Comm.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = DateAndTime;
            Comm.Parameters.Add("@Lessons", OleDbType.Decimal).Value = Lessons;
            Comm.Parameters.Add("@IntoAccount", OleDbType.Decimal).Value = IntoAccount;
            Comm.Parameters.Add("@GetDateTime", OleDbType.DBTimeStamp).Value = seltevio.Data.GetDayMaxTime(GetDateTime);
            Comm.Parameters.Add("@NewStuClassID", OleDbType.Integer).Value = NewStuClassID;
            Comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
            Comm.Parameters.Add("@TrueName", OleDbType.VarChar, 50).Value = TrueName;
            Comm.Parameters.Add("@Remark", OleDbType.VarChar, 255).Value = Remark;
            Comm.Parameters.Add("@PaymentID", OleDbType.Integer).Value = PaymentID;
            Comm.Parameters.Add("@ChangeID", OleDbType.Integer).Value = ChangeID;
            Comm.ExecuteNonQuery();
        }
        /// <summary>
        /// Deletes one Change row on the caller's command; related payment and BackLesson rows are
        /// left to the caller.
        /// </summary>
        private static void DelChange(OleDbCommand Comm, int ChangeID)
        {
            Comm.CommandText = "Delete From Change where ChangeID = @ChangeID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ChangeID", OleDbType.Integer);
            Comm.Parameters["@ChangeID"].Value = ChangeID;
            Comm.ExecuteNonQuery();
        }


        /// <summary>
        /// Sets the enrolment's state and change date together on the caller's command.
        /// </summary>
        private static void accScStateID(OleDbCommand Comm, int StuClassID, int ScStateID, string ChangeDate)
        {
            Comm.CommandText = "Update StuClass set ScStateID = @ScStateID,ChangeDate=@ChangeDate where StuClassID=@StuClassID";
            Comm.Parameters.Clear();
            Comm.Parameters.Add("@ScStateID", OleDbType.Integer).Value = ScStateID;
            OleDbParameter para = Comm.Parameters.Add("@ChangeDate", OleDbType.DBTimeStamp);
            // States 1 and 2 leave no change date; any other state, such as 3 from a transfer,
            // records ChangeDate.
            switch (ScStateID)
            {
                case 1:
                case 2:
                    para.Value = Convert.DBNull;
                    break;
                default:
                    para.Value = ChangeDate;
                    break;
            }
            Comm.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
            Comm.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates and stores a one-item sale bill for the transfer, in its own bill transaction,
        /// and returns the new bill ID.
        /// </summary>
        private static long SimpleBill(
            int StudentID
            , int CourseID
            , string CourseName
            , int UnitID
            , string UnitName
            , decimal UnitPrice
            , decimal Discount
            , decimal Amount
            , decimal TotalPrice
            , int SchoolID
            , string SchoolName
            , int UserID
            , string TrueName)
        {

            // The sale framework gives the column layout, and one row for the course is added.
            DataTable dt = DataFrameworks.BillSellFramework();
            // 转班单还记下课程的价格套餐（BillManager.GetPackage，0 为标准单价）；销售框架没有这两列，比较时不看它们
            dt.Columns.Add("PackageID", typeof(int));
            dt.Columns.Add("PackageName", typeof(string));
            DataRow dr = dt.NewRow();
            dr["BillItemID"] = 0;
            dr["ProductID"] = CourseID;
            dr["ProductName"] = CourseName;
            dr["PackageID"] = 0;
            dr["PackageName"] = "";
            // QType is given the unit, so the bill item's type follows the transferred unit.
            dr["QType"] = UnitID;//UnitID;
            dr["UnitID"] = UnitID;
            dr["UnitName"] = UnitName;
            dr["UnitPrice"] = UnitPrice;
            dr["Amount"] = Amount;
            dr["Discount"] = Discount;
            // ServiceID 0 and KeyID 0 leave the item unlinked; FastChangeClass links the enrolment
            // to it afterwards.
            dr["ServiceID"] = 0;
            dr["KeyID"] = 0;//转入班级的选班由 FastChangeClass 建立，单据不指向班级
            dr["ProductType"] = 1;
            dt.Rows.Add(dr);
            // The new ID is the day's highest bill ID plus 1, where the lower bound is the day's
            // yyyyMMdd prefix followed by six zeros; for example, a maximum ending in 000041 gives
            // one ending in 000042.
            long BillID = db.Bill.GetMaxBillID(int.Parse(cDateTime.Now.ToString("yyyyMMdd")), long.Parse(cDateTime.Now.ToString("yyyyMMdd") + "000000")) + 1;
            // The amount due is TotalPrice - Discount. With the per-lesson example, 1000 - (-0.02)
            // = 1000.02, which equals UnitPrice × Amount, and payment is taken from the wallet.
            BillManager.InsertBillTran(
                true
                , BillID
                , StudentID
                , cDateTime.Now.ToString()
                , (TotalPrice - Discount)
                , Discount
                , TotalPrice
                , TotalPrice
                , 0
                , "自动处理"
                , SchoolID
                , SchoolName
                , UserID
                , TrueName
                , 2//钱包支付
                , "钱包"
                , dt);
            // FastChangeClass uses this ID to find the bill's item and to delete the bill if the
            // final stage fails.
            return BillID;
        }
    }

}
