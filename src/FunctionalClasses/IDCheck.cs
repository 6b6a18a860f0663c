using IS_TMaRAS.Databases;
using System.Collections.Generic;

namespace IS_TMaRAS.FunctionalClasses
{
    /// <summary>
    /// Checks whether an inventory id is already taken in one of the four asset registers.
    /// </summary>
    public static class IDCheck
    {
        /// <summary>
        /// True when a row of Employees, MaterialResources, Resources or SoftwareAssets holds
        /// exactly this id. The query compares with "=", and the returned ids are compared once
        /// more, because an empty id drops the WHERE condition and returns every id of the table.
        /// </summary>
        public static bool Check(string id)
        {
            SQLLiteDB_Connector DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            // Таблица и её столбец идентификатора
            string[,] tables = {
                { "Employees", "Идентификационный номер" },
                { "MaterialResources", "Идентификационный номер" },
                { "Resources", "Идентификационный номер" },
                { "SoftwareAssets", "Id" }
            };
            for (int i = 0; i < tables.GetLength(0); i++)
            {
                List<string> ids = DBconnector.GetColumn(tables[i, 0], new string[] { "@Id" }, new string[] { id }, "[" + tables[i, 1] + "]", new List<string> { tables[i, 1] });
                if (ids.Contains(id))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
