/*
 * Represents one software asset and moves its fourteen fields between database rows and the
 * parallel name and value arrays used for insert, search and update parameters. Parsing reads
 * columns by position in the constructor's argument order. Each builder returns a list whose first
 * array holds parameter names and whose second holds the values at matching indexes.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace IS_TMaRAS.ObjectClasses
{
    public class Software
    {
        private string id;
        private string name;
        private string vendor;
        private int copies_num;
        /// <summary>
        /// Price is the only fractional field; it is read with double.Parse and written with
        /// ToString, both under the current culture, so 12.5 is sent as "12,5" where a comma is the
        /// decimal separator.
        /// </summary>
        private double price;
        private string version;
        private string sw_type;
        private string stable_class;
        private string criticality_class;
        private string license_type;
        private int protection_lvl;
        private int reliability_lvl;
        private int open_sourse_flg;
        private int hacked_flg;

        /// <summary>
        /// Copies and price follow version here, matching columns 4 and 5 in ParseFromDataRow; the
        /// assignments below run in a different order, which has no effect because every setter
        /// only stores its own field.
        /// </summary>
        public Software(string id, string name, string vendor, string version, int copies_num, double price,
            string sw_type,
            string stable_class,string criticality_class, string license_type, int protection_lvl, int reliability_lvl, int open_sourse_flg, int hacked_flg)
        {
            Id = id;
            Name = name;
            Vendor = vendor;
            Version = version;
            Price = price;
            Copies_num = copies_num;
             Sw_type = sw_type;
            Stable_class = stable_class;
            Criticality_class = criticality_class;
            License_type = license_type;
            Protection_lvl = protection_lvl;
            Reliability_lvl = reliability_lvl;
            Open_sourse_flg = open_sourse_flg;
            Hacked_flg = hacked_flg;
        }

        public string Name
        { get => name; set => name = value; }
        public string Vendor
        { get => vendor; set => vendor = value; }
        public double Price
        { get => price; set => price = value; }
        public string Version
        { get => version; set => version = value; }
        public string Sw_type
        { get => sw_type; set => sw_type = value; }

        public string Stable_class
        { get => stable_class; set => stable_class = value; }
        public string Criticality_class
        { get => criticality_class; set => criticality_class = value; }
        public string License_type
        { get => license_type; set => license_type = value; }
        public int Protection_lvl
        { get => protection_lvl; set => protection_lvl = value; }
        public int Reliability_lvl
        { get => reliability_lvl; set => reliability_lvl = value; }
        public int Open_sourse_flg
        { get => open_sourse_flg; set => open_sourse_flg = value; }
        public int Hacked_flg
        { get => hacked_flg; set => hacked_flg = value; }

        public int Copies_num { get => copies_num; set => copies_num = value; }
        public string Id { get => id; set => id = value; }

        /// <summary>
        /// Columns 0 to 13 map by position; columns 4 and 10 to 13 are integers and 5 is a double,
        /// and any of these that is empty or not numeric makes Parse throw FormatException.
        /// </summary>
        public static Software ParseFromDataRow(DataRow row)
        {
            var itms = row.ItemArray;
            return new Software(itms[0].ToString(),
                itms[1].ToString(),
                itms[2].ToString(),
                itms[3].ToString(),
                int.Parse(itms[4].ToString()),
                double.Parse(itms[5].ToString()),
                itms[6].ToString(),
                itms[7].ToString(),
                 itms[8].ToString(),
                  itms[9].ToString(),
                  int.Parse(itms[10].ToString()),
                int.Parse(itms[11].ToString()),
                int.Parse(itms[12].ToString()),
            int.Parse(itms[13].ToString()));
        }

        /// <summary>
        /// A single bad row aborts the whole load; an empty table gives an empty collection.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<Software> ParseFromDataTable(DataTable dt)
        {
            System.Collections.ObjectModel.ObservableCollection<Software> ML = new System.Collections.ObjectModel.ObservableCollection<Software>();
            foreach (DataRow row in dt.Rows)
            {
                ML.Add(ParseFromDataRow(row));
            }
            return ML;
        }

        /// <summary>
        /// Names and values line up index for index, fourteen each, in the same order as the
        /// columns ParseFromDataRow reads.
        /// </summary>
        public List<string[]> ParamsForInsertSQL_query()
        {
            string[] pars = {
                "@Id" ,
                "@Name" ,
                "@Vendor" ,
                "@Version" ,
                "@Copies_num",
                "@Price" ,
                "@Sw_type" ,
                "@Stable_class" ,
                "@Criticality_class" ,
                "@License_type" ,
                "@Protection_lvl" ,
                "@Reliability_lvl" ,
                "@Open_sourse_flg" ,
                "@Hacked_flg"
            };
            string[] vals = { Id,Name,Vendor,Version,Copies_num.ToString(),Price.ToString(),Sw_type,Stable_class,Criticality_class,License_type,Protection_lvl.ToString(),Reliability_lvl.ToString(),Open_sourse_flg.ToString(),Hacked_flg.ToString() };
            return new List<string[]> { pars, vals };
        }
        /// <summary>
        /// The caller's array must supply at least fourteen values in column order; each is wrapped
        /// as "%value%", so an empty entry becomes "%%" and a value such as "Office" matches any
        /// text containing it.
        /// </summary>
        public static List<string[]> ParamsForFindSQL_query(string[] vals)
        {
            string[] pars = {
                "@Id" ,
                "@Name" ,
                "@Vendor" ,
                "@Version" ,
                "@Copies_num",
                "@Price" ,
                "@Sw_type" ,
                "@Stable_class" ,
                "@Criticality_class" ,
                "@License_type" ,
                "@Protection_lvl" ,
                "@Reliability_lvl" ,
                "@Open_sourse_flg" ,
                "@Hacked_flg"
            };
            string[] likeVals = new string[pars.Length];
            for (int i = 0; i < pars.Length; i++)
            {
                likeVals[i] = "%" + vals[i] + "%";
            }
            return new List<string[]> { pars, likeVals };
        }

        /// <summary>
        /// Same values as the insert builder but with U_ names, keeping them separate from the
        /// plain names that identify the existing row.
        /// </summary>
        public List<string[]> ParamsForUpdateSQL_query()
        {
            string[] pars = {
                 "@U_Id" ,
                "@U_Name" ,
                "@U_Vendor" ,
                "@U_Version" ,
                "@U_Copies_num",
                "@U_Price" ,
                "@U_Sw_type" ,
                "@U_Stable_class" ,
                "@U_Criticality_class" ,
                "@U_License_type" ,
                "@U_Protection_lvl" ,
                "@U_Reliability_lvl" ,
                "@U_Open_sourse_flg" ,
                "@U_Hacked_flg"
            };
            string[] vals = {Id,Name,Vendor,Version,Copies_num.ToString(),Price.ToString(),Sw_type,Stable_class,Criticality_class,License_type,Protection_lvl.ToString(),Reliability_lvl.ToString(),Open_sourse_flg.ToString(),Hacked_flg.ToString() };
            return new List<string[]> { pars, vals };
        }

    }
}
