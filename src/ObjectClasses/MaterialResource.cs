/*
 * Represents one material asset and converts between a database table row and the parameter-name
 * and value arrays the database connector takes. ParseFromDataRow and ParseFromDataTable read rows
 * in a fixed column order. The three parameter builders each return a two-element list, names
 * first and values second, matched by index, for inserting, searching and updating.
 */
using System.Collections.Generic;
using System.Data;

namespace IS_TMaRAS.ObjectClasses
{
    public class MaterialResource
    {
        private string name;
        private string id;
        private string owner;
        private int count;
        private string category;
        private int price;
        private int recoverability;
        private int critically;
        private string secret;

        /// <summary>
        /// Arguments run name, id, owner, category, then the integers; ParseFromDataRow relies on
        /// this order matching the table's columns.
        /// </summary>
        public MaterialResource(string name, string id, string owner, string category, int count, int price,  int recoverability,  int critically, string secret)
        {
            Name = name;
            Id = id;
            Owner = owner;
            Count = count;
            Category = category;
            Price = price;
            Recoverability=recoverability;
            Critically=critically;
            Secret=secret;
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string Owner
        {
            get
            {
                return owner;
            }

            set
            {
                owner = value;
            }
        }

        public string Category
        {
            get
            {
                return category;
            }

            set
            {
                category = value;
            }
        }

        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                count = value;
            }
        }

        public int Price
        {
            get
            {
                return price;
            }

            set
            {
                price = value;
            }
        }

        public int Recoverability
        {
            get
            {
                return recoverability;
            }

            set
            {
                recoverability = value;
            }
        }

        public int Critically
        {
            get
            {
                return critically;
            }

            set
            {
                critically = value;
            }
        }

        public string Secret
        {
            get
            {
                return secret;
            }

            set
            {
                secret = value;
            }
        }

        /// <summary>
        /// Columns are read by position, 0 to 8, so the table's column order must match the
        /// constructor's; columns 4 to 7 go through int.Parse, which throws FormatException for
        /// text like "" or "3.5", including a database null, whose ToString is empty.
        /// </summary>
        public static MaterialResource ParseFromDataRow(DataRow row)
        {
            var itms = row.ItemArray;
            return new MaterialResource(itms[0].ToString(),
                itms[1].ToString(),
                itms[2].ToString(),
                itms[3].ToString(),
                int.Parse(itms[4].ToString()),
                int.Parse(itms[5].ToString()),
                int.Parse(itms[6].ToString()),
            int.Parse(itms[7].ToString()), itms[8].ToString());
        }

        /// <summary>
        /// A row that fails to parse throws out of the loop, so no partial collection is returned;
        /// an empty table yields an empty collection.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<MaterialResource> ParseFromDataTable(DataTable dt)
        {
            System.Collections.ObjectModel.ObservableCollection<MaterialResource> ML = new System.Collections.ObjectModel.ObservableCollection<MaterialResource>();
            foreach (DataRow row in dt.Rows)
            {
                ML.Add(ParseFromDataRow(row));
            }
            return ML;
        }
        /// <summary>
        /// Index 0 holds parameter names and index 1 the values at the same positions; integers are
        /// sent as their decimal text.
        /// </summary>
        public List<string[]> ParamsForInsertSQL_query()
        {
            string[] pars = {
                "@Name" ,
                "@Id" ,

                "@Owner",
                "@Category" ,
                "@Count" ,
                "@Price" ,
                "@Recoverability" ,
                "@Critically" ,
                "@Secret"
            };
            string[] vals = { Name,
                Id,
               Owner,
              Category,
              Count.ToString(),
              Price.ToString(),
              Recoverability.ToString(),
              Critically.ToString(),
              Secret
            };
            return new List<string[]> { pars, vals };
        }
        /// <summary>
        /// vals must follow the same column order and hold at least nine entries, or indexing
        /// throws; extra entries are ignored. Each value is wrapped in percent signs for a pattern
        /// match, so "Desk" becomes "%Desk%" and an empty entry becomes "%%", which matches any
        /// text.
        /// </summary>
        public static List<string[]> ParamsForFindSQL_query(string[] vals)
        {
            string[] pars = {
                "@Name" ,
                "@Id" ,
                "@Owner" ,
                "@Category" ,
                "@Count" ,
                "@Price",
                "@Recoverability",
                "@Critically" ,
                "@Secret"
            };
            string[] likeVals = new string[pars.Length];
            for (int i = 0; i < pars.Length; i++)
            {
                likeVals[i] = "%" + vals[i] + "%";
            }
            return new List<string[]> { pars, likeVals };
        }
        /// <summary>
        /// Same values as the insert builder but with names prefixed U_, so they stay distinct from
        /// the plain names that pick the existing row when both sets appear in one command.
        /// </summary>
        public List<string[]> ParamsForUpdateSQL_query()
        {
            string[] pars = {
                "@U_Name" ,
                "@U_Id" ,
                "@U_Owner" ,
                "@U_Category" ,
                "@U_Count" ,
                "@U_Price",
                "@U_Recoverability",
                "@U_Critically" ,
                "@U_Secret"
            };
            string[] vals = {
                Name ,
                Id ,
                Owner ,
                Category ,
                Count.ToString() ,
                Price.ToString(),
                Recoverability.ToString(),
                Critically.ToString() ,
                Secret
            };
            return new List<string[]> { pars, vals };
        }

    }
}
