/*
 * Maintains the ls_messagetype table, which pairs a message type name with a sort number, norder.
 * Each insert, update, delete and count opens a connection from the decrypted "lsstring" entry and
 * runs one parameterized statement. It reports the affected rows or the count in a transitinfo.
 * The listing query returns the whole table in a datasetinfo, sorted by norder. The name itself is
 * the key for the update, the delete and the count: updatemessagetype changes only norder, and
 * selectconn reports how many rows already carry a name. Failures are logged through
 * exlog.insexception, and the caller sees only the fixed strException message.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_messagetypeDAO
    {

        /// <summary>
        /// Used only in selectconn, where mg.cu() is the second argument of the count conversion.
        /// </summary>
        LS.Model.mg mg = new LS.Model.mg();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Nothing here looks for an existing row with the same name; selectconn returns that
        /// count.
        /// </summary>
        public transitinfo insmessagetypet(string messagetype, int norder)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO ls_messagetype (messagetype,norder) VALUES (@messagetype,@norder)";
                cmd.Parameters.AddWithValue("@messagetype", messagetype);
                cmd.Parameters.AddWithValue("@norder", norder);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_messagetypeDAO.cs insmessagetypet", ex.Message);
                    trinfo.strException = "添加消息类别异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Only norder changes, and the name selects the row. A name with no row gives rowsnum 0
        /// without an error, and every row that shares the name gets the new norder.
        /// </summary>
        public transitinfo updatemessagetype(string messagetype, int norder)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "UPDATE ls_messagetype SET norder=@norder where messagetype=@messagetype";
                cmd.Parameters.AddWithValue("@messagetype", messagetype);
                cmd.Parameters.AddWithValue("@norder", norder);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_messagetypeDAO.cs updatemessagetype", ex.Message);
                    trinfo.strException = "修改消息类别排序异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Removes every row whose messagetype equals the argument, so rowsnum can exceed 1 if
        /// names repeat; 0 means nothing matched.
        /// </summary>
        public transitinfo delmessage(string messagetype)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_messagetype where messagetype=@messagetype";
                cmd.Parameters.AddWithValue("@messagetype", messagetype);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_messagetypeDAO.cs delmessage", ex.Message);
                    trinfo.strException = "删除消息类别异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// count(*) always returns exactly one value, so ExecuteScalar has a number to convert. For
        /// example, two rows named "A" give rowscount 2, and an unknown name gives 0.
        /// </summary>
        public transitinfo selectconn(string messagetype)
        {
            trinfo = new transitinfo();

            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_messagetype where messagetype=@messagetype";
                cmd.Parameters.AddWithValue("@messagetype", messagetype);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar(), mg.cu());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_messagetypeDAO.cs selectconn", ex.Message);
                    trinfo.strException = "查询重复异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        public datasetinfo selectmessagetype()
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Sorted ascending by norder, so rows with norder 1, 3 and 2 come back as 1, 2, 3;
                // rows with equal norder have no set order among them.
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_messagetype] order by norder", conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_messagetypeDAO.cs selectmessagetype", ex.Message);
                    dsinfo.strException = "查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
