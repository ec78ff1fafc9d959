/*
 * Extends a SQLite-net connection to insert-or-replace a sequence of mixed objects, mapping each
 * item by its own runtime type and summing the affected row counts, optionally inside one
 * transaction.
 */
using SQLite;
using System.Collections;

namespace BELMEZA.Scan
{
    public static class SQLiteExtensions
    {
        public static int InsertOrReplaceAll(this SQLiteConnection connection, IEnumerable objects, bool runInTransaction = true)
        {
            int cnt = 0;
            // A null sequence returns 0 without touching the database.
            if (objects == null) { return cnt; }
            if (runInTransaction)
            {
                connection.RunInTransaction(() =>
                {
                    foreach (var item in objects)
                        cnt += connection.Insert(item, "OR REPLACE", Orm.GetType(item));
                });
            }
            else
            {
                foreach (var item in objects)
                    cnt += connection.Insert(item, "OR REPLACE", Orm.GetType(item));
            }
            return cnt;
        }
    }
}
