// Stand-in for SQLiteNetExtensions (not served here): relationship attributes that sqlite-net
// ignores as columns, and the write operations the app calls, on the served sqlite-net.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation { None = 0, CascadeRead = 1, CascadeInsert = 2, CascadeDelete = 4, All = CascadeRead | CascadeInsert | CascadeDelete }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType) { ForeignType = foreignType; }
        public Type ForeignType { get; }
    }

    /// <summary>A relationship is no column of its own.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    public class ManyToOneAttribute : RelationshipAttribute { }
    public class OneToManyAttribute : RelationshipAttribute { }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>Deletes each given object by its primary key.</summary>
        public static void DeleteAll(this SQLiteConnection conn, IEnumerable objects, bool recursive = false)
        {
            foreach (var element in objects)
                conn.Delete(element);
        }

        /// <summary>
        /// Updates the row, then points its one-to-many children at it: only their foreign key
        /// column is written, the rest of each child row stays as stored.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            conn.Update(element);
            var type = element.GetType();
            var primaryKey = conn.GetMapping(type).PK?.GetValue(element);
            foreach (var property in type.GetRuntimeProperties().Where(p => p.GetCustomAttribute<OneToManyAttribute>() != null))
            {
                if (!(property.GetValue(element) is IEnumerable children))
                    continue;
                foreach (var child in children)
                {
                    var foreignKey = child.GetType().GetRuntimeProperties()
                        .FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == type);
                    if (foreignKey == null)
                        continue;
                    foreignKey.SetValue(child, primaryKey);
                    var mapping = conn.GetMapping(child.GetType());
                    conn.Execute($"UPDATE \"{mapping.TableName}\" SET \"{mapping.FindColumnWithPropertyName(foreignKey.Name).Name}\" = ? WHERE \"{mapping.PK.Name}\" = ?",
                        primaryKey, mapping.PK.GetValue(child));
                }
            }
        }
    }
}
