/*
 * Drives a window for managing a collection of cap images stored in nested folders. It also cuts
 * single caps out of a scanned photo. LoadCatalogsData fills up to five folder levels and starts
 * LoadCatalogsImages, which lists the chosen folder's image files through FillViewListWithImages.
 * OpenFileWithScan loads a scan and FindCapsOnLoadedScan detects circles in it with Emgu CV.
 * CropImage then cuts the current circle out, and the move and rotate commands adjust that cut.
 * SaveFileWithCap writes the cut through SaveImage and registers the new file with
 * AddToViewListWithImages. Most members share SelectedCatalogs[CurrentLevel], the image collection
 * and the values in Settings.Default.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using AsyncAwaitBestPractices.MVVM;
using CapPerformer.Extensions;
using CapPerformer.Models.MainWindow;
using CapPerformer.Models.Settings;
using CapPerformer.Other;
using CapPerformer.Properties;
using CapPerformer.Services;
using CapPerformer.ViewModels.Common;
using CapPerformer.Views;
using Common.Utils;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;

namespace CapPerformer.ViewModels.Main
{
    using Settings = CapPerformer.Properties.Settings;

    /// <summary>
    /// View model bound to the main window; BaseViewModel supplies the Set/RaisePropertyChanged
    /// helpers, the Loaded/Unloaded hooks and PrepareCommands.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Set after the first Loaded so that later Loaded calls skip rebuilding the folder levels.
        /// </summary>
        private bool _isInitialized;
        private string _searchCapName;
        /// <summary>
        /// Backing field of OnlyUpdateSelectedCatalog; starts as true.
        /// </summary>
        private bool _updateSelectedCatalog = true;

        /// <summary>
        /// Single source for both collection views created in the constructor; it must only be
        /// changed on the UI thread, which is why FillViewListWithImages goes through the
        /// dispatcher.
        /// </summary>
        private readonly ObservableCollection<ImageDetailsModel> _imagesInChosenCatalog =
            new ObservableCollection<ImageDetailsModel>();

        private CatalogModel _levelsCatalogsSelectedCatalogModel;
        private int _currentLevel;
        private ImageModel _selectedCapInFolder;

        private string _nameOfNewCap;
        private bool _isSorting;
        private bool _isMainCatalogLoaded;
        private bool _isScanLoaded;

        /// <summary>
        /// Replaced by CancelLoadingImagesInCatalog on every image load, so only the most recent
        /// load holds a live token.
        /// </summary>
        private CancellationTokenSource loadCatalogCancellationToken = new CancellationTokenSource();
        private readonly CollectionViewSource _imagesInChosenCatalogSource;
        private readonly CollectionViewSource _imagesInChosenCatalogTypedSource;
        private ObservableCollection<CatalogModel> _catalogsInRightList;
        private ObservableCollection<ObservableCollection<CatalogModel>> _levelsCatalogs;
        private ObservableCollection<CatalogModel> _selectedCatalogs;
        private GridLength _bottomPicturesPreviewHeight;
        private GridLength _upperPicturesHeight;
        private int _radiusOfCapturedImage;
        private int _sizeOfReadyImage;

        private readonly SettingsProvider _settingsProvider;
        /// <summary>
        /// Pixel offsets added to the detected circle position in CropImage; reset to zero whenever
        /// another circle is shown or a new scan is processed.
        /// </summary>
        private int upDownMovement;
        private int leftRightMovement;
        /// <summary>
        /// Rotation in degrees passed to Rotate, changed by RotateStep per click.
        /// </summary>
        private double rotateAngle;
        /// <summary>
        /// Scan as loaded from disk; FindCapsOnLoadedScan derives every other image from it.
        /// </summary>
        private Mat imgOriginal;
        private Image<Bgr, byte> _scanWithMarkedCaps;
        /// <summary>
        /// Scan padded with a 400-pixel gray border on each side; CropImage sets its ROI around the
        /// current circle.
        /// </summary>
        private Image<Bgr, byte> imgToSave;
        private Image<Bgr, byte> _imageResizedAndReady;
        /// <summary>
        /// Circles found by HoughCircles, sorted into reading order; houghCirclesIterator indexes
        /// the one currently cropped.
        /// </summary>
        private CircleF[] houghCircles;
        private int houghCirclesIterator;
        private const int MoveStep = 2;
        private const double RotateStep = 1d;

        public MainViewModel()
        {
            _settingsProvider = new SettingsProvider();
            IsScanLoaded = false;
            IsMainCatalogLoaded = false;
            RadiusOfCapturedImage = Settings.Default.radius_of_captured_image;
            SizeOfReadyImage = Settings.Default.size_of_ready_image;
            SearchCapName = string.Empty;

            // The bottom preview starts collapsed to zero height because NameOfNewCap is empty at
            // this point.
            UpperPicturesHeight = new GridLength(1, GridUnitType.Star);
            BottomPicturesPreviewHeight = new GridLength(0);
            // Two CollectionViewSources over the same collection give two independent views: one
            // shows everything, and the typed one has its own filter.
            _imagesInChosenCatalogSource = new CollectionViewSource { Source = _imagesInChosenCatalog };
            _imagesInChosenCatalogTypedSource = new CollectionViewSource { Source = _imagesInChosenCatalog };
            // Shows only files whose name starts with the typed name, ignoring case, and shows
            // nothing while the name is empty; for example, "cola" matches "Cola_01.jpg".
            ImagesInChosenCatalogTypedView.Filter = o =>
                NameOfNewCap != string.Empty && ((ImageDetailsModel)o).FileName.ToLower().StartsWith(NameOfNewCap.ToLower());
            // Both views sort by file name ascending, so the order does not depend on how
            // FillViewListWithImages adds items.
            var sort = new SortDescription("FileName", ListSortDirection.Ascending);
            ImagesInChosenCatalogView.SortDescriptions.Add(sort);
            ImagesInChosenCatalogTypedView.SortDescriptions.Add(sort);

            FindCapsOnLoadedScanCommand = new AsyncCommand(FindCapsOnLoadedScan);
        }

        public override async Task Unloaded()
        {
            // Emptying the list here means the next Loaded repopulates it from disk.
            _imagesInChosenCatalog.Clear();
            await base.Unloaded();
        }

        public override async Task Loaded()
        {
            // Only the first load builds the folder levels; later loads keep the user's folder
            // selection and just reload its images.
            if (!_isInitialized)
            {
                await LoadCatalogsData();
            }
            // LoadCatalogsImages cancels any load still running before starting its own, so this
            // call does not add items alongside an earlier load.
            await LoadCatalogsImages();
            _settingsProvider.Reload();
            _isInitialized = true;
        }

        protected sealed override void PrepareCommands()
        {
            base.PrepareCommands();

            SearchInBrowserCommand = new RelayCommand(
                () =>
                {
                    var browser = new InternetBrowser(null, "mainSearch", SearchCapName);
                    browser.Show();
                },
                () => !string.IsNullOrEmpty(SearchCapName));

            SearchInBrowserByImageCommand = new RelayCommand(
                () =>
                {
                    var browser = new InternetBrowser(null, "searchPictogram", string.Empty);
                    browser.Show();
                });

            // Stepping through detected caps is possible only once a scan has been opened.
            ShowNextCapCommand = new RelayCommand(ShowNextImage, () => IsScanLoaded);
            ShowPreviousCapCommand = new RelayCommand(ShowPreviousImage, () => IsScanLoaded);

            CreateNewFolderCommand = new RelayCommand(() =>
            {
                // The dialog starts from the relative path of the folder shown last; on OK the
                // created folder is added to the level lists.
                var dialog = new NewCatalogView(LevelsCatalogsSelectedCatalogModel.DirRelativePath);
                if (dialog.ShowDialog() == true)
                {
                    AddNewCatalog(dialog.Path, dialog.ListType);
                }
            }, () => IsMainCatalogLoaded);


            OpenFileWithScanCommand = new AsyncCommand(OpenFileWithScan);

            // Saving needs a loaded scan and either a typed name or the save dialog, which
            // supplies its own name.
            SaveFileWithCapCommand = new RelayCommand(SaveFileWithCap, () => IsScanLoaded && (!string.IsNullOrEmpty(NameOfNewCap) || Settings.Default.display_confirm_box_before_save_photo));

            ConnectWithWebsiteCommand = new AsyncCommand(ConnectWithWebsite);

            // Focusing the new-name box drops the selected existing cap.
            NewNameOfCapOnFocusCommand = new RelayCommand(() => { SelectedCapInFolder = null; });

            SelectedCatalogForNewCapSelectionChangedCommand = new RelayCommand<object>(SelectedCatalogForNewCapSelectionChanged);
            FolderListSelectionChangedCommand = new RelayCommand<object>(FolderListSelectionChanged);
            LevelsCatalogsSelectionChangedCommand = new AsyncCommand<CatalogModel>(LevelsCatalogsSelectionChanged);
            LoadFirstLevelCatalogsCommand = new AsyncCommand(LoadFirstLevelCatalogs, (_) => IsMainCatalogLoaded);

            SortCapsInFolderCommand = new RelayCommand(SortCapsInCurrentFolder, () => !IsSorting);

            // The four move commands change the offsets by MoveStep pixels and re-crop the same
            // circle, passing 0 so the iterator stays put.
            MoveCroppedCapLeftCommand = new RelayCommand(() =>
                {
                    leftRightMovement += MoveStep;
                    CropImage(0);
                }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());

            MoveCroppedCapRightCommand = new RelayCommand(() =>
                    {
                        leftRightMovement -= MoveStep;
                        CropImage(0);
                    },
                () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());

            MoveCroppedCapDownCommand = new RelayCommand(() =>
                    {
                        upDownMovement -= MoveStep;
                        CropImage(0);
                    },
                () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());

            MoveCroppedCapUpCommand = new RelayCommand(() =>
                    {
                        upDownMovement += MoveStep;
                        CropImage(0);
                    },
                () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());

            // The two rotate commands turn the crop by RotateStep degrees and re-crop the same
            // circle.
            StoopCroppedCapLeftCommand = new RelayCommand(() =>
                    {
                        rotateAngle -= RotateStep;
                        CropImage(0);
                    },
                () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());

            StoopCroppedCapRightCommand = new RelayCommand(() =>
            {
                rotateAngle += RotateStep;
                CropImage(0);

            }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());
        }

        private async Task LoadFirstLevelCatalogs()
        {
            await LoadCatalogsData();
        }
        /// <summary>
        /// Sorts the list of the current folder in place and reports the progress in the status
        /// bar; any failure is logged and reported as a warning.
        /// </summary>
        private void SortCapsInCurrentFolder()
        {
            try
            {
                // Nothing to sort without a selected folder that has a list of caps.
                if (IsSorting || SelectedCatalogs[CurrentLevel] == null || SelectedCatalogs[CurrentLevel].CapsInFolder == null)
                    return;

                IsSorting = true;
                StatusInfoViewModel.Info(Resources.SortingWait);

                _imagesInChosenCatalog.Sort();
                // Notifies the bound view so it picks up the reordered collection.
                RaisePropertyChanged("ImagesInChosenCatalogView");

                StatusInfoViewModel.Info(Resources.SortingSuccessfull, 5000);
            }
            catch (Exception e)
            {
                StatusInfoViewModel.Warning(Resources.ErrorDuringSortingOccured, 5000);
                Logger.Error($"Error during sorting occured", e);
            }
            finally
            {
                // Runs on every path through the try, including the early return.
                IsSorting = false;
            }
        }

        public IAsyncCommand FindCapsOnLoadedScanCommand { get; }

        public RelayCommand SearchInBrowserCommand { get; private set; }

        public RelayCommand SearchInBrowserByImageCommand { get; private set; }

        public RelayCommand SortCapsInFolderCommand { get; private set; }

        public RelayCommand ShowNextCapCommand { get; private set; }
        public RelayCommand ShowPreviousCapCommand { get; private set; }

        public RelayCommand CreateNewFolderCommand { get; private set; }

        public IAsyncCommand OpenFileWithScanCommand { get; private set; }

        public IAsyncCommand ConnectWithWebsiteCommand { get; private set; }

        public RelayCommand SaveFileWithCapCommand { get; private set; }
        public RelayCommand MoveCroppedCapLeftCommand { get; private set; }

        public RelayCommand MoveCroppedCapRightCommand { get; private set; }
        public RelayCommand MoveCroppedCapDownCommand { get; private set; }
        public RelayCommand MoveCroppedCapUpCommand { get; private set; }
        public RelayCommand StoopCroppedCapLeftCommand { get; private set; }
        public RelayCommand StoopCroppedCapRightCommand { get; private set; }

        public RelayCommand<object> FolderListSelectionChangedCommand { get; private set; }

        public IAsyncCommand<CatalogModel> LevelsCatalogsSelectionChangedCommand { get; private set; }
        public RelayCommand<object> SelectedCatalogForNewCapSelectionChangedCommand { get; private set; }
        public RelayCommand NewNameOfCapOnFocusCommand { get; private set; }

        public IAsyncCommand LoadFirstLevelCatalogsCommand { get; private set; }

        public string SearchCapName
        {
            get => _searchCapName;
            set => Set(() => SearchCapName, ref _searchCapName, value);
        }

        public CatalogModel LevelsCatalogsSelectedCatalogModel
        {
            get => _levelsCatalogsSelectedCatalogModel;
            set => Set(() => LevelsCatalogsSelectedCatalogModel, ref _levelsCatalogsSelectedCatalogModel, value);
        }

        public bool OnlyUpdateSelectedCatalog
        {
            get => _updateSelectedCatalog;
            set => Set(() => OnlyUpdateSelectedCatalog, ref _updateSelectedCatalog, value);
        }

        public int CurrentLevel
        {
            get => _currentLevel;
            set => Set(() => CurrentLevel, ref _currentLevel, value);
        }

        /// <summary>
        /// Selected cap from the folder list; a non-null value replaces the matching entry in the
        /// current folder's CapsInFolder.
        /// </summary>
        public ImageModel SelectedCapInFolder
        {
            get => _selectedCapInFolder;
            set
            {
                if (Set(() => SelectedCapInFolder, ref _selectedCapInFolder, value))
                {
                    if (value != null)
                    {
                        // Removing the handler before adding it keeps exactly one subscription
                        // however often this runs.
                        SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
                        SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;
                        // The entry to replace is found by ControlSum; First throws when no entry
                        // has that checksum, and FolderListSelectionChanged catches that.
                        SelectedCatalogs[CurrentLevel].CapsInFolder.Replace(
                                SelectedCatalogs[CurrentLevel].CapsInFolder.First(x => x.ControlSum == value.ControlSum), value);
                    }
                }
            }
        }

        public string NameOfNewCap
        {
            // A null field is turned into an empty string on first read, so callers can compare
            // with string.Empty.
            get => _nameOfNewCap ?? (_nameOfNewCap = string.Empty);
            set
            {
                // The name is checked as a full file name with the default extension appended; an
                // invalid name is rejected and the stored value stays unchanged.
                if (!NameValidator.ValidateFileName(value + "." + Settings.Default.default_extension))
                {
                    StatusInfoViewModel.Error(Resources.FolderOrFileNameMustConsistsOf, 5000);
                    return;
                }

                if (Set(() => NameOfNewCap, ref _nameOfNewCap, value))
                {
                    // Re-filters the typed view and shows or hides the bottom preview to match the
                    // new name.
                    UpdateBottomCapsPreview();
                }
            }
        }

        public bool IsMainCatalogLoaded
        {
            get => _isMainCatalogLoaded;
            set
            {
                if (Set(() => IsMainCatalogLoaded, ref _isMainCatalogLoaded, value))
                {
                    // Only LoadFirstLevelCatalogsCommand is told to re-evaluate its CanExecute
                    // here.
                    RaiseCommands();
                }
            }
        }

        private void RaiseCommands()
        {
            LoadFirstLevelCatalogsCommand.RaiseCanExecuteChanged();
        }

        public bool IsSorting
        {
            get => _isSorting;
            set => Set(ref _isSorting, value);
        }

        public bool IsScanLoaded
        {
            get => _isScanLoaded;
            set => Set(() => IsScanLoaded, ref _isScanLoaded, value);
        }

        public ICollectionView ImagesInChosenCatalogView => _imagesInChosenCatalogSource.View;

        public ICollectionView ImagesInChosenCatalogTypedView => _imagesInChosenCatalogTypedSource.View;

        /// <summary>
        /// Counter text for the current circle, shown 1-based; with iterator 2 and seven circles
        /// the format gets 3 and 7. It is empty when no circles were found.
        /// </summary>
        public string ImageCounterText
        {
            get
            {
                return houghCircles != null && houghCircles.Length > 0 ?
                    string.Format(Resources.ProcessingNumberOutOfNumberRecognizedCaps, houghCirclesIterator + 1, houghCircles.Length) :
                    string.Empty;
            }
        }

        /// <summary>
        /// The three collections are created on first access, so they are never null when bound.
        /// </summary>
        public ObservableCollection<CatalogModel> CatalogsInRightList => _catalogsInRightList ?? (_catalogsInRightList = new ObservableCollection<CatalogModel>());

        public ObservableCollection<ObservableCollection<CatalogModel>> LevelsCatalogs => _levelsCatalogs ?? (_levelsCatalogs = new ObservableCollection<ObservableCollection<CatalogModel>>());
        public ObservableCollection<CatalogModel> SelectedCatalogs => _selectedCatalogs ?? (_selectedCatalogs = new ObservableCollection<CatalogModel>());

        public GridLength BottomPicturesPreviewHeight
        {
            get => _bottomPicturesPreviewHeight;
            set
            {
                if (Set(() => BottomPicturesPreviewHeight, ref _bottomPicturesPreviewHeight, value))
                {
                    // Only heights above 150 are stored, so collapsing the preview to zero in
                    // UpdateBottomCapsPreview does not overwrite the remembered size.
                    if (value.Value > 150)
                    {
                        Settings.Default.size_of_bottom_pictures_preview = value;
                    }
                }
            }
        }

        public GridLength UpperPicturesHeight
        {
            get => _upperPicturesHeight;
            set => Set(() => UpperPicturesHeight, ref _upperPicturesHeight, value);
        }

        /// <summary>
        /// Stored in settings for the next detection and crop; unlike SizeOfReadyImage, changing it
        /// does not re-crop right away.
        /// </summary>
        public int RadiusOfCapturedImage
        {
            get => _radiusOfCapturedImage;
            set
            {
                if (!Set(ref _radiusOfCapturedImage, value))
                    return;

                Settings.Default.radius_of_captured_image = value;
            }
        }

        public int SizeOfReadyImage
        {
            get => _sizeOfReadyImage;
            set
            {
                if (!Set(() => SizeOfReadyImage, ref _sizeOfReadyImage, value))
                    return;

                Settings.Default.size_of_ready_image = value;
                // Re-crops the current circle at the new output size; this does nothing until
                // circles have been detected, as when the constructor sets the value.
                CropImage(0);
            }
        }

        public Image<Bgr, byte> ScanWithMarkedCaps
        {
            get => _scanWithMarkedCaps;
            set
            {
                // The bound property is the converted ImageSource, so it must be raised as well
                // whenever the underlying image changes.
                if (Set(ref _scanWithMarkedCaps, value))
                    RaisePropertyChanged(nameof(ScanWithMarkedCapsAsImageSource));
            }
        }

        public Image<Bgr, byte> ImageResizedAndReady
        {
            get => _imageResizedAndReady;
            set
            {
                if (Set(ref _imageResizedAndReady, value))
                    RaisePropertyChanged(nameof(ImageResizedAndReadyAsImageSource));
            }
        }

        /// <summary>
        /// Each read converts the image again with ToBitmapSource.
        /// </summary>
        public ImageSource ScanWithMarkedCapsAsImageSource => ScanWithMarkedCaps?.ToBitmapSource();

        public ImageSource ImageResizedAndReadyAsImageSource => ImageResizedAndReady?.ToBitmapSource();

        /// <summary>
        /// Reloads the list of image files for SelectedCatalogs[CurrentLevel], reading the files on
        /// a thread-pool task.
        /// </summary>
        private async Task LoadCatalogsImages()
        {
            try
            {
                // Stops a load still in progress and takes a fresh token for this one.
                CancelLoadingImagesInCatalog();
                var token = loadCatalogCancellationToken.Token;

                string userMainCatalogDirPath = Settings.Default.default_folder_with_collection;

                if (string.IsNullOrEmpty(userMainCatalogDirPath))
                    return;

                // The list is emptied before the null check, so a missing selection leaves it
                // empty.
                _imagesInChosenCatalog.Clear();

                if (SelectedCatalogs[CurrentLevel] == null)
                    return;

                string openedCatalog = Path.Combine(userMainCatalogDirPath, SelectedCatalogs[CurrentLevel].DirRelativePath);
                // Extensions are compared lowercased without the dot against the comma-separated
                // setting; for example, "Photo.JPG" becomes "jpg".
                var supportedExtensions = Settings.Default.available_extensions.Split(',').ToList();
                var imageFiles = Directory
                    .GetFiles(openedCatalog).Where(x => supportedExtensions.Contains(Path.GetExtension(x).TrimStart('.').ToLower()))
                    .ToList();

                if (imageFiles.Any())
                {
                    StatusInfoViewModel.Info(Resources.LoadingFilesFromFolder);
                }
                else
                {
                    StatusInfoViewModel.Normal(Resources.SelectedFolderDoesNotContainFiles, 5000);
                    return;
                }

                // FillViewListWithImages runs off the UI thread and adds items through the
                // dispatcher.
                await Task.Run(() => FillViewListWithImages(imageFiles, token), token);
                StatusInfoViewModel.Ok($"{Resources.SuccessfullyLoadedPhotos} ({imageFiles.Count})", 5000);
                // Forces a collection after loading many images so their memory is released early.
                GC.Collect();
            } catch(OperationCanceledException)
            {
                // usually thrown by token.ThrowIfCancellationRequested(); from task inside
            } catch (Exception ex)
            {
                StatusInfoViewModel.Error(Resources.ErrorWhileLoadingPhotosFromCatalog, 5000);
                Logger.Fatal(Resources.ErrorWhileLoadingPhotosFromCatalog, ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Files with no ImageModel in CapsInFolder are registered
        /// through AddToViewListWithImages straight away; known files are queued and added after
        /// the loop, so new files appear first.
        /// </summary>
        private void FillViewListWithImages(List<string> imageFiles, CancellationToken token)
        {
            var imagesQueue = new ConcurrentQueue<ImageDetailsModel>();
            // List.Sort uses the default string comparer, which fixes the order in which files are
            // handled.
            imageFiles.Sort();
            foreach (var file in imageFiles)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    var idm = new ImageDetailsModel
                    {
                        Path = file,
                        FileNameWithoutExtension = Path.GetFileNameWithoutExtension(file),
                        FileName = Path.GetFileName(file),
                        Extension = Path.GetExtension(file),
                        IsEditing = false,
                        IsSelected = false,
                        ImageModel = SelectedCatalogs[CurrentLevel].CapsInFolder.SingleOrDefault(x => x.Name == Path.GetFileName(file))
                    };
                    if (idm.ImageModel == null)
                    {
                        // Invoke is synchronous, so the file is registered, including its checksum
                        // and the folder count, before the next file is examined.
                        Application.Current.Dispatcher.Invoke(new Action(() => AddToViewListWithImages(idm.Path)));
                        continue;
                    }
                    else
                    {
                        token.ThrowIfCancellationRequested();
                        imagesQueue.Enqueue(idm);
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception e) { Logger.Error($"{Resources.ErrorWhileLoadingPhotosFromCatalog} {file}", e); }
            }

            bool continueDequeue = true;
            // The flag is captured by the dispatcher callback; because Invoke waits for it, the
            // loop sees a cancellation set inside the callback before it dequeues the next item.
            while (continueDequeue && imagesQueue.TryDequeue(out var idm))
            {
                // Background priority lets input and rendering run between the additions.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    try
                    {
                        token.ThrowIfCancellationRequested();
                        _imagesInChosenCatalog.Add(idm);
                    }
                    catch (OperationCanceledException)
                    {
                        continueDequeue = false;
                        return;
                    }
                }));
            }
        }

        private void UpdateBottomCapsPreview()
        {
            // Re-runs the typed view's name filter.
            ImagesInChosenCatalogTypedView.Refresh();

            if (string.IsNullOrEmpty(NameOfNewCap))
            {
                UpperPicturesHeight = new GridLength(1, GridUnitType.Star);
                BottomPicturesPreviewHeight = new GridLength(0);
            }
            else
            {
                UpperPicturesHeight = new GridLength(1, GridUnitType.Star);
                // Restores the remembered preview height whenever a name is typed.
                BottomPicturesPreviewHeight = Settings.Default.size_of_bottom_pictures_preview;
            }
        }

        /// <summary>
        /// Deletes the file and removes it from the list and from the current folder's cap data,
        /// asking first when the settings require confirmation.
        /// </summary>
        public void DeleteFromViewListWithImages(ImageDetailsModel imageDetails)
        {
            if (imageDetails == null)
                return;

            string deletePath = imageDetails.Path;

            if (string.IsNullOrEmpty(deletePath))
                return;

            if (Settings.Default.display_confirm_box_before_delete_photo)
            {
                if (MessageBox.Show(string.Format(Resources.DoYouReallyWantToDelete, Path.GetFileName(deletePath)),
                        Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            try
            {
                File.Delete(deletePath);
                _imagesInChosenCatalog.Remove(imageDetails);

                // DirectoryInfo.Name gives the last path segment, which here is the file name used
                // to match the cap.
                ImageModel cap =
                    SelectedCatalogs[CurrentLevel].CapsInFolder.First(x => x.Name == new DirectoryInfo(deletePath).Name);
                SelectedCatalogs[CurrentLevel].CapsInFolder.Remove(cap);
                SelectedCatalogs[CurrentLevel].NumberInFolder--;

                StatusInfoViewModel.Ok(string.Format(Resources.SuccessfullyDeletedCap, deletePath), 5000);
            }
            catch (Exception ex)
            {
                // Any failure, including a cap missing from CapsInFolder, is reported as a
                // permission problem.
                StatusInfoViewModel.Error(Resources.NotEnaughPermissionToDelete, 8000);
                Logger.Error(Resources.NotEnaughPermissionToDelete, ex);
            }
        }

        /// <summary>
        /// Adds a file to the list and registers it as a new cap in the current folder, keeping
        /// NumberInFolder and CapsInFolder in step with the list.
        /// </summary>
        public void AddToViewListWithImages(string fullPath)
        {
            var idm = new ImageDetailsModel
            {
                Path = fullPath,
                FileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullPath),
                FileName = Path.GetFileName(fullPath),
                Extension = Path.GetExtension(fullPath),
                IsEditing = false,
                IsSelected = false
            };

            SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].NumberInFolder++;

            var imageName = Path.GetFileName(fullPath);
            // The MD5 checksum becomes the cap's ControlSum, which SelectedCapInFolder later uses
            // to find it.
            string controlSum = ExtensionMethods.CreateMd5(new FileInfo(fullPath));
            var newCap = new ImageModel(imageName, controlSum);
            // AddSorted keeps CapsInFolder ordered as the entry is inserted.
            SelectedCatalogs[CurrentLevel].CapsInFolder.AddSorted(newCap);
            idm.ImageModel = newCap;
            _imagesInChosenCatalog.Add(idm);

            StatusInfoViewModel.SetNewMessage(Resources.SuccessfullySavedImage, new StatusLevelOk(), 5000);
        }

        private void ShowNextImage()
        {
            // Clears the offsets and rotation so the next circle starts from its detected
            // position.
            upDownMovement = leftRightMovement = 0;
            rotateAngle = 0;
            CropImage(1);
            RaisePropertyChanged(() => ImageCounterText);
        }

        private void ShowPreviousImage()
        {
            upDownMovement = leftRightMovement = 0;
            rotateAngle = 0;
            CropImage(-1);
            RaisePropertyChanged(() => ImageCounterText);
        }

        /// <summary>
        /// Crops the current circle out of imgToSave. A showNext of 1 or -1 moves to the next or
        /// previous circle, stopping at either end rather than wrapping, and 0 re-crops the same
        /// circle.
        /// </summary>
        private void CropImage(int showNext)
        {
            if (houghCircles != null && houghCircles.Length > 0)
            {
                if (showNext == 1 && houghCirclesIterator < houghCircles.Length - 1)
                    houghCirclesIterator++;
                else if (showNext == -1 && houghCirclesIterator > 0)
                    houghCirclesIterator--;

                int radius = Settings.Default.radius_of_captured_image;
                int size = Settings.Default.size_of_ready_image;
                // Top-left corner of the circle's bounding square in padded coordinates; 400 is
                // the padding added in FindCapsOnLoadedScan. For a center of (1000, 600), a radius
                // of 100 and no offsets, x is 1300 and y is 900.
                int x = (int)houghCircles[houghCirclesIterator].Center.X - radius + leftRightMovement + 400;
                int y = (int)houghCircles[houghCirclesIterator].Center.Y - radius + upDownMovement + 400;
                // Adds a 200-pixel margin on each side, so rotating the region keeps the circle's
                // square filled with scan pixels; in the example the ROI is (1100, 700, 600, 600).
                imgToSave.ROI = new Rectangle(x - 200, y - 200, (radius * 2) + 400, (radius * 2) + 400);
                var previous = ImageResizedAndReady;
                // Rotate with crop set to true keeps the 600×600 size and fills the uncovered
                // corners with the same gray as the padding.
                ImageResizedAndReady = imgToSave.Rotate(rotateAngle, new Bgr(190, 190, 190), true);
                // The previous output is disposed only after the new image is assigned, so the
                // binding never refers to a disposed image.
                previous?.Dispose();
                // Selects the central square of side 2×radius; in the example its center is at 300
                // within a region that starts at 700 in scan coordinates, which gives 1000, the
                // circle's X.
                ImageResizedAndReady.ROI = new Rectangle(200, 200, (radius * 2), (radius * 2));
                // The intermediate rotated image is disposed once the resized copy replaces it.
                using (var rotated = ImageResizedAndReady)
                    ImageResizedAndReady = rotated.Resize(size, size, Inter.Linear);
            }
        }

        /// <summary>
        /// Writes the current crop with an extension chosen by a case-sensitive match; any value
        /// other than ".bmp" or ".png", such as ".PNG", is saved with ".jpg" appended.
        /// </summary>
        private void SaveImage(string fullPath, string extension)
        {
            switch (extension)
            {
                case ".bmp":
                    ImageResizedAndReady.Save(fullPath + ".bmp");
                    break;
                case ".png":
                    ImageResizedAndReady.Save(fullPath + ".png");
                    break;
                case ".jpg":
                default:
                    ImageResizedAndReady.Save(fullPath + ".jpg");
                    break;
            }

            upDownMovement = leftRightMovement = 0;
            rotateAngle = 0;
            // Moves on to the next circle after saving, with offsets and rotation cleared.
            CropImage(1);

            RaisePropertyChanged(() => ImageCounterText);
        }

        /// <summary>
        /// Asks for a scan file, loads it and starts circle detection.
        /// </summary>
        private async Task OpenFileWithScan()
        {
            string extensions = Settings.Default.available_extensions_save;
            // The filter string alternates description and pattern separated by '|'.
            var extensionsList = extensions.Split('|').ToList();
            string defaultExtension = extensionsList.First(x => x.Contains(_settingsProvider.DefaultScanExtension));
            // Turns the position of the first piece containing the default extension into a
            // 1-based filter pair; for "BMP|*.bmp|JPG|*.jpg" with "jpg", the match is at piece 3,
            // and 3/2+1 gives 2. First throws when no piece contains it.
            int defaultExtensionIdx = extensionsList.IndexOf(defaultExtension) / 2 + 1;
            var dlg = new OpenFileDialog
            {
                Filter = extensions,
                InitialDirectory = Settings.Default.default_folder_with_scans,
                FilterIndex = defaultExtensionIdx
            };

            if (dlg.ShowDialog() == true)
            {
                // Remembers the scan folder for the next time the dialog opens.
                Settings.Default.default_folder_with_scans = Path.GetDirectoryName(dlg.FileName);
                StatusInfoViewModel.SetNewMessage(string.Format(Resources.LoadingPhoto, dlg.FileName), new StatusLevelInfo(), 5000);
            }
            else
            {
                StatusInfoViewModel.SetNewMessage(Resources.CorrectPhotoNotChosen, new StatusLevelWarning(), 5000);
                return;
            }

            try
            {
                // The image is decoded on a thread-pool thread; the assignment to imgOriginal
                // happens there too.
                await Task.Run(() => imgOriginal = new Mat(dlg.FileName, ImreadModes.Color));
                IsScanLoaded = true;
                houghCirclesIterator = 0;
                StatusInfoViewModel.SetNewMessage(string.Format(Resources.LoadedPhoto, dlg.FileName), new StatusLevelOk(), 5000);
            }
            catch (Exception exception)
            {
                // The message shows the inner exception, which can be empty for errors that have
                // none.
                StatusInfoViewModel.SetNewMessage(string.Format(Resources.CorrectPhotoNotChosenErrorOccured, exception.InnerException), new StatusLevelError(), 5000);
                Logger.Error("#0001 ", exception);
                return;
            }

            if (imgOriginal == null)
            {
                StatusInfoViewModel.SetNewMessage(Resources.ErrorWhileLoadingPhoto, new StatusLevelError(), 5000);
                Logger.Error("#0002 imgOriginal = null");
                return;
            }
            GC.Collect();
            await FindCapsOnLoadedScan();
        }

        /// <summary>
        /// Detects caps as circles, marks them on a copy of the scan, builds the padded canvas and
        /// crops the first circle. With no await inside, it runs to completion on the calling
        /// thread.
        /// </summary>
        private async Task FindCapsOnLoadedScan()
        {
            if (imgOriginal == null)
                return;
            
            using (var gray = new Mat(imgOriginal.Size, DepthType.Cv8U, 1))
            using (var gaussianBlur = new Mat(imgOriginal.Size, DepthType.Cv8U, 1))
            using (var cannyEdges = new Mat(imgOriginal.Size, DepthType.Cv8U, 1))
            {
                CvInvoke.CvtColor(imgOriginal, gray, ColorConversion.Bgr2Gray);
                CvInvoke.GaussianBlur(gray, gaussianBlur, new System.Drawing.Size(5, 5), 0.1);
                CvInvoke.Canny(gaussianBlur, cannyEdges, 100, 200);
                // The Hough parameters scale with the configured radius; with a radius of 100,
                // circles must be at least 170 pixels apart and between 50 and 150 pixels in
                // radius.
                houghCircles = CvInvoke.HoughCircles(gaussianBlur, HoughType.Gradient, 1.5, Settings.Default.radius_of_captured_image * 1.7, 100, 100, Settings.Default.radius_of_captured_image / 2, (int)(Settings.Default.radius_of_captured_image * 1.5));
            }
            ScanWithMarkedCaps = imgOriginal.ToImage<Bgr, byte>();
            // The canvas is 800 pixels larger in each dimension and filled with gray, so crops
            // near the scan's edge take in gray rather than reaching outside the image.
            imgToSave = new Image<Bgr, byte>(imgOriginal.Width + 800, imgOriginal.Height + 800);
            imgToSave.SetValue(new Bgr(190, 190 , 190));
            // Sets the ROI to the centered rectangle so CopyTo places the scan inside the border.
            imgToSave.ROI = new Rectangle(400, 400, imgOriginal.Width, imgOriginal.Height);
            using (var original = imgOriginal.ToImage<Bgr, byte>())
                original.CopyTo(imgToSave);
            // Resets the ROI to the whole canvas, which CropImage expects before it sets its own.
            imgToSave.ROI = new Rectangle(0, 0, imgOriginal.Width + 800, imgOriginal.Height + 800);

            foreach (var circle in houghCircles)
            {
                ScanWithMarkedCaps.Draw(circle, new Bgr(System.Drawing.Color.Red), 2);
            }
            // Draw changes the existing image without going through the setter, so the
            // notification is raised by hand.
            RaisePropertyChanged(nameof(ScanWithMarkedCapsAsImageSource));

            // Bubble sort on 10·Y + X, which puts circles roughly in reading order: (X 500, Y 100)
            // has key 1500 and comes before (X 50, Y 200) with key 2050, but (X 1200, Y 100) has
            // key 2200 and comes after it.
            int n = houghCircles.Length;
            do
            {
                for (int i = 0; i < n - 1; ++i)
                {
                    if (10 * houghCircles[i].Center.Y + houghCircles[i].Center.X > 10 * houghCircles[i + 1].Center.Y + houghCircles[i + 1].Center.X)
                    {
                        CircleF temp = houghCircles[i];
                        houghCircles[i] = houghCircles[i + 1];
                        houghCircles[i + 1] = temp;
                    }
                }
                n--;
            } while (n > 1);

            houghCirclesIterator = 0;
            upDownMovement = leftRightMovement = 0;
            rotateAngle = 0;
            CropImage(0);
            RaisePropertyChanged(() => ImageCounterText);
        }

        /// <summary>
        /// Saves the current crop either through a save dialog or straight into the current folder
        /// under NameOfNewCap, depending on the confirmation setting.
        /// </summary>
        private void SaveFileWithCap()
        {
            if (Settings.Default.display_confirm_box_before_save_photo)
            {
                var dlg = new SaveFileDialog
                {
                    Filter = Settings.Default.available_extensions_save,
                    FileName = NameOfNewCap
                };

                if (dlg.ShowDialog() == true)
                {
                    // The chosen path must contain the collection folder path as a substring.
                    if (!dlg.FileName.Contains(Settings.Default.default_folder_with_collection))
                    {
                        MessageBox.Show("Kapsle musi być zapisany w folderze z kolekcją.");
                        return;
                    }
                    SaveImage(Path.Combine(Path.GetDirectoryName(dlg.FileName), Path.GetFileNameWithoutExtension(dlg.FileName)), Path.GetExtension(dlg.FileName));
                    var catalog = IsMainCatalogLoaded ? SelectedCatalogs[CurrentLevel] : null;
                    // The list is updated only when the file went into the folder that is shown,
                    // compared as full paths ignoring case; saves elsewhere only report success.
                    if (catalog != null && string.Equals(Path.GetFullPath(dlg.FileName), Path.GetFullPath(Path.Combine(Settings.Default.default_folder_with_collection, catalog.DirRelativePath, Path.GetFileName(dlg.FileName))), StringComparison.OrdinalIgnoreCase))
                        AddToViewListWithImages(dlg.FileName);
                    else
                        StatusInfoViewModel.Ok(Resources.SuccessfullySavedImage, 5000);
                }
                else
                {
                    StatusInfoViewModel.SetNewMessage(Resources.PhotoWasNotSaved, new StatusLevelNormal(), 5000);
                    return;
                }
            }
            else
            {
                // The direct save needs a loaded collection, a selected folder whose text is not
                // empty, and a name.
                if (IsMainCatalogLoaded && SelectedCatalogs[CurrentLevel] != null && SelectedCatalogs[CurrentLevel]?.ToString() != string.Empty && NameOfNewCap != string.Empty)
                {
                    string mainRecentCatalogPath = Settings.Default.default_folder_with_collection;
                    string changedFilePath =
                        Path.Combine(mainRecentCatalogPath, SelectedCatalogs[CurrentLevel].DirRelativePath, NameOfNewCap);

                    // An existing file with the same name is never overwritten; a message is shown
                    // instead.
                    if (!File.Exists(changedFilePath + "." + Settings.Default.default_extension))
                    {
                        SaveImage(changedFilePath, "." + Settings.Default.default_extension);
                        AddToViewListWithImages(changedFilePath + "." + Settings.Default.default_extension);
                        // Clearing the name also collapses the bottom preview through the
                        // NameOfNewCap setter.
                        NameOfNewCap = string.Empty;
                        SearchCapName = string.Empty;
                    }
                    else
                        MessageBox.Show(Resources.FileAlreadyExists);
                }
                else
                {
                    if (SelectedCatalogs[CurrentLevel] == null)
                    {
                        MessageBox.Show(Resources.ChooseCorrectFolderNameRight);
                        return;
                    }
                    if (NameOfNewCap == string.Empty)
                    {
                        MessageBox.Show(Resources.ChooseCorrectNameRight);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first installed encoder with the given MIME type, or null when there is
        /// none.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(t => t.MimeType == mimeType);
        }

        /// <summary>
        /// Loads the folder at sourcePath as the given level: its subfolders become level+1, and
        /// the images of the selected folder are reloaded. Calling with no arguments loads the
        /// collection root.
        /// </summary>
        public async Task LoadCatalogsData(string sourcePath = "", int level = 0)
        {
            try
            {
                if (Settings.Default.default_folder_with_collection == string.Empty) return;

                // Level 0 rebuilds both lists as five null slots, so levels are indexed 0 to 4.
                if (level == 0)
                {
                    LevelsCatalogs.Clear();
                    for (int i = 0; i < 5; i++)
                        LevelsCatalogs.Add(null);

                    SelectedCatalogs.Clear();
                    for (int i = 0; i < 5; i++)
                        SelectedCatalogs.Add(null);
                }

                // Deeper levels are cleared because they belonged to the previous selection.
                for (int i = level + 1; i < 5; i++)
                {
                    LevelsCatalogs[i] = null;
                    SelectedCatalogs[i] = null;
                }

                string userMainCatalogDirPath = sourcePath == string.Empty ? Settings.Default.default_folder_with_collection : sourcePath;
                LevelsCatalogsSelectedCatalogModel = new DirectoryInfo(userMainCatalogDirPath).LoadCatalogModel();
                ObservableCollection<CatalogModel> coll = new ObservableCollection<CatalogModel>();

                // Subfolders are read on a thread-pool task; each model is filled from the meta
                // file named in settings inside that folder.
                Task loadCatalogs = Task.Run(() =>
                {
                    Directory.GetDirectories(userMainCatalogDirPath).ToList().ForEach(x =>
                    {
                        var model = new DirectoryInfo(x).LoadCatalogModel();
                        string jsonPath = Path.Combine(x, Settings.Default.name_of_meta_file_in_every_catalog);
                        ExtensionMethods.Deserialize(ref model, jsonPath);
                        coll.Add(model);
                    });
                });

                // Setting 0 first makes the change notification fire even when level equals the
                // current value, as long as level is not 0.
                CurrentLevel = 0;

                CurrentLevel = level;
                CatalogsInRightList.Clear();
                // The right-hand list shows the folders at this level, which are the siblings of
                // the loaded folder.
                LevelsCatalogs[level]?.ToList().ForEach(CatalogsInRightList.Add);

                // Images load at the same time as the subfolder scan; both are awaited before the
                // view model is marked as loaded.
                var loadImagesTask = LoadCatalogsImages();

                await loadCatalogs;

                // Level 4 is the last slot, so its subfolders are not stored.
                if (level < 4)
                    LevelsCatalogs[level + 1] = coll;

                await loadImagesTask;

                IsMainCatalogLoaded = true;
            }
            catch (DirectoryNotFoundException)
            {
                // Only a missing directory is handled here; other exceptions reach the caller.
                StatusInfoViewModel.SetNewMessage(Resources.RecentlyEditedFolderDoesNotExist, new StatusLevelError(), 80000);
            }
        }

        private void CancelLoadingImagesInCatalog()
        {
            // Cancels the token held by the running load, then swaps in a new source so the next
            // load starts uncancelled.
            loadCatalogCancellationToken.Cancel();
            loadCatalogCancellationToken = new CancellationTokenSource();
        }

        public void AddNewCatalog(string fullPath, string listType)
        {
            var dirInfo = new DirectoryInfo(fullPath);
            var catalog = dirInfo.LoadCatalogModel();
            catalog.PropertyChanged += CatalogModelPropertyChanged;
            catalog.ListType = listType;

            // The level is the number of backslash-separated segments in the relative path; for
            // example, "Beer\\Poland" gives 2.
            int level = catalog.DirRelativePath.Split('\\').Length;
            if (level < LevelsCatalogs.Count)
            {
                LevelsCatalogs[level].Add(catalog);
                LevelsCatalogs[level].Sort();
            }
            CatalogsInRightList.Sort();

            SelectedCatalogs[CurrentLevel] = catalog;
            // Removing and re-adding the handler leaves a single subscription, on top of the one
            // added above.
            SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;
        }

        /// <summary>
        /// Selecting a file row selects its cap; an error from the SelectedCapInFolder setter is
        /// logged rather than thrown.
        /// </summary>
        private void FolderListSelectionChanged(object obj)
        {
            try
            {
                if (obj == null)
                    return;

                var idm = (ImageDetailsModel)obj;
                SelectedCapInFolder = idm.ImageModel;
            }
            catch (Exception e)
            {
                Logger.Error($"#003", e);
            }
        }

        private async Task LevelsCatalogsSelectionChanged(CatalogModel model)
        {
            if (model == null)
                return;

            // The level comes from the depth of the relative path, so "Beer\\Poland" loads at
            // level 2 and its subfolders fill level 3.
            int validLevel = model.DirRelativePath.Split('\\').Length;

            SelectedCapInFolder = null;

            await LoadCatalogsData(Path.Combine(Settings.Default.default_folder_with_collection, model.DirRelativePath), validLevel);
        }

        /// <summary>
        /// Makes the folder with the same DirName at the current level the target for new caps; the
        /// slot becomes null when no folder matches.
        /// </summary>
        private void SelectedCatalogForNewCapSelectionChanged(object obj)
        {
            if (obj == null)
                return;

            var model = (CatalogModel)obj;
            SelectedCapInFolder = null;

            SelectedCatalogs[CurrentLevel] = LevelsCatalogs[CurrentLevel].FirstOrDefault(x => x.DirName == model.DirName);
        }

        /// <summary>
        /// Applies a file rename to the cap data and the list entry; entries are found by the old
        /// file name, and either may be missing.
        /// </summary>
        public void RenameCap(string oldValue, string newValue)
        {
            SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;
            ImageModel imageModelToSave = SelectedCatalogs[CurrentLevel].CapsInFolder.ToList().Find(x => x.Name == oldValue);
            if (imageModelToSave != null)
                imageModelToSave.Name = newValue;

            ImageDetailsModel imageDetailsModel = _imagesInChosenCatalog.FirstOrDefault(x => x.FileName == oldValue);
            if (imageDetailsModel != null)
            {
                imageDetailsModel.FileName = newValue;
                // Removes the configured extensions from the end of the name, then any trailing
                // dot.
                imageDetailsModel.FileNameWithoutExtension = newValue.TrimEnd(Settings.Default.available_extensions.Split(',').ToList()).TrimEnd('.');
                imageDetailsModel.Path = imageDetailsModel.Path.Replace(oldValue, newValue);
            }
        }

        private async Task ConnectWithWebsite()
        {
            // Switches the window's content to the website-connection view model.
            await ViewModelLocator.Instance.ChangeCurrentViewModel(ViewModelLocator.Instance.ConnectWithWebsiteViewModel);
        }
    }
}
