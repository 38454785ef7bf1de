/*
 * Holds the sign-in enums and SignInRows' time-window logic. Each Item's window comes from its
 * StartDate and EndDate shifted by minute offsets. The item's own UpStart, UpEndAndDownStart or
 * DownEnd wins when it is 0 or more. Start, End and Current call Prepare to set every window and
 * then every lesson's back-to-back position before the parameterless overload runs. FoundStart
 * recomputes positions only and returns the most recent started run of lessons.
 */
using System;
using System.Collections.Generic;

namespace VELLEREN
{
    /// <summary>
    /// 一节课在连堂（前后相接的课）中的位置：连堂的第一节签到时、最后一节签退时发通知
    /// </summary>
    public enum SignInRowPosition
    {
        /// <summary>
        /// 连堂中间的课
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 连堂的第一节
        /// </summary>
        Top = 1,

        /// <summary>
        /// 连堂的最后一节
        /// </summary>
        Bottom = 2,

        /// <summary>
        /// 单独一节（既是第一节又是最后一节）
        /// </summary>
        TopAndBottom = 3
    }

    /// <summary>
    /// 员工考勤的时间卡
    /// </summary>
    public enum Timecard
    {
        /// <summary>
        /// 0 is the default value a Timecard variable takes before it is assigned.
        /// </summary>
        None = 0,

        /// <summary>
        /// 上午
        /// </summary>
        AM = 1,

        /// <summary>
        /// 下午
        /// </summary>
        PM = 2,

        /// <summary>
        /// 晚上
        /// </summary>
        Night = 3
    }

    public partial class SignInRows
    {
        public partial class Item
        {
            #region 考勤用的学员、报班信息
            public int Attend_StuCourseID;
            public int StuCourseID;

            /// <summary>
            /// 学员类型（2 为补课学员）
            /// </summary>
            public int StuType;
            public int CourseID;
            public int StudentID;
            public string StudentName;
            public int SchoolID;
            public string SchoolName;

            /// <summary>
            /// 报班剩余金额
            /// </summary>
            public decimal StuClassRemainder;

            /// <summary>
            /// 报班课时单价
            /// </summary>
            public decimal StuClassUnitPrice;

            /// <summary>
            /// 1 为补课
            /// </summary>
            public int MakeUp;

            /// <summary>
            /// 该课次是否已有考勤
            /// </summary>
            public bool AttendLD = false;

            /// <summary>
            /// 课次ID（同 LessonTimeID）
            /// </summary>
            public int LessonDegreeID
            {
                // There is a single storage for both names, so writing LessonDegreeID changes
                // LessonTimeID too.
                get { return LessonTimeID; }
                set { LessonTimeID = value; }
            }

            /// <summary>
            /// 计量方式（同 QType）
            /// </summary>
            public int QuantifiedType
            {
                // Same single storage: QuantifiedType and QType always read the same value.
                get { return QType; }
                set { QType = value; }
            }
            #endregion

            /// <summary>
            /// 由三个分钟数定出签到、签退时段
            /// </summary>
            internal void SetSignTime(int upStart, int upEndAndDownStart, int downEnd)
            {
                // Example: 08:00–09:30 with 15, 10 and 20 gives SignStartTime 07:45,
                // SignMiddleTime 09:20 and SignEndTime 09:50.
                SignStartTime = StartDate.AddMinutes(-upStart);
                SignMiddleTime = EndDate.AddMinutes(-upEndAndDownStart);
                SignEndTime = EndDate.AddMinutes(downEnd);
            }

            /// <summary>
            /// 按本课次的设置（-1 为未设）或给定的分钟数定出时段
            /// </summary>
            internal void SetSignTimeOrDefault(int upStart, int upEndAndDownStart, int downEnd)
            {
                // Only a negative own value (-1 = unset) falls back, because 0 is a valid own
                // setting. Example: UpStart 30 with upStart 15 uses 30.
                SetSignTime(UpStart >= 0 ? UpStart : upStart,
                    UpEndAndDownStart >= 0 ? UpEndAndDownStart : upEndAndDownStart,
                    DownEnd >= 0 ? DownEnd : downEnd);
            }
        }

        #region 按分钟数的时段
        /// <summary>
        /// 早签到集合：上课前 upStart 分钟至下课前 upEndAndDownStart 分钟（课次自有设置优先）
        /// </summary>
        public SignInRows.ItemCollection Start(int upStart, int upEndAndDownStart)
        {
            // downEnd is 0, so SignEndTime equals EndDate unless the lesson's own DownEnd
            // overrides it.
            Prepare(upStart, upEndAndDownStart, 0);
            return Start();
        }

        /// <summary>
        /// 晚签退集合：下课前 upEndAndDownStart 分钟至下课后 downEnd 分钟（课次自有设置优先）
        /// </summary>
        public SignInRows.ItemCollection End(int upEndAndDownStart, int downEnd)
        {
            // upStart is 0, so SignStartTime equals StartDate unless the lesson's own UpStart
            // overrides it.
            Prepare(0, upEndAndDownStart, downEnd);
            return End();
        }

