/*
 * Code-behind for the upper panel that passes the catalog combo box selection, and focus on the
 * new cap name box, to commands on the MainViewModel in the DataContext; it does nothing while no
 * such view model is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace CapPerformer.ViewModels.Main
{
    /// <summary>
    /// Interaction logic for UpperPanel.xaml
    /// </summary>
    public partial class UpperPanel
    {
        public UpperPanel()
        {
            InitializeComponent();
        }

        private MainViewModel MainViewModel => DataContext as MainViewModel;

        private void SelectedCatalogForNewCapSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainViewModel?.SelectedCatalogForNewCapSelectionChangedCommand.Execute(((ComboBox)sender).SelectedItem);
        }

        private void NameOfNewCapGotFocus(object sender, RoutedEventArgs e)
        {
            MainViewModel?.NewNameOfCapOnFocusCommand.Execute(null);
        }
    }
}
