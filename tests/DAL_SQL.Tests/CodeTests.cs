/*
 * Checks that LSCodeDAO lists, adds, changes and deletes barcode setting rows keyed by their code
 * type. Each test starts on a fresh database that holds only the code table.
 */
using System.Data;
using System.Linq;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class CodeTests
    {
        private readonly LSCodeDAO dao = new LSCodeDAO();

        public CodeTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            new LSInstallDAO().CreateTableCode();
        }

        private static string[] Types(DataSet ds)
        {
            // Reads the codetype column of every row in the first table, in the order the DAO
            // returned them, so that the tests can compare the listing order.
            return ds.Tables[0].Select().Select(r => (string)r["codetype"]).ToArray();
        }

        [Fact]
        public void CodeSettingsAreListedAddedChangedAndDeleted()
        {
            Assert.Null(dao.InsCode("EAN13", 2, 12, 5, 2).StrException);
            Assert.Null(dao.InsCode("CODE128", 1, 10, 4, 1).StrException);
            Assert.Equal(new[] { "CODE128", "EAN13" }, Types(dao.SelectCode().Ds));

            Assert.Null(dao.UpCode("EAN13", 3, 14, 6, 0).StrException);
            DataRow ean = Assert.Single(dao.SelectCode("EAN13").Ds.Tables[0].Select());
            Assert.Equal(3, ean["codewidth"]);
            Assert.Equal(14, ean["fontsize"]);
            // The expected listing order after the update is EAN13 then CODE128, the reverse of
            // the order before it.
            Assert.Equal(new[] { "EAN13", "CODE128" }, Types(dao.SelectCode().Ds));

            // 不存在的类型：修改、删除都不影响其他行
            Assert.Null(dao.UpCode("QR", 9, 9, 9, 9).StrException);
            // Updating and deleting a type that does not exist still report no exception, and a
            // lookup for that type returns an empty table.
            Assert.Null(dao.DelCode("QR").StrException);
            Assert.Empty(dao.SelectCode("QR").Ds.Tables[0].Rows);

            Assert.Null(dao.DelCode("CODE128").StrException);
            Assert.Equal(new[] { "EAN13" }, Types(dao.SelectCode().Ds));
        }
    }
}
