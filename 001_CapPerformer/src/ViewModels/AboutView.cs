using System.Windows.Controls;

namespace CapPerformer.ViewModels
{
	/// <summary>
	/// Logika interakcji dla klasy AboutView.xaml
	/// </summary>
	public partial class AboutView : UserControl
	{
		public AboutView()
		{
			InitializeComponent();
			// Throws on load unless DataContext is a BaseViewModel by then.
			Loaded += (s, e) => ((Common.BaseViewModel)DataContext).RegisterWindow(this);
		}
	}
}
