/*
 * Tests the employee, information resource, material resource and software registers through their
 * view models. Add and change go through the model params and connector calls. Seed inserts two of
 * each kind in a fixed order, and the view models are expected to read their tables when
 * constructed, so most tests seed before creating them. The tests cover listing, changing a row,
 * ratings that were never set, deleting only the selected row, reloading, finding by one or more
 * fields, clearing fields, and the owner, name and vendor suggestion lists.
 */
using IS_TMaRAS.InformationAssets;
using IS_TMaRAS.ObjectClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace IS_TMaRAS.Tests
{
    /// <summary>
    /// The register jobs through their view models; add and change through the model params and
    /// connector calls AddX/UpdateX make (the *FromFields methods show MessageBox).
    /// </summary>
    public class RegisterTests : DatabaseTest
    {
        /// <summary>
        /// Fails the test at once if a seed row cannot be inserted.
        /// </summary>
        void Insert(string table, List<string[]> p) => Assert.True(Db.InsertRowQuery(table, p[0], p[1]));

        /// <summary>
        /// The table must hold exactly one row. Its cells are returned as text in column order.
        /// </summary>
        string[] OnlyRow(string table) =>
            Array.ConvertAll(Assert.Single(Db.GetTable(table).Rows.Cast<DataRow>()).ItemArray, o => o.ToString());

        // Seniority, price and count hold no "0" or "1", so a default sent as a filter drops them.
        static readonly Employee E1 = new Employee("Иванов И.И.", "E1", 7, 2, 1, 0, 0, 0), E2 = new Employee("Петров П.П.", "E2", 3, 1, 0, 0, 0, 0);
        /// <summary>
        /// R2 differs from R1 in name and in several ratings. The find test picks R2 by name part
        /// and criticality together.
        /// </summary>
        static readonly InformationResource R1 = new InformationResource("База клиентов", "R1", 1, 2, 25, 3, "ПДн", "Конфиденциально"),
            R2 = new InformationResource("Архив", "R2", 2, 2, 35, 2, "Документы", "Нет");
        static readonly MaterialResource M1 = new MaterialResource("Сервер", "M1", "E1", "ПК", 5, 25, 1, 2, "Нет"),
            M2 = new MaterialResource("Стол", "M2", "E2", "Мебель", 3, 35, 2, 2, "Нет");
        static readonly Software S1 = new Software("S1", "Офис", "Вендор", "1.0", 5, 25, "Прикладное", "A", "B", "Платная", 1, 2, 0, 0),
            S2 = new Software("S2", "Антивирус", "Вендор", "2.0", 3, 35, "Защитное", "A", "B", "Платная", 2, 2, 0, 0);

        /// <summary>
        /// Each pair goes in first-then-second, so index 0 of each list is the first object and
        /// index 1 the second.
        /// </summary>
        void Seed()
        {
            foreach (var e in new[] { E1, E2 }) Insert("Employees", e.ParamsForInsertSQL_query());
            foreach (var r in new[] { R1, R2 }) Insert("Resources", r.ParamsForInsertSQL_query());
            foreach (var m in new[] { M1, M2 }) Insert("MaterialResources", m.ParamsForInsertSQL_query());
            foreach (var s in new[] { S1, S2 }) Insert("SoftwareAssets", s.ParamsForInsertSQL_query());
        }

        [Fact]
        public void AddedRowsListOnOpen()
        {
            Seed();
            // Index 1 is the second object inserted, so each list keeps the order in which rows
            // were inserted.
            Assert.Equal(E2.ParamsForInsertSQL_query()[1], new Employee_ViewModel().EmployeeList[1].ParamsForInsertSQL_query()[1]);
            Assert.Equal(R2.ParamsForInsertSQL_query()[1], new InformationResources_ViewModel().InfoResList[1].ParamsForInsertSQL_query()[1]);
            Assert.Equal(M2.ParamsForInsertSQL_query()[1], new MaterialResources_ViewModel().MaterialResList[1].ParamsForInsertSQL_query()[1]);
            Assert.Equal(S2.ParamsForInsertSQL_query()[1], new SoftwareList_ViewModel().SoftwareList[1].ParamsForInsertSQL_query()[1]);
        }

        [Fact]
        public void ChangeRewritesTheSelectedRow()
        {
            // The old row is matched by all of its insert values and then rewritten with the other
            // object's update values. Afterwards the table's only row must equal the new values,
            // id included.
            void Change(string table, List<string[]> old, List<string[]> upd)
            {
                Insert(table, old);
                Assert.True(Db.UpdateQuery(table, old[0], old[1], upd[0], upd[1]));
                Assert.Equal(upd[1], OnlyRow(table));
            }
            // E1's row takes on all of E2's values.
            Change("Employees", E1.ParamsForInsertSQL_query(), E2.ParamsForUpdateSQL_query());
            Change("Resources", R1.ParamsForInsertSQL_query(), R2.ParamsForUpdateSQL_query());
            Change("MaterialResources", M1.ParamsForInsertSQL_query(), M2.ParamsForUpdateSQL_query());
            Change("SoftwareAssets", S1.ParamsForInsertSQL_query(), S2.ParamsForUpdateSQL_query());
        }

        [Fact]
        public void AnEntrySavedWithoutRatingsShowsNoRatingWords()
        {
            Insert("Resources", R1.ParamsForInsertSQL_query());
            // R0 is saved with zero ratings and an empty category and secrecy value, as a form
            // with nothing chosen would save it.
            Insert("Resources", new InformationResource("Без оценок", "R0", 0, 0, 10, 0, "", "").ParamsForInsertSQL_query());
            Insert("MaterialResources", M1.ParamsForInsertSQL_query());
            Insert("MaterialResources", new MaterialResource("Без оценок", "M0", "E1", "ПК", 1, 10, 0, 0, "Нет").ParamsForInsertSQL_query());

            var rv = new InformationResources_ViewModel();
            rv.SelectedInformationResource = rv.InfoResList[0];
            // The rated entry is selected first, so the check shows that selecting an unrated one
            // resets the rating fields rather than keeping the previous entry's words.
            rv.SelectedInformationResource = rv.InfoResList[1];
            // Unset, as ClearFields leaves them, so a change stores 0 again
            Assert.Equal(new string[3], new[] { rv.Recoverability, rv.Value, rv.Critically });

            var mv = new MaterialResources_ViewModel();
            mv.SelectedMaterialResource = mv.MaterialResList[0];
            mv.SelectedMaterialResource = mv.MaterialResList[1];
            // For material resources the unset ratings become empty strings, not nulls.
            Assert.Equal(new[] { "", "" }, new[] { mv.Recoverability, mv.Critically });
        }

        [Fact]
        public void DeleteRemovesOnlyTheSelectedRow()
        {
            Seed();
            var ev = new Employee_ViewModel();
            // With nothing selected, the delete returns false.
            Assert.False(ev.DeleteEmployee());
            ev.SelectedEmployee = ev.EmployeeList[0];
            Assert.True(ev.DeleteEmployee());
            var rv = new InformationResources_ViewModel();
            rv.SelectedInformationResource = rv.InfoResList[0];
            Assert.True(rv.DeleteResource());
            var mv = new MaterialResources_ViewModel();
            mv.SelectedMaterialResource = mv.MaterialResList[0];
            Assert.True(mv.DeleteResource());
            var sv = new SoftwareList_ViewModel();
            Assert.False(sv.DeleteSoftware());
            sv.SelectedSoftware = sv.SoftwareList[0];
            // Software behaves like employees: false with no selection, true once an item is
            // selected.
            Assert.True(sv.DeleteSoftware());

            Assert.Equal("E2", Assert.Single(ev.EmployeeList).IdNum);
            Assert.Equal("R2", Assert.Single(rv.InfoResList).Id);
            Assert.Equal("M2", Assert.Single(mv.MaterialResList).Id);
            Assert.Equal("S2", Assert.Single(sv.SoftwareList).Id);
            // In SoftwareAssets the id is column 0. In the other three tables it is column 1.
            Assert.Equal(new[] { "E2", "R2", "M2", "S2" }, new[] { "Employees", "Resources", "MaterialResources", "SoftwareAssets" }.Select(t => OnlyRow(t)[t == "SoftwareAssets" ? 0 : 1]));
        }

        [Fact]
        public void ReloadShowsRowsAddedSinceOpen()
        {
            var rv = new InformationResources_ViewModel();
            var mv = new MaterialResources_ViewModel();
            var sv = new SoftwareList_ViewModel();
            // The view models are built on empty tables, so their lists start empty and only the
            // reload calls pick up the seeded rows.
            Seed();
            rv.ReloadResource();
            mv.ReloadResource();
            sv.ReloadSoftware();
            Assert.Equal(2, rv.InfoResList.Count);
            Assert.Equal(2, mv.MaterialResList.Count);
            Assert.Equal(2, sv.SoftwareList.Count);
        }

        [Fact]
        public void FindKeepsTheMatchingRows()
        {
            Seed();
            // Part of a name is enough to keep only E2.
            var ev = new Employee_ViewModel { FIO = "Петр" };
            ev.FindEmployee();
            Assert.Equal("E2", Assert.Single(ev.EmployeeList).IdNum);
            // Only E1 was built with a 1 among its flag values, so setting this flag keeps E1
            // alone.
            ev = new Employee_ViewModel { ConfidentialInfoFlag = true };
            ev.FindEmployee();
            Assert.Equal("E1", Assert.Single(ev.EmployeeList).IdNum);
            // Two conditions must both hold, and only R2 meets them.
            var rv = new InformationResources_ViewModel { Name = "Арх", Critically = "Средняя" };
            rv.FindResource();
            Assert.Equal("R2", Assert.Single(rv.InfoResList).Id);
            // Category and count each in their own column
            var mv = new MaterialResources_ViewModel { Category = "ПК" };
            mv.FindResource();
            Assert.Equal("M1", Assert.Single(mv.MaterialResList).Id);
            // Count 3 belongs to M2 alone, and the value is matched in the count column only.
            mv = new MaterialResources_ViewModel { Count = "3" };
            mv.FindResource();
            Assert.Equal("M2", Assert.Single(mv.MaterialResList).Id);
            var sv = new SoftwareList_ViewModel { SelectedName = "Антив" };
            sv.FindSoftware();
            Assert.Equal("S2", Assert.Single(sv.SoftwareList).Id);
        }

        [Fact]
        public void DefaultAndClearedFieldsFindEveryRowAndStillInsert()
        {
            Seed();
            var ev = new Employee_ViewModel();
            var rv = new InformationResources_ViewModel();
            var mv = new MaterialResources_ViewModel();
            var sv = new SoftwareList_ViewModel();
            // The first pass uses the constructor defaults. The second runs after a non-matching
            // name was typed and then cleared, so both defaults and cleared fields must find all
            // rows.
            for (int pass = 0; pass < 2; pass++)
            {
                ev.FindEmployee(); rv.FindResource(); mv.FindResource(); sv.FindSoftware();
                Assert.Equal(new[] { 2, 2, 2, 2 }, new[] { ev.EmployeeList.Count, rv.InfoResList.Count, mv.MaterialResList.Count, sv.SoftwareList.Count });
                ev.FIO = rv.Name = mv.Name = sv.SelectedName = "Нет такого";
                ev.ClearFields(); rv.ClearFields(); mv.ClearFields(); sv.ClearFields();
            }
            // What ResourceFromFields and SoftwareFromFields build from cleared fields
            Insert("Resources", new InformationResource("Новый", "R3", 0, 0, int.Parse(rv.Price), 0, rv.Category, rv.Secret).ParamsForInsertSQL_query());
            // The cleared vendor, version, type, class and license values must also be accepted by
            // an insert.
            Insert("SoftwareAssets", new Software("S3", "Новое", sv.Vendor, sv.Version, 1, 0, sv.Sw_type, sv.Stable_class, sv.Criticality_class, sv.License_type, 1, 1, 0, 0).ParamsForInsertSQL_query());
        }

        [Fact]
        public void OwnerSuggestsMatchingEmployeeIds()
        {
            Seed();
            // Typing part of an owner id lists the employee ids that contain it, here only E2.
            var mv = new MaterialResources_ViewModel { Owner = "2" };
            Assert.Equal(new[] { "E2" }, mv.FindedEmployeeID);
        }

        [Fact]
        public void SoftwareNameAndVendorSuggestionsFollowTheTypedName()
        {
            // n gives each vulnerability a distinct id, BDU:1 to BDU:3.
            int n = 0;
            foreach (var (name, vendor) in new[] { ("Windows", "Microsoft"), ("Word", "Microsoft"), ("Linux", "Linux Foundation") })
                Insert("VulnsList", new IS_Vulnerability(new List<string> { "BDU:" + ++n, "У", "О", vendor, name, "1", "ОС", "Высокий" }).ParamsForInsertSQL_query());
            var sv = new SoftwareList_ViewModel();
            var raised = new List<string>();
            // Records every raised property name, so the test can check that both drop-down flags
            // were announced.
            sv.PropertyChanged += (_, a) => raised.Add(a.PropertyName);

            // "W" matches two names, listed in insert order, and the name list opens.
            sv.SelectedName = "W";
            Assert.Equal(new[] { "Windows", "Word" }, sv.SearchResults);
            Assert.True(sv.NameListDropDownFlag);
            sv.SelectedName = "Lin";
            Assert.Equal(new[] { "Linux" }, sv.SearchResults);
            // The vendor suggestions follow the name typed last, so "Lin" yields only its vendor.
            sv.UpdateVendor();
            Assert.Equal(new[] { "Linux Foundation" }, sv.SearchResultsVendor);
            Assert.Contains("NameListDropDownFlag", raised);
            Assert.Contains("VendorListDropDownFlag", raised);
        }
    }
}
