using System.Windows;
using CapPerformer.ViewModels;

namespace CapPerformer
{
    /// <summary>
    /// The main window: the menu, the current screen and the status bar.
    /// </summary>
    public partial class ContainerView
    {
        public ContainerView()
        {
            InitializeComponent();
        }

        private void ContainerViewLoaded(object sender, RoutedEventArgs e)
        {
            ((ContainerViewModel)DataContext).LoadedCommand.Execute(null);
        }
    }
}
