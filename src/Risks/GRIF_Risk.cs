/*
 * Computes GRIF general risk percentages at three levels and stores them in the SQLite database.
 * The first level is each asset-threat pair, built from its vulnerability scenarios. The second is
 * each asset, built from its asset-threat risks, and the third is one total, built from the asset
 * risks. Each level combines independent risks as one minus the product of their complements, so
 * every value read back must parse as a number. The levels must run in order:
 * CalculateAll_General_AssetThreatRisks fills AssetThreatRisks, CalculateAll_General_AssetRisks
 * reads that table to fill AssetRisks, and Calculate_Total_Risks reads AssetRisks. Every static
 * method opens its own connector to FSTEC_Database.db, and the two WereCalculated checks report
 * whether a table's GRIF_general_risk column is filled.
 */
using IS_TMaRAS.Databases;
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.ThreatModeling;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace IS_TMaRAS.Risks
{
    class GRIF_Risk
    {
        private SQLLiteDB_Connector dBconnector;
        private ObservableCollection<Asset_Threat> asset_Threats = new ObservableCollection<Asset_Threat>();
        private ObservableCollection<Asset_Threat_VulnScenario> asset_Threat_VulnScenarios = new ObservableCollection<Asset_Threat_VulnScenario>();

        public SQLLiteDB_Connector DBconnector { get => dBconnector; set => dBconnector = value; }
        public ObservableCollection<Asset_Threat> Asset_Threats { get => asset_Threats; set => asset_Threats = value; }
        public ObservableCollection<Asset_Threat_VulnScenario> Asset_Threat_VulnScenarios { get => asset_Threat_VulnScenarios; set => asset_Threat_VulnScenarios = value; }

        public GRIF_Risk() { }

        /// <summary>
        /// Combines every AssetRisks row as (1 - Π(1 - r/100)) * 100, rounded to 4 decimals. For
        /// example, assets at 20 and 50 give 0.8 * 0.5 = 0.4, so the total is 60. With no rows the
        /// product stays 1 and the result is 0.
        /// </summary>
        public static double Calculate_Total_Risks()
        {
            var DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            var Risks = Risk.ParseFromDataTable(DBconnector.GetTable("AssetRisks"), false);
            double total_risk = 1;
            foreach (var Risk in Risks)
            {
                total_risk = total_risk * (1- double.Parse(Risk.GRIF_general_risk) / 100);
            }
            total_risk = (1 - total_risk) * 100;
            return Math.Round(total_risk,4);
        }

        public static void CalculateAll_General_AssetRisks()
        {
            var DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            var Risks = Risk.ParseFromDataTable(DBconnector.GetTable("AssetThreatRisks"),true);
            // AssetRisks holds, for each Asset_Id, the running product of (1 - r/100) over that
            // asset's threat risks. AssetNames keeps the name from the first row seen for that id.
            Dictionary<string, double> AssetRisks = new Dictionary<string, double>();
            Dictionary<string, string> AssetNames = new Dictionary<string, string>();
            foreach (var Risk in Risks)
            {
                if (!AssetRisks.ContainsKey(Risk.Asset_Id))
                {
                    AssetRisks.Add(Risk.Asset_Id, 1 - (double.Parse(Risk.GRIF_general_risk) / 100));
                    AssetNames.Add(Risk.Asset_Id,Risk.Asset_Name);
                }
                else
                {
                    AssetRisks[Risk.Asset_Id] = AssetRisks[Risk.Asset_Id] * (1 - (double.Parse(Risk.GRIF_general_risk) / 100));
                };
            }
            // For example, threat risks of 10 and 20 give 0.9 * 0.8 = 0.72, so 1 - 0.72 = 0.28 and
            // 28 is stored. An existing AssetRisks row gets only its GRIF_general_risk updated;
            // otherwise a new row is inserted with the other risk fields empty.
            foreach (var Id in AssetRisks.Keys)
            {
                // Rounded to 5 decimals, and again to 3 after scaling, so the stored percentage
                // keeps at most 3 decimals and no floating-point noise.
                var Risk_ = Math.Round(1 - AssetRisks[Id],5);
                var Constructed_Risk = new Risk(Id, AssetNames[Id]);
                if (Constructed_Risk.ThereIsRisk(DBconnector, false))
                {
                    Constructed_Risk.GRIF_general_risk = Math.Round(Risk_ * 100, 3).ToString();
                    Constructed_Risk.UpdateGeneralGRIFRisk(DBconnector, false);
                }
                else
                {
                    Constructed_Risk.GRIF_general_risk = Math.Round(Risk_ * 100, 3).ToString();
                    Constructed_Risk.InsertRisk(DBconnector, false);
                }
            }

        }

        /// <summary>
        /// ParameterizedProbability selects which scenario probability is used. Each asset-threat
        /// pair scans the whole scenario list, so the work grows with pairs times scenarios.
        /// </summary>
        public static void CalculateAll_General_AssetThreatRisks(bool ParameterizedProbability = true)
        {
            var DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            var Asset_Threats = Asset_Threat.ParseFromDataTable(DBconnector.GetTable("Asset_Threat"));
            var Asset_Threat_VulnScenarios = Asset_Threat_VulnScenario.ParseFromDataTable(DBconnector.GetTable("Asset_Threat_Vuln_Scenario"));

            foreach (var Asset_Threat in Asset_Threats)
            {
                double bufer_risk = 1;
                foreach (var Asset_Threat_VulnScenario in Asset_Threat_VulnScenarios)
                {
                    // Each scenario matching both Asset_Id and Threat_Id contributes a factor of 1
                    // - crit/100 * p. For example, Crit_lvl 50 with p 0.4 and 0.2 gives 0.8 * 0.9
                    // = 0.72, so the risk is 0.28 and 28 is stored. A pair with no matching
                    // scenarios keeps 1 and gets 0.
                    if ((Asset_Threat.Asset_Id == Asset_Threat_VulnScenario.Asset_Id) && (Asset_Threat.Threat_Id == Asset_Threat_VulnScenario.Threat_Id))
                    {
                        double v = ParameterizedProbability ? Asset_Threat_VulnScenario.Parameterized_Probability : Asset_Threat_VulnScenario.Statistic_Probability;
                        bufer_risk = bufer_risk * (1 - ((double.Parse(Asset_Threat.Crit_lvl) / 100) *  v));
                    }
                }
                // Rounded to 4 decimals, and again to 2 after scaling, so the stored percentage
                // keeps at most 2 decimals and no floating-point noise.
                var risk = 1 - Math.Round(bufer_risk, 4);
                //Если там уже были расчеты то обновляем
                var Constructed_Risk = new Risk(Asset_Threat.Asset_Id, Asset_Threat.Asset_Name, Asset_Threat.Threat_Id, Asset_Threat.Threat_Name);
                // An existing row for this pair has only GRIF_general_risk updated; otherwise a
                // full row is inserted with the remaining risk fields empty.
                if (Constructed_Risk.ThereIsRisk(DBconnector, true))
                {
                    Constructed_Risk.GRIF_general_risk = Math.Round(risk * 100, 2).ToString();
                    Constructed_Risk.UpdateGeneralGRIFRisk(DBconnector, true);
                }
                else
                {
                    Constructed_Risk.GRIF_general_risk = Math.Round(risk * 100, 2).ToString();
                    Constructed_Risk.InsertRisk(DBconnector, true);
                }
            }
        }

        /// <summary>
        /// Returns -1 when the column query gives no values, 0 when any value is empty (a row whose
        /// risk is not yet computed), and 1 when all are filled. Risk_1_ViewModel recomputes on
        /// anything but 1.
        /// </summary>
        public static int General_AssetThreatRisks_WereCalculated()
        {
            var DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            var CalculatedColumn = DBconnector.GetColumn("AssetThreatRisks", "GRIF_general_risk", "", "GRIF_general_risk");
            if (CalculatedColumn.Count == 0)
            {
                return -1;
            }
            else
            {
                foreach (var Value in CalculatedColumn)
                {
                    if (Value.Equals(""))
                    {
                        return 0;
                    }
                }
                return 1;
            }
        }

        /// <summary>
        /// Same three-state check, applied to the AssetRisks table.
        /// </summary>
        public static int General_AssetRisks_WereCalculated()
        {
            var DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            var CalculatedColumn = DBconnector.GetColumn("AssetRisks", "GRIF_general_risk", "", "GRIF_general_risk");
            if (CalculatedColumn.Count == 0)
            {
                return -1;
            }
            else
            {
                foreach (var Value in CalculatedColumn)
                {
                    if (Value.Equals(""))
                    {
                        return 0;
                    }
                }
                return 1;
            }
        }
    }
}
