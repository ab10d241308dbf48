/*
 * Reads every row of ls_iplist into a DataSet and returns it inside a DataSetInfo, using the
 * connection string from LSConfigStringDAO.DecryptLsString(). A failure is logged through
 * LSExceptionDAO and reported only as a message in StrException, with Ds left unset.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// IP列表
    /// </summary>
    public class LSIpListDAO
    {
        /// <summary>
        /// 初始化
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        private readonly LSExceptionDAO Exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// 查询IP记录
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectIpList()
        {
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from ls_iplist", cn);

                DataSet ds = new DataSet();
                try
                {
                    // Fill opens the closed connection itself and closes it again afterwards, so
                    // no explicit Open call is needed here.
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSIpListDAO.cs SelectIpList", ex.Message);
                    dsinfo.StrException = "查询IP列表异常。";
                    return dsinfo;
                }
                dsinfo.Ds = ds;
            }
            return dsinfo;
        }
    }
}
