/*
 * Reads and rewrites the mail settings in the ls_email table, each call opening its own connection
 * from the lsstring connection string in the configuration file. selectemailset fills a DataSet
 * with every row and column, and updateemailset writes six settings through named parameters.
 * Neither method throws: on failure each logs the exception message through ls_exception, sets
 * strException on the object it returns and stops there, so callers must check strException.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Security.Cryptography;
using LS.Model;
namespace LS.DAL_SQL
{
    public class ls_emailDAO
    {
        ls_exception exlog = new ls_exception(); //异常类
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        public datasetinfo selectemailset()
        {
            // Replaces the shared field so this call does not return a result left by an earlier
            // call; a later call on the same instance replaces it again.
            dsinfo = new datasetinfo();
            using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                string sql = "select * from [ls_email]  ";
                //实例化适配器
                SqlDataAdapter myada = new SqlDataAdapter(sql, cnn);
                //实例数据集
                DataSet myds = new DataSet();
                // Fill opens and closes the connection itself, so no explicit Open is needed; if
                // it throws, ds is not assigned by this call and only strException carries the
                // outcome.
                try
                {
                    //填充数据集
                    myada.Fill(myds);
                    dsinfo.ds = myds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_emailDAO.cs selectemailset", ex.Message);
                    dsinfo.strException = "查询邮件设置异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        public transitinfo updateemailset(string emailname, string username, string passwd, string smtpname, string smtpport, string emailsign)
        {
            trinfo = new transitinfo(); 
            using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
               
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.Text;
               
                // There is no WHERE clause, so the statement sets these columns on every row of
                // ls_email; rowsnum reports how many rows that was, 0 for an empty table.
                cmd.CommandText = "UPDATE ls_email SET emailname=@emailname,username=@username,passwd=@passwd,smtpname=@smtpname,smtpport=@smtpport,emailsign =@emailsign";
                cmd.Parameters.AddWithValue("@emailname", emailname);
                cmd.Parameters.AddWithValue("@username", username);
                cmd.Parameters.AddWithValue("@passwd", passwd);
                cmd.Parameters.AddWithValue("@smtpname", smtpname);
                cmd.Parameters.AddWithValue("@smtpport", smtpport);
                cmd.Parameters.AddWithValue("@emailsign", emailsign);
                try
                {
                                // ExecuteNonQuery, unlike Fill, needs an open connection; the
                                // using block closes it again afterwards.
                                if (cnn.State == ConnectionState.Closed)
                                    cnn.Open();
                                trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_emailDAO.cs  updateemailset", ex.Message);
                    trinfo.strException = "修改邮件设置异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
