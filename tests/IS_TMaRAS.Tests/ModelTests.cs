/*
 * Sends each model class through its insert params, the connector and its own ParseFromDataTable,
 * and checks that the same values come back. It also checks IDCheck across two registers and the
 * two ways Field_Value.GetFieldsList pairs field names with values.
 */
using IS_TMaRAS.FunctionalClasses;
using IS_TMaRAS.ObjectClasses;
using System.Collections.Generic;
using Xunit;

namespace IS_TMaRAS.Tests
{
    /// <summary>
    /// Each model class goes through its insert params, the connector and ParseFromDataTable and
    /// comes back with the same values.
    /// </summary>
    public class ModelTests : DatabaseTest
    {
        /// <summary>
        /// insert[0] holds the parameter names and insert[1] the values. readBack must parse the
        /// table and return the read object's params, and the tests use Assert.Single inside it so
        /// that exactly one row is present.
        /// </summary>
        void RoundTrip(string table, List<string[]> insert, System.Func<List<string[]>> readBack)
        {
            Assert.True(Db.InsertRowQuery(table, insert[0], insert[1]));
            Assert.Equal(insert[1], readBack()[1]);
        }

        [Fact]
        public void EmployeeRoundTrip()
        {
            var e = new Employee("Иванов И.И.", "E1", 5, 2, 1, 0, 1, 0);
            RoundTrip("Employees", e.ParamsForInsertSQL_query(), () => Assert.Single(Employee.ParseFromDataTable(Db.GetTable("Employees"))).ParamsForInsertSQL_query());
        }

        [Fact]
        public void InformationResourceRoundTrip()
        {
            var r = new InformationResource("База клиентов", "R1", 1, 2, 3000, 3, "Персональные данные", "Конфиденциально");
            RoundTrip("Resources", r.ParamsForInsertSQL_query(), () => Assert.Single(InformationResource.ParseFromDataTable(Db.GetTable("Resources"))).ParamsForInsertSQL_query());
        }

        [Fact]
        public void ThreatRoundTrip()
        {
            // Two sources joined by "; " with no trailing separator. The round trip must keep that
            // text exactly.
            var t = new IS_Threat(6, "Угроза вскрытия", "Описание", "Внешний нарушитель с низким потенциалом; Внутренний нарушитель со средним потенциалом", "Сетевой узел", 1, 0, 1);
            RoundTrip("ThreatsList", t.ParamsForInsertSQL_query(), () => Assert.Single(IS_Threat.ParseFromDataTable(Db.GetTable("ThreatsList"))).ParamsForInsertSQL_query());
        }

        [Fact]
        public void VulnerabilityRoundTrip()
        {
            var v = new IS_Vulnerability(new List<string> { "BDU:2024-00001", "Уязвимость", "Описание", "Вендор", "ПО", "1.0", "ОС", "Высокий" });
            RoundTrip("VulnsList", v.ParamsForInsertSQL_query(), () => Assert.Single(IS_Vulnerability.ParseFromDataTable(Db.GetTable("VulnsList"))).ParamsForInsertSQL_query());
        }

        [Fact]
        public void AssetThreatRoundTripLoadsItsScenarios()
        {
            // The scenario for asset M1 and threat 6 is inserted first, so that parsing the
            // Asset_Threat row can attach it.
            var s = new ThreatModeling.Asset_Threat_VulnScenario("M1", "Сервер", "6", "Угроза", "CVE-1", "Уязвимость", "Вендор", "Уязвимость", 1, 2, 0.5, 1, 5, 2).ParamsForInsertSQL_query();
            Db.InsertRowQuery("Asset_Threat_Vuln_Scenario", s[0], s[1]);
            // The decimal "0,5" uses a comma, matching the ru-RU culture that DatabaseTest sets.
            var t = new ThreatModeling.Asset_Threat("M1", "Сервер", "6", "Угроза", "Внешний нарушитель", "Нарушение целостности", "80", "0,5", 4, "2");
            RoundTrip("Asset_Threat", t.ParamsForInsertSQL_query(), () =>
            {
                var read = Assert.Single(ThreatModeling.Asset_Threat.ParseFromDataTable(Db.GetTable("Asset_Threat")));
                // The parsed Asset_Threat carries exactly one scenario, and its Id_tactic_numValue
                // holds the scenario id CVE-1.
                Assert.Equal("CVE-1", Assert.Single(read.VulnScenarios).Id_tactic_numValue);
                return read.ParamsForInsertSQL_query();
            });
        }

        [Fact]
        public void IDCheckMatchesTheWholeIdInEveryRegister()
        {
            // Before anything is inserted, the id is found in no register.
            Assert.False(IDCheck.Check("E-10"));
            var e = new Employee("Петров П.П.", "E-10", 1, 1, 0, 0, 0, 0).ParamsForInsertSQL_query();
            Db.InsertRowQuery("Employees", e[0], e[1]);
            // The Software constructor takes the id as its first argument, unlike Employee, which
            // takes it second.
            var s = new Software("S-7", "Офис", "Вендор", "1", 1, 10, "Прикладное", "A", "B", "Платная", 1, 1, 0, 0).ParamsForInsertSQL_query();
            Db.InsertRowQuery("SoftwareAssets", s[0], s[1]);

            Assert.True(IDCheck.Check("E-10"));
            Assert.True(IDCheck.Check("S-7"));
            // A prefix of a stored id ("E-1") and its numeric tail ("10") must not count as a
            // match, so the whole id has to be equal.
            Assert.False(IDCheck.Check("E-1"));
            Assert.False(IDCheck.Check("10"));
            Assert.False(IDCheck.Check(""));
        }

        [Fact]
        public void FieldValuesPairNamesWithValuesByIndex()
        {
            // Names and values are paired by index: the first name with the first value, and so
            // on.
            var fields = Field_Value.GetFieldsList(new[] { "ФИО", "Стаж" }, new[] { "Иванов", "5" });
            Assert.Equal(new[] { "ФИО:Иванов", "Стаж:5" }, System.Linq.Enumerable.Select(fields, f => f.Field + ":" + f.Value));
            // Taken from a table with no rows, the field names come from the table's columns and
            // every value is empty.
            var empty = Field_Value.GetFieldsList(Db.GetTable("Asset_Significance"));
            Assert.Equal(new[] { "Asset_Id:", "Asset_Name:", "Significance:" }, System.Linq.Enumerable.Select(empty, f => f.Field + ":" + f.Value));
        }
    }
}
