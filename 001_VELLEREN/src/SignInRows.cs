/*
 * Holds a set of scheduled lesson slots (Item) and answers sign-in questions about them relative
 * to a base date, which defaults to the current time. Each slot carries three sign times; Start,
 * End and Current pick the slots whose window contains the base date. The Found methods locate the
 * last attended slot, the last slot still awaiting sign-out, and the unattended slots in between.
 * Every result is a new ItemCollection holding the same Item objects, so changes made through one
 * are seen in all.
 */
using System;
using System.Collections.Generic;

namespace VELLEREN
{
    /// <summary>
    /// 正常签到表目的是将时间画成建成多个集合
    /// </summary>
    public partial class SignInRows
    {
        /// <summary>
        /// Filled by callers through Items; every query method reads this list.
        /// </summary>
        private SignInRows.ItemCollection items = null;

        /// <summary>
        /// Reference point for every window and date check; both constructors overwrite MinValue.
        /// </summary>
        private System.DateTime baseDate = System.DateTime.MinValue;

        public SignInRows()
        {
            items = new ItemCollection();
            baseDate = cDateTime.Now;
        }

        public SignInRows(System.DateTime _baseDate)
        {
            items = new ItemCollection();
            baseDate = _baseDate;
        }

        public System.DateTime BaseDate
        {
            get
            {
                return baseDate;
            }
            set
            {
                baseDate = value;
            }
        }

