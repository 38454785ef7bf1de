/*
 * Runs one potential-student record through insert, reply and reply deletion on a freshly built
 * database. CoreDatabase.NewDatabase must run first, then each db.Potential *Tran call writes, and
 * GetPotential reads back the row the reply changes.
 */
using System;
using System.Data;
using System.IO;
using VELLEREN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 咨询登记与回访：db.Potential 的 *Tran 在新建的 SQLite 库上往返
    /// </summary>
    public class DbPotentialTests
    {
        [Fact]
        public void ReplyUpdatesThePotentialAndDeletingItUndoesThat()
        {
            CoreDatabase.NewDatabase();
            Assert.True(db.Potential.InsertPotentialTran("李四", 0, "", 0, "2026-03-01 10:00:00", 1, "妈妈", "", DBNull.Value, 0, DBNull.Value,
                "", "13900000000", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", 1, "网络", 1, "一般", "",
                DBNull.Value, "", 0, "", 1, "系统管理员", 1, "总校", 0));
            // Takes the newest PotentialID as the row just inserted, which holds because the
            // database was created empty a moment before.
            int id = db.GetMaxID("Potential", "PotentialID");
            Assert.Equal(1, db.Potential.GetCallerPotential("13900000000").Tables[0].Rows.Count);

            // The reply carries status 2 and a next-reply day; the assertions below expect it to
            // copy into the potential row and move ReCount from 0 to 1.
            db.Potential.InsertReplyTran(id, "2026-03-02 09:00:00", "约了试听", 2, "有意向", DBNull.Value, DBNull.Value, 1, "系统管理员", "2026-03-05");
            DataRow p = db.Potential.GetPotential(id).Rows[0];
            Assert.Equal(2, (int)p["StatusID"]);
            Assert.Equal(1, (int)p["ReCount"]);
            Assert.Equal("约了试听", p["LastPostContent"]);
            Assert.Equal(new DateTime(2026, 3, 5), (DateTime)p["NextReplyDate"]);

            // Deletes the newest reply and expects the potential row to go back to ReCount 0 and
            // an empty LastPostContent.
            Assert.True(db.Potential.DeleteReplyTran(db.GetMaxID("Reply", "ReplyID")));
            p = db.Potential.GetPotential(id).Rows[0];
            Assert.Equal(0, (int)p["ReCount"]);
            Assert.Equal(DBNull.Value, p["LastPostContent"]);
        }
    }
}
