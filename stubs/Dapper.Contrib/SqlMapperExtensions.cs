// Stand-in for Dapper.Contrib (the package is not served by the registry here).
// Only what the program uses: [Table], [Key], [Computed], Insert<T>, Update<T> and GetAll<T>.
// It builds the SQL itself and hands on to the real Dapper.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper.Contrib.Extensions
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName) { Name = tableName; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class ComputedAttribute : Attribute { }

    public static class SqlMapperExtensions
    {
        private class TypeMap
        {
            public string Table;
            public PropertyInfo Key;
            public List<PropertyInfo> Columns;
        }

        private static readonly ConcurrentDictionary<Type, TypeMap> Maps = new ConcurrentDictionary<Type, TypeMap>();

        private static TypeMap MapOf(Type type)
        {
            return Maps.GetOrAdd(type, t =>
            {
                var table = t.GetCustomAttribute<TableAttribute>();
                var props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToList();
                var key = props.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null)
                    ?? props.FirstOrDefault(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase));
                return new TypeMap
                {
                    Table = table != null ? table.Name : t.Name + "s",
                    Key = key,
                    Columns = props.Where(p => p != key && p.GetCustomAttribute<ComputedAttribute>() == null).ToList()
                };
            });
        }

        private static TypeMap KeyedMapOf(Type type)
        {
            var map = MapOf(type);
            // Dapper.Contrib throws ArgumentException when an entity has no key property; this
            // stub throws DataException instead.
            if (map.Key == null) throw new DataException(type.Name + " has no [Key] or id property");
            return map;
        }

        /// <summary>Inserts the entity and returns the new identity.</summary>
        public static long Insert<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null) where T : class
        {
            // Dapper.Contrib inserts each item when given a list or array and returns the count,
            // and picks SQL syntax by connection type; this stub maps T as one entity and always
            // writes SQL Server SQL.
            var map = MapOf(typeof(T));
            string sql = "INSERT INTO " + map.Table + " (" + string.Join(", ", map.Columns.Select(c => "[" + c.Name + "]")) +
                ") VALUES (" + string.Join(", ", map.Columns.Select(c => "@" + c.Name)) + "); SELECT CAST(SCOPE_IDENTITY() AS BIGINT) AS id";
            var id = connection.ExecuteScalar(sql, entityToInsert, transaction);
            long newId = id == null || id is DBNull ? 0 : Convert.ToInt64(id);
            if (map.Key != null && newId != 0)
                map.Key.SetValue(entityToInsert, Convert.ChangeType(newId, Nullable.GetUnderlyingType(map.Key.PropertyType) ?? map.Key.PropertyType));
            return newId;
        }

        /// <summary>Updates the row with the entity's key; true when a row changed.</summary>
        public static bool Update<T>(this IDbConnection connection, T entityToUpdate, IDbTransaction transaction = null) where T : class
        {
            var map = KeyedMapOf(typeof(T));
            string sql = "UPDATE " + map.Table + " SET " + string.Join(", ", map.Columns.Select(c => "[" + c.Name + "] = @" + c.Name)) +
                " WHERE [" + map.Key.Name + "] = @" + map.Key.Name;
            return connection.Execute(sql, entityToUpdate, transaction) > 0;
        }

        public static IEnumerable<T> GetAll<T>(this IDbConnection connection, IDbTransaction transaction = null) where T : class
        {
            return connection.Query<T>("SELECT * FROM " + MapOf(typeof(T)).Table, null, transaction);
        }
    }
}