        public SignInRows.ItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// 早签到集合
        /// </summary>
        /// <returns></returns>
        public SignInRows.ItemCollection Start()
        {
            // Side effect: every slot that started before the base date gets AtStateID 2, whether
            // or not it is returned. Both ends are inclusive, so a base date exactly at
            // SignMiddleTime appears in both Start and End.
            SignInRows.ItemCollection result = new ItemCollection();
            foreach (Item item in items)
            {
                //可能切换签到模式
                if (item.StartDate < this.baseDate)
                {
                    item.AtStateID = 2;
                }

                if (this.baseDate >= item.SignStartTime && this.baseDate <= item.SignMiddleTime)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// 晚签退集合
        /// </summary>
        /// <returns></returns>
        public SignInRows.ItemCollection End()
        {
            // The window runs from SignMiddleTime to SignEndTime, both ends inclusive.
            SignInRows.ItemCollection result = new ItemCollection();
            foreach (Item item in items)
            {
                if (this.baseDate >= item.SignMiddleTime && this.baseDate <= item.SignEndTime)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public SignInRows.ItemCollection Current()
        {
            // Spans the whole window from SignStartTime to SignEndTime, so it matches the union of
            // Start and End when SignMiddleTime lies between them.
            SignInRows.ItemCollection result = new ItemCollection();
            foreach (Item item in items)
            {
                if (this.baseDate >= item.SignStartTime && this.baseDate <= item.SignEndTime)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// 最后一条没有签退的
        /// </summary>
        /// <returns></returns>
        public SignInRows.Item FoundLastNotOnOutItem()
        {
            // Among End's slots with Attended false, the latest EndDate wins. On a tie the
            // earlier-listed slot is kept, and null means none qualified.
            SignInRows.Item item = null;

            SignInRows.ItemCollection Ei = End();

            foreach (Item rowItem in Ei)
            {
                if (rowItem.Attended == false)
                {
                    if (item == null)
                    {
                        item = rowItem;
                    }
                    else
                    {
                        if (item.EndDate < rowItem.EndDate) item = rowItem;
                    }

                }
            }
            return item;
        }

        /// <summary>
        /// 最后一条签到了的
        /// </summary>
        /// <returns></returns>
        public SignInRows.Item FoundLastOn()
        {
            // Searches every slot, not just one window, for the attended slot with the latest
            // StartDate; ties go to the first listed.
            SignInRows.Item item = null;

            foreach (Item rowItem in Items)
            {
                //如果已经签到
                if (rowItem.Attended)
                {
                    if (item == null)
                    {
                        item = rowItem;
                    }
                    else
                    {
                        if (item.StartDate < rowItem.StartDate) item = rowItem;
                    }

                }
            }
            return item;
        }

        /// <summary>
        /// 中间那些没有签到过的东东
        /// </summary>
        /// <returns></returns>
        public ItemCollection FoundMiddleItems()
        {
            // With no attended slot the result is empty. Example: attended at 08:00, unattended
            // slots at 10:00 and 14:00, base date 12:00 gives only the 10:00 slot. An unattended
            // slot starting at the same time as the attended one also counts.
            SignInRows.Item item = this.FoundLastOn();
            SignInRows.ItemCollection result = new ItemCollection();
            if (item != null)
            {
                foreach (Item rowItem in this.items)
                {
                    //开始签到没有未开课的，如果没有签到，又不是当前那个
                    if (rowItem.StartDate >= item.StartDate && rowItem.StartDate < baseDate && rowItem.Attended == false)
                    {
                        result.Add(rowItem);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 指定一段时间
        /// </summary>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public ItemCollection PeriodOfTime(DateTime starttime, DateTime endtime)
        {
            // StartDate must fall in the half-open range [starttime, endtime), so a slot starting
            // exactly at endtime is left out.
            SignInRows.ItemCollection result = new ItemCollection();
            foreach (Item item in this.items)
            {
                if (item.StartDate >= starttime && item.StartDate < endtime)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public partial class Item
        {
            /// <summary>
            /// 备课ID
            /// </summary>
            public int LessonTimeID;

            /// <summary>
            /// 具体日期
            /// </summary>
            public DateTime StartDate;

            public DateTime EndDate;

            public decimal CourseProgress;

            /// <summary>
            /// 课程总课次
            /// </summary>
            public decimal StuClassLessons;

            /// <summary>
            /// 已签到次数
            /// </summary>
            public decimal Lessons;

            /// <summary>
            /// 1课程 2假期 3补课
            /// </summary>
            public int LessonType;

            public int StuClassID;
            public int ClassID;
            public DateTime SignStartTime;
            public DateTime SignMiddleTime;
            public DateTime SignEndTime;

            /// <summary>
            /// Only QType 1 and 2 can be full, and any other QType never is. Both check the same
            /// two conditions in a different order, so they give the same answer. A slot is full
            /// when a positive lesson total has been reached by CourseProgress, or when ExpiryDate
            /// is a DateTime earlier than this slot's EndDate.
            /// </summary>
            public bool Full { get { 
                bool result = false; 
                switch(this.QType){
                    case 1:
                        if (this.StuClassLessons > 0 && this.CourseProgress >= this.StuClassLessons) return true;
                        if (this.ExpiryDate is DateTime)
                        {
                            if ((DateTime)this.ExpiryDate < this.EndDate) return true;
                        }
                        break;
                    case 2:
                        if (this.ExpiryDate is DateTime)
                        {
                            if ((DateTime)this.ExpiryDate < this.EndDate) return true;
                        }
                        if (this.StuClassLessons > 0 && this.CourseProgress >= this.StuClassLessons) return true;
                        break;
                }
                return result; } }
            /// <summary>
            /// A StuClassLessons of 0 or less means no limit, so the count never fills. With 20
            /// lessons and CourseProgress 20, the slot is full.
            /// </summary>
            public bool LessonFull
            {
                get
                {
                    if (this.StuClassLessons > 0 && this.CourseProgress >= this.StuClassLessons)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// Compares the expiry with the current time, not with EndDate as Full does.
            /// </summary>
            public bool DateFull {
                get {
                     if (this.ExpiryDate is DateTime)
                        {
                            if ((DateTime)this.ExpiryDate < cDateTime.Now) return true;
                            else return false;
                        }
                     else
                     {
                         return false;
                     }
                } 
            }

            public int AtStateID = 1;
            /// <summary>
            /// 是否已经考勤
            /// </summary>
            public bool Attended = false;
            public int AttendID=0;
            public bool OneVOne = false;
            public int CreateType = 0;
            public object SignOn = DBNull.Value;
            public object SignOut = DBNull.Value;
            /// <summary>
            /// Full and DateFull test this with "is DateTime", so null or DBNull means no expiry.
            /// </summary>
            public object ExpiryDate = null;

            /// <summary>
            /// 1按班级 2门课程 3按班级+上课日
            /// </summary>
            public int QType = 0;


            public SignInRowPosition Position = SignInRowPosition.Unknown;
            public int UpStart = -1;
            public int UpEndAndDownStart = -1;
            public int DownEnd = -1;

        }

        /// <summary>
        /// Enumeration walks the live list, so adding to the same collection while iterating it
        /// throws InvalidOperationException.
        /// </summary>
        public class ItemCollection
        {
            private System.Collections.Generic.List<Item> items = new System.Collections.Generic.List<Item>();

            public System.Collections.Generic.IEnumerator<Item> GetEnumerator()
            {
                foreach (Item item in items)
                {
                    yield return item;
                }
            }

            public Item this[int i]
            {
                get { return items[i]; }
                set { items[i] = value; }
            }

            public void Add(Item item)
            {
                items.Add(item);
            }

            public int Count { get { return items.Count; } }

            /// <summary>
            /// 与指定节点交叉的自己这一方的节点
            /// </summary>
            /// <param name="item"></param>
            /// <returns></returns>
            public SignInRows.ItemCollection CrossItems(SignInRows.Item item)
            {
                // A slot crosses the given one when it starts within [item.StartDate,
                // item.EndDate), ends within (item.StartDate, item.EndDate], or strictly contains
                // it. Slots that only touch do not cross: 09:00–11:00 crosses 10:00–12:00 but not
                // 11:00–12:00. Full slots are left out.
                SignInRows.ItemCollection result = new ItemCollection();
                foreach (Item rowItem in items)
                {

                    if (item.StartDate <= rowItem.StartDate && item.EndDate > rowItem.StartDate ||
                        item.StartDate < rowItem.EndDate && item.EndDate >= rowItem.EndDate
                        || item.StartDate > rowItem.StartDate && item.EndDate < rowItem.EndDate
                        )
                    {
                        if(!rowItem.Full)
                        result.Add(rowItem);
                    }

                }
                return result;
            }

            public ItemCollection GetAttended()
            {
                ItemCollection collection = new ItemCollection();
                foreach (Item rowItem in items)
                {

                    if (rowItem.Attended)
                        collection.Add(rowItem);

                }
                return collection;
            }

            /// <summary>
            /// "Last" means last in insertion order, not latest in time, unlike FoundLastOn, which
            /// compares StartDate.
            /// </summary>
            public Item GetLastAttended()
            {
                ItemCollection collection = new ItemCollection();
                foreach (Item rowItem in items)
                {
                    if (rowItem.Attended)
                        collection.Add(rowItem);
                }
                if(collection.Count>0)
                    return collection[collection.Count - 1];
                return null;
            }


            /// <summary>
            /// Also by insertion order; an empty collection gives null.
            /// </summary>
            public Item GetLastItem()
            {
                if (items.Count > 0)
                    return items[items.Count - 1];
                return null;
            }

        }


    }
}