        /// <summary>
        /// 整个签到、签退时段内的课
        /// </summary>
        public SignInRows.ItemCollection Current(int upStart, int downEnd)
        {
            // upEndAndDownStart is 0, so SignMiddleTime equals EndDate unless the lesson's own
            // value overrides it.
            Prepare(upStart, 0, downEnd);
            return Current();
        }

        /// <summary>
        /// 定出各课次的时段（所查时段用不到的一端给 0）和连堂位置
        /// </summary>
        private void Prepare(int upStart, int upEndAndDownStart, int downEnd)
        {
            // Windows are written into the items and stay there until the next Prepare, whose
            // minutes replace them.
            foreach (Item item in items)
            {
                item.SetSignTimeOrDefault(upStart, upEndAndDownStart, downEnd);
            }
            SetPositions();
        }

        /// <summary>
        /// 按开始时间把前后相接（后一节开始不晚于前一节下课）的课连成一组，标出各课在组中的位置
        /// </summary>
        private void SetPositions()
        {
            // The sort runs on a copy, so items keeps its order.
            List<Item> sorted = new List<Item>();
            foreach (Item item in items) sorted.Add(item);
            // List.Sort is not stable, so lessons with equal StartDate may end up in either order.
            sorted.Sort(delegate (Item a, Item b) { return a.StartDate.CompareTo(b.StartDate); });
            for (int i = 0; i < sorted.Count; i++)
            {
                // A lesson joins the one before it when it starts at or before that lesson's
                // EndDate. Example: 08–09, 09–10 and 10:30–11:30 give Top, Bottom and
                // TopAndBottom.
                bool first = i == 0 || sorted[i].StartDate > sorted[i - 1].EndDate;
                bool last = i == sorted.Count - 1 || sorted[i + 1].StartDate > sorted[i].EndDate;
                sorted[i].Position = first && last ? SignInRowPosition.TopAndBottom
                    : first ? SignInRowPosition.Top
                    : last ? SignInRowPosition.Bottom
                    : SignInRowPosition.Unknown;
            }
        }

        /// <summary>
        /// 到指定时间为止已开始的那一组连堂：从最后一节已开始的课往前，取前后相接的各节（按开始时间排列）
        /// </summary>
        public SignInRows.ItemCollection FoundStart(DateTime time)
        {
            SetPositions();
            List<Item> started = new List<Item>();
            foreach (Item item in items)
            {
                // A lesson starting exactly at time counts as started.
                if (item.StartDate <= time) started.Add(item);
            }
            started.Sort(delegate (Item a, Item b) { return a.StartDate.CompareTo(b.StartDate); });

            SignInRows.ItemCollection result = new ItemCollection();
            // Walks back from the latest started lesson while each one starts no later than the
            // previous one ends. Example: with 08–09, 09–10 and 13–14, time 13:30 keeps only
            // 13–14, while time 09:30 keeps 08–09 and 09–10.
            int from = started.Count - 1;
            while (from > 0 && started[from].StartDate <= started[from - 1].EndDate) from--;
            // With nothing started, from is -1 and Math.Max makes it 0, so the result is empty.
            for (int i = Math.Max(from, 0); i < started.Count; i++)
            {
                result.Add(started[i]);
            }
            // The lessons come out in ascending StartDate order; the caller gets a new collection,
            // but the items are the same objects.
            return result;
        }
        #endregion
    }
}

namespace VELLEREN.Kernel
{
    /// <summary>
    /// 刷卡签到的结果（数值即签到页提示音的代码）
    /// </summary>
    public enum SignInState
    {
        /// <summary>
        /// 未输入卡号
        /// </summary>
        PleaseInput = -3,

        /// <summary>
        /// 失败
        /// </summary>
        Error = -2,

        /// <summary>
        /// 未知卡号
        /// </summary>
        No = -1,

        /// <summary>
        /// 无课
        /// </summary>
        NoLesson = 0,

        /// <summary>
        /// 签到成功
        /// </summary>
        OK = 1,

        /// <summary>
        /// 已经签到
        /// </summary>
        SignIned = 2,

        /// <summary>
        /// 课时已满
        /// </summary>
        LessonEnd = 3,

        /// <summary>
        /// 签退成功
        /// </summary>
        OutOK = 4,

        /// <summary>
        /// 不在签到时段
        /// </summary>
        Invalid = 5,

        /// <summary>
        /// 课次交叉，须选课
        /// </summary>
        Conflict = 7,

        /// <summary>
        /// 一对一未排课，须选课
        /// </summary>
        NoArrange1V1 = 6,

        /// <summary>
        /// 一对一自动排课并签到成功
        /// </summary>
        SuccessOne = 11,

        /// <summary>
        /// 已经签退
        /// </summary>
        Repeat = 8,

        /// <summary>
        /// 签退时段内没有签到记录
        /// </summary>
        NoOut = 9,

        /// <summary>
        /// 欠费未签
        /// </summary>
        NoPay = 10,

        /// <summary>
        /// 服务出错
        /// </summary>
        Error3 = -4
    }
}
