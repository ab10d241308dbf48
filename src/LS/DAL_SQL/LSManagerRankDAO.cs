/*
 * Maintains ls_managerrank, a table of manager-and-rank pairs, so one manager can hold several
 * ranks and one rank can have several managers. Ins and the two Del overloads change rows and
 * report through TransitInfo, with SuccessRows holding the affected count and StrException set
 * only on failure. Select and SelectM each read one side of the pairs into a string array. Any
 * failure is logged and yields an empty array, the same result as finding no rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 管理员权限
    /// </summary>
    public class LSManagerRankDAO
    {
        /// <summary>
        /// 初始化
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// 添加管理员权限
        /// </summary>
        /// <param name="ManagerId"></param>
        /// <param name="Rank"></param>
        /// <returns></returns>
        public TransitInfo Ins(string ManagerId, string Rank)
        {
            // No check for an existing pair is made here, so whether a repeated manager-and-rank
            // pair is accepted depends only on the table itself.
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                cm.CommandText = "INSERT INTO ls_managerrank (manager,rank) VALUES (@manager,@rank)";
                cm.Parameters.AddWithValue("@manager", ManagerId);
                cm.Parameters.AddWithValue("@rank", Rank);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // SuccessRows carries the row count that ExecuteNonQuery reports for the
                    // insert.
                    trinfo.SuccessRows = cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerRankDAO.cs Ins", ex.Message);
                    trinfo.StrException = "添加管理员权限异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询管理员权限
        /// </summary>
        /// <param name="ManagerId"></param>
        /// <returns></returns>
        public string[] Select(string ManagerId)
        {
            string[] ranks = null;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                // The query has no ORDER BY, so the ranks come back in no fixed order.
                cm.CommandText = "select rank from [ls_managerrank] WHERE manager =@manager";
                cm.Parameters.AddWithValue("@manager", ManagerId);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cm;
                try
                {
                    // Fill opens and closes the connection itself, so there is no Open call here.
                    da.Fill(ds);

                    // Field<String> maps a database NULL to null, so the array can contain null
                    // entries, and duplicate rows show up as duplicate entries.
                    ranks = (from d in ds.Tables[0].AsEnumerable() select d.Field<String>("rank")).ToArray();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerRankDAO.cs Select", ex.Message);
                }
            }
            // ranks stays null only when Fill or the projection threw; replacing it with an empty
            // array means callers never receive null.
            if (ranks == null)
            {
                ranks = new string[] { };
            }
            return ranks;
        }
        /// <summary>
        /// 删除权限
        /// </summary>
        /// <param name="ManagerId"></param>
        /// <returns></returns>
        public TransitInfo Del(string ManagerId)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                // Removes every rank the manager holds in one statement; SuccessRows is the number
                // removed, which is zero when none existed.
                cm.CommandText = "DELETE ls_managerrank WHERE manager =@manager";
                cm.Parameters.AddWithValue("@manager", ManagerId);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerRankDAO.cs Del", ex.Message);
                    trinfo.StrException = "删除权限异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除管理员权限
        /// </summary>
        /// <param name="ManagerId"></param>
        /// <param name="Rank"></param>
        /// <returns></returns>
        public TransitInfo Del(string ManagerId, string Rank)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                // Removes only this one pair and leaves the manager's other ranks in place.
                cm.CommandText = "DELETE ls_managerrank where manager=@manager AND rank=@rank";
                cm.Parameters.AddWithValue("@manager", ManagerId);
                cm.Parameters.AddWithValue("@rank", Rank);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerRankDAO.cs Del", ex.Message);
                    trinfo.StrException = "删除权限异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询权限管理员
        /// </summary>
        /// <param name="Rank"></param>
        /// <returns></returns>
        public string[] SelectM(string Rank)
        {
            // Works like Select but is keyed by rank instead of manager, and the same rules for
            // null entries and the empty array apply.
            string[] managers = null;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandText = "select manager from [ls_managerrank] WHERE rank =@rank";
                cm.Parameters.AddWithValue("@rank", Rank);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cm;
                try
                {
                    da.Fill(ds);

                    managers = (from d in ds.Tables[0].AsEnumerable() select d.Field<String>("manager")).ToArray();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerRankDAO.cs SelectM", ex.Message);
                }
            }
            if (managers == null)
            {
                managers = new string[] { };
            }
            return managers;
        }
    }
}
