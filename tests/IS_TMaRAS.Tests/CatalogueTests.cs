/*
 * Checks the vulnerability catalogue through FSTEC_Vulnerabilities_ViewModel and the threat
 * catalogue through direct connector calls built from IS_Threat params, each on the temporary
 * database copy that DatabaseTest prepares. The vulnerability tests seed VulnsList with VulnsWith
 * before they build the view model, because the tests expect the view model to list the table's
 * rows as soon as it is constructed. They then drive Field_Value_Collection, which holds one
 * editor entry per column in the same order as the row arrays. Each result is compared twice:
 * against the view model's list and against the table read back through ParseFromDataTable. The
 * threat tests insert, update, find and delete rows with the same name and value arrays the
 * threats view model passes to the connector, then read ThreatsList back.
 */
using IS_TMaRAS.Databases;
using IS_TMaRAS.ObjectClasses;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace IS_TMaRAS.Tests
{
    /// <summary>
    /// The FSTEC catalogues: the vulnerabilities jobs through their view model; the threats jobs
    /// through the IS_Threat params and connector calls FSTEC_Threats_ViewModel makes (it takes its
    /// window, so it cannot be built here).
    /// </summary>
    public class CatalogueTests : DatabaseTest
    {
        /// <summary>
        /// Each row has eight values in the column order IS_Vulnerability takes. The tests rely on
        /// index 0 being the id that must stay unique, on index 3 being the text the find test
        /// searches, and on index 7 being the value the change test rewrites.
        /// </summary>
        static readonly string[] V1 = { "BDU:2024-00001", "Переполнение буфера", "Описание 1", "Microsoft", "Windows", "10", "ОС", "Высокий" };
        static readonly string[] V2 = { "BDU:2024-00002", "Обход аутентификации", "Описание 2", "Oracle", "MySQL", "8.0", "СУБД", "Средний" };
        /// <summary>
        /// Threat source fields are built by adding "; " after each of these texts, so T2's field
        /// contains both of them.
        /// </summary>
        const string Ext = "Внешний нарушитель с низким потенциалом", Int = "Внутренний нарушитель со средним потенциалом";

        /// <summary>
        /// Each row's parameter names come from a throwaway IS_Vulnerability, and the raw array is
        /// bound as the values. The view model is created only after the rows are inserted so that
        /// it lists them. Called with no rows, it gives an empty catalogue.
        /// </summary>
        FSTEC_Vulnerabilities_ViewModel VulnsWith(params string[][] rows)
        {
            foreach (var r in rows)
                Db.InsertRowQuery("VulnsList", new IS_Vulnerability(r.ToList()).ParamsForInsertSQL_query()[0], r);
            return new FSTEC_Vulnerabilities_ViewModel();
        }

        /// <summary>
        /// Writes values into the editor by position. The array must not be longer than the
        /// collection, which holds eight entries.
        /// </summary>
        static void Fill(FSTEC_Vulnerabilities_ViewModel vm, string[] vals)
        {
            for (int i = 0; i < vals.Length; i++) vm.Field_Value_Collection[i].Value = vals[i];
        }

        /// <summary>
        /// Element [1] of the param pair is the value array. Comparing it with the source arrays
        /// shows that the values survived the round trip.
        /// </summary>
        static string[] Values(IS_Vulnerability v) => v.ParamsForInsertSQL_query()[1];
        static string[] Editor(FSTEC_Vulnerabilities_ViewModel vm) => vm.Field_Value_Collection.Select(f => f.Value).ToArray();
        /// <summary>
        /// Reads the whole table in its stored row order, so the expected arrays in the tests must
        /// list rows in that order.
        /// </summary>
        string[][] VulnRows() => IS_Vulnerability.ParseFromDataTable(Db.GetTable("VulnsList")).Select(Values).ToArray();

        [Fact]
        public void VulnsListOnOpenAndSelectFillsTheEditor()
        {
            var vm = VulnsWith(V1);
            // The field names are filled before anything is selected. Entry 0 carries the
            // identifier label.
            Assert.Equal("Идентификатор", vm.Field_Value_Collection[0].Field);
            // Assert.Single also checks that exactly one row was listed. Selecting the item copies
            // its eight values into the editor.
            vm.SelectedVulnerability = Assert.Single(vm.Vulnerabilities);
            Assert.Equal(V1, Editor(vm));
        }

        [Fact]
        public void VulnAddGoesToTableAndListAndRefusesATakenId()
        {
            var vm = VulnsWith();
            Fill(vm, V1);
            // The insert takes its values from the editor, not from a selected item.
            Assert.True(vm.InsertVulnerabilityToDatabase());
            Assert.Equal(V1, Values(Assert.Single(vm.Vulnerabilities)));
            Assert.Equal(new[] { V1 }, VulnRows());
            // The editor still holds V1, so this second insert reuses a taken id and is expected
            // to return false.
            Assert.False(vm.InsertVulnerabilityToDatabase());
        }

        [Fact]
        public void VulnChangeRewritesTheSelectedRow()
        {
            var vm = VulnsWith(V1, V2);
            vm.SelectedVulnerability = vm.Vulnerabilities[0];
            // Index 7 is the last field, so only that value changes and the id stays the same.
            vm.Field_Value_Collection[7].Value = "Критический";
            Assert.True(vm.UpdateVulnerability());
            // V1's first seven values followed by the new last value.
            var changed = V1.Take(7).Append("Критический").ToArray();
            // In the view model's list the changed item now comes after V2, while in the table
            // below it keeps its original first place.
            Assert.Equal(new[] { V2, changed }, vm.Vulnerabilities.Select(Values));
            Assert.Equal(new[] { changed, V2 }, VulnRows());

            // An id that another vulnerability holds is refused and nothing changes
            vm.SelectedVulnerability = vm.Vulnerabilities[1];
            // After the update, Vulnerabilities[1] is the changed V1 row. Giving it V2's id makes
            // it clash with another vulnerability.
            vm.Field_Value_Collection[0].Value = V2[0];
            Assert.False(vm.UpdateVulnerability());
            Assert.Equal(new[] { changed, V2 }, VulnRows());
        }

        [Fact]
        public void VulnFindNarrowsTheListAndReloadRestoresIt()
        {
            var vm = VulnsWith(V1, V2);
            // Empty entries set no condition. "racl" occurs only inside V2's index-3 value, so the
            // match is on part of a value, not on the whole value.
            Fill(vm, new[] { "", "", "", "racl", "", "", "", "" });
            Assert.True(vm.FindVulnerabilities());
            Assert.Equal(V2, Values(Assert.Single(vm.Vulnerabilities)));
            // Reloading reads the whole table again and undoes the filter.
            vm.ReloadVulns();
            Assert.Equal(2, vm.Vulnerabilities.Count);
        }

        [Fact]
        public void VulnDeleteRemovesOnlyTheSelectedRow()
        {
            var vm = VulnsWith(V1, V2);
            vm.SelectedVulnerability = vm.Vulnerabilities[0];
            Assert.True(vm.DeleteVulnerability());
            Assert.Equal(V2, Values(Assert.Single(vm.Vulnerabilities)));
            Assert.Equal(new[] { V2 }, VulnRows());

            // A row that is already gone (deleted from another window) is not reported as deleted
            vm.SelectedVulnerability = vm.Vulnerabilities[0];
            // The table is emptied under the view model, so the delete matches no row and must
            // report false.
            Db.ClearTableQuery("VulnsList");
            Assert.False(vm.DeleteVulnerability());
        }

        [Fact]
        public void VulnClearEmptiesValuesAndKeepsFields()
        {
            var vm = VulnsWith(V1);
            vm.SelectedVulnerability = vm.Vulnerabilities[0];
            // A vulnerability is selected first so that the editor holds values to clear.
            vm.Clear_Field_Values();
            Assert.All(vm.Field_Value_Collection, f => Assert.Equal("", f.Value));
            // All eight distinct field names are still there after the clear.
            Assert.Equal(8, vm.Field_Value_Collection.Select(f => f.Field).Distinct().Count());
        }

        // Угрозы: те же вызовы, что делает FSTEC_Threats_ViewModel

        static readonly IS_Threat T1 = new IS_Threat(1, "Угроза утечки", "Описание 1", Ext + "; ", "Сервер", 1, 0, 0);
        /// <summary>
        /// T1 has only the Ext source with flags 1,0,0. T2 has both sources with flags 0,1,1. The
        /// find test depends on these differences.
        /// </summary>
        static readonly IS_Threat T2 = new IS_Threat(2, "Угроза отказа", "Описание 2", Ext + "; " + Int + "; ", "Сеть", 0, 1, 1);

        /// <summary>
        /// Returns the connector's result, so the same helper both seeds rows and checks that a
        /// duplicate is refused.
        /// </summary>
        bool Insert(IS_Threat t) => Db.InsertRowQuery("ThreatsList", t.ParamsForInsertSQL_query()[0], t.ParamsForInsertSQL_query()[1]);
        /// <summary>
        /// Reads ThreatsList in stored order as value arrays, for comparison with the inserted
        /// objects' params.
        /// </summary>
        string[][] ThreatRows() => IS_Threat.ParseFromDataTable(Db.GetTable("ThreatsList")).Select(t => t.ParamsForInsertSQL_query()[1]).ToArray();

        [Fact]
        public void ThreatAddShowsOnReloadAndRefusesATakenId()
        {
            Assert.True(Insert(T1));
            // Id 1 is already taken by T1, so this row is refused even though every other value
            // differs.
            Assert.False(Insert(new IS_Threat(1, "Другая", "Описание", Int + "; ", "Сеть", 0, 0, 1)));
            // Only T1's values are in the table, which shows the refused insert wrote nothing.
            Assert.Equal(new[] { T1.ParamsForInsertSQL_query()[1] }, ThreatRows());
        }

        [Fact]
        public void ThreatChangeRewritesTheSelectedRow()
        {
            Insert(T1); Insert(T2);
            var changed = new IS_Threat(1, "Угроза утечки", "Новое описание", Int + "; ", "Сервер", 1, 1, 0);
            // The old row is matched by all of T1's insert names and values. The new values come
            // from ParamsForUpdateSQL_query, whose names are kept apart from the key names.
            Assert.True(Db.UpdateQuery("ThreatsList", T1.ParamsForInsertSQL_query()[0], T1.ParamsForInsertSQL_query()[1], changed.ParamsForUpdateSQL_query()[0], changed.ParamsForUpdateSQL_query()[1]));
            // The changed row keeps its first place in the table, ahead of T2.
            Assert.Equal(new[] { changed.ParamsForInsertSQL_query()[1], T2.ParamsForInsertSQL_query()[1] }, ThreatRows());
        }

        [Fact]
        public void ThreatFindFiltersOnCheckedFlagsAndSources()
        {
            Insert(T1); Insert(T2);
            // Builds an eight-value filter in which only the source and the three flags are set.
            // Find returns the ids of the parsed rows in table order.
            int[] Find(string source, bool c, bool i, bool a)
            {
                // Как FindThreat: снятый флаг — пустая строка, источники через "; "
                List<string[]> vals = IS_Threat.ParamsForFindSQL_query(new[] { "", "", "", source, "", c ? "1" : "", i ? "1" : "", a ? "1" : "" });
                return IS_Threat.ParseFromDataTable(Db.FindRowQuery("ThreatsList", vals[0], vals[1])).Select(t => t.Id).ToArray();
            }
            // With no condition, both threats are returned.
            Assert.Equal(new[] { 1, 2 }, Find("", false, false, false));
            // Only T1 has 1 in the first flag.
            Assert.Equal(new[] { 1 }, Find("", true, false, false));
            // Only T2 has 1 in both the second and the third flag.
            Assert.Equal(new[] { 2 }, Find("", false, true, true));
            // No threat has both of the first two flags set, so the checked flags act together.
            Assert.Empty(Find("", true, true, false));
            // The joined text of both sources matches only T2, the only threat whose source field
            // holds both texts.
            Assert.Equal(new[] { 2 }, Find(string.Join("; ", new[] { Ext, Int }), false, false, false));
        }

        [Fact]
        public void ThreatDeleteRemovesOnlyTheSelectedRow()
        {
            Insert(T1); Insert(T2);
            // The delete matches T1 on all of its insert values, so T2 is left alone.
            Assert.True(Db.DeleteQuery("ThreatsList", T1.ParamsForInsertSQL_query()[0], T1.ParamsForInsertSQL_query()[1]));
            Assert.Equal(new[] { T2.ParamsForInsertSQL_query()[1] }, ThreatRows());
        }
    }
}
