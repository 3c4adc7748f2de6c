// Stand-in for FreeSql's mapping attributes (FreeSql is not served here): the members RMSModel uses.
using System;

namespace FreeSql.DataAnnotations
{
    /// <summary>Maps an entity to a table; Name may be schema-qualified ("beckman.X").</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }
        public bool DisableSyncStructure { get; set; }
    }

    /// <summary>Maps a property to a column; Name defaults to the property's name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public string DbType { get; set; }
    }
}

namespace FreeSql.Internal.Model
{
    /// <summary>Imported by the RMS models; holds nothing they use.</summary>
    internal static class NamespaceMarker { }
}
