/*
 * A dialog for creating a catalog. It builds its own status-bar model and hands that model, the
 * window and the path to its view model, which ends the dialog through either Return overload.
 */
using System.Windows;
using CapPerformer.ViewModels.Common;
using CapPerformer.ViewModels.NewCatalog;

namespace CapPerformer.Views
{
    public partial class NewCatalogView
    {
        public NewCatalogView(string path)
        {
            InitializeComponent();
            stsStripLblLeft.DataContext = new BottomStatusInformation();
            // The view model gets the same status instance the label is bound to, so its updates
            // show in the status strip.
            DataContext = new NewCatalogViewModel(((BottomStatusInformation)stsStripLblLeft.DataContext), this, path);
        }

        public string ListType { get; private set; }
        public string Path { get; private set; }

        public void Return(bool yes)
        {
            DialogResult = yes;
            Close();
        }

        public void Return(string path, string listType)
        {
            // Path and ListType are set before DialogResult, so the caller can read them once
            // ShowDialog returns true.
            Path = path;
            ListType = listType;
            DialogResult = true;
            Close();
        }
    }
}
