/*
 * Shows two trees of information assets, both built by InformationAssets_ViewModel. The refresh
 * button rebuilds both, the tree selection is passed to the view model, and the results of adding
 * and deleting nodes are reported in message boxes.
 */
using System.Windows;
using System.Windows.Controls;
using IS_TMaRAS.ObjectClasses;
using IS_TMaRAS.FunctionalClasses;
namespace IS_TMaRAS.InformationAssetsTree
{
    /// <summary>
    /// Interaction logic for InformationAssetsTree_Window.xaml
    /// </summary>
    public partial class InformationAssetsTree_Window : Window
    {
        InformationAssets_ViewModel InformationAssets_ViewModel;
        public InformationAssetsTree_Window()
        {

            InitializeComponent();
            InformationAssets_ViewModel = new InformationAssets_ViewModel();
            this.DataContext = InformationAssets_ViewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Обновить: заново строим оба вида дерева из БД
            InformationAssets_ViewModel.Nodes = InformationAssets_ViewModel.GetTree(InformationAssets_ViewModel.TreeViewType);
            // The second tree is built with the negated TreeViewType, so the two trees always show
            // opposite views.
            InformationAssets_ViewModel.Second_Nodes = InformationAssets_ViewModel.GetTree(!InformationAssets_ViewModel.TreeViewType);
        }


        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The cast throws if a selected item is not a TreeNode. A null NewValue casts to null.
            InformationAssets_ViewModel.SelectedNode = (TreeNode)e.NewValue;
        }

        private void AddNewNode_Click(object sender, RoutedEventArgs e)
        {
            if (this.InformationAssets_ViewModel.AddNewNodeIntoTree())
                MessageBox.Show("Добавлено");
            else
                MessageBox.Show("ошибка добавления");
        }

        private void DeleteSelectedNode_Click(object sender, RoutedEventArgs e)
        {
            if (this.InformationAssets_ViewModel.DeleteSelectedNodeFromTree())
                MessageBox.Show("Удалено");
            else
                MessageBox.Show("ошибка удаления");
        }
    }
}
