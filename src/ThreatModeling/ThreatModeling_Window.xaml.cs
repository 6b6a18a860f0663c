/*
 * Code-behind that binds the window to a new ThreatModeling_ViewModel and forwards user actions to
 * it. Tree selection is pushed into SelectedNode, which loads the node's data. After checking the
 * needed selections, the add and change buttons open AddThreat or AddVulnerability as non-modal
 * windows, passing the view model and true for adding or false for changing. Delete and
 * significance events call the view model directly.
 */
using IS_TMaRAS.Databases;
using System.Windows;
using System.Windows.Controls;


namespace IS_TMaRAS.ThreatModeling
{
    /// <summary>
    /// Логика взаимодействия для ThreatModeling_Window.xaml
    /// </summary>
    public partial class ThreatModeling_Window : Window
    {
        /// <summary>
        /// The single view model for this window's lifetime, also set as its DataContext.
        /// </summary>
        ThreatModeling_ViewModel ThreatModeling_ViewModel;

        public ThreatModeling_Window()
        {
            InitializeComponent();
            ThreatModeling_ViewModel = new ThreatModeling_ViewModel();
            DataContext = ThreatModeling_ViewModel;
        }

        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // e.NewValue is null when the selection is cleared, and the setter handles that by
            // disabling the significance control. An item that is not a TreeNode makes the cast
            // throw.
            ThreatModeling_ViewModel.SelectedNode = (ObjectClasses.TreeNode)e.NewValue;
        }

        private void AddNewThreatWindow_Click(object sender, RoutedEventArgs e)
        {
            if (ThreatModeling_ViewModel.SelectedNode != null)
            {
                // Show does not block, so this window stays usable while the dialog is open.
                // Significance is passed as it stands at click time.
                AddThreat addThreat = new AddThreat(ThreatModeling_ViewModel.SelectedNode, ThreatModeling_ViewModel.Significance, ThreatModeling_ViewModel, true);
                addThreat.Show();
            }
            else 
            {
                MessageBox.Show("Выберите узел!");
            }
        }

        private void AddNewVulnScenarioWindow_Click(object sender, RoutedEventArgs e)
        {
            if (ThreatModeling_ViewModel.SelectedNode != null && ThreatModeling_ViewModel.Selected_Asset_Threat != null)
            {
                // The threat's Frequency is passed along with the threat itself.
                AddVulnerability addVulnScenario = new AddVulnerability(ThreatModeling_ViewModel.SelectedNode, 
                    ThreatModeling_ViewModel.Selected_Asset_Threat.Frequency, 
                    ThreatModeling_ViewModel.Selected_Asset_Threat,  ThreatModeling_ViewModel, true);
                addVulnScenario.Show();
            }

            else
            {
                MessageBox.Show("Выберите узел и угрозу!");
            }
        }

        private void Significance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every selection change of the significance control. UpdateSignificance does
            // nothing when no node is selected.
            ThreatModeling_ViewModel.UpdateSignificance();
        }

        private void DeleteVulnScenario_Click(object sender, RoutedEventArgs e)
        {
            // The bool result is ignored, so a failed deletion shows no message.
            ThreatModeling_ViewModel.Delete_VulnScemario();
        }

        private void DeleteThreat_Click(object sender, RoutedEventArgs e)
        {
            // The result is ignored here as well.
            ThreatModeling_ViewModel.DeleteThreat();
        }

        private void ChangeThreat_Click(object sender, RoutedEventArgs e)
        {
            if (ThreatModeling_ViewModel.SelectedNode != null && ThreatModeling_ViewModel.Selected_Asset_Threat != null)
            {
                AddThreat addThreat = new AddThreat(ThreatModeling_ViewModel.SelectedNode, ThreatModeling_ViewModel.Significance, ThreatModeling_ViewModel, false);
                addThreat.Show();
            }
            else
            {
                MessageBox.Show("Выберите узел и угрозу!");
            }
        }

        private void ChangeVuln_Click(object sender, RoutedEventArgs e)
        {
            if (ThreatModeling_ViewModel.SelectedNode != null && ThreatModeling_ViewModel.Selected_Asset_Threat != null && ThreatModeling_ViewModel.Selected_Asset_Threat_VulnScenario != null)
            {
                // The same call as for adding, but with false; the selected row is checked for but
                // not passed.
                AddVulnerability addVulnScenario = new AddVulnerability(ThreatModeling_ViewModel.SelectedNode,
                    ThreatModeling_ViewModel.Selected_Asset_Threat.Frequency,
                    ThreatModeling_ViewModel.Selected_Asset_Threat, ThreatModeling_ViewModel, false);
                addVulnScenario.Show();
            }

            else
            {
                MessageBox.Show("Выберите узел и угрозу!");
            }
        }
    }
}
