namespace LS.Model
{
    /// <summary>
    /// 增删改操作的返回信息
    /// </summary>
    public class TransitInfo
    {
        /// <summary>
        /// 异常信息，为 null 表示成功
        /// </summary>
        public string StrException { get; set; }

        /// <summary>
        /// 受影响的行数
        /// </summary>
        public int SuccessRows { get; set; }
    }
}
