/*
 * Base for the view models. Each one gets a logger named after its concrete type, access to the
 * shared status bar, default no-op Loaded and Unloaded hooks, and a handler that writes a changed
 * catalog's meta file back to disk.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;

using CapPerformer.Properties;
using CapPerformer.Models.Settings;
using CapPerformer.Other;

namespace CapPerformer.ViewModels.Common
{
    using Settings = CapPerformer.Properties.Settings;

    public abstract class BaseViewModel : ViewModelBase
    {
        private BottomStatusInformation _statusInfoViewModel;

        protected BaseViewModel()
        {
            // GetType() returns the derived type, so log entries carry the concrete view model's
            // name. PrepareCommands then runs before any derived constructor body, so overrides
            // cannot rely on fields that body sets.
            Logger = new Logger(GetType());
            Logger.Info("Logger initiated");
            
            PrepareCommands();
        }

        public BottomStatusInformation StatusInfoViewModel
        {
            get => _statusInfoViewModel ?? (_statusInfoViewModel = ViewModelLocator.Instance.BottomStatusInformation);
            protected set => Set(() => StatusInfoViewModel, ref _statusInfoViewModel, value);
        }

        protected Logger Logger { get; }

        public async void CatalogModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The event args must be CustomPropertyChangedEventArgs; changes marked as calculated
            // are not saved.
            if (((CustomPropertyChangedEventArgs)e).IsCalculated) return;
            
            var metaFileName = string.Empty;

            try
            {
                var catalog = sender as CatalogModel;
                
                // The meta file sits in the catalog's own folder: the collection root, then the
                // relative path, then the configured meta file name.
                metaFileName = Settings.Default.default_folder_with_collection +"\\"+ catalog.DirRelativePath +"\\"+ Settings.Default.name_of_meta_file_in_every_catalog;

                await Task.Run(() => catalog.Serialize(metaFileName));
            }
            catch
            {
                // Any failure inside the try, including a sender that is not a CatalogModel, shows
                // an error in the status bar for 5000 ms instead of throwing.
                StatusInfoViewModel.SetNewMessage("Błąd zapisu danych! Nie udało się zapisać pliku: "+ metaFileName + ". Spróbuj odświeżyć informacje w Ustawieniach.", level: new StatusLevelError(), time: 5000);
            }
        }

        public virtual async Task Unloaded()
        {
            await Task.CompletedTask;
        }

        public virtual async Task Loaded()
        {
            await Task.CompletedTask;
        }

        [Obsolete]
        protected virtual void PrepareCommands() { }
    }
}
