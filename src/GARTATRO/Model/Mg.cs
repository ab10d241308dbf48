namespace GARTATRO.Model
{
    /// <summary>
    /// 同 LS.Model.Mg
    /// </summary>
    public class Mg : LS.Model.Mg
    {
    }
}
