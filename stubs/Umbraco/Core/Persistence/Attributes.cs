// Stand-in for Umbraco 7's persistence attributes (PetaPoco mapping and table definition).
using System;

namespace Umbraco.Core.Persistence
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableNameAttribute : Attribute
    {
        public TableNameAttribute(string tableName) { Value = tableName; }
        public string Value { get; private set; }
    }

    /// <summary>
    /// PetaPoco's PrimaryKeyAttribute also carries autoIncrement and sequenceName settings, which
    /// this one lacks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute(string primaryKey) { Value = primaryKey; }
        public string Value { get; private set; }
    }

    /// <summary>Only properties with a Column or ResultColumn attribute are mapped.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ExplicitColumnsAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute() { }
        public ColumnAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }

    /// <summary>Filled when a query returns the column; never written.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ResultColumnAttribute : ColumnAttribute
    {
    }
}

namespace Umbraco.Core.Persistence.DatabaseAnnotations
{
    /// <summary>
    /// Umbraco 7's attribute also has Clustered, Name, OnColumns and IdentitySeed, none of which
    /// exists here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyColumnAttribute : Attribute
    {
        public PrimaryKeyColumnAttribute() { AutoIncrement = true; }
        public bool AutoIncrement { get; set; }
    }

    public enum NullSettings { Null, NotNull }

    [AttributeUsage(AttributeTargets.Property)]
    public class NullSettingAttribute : Attribute
    {
        public NullSettings NullSetting { get; set; }
    }

    public enum IndexTypes { Clustered, NonClustered, UniqueNonClustered }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexAttribute : Attribute
    {
        public IndexAttribute(IndexTypes indexType) { IndexType = indexType; }
        public IndexTypes IndexType { get; private set; }
        public string Name { get; set; }
    }
}
