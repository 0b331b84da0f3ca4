/*
 * A window hosting a WebBrowser control that navigates once it has loaded. The mode string given
 * to the constructor picks one of two pages, and any other mode leaves the browser empty.
 */
using System.Windows;
using System.Windows.Controls;
using CapPerformer.ViewModels.Common;

namespace CapPerformer
{
    public partial class InternetBrowser : Window
    {
        private readonly string mode;
        private readonly BaseViewModel parentViewModel;
        private readonly string query;

        public InternetBrowser(BaseViewModel parentViewModel, string mode, string query)
        {
            this.parentViewModel = parentViewModel;
            this.mode = mode;
            this.query = query;
            InitializeComponent();
        }

        private void DisplayMainSearch()
        {
            // Reflection reads the control's non-public ActiveXInstance to reach the underlying
            // COM browser, and setting Silent on it suppresses script error dialogs.
            dynamic activeXInstance = WebBrowser.GetType().InvokeMember("ActiveXInstance", System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, WebBrowser, new object[] { });
            activeXInstance.Silent = true;

            // EscapeDataString percent-encodes the query, so for example "a b&c" becomes
            // "a%20b%26c" and cannot break the query string.
            string url = "http://lid-archive.example/phplib/search.php?query=" + System.Uri.EscapeDataString(query);
            // No target frame and null post data give a plain navigation with the extra header
            // attached.
            WebBrowser.Navigate(url, string.Empty, null, "Content-Type: application/x-www-form-urlencoded");
        }

        private void DisplayPictogram()
        {
            dynamic activeXInstance = WebBrowser.GetType().InvokeMember("ActiveXInstance", System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, WebBrowser, new object[] { });
            activeXInstance.Silent = true;

            WebBrowser.Navigate("http://lid-archive.example/picture-search");
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Modes are matched exactly and case-sensitively.
            switch (mode)
            {
                case "mainSearch":
                    DisplayMainSearch();
                    break;
                case "searchPictogram":
                    DisplayPictogram();
                    break;
                default:
                    break;
            }
        }
    }
}
