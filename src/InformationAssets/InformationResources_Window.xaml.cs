/*
 * Code-behind for the information-resources window. It builds one InformationResources_ViewModel
 * and makes it the DataContext, so the markup's bindings read and write its properties. Each
 * button click goes to the matching view model method, and the returned bool is not checked. The
 * remaining handlers keep text input numeric by blocking typed or pasted text that holds anything
 * besides digits and control characters.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IS_TMaRAS.InformationAssets
{
    /// <summary>
    /// Логика взаимодействия для InformationResources_Window.xaml
    /// </summary>
    public partial class InformationResources_Window : Window
    {
        InformationResources_ViewModel InformationResources_ViewModel;

        public InformationResources_Window()
        {
            InitializeComponent();
            InformationResources_ViewModel = new InformationResources_ViewModel();
            this.DataContext = InformationResources_ViewModel;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            InformationResources_ViewModel.AddResource();
        }

        private void Change_Click(object sender, RoutedEventArgs e)
        {
            InformationResources_ViewModel.UpdateResource();
        }

        private void Find_Click(object sender, RoutedEventArgs e)
        {
            InformationResources_ViewModel.FindResource();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            InformationResources_ViewModel.DeleteResource();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            InformationResources_ViewModel.ClearFields();
        }

        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            InformationResources_ViewModel.ReloadResource();
        }

        //Блок ввода только цифровых символов
        private void MaskNumericInput(object sender, TextCompositionEventArgs e)
        {     
            // Marking the event handled drops the typed text, so a "-" or "." never reaches the
            // box.
            e.Handled = !TextIsNumeric(e.Text);
        }
        private void MaskNumericPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));

                if (!TextIsNumeric(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // A paste with no string form, such as an image, is cancelled outright.
                e.CancelCommand();
            }
        }
        private bool TextIsNumeric(string input)
        {
            // All returns true on an empty string, so empty input passes.
            return input.All(c => char.IsDigit(c) || char.IsControl(c));
        }
    }
}
