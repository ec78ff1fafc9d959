/*
 * Keeps a local SQLite store of goods-in black-box packages and a change log of their creation, so
 * the changes can be bundled for sending and then cleared. The constructor opens the database,
 * creates the tables and loads the number of logged changes into cntChanges. CreateBlackBoxPackage
 * writes a package together with its change rows in one transaction. CreateBTSData gathers the
 * logged changes into a BTSGoodsIn, and ClearLog deletes log rows up to a given id, or all of
 * them, and updates cntChanges. reset drops every table, deletes the file and opens a fresh
 * database.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Database.Models;
using BELMEZA.Scan.GoodsIn.Models;
using BELMEZA.Scan.Interfaces;
using SQLite;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace BELMEZA.Scan.GoodsIn
{
  public class GoodsInDb : cDbBase, IGoodsInDb
  {
    /// <summary>
    /// Returned by minCntChanges; nothing in this class compares cntChanges with it.
    /// </summary>
    public const int cntChangesAutosaveBlackBoxPackage = 5;

    public static int minCntChanges()
    {
      return cntChangesAutosaveBlackBoxPackage;
    }

    public GoodsInDb(IMediaService mediaService)
    {
      conn = init();
    }

    /// <summary>
    /// Runs synchronously with Wait() because the constructor cannot await. If any step throws, the
    /// remaining steps are skipped, cntChanges keeps its previous value, and the connection is
    /// still returned.
    /// </summary>
    private SQLiteAsyncConnection init()
    {
      var result = new SQLiteAsyncConnection(dbPath);

      try
      {
        initRecentItem(result);
        createTableAndInit<BlackBoxPackage>(result);
        result.CreateTableAsync<ChangeLog>().Wait();
        result.CreateTableAsync<ChangeBlackBoxPackage>().Wait();

        // Seeds cntChanges from the rows already in the file, so changes logged before a restart
        // are still counted.
        var changeCount = result.ExecuteScalarAsync<int>($"SELECT COUNT(*) FROM ChangeLog");
        changeCount.Wait();
        cntChanges = changeCount.Result;
      }
      catch (Exception)
      {
      }
      return result;
    }

    private async Task initCntChanges()
    {
      int changeCount = await conn.ExecuteScalarAsync<int>($"SELECT COUNT(*) FROM ChnageLog");
    }

    /// <summary>
    /// The connection is closed before the file is deleted. A failed delete is ignored, and init
    /// then reopens the existing file and recreates the dropped tables.
    /// </summary>
    private async Task reinit()
    {
      await dropRecentItem();
      await conn.DropTableAsync<BlackBoxPackage>();
      await conn.DropTableAsync<ChangeLog>();
      await conn.DropTableAsync<ChangeBlackBoxPackage>();
      await conn.CloseAsync();
      conn = null;
      try
      {
        var dataFilePath = dbPath;
        if (File.Exists(dataFilePath))
          File.Delete(dataFilePath);
      }
      catch (Exception)
      { }
      conn = init();
    }

    private string dbPath
    {
      get
      {
        return Path.Combine(FileSystem.AppDataDirectory, "dwGoodsIn.db3");
      }
    }

    /// <summary>
    /// The package row and its change rows are written in one transaction, so they commit or roll
    /// back together.
    /// </summary>
    public async Task CreateBlackBoxPackage(BlackBoxPackage blackBox, bool autoCode)
    {
      await conn.RunInTransactionAsync(c =>
      {
        // The package is inserted first, so any key the insert assigns is already set when
        // blackBox.Id is copied into LeasePackageId.
        c.Insert(blackBox);
        // autoCode comes from the caller, not from the package; every other field is copied from
        // the package row.
        var cbBlackBox = new ChangeBlackBoxPackage(createChange(c, ChangeLog.ChangeT.CreateBlackBoxPackage))
        {
          ProjectId = blackBox.ProjectId,
          LeasePackageId = blackBox.Id,
          Code = blackBox.Code,
          LeasePackageName = blackBox.LeasePackageName,
          SupplierPackageCode = blackBox.SupplierPackageCode,
          PurchaseOrderMasterId = blackBox.PurchaseOrderMasterId,
          TransportId = blackBox.TransportId,
          LogoPath = blackBox.LogoPath,
          AutoCode = autoCode,
          WGross = blackBox.WGross,
          HGross = blackBox.HGross,
          LGross = blackBox.LGross,
          VolGross = blackBox.VolGross,
          WeightGross = blackBox.WeightGross,
          Stackable = blackBox.Stackable,
          LeasePackageDescription = blackBox.LeasePackageDescription
        };
        c.Insert(cbBlackBox);

        return;
      });
    }

    public async Task<BTSGoodsIn> CreateBTSData(int projectId, int transportId)
    {
      var changeBlackBoxPackages = await conn.Table<ChangeBlackBoxPackage>().ToListAsync();
      var btsGoodsIn = new BTSGoodsIn()
      {
        projectId = projectId,
        transportId = transportId
      };
      await conn.RunInTransactionAsync(c =>
      {
        // Ordering by Id makes Last() the highest log id. A null list ends the transaction early
        // and makes the method return null.
        btsGoodsIn.changeLogs = c.Table<ChangeLog>()
          .OrderBy(cl => cl.Id)
          .Select(cl => new BTSChangeLog()
          {
            Id = cl.Id,
            ChangeType = (BTSChangeLog.BTSChangeT)cl.ChangeType
          })
          .toListNull();
        if (btsGoodsIn.changeLogs == null) return;
        // Package rows are capped at the highest log id read here. For example, if logs 1 to 4
        // were read, a package row with ChangeLogId 5 is left out.
        int maxChangeLogId = btsGoodsIn.changeLogs.Last().Id;
        // Package rows are read only when a CreateBlackBoxPackage change exists; otherwise
        // changeBlackBoxPackages is left unset.
        if (btsGoodsIn.changeLogs.Any(btsCl => btsCl.ChangeType == BTSChangeLog.BTSChangeT.CreateBlackBoxPackage))
          btsGoodsIn.changeBlackBoxPackages = c.Table<ChangeBlackBoxPackage>()
            .Where(bb => bb.ChangeLogId <= maxChangeLogId)
            .Select(bb => new BTSGoodsIn.BTSChangeBlackBoxPackage(bb.ChangeLogId)
            {
              LeasePackageId = bb.LeasePackageId,
              Code = bb.Code,
              LeasePackageName = bb.LeasePackageName,
              SupplierPackageCode = bb.SupplierPackageCode,
              AutoCode = bb.AutoCode,
              WGross = bb.WGross,
              HGross = bb.HGross,
              LGross = bb.LGross,
              VolGross = bb.VolGross,
              WeightGross = bb.WeightGross,
              Stackable = bb.Stackable,
              LeasePackageDescription = bb.LeasePackageDescription,
              ProjectId = bb.ProjectId,
              TransportId = bb.TransportId,
              PurchaseOrderMasterId = bb.PurchaseOrderMasterId
            })
            .ToList();
      });
      // A null result tells the caller there is nothing to send.
      if (btsGoodsIn.changeLogs == null) btsGoodsIn = null;
      return btsGoodsIn;
    }

    public async Task ClearLog(int maxId = 0)
    {
      await conn.RunInTransactionAsync(c =>
    {
      var documentCache = FreshMvvm.FreshIOC.Container.Resolve<IDocumentCache>();
      // A maxId of 0 clears the whole log and every black-box image; any other value clears only
      // entries up to that id.
      if (maxId == 0)
      {
        c.DeleteAll<ChangeLog>();
        c.DeleteAll<ChangeBlackBoxPackage>();
        cntChanges = 0;
        documentCache.CleanupImages(Services.DocumentCache.blackBoxImagePath);
      }
      else
      {
        // Package images are cleaned up before the rows are deleted, since the rows supply the
        // package ids; images of changes after maxId stay for their upload.
        c.Table<ChangeBlackBoxPackage>()
        .Where(cbbp => cbbp.LogoPath != null && cbbp.ChangeLogId <= maxId)
        .ToList()
        .ForEach(cbbp =>
        {
          documentCache.CleanupImages(new sIdOt(cbbp.LeasePackageId, objectT.whBlackBoxDetail), Services.DocumentCache.blackBoxImagePath);
        });
        c.Execute("DELETE FROM ChangeLog WHERE Id <= ?", maxId);
        c.Execute("DELETE FROM ChangeBlackBoxPackage WHERE ChangeLogId <= ?", maxId);
        // Later changes survive a partial clear, so the count is read again. For example, with log
        // ids 1 to 7 and maxId 5, ids 6 and 7 remain and cntChanges becomes 2.
        cntChanges = c.ExecuteScalar<int>($"SELECT COUNT(*) FROM ChangeLog");
      }

      return;
    });
    }

    public async override Task<bool> hasChanges()
    {
      // Any single ChangeLog row counts as a pending change.
      return (await conn.Table<ChangeLog>().FirstOrDefaultAsync()) != null;
    }

    public override async Task cleanup()
    {
      await conn.RunInTransactionAsync(c => { Task.WaitAll(); }).ConfigureAwait(false);
    }
    public static async Task reset()
    {
      // The registered IGoodsInDb must be a GoodsInDb, or the cast throws InvalidCastException
      // before the try block.
      var goodsInDb = (GoodsInDb)FreshMvvm.FreshIOC.Container.Resolve<IGoodsInDb>();
      try
      {
        await goodsInDb.reinit();
        // The count is zeroed only after reinit succeeds; on failure cleanup runs and cntChanges
        // is left unchanged.
        goodsInDb.cntChanges = 0;
      }
      catch (Exception)
      {
        await goodsInDb.cleanup();
      }
    }
  }
}
