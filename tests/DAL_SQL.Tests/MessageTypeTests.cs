/*
 * Checks LSMessageTypeDAO on a new database holding only the message-type table. Types are listed
 * by their order number, not by insertion, so inserting with numbers 2, 1, 3 reads back as 通知, 会议,
 * 培训, and UpdateMessageType moves a type by giving it a new number.
 */
using System.Data;
using System.Linq;
using GARTATRO.DAL_SQL;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class MessageTypeTests
    {
        private readonly LSMessageTypeDAO dao = new LSMessageTypeDAO();

        public MessageTypeTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            new LSInstallDAO().CreateTableMessageType();
        }

        /// <summary>
        /// Names keeps the order SelectMessageType returns, so the assertions check sequence and
        /// not only membership.
        /// </summary>
        private string[] Names()
        {
            GARTATRO.Model.DataSetInfo info = dao.SelectMessageType();
            Assert.Null(info.StrException);
            return info.Ds.Tables[0].AsEnumerable().Select(r => r.Field<string>("messagetype")).ToArray();
        }

        [Fact]
        public void AddReorderDeleteList()
        {
            Assert.Equal(1, dao.InsMessageType("会议", 2).SuccessRows);
            Assert.Equal(1, dao.InsMessageType("通知", 1).SuccessRows);
            Assert.Equal(1, dao.InsMessageType("培训", 3).SuccessRows);
            Assert.Equal(new[] { "通知", "会议", "培训" }, Names());

            // Number 0 puts 培训 ahead of 通知 (1) and 会议 (2); a name that does not exist updates 0
            // rows and leaves the order unchanged.
            Assert.Equal(1, dao.UpdateMessageType("培训", 0).SuccessRows);
            Assert.Equal(0, dao.UpdateMessageType("值班", 5).SuccessRows);
            Assert.Equal(new[] { "培训", "通知", "会议" }, Names());

            // DelMessage removes a type by name; repeating it reports 0 rows.
            Assert.Equal(1, dao.DelMessage("通知").SuccessRows);
            Assert.Equal(0, dao.DelMessage("通知").SuccessRows);
            Assert.Equal(new[] { "培训", "会议" }, Names());
        }
    }
}
