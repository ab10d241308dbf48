using System;
using System.IO;
using System.Threading;
using LS.DAL_SQL;
using SqlServerStandIn;
using Xunit;

namespace DAL_SQL.Tests
{
    /// <summary>
    /// 在进程内启动 SQL Server 替身（stubs/SqlServer），数据放在新的临时文件夹
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        /// <summary>
        /// Static counter for database names ls1, ls2 and so on; Interlocked keeps each name unique
        /// even if two calls overlap.
        /// </summary>
        private static int databases;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dal_sql_" + Guid.NewGuid().ToString("N"));
        private readonly TdsServer server;

        public StandInFixture()
        {
            Directory.CreateDirectory(folder);
            // Start is given 0 and the real port is read from server.Port when connection strings
            // are built.
            server = new TdsServer(folder);
            server.Start(0);
        }

        public string DataFolder => folder;

        /// <summary>
        /// 像调用方的配置那样把 lsstring（加密后）指向替身上的一个新的空数据库，返回其连接字符串
        /// </summary>
        public string UseNewDatabase()
        {
            string database = "ls" + Interlocked.Increment(ref databases);
            string connection = "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=" + database + ";User ID=sa;Password=x";
            // lsstring is stored through EncryptLsString, while the method returns the plain
            // string to its caller.
            CallerConfig.SetConnectionString("lsstring", new LSConfigStringDAO().EncryptLsString(connection));
            return connection;
        }

        public void Dispose()
        {
            server.Stop();
            try
            {
                // Removing the folder is best effort: an IOException, for example from a file
                // still held open, is swallowed so that teardown does not fail.
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
