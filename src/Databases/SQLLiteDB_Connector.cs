/*
 * Wraps one SQLite database file for the rest of the program. The constructor only builds the
 * connection, and every method then opens it, runs one command, reads the result and closes it
 * again. Read methods return a whole table or filtered rows as a DataTable, one column as a string
 * list, or one row as a string array; write methods return true or false. Table and column names
 * are pasted into the SQL text, while values are bound as named parameters whose names the caller
 * supplies in the same order as the values. Where a method gets no column names, it asks
 * GetColumnNames first and ties the i-th parameter to the i-th table column.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace IS_TMaRAS.Databases
{
    public class SQLLiteDB_Connector
    {
        SqliteConnection connection;
        /// <summary>
        /// Every method reaches the connection through this property, so a connection assigned here
        /// by a caller is the one the next call opens.
        /// </summary>
        public SqliteConnection Connection { get => connection; set => connection = value; }

        /// <summary>
        /// Builds a connection string from the given path but does not open it; each query method
        /// opens and closes the connection itself.
        /// </summary>
        public SQLLiteDB_Connector(string DataSourse)
        {

            string connectionString = "Data Source=" + DataSourse;
            Connection = new SqliteConnection(connectionString);

        }

        /// <summary>
        /// Reads every row and column of the named table. The name is inserted into the SQL text
        /// unquoted, so it must be a valid table name as written.
        /// </summary>
        public DataTable GetTable(string tableName)
        {
            DataTable dt = new DataTable();
            SqliteCommand command = new SqliteCommand("SELECT * FROM " + tableName, Connection);

            // The using block disposes the shared connection when it ends, even when the reader
            // throws; the explicit Close below runs only on the normal path.
            using (Connection)
            {
                Connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // Columns are added by name only, so each gets DataTable's default string
                    // type; the reader's column types are not carried over.
                    dt.Columns.Add(reader.GetName(0));
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        dt.Columns.Add(reader.GetName(i));
                    }

                    // One buffer sized to the column count is reused for every row, and ToArray
                    // hands each DataRow its own copy.
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        var row = dt.NewRow();
                        reader.GetValues(values);
                        row.ItemArray = values.ToArray();
                        dt.Rows.Add(row);
                    }
                }
                Connection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Returns up to limit distinct values as text. With value empty it lists columnNameSearch
        /// over the whole table; otherwise it returns columnNameFind from the rows whose
        /// columnNameSearch contains value.
        /// </summary>
        public List<string> GetColumn(string tableName, string columnNameSearch, string value = "", string columnNameFind = "", int limit = 100)
        {
            List<string> column_data = new List<string>();

            string query;
            if (value.Equals(""))
                query = "SELECT distinct [" + columnNameSearch + "] FROM '" + tableName + "'  LIMIT '" + limit.ToString() + "'";
            else
            {
                // The percent signs make LIKE a substring test: value "net" becomes "%net%" and
                // matches "Ethernet". SQLite's LIKE ignores ASCII case by default.
                value = "%" + value + "%";
                query = "SELECT distinct [" + columnNameFind + "] FROM '" + tableName + "' WHERE [" + columnNameSearch + "] like @value   LIMIT '" + limit.ToString() + "'";
            }

            SqliteCommand command = new SqliteCommand(query, Connection);

            // The parameter is added in both branches, but only the filtered query text refers to
            // @value.
            SqliteParameter parameter = new SqliteParameter("@value", value);
            command.Parameters.Add(parameter);

            using (Connection) {
                Connection.Open();


                using (var reader = command.ExecuteReader())
                {
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        // Only the first selected column of each row is kept, converted with
                        // ToString.
                        column_data.Add(values[0].ToString());
                    }
                }
                Connection.Close();
            }

            return column_data;
        }

        /// <summary>
        /// Returns the values of the last row read as text, since each Read overwrites the same
        /// array. With no matching rows it returns an array of FieldCount nulls.
        /// </summary>
        public string[] GetRow(string tableName, string columnNameSearch, string value = "", string columnNameFind = "*", int limit = 100)
        {
            // Unlike GetColumn, the column list goes in without brackets, so columnNameSearch or
            // columnNameFind may be a comma-separated list or the default *, which selects whole
            // rows.
            string query;
            if (value.Equals(""))
                query = "SELECT distinct  " + columnNameSearch + " FROM '" + tableName + "'  LIMIT '" + limit.ToString() + "'";
            else
            {
                value = "%" + value + "%";
                query = "SELECT distinct  " + columnNameFind + " FROM '" + tableName + "' WHERE [" + columnNameSearch + "] like @value   LIMIT '" + limit.ToString() + "'";
            }

            string[] row_data;

            SqliteCommand command = new SqliteCommand(query, Connection);

            SqliteParameter parameter = new SqliteParameter("@value", value);
            command.Parameters.Add(parameter);

            using (Connection)
            {
                Connection.Open();


                using (var reader = command.ExecuteReader())
                {
                    row_data = new string[reader.FieldCount];
                    // Values are read as objects and turned into text, since a number or NULL
                    // cannot be stored into a string array.
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        row_data = Array.ConvertAll(values, v => v.ToString());
                    }
                }
                Connection.Close();
            }

            return row_data;
        }

        //Выбрать столбец по параметрам:
        //tableName - имя таблицы
        //parameters -массив одного или нескольких параметров поиска и их числовое обозначение в БД
        //values - значения данных параметров 
        //columnName - имя столбца, который нужно вернуть
        //columns - имена столбцов таблицы БД, за которыми закреплены parameters
        public List<string> GetColumn(string tableName, string[] parameters, string[] values, string columnName, List<string> columns_in_WHERE = null)
        {
            // Column names are fetched before this method opens the connection, because
            // GetColumnNames opens and disposes the same connection itself.
            if (columns_in_WHERE == null)
                columns_in_WHERE = GetColumnNames(tableName);

            // columnName is inserted without brackets, but only the first result column of each
            // row is returned.
            StringBuilder query = new StringBuilder("SELECT " + columnName + " FROM " + tableName + " WHERE ");
            bool finded = false;
            // Each non-empty value adds "[column i] = parameter i", joined with and; an empty
            // value drops its condition, so it means no filter on that column. parameters, values
            // and columns are paired by index, so values and columns need at least as many entries
            // as parameters.
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!values[i].Equals(""))
                {
                    query.Append("[" + columns_in_WHERE[i] + "] = " + parameters[i] + " and ");

                    finded = true;
                }
            }

            // Trims the trailing join: "... [Name] = @p0 and " loses its "and" through
            // Remove(Length-4, 3) and keeps only spaces. With no conditions the text ends in
            // "WHERE ", and Remove(Length-6, 5) deletes WHERE, so every row is returned.
            if (finded)
                query.Remove(query.Length - 4, 3);
            else
                query.Remove(query.Length - 6, 5);

            string query_string = query.ToString();

            List<string> column_data = new List<string>();

            using (Connection)
            {
                Connection.Open();

                SqliteCommand command = new SqliteCommand(query_string, Connection);
                // Every parameter is bound, including those whose empty value kept them out of the
                // query text.
                for (int i = 0; i < parameters.Length; i++)
                {
                    SqliteParameter parameter = new SqliteParameter(parameters[i], values[i]);
                    command.Parameters.Add(parameter);
                }

                using (var reader = command.ExecuteReader())
                {
                    object[] values_from_row = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values_from_row);
                        column_data.Add(values_from_row[0].ToString());
                    }
                }
                Connection.Close();

                // Returning inside the using block still disposes the connection.
                return column_data;
            }

        }


        //Выбрать строки(), удолетворяющих параметрам, по параметрам:
        //tableName - имя таблицы
        //parameters -массив одного или нескольких параметров поиска и их числовое обозначение в БД
        //values - значения данных параметров 
        //columns - имена столбцов таблицы БД, за которыми закреплены parameters
        public DataTable GetRows(string tableName, string[] parameters, string[] values, List<string> columns = null)
        {
            if (columns == null)
                columns = GetColumnNames(tableName);

            // Builds the same filter as the list-returning GetColumn but returns whole rows, read
            // into a DataTable the same way GetTable does.
            StringBuilder query = new StringBuilder("SELECT * FROM " + tableName + " WHERE ");
            bool finded = false;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!values[i].Equals(""))
                {
                    query.Append("[" + columns[i] + "] = " + parameters[i] + " and ");

                    finded = true;
                }

            }

            if (finded)
                query.Remove(query.Length - 4, 3);
            else
                query.Remove(query.Length - 6, 5);

            string query_string = query.ToString();
            DataTable dt_result = new DataTable();

            using (Connection)
            {
                Connection.Open();

                SqliteCommand command = new SqliteCommand(query_string, Connection);
                for (int i = 0; i < parameters.Length; i++)
                {
                    SqliteParameter parameter = new SqliteParameter(parameters[i], values[i]);
                    command.Parameters.Add(parameter);
                }


                // The result columns come from the reader and not from the columns argument, so
                // the DataTable holds every column of the table.
                using (var reader = command.ExecuteReader())
                {

                    dt_result.Columns.Add(reader.GetName(0));
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        dt_result.Columns.Add(reader.GetName(i));
                    }

                    object[] values_from_row = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        var row = dt_result.NewRow();
                        reader.GetValues(values_from_row);
                        row.ItemArray = values_from_row.ToArray();
                        dt_result.Rows.Add(row);
                    }

                }
                Connection.Close();

                return dt_result;
            }

        }

        //Вернуть список названий столбцов таблицы
        public List<string> GetColumnNames(string tableName)
        {
            List<string> column_names_data = new List<string>();

            string query = "pragma table_info('" + tableName + "');";

            using (Connection)
            {
                Connection.Open();
                SqliteCommand command = new SqliteCommand(query, Connection);

                using (var reader = command.ExecuteReader())
                {
                    object[] values_from_row = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values_from_row);
                        column_names_data.Add(values_from_row[1].ToString());
                    }
                }
                Connection.Close();
            }

            return column_names_data;

        }


        //Вставить значения в таблицу:
        //tableName - имя таблицы
        //parameters -массив одного или нескольких параметров поиска и их числовое обозначение в БД
        //values - значения данных параметров 
        public bool InsertRowQuery(string tableName, string[] parameters, string[] values)
        {
            // When the lengths differ, the method returns false before touching the connection.
            if (parameters.Length != values.Length)
                return false;


            // Only parameter names go into VALUES, so values fill the table's columns in
            // declaration order. If their count differs from the table's column count, SQLite
            // rejects the statement and the catch below returns false.
            string insert_string = "INSERT INTO " + tableName + " VALUES(" + string.Join(",", parameters) + ")";

            using (Connection)
            {
                Connection.Open();
                SqliteCommand command = new SqliteCommand(insert_string, Connection);
                for (int i = 0; i < parameters.Length; i++)
                {
                    // Values are bound as strings; SQLite then applies the column's type affinity
                    // when storing them.
                    SqliteParameter parameter = new SqliteParameter(parameters[i], values[i]);
                    command.Parameters.Add(parameter);
                }

                try
                {
                    if (command.ExecuteNonQuery() == 1)//команда вернет колчиество успешно добавленных строк. 1 - после добавления 1 строки
                    {
                        Connection.Close();
                        return true;
                    }
                    else
                    {
                        Connection.Close();
                        return false;
                    }

                }
                catch (Microsoft.Data.Sqlite.SqliteException e)//Возникающая экспешшн при попытке добавления строки с уже существующим первичным ключом
                {
                    Connection.Close();
                    return false;
                }


            }
        }


        //Поиск таблицы, удолетворяющих параметрам, по параметрам:
        //tableName - имя таблицы
        //parameters -массив одного или нескольких параметров поиска и их числовое обозначение в БД
        //values - значения данных параметров 
        public DataTable FindRowQuery(string tableName, string[] parameters, string[] values)
        {
            // Columns always come from GetColumnNames, so parameter i filters the i-th column of
            // the table.
            List<string> columns = GetColumnNames(tableName);

            StringBuilder query = new StringBuilder("SELECT * FROM " + tableName + " WHERE ");
            bool finded = false;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!values[i].Equals(""))
                {
                    // Conditions use LIKE with the values bound as given, so wildcards act only if
                    // the caller puts % or _ into a value; without them, the match is equality
                    // that ignores ASCII case.
                    query.Append("[" + columns[i] + "] like " + parameters[i] + " and ");

                    finded = true;
                }

            }

            if (finded)
                query.Remove(query.Length - 4, 3);
            else
                query.Remove(query.Length - 6, 5);

            string query_string = query.ToString();
            DataTable dt_result = new DataTable();

            using (Connection)
            {
                Connection.Open();

                SqliteCommand command = new SqliteCommand(query_string, Connection);
                for (int i = 0; i < parameters.Length; i++)
                {
                    SqliteParameter parameter = new SqliteParameter(parameters[i], values[i]);
                    command.Parameters.Add(parameter);
                }


                using (var reader = command.ExecuteReader())
                {

                    dt_result.Columns.Add(reader.GetName(0));
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        dt_result.Columns.Add(reader.GetName(i));
                    }

                    object[] values_from_row = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        var row = dt_result.NewRow();
                        reader.GetValues(values_from_row);
                        row.ItemArray = values_from_row.ToArray();
                        dt_result.Rows.Add(row);
                    }

                }
                Connection.Close();

                return dt_result;
            }
        }

        //Перегрузка -> Исключительно для создания запроса на удаление строки
        public string FindRowQuery(string tableName, string[] parameters, string[] values, int g)
        {
            // Runs the same search as the other FindRowQuery and returns the SQL text it built,
            // which holds parameter names such as @p0 in place of values. The argument g only
            // selects this overload.
            List<string> columns = GetColumnNames(tableName);

            StringBuilder query = new StringBuilder("SELECT * FROM " + tableName + " WHERE ");
            bool finded = false;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!values[i].Equals(""))
                {
                    query.Append("[" + columns[i] + "] like " + parameters[i] + " and ");

                    finded = true;
                }

            }

            if (finded)
                query.Remove(query.Length - 4, 3);
            else
                query.Remove(query.Length - 6, 5);

            string query_string = query.ToString();
            DataTable dt_result = new DataTable();

            using (Connection)
            {
                Connection.Open();

                SqliteCommand command = new SqliteCommand(query_string, Connection);
                for (int i = 0; i < parameters.Length; i++)
                {
                    SqliteParameter parameter = new SqliteParameter(parameters[i], values[i]);
                    command.Parameters.Add(parameter);
                }


                using (var reader = command.ExecuteReader())
                {

                    dt_result.Columns.Add(reader.GetName(0));
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        dt_result.Columns.Add(reader.GetName(i));
                    }

                    object[] values_from_row = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        var row = dt_result.NewRow();
                        reader.GetValues(values_from_row);
                        row.ItemArray = values_from_row.ToArray();
                        dt_result.Rows.Add(row);
                    }

                }
                Connection.Close();

                return query_string;
            }
        }

        //Обновить строки таблицы по параметрам:
        //tableName - имя таблицы
        //old_parameters - параметры для поиска строку, данные которой нужно изменить
        //old_values - значения данных параметров
        //new_parameters - массив параметров, колонки которых нужно обновить, и их числовое обозначение в БД
        //new_values - значения данных параметров внесения изменений
        public bool UpdateQuery(string tableName, string[] old_parameters, string[] old_values, string[] new_parameters, string[] new_values)
        {
            // Both the SET list and the WHERE list take columns from index 0: new parameter i sets
            // column i, and old parameter i tests column i.
            List<string> columns = GetColumnNames(tableName);

            StringBuilder query = new StringBuilder("UPDATE " + tableName + " SET ");
            bool finded = false;
            for (int i = 0; i < new_parameters.Length; i++)
            {
                query.Append("[" + columns[i] + "]  = " + new_parameters[i] + " , ");

                finded = true;
            }

            // Removing one character at Length-2 drops the final comma: "[a]  = @n0 , " becomes
            // "[a]  = @n0  ".
            if (finded)
                query.Remove(query.Length - 2, 1);

            finded = false;
            query.Append(" WHERE ");

            // Every old parameter becomes an equality condition, including ones whose value is
            // empty, unlike the search methods.
            for (int i = 0; i < old_parameters.Length; i++)
            {
                query.Append("[" + columns[i] + "]  = " + old_parameters[i] + " and ");

                finded = true;
            }

            // Drops the last "and" as in the search methods. With no old parameters the statement
            // ends in a bare WHERE and fails, so the catch returns false.
            if (finded)
                query.Remove(query.Length - 4, 3);


            string query_string = query.ToString();

            using (Connection)
            {
                Connection.Open();
                SqliteCommand command = new SqliteCommand(query_string, Connection);

                // Old and new parameters are bound in separate loops, so the two lists may differ in
                // length.
                for (int i = 0; i < old_parameters.Length; i++)
                {
                    SqliteParameter parameter_or = new SqliteParameter(old_parameters[i], old_values[i]);
                    command.Parameters.Add(parameter_or);
                }

                for (int i = 0; i < new_parameters.Length; i++)
                {
                    SqliteParameter parameter_new = new SqliteParameter(new_parameters[i], new_values[i]);
                    command.Parameters.Add(parameter_new);
                }

                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    query_string += "{" + command.Parameters[i].Value.ToString() + "}";
                }

                try
                {
                    // An update that matches no row returns false.
                    int updated = command.ExecuteNonQuery();
                    Connection.Close();
                    return updated > 0;
                }
                catch (Microsoft.Data.Sqlite.SqliteException e)//Возникающая экспешшн при попытке добавления строки с уже существующим первичным ключом
                {
                    Connection.Close();
                    return false;
                }
            }
        }

        //Обновление таблицы по условиям
        //Перегрузка для использования с like параметров
        public bool UpdateQuery(string tableName, string[] search_colums, string[] search_parameters, string[] search_values, string[] upd_colums, string[] new_parameters, string[] new_values)
        {
            // Columns are given explicitly: upd_colums[i] pairs with new_parameters[i] and
            // search_colums[i] with search_parameters[i], so neither list has to start at the
            // table's first column.
            StringBuilder query = new StringBuilder("UPDATE " + tableName + " SET ");
            bool finded = false;
            for (int i = 0; i < new_parameters.Length; i++)
            {
                query.Append("[" + upd_colums[i] + "]  = " + new_parameters[i] + " , ");

                finded = true;
            }

            if (finded)
                query.Remove(query.Length - 2, 1);

            finded = false;
            query.Append(" WHERE ");

            // Each search parameter adds an equality condition joined with and, including ones
            // whose value is empty.
            for (int i = 0; i < search_parameters.Length; i++)
            {
                query.Append("[" + search_colums[i] + "]  = " + search_parameters[i] + " and ");

                finded = true;
            }

            if (finded)
                query.Remove(query.Length - 4, 3);


            string query_string = query.ToString();

            using (Connection)
            {
                Connection.Open();
                SqliteCommand command = new SqliteCommand(query_string, Connection);

                for (int i = 0; i < search_parameters.Length; i++)
                {
                    SqliteParameter parameter_or = new SqliteParameter(search_parameters[i], search_values[i]);
                    command.Parameters.Add(parameter_or);

                    
                }

                for (int i = 0; i < new_parameters.Length; i++)
                {

                    SqliteParameter parameter_new = new SqliteParameter(new_parameters[i], new_values[i]);
                    command.Parameters.Add(parameter_new);
                }

                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    query_string += "{" + command.Parameters[i].Value.ToString() + "}";
                }

                try
                {
                    // Returns true only when at least one row changed. A SqliteException, such as
                    // a constraint failure, returns false.
                    int updated = command.ExecuteNonQuery();
                    Connection.Close();
                    return updated > 0;
                }
                catch (Microsoft.Data.Sqlite.SqliteException e)//Возникающая экспешшн при попытке добавления строки с уже существующим первичным ключом
                {
                    Connection.Close();
                    return false;
                }
            }
        }

        //Удаление строки по параметрам:
        //tableName - имя таблицы
        //parameters -массив одного или нескольких параметров удаления и их числовое обозначение в БД
        //values - значения данных параметров 
        //columns - имена столбцов таблицы БД, за которыми закреплены parameters
        public bool DeleteQuery(string tableName, string[] parameters, string[] values, List<string> columns = null)
        {
            // The filter is built as in GetRows, and an empty value drops its condition.
            if (columns == null)
                columns = GetColumnNames(tableName);

            StringBuilder query = new StringBuilder("DELETE FROM " + tableName + " WHERE ");
            bool finded = false;
            for (int i = 0; i < parameters.Length; i++)
            {

                if (!values[i].Equals(""))
                {
                    query.Append("[" + columns[i] + "]  = " + parameters[i] + " and ");

                    finded = true;
                }

            }

            // Here WHERE is kept when every value is empty, so such a call does not delete all
            // rows: the bare WHERE makes the statement fail, and the catch returns false.
            if (finded)
                query.Remove(query.Length - 4, 3);

            string query_string = query.ToString();
            using (Connection)
            {
                Connection.Open();
                SqliteCommand command = new SqliteCommand(query_string, Connection);
                for (int i = 0; i < parameters.Length; i++)
                {
                    SqliteParameter parameter = new SqliteParameter(parameters[i], values[i]);
                    command.Parameters.Add(parameter);
                }

                try
                {
                    // A delete that matches nothing returns false.
                    int deleted = command.ExecuteNonQuery();
                    Connection.Close();
                    return deleted > 0;
                }
                catch (Microsoft.Data.Sqlite.SqliteException e)//Возникающая экспешшн при попытке добавления строки с уже существующим первичным ключом
                {
                    Connection.Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes every row of the table but keeps the table. The result is true whenever the
        /// statement runs, even if the table was already empty.
        /// </summary>
        public bool ClearTableQuery(string tableName)
        {
            using (Connection)
            {
                Connection.Open();
                SqliteCommand command = new SqliteCommand("DELETE FROM " + tableName, Connection);

                try
                {
                    // The count of affected rows is ignored here.
                    command.ExecuteNonQuery();
                    Connection.Close();
                    return true;
                }
                catch (Microsoft.Data.Sqlite.SqliteException e)//Возникающая экспешшн при попытке добавления строки с уже существующим первичным ключом
                {
                    Connection.Close();
                    return false;
                }
            }
        }

    }
}
