/*
 * Declares LsUpDateDAO, an empty class with no fields or methods.
 */
namespace GARTATRO.DAL_SQL
{
    public class LsUpDateDAO
    {
    }
}
