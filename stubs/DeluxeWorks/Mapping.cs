// Stand-in for the DeluxeWorks library's Data.Mapping namespace (not served): maps the public
// instance properties of an object to columns (ORFieldMapping names them and marks the key,
// NoMapping leaves a property out), fills objects from rows and builds insert, update and
// key-where clauses from them.
namespace ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Reflection;

    using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Builder;

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ORFieldMappingAttribute : Attribute
    {
        private readonly string dataFieldName;

        public ORFieldMappingAttribute(string dataFieldName)
        {
            this.dataFieldName = dataFieldName;
        }

        public string DataFieldName
        {
            get { return this.dataFieldName; }
        }

        public bool PrimaryKey { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class NoMappingAttribute : Attribute
    {
    }

    public static class ORMapping
    {
        private class FieldMapping
        {
            public string Column;
            public PropertyInfo Property;
            public bool PrimaryKey;
        }

        private static List<FieldMapping> GetMappings(Type type)
        {
            List<FieldMapping> mappings = new List<FieldMapping>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.IsDefined(typeof(NoMappingAttribute), true) || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                ORFieldMappingAttribute attribute = (ORFieldMappingAttribute)Attribute.GetCustomAttribute(property, typeof(ORFieldMappingAttribute), true);
                mappings.Add(new FieldMapping
                {
                    Column = attribute != null ? attribute.DataFieldName : property.Name,
                    Property = property,
                    PrimaryKey = attribute != null && attribute.PrimaryKey
                });
            }
            return mappings;
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(bool) && value is string)
            {
                string text = ((string)value).Trim();
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (target.IsEnum)
            {
                return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets each mapped property whose column the row holds.
        /// </summary>
        public static void DataRowToObject(DataRow row, object graph)
        {
            foreach (FieldMapping mapping in GetMappings(graph.GetType()))
            {
                if (row.Table.Columns.Contains(mapping.Column) && mapping.Property.CanWrite)
                {
                    mapping.Property.SetValue(graph, ConvertValue(row[mapping.Column], mapping.Property.PropertyType), null);
                }
            }
        }

        /// <summary>
        /// Sets each mapped property from the reader's first row; with no row the object is left as
        /// it is.
        /// </summary>
        public static void DataReaderToObject(IDataReader reader, object graph)
        {
            if (!reader.Read())
            {
                return;
            }
            Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                ordinals[reader.GetName(i)] = i;
            }
            foreach (FieldMapping mapping in GetMappings(graph.GetType()))
            {
                int ordinal;
                if (ordinals.TryGetValue(mapping.Column, out ordinal) && mapping.Property.CanWrite)
                {
                    mapping.Property.SetValue(graph, ConvertValue(reader.GetValue(ordinal), mapping.Property.PropertyType), null);
                }
            }
        }

        /// <summary>
        /// Every mapped column with its value.
        /// </summary>
        public static InsertSqlClauseBuilder GetInsertSqlClauseBuilder(object graph)
        {
            InsertSqlClauseBuilder builder = new InsertSqlClauseBuilder();
            foreach (FieldMapping mapping in GetMappings(graph.GetType()))
            {
                builder.AppendItem(mapping.Column, mapping.Property.GetValue(graph, null));
            }
            return builder;
        }

        /// <summary>
        /// Every mapped column but the key, with its value.
        /// </summary>
        public static UpdateSqlClauseBuilder GetUpdateSqlClauseBuilder(object graph)
        {
            UpdateSqlClauseBuilder builder = new UpdateSqlClauseBuilder();
            foreach (FieldMapping mapping in GetMappings(graph.GetType()))
            {
                if (!mapping.PrimaryKey)
                {
                    builder.AppendItem(mapping.Column, mapping.Property.GetValue(graph, null));
                }
            }
            return builder;
        }

        /// <summary>
        /// "key = value" for each key column.
        /// </summary>
        public static WhereSqlClauseBuilder GetWhereSqlClauseBuilderByPrimaryKey(object graph)
        {
            WhereSqlClauseBuilder builder = new WhereSqlClauseBuilder();
            foreach (FieldMapping mapping in GetMappings(graph.GetType()))
            {
                if (mapping.PrimaryKey)
                {
                    builder.AppendItem(mapping.Column, mapping.Property.GetValue(graph, null));
                }
            }
            return builder;
        }
    }
}
