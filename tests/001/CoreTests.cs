/*
 * Builds a fresh database from the App_Data SQL scripts once per process and runs tests of the
 * core library against it. CoreDatabase.Ensure builds the database on its first call. Later calls
 * only point the process-wide SqliteDataPath variable back at it, because other test classes
 * change that variable. Every class that uses the database belongs to the "001 核心库" collection,
 * whose parallelization is off, so they run one after another. Each test calls Ensure first, then
 * adds its own rows on top of the seeded data and checks values, counts and paging. The licence
 * test needs no database and sits outside the collection.
 */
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
        /// <summary>
        /// Static fields, so every test class in the process reuses the one database built on the
        /// first Ensure call. _dir remembers its directory so later calls can point the environment
        /// variable back at it.
        /// </summary>
        private static bool _ready;
        private static string _dir;

        public static void Ensure()
        {
            // 数据目录是进程级的环境变量，别的测试类会改它：每次都指回本库
            if (_ready)
            {
                // Restores the variable and returns without rebuilding, so rows inserted by
                // earlier tests stay visible to later ones.
                Environment.SetEnvironmentVariable("SqliteDataPath", _dir);
                return;
            }
            // _ready is set only after NewDatabase returns. If a script throws, the next Ensure
            // call starts over in a new directory.
            _dir = NewDatabase();
            _ready = true;
        }

        /// <summary>
        /// 以 App_Data 的 SQL 文件（与 start.sh 一样按文件名顺序）在新的数据目录中建一个库，并让 OleDb 替身指向它
        /// </summary>
        public static string NewDatabase()
        {
            // The "N" format gives 32 hex digits with no dashes, so every call gets a new, empty
            // directory under the temp path. The directory is not removed here.
            string dir = Path.Combine(Path.GetTempPath(), "db-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Set before any script runs, so every statement executed below goes into this
            // directory's database.
            Environment.SetEnvironmentVariable("SqliteDataPath", dir);
            string appData = SiteFixture.Src("App_Data");
            string[] files = Directory.GetFiles(appData, "*.sql");
            // Directory.GetFiles does not promise an order, so the names are sorted by raw
            // character codes. Scripts then run in name order, and uppercase letters sort before
            // lowercase ones.
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                // A statement ends only at a semicolon that ends a line, so a semicolon in the
                // middle of a line stays inside its statement. A final ";" with no newline after
                // it stays attached to the last statement. RemoveEmptyEntries drops the empty
                // pieces left between consecutive separators.
                foreach (string stmt in File.ReadAllText(f).Split(new[] { ";\n", ";\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Removes whole lines whose first non-blank characters are "--". A comment
                    // that follows code on the same line is kept. For example, "-- seed\ninsert
                    // ..." becomes "insert ...". A chunk made only of comment lines becomes "" and
                    // is skipped on the next line. Trim also removes the '\r' left at the end by
                    // CRLF files.
                    string sql = string.Join("\n", Array.FindAll(stmt.Split('\n'), l => !l.TrimStart().StartsWith("--"))).Trim();
                    if (sql != "") pi.db.exc1(sql);
                }
            }
            // Ensure keeps this path in _dir.
            return dir;
        }
    }

    /// <summary>
    /// 共用一个库的 Core* 测试不与别的测试并行（数据目录是进程级设置）
    /// </summary>
    [CollectionDefinition("001 核心库", DisableParallelization = true)]
    public class CoreDatabaseCollection
    {
    }

    [Collection("001 核心库")]
    public class CoreDbTests
    {
        [Fact]
        public void GetValueGetCountGetMaxIDReadSeededRows()
        {
            CoreDatabase.Ensure();
            // The lookup by ID 3 reads a seeded row. For the missing ID 999, GetValue returns
            // something whose ToString is "" rather than throwing.
            Assert.Equal("教务管理权限", db.GetValue("PurviewGroup", "PurviewGroupName", "PurviewGroupID", 3).ToString());
            Assert.Equal("", db.GetValue("PurviewGroup", "PurviewGroupName", "PurviewGroupID", 999).ToString());
            Assert.Equal(10, db.GetCount("PurviewGroup"));
            Assert.Equal(1, db.GetCount("UserGroup", "UserGroupName", "管理员"));
            // The seeded Purview table's largest ID must equal the number of Purviews enum
            // members.
            Assert.Equal(Enum.GetValues(typeof(Purviews)).Length, db.GetMaxID("Purview", "PurviewID"));
        }

        [Fact]
        public void OtherFeeRoundTrip()
        {
            CoreDatabase.Ensure();
            Assert.True(db.OtherFee.InsertOtherFeeTran("资料费", "本", 12.5m));
            // The insert returns only a bool, so the new row is found by the largest ID. This
            // works because no other test in the collection runs at the same time.
            int id = db.GetMaxID("OtherFee", "OtherFeeID");
            DataTable dt = db.OtherFee.GetOtherFee(id);
            Assert.Equal("资料费", dt.Rows[0]["OtherFeeName"]);
            Assert.Equal(12.5m, Convert.ToDecimal(dt.Rows[0]["Price"]));

            // The update takes a name, a price, a lock state and the ID; the unit given at insert
            // is not passed here.
            Assert.True(db.OtherFee.UpdateOtherFeeTran("教材费", 20m, 0, id));
            dt = db.OtherFee.GetOtherFee(id);
            Assert.Equal("教材费", dt.Rows[0]["OtherFeeName"]);
            // These direct casts need the column values to come back as decimal and int exactly,
            // unlike the Convert call above.
            Assert.Equal(20m, (decimal)dt.Rows[0]["Price"]);
            Assert.Equal(0, (int)dt.Rows[0]["LockState"]);
        }
    }

    [Collection("001 核心库")]
    public class CorePagerTests
    {
        [Fact]
        public void PagerCountsThePagesAndReturnsTheRequestedOne()
        {
            CoreDatabase.Ensure();
            pi.db.exc1("create table PagerRows (ID int)");
            // Rows 1 to 45, inserted in order.
            for (int i = 1; i <= 45; i++) pi.db.exc1("insert into PagerRows (ID) values (" + i + ")");
            // 列表页以 ?page=3 请求第三页
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/List.aspx", "page=3"), new System.Web.HttpResponse(TextWriter.Null));
            try
            {
                using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
                {
                    conn.Open();
                    VirtualRecord record = new VirtualRecord();
                    // Traced: 45 rows give 3 pages, and page 3 starts at offset 40 and holds rows
                    // 41 to 45. These values fit a page size of 20: pages = ceil(45 / 20) = 3,
                    // start = (3 - 1) * 20 = 40, and 45 - 40 = 5 rows.
                    DataTable dt = Pager.accRecord(new OleDbCommand("select ID from PagerRows order by ID", conn), record);
                    Assert.Equal(45, record.RecordCount);
                    Assert.Equal(3, record.PageCount);
                    Assert.Equal(40, record.StartRecord);
                    Assert.Equal(5, dt.Rows.Count);
                    Assert.Equal(41, Convert.ToInt32(dt.Rows[0]["ID"]));
                }
            }
            finally
            {
                // Cleared in finally so later tests never see the fake context, even when an
                // assertion fails.
                System.Web.HttpContext.Current = null;
            }
        }
    }

    [Collection("001 核心库")]
    public class CoreHistoryTests
    {
        [Fact]
        public void SelectedAddsALockedHistoryItemUnderItsName()
        {
            CoreDatabase.Ensure();
            pi.db.exc1("insert into Course (CourseName, LockState) values ('旧课程', 0)");
            // The new course's ID is the largest one, since nothing else inserts courses at the
            // same time.
            int id = db.GetMaxID("Course", "CourseID");
            // 列表只有未锁定的课程；修改旧记录时仍以名称显示并选中它
            System.Web.UI.WebControls.DropDownList list = new System.Web.UI.WebControls.DropDownList();
            // The list starts empty, so the item checked below can only come from Selected looking
            // the ID up under HistoryKeys.CourseID.
            swq.Web.Selected(list, id, HistoryKeys.CourseID);
            Assert.Equal("旧课程", list.SelectedItem.Text);
            Assert.Equal(id.ToString(), list.SelectedValue);
        }
    }

    [Collection("001 核心库")]
    public class CoreConstraintTests
    {
        [Fact]
        public void PayMethodInUseIsKeptAndFreeOneIsDeleted()
        {
            CoreDatabase.Ensure();
            // The payment row makes method 3 in use. Deleting it must throw and leave the row in
            // place, while method 4, which has no payments, is deleted. The delete is permanent
            // for the rest of the process.
            pi.db.exc1("Insert into Payment (StudentID, PayMethodID, PayMethodName, PayMoney) values (1, 3, '微信', 10)");
            Assert.ThrowsAny<Exception>(() => db.PayMethod.DeletePayMethodTran(3));
            Assert.Equal(1, db.GetCount("PayMethod", "PayMethodID", 3));
            Assert.True(db.PayMethod.DeletePayMethodTran(4));
            Assert.Equal(0, db.GetCount("PayMethod", "PayMethodID", 4));
        }
    }

    [Collection("001 核心库")]
    public class CoreStudentRuleTests
    {
        [Fact]
        public void DefaultPasswordFollowsTheSetting()
        {
            // 未设置 StuDefaultPassword（0）时不生成；填了密码时总用所填的
            Assert.Equal("", swq.Tools.GetStuDefPassword(20260001, "", "2010-05-03", "13812345678", ""));
            Assert.Equal("abc", swq.Tools.GetStuDefPassword(20260001, "abc", "2010-05-03", "13812345678", ""));
        }

        [Fact]
        public void ValidEnrolmentNeedsLessonsLeftAndNoExpiry()
        {
            CoreDatabase.Ensure();
            // Three enrolments: 7001 has an expiry date long past, 7002 has no expiry and has used
            // 4 of 10 lessons, and 7003 has no expiry and has used all 10.
            pi.db.exc1("Insert into StuClass (StudentID, ClassID, Lessons, CourseProgress, ExpiryDate) values (7001, 1, 10, 4, '2000-01-01')");
            pi.db.exc1("Insert into StuClass (StudentID, ClassID, Lessons, CourseProgress, ExpiryDate) values (7002, 1, 10, 4, NULL)");
            pi.db.exc1("Insert into StuClass (StudentID, ClassID, Lessons, CourseProgress, ExpiryDate) values (7003, 1, 10, 10, NULL)");
            // GetValidStuClass returns an SQL condition that is appended after "and". Its "@Now"
            // placeholder is bound on the next line to DateTime.Now as a DBTimeStamp.
            string valid = "select count(*) from StuClass where StudentID between 7001 and 7003 and " + swq.Data.GetValidStuClass("@Now");
            // Only 7002 has lessons left and no expiry, so the count is 1.
            Assert.Equal(1, pi.db.getInt(valid, true, pi.db.Param("@Now", OleDbType.DBTimeStamp, DateTime.Now)));
            // With "=", exactly one of the three rows counts, which fits 7003, whose
            // CourseProgress has reached Lessons.
            string done = "select count(*) from StuClass where StudentID between 7001 and 7003 and " + swq.Data.GetValidStuClass(null, null, "=");
            Assert.Equal(1, pi.db.getInt(done));
        }
    }

    [Collection("001 核心库")]
    public class CoreCacheTests
    {
        [Fact]
        public void FillAddsFirstItemToACopy()
        {
            CoreDatabase.Ensure();
            DataTable cached = swq.Cache.GetPayMethod();
            // Fill returns a table with one extra leading row holding the given text and ID 0.
            DataTable list = swq.Cache.Fill(cached, "请选择");
            Assert.Equal(cached.Rows.Count + 1, list.Rows.Count);
            Assert.Equal("请选择", list.Rows[0]["PayMethodName"]);
            Assert.Equal(0, Convert.ToInt32(list.Rows[0]["PayMethodID"]));
            // A fresh read of the cache still has the original row count, so Fill worked on a copy
            // and left the cached table unchanged.
            Assert.Equal(cached.Rows.Count, swq.Cache.GetPayMethod().Rows.Count);
            // Empty first-item text adds no row.
            Assert.Equal(cached.Rows.Count, swq.Cache.Fill(cached, "").Rows.Count);
        }
    }

    [Collection("001 核心库")]
    public class CorePurviewTests
    {
        [Fact]
        public void GroupRightsDecideThePurview()
        {
            CoreDatabase.Ensure();
            UserPurview admin = PurviewData.GetPurviewCache(1);
            int p = (int)Purviews.系统_系统管理员_用户管理;
            // Purview.Items is read at p - 1 while the enum value p is used from 1. A value of 1
            // there means the group has the right.
            Assert.Equal(1, admin.Purview.Items[p - 1]);
            // ReadSchools contains 0 for this account.
            Assert.True(admin.ReadSchools.Items.Contains(0));

            // An ID with no group yields empty lists rather than null, so the Count checks below
            // cannot throw.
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
            // With this serial string, the trial limits of 15 students and 5 classes hold.
            RTyutyter rt = new RTyutyter(9, 1, false, "ABCDEFGH12345678,0000", 8, 3);
            Assert.False(rt.IsSN);
            Assert.False(rt.Physical);
            Assert.Equal(0, rt.VersionTypeID);
            Assert.Equal(15, rt.MaxStudentCount);
            Assert.Equal(5, rt.MaxClassCount);
            // After construction, Chl reports the same values as the instance.
            Assert.False(Chl.IsSN);
            Assert.Equal(15, Chl.MaxStudentCount);
            Assert.Equal(5, Chl.MaxClassCount);
        }
    }
}
