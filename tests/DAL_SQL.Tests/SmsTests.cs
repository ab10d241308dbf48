/*
 * Tests the SMS account list (LSSmsListDAO) and the SMS template table (LSSmsNoticeDAO) on a new
 * database holding both tables. Accounts are selected by their provider name, which is the last
 * argument. The account whose status is T is the active one, and GetSmsName and GetSign read that
 * row.
 */
using System.Data;
using System.Linq;
using GARTATRO.DAL_SQL;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class SmsTests
    {
        public SmsTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableSmsList();
            install.CreateTableSmsNotice();
        }

        [Fact]
        public void AccountsAreAddedReadAndMadeActive()
        {
            LSSmsListDAO dao = new LSSmsListDAO();
            // The first account goes in with status T, so it is the active one; the second goes in
            // with an empty status.
            Assert.Equal(1, dao.InsSms("u1", "p1", "T", "1", "【人事】", "aliyun").SuccessRows);
            Assert.Null(dao.InsSms("u2", "p2", "", "2", "【行政】", "tencent").StrException);
            // SelectSmsSet filters by provider name.
            Assert.Equal("u2", dao.SelectSmsSet("tencent").Ds.Tables[0].Rows[0]["userid"]);
            Assert.Equal("aliyun", dao.GetSmsName("T"));
            Assert.Equal("【人事】", dao.GetSign("T"));

            // 设为可用账号：原可用账号不再可用
            Assert.Equal(1, dao.UpdateSmsSet("u2b", "p2b", "T", "3", "【行政部】", "tencent").SuccessRows);
            DataRow active = Assert.Single(dao.SelectSmsSetStatus("T").Ds.Tables[0].Select());
            Assert.Equal("u2b", active["userid"]);
            Assert.Equal("tencent", dao.GetSmsName("T"));
            Assert.Equal("【行政部】", dao.GetSign("T"));
            Assert.Equal("", dao.SelectSmsSet("aliyun").Ds.Tables[0].Rows[0]["status"]);

            // 账号名不存在：没有行被修改
            Assert.Empty(dao.SelectSmsSet("netease").Ds.Tables[0].Rows);
            // Nothing matches, and the active account keeps its T status, so GetSmsName still
            // returns the provider made active above.
            Assert.Equal(0, dao.UpdateSmsSet("x", "y", "", "1", "【无】", "netease").SuccessRows);
            Assert.Equal("tencent", dao.GetSmsName("T"));
        }

        [Fact]
        public void TemplatesAreListedAddedAndDeleted()
        {
            LSSmsNoticeDAO dao = new LSSmsNoticeDAO();
            // Templates are inserted as register, publish, forget.
            Assert.Equal(1, dao.InsSmsNotice("staff", "register", "aliyun", "SMS_2", "【人事】").SuccessRows);
            Assert.Null(dao.InsSmsNotice("notice", "publish", "aliyun", "SMS_3", "【人事】").StrException);
            Assert.Null(dao.InsSmsNotice("staff", "forget", "aliyun", "SMS_1", "【人事】").StrException);

            DataRow[] all = dao.SelectSmsNotice().Ds.Tables[0].Select();
            // The listing does not follow insertion order: the notice-type template comes first,
            // then forget ahead of register.
            Assert.Equal(new[] { "publish", "forget", "register" }, all.Select(r => (string)r["templatecategories"]));
            // The one-argument SelectSmsNotice filters by template category.
            DataRow forget = Assert.Single(dao.SelectSmsNotice("forget").Ds.Tables[0].Select());
            Assert.Equal("SMS_1", forget["template"]);

            // DelSmsNotice takes the integer id.
            Assert.Equal(1, dao.DelSmsNotice((int)forget["id"]).SuccessRows);
            // 已删除的模板：没有行被删除
            Assert.Equal(0, dao.DelSmsNotice((int)forget["id"]).SuccessRows);
            // Two templates remain, and the category lookup for the deleted one finds nothing.
            Assert.Equal(2, dao.SelectSmsNotice().Ds.Tables[0].Rows.Count);
            Assert.Empty(dao.SelectSmsNotice("forget").Ds.Tables[0].Rows);
        }
    }
}
