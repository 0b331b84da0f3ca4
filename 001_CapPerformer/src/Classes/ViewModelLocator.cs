/*
 * A lazily created singleton that points the common service locator at MvvmLight's default
 * SimpleIoc container and registers the view models there. It then exposes each view model as a
 * property that asks the container on every read. It also tracks the view model currently shown
 * and swaps it through ChangeCurrentViewModel, which unloads the old one before assigning and
 * loading the new one. Reading Instance first matters, because the constructor is where the
 * locator provider gets installed.
 */
using CapPerformer.ViewModels;
using CapPerformer.ViewModels.About;
using CapPerformer.ViewModels.Common;
using CapPerformer.ViewModels.Main;
using CapPerformer.ViewModels.Settings;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using System.Threading.Tasks;

namespace CapPerformer
{
    /// <summary>
    /// This class contains references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator : ObservableObject
    {
        private static ViewModelLocator instance;
        private BaseViewModel _currentViewModel;

        public BottomStatusInformation BottomStatusInformation => ServiceLocator.Current.GetInstance<BottomStatusInformation>();

        public ConnectWithWebsiteViewModel ConnectWithWebsiteViewModel => ServiceLocator.Current.GetInstance<ConnectWithWebsiteViewModel>();

        public ContainerViewModel ContainerViewModel => ServiceLocator.Current.GetInstance<ContainerViewModel>();

        /// <summary>
        /// The first read falls back to MainViewModel, so a view that binds before any navigation
        /// starts on the main screen.
        /// </summary>
        public BaseViewModel CurrentViewModel { get => _currentViewModel ?? (_currentViewModel = Instance.MainViewModel); set => Set(ref _currentViewModel, value); }

        /// <summary>
        /// The constructor is private, so this property is the only way to get an instance, and the
        /// container is registered on first access.
        /// </summary>
        public static ViewModelLocator Instance => instance ?? (instance = new ViewModelLocator());

        public MainViewModel MainViewModel => ServiceLocator.Current.GetInstance<MainViewModel>();

        public SettingsViewModel SettingsViewModel => ServiceLocator.Current.GetInstance<SettingsViewModel>();

        /// <summary>
        /// It initializes this instance of the <see cref="ViewModelLocator"/> class.
        /// </summary>
        private ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<AboutViewModel>();
            // Passing true makes SimpleIoc create this instance during registration, not on its
            // first request.
            SimpleIoc.Default.Register<BottomStatusInformation>(true);
            SimpleIoc.Default.Register<ConnectWithWebsiteViewModel>();
            SimpleIoc.Default.Register<ContainerViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
        }

        public async Task ChangeCurrentViewModel(BaseViewModel nextViewModel)
        {
            // Returning early keeps the current view model from being unloaded and reloaded when
            // it is selected again.
            if (CurrentViewModel == nextViewModel)
            {
                return;
            }

            if(CurrentViewModel != null)
            {
                await CurrentViewModel.Unloaded();
            }

            CurrentViewModel = nextViewModel;

            // Loaded runs after the assignment, so bindings to CurrentViewModel already point at
            // the new view model when it loads.
            await CurrentViewModel.Loaded();
        }
    }
}
