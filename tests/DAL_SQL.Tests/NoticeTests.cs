/*
 * Tests LSNoticeDAO. One test takes a single notice through insert, read, attachment, edit and
 * delete. The other seeds four notices and checks which of them the paged listings and department
 * counts return. InsNotice returns the new row's id, which most lookups take back as a string.
 */
using System;
using System.Data;
using System.Linq;
using GARTATRO.DAL_SQL;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class NoticeTests
    {
        private readonly LSNoticeDAO dao = new LSNoticeDAO();

        public NoticeTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            new LSInstallDAO().CreateTableNotice();
        }

        /// <summary>
        /// Reads the integer id column in the order the query returned it, so sort order is part of
        /// each assertion.
        /// </summary>
        private static int[] Ids(DataTable table)
        {
            return table.AsEnumerable().Select(r => r.Field<int>("id")).ToArray();
        }

        [Fact]
        public void AddReadAttachEditDelete()
        {
            // 400 copies of a 15-character phrase make 6000 characters, enough to show that the
            // content column round-trips long text without truncation.
            string content = string.Concat(Enumerable.Repeat("A long notice. ", 400));
            int first = dao.InsNotice("放假通知", content, "所有", "管理员", "m1", "是");
            int second = dao.InsNotice("会议通知", "周一开会", "办公室", "管理员", "m1", "是");
            Assert.True(first > 0);
            // Ids are consecutive: the second insert gets first + 1.
            Assert.Equal(first + 1, second);

            DataRow row = dao.SelectNotice(first.ToString()).Ds.Tables[0].Rows[0];
            Assert.Equal("放假通知", row["noticetitle"]);
            Assert.Equal(content, row["noticecontent"]);
            // noticedate is stored as text whose first ten characters are the insert day in
            // yyyy-MM-dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), ((string)row["noticedate"]).Substring(0, 10));

            // The two-argument Up sets only the attachment; GetAttachment returns an empty string
            // both for a notice without one and, further down, for a deleted notice.
            Assert.Equal(1, dao.Up(first.ToString(), "files/a.doc").SuccessRows);
            Assert.Equal("files/a.doc", dao.GetAttachment(first.ToString()));
            Assert.Equal(string.Empty, dao.GetAttachment(second.ToString()));

            // The seven-argument Up rewrites title, content and the other fields but keeps the
            // attachment set earlier.
            Assert.Equal(1, dao.Up(first, "放假通知(改)", "三天", "财务科", "管理员", "m1", "否").SuccessRows);
            row = dao.SelectNotice(first.ToString()).Ds.Tables[0].Rows[0];
            Assert.Equal("三天", row["noticecontent"]);
            Assert.Equal("files/a.doc", row["attachment"]);

            Assert.Equal(1, dao.DelNotice(first.ToString()).SuccessRows);
            Assert.Equal(0, dao.DelNotice(first.ToString()).SuccessRows);
            Assert.Equal(0, dao.SelectNotice(first.ToString()).Ds.Tables[0].Rows.Count);
            Assert.Equal(string.Empty, dao.GetAttachment(first.ToString()));
        }

        [Fact]
        public void VisibleNoticesArePagedAndCounted()
        {
            // Ids run 1 to 4; notice 4 is for 办公室, but its last argument is 否, which keeps it out
            // of every listing and count below.
            dao.InsNotice("一", "", "所有", "管理员", "m1", "是");
            dao.InsNotice("二", "", "办公室", "管理员", "m1", "是");
            dao.InsNotice("三", "", "财务科", "主任", "m2", "是");
            dao.InsNotice("四", "", "办公室", "主任", "m2", "否");

            // A department listing also includes notices for 所有, newest first: 办公室 gives 2 then 1.
            // An empty department lists all visible notices (3, 2, 1), so page 2 of size 2 holds
            // only 1; 0, 0 turns paging off.
            Assert.Equal(new[] { 2, 1 }, Ids(dao.Select(1, 2, "办公室")));
            Assert.Empty(Ids(dao.Select(2, 2, "办公室")));
            Assert.Equal(new[] { 1 }, Ids(dao.Select(2, 2, "")));
            Assert.Equal(new[] { 3, 2, 1 }, Ids(dao.Select(0, 0, null)));
            // SelectM filters by the publisher argument; m2 also owns notice 4, which stays
            // hidden.
            Assert.Equal(new[] { 3 }, Ids(dao.SelectM(1, 10, "m2")));

            // A department's count includes the 所有 notice, so 人事科, with no notices of its own,
            // still counts 1; a one-space department counts all three visible notices.
            Assert.Equal(2, dao.RowsDepartment("办公室"));
            Assert.Equal(1, dao.RowsDepartment("人事科"));
            Assert.Equal(3, dao.RowsDepartment(" "));
        }
    }
}
