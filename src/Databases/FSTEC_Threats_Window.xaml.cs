/*
 * Hosts the threats window. The constructor creates a connector on the FSTEC database file and a
 * view model that receives the window itself, then sets that view model as the data context. Each
 * button handler forwards straight to one view model method and does not check a result.
 */
using System.Windows;
using System.Windows.Controls;
using IS_TMaRAS.Databases;

namespace IS_TMaRAS.Databases
{
    /// <summary>
    /// Логика взаимодействия для FSTEC_Threats_Window.xaml
    /// </summary>
    /// 
    public partial class FSTEC_Threats_Window : Window
    {
        private SQLLiteDB_Connector DBconnector;
        private FSTEC_Threats_ViewModel FSTEC_Threats_ViewModel;
        public FSTEC_Threats_Window()
        {   
            InitializeComponent();
            DBconnector = new SQLLiteDB_Connector("FSTEC_Database.db");
            // The view model receives this window instance and is created after
            // InitializeComponent, so the controls defined in XAML already exist when it is
            // constructed.
            this.FSTEC_Threats_ViewModel = new FSTEC_Threats_ViewModel(this);
            // XAML bindings in this window resolve against this view model once it is set as
            // DataContext.
            DataContext = this.FSTEC_Threats_ViewModel;
        }

        private void Add_Intruder_Button_Click(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.AddSource();
        }

        private void Delete_Intruder_Button_Click(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.DeleteSource();
        }

        private void DeleteThreatClick(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.DeleteThreat();
        }

        private void Add_Threat_Button_Click(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.AddThreat();
        }

        private void Find_Threat_Click(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.FindThreat();
        }

        private void Change_Threat_Click(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.ChangeThreat();
        }

        private void Clear_Fields_Click(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.ClearFields();
        }

        private void Reload_Threats_Click(object sender, RoutedEventArgs e)
        {
            FSTEC_Threats_ViewModel.ReloadThreats();
        }
    }
}
