/*
 * Code-behind for the main view that opens the hamburger menu pane only for the first instance
 * created in the process and forwards level catalog selections to the view model.
 */
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace CapPerformer.ViewModels.Main
{
    public partial class MainView : UserControl
    {
        private static bool isFirstTimeOpen = true;

        public MainView()
        {
            InitializeComponent();
            if (isFirstTimeOpen)
            {
                HamburgerMenuControl.IsPaneOpen = true;
                isFirstTimeOpen = false;
            }
        }

        private void LevelsCatalogsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as MainViewModel)?.LevelsCatalogsSelectionChangedCommand.Execute(((ListBox)sender).SelectedItem);
        }
    }
}
