/*
 * Tests SQLLiteDB_Connector directly against the MaterialResources table. Rows are bound by nine
 * parameter names whose values line up with them by index. The tests cover reads of a column or a
 * row, with or without a substring condition, and WHERE clauses that drop empty values, so an
 * all-empty filter selects every row. They also check that a duplicate key or a short value array
 * is refused, and that update and delete return false when no row matches.
 */
using IS_TMaRAS.ObjectClasses;
using System.Collections.Generic;
using Xunit;

namespace IS_TMaRAS.Tests
{
    public class ConnectorTests : DatabaseTest
    {
        /// <summary>
        /// The order of these names decides which column each value in a values array fills. Index
        /// 1 is the id and index 2 the owner.
        /// </summary>
        static readonly string[] Pars = { "@Name", "@Id", "@Owner", "@Category", "@Count", "@Price", "@Recoverability", "@Critically", "@Secret" };

        /// <summary>
        /// Only the name, id and owner vary between rows. The other six values are fixed, and the
        /// insert must succeed.
        /// </summary>
        void Insert(string name, string id, string owner) =>
            Assert.True(Db.InsertRowQuery("MaterialResources", Pars, new[] { name, id, owner, "ПК", "1", "100", "1", "2", "Нет" }));

        [Fact]
        public void GetColumnAndGetRowWithAndWithoutValue()
        {
            Insert("Сервер", "M1", "E1");
            Insert("Ноутбук", "M2", "E1");

            // Both rows have owner E1, yet only one entry comes back, so the tests expect column
            // values without repeats.
            Assert.Equal(new List<string> { "E1" }, Db.GetColumn("MaterialResources", "Владелец"));
            // The condition is a substring of the Название column, and the values returned come
            // from the last-named column. Only "Сервер" contains "ерв", so the result is M1.
            Assert.Equal(new List<string> { "M1" }, Db.GetColumn("MaterialResources", "Название", "ерв", "Идентификационный номер"));
            // With no row matching, the result is an empty list rather than null.
            Assert.Empty(Db.GetColumn("MaterialResources", "Название", "Стол", "Идентификационный номер"));

            // The returned row is an array of text values in column order, so index 1 is the id.
            Assert.Equal("M2", Db.GetRow("MaterialResources", "Название", "утб")[1]);
            // With no match, the result is an array of nine nulls, not null itself.
            Assert.Equal(new string[9], Db.GetRow("MaterialResources", "Название", "Стол"));
            // With "*" and no value, the result is expected to be M2, the second row inserted.
            Assert.Equal("M2", Db.GetRow("MaterialResources", "*")[1]);
            // A whole-number column (here rowid) comes back as text too
            Assert.Equal("2", Db.GetRow("MaterialResources", "Название", "утб", "rowid")[0]);
        }

        [Fact]
        public void WhereDropsEmptyValuesAndAllEmptyMeansEveryRow()
        {
            Insert("Сервер", "M1", "E1");
            Insert("Ноутбук", "M2", "E2");
            // Nine empty values means no condition at all. byOwner sets only the owner position,
            // so it filters on E2 alone.
            string[] none = { "", "", "", "", "", "", "", "", "" };
            string[] byOwner = { "", "", "E2", "", "", "", "", "", "" };

            Assert.Equal(2, Db.GetRows("MaterialResources", Pars, none).Rows.Count);
            Assert.Equal("M2", Db.GetRows("MaterialResources", Pars, byOwner).Rows[0][1]);
            Assert.Single(Db.GetRows("MaterialResources", Pars, byOwner).Rows);
            Assert.Equal(2, Db.FindRowQuery("MaterialResources", Pars, none).Rows.Count);
            // FindRowQuery takes the value with its own % wildcards, so "%оут%" matches only
            // "Ноутбук".
            Assert.Single(Db.FindRowQuery("MaterialResources", Pars, new[] { "%оут%", "", "", "", "", "", "", "", "" }).Rows);

            // Deleting with byOwner removes E2's row only, and M1 is the one left.
            Assert.True(Db.DeleteQuery("MaterialResources", Pars, byOwner));
            Assert.Equal("M1", ((System.Data.DataRow)Assert.Single(Db.GetTable("MaterialResources").Rows))[1]);
        }

        [Fact]
        public void InsertRefusesADuplicateKey()
        {
            Insert("Сервер", "M1", "E1");
            // A second row with id M1 is refused even though its name differs.
            Assert.False(Db.InsertRowQuery("MaterialResources", Pars, new[] { "Другой", "M1", "E1", "ПК", "1", "1", "1", "1", "Нет" }));
            // One value for nine names is refused, and the single-row check below shows neither
            // insert left a row.
            Assert.False(Db.InsertRowQuery("MaterialResources", Pars, new[] { "Мало значений" }));
            Assert.Single(Db.GetTable("MaterialResources").Rows);
        }

        [Fact]
        public void UpdateBindsEveryNewValueAndReportsARowItDidNotFind()
        {
            Insert("Сервер", "M1", "E1");
            // One key, several new columns
            Assert.True(Db.UpdateQuery("MaterialResources", new[] { "@Name" }, new[] { "Сервер" }, new[] { "@U_Name", "@U_Id" }, new[] { "Сервер", "M9" }));
            Assert.Equal(new List<string> { "M9" }, Db.GetColumn("MaterialResources", "Идентификационный номер"));
            // No row is named "Стол", so both the update and the delete return false instead of
            // reporting success.
            Assert.False(Db.UpdateQuery("MaterialResources", new[] { "@Name" }, new[] { "Стол" }, new[] { "@U_Name" }, new[] { "Шкаф" }));
            Assert.False(Db.DeleteQuery("MaterialResources", new[] { "@Name" }, new[] { "Стол" }));
        }
    }
}
