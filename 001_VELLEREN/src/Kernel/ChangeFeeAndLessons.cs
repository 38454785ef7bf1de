using System;
using System.Data;
using System.Data.OleDb;
using static VELLEREN.swq;
using static VELLEREN.SafeConverter;
using static VELLEREN.db;

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 退费转班单
    /// </summary>
    public class ChangeFeeAndLessons
    {
        /// <summary>
        /// Account, Lessons, QType, LastUnitID and StudentID start at -1. The three deduction
        /// totals and OptimizeValue start at 0. Msg and LastUnitName start empty, and backInfo and
        /// ExpiryDate start null.
        /// </summary>
        public ChangeFeeAndLessons() { }
        /// <summary>
        /// 账户余额
        /// </summary>
        public decimal Account = -1;
        /// <summary>
        /// 课时余量 
        /// </summary>
        public decimal Lessons = -1;
        /// <summary>
        /// 转出班级的计费方式
        /// </summary>
        public int QType = -1;
        /// <summary>
        /// 转款项状态
        /// </summary>
        public string Msg = "";
        /// <summary>
        /// 课时按比例退还
        /// </summary>
        public DataTable backInfo = null;
        /// <summary>
        /// 转出班级课程的元素ID
        /// </summary>
        public int LastUnitID = -1;
        /// <summary>
        /// 学生ID 
        /// </summary>
        public int StudentID = -1;
        /// <summary>
        /// 当转入班级的计费方式是按学期计数的时候，记录转入班级的结束日期
        /// </summary>
        public Object ExpiryDate = null;

        /// <summary>
        /// 科目单元名称
        /// </summary>
        public string LastUnitName = "";

        /// <summary>
        /// 转出班级，学生总扣费
        /// </summary>
        public decimal orBillItemAllAccount = 0m;
        /// <summary>
        /// 退转班单扣费
        /// </summary>
        public decimal orChangeAllAccount = 0m;
        /// <summary>
        /// 其它出账单扣费
        /// </summary>
        public decimal orAllAccount = 0m;

        /// <summary>
        /// 优化值
        /// 因退费结果与实际情况有误差，这里进行优化
        /// </summary>
        public decimal OptimizeValue = 0m;
    }

}
