/*
 * Computes a fuzzy-logic risk score for every asset–threat pair and for each vulnerability
 * scenario matched to that pair, using membership functions, variable choices and rules read from
 * a SQLite database. The constructor loads the settings once and sorts the membership functions
 * into threat, vulnerability and value sets. CalculateAll_Fuzzy_AssetThreatRisks then fuzzifies
 * each input, fires rules by taking the minimum membership, combines rules per risk term by the
 * maximum, and defuzzifies to a single number. Per-scenario scores go to a result table that is
 * emptied first, and each pair's average and maximum are written through Risk as an update or an
 * insert.
 */
using IS_TMaRAS.Databases;
using IS_TMaRAS.ThreatModeling;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IS_TMaRAS.Risks
{
    /// <summary>
    /// Holds settings that are loaded once at construction. The calculation reads them through the
    /// properties, so changing a property after construction changes the next run.
    /// </summary>
    class FuzzyLogicRisk
    {

        #region Fields

        /// <summary>
        /// Used both to read settings in the constructor and to read inputs and write results
        /// during the calculation.
        /// </summary>
        SQLLiteDB_Connector dBconnector;

        ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction> threatAccessorFunctions = new ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction>();

        ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction> vulnAccessorFunctions = new ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction>();

        ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction> valueAccessorFunctions = new ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction>();

        ObservableCollection<FuzzyRiskSettings_ViewModel.Rule> rules = new ObservableCollection<FuzzyRiskSettings_ViewModel.Rule>();

        /// <summary>
        /// Name of the input chosen for the threat axis. Its exact text picks a branch in the
        /// calculation, and text that matches no branch leaves the threat input at 0.
        /// </summary>
        string threatVariable = "";

        /// <summary>
        /// Level counts are kept as the text read from the settings table and are not converted to
        /// numbers here.
        /// </summary>
        string threatLvlNumber = "";

        /// <summary>
        /// Its exact text picks how each scenario's vulnerability input is derived; text that
        /// matches no case leaves that input at 0.
        /// </summary>
        string vulnVariable = "";

        string vulnLvlNumber = "";

        /// <summary>
        /// Its exact text picks how the asset's value input is derived; text that matches no case
        /// leaves that input at 0.
        /// </summary>
        string valueVariable = "";

        string valueLvlNumber = "";

        #endregion

        #region Constructors

        public FuzzyLogicRisk()
        {
            // Each settings query reads the FuzzyLogicSettings row whose Type is Threat, Vuln or
            // Value, and takes the first element returned.
            this.DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            this.ThreatLvlNumber = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Threat", "LvlNumber", 100)[0];
            this.VulnLvlNumber = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Vuln", "LvlNumber", 100)[0];
            this.ValueLvlNumber = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Value", "LvlNumber", 100)[0];
            // Fresh collections make sure a new instance starts empty before the functions are
            // sorted into them.
            this.ThreatAccessorFunctions = new ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction>();
            this.VulnAccessorFunctions = new ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction>();
            this.ValueAccessorFunctions = new ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction>();
            foreach (FuzzyRiskSettings_ViewModel.AccessorFunction acFN in FuzzyRiskSettings_ViewModel.AccessorFunction.ParseFromDataTable(DBconnector.GetTable("FuzzyLogicAccessorFunctions")))
            {
                // Each function goes to exactly one set according to its Variable_type. Rows with
                // any other type are dropped and never take part in a calculation.
                switch (acFN.Variable_type)
                {
                    case "Threat": ThreatAccessorFunctions.Add(acFN); break;
                    case "Vuln": VulnAccessorFunctions.Add(acFN); break;
                    case "Value": ValueAccessorFunctions.Add(acFN); break;
                    default: break;
                }
            }
            this.ThreatVariable = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Threat", "Variable", 100)[0];
            this.VulnVariable = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Vuln", "Variable", 100)[0];
            this.ValueVariable = DBconnector.GetRow("FuzzyLogicSettings", "Type", "Value", "Variable", 100)[0];
            // Rules is built after the three sets are filled, so it reflects every function loaded
            // above.
            Rules = FuzzyRiskSettings_ViewModel.Rule.GenerateRules(ThreatAccessorFunctions, VulnAccessorFunctions, ValueAccessorFunctions);
        }
        #endregion

        #region  FuzzyLogicRisk calculation methods

        /// <summary>
        /// Recomputes every pair from scratch. For each asset–threat pair it fuzzifies the threat
        /// and value inputs; for each matching scenario it fuzzifies the vulnerability input, fires
        /// rules, defuzzifies and writes a row. It then stores the pair's average and maximum in
        /// percent.
        /// </summary>
        public void CalculateAll_Fuzzy_AssetThreatRisks()
        {
            // Emptying the per-scenario table first keeps a repeated run from adding a second copy
            // of every row.
            DBconnector.ClearTableQuery("AssetThreatVulnFuzzyLogicRisk");
            ObservableCollection<Asset_Threat> asset_Threats = Asset_Threat.ParseFromDataTable(DBconnector.GetTable("Asset_Threat"));
            // All scenarios are loaded once and are filtered per pair below by Asset_Id and
            // Threat_Id.
            ObservableCollection<Asset_Threat_VulnScenario> Vulns = Asset_Threat_VulnScenario.ParseFromDataTable(DBconnector.GetTable("Asset_Threat_Vuln_Scenario"));

            foreach (Asset_Threat at in asset_Threats)
            {
                // These accumulators reset for each pair; counter stays 0 when no scenario matches
                // the pair.
                double risksSum = 0;
                int counter = 0;
                double max_Risk = 0.0;

                //Вычисляем мат ожидание актива
                double threatExpectation = 0.0;
                switch (ThreatVariable)
                {
                    case "Критичность":
                        {
                            // Criticality is scaled by 100, so a Crit_lvl of 50 gives 0.5.
                            // double.Parse throws on text that is not a number, unlike the
                            // TryParse branch below, which falls back to 0.
                            threatExpectation = double.Parse(at.Crit_lvl) / 100;
                            break;
                        }
                    case "Вероятность угрозы":
                        {
                            if (!double.TryParse(at.Probability, out threatExpectation))
                            {
                                threatExpectation = 0;
                            }
                            break;
                        }
                }

                //Вычисляем значимость
                double value = 0.0;
                switch (ValueVariable)
                {
                    case "Значимость актива":
                        {
                            // Significance is scaled by 3, so a significance of 2 gives about
                            // 0.667.
                            value = double.Parse(at.Significance) / 3;
                            break;
                        }
                }

                //работа с  функциями принадлежности 
                Dictionary<string, double> threatAcResult = new Dictionary<string, double>();
                // Threat and value memberships do not depend on the scenario, so they are computed
                // once per pair. A Term_set repeated within one set makes Dictionary.Add throw.
                Dictionary<string, double> valAcResult = new Dictionary<string, double>();
                foreach (FuzzyRiskSettings_ViewModel.AccessorFunction acFN in ThreatAccessorFunctions)
                {
                    threatAcResult.Add(acFN.Term_set, ExAccessorFunction(threatExpectation, acFN));
                }
                foreach (FuzzyRiskSettings_ViewModel.AccessorFunction acFN in ValueAccessorFunctions)
                {
                    valAcResult.Add(acFN.Term_set, ExAccessorFunction(value, acFN));
                }

                //цикл по уязвимостям, угрозам и активам 
                foreach (Asset_Threat_VulnScenario vuln in Vulns)
                {
                    // The scenario's input is computed before the pair check, so this runs for
                    // every scenario on every pair.
                    double probability = 0.0;
                    switch (VulnVariable)
                    {
                        case "Вероятность (статистич.)":
                            {
                                probability = vuln.Statistic_Probability;
                                break;
                            }
                        case "Вероятность (параметрич.)":
                            {
                                probability = vuln.Parameterized_Probability;
                                break;
                            }
                        case "Уровень доступа+Сложность":
                            {
                                // The two parameters are summed and scaled by 8, so P 3 and D 2
                                // give 0.625.
                                probability = (vuln.P_parameter + vuln.D_parameter) / 8.0;
                                break;
                            }
                    }

                    // Only scenarios of this same asset and threat contribute to the pair's scores
                    // and rows.
                    if (at.Asset_Id == vuln.Asset_Id && at.Threat_Id == vuln.Threat_Id)
                    {
                        //работа с  функциями принадлежности
                        Dictionary<string, double> vulnAcResult = new Dictionary<string, double>();
                        foreach (FuzzyRiskSettings_ViewModel.AccessorFunction acFN in VulnAccessorFunctions)
                        {
                            vulnAcResult.Add(acFN.Term_set, ExAccessorFunction(probability, acFN));
                        }

                        //TermSet risk
                        Dictionary<FuzzyRiskSettings_ViewModel.Rule, double> riskTermSet = new Dictionary<FuzzyRiskSettings_ViewModel.Rule, double>();
                        // Every combination of one threat, one vulnerability and one value term
                        // whose three memberships are all nonzero fires a rule. Its row is looked
                        // up in FuzzyLogicRules by the three term names and the first match is
                        // used. Its strength is the smallest of the three memberships, so 0.4, 0.7
                        // and 1 give 0.4.
                        foreach (string key1 in threatAcResult.Keys)
                        {
                            foreach (string key2 in vulnAcResult.Keys)
                            {
                                foreach (string key3 in valAcResult.Keys)
                                {
                                    if (threatAcResult[key1] != 0 && vulnAcResult[key2] != 0 && valAcResult[key3] != 0)
                                        riskTermSet.Add(FuzzyRiskSettings_ViewModel.Rule.ParseFromDataTable(
                                        DBconnector.GetRows("FuzzyLogicRules",
                            new string[] { "@ThreatTermSet", "@VulnTermSet", "@ValueTermSet" },
                            new string[] { key1, key2, key3 }))[0]
                                        , MinOperator(new double[] { threatAcResult[key1], vulnAcResult[key2], valAcResult[key3] }));
                                }
                            }
                        }

                        //Attribution of terms
                        List<double> low = new List<double>();
                        List<double> medium = new List<double>();
                        List<double> high = new List<double>();
                        // Fired strengths are grouped by the rule's output term; output terms
                        // other than the three named here are ignored.
                        foreach (FuzzyRiskSettings_ViewModel.Rule rule in riskTermSet.Keys)
                        {
                            switch (rule.RiskTermSet)
                            {
                                case "Низкий": low.Add(riskTermSet[rule]); break;
                                case "Средний": medium.Add(riskTermSet[rule]); break;
                                case "Высокий": high.Add(riskTermSet[rule]); break;
                            }
                        }

                        //Defuzzication helper 
                        double lowMax = MaxOperator(low.ToArray());
                        // Each output term takes the strongest rule that fired for it, and a term
                        // with no fired rule gets 0 from MaxOperator. The maxima then weight fixed
                        // centres 0.33, 0.66 and 0.99: low 0.2, medium 0.5 and high 0 give (0.066
                        // + 0.33) / 0.7 ≈ 0.5657.
                        double mediumMax = MaxOperator(medium.ToArray());
                        double highMax = MaxOperator(high.ToArray());

                        //Defuzzication
                        // When no rule fires all three maxima are 0, and the risk is 0 rather than 0/0.
                        double risk = (lowMax + mediumMax + highMax) == 0 ? 0 : ((lowMax * 0.33) + (mediumMax * 0.66) + (highMax * 0.99)) / (lowMax + mediumMax + highMax);

                        //Запись в таблицу
                        DBconnector.InsertRowQuery("AssetThreatVulnFuzzyLogicRisk",
                            new string[] { "@Asset_Id", "@Asset_Name", "@Threat_Id", "@Threat_Name", "@Id_tactic_numValue", "@NameValue", "@Vendor_techniqueValue", "@FuzzyLogicRisk" },
                            new string[] { at.Asset_Id, at.Asset_Name, at.Threat_Id, at.Threat_Name, vuln.Id_tactic_numValue, vuln.NameValue, vuln.Vendor_techniqueValue, Math.Round(risk, 4).ToString() });

                        // The maximum and the sum use the value rounded to four places, which is
                        // the same value written to the scenario row, so the pair's figures agree
                        // with the stored rows.
                        if (max_Risk < Math.Round(risk, 4))
                        {
                            max_Risk = Math.Round(risk, 4);
                        }

                        risksSum += Math.Round(risk, 4);
                        counter++;
                    }
                }
                
                // Both branches below build the same figures scaled to percent (0.5657 becomes
                // 56.57). They differ only in the call that ThereIsRisk selects: UpdateFuzzyRisks
                // or InsertRisk.
                Risk r = new Risk(at.Asset_Id, at.Asset_Name, at.Threat_Id, at.Threat_Name);

                if (r.ThereIsRisk(DBconnector, true))
                {
                    // With counter at 0 the double division is 0.0 / 0, which gives NaN. The check
                    // below then replaces both figures, so the maximum's 0 is not shown for such a
                    // pair.
                    r.Fuzzy_Logic_Average_Risk = Math.Round((risksSum / counter) * 100, 4).ToString();
                    r.Fuzzy_Logic_Max_Risk = Math.Round((max_Risk * 100), 4).ToString();
                    // A NaN average, whatever the culture's text for it, marks a pair with no
                    // scenarios, and it is shown as "-".
                    if (double.IsNaN(risksSum / counter))
                    {
                        r.Fuzzy_Logic_Average_Risk = "-";
                        r.Fuzzy_Logic_Max_Risk = "-";
                    }
                    r.UpdateFuzzyRisks(DBconnector, true);
                }
                else
                {
                    r.Fuzzy_Logic_Average_Risk = Math.Round((risksSum / counter) * 100, 4).ToString();
                    r.Fuzzy_Logic_Max_Risk = Math.Round((max_Risk * 100), 4).ToString();
                    if (double.IsNaN(risksSum / counter))
                    {
                        r.Fuzzy_Logic_Average_Risk = "-";
                        r.Fuzzy_Logic_Max_Risk = "-";
                    }
                    r.InsertRisk(DBconnector, true);
                }
            }
        }

        #endregion

        #region Непонятные методы

        /// <summary>
        /// Fuzzy AND: returns the smallest value, capped at 1 because the search starts from 1, and
        /// an empty array returns 1. For 0.4, 0.7 and 1 it returns 0.4.
        /// </summary>
        public static double MinOperator(double[] values)
        {
            double result = 1;
            for (int i = 0; i < values.Length; i++)
            {
                if (result > values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Fuzzy OR: returns the largest value, floored at 0 because the search starts from 0. An
        /// empty array returns 0, which the defuzzification relies on for terms with no fired rule.
        /// </summary>
        public static double MaxOperator(double[] values)
        {
            double result = 0;
            for (int i = 0; i < values.Length; i++)
            {
                if (result < values[i])
                {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Evaluates a membership function chosen by an exact match on its type text: triangular
        /// (треугольная) or trapezoidal (трапециевидная). Any other type gives 0, so its term never
        /// fires a rule. The parameters are parsed from text with double.Parse on every call.
        /// </summary>
        public static double ExAccessorFunction(double x, FuzzyRiskSettings_ViewModel.AccessorFunction af)
        {
            if (af.AccessorFunctionType.Equals("треугольная"))
            {
                double a = double.Parse(af.Param_a);
                double b = double.Parse(af.Param_b);
                double c = double.Parse(af.Param_c);
                // Triangle with a=0, b=0.5 and c=1: x 0.25 gives 0.5 on the rising edge, x 0.8
                // gives 0.4 on the falling edge, and x above c falls through to 0. When x equals
                // b, the rising branch is taken and returns 1.
                if (x < a)
                {
                    return 0;
                }
                else if (a <= x && x <= b)
                {
                    return (x - a) / (b - a);
                }
                else if (b <= x && x <= c)
                {
                    return (c - x) / (c - b);
                }
            }
            if (af.AccessorFunctionType.Equals("трапециевидная"))
            {
                double a = double.Parse(af.Param_a);
                double b = double.Parse(af.Param_b);
                double c = double.Parse(af.Param_c);
                double d = double.Parse(af.Param_d);
                // Trapezoid with a=0, b=0.2, c=0.6 and d=1: membership is 1 on the plateau from b
                // to c, x 0.8 gives (1 − 0.8) / 0.4 = 0.5, and x beyond d falls through to 0.
                if (x < a)
                {
                    return 0;
                }
                else if (a <= x && x <= b)
                {
                    return (x - a) / (b - a);
                }
                else if (b <= x && x <= c)
                {
                    return 1;
                }
                else if (c <= x && x <= d)
                {
                    return (d - x) / (d - c);
                }
            }
            return 0;
        }

        //Methods for AccessorFunctions
        public static double TriangularFunction(double x, FuzzyRiskSettings_ViewModel.AccessorFunction af)
        {
            // Uses the same triangle as the first branch of ExAccessorFunction, but without
            // checking the type; x above c returns 0.
            double a = double.Parse(af.Param_a);
            double b = double.Parse(af.Param_b);
            double c = double.Parse(af.Param_c);
            if (x < a)
            {
                return 0;
            }
            else if (a <= x && x <= b)
            {
                return (x - a) / (b - a);
            }
            else if (b <= x && x <= c)
            {
                return (c - x) / (c - b);
            }
            return 0;
        }

        public static double TrapezoidFunction(double x, FuzzyRiskSettings_ViewModel.AccessorFunction af)
        {
            // Uses the same trapezoid as the second branch of ExAccessorFunction, but without
            // checking the type; x beyond d returns 0.
            double a = double.Parse(af.Param_a);
            double b = double.Parse(af.Param_b);
            double c = double.Parse(af.Param_c);
            double d = double.Parse(af.Param_d);
            if (x < a)
            {
                return 0;
            }
            else if (a <= x && x <= b)
            {
                return (x - a) / (b - a);
            }
            else if (b <= x && x <= c)
            {
                return 1;
            }
            else if (c <= x && x <= d)
            {
                return (d - x) / (d - c);
            }
            return 0;
        }

        #endregion

        #region Encapsulated fields

        public ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction> ThreatAccessorFunctions
        {
            get
            {
                return threatAccessorFunctions;
            }

            set
            {
                threatAccessorFunctions = value;
            }
        }

        public ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction> VulnAccessorFunctions
        {
            get
            {
                return vulnAccessorFunctions;
            }

            set
            {
                vulnAccessorFunctions = value;
            }
        }

        public ObservableCollection<FuzzyRiskSettings_ViewModel.AccessorFunction> ValueAccessorFunctions
        {
            get
            {
                return valueAccessorFunctions;
            }

            set
            {
                valueAccessorFunctions = value;
            }
        }

        /// <summary>
        /// Setting this after construction changes which branch the next calculation takes for the
        /// threat input.
        /// </summary>
        public string ThreatVariable
        {
            get
            {
                return threatVariable;
            }

            set
            {
                threatVariable = value;
            }
        }

        public string ThreatLvlNumber
        {
            get
            {
                return threatLvlNumber;
            }

            set
            {
                threatLvlNumber = value;
            }
        }

        public string VulnVariable
        {
            get
            {
                return vulnVariable;
            }

            set
            {
                vulnVariable = value;
            }
        }

        public string VulnLvlNumber
        {
            get
            {
                return vulnLvlNumber;
            }

            set
            {
                vulnLvlNumber = value;
            }
        }

        public string ValueVariable
        {
            get
            {
                return valueVariable;
            }

            set
            {
                valueVariable = value;
            }
        }

        public string ValueLvlNumber
        {
            get
            {
                return valueLvlNumber;
            }

            set
            {
                valueLvlNumber = value;
            }
        }

        /// <summary>
        /// Replacing the connector redirects the input reads and result writes of the next
        /// calculation; settings already loaded in the constructor stay as they are.
        /// </summary>
        public SQLLiteDB_Connector DBconnector
        {
            get
            {
                return dBconnector;
            }

            set
            {
                dBconnector = value;
            }
        }

        /// <summary>
        /// Combinations generated in the constructor. The calculation looks its rules up in the
        /// FuzzyLogicRules table instead of reading this collection.
        /// </summary>
        public ObservableCollection<FuzzyRiskSettings_ViewModel.Rule> Rules
        {
            get
            {
                return rules;
            }

            set
            {
                rules = value;
            }
        }

        #endregion
    }
}
