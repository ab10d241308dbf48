/*
 * Tests the administrator login log in LSManagerLogDAO and the forbid-time lookup that
 * LSStaffLogDAO shares. Entries are written one minute apart from T0, so newest-first paging,
 * filtering by name, marking the latest login, trimming to the newest N and finding the last 禁用
 * entry all give predictable results. Each test starts on a fresh database with the exception,
 * manager-log and staff-log tables.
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
    public class ManagerLogTests
    {
        /// <summary>
        /// Fixed base time. Entry i is logged at T0 plus i minutes.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 3, 15, 8, 0, 0);
        private readonly LSManagerLogDAO dao = new LSManagerLogDAO();

        public ManagerLogTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableException();
            Assert.Null(install.CreateTableManagerLog().StrException);
            Assert.Null(install.CreateTableStaffLog().StrException);
        }

        // 调用方按当前区域性写入登录时间的文本
        private static string At(int minutes)
        {
            return T0.AddMinutes(minutes).ToString(CultureInfo.CurrentCulture);
        }

        private static string[] Column(DataSet ds, string name)
        {
            // Reads one column of the first table as text, in result order.
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToArray();
        }

        [Fact]
        public void ManagerLoginsAreRecordedPagedMarkedAndTrimmed()
        {
            string[] names = { "li", "wang", "li", "wang", "li" };
            for (int i = 0; i < names.Length; i++)
            {
                Assert.Null(dao.InsManagerLog(names[i], At(i), "10.0.0." + i, "错误").StrException);
            }

            DataSet page = dao.SelectManagerLog(0, 2).Ds;
            Assert.Equal(new[] { "10.0.0.4", "10.0.0.3" }, Column(page, "登录IP"));
            // Times written in the current culture come back formatted as yyyy-MM-dd HH:mm:ss.
            Assert.Equal(new[] { "2024-03-15 08:04:00", "2024-03-15 08:03:00" }, Column(page, "登录时间"));
            // Offset 2 with count 5 returns only the three oldest entries that are left.
            Assert.Equal(new[] { "10.0.0.2", "10.0.0.1", "10.0.0.0" }, Column(dao.SelectManagerLog(2, 5).Ds, "登录IP"));

            Assert.Equal(new[] { "10.0.0.4", "10.0.0.2", "10.0.0.0" }, Column(dao.SelectManagerlog("li").Ds, "登录IP"));
            Assert.Empty(Column(dao.SelectManagerlog("nobody").Ds, "登录IP"));

            // Only li's newest entry is set to 正确. Older li entries and wang's entries stay 错误.
            Assert.Equal(1, dao.UpdateManagerlog("li").SuccessRows);
            Assert.Equal(new[] { "正确", "错误", "错误" }, Column(dao.SelectManagerlog("li").Ds, "密码验证"));
            Assert.Equal(new[] { "错误", "错误" }, Column(dao.SelectManagerlog("wang").Ds, "密码验证"));
            LS.Model.TransitInfo none = dao.UpdateManagerlog("nobody");
            // A name with no entries updates nothing and reports no exception.
            Assert.Equal(((string)null, 0), (none.StrException, none.SuccessRows));

            // 只保留 li 最新的 2 条
            int keep = dao.GetId("li", 2);
            // GetId gives the boundary id for li's two newest rows. DelAll then removes li's older
            // rows, here one of three, and leaves wang's rows alone.
            Assert.Equal(1, dao.DelAll("li", keep).SuccessRows);
            Assert.Equal(new[] { "10.0.0.4", "10.0.0.2" }, Column(dao.SelectManagerlog("li").Ds, "登录IP"));
            Assert.Equal(2, dao.SelectManagerlog("wang").Ds.Tables[0].Rows.Count);
            // A name with no entries yields 0.
            Assert.Equal(0, dao.GetId("nobody", 2));
        }

        [Fact]
        public void LockOutTimeIsTheNewestForbiddenEntryInBothLogs()
        {
            LSStaffLogDAO staffLog = new LSStaffLogDAO();
            string[] states = { "禁用", "错误", "禁用", "正确", "错误" };
            for (int i = 0; i < states.Length; i++)
            {
                dao.InsManagerLog("li", At(i), "10.0.0.1", states[i]);
                staffLog.Ins("0001", "密码", "张三", At(i), "10.0.0.1", states[i]);
            }
            dao.InsManagerLog("wang", At(9), "10.0.0.2", "禁用");
            dao.InsManagerLog("zhao", At(9), "10.0.0.3", "正确");
            staffLog.Ins("0002", "密码", "李四", At(9), "10.0.0.2", "禁用");
            staffLog.Ins("0003", "密码", "王五", At(9), "10.0.0.3", "错误");

            // li is 禁用 at minutes 0 and 2, so the newest is minute 2, and wang's later 禁用 does not
            // count for li. The staff log gives the same answer for its own login name.
            Assert.Equal(T0.AddMinutes(2), dao.GetForbidDate("li"));
            Assert.Equal(T0.AddMinutes(2), staffLog.GetForbidDate("0001"));

            // 没有“禁用”记录（或登录名不存在）时返回当前时间
            DateTime before = DateTime.Now;
            DateTime[] now = { dao.GetForbidDate("zhao"), dao.GetForbidDate("nobody"), staffLog.GetForbidDate("0003"), staffLog.GetForbidDate("9999") };
            Assert.All(now, t => Assert.InRange(t, before, DateTime.Now));
        }
    }
}
