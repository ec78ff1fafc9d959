/*
 * Extends IDbBase for goods-in data: a change counter, package creation, building BTSGoodsIn from
 * project and transport ids, and log clearing.
 */
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using System.Threading.Tasks;
using BELMEZA.Scan.GoodsIn.Models;

namespace BELMEZA.Scan.GoodsIn
{
  public interface IGoodsInDb : IDbBase
  {
    int cntChanges { get; }
    Task CreateBlackBoxPackage(BlackBoxPackage blackBox, bool autoCode);
    Task<BTSGoodsIn> CreateBTSData(int projectId, int transportId);
    Task ClearLog(int maxId = 0);
  }
}
