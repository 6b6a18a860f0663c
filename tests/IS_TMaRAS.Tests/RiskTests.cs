/*
 * Tests the risk windows' calculations on seeded Asset_Threat and scenario rows: GRIF risks
 * computed when Risk_1_ViewModel opens and again on recalculation, choosing an asset in both risk
 * windows, and the fuzzy risk built from saved settings. It also covers settings defaults and
 * reloading, then calls GRIF_Risk, FuzzyLogicRisk and the settings view model's rule and level
 * helpers directly. Threat and Scenario insert the inputs, and results are read back from the
 * AssetThreatRisks and AssetRisks tables. Numbers are written with comma decimals because
 * DatabaseTest runs everything under ru-RU.
 */
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.Risks;
using IS_TMaRAS.ThreatModeling;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xunit;
using AF = IS_TMaRAS.Risks.FuzzyRiskSettings_ViewModel.AccessorFunction;
using Rule = IS_TMaRAS.Risks.FuzzyRiskSettings_ViewModel.Rule;

namespace IS_TMaRAS.Tests
{
    /// <summary>
    /// The risk jobs of WindowRisk_1, WindowRisk_2 and the fuzzy settings window, then the rules
    /// they rest on.
    /// </summary>
    public class RiskTests : DatabaseTest
    {
        /// <summary>
        /// Fails the test at once if an input row cannot be inserted.
        /// </summary>
        void Insert(string table, List<string[]> p) => Assert.True(Db.InsertRowQuery(table, p[0], p[1]));

        /// <summary>
        /// Inserts one asset-threat row with its criticality as text. Significance defaults to "2"
        /// and the asset to M1.
        /// </summary>
        void Threat(string threatId, string crit, string significance = "2", string asset = "M1") =>
            Insert("Asset_Threat", new Asset_Threat(asset, "Сервер", threatId, "Угроза " + threatId, "Внешний нарушитель", "Нарушение целостности", crit, "0,5", 2, significance).ParamsForInsertSQL_query());

        /// <summary>
        /// The same probability fills both probability arguments, and p + d + 2 is passed as the
        /// scenario's derived value. The fuzzy test relies on p + d as its input.
        /// </summary>
        void Scenario(string threatId, string id, int p, int d, double probability, string asset = "M1") =>
            Insert("Asset_Threat_Vuln_Scenario", new Asset_Threat_VulnScenario(asset, "Сервер", threatId, "Угроза " + threatId, id, "Уязвимость", "Вендор", "Уязвимость", p, d, probability, probability, p + d + 2, 2).ParamsForInsertSQL_query());

        /// <summary>
        /// The bool selects how the table is parsed: true for per-threat rows, false for per-asset
        /// rows.
        /// </summary>
        ObservableCollection<Risk> ThreatRisks() => Risk.ParseFromDataTable(Db.GetTable("AssetThreatRisks"), true);
        ObservableCollection<Risk> AssetRisks() => Risk.ParseFromDataTable(Db.GetTable("AssetRisks"), false);

        /// <summary>
        /// Writes the settings the way SaveSettings does (its MessageBox keeps it from running
        /// here): triangles centred on each level, a..c spread evenly over 0..1.
        /// </summary>
        FuzzyRiskSettings_ViewModel SaveSettings(string threatLvlNumber)
        {
            // A vulnerability variable other than the default is chosen, so the reload test can
            // tell saved settings from defaults.
            var s = new FuzzyRiskSettings_ViewModel { VulnVariable = "Уровень доступа+Сложность", ThreatLvlNumber = threatLvlNumber };
            var all = s.ThreatAccessorFunctions.Concat(s.VulnAccessorFunctions).Concat(s.ValueAccessorFunctions).ToList();
            foreach (var list in new[] { s.ThreatAccessorFunctions, s.VulnAccessorFunctions, s.ValueAccessorFunctions })
                for (int i = 0; i < list.Count; i++)
                {
                    // The levels are spaced evenly. With three levels step is 0.5, so level 0 gets
                    // -0.5, 0, 0.5, level 1 gets 0, 0.5, 1, and level 2 gets 0.5, 1, 1. Under
                    // ru-RU the numbers are written as "0,5".
                    double step = 1.0 / (list.Count - 1);
                    list[i].Param_a = ((i - 1) * step).ToString();
                    list[i].Param_b = (i * step).ToString();
                    list[i].Param_c = (Math.Min(i + 1, list.Count - 1) * step).ToString();
                }
            // One settings row per variable type: threat, vulnerability and value.
            string[] names = { "@Type", "@Variable", "@LvlNumber" };
            Assert.True(Db.InsertRowQuery("FuzzyLogicSettings", names, new[] { "Threat", s.ThreatVariable, s.ThreatLvlNumber }));
            Assert.True(Db.InsertRowQuery("FuzzyLogicSettings", names, new[] { "Vuln", s.VulnVariable, s.VulnLvlNumber }));
            Assert.True(Db.InsertRowQuery("FuzzyLogicSettings", names, new[] { "Value", s.ValueVariable, s.ValueLvlNumber }));
            // Every membership function of the three variables is saved, then every rule the view
            // model generated.
            all.ForEach(af => Insert("FuzzyLogicAccessorFunctions", af.ParamsForInsertSQL_query()));
            foreach (var rule in s.Rules) Insert("FuzzyLogicRules", rule.ParamsForInsertSQL_query());
            return s;
        }

