namespace GARTATRO.Model
{
    /// <summary>
    /// 同 LS.Model.DataSetInfo
    /// </summary>
    public class DataSetInfo : LS.Model.DataSetInfo
    {
    }
}
