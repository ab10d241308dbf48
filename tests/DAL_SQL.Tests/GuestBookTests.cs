/*
 * Runs guest-book messages through posting, paged listing (all, by poster, by department), reply,
 * single read and delete. The database is fresh and holds only the guest-book table.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class GuestBookTests
    {
        private readonly LSGuestBookDAO dao = new LSGuestBookDAO();

        public GuestBookTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            new LSInstallDAO().CreateTableGuestBook();
        }

        private static int[] Ids(LS.Model.DataSetInfo info)
        {
            Assert.Null(info.StrException);
            // Fails the test if the DAO reported an exception, then returns the id column in
            // result order.
            return info.Ds.Tables[0].AsEnumerable().Select(r => r.Field<int>("id")).ToArray();
        }

        [Fact]
        public void PostReadPageReplyDelete()
        {
            Assert.Equal(1, dao.Ins("s1", "张三", "办公室", "第一条").SuccessRows);
            Assert.Equal(1, dao.Ins("s2", "李四", "财务科", "第二条").SuccessRows);
            Assert.Equal(1, dao.Ins("s1", "张三", "办公室", "第三条").SuccessRows);

            // Paging takes an offset and a count over ids ordered newest first. Offset 0 with
            // count 2 gives 3 and 2, and offset 2 gives the remaining 1.
            Assert.Equal(new[] { 3, 2 }, Ids(dao.SelectGuestBook(0, 2)));
            Assert.Equal(new[] { 1 }, Ids(dao.SelectGuestBook(2, 2)));
            // Poster s1 owns ids 3 and 1, and skipping one of them leaves 1.
            Assert.Equal(new[] { 1 }, Ids(dao.SelectGuestBook(1, 1, "s1")));
            Assert.Equal(new[] { 2 }, Ids(dao.SelectGuestBookDepartment(0, 10, "财务科")));
            // The department value 所有 turns off the department filter, so all three messages come
            // back.
            Assert.Equal(new[] { 3, 2, 1 }, Ids(dao.SelectGuestBookDepartment(0, 10, "所有")));

            Assert.Equal(1, dao.Up("2", "已处理", "管理员", "m1").SuccessRows);
            // Replying to an id that does not exist changes no rows.
            Assert.Equal(0, dao.Up("99", "无此留言", "管理员", "m1").SuccessRows);
            DataRow row = dao.SelectGuestbook("2").Ds.Tables[0].Rows[0];
            Assert.Equal("第二条", row["留言内容"]);
            Assert.Equal("已处理", row["回复内容"]);
            foreach (string column in new[] { "留言时间", "回复时间" })
            {
                // Both times are stored as yyyy-MM-dd HH:mm:ss text set when the call ran. They
                // must parse in that format and fall within a few minutes of now.
                DateTime time = DateTime.ParseExact((string)row[column], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                Assert.InRange(time, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));
            }

            Assert.Equal(1, dao.DelGuestBook("2").SuccessRows);
            // Deleting the same id twice affects one row, then none.
            Assert.Equal(0, dao.DelGuestBook("2").SuccessRows);
            Assert.Empty(Ids(dao.SelectGuestbook("2")));
        }
    }
}
