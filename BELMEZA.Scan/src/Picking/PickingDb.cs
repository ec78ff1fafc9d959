/*
 * Keeps the picking data in a local SQLite file and writes a change record for each create, assign
 * and pack operation in the same transaction as the data change. The constructor opens the file
 * and creates the tables. The create and assign methods change data rows and append rows to the
 * change tables. CreateBTSData gathers the pending changes into one BTSPicking object, and
 * ClearLog removes them afterwards up to a given log id. The inherited cntChanges value is seeded
 * from the ChangeLog row count at startup and is reset by ClearLog and reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Database.Models;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Picking.Models;
using FreshMvvm;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Xamarin.Essentials;
namespace BELMEZA.Scan.Picking
{
	public class PickingDb : cDbBase, IPickingDb
	{
		public const int cntChangesAutosavePackage = 3;

		const int cntChangesAutosaveTransport = 20;

		/// <summary>
		/// Picks the change-count threshold for the kind of change: true gives
		/// cntChangesAutosavePackage (3), false gives cntChangesAutosaveTransport (20).
		/// </summary>
		public static int minCntChanges(bool packageChanges)
		{
			return packageChanges ? cntChangesAutosavePackage : cntChangesAutosaveTransport;
		}

		public PickingDb()
		{
			conn = init();
		}

		/// <summary>
		/// Runs synchronously with Wait() because the constructor calls it. Any exception during
		/// table creation or counting is caught, and the connection is returned regardless, so
		/// cntChanges then keeps its previous value.
		/// </summary>
		SQLiteAsyncConnection init()
		{
			var conn = new SQLiteAsyncConnection(dbPath);
			try
			{
				createTableAndInit<TransportProduct>(conn);
				createTableAndInit<LeasePackage>(conn);
				createTableAndInit<Collo>(conn);
				createTableAndInit<PackageProduct>(conn);
				initRecentItem(conn);
				conn.CreateTableAsync<PackagingProduct>().Wait();
				conn.CreateTableAsync<ColloType>().Wait();
				conn.CreateTableAsync<ChangeLog>().Wait();
				conn.CreateTableAsync<ChangeCollo>().Wait();
				conn.CreateTableAsync<ChangeLeasePackage>().Wait();
				conn.CreateTableAsync<ChangeMaterial>().Wait();
				// Seeds cntChanges with the log entries left from an earlier session, so pending
				// changes survive an app restart.
				var changeCount = conn.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM ChangeLog");

				changeCount.Wait();
				cntChanges = changeCount.Result;
			}
			catch (Exception)
			{
			}
			return conn;
		}

		async Task initCntChanges()
		{
			await conn.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM ChangeLog");
		}

		/// <summary>
		/// Drops every table, closes the connection and deletes the database file, then rebuilds
		/// everything through init. While this runs, conn is briefly null, so other calls on this
		/// instance must not overlap with it.
		/// </summary>
		async Task reinit()
		{
			await conn.DropTableAsync<TransportProduct>();
			await conn.DropTableAsync<LeasePackage>();
			await conn.DropTableAsync<PackageProduct>();
			await conn.DropTableAsync<Collo>();
			await dropRecentItem();
			await conn.DropTableAsync<PackagingProduct>();
			await conn.DropTableAsync<ColloType>();
			await conn.DropTableAsync<ChangeLog>();
			await conn.DropTableAsync<ChangeCollo>();
			await conn.DropTableAsync<ChangeLeasePackage>();
			await conn.DropTableAsync<ChangeMaterial>();
			await conn.CloseAsync();
			conn = null;
			try
			{
				var dbPath = this.dbPath;
				if (File.Exists(dbPath))
				{
					File.Delete(dbPath);
				}
			}
			catch (Exception)
			{
			}
			conn = init();
		}

		/// <summary>
		/// The same path is used by init to open the database and by reinit to delete the file.
		/// </summary>
		string dbPath => Path.Combine(FileSystem.AppDataDirectory, "dwPick.db3");

		public async Task<List<PackagingProduct>> GetPackagingProducts(int projectId, bool includeCommons)
		{
			// A ProjectId of -1 marks rows shared across projects. For example, projectId 7 with
			// includeCommons true returns rows with ProjectId 7 or -1; with includeCommons false
			// it returns only ProjectId 7.
			return await conn.Table<PackagingProduct>().Where(pp => (includeCommons && (pp.ProjectId == -1)) || (pp.ProjectId == projectId)).ToListAsync().ConfigureAwait(false);
		}

		public async Task CreateCollo(Collo collo, ColloType colloType, bool autoCode)
		{
			await conn.RunInTransactionAsync(c =>
			{
				// The collo is inserted before the change row is built, so the Id copied into
				// ColloId comes from the stored row.
				c.Insert(collo);
				var colloChange = new ChangeCollo(createChange(c, ChangeLog.ChangeT.CreateCollo))
				{
					ProjectId = collo.ProjectId,
					ColloId = collo.Id,
					Code = collo.Code,
					ColloName = collo.ColloName,
					AutoCode = autoCode
				};
				// A valid collo type is recorded only by its id. Otherwise the six inside and
				// outside dimensions are copied, so the change describes the collo on its own.
				if (colloType.Valid)
				{
					colloChange.ColloTypeId = colloType.Id;
				}
				else
				{
					colloChange.WOutside = collo.WOutside;
					colloChange.HOutside = collo.HOutside;
					colloChange.LOutside = collo.LOutside;
					colloChange.WInside = collo.WInside;
					colloChange.HInside = collo.HInside;
					colloChange.LInside = collo.LInside;
				}
				c.Insert(colloChange);
			});
		}

		public async Task CreateLeasePackage(LeasePackage leasePackage, bool autoCode)
		{
			await conn.RunInTransactionAsync(c =>
			{
				c.Insert(leasePackage);
				var leasePackageChange = new ChangeLeasePackage(createChange(c, ChangeLog.ChangeT.CreateLeasePackage))
				{
					ProjectId = leasePackage.ProjectId,
					LeasePackageId = leasePackage.Id,
					Code = leasePackage.Code,
					LeasePackageName = leasePackage.Name,
					PackageProductId = leasePackage.PackageProductId,
					TransportId = leasePackage.TransportId,
					ColloId = leasePackage.ColloId,
					AutoCode = autoCode
				};
				c.Insert(leasePackageChange);
			});
		}

		/// <summary>
		/// Stores the rows that hang on the item through its relationships (e.g. a package's collo).
		/// </summary>
		public async Task UpdateDependentTables<TItem>(TItem item) where TItem : ISqLiteItem
		{
			// The transaction makes the item and its related rows land together or not at all.
			await conn.RunInTransactionAsync(c => c.UpdateWithChildren(item)).ConfigureAwait(false);
		}

		public async Task<bool> AssignLeasePackages(IEnumerable<LeasePackage> leasePackages, bool fixTransportForPackagesOnCollo)
		{
			var otherPackagesModified = false;
			await conn.RunInTransactionAsync(c =>
			{
				void updateLeasePackages(List<LeasePackage> modifiedLeasePackages)
				{
					c.UpdateAll(modifiedLeasePackages);
					foreach (var leasePackage in modifiedLeasePackages)
					{
						var leasePackageChange = new ChangeLeasePackage(createChange(c, ChangeLog.ChangeT.AssignLeasePackage))
						{
							ProjectId = leasePackage.ProjectId,
							LeasePackageId = leasePackage.Id,
							TransportId = leasePackage.TransportId,
							ColloId = leasePackage.ColloId
						};
						c.Insert(leasePackageChange);
					}
				};
				updateLeasePackages(leasePackages.ToList());
				if (fixTransportForPackagesOnCollo)
				{
					// When fixTransportForPackagesOnCollo is true, leasePackages must not be
					// empty, or First throws. The first package's collo and transport serve as the
					// reference.
					var leasePackage = leasePackages.First();
					// Finds the other packages on the same collo whose transport differs. Each one
					// is moved to the reference transport and logged like a normal assignment, and
					// the toast reports how many were changed. A null result means none were
					// found, and the method returns false.
					var otherLeasePackages = c.Table<LeasePackage>().Where(lp => lp.Id != leasePackage.Id).Where(lp => lp.ColloId == leasePackage.ColloId).Where(lp => lp.TransportId != leasePackage.TransportId).toListNull();
					if (otherLeasePackages != null)
					{
						otherPackagesModified = true;
						otherLeasePackages.ForEach(lp => lp.TransportId = leasePackage.TransportId);
						updateLeasePackages(otherLeasePackages);
						FreshIOC.Container.Resolve<IDwUserDialogs>().Toast(string.Format(rscMessages.PackageTransportColloAssigned, otherLeasePackages.Count));
					}
				}
			});
			return otherPackagesModified;
		}

		public async Task AssignMaterial<TSource, TTarget>(bool newTarget, TSource source, TTarget target, double addCnt) where TSource : Material where TTarget : Material
		{
			// The counts change on the passed objects before the transaction, so the caller sees
			// the new values. For example, moving 2 from a source holding 5 leaves the source at 3
			// and raises the target by 2.
			source.Cnt -= addCnt;
			target.Cnt += addCnt;
			await conn.RunInTransactionAsync(c =>
			{
				if (newTarget)
				{
					c.Insert(target);
				}
				else
				{
					c.Update(target);
				}
				// A source whose count reaches zero or less is deleted instead of updated. For
				// example, a source holding 5 with addCnt 5 is removed.
				if (source.Cnt > 0)
				{
					c.Update(source);
				}
				else
				{
					c.Delete(source);
				}
				var change = new ChangeMaterial(createChange(c, ChangeLog.ChangeT.Pack))
				{
					SourceId = source.Id,
					SourceParent = source.Parent,
					TargetId = target.Id,
					TargetParent = target.Parent,
					Cnt = addCnt,
					LeaseId = source.LeaseId,
				};
				c.Insert(change);
			});
		}

		public async Task<BTSPicking> CreateBTSData(int projectId, int pickRequestId, int transportId, int colloId, int leasePackageId)
		{
			var btsPicking = new BTSPicking()
			{
				projectId = projectId,
				pickRequestId = pickRequestId,
				transportId = transportId,
				colloId = colloId,
				leasePackageId = leasePackageId,
			};
			await conn.RunInTransactionAsync(c =>
			{
				// When the log comes back null there is nothing to send, so the method returns
				// null instead of an object.
				btsPicking.changeLogs = c.Table<ChangeLog>().OrderBy(cl => cl.Id).Select(cl => new BTSChangeLog() { Id = cl.Id, ChangeType = (BTSChangeLog.BTSChangeT) cl.ChangeType }).toListNull();
				if (btsPicking.changeLogs == null)
				{
					return;
				}
				// The highest log id caps every detail query, so the detail rows match the log
				// entries read here. A later ClearLog with this same id removes exactly the rows
				// this snapshot covered.
				var maxChangeLogId = btsPicking.changeLogs.Last().Id;
				// ChangeCollo
				if (btsPicking.changeLogs.Any(btsCl => btsCl.ChangeType == BTSChangeLog.BTSChangeT.CreateCollo))
				{
					// Each detail table is read only when the log contains a matching change type.
					// Otherwise its list on btsPicking stays unset.
					btsPicking.changeCollos = c.Table<ChangeCollo>().Where(cc => cc.ChangeLogId <= maxChangeLogId).Select(cc => new BTSPicking.BTSChangeCollo(cc.ChangeLogId)
					{
						Id = cc.Id,
						ColloId = cc.ColloId,
						ColloTypeId = cc.ColloTypeId,
						Code = cc.Code,
						AutoCode = cc.AutoCode,
						ColloName = cc.ColloName,
						WInside = cc.WInside,
						HInside = cc.HInside,
						LInside = cc.LInside,
						WOutside = cc.WOutside,
						HOutside = cc.HOutside,
						LOutside = cc.LOutside
					}).ToList();
				}
				// ChangeLeasePackage
				if (btsPicking.changeLogs.Any(btsCl => btsCl.ChangeType == BTSChangeLog.BTSChangeT.CreateLeasePackage || btsCl.ChangeType == BTSChangeLog.BTSChangeT.AssignLeasePackage))
				{
					btsPicking.changeLeasePackages = c.Table<ChangeLeasePackage>().Where(clp => clp.ChangeLogId <= maxChangeLogId).Select(clp => new BTSPicking.BTSChangeLeasePackage(clp.ChangeLogId)
					{
						Id = clp.Id,
						LeasePackageId = clp.LeasePackageId,
						PackageProductId = clp.PackageProductId,
						TransportId = clp.TransportId,
						ColloId = clp.ColloId,
						Code = clp.Code,
						AutoCode = clp.AutoCode,
						LeasePackageName = clp.LeasePackageName
					}).ToList();
				}
				// ChangeMaterial
				if (btsPicking.changeLogs.Any(btsCl => btsCl.ChangeType == BTSChangeLog.BTSChangeT.Pack))
				{
					btsPicking.changeMaterials = c.Table<ChangeMaterial>().Where(cc => cc.ChangeLogId <= maxChangeLogId).Select(cc => new BTSPicking.BTSChangeMaterial(cc.ChangeLogId)
					{
						Id = cc.Id,
						SourceId = cc.SourceId,
						SourceParent = cc.SourceParent.ToBTSItem(),
						TargetId = cc.TargetId,
						TargetParent = cc.TargetParent.ToBTSItem(),
						LeaseId = cc.LeaseId,
						Cnt = cc.Cnt
					}).ToList();
				}
			});
			return btsPicking.changeLogs == null ? null : btsPicking;
		}

		public async Task ClearLog(int maxId = 0)
		{
			await conn.RunInTransactionAsync(c =>
			{
				// A maxId of 0 means clear everything. A positive value, for example 42, deletes
				// log entries with Id up to 42 and detail rows with ChangeLogId up to 42, keeping
				// newer ones.
				if (maxId == 0)
				{
					c.DeleteAll<ChangeLog>();
					c.DeleteAll<ChangeCollo>();
					c.DeleteAll<ChangeLeasePackage>();
					c.DeleteAll<ChangeMaterial>();
					cntChanges = 0;
				}
				else
				{
					c.Execute("DELETE FROM ChangeLog WHERE Id <= ?", maxId);
					c.Execute("DELETE FROM ChangeCollo WHERE ChangeLogId <= ?", maxId);
					c.Execute("DELETE FROM ChangeLeasePackage WHERE ChangeLogId <= ?", maxId);
					c.Execute("DELETE FROM ChangeMaterial WHERE ChangeLogId <= ?", maxId);
					// The count is recomputed because entries newer than maxId remain.
					cntChanges = c.ExecuteScalar<int>("SELECT COUNT(*) FROM ChangeLog");
				}
			});
		}

		public override async Task<bool> hasChanges()
		{
			// True as soon as any ChangeLog row exists; the detail tables are not checked.
			return await conn.Table<ChangeLog>().FirstOrDefaultAsync() != null;
		}

		public override async Task cleanup()
		{
			await conn.RunInTransactionAsync(c =>
			{
				// Empties every table, including the change log, but keeps the schema and the
				// file. Unlike reinit, this does not reset cntChanges.
				Task.WaitAll(new[]
				{
					DeleteItemsAll<PackageProduct>(),
					DeleteItemsAll<LeasePackage>(),
					DeleteItemsAll<Collo>(),
					DeleteItemsAll<TransportProduct>(),
					DeleteItemsAll<PackagingProduct>(),
					DeleteItemsAll<ColloType>(),
					DeleteItemsAll<ChangeLog>(),
					DeleteItemsAll<ChangeCollo>(),
					DeleteItemsAll<ChangeLeasePackage>(),
					DeleteItemsAll<ChangeMaterial>(),
				});
			}).ConfigureAwait(false);
		}

		public static async Task reset()
		{
			// The cast assumes the container has this class registered for IPickingDb.
			var dbPick = (PickingDb)FreshIOC.Container.Resolve<IPickingDb>();
			try
			{
				await dbPick.reinit();
				dbPick.cntChanges = 0;
			}
			catch (Exception)
			{
				// If dropping and recreating the database fails, the rows are deleted instead.
				await dbPick.cleanup();
			}
		}
	}
}
