/*
 * Maps rows of the employee register to Employee objects and back to query parameters.
 * ParseFromDataTable walks a DataTable row by row through ParseFromDataRow into an
 * ObservableCollection that grids can bind to. The instance builders turn an object into parallel
 * name and value arrays for insert or update, and the static find builder turns raw search text
 * into LIKE patterns. All builders use the same eight-column order, so the arrays stay
 * index-aligned with each other and with the row layout.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace IS_TMaRAS.ObjectClasses
{
    /// <summary>
    /// One row of the employee register; the four access flags are stored as 0/1 integers.
    /// </summary>
    public class Employee
    {
        private string fio;
        private string idNum;
        private int seniority;
        private int overall_Access_Lvl;
        private int confidentialInfoFlag;
        private int officialSecretFlag;
        private int commercialSecretFlag;
        private int stateSecretFlag;

        /// <summary>
        /// Values go through the properties unchecked, so any integer is accepted for the access
        /// level and the flags.
        /// </summary>
        public Employee(string fio, string idNum, int seniority, int overall_Access_Lvl,
            int confidentialInfoFlag, int officialSecretFlag, int commercialSecretFlag, int stateSecretFlag)
        {
            FIO = fio;
            IdNum = idNum;
            Seniority = seniority;
            Overall_Access_Lvl = overall_Access_Lvl;
            ConfidentialInfoFlag = confidentialInfoFlag;
            OfficialSecretFlag = officialSecretFlag;
            CommercialSecretFlag = commercialSecretFlag;
            StateSecretFlag = stateSecretFlag;
        }

        public string FIO { get => fio; set => fio = value; }
        public string IdNum { get => idNum; set => idNum = value; }
        public int Seniority { get => seniority; set => seniority = value; }
        public int Overall_Access_Lvl { get => overall_Access_Lvl; set => overall_Access_Lvl = value; }
        public int ConfidentialInfoFlag { get => confidentialInfoFlag; set => confidentialInfoFlag = value; }
        public int OfficialSecretFlag { get => officialSecretFlag; set => officialSecretFlag = value; }
        public int CommercialSecretFlag { get => commercialSecretFlag; set => commercialSecretFlag = value; }
        public int StateSecretFlag { get => stateSecretFlag; set => stateSecretFlag = value; }

        /// <summary>
        /// Column order: FIO, id, then seniority, access level and the four flags as integers. A
        /// non-numeric value in columns 2 to 7 makes int.Parse throw and stops the table load.
        /// </summary>
        public static Employee ParseFromDataRow(DataRow row)
        {
            // Columns are read by position, not by name, so the mapping depends only on the
            // table's column order.
            var itms = row.ItemArray;
            return new Employee(itms[0].ToString(),
                itms[1].ToString(),
                int.Parse(itms[2].ToString()),
                int.Parse(itms[3].ToString()),
                int.Parse(itms[4].ToString()),
                int.Parse(itms[5].ToString()),
                int.Parse(itms[6].ToString()),
                int.Parse(itms[7].ToString()));
        }

        /// <summary>
        /// Rows are added in table order; an empty table gives an empty collection, and a row that
        /// fails to parse throws before any collection is returned.
        /// </summary>
        public static ObservableCollection<Employee> ParseFromDataTable(DataTable dt)
        {
            ObservableCollection<Employee> ML = new ObservableCollection<Employee>();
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
                "@FIO" ,
                "@IdNum" ,
                "@Seniority" ,
                "@Overall_Access_Lvl" ,
                "@ConfidentialInfoFlag" ,
                "@OfficialSecretFlag" ,
                "@CommercialSecretFlag" ,
                "@StateSecretFlag"
            };
            // Integers become text with ToString so both arrays are string[]; index i of vals
            // belongs to the name at index i of pars.
            string[] vals = { FIO, IdNum, Seniority.ToString(), Overall_Access_Lvl.ToString(), ConfidentialInfoFlag.ToString(), OfficialSecretFlag.ToString(), CommercialSecretFlag.ToString(), StateSecretFlag.ToString() };
            return new List<string[]> { pars, vals };
        }

        /// <summary>
        /// vals must hold at least eight entries in column order; each is wrapped for a LIKE
        /// substring match, so an empty entry matches any non-null value.
        /// </summary>
        public static List<string[]> ParamsForFindSQL_query(string[] vals)
        {
            string[] pars = {
                "@FIO" ,
                "@IdNum" ,
                "@Seniority" ,
                "@Overall_Access_Lvl" ,
                "@ConfidentialInfoFlag" ,
                "@OfficialSecretFlag" ,
                "@CommercialSecretFlag" ,
                "@StateSecretFlag"
            };
            string[] likeVals = new string[pars.Length];
            for (int i = 0; i < pars.Length; i++)
            {
                // A null entry concatenates as empty and gives "%%". For example "5" becomes
                // "%5%", which also matches seniority 15 or 50, since LIKE compares the value's
                // text; entries past the eighth are ignored.
                likeVals[i] = "%" + vals[i] + "%";
            }
            return new List<string[]> { pars, likeVals };
        }

        public List<string[]> ParamsForUpdateSQL_query()
        {
            // Same values and order as the insert builder, but each name has the @U_ prefix, so
            // these names differ from the insert and find ones.
            string[] pars = {
                "@U_FIO" ,
                "@U_IdNum" ,
                "@U_Seniority" ,
                "@U_Overall_Access_Lvl" ,
                "@U_ConfidentialInfoFlag" ,
                "@U_OfficialSecretFlag" ,
                "@U_CommercialSecretFlag" ,
                "@U_StateSecretFlag"
            };
            string[] vals = { FIO, IdNum, Seniority.ToString(), Overall_Access_Lvl.ToString(), ConfidentialInfoFlag.ToString(), OfficialSecretFlag.ToString(), CommercialSecretFlag.ToString(), StateSecretFlag.ToString() };
            return new List<string[]> { pars, vals };
        }
    }
}