        [Fact]
        public void OpeningRisk1CalculatesThreatAssetAndTotalRisks()
        {
            // GRIF_Risk's example: crit 80 with v 0.5 in two scenarios gives 0.6 * 0.6, a risk of 64.
            Threat("6", "80");
            Scenario("6", "CVE-1", 1, 2, 0.5);
            Scenario("6", "CVE-2", 1, 2, 0.5);

            // Constructing the view model is expected to compute and store the threat and asset
            // risks and the total.
            var vm = new Risk_1_ViewModel();
            Assert.Equal("64", Assert.Single(ThreatRisks()).GRIF_general_risk);
            Assert.Equal("64", Assert.Single(AssetRisks()).GRIF_general_risk);
            Assert.Equal("64%", vm.TotalRisk);

            // Рассчитать: a new threat at 10 (crit 10, v 1) rewrites the asset's single row: 1 - 0.36 * 0.9.
            Threat("7", "10");
            Scenario("7", "CVE-3", 1, 1, 1);
            // Recalculating writes the new threat row and replaces the asset's single row. Here 1
            // - 0.324 = 0.676 is shown as "67,6".
            vm.CalculateRisks();
            Assert.Equal(new[] { "64", "10" }, ThreatRisks().Select(r => r.GRIF_general_risk));
            Assert.Equal("67,6", Assert.Single(AssetRisks()).GRIF_general_risk);
            Assert.Equal("67,6%", vm.TotalRisk);
        }

        [Fact]
        public void ChoosingAnAssetShowsItsRiskAndThreatsInBothWindows()
        {
            // Id 1 is a substring of id 10, whose row is read last: asset 1 must still show its own risk.
            foreach (var (asset, crit) in new[] { ("1", "37"), ("10", "90") })
            {
                Insert("MaterialResources", new MaterialResource("Сервер", asset, "E1", "ПК", 1, 100, 1, 2, "Нет").ParamsForInsertSQL_query());
                Threat("6", crit, asset: asset);
                Scenario("6", "CVE-1", 1, 2, 1, asset);
            }

            var vm1 = new Risk_1_ViewModel();
            // Selects asset "1", so the risks shown must be its own, not those of asset "10".
            vm1.SelectedNode = vm1.Nodes.First(n => n.Id == "1");
            Assert.Equal("37%", vm1.SelectedAssetRisk);
            Assert.Equal("37", Assert.Single(vm1.Risks).GRIF_general_risk);
            // Entry 1 of the selected node's fields holds the asset id.
            Assert.Equal("1", vm1.SelectedNodeField_Values[1].Value);

            var vm2 = new Risk_2_ViewModel();
            vm2.SelectedNode = vm2.Nodes.First(n => n.Id == "1");
            Assert.Equal("37%", vm2.SelectedAssetRisk);
            Assert.Equal("6", Assert.Single(vm2.Risks).Threat_Id);
        }

        [Fact]
        public void FuzzyRisksUseTheSavedSettings()
        {
            // Three threat levels, so criticality gets three triangles like the vulnerability and
            // value variables.
            SaveSettings("3");
            // Crit 75 -> 0.75: Средний 0.5, Высокий 0.5. P+D = 4 -> 4/8 = 0.5: Средний 1.
            // Significance 3 -> 1: Высокий 1. Rules give Средний 0.5 and Высокий 0.5,
            // so (0.5 * 0.66 + 0.5 * 0.99) / 1 = 0.825.
            Threat("6", "75", "3");
            // p = 1 and d = 3 give the P+D of 4 used in the worked example. Probability 0 plays no
            // part here.
            Scenario("6", "CVE-1", 1, 3, 0);

            // Writes one fuzzy risk per scenario and then per asset-threat pair.
            new Risk_2_ViewModel().CalculateFuzzyRisk();
            Assert.Equal("0,825", Db.GetTable("AssetThreatVulnFuzzyLogicRisk").Rows[0]["FuzzyLogicRisk"].ToString());
            var risk = Assert.Single(ThreatRisks());
            // With a single scenario, the average and the maximum are the same 0.825, shown as
            // percents.
            Assert.Equal(new[] { "82,5", "82,5" }, new[] { risk.Fuzzy_Logic_Average_Risk, risk.Fuzzy_Logic_Max_Risk });
        }

