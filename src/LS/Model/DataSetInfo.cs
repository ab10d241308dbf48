using System.Data;

namespace LS.Model
{
    /// <summary>
    /// 查询操作的返回信息
    /// </summary>
    public class DataSetInfo
    {
        /// <summary>
        /// 查询结果
        /// </summary>
        public DataSet Ds { get; set; }

        /// <summary>
        /// 异常信息，为 null 表示成功
        /// </summary>
        public string StrException { get; set; }

        /// <summary>
        /// 导入时读取的行数
        /// </summary>
        public int DsRowsCount { get; set; }
    }
}
