/*
 * Stores barcode layout settings in the ls_code table, one set per codetype with its width, font
 * size, spacing and display order. SelectCode returns all rows ordered by codeorder or, given a
 * codetype, only the matching rows. insCode, upCode and delCode add, rewrite and remove rows keyed
 * by codetype. Writes report the affected rows in a transitinfo, and reads return a datasetinfo.
 * Every call builds a connection from the decrypted "lsstring" entry, and failures are logged
 * through exlog.insexception, leaving only a fixed strException message for the caller.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    public class lscodeDAO
    {
        ls_exception exlog = new ls_exception();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Its Decryplssting result is the connection string every method here uses.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        public datasetinfo SelectCode()
        {
            dsinfo = new LS.Model.datasetinfo();

            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Sorted ascending by codeorder, so types with codeorder 3, 1 and 2 are listed as
                // 1, 2, 3.
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_code] Order by [codeorder]", conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("lscodeDAO.cs SelectCode", ex.Message);
                    dsinfo.strException = "查询条码设置异常。";
                    return dsinfo;
                }
            }

            return dsinfo;
        }
        /// <summary>
        /// Matches codetype exactly, and an unknown type gives an empty table rather than an error.
        /// It shares its failure message and log tag with the unfiltered overload, so the log does
        /// not tell the two apart.
        /// </summary>
        public datasetinfo SelectCode(string codetype)
        {
            dsinfo = new LS.Model.datasetinfo();

            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = "select * from [ls_code] WHERE codetype=@codetype";
            cmd.Parameters.AddWithValue("@codetype", codetype);
            SqlDataAdapter sda = new SqlDataAdapter();
            sda.SelectCommand = cmd;
            DataSet ds = new DataSet();
            try
            {
                // Fill opens the connection for the query and closes it again afterwards.
                sda.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                exlog.insexception("lscodeDAO.cs SelectCode", ex.Message);
                dsinfo.strException = "查询条码设置异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// Takes the same five values as upCode in the same order. Nothing here rejects a codetype
        /// that already exists.
        /// </summary>
        public transitinfo insCode(string codetype,int codewidth, int fontsize, int space, int codeorder)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The column names are bracketed and listed in the same order as the parameters
                // below; each @name must match one AddWithValue call.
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
                cmd.Parameters.AddWithValue("@codetype", codetype);
                cmd.Parameters.AddWithValue("@codewidth", codewidth);
                cmd.Parameters.AddWithValue("@fontsize", fontsize);
                cmd.Parameters.AddWithValue("@space", space);
                cmd.Parameters.AddWithValue("@codeorder", codeorder);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("lscodeDAO.cs insCode", ex.Message);
                    trinfo.strException = "插入条码信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// codetype picks the row and is not itself changed. The other four columns are all
        /// overwritten, so callers must pass the current values for any they mean to keep. An
        /// unknown codetype yields rowsnum 0 with no error.
        /// </summary>
        public transitinfo upCode(string codetype, int codewidth, int fontsize, int space, int codeorder)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "UPDATE ls_code SET [codewidth]=@codewidth,[fontsize]=@fontsize,[space]=@space,[codeorder]=@codeorder where codetype=@codetype";
                cmd.Parameters.AddWithValue("@codetype", codetype);
                cmd.Parameters.AddWithValue("@codewidth", codewidth);
                cmd.Parameters.AddWithValue("@fontsize", fontsize);
                cmd.Parameters.AddWithValue("@space", space);
                cmd.Parameters.AddWithValue("@codeorder", codeorder);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("lscodeDAO.cs upCode", ex.Message);
                    trinfo.strException = "修改条码信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Removes every row with this codetype; rowsnum 0 means nothing matched.
        /// </summary>
        public transitinfo delCode(string codetype)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_code WHERE codetype=@codetype";
                cmd.Parameters.AddWithValue("@codetype", codetype);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("lscodeDAO.cs delCode", ex.Message);
                    trinfo.strException = "删除条码异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
