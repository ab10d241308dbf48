/*
 * Tests the WeChat settings row (LSWechatDAO) and the WeChat template table (LSWechatNoticeDAO) on
 * a new database holding both tables. The settings start with no row, are inserted once and then
 * overwritten in place. A one-argument UpdateWechat stores an access token together with a time.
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
    public class WechatTests
    {
        public WechatTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableWechat();
            install.CreateTableWechatNotice();
        }

        [Fact]
        public void SettingsAreCreatedReadChangedAndTokenStored()
        {
            LSWechatDAO dao = new LSWechatDAO();
            // 尚未设置：没有行
            Assert.Empty(dao.SelectWechat().Ds.Tables[0].Rows);

            // The five-argument update overwrites every setting of the row that InsWechat created;
            // Assert.Single below confirms that no second row was added.
            Assert.Null(dao.InsWechat("wx1", "s1", "open1", "os1", "hr.example.com").StrException);
            Assert.Null(dao.UpdateWechat("wx2", "s2", "open2", "os2", "staff.example.com").StrException);
            // Taken one second early so that the lower bound tolerates rounding of the stored
            // time.
            DateTime start = DateTime.Now.AddSeconds(-1);
            Assert.Null(dao.UpdateWechat("TOKEN-1").StrException);

            DataRow row = Assert.Single(dao.SelectWechat().Ds.Tables[0].Select());
            Assert.Equal("wx2", row["appid"]);
            Assert.Equal("os2", row["open_appsecret"]);
            Assert.Equal("staff.example.com", row["domain"]);
            Assert.Equal("TOKEN-1", row["accesstoken"]);
            // accesstokentime lands about 110 minutes after the token update, between start plus
            // 110 minutes and now plus 110 minutes and one second.
            Assert.InRange((DateTime)row["accesstokentime"], start.AddMinutes(110), DateTime.Now.AddMinutes(110).AddSeconds(1));
        }

        [Fact]
        public void TemplatesAreListedLookedUpAddedAndDeleted()
        {
            LSWechatNoticeDAO dao = new LSWechatNoticeDAO();
            // Templates go in as register, publish, forget.
            Assert.Equal(1, dao.Ins("staff", "register", "TPL_2").SuccessRows);
            Assert.Equal(1, dao.Ins("notice", "publish", "TPL_3").SuccessRows);
            Assert.Equal(1, dao.Ins("staff", "forget", "TPL_1").SuccessRows);

            DataRow[] all = dao.SelectWechatNotice().Ds.Tables[0].Select();
            // As with the SMS templates, the notice-type template comes first, then forget ahead
            // of register.
            Assert.Equal(new[] { "publish", "forget", "register" }, all.Select(r => (string)r["templatecategories"]));
            // GetWechatTemplate returns the template code for a category.
            Assert.Equal("TPL_1", dao.GetWechatTemplate("forget"));
            // 没有的种类：空字符串
            Assert.Equal(string.Empty, dao.GetWechatTemplate("reply"));

            // all[0] is the publish template; Del takes its id as a string, a repeat removes 0
            // rows, and the category lookup then returns empty.
            string id = all[0]["id"].ToString();
            Assert.Equal(1, dao.Del(id).SuccessRows);
            Assert.Equal(0, dao.Del(id).SuccessRows);
            Assert.Equal(string.Empty, dao.GetWechatTemplate("publish"));
            Assert.Equal(2, dao.SelectWechatNotice().Ds.Tables[0].Rows.Count);
        }
    }
}
