/*
 * Backs the vulnerabilities editor with the VulnsList table of the FSTEC database file. The
 * table's rows become Vulnerabilities, and its columns become Field_Value_Collection, a list of
 * editable entries. Selecting a vulnerability copies its values into those entries by position.
 * Insert, find and update build a vulnerability from the entries through ParseVulnerability, while
 * delete and update match rows on the selected item's own values. The in-memory list changes only
 * when the connector reports success or, for find, returns a table.
 */
using IS_TMaRAS.ObjectClasses;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;

namespace IS_TMaRAS.Databases
{
    class FSTEC_Vulnerabilities_ViewModel : INotifyPropertyChanged
    {
        private SQLLiteDB_Connector DBconnector;

        private System.Collections.ObjectModel.ObservableCollection<Field_Value> field_Value_Collection;
        public FSTEC_Vulnerabilities_ViewModel()
        {
            DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            DataTable dt = DBconnector.GetTable("VulnsList");
            // The rows and the field entries come from the same table, because
            // UpdateField_Value_Collection and ParseVulnerability pair entries with values by
            // index.
            Vulnerabilities = ObjectClasses.IS_Vulnerability.ParseFromDataTable(dt);
            Field_Value_Collection = Field_Value.GetFieldsList(dt);
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so after FindVulnerabilities or ReloadVulns
        /// replace this collection the window assigns it to the grid itself.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ObjectClasses.IS_Vulnerability> Vulnerabilities { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Field_Value> Field_Value_Collection
        {
            get => field_Value_Collection;
            set
            {
                field_Value_Collection = value;
                OnPropertyChanged("Field_Value_Collection");
            }
        }
        private ObjectClasses.IS_Vulnerability selectedVulnerability;
        public ObjectClasses.IS_Vulnerability SelectedVulnerability 
        { 
            get
            {
                return selectedVulnerability;
            }
            set
            {
                selectedVulnerability = value;
                // A null selection leaves the entries holding their previous values.
                if (SelectedVulnerability != null)
                {
                    Field_Value_Collection = UpdateField_Value_Collection();
                }
                OnPropertyChanged("SelectedVulnerability");
            }
        }

        /// <summary>
        /// Writes the selected vulnerability's value array from ParamsForInsertSQL_query()[1] into
        /// the existing entries by position, so vals[0] goes to entry 0. It returns the same
        /// collection, and the property setter then raises the change notification. A selection is
        /// required, and it must have at least as many values as there are entries.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Field_Value> UpdateField_Value_Collection()
        {
            string[] vals = SelectedVulnerability.ParamsForInsertSQL_query()[1];
            for(int i = 0; i < Field_Value_Collection.Count; i++)
            {
                Field_Value_Collection[i].Value = vals[i];
            }
            return Field_Value_Collection;
        }

        /// <summary>
        /// Collects the entry values in collection order, which is the table's column order, and
        /// passes them to the IS_Vulnerability constructor.
        /// </summary>
        public ObjectClasses.IS_Vulnerability ParseVulnerability()
        {
            List<string> vals = new List<string>();
            foreach (Field_Value field_Value in Field_Value_Collection)
            {
                vals.Add(field_Value.Value);
            }
            ObjectClasses.IS_Vulnerability result = new ObjectClasses.IS_Vulnerability(vals);
            return result;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        /// <summary>
        /// Each ParseVulnerability call builds a new object from the current entries, so the column
        /// names, the values and the added list item come from separate objects. A false result
        /// from the connector leaves the list unchanged and returns false.
        /// </summary>
        public bool InsertVulnerabilityToDatabase()
        {
            if (DBconnector.InsertRowQuery("VulnsList", ParseVulnerability().ParamsForInsertSQL_query()[0], ParseVulnerability().ParamsForInsertSQL_query()[1]))
            {
                Vulnerabilities.Add(ParseVulnerability());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches VulnsList with ParamsForFindSQL_query of the edited entries and replaces
        /// Vulnerabilities with the matching rows. Any exception returns false and keeps the old
        /// list.
        /// </summary>
        public bool FindVulnerabilities()
        {
            try
            {
                Vulnerabilities = ObjectClasses.IS_Vulnerability.ParseFromDataTable(DBconnector.FindRowQuery("VulnsList", ParseVulnerability().ParamsForFindSQL_query()[0], ParseVulnerability().ParamsForFindSQL_query()[1]));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool DeleteVulnerability()
        {
            try
            {
                // Rows are matched on every column value of the selected vulnerability. A
                // connector result of false, like an exception, gives false.
                if (DBconnector.DeleteQuery("VulnsList", SelectedVulnerability.ParamsForInsertSQL_query()[0], SelectedVulnerability.ParamsForInsertSQL_query()[1], null))
                {
                    Vulnerabilities.Remove(SelectedVulnerability);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool UpdateVulnerability()
        {
            try
            {
                // The old values of the selected row select what to update and the editor values
                // supply the new ones. The list entry is swapped, and true returned, only when the
                // connector reports success.
                if (DBconnector.UpdateQuery("VulnsList", SelectedVulnerability.ParamsForInsertSQL_query()[0], SelectedVulnerability.ParamsForInsertSQL_query()[1], ParseVulnerability().ParamsForUpdateSQL_query()[0], ParseVulnerability().ParamsForUpdateSQL_query()[1]))
                {
                    Vulnerabilities.Remove(SelectedVulnerability);
                    Vulnerabilities.Add(ParseVulnerability());
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rereads the whole table and replaces the list. The field entries keep their values.
        /// </summary>
        public void ReloadVulns()
        {
            DataTable dt = DBconnector.GetTable("VulnsList");
            Vulnerabilities = ObjectClasses.IS_Vulnerability.ParseFromDataTable(dt);
        }

        /// <summary>
        /// Blanks each entry value in place. The collection object itself is not replaced.
        /// </summary>
        public void Clear_Field_Values()
        {
            for (int i = 0; i < Field_Value_Collection.Count; i++)
            {
                Field_Value_Collection[i].Value = "";
            }
        }
    }
}
