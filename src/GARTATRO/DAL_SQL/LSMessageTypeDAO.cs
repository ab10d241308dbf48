/*
 * Stores and reads message categories in the ls_messagetype table, where each row holds a category
 * name and a sort number, norder. Insert, update and delete each build their own connection from
 * configstringDAO.DecryptLsString, run one parameterized statement, and report the rows affected
 * or an error text in a new TransitInfo. The read returns a DataSetInfo whose rows are sorted by
 * norder. A failure while executing is logged through exlog and returned as text rather than
 * thrown.
 */
using LS.DAL_SQL;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GARTATRO.DAL_SQL
{
    public class LSMessageTypeDAO
    {
        /// <summary>
        /// Result holder for the write methods. Each method replaces it with a new TransitInfo
        /// first, so a result returned by one call is not changed by the next call.
        /// </summary>
        private GARTATRO.Model.TransitInfo trinfo = new GARTATRO.Model.TransitInfo();
        /// <summary>
        /// Result holder for SelectMessageType, replaced on each call in the same way.
        /// </summary>
        private GARTATRO.Model.DataSetInfo dsinfo = new GARTATRO.Model.DataSetInfo();
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();

        /// <summary>
        /// 插入消息类别
        /// </summary>
        /// <param name="MessageType"></param>
        /// <param name="Order"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo InsMessageType(string MessageType, int Order)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // Category names are not checked for duplicates here; anything the table itself
                // rejects surfaces as the caught exception.
                command.CommandText = @"INSERT INTO ls_messagetype (messagetype,norder) VALUES (@messagetype,@norder)";
                command.Parameters.AddWithValue("@messagetype", MessageType);
                command.Parameters.AddWithValue("@norder", Order);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // SuccessRows receives the count from ExecuteNonQuery, which is 1 for a normal
                    // insert. On failure it is left unset and StrException carries the message
                    // instead.
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSMessageTypeDAO.cs InsMessageType", e.Message);
                    trinfo.StrException = "添加消息类别异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改排序
        /// </summary>
        /// <param name="MessageType"></param>
        /// <param name="Order"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo UpdateMessageType(string MessageType, int Order)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // Only norder changes. The row is located by category name, so every row with that
                // name gets the new order, and a name with no row gives SuccessRows 0.
                command.CommandText = @"UPDATE ls_messagetype SET norder=@norder where messagetype=@messagetype";
                command.Parameters.AddWithValue("@messagetype", MessageType);
                command.Parameters.AddWithValue("@norder", Order);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSMessageTypeDAO.cs UpdateMessageType", e.Message);
                    trinfo.StrException = "修改消息类别排序异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除消息类别
        /// </summary>
        /// <param name="MessageType"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo DelMessage(string MessageType)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // DELETE without FROM is valid T-SQL. SuccessRows is 0 when no row has the given
                // name.
                command.CommandText = @"DELETE ls_messagetype where messagetype=@messagetype";
                command.Parameters.AddWithValue("@messagetype", MessageType);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSMessageTypeDAO.cs DelMessage", e.Message);
                    trinfo.StrException = "删除消息类别异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询所有消息类别
        /// </summary>
        /// <returns></returns>
        public GARTATRO.Model.DataSetInfo SelectMessageType()
        {
            dsinfo = new GARTATRO.Model.DataSetInfo();
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                // Ordering by norder returns categories in their sort order; rows with equal
                // norder come back in no fixed order.
                string strSqlText = "select * from [ls_messagetype] order by norder";
                SqlDataAdapter sqlData = new SqlDataAdapter(strSqlText, connection);
                DataSet myDs = new DataSet();
                try
                {
                    // Fill opens and closes the connection itself, so no explicit Open is needed.
                    // The rows land in the first table of myDs.
                    sqlData.Fill(myDs);
                    dsinfo.Ds = myDs;
                }
                catch (Exception e)
                {
                    exlog.InsException("LSMessageTypeDAO.cs SelectMessageType", e.Message);
                    // On failure Ds is left unset, so callers should check StrException before
                    // reading Ds.
                    dsinfo.StrException = "查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
