using System;
using System.Data;
using System.IO;
using VELLEREN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 以 App_Data 的 SQL 文件新建一个 SQLite 库（经 SQL Server 替身），供 Core* 测试共用
    /// </summary>
    public class CoreDatabase
    {
        private static bool _ready;

        public static void Ensure()
        {
            if (_ready) return;
            string dir = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("SqliteDataPath", dir);
            string appData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "001_VELLEREN", "src", "App_Data");
            foreach (string f in Directory.GetFiles(appData, "*.sql"))
            {
                foreach (string stmt in File.ReadAllText(f).Split(new[] { ";\n", ";\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string sql = string.Join("\n", Array.FindAll(stmt.Split('\n'), l => !l.TrimStart().StartsWith("--"))).Trim();
                    if (sql != "") pi.db.exc1(sql);
                }
            }
            _ready = true;
        }
    }

    public class CoreDbTests
    {
        [Fact]
        public void GetValueGetCountGetMaxIDReadSeededRows()
        {
            CoreDatabase.Ensure();
            Assert.Equal("教务管理权限", db.GetValue("PurviewGroup", "PurviewGroupName", "PurviewGroupID", 3).ToString());
            Assert.Equal("", db.GetValue("PurviewGroup", "PurviewGroupName", "PurviewGroupID", 999).ToString());
            Assert.Equal(10, db.GetCount("PurviewGroup"));
            Assert.Equal(1, db.GetCount("UserGroup", "UserGroupName", "管理员"));
            Assert.Equal(Enum.GetValues(typeof(Purviews)).Length, db.GetMaxID("Purview", "PurviewID"));
        }

        [Fact]
        public void OtherFeeRoundTrip()
        {
            CoreDatabase.Ensure();
            Assert.True(db.OtherFee.InsertOtherFeeTran("资料费", "本", 12.5m));
            int id = db.GetMaxID("OtherFee", "OtherFeeID");
            DataTable dt = db.OtherFee.GetOtherFee(id);
            Assert.Equal("资料费", dt.Rows[0]["OtherFeeName"]);
            Assert.Equal(12.5m, Convert.ToDecimal(dt.Rows[0]["Price"]));
        }
    }

    public class CoreCacheTests
    {
        [Fact]
        public void FillAddsFirstItemToACopy()
        {
            CoreDatabase.Ensure();
            DataTable cached = swq.Cache.GetPayMethod();
            DataTable list = swq.Cache.Fill(cached, "请选择");
            Assert.Equal(cached.Rows.Count + 1, list.Rows.Count);
            Assert.Equal("请选择", list.Rows[0]["PayMethodName"]);
            Assert.Equal(0, Convert.ToInt32(list.Rows[0]["PayMethodID"]));
            Assert.Equal(cached.Rows.Count, swq.Cache.GetPayMethod().Rows.Count);
            Assert.Equal(cached.Rows.Count, swq.Cache.Fill(cached, "").Rows.Count);
        }
    }

    public class CorePurviewTests
    {
        [Fact]
        public void GroupRightsDecideThePurview()
        {
            CoreDatabase.Ensure();
            UserPurview admin = PurviewData.GetPurviewCache(1);
            int p = (int)Purviews.系统_系统管理员_用户管理;
            Assert.Equal(1, admin.Purview.Items[p - 1]);
            Assert.Contains(0, admin.ReadSchools.Items);

            UserPurview nobody = PurviewData.GetPurviewCache(4242);
            Assert.Equal(0, nobody.Purview.Items.Count);
            Assert.Equal(0, nobody.ReadSchools.Items.Count);
        }
    }

    public class CoreLicenceTests
    {
        [Fact]
        public void WithoutValidSerialTheTrialCapsHold()
        {
            RTyutyter rt = new RTyutyter(9, 1, false, "ABCDEFGH12345678,0000", 8, 3);
            Assert.False(rt.IsSN);
            Assert.False(rt.Physical);
            Assert.Equal(0, rt.VersionTypeID);
            Assert.Equal(15, rt.MaxStudentCount);
            Assert.Equal(5, rt.MaxClassCount);
            Assert.False(Chl.IsSN);
            Assert.Equal(15, Chl.MaxStudentCount);
            Assert.Equal(5, Chl.MaxClassCount);
        }
    }
}
