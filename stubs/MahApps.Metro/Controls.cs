// Stand-in for MahApps.Metro: plain WPF controls under the names and the XAML namespace that the program uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    /// <summary>A pane that opens and closes beside the content: a plain Expander that opens to the right.</summary>
    public class HamburgerMenu : Expander
    {
        public HamburgerMenu()
        {
            ExpandDirection = ExpandDirection.Right;
            Header = "☰";
        }

        public bool IsPaneOpen
        {
            get => IsExpanded;
            set => IsExpanded = value;
        }
    }
}
