/*
 * Backs the main shell window. Its commands open the About or Help windows, or they switch
 * ViewModelLocator's current view model between the main and settings screens. Construction also
 * schedules a single automatic update check.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CapPerformer.ViewModels.About;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using AsyncAwaitBestPractices.MVVM;
using System;
using System.Windows.Threading;
using AutoUpdaterDotNET;

namespace CapPerformer.ViewModels
{
    public class ContainerViewModel : ViewModelBase
    {
        public ICommand OpenAboutBoxCommand { get; }
        public ICommand OpenHelpFormCommand { get; }
        public IAsyncCommand OpenSettingsCommand { get; }
        public IAsyncCommand OpenCollectionCommand { get; }
        public IAsyncCommand LoadedCommand { get; }

        public ContainerViewModel()
        {
            OpenCollectionCommand = new AsyncCommand(OpenCollection);
            OpenSettingsCommand = new AsyncCommand(OpenSettings);
            OpenHelpFormCommand = new RelayCommand(OpenHelpForm);
            OpenAboutBoxCommand = new RelayCommand(OpenAboutBox);
            LoadedCommand = new AsyncCommand(Loaded);

            // The timer stops itself on its first tick, so the updater starts once, about one
            // second after construction, and not again.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (o, _) =>
            {
                timer.Stop();
                AutoUpdater.Start("https://cap-performer.collector-site.example/last_release.xml");
            };
            timer.Start();
        }

        private async Task Loaded()
        {
            // Forwards the shell's load to whichever view model is current, which is MainViewModel
            // unless navigation has already happened.
            await ViewModelLocator.Instance.CurrentViewModel.Loaded();
        }

        private static void OpenAboutBox()
        {
            // ShowDialog blocks until the About window closes, while the Help form below is shown
            // without blocking.
            new AboutView().ShowDialog();
        }

        private static async Task OpenCollection()
        {
            await ViewModelLocator.Instance.ChangeCurrentViewModel(ViewModelLocator.Instance.MainViewModel);
        }

        private void OpenHelpForm()
        {
            new HelpForm().Show();
        }

        private static async Task OpenSettings()
        {
            await ViewModelLocator.Instance.ChangeCurrentViewModel(ViewModelLocator.Instance.SettingsViewModel);
        }
    }
}
