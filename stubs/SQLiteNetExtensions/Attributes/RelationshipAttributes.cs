// Stand-in for SQLiteNetExtensions (Attributes): relationship and text-blob marks on model properties. A
// relationship property is no column (the attributes derive from sqlite-net's Ignore); a foreign key is an
// indexed column.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4
    }

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        protected RelationshipAttribute(string foreignKey, string inverseForeignKey)
        {
            ForeignKey = foreignKey;
            InverseForeignKey = inverseForeignKey;
        }

        public string ForeignKey { get; }
        public string InverseForeignKey { get; }
        public CascadeOperation CascadeOperations { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class OneToManyAttribute : RelationshipAttribute
    {
        public OneToManyAttribute(string inverseForeignKey = null)
            : base(null, inverseForeignKey)
        {
        }
    }

    public class ManyToOneAttribute : RelationshipAttribute
    {
        public ManyToOneAttribute(string foreignKey = null)
            : base(foreignKey, null)
        {
        }
    }

    /// <summary>The property is stored as JSON text in the string property named.</summary>
    public class TextBlobAttribute : RelationshipAttribute
    {
        public TextBlobAttribute(string textProperty)
            : base(null, null)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}
