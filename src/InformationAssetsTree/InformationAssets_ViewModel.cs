/*
 * Builds two tree layouts of assets from the SQLite database and lets the user link information
 * resources and software to material assets. GetTree nests items from five tables either under
 * material assets, or under employees and then their material assets. Nodes holds the layout
 * chosen by TreeViewType and Second_Nodes the other, and switching swaps them. Adding or removing
 * a link writes or deletes one MaterAsset_OtherAssets row and rebuilds both trees. Selecting a
 * node fills a field list and enables deletion only for information and software nodes, and typing
 * a new node's name or id fills suggestion lists from lookups.
 */
namespace IS_TMaRAS.InformationAssetsTree
{
    using IS_TMaRAS.Databases;
    using IS_TMaRAS.ObjectClasses;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;

    public class InformationAssets_ViewModel : INotifyPropertyChanged
    {
        #region ViewModel methods
        /// <summary>
        /// Создание модели с новыми пустыми коллекциями + пустыми полями
        /// </summary>
        public InformationAssets_ViewModel()
        {
            // The connector is set before GetTree, which reads every table through it.
            // treeViewType starts as true, so Nodes gets the material layout and Second_Nodes the
            // employee one.
            DBconnector = new SQLLiteDB_Connector(@"FSTEC_Database.db");
            this.Nodes = GetTree(TreeViewType);
            this.Second_Nodes = GetTree(!TreeViewType);
        }

        /// <summary>
        /// Построить дерево по данным из БД
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<TreeNode> GetTree(bool treeViewType)
        {
            ObservableCollection<TreeNode> tree = new ObservableCollection<TreeNode>();
            // All five tables are read on every call, Employees included even when the material
            // layout does not use it, so each rebuild reflects the current database.
            ObservableCollection<Employee> employees = Employee.ParseFromDataTable(this.DBconnector.GetTable("Employees"));
            ObservableCollection<MaterialResource> materialResources = MaterialResource.ParseFromDataTable(this.DBconnector.GetTable("MaterialResources"));
            ObservableCollection<InformationResource> informationResources = InformationResource.ParseFromDataTable(this.DBconnector.GetTable("Resources"));
            ObservableCollection<Software> softwares = Software.ParseFromDataTable(this.DBconnector.GetTable("SoftwareAssets"));
            ObservableCollection<MaterialAsset_OtherAsset> materialAsset_OtherAssets = MaterialAsset_OtherAsset.ParseFromDataTable(this.DBconnector.GetTable("MaterAsset_OtherAssets"));

            if (treeViewType)
            {
                foreach (MaterialResource materialResource in materialResources)
                {
                    ObservableCollection<TreeNode> nodes = new ObservableCollection<TreeNode>();
                    // Each material asset is a root with no parent; its children are information
                    // resources first, then software.
                    TreeNode materialResourceNode = new TreeNode(materialResource, nodes, null);

                    foreach (InformationResource resource in informationResources)
                    {
                        // A link counts when a MaterAsset_OtherAssets row has this material's id
                        // and the item's id; the names in the row are not compared. Each material
                        // scans every resource and every link, so 10 materials, 50 resources, 20
                        // programs and 200 links take up to 10 × 70 × 200 = 140,000 comparisons.
                        if (MaterialAsset_OtherAsset.Contains(materialAsset_OtherAssets, materialResource.Id, resource.Id))
                        {
                            // Child nodes get the material node as their parent, which
                            // DeleteSelectedNodeFromTree later reads to rebuild the link row.
                            materialResourceNode.Nodes.Add(new TreeNode(resource, materialResourceNode));
                        }
                    }

                    foreach (Software software in softwares)
                    {
                        if (MaterialAsset_OtherAsset.Contains(materialAsset_OtherAssets, materialResource.Id, software.Id))
                        {
                            materialResourceNode.Nodes.Add(new TreeNode(software, materialResourceNode));
                        }
                    }

                    tree.Add(materialResourceNode);
                }
            }

            else
            {
                foreach (Employee employee in employees)
                {
                    ObservableCollection<TreeNode> nodes = new ObservableCollection<TreeNode>();
                    // Employees become roots whether or not they own any material asset, so an
                    // employee without one appears as a leaf.
                    TreeNode employeeNode = new TreeNode(employee, nodes, null);

                    // Поиск всех материальных ресурсов, которые есть у выбранного сотрудника
                    foreach (MaterialResource materialResource in materialResources)
                    {
                        // A material asset belongs to an employee when its Owner equals the
                        // employee's IdNum; material assets that match no employee are absent from
                        // this layout.
                        if (materialResource.Owner.Equals(employee.IdNum))
                        {
                            ObservableCollection<TreeNode> childNodes = new ObservableCollection<TreeNode>();
                            // childNodes is handed to the material node's constructor, and its
                            // entries are added afterwards with the material node as their parent.
                            TreeNode materialResourceNode = new TreeNode(materialResource, childNodes, employeeNode);

                            //Поиск всех информационных и программных активов, которые пришли из связанных материальных
                            foreach (InformationResource resource in informationResources)
                            {
                                if (MaterialAsset_OtherAsset.Contains(materialAsset_OtherAssets, materialResource.Id, resource.Id))
                                {
                                    childNodes.Add(new TreeNode(resource, materialResourceNode));
                                }
                            }

                            foreach (Software software in softwares)
                            {
                                if (MaterialAsset_OtherAsset.Contains(materialAsset_OtherAssets, materialResource.Id, software.Id))
                                {
                                    childNodes.Add(new TreeNode(software, materialResourceNode));
                                }
                            }

                            nodes.Add(materialResourceNode);
                        }
                    }

                    tree.Add(employeeNode);
                }
            }

            return tree;
        }

