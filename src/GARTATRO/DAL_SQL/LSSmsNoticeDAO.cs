/*
 * Manages notification SMS settings in ls_smsnotice. Its methods list all rows ordered by modular
 * and then templatecategories, list rows for one template category, insert a row, and delete a row
 * by id. Every method opens its own connection and returns DataSetInfo or TransitInfo. Exceptions
 * are logged through Exlog and turned into a StrException message instead of being thrown.
 */
using GARTATRO.Model;
using LS.DAL_SQL;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GARTATRO.DAL_SQL
{
    public class LSSmsNoticeDAO
    {
        private readonly LSExceptionDAO Exlog = new LSExceptionDAO();
        /// <summary>
        /// Result object of both SelectSmsNotice overloads, replaced with a new instance on each
        /// call.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        /// <summary>
        /// Result object of InsSmsNotice and DelSmsNotice, replaced on each call.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// Returns every row, ordered by modular and then templatecategories. The adapter opens and
        /// closes the connection itself during Fill.
        /// </summary>
        public DataSetInfo SelectSmsNotice()
        {
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_smsnotice]  Order by modular,templatecategories", cn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSSmsNoticeDAO.cs SelectSmsNotice", ex.Message);
                    dsinfo.StrException = "查询通知短信设置表异常。";
                    return dsinfo;
                }
                return dsinfo;
            }
        }
        /// <summary>
        /// 查询通知设置
        /// </summary>
        /// <param name="TemplateCategories">模板种类</param>
        /// <returns>DataSetInfo</returns>
        public DataSetInfo SelectSmsNotice(string TemplateCategories)
        {
            // Returns the rows whose templatecategories equals the argument. An unmatched category
            // gives an empty table, not an error.
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select * from [ls_smsnotice] where templatecategories =@templatecategories";
                cmd.Parameters.AddWithValue("@templatecategories", TemplateCategories);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSSmsNoticeDAO.cs SelectSmsNotice", ex.Message);
                    dsinfo.StrException = "查询短信设置表异常。";
                    return dsinfo;
                }
                return dsinfo;
            }
        }
        /// <summary>
        /// 写入通知设置
        /// </summary>
        /// <param name="Modular">模块</param>
        /// <param name="TemplateCategories">模板种类</param>
        /// <param name="SmsName">短信平台</param>
        /// <param name="Template">模板1,模板2</param>
        public TransitInfo InsSmsNotice(string Modular, string TemplateCategories, string SmsName, string Template, string SmsSign)
        {
            // Inserts one row. Template is stored exactly as passed, so a comma-separated list
            // such as "A,B" is kept as one string, and SuccessRows is 1 on success.
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "INSERT INTO ls_smsnotice ([modular],[templatecategories],[smsname],[template],[smssign]) VALUES (@modular,@templatecategories,@smsname,@template,@smssign)";
                cmd.Parameters.AddWithValue("@modular", Modular);
                cmd.Parameters.AddWithValue("@templatecategories", TemplateCategories);
                cmd.Parameters.AddWithValue("@smsname", SmsName);
                cmd.Parameters.AddWithValue("@template", Template);
                cmd.Parameters.AddWithValue("@smssign", SmsSign);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSSmsNoticeDAO.cs InsSmsNotice", ex.Message);
                    trinfo.StrException = "向通知SMS表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// 删除通知设置
        /// </summary>
        /// <param name="Id">Id</param>
        public TransitInfo DelSmsNotice(int Id)
        {
            // Deletes the row with the given id. An id that matches nothing leaves SuccessRows at
            // 0 without setting StrException, so callers must check the count to know a row went
            // away.
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_smsnotice WHERE id=@nid";
                cmd.Parameters.AddWithValue("@nid", Id);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSSmsNoticeDAO.cs DelSmsNotice", ex.Message);
                    trinfo.StrException = "删除通知短信异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
    }
}
