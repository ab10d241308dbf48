/*
 * Rewrites a named connection string in the running test host's own configuration file and reloads
 * that section, so that DAO code reading ConfigurationManager afterwards sees the new value, as it
 * would in a caller's application. The entry must already exist.
 */
using System.Configuration;

namespace DAL_SQL.Tests
{
    /// <summary>
    /// 像调用方的应用程序那样改写配置文件中的连接字符串，再让 ConfigurationManager 重新读取
    /// </summary>
    internal static class CallerConfig
    {
        private static readonly object Gate = new object();

        public static void SetConnectionString(string name, string value)
        {
            lock (Gate)
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.ConnectionStrings.ConnectionStrings[name].ConnectionString = value;
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("connectionStrings");
            }
        }
    }
}