        /// <summary>
        /// Добавление узла в базу данных и дерево (если узел не уже добавлен в выделенный!)
        /// </summary>
        public bool AddNewNodeIntoTree()
        {
            #region DB_Version
            // Only types 1 and 2 are handled; type 0 or any other value skips the switch and
            // returns false with no message.
            switch (NewNodeType)
            {
                case 1: //Resource
                    // Information and software can only hang under a material asset node, which is
                    // the only kind that sets MaterialResource; no selected node gets the same message.
                    if (SelectedNode?.MaterialResource == null)
                    {
                        MessageBox.Show("Информационный ресурс можно добавить только в материальный актив!");
                        return false;
                    }
                    // The Resources table is reread and searched for a row whose Name and Id both
                    // equal the typed text exactly, since C# string == compares ordinally.
                    foreach (var item in InformationResource.ParseFromDataTable(DBconnector.GetTable("Resources")))
                    {
                        if (item.Name == NewNodeName && item.Id == NewNodeID)
                        {
                            // A parentless node built from the found item is used only to check
                            // the selected material node's children before anything is written.
                            TreeNode newNode = new TreeNode(item, null);
                            if (newNode.FindNodeInCollection(SelectedNode.Nodes))
                            {
                                MessageBox.Show("Ресурс уже есть в выделенном узле!");
                                return false;
                            }

                            // The link row takes the material's name and id from the selected node
                            // and the item's name and id from the new node, with count 1.
                            // AddMaterialAsset_OtherAsset rebuilds both trees on success, so the
                            // node appears without being added here.
                            MaterialAsset_OtherAsset row = new MaterialAsset_OtherAsset(SelectedNode.Name, SelectedNode.Id, newNode.Name, newNode.Id, 1);
                            if (AddMaterialAsset_OtherAsset(row))
                            {
                                return true;
                            }
                        }
                    }
                    // Reached when no matching row led to a successful insert.
                    MessageBox.Show("Не найдено указанного информационного ресурса!");
                    break;
                case 2: //Software
                    // The same steps as for information resources, run against the SoftwareAssets
                    // table.
                    if (SelectedNode?.MaterialResource == null)
                    {
                        MessageBox.Show("ПО можно добавить только в материальный актив!");
                        return false;
                    }
                    foreach (var item in Software.ParseFromDataTable(DBconnector.GetTable("SoftwareAssets")))
                    {
                        if (item.Name == NewNodeName && item.Id == NewNodeID)
                        {
                            TreeNode newNode = new TreeNode(item, null);
                            if (newNode.FindNodeInCollection(SelectedNode.Nodes))
                            {
                                MessageBox.Show("Ресурс уже есть в выделенном узле!");
                                return false;
                            }

                            MaterialAsset_OtherAsset row = new MaterialAsset_OtherAsset(SelectedNode.Name, SelectedNode.Id, newNode.Name, newNode.Id, 1);
                            if (AddMaterialAsset_OtherAsset(row))
                            {
                                return true;
                            }
                        }
                    }
                    MessageBox.Show("Не найдено указанного программного обеспечения!");
                    break;
            }
            #endregion
            return false;
        }

