/*
 * Keeps a list of sign-in items and one reference time, and answers questions about which items
 * fall in their sign-in windows at that time. All queries read the same shared collection and
 * compare against the same base date, so changing BaseDate changes every later result. Start also
 * writes to the items it scans, setting AtStateID. FoundMiddleItems builds on FoundLastOn, and
 * FoundLastNotOnOutItem builds on End.
 */
using System;
using System.Data;  
using SignItem = VELLEREN.SignInRows.Item;
using SignItemCollection = VELLEREN.SignInRows.ItemCollection;

namespace VELLEREN.Kernel
{
    public class SelfSignInManager
    {
        /// <summary>
        /// The property below has no setter, so this reference stays the collection created in the
        /// constructor.
        /// </summary>
        SignItemCollection items = null;
        /// <summary>
        /// Every window check compares against this value; the setter lets a caller move the
        /// reference time without rebuilding the items.
        /// </summary>
        DateTime baseDate = DateTime.MinValue;
        public DataTable dtOneClass = new DataTable(); //选中班级的考勤数据 
        public SelfSignInManager()
        {
            this.items = new SignItemCollection();
            this.baseDate = cDateTime.Now;
        }

        /// <summary>
        /// Lets the queries be evaluated at a chosen moment instead of the current time.
        /// </summary>
        public SelfSignInManager(DateTime _baseDate)
        {
            this.items = new SignItemCollection();
            this.baseDate = _baseDate;
        }

        public DateTime BaseDate
        {
            get
            {
                return this.baseDate;
            }
            set
            {
                this.baseDate = value;
            }
        }

        public SignItemCollection Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// 上课之前那段时间内没有识读的信息
        /// </summary>
        /// <returns></returns>
        public SignItemCollection Start()
        {
            SignItemCollection tmpItems = new SignItemCollection();

            foreach (SignItem item in this.items)
            {
                // This runs for every item, not only those returned, so calling Start changes item
                // state in place.
                if (item.StartDate < this.baseDate)
                {
                    item.AtStateID = 2;    //开始界面显示迟到
                }
                // Both ends are inclusive, and End also includes SignMiddleTime, so at base date
                // exactly equal to SignMiddleTime an item appears in both Start and End.
                if (this.baseDate >= item.SignStartTime && this.baseDate <= item.SignMiddleTime)
                {
                    tmpItems.Add(item);
                }
            }

            return tmpItems;
        }

        /// <summary>
        /// 上课之后到结束这段时间内没有刷卡识读的
        /// </summary>
        /// <returns></returns>
        public SignItemCollection End()
        {
            SignItemCollection tmpItems = new SignItemCollection();

            foreach (SignItem item in this.items)
            {
                if (this.baseDate >= item.SignMiddleTime && this.baseDate <= item.SignEndTime)
                {
                    tmpItems.Add(item);
                }
            }

            return tmpItems;
        }

        /// <summary>
        /// 寻找已经开始的课程
        /// </summary>
        /// <returns></returns>
        public SignItemCollection Current()
        {
            SignItemCollection tmpItems = new SignItemCollection();

            foreach (SignItem item in this.items)
            {
                // Inclusive from SignStartTime to SignEndTime, so this covers both the Start and
                // End windows.
                if (this.baseDate >= item.SignStartTime && this.baseDate <= item.SignEndTime)
                {
                    tmpItems.Add(item);
                }
            }

            return tmpItems;
        }
        /// <summary>
        /// 找到最后一个未签的记录
        /// </summary>
        /// <returns></returns>
        public SignItem FoundLastNotOnOutItem()
        {
            SignItem lastItem = null;
            // Only unattended items inside their End window are candidates; returns null if there
            // are none.
            SignItemCollection esitems = this.End();

            foreach (SignItem item in esitems)
            {
                if (!item.Attended)
                {
                    if (lastItem == null)
                    {
                        lastItem = item;
                    }
                    else
                    {
                        // Strict less-than keeps the first item met when EndDate values tie, so
                        // collection order decides ties.
                        if (lastItem.EndDate < item.EndDate)
                        {
                            lastItem = item;
                        }
                    }
                }
            }

            return lastItem;
        }

        /// <summary>
        /// 找到最后一个已签的记录
        /// </summary>
        /// <returns></returns>
        public SignItem FoundLastOn()
        {
            SignItem lastItem = null;
          
            foreach (SignItem item in this.Items)
            {
                if (item.Attended)
                {
                    if (lastItem == null)
                    {
                        lastItem = item;
                    }
                    else
                    {
                        // Ties on StartDate keep the earlier item in collection order, as above.
                        if (lastItem.StartDate < item.StartDate)
                        {
                            lastItem = item;
                        }
                    }
                }
            }

            return lastItem;
        }
        /// <summary>
        /// 找到最后一个已签记录之后至今未签的记录
        /// </summary>
        /// <returns></returns>
        public SignItemCollection FoundMiddleItems()
        {
            SignItem lastonItem = this.FoundLastOn();
            SignItemCollection item = new SignItemCollection();
            // With no attended item at all, nothing is added and an empty collection is returned.
            if (lastonItem != null)
            {
                foreach (SignItem i in items)
                {
                    // The lower bound is inclusive, so unattended items starting at the same time
                    // as the last attended one are included, while items starting at or after base
                    // date are not.
                    if (i.StartDate >= lastonItem.StartDate &&
                        i.StartDate < this.baseDate && !i.Attended)
                    {
                        item.Add(i);
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// 获取指定开始时间和结束时间中的课程总集
        /// </summary>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public SignItemCollection PeriodOfTime(DateTime starttime, DateTime endtime)
        {
            SignItemCollection tmpItems = new SignItemCollection();

            foreach (SignItem item in this.items)
            {
                // The range is half-open: with periods 8:00 to 10:00 and 10:00 to 12:00, an item
                // starting at 10:00 lands only in the second.
                if (item.StartDate >= starttime && item.StartDate < endtime)
                {
                    tmpItems.Add(item);
                }
            }

            return tmpItems;
        }


    }
}
