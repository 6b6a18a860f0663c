/*
 * Window for editing fuzzy-risk settings. It binds to a new FuzzyRiskSettings_ViewModel and closes
 * on Save only when SaveSettings returns true; otherwise it stays open with the entered values.
 */
using IS_TMaRAS.ObjectClasses;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IS_TMaRAS.Risks
{
    public partial class WindowRisk2_Settings : Window
    {
        private FuzzyRiskSettings_ViewModel FuzzyRiskSettings_ViewModel;

        public WindowRisk2_Settings()
        {
            InitializeComponent();
            FuzzyRiskSettings_ViewModel = new FuzzyRiskSettings_ViewModel();
            DataContext = FuzzyRiskSettings_ViewModel;
        }

        private void SaveSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (FuzzyRiskSettings_ViewModel.SaveSettings())
            {
                this.Close();
            }
        }
    }
}
