/*
 * Wraps one employee, material resource, information resource or software record as a node in a
 * tree of ObservableCollections. Each node carries a name, id, icon path and parent link, taken
 * from the record when it is built. Employee and material-resource nodes can be built with child
 * nodes, and the AddChildNode overloads attach information, software or material children that
 * point back to this node. NodeType and Get_ID_Name read which record is set, and
 * FindNodeInCollection searches a tree for a node with the same id and name.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IS_TMaRAS.ObjectClasses
{
    public class TreeNode : INotifyPropertyChanged
    {
        private MaterialResource materialResource;
        private InformationResource informationResource;
        private Software software;
        private Employee employee;

        private string name;
        private string id;
        /// <summary>
        /// Starts as an empty collection, which the information-resource and software constructors
        /// leave in place, so Nodes is not null for those nodes either.
        /// </summary>
        private ObservableCollection<TreeNode> nodes =
            new ObservableCollection<TreeNode>();
        private TreeNode parentNode;
        private string imageSource;


        public ObservableCollection<TreeNode> Nodes { get => nodes; set => nodes = value; }
        public MaterialResource MaterialResource { get => materialResource; set => materialResource = value; }
        public InformationResource InformationResource { get => informationResource; set => informationResource = value; }
        public Software Software { get => software; set => software = value; }
        public Employee Employee { get => employee; set => employee = value; }
        public string Name { get => name; set => name = value; }
        public string Id { get => id; set => id = value; }
        public TreeNode ParentNode { get => parentNode; set => parentNode = value; }
        public string ImageSource { get => imageSource; set => imageSource = value; }

        /// <summary>
        /// Name and Id are copied at construction, so later edits to the record do not show on the
        /// node; a null resource throws when its Name is read.
        /// </summary>
        public TreeNode(MaterialResource materialResource, ObservableCollection<TreeNode> childNodes = null, TreeNode parentNode = null)
        {
            this.MaterialResource = materialResource;
            this.Name = materialResource.Name;
            this.Id = materialResource.Id;
            this.Nodes = childNodes ?? new ObservableCollection<TreeNode>();
            this.ParentNode = parentNode;
            ImageSource = "\\Images\\material_asset.png";
        }

        public TreeNode(InformationResource informationResource, TreeNode parentNode = null)
        {
            this.InformationResource = informationResource;
            this.Name = informationResource.Name;
            this.Id = informationResource.Id;
            this.ParentNode = parentNode;
            ImageSource = "\\Images\\information_resource.png";

        }
        public TreeNode(Software software, TreeNode parentNode = null)
        {
            this.Software = software;
            this.Name = software.Name;
            this.Id = software.Id;
            this.ParentNode = parentNode;
            ImageSource = "\\Images\\software.png";

        }
        /// <summary>
        /// The employee's FIO and IdNum serve as the node's Name and Id.
        /// </summary>
        public TreeNode(Employee employee, ObservableCollection<TreeNode> childNodes = null, TreeNode parentNode = null)
        {
            this.Employee = employee;
            this.Name = employee.FIO;
            this.Id = employee.IdNum;
            this.Nodes = childNodes ?? new ObservableCollection<TreeNode>();
            this.ParentNode = parentNode;
            ImageSource = "\\Images\\employee.png";
        }

        public void AddChildNode(InformationResource informationResource)
        {
            Nodes.Add(new TreeNode(informationResource, this));
        }
        public void AddChildNode(Software software)
        {
            Nodes.Add(new TreeNode(software, this));
        }

        /// <summary>
        /// Passing null for the children gives the new node an empty collection of its own.
        /// </summary>
        public void AddChildNode(MaterialResource materialResource)
        {
            Nodes.Add(new TreeNode(materialResource, null, this));
        }

        /// <summary>
        /// Checks run in this order and each constructor sets exactly one record, so one branch
        /// matches; the empty string results only if the record properties are later set to null.
        /// </summary>
        public string NodeType()
        {
            if (Employee != null)
            {
                return "Employee";
            }
            else if (MaterialResource != null)
            {
                return "MaterialResource";
            }
            else if (InformationResource != null)
            {
                return "InformationResource";
            }
            else if (Software != null)
            {
                return "Software";
            }
            else return "";
        }

        /// <summary>
        /// Depth-first search that matches only when both Id and Name are equal. With root A
        /// holding child B, searching for B checks A, descends into A's children, finds B and
        /// returns true; the check at the top of the loop then stops before the next sibling. A
        /// node also finds itself when it lies in the tree.
        /// </summary>
        public bool FindNodeInCollection(ObservableCollection<TreeNode> tree)
        {
            bool node_found = false;
            foreach (var node in tree)
            {
                if (node_found )
                {
                    break;
                }
                
                if (node.Id == Id && node.Name == Name)
                {
                    node_found = true;
                }
                if (node.Nodes.Count > 0)
                {
                    if(!node_found)node_found = FindNodeInCollection(node.Nodes);
                }
                
            }
            return node_found;
        }

        /// <summary>
        /// The final branch assumes Software is set, so a node with no record throws
        /// NullReferenceException here.
        /// </summary>
        public string[] Get_ID_Name()
        {
            if(Employee != null)
            {
                return new string[] { Employee.IdNum, Employee.FIO };
            }
            else if (MaterialResource != null)
            {
                return new string[] { MaterialResource.Id, MaterialResource.Name };
            }
            else if (InformationResource != null)
            {
                return new string[] { InformationResource.Id, InformationResource.Name };
            }
            else
            {
                return new string[] { Software.Id, Software.Name };
            }
        }
        /// <summary>
        /// Property setters in this class assign fields without raising this event, so a bound view
        /// updates only when OnPropertyChanged is called explicitly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

    }
}
