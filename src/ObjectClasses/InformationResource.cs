/*
 * Maps rows of the information resources register to InformationResource objects and back to query
 * parameters. Rows of a DataTable pass one by one through ParseFromDataRow into an
 * ObservableCollection for binding. The insert and update builders read the object's eight
 * properties into parallel name and value arrays, and the find builder turns raw search text into
 * LIKE patterns. All three keep the register's column order, name first and id second.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace IS_TMaRAS.ObjectClasses
{
    /// <summary>
    /// One row of the information resources register; the ratings and the price are integers.
    /// </summary>
    public class InformationResource
    {
        private string name;
        private string id;
        private int recoverability;
        private int value;
        private int price;
        private int critically;
        private string category;
        private string secret;

        /// <summary>
        /// The parameter value shadows the field of the same name, so Value = value here assigns
        /// the parameter through the property.
        /// </summary>
        public InformationResource(string name, string id, int recoverability, int value, int price, int critically, string category, string secret)
        {
            Name = name;
            Id = id;
            Recoverability = recoverability;
            Value = value;
            Price = price;
            Critically = critically;
            Category = category;
            Secret = secret;
        }

        public string Name { get => name; set => name = value; }
        public string Id { get => id; set => id = value; }
        public int Recoverability { get => recoverability; set => recoverability = value; }
        /// <summary>
        /// Inside the setter value is the incoming keyword value, so this.value is needed to reach
        /// the field.
        /// </summary>
        public int Value { get => this.value; set => this.value = value; }
        public int Price { get => price; set => price = value; }
        public int Critically { get => critically; set => critically = value; }
        public string Category { get => category; set => category = value; }
        public string Secret { get => secret; set => secret = value; }

        /// <summary>
        /// Column order: name, id, recoverability, value, price, criticality (integers), category,
        /// secret. A non-numeric value in columns 2 to 5 makes int.Parse throw.
        /// </summary>
        public static InformationResource ParseFromDataRow(DataRow row)
        {
            var itms = row.ItemArray;
            // Columns are read by position, not name, so reordering the table's columns shifts
            // fields without an error unless a text value lands in an integer slot.
            return new InformationResource(itms[0].ToString(),
                itms[1].ToString(),
                int.Parse(itms[2].ToString()),
                int.Parse(itms[3].ToString()),
                int.Parse(itms[4].ToString()),
                int.Parse(itms[5].ToString()),
                itms[6].ToString(),
                itms[7].ToString());
        }

        public static ObservableCollection<InformationResource> ParseFromDataTable(DataTable dt)
        {
            // An empty table yields an empty collection; a row that throws ends the whole load.
            ObservableCollection<InformationResource> ML = new ObservableCollection<InformationResource>();
            foreach (DataRow row in dt.Rows)
            {
                ML.Add(ParseFromDataRow(row));
            }
            return ML;
        }

        /// <summary>
        /// Parameter names and values as two parallel arrays of eight entries, in column order.
        /// </summary>
        public List<string[]> ParamsForInsertSQL_query()
        {
            string[] pars = {
                "@Name" ,
                "@Id" ,
                "@Recoverability" ,
                "@Value" ,
                "@Price" ,
                "@Critically" ,
                "@Category" ,
                "@Secret"
            };
            // Index i of vals pairs with index i of pars; integers are written with ToString, so
            // price 3000 is sent as "3000".
            string[] vals = { Name, Id, Recoverability.ToString(), Value.ToString(), Price.ToString(), Critically.ToString(), Category, Secret };
            return new List<string[]> { pars, vals };
        }

        /// <summary>
        /// vals must hold at least eight entries in column order; each is wrapped for a LIKE
        /// substring match.
        /// </summary>
        public static List<string[]> ParamsForFindSQL_query(string[] vals)
        {
            string[] pars = {
                "@Name" ,
                "@Id" ,
                "@Recoverability" ,
                "@Value" ,
                "@Price" ,
                "@Critically" ,
                "@Category" ,
                "@Secret"
            };
            string[] likeVals = new string[pars.Length];
            for (int i = 0; i < pars.Length; i++)
            {
                // For example a price search "300" becomes "%300%", which matches 300 and 3000
                // alike, since LIKE compares the text; a null entry gives "%%".
                likeVals[i] = "%" + vals[i] + "%";
            }
            return new List<string[]> { pars, likeVals };
        }

        public List<string[]> ParamsForUpdateSQL_query()
        {
            // Same values in the same order as the insert builder; only the names differ, each
            // with the @U_ prefix.
            string[] pars = {
                "@U_Name" ,
                "@U_Id" ,
                "@U_Recoverability" ,
                "@U_Value" ,
                "@U_Price" ,
                "@U_Critically" ,
                "@U_Category" ,
                "@U_Secret"
            };
            string[] vals = { Name, Id, Recoverability.ToString(), Value.ToString(), Price.ToString(), Critically.ToString(), Category, Secret };
            return new List<string[]> { pars, vals };
        }
    }
}
