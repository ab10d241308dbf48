/*
 * Verifies that LSEmailDAO reads the single seeded SMTP settings row and that UpdateEmailSet
 * overwrites that row in place.
 */
using System.Data;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class EmailTests
    {
        private readonly LSEmailDAO dao = new LSEmailDAO();

        public EmailTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableEmail();
            install.InsEmail();
        }

        [Fact]
        public void SmtpSettingsAreReadAndSaved()
        {
            Assert.Equal("demo@163.com", dao.GetEmailName());
            // 尚未发送过测试邮件：时间为空
            Assert.Equal(string.Empty, dao.GetTestTime());

            // UpdateEmailSet takes nine positional values. The asserts below tie the fourth, fifth
            // and sixth to smtpname, smtpport and emailsign, and the last to the test-mail time.
            var saved = dao.UpdateEmailSet("hr@example.com", "hr", "pw", "smtp.example.com", "465", "人事部",
                "boss@example.com", "测试", "2024-05-01 10:00:00");
            Assert.Null(saved.StrException);
            Assert.Equal(1, saved.SuccessRows);

            // There is still exactly one row after saving, so the update changed the seeded row
            // instead of adding one.
            DataRow row = Assert.Single(dao.SelectEmailSet().Select());
            Assert.Equal("smtp.example.com", row["smtpname"]);
            Assert.Equal("465", row["smtpport"]);
            Assert.Equal("人事部", row["emailsign"]);
            Assert.Equal("hr@example.com", dao.GetEmailName());
            Assert.Equal("2024-05-01 10:00:00", dao.GetTestTime());
        }
    }
}
