/*
 * Exercises the asset tree view model against a database reached through the inherited Db. Each
 * test first fills the registers and link table via Registers, then creates the view model and
 * checks its two trees, the selection details or the name and id suggestions. Show flattens a tree
 * to "Name(children)" text so a whole layout is compared in one string. Changes go through the
 * view model's add and delete methods, and the tests read the link table back to see what was
 * stored.
 */
using IS_TMaRAS.InformationAssetsTree;
using IS_TMaRAS.ObjectClasses;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace IS_TMaRAS.Tests
{
    /// <summary>
    /// The asset tree view model over registers: employee E1 owns material M1 (linked to resource
    /// R1 and software S1); M2 has an owner who is not an employee; R2 and S2 are not linked.
    /// </summary>
    public class AssetTreeTests : DatabaseTest
    {
        /// <summary>
        /// Asserting the insert result stops a test at setup if a row is rejected, instead of
        /// failing later on a missing node.
        /// </summary>
        void Insert(string table, List<string[]> p) => Assert.True(Db.InsertRowQuery(table, p[0], p[1]));

        /// <summary>
        /// The view model is created only after all rows are in, and the tests read its trees at
        /// once, so the trees must come from the data present at construction.
        /// </summary>
        InformationAssets_ViewModel Registers()
        {
            Insert("Employees", new Employee("Иванов И.И.", "E1", 5, 2, 1, 0, 1, 0).ParamsForInsertSQL_query());
            Insert("MaterialResources", new MaterialResource("Сервер", "M1", "E1", "ПК", 1, 100, 1, 2, "Нет").ParamsForInsertSQL_query());
            Insert("MaterialResources", new MaterialResource("Ноутбук", "M2", "X9", "ПК", 1, 50, 1, 1, "Нет").ParamsForInsertSQL_query());
            Insert("Resources", new InformationResource("База клиентов", "R1", 1, 2, 3000, 3, "ПДн", "Нет").ParamsForInsertSQL_query());
            Insert("Resources", new InformationResource("База заказов", "R2", 1, 1, 10, 1, "ПДн", "Нет").ParamsForInsertSQL_query());
            Insert("SoftwareAssets", new Software("S1", "Офис", "Вендор", "1", 1, 12.5, "Прикладное", "A", "B", "Платная", 1, 1, 0, 0).ParamsForInsertSQL_query());
            Insert("SoftwareAssets", new Software("S2", "Антивирус", "Вендор", "2", 1, 10, "Системное", "A", "B", "Платная", 1, 1, 0, 0).ParamsForInsertSQL_query());
            Insert("MaterAsset_OtherAssets", new MaterialAsset_OtherAsset("Сервер", "M1", "База клиентов", "R1", 1).ParamsForInsertSQL_query());
            Insert("MaterAsset_OtherAssets", new MaterialAsset_OtherAsset("Сервер", "M1", "Офис", "S1", 1).ParamsForInsertSQL_query());
            return new InformationAssets_ViewModel();
        }

        // Дерево в строку: "Имя(дети)"
        static string Show(ObservableCollection<TreeNode> nodes) =>
            string.Join(",", nodes.Select(n => n.Name + (n.Nodes.Count > 0 ? "(" + Show(n.Nodes) + ")" : "")));

        [Fact]
        public void BothLayoutsComeFromRegistersAndLinks()
        {
            var vm = Registers();
            // M2 is absent from the employee layout because its owner X9 is not an employee, and
            // R2 and S2 appear nowhere because they have no link.
            Assert.Equal("Сервер(База клиентов,Офис),Ноутбук", Show(vm.Nodes));
            Assert.Equal("Иванов И.И.(Сервер(База клиентов,Офис))", Show(vm.Second_Nodes));
            var employee = vm.Second_Nodes[0];
            // Parent links are checked by reference: Сервер's parent is the employee node and
            // Офис's parent is Сервер.
            Assert.Same(employee, employee.Nodes[0].ParentNode);
            Assert.Same(employee.Nodes[0], employee.Nodes[0].Nodes[1].ParentNode);
        }

        [Fact]
        public void LinkingShowsInBothLayoutsAndUnlinkingFromTheEmployeeLayoutRemovesTheRow()
        {
            var vm = Registers();
            // Как AddNewNodeIntoTree: выделенный материальный узел + найденный ресурс, счёт 1
            TreeNode material = vm.Nodes[0], resource = new TreeNode(InformationResource.ParseFromDataTable(Db.GetTable("Resources"))[1]);
            Assert.False(resource.FindNodeInCollection(material.Nodes));
            Assert.True(vm.AddMaterialAsset_OtherAsset(new MaterialAsset_OtherAsset(material.Name, material.Id, resource.Name, resource.Id, 1)));
            // The new resource appears between R1 and S1 rather than last, so children are not
            // listed in the order the links were added.
            Assert.Equal("Сервер(База клиентов,База заказов,Офис),Ноутбук", Show(vm.Nodes));
            vm.TreeViewType = false;
            Assert.Equal("Иванов И.И.(Сервер(База клиентов,База заказов,Офис))", Show(vm.Nodes));

            // Как DeleteSelectedNodeFromTree: связь узла с его родителем
            var node = vm.Nodes[0].Nodes[0].Nodes[1];
            Assert.True(vm.DeleteMaterialAsset_OtherAsset(new MaterialAsset_OtherAsset(node.ParentNode.Name, node.ParentNode.Id, node.Name, node.Id, 1)));
            Assert.Equal("Иванов И.И.(Сервер(База клиентов,Офис))", Show(vm.Nodes));
            Assert.Equal("Сервер(База клиентов,Офис),Ноутбук", Show(vm.Second_Nodes));
            // The deleted link is gone from the table itself, not only from both trees.
            Assert.Equal(new[] { "R1", "S1" }, Db.GetColumn("MaterAsset_OtherAssets", "Oia_id"));
        }

        [Fact]
        public void SelectedNodeListsItsRecordFieldsAndOnlyLinkedNodesCanBeDeleted()
        {
            var vm = Registers();
            var employee = vm.Second_Nodes[0];
            var expected = new (TreeNode node, string table, string[] values, bool delete)[]
            {
                (employee, "Employees", employee.Employee.ParamsForInsertSQL_query()[1], false),
                (vm.Nodes[0], "MaterialResources", new[] { "Сервер", "M1", "E1", "ПК", "1", "100", "1", "2", "Нет" }, false),
                (vm.Nodes[0].Nodes[0], "Resources", new[] { "База клиентов", "R1", "1", "2", "3000", "3", "ПДн", "Нет" }, true),
                (vm.Nodes[0].Nodes[1], "SoftwareAssets", new[] { "S1", "Офис", "Вендор", "1", "1", "12,5", "Прикладное", "A", "B", "Платная", "1", "1", "0", "0" }, true),
            };
            foreach (var (node, table, values, delete) in expected)
            {
                vm.SelectedNode = node;
                Assert.Equal(Db.GetColumnNames(table), vm.SelectedNodeField_Values.Select(f => f.Field));
                Assert.Equal(values, vm.SelectedNodeField_Values.Select(f => f.Value));
                // Only the resource and software nodes, which sit under a material node through a
                // link, allow deletion.
                Assert.Equal(delete, vm.DeleteEnabled);
            }

            // После перестроения дерева WPF снимает выделение: поля остаются прежними
            vm.SelectedNode = null;
            Assert.Null(vm.SelectedNode);
            // S1 is left from the loop's last selection.
            Assert.Equal("S1", vm.SelectedNodeField_Values[0].Value);
        }

        [Fact]
        public void NewNodeNameAndIdSuggestFromTheChosenTypesRegister()
        {
            var vm = Registers();
            // Type 1 searches the resources register and type 2 the software register, as the
            // suggested names show.
            vm.NewNodeType = 1;
            vm.NewNodeName = "База";
            Assert.Equal(new[] { "База клиентов", "База заказов" }, vm.NewNodeFindedNames);
            Assert.Equal(new[] { "R1", "R2" }, vm.NewNodeFindedIDs);
            Assert.True(vm.NewNodeNameDropDown);
            // Choosing an id narrows the name suggestions to that id's record.
            vm.NewNodeID = "R2";
            Assert.Equal(new[] { "База заказов" }, vm.NewNodeFindedNames);
            Assert.True(vm.NewNodeIDDropDown);

            vm.NewNodeType = 2;
            // Switching the type clears the typed name and the suggestions and closes both
            // drop-downs.
            Assert.Equal("", vm.NewNodeName);
            Assert.Null(vm.NewNodeFindedNames);
            Assert.False(vm.NewNodeNameDropDown || vm.NewNodeIDDropDown);
            vm.NewNodeName = "вир";
            // "вир" is found inside "Антивирус", so the match is by substring.
            Assert.Equal(new[] { "S2" }, vm.NewNodeFindedIDs);
            vm.NewNodeID = "S1";
            Assert.Equal(new[] { "Офис" }, vm.NewNodeFindedNames);
        }

        [Fact]
        public void SwitchingTheLayoutSwapsTheTreesBackAndForth()
        {
            var vm = Registers();
            vm.TreeViewType = false;
            Assert.Equal("Иванов И.И.(Сервер(База клиентов,Офис))", Show(vm.Nodes));
            // After the switch Second_Nodes holds the material layout, so the two trees trade
            // places.
            Assert.Equal("Сервер(База клиентов,Офис),Ноутбук", Show(vm.Second_Nodes));
            vm.TreeViewType = true;
            Assert.Equal("Сервер(База клиентов,Офис),Ноутбук", Show(vm.Nodes));
        }
    }
}
