/*
 * Base class for the app's SQLite access over one async connection. It offers generic read,
 * insert, update, upsert and delete helpers, and multi-row writes run inside one transaction. It
 * also stores one JSON "recent item" per item type and inserts change-log rows. Operations report
 * through StatusMessage instead of throwing. Subclasses create tables with createTableAndInit and
 * initRecentItem before use, and they supply hasChanges and cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using SQLite;
using SQLiteNetExtensions.Extensions;

using Newtonsoft.Json;

using BELMEZA.Scan.Database.Models;
using System.Linq.Expressions;
using BELMEZA.Scan.Models;

namespace BELMEZA.Scan.Database
{
	public abstract class cDbBase : IDbBase
	{
		/// <summary>
		/// Marks rows not yet saved. localDbId turns it into 0 and GetDWItems leaves it out.
		/// </summary>
		private const int _autoValueStart = -1;

		#region IDbBase implementation

		public SQLiteAsyncConnection conn
		{
			get;
			set;
		}

		public string StatusMessage { get; set; }

		public int cntChanges { get; set; }

		#endregion

		public abstract Task<bool> hasChanges();
		public abstract Task cleanup();



		// Workaround for missing atomic autoincrement primary key
		protected static void createTableAndInit<TItem>(SQLiteAsyncConnection c) where TItem : ISqLiteItem, new()
		{
			try
			{
				// Blocks on .Result, so this runs synchronously during setup.
				var createResult = c.CreateTableAsync<TItem>().Result;
				var firstAutoValue = _autoValueStart;
				// Migrated means the table already existed. Its lowest key must then seed the
				// counter, so new negative ids don't collide. Example: existing ids -5, 3 and 7
				// give Math.Min(-5, -1) = -5; ids 2 and 9 give -1.
				if (createResult == CreateTableResult.Migrated)
				{
					var tableMapping = c.GetMappingAsync<TItem>().Result;
					var query = string.Format("SELECT MIN([{0}]) FROM [{1}]", tableMapping.PK.Name, tableMapping.TableName);
					var minPK = c.ExecuteScalarAsync<int>(query).Result;
					firstAutoValue = Math.Min(minPK, _autoValueStart);
				}
				// A throwaway instance is needed only to reach the explicit interface setter,
				// which writes the type's static auto value.
				var itemModel = new TItem();
				itemModel.autoValue = firstAutoValue;
			}
			catch (Exception)
			{
			}
		}

		public async Task<TItem> FindItemById<TItem>(int id) where TItem : ISqLiteItem, new()
		{
			// Returns default (null for classes) when no row has this id.
			return await conn.Table<TItem>().Where(it => it.Id == id).FirstOrDefaultAsync();
		}

		#region basic DB ops

		#region IDB

		public async Task<List<TItem>> GetDWItems<TItem>() where TItem : ISqLiteItem, new()
		{
			// Only ids above zero are returned, so rows with a negative or zero id are left out.
			return await conn.Table<TItem>().Where(it => it.Id > 0).ToListAsync();
		}

		public async Task<List<TItem>> GetAllItems<TItem>() where TItem : ISqLiteItem, new()
		{
			return await conn.Table<TItem>().ToListAsync();
		}

		public async Task<int> InsertItem<TItem>(TItem item) where TItem : ISqLiteItem
		{
			return await conn.InsertAsync(item).ConfigureAwait(false);
		}

		public async Task<int> UpdateItem<TItem>(TItem item) where TItem : ISqLiteItem
		{
			return await conn.UpdateAsync(item).ConfigureAwait(false);
		}

		public async Task UpdateItems<TItem>(IEnumerable<TItem> items) where TItem : ISqLiteItem
		{
			// All updates commit together or not at all.
			await conn.RunInTransactionAsync(c => c.UpdateAll(items)).ConfigureAwait(false);
		}

		/// <summary>
		/// Updates if PK exist, Inserts if PK is missing.
		/// </summary>
		/// <returns>The upsert item.</returns>
		/// <param name="item">Item.</param>
		/// <typeparam name="TItem">The 1st type parameter.</typeparam>
		public async Task<int> UpsertItem<TItem>(TItem item) where TItem : ISqLiteItem
		{
			return await conn.InsertOrReplaceAsync(item);
		}

		public async Task UpsertItems<TItem>(IEnumerable<TItem> items) where TItem : ISqLiteItem
		{
			// One transaction for the whole batch; each item is inserted or replaced by its
			// primary key.
			await conn.RunInTransactionAsync(c =>
			{
				foreach (var item in items)
					c.InsertOrReplace(item);

			}).ConfigureAwait(false);
		}

		public async Task<int> DeleteItem<TItem>(TItem item) where TItem : ISqLiteItem
		{
			return await conn.DeleteAsync(item).ConfigureAwait(false);
		}

		/// <summary>
		/// Deletes elements from given list and returns the number of deleted elements.
		/// </summary>
		/// <returns>Count of removed elements</returns>
		/// <param name="items"></param>
		/// <param name="predicate">Only items for which <paramref name="predicate"/> returns true, are deleted. </param>
		/// <typeparam name="TItem"></typeparam>
		public async Task<int> DeleteItems<TItem>(IEnumerable<TItem> items, Func<TItem, bool> predicate = null) where TItem : ISqLiteItem
		{
			int cnt = 0;

			await conn.RunInTransactionAsync(c =>
			{
				// The list is materialized inside the transaction. The returned count is the
				// number of items handed to DeleteAll, not rows confirmed removed.
				items = items.whereIf(predicate != null, it => predicate(it)).ToList();
				cnt = items.Count();
				if (cnt > 0)
				{
					SQLiteNetExtensions.Extensions.WriteOperations.DeleteAll(c, items);
				}
			}).ConfigureAwait(false);

			return cnt;
		}

		public async Task<int> DeleteItemsAll<TItem>(Func<TItem, bool> predicate = null) where TItem : ISqLiteItem, new()
		{
			int cnt = 0;

			// With no predicate, the library's delete-all count is returned directly.
			if (predicate == null)
				return await conn.DeleteAllAsync<TItem>().ConfigureAwait(false);

			await conn.RunInTransactionAsync(c =>
			{
				// Loads the whole table and filters it in memory, because a Func cannot be
				// translated to SQL.
				var items = c.Table<TItem>().AsEnumerable().Where(it => predicate(it)).ToList();
				cnt = items.Count;
				if (cnt > 0)
					SQLiteNetExtensions.Extensions.WriteOperations.DeleteAll(c, items);
			}).ConfigureAwait(false);

			return cnt;
		}

		public async Task<int> SaveItems<TItem>(List<TItem> addedOrModifiedItems, List<TItem> deletedItems) where TItem : ISqLiteItem, new()
		{
			int cnt = 0;

			await conn.RunInTransactionAsync(c =>
			{
				// Deletions run before inserts and updates, in the same transaction.
				if ((deletedItems?.Count ?? 0) > 0)
				{
					c.DeleteAll(deletedItems);
					cnt += deletedItems.Count;
				}

				if ((addedOrModifiedItems?.Count ?? 0) > 0)
					foreach (var item in addedOrModifiedItems)
					{
						// Id 0, or an id with no row, means insert; otherwise update. Example: 2
						// deleted plus 3 saved returns 5.
						if (item.Id == 0 || c.Find<TItem>(item.Id) == null)
							c.Insert(item);
						else
							c.Update(item);

						cnt++;
					}

			}).ConfigureAwait(false);

			return cnt;
		}

		#endregion

		#endregion


		#region RecentItem

		protected void initRecentItem(SQLiteAsyncConnection c)
		{
			// Blocks until the table exists.
			c.CreateTableAsync<RecentItem>().Wait();
		}

		protected async Task dropRecentItem()
		{
			await conn.DropTableAsync<RecentItem>();
		}

		public async Task SetRecentItem(ItemTypeT itemType, object item)
		{
			// A null item removes the stored entry instead of saving "null".
			if (item == null)
			{
				await ClearRecentItem(itemType);
				return;
			}

			try
			{
				var recentItem = new RecentItem(itemType, item);
				// Replaces any earlier entry of the same type, since ItemTypeId is the primary
				// key.
				var cnt = await conn.InsertOrReplaceAsync(recentItem).ConfigureAwait(false);
				StatusMessage = $"{cnt} record(s) added [RecentItem type: {itemType}])";
			}
			catch (Exception e)
			{
				// Failures are only recorded in StatusMessage; the caller sees no exception.
				StatusMessage = $"Failed to create RecentItem: {itemType}. Error: {e.Message}";
			}
		}

		public async Task<TRecentItem> GetRecentItem<TRecentItem>(ItemTypeT itemType)
		{
			RecentItem recentItem = null;
			try
			{
				var tbl = conn.Table<RecentItem>();
				await tbl.CountAsync();
				await tbl.FirstOrDefaultAsync();
				recentItem = await conn.Table<RecentItem>().Where(ri => ri.ItemTypeId == (int)itemType).FirstOrDefaultAsync().ConfigureAwait(false);
			}
			catch (Exception e)
			{
				StatusMessage = $"Failed to find RecentItem: {itemType}. Error: {e.Message}";
			}

			// Missing entry or failed lookup both give default.
			if (recentItem == null)
				return default;

			try
			{
				var item = JsonConvert.DeserializeObject<TRecentItem>(recentItem.Json, RecentItem.JsonSettings);
				// JSON that deserializes to null is treated like corrupt data.
				if (item == null)
					throw new Exception();

				StatusMessage = $"RecentItem found: {itemType}";
				return item;
			}
			catch (Exception e)
			{
				StatusMessage = $"Failed to restore RecentItem: {itemType}. Error: {e.Message}";
				// Remove corrupt recent item, otherwise it blocks startup of application
				await ClearRecentItem(itemType);
				return default;
			}
		}

		public async Task<int> ClearRecentItem(ItemTypeT itemType)
		{
			// Deletes by primary key, so only ItemTypeId matters. Returns the number of rows
			// removed.
			return await conn.DeleteAsync(new RecentItem(itemType, null));
		}

		#endregion


		#region ChangeLog

		/// <summary>
		/// Takes the synchronous connection, so it can run inside a RunInTransactionAsync callback.
		/// Insert fills in the autoincrement Id, which is returned so dependent rows can set
		/// ChangeLogId. cntChanges counts inserts made through here.
		/// </summary>
		protected int createChange(SQLiteConnection c, ChangeLog.ChangeT changeType)
		{
			var change = new ChangeLog
			{
				ChangeType = (int)changeType
			};
			c.Insert(change);
			this.cntChanges++;
			return change.Id;
		}

		#endregion


		#region Helper Methods

		/// <summary>
		/// Translates Id to DB Id (DB does not accept id = -1, but only 0.
		/// </summary>
		/// <returns>The DB identifier.</returns>
		/// <param name="id">Identifier.</param>
		public static int localDbId(int id)
		{
			// Example: -1 gives 0, 5 gives 5, and -2 stays -2.
			return id == _autoValueStart ? 0 : id;
		}

		#endregion
	}
}
