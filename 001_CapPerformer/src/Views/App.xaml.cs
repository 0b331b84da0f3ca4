/*
 * At startup, the app restarts itself after an install and migrates user settings once after an
 * update before it shows the main window. On exit, it saves the settings.
 */
using System.Windows;
using System.Diagnostics;
using CapPerformer.Properties;

namespace CapPerformer
{
    public partial class App
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            // Any argument equal to "/postinstall" launches a fresh process of this executable and
            // shuts this one down, which skips the rest of startup.
            for(int index = 0; index != e.Args.Length; ++index)
            {
                if(e.Args[index] == "/postinstall")
                {
                    Debug.WriteLine("Restarting application..");
                    Process.Start(ResourceAssembly.Location);
                    Current.Shutdown();
                    return;
                }
            }

            // Upgrade copies settings from the previous version. Clearing and saving the flag
            // stops this from running again on later starts.
            if(Settings.Default.upgrade_settings_after_update)
            {
                Settings.Default.Upgrade();
                Settings.Default.upgrade_settings_after_update = false;
                Settings.Default.Save();
            }

            new ContainerView().Show();
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            Settings.Default.Save();
        }
    }
}
