/*
 * Declares generic data access over one SQLite async connection: lookup, listing, insert, update,
 * upsert, delete and batch save of ISqLiteItem records, plus a recent-item slot per ItemTypeT,
 * change detection and cleanup. The reading methods, DeleteItemsAll and SaveItems require new(),
 * so item types used with them need a public parameterless constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using BELMEZA.Scan.Database.Models;

namespace BELMEZA.Scan.Database
{
    public interface IDbBase
    {
        SQLiteAsyncConnection conn { get; set; }
        string StatusMessage { get; set; }

        Task<TItem> FindItemById<TItem>(int id)
            where TItem : ISqLiteItem, new();
        Task<List<TItem>> GetAllItems<TItem>() where TItem : ISqLiteItem, new();
        Task<List<TItem>> GetDWItems<TItem>() where TItem : ISqLiteItem, new();
        Task<int> InsertItem<TItem>(TItem item) where TItem : ISqLiteItem;
        Task<int> UpdateItem<TItem>(TItem item) where TItem : ISqLiteItem;
        Task UpdateItems<TItem>(IEnumerable<TItem> items) where TItem : ISqLiteItem;
        Task<int> UpsertItem<TItem>(TItem item) where TItem : ISqLiteItem;
        Task UpsertItems<TItem>(IEnumerable<TItem> items) where TItem : ISqLiteItem;
        Task<int> DeleteItem<TItem>(TItem item) where TItem : ISqLiteItem;
        Task<int> DeleteItems<TItem>(IEnumerable<TItem> items, System.Func<TItem, bool> predicate = null) where TItem : ISqLiteItem;
        Task<int> DeleteItemsAll<TItem>(System.Func<TItem, bool> predicate = null)
            where TItem : ISqLiteItem, new();

        /// <summary>
        /// SaveItems receives changed and deleted items in separate lists, so one call can handle
        /// both kinds.
        /// </summary>
        Task<int> SaveItems<TItem>(List<TItem> addedOrModifiedItems, List<TItem> deletedItems)
            where TItem : ISqLiteItem, new();

        Task SetRecentItem(ItemTypeT itemType, object item);
        /// <summary>
        /// GetRecentItem puts no constraint on TRecentItem; the caller names the type when reading
        /// back an item that SetRecentItem accepts as a plain object.
        /// </summary>
        Task<TRecentItem> GetRecentItem<TRecentItem>(ItemTypeT itemType);
        Task<int> ClearRecentItem(ItemTypeT itemType);

        Task<bool> hasChanges();
        Task cleanup();
    }
}
