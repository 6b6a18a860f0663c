/*
 * Maps rows of the threat catalogue to IS_Threat objects and back to query parameters.
 * ParseFromDataTable feeds each row of a DataTable through ParseFromDataRow into an
 * ObservableCollection for binding. The insert and update builders emit parallel name and value
 * arrays from an object, and the find builder wraps raw search text as LIKE patterns. The builders
 * keep one eight-column order, from the id to the availability flag, matching the row layout.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace IS_TMaRAS.ObjectClasses
{
    /// <summary>
    /// One threat of the FSTEC catalogue (ThreatsList). Source holds the threat sources joined
    /// with "; "; the three violated properties are 0/1 integers.
    /// </summary>
    public class IS_Threat
    {
        private int id;
        private string name;
        private string description;
        private string source;
        private string object_of_influence;
        private int confidentiality;
        private int integrity;
        private int availability;

        /// <summary>
        /// Nothing is validated, so flags outside 0 and 1 and any id are kept as given.
        /// </summary>
        public IS_Threat(int id, string name, string description, string source, string object_of_influence, int confidentiality, int integrity, int availability)
        {
            Id = id;
            Name = name;
            Description = description;
            Source = source;
            Object_of_influence = object_of_influence;
            Confidentiality = confidentiality;
            Integrity = integrity;
            Availability = availability;
        }

        public int Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string Description { get => description; set => description = value; }
        public string Source { get => source; set => source = value; }
        public string Object_of_influence { get => object_of_influence; set => object_of_influence = value; }
        public int Confidentiality { get => confidentiality; set => confidentiality = value; }
        public int Integrity { get => integrity; set => integrity = value; }
        public int Availability { get => availability; set => availability = value; }

        /// <summary>
        /// Column order: id, name, description, sources, object of influence, then the three
        /// flags. The id and the flags go through int.Parse, so a non-numeric value throws.
        /// </summary>
        public static IS_Threat ParseFromDataRow(DataRow row)
        {
            var itms = row.ItemArray;
            // Columns are taken by position, so a change in the table's column order shifts the
            // fields rather than failing, except where int.Parse meets text.
            return new IS_Threat(int.Parse(itms[0].ToString()),
                itms[1].ToString(),
                itms[2].ToString(),
                itms[3].ToString(),
                itms[4].ToString(),
                int.Parse(itms[5].ToString()),
                int.Parse(itms[6].ToString()),
                int.Parse(itms[7].ToString()));
        }

        public static ObservableCollection<IS_Threat> ParseFromDataTable(DataTable dt)
        {
            // An empty table gives an empty collection; one bad row throws and discards the rows
            // parsed so far.
            ObservableCollection<IS_Threat> ML = new ObservableCollection<IS_Threat>();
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
                "@Id" ,
                "@Name" ,
                "@Description" ,
                "@Source" ,
                "@Object_of_influence" ,
                "@Confidentiality" ,
                "@Integrity" ,
                "@Availability"
            };
            // The integer id and flags are written with ToString, so the value array is all
            // strings and index-aligned with pars.
            string[] vals = { Id.ToString(), Name, Description, Source, Object_of_influence, Confidentiality.ToString(), Integrity.ToString(), Availability.ToString() };
            return new List<string[]> { pars, vals };
        }

        /// <summary>
        /// vals must hold at least eight entries in column order; each is wrapped for a LIKE
        /// substring match.
        /// </summary>
        public static List<string[]> ParamsForFindSQL_query(string[] vals)
        {
            string[] pars = {
                "@Id" ,
                "@Name" ,
                "@Description" ,
                "@Source" ,
                "@Object_of_influence" ,
                "@Confidentiality" ,
                "@Integrity" ,
                "@Availability"
            };
            string[] likeVals = new string[pars.Length];
            for (int i = 0; i < pars.Length; i++)
            {
                // For example an id search "1" becomes "%1%" and also matches threats 10, 21 or
                // 100; an empty or null entry becomes "%%", which matches any non-null value.
                likeVals[i] = "%" + vals[i] + "%";
            }
            return new List<string[]> { pars, likeVals };
        }

        public List<string[]> ParamsForUpdateSQL_query()
        {
            // Same order and values as the insert builder, with names carrying the @U_ prefix so
            // they differ from the insert and find names.
            string[] pars = {
                "@U_Id" ,
                "@U_Name" ,
                "@U_Description" ,
                "@U_Source" ,
                "@U_Object_of_influence" ,
                "@U_Confidentiality" ,
                "@U_Integrity" ,
                "@U_Availability"
            };
            string[] vals = { Id.ToString(), Name, Description, Source, Object_of_influence, Confidentiality.ToString(), Integrity.ToString(), Availability.ToString() };
            return new List<string[]> { pars, vals };
        }
    }
}
