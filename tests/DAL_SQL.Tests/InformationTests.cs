/*
 * Covers LSInformationDAO and its single row of site settings. The test checks the typed getters
 * for the seeded values, the bulk Up and the separate UpIc, rejection of a count that is not a
 * number, the update time, and a backup written to a file. Each test gets a fresh database with
 * the information table and one seeded row. The connection string from UseNewDatabase is kept for
 * direct SQL and for checking the backup's database name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using LS.DAL_SQL;
using Microsoft.Data.Sqlite;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class InformationTests
    {
        private readonly LSInformationDAO dao = new LSInformationDAO();
        private readonly StandInFixture standIn;
        private readonly string connectionString;

        public InformationTests(StandInFixture standIn)
        {
            this.standIn = standIn;
            connectionString = standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableInformation();
            install.InsInformation();
        }

        [Fact]
        public void SiteSettingsAreReadAndChanged()
        {
            // These are the values written by InsInformation, read back through their typed
            // getters.
            Assert.Equal(10, dao.LogNum());
            Assert.Equal(20, dao.StaffLogNum());
            Assert.Equal(50, dao.ManagerLogNum());
            Assert.Equal(1, dao.PasswordStrength());
            Assert.Equal(192168000250, dao.IcClientStar());
            Assert.Equal("upload", dao.SelectDirectory());
            Assert.Equal("0", dao.GetDefaultStyle());

            // Up takes twelve positional strings. The asserts map the fifth to seventh to LogNum,
            // StaffLogNum and ManagerLogNum, the eleventh to lanipend and the twelfth to
            // PasswordStrength.
            var up = dao.Up("人事部", "010-1234", "hr@example.com", "京ICP备1号", "5", "30", "60", "ad", "1",
                "192168001001", "192168001254", "3");
            Assert.Null(up.StrException);
            Assert.Equal(1, up.SuccessRows);
            // UpIc runs after Up, so its start and end values are the ones IcClientStar and
            // IcClientEnd report. The lanipend written by Up stays as it was.
            Assert.Null(dao.UpIc("192168001010", "192168001020").StrException);
            Assert.Equal(5, dao.LogNum());
            Assert.Equal(30, dao.StaffLogNum());
            Assert.Equal(60, dao.ManagerLogNum());
            Assert.Equal(3, dao.PasswordStrength());
            Assert.Equal(192168001010, dao.IcClientStar());
            Assert.Equal(192168001020, dao.IcClientEnd());
            DataRow row = dao.SelectInformation().Ds.Tables[0].Rows[0];
            Assert.Equal("人事部", row["department"]);
            Assert.Equal("192168001254", row["lanipend"]);

            // 次数不是数字：整条修改被拒绝，原值不变
            Assert.NotNull(dao.Up("行政部", "", "", "", "五", "30", "60", "ad", "1", "", "", "3").StrException);
            // The rejected call would also have changed the department, yet both the department
            // and LogNum keep their earlier values, so no part of the row was written.
            Assert.Equal(5, dao.LogNum());
            Assert.Equal("人事部", dao.SelectInformation().Ds.Tables[0].Rows[0]["department"]);

            // Sets updatetime directly to a known text, so SelectUpdateTime can be checked before
            // UdateTime overwrites it.
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand("UPDATE ls_information SET updatetime='2020-01-02 03:04:05'", conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), DateTime.Parse(dao.SelectUpdateTime()));
            // One second of slack allows for the stored time being coarser than DateTime.Now.
            DateTime start = DateTime.Now.AddSeconds(-1);
            dao.UdateTime();
            Assert.InRange(DateTime.Parse(dao.SelectUpdateTime()), start, DateTime.Now);
        }

        [Fact]
        public void BackupFileOfTheCurrentDatabaseHoldsItsData()
        {
            // A second seed row, so the backup must hold two rows.
            new LSInstallDAO().InsInformation();
            string folder = Path.Combine(standIn.DataFolder, "backup") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            string name = dao.GetDataName();
            // GetDataName reports the catalog of the current connection string.
            Assert.Equal(new SqlConnectionStringBuilder(connectionString).InitialCatalog, name);

            string file = dao.DataBack(name, folder);
            // Backup file names begin with the database name and an underscore.
            Assert.StartsWith(name + "_", file);
            // The backup is opened read-only as a SQLite file and must contain both rows and the
            // seeded values.
            using (SqliteConnection backup = new SqliteConnection("Data Source=" + folder + file + ";Mode=ReadOnly"))
            using (SqliteCommand cmd = backup.CreateCommand())
            {
                backup.Open();
                cmd.CommandText = "select count(*), max(logerrnum), max(yanzheng) from ls_information";
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(2, reader.GetInt32(0));
                    Assert.Equal(10, reader.GetInt32(1));
                    Assert.Equal("upload", reader.GetString(2));
                }
            }

            // 不存在的数据库：不生成备份文件
            string missing = dao.DataBack("nosuchdb", folder);
            Assert.False(File.Exists(folder + missing));
            // 目录不存在：备份失败，不返回文件名
            Assert.Equal("", dao.DataBack(name, folder + "nosuchdir" + Path.DirectorySeparatorChar));
        }
    }
}
