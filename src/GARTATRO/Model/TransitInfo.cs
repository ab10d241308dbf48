namespace GARTATRO.Model
{
    /// <summary>
    /// 同 LS.Model.TransitInfo
    /// </summary>
    public class TransitInfo : LS.Model.TransitInfo
    {
    }
}
