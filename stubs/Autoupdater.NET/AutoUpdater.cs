// Stand-in for Autoupdater.NET's update service: reads the release XML at the address (<version> and <url>)
// and, when that version is newer than the running program's, offers to open the download. Any failure to
// reach or read the address is silent.
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static async void Start(string appCast)
        {
            try
            {
                string xml;
                using (var client = new HttpClient())
                {
                    xml = await client.GetStringAsync(appCast);
                }

                var release = XDocument.Parse(xml).Root;
                var version = Version.Parse(release.Element("version").Value.Trim());
                var downloadUrl = release.Element("url").Value.Trim();
                var running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;

                if (version > running
                    && MessageBox.Show($"Version {version} is available (you have {running}). Download it now?", "Update",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Process.Start(downloadUrl);
                }
            }
            catch (Exception)
            {
                // The update service could not be reached or read: the program goes on without it.
            }
        }
    }
}
