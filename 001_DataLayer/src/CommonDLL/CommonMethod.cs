/*
 * Maps DataTable rows onto new objects of type T by matching each writable public property to a
 * column of the same name and converting the cell to the property's type. The DataTable overload
 * takes the rows returned by Select() and hands them to the row-array overload, which does the
 * work and keeps row order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace CommonDLL
{
    public static class CommonMethod
    {
        public static List<T> ConvertDataTabletoList<T>(DataTable dt) where T : new()
        {
            return ConvertDataTabletoList<T>(dt.Select());
        }

        public static List<T> ConvertDataTabletoList<T>(DataRow[] rows) where T : new()
        {
            List<T> list = new List<T>();
            foreach (DataRow dr in rows)
            {
                T item = new T();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    // A property with no setter, no matching column or a DBNull cell is skipped
                    // and keeps the value new T() gave it, so a nullable property stays null.
                    if (!property.CanWrite || !dr.Table.Columns.Contains(property.Name) || dr[property.Name] == DBNull.Value)
                        continue;

                    object value = dr[property.Name];
                    Type propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    // Enum.ToObject turns a stored integer into the enum. Other values go through
                    // Convert.ChangeType only when their type differs, e.g. an int cell into a
                    // long property. A value that cannot be converted throws out of the whole
                    // call.
                    if (propertyType.IsEnum)
                        value = Enum.ToObject(propertyType, value);
                    else if (!propertyType.IsInstanceOfType(value))
                        value = Convert.ChangeType(value, propertyType);
                    property.SetValue(item, value, null);
                }
                list.Add(item);
            }
            return list;
        }
    }
}
