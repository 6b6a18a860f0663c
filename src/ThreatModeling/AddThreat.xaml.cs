/*
 * Code-behind for a window that either adds a threat to an asset node or edits the parent's
 * selected threat. The constructor builds an AddThreat_ViewModel in the matching mode and makes it
 * the data context, and the click handlers only forward to it. When adding or updating succeeds,
 * the parent ThreatModeling_ViewModel reloads the selected asset's threats and the window closes;
 * on failure the window stays open. Two further handlers let typing and pasting through only when
 * the text holds digits, commas and control characters.
 */
using IS_TMaRAS.ObjectClasses;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IS_TMaRAS.ThreatModeling
{
    /// <summary>
    /// Логика взаимодействия для AddThreat.xaml
    /// </summary>
    public partial class AddThreat : Window
    {
        AddThreat_ViewModel AddThreat_ViewModel;
        ThreatModeling_ViewModel ThreatModeling_ViewModel;

        /// <summary>
        /// In edit mode the parent's Selected_Asset_Threat goes to the view model. The parent is
        /// kept so that a successful save can refresh its list.
        /// </summary>
        public AddThreat(TreeNode calledNode, int significance, ThreatModeling_ViewModel threatModeling_ViewModel, bool AddingMode)
        {
            InitializeComponent();
            if (AddingMode)
            {
                AddThreat_ViewModel = new AddThreat_ViewModel(calledNode, significance);
                DataContext = AddThreat_ViewModel;
            }
            else
            {
                AddThreat_ViewModel = new AddThreat_ViewModel(calledNode, significance, threatModeling_ViewModel.Selected_Asset_Threat);
                DataContext = AddThreat_ViewModel;
            }
            
            ThreatModeling_ViewModel = threatModeling_ViewModel;
        }

        private void FindThreat_Click(object sender, RoutedEventArgs e)
        {
            AddThreat_ViewModel.FindThreat();
        }

        private void AddIntruder_Click(object sender, RoutedEventArgs e)
        {
            AddThreat_ViewModel.AddIntruder();
        }

        private void AddConsequence_Click(object sender, RoutedEventArgs e)
        {
            AddThreat_ViewModel.AddConsequence();
        }

        private void AddUpdateThreadToAsset_Click(object sender, RoutedEventArgs e)
        {
            // The branch follows the view model's AddingMode, not the constructor's argument.
            if (AddThreat_ViewModel.AddingMode)
            {
                bool res = AddThreat_ViewModel.AddThreat();
                if (res)
                {
                    MessageBox.Show("Угроза добавлена");
                    ThreatModeling_ViewModel.UpdateSelectedAsset_Threats();
                    Close();
                }

            }
            else
            {
                bool res = AddThreat_ViewModel.UpdateThreat();

                if (res)
                {
                    MessageBox.Show("Угроза изменена");
                    ThreatModeling_ViewModel.UpdateSelectedAsset_Threats();
                    Close();
                }
            }
        }


        private void MaskNumericInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops typed text that fails the check.
            e.Handled = !TextIsNumeric(e.Text);
        }
        private void MaskNumericPaste(object sender, DataObjectPastingEventArgs e)
        {
            // A paste that holds no text, or text that fails the check, is cancelled as a whole.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!TextIsNumeric(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }
        /// <summary>
        /// Метод проверяет, что весь переданный текст - цифры
        /// </summary>
        /// <param name="input">Вводимые данные</param>
        /// <returns></returns>
        private bool TextIsNumeric(string input)
        {
            // Control characters and commas pass too, so "3,5" is accepted and "3.5" is not. An
            // empty string passes, because All is true when there are no characters.
            return input.All(c => char.IsDigit(c) || char.IsControl(c) || c.Equals(','));
        }
    }
}
