/*
 * Extends IDbBase for picking data: packaging products per project, creating collos and lease
 * packages, assigning lease packages and material, updating dependent tables, building BTSPicking
 * from five ids, and log clearing.
 */
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELMEZA.Scan.Picking.Models;

namespace BELMEZA.Scan.Picking
{
  public interface IPickingDb : IDbBase
  {
    Task<List<PackagingProduct>> GetPackagingProducts(int projectId, bool includeCommons);
    int cntChanges { get; }
    Task CreateCollo(Collo collo, ColloType colloType, bool autoCode);
    Task CreateLeasePackage(LeasePackage leasePackage, bool autoCode);
    Task<bool> AssignLeasePackages(IEnumerable<LeasePackage> leasePackages, bool fixTransportForPackagesOnCollo);
    Task UpdateDependentTables<TItem>(TItem item) where TItem : ISqLiteItem;
    /// <summary>
    /// Both type parameters must derive from Picking.Models.Material, so source and target may be
    /// different Material subtypes; addCnt is a double, allowing fractional amounts.
    /// </summary>
    Task AssignMaterial<TSource, TTarget>(bool newTarget, TSource source, TTarget target, double addCnt) where TSource : Picking.Models.Material where TTarget : Picking.Models.Material;
    Task<BTSPicking> CreateBTSData(int projectId, int pickRequestId, int transportId, int colloId, int leasePackageId);
    Task ClearLog(int maxId = 0);
  }
}
