/*
 * Represents one row of the MaterAsset_OtherAssets table, which links a material asset to an
 * information resource or software item by name and id, plus a count. Rows are read by column
 * position from a DataTable, looked up by their pair of ids, and turned into parallel parameter
 * name and value arrays for insert, search and update queries.
 */
namespace IS_TMaRAS.InformationAssetsTree
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;

    public class MaterialAsset_OtherAsset
    {
        private string ma_name;
        private string ma_id;
        private string oia_name;
        private string oia_id;
        private int count = 1;

        /// <summary>
        /// Модель для таблицы Связи между материальным активом и информационным активом
        /// </summary>
        /// <param name="ma_name"></param>
        /// <param name="ma_id"></param>
        /// <param name="oia_name"></param>
        /// <param name="oia_id"></param>
        /// <param name="count"></param>
        public MaterialAsset_OtherAsset(string ma_name, string ma_id, string oia_name, string oia_id, int count)
        {
            this.Ma_name = ma_name;
            this.Ma_id = ma_id;
            this.Oia_name = oia_name;
            this.Oia_id = oia_id;
            this.Count = count;
        }

        #region Свойства
        public string Ma_name { get => ma_name; set => ma_name = value; }
        public string Ma_id { get => ma_id; set => ma_id = value; }
        public string Oia_name { get => oia_name; set => oia_name = value; }
        public string Oia_id { get => oia_id; set => oia_id = value; }
        public int Count { get => count; set => count = value; }
        #endregion

        #region Методы - общие

        /// <summary>
        /// Получение одной строки
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static MaterialAsset_OtherAsset ParseFromDataRow(DataRow row)
        {

            // Columns are taken by position: material name, material id, other asset name, other
            // asset id, count. int.Parse throws a FormatException if the fifth column's text is
            // not an integer, including an empty value.
            var items = row.ItemArray;
            return new MaterialAsset_OtherAsset(items[0].ToString(), items[1].ToString(), items[2].ToString(), items[3].ToString(), int.Parse(items[4].ToString()));
        }

        /// <summary>
        /// Получение коллекции объектов из DataTable
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static ObservableCollection<MaterialAsset_OtherAsset> ParseFromDataTable(DataTable dt)
        {
            ObservableCollection<MaterialAsset_OtherAsset> list = new ObservableCollection<MaterialAsset_OtherAsset>();

            // An empty table gives an empty collection.
            foreach (DataRow row in dt.Rows)
            {
                list.Add(ParseFromDataRow(row));
            }

            return list;
        }

        /// <summary>
        /// Linear search that matches on the two ids only; names and count are ignored, and an
        /// empty collection gives false.
        /// </summary>
        public static bool Contains(ObservableCollection<MaterialAsset_OtherAsset> collection, string mat_id, string other_id)
        {
            foreach (var item in collection)
            {
                if (item.Ma_id == mat_id && item.oia_id == other_id)
                    return true;
            }
            return false;
        }
        #endregion

        #region Методы - SQL запросы

        /// <summary>
        /// Возвращает 2 массива: имена полей и значения полей
        /// </summary>
        /// <returns></returns>
        public List<string[]> ParamsForInsertSQL_query()
        {
            // The two arrays are parallel, so position 0 of one belongs with position 0 of the
            // other, and Count is sent as text.
            string[] names = new string[] { "@Ma_name", "@Ma_id", "@Oia_name", "@Oia_id", "@Count" };
            string[] vals = new string[] { Ma_name, Ma_id, Oia_name, Oia_id, Count.ToString() };
            return new List<string[]> { names, vals };
        }

        /// <summary>
        /// Поиск
        /// </summary>
        /// <param name="vals"></param>
        /// <returns></returns>
        public static List<string[]> ParamsForFindSQL_query(string[] vals)
        {
            string[] names = new string[] { "@Ma_name", "@Ma_id", "@Oia_name", "@Oia_id", "@Count" };
            // Every value is wrapped in %, the SQL LIKE wildcard, so "12" becomes "%12%" and an
            // empty value becomes "%%". vals needs at least five entries.
            string[] set = new string[] { "%" + vals[0] + "%", "%" + vals[1] + "%", "%" + vals[2] + "%", "%" + vals[3] + "%", "%" + vals[4] + "%" };
            return new List<string[]> { names, set };
        }

        /// <summary>
        /// Редактирование
        /// </summary>
        /// <returns></returns>
        public List<string[]> ParamsForUpdateSQL_query()
        {
            // The values are the same as for insert but sit under @U_ names, so they can be bound
            // in one command next to the @-named set from ParamsForInsertSQL_query. ChangeThreat
            // passes a threat's insert and update sets together in the same way.
            string[] names = new string[] { "@U_Ma_name", "@U_Ma_id", "@U_Oia_name", "@U_Oia_id", "@U_Count" };
            string[] vals = new string[] { Ma_name, Ma_id, Oia_name, Oia_id, Count.ToString() };
            return new List<string[]> { names, vals };
        }
        #endregion
    }
}
