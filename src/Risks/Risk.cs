/*
 * Represents one risk row and moves it between the database and code. A Risk with a Threat_Id
 * belongs to AssetThreatRisks, and one with an empty Threat_Id belongs to AssetRisks. The
 * ThreatRisk flag passed to each method picks the table, so the flag and Threat_Id must agree.
 * ParseFromDataTable builds instances by column position from query results, while ThereIsRisk,
 * InsertRisk and the two update methods send parameter names and values to SQLLiteDB_Connector.
 * All risk values are kept as strings, and an empty string marks a value not yet computed.
 */
using IS_TMaRAS.Databases;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace IS_TMaRAS.Risks
{
    /// <summary>
    /// Every field is a string, including the percentages, which callers read with double.Parse and
    /// write back with ToString.
    /// </summary>
    internal class Risk
    {
        private string asset_Id;
        private string asset_Name;
        private string threat_Id;
        private string threat_Name;
        private string gRIF_general_risk;
        private string gRIF_integrity_risk;
        private string gRIF_availability_risk;
        private string gRIF_confidentiality_risk;
        private string fuzzy_Logic_Average_Risk;
        private string fuzzy_Logic_Max_Risk;

        public string Asset_Id { get => asset_Id; set => asset_Id = value; }
        public string Asset_Name { get => asset_Name; set => asset_Name = value; }
        public string Threat_Id { get => threat_Id; set => threat_Id = value; }
        public string Threat_Name { get => threat_Name; set => threat_Name = value; }
        public string GRIF_general_risk { get => gRIF_general_risk; set => gRIF_general_risk = value; }
        public string GRIF_integrity_risk { get => gRIF_integrity_risk; set => gRIF_integrity_risk = value; }
        public string GRIF_availability_risk { get => gRIF_availability_risk; set => gRIF_availability_risk = value; }
        public string GRIF_confidentiality_risk { get => gRIF_confidentiality_risk; set => gRIF_confidentiality_risk = value; }
        public string Fuzzy_Logic_Average_Risk { get => fuzzy_Logic_Average_Risk; set => fuzzy_Logic_Average_Risk = value; }
        public string Fuzzy_Logic_Max_Risk { get => fuzzy_Logic_Max_Risk; set => fuzzy_Logic_Max_Risk = value; }

        /// <summary>
        /// Takes values in the same order as the table columns, which ParseFromDataRow relies on
        /// when it calls this constructor.
        /// </summary>
        public Risk(string asset_Id, string asset_Name, string threat_Id, string threat_Name, string gRIF_general_risk, string gRIF_integrity_risk, string gRIF_availability_risk, string gRIF_confidentiality_risk, string fuzzy_Logic_Average_Risk, string fuzzy_Logic_Max_Risk)
        {
            Asset_Id = asset_Id;
            Asset_Name = asset_Name;
            Threat_Id = threat_Id;
            Threat_Name = threat_Name;
            GRIF_general_risk = gRIF_general_risk;
            GRIF_integrity_risk = gRIF_integrity_risk;
            GRIF_availability_risk = gRIF_availability_risk;
            GRIF_confidentiality_risk = gRIF_confidentiality_risk;
            Fuzzy_Logic_Average_Risk = fuzzy_Logic_Average_Risk;
            Fuzzy_Logic_Max_Risk = fuzzy_Logic_Max_Risk;
        }

        /// <summary>
        /// Builds an asset-threat row key with every risk value set to empty; callers then fill in
        /// one risk and store it.
        /// </summary>
        public Risk(string asset_Id, string asset_Name, string threat_Id, string threat_Name)
        {
            Asset_Id = asset_Id;
            Asset_Name = asset_Name;
            Threat_Id = threat_Id;
            Threat_Name = threat_Name;
            GRIF_general_risk = "";
            GRIF_integrity_risk = "";
            GRIF_availability_risk = "";
            GRIF_confidentiality_risk = "";
            Fuzzy_Logic_Average_Risk = "";
            Fuzzy_Logic_Max_Risk = "";
        }

        /// <summary>
        /// Builds an asset-level row. Its Threat_Id is empty, which makes ParamsForInsertSQL_query
        /// produce the 8-column AssetRisks layout.
        /// </summary>
        public Risk(string asset_Id, string asset_Name)
        {
            Asset_Id = asset_Id;
            Asset_Name = asset_Name;
            Threat_Id = "";
            Threat_Name = "";
            GRIF_general_risk = "";
            GRIF_integrity_risk = "";
            GRIF_availability_risk = "";
            GRIF_confidentiality_risk = "";
            Fuzzy_Logic_Average_Risk = "";
            Fuzzy_Logic_Max_Risk = "";
        }

        /// <summary>
        /// Looks up the row with the full insert parameter set. Every field of this instance is
        /// passed to FindRowQuery, including risk values that are still empty on a freshly built
        /// one. The result is parsed with the same flag, and any returned row counts as existing.
        /// </summary>
        public bool ThereIsRisk(SQLLiteDB_Connector DBconnector, bool ThreatRisk)
        {
            var Table_name = ThreatRisk ? "AssetThreatRisks" : "AssetRisks";
            var Result = ParseFromDataTable(DBconnector.FindRowQuery(Table_name, ParamsForInsertSQL_query()[0], ParamsForInsertSQL_query()[1]), ThreatRisk);
            if (Result.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates only GRIF_general_risk. The row is located by asset id and name, plus threat id
        /// and name when ThreatRisk is set. Returns the connector's result, or false if anything
        /// throws, so a failure surfaces only through the return value.
        /// </summary>
        public bool UpdateGeneralGRIFRisk(SQLLiteDB_Connector DBconnector, bool ThreatRisk)
        {
            var Table_name = ThreatRisk ? "AssetThreatRisks" : "AssetRisks";
            string[] Columns;
            string[] Values;
            try
            {
                if (ThreatRisk)
                {
                    Columns = new string[] { "Asset_Id", "Asset_Name", "Threat_Id", "Threat_Name" };
                    Values = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name };
                    if (DBconnector.UpdateQuery(Table_name, Columns, new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id", "@Threat_Name" }, Values, new string[] { "GRIF_general_risk" }, new string[] { "@GRIF_general_risk" }, new string[] { GRIF_general_risk }))
                    {
                        return true;
                    }
                }
                else
                {
                    Columns = new string[] { "Asset_Id", "Asset_Name" };
                    Values = new string[] { Asset_Id, Asset_Name };
                    if (DBconnector.UpdateQuery(Table_name, Columns, new string[] { "@Asset_Id", "@Asset_Name" }, Values, new string[] { "GRIF_general_risk" }, new string[] { "@GRIF_general_risk" }, new string[] { GRIF_general_risk }))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as UpdateGeneralGRIFRisk, but writes the two fuzzy-logic values together and leaves
        /// the GRIF columns untouched.
        /// </summary>
        public bool UpdateFuzzyRisks(SQLLiteDB_Connector DBconnector, bool ThreatRisk)
        {
            var Table_name = ThreatRisk ? "AssetThreatRisks" : "AssetRisks";
            string[] Columns;
            string[] Values;
            try
            {
                if (ThreatRisk)
                {
                    Columns = new string[] { "Asset_Id", "Asset_Name", "Threat_Id", "Threat_Name" };
                    Values = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name };
                    if (DBconnector.UpdateQuery(Table_name, Columns, new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id", "@Threat_Name" }, Values,
                        new string[] { "Fuzzy_Logic_Average_Risk", "Fuzzy_Logic_Max_Risk" }, new string[] { "@Fuzzy_Logic_Average_Risk", "@Fuzzy_Logic_Max_Risk" }, new string[] { Fuzzy_Logic_Average_Risk, Fuzzy_Logic_Max_Risk }))
                    {
                        return true;
                    }
                }
                else
                {
                    Columns = new string[] { "Asset_Id", "Asset_Name" };
                    Values = new string[] { Asset_Id, Asset_Name };
                    if (DBconnector.UpdateQuery(Table_name, Columns, new string[] { "@Asset_Id", "@Asset_Name" }, Values,
                            new string[] { "Fuzzy_Logic_Average_Risk", "Fuzzy_Logic_Max_Risk" }, new string[] { "@Fuzzy_Logic_Average_Risk", "@Fuzzy_Logic_Max_Risk" }, 
                            new string[] { Fuzzy_Logic_Average_Risk, Fuzzy_Logic_Max_Risk }))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts all 8 or 10 fields from ParamsForInsertSQL_query. The table comes from
        /// ThreatRisk but the column set comes from Threat_Id, so an asset-level instance must be
        /// inserted with false and a threat-level one with true. Exceptions become false.
        /// </summary>
        public bool InsertRisk(SQLLiteDB_Connector DBconnector, bool ThreatRisk)
        {
            var Table_name = ThreatRisk ? "AssetThreatRisks" : "AssetRisks";
            try
            {
                var Parameters = ParamsForInsertSQL_query();
                if (DBconnector.InsertRowQuery(Table_name, Parameters[0], Parameters[1]))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads columns by position, so the table column order must be: asset id, asset name,
        /// [threat id, threat name,] general, integrity, availability, confidentiality, fuzzy
        /// average, fuzzy max. Asset-level rows get empty threat fields. A database NULL becomes an
        /// empty string through DBNull.ToString.
        /// </summary>
        public static Risk ParseFromDataRow(DataRow row, bool ThreatRisk)
        {
            var Items = row.ItemArray;
            if (ThreatRisk)
            {
                return new Risk(Items[0].ToString(), Items[1].ToString(), Items[2].ToString(), Items[3].ToString(), Items[4].ToString(), Items[5].ToString(), Items[6].ToString(), Items[7].ToString(),
                    Items[8].ToString(), Items[9].ToString());
            }
            else
            {
                return new Risk(Items[0].ToString(), Items[1].ToString(), "", "", Items[2].ToString(), Items[3].ToString(), Items[4].ToString(), Items[5].ToString(),
                    Items[6].ToString(), Items[7].ToString());
            }
        }

        /// <summary>
        /// Keeps the table's row order; an empty table gives an empty collection.
        /// </summary>
        public static ObservableCollection<Risk> ParseFromDataTable(DataTable dt, bool ThreatRisk)
        {
            ObservableCollection<Risk> Rows = new ObservableCollection<Risk>();
            foreach (DataRow row in dt.Rows)
            {
                Rows.Add(ParseFromDataRow(row, ThreatRisk));
            }
            return Rows;
        }

        /// <summary>
        /// Returns two parallel arrays, parameter names first and values second. They hold 8
        /// entries when Threat_Id is empty and 10 otherwise, in the same order ParseFromDataRow
        /// reads them.
        /// </summary>
        public List<string[]> ParamsForInsertSQL_query()
        {
            string[] Columns;
            string[] values;
            if (Threat_Id.Equals(""))
            {
                Columns = new string[] { "@Asset_Id", "@Asset_Name", "@GRIF_general_risk", "@GRIF_integrity_risk", "@GRIF_availability_risk", "@GRIF_confidentiality_risk",
                "@Fuzzy_Logic_Average_Risk" , "@Fuzzy_Logic_Max_Risk" };
                values = new string[] { Asset_Id, Asset_Name, GRIF_general_risk, GRIF_integrity_risk, GRIF_availability_risk, GRIF_confidentiality_risk,
                Fuzzy_Logic_Average_Risk, Fuzzy_Logic_Max_Risk};
            }
            else
            {
                Columns = new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id", "@Threat_Name", "@GRIF_general_risk", "@GRIF_integrity_risk", "@GRIF_availability_risk", "@GRIF_confidentiality_risk",
                 "@Fuzzy_Logic_Average_Risk" , "@Fuzzy_Logic_Max_Risk"};
                values = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name, GRIF_general_risk, GRIF_integrity_risk, GRIF_availability_risk, GRIF_confidentiality_risk,
                Fuzzy_Logic_Average_Risk, Fuzzy_Logic_Max_Risk};

            }
            return new List<string[]> { Columns, values };
        }

        public List<string[]> ParamsForUpdateSQL_query()
        {
            string[] Columns, values;
            if (Threat_Id.Equals(""))
            {
                Columns = new string[] { "@U_Asset_Id", "@U_Asset_Name", "@U_GRIF_general_risk", "@U_GRIF_integrity_risk", "@U_GRIF_availability_risk", "@U_GRIF_confidentiality_risk",
                "@U_Fuzzy_Logic_Average_Risk" , "@U_Fuzzy_Logic_Max_Risk" };
                values = new string[] { Asset_Id, Asset_Name, GRIF_general_risk, GRIF_integrity_risk, GRIF_availability_risk, GRIF_confidentiality_risk,
                Fuzzy_Logic_Average_Risk, Fuzzy_Logic_Max_Risk};
            }
            else
            {
                Columns = new string[] { "@U_Asset_Id", "@U_Asset_Name", "@U_Threat_Id", "@U_Threat_Name", "@U_GRIF_general_risk", "@U_GRIF_integrity_risk", "@U_GRIF_availability_risk",
                "@U_GRIF_confidentiality_risk", "@U_Fuzzy_Logic_Average_Risk" , "@U_Fuzzy_Logic_Max_Risk"};
                values = new string[] { Asset_Id, Asset_Name, Threat_Id, Threat_Name, GRIF_general_risk, GRIF_integrity_risk, GRIF_availability_risk, GRIF_confidentiality_risk,
                Fuzzy_Logic_Average_Risk, Fuzzy_Logic_Max_Risk};

            }
            return new List<string[]> { Columns, values };
        }


    }

}
