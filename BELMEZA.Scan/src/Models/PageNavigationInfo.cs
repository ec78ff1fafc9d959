/*
 * Carries a target page kind together with the package or container data that page may need.
 */
using BELMEZA.Scan.Communication;

namespace BELMEZA.Scan.Models
{
    public class PageNavigationInfo
    {
        public enum TargetPageT
        {
            QualityControl = 1,
            FacContainer = 2,
            FacPackage = 3,
            FacPackageProduct = 4
        }

        /// <summary>
        /// Defaults to QualityControl when not set; the enum values start at 1, so no member maps
        /// to 0.
        /// </summary>
        public TargetPageT targetPageType { get; set; } = TargetPageT.QualityControl;

        public BTSFacPackage facPackage;

        public BTSFacContainer facContainer;
    }
}
