/*
 * Holds both the view model and the code-behind for the material-resources window, which works
 * like the information-resources form but over the MaterialResources table, with owner and count
 * fields and only two ratings. The window creates the view model, sets it as DataContext and
 * forwards each button to it. The view model keeps the fields as notifying strings, fills them
 * from the selected row, builds a MaterialResource from them for add and update, and replaces the
 * whole list on find and reload. Setting Owner also queries the Employees table and publishes the
 * result as FindedEmployeeID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IS_TMaRAS.Databases;
using IS_TMaRAS.FunctionalClasses;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data;
using System.Runtime.CompilerServices;

namespace IS_TMaRAS.InformationAssets
{
    class MaterialResources_ViewModel : INotifyPropertyChanged
    {
        private string name = "";
        private string id = "";
        private string owner = "";
        /// <summary>
        /// Count starts at "1": ParseFromFields falls back to 1 for an unparseable count, and
        /// FindResource treats exactly "1" as no count filter.
        /// </summary>
        private string count = "1";
        private string category = "";
        private string price = "0";
        private string recoverability = "";
        private string critically = "";
        private string secret = "";
        /// <summary>
        /// Within this class it is written only by the Owner setter, so it stays null until Owner
        /// is first assigned.
        /// </summary>
        private string[] findedEmployeeID;

        SQLLiteDB_Connector DBconnector;

        private ObservableCollection<ObjectClasses.MaterialResource> materialResList = new ObservableCollection<ObjectClasses.MaterialResource>();
        private ObjectClasses.MaterialResource selectedResource;
        /// <summary>
        /// The connector must be set before anything assigns Owner, since the Owner setter queries
        /// through it; the field initializers bypass the setter, so no query runs during
        /// construction.
        /// </summary>
        public MaterialResources_ViewModel()
        {
            DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            MaterialResList = ObjectClasses.MaterialResource.ParseFromDataTable(DBconnector.GetTable("MaterialResources"));
        }
        

        public string Name 
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }
        /// <summary>
        /// Each assignment, including those made by selection and ClearFields, calls GetColumn on
        /// the Employees table with the new value and stores the returned values as
        /// FindedEmployeeID before owner changes, so the FindedEmployeeID notice comes first. A
        /// failing query throws out of the setter and leaves owner unchanged.
        /// </summary>
        public string Owner
        {
            get { return owner; }
            set
            {
                FindedEmployeeID = DBconnector.
                    GetColumn("Employees", "Идентификационный номер", value, "Идентификационный номер",100).ToArray();
                owner = value;
                OnPropertyChanged("Owner");
            }
        }
        public string Category
        {
            get { return category; }
            set
            {
                category = value;
                OnPropertyChanged("Category");
            }
        }
        public string Count
        {
            get { return count; }
            set
            {
                count = value;
                OnPropertyChanged("Count");
            }
        }
        public string Price
        {
            get { return price; }
            set
            {
                price = value;
                OnPropertyChanged("Price");
            }
        }
        public string Recoverability
        {
            get { return recoverability; }
            set
            {
                recoverability = value;
                OnPropertyChanged("Recoverability");
            }
        }
        public string Critically
        {
            get { return critically; }
            set
            {
                critically = value;
                OnPropertyChanged("Critically");
            }
        }
        public  string Secret
        {
            get { return secret; }
            set
            {
                secret = value;
                OnPropertyChanged("Secret");
            }
        }
        public string[] FindedEmployeeID
        {
            get { return findedEmployeeID; }
            set
            {
                findedEmployeeID = value;
                OnPropertyChanged("FindedEmployeeID");
            }
        }
        public ObservableCollection<ObjectClasses.MaterialResource> MaterialResList
        {
            get => materialResList;
            set
            {
                materialResList = value;
                OnPropertyChanged("MaterialResList");
            }
        }
        /// <summary>
        /// Assigning a resource copies its values into the fields, which also runs the Employees
        /// query through Owner; Count and Price become their decimal text, and a rating outside
        /// 1..3 becomes "" here rather than null.
        /// </summary>
        public ObjectClasses.MaterialResource SelectedMaterialResource
        {
            get => selectedResource;
            set
            {   
                    selectedResource = value;
                    if (SelectedMaterialResource != null)
                    {
                        Name = SelectedMaterialResource.Name;
                        Id = SelectedMaterialResource.Id;
                        Owner = SelectedMaterialResource.Owner;
                        Count = SelectedMaterialResource.Count.ToString();
                        Category = SelectedMaterialResource.Category;
                        Price = SelectedMaterialResource.Price.ToString();
                        switch (SelectedMaterialResource.Recoverability)
                        {
                            case 1:
                                Recoverability = "Низкая"; break;
                            case 2:
                                Recoverability = "Средняя"; break;
                            case 3:
                                Recoverability = "Высокая"; break;
                            default:
                                Recoverability = ""; break;
                        }
                        switch (SelectedMaterialResource.Critically)
                        {
                            case 1:
                                Critically = "Низкая"; break;
                            case 2:
                                Critically = "Средняя"; break;
                            case 3:
                                Critically = "Высокая"; break;
                            default:
                                Critically = ""; break;
                        }
                        Secret = SelectedMaterialResource.Secret;

                    // The notice is raised only when the selection is not null.
                    OnPropertyChanged("SelectedMaterialResource");
                }
            }
        }
        /// <summary>
        /// Checks in order and stops at the first failure with a message box and null: a taken
        /// identifier in add mode, an empty name, then a price that is not a whole number.
        /// IDCheck.Check is evaluated in both modes because &amp; does not short-circuit. Unlike
        /// price, a bad count is not rejected: "", "x" or "3000000000" all become 1.
        /// </summary>
        public ObjectClasses.MaterialResource ParseFromFields(bool AddMode = true)
        {
            if (IDCheck.Check(Id) & AddMode)
            {
                System.Windows.MessageBox.Show("Идентификатор занят");
                return null;
            }
            if (Name.Equals(""))
            {
                System.Windows.MessageBox.Show("Введите название");
                return null;
            }
            int price = 0;
            if (!Int32.TryParse(Price, out price))
            {
                System.Windows.MessageBox.Show("Введите цену");
                return null;
            }
            // Unmatched rating labels, such as "" after ClearFields, leave the value at 0.
            int recoverability = 0, count = 1, critecal = 0;
            if (!Int32.TryParse(Count, out count)) count = 1;
            switch (Recoverability)
            {
                case "Низкая":
                    recoverability = 1;
                    break;
                case "Средняя":
                    recoverability = 2;
                    break;
                case "Высокая":
                    recoverability = 3;
                    break;
            }
            switch (Critically)
            {
                case "Низкая":
                    critecal = 1;
                    break;
                case "Средняя":
                    critecal = 2;
                    break;
                case "Высокая":
                    critecal = 3;
                    break;
            }


            // The argument order here is the same field order FindResource sends for searches.
            return new ObjectClasses.MaterialResource(Name, Id, Owner, Category, count, price, recoverability, critecal, Secret);
        }
        /// <summary>
        /// Returns false only when ParseFromFields yields null; after that it returns true, and the
        /// list gains the item only if InsertRowQuery reports success.
        /// </summary>
        public bool AddResource()
        {
            ObjectClasses.MaterialResource newResource = ParseFromFields();
            if (newResource == null) return false;

            var QueryArgs = newResource.ParamsForInsertSQL_query();
            if (DBconnector.InsertRowQuery("MaterialResources", QueryArgs[0], QueryArgs[1]))
            {
                MaterialResList.Add(newResource);
            }
            return true;
        }
        public bool DeleteResource()
        {
            try
            {
                // The selected resource's insert pair is reused as the row match for DeleteQuery;
                // any exception in the block is caught and turned into false.
                var QueryArgs = SelectedMaterialResource.ParamsForInsertSQL_query();
                if (DBconnector.DeleteQuery("MaterialResources", QueryArgs[0], QueryArgs[1],null))
                {
                    MaterialResList.Remove(SelectedMaterialResource);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool FindResource()
        {
            try
            {
                string recoverability = "", critically = "";
                switch (Recoverability)
                {
                    case "Низкая":
                        recoverability = "1";
                        break;
                    case "Средняя":
                        recoverability = "2";
                        break;
                    case "Высокая":
                        recoverability = "3";
                        break;
                }
                switch (Critically)
                {
                    case "Низкая":
                        critically = "1";
                        break;
                    case "Средняя":
                        critically = "2";
                        break;
                    case "Высокая":
                        critically = "3";
                        break;
                }
                // Unset ratings go as "", and the defaults Count "1" and Price "0" are also sent
                // as "", the same as an empty text field; the array follows the constructor order
                // used in ParseFromFields.
                var QueryArgs = ObjectClasses.MaterialResource.ParamsForFindSQL_query(
                    new string[] { 
                        Name, 
                        Id, 
                        Owner, 
                        Category, 
                        Count.Equals("1")?"":Count, 
                        Price.Equals("0")?"":Price, 
                        recoverability, 
                        critically, 
                        Secret });
                // The query result replaces the list as a new collection; if anything before this
                // assignment throws, the old list stays and false is returned.
                MaterialResList = ObjectClasses.MaterialResource.ParseFromDataTable(DBconnector.FindRowQuery("MaterialResources",QueryArgs[0],QueryArgs[1]));
                return true;
            }
            catch  {
                return false;
            }
        }

        public void ReloadResource()
        {
            MaterialResList = ObjectClasses.MaterialResource.ParseFromDataTable(DBconnector.GetTable("MaterialResources"));
        }

        public bool UpdateResource()
        {
            try
            {
                // AddMode false skips the identifier check so an edited resource may keep its own
                // identifier; the selected resource's insert pair matches the old row and the new
                // one's update pair gives the new values.
                ObjectClasses.MaterialResource newResource = ParseFromFields(false);
                if (newResource == null) return false;

                var QueryArgs_SelectedResource = SelectedMaterialResource.ParamsForInsertSQL_query();
                var QueryArgs_NewResource = newResource.ParamsForUpdateSQL_query();
                if (DBconnector.UpdateQuery("MaterialResources", QueryArgs_SelectedResource[0], QueryArgs_SelectedResource[1], QueryArgs_NewResource[0], QueryArgs_NewResource[1]))
                {
                    // Insert at the old index, then remove the old item, so the edited row stays
                    // in place: a selection at 0 puts the new item at 0 and shifts the old to 1
                    // before it is removed. A selection missing from the list makes IndexOf return
                    // -1 and Insert throw, which the catch turns into false.
                    MaterialResList.Insert(MaterialResList.IndexOf(SelectedMaterialResource), newResource);
                    MaterialResList.Remove(SelectedMaterialResource);
                }
                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Resets the fields to their initial defaults; the Owner assignment also reruns the
        /// Employees query with an empty value.
        /// </summary>
        public void ClearFields()
        {
            Name = "";
            Id = "";
            Owner = "";
            Count = "1";
            Category = "";
            Price = "0";
            // The fields are cleared to "", while the information-assets form clears its ratings to null;
            // both count as "unset" in the switches.
            Recoverability = "";
            Critically = "";
            Secret = "";
        }
         

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass names explicitly, so CallerMemberName only matters when a caller omits
        /// prop.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }

    /// <summary>
    /// Логика взаимодействия для MaterialResources.xaml
    /// </summary>
    public partial class MaterialResources_Window : Window
    {
        /// <summary>
        /// The constructor creates the view model that serves both as DataContext and as the target
        /// of every click handler.
        /// </summary>
        MaterialResources_ViewModel MaterialResources_ViewModel;
        public MaterialResources_Window()
        {
            InitializeComponent();
            MaterialResources_ViewModel = new MaterialResources_ViewModel();
            this.DataContext = MaterialResources_ViewModel;
        }

        
     
        /// <summary>
        /// Each handler ignores the bool the view model returns; results show through message boxes
        /// from the view model or through changes to the bound list.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            MaterialResources_ViewModel.AddResource();
        }

        private void Change_Click(object sender, RoutedEventArgs e)
        {
            MaterialResources_ViewModel.UpdateResource();      
        }

        private void Find_Click(object sender, RoutedEventArgs e)
        {
            MaterialResources_ViewModel.FindResource();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            MaterialResources_ViewModel.DeleteResource();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            MaterialResources_ViewModel.ClearFields();
        }

        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            MaterialResources_ViewModel.ReloadResource();
        }

        //Блок ввода только цифровых символов
        private void MaskNumericInput(object sender, TextCompositionEventArgs e)
        {     
            // Handling the event discards the typed text, so characters like "-" never enter the
            // box.
            e.Handled = !TextIsNumeric(e.Text);
        }
        private void MaskNumericPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted string data is kept only if every character is a digit or control character;
            // a paste with no string form is cancelled.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));

                if (!TextIsNumeric(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
        private bool TextIsNumeric(string input)
        {
            // An empty string passes, since All is true over no characters.
            return input.All(c => char.IsDigit(c) || char.IsControl(c));
        }
    }
}
