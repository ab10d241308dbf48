/*
 * Tests LSStaffLogDAO with five logins recorded an hour apart from T0, alternating between staff
 * 0001 and 0002, with the third marked 错误. Listings come back newest first under column names such
 * as 登录IP and 登录时间. The test ends by trimming one person's log to its newest two entries and then
 * clearing older entries for everybody.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using GARTATRO.DAL_SQL;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class StaffLogTests
    {
        /// <summary>
        /// A fixed start time keeps the expected timestamps the same on every run.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 3, 15, 8, 0, 0);
        private readonly LSStaffLogDAO dao = new LSStaffLogDAO();

        public StaffLogTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableException();
            Assert.Null(install.CreateTableStaffLog().StrException);
        }

        /// <summary>
        /// Formats T0 plus the given hours in the current culture, the text form that Ins and
        /// SelectStaffLogDate take.
        /// </summary>
        private static string At(int hours)
        {
            return T0.AddHours(hours).ToString(CultureInfo.CurrentCulture);
        }

        private static string[] Column(DataSet ds, string name)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToArray();
        }

        [Fact]
        public void StaffLoginsAreRecordedListedAndTrimmed()
        {
            string[] staff = { "0001", "0002", "0001", "0002", "0001" };
            string[] states = { "正确", "正确", "错误", "正确", "正确" };
            for (int i = 0; i < staff.Length; i++)
            {
                // Entry i gets IP 10.0.0.i, so each assertion can name entries by index.
                Assert.Null(dao.Ins(staff[i], "密码", "员工" + staff[i], At(i), "10.0.0." + i, states[i]).StrException);
            }

            // The first argument is a row offset: 0, 2 returns entries 4 and 3, and 2, 5 skips two
            // and returns the remaining three.
            DataSet page = dao.SelectStaffLog(0, 2).Ds;
            Assert.Equal(new[] { "10.0.0.4", "10.0.0.3" }, Column(page, "登录IP"));
            Assert.Equal(new[] { "2024-03-15 12:00:00", "2024-03-15 11:00:00" }, Column(page, "登录时间"));
            Assert.Equal(new[] { "10.0.0.2", "10.0.0.1", "10.0.0.0" }, Column(dao.SelectStaffLog(2, 5).Ds, "登录IP"));

            // 0001 logged entries 0, 2 and 4.
            DataSet mine = dao.SelectStaffLog("0001").Ds;
            Assert.Equal(new[] { "10.0.0.4", "10.0.0.2", "10.0.0.0" }, Column(mine, "登录IP"));
            Assert.Empty(Column(dao.SelectStaffLog("9999").Ds, "登录IP"));

            // 两端都不含，只取“正确”的记录
            DataSet range = dao.SelectStaffLogDate(At(0), At(4)).Ds;
            Assert.Equal(new[] { "10.0.0.1", "10.0.0.3" }, Column(range, "登录IP"));
            Assert.Equal(T0.AddHours(1), range.Tables[0].Rows[0]["登录时间"]);

            // 只保留 0001 最新的 2 条
            int keep = dao.GetId("0001", 2);
            Assert.Equal(mine.Tables[0].Rows[1]["id"], keep);
            Assert.Equal(1, dao.DelAll("0001", keep).SuccessRows);
            Assert.Equal(0, dao.GetId("9999", 2));
            Assert.Equal(0, dao.DelAll("9999", keep).SuccessRows);

            // 清除编号不大于 keep 的所有人的日志
            Assert.Equal(2, dao.DelStaffLog(keep).SuccessRows);
            Assert.Equal(new[] { "10.0.0.4", "10.0.0.3" }, Column(dao.SelectStaffLog(0, 10).Ds, "登录IP"));
        }
    }
}
