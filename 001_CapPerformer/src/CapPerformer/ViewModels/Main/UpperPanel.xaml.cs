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
    }
}
