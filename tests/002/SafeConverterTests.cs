/*
 * Checks SafeConverter's mappings from stored codes to display text, with one case per rule:
 * DBNull takes a default, unlisted codes give null, the attendance and class-state codes, and the
 * special negative week codes.
 */
using System;
using VELLEREN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 002：代码→文字的转换规则，每类一例。
    /// </summary>
    public class SafeConverterTests
    {
        [Fact]
        public void DBNull_falls_back_to_the_default_code()
        {
            // DBNull returns the supplied default, here 7.
            Assert.Equal(7, SafeConverter.GetInt32(DBNull.Value, 7));
            Assert.Equal("女", SafeConverter.Items.GetSex(DBNull.Value));
            Assert.Equal("男", SafeConverter.Items.GetSex(1));
            Assert.Equal("否", SafeConverter.Items.GetYN(DBNull.Value));
        }

        [Fact]
        public void Unlisted_codes_give_no_text()
        {
            // A code with no text returns null rather than an empty string.
            Assert.Null(SafeConverter.Items.GetSex(9));
            Assert.Null(SafeConverter.Items.GetAtState(0));
        }

        [Fact]
        public void Attendance_and_class_states_follow_their_codes()
        {
            Assert.Equal("迟到", SafeConverter.Items.GetAtState(2));
            // The code may come as a string: "5" maps the same as 5.
            Assert.Equal("请假", SafeConverter.Items.GetAtState("5"));
            Assert.Equal("离班", SafeConverter.Items.GetScState(0));
            Assert.Equal("退班", SafeConverter.Items.GetScState(5));
            Assert.Equal("补课", SafeConverter.Items.GetStuType(2));
        }

        [Fact]
        public void Week_text_knows_the_odd_even_and_alternate_day_codes()
        {
            // Negative week codes stand for odd days, even days and alternate days, and 0 stands
            // for Sunday.
            Assert.Equal("单号", SafeConverter.Items.GetWeekText(-3));
            Assert.Equal("双号", SafeConverter.Items.GetWeekText(-2));
            Assert.Equal("隔日", SafeConverter.Items.GetWeekText(-4));
            Assert.Equal("日", SafeConverter.Items.GetWeekText(0));
        }
    }
}
