/*
 * Code-behind for the about window; its constructor only loads the XAML-defined content.
 */
using MahApps.Metro.Controls;

#pragma warning disable 1591

namespace CapPerformer.ViewModels.About
{
    public partial class AboutView
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
