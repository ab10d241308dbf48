/*
 * Tests LSPublicClassDAO, the table-generic helpers, on the SMS-template and notice tables. One
 * test inspects and reshapes ls_smsnotice column by column and then drops it. The other counts,
 * probes and pages ls_notice rows. Failing schema changes come back in StrException instead of
 * being thrown, and the assertions on missing columns and tables rely on that.
 */
using System.Data;
using System.Linq;
using GARTATRO.DAL_SQL;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class PublicClassTests
    {
        private readonly LSPublicClassDAO dao = new LSPublicClassDAO();

        public PublicClassTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableSmsNotice();
            install.CreateTableNotice();
        }

        [Fact]
        public void TableIsInspectedAndChanged()
        {
            LSSmsNoticeDAO notices = new LSSmsNoticeDAO();
            // Two rows exist before the schema changes, so the default applied later can be seen
            // on rows that already existed.
            notices.InsSmsNotice("staff", "forget", "aliyun", "SMS_1", "【人事】");
            notices.InsSmsNotice("staff", "register", "aliyun", "SMS_2", "【人事】");

            Assert.True(dao.ExistTable("ls_smsnotice"));
            Assert.False(dao.ExistTable("ls_nosuch"));
            // A freshly created ls_smsnotice reports the columns A1, A2 and A3; a missing table
            // gives an empty array instead of an error.
            Assert.Equal(new[] { "A1", "A2", "A3" }, dao.SelectIsNullField("ls_smsnotice"));
            Assert.Empty(dao.SelectIsNullField("ls_nosuch"));
            // ExistProject checks whether a named column exists in the table.
            Assert.True(dao.ExistProject("ls_smsnotice", "smssign"));
            Assert.False(dao.ExistProject("ls_smsnotice", "remark"));

            // InsField takes a raw column definition; the new A4 is then renamed to remark and
            // given the default 无, and A3 is dropped.
            Assert.Null(dao.InsField("ls_smsnotice", "[A4] [nvarchar](50) NULL").StrException);
            Assert.Null(dao.RenameField("ls_smsnotice", "A4", "remark").StrException);
            Assert.Null(dao.SetFieldDefault("ls_smsnotice", "remark", "无").StrException);
            Assert.Null(dao.DelField("ls_smsnotice", "A3").StrException);
            // The list now reads A1, A2 and remark, and both rows added earlier show 无 in the new
            // column.
            Assert.Equal(new[] { "A1", "A2", "remark" }, dao.GetIsNullField("ls_smsnotice"));
            Assert.Equal(new object[] { "无", "无" },
                notices.SelectSmsNotice().Ds.Tables[0].Select().Select(r => r["remark"]));

            // 不存在的列与表：报告异常
            Assert.NotNull(dao.DelField("ls_smsnotice", "A3").StrException);
            Assert.NotNull(dao.RenameField("ls_smsnotice", "A3", "A5").StrException);
            Assert.NotNull(dao.InsField("ls_nosuch", "[A4] [nvarchar](50) NULL").StrException);

            // A second DelTable on the same name reports an error in StrException.
            Assert.Null(dao.DelTable("ls_smsnotice").StrException);
            Assert.False(dao.ExistTable("ls_smsnotice"));
            Assert.NotNull(dao.DelTable("ls_smsnotice").StrException);
        }

        [Fact]
        public void RowHelpersAndPaging()
        {
            LSNoticeDAO notices = new LSNoticeDAO();
            int first = notices.InsNotice("一", "内容", "所有", "管理员", "m1", "是");
            notices.InsNotice("二", "内容", "人事部", "管理员", "m1", "是");
            int last = notices.InsNotice("三", "内容", "人事部", "管理员", "m1", "是");

            // Rows counts either all rows or the rows where a column equals a value, and returns
            // -1 for a missing table; GetMaxField returns 0 for a missing table.
            Assert.Equal(3, dao.Rows("ls_notice"));
            Assert.Equal(2, dao.Rows("ls_notice", "department", "人事部"));
            Assert.Equal(-1, dao.Rows("ls_nosuch", "department", "人事部"));
            Assert.True(dao.ExistValue("ls_notice", "noticetitle", "二"));
            Assert.False(dao.ExistValue("ls_notice", "noticetitle", "四"));
            Assert.Equal(last, dao.GetMaxField("id", "ls_notice"));
            Assert.Equal(0, dao.GetMaxField("id", "ls_nosuch"));
            // LastRow returns the most recently inserted row, here the third notice.
            Assert.Equal("三", dao.LastRow("ls_notice").Ds.Tables[0].Rows[0]["noticetitle"]);

            // 分页：第 2 页每页 2 行只剩最早的一条；0,0 不分页
            Assert.Equal(" OFFSET 2 ROWS FETCH NEXT 2 ROWS ONLY", dao.Paging(2, 2));
            // Of the three notices by m1, listed newest first, skipping two leaves only the first
            // one inserted.
            DataRow oldest = Assert.Single(notices.SelectM(2, 2, "m1").Select());
            Assert.Equal(first, oldest["id"]);
            // With 0, 0, SelectM applies no paging and returns all three rows.
            Assert.Equal(3, notices.SelectM(0, 0, "m1").Rows.Count);
        }
    }
}
