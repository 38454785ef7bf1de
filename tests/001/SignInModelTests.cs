/*
 * Checks the in-memory sign-in model without a site. Items built by Lesson are added to a
 * SelfSignInManager or a SignInRows created for a fixed moment. The tests assert which items the
 * start and end queries return, the attendance state set on them and their position within runs of
 * back-to-back lessons.
 */
using System;
using VELLEREN;
using VELLEREN.Kernel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 自助签到所依的签到项集合：时段筛选、交叉课次（冲突）与连堂位置（签到/签退通知）
    /// </summary>
    public class SignInModelTests
    {
        /// <summary>
        /// Sign-in opens 30 minutes before the lesson and closes 30 minutes after it; the middle
        /// mark is the lesson's end.
        /// </summary>
        private static SignInRows.Item Lesson(int lessonTimeID, DateTime start, DateTime end)
        {
            SignInRows.Item item = new SignInRows.Item();
            item.LessonTimeID = lessonTimeID;
            item.StartDate = start;
            item.EndDate = end;
            item.SignStartTime = start.AddMinutes(-30);
            item.SignMiddleTime = end;
            item.SignEndTime = end.AddMinutes(30);
            return item;
        }

        [Fact]
        public void OverlappingLessonsInTheSignInWindowConflictUnlessTheOtherIsFull()
        {
            DateTime day = new DateTime(2026, 3, 2);
            // At 09:05 the first lesson (09:00–10:00) has begun and the second (09:30–10:30) has
            // not, yet both are inside their sign-in windows.
            SelfSignInManager ssim = new SelfSignInManager(day.AddHours(9).AddMinutes(5));
            SignInRows.Item first = Lesson(1, day.AddHours(9), day.AddHours(10));
            SignInRows.Item second = Lesson(2, day.AddHours(9).AddMinutes(30), day.AddHours(10).AddMinutes(30));
            ssim.Items.Add(first);
            ssim.Items.Add(second);

            SignInRows.ItemCollection start = ssim.Start();
            Assert.Equal(2, start.Count);
            Assert.Equal(2, first.AtStateID);   // 已上课：迟到
            Assert.Equal(1, second.AtStateID);
            Assert.Equal(2, start.CrossItems(first).Count);   // 两节交叉：须选课

            // With 10 lessons bought and 10 taken, the second lesson is full, so only the first
            // remains in the crossing set.
            second.QType = 1;
            second.StuClassLessons = 10;
            second.CourseProgress = 10;      // 课时已满的不算交叉
            Assert.Equal(1, start.CrossItems(first).Count);
            Assert.Same(second, start.GetLastItem());
        }

        [Fact]
        public void SignOutWindowFindsTheLastLessonOfBackToBackLessons()
        {
            DateTime day = new DateTime(2026, 3, 2);
            // At 10:10 only the 08:00–10:00 run is in its sign-out window. The 14:00 lesson stands
            // alone, hence TopAndBottom.
            SignInRows rows = new SignInRows(day.AddHours(10).AddMinutes(10));
            rows.Items.Add(Lesson(1, day.AddHours(8), day.AddHours(9)));
            rows.Items.Add(Lesson(2, day.AddHours(9), day.AddHours(10)));
            rows.Items.Add(Lesson(3, day.AddHours(14), day.AddHours(15)));

            SignInRows.ItemCollection end = rows.End(0, 30);
            Assert.Equal(1, end.Count);
            Assert.Equal(2, end[0].LessonDegreeID);
            Assert.Equal(SignInRowPosition.Bottom, end[0].Position);
            Assert.Equal(SignInRowPosition.Top, rows.Items[0].Position);
            Assert.Equal(SignInRowPosition.TopAndBottom, rows.Items[2].Position);

            // From 10:10, FoundStart returns the whole back-to-back run, starting with lesson 1.
            SignInRows.ItemCollection block = rows.FoundStart(day.AddHours(10).AddMinutes(10));
            Assert.Equal(2, block.Count);
            Assert.Equal(1, block[0].LessonTimeID);
        }
    }
}
