/*
 * Stores transports and their items in one SQLite file under the app data directory, through an
 * async connection opened in the constructor. Reads fetch Transport rows and then fill each one's
 * TransportItems list with a separate query on transportId. Single writes go straight to the
 * connection, while batch deletes, batch updates and the combined save run inside one transaction.
 * The static reset resolves the registered instance and rebuilds the database, falling back to
 * cleanup when that throws.
 */
using BELMEZA.Scan.Database;
using BELMEZA.Scan.LoadControl.Models;
using FreshMvvm;
using SQLite;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BELMEZA.Scan
{
    public class TransportDb : cDbBase, ITransportDb
    {
        public TransportDb() : base()
        {
            conn = init();
        }

        SQLiteAsyncConnection init()
        {
            SQLiteAsyncConnection con = new SQLiteAsyncConnection(dbPath, true);
            // Wait() blocks the calling thread, so both tables exist before the constructor
            // returns and any method can use conn at once.
            con.CreateTableAsync<Transport>().Wait();
            con.CreateTableAsync<TransportItem>().Wait();
            return con;
        }

        async Task reinit()
        {
            await conn.DropTableAsync<Transport>();
            await conn.DropTableAsync<TransportItem>();
            await conn.CloseAsync();
            conn = null;
            // A failed file delete is swallowed; init then reopens whatever file remains, whose
            // two tables were already dropped above, so both are recreated empty.
            try
            {
                string path = dbPath;
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception) { }
            conn = init();
        }

        string dbPath
        {
            // Recomputed on every access, but always resolves to the same file name inside the app
            // data directory.
            get { return Path.Combine(FileSystem.AppDataDirectory, "dwScan.db3"); }
        }

        #region Transport

        // Create
        public async Task CreateTransport(Transport transport)
        {
            try
            {
                // This throw lands in the catch below, so callers never see an exception; success
                // or failure is reported only through StatusMessage.
                if (transport.Valid == false)
                    throw new Exception("Name is required");
                // OR REPLACE means an existing row with the same primary key is overwritten rather
                // than rejected.
                int cnt = await conn.InsertOrReplaceAsync(transport).ConfigureAwait(false);
                StatusMessage = string.Format("{0} record(s) added [Transport Name: {1}])", cnt, transport.Code);
            }
            catch (Exception ex)
            {
                StatusMessage = "Failed to create transport: " + transport.Code + ". Error: " + ex.Message;
            }
        }

        // Read
        public async Task<List<Transport>> GetAllTransports()
        {
            // Issues one extra item query per transport, so the cost grows with the number of
            // transports.
            List<Transport> transports = await conn.Table<Transport>().ToListAsync();
            foreach (var tr in transports)
            {
                tr.TransportItems = await conn.QueryAsync<TransportItem>("SELECT * FROM TransportItem WHERE transportId = ?", tr.Id);
            }
            return transports;
        }

        // Read By Code
        public async Task<Transport> GetTransport(string code)
        {
            // If several rows share the code, only the first one returned is used; null is
            // returned when none match.
            Transport transport = await conn.Table<Transport>()
                .Where(tr => tr.Code == code)
                .FirstOrDefaultAsync();
            if (transport != null)
                transport.TransportItems = await conn.QueryAsync<TransportItem>("SELECT * FROM TransportItem WHERE transportId = ?", transport.Id);
            return transport;
        }

        // Read By ID
        public async Task<Transport> GetTransport(int id)
        {
            Transport transport = await conn.Table<Transport>()
                .Where(tr => tr.Id == id)
                .FirstOrDefaultAsync();
            if (transport != null)
                transport.TransportItems = await conn.QueryAsync<TransportItem>("SELECT * FROM TransportItem WHERE transportId = ?", transport.Id);
            return transport;
        }

        // Update
        public Task<int> UpdateTransport(Transport transport)
        {
            // Writes only the Transport row; changes in its TransportItems list are not saved by
            // this call.
            return conn.UpdateAsync(transport);
        }

        // Delete
        public Task<int> DeleteTransport(Transport transport)
        {
            return conn.DeleteAsync(transport);
        }

        public async Task DeleteTransports(IEnumerable<Transport> transports, Func<Transport, bool> predicate = null)
        {
            await conn.RunInTransactionAsync(c => {
                // The predicate is passed on only when it is non-null; ToList materializes the
                // selection before any row is deleted.
                transports.whereIf(predicate != null, predicate).ToList().ForEach(tr =>
                    c.Delete(tr));
            });
        }

        // Delete All
        public async Task<int> DeleteTransportAll(Func<Transport, bool> predicate = null)
        {
            // Without a predicate every Transport row is removed in one call; TransportItem rows
            // are left untouched.
            if (predicate == null)
                return await conn.DeleteAllAsync<Transport>();
            else
            {
                // The predicate is a compiled delegate, not an expression, so it cannot become
                // SQL: all rows are loaded and filtered in memory first.
                var rowsToDelete = (await conn.Table<Transport>().ToListAsync()).Where(predicate).ToList();
                if (rowsToDelete.Count > 0)
                    await conn.RunInTransactionAsync(c =>
                        rowsToDelete.ForEach(tr =>
                            c.Delete(tr)));
                return rowsToDelete.Count;
            }
        }
        #endregion Transport

        #region TransportItem

        // Update
        public Task<int> UpdateTransportItem(TransportItem transportItem)
        {
            // Setting the flag before the write stores it in the row, which is what hasChanges
            // looks for.
            transportItem.IsModified = true;
            return conn.UpdateAsync(transportItem);
        }

        // Update List
        public async Task UpdateTransportItems(IEnumerable<TransportItem> transportItems)
        {
            await conn.RunInTransactionAsync(c => {
                // Unlike UpdateTransportItem, this leaves IsModified as each item already has it.
                foreach (var ti in transportItems) c.Update(ti);
            });
        }

        // Delete
        public Task<int> DeleteTransportItem(TransportItem transportItem)
        {
            return conn.DeleteAsync(transportItem);
        }

        // Delete List
        public async Task DeleteTransportItems(IEnumerable<TransportItem> transportItems, Func<TransportItem, bool> predicate = null)
        {
            await conn.RunInTransactionAsync(c => {
                transportItems.whereIf(predicate != null, predicate).ToList().ForEach(ti =>
                    c.Delete(ti));
            });
        }

        // Delete All
        public async Task<int> DeleteTransportItemsAll(Transport transport, Func<TransportItem, bool> predicate = null)
        {
            var rowsToDelete = transport.TransportItems.whereIf(predicate != null, predicate).toListNull();
            // When toListNull yields null, no transaction is opened and 0 is returned.
            if (rowsToDelete == null)
                return 0;
            else
            {
                await conn.RunInTransactionAsync(c => {
                    rowsToDelete.ForEach(tr =>
                        c.Delete(tr));
                });
                return rowsToDelete.Count;
            }
        }

        /// <summary>
        /// Applies deletions first, then inserts or updates, keeping transport.TransportItems in
        /// memory in step with the table; cnt counts every item touched, so 2 deletions and 3 saves
        /// return 5.
        /// </summary>
        public async Task<int> SaveTransportItems(Transport transport, List<TransportItem> addedOrModifiedTransportItems, List<TransportItem> deletedTransportItems)
        {
            int cnt = 0;
            await conn.RunInTransactionAsync(c => {
                if (deletedTransportItems != null)
                {
                    c.DeleteAll(deletedTransportItems);
                    cnt += deletedTransportItems.Count;
                    deletedTransportItems.ForEach(ti => transport.TransportItems.Remove(ti));
                }
                if (addedOrModifiedTransportItems != null)
                {
                    foreach (var ti in addedOrModifiedTransportItems)
                    {
                        // An item is inserted when it has no key yet (Id 0) or its Id is not in
                        // the table, for example Id 0 inserts while Id 5 found in the table
                        // updates.
                        if (ti.Id == 0 || c.Find<TransportItem>(ti.Id) == null)
                        {
                            c.Insert(ti);
                            cnt++;
                            // Only newly inserted items are appended; updated items are assumed to
                            // already be in the list.
                            transport.TransportItems.Add(ti);
                        }
                        else
                        {
                            c.Update(ti);
                            cnt++;
                        }
                    }
                    // Writes the transport and its relationship to the items; this runs only when
                    // an added-or-modified list was supplied.
                    c.UpdateWithChildren(transport);
                }
            });
            return cnt;
        }
        #endregion TransportItem

        #region cleanup / changes

        // Has Changes
        public override async Task<bool> hasChanges()
        {
            // True as soon as any stored item has IsModified set.
            return (await conn.Table<TransportItem>().FirstOrDefaultAsync(t => t.IsModified)) != null;
        }

        // Cleanup
        public async override Task cleanup()
        {
            // Task.WaitAll blocks inside the transaction callback until both DeleteItemsAll tasks
            // finish.
            await conn.RunInTransactionAsync(c =>
            Task.WaitAll(
                DeleteItemsAll<Transport>(),
                DeleteItemsAll<TransportItem>()
            )).ConfigureAwait(false);
        }

        public static async Task reset()
        {
            // The cast requires the registered ITransportDb to be this class, since reinit is
            // private to it.
            TransportDb loadControlDb = (TransportDb)FreshIOC.Container.Resolve<ITransportDb>();
            try
            {
                await loadControlDb.reinit();
            }
            catch (Exception)
            {
                // If rebuilding fails partway, clearing both tables through cleanup is tried
                // instead.
                await loadControlDb.cleanup();
            }
        }
        #endregion cleanup / changes
    }
}
