using System.Linq;
using System.Collections.Generic;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    /// <summary>
    /// Database table class to track table name and field name - for schema needs
    /// </summary>
    public class TableSchema
    {
        /// <summary>
        /// Maps column name to declared type. A duplicate name makes Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, string> Fields;

        public string TableName;

        /// <summary>
        /// constructor with table name parameter
        /// </summary>
        /// <param name="name">the database table name</param>
        public TableSchema(string name)
        {
            TableName = name;
            Fields = new Dictionary<string, string>();
        }

        /// <summary>
        /// adds a column name and data type to the list
        /// </summary>
        /// <param name="column">the column name</param>
        /// <param name="type">the column data type</param>
        public void Add(string column, string type)
        {
            Fields.Add(column, type);
        }

        /// <summary>
        /// determines if the schema contains a column wtih this name
        /// </summary>
        /// <param name="ColunmName">the column name to search for</param>
        /// <returns>True if found, False otherwise</returns>
        public bool Contains(string ColunmName)
        {
            // The default comparer is case-sensitive, so "Serial" and "serial" count as different
            // columns.
            return Fields.ContainsKey(ColunmName);
        }

        /// <summary>
        /// returns a comma separated list of column names
        /// </summary>
        public string ColumnNames
        {
            get
            {
                // Used as-is in a SELECT list with no quoting; e.g. columns id and name give
                // "id,name".
                return string.Join(",", Fields.Keys.ToArray());
            }
        }
    }
}
