/*
 * Reads and writes rows of the ls_code table, where each row holds a codetype with its width, font
 * size, spacing and display order. Every method opens its own SqlConnection from the string
 * returned by LSConfigStringDAO.DecryptLsString and runs one parameterized statement. Failures are
 * not thrown: they are logged through LSExceptionDAO.InsException and reported by filling
 * StrException on the returned object. Reads return a DataSetInfo carrying the filled DataSet, and
 * writes return a TransitInfo. Insert, update and delete all address rows by codetype, so that
 * column acts as the row key for callers.
 */
using System;
using LS.Model;
using System.Data;
using System.Data.SqlClient;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Keeps no state between calls apart from the result fields. Each method replaces its field
    /// with a fresh object on entry.
    /// </summary>
    public class LSCodeDAO
    {
        #region 初始化变量
        //异常类
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        //结果集类
        private DataSetInfo dsinfo = new DataSetInfo();
        //状态类
        private TransitInfo trinfo = new TransitInfo();
        //连接字符串解密类
        private readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();
        #endregion

        #region 条码查询
        /// <summary>
        /// 条码查询
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectCode()
        {
            // Replacing the shared field first means a previous call's Ds or StrException cannot
            // leak into this result.
            dsinfo = new DataSetInfo();

            // The connection is created outside the try. A connection string that the
            // SqlConnection constructor rejects therefore reaches the caller as an exception, not
            // as StrException.
            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                // Rows come back in ascending codeorder, so callers see codes in their configured
                // order. SqlDataAdapter.Fill opens and closes a closed connection itself, which is
                // why no explicit Open is needed.
                SqlDataAdapter sda = new SqlDataAdapter("select * from [ls_code] Order by [codeorder]", conn);
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception e)
                {
                    // Only the exception message is logged. The caller receives a fixed message,
                    // and Ds stays unset.
                    exlog.InsException("LSCodeDAO.cs SelectCode", e.Message);
                    dsinfo.StrException = "查询条码设置异常。";
                    return dsinfo;
                }
            }

            return dsinfo;
        }

        /// <summary>
        /// 根据条码类型查询
        /// </summary>
        /// <param name="CodeType"></param>
        /// <returns></returns>
        public DataSetInfo SelectCode(string CodeType)
        {
            dsinfo = new DataSetInfo();
            using SqlConnection conn = new SqlConnection(configstringDAO.DecryptLsString());
            SqlCommand cmd = conn.CreateCommand();
            // Filters on an exact codetype match. Unlike the parameterless overload there is no
            // ORDER BY, so the server decides the row order.
            cmd.CommandText = "select * from [ls_code] WHERE codetype=@codetype";
            // A null CodeType leaves the parameter without a value, so the command fails and ends
            // in the catch below.
            cmd.Parameters.AddWithValue("@codetype", CodeType);
            SqlDataAdapter sda = new SqlDataAdapter();
            sda.SelectCommand = cmd;
            DataSet ds = new DataSet();
            try
            {
                // A codetype with no rows is not an error: Fill produces an empty table and
                // StrException stays unset.
                sda.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception e)
            {
                exlog.InsException("LSCodeDAO.cs SelectCode", e.Message);
                dsinfo.StrException = "查询条码设置异常。";
                return dsinfo;
            }

            return dsinfo;
        }
        #endregion

        #region 条码 添加
        /// <summary>
        /// 条码 添加
        /// </summary>
        /// <param name="CodeType"></param>
        /// <param name="CodeWidth"></param>
        /// <param name="FontSize"></param>
        /// <param name="Space"></param>
        /// <param name="CodeOrder"></param>
        /// <returns></returns>
        public TransitInfo InsCode(string CodeType, int CodeWidth, int FontSize, int Space, int CodeOrder)
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Adds one row with all five values. Nothing here checks for an existing row with
                // the same codetype, so whether a duplicate is rejected depends on the table's
                // constraints.
                cmd.CommandText = @"INSERT INTO [ls_code]
                   ([codetype]
                   ,[codewidth]
                   ,[fontsize]
                   ,[space]
                   ,[codeorder])
                 VALUES
                   (@codetype
                   ,@codewidth
                   ,@fontsize
                   ,@space
                   ,@codeorder)";
                cmd.Parameters.AddWithValue("@codetype", CodeType);
                cmd.Parameters.AddWithValue("@codewidth", CodeWidth);
                cmd.Parameters.AddWithValue("@fontsize", FontSize);
                cmd.Parameters.AddWithValue("@space", Space);
                cmd.Parameters.AddWithValue("@codeorder", CodeOrder);

                try
                {
                    // A freshly created connection is always Closed, so this branch always opens
                    // it.
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    // The affected row count is discarded. This TransitInfo signals success only
                    // by StrException staying unset.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSCodeDAO.cs InsCode", e.Message);
                    trinfo.StrException = "插入条码信息异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        #endregion

        #region 条码 修改
        /// <summary>
        /// 条码 修改
        /// </summary>
        /// <param name="CodeType"></param>
        /// <param name="CodeWidth"></param>
        /// <param name="FontSize"></param>
        /// <param name="Space"></param>
        /// <param name="CodeOrder"></param>
        /// <returns></returns>
        public TransitInfo UpCode(string CodeType, int CodeWidth, int FontSize, int Space, int CodeOrder)
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Rows are found by codetype, which this statement never changes. If no row has
                // that codetype, zero rows are updated and the method still returns without
                // StrException.
                cmd.CommandText = @"UPDATE ls_code SET [codewidth]=@codewidth,[fontsize]=@fontsize,[space]=@space,[codeorder]=@codeorder where codetype=@codetype";
                cmd.Parameters.AddWithValue("@codetype", CodeType);
                cmd.Parameters.AddWithValue("@codewidth", CodeWidth);
                cmd.Parameters.AddWithValue("@fontsize", FontSize);
                cmd.Parameters.AddWithValue("@space", Space);
                cmd.Parameters.AddWithValue("@codeorder", CodeOrder);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSCodeDAO.cs UpCode", e.Message);
                    trinfo.StrException = "修改条码信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region 删除条码
        /// <summary>
        /// 删除条码
        /// </summary>
        /// <param name="CodeType"></param>
        /// <returns></returns>
        public TransitInfo DelCode(string CodeType)
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.Text;
                // Deletes every row whose codetype matches, so duplicates are removed together. A
                // codetype that is not present deletes nothing and is not reported.
                cmd.CommandText = @"DELETE ls_code WHERE codetype=@codetype";
                cmd.Parameters.AddWithValue("@codetype", CodeType);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSCodeDAO.cs DelCode", e.Message);
                    trinfo.StrException = "删除条码异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion
    }
}
