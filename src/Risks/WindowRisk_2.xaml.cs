/*
 * Code-behind for the second risk window: it binds the window to a Risk_2_ViewModel and forwards
 * tree selection, settings clicks and calculate clicks to it.
 */
using IS_TMaRAS.InformationAssetsTree;
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.ThreatModeling;
using System.Windows;
using System.Windows.Controls;

namespace IS_TMaRAS.Risks
{
    /// <summary>
    /// Логика взаимодействия для WindowRisk_2.xaml
    /// </summary>
    public partial class WindowRisk_2 : Window
    {
        private Risk_2_ViewModel Risk_2_ViewModel;
        public WindowRisk_2()
        {
            InitializeComponent();
            Risk_2_ViewModel = new Risk_2_ViewModel();
            DataContext = Risk_2_ViewModel;
        }

        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The cast expects every tree item to be a TreeNode.
            Risk_2_ViewModel.SelectedNode = (TreeNode)e.NewValue;
        }

        /// <summary>
        /// Opens the settings window non-modally, so this window stays usable while it is open.
        /// </summary>
        private void Open_Settings_Click(object sender, RoutedEventArgs e)
        {
            WindowRisk2_Settings windowRisk2_Settings = new WindowRisk2_Settings();
            windowRisk2_Settings.Show();
        }

        private void CalculateFuzzyRisk_Click(object sender, RoutedEventArgs e)
        {
            Risk_2_ViewModel.CalculateFuzzyRisk();
        }
    }
}
