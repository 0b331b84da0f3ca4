namespace CapPerformer
{
    /// <summary>
    /// A short text on how the program is used.
    /// </summary>
    public partial class HelpForm
    {
        public HelpForm()
        {
            InitializeComponent();
        }
    }
}
