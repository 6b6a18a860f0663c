/*
 * Keeps an editable register of software assets: a view model loads rows of the "SoftwareAssets"
 * table into SoftwareList and copies the selected row into editable string and bool properties.
 * Those fields are then turned back into a Software object for insert, update and search.
 * Protection and reliability levels are stored as 1–3 but shown as the labels "Низкий", "Средний"
 * and "Высокий", and the two flags are stored as 0/1 but shown as bools. Name and vendor
 * suggestions come from the "VulnsList" table. The window creates the view model, makes it the
 * DataContext, forwards clicks and focus to it, and filters numeric input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IS_TMaRAS.Databases;
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.FunctionalClasses;
using System.Collections.ObjectModel;
using System.Data;

namespace IS_TMaRAS.InformationAssets
{
    /// <summary>
    /// Every property setter raises PropertyChanged with its own name, so any assignment, including
    /// the ones made from SelectedSoftware and ClearFields, refreshes the bound controls.
    /// </summary>
    class SoftwareList_ViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<Software> softwareList = new ObservableCollection<Software>();
        public ObservableCollection<Software> SoftwareList
        {
            get
            {
                return softwareList;
            }
            set
            {
                softwareList = value;
                OnPropertyChanged("SoftwareList");
            }
        }

        /// <summary>
        /// Created once in the constructor and shared by every query the view model makes.
        /// </summary>
        private SQLLiteDB_Connector DBconnector;

        private ObservableCollection<String> searchResults = new ObservableCollection<String>();
        public ObservableCollection<String> SearchResults
        {
            get
            {
                return searchResults;
            }
            set
            {
                searchResults = value;
                OnPropertyChanged("SearchResults");
            }
        }

        private string selectedName = "";
        public string SelectedName
        {
            get
            {
                return selectedName;
            }
            // Each assignment reruns FindSWName before the dropdown decision, so the dropdown
            // opens only if that query returned at least one match and the name is not empty.
            // Typing "a" with three matches opens it; clearing to "" closes it even if matches
            // remain.
            set
            {
                selectedName = value;
                FindSWName();
                if ((!SearchResults.Count.Equals(0)) && (!SelectedName.Equals("")))
                    NameListDropDownFlag = true;
                else
                    NameListDropDownFlag = false;
                OnPropertyChanged("SelectedName");
            }
        }
        private bool nameListDropDownFlag = false;
        public bool NameListDropDownFlag
        {
            get
            {
                return nameListDropDownFlag;
            }
            set
            {

                nameListDropDownFlag = value;
                OnPropertyChanged("NameListDropDownFlag");
            }
        }

        private bool vendorListDropDownFlag = false;
        public bool VendorListDropDownFlag
        {
            get
            {
                return vendorListDropDownFlag;
            }
            set
            {

                vendorListDropDownFlag = value;
                OnPropertyChanged("VendorListDropDownFlag");
            }
        }

        private ObservableCollection<String> searchResultsVendor = new ObservableCollection<String>();
        public ObservableCollection<String> SearchResultsVendor
        {
            get
            {
                return searchResultsVendor;
            }
            set
            {
                searchResultsVendor = value;
                OnPropertyChanged("SearchResultsVendor");
            }
        }
        /// <summary>
        /// Does nothing while no name is entered. Otherwise it opens the vendor dropdown and
        /// refills it from the "Вендор ПО" column of VulnsList, passing SelectedName against
        /// "Название ПО" and 100 as the last argument. The flag is set to true even when the refill
        /// adds nothing.
        /// </summary>
        public void UpdateVendor()
        {
            if (SelectedName.Equals(""))
                return;
            VendorListDropDownFlag = true;
            SearchResultsVendor.Clear();
            foreach (string singleItem in DBconnector.GetColumn("VulnsList", "Название ПО", SelectedName, "Вендор ПО", 100))
            {
                SearchResultsVendor.Add(singleItem);
            }
        }

        private String id = "";
        public String Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        private String name = "";
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        private String vendor = "";

        public String Vendor
        {
            get
            {
                return vendor;
            }
            set
            {
                vendor = value;
                OnPropertyChanged("Vendor");
            }
        }

        /// <summary>
        /// The defaults "0" here and "1" in Copies_num are the exact strings FindSoftware turns
        /// into empty search values.
        /// </summary>
        private String price = "0";
        public String Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
                OnPropertyChanged("Price");
            }
        }

        private String version = "";
        public String Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                OnPropertyChanged("Version");
            }
        }

        private String sw_type = "";
        public String Sw_type
        {
            get
            {
                return sw_type;
            }
            set
            {
                sw_type = value;
                OnPropertyChanged("Sw_type");
            }
        }

        private String stable_class = "";
        public String Stable_class
        {
            get
            {
                return stable_class;
            }
            set
            {
                stable_class = value;
                OnPropertyChanged("Stable_class");
            }
        }

        private String criticality_class = "";
        public String Criticality_class
        {
            get
            {
                return criticality_class;
            }
            set
            {
                criticality_class = value;
                OnPropertyChanged("Criticality_class");
            }
        }

        private String license_type = "";
        public String License_type
        {
            get
            {
                return license_type;
            }
            set
            {
                license_type = value;
                OnPropertyChanged("License_type");
            }
        }

        private String protection_lvl = "";
        public String Protection_lvl
        {
            get
            {
                return protection_lvl;
            }
            set
            {
                protection_lvl = value;
                OnPropertyChanged("Protection_lvl");
            }
        }

        private String reliability_lvl = "";
        public String Reliability_lvl
        {
            get
            {
                return reliability_lvl;
            }
            set
            {
                reliability_lvl = value;
                OnPropertyChanged("Reliability_lvl");
            }
        }

        private bool open_sourse_flg = false;
        public bool Open_sourse_flg
        {
            get
            {
                return open_sourse_flg;
            }
            set
            {
                open_sourse_flg = value;
                OnPropertyChanged("Open_sourse_flg");
            }
        }

        private bool hacked_flg = false;
        public bool Hacked_flg
        {
            get
            {
                return hacked_flg;
            }
            set
            {
                hacked_flg = value;
                OnPropertyChanged("Hacked_flg");
            }
        }
        private String copies_num = "1";
        public String Copies_num
        {
            get
            {
                return copies_num;
            }
            set
            {
                copies_num = value;
                OnPropertyChanged("Copies_num");
            }
        }

        private Software selectedSoftware;

        public Software SelectedSoftware
        {
            get
            {
                return selectedSoftware;
            }
            // Copies a non-null selection into the editable fields. A null selection leaves the
            // fields as they were but still raises the change. Setting SelectedName reruns the
            // name search and may open the dropdown, so the flag is forced back to false right
            // after.
            set
            {
                selectedSoftware = value;
                if (SelectedSoftware != null)
                {
                    Id = SelectedSoftware.Id;
                    Stable_class = SelectedSoftware.Stable_class;
                    SelectedName = SelectedSoftware.Name;
                    NameListDropDownFlag = false;
                    Vendor = SelectedSoftware.Vendor;
                    Price = SelectedSoftware.Price.ToString();
                    Copies_num = SelectedSoftware.Copies_num.ToString();
                    Version = SelectedSoftware.Version;
                    Sw_type = SelectedSoftware.Sw_type;
                    Stable_class = SelectedSoftware.Stable_class;
                    Criticality_class = SelectedSoftware.Criticality_class;
                    License_type = SelectedSoftware.License_type;
                    // Only 1, 2 and 3 have labels. Any other stored level leaves the previous
                    // label in place.
                    switch (SelectedSoftware.Protection_lvl.ToString())
                    {
                        case "1":
                            Protection_lvl = "Низкий";
                            break;
                        case "2":
                            Protection_lvl = "Средний";
                            break;
                        case "3":
                            Protection_lvl = "Высокий";
                            break;
                    }
                    switch (SelectedSoftware.Reliability_lvl.ToString())
                    {
                        case "1":
                            Reliability_lvl = "Низкий";
                            break;
                        case "2":
                            Reliability_lvl = "Средний";
                            break;
                        case "3":
                            Reliability_lvl = "Высокий";
                            break;
                    }
                    // Only a stored 1 counts as true; 0 or any other number gives false.
                    Open_sourse_flg = (SelectedSoftware.Open_sourse_flg == 1) ? true : false;
                    Hacked_flg = (SelectedSoftware.Hacked_flg == 1) ? true : false;
                }
                OnPropertyChanged("SelectedSoftware");
            }
        }

        /// <summary>
        /// Loads the whole table as soon as the view model is built, so the list is filled before
        /// the window first shows.
        /// </summary>
        public SoftwareList_ViewModel()
        {
            DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            SoftwareList = Software.ParseFromDataTable(DBconnector.GetTable("SoftwareAssets"));
        }

        /// <summary>
        /// Refills SearchResults from the "Название ПО" column of VulnsList, matched against
        /// SelectedName, with 100 passed as the last argument. It runs on every SelectedName
        /// assignment.
        /// </summary>
        public void FindSWName()
        {
            SearchResults.Clear();
            foreach (string singleItem in DBconnector.GetColumn("VulnsList", "Название ПО", SelectedName, "Название ПО", 100))
            {
                SearchResults.Add(singleItem);
            }
        }


        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, showing a message and
        /// returning null. The name is required only when AddMode or UpdateMode is true. An Id for
        /// which IDCheck.Check returns true is rejected only in AddMode. Copies must parse as an
        /// int. Price must parse as a double using the current culture's separator.
        /// </summary>
        public Software SoftwareFromFields(bool AddMode = true, bool UpdateMode = true)
        {
            if (SelectedName.Equals("") && (AddMode || UpdateMode))
            {
                MessageBox.Show("Введите название ПО");
                return null;
            }
            if (IDCheck.Check(Id))
            {
                if (AddMode)
                {
                    MessageBox.Show("Инв. номер занят");
                    return null;
                }
            }
            if (!int.TryParse(Copies_num, out int copiesNum))
            {
                MessageBox.Show("Введите корректное количество копий");
                return null;
            }
            if (!double.TryParse(Price, out double price))
            {
                MessageBox.Show("Введите корректную цену");
                return null;
            }


            // Labels that don't match, including the null that ClearFields leaves, fall back to
            // level 1. For example, a null Protection_lvl gives 1.
            int protection_lvl =1;
            int reliability_lvl = 1;
            switch (Protection_lvl)
            {
                case "Низкий":
                    protection_lvl = 1;
                    break;
                case "Средний":
                    protection_lvl = 2;
                    break;
                case "Высокий":
                    protection_lvl = 3;
                    break;
            }
            switch (Reliability_lvl)
            {
                case "Низкий":
                    reliability_lvl = 1;
                    break;
                case "Средний":
                    reliability_lvl = 2;
                    break;
                case "Высокий":
                    reliability_lvl = 3;
                    break;
            }
            int open_sourse_flg = (Open_sourse_flg)?1:0;
            int hacked_flg = (Hacked_flg) ? 1 : 0;

            return new Software(Id, SelectedName, Vendor, Version, copiesNum, price, Sw_type,
                Stable_class, Criticality_class, License_type, protection_lvl, reliability_lvl, open_sourse_flg, hacked_flg);
        }
        /// <summary>
        /// The item is added to SoftwareList only when InsertRowQuery returns true. The method
        /// returns true whenever the fields passed validation, whatever the insert returned.
        /// </summary>
        public bool AddSoftware()
        {
            Software newElement = SoftwareFromFields(true, true);
            if (newElement == null)
                return false;
            if (DBconnector.InsertRowQuery("SoftwareAssets", newElement.ParamsForInsertSQL_query()[0], newElement.ParamsForInsertSQL_query()[1]))
                SoftwareList.Add(newElement);
            return true;
        }

        /// <summary>
        /// Matches the database row using the two parts from the selected item's
        /// ParamsForInsertSQL_query. With nothing selected, the null reference throws and the catch
        /// returns false.
        /// </summary>
        public bool DeleteSoftware()
        {
            try
            {
                if (DBconnector.DeleteQuery("SoftwareAssets", SelectedSoftware.ParamsForInsertSQL_query()[0], SelectedSoftware.ParamsForInsertSQL_query()[1], null))
                {
                    SoftwareList.Remove(SelectedSoftware);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes AddMode false, so an Id already in use is accepted. The old row is matched by the
        /// selected item's insert parameters and rewritten with the new item's update parameters.
        /// </summary>
        public bool UpdateSoftware()
        {
            try
            {
                Software newElement = SoftwareFromFields(false, true);
                if (newElement == null)
                    return false;
                if (DBconnector.UpdateQuery("SoftwareAssets", SelectedSoftware.ParamsForInsertSQL_query()[0], SelectedSoftware.ParamsForInsertSQL_query()[1], newElement.ParamsForUpdateSQL_query()[0], newElement.ParamsForUpdateSQL_query()[1]))
                {
                    // The new item goes in at the old item's index before the old one is removed,
                    // so it keeps its position. With the old item at index 2, the new one takes 2
                    // and the old moves to 3; removing the old one leaves the new one at 2.
                    SoftwareList.Insert(SoftwareList.IndexOf(SelectedSoftware), newElement);
                    SoftwareList.Remove(SelectedSoftware);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts the level labels to "1".."3", or "" when no label matches. Copies "1", price
        /// "0" and unticked flags are also sent as "", so untouched fields send the same value as
        /// cleared ones.
        /// </summary>
        public bool FindSoftware()
        {
            String protectionLvl = "";
            switch (Protection_lvl)
            {
                case "Низкий":
                    protectionLvl = "1";
                    break;
                case "Средний":
                    protectionLvl = "2";
                    break;
                case "Высокий":
                    protectionLvl = "3";
                    break;
            }

            String reliabilityLvl = "";
            switch (Reliability_lvl)
            {
                case "Низкий":
                    reliabilityLvl = "1";
                    break;
                case "Средний":
                    reliabilityLvl = "2";
                    break;
                case "Высокий":
                    reliabilityLvl = "3";
                    break;
            }

            try
            {
                List<String[]> findParams = Software.ParamsForFindSQL_query(new string[] { Id, SelectedName, Vendor, Version, Copies_num.Equals("1") ? "" : Copies_num, Price.Equals("0") ? "" : Price, Sw_type,
                    Stable_class, Criticality_class, License_type, protectionLvl, reliabilityLvl, 
                    (Open_sourse_flg) ? "1" : "", (Hacked_flg) ? "1" : "" });
                // Swaps in a new collection instead of filling the old one, so the SoftwareList
                // change notification rebinds the list. If anything throws, the list is left as it
                // was and the method returns false.
                SoftwareList = Software.ParseFromDataTable(DBconnector.FindRowQuery("SoftwareAssets", findParams[0], findParams[1]));
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the current list, including a search result, with the full table.
        /// </summary>
        public void ReloadSoftware()
        {
            SoftwareList = Software.ParseFromDataTable(DBconnector.GetTable("SoftwareAssets"));
        }
        /// <summary>
        /// Setting SelectedName to "" closes the name dropdown but still runs FindSWName. Price and
        /// Copies_num become "" rather than their defaults, so SoftwareFromFields rejects them
        /// until they are filled in again, while FindSoftware sends them as "".
        /// </summary>
        public void ClearFields()
        {
            Id = "";
            SelectedName = "";
            Vendor = "";
            Version = "";
            Price = "";
            Copies_num = "";
            Sw_type = "";
            Stable_class = "";
            Criticality_class = "";
            License_type = "";
            Protection_lvl = null;
            Reliability_lvl = null;
            Open_sourse_flg = false;
            Hacked_flg = false;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given. With no
        /// subscribers the event is null and nothing is raised.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }


    /// <summary>
    /// Логика взаимодействия для SoftwareList_Window.xaml
    /// </summary>
    public partial class SoftwareList_Window : Window
    {
        SoftwareList_ViewModel softwareList_ViewModel;
        /// <summary>
        /// The view model, and with it the initial table load, is created after
        /// InitializeComponent, and then it is set as the DataContext for every binding.
        /// </summary>
        public SoftwareList_Window()
        {
            InitializeComponent();
            softwareList_ViewModel = new SoftwareList_ViewModel();
            this.DataContext = softwareList_ViewModel;
        }

        /// <summary>
        /// Vendor suggestions are reloaded every time the vendor box gets focus, based on the name
        /// entered at that moment.
        /// </summary>
        private void Vendor_GotFocus(object sender, RoutedEventArgs e)
        {
            softwareList_ViewModel.UpdateVendor();
        }

        /// <summary>
        /// These handlers discard the bool results. The only messages the user sees come from
        /// validation in SoftwareFromFields.
        /// </summary>
        private void AddSoftware_Click(object sender, RoutedEventArgs e)
        {
            softwareList_ViewModel.AddSoftware();
        }

        private void DeleteSoftware_Click(object sender, RoutedEventArgs e)
        {
            softwareList_ViewModel.DeleteSoftware();
        }

        private void ChangeSoftware_Click(object sender, RoutedEventArgs e)
        {
            softwareList_ViewModel.UpdateSoftware();
        }

        private void Clear_Fields_Click(object sender, RoutedEventArgs e)
        {
            softwareList_ViewModel.ClearFields();
        }

        private void FindSoftware_Click(object sender, RoutedEventArgs e)
        {
           softwareList_ViewModel.FindSoftware();
        }

        private void ReloadSoftware_Click(object sender, RoutedEventArgs e)
        {
            softwareList_ViewModel.ReloadSoftware();
        }
        /// <summary>
        /// Marks typed text as handled, which blocks it, unless every character is a digit or a
        /// control character. Separators such as "." or "," are blocked, so only whole numbers can
        /// be typed.
        /// </summary>
        private void MaskNumericInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !TextIsNumeric(e.Text);
        }
        /// <summary>
        /// Cancels pastes that carry no string, or whose string has any non-digit character. "120"
        /// is accepted; "12a" is cancelled.
        /// </summary>
        private void MaskNumericPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                String pasteText = (String)e.DataObject.GetData(typeof(String));
                if (!TextIsNumeric(pasteText))
                    e.CancelCommand();
            }
            else
                e.CancelCommand();
        }

        /// <summary>
        /// All returns true for an empty string, so empty input passes. char.IsDigit also accepts
        /// Unicode decimal digits outside 0–9.
        /// </summary>
        bool TextIsNumeric(string input) =>
input.All(c => char.IsDigit(c) || char.IsControl(c));
    }
}