        [Fact]
        public void SettingsOpenWithDefaultsWhenNoneAreSaved()
        {
            // With no saved settings, the defaults apply: three levels per variable and 3 × 3 × 3
            // = 27 rules.
            var s = new FuzzyRiskSettings_ViewModel();
            Assert.Equal(new[] { "Критичность", "Вероятность (статистич.)", "Значимость актива" }, new[] { s.ThreatVariable, s.VulnVariable, s.ValueVariable });
            Assert.Equal(new[] { "Низкий", "Средний", "Высокий" }, s.VulnAccessorFunctions.Select(af => af.Term_set));
            Assert.Equal(27, s.Rules.Count);
        }

        [Fact]
        public void SettingsOpenWithWhatWasSaved()
        {
            var saved = SaveSettings("2");
            var s = new FuzzyRiskSettings_ViewModel();
            Assert.Equal(new[] { "2", "Уровень доступа+Сложность" }, new[] { s.ThreatLvlNumber, s.VulnVariable });
            // The a, b, c parameters of every threat level come back exactly as saved.
            Assert.Equal(saved.ThreatAccessorFunctions.Select(af => af.Param_a + af.Param_b + af.Param_c), s.ThreatAccessorFunctions.Select(af => af.Param_a + af.Param_b + af.Param_c));
            Assert.Equal(saved.ValueAccessorFunctions[1].AccessorFunctionTypes, s.ValueAccessorFunctions[1].AccessorFunctionTypes);
            // Two threat levels give 2 × 3 × 3 = 18 rules.
            Assert.Equal(18, s.Rules.Count);
        }

        [Fact]
        public void GrifWorkedExamples()
        {
            // Assets at 20 and 50 give 0.8 * 0.5 = 0.4, a total of 60.
            Insert("AssetRisks", new Risk("A1", "Актив 1", "", "", "20", "", "", "", "", "").ParamsForInsertSQL_query());
            Insert("AssetRisks", new Risk("A2", "Актив 2", "", "", "50", "", "", "", "", "").ParamsForInsertSQL_query());
            // The comparison uses 10 decimal places to absorb floating-point error.
            Assert.Equal(60, GRIF_Risk.Calculate_Total_Risks(), 10);

            // Threats at 10 and 30 give 0.9 * 0.7 = 0.63, an asset risk of 37.
            Insert("AssetThreatRisks", new Risk("A3", "Актив 3", "1", "У1", "10", "", "", "", "", "").ParamsForInsertSQL_query());
            Insert("AssetThreatRisks", new Risk("A3", "Актив 3", "2", "У2", "30", "", "", "", "", "").ParamsForInsertSQL_query());
            // Recomputes asset risks from the threat rows. The asserted value is A3's single asset
            // row.
            GRIF_Risk.CalculateAll_General_AssetRisks();
            Assert.Equal("37", AssetRisks().Single(r => r.Asset_Id == "A3").GRIF_general_risk);
        }

        [Fact]
        public void MembershipFunctionExamples()
        {
            // Triangle 0, 0.5, 1: 0.25 and 0.75 lie halfway up each edge, giving 0.5. The peak
            // gives 1, and points outside 0..1 give 0.
            var tri = new AF("Threat", "Средний", "треугольная", "0", "0,5", "1", "-");
            Assert.Equal(new[] { 0.5, 1, 0.5, 0, 0 }, new[] { 0.25, 0.5, 0.75, 1.5, -1 }.Select(x => FuzzyLogicRisk.ExAccessorFunction(x, tri)));
            var trap = new AF("Threat", "Средний", "трапециевидная", "0", "0,2", "0,6", "1");
            // Trapezoid 0, 0.2, 0.6, 1: 0.1 on the rising edge gives 0.5, 0.4 on the flat top
            // gives 1, and 0.8 on the falling edge gives 0.5. Rounding removes floating-point
            // error.
            Assert.Equal(new[] { 0.5, 1, 0.5 }, new[] { 0.1, 0.4, 0.8 }.Select(x => Math.Round(FuzzyLogicRisk.ExAccessorFunction(x, trap), 10)));
            // An unrecognised shape name gives membership 0.
            Assert.Equal(0, FuzzyLogicRisk.ExAccessorFunction(0.5, new AF("Threat", "Средний", "иная", "0", "0,5", "1", "-")));
            // A rule's strength is the minimum of its memberships: 0.4, 0.8 and 0.6 give 0.4.
            Assert.Equal(0.4, FuzzyLogicRisk.MinOperator(new[] { 0.4, 0.8, 0.6 }));
        }

