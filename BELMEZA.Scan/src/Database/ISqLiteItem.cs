/*
 * Lets the generic database methods read each record's Id and assign autoValue.
 */
namespace BELMEZA.Scan.Database
{
    public interface ISqLiteItem
    {
        int Id { get; }
        int autoValue { set; }
    }
}
