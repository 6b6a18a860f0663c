/*
 * Holds a field name and its value as a pair that raises PropertyChanged on every set, so bound
 * grids refresh when either changes. The two GetFieldsList builders produce such pairs either from
 * a table's column names with blank values or from two parallel arrays.
 */
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;

namespace IS_TMaRAS.ObjectClasses
{
    /// <summary>
    /// One field name with its editable value, as listed in the field grids.
    /// </summary>
    public class Field_Value : INotifyPropertyChanged
    {
        private string field;
        private string value;
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        public string Field 
        {
            get => this.field;
            set
            {
                this.field = value;
                OnPropertyChanged("Field");
            }
        }
        public string Value
        {
            // In a getter, value names the field, since the contextual keyword exists only in
            // setters; the setter needs this.value to tell the field from the incoming value.
            get => value;
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }
        public Field_Value(string field, string value)
        {
            Field = field;
            Value = value;
        }
        public static System.Collections.ObjectModel.ObservableCollection<Field_Value> GetFieldsList(System.Data.DataTable dt)
        {
            System.Collections.ObjectModel.ObservableCollection<Field_Value> result = new System.Collections.ObjectModel.ObservableCollection<Field_Value>();
            // Only the columns are read and rows are ignored, so a table with no rows still yields
            // one empty-valued entry per column.
            foreach (DataColumn column in dt.Columns)
            {
                result.Add(new Field_Value(column.ColumnName, ""));
            }
            return result;
        }
        /// <summary>
        /// Pairs each field name with the value at the same index, so values must hold at least as
        /// many entries as fields.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<Field_Value> GetFieldsList(string[] fields, string[] values)
        {
            System.Collections.ObjectModel.ObservableCollection<Field_Value> result = new System.Collections.ObjectModel.ObservableCollection<Field_Value>();
            for (int i = 0; i < fields.Length; i++)
            {
                // Entries of values past fields.Length are ignored.
                result.Add(new Field_Value(fields[i], values[i]));
            }
            return result;
        }
    }
}
