/*
 * Backs a WPF window for keeping employee records: the window's button handlers forward to
 * Employee_ViewModel, which is its DataContext and holds both the edit fields and the displayed
 * list. The view model loads the Employees table when it is built. It builds an Employee from the
 * bound fields to add or update, deletes the selected row, and replaces the whole list with search
 * results. Picking a row through SelectedEmployee copies its values into the fields, so Change and
 * Delete act on the selected row while the fields carry the new values. Two handlers limit typed
 * and pasted input to digits.
 */
using IS_TMaRAS.Databases;
using IS_TMaRAS.ObjectClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IS_TMaRAS.InformationAssets
{
    /// <summary>
    /// Логика взаимодействия для EmployeeList_Window.xaml
    /// </summary>
    public partial class Employee_Assets : Window
    {
        /// <summary>
        /// Created once in the constructor and shared by every click handler, so all buttons act on
        /// the same fields, list and selection.
        /// </summary>
        Employee_ViewModel Employee_ViewModel;
        public Employee_Assets()
        {

            InitializeComponent();
            Employee_ViewModel = new Employee_ViewModel();

            // Set after the view model exists, so the bindings read the list its constructor
            // already loaded.
            this.DataContext = Employee_ViewModel;
        }
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            Employee_ViewModel.AddEmployee();
        }
        private void Change_Click(object sender, RoutedEventArgs e)
        {
            Employee_ViewModel.UpdateEmployee();
        }
        private void Find_Click(object sender, RoutedEventArgs e)
        {
            Employee_ViewModel.FindEmployee();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            Employee_ViewModel.DeleteEmployee();
        }
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            Employee_ViewModel.ClearFields();
        }

        /// <summary>
        /// Setting Handled to true drops the typed text, so only digits and control characters
        /// reach the box; for example "7" passes and "a" is discarded.
        /// </summary>
        private void MaskNumericInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !TextIsNumeric(e.Text);
        }
        /// <summary>
        /// A paste is checked as a whole: a string with any non-digit, such as "12a", is cancelled
        /// entirely, and data with no string form is cancelled too.
        /// </summary>
        private void MaskNumericPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                String input = (String)e.DataObject.GetData(typeof(String));
                if (!TextIsNumeric(input))
                {
                    e.CancelCommand();
                }
            }
            else
                e.CancelCommand();
        }

        /// <summary>
        /// An empty string counts as numeric because All is true when there are no characters;
        /// control characters are allowed so keys such as backspace are not blocked.
        /// </summary>
        private bool TextIsNumeric(String input)
        {
            return input.All(c => char.IsDigit(c) || char.IsControl(c));
        }
    }
    /// <summary>
    /// Holds the editable field values, the shown employee list and the selection, and turns field
    /// edits into database calls through one connector.
    /// </summary>
    class Employee_ViewModel : INotifyPropertyChanged
    {
        SQLLiteDB_Connector DBconnector;
        /// <summary>
        /// Replaced wholesale by the constructor and by FindEmployee; add, update and delete then
        /// change whichever collection is current, so after a search they edit the filtered list.
        /// </summary>
        ObservableCollection<Employee> employeeList = new ObservableCollection<Employee>();
        Employee selectedEmployee;
        string fio = "";
        string idNum = "";
        /// <summary>
        /// Kept as text so the bound box can hold anything; it is parsed only when an employee is
        /// built, and "0" doubles as no seniority given when searching.
        /// </summary>
        string seniority = "0";
        /// <summary>
        /// Initialised directly, bypassing the property setter, which is why the constructor fills
        /// the matching text itself.
        /// </summary>
        int overall_Access_Lvl = 1;
        string  overall_Access_Lvl_TXT = "";
        bool confidentialInfoFlag;
        bool officialSecretFlag;
        bool commercialSecretFlag ;
        bool stateSecretFlag;

        public ObservableCollection<Employee> EmployeeList { get { return employeeList; } set { employeeList = value; OnPropertyChanged("EmployeeList"); } }
        public Employee SelectedEmployee
        {
            get
            {
                return selectedEmployee;
            }
            set
            {
                // A null selection keeps the previous field values, so losing the selection does
                // not empty the form.
                selectedEmployee = value;
                if (selectedEmployee != null)
                {
                    FIO = SelectedEmployee.FIO;
                    IdNum = SelectedEmployee.IdNum;
                    Seniority = SelectedEmployee.Seniority.ToString();
                    Overall_Access_Lvl = SelectedEmployee.Overall_Access_Lvl;
                    // Stored flags are integers; only 1 becomes checked, any other value
                    // unchecked.
                    ConfidentialInfoFlag = SelectedEmployee.ConfidentialInfoFlag == 1 ? true : false;
                    OfficialSecretFlag = SelectedEmployee.OfficialSecretFlag == 1 ? true : false;
                    CommercialSecretFlag = SelectedEmployee.CommercialSecretFlag == 1 ? true : false;
                    StateSecretFlag = SelectedEmployee.StateSecretFlag == 1 ? true : false;
                }

                OnPropertyChanged("SelectedEmployee");
            }
        }

        public string FIO { get { return fio; } set { fio = value; OnPropertyChanged("FIO"); } }
        public string IdNum { get { return idNum; } set { idNum = value; OnPropertyChanged("IdNum"); } }
        public string Seniority { get { return seniority; } set { seniority = value; OnPropertyChanged("Seniority"); } }
        public int Overall_Access_Lvl
        { get { return  overall_Access_Lvl; } set 
            {  overall_Access_Lvl = value;
                // Values outside 1 to 5 match no case, so the text keeps whatever it last held.
                switch (Overall_Access_Lvl)
                {
                    case 1:Overall_Access_Lvl_TXT = "низкий"; break;
                    case 2: Overall_Access_Lvl_TXT = "Ниже среднего"; break;
                    case 3:Overall_Access_Lvl_TXT = "Средний"; break;
                    case 4:Overall_Access_Lvl_TXT = "Выше среднего"; break;
                    case 5: Overall_Access_Lvl_TXT = "Высокий"; break;

                }
                OnPropertyChanged("Overall_Access_Lvl"); }
        }
        public bool ConfidentialInfoFlag { get { return confidentialInfoFlag; } set { confidentialInfoFlag = value; OnPropertyChanged("ConfidentialInfoFlag"); } }
        public bool OfficialSecretFlag { get { return officialSecretFlag; } set { officialSecretFlag = value; OnPropertyChanged("OfficialSecretFlag"); } }
        public bool CommercialSecretFlag { get { return commercialSecretFlag; } set { commercialSecretFlag = value; OnPropertyChanged("CommercialSecretFlag"); } }
        public bool StateSecretFlag { get { return stateSecretFlag; } set { stateSecretFlag = value; OnPropertyChanged("StateSecretFlag"); } }
        public string Overall_Access_Lvl_TXT { get => overall_Access_Lvl_TXT; set { overall_Access_Lvl_TXT = value; OnPropertyChanged("Overall_Access_Lvl_TXT"); } }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter in this class passes its name explicitly, so the caller-name default only
        /// matters for a call made with no argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        /// <summary>
        /// SelectedEmployee is left as it is, so a following Change still targets the previously
        /// selected row; setting level 1 goes through the setter and so also resets the level text.
        /// </summary>
        public void ClearFields()
        {
            FIO = "";
            IdNum = "";
            Seniority = "0";
            Overall_Access_Lvl = 1;
            ConfidentialInfoFlag = false;
            OfficialSecretFlag = false;
            CommercialSecretFlag = false;
            StateSecretFlag = false;

        }
        public Employee_ViewModel()
        {
            // The list is assigned to the field without a change notification, which is enough
            // because the window sets DataContext only after this constructor returns.
            DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            employeeList = Employee.ParseFromDataTable(DBconnector.GetTable("Employees"));
            // Needed because the field initialiser set level 1 without running the property
            // setter, which would otherwise leave the level text empty.
            switch (Overall_Access_Lvl)
            {
                case 1: Overall_Access_Lvl_TXT = "низкий"; break;
                case 2: Overall_Access_Lvl_TXT = "Ниже среднего"; break;
                case 3: Overall_Access_Lvl_TXT = "Средний"; break;
                case 4: Overall_Access_Lvl_TXT = "Выше среднего"; break;
                case 5: Overall_Access_Lvl_TXT = "Высокий"; break;

            }
        }
        /// <summary>
        /// Returns null after showing a message when input is invalid. In edit mode the selected
        /// employee's own id is not reported as taken.
        /// </summary>
        public Employee EmployeeFromFields(bool AddMode = true)
        {
            // Checks run in order, and the first failure shows its message and returns null.
            if (FIO.Equals("")) { MessageBox.Show("Введите ФИО"); return null; }
            // In add mode the short-circuit never reads SelectedEmployee; in edit mode, if Check
            // reports the id and nothing is selected, reading SelectedEmployee.IdNum throws
            // NullReferenceException, which UpdateEmployee's catch turns into false.
            if (FunctionalClasses.IDCheck.Check(IdNum) && (AddMode || IdNum != SelectedEmployee.IdNum)) { MessageBox.Show("Инв. номер занят"); return null; }
            // Seniority must parse as a whole number: "" or "5.5" stop here, while a negative such
            // as "-3" passes on to the constructor.
            if (!int.TryParse(Seniority, out int seniority))
            { MessageBox.Show("Заполните поле стажа"); return null; }
            else
            {
                // Any exception the Employee constructor raises becomes a message and a null
                // result instead of reaching the click handler.
                try
                {
                    return new Employee(FIO, IdNum, seniority, Overall_Access_Lvl,
                        ConfidentialInfoFlag ? 1 : 0,
                        OfficialSecretFlag ? 1 : 0,
                        CommercialSecretFlag ? 1 : 0,
                        StateSecretFlag ? 1 : 0);
                }
                catch
                {
                    MessageBox.Show("Некорректное заполнение");
                    return null;
                }
            }
        }
        public bool AddEmployee()
        {
            // Null means validation has already shown its message.
            Employee new_employee = EmployeeFromFields();
            if (new_employee == null)
            {

                return false;
            }
            // The list gains the employee only when the insert reports success; the method returns
            // true after a failed insert as well, so its result reflects validation alone.
            if (DBconnector.InsertRowQuery("Employees", new_employee.ParamsForInsertSQL_query()[0], new_employee.ParamsForInsertSQL_query()[1]))
            {
                employeeList.Add(new_employee);
            }
            return true;
        }
        public bool DeleteEmployee()
        {
            try
            {
                // The row is identified by the selected employee's insert-style parameter names
                // and values; with no selection, dereferencing SelectedEmployee throws and the
                // catch returns false.
                if (DBconnector.DeleteQuery("Employees", SelectedEmployee.ParamsForInsertSQL_query()[0], SelectedEmployee.ParamsForInsertSQL_query()[1]))
                {
                    EmployeeList.Remove(SelectedEmployee);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool UpdateEmployee()
        {
            try
            {
                // Passing false selects edit mode, so an employee keeping its own id is not
                // refused as taken.
                Employee upd_employee = EmployeeFromFields(false);
                if (upd_employee == null)
                {
                    return false;
                }
                // The selected employee's values locate the existing row and the new employee's
                // update parameters supply the replacement values, in the order UpdateQuery takes
                // them.
                if (DBconnector.UpdateQuery("Employees",
                    SelectedEmployee.ParamsForInsertSQL_query()[0], SelectedEmployee.ParamsForInsertSQL_query()[1],
                    upd_employee.ParamsForUpdateSQL_query()[0], upd_employee.ParamsForUpdateSQL_query()[1]))
                {
                    // Inserting at the old index before removing keeps the edited employee in
                    // place; with the selection at index 2, the new object goes to 2, the old one
                    // shifts to 3 and is then removed.
                    EmployeeList.Insert(EmployeeList.IndexOf(SelectedEmployee), upd_employee);
                    EmployeeList.Remove(SelectedEmployee);
                }
                return true;
            }
            catch { return false; }
        }
        public bool FindEmployee()
        {
            try
            {
                // Values go in Employee column order. The access level and the default seniority "0"
                // are sent empty so they match anything, and an unchecked flag is also empty, so it
                // filters nothing rather than asking for 0.
                List<string[]> pars_n_vals = Employee.ParamsForFindSQL_query(
                    new string[] { FIO, IdNum, Seniority.Equals("0") ? "" : Seniority,"",
                        ConfidentialInfoFlag ? "1": "",
                        OfficialSecretFlag ? "1" : "",
                        CommercialSecretFlag ? "1" : "",
                        StateSecretFlag ? "1" : "",
                    });
                // The setter raises EmployeeList so the bound view switches to the search result;
                // if the query throws, the catch returns false and the previous list stays.
                EmployeeList = Employee.ParseFromDataTable(DBconnector.FindRowQuery("Employees", pars_n_vals[0], pars_n_vals[1]));
                return true;
            }
            catch { return false; }
        }
    }
}
