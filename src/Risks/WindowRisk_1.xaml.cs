using IS_TMaRAS.InformationAssetsTree;
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.Risks;
using IS_TMaRAS.ThreatModeling;
using System.Windows;
using System.Windows.Controls;

namespace IS_TMaRAS.Risks
{
    /// <summary>
    /// Логика взаимодействия для WindowRisk_1.xaml
    /// </summary>
    public partial class WindowRisk_1 : Window
    {
        private Risk_1_ViewModel Risk_1_ViewModel;
        public WindowRisk_1()
        {
            InitializeComponent();
            Risk_1_ViewModel = new Risk_1_ViewModel();
            DataContext = Risk_1_ViewModel;
        }

        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null NewValue passes through and clears the selection in the view model.
            Risk_1_ViewModel.SelectedNode = (TreeNode)e.NewValue;
        }

        private void Calculate_Click(object sender, RoutedEventArgs e)
        {
            // Recalculates both per-threat and per-asset risks and the total, and refreshes the
            // selected node.
            Risk_1_ViewModel.CalculateRisks();
        }
    }
}
