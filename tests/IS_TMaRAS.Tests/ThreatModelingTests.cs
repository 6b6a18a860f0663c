/*
 * Tests the threat-modelling view model and its forms against a seeded database: one asset M1 and
 * catalogue threats 6 and 7. The helpers write the threat rows that AddThreat() and UpdateThreat()
 * would write, then call the view model's reload and delete methods. Vulnerability and scenario
 * rows go through the real Save() of AddVulnerability_ViewModel. The asserts check both the
 * in-memory collections and the rows read back by column.
 */
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.ThreatModeling;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace IS_TMaRAS.Tests
{
    /// <summary>
    /// Jobs of the threat model on the asset M1 with the catalogue threats 6 and 7. AddThreat() and
    /// UpdateThreat() show MessageBox: their row goes through the params and connector calls they make.
    /// </summary>
    public class ThreatModelingTests : DatabaseTest
    {
        /// <summary>
        /// Both catalogue threats list this intruder, and every threat row the helpers write uses
        /// it, so form choices and stored rows can be compared as equal strings.
        /// </summary>
        const string Internal = "Внутренний нарушитель со средним потенциалом";

        /// <summary>
        /// ParamsForInsertSQL_query returns parameter names first and values second, so q[0] and
        /// q[1] feed InsertRowQuery directly.
        /// </summary>
        void Insert(string table, List<string[]> q) => Assert.True(Db.InsertRowQuery(table, q[0], q[1]));

        ThreatModeling_ViewModel Open()
        {
            // Seeding must come before the view model is built, because the tests read the asset
            // from vm.Nodes[0] right after construction.
            Insert("MaterialResources", new MaterialResource("Сервер", "M1", "E1", "ПК", 1, 100, 1, 2, "Нет").ParamsForInsertSQL_query());
            // Each intruder list ends with "; ", yet test 76 expects exactly two intruders, so the
            // form does not offer an empty trailing entry.
            foreach (int id in new[] { 6, 7 })
                Insert("ThreatsList", new IS_Threat(id, "Угроза " + id, "Описание", "Внешний нарушитель с низким потенциалом; " + Internal + "; ", "Сервер", 1, 0, 1).ParamsForInsertSQL_query());
            return new ThreatModeling_ViewModel();
        }

        // Актив выбран, угрозы добавлены (частота 3), выбрана последняя
        ThreatModeling_ViewModel WithThreats(params string[] ids)
        {
            // The order of ids sets the order of Asset_Threats, so WithThreats("7", "6") leaves
            // threat 6 last and selected.
            var vm = Open();
            vm.SelectedNode = vm.Nodes[0];
            foreach (string id in ids)
                Insert("Asset_Threat", new Asset_Threat("M1", "Сервер", id, "Угроза " + id, Internal, "Нарушение доступности", "80", "0,5", 3, "0").ParamsForInsertSQL_query());
            vm.UpdateSelectedAsset_Threats();
            vm.Selected_Asset_Threat = vm.Asset_Threats.Last();
            return vm;
        }

        // Строка угрозы из полей формы, как её пишут AddThreat()/UpdateThreat()
        static Asset_Threat FromFields(AddThreat_ViewModel a, int significance) => new Asset_Threat("M1", "Сервер", a.Threat_Id, a.Threat_Name,
            string.Join("; ", a.Intruders), string.Join("; ", a.Consequences), a.Crit_lvl, a.Probability, int.Parse(a.Frequency), significance.ToString());

        /// <summary>
        /// Save returns null on success or an error message; adding=false rewrites the selected
        /// vulnerability or scenario instead of adding one.
        /// </summary>
        static string Save(ThreatModeling_ViewModel vm, string kind, string id, int p, int d, int count, bool adding = true) =>
            new AddVulnerability_ViewModel(vm.SelectedNode, vm.Selected_Asset_Threat.Frequency, vm.Selected_Asset_Threat, vm, adding)
            { Vuln_or_Scenario = kind, Id_tactic_numValue = id, NameValue = "Имя", P_parameter = p.ToString(), D_parameter = d.ToString(), Realization_count = count.ToString() }.Save();

        /// <summary>
        /// Empty filter arrays read the column from every row of the table.
        /// </summary>
        List<string> Column(string table, string column) => Db.GetColumn(table, new string[0], new string[0], column);

        [Fact]
        public void ChoosingAnAssetMakesItsSignificanceRowOnceAndReadsItsThreats()
        {
            // A row for another asset, M10, already exists, so the check below shows that choosing
            // M1 still creates its own row.
            Db.InsertRowQuery("Asset_Significance", new[] { "@Asset_Id", "@Asset_Name", "@Significance" }, new[] { "M10", "Стол", "3" });
            Insert("Asset_Threat", new Asset_Threat("M1", "Сервер", "6", "Угроза 6", "", "", "80", "0,5", 3, "0").ParamsForInsertSQL_query());
            Insert("Asset_Threat", new Asset_Threat("M10", "Стол", "6", "Угроза 6", "", "", "80", "0,5", 3, "3").ParamsForInsertSQL_query());
            var vm = Open();
            vm.Significance = 2; // осталась от прежнего актива

            // Selecting the same node twice must still leave exactly one significance row for M1.
            vm.SelectedNode = vm.Nodes[0];
            vm.SelectedNode = vm.Nodes[0];

            // Significance 2 was left over from before, but it resets to the new row's 0.
            Assert.Equal(0, vm.Significance);
            Assert.Equal(new List<string> { "0" }, Db.GetColumn("Asset_Significance", new[] { "@Id" }, new[] { "M1" }, "Significance"));
            // Only M1's threat is loaded, even though M10 has a row for the same threat 6.
            Assert.Equal("M1", Assert.Single(vm.Asset_Threats).Asset_Id);
        }

        [Fact]
        public void AddingAThreatFindsItInTheCatalogueAndRefusesItTwice()
        {
            var vm = Open();
            vm.SelectedNode = vm.Nodes[0];
            vm.Significance = 2;
            // The form takes the current significance 2, which appears as the last value of the
            // stored row.
            var a = new AddThreat_ViewModel(vm.SelectedNode, vm.Significance) { Threat_Id = "6" };

            Assert.True(a.FindThreat());
            Assert.Equal(new[] { "Внешний нарушитель с низким потенциалом", Internal }, a.PossibleIntruders);
            // The catalogue row for threat 6 offers two consequences, confidentiality and
            // availability, in that order.
            Assert.Equal(new[] { "Нарушение конфиденциальности", "Нарушение доступности" }, a.PossibleConsequences);
            a.SelectedPossibleIntruder = Internal;
            a.AddIntruder();
            // The second AddIntruder adds nothing: the stored row holds the intruder only once.
            a.AddIntruder();
            a.SelectedPossibleConsequence = "Нарушение доступности";
            a.AddConsequence();
            a.Crit_lvl = "80"; a.Probability = "0,5"; a.Frequency = "4";
            Assert.Null(a.CheckFields());
            Insert("Asset_Threat", FromFields(a, vm.Significance).ParamsForInsertSQL_query());

            vm.UpdateSelectedAsset_Threats();
            Assert.Equal(new[] { "M1", "Сервер", "6", "Угроза 6", Internal, "Нарушение доступности", "80", "0,5", "4", "2" }, Assert.Single(vm.Asset_Threats).ParamsForInsertSQL_query()[1]);
            // Once the row exists, the same form refuses to add the same threat again.
            Assert.Equal("Угроза уже добавлена для актива", a.CheckFields());
        }

        [Fact]
        public void ChangingAThreatRewritesItsRowAndKeepsItSelected()
        {
            var vm = WithThreats("6", "7");
            // Opening the form on an existing threat fills its lists from that row.
            var e = new AddThreat_ViewModel(vm.SelectedNode, vm.Significance, vm.Selected_Asset_Threat);
            Assert.Equal(new[] { Internal }, e.Intruders);
            e.SelectedPossibleConsequence = "Нарушение конфиденциальности";
            // The new consequence is appended after the stored availability consequence, with the
            // "; " separator.
            e.AddConsequence();
            e.Crit_lvl = "90";
            Assert.Null(e.CheckFields());
            // The old insert values locate the row to update.
            var old = vm.Selected_Asset_Threat.ParamsForInsertSQL_query();
            var upd = FromFields(e, vm.Significance).ParamsForUpdateSQL_query();
            Assert.True(Db.UpdateQuery("Asset_Threat", old[0], old[1], upd[0], upd[1]));

            vm.UpdateSelectedAsset_Threats();
            // After the reload, the selected threat is the new object at index 1, not the stale
            // one.
            Assert.Same(vm.Asset_Threats[1], vm.Selected_Asset_Threat);
            Assert.Equal(new[] { "7", "Нарушение доступности; Нарушение конфиденциальности", "90" }, new[] { vm.Selected_Asset_Threat.Threat_Id, vm.Selected_Asset_Threat.Consequences, vm.Selected_Asset_Threat.Crit_lvl });
            // Threat 6 keeps 80 and only the edited threat 7 gets 90.
            Assert.Equal(new List<string> { "80", "90" }, Column("Asset_Threat", "Crit_lvl"));
        }

        [Fact]
        public void DeletingAThreatDeletesItsScenariosOnly()
        {
            var vm = WithThreats("7", "6");
            // CVE-6 belongs to threat 6, which is selected first, and CVE-7 to threat 7.
            Save(vm, "Уязвимость", "CVE-6", 1, 1, 1);
            vm.Selected_Asset_Threat = vm.Asset_Threats[0];
            Save(vm, "Уязвимость", "CVE-7", 1, 1, 1);
            vm.Selected_Asset_Threat = vm.Asset_Threats[1];
            // как привязка SelectedItem таблицы: убранная из списка угроза больше не выбрана
            vm.Asset_Threats.CollectionChanged += (s, ev) => vm.Selected_Asset_Threat = null;

            // Deleting threat 6 must also remove CVE-6 while leaving threat 7 and CVE-7.
            Assert.True(vm.DeleteThreat());

            Assert.Equal("7", Assert.Single(vm.Asset_Threats).Threat_Id);
            Assert.Equal(new List<string> { "7" }, Column("Asset_Threat", "Threat_Id"));
            Assert.Equal(new List<string> { "CVE-7" }, Column("Asset_Threat_Vuln_Scenario", "Id_tactic_numValue"));
        }

        [Fact]
        public void AddingAVulnerabilityOrScenarioComputesProbabilitiesAndDangerLevel()
        {
            var vm = WithThreats("6");
            // Frequency is 3 and the count is 1, so the statistical probability is 1/3.
            Assert.Null(Save(vm, "Уязвимость", "X-1", 1, 2, 1));
            // A scenario may reuse the id X-1 of a vulnerability; only the same kind with the same
            // id is refused next.
            Assert.Null(Save(vm, "Сценарий", "X-1", 3, 2, 3));
            Assert.Equal("Уязвимость или сценарий уже добавлены для угрозы", Save(vm, "Сценарий", "X-1", 0, 0, 0));
            // The count may not exceed the threat's frequency of 3.
            Assert.Equal("Введите число реализаций угрозы от 0 до 3", Save(vm, "Сценарий", "X-2", 0, 0, 4));

            var rows = vm.Selected_Asset_Threat.VulnScenarios.Select(r => new[] { r.Vuln_or_Scenario, r.Statistic_Probability.ToString(), r.Parameterized_Probability.ToString(), r.Danger_lvl.ToString() });
            // Count/frequency gives 1/3 and 3/3. P+D sums of 3 and 5 split the parameterized
            // probability 0.3 and 0.7, and at significance 0 the danger levels are 3 and 5.
            Assert.Equal(new[] { new[] { "Уязвимость", (1 / 3.0).ToString(), "0,3", "3" }, new[] { "Сценарий", "1", "0,7", "5" } }, rows);
        }

        [Fact]
        public void ChangingAVulnerabilityOrScenarioRewritesItAndKeepsItSelected()
        {
            var vm = WithThreats("6");
            Save(vm, "Уязвимость", "X-1", 1, 2, 1);
            Save(vm, "Сценарий", "X-1", 3, 2, 3);
            vm.Selected_Asset_Threat_VulnScenario = vm.Selected_Asset_Threat.VulnScenarios[1];

            // Editing the scenario to P=0, D=1 and count 0 gives statistical probability 0 and
            // danger level 1.
            Assert.Null(Save(vm, "Сценарий", "X-1", 0, 1, 0, false));

            var s = vm.Selected_Asset_Threat_VulnScenario;
            Assert.Same(vm.Selected_Asset_Threat.VulnScenarios[1], s);
            Assert.Equal(new[] { "Сценарий", "0", "1", "0", "1" }, new[] { s.Vuln_or_Scenario, s.P_parameter.ToString(), s.D_parameter.ToString(), s.Statistic_Probability.ToString(), s.Danger_lvl.ToString() });
            // P+D 3 и 1: веса 3+2 и 1
            Assert.Equal(new List<string> { (5 / 6.0).ToString(), (1 / 6.0).ToString() }, Column("Asset_Threat_Vuln_Scenario", "Parameterized_Probability"));
        }

        [Fact]
        public void DeletingAVulnerabilityOrScenarioRemovesItsRow()
        {
            var vm = WithThreats("6");
            Save(vm, "Уязвимость", "X-1", 1, 2, 1);
            Save(vm, "Сценарий", "X-1", 3, 2, 3);
            // Index 0 is the vulnerability, which is deleted and leaves only the scenario.
            vm.Selected_Asset_Threat_VulnScenario = vm.Selected_Asset_Threat.VulnScenarios[0];

            Assert.True(vm.Delete_VulnScemario());

            Assert.Equal("Сценарий", Assert.Single(vm.Selected_Asset_Threat.VulnScenarios).Vuln_or_Scenario);
            Assert.Equal(new List<string> { "Сценарий" }, Column("Asset_Threat_Vuln_Scenario", "Vuln_or_Scenario"));
        }

        [Fact]
        public void ChangingSignificanceShiftsEveryDangerLevelByTheDifference()
        {
            var vm = WithThreats("6", "7");
            // The selected threat is still 7, the last one, so T-7 belongs to threat 7.
            Save(vm, "Сценарий", "T-7", 0, 1, 1);
            vm.Selected_Asset_Threat = vm.Asset_Threats[0];
            Save(vm, "Уязвимость", "CVE-6", 1, 2, 1);

            vm.Significance = 2;
            vm.UpdateSignificance();
            // Raising significance from 0 to 2 gives danger levels 3 and 5, in the order the rows
            // were inserted (T-7, then CVE-6).
            Assert.Equal(new List<string> { "3", "5" }, Column("Asset_Threat_Vuln_Scenario", "Danger_lvl"));
            vm.Significance = 1;
            // Lowering to 1 takes one off each level, and the new significance is written to all
            // three tables.
            vm.UpdateSignificance();

            Assert.Equal(new List<string> { "2", "4" }, Column("Asset_Threat_Vuln_Scenario", "Danger_lvl"));
            Assert.Equal(new List<string> { "1", "1" }, Column("Asset_Threat_Vuln_Scenario", "Significance"));
            Assert.Equal(new List<string> { "1", "1" }, Column("Asset_Threat", "Significance"));
            Assert.Equal(new List<string> { "1" }, Column("Asset_Significance", "Significance"));
            // The selected threat 6 is reloaded with CVE-6's new level of 4.
            Assert.Equal(4, Assert.Single(vm.Selected_Asset_Threat.VulnScenarios).Danger_lvl);
        }

        [Fact]
        public void ParametrizedProbabilityFollowsTheWorkedExample()
        {
            // Threat 6 rows have P+D sums 3, 5 and 4. Threat 7's single row is there to show that
            // other threats are untouched, and every row starts with parameterized probability 0.
            foreach (var (threat, p, d) in new[] { ("6", 1, 2), ("6", 3, 2), ("6", 2, 2), ("7", 1, 1) })
                Insert("Asset_Threat_Vuln_Scenario", new Asset_Threat_VulnScenario("M1", "Сервер", threat, "Угроза", "X-" + p, "Имя", "", "Сценарий", p, d, 0.5, 0, p + d, 0).ParamsForInsertSQL_query());

            var result = Asset_Threat_VulnScenario.ComputeParametrizedProbability(new Asset_Threat("M1", "Сервер", "6", "Угроза", "", "", "80", "0,5", 2, "0"));

            // The results come back in row order: 3/15, 7/15 and 5/15, which sum to 1.
            Assert.Equal(new[] { 3 / 15.0, 7 / 15.0, 5 / 15.0 }, result);
            // The results are also written to the threat-6 rows, while the threat-7 row keeps its
            // 0.
            Assert.Equal(result.Select(r => r.ToString()).Append("0"), Column("Asset_Threat_Vuln_Scenario", "Parameterized_Probability"));
        }

        [Fact]
        public void ThreatFormRefusesWhatItCannotSave()
        {
            var vm = Open();
            vm.SelectedNode = vm.Nodes[0];
            // Threat 99 is not in the catalogue, so it cannot be found.
            var a = new AddThreat_ViewModel(vm.SelectedNode, 0) { Threat_Id = "99", Crit_lvl = "80", Probability = "0,5", Frequency = "4" };
            Assert.False(a.FindThreat());
            Assert.Equal("Найдите угрозу", a.CheckFields());
            a.Threat_Id = "6";
            a.FindThreat();
            a.Threat_Id = "7";
            // Changing the id after a successful find invalidates it until FindThreat runs again.
            Assert.Equal("Найдите угрозу", a.CheckFields());
            a.FindThreat();
            Assert.Null(a.CheckFields());
            a.Crit_lvl = "101";
            Assert.Equal("Введите критичность от 0 до 100", a.CheckFields());
            a.Crit_lvl = "100"; a.Frequency = "2,5";
            // "2,5" uses a comma decimal and is refused because frequency must be a whole number.
            Assert.Equal("Введите частоту реализации целым числом", a.CheckFields());
        }
    }
}
