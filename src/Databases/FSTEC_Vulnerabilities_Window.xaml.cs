/*
 * Code-behind for the vulnerabilities window. It creates the view model as its data context and
 * maps each button to one view model call, showing a message box for the outcome. Add and find
 * report both success and failure, while change and delete report only success. After find and
 * reload, the grid's ItemsSource is reassigned because the view model replaces its Vulnerabilities
 * collection instead of notifying.
 */
using System.Windows;
using System.Windows.Controls;

namespace IS_TMaRAS.Databases
{
    /// <summary>
    /// Логика взаимодействия для FSTEC_Vulnerabilities_Window.xaml
    /// </summary>
    public partial class FSTEC_Vulnerabilities_Window : Window
    {
        private FSTEC_Vulnerabilities_ViewModel FSTEC_Vulnerabilities_ViewModel;
        public FSTEC_Vulnerabilities_Window()
        {
            InitializeComponent();
            FSTEC_Vulnerabilities_ViewModel = new FSTEC_Vulnerabilities_ViewModel();
            DataContext = FSTEC_Vulnerabilities_ViewModel;
        }

        private void Add_Vuln_Button(object sender, RoutedEventArgs e)
        {
            if (FSTEC_Vulnerabilities_ViewModel.InsertVulnerabilityToDatabase())
            {
                MessageBox.Show("Уязвимость добавлена");
            }
            else MessageBox.Show("Ошибка добавления. Проверьте корректность заполнения полей");
        }

        private void Change_Vuln_Button(object sender, RoutedEventArgs e)
        {
            if(FSTEC_Vulnerabilities_ViewModel.UpdateVulnerability())
            {
                MessageBox.Show("изменено");
            }
        }

        private void Delete_Vuln_Button(object sender, RoutedEventArgs e)
        {
            if(FSTEC_Vulnerabilities_ViewModel.DeleteVulnerability())
            {
                MessageBox.Show("удалено");
            }
        }

        private void Find_Vulns_Button(object sender, RoutedEventArgs e)
        {
            if (FSTEC_Vulnerabilities_ViewModel.FindVulnerabilities())
            {
                MessageBox.Show("поиск проведен");
            }
            else
            {
                MessageBox.Show("ошибка");
            }

            // This runs whether or not the search succeeded. After a failure it rebinds the
            // unchanged list.
            Vulns_Table.ItemsSource = FSTEC_Vulnerabilities_ViewModel.Vulnerabilities;
        }

        private void Reload_Vulns_Button(object sender, RoutedEventArgs e)
        {
            FSTEC_Vulnerabilities_ViewModel.ReloadVulns();
            Vulns_Table.ItemsSource = FSTEC_Vulnerabilities_ViewModel.Vulnerabilities;
        }

        private void Clear_Vuln_Button(object sender, RoutedEventArgs e)
        {
            // Only the editor entries are blanked. The grid contents and the selection stay as
            // they are.
            FSTEC_Vulnerabilities_ViewModel.Clear_Field_Values();
        }
    }
}
