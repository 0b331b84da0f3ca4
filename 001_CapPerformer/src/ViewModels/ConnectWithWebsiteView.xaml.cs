namespace CapPerformer.ViewModels
{
    /// <summary>
    /// Interaction logic for ConnectWithWebsiteView.xaml
    /// </summary>
    public partial class ConnectWithWebsiteView
    {
        /// <summary>
        /// Only loads the layout defined in the XAML.
        /// </summary>
        public ConnectWithWebsiteView()
        {
            InitializeComponent();
        }
    }
}
