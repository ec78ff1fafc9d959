/*
 * Item kinds with non-consecutive numbers, used by IDbBase to select recent items.
 */
namespace BELMEZA.Scan.Database.Models
{
    public enum ItemTypeT
    {
        None = -1,
        Project = 1,

        Transport = 100,
        LeasePackage = 177,

        Collo = 186,

        /// <summary>
        /// Pick-Arbeitsschein LüV
        /// </summary>
        PickRequest = 1000000,

        PurchaseDocument = 116
    }
}
