// Stand-in for SQLite4Unity3d (sqlite-net for Unity): the attributes, SQLite3.Result and TableMapping.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SQLite4Unity3d
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UniqueAttribute : Attribute
    {
    }

    public static class SQLite3
    {
        /// <summary>SQLite's primary result codes (the value of SqliteException.SqliteErrorCode).</summary>
        public enum Result
        {
            OK = 0,
            Error = 1,
            Busy = 5,
            Locked = 6,
            ReadOnly = 8,
            CannotOpen = 14,
            Constraint = 19,
            Row = 100,
            Done = 101
        }
    }

    /// <summary>
    /// The table of a model class: named after the class, one column per public property that has
    /// a public getter and setter.
    /// </summary>
    public class TableMapping
    {
        public Type MappedType { get; private set; }
        public string TableName { get; private set; }
        public Column[] Columns { get; private set; }
        public Column PK { get; private set; }

        public TableMapping(Type type)
        {
            MappedType = type;
            TableName = type.Name;
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .Select(p => new Column(p)).ToArray();
            PK = Columns.FirstOrDefault(c => c.IsPK);
        }

        public class Column
        {
            private readonly PropertyInfo property;

            public string Name { get; private set; }
            public Type ColumnType { get; private set; }
            public bool IsPK { get; private set; }
            public bool IsAutoInc { get; private set; }
            public bool IsUnique { get; private set; }
            public bool IsNullable { get; private set; }

            public Column(PropertyInfo prop)
            {
                property = prop;
                Name = prop.Name;
                ColumnType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                IsPK = prop.IsDefined(typeof(PrimaryKeyAttribute), true);
                IsAutoInc = prop.IsDefined(typeof(AutoIncrementAttribute), true);
                IsUnique = prop.IsDefined(typeof(UniqueAttribute), true);
                IsNullable = !IsPK;
            }

            public object GetValue(object obj)
            {
                return property.GetValue(obj);
            }

            /// <summary>Stores a value read from SQLite (long, double, string, DBNull) in the property.</summary>
            public void SetValue(object obj, object value)
            {
                property.SetValue(obj, FromDb(value));
            }

            public object FromDb(object value)
            {
                if (value == null || value is DBNull)
                {
                    return ColumnType.IsValueType ? Activator.CreateInstance(ColumnType) : null;
                }
                if (ColumnType.IsEnum)
                {
                    return Enum.ToObject(ColumnType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                if (ColumnType == typeof(bool))
                {
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
                }
                return Convert.ChangeType(value, ColumnType, CultureInfo.InvariantCulture);
            }

            /// <summary>The value as handed to SQLite as a parameter.</summary>
            public static object ToDb(object value)
            {
                if (value == null)
                {
                    return DBNull.Value;
                }
                if (value is Enum)
                {
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                }
                return value;
            }

            public string SqlDecl()
            {
                // Every type not named here, including long, DateTime and Guid, is declared
                // integer. sqlite-net declares long as bigint, DateTime as datetime or bigint, and
                // Guid as varchar(36).
                string type = ColumnType == typeof(string) ? "varchar"
                    : ColumnType == typeof(float) || ColumnType == typeof(double) || ColumnType == typeof(decimal) ? "float"
                    : ColumnType == typeof(byte[]) ? "blob"
                    : "integer";
                // Unique is declared on the column itself, whereas sqlite-net enforces it through
                // a separate unique index that CreateTable makes.
                return "\"" + Name + "\" " + type + (IsPK ? " primary key" : "") + (IsAutoInc ? " autoincrement" : "")
                    + (IsPK ? " not null" : "") + (IsUnique && !IsPK ? " unique" : "");
            }
        }

        internal IEnumerable<Column> InsertColumns
        {
            get { return Columns.Where(c => !c.IsAutoInc); }
        }
    }
}
