/*
 * Tests for swq's settings, text tools and where-clause helpers. The settings tests swap the
 * site-root Web.config for a temporary one and put the original back afterwards, so they run in
 * the "swq" collection and never in parallel. One of them also writes student and payment rows and
 * checks the recounted points. The tool and data tests only call static helpers and assert on the
 * returned values.
 */
using System;
using System.IO;
using VELLEREN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// swq 的测试会写站点根目录的 Web.config，不与其它测试并行
    /// </summary>
    [CollectionDefinition("swq", DisableParallelization = true)]
    public class SwqCollection
    {
    }

    /// <summary>
    /// Every test here rewrites the same root config file, so the collection keeps them from
    /// running at the same time.
    /// </summary>
    [Collection("swq")]
    public class SwqSettingsTests
    {
        /// <summary>
        /// 以只含 appSettings 的根 Web.config 运行 body，之后还原原文件
        /// </summary>
        private static void WithRootConfig(string appSettings, Action body)
        {
            string path = swq.GetRootConfigPath();
            bool existed = File.Exists(path);
            // A missing file is recorded as null with existed false, so cleanup deletes the
            // temporary file rather than writing an empty one.
            string old = existed ? File.ReadAllText(path) : null;
            try
            {
                File.WriteAllText(path, "<?xml version=\"1.0\"?>\n<configuration>\n  <appSettings>\n" + appSettings + "  </appSettings>\n</configuration>\n");
                body();
            }
            finally
            {
                if (existed) File.WriteAllText(path, old); else File.Delete(path);
                // Clears the cached config object so later reads do not keep using the one loaded
                // from the temporary file.
                swq.webconfig = null;
            }
        }

        [Fact]
        public void SettingWrittenThroughWebConfigIsReadBackButLicenceCapsAreNot()
        {
            WithRootConfig("", () =>
            {
                // With an empty appSettings block, SMSState reads as false.
                Assert.False(swq.SMSState);

                var config = swq.webconfig;
                config.SetAppSettingsNode("SMSState", "1");
                config.SetAppSettingsNode("smsAccount", "school01");
                config.SetAppSettingsNode("SchoolCount", "99");
                config.SetAppSettingsNode("VersionType", "8");
                config.Save();

                Assert.True(swq.SMSState);
                Assert.Equal("school01", swq.smsAccount);
                // SchoolCount and VersionType were written as 99 and 8, yet they still read 1 and
                // Trial with a cap of 15 students, so these values do not come from appSettings.
                Assert.Equal(1, swq.SchoolCount);
                Assert.Equal(VersionType.Trial, swq.VersionType);
                Assert.Equal(15, swq.MaxStudentCount);
            });
        }

        [Fact]
        public void WalletSpendEarnsPointsByAFractionalPointsPropor()
        {
            // 积分比例 0.5：钱包消费 301 元（自动计算模式）得 150 积分
            WithRootConfig("    <add key=\"PointsPropor\" value=\"0.5\" />\n", () =>
            {
                CoreDatabase.Ensure();
                pi.db.exc1("Insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (21330001, '积分比例', 1, '总校')");
                pi.db.exc1("Insert into Payment (StudentID, StudentName, PaymentTypeID, PayMethodID, PayMoney) values (21330001, '积分比例', 1, 1, 500), (21330001, '积分比例', 5, 2, -301)");
                // Spending 301 at a ratio of 0.5 gives 150.5, and the assertion expects 150, so
                // the fraction is dropped.
                db.RunTran(Comm => VELLEREN.Kernel.ProgressManager.Recount_StuPurse(Comm, 21330001, false));
                Assert.Equal(150, pi.db.getInt("Select Points from Student where StudentID = 21330001"));
            });
        }
    }

    public class SwqToolsTests
    {
        [Fact]
        public void Md5IsTheSixteenCharacterFormStoredInUsers()
        {
            // The 16-character form equals characters 9 to 24 of the 32-character digest.
            Assert.Equal("7a57a5a743894a0e", swq.Tools.Md5("admin"));
            Assert.Equal("21232f297a57a5a743894a0e4a801fc3", swq.Tools.Md5_32("admin"));
        }

        [Fact]
        public void ToDBCTurnsFullWidthIntoHalfWidth()
        {
            // Full-width letters, digits, punctuation and the ideographic space are mapped, while
            // Chinese characters pass through unchanged.
            Assert.Equal("ABC 123,(a)", swq.Tools.ToDBC("ＡＢＣ　１２３，（ａ）"));
            Assert.Equal("中文", swq.Tools.ToDBC("中文"));
        }

        [Fact]
        public void GetDayMaxTimeCoversTheWholeDay()
        {
            Assert.Equal("2024-03-05 23:59:59", swq.Tools.GetDayMaxTime("2024-3-5"));
            Assert.Equal("", swq.Tools.GetDayMaxTime(""));
            // This overload takes a date with a time and returns a DateTime, not a string.
            Assert.Equal(new DateTime(2024, 3, 5, 23, 59, 59), swq.Data.GetDayMaxTime("2024-03-05 10:00"));
        }
    }

    public class SwqDataTests
    {
        [Fact]
        public void AndOrJoinOnlyAfterAnExistingCondition()
        {
            // Starting from null, And returns nothing on the first call, then " and ", and Or
            // returns " or ", which builds "A=1 and B=2 or C=3".
            string where = null;
            where += swq.Data.And(where) + "A=1";
            where += swq.Data.And(where) + "B=2";
            where += swq.Data.Or(where) + "C=3";
            Assert.Equal("A=1 and B=2 or C=3", where);
        }
    }
}
