// Stand-in for the SQLiteNetExtensions package's relationship attributes: keys are indexed columns,
// relationship properties are ignored by sqlite-net (they hold related objects, not columns).
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToOneAttribute : IgnoreAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : IgnoreAttribute
    {
    }
}
