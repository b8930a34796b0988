// Stand-in for SQLiteNetExtensions (Extensions): reading and writing the relationships of an entity over
// sqlite-net. Text blobs are JSON in their text property; a many-to-one is the foreign key on this row; a
// one-to-many is the foreign key on the children's rows. Cascading (recursive) operations follow the
// relationship's CascadeOperations.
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
    public static class WriteOperations
    {
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            Write(conn, element, recursive, e => conn.Insert(e));
        }

        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            Write(conn, element, recursive, e => conn.InsertOrReplace(e));
        }

        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            Write(conn, element, false, e => conn.Update(e));
        }

        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            if (recursive)
            {
                foreach (var relationship in Relationships(element.GetType())
                             .Where(r => !(r.Attribute is TextBlobAttribute) && r.Attribute.CascadeOperations.HasFlag(CascadeOperation.CascadeDelete)))
                {
                    foreach (var child in Related(relationship.Property.GetValue(element)))
                    {
                        conn.Delete(child, true);
                    }
                }
            }
            conn.Delete(element);
        }

        private static void Write(SQLiteConnection conn, object element, bool recursive, Action<object> writeRow)
        {
            var type = element.GetType();
            foreach (var relationship in Relationships(type))
            {
                var value = relationship.Property.GetValue(element);
                switch (relationship.Attribute)
                {
                    case TextBlobAttribute blob:
                        // Blobs are written with System.Text.Json, not the library's default
                        // Json.NET-based serializer, so the stored text can differ in form.
                        type.GetProperty(blob.TextProperty).SetValue(element, value == null ? null : JsonSerializer.Serialize(value, relationship.Property.PropertyType));
                        break;
                    case ManyToOneAttribute _:
                        if (recursive && value != null && relationship.Attribute.CascadeOperations.HasFlag(CascadeOperation.CascadeInsert))
                        {
                            // Nothing records the objects already written, so a cascade that leads
                            // back to this entity, such as a parent cascading to its children and
                            // each child back to the parent, recurses until the stack overflows;
                            // the library keeps a cache of written objects to stop this.
                            conn.InsertOrReplaceWithChildren(value, true);
                        }
                        ReadOperations.ForeignKeyOf(type, relationship.Property.PropertyType, relationship.Attribute.ForeignKey)
                            .SetValue(element, value == null ? null : ReadOperations.PrimaryKeyOf(conn, value));
                        break;
                }
            }

            writeRow(element);

            foreach (var relationship in Relationships(type).Where(r => r.Attribute is OneToManyAttribute))
            {
                if (relationship.Attribute.ReadOnly)
                {
                    continue;
                }
                // No list is an empty list: every row that pointed at this entity loses the link.
                var value = relationship.Property.GetValue(element);
                var childType = ReadOperations.ElementType(relationship.Property.PropertyType);
                var childMapping = conn.GetMapping(childType);
                var foreignKey = childMapping.FindColumnWithPropertyName(
                    ReadOperations.ForeignKeyOf(childType, type, relationship.Attribute.InverseForeignKey).Name);
                var primaryKey = ReadOperations.PrimaryKeyOf(conn, element);
                var children = Related(value).ToList();
                if (recursive && relationship.Attribute.CascadeOperations.HasFlag(CascadeOperation.CascadeInsert))
                {
                    foreach (var child in children)
                    {
                        conn.InsertOrReplaceWithChildren(child, true);
                    }
                }

                // Rows that pointed at this entity and are no longer among its children lose the link.
                var childKeys = children.Select(c => childMapping.PK.GetValue(c)).ToList();
                var placeholders = string.Join(",", childKeys.Select(_ => "?"));
                var unlinkSql = $"update \"{childMapping.TableName}\" set \"{foreignKey.Name}\" = NULL where \"{foreignKey.Name}\" = ?"
                                + (childKeys.Count > 0 ? $" and \"{childMapping.PK.Name}\" not in ({placeholders})" : string.Empty);
                conn.Execute(unlinkSql, new[] { primaryKey }.Concat(childKeys).ToArray());
                if (childKeys.Count > 0)
                {
                    conn.Execute($"update \"{childMapping.TableName}\" set \"{foreignKey.Name}\" = ? where \"{childMapping.PK.Name}\" in ({placeholders})",
                        new[] { primaryKey }.Concat(childKeys).ToArray());
                }
                foreach (var child in children)
                {
                    foreignKey.SetValue(child, primaryKey);
                }
            }
        }

        internal static IEnumerable<(PropertyInfo Property, RelationshipAttribute Attribute)> Relationships(Type type)
        {
            return from property in type.GetRuntimeProperties()
                   let attribute = property.GetCustomAttribute<RelationshipAttribute>(true)
                   where attribute != null
                   select (property, attribute);
        }

        internal static IEnumerable<object> Related(object value)
        {
            if (value == null)
            {
                return Enumerable.Empty<object>();
            }
            return value is IEnumerable enumerable && !(value is string) ? enumerable.Cast<object>() : new[] { value };
        }
    }
}
