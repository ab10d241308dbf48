/*
 * Manages the ls_wechatnotice table, whose rows hold modular, templatecategories and template
 * columns for WeChat notices. SelectWechatNotice lists all rows, GetWechatTemplate looks up one
 * template by category, Ins adds a row and Del removes one by id. Every method opens its own
 * connection and logs failures through exlog.InsException rather than throwing them.
 * GetWechatTemplate reports a failure only as an empty string, while the others set StrException.
 */
using LS.DAL_SQL;
using System;
using System.Data.SqlClient;
using System.Data;

namespace GARTATRO.DAL_SQL
{
   public class LSWechatNoticeDAO
    {
        readonly LSExceptionDAO exlog = new LSExceptionDAO();
        GARTATRO.Model.DataSetInfo dsinfo = new GARTATRO.Model.DataSetInfo();
        GARTATRO.Model.TransitInfo trinfo = new GARTATRO.Model.TransitInfo();
        readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();
        #region //将以下参与查询优化
        /// <summary>
        /// 查询微信通知模板表记录
        /// </summary>
        /// <returns></returns>
        public GARTATRO.Model.DataSetInfo SelectWechatNotice()
        {
            dsinfo = new GARTATRO.Model.DataSetInfo();
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                // Orders by modular and then templatecategories, so the templates of one module
                // are listed together.
                SqlDataAdapter MyDAP = new SqlDataAdapter("select * from [ls_wechatnotice]  Order by modular,templatecategories", myConnection);
                DataSet MyDS = new DataSet();
                try
                {
                    MyDAP.Fill(MyDS);
                    dsinfo.Ds = MyDS;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSWechatNoticeDAO.cs SelectWechatNotice", ex.Message);
                    dsinfo.StrException = "查询通知微信设置表异常。";
                    return dsinfo;
                }

            }
            return dsinfo;
        }

        #endregion

        /// <summary>
        /// 返回微信通知模板消息
        /// </summary>
        /// <param name="TemplateCategories"></param>
        /// <returns></returns>
        public string GetWechatTemplate(string TemplateCategories)
        {
            // The empty string is returned both for no matching row and for any error, so callers
            // cannot tell the two apart from the value alone.
            string Template = string.Empty;
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand sqlcommand = myConnection.CreateCommand();
                // No ORDER BY: if several rows share a category, ExecuteScalar returns the
                // template of whichever row the server yields first.
                sqlcommand.CommandText = "select template from [ls_wechatnotice] where templatecategories =@templatecategories";
                sqlcommand.Parameters.AddWithValue("@templatecategories", TemplateCategories);
                
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    object result = sqlcommand.ExecuteScalar();
                    // A DBNull template passes this null check, and ToString turns it into an
                    // empty string.
                    if (result != null)
                    {
                        Template = result.ToString();
                    }
                    // Closing here releases the connection early; leaving the using block would
                    // close it anyway, including on the error path.
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSWechatNoticeDAO.cs GetWechatTemplate", ex.Message);
                    return Template;
                }
            }
            return Template;
        }

        /// <summary>
        /// 添加微信通知模板消息
        /// </summary>
        /// <param name="Modular"></param>
        /// <param name="TemplateCategories"></param>
        /// <param name="Template"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo Ins(string Modular,string TemplateCategories,string Template)
        {
            trinfo = new Model.TransitInfo();
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                // No check is made for an existing row with the same templatecategories before
                // inserting.
                MyCommand.CommandText = "INSERT INTO ls_wechatnotice ([modular],[templatecategories],[template]) VALUES (@modular,@templatecategories,@template)";

                MyCommand.Parameters.AddWithValue("@modular", Modular);
                MyCommand.Parameters.AddWithValue("@templatecategories", TemplateCategories);
                MyCommand.Parameters.AddWithValue("@template", Template);
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    // SuccessRows is 1 after a normal single-row insert.
                    trinfo.SuccessRows = MyCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSWechatNoticeDAO.cs Ins", ex.Message);
                    trinfo.StrException = "写入数据异常。";
                    return trinfo;
                }

                return trinfo;
            }
        }


        /// <summary>
        /// 删除微信通知模板信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo Del(string Id)
        {
            trinfo = new Model.TransitInfo();
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                MyCommand.CommandType = CommandType.Text;
                MyCommand.CommandText = "DELETE ls_wechatnotice WHERE id=@nid";
                // Id is bound as a string and compared with id by the server; when no row has that
                // id, SuccessRows is 0 and no error is reported.
                MyCommand.Parameters.AddWithValue("@nid", Id);
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    trinfo.SuccessRows = MyCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSWechatNoticeDAO.cs Del", ex.Message);
                    trinfo.StrException = "删除通知微信异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
    }
}
