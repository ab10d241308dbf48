using System;
using System.Globalization;

namespace LS.Model
{
    /// <summary>
    /// 公共格式设置
    /// </summary>
    public class Mg
    {
        /// <summary>
        /// 日期与数字文本所用的区域性（当前区域性）
        /// </summary>
        /// <returns></returns>
        public IFormatProvider Cu()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
