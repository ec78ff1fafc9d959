/*
 * Pairs a pick request page model with one pick type; the three Is…View flags let the view choose
 * the matching layout, and exactly one of them is true for each defined PickTypeT value.
 */
namespace BELMEZA.Scan.Picking.PageModels
{
    public class PickTypeCarouselData
    {
        public readonly PickTypeT PickType;

        public PickRequestPageModel PRPageModel { get; set; }
        public PickTypeCarouselData(PickRequestPageModel prPageModel, PickTypeT pickType)
        {
            this.PRPageModel = prPageModel;
            PickType = pickType;
        }

        public bool IsMaterialView { get { return PickType == PickTypeT.TransportProduct; } }
        public bool IsLeasePackageView { get { return PickType == PickTypeT.LeasePackage; } }
        public bool IsColliView { get { return PickType == PickTypeT.Colli; } }

        public enum PickTypeT { TransportProduct, LeasePackage, Colli }
    }
}