        /// <summary>
        /// Удалить информационный или программный актив из материального
        /// </summary>
        /// <returns></returns>
        public bool DeleteSelectedNodeFromTree()
        {
            if (SelectedNode == null)
            {
                MessageBox.Show("Необходимо выбрать узел");
                return false;
            }

            // Only information and software nodes sit on a link row; employee and material nodes
            // return false with no message, which DeleteEnabled mirrors.
            if (SelectedNode.InformationResource != null || SelectedNode.Software != null)
            {
                // The link is rebuilt from the parent node, which is the material asset this item
                // hangs under, and from this node, with count 1. All five values go to
                // DeleteQuery.
                MaterialAsset_OtherAsset row = new MaterialAsset_OtherAsset(SelectedNode.ParentNode.Name, SelectedNode.ParentNode.Id, SelectedNode.Name, SelectedNode.Id, 1);
                if (DeleteMaterialAsset_OtherAsset(row))
                {
                    return true;
                }
            }
            return false;
        }

        public bool DeleteMaterialAsset_OtherAsset(MaterialAsset_OtherAsset materialAsset_OtherAsset)
        {
            try
            {
                // Both arrays come from separate calls of ParamsForInsertSQL_query, names first
                // and values second.
                if (this.DBconnector.DeleteQuery("MaterAsset_OtherAssets", materialAsset_OtherAsset.ParamsForInsertSQL_query()[0], materialAsset_OtherAsset.ParamsForInsertSQL_query()[1]))
                {
                    // Both layouts are rebuilt, so switching afterwards shows the change too.
                    Nodes = GetTree(TreeViewType);
                    Second_Nodes = GetTree(!TreeViewType);
                    return true;
                }
                // False when DeleteQuery reports nothing deleted, as on an exception.
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool AddMaterialAsset_OtherAsset(MaterialAsset_OtherAsset materialAsset_OtherAsset)
        {
            // There is no try/catch here, unlike the delete, so an exception from InsertRowQuery
            // reaches the caller of AddNewNodeIntoTree.
            if (this.DBconnector.InsertRowQuery("MaterAsset_OtherAssets", materialAsset_OtherAsset.ParamsForInsertSQL_query()[0], materialAsset_OtherAsset.ParamsForInsertSQL_query()[1]))
            {
                // As with delete, both layouts are rebuilt.
                Nodes = GetTree(TreeViewType);
                Second_Nodes = GetTree(!TreeViewType);
                return true;
            }
            return false;
        }
        #endregion

        #region ViewModel data
        /// <summary>
        /// Подключение к БД
        /// </summary>
        private SQLLiteDB_Connector dBconnector;
        public SQLLiteDB_Connector DBconnector { get => dBconnector; set => dBconnector = value; }

        /// <summary>
        /// Дерево данных
        /// </summary>
        private ObservableCollection<TreeNode> nodes = new ObservableCollection<TreeNode>();
        /// <summary>
        /// Nodes is built for TreeViewType and Second_Nodes for its opposite. Both are replaced as
        /// a whole, and each replacement raises PropertyChanged.
        /// </summary>
        public ObservableCollection<TreeNode> Nodes
        {
            get => nodes;
            set
            {
                nodes = value;
                OnPropertyChanged();
            }
        }

        // Иной вид дерева
        private ObservableCollection<TreeNode> second_nodes = new ObservableCollection<TreeNode>();
        public ObservableCollection<TreeNode> Second_Nodes
        {
            get => second_nodes;
            set
            {
                second_nodes = value;
                OnPropertyChanged();
            }
        }


        private bool treeViewType = true;
        /// <summary>
        /// True = Вид [Материал] -> [Информационный]
        /// False = Вид [Сотрудники] -> [Материал] -> [Информационный]
        /// </summary>
        public bool TreeViewType
        {
            get => treeViewType;
            set
            {
                treeViewType = value;
                // Every set swaps the two prebuilt trees without querying the database; the copy
                // keeps the old Nodes items while Nodes takes the other tree.
                var temp = new ObservableCollection<TreeNode>(Nodes);
                Nodes = Second_Nodes;
                Second_Nodes = temp;
                // PropertyChanged fires for Nodes and Second_Nodes inside the swap, and for
                // TreeViewType last.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Активность кнопки удаления
        /// </summary>
        private bool deleteEnabled;
        /// <summary>
        /// True only while an information or software node is selected, the two kinds
        /// DeleteSelectedNodeFromTree acts on.
        /// </summary>
        public bool DeleteEnabled
        {
            get => deleteEnabled;
            set
            {
                deleteEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Выделенный узел дерева
        /// </summary>
        private TreeNode selectedNode;
        public TreeNode SelectedNode
        {
            get => selectedNode;
            set
            {
                // The field is stored first, because the switch reads SelectedNode back.
                selectedNode = value;

                // A cleared selection (null, as after the tree is rebuilt) falls to default.
                switch (SelectedNode?.NodeType())
                {
                    case "Employee":
                        // The Employees column names and the second array of the employee's
                        // ParamsForInsertSQL_query go to Field_Value.GetFieldsList, which builds
                        // the field list shown for the node; the other cases do the same with
                        // their own tables.
                        this.SelectedNodeField_Values = Field_Value.GetFieldsList(this.DBconnector.GetColumnNames("Employees").ToArray(), SelectedNode.Employee.ParamsForInsertSQL_query()[1]);
                        DeleteEnabled = false;
                        break;
                    case "MaterialResource":
                        this.SelectedNodeField_Values = Field_Value.GetFieldsList(this.DBconnector.GetColumnNames("MaterialResources").ToArray(), SelectedNode.MaterialResource.ParamsForInsertSQL_query()[1]);
                        DeleteEnabled = false;
                        break;
                    case "InformationResource":
                        this.SelectedNodeField_Values = Field_Value.GetFieldsList(DBconnector.GetColumnNames("Resources").ToArray(), SelectedNode.InformationResource.ParamsForInsertSQL_query()[1]);
                        DeleteEnabled = true;
                        break;
                    case "Software":
                        this.SelectedNodeField_Values = Field_Value.GetFieldsList(DBconnector.GetColumnNames("SoftwareAssets").ToArray(), SelectedNode.Software.ParamsForInsertSQL_query()[1]);
                        DeleteEnabled = true;
                        break;
                    // For no node or an unknown node type the previous field list and delete state
                    // are left as they were.
                    default:
                        break;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Все поля выделенного узла
        /// </summary>
        private ObservableCollection<Field_Value> selectedNodeField_Values = new ObservableCollection<Field_Value>();
        public ObservableCollection<Field_Value> SelectedNodeField_Values
        {
            get => selectedNodeField_Values;
            set
            {
                selectedNodeField_Values = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Тип создаваемого узла: 0=Employee, 1=Resource, 2=Software
        /// </summary>
        private int newNodeType;
        public int NewNodeType
        {
            get => newNodeType;
            set
            {
                // The type is stored before the resets, because the NewNodeName and NewNodeID
                // setters run a lookup for the current type.
                newNodeType = value;
                this.NewNodeName = "";
                this.NewNodeID = "";
                // These resets run after the two setters above, which open the dropdowns and fill
                // the found lists from a search for empty text. Closing and nulling them here
                // leaves the form empty for the new type.
                this.NewNodeNameDropDown = false;
                this.NewNodeIDDropDown = false;
                this.NewNodeFindedNames = null;
                this.NewNodeFindedIDs = null;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Имя создаваемого узла
        /// </summary>
        private string newNodeName = "";
        public string NewNodeName
        {
            get => newNodeName;
            set
            {
                newNodeName = value;

                // Every change of the typed name runs two lookups in the table for the current
                // type. Both filter the name column by the typed text and pass 100 as the last
                // argument; one returns names and the other ids.
                switch (NewNodeType)
                {
                    case 0: //Employee
                        NewNodeFindedNames = this.DBconnector.GetColumn("MaterialResources", "Название", newNodeName, "Название", 100).ToArray();
                        NewNodeFindedIDs = this.DBconnector.GetColumn("MaterialResources", "Название", newNodeName, "Идентификационный номер", 100).ToArray();
                        break;
                    case 1: //Resource
                        NewNodeFindedNames = this.DBconnector.GetColumn("Resources", "Название", newNodeName, "Название", 100).ToArray();
                        NewNodeFindedIDs = this.DBconnector.GetColumn("Resources", "Название", newNodeName, "Идентификационный номер", 100).ToArray();
                        break;
                    case 2: //Software
                        // Software uses the columns Наименование and Id, where the other tables
                        // use Название and Идентификационный номер.
                        NewNodeFindedNames = this.DBconnector.GetColumn("SoftwareAssets", "Наименование", newNodeName, "Наименование", 100).ToArray();
                        NewNodeFindedIDs = this.DBconnector.GetColumn("SoftwareAssets", "Наименование", newNodeName, "Id", 100).ToArray();
                        break;
                }
                // The name dropdown opens after every change, including a change to empty text.
                this.NewNodeNameDropDown = true;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ID создаваемого узла
        /// </summary>
        private string newNodeId = "";
        public string NewNodeID
        {
            get => newNodeId;
            set
            {
                newNodeId = value;
                // The id setter mirrors the name setter but filters on the id column. Neither
                // setter changes the other field's text, and AddNewNodeIntoTree needs both to
                // match one row.
                switch (NewNodeType)
                {
                    case 0: //Employee
                        NewNodeFindedIDs = this.DBconnector.GetColumn("MaterialResources", "Идентификационный номер", newNodeId, "Идентификационный номер", 100).ToArray();
                        NewNodeFindedNames = this.DBconnector.GetColumn("MaterialResources", "Идентификационный номер", newNodeId, "Название", 100).ToArray();
                        break;
                    case 1: //Resource
                        NewNodeFindedIDs = this.DBconnector.GetColumn("Resources", "Идентификационный номер", newNodeId, "Идентификационный номер", 100).ToArray();
                        NewNodeFindedNames = this.DBconnector.GetColumn("Resources", "Идентификационный номер", newNodeId, "Название", 100).ToArray();
                        break;
                    case 2: //Software
                        NewNodeFindedIDs = this.DBconnector.GetColumn("SoftwareAssets", "Id", newNodeId, "Id", 100).ToArray();
                        NewNodeFindedNames = this.DBconnector.GetColumn("SoftwareAssets", "Id", newNodeId, "Наименование", 100).ToArray();
                        break;
                }
                this.NewNodeIDDropDown = true;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Найденные имена созадваемого узла
        /// </summary>
        private string[] newNodeFindedNames;
        /// <summary>
        /// Names and ids come from separate queries, and NewNodeType's setter sets both to null.
        /// </summary>
        public string[] NewNodeFindedNames
        {
            get => newNodeFindedNames;
            set
            {
                newNodeFindedNames = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Найденные id создаваемого узла
        /// </summary>
        private string[] newNodeFindedIDs;
        public string[] NewNodeFindedIDs
        {
            get => newNodeFindedIDs;
            set
            {
                newNodeFindedIDs = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Списки найденных имен созадваемого узла
        /// </summary>
        private bool newNodeNameDropDown;
        public bool NewNodeNameDropDown
        {
            get => newNodeNameDropDown;
            set
            {
                newNodeNameDropDown = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Списки найденных id создаваемого узла
        /// </summary>
        private bool newNodeIDDropDown;
        public bool NewNodeIDDropDown
        {
            get => newNodeIDDropDown;
            set
            {
                newNodeIDDropDown = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Событие по связыванию данных из представления со свойствами модели
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Действие по уведомлению об изменении
        /// </summary>
        /// <param name="prop"></param>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            // No event is raised while no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion
    }
}
