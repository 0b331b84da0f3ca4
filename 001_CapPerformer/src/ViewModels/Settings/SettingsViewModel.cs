/*
 * Keeps the collection root folder and default extensions, and browses the catalog tree below the
 * root. SelectedCatalogs holds the catalog chosen on each level, with slot 0 being the root. A new
 * catalog in slot n (0 to 4) refreshes level n + 1, whose path is built from the root through the
 * chosen catalogs and whose subfolders fill LevelsCatalogs[n + 1]. DefaultExtension is saved to
 * application settings on each change, while the attributes and scan extension pass through
 * SettingsProvider and are read back in Loaded. Refreshing all data runs a recursive refresh of
 * the root on a background task and reloads the tree from the saved folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using AsyncAwaitBestPractices.MVVM;
using CapPerformer.Exceptions;
using CapPerformer.Models.Common;
using CapPerformer.Models.Settings;
using CapPerformer.Other;
using CapPerformer.Properties;
using CapPerformer.Services;
using CapPerformer.ViewModels.Common;

namespace CapPerformer.ViewModels.Settings
{
    using Settings = CapPerformer.Properties.Settings;

    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs the two attributes and the scan extension; their setters write to it on change,
        /// and Loaded reads them back from it.
        /// </summary>
        private readonly SettingsProvider _settings;
        private string _additionalAttribute1;
        private string _additionalAttribute2;
        private string _defaultScanExtension;
        private string _defaultExtension;

        /// <summary>
        /// Index 0 stays null so a level number indexes its list directly; levels 1 to 5 hold the
        /// subfolders shown for each level.
        /// </summary>
        public List<ObservableCollection<CatalogModel>> LevelsCatalogs { get; } =
            new List<ObservableCollection<CatalogModel>>();

        /// <summary>
        /// Six slots: index 0 is the root catalog, and 1 to 5 hold the catalog chosen on each
        /// level.
        /// </summary>
        public SelectedCatalogsCollection<CatalogModel> SelectedCatalogs { get; } =
            new SelectedCatalogsCollection<CatalogModel>();

        public SettingsViewModel()
        {
            // Both commands are created before Level0_SourceFolder is first set, because its
            // setter raises CanExecuteChanged on the refresh command.
            ChangeRootFolderCommand = new AsyncCommand<string>(
                (param) => ChangeRootFolder(param));

            RefreshAllCatalogsDataCommand = new AsyncCommand(
                RefreshAllCatalogsData,
                (o) => !string.IsNullOrEmpty(Level0_SourceFolder));

            // Going through the setter writes the loaded value back to settings and saves whenever
            // it differs from the still-null field.
            DefaultExtension = Settings.Default.default_extension;
            Level0_SourceFolder = Settings.Default.default_folder_with_collection;
            // First left empty for iterating from 1
            LevelsCatalogs.Add(null);
            for (var i = 0; i < 5; i++)
                LevelsCatalogs.Add(new ObservableCollection<CatalogModel>());

            // The handler is attached only after the placeholders are added, so filling the slots
            // runs no handler.
            for (int i = 0; i < 6; i++) SelectedCatalogs.Add(null);
            SelectedCatalogs.CollectionChanged += SelectedCatalogsChanged;

            var defaultFolderWithCollection = Settings.Default.default_folder_with_collection;
            // The root catalog is loaded only when the saved folder exists; otherwise RefreshLevel
            // below shows an error status for a null or missing folder, or an info prompt for an
            // empty one.
            if (defaultFolderWithCollection != null && Directory.Exists(defaultFolderWithCollection))
            {
                SelectedCatalogs[0] = new DirectoryInfo(defaultFolderWithCollection).LoadCatalogModel();
            }

            _settings = new SettingsProvider();

            RefreshLevel(0);
        }

        public IAsyncCommand<string> ChangeRootFolderCommand { get; }

        public string DefaultExtension
        {
            get => _defaultExtension;
            set
            {
                if (Set(ref _defaultExtension, value))
                {
                    Settings.Default.default_extension = value;
                    Settings.Default.Save();
                }
            }
        }

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => Set(() => IsRefreshing, ref _isRefreshing, value);
        }

        private CatalogModel _lastSelected;

        public CatalogModel LastSelected
        {
            get => _lastSelected;
            set => Set(() => LastSelected, ref _lastSelected, value);
        }

        private string _level0_SourceFolder;

        public string Level0_SourceFolder
        {
            get => _level0_SourceFolder;
            set
            {
                // Only a real change re-evaluates whether RefreshAllCatalogsDataCommand can run,
                // which needs a non-empty folder.
                if (Set(() => Level0_SourceFolder, ref _level0_SourceFolder, value))
                {
                    RaiseCommandsChanged();
                }
            }
        }

        public string AdditionalAttribute1
        {
            get => _additionalAttribute1;
            set
            {
                if (Set(ref _additionalAttribute1, value))
                {
                    _settings.AdditionalAttribute1 = value;
                }
            }
        }

        public string AdditionalAttribute2
        {
            get => _additionalAttribute2;
            set
            {
                if (Set(ref _additionalAttribute2, value))
                {
                    _settings.AdditionalAttribute2 = value;
                }
            }
        }

        public string DefaultScanExtension
        {
            get => _defaultScanExtension;
            set
            {
                if (Set(ref _defaultScanExtension, value))
                {
                    _settings.DefaultScanExtension = value;
                }
            }
        }

        public IAsyncCommand RefreshAllCatalogsDataCommand { get; }

        public override async Task Loaded()
        {
            AdditionalAttribute1 = _settings.AdditionalAttribute1;
            AdditionalAttribute2 = _settings.AdditionalAttribute2;
            DefaultScanExtension = _settings.DefaultScanExtension;
            await Task.CompletedTask;
        }

        public void RefreshLevel(int level)
        {
            try
            {
                // A null folder fails Directory.Exists and lands in the not-found catch, while an
                // empty one only prompts for a folder.
                string concatStr = Level0_SourceFolder;
                if (concatStr != string.Empty &&  !Directory.Exists(concatStr)) 
                {
                    throw new DirectoryNotFoundException(concatStr);
                }
                if (concatStr == string.Empty)
                {
                    StatusInfoViewModel.SetNewMessage(Resources.ChooseFolderWithCollection,
                        new StatusLevelInfo(), 5000);
                    return;
                }
                // Level 0 reloads the folder from saved settings and fills level 1 from it; the
                // notifications let bindings to the collections and their first items re-read.
                if (level == 0)
                {
                    Level0_SourceFolder = Settings.Default.default_folder_with_collection;
                    RefreshLevel(1);
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        RaisePropertyChanged("SelectedCatalogs");
                        RaisePropertyChanged("SelectedCatalogs[0]");
                        RaisePropertyChanged("LevelsCatalogs");
                        RaisePropertyChanged("LevelsCatalogs[0]");
                    });
                    return;
                }
                // Example: for level 3 the path is root\A\B, where A and B are the DirNames in
                // SelectedCatalogs[1] and [2]; level 1 uses the root itself.
                for (int i = 1; i < level; i++)
                    concatStr +=
                        "\\" + SelectedCatalogs[i].DirName; // It works only if first catalog is a folder (not file)

                // Clearing the requested level and every deeper one keeps subfolders from an
                // earlier choice from showing below the new one.
                if (level <= 5) // if level is 1 - 5   We clear levels in case level 0, thus not in this method
                    for (int i = level; i <= 5; i++)
                        LevelsCatalogs[i].Clear();
                var dir = new DirectoryInfo(concatStr);
                dir.GetDirectories().ToList().ForEach(x =>
                {
                    var catalogModel = x.LoadCatalogModel();
                    LevelsCatalogs[level].Add(catalogModel);
                });
            }
            catch (DirectoryNotFoundException) // If index 0 LevelsCatalog, folder with collection wasn't found 
            {
                StatusInfoViewModel.SetNewMessage(Resources.LastSelectedFolderNotFoundChooseNew,
                    new StatusLevelError(), 8000);
            }
        }

        public override async Task Unloaded()
        {
            Settings.Default.Save();
        }

        private async Task ChangeRootFolder(string parameter)
        {
            // A null parameter asks for a new root with a folder dialog that starts at the saved
            // folder; cancelling returns before the main view's catalog data is reloaded.
            if (parameter == null)
            // If not default when want to change folder with collection from settings window
            {
                using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    folderBrowserDialog.SelectedPath = Settings.Default.default_folder_with_collection;
                    folderBrowserDialog.Description = Resources.ChooseFolderWithCollection;
                    if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

                    // The choice is saved first, so RefreshLevel(0), which re-reads the folder
                    // from settings, sees the new root.
                    Settings.Default.default_folder_with_collection = folderBrowserDialog.SelectedPath;
                    Settings.Default.Save();
                    Level0_SourceFolder = folderBrowserDialog.SelectedPath;
                    SelectedCatalogs[0] = new DirectoryInfo(folderBrowserDialog.SelectedPath).LoadCatalogModel();
                    RefreshLevel(0);
                    StatusInfoViewModel.SetNewMessage(Resources.SuccessfullyLoadedFolderWithCollection,
                        new StatusLevelOk(), 5000);
                }
            }
            else if (parameter == "default")
            {
                Level0_SourceFolder = null; // These lines forced RefreshLevel to refresh
                SelectedCatalogs[0] = null;

                // The default branch reloads from the saved folder; any other non-null parameter
                // skips both branches and only reloads the main view's catalog data.
                Level0_SourceFolder = Settings.Default.default_folder_with_collection;
                SelectedCatalogs[0] = new DirectoryInfo(Level0_SourceFolder).LoadCatalogModel();
                RefreshLevel(0);
                StatusInfoViewModel.SetNewMessage(Resources.SuccessfullyLoadedFolderWithCollection,
                    new StatusLevelOk(), 5000);
            }

            await ViewModelLocator.Instance.MainViewModel.LoadCatalogsData("", 0);
        }

        private void RaiseCommandsChanged() => RefreshAllCatalogsDataCommand.RaiseCanExecuteChanged();

        private async Task RefreshAllCatalogsData()
        {
            try
            {
                // IsRefreshing is reset in finally, so every exit, including the early return and
                // each caught error, clears it.
                IsRefreshing = true;
                var path = Level0_SourceFolder;
                // As in RefreshLevel, a null path fails Directory.Exists and is reported as not
                // found, while an empty one returns without a message.
                if (path != string.Empty && !Directory.Exists(path)) 
                {
                    throw new DirectoryNotFoundException(path);
                }
                if (path == string.Empty)
                {
                    return;
                }

                StatusInfoViewModel.SetNewMessage(Resources.RefreshingCatalogsDataPleaseWait, new StatusLevelInfo());
                // The recursive refresh runs on a thread-pool task; afterwards the tree is rebuilt
                // from the saved folder through the default branch.
                await Task.Run(() => path.RefreshDataRecursively());

                await ChangeRootFolder("default");
                StatusInfoViewModel.SetNewMessage(Resources.SuccessfullyRefreshedInformation, new StatusLevelOk(), 5000);
            }
            catch (DirectoryNotFoundException)
            {
                StatusInfoViewModel.SetNewMessage(Resources.LastSelectedFolderNotFoundChooseNew, new StatusLevelError(), 8000);
            }
            catch (WrongNameException wrongName)
            {
                // The status message includes the path carried by the exception.
                StatusInfoViewModel.Error($"{Resources.FolderOrFileNameMustConsistsOf} ({wrongName.Path})", 10000);
            }
            catch (Exception e)
            {
                StatusInfoViewModel.SetNewMessage(Resources.UnexpectedErrorWhileRefreshing,
                    new StatusLevelError(), 8000);
                // Unexpected errors are both shown and logged, and the exception is not rethrown.
                Logger.Error(e);
            }
            finally 
            {
                IsRefreshing = false;
            }
        }

        private void SelectedCatalogsChanged(object sender, EventArgs e)
        {
            // Example: a new catalog in slot 2 becomes LastSelected and level 3 is refreshed from
            // root\Sel1\Sel2; a change to null leaves everything as it was.
            var eventArgs = (SelectedCatalogChangedEventArgs) e;
            var index = eventArgs.IndexOfChanged;
            if (eventArgs.NewValue != null) // If new catalog added to the collection, not removed
            {
                LastSelected = SelectedCatalogs[index];
                // Detaching before attaching keeps exactly one CatalogModelPropertyChanged
                // subscription, even when the same catalog is chosen again.
                LastSelected.PropertyChanged -= CatalogModelPropertyChanged;
                LastSelected.PropertyChanged += CatalogModelPropertyChanged;
                if (index + 1 < LevelsCatalogs.Count) // a catalog on the last level has no next level to show
                    RefreshLevel(index + 1);
            }
        }
    }
}