        [Fact]
        public void RuleBandsFollowTheSummedLevels()
        {
            // Builds the membership function list for n levels of the threat variable.
            ObservableCollection<AF> Levels(string n) => AF.GetAccessorList("Threat", n);
            // Finds the single rule for a threat, variable and value triple and returns its risk
            // term.
            string Band(ObservableCollection<Rule> rules, string t, string v, string val) =>
                rules.Single(r => r.ThreatTermSet == t && r.VariableTermSet == v && r.ValueTermSet == val).RiskTermSet;

            // 3+3+3: seg1 = 2, seg2 = 4, so sums 0..2 are Низкий, 3..4 Средний, 5..6 Высокий.
            var r333 = Rule.GenerateRules(Levels("3"), Levels("3"), Levels("3"));
            // 3 × 3 × 3 = 27 rules, one per combination.
            Assert.Equal(27, r333.Count);
            Assert.Equal(new[] { "Низкий", "Низкий", "Средний", "Средний", "Высокий" }, new[] {
                Band(r333, "Низкий", "Низкий", "Низкий"), Band(r333, "Высокий", "Низкий", "Низкий"), Band(r333, "Высокий", "Средний", "Низкий"),
                Band(r333, "Высокий", "Высокий", "Низкий"), Band(r333, "Высокий", "Высокий", "Средний") });

            // 2+2+3: seg1 = 1, seg2 = 2.
            var r223 = Rule.GenerateRules(Levels("2"), Levels("2"), Levels("3"));
            // 2 × 2 × 3 = 12 rules.
            Assert.Equal(12, r223.Count);
            Assert.Equal(new[] { "Низкий", "Средний", "Высокий" }, new[] {
                Band(r223, "Высокий", "Низкий", "Низкий"), Band(r223, "Высокий", "Высокий", "Низкий"), Band(r223, "Высокий", "Высокий", "Средний") });
        }

        [Fact]
        public void LvlNameAndLvlNumberAreInverse()
        {
            // For 2 to 5 levels, turning each index into a name and back returns the same index.
            foreach (var n in new[] { "2", "3", "4", "5" })
                for (int i = 0; i < int.Parse(n); i++)
                    Assert.Equal(i, AF.LvlNumber(AF.LvlName(i, n), n));
            // Four levels put "Умеренный" between "Низкий" and "Средний".
            Assert.Equal(new[] { "Низкий", "Умеренный", "Средний", "Высокий" }, Enumerable.Range(0, 4).Select(i => AF.LvlName(i, "4")));
            Assert.Equal(new[] { "Ниже среднего", "Выше среднего" }, new[] { AF.LvlName(1, "5"), AF.LvlName(3, "5") });
            // An index beyond the level count, or an unsupported count such as 6, gives an empty
            // name.
            Assert.Equal(new[] { "", "" }, new[] { AF.LvlName(3, "3"), AF.LvlName(0, "6") });
            // A name that does not belong to the level count gives 0.
            Assert.Equal(new[] { 0, 0 }, new[] { AF.LvlNumber("Умеренный", "3"), AF.LvlNumber("Средний", "6") });
        }

        [Fact]
        public void APairWithNoScenariosGetsADashOnInsertAndOnUpdate()
        {
            Threat("6", "80");
            // Runs under both cultures so that the dash does not depend on the decimal separator.
            foreach (var culture in new[] { "ru-RU", "en-US" })
            {
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                // Clearing the table first makes the first run insert and the second run update
                // the same row.
                Db.ClearTableQuery("AssetThreatRisks");
                for (int run = 0; run < 2; run++)
                {
                    new FuzzyLogicRisk().CalculateAll_Fuzzy_AssetThreatRisks();
                    var risk = Assert.Single(ThreatRisks());
                    Assert.Equal(new[] { "-", "-" }, new[] { risk.Fuzzy_Logic_Average_Risk, risk.Fuzzy_Logic_Max_Risk });
                }
            }
        }

        [Fact]
        public void AScenarioThatFiresNoRuleCountsAsNoRisk()
        {
            // No settings saved: no membership function, so no rule fires for the scenario.
            Threat("6", "80");
            Scenario("6", "CVE-1", 1, 2, 0.5);
            new FuzzyLogicRisk().CalculateAll_Fuzzy_AssetThreatRisks();
            // A rule strength of 0 gives a scenario risk of "0", not a dash, since the pair does
            // have a scenario.
            Assert.Equal("0", Db.GetTable("AssetThreatVulnFuzzyLogicRisk").Rows[0]["FuzzyLogicRisk"].ToString());
            var risk = Assert.Single(ThreatRisks());
            Assert.Equal(new[] { "0", "0" }, new[] { risk.Fuzzy_Logic_Average_Risk, risk.Fuzzy_Logic_Max_Risk });
        }
    }
}
