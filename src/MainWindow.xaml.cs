/*
 * Acts as the program's start menu: each click handler creates a new instance of one window and
 * calls Show, which opens it non-modally, so the menu stays usable and clicking a button again
 * opens another independent copy.
 */
using IS_TMaRAS.Databases;
using IS_TMaRAS.InformationAssets;
using IS_TMaRAS.InformationAssetsTree;
using IS_TMaRAS.Risks;
using IS_TMaRAS.ThreatModeling;
using System.Windows;

namespace IS_TMaRAS
{
    /// <summary>
    /// Главное окно: по кнопке на каждое окно программы
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing here keeps a reference to the created window, so it stays open until the user
        /// closes it, and no handler checks whether a copy is already shown.
        /// </summary>
        private void Threats_Click(object sender, RoutedEventArgs e) { new FSTEC_Threats_Window().Show(); }
        private void Vulnerabilities_Click(object sender, RoutedEventArgs e) { new FSTEC_Vulnerabilities_Window().Show(); }
        private void Employees_Click(object sender, RoutedEventArgs e) { new Employee_Assets().Show(); }
        private void InformationResources_Click(object sender, RoutedEventArgs e) { new InformationResources_Window().Show(); }
        private void MaterialResources_Click(object sender, RoutedEventArgs e) { new MaterialResources_Window().Show(); }
        private void Software_Click(object sender, RoutedEventArgs e) { new SoftwareList_Window().Show(); }
        private void AssetsTree_Click(object sender, RoutedEventArgs e) { new InformationAssetsTree_Window().Show(); }
        private void ThreatModeling_Click(object sender, RoutedEventArgs e) { new ThreatModeling_Window().Show(); }
        private void Risk_1_Click(object sender, RoutedEventArgs e) { new WindowRisk_1().Show(); }
        private void Risk_2_Click(object sender, RoutedEventArgs e) { new WindowRisk_2().Show(); }
    }
}
