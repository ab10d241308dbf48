/*
 * Moves tabular data between DataSets and Excel workbooks through the Jet and ACE OLE DB
 * providers. An uploaded workbook's sheet named Sheet1 is read into a DataSet, and the file is
 * then deleted. The writers create a workbook at filePath with CREATE TABLE sheet1 and add each
 * row with its own INSERT built from quoted text, escaped by escapeValue. They then pad the sheet
 * with rows of zeros up to ten data rows, and differ in which columns are typed as text or float.
 * The shared dsinfo field carries both the upload result and the staff data staffDAO supplies for
 * the department template.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Data.OleDb;

/// <summary>
/// xls管理类
/// 可以读取xls和xlsx格式的excel
/// </summary>
namespace LS.DAL_SQL
{
    public class ls_xls
    {
        ls_exception exlog = new ls_exception();
        ls_staffDAO staffDAO = new ls_staffDAO();
       /// <summary>
       /// Shared between uploadfile_xls, which returns it, and Write_xls_wageexample, which
       /// overwrites it with staff data. An upload result held by a caller is therefore replaced by
       /// a later template call on the same instance.
       /// </summary>
       LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();

        /// <summary>
        /// 单元格值中的单引号转义
        /// </summary>
        private static string escapeValue(string strValue)
        {
            // Doubles each single quote so the value stays inside the '...' literal of the INSERT
            // text; for example, it's becomes it''s. null becomes an empty cell.
            if (strValue == null)
                return "";
            return strValue.Replace("'", "''");
        }

        /// <summary>
        /// 读取Excel文件,执行成功返回DataSet
        /// </summary>
        public LS.Model.datasetinfo uploadfile_xls(string FileName,String type)
        {
            dsinfo.nException = -1;
            string strCon = "";
            // type is the file extension. ".xls" uses the Jet provider with Excel 8.0, while
            // "xlsx" or ".xlsx" uses the ACE provider with HDR=YES, which takes the first row as
            // column names. Any other value leaves strCon empty, so Fill throws and the catch path
            // runs.
            switch (type)
            {
                    case ".xls":
                            strCon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + FileName + ";" + "Extended Properties=Excel 8.0;";
                            break;
                    case "xlsx":
                    case ".xlsx":
                            strCon = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + FileName + @"" + ";Extended Properties='Excel 12.0 Xml;HDR=YES;IMEX=1'";
                            break;
            }
            
            OleDbConnection myConn = new OleDbConnection(strCon);
            // Only a sheet named Sheet1 is read; a workbook without it makes Fill throw.
            OleDbDataAdapter myAdapter = new OleDbDataAdapter("select * from [Sheet1$]", myConn);
            DataSet myDataSet = new DataSet();
            try
            {
                // The adapter opens and closes the connection itself. The first Fill loads every
                // row into table "all", and the second loads at most 10 rows from record 0 into
                // table "view". A 25-row sheet therefore gives 25 and 10 rows.
                myAdapter.Fill(myDataSet, "all");
                myAdapter.Fill(myDataSet, 0, 10, "view");
                dsinfo.ds = myDataSet;
                // The file is deleted only after both fills succeed. On failure it stays on disk
                // and dsinfo.ds keeps its previous value.
                File.Delete(FileName); //上传完成后即删除制定目录的文件
            }
            catch (Exception ex)
            {
                exlog.insexception("ls_xls.cs uploadfile_xls", ex.Message);
                dsinfo.nException = 1;
                return dsinfo; 
            }
            return dsinfo;
        }  

        /// <summary>
        /// 写入生成EXCEL格式文件 DataSet存放DATA filePath文件名
        /// </summary>
        public LS.Model.transitinfo Write_xls(DataSet ds, string filePath)
        {                    
            // A new result per call; nException stays -1 unless the catch path runs.
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            info.nException = -1;
            //先检查ds是否空，空则补充
            //空列冗余
            if (ds.Tables[0].Columns.Count < 5)
            {
                // Pads the first table of ds to five string columns named from the literal prefix
                // plus their index, with every cell set to a space. For example, a 3-column table
                // gains columns 3 and 4. This changes the caller's DataSet, and it ensures the
                // CREATE TABLE loop below reaches the last-column branch that closes the
                // parenthesis.
                for (int i = ds.Tables[0].Columns.Count; i < 5; i++)
                {
                    string strField = "补充空列" + i.ToString();
                    ds.Tables[0].Columns.Add(strField,Type.GetType("System.String"));
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        ds.Tables[0].Rows[j][strField] = " ";
                    }
                }
            }
            // Connection and command are made outside try so that finally can close and dispose
            // them on every path, including the early return from catch.
            OleDbConnection conn = new OleDbConnection();

            OleDbCommand comm = new OleDbCommand();
            StringBuilder cxSql = new StringBuilder();
            try
            {
                // Jet with Excel 8.0 writes an .xls workbook, and with HDR=Yes the column names
                // given to CREATE TABLE become the header row.
                conn.ConnectionString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + filePath + ";Extended ProPerties=\"Excel 8.0;HDR=Yes;\"";
                conn.Open();
                comm.CommandType = System.Data.CommandType.Text;
                comm.Connection = conn;
                // On an Excel connection, CREATE TABLE adds a worksheet named sheet1 with one
                // header cell per column.
                cxSql.Append("CREATE TABLE sheet1(");//在EXCEL表中建一个Sheet1;                    
                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    //在EXCEL表中建相应的列
                    if (i < ds.Tables[0].Columns.Count - 1)
                    {
                        // Every column but the last is Text(100) and the last is Text(200); the
                        // last branch also closes the column list.
                        cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "]  Text(100), ");
                    }
                    else
                    {
                        cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] Text(200))");
                    }
                }
                comm.CommandText = cxSql.ToString();
                comm.ExecuteNonQuery();
                cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                {
                    // Each source row becomes one INSERT whose values are all quoted strings. For
                    // example, a row (1, a'b) gives INSERT INTO sheet1 VALUES('1','a''b'), and
                    // DBNull turns into an empty cell through ToString.
                    cxSql.Append("INSERT INTO sheet1 VALUES('");
                    for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                    {

                        if (i < ds.Tables[0].Columns.Count - 1)
                        {
                            cxSql.Append(escapeValue(ds.Tables[0].Rows[j][i].ToString()) + "','");
                        }
                        else
                        {
                            cxSql.Append(escapeValue(ds.Tables[0].Rows[j][i].ToString()) + "')");
                        }
                    }
                    comm.CommandText = cxSql.ToString();
                    comm.ExecuteNonQuery();
                    cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                }
                // The sheet always ends with at least 10 data rows. With 4 source rows, 6 rows of
                // '0' in every column are appended; 10 or more rows add none.
                if (ds.Tables[0].Rows.Count < 10)
                {
                    for (int j = ds.Tables[0].Rows.Count; j < 10; j++)
                    {
                        cxSql.Append("INSERT INTO sheet1 VALUES('");
                        for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                        {
                            if (i < ds.Tables[0].Columns.Count - 1)
                            {
                                cxSql.Append("0','");
                            }
                            else
                            {
                                cxSql.Append("0')");
                            }
                        }
                        comm.CommandText = cxSql.ToString();
                        comm.ExecuteNonQuery();
                        cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                    }
                }
            }
            catch (Exception ex)
            {
                // Each INSERT runs on its own, so rows written before the failure stay in the file
                // while nException becomes 1.
                exlog.insexception("ls_xls.cs Write_xls", ex.Message);
                info.nException = 1;
                return info;
            }
            finally
            {
                comm.Dispose();
                conn.Close();
                conn.Dispose();
            }
            return info;
        }

        /// <summary>
        /// 写入生成EXCEL格式文件 DataSet存放DATA filePath文件名 前5列格式被写成文本，其余列写成浮点，前5列是“证件号、姓名、部门、日期、摘要”、其余列考核项
        /// </summary>
        public LS.Model.transitinfo Write_xls_wage(DataSet ds, string filePath)
        {
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            info.nException = -1;
            //先检查ds是否空，空则补充
            //空列冗余
            if (ds.Tables[0].Columns.Count < 5)
            {
                // Padding columns here are Double and filled with 0, unlike the space-filled
                // string padding in Write_xls.
                for (int i = ds.Tables[0].Columns.Count; i < 5; i++)
                {
                    string strField = "补充空列" + i.ToString();
                    ds.Tables[0].Columns.Add(strField, Type.GetType("System.Double"));
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        ds.Tables[0].Rows[j][strField] = "0";
                    }
                }
            }
            OleDbConnection conn = new OleDbConnection();

            OleDbCommand comm = new OleDbCommand();
            StringBuilder cxSql = new StringBuilder();
            try
            {
                conn.ConnectionString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + filePath + ";Extended ProPerties=\"Excel 8.0;HDR=Yes;\"";
                conn.Open();
                comm.CommandType = System.Data.CommandType.Text;
                comm.Connection = conn;
                cxSql.Append("CREATE TABLE sheet1(");//在EXCEL表中建一个Sheet1;   
                //前面已补充到至少5列
                if (ds.Tables[0].Columns.Count > 5)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] Text(100),");//证件号、姓名、部门、日期、摘要
                    }
                    for (int i = 5; i < ds.Tables[0].Columns.Count; i++)
                    {
                        if (i < ds.Tables[0].Columns.Count - 1)
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] float,");//在EXCEL表中建相应的列，数据格式是数字
                        }
                        else
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] float)");
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                    {
                        //在EXCEL表中建相应的列
                        if (i < ds.Tables[0].Columns.Count - 1)
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "]  Text(100), ");
                        }
                        else
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] Text(200))");
                        }
                    }
                }
                comm.CommandText = cxSql.ToString();
                comm.ExecuteNonQuery();
                cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                {
                    cxSql.Append("INSERT INTO sheet1 VALUES('");
                    for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                    {
                        string strValue = ds.Tables[0].Rows[j][i].ToString();
                        //浮点列的空单元格写0，与补充的空行一致
                        if (i >= 5 && ds.Tables[0].Columns.Count > 5 && strValue.Trim().Length == 0)
                        {
                            // Whitespace-only cells count as blank too. Text columns, and every
                            // column of a five-column table, keep blanks as empty strings.
                            strValue = "0";
                        }
                        if (i < ds.Tables[0].Columns.Count - 1)
                        {
                            cxSql.Append(escapeValue(strValue) + "','");
                        }
                        else
                        {
                            cxSql.Append(escapeValue(strValue) + "')");
                        }
                    }
                    comm.CommandText = cxSql.ToString();
                    comm.ExecuteNonQuery();
                    cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                }
                // Padding to 10 rows works as in Write_xls, and filler rows hold '0' even in the
                // five text columns.
                if (ds.Tables[0].Rows.Count < 10)
                {
                    for (int j = ds.Tables[0].Rows.Count; j < 10; j++)
                    {
                        cxSql.Append("INSERT INTO sheet1 VALUES('");
                        for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                        {
                            if (i < ds.Tables[0].Columns.Count - 1)
                            {
                                cxSql.Append("0','");
                            }
                            else
                            {
                                cxSql.Append("0')");
                            }
                        }
                        comm.CommandText = cxSql.ToString();
                        comm.ExecuteNonQuery();
                        cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows inserted before the failure remain in the file; the caller sees nException
                // 1.
                exlog.insexception("ls_xls.cs Write_xls_wage", ex.Message);
                info.nException = 1;
                return info;
            }
            finally
            {
                comm.Dispose();
                conn.Close();
                conn.Dispose();
            }
            return info;
        }


        /// <summary>
        /// 写入生成EXCEL格式文件 DataSet存放DATA filePath文件名
        /// </summary>
        public void Write_xls_wageexample(DataSet ds, string filePath,string strDepartment)
        {
            //从考核库中查取该部门所有在职职工的证件号和姓名
            dsinfo = staffDAO.selectstaff_Department(strDepartment);
            // nException below 1 means the staff lookup reported success (-1). Otherwise nothing
            // is written, and because the method returns void the caller gets no sign of it.
            if (dsinfo.nException < 1)//成功得到数据，数据写入文件
            {
                OleDbConnection conn = new OleDbConnection();

                OleDbCommand comm = new OleDbCommand();
                StringBuilder cxSql = new StringBuilder();
                // Today's date formatted yyyy-MM-dd with the hyphens removed gives an eight-digit
                // yyyyMMdd string for the int 日期 column. strabstract joins the current month
                // number with a fixed suffix.
                string datetime=DateTime.Now.ToString("yyyy-MM-dd").Replace("-","");
                string strabstract=DateTime.Now.Month.ToString()+"月工资";
                try
                {
                    conn.ConnectionString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + filePath + ";Extended ProPerties=\"Excel 8.0;HDR=Yes;\"";
                    conn.Open();
                    comm.CommandType = System.Data.CommandType.Text;
                    comm.Connection = conn;
                    cxSql.Append("CREATE TABLE sheet1(");//在EXCEL表中建一个Sheet1;
                    // Five fixed columns come first: three text columns, an int date and a
                    // Text(200) summary.
                    cxSql.Append(" [证件号] Text(100),[姓名] Text(100),[部门] Text(100),[日期] int,[摘要] Text(200),");
                    // Score column names come from the rows of ds, not its columns: the first
                    // field of each row names one float column. Rows A and B give "[A] float,[B]
                    // float)". ds must have at least one row, because only the last-row branch
                    // closes the parenthesis.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        //在EXCEL表中建相应的列
                        if (i < ds.Tables[0].Rows.Count - 1)
                        {
                            cxSql.Append("["+ds.Tables[0].Rows[i][0].ToString() + "] float,");
                        }
                        else
                        {
                            cxSql.Append("[" + ds.Tables[0].Rows[i][0].ToString() + "] float)");
                        }
                    }
                    comm.CommandText = cxSql.ToString();
                    comm.ExecuteNonQuery();
                    cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                    //开始生成数据
                    for (int j = 0; j < dsinfo.ds.Tables[0].Rows.Count; j++)
                    {
                        // One row per staff member in dsinfo, which must have columns 证件号 and 姓名.
                        // The department is the argument, and every score column starts at 0, one
                        // per row of ds.
                        cxSql.Append("INSERT INTO sheet1 VALUES('");
                        cxSql.Append(escapeValue(dsinfo.ds.Tables[0].Rows[j]["证件号"].ToString()) + "','"
                            + escapeValue(dsinfo.ds.Tables[0].Rows[j]["姓名"].ToString()) + "','"
                            + escapeValue(strDepartment) + "','"
                            + datetime + "','"
                            + strabstract + "','");
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {

                            if (i < ds.Tables[0].Rows.Count - 1)
                            {
                                cxSql.Append("0','");
                            }
                            else
                            {
                                cxSql.Append("0')");
                            }
                        }
                        comm.CommandText = cxSql.ToString();
                        comm.ExecuteNonQuery();
                        cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                    }
                    //考虑有效性，人员部门没有定义好则固定显示10行
                    int fillnum = 10 - dsinfo.ds.Tables[0].Rows.Count;
                    // fillnum is 10 minus the staff count, so 3 staff give 7 sample rows and 10 or
                    // more give none. Sample rows hold fixed placeholder text and today's date.
                    if (fillnum > 0)
                    {
                        for (int j = 0; j < fillnum; j++)
                        {
                            cxSql.Append("INSERT INTO sheet1 VALUES('1000','测试姓名','测试部门','" + datetime + "','测试数据行，可以删除','");                    
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                if (i < ds.Tables[0].Rows.Count - 1)
                                {
                                    cxSql.Append("0','");
                                }
                                else
                                {
                                    cxSql.Append("0')");
                                }
                            }
                            comm.CommandText = cxSql.ToString();
                            comm.ExecuteNonQuery();
                            cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is only logged, and no result object reports it.
                    exlog.insexception("ls_xls.cs Write_xls_wageexample", ex.Message);
                }
                finally
                {
                    comm.Dispose();
                    conn.Close();
                    conn.Dispose();
                }
            }//得到数据写入文件完成
        }

        /// <summary>
        /// 写入生成EXCEL格式文件 DataSet存放DATA filePath文件名
        /// </summary>
        public LS.Model.transitinfo Write_xls_wagesum(DataSet ds, string filePath)
        {
            // No column padding is done here, unlike the other writers.
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            info.nException = -1;
            OleDbConnection conn = new OleDbConnection();

            OleDbCommand comm = new OleDbCommand();
            StringBuilder cxSql = new StringBuilder();
            try
            {
                conn.ConnectionString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + filePath + ";Extended ProPerties=\"Excel 8.0;HDR=Yes;\"";
                conn.Open();
                comm.CommandType = System.Data.CommandType.Text;
                comm.Connection = conn;
                cxSql.Append("CREATE TABLE sheet1(");//在EXCEL表中建一个Sheet1;   
                //前2列是文本，其余列是数字
                if (ds.Tables[0].Columns.Count > 2)
                {
                    // With more than 2 columns the first two are Text(100) and the rest float.
                    // With 1 or 2 columns all are text and the last is Text(200). ds must have at
                    // least one column, since only a last-column branch closes the list.
                    for (int i = 0; i < 2; i++)
                    {
                        cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] Text(100),");//证件号、姓名
                    }
                    for (int i = 2; i < ds.Tables[0].Columns.Count; i++)
                    {
                        if (i < ds.Tables[0].Columns.Count - 1)
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] float,");//在EXCEL表中建相应的列，数据格式是数字
                        }
                        else
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] float)");
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                    {
                        //在EXCEL表中建相应的列
                        if (i < ds.Tables[0].Columns.Count - 1)
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "]  Text(100), ");
                        }
                        else
                        {
                            cxSql.Append("[" + ds.Tables[0].Columns[i].ColumnName + "] Text(200))");
                        }
                    }
                }
                comm.CommandText = cxSql.ToString();
                comm.ExecuteNonQuery();
                cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                {
                    cxSql.Append("INSERT INTO sheet1 VALUES('");
                    for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                    {
                        string strValue = ds.Tables[0].Rows[j][i].ToString();
                        //浮点列的空单元格写0，与补充的空行一致
                        if (i >= 2 && ds.Tables[0].Columns.Count > 2 && strValue.Trim().Length == 0)
                        {
                            // Blank or whitespace cells from column 2 on become 0 only when float
                            // columns exist.
                            strValue = "0";
                        }
                        if (i < ds.Tables[0].Columns.Count - 1)
                        {
                            cxSql.Append(escapeValue(strValue) + "','");
                        }
                        else
                        {
                            cxSql.Append(escapeValue(strValue) + "')");
                        }
                    }
                    comm.CommandText = cxSql.ToString();
                    comm.ExecuteNonQuery();
                    cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                }
                // Pads to 10 data rows of '0' in every column, as in the other writers.
                if (ds.Tables[0].Rows.Count < 10)
                {
                    for (int j = ds.Tables[0].Rows.Count; j < 10; j++)
                    {
                        cxSql.Append("INSERT INTO sheet1 VALUES('");
                        for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                        {
                            if (i < ds.Tables[0].Columns.Count - 1)
                            {
                                cxSql.Append("0','");
                            }
                            else
                            {
                                cxSql.Append("0')");
                            }
                        }
                        comm.CommandText = cxSql.ToString();
                        comm.ExecuteNonQuery();
                        cxSql.Remove(0, cxSql.Length);//清空数据缓冲池
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows already inserted remain in the file, and nException becomes 1.
                exlog.insexception("ls_xls.cs Write_xls_wagesum", ex.Message);
                info.nException = 1;
                return info;
            }
            finally
            {
                comm.Dispose();
                conn.Close();
                conn.Dispose();
            }
            return info;
        }



    }
}
