// Stand-in for SQLiteNetExtensions (Extensions): loading an entity's text blobs and related rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var element in elements)
            {
                conn.GetChildren(element, recursive);
            }
            return elements;
        }

        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
        {
            var type = element.GetType();
            foreach (var (property, attribute) in WriteOperations.Relationships(type))
            {
                switch (attribute)
                {
                    case TextBlobAttribute blob:
                        var text = (string)type.GetProperty(blob.TextProperty).GetValue(element);
                        // Blobs are read with System.Text.Json here; the library's default blob
                        // serializer is built on Json.NET, so the same text can read differently.
                        property.SetValue(element, text == null ? null : JsonSerializer.Deserialize(text, property.PropertyType));
                        break;
                    case ManyToOneAttribute _:
                        var key = ForeignKeyOf(type, property.PropertyType, attribute.ForeignKey).GetValue(element);
                        var parent = key == null ? null : conn.Find(key, conn.GetMapping(property.PropertyType));
                        property.SetValue(element, parent);
                        if (parent != null && recursive && attribute.CascadeOperations.HasFlag(CascadeOperation.CascadeRead))
                        {
                            // No record is kept of entities already loaded, so a CascadeRead
                            // cycle, such as a parent whose children cascade back to it, recurses
                            // until the stack overflows; the library caches loaded objects to stop
                            // such loops.
                            conn.GetChildren(parent, true);
                        }
                        break;
                    case OneToManyAttribute _:
                        var childType = ElementType(property.PropertyType);
                        var childMapping = conn.GetMapping(childType);
                        var foreignKey = childMapping.FindColumnWithPropertyName(ForeignKeyOf(childType, type, attribute.InverseForeignKey).Name);
                        var rows = conn.Query(childMapping, $"select * from \"{childMapping.TableName}\" where \"{foreignKey.Name}\" = ?", PrimaryKeyOf(conn, element));
                        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(childType));
                        foreach (var row in rows)
                        {
                            list.Add(row);
                            if (recursive && attribute.CascadeOperations.HasFlag(CascadeOperation.CascadeRead))
                            {
                                conn.GetChildren(row, true);
                            }
                        }
                        // The inverse many-to-one on each child is left unset here, where the
                        // library points it back at this entity.
                        property.SetValue(element, property.PropertyType.IsArray ? ToArray(list, childType) : list);
                        break;
                }
            }
        }

        internal static object PrimaryKeyOf(SQLiteConnection conn, object element)
        {
            var mapping = conn.GetMapping(element.GetType());
            return mapping.PK?.GetValue(element) ?? throw new InvalidOperationException($"{mapping.TableName} has no primary key");
        }

        /// <summary>The property of <paramref name="type"/> holding the key of a <paramref name="foreignType"/> row.</summary>
        internal static PropertyInfo ForeignKeyOf(Type type, Type foreignType, string explicitName)
        {
            var property = string.IsNullOrEmpty(explicitName)
                ? type.GetRuntimeProperties().FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == foreignType)
                : type.GetRuntimeProperty(explicitName);
            return property ?? throw new InvalidOperationException($"{type.Name} has no foreign key to {foreignType.Name}");
        }

        internal static Type ElementType(Type collectionType)
        {
            return collectionType.IsArray ? collectionType.GetElementType() : collectionType.GetGenericArguments().Single();
        }

        private static Array ToArray(IList list, Type elementType)
        {
            var array = Array.CreateInstance(elementType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
    }
}
