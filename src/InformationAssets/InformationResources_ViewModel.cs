/*
 * Backs a WPF form for information resources. It holds the form's text fields as notifying string
 * properties and keeps an observable list loaded from the Resources table. Button actions become
 * calls on the SQLite connector. Selecting a row copies its values into the fields and turns the
 * 1..3 ratings into the labels Низкая, Средняя and Высокая (low, medium, high). ResourceFromFields
 * goes the other way: it validates the fields and builds a new InformationResource. Add, update
 * and delete change the database first and touch the list only when the connector reports success,
 * while find and reload replace the whole list with a new query result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

namespace IS_TMaRAS.InformationAssets
{
    /// <summary>
    /// Every property setter raises PropertyChanged with its own name, so bound controls refresh
    /// whenever the view model writes a field, including the writes made inside
    /// SelectedInformationResource and ClearFields.
    /// </summary>
    class InformationResources_ViewModel : INotifyPropertyChanged
    {
        private string name = "";
        private string id = "";
        private string recoverability = "";
        private string value = "";
        /// <summary>
        /// Price starts at "0" rather than "" so that ResourceFromFields can parse it without
        /// asking for a price, and FindResource treats exactly "0" as no price filter.
        /// </summary>
        private string price = "0";
        private string critically = "";
        private string category = "";
        private string secret = "";

        /// <summary>
        /// One connector is opened in the constructor and shared by every query this view model
        /// runs.
        /// </summary>
        IS_TMaRAS.Databases.SQLLiteDB_Connector DBconnector;

        private ObservableCollection<ObjectClasses.InformationResource> infoResList = new ObservableCollection<ObjectClasses.InformationResource>();
        private ObjectClasses.InformationResource selectedInformationResource;

        /// <summary>
        /// Loads the full Resources table at construction, so the list is already filled when the
        /// window binds to it.
        /// </summary>
        public InformationResources_ViewModel()
        {
            DBconnector = new Databases.SQLLiteDB_Connector("FSTEC_Database.db");
            InfoResList = ObjectClasses.InformationResource.ParseFromDataTable(DBconnector.GetTable("Resources"));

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
        public string Recoverability
        {
            get { return recoverability; }
            set
            {
                recoverability = value;
                OnPropertyChanged("Recoverability");
            }
        }
        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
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
        public string Category
        {
            get { return category; }
            set
            {
                category = value;
                OnPropertyChanged("Category");
            }
        }
        public string Secret
        {
            get { return secret; }
            set
            {
                secret = value;
                OnPropertyChanged("Secret");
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
        /// <summary>
        /// Find and reload assign a new collection here instead of editing it, and the notice makes
        /// bindings switch to it; add, update and delete edit the current collection in place.
        /// </summary>
        public ObservableCollection<ObjectClasses.InformationResource> InfoResList
        {
            get => infoResList;
            set
            {
                infoResList = value;
                OnPropertyChanged("InfoResList");
            }
        }
        /// <summary>
        /// Setting a resource copies each of its values into the matching field; setting null
        /// leaves the fields as they were and only raises the notice.
        /// </summary>
        public ObjectClasses.InformationResource SelectedInformationResource
        {
            get => selectedInformationResource;
            set
            {
                selectedInformationResource = value;
                if (SelectedInformationResource != null)
                {
                    Name = SelectedInformationResource.Name;
                    Id = SelectedInformationResource.Id;
                    // A rating outside 1..3, such as 0 for an entry saved without one, clears the
                    // field as ClearFields does.
                    switch (SelectedInformationResource.Recoverability)
                    {
                        case 1:
                            Recoverability = "Низкая"; break;
                        case 2:
                            Recoverability = "Средняя"; break;
                        case 3:
                            Recoverability = "Высокая"; break;
                        default:
                            Recoverability = null; break;
                    }
                    switch (SelectedInformationResource.Value)
                    {
                        case 1:
                            Value = "Низкая"; break;
                        case 2:
                            Value = "Средняя"; break;
                        case 3:
                            Value = "Высокая"; break;
                        default:
                            Value = null; break;
                    }
                    // The integer price is shown as plain decimal text, so 1500 becomes "1500",
                    // which ResourceFromFields parses back.
                    Price = SelectedInformationResource.Price.ToString();
                    switch (SelectedInformationResource.Critically)
                    {
                        case 1:
                            Critically = "Низкая"; break;
                        case 2:
                            Critically = "Средняя"; break;
                        case 3:
                            Critically = "Высокая"; break;
                        default:
                            Critically = null; break;
                    }
                    Category = SelectedInformationResource.Category;
                    Secret = SelectedInformationResource.Secret;
                }
                OnPropertyChanged("SelectedInformationResource");
            }
        }

        /// <summary>
        /// Resets the form to the values the fields start with, except the three ratings, which
        /// start as "" but are reset to null.
        /// </summary>
        public void ClearFields()
        {
            Name = "";
            Id = "";
            // The rating fields are cleared to null, not "", and the switches in
            // ResourceFromFields and FindResource treat both the same, as "no value".
            Recoverability = null;
            Value = null;
            Price = "0";
            Critically = null;
            Category = "";
            Secret = "";
        }

        /// <summary>
        /// Validates in a fixed order and stops at the first failure with a message box and a null
        /// result: a taken identifier (add mode only), an empty name, then a price that is not a
        /// whole number. Because &amp; does not short-circuit, IDCheck.Check runs even when AddMode
        /// is false, but its result is then ignored.
        /// </summary>
        public ObjectClasses.InformationResource ResourceFromFields(bool AddMode = true)
        {
            if (FunctionalClasses.IDCheck.Check(Id) & AddMode)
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
            // TryParse fails on "" and on values past Int32.MaxValue, so "3000000000" is rejected
            // with the same message as an empty price.
            if (!Int32.TryParse(Price, out price))
            {
                System.Windows.MessageBox.Show("Введите цену");
                return null;
            }
            // A label that matches no case, such as null or "", leaves that rating at 0 in the new
            // resource.
            int recoverability = 0, value = 0, critically = 0;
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
            switch (Value)
            {
                case "Низкая":
                    value = 1;
                    break;
                case "Средняя":
                    value = 2;
                    break;
                case "Высокая":
                    value = 3;
                    break;
            }
            switch (Critically)
            {
                case "Низкая":
                    critically = 1;
                    break;
                case "Средняя":
                    critically = 2;
                    break;
                case "Высокая":
                    critically = 3;
                    break;
            }

            return new ObjectClasses.InformationResource(Name, Id, recoverability, value, price, critically, Category, Secret);
        }

        /// <summary>
        /// Returns false only when the fields do not form a resource; once one is built it returns
        /// true, and the list gains the item only when InsertRowQuery reports success.
        /// </summary>
        public bool AddResource()
        {
            ObjectClasses.InformationResource newResource = ResourceFromFields();
            if (newResource == null) return false;

            var QueryArgs = newResource.ParamsForInsertSQL_query();
            if (DBconnector.InsertRowQuery("Resources", QueryArgs[0], QueryArgs[1]))
            {
                InfoResList.Add(newResource);
            }
            return true;
        }

        /// <summary>
        /// The pair built for an insert of the selected resource is reused as the row match for
        /// DeleteQuery, and the item leaves the list only when the delete reports success. Any
        /// exception in the block is caught and returned as false.
        /// </summary>
        public bool DeleteResource()
        {
            try
            {
                var QueryArgs = SelectedInformationResource.ParamsForInsertSQL_query();
               if ( DBconnector.DeleteQuery("Resources", QueryArgs[0], QueryArgs[1], null))
                {
                    InfoResList.Remove(SelectedInformationResource);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the rating labels back into "1".."3", with "" for unset, and sends all fields in
        /// constructor order to ParamsForFindSQL_query; the default price "0" is sent as "" like an
        /// empty text field. The result replaces the whole list, and if anything throws before that
        /// assignment the old list stays and false is returned.
        /// </summary>
        public bool FindResource()
        {
            try
            {
                string recoverability = "", value = "", critically = "";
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
                switch (Value)
                {
                    case "Низкая":
                        value = "1";
                        break;
                    case "Средняя":
                        value = "2";
                        break;
                    case "Высокая":
                        value = "3";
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

                var QueryArgs = ObjectClasses.InformationResource.ParamsForFindSQL_query(
                    new string[] {
                        Name,
                        Id,
                        recoverability,
                        value,
                        Price.Equals("0")?"":Price,
                        critically,
                        Category,
                        Secret });
                InfoResList = ObjectClasses.InformationResource.ParseFromDataTable(DBconnector.FindRowQuery("Resources", QueryArgs[0], QueryArgs[1]));
                return true;
            }
            catch  {
                return false;
            }
        }

        public void ReloadResource()
        {
            InfoResList = ObjectClasses.InformationResource.ParseFromDataTable(DBconnector.GetTable("Resources"));
        }

        /// <summary>
        /// Passes false so the identifier check is skipped, letting an edited resource keep its own
        /// identifier. The selected resource's insert pair identifies the old row and the new
        /// resource's update pair supplies the new values.
        /// </summary>
        public bool UpdateResource()
        {
            try
            {
                ObjectClasses.InformationResource newResource = ResourceFromFields(false);
                if (newResource == null) return false;

                var QueryArgs_SelectedResource = SelectedInformationResource.ParamsForInsertSQL_query();
                var QueryArgs_NewResource = newResource.ParamsForUpdateSQL_query();
                if (DBconnector.UpdateQuery("Resources", QueryArgs_SelectedResource[0], QueryArgs_SelectedResource[1], QueryArgs_NewResource[0], QueryArgs_NewResource[1]))
                {
                    // Inserting before removing keeps the position: with the selection at index 2,
                    // the new item goes to 2, the old one shifts to 3 and is then removed. If the
                    // selection is not in the list, IndexOf gives -1, Insert throws after the
                    // database update has run, and the catch returns false.
                    InfoResList.Insert(InfoResList.IndexOf(SelectedInformationResource), newResource);
                    InfoResList.Remove(SelectedInformationResource);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass their property name explicitly; CallerMemberName fills prop only when a
        /// caller omits it.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
