/*
 * Turns a scanned image of several bottle caps into one saved image per cap and keeps an on-screen
 * list of the images already stored in the chosen collection folder. A scan is loaded with
 * OpenFileWithScan, FindCapsOnLoadedScan finds circles in it and sorts them, and CropImage cuts
 * the current circle out of a padded copy, applying the user's shifts and rotation.
 * SaveFileWithCap writes that crop into the selected catalog and registers it through
 * AddToViewListWithImages. LoadCatalogsData fills up to five folder levels and starts
 * FillViewListWithImages, which builds the image list on worker threads and hands it to the UI
 * thread in batches under bufferLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using GalaSoft.MvvmLight.CommandWpf;
using log4net;
using Microsoft.Win32;
using CapPerformer.Extensions;
using CapPerformer.Models.MainWindow;
using CapPerformer.Models.Settings;
using CapPerformer.Other;
using CapPerformer.Properties;
using CapPerformer.Views;

namespace CapPerformer.ViewModels.MainWindow
{
    public class MainViewModel : Common.BaseViewModel
    {
        #region Private variables

        private string _searchCapName;
        private CatalogModel _levelsCatalogsSelectedCatalogModel;
        /// <summary>
        /// Backs OnlyUpdateSelectedCatalog and starts as true.
        /// </summary>
        private bool _updateSelectedCatalog = true;
        /// <summary>
        /// Index into both SelectedCatalogs and LevelsCatalogs, which LoadCatalogsData sizes to
        /// five slots, so it must stay within 0..4.
        /// </summary>
        private int _currentLevel;
        private ImageModel _selectedCapInFolder;
        private string _nameOfNewCap;
        private bool _isMainCatalogLoaded;
        private bool _isScanLoaded;

        private readonly ObservableCollection<ImageDetailsModel> _imagesInChosenCatalog = new ObservableCollection<ImageDetailsModel>();
        /// <summary>
        /// Cancelled and replaced at the start of every LoadCatalogsData, so a slower image load
        /// for an earlier folder stops instead of adding its files to the new folder's list.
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

        #endregion

        #region Private variables for Show and Save functions  

        /// <summary>
        /// Manual offsets and rotation applied by CropImage to the current circle; they are reset
        /// to zero whenever the next or previous circle is shown or an image is saved.
        /// </summary>
        private int upDownMovement;
        private int leftRightMovement;
        private double rotateAngle;

        /// <summary>
        /// imgOriginal is the scan as loaded, imgResultBgr the same scan with detected circles
        /// drawn on it, imgToSave the scan padded by 400 pixels on every side, and
        /// imgResizedAndReady the final square crop that gets saved.
        /// </summary>
        private Mat imgOriginal;
        private Image<Bgr, byte> imgResultBgr;
        private Image<Bgr, byte> imgToSave;
        private Image<Bgr, byte> imgResizedAndReady;

        /// <summary>
        /// Detected circles, sorted into reading order by FindCapsOnLoadedScan;
        /// houghCirclesIterator is the index of the one being shown.
        /// </summary>
        private CircleF[] houghCircles;
        private int houghCirclesIterator;

        /// <summary>
        /// Each move command shifts the crop window by 2 pixels, and each rotate command turns it
        /// by 1 degree.
        /// </summary>
        private const int MoveStep = 2;
        private const double RotateStep = 1.0;

        #endregion

        public MainViewModel()
        {
            IsScanLoaded = false;
            IsMainCatalogLoaded = false;
           
            // The two values are read from saved settings so that detection and output size
            // persist between runs; their setters write them back.
            RadiusOfCapturedImage = Settings.Default.radius_of_captured_image;
            SizeOfReadyImage = Settings.Default.size_of_ready_image;

            SearchCapName = string.Empty;

            UpperPicturesHeight = new GridLength(1, GridUnitType.Star);
            BottomPicturesPreviewHeight = new GridLength(0);

            // Two views over the same collection let the full list and the name-matched preview
            // have their own filter while sharing the items.
            _imagesInChosenCatalogSource = new CollectionViewSource
            {
                Source = _imagesInChosenCatalog
            };

            _imagesInChosenCatalogTypedSource = new CollectionViewSource
            {
                Source = _imagesInChosenCatalog
            };

            // The typed preview shows only files whose name starts with the name being typed,
            // ignoring case, for example "beer" matches "Beer_01.jpg"; an empty name shows
            // nothing.
            ImagesInChosenCatalogTypedView.Filter = o => NameOfNewCap != string.Empty && (o as ImageDetailsModel).FileName.ToLower().StartsWith(NameOfNewCap.ToLower());

            var sortDescription = new SortDescription("FileName", ListSortDirection.Ascending);
            ImagesInChosenCatalogView.SortDescriptions.Add(sortDescription);
            ImagesInChosenCatalogTypedView.SortDescriptions.Add(sortDescription);

            // Catalogs are loaded at startup only when a collection folder has already been
            // configured, and the load runs on a worker thread so the constructor does not wait
            // for it.
            if (Settings.Default.default_folder_with_collection != string.Empty)
            {
                Task.Run(async () => await LoadCatalogsData());
            }
        }

        public override void Unloaded()
        {
            // Takes the same lock as FlushBuffer, so a batch being added cannot interleave with
            // this clear.
            lock (bufferLock)
            {
                _imagesInChosenCatalog.Clear();
            }
            base.Unloaded();
        }

        public override async void Loaded()
        {
            await FillViewListWithImages();
        }

        /// <summary>
        /// When the view registers again, the current crop and the annotated scan are pushed back
        /// to it so it does not come up blank; a copy of the crop is sent so later disposal here
        /// does not affect the view.
        /// </summary>
        protected sealed override async void CustomRegisterWindow(UserControl uc)
        {
            if (imgResizedAndReady != null)
            {
                await Context.UpdateImageOfCroppedCap(imgResizedAndReady.Copy());
            }

            if (imgResultBgr != null)
            {
                await Context.UpdateScan(imgResultBgr);
            }
        }

        protected sealed override void PrepareCommands()
        {
            base.PrepareCommands();

            // Each RelayCommand's second lambda is its CanExecute, so most buttons stay disabled
            // until a scan or a catalog has been loaded.
            SearchInBrowserCommand = new RelayCommand(() => new InternetBrowser(null, "mainSearch", SearchCapName).Show(), () => !string.IsNullOrEmpty(SearchCapName));
            SearchInBrowserByImageCommand = new RelayCommand(() => new InternetBrowser(null, "searchPictogram", string.Empty).Show());
            ShowNextCapCommand = new RelayCommand(ShowNextImage, () => IsScanLoaded);
            ShowPreviousCapCommand = new RelayCommand(ShowPreviousImage, () => IsScanLoaded);

            CreateNewFolderCommand = new RelayCommand(() =>
            {
                var newCatalogView = new NewCatalogView(LevelsCatalogsSelectedCatalogModel.DirRelativePath);
                var showDialog = newCatalogView.ShowDialog();
                if (showDialog != null && showDialog.Value)
                    AddNewCatalog(newCatalogView.Path, newCatalogView.ListType);
            }, () => IsMainCatalogLoaded);

            OpenFileWithScanCommand = new RelayCommandAsync<object>(OpenFileWithScan);
            // Saving needs a scan, plus either a typed name or the setting that asks for the name
            // in a save dialog.
            SaveFileWithCapCommand = new RelayCommand(SaveFileWithCap, () => IsScanLoaded && (!string.IsNullOrEmpty(NameOfNewCap) || Settings.Default.display_confirm_box_before_save_photo));
            ConnectWithWebsiteCommand = new RelayCommand(() => ViewModelLocator.Instance.ChangeCurrentViewModel(ViewModelLocator.Instance.ConnectWithWebsiteViewModel));
            NewNameOfCapOnFocusCommand = new RelayCommand(() => SelectedCapInFolder = null);
            SelectedCatalogForNewCapSelectionChangedCommand = new RelayCommand<object>(SelectedCatalogForNewCapSelectionChanged);

            FolderListSelectionChangedCommand = new RelayCommand<object>(FolderListSelectionChanged);
            LevelsCatalogsSelectionChangedCommand = new RelayCommandAsync<object>(LevelsCatalogsSelectionChanged);
            LoadFirstLevelCatalogsCommand = new RelayCommandAsync<object>(async o => await LoadCatalogsData(), o => IsMainCatalogLoaded);

            // Increasing leftRightMovement moves the crop window right on the scan, so the cap
            // appears to move left in the result; the up, down and rotate commands work the same
            // way on their own values.
            MoveCroppedCapLeftCommand = new RelayCommand(() => { leftRightMovement += MoveStep; CropImage(0); }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());
            MoveCroppedCapRightCommand = new RelayCommand(() => { leftRightMovement -= MoveStep; CropImage(0); }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());
            MoveCroppedCapDownCommand = new RelayCommand(() => { upDownMovement -= MoveStep; CropImage(0); }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());
            MoveCroppedCapUpCommand = new RelayCommand(() => { upDownMovement += MoveStep; CropImage(0); }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());

            StoopCroppedCapLeftCommand = new RelayCommand(() => { rotateAngle -= RotateStep; CropImage(0); }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());
            StoopCroppedCapRightCommand = new RelayCommand(() => { rotateAngle += RotateStep; CropImage(0); }, () => IsMainCatalogLoaded && houghCircles != null && houghCircles.Any());
        }

        #region Commands

        public RelayCommand SearchInBrowserCommand { get; private set; }
        public RelayCommand SearchInBrowserByImageCommand { get; private set; }
        public RelayCommand ShowNextCapCommand { get; private set; }
        public RelayCommand ShowPreviousCapCommand { get; private set; }
        public RelayCommand CreateNewFolderCommand { get; private set; }
        public RelayCommandAsync<object> OpenFileWithScanCommand { get; private set; }
        public RelayCommand ConnectWithWebsiteCommand { get; private set; }
        public RelayCommand SaveFileWithCapCommand { get; private set; }

        public RelayCommand MoveCroppedCapLeftCommand { get; private set; }
        public RelayCommand MoveCroppedCapRightCommand { get; private set; }
        public RelayCommand MoveCroppedCapDownCommand { get; private set; }
        public RelayCommand MoveCroppedCapUpCommand { get; private set; }

        public RelayCommand StoopCroppedCapLeftCommand { get; private set; }
        public RelayCommand StoopCroppedCapRightCommand { get; private set; }

        public RelayCommand<object> FolderListSelectionChangedCommand { get; private set; }
        public RelayCommandAsync<object> LevelsCatalogsSelectionChangedCommand { get; private set; }
        public RelayCommand<object> SelectedCatalogForNewCapSelectionChangedCommand { get; private set; }
        public RelayCommand NewNameOfCapOnFocusCommand { get; private set; }

        public RelayCommandAsync<object> LoadFirstLevelCatalogsCommand { get; private set; }
        #endregion

        #region Public properties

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

        public ImageModel SelectedCapInFolder
        {
            get => _selectedCapInFolder;
            set
            {
                // Set returns false when the value is unchanged, so the work below runs only on a
                // real change.
                if (!Set(() => SelectedCapInFolder, ref _selectedCapInFolder, value)) return;

                if (value == null) return;

                // Removing the handler before adding it keeps exactly one subscription however
                // often this runs.
                SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
                SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;

                // Swaps the catalog's entry that has the same ControlSum for the given instance;
                // First throws InvalidOperationException if no entry matches.
                SelectedCatalogs[CurrentLevel].CapsInFolder.Replace(
                    SelectedCatalogs[CurrentLevel].CapsInFolder.First(x => x.ControlSum == value.ControlSum), value);
            }
        }

        public string NameOfNewCap
        {
            // A null backing field is turned into an empty string on first read, so callers can
            // compare with string.Empty.
            get => _nameOfNewCap ?? (_nameOfNewCap = string.Empty);
            set
            {
                // The name is checked as a full file name with the default extension; an invalid
                // name shows an error for 5 seconds and the previous value is kept.
                if (!global::Common.Utils.NameValidator.ValidateFileName($"{value}.{Settings.Default.default_extension}"))
                {
                    StatusInfoViewModel.Error(Resources.FolderOrFileNameMustConsistsOf, 5000);
                    return;
                }
                if (Set(() => NameOfNewCap, ref _nameOfNewCap, value))
                {
                    UpdateBottomCapsPreview();
                }
            }
        }

        public bool IsMainCatalogLoaded
        {
            get => _isMainCatalogLoaded;
            set => Set(() => IsMainCatalogLoaded, ref _isMainCatalogLoaded, value);
        }

        public bool IsScanLoaded
        {
            get => _isScanLoaded;
            set => Set(() => IsScanLoaded, ref _isScanLoaded, value);
        }

        public ICollectionView ImagesInChosenCatalogView => _imagesInChosenCatalogSource.View;
        public ICollectionView ImagesInChosenCatalogTypedView => _imagesInChosenCatalogTypedSource.View;

        /// <summary>
        /// The counter is 1-based, so with the iterator at 2 and 7 circles the format receives 3
        /// and 7.
        /// </summary>
        public string ImageCounterText => (houghCircles != null && houghCircles.Length != 0)
            ? string.Format(Resources.ProcessingNumberOutOfNumberRecognizedCaps, houghCirclesIterator + 1, houghCircles.Length)
            : string.Empty;

        /// <summary>
        /// The collection properties create their lists on first access, so they never return null.
        /// </summary>
        public ObservableCollection<CatalogModel> CatalogsInRightList => _catalogsInRightList ?? (_catalogsInRightList = new ObservableCollection<CatalogModel>());

        public ObservableCollection<ObservableCollection<CatalogModel>> LevelsCatalogs => _levelsCatalogs ?? (_levelsCatalogs = new ObservableCollection<ObservableCollection<CatalogModel>>());

        public ObservableCollection<CatalogModel> SelectedCatalogs => _selectedCatalogs ?? (_selectedCatalogs = new ObservableCollection<CatalogModel>());

        public GridLength BottomPicturesPreviewHeight
        {
            get => _bottomPicturesPreviewHeight;
            set
            {
                if (!Set(() => BottomPicturesPreviewHeight, ref _bottomPicturesPreviewHeight, value)) return;

                // Only heights above 150 are remembered, so collapsing the preview to 0 in
                // UpdateBottomCapsPreview does not overwrite the saved height it later restores.
                if (value.Value > 150d)
                    Settings.Default.size_of_bottom_pictures_preview = value;
            }
        }

        public GridLength UpperPicturesHeight
        {
            get => _upperPicturesHeight;
            set => Set(() => UpperPicturesHeight, ref _upperPicturesHeight, value);
        }

        public int RadiusOfCapturedImage
        {
            get => _radiusOfCapturedImage;
            set
            {
                if (!Set(() => RadiusOfCapturedImage, ref _radiusOfCapturedImage, value)) return;
                Settings.Default.radius_of_captured_image = value;
                // A new radius changes which circles are found, so detection is run again on the
                // loaded scan without awaiting it; it returns at once when no scan is loaded.
                _ = FindCapsOnLoadedScan();
            }
        }

        public int SizeOfReadyImage
        {
            get => _sizeOfReadyImage;
            set
            {
                if (!Set(() => SizeOfReadyImage, ref _sizeOfReadyImage, value)) return;
                Settings.Default.size_of_ready_image = value;
                // A new output size re-crops the current circle without moving to another one.
                CropImage(0);
            }
        }

        #endregion

        #region Public functions

        #region FillViewListWithImages

        /// <summary>
        /// Guards _imagesInChosenCatalog against a clear from Unloaded or a new load overlapping a
        /// batch being added.
        /// </summary>
        private readonly object bufferLock = new object();

        /// <summary>
        /// Lists the image files in the selected folder and builds one ImageDetailsModel per file
        /// on worker threads, reading pixel size and byte length. Files already known to the
        /// catalog's CapsInFolder are queued and added in batches; unknown files are sent to
        /// AddToViewListWithImages on the UI thread, which also registers them in the catalog.
        /// Cancelling the current token ends the load silently.
        /// </summary>
        private async Task FillViewListWithImages()
        {
            try
            {
                var path = Settings.Default.default_folder_with_collection;

                if (string.IsNullOrEmpty(path))
                    return;

                // The list is bound to the UI, so it is cleared on the dispatcher thread; Invoke
                // waits until the clear is done before continuing.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    lock (bufferLock)
                    {
                        _imagesInChosenCatalog.Clear();
                    }
                }));

                if (SelectedCatalogs[CurrentLevel] == null)
                    return;

                // Extensions are compared lower-cased and without the dot, so the setting's
                // comma-separated entries must be written the same way, for example "jpg,png".
                var supportedExtensions = Settings.Default.available_extensions.Split(',').ToList();

                var imageFiles = Directory.GetFiles(Path.Combine(path, SelectedCatalogs[CurrentLevel].DirRelativePath)).Where(s => supportedExtensions.Contains(Path.GetExtension(s).TrimStart('.').ToLower())).ToList();

                if (imageFiles.Any())
                {
                    StatusInfoViewModel.SetNewMessage(Resources.LoadingFilesFromFolder, new StatusLevelInfo(), 5000);
                }
                else
                {
                    StatusInfoViewModel.SetNewMessage(Resources.SelectedFolderDoesNotContainFiles, new StatusLevelWarning(), 5000);
                    return;
                }

                // Uses the token source current when the load starts; LoadCatalogsData replaces
                // that source before starting a new load.
                var parOpts = new ParallelOptions
                {
                    CancellationToken = loadCatalogCancellationToken.Token,
                    MaxDegreeOfParallelism = Environment.ProcessorCount
                };

                var buffer = new ConcurrentQueue<ImageDetailsModel>();

                await Task.Run(() =>
                {
                    Parallel.ForEach(imageFiles, parOpts, file =>
                    {
                        parOpts.CancellationToken.ThrowIfCancellationRequested();
                        var imageModel = new ImageDetailsModel
                        {
                            Path = file,
                            FileNameWithoutExtension = Path.GetFileNameWithoutExtension(file),
                            FileName = Path.GetFileName(file),
                            Extension = Path.GetExtension(file),
                            IsEditing = false,
                            IsSelected = false,
                            ImageModel = SelectedCatalogs[CurrentLevel].CapsInFolder.ToList().Find(x => x.Name == Path.GetFileName(file))
                        };

                        // A file with no matching catalog entry is handed to
                        // AddToViewListWithImages, which adds it itself, so it is not queued here.
                        if (imageModel.ImageModel == null)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => AddToViewListWithImages(imageModel.Path)));
                            return;
                        }

                        var bi = new BitmapImage();
                        bi.BeginInit();
                        // OnLoad decodes the whole image at EndInit and releases the file, so
                        // PixelWidth and PixelHeight are available at once and the file stays free
                        // to delete or rename.
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.UriSource = new Uri(file, UriKind.Absolute);
                        bi.EndInit();

                        imageModel.Width = bi.PixelWidth;
                        imageModel.Height = bi.PixelHeight;

                        var fi = new FileInfo(file);
                        imageModel.Size = double.Parse(fi.Length.ToString());

                        parOpts.CancellationToken.ThrowIfCancellationRequested();
                        buffer.Enqueue(imageModel);
                        // Items reach the UI in batches of more than 50 rather than one by one;
                        // FlushBuffer runs synchronously on the dispatcher, so this worker waits
                        // for the batch.
                        if (buffer.Count > 50)
                            FlushBuffer(buffer, parOpts.CancellationToken);
                    });
                });
                // Adds whatever is left after the last batch, for example the final 12 items of
                // 112.
                FlushBuffer(buffer, parOpts.CancellationToken);
                StatusInfoViewModel.SetNewMessage(Resources.SuccessfullyLoadedPhotos, new StatusLevelOk(), 5000);
                GC.Collect();
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception e)
            {
                StatusInfoViewModel.SetNewMessage(Resources.ErrorWhileLoadingPhotosFromCatalog, new StatusLevelError(), 5000);
                Logger.Fatal(Resources.ErrorWhileLoadingPhotosFromCatalog + " :: ", e);
            }
        }

        /// <summary>
        /// Moves the queued models into the bound collection on the UI thread at Background
        /// priority, under bufferLock. The loop allows Count + 1 tries but stops as soon as the
        /// queue is empty; a cancelled token stops the drain and leaves the rest in the queue.
        /// </summary>
        private void FlushBuffer(ConcurrentQueue<ImageDetailsModel> buffer, CancellationToken cToken)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                lock (bufferLock)
                {
                    try
                    {
                        for (int i = buffer.Count; i >= 0; i--)
                        {
                            cToken.ThrowIfCancellationRequested();
                            if (!buffer.TryDequeue(out var imageModel)) break;
                            _imagesInChosenCatalog.Add(imageModel);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
            }));
        }
        #endregion

        private MainView Context => (MainView)BaseContext;

        /// <summary>
        /// Refreshing reapplies the typed view's filter for the current name; an empty name
        /// collapses the preview row to 0, otherwise it gets the last remembered height.
        /// </summary>
        private void UpdateBottomCapsPreview()
        {
            ImagesInChosenCatalogTypedView.Refresh();

            if (string.IsNullOrEmpty(NameOfNewCap))
            {
                UpperPicturesHeight = new GridLength(1, GridUnitType.Star);
                BottomPicturesPreviewHeight = new GridLength(0);
                return;
            }

            UpperPicturesHeight = new GridLength(1, GridUnitType.Star);
            BottomPicturesPreviewHeight = Settings.Default.size_of_bottom_pictures_preview;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the file and removes it from the displayed list and
        /// from the catalog's CapsInFolder, decreasing its counter. Any exception is reported as a
        /// permission problem.
        /// </summary>
        public void DeleteFromViewListWithImages(string fullPath)
        {
            if (MessageBox.Show(string.Format(Resources.DoYouReallyWantToDelete, Path.GetFileName(fullPath)), Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            try
            {
                File.Delete(fullPath);

                var itemToRemove = _imagesInChosenCatalog.FirstOrDefault(x => x.Path == fullPath);
                if (itemToRemove != null)
                    _imagesInChosenCatalog.Remove(itemToRemove);


                // DirectoryInfo(...).Name yields the last path segment, which is the file name,
                // and that is matched against ImageModel.Name.
                SelectedCatalogs[CurrentLevel].CapsInFolder.Remove(SelectedCatalogs[CurrentLevel].CapsInFolder.ToList().Find(x => x.Name == new DirectoryInfo(fullPath).Name));
                SelectedCatalogs[CurrentLevel].NumberInFolder--;
                StatusInfoViewModel.SetNewMessage(string.Format(Resources.SuccessfullyDeletedCap, fullPath), new StatusLevelOk(), 5000);

                _imagesInChosenCatalog.Remove(_imagesInChosenCatalog.FirstOrDefault(x => x.Path == fullPath));
            }
            catch (Exception e)
            {
                StatusInfoViewModel.SetNewMessage(Resources.NotEnaughPermissionToDelete, new StatusLevelError(), 8000);
                Logger.Error(Resources.NotEnaughPermissionToDelete, e);
            }
        }

        /// <summary>
        /// Builds a list entry for a file on disk and registers it in the current catalog: counter
        /// incremented, checksum from CreateMd5, and a new ImageModel inserted by AddSorted. It
        /// adds to the bound collection, so it is called on the UI thread; FillViewListWithImages
        /// dispatches to it for that reason.
        /// </summary>
        public void AddToViewListWithImages(string fullPath)
        {
            var imageModel = new ImageDetailsModel
            {
                Path = fullPath,
                FileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullPath),
                FileName = Path.GetFileName(fullPath),
                Extension = Path.GetExtension(fullPath),
                IsEditing = false,
                IsSelected = false,
            };

            var bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.UriSource = new Uri(fullPath, UriKind.Absolute);
            bi.EndInit();

            imageModel.Width = bi.PixelWidth;
            imageModel.Height = bi.PixelHeight;

            var fi = new FileInfo(fullPath);
            imageModel.Size = double.Parse(fi.Length.ToString());

            SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].NumberInFolder++;

            var name = Path.GetFileName(fullPath);
            var sum = new FileInfo(fullPath).CreateMd5();
            var newImage = new ImageModel(name, sum);

            SelectedCatalogs[CurrentLevel].CapsInFolder.AddSorted(newImage);
            imageModel.ImageModel = newImage;

            _imagesInChosenCatalog.Add(imageModel);
            StatusInfoViewModel.SetNewMessage(Resources.SuccessfullySavedImage, new StatusLevelOk(), 5000);
        }

        /// <summary>
        /// Clears the manual adjustments so each cap starts from its detected position before
        /// moving one circle forward; ShowPreviousImage does the same going back.
        /// </summary>
        private void ShowNextImage()
        {
            upDownMovement = 0;
            leftRightMovement = 0;
            rotateAngle = 0;

            CropImage(1);
            RaisePropertyChanged(() => ImageCounterText);
        }

        private void ShowPreviousImage()
        {
            upDownMovement = 0;
            leftRightMovement = 0;
            rotateAngle = 0;

            CropImage(-1);
            RaisePropertyChanged(() => ImageCounterText);
        }

        /// <summary>
        /// showNext is 1 for the next circle, -1 for the previous and 0 to re-crop the current one;
        /// the index stops at both ends instead of wrapping. The crop uses the padded imgToSave, so
        /// it can extend past the scan's edges.
        /// </summary>
        private async void CropImage(int showNext)
        {
            if (houghCircles == null || houghCircles.Length == 0)
                return;

            if (showNext == 1)
            {
                if (houghCirclesIterator < houghCircles.Length - 1)
                    houghCirclesIterator++;
            }
            else if (showNext == -1)
            {
                if (houghCirclesIterator > 0)
                    houghCirclesIterator--;
            }

            var radius = Settings.Default.radius_of_captured_image;
            var sizeOfReadyImage = Settings.Default.size_of_ready_image;

            // The +400 maps scan coordinates into the padded image. For a centre at (500,300) with
            // radius 100 and no moves, the offsets are 800 and 600, the first window is (600,400)
            // of size 600x600, and the final 200x200 square covers scan pixels 400..600 by
            // 200..400.
            int xOffset = (int)houghCircles[houghCirclesIterator].Center.X - radius + leftRightMovement + 400;
            int yOffset = (int)houghCircles[houghCirclesIterator].Center.Y - radius + upDownMovement + 400;

            // The extra 200-pixel margin on each side keeps the corners filled with scan content
            // after rotation, instead of the gray background.
            imgToSave.ROI = new Rectangle(xOffset - 200, yOffset - 200, radius * 2 + 400, radius * 2 + 400);

            var previous = imgResizedAndReady;
            // Rotate with crop true keeps the window's size and fills uncovered areas with the
            // same gray as the padding; the replaced crop is disposed only after the new one
            // exists.
            imgResizedAndReady = imgToSave.Rotate(rotateAngle, new Bgr(190, 190, 190), true);
            previous?.Dispose();

            // Removes the 200-pixel margin, leaving the square of side 2 * radius around the
            // circle.
            imgResizedAndReady.ROI = new Rectangle(200, 200, radius * 2, radius * 2);

            // The rotated image is disposed once its resized copy replaces it.
            using (var rotated = imgResizedAndReady)
                imgResizedAndReady = rotated.Resize(sizeOfReadyImage, sizeOfReadyImage, Inter.Linear);

            await Context.UpdateImageOfCroppedCap(imgResizedAndReady.Copy());
        }

        /// <summary>
        /// fullPath must come without an extension; .bmp and .png pick their own formats and
        /// anything else is saved as JPEG with ".jpg" appended. After saving, the adjustments are
        /// reset and the next circle is shown.
        /// </summary>
        private void SaveImage(string fullPath, string extension)
        {
            switch (extension)
            {
                case ".bmp":
                    using (var bitmap = imgResizedAndReady.ToBitmap()) bitmap.Save(fullPath + ".bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                    break;
                case ".png":
                    using (var bitmap = imgResizedAndReady.ToBitmap()) bitmap.Save(fullPath + ".png", System.Drawing.Imaging.ImageFormat.Png);
                    break;
                default:
                    using (var bitmap = imgResizedAndReady.ToBitmap()) bitmap.Save(fullPath + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
            }

            upDownMovement = 0;
            leftRightMovement = 0;
            rotateAngle = 0;

            CropImage(1);
            RaisePropertyChanged(() => ImageCounterText);
        }

        private async Task OpenFileWithScan(object parameter)
        {
            var dlg = new OpenFileDialog
            {
                Filter = Settings.Default.available_extensions_save,
                InitialDirectory = Settings.Default.default_folder_with_scans
            };
            var result = dlg.ShowDialog();
            if (result == true)
            {
                // Remembers the folder so the next open dialog starts there.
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
                // The image is decoded on the thread pool to keep the UI responsive; the iterator
                // is reset because a new scan starts a new list of circles.
                await Task.Run(() => imgOriginal = new Mat(dlg.FileName, LoadImageType.Color));
                IsScanLoaded = true;
                houghCirclesIterator = 0;

                StatusInfoViewModel.SetNewMessage(string.Format(Resources.LoadedPhoto, dlg.FileName), new StatusLevelOk(), 5000);
            }
            catch (Exception e)
            {
                StatusInfoViewModel.SetNewMessage(string.Format(Resources.CorrectPhotoNotChosenErrorOccured, e.InnerException), new StatusLevelError(), 5000);
                Logger.Error("#0001 ", e);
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
        /// Finds circles on the blurred grayscale scan, draws them in red on imgResultBgr, builds
        /// the padded imgToSave, sorts the circles into reading order, shows the annotated scan and
        /// crops the first circle.
        /// </summary>
        private async Task FindCapsOnLoadedScan()
        {
            if (imgOriginal == null)
                return;

            using Mat gray = new Mat(imgOriginal.Size, DepthType.Cv8U, 1);
            using Mat blur = new Mat(imgOriginal.Size, DepthType.Cv8U, 1);
            using Mat edges = new Mat(imgOriginal.Size, DepthType.Cv8U, 1);

            CvInvoke.CvtColor(imgOriginal, gray, ColorConversion.Bgr2Gray);
            CvInvoke.GaussianBlur(gray, blur, new System.Drawing.Size(5, 5), 0.1, 0);
            CvInvoke.Canny(blur, edges, 100, 200, 3);

            // The limits come from the radius setting: with a radius of 100, centres must be at
            // least 170 pixels apart and radii must lie between 50 and 150.
            houghCircles = CvInvoke.HoughCircles(blur, HoughType.Gradient, 1.5, Settings.Default.radius_of_captured_image * 1.7, 100, 100,
                Settings.Default.radius_of_captured_image / 2, (int)(Settings.Default.radius_of_captured_image * 1.5));
            houghCirclesIterator = 0;

            imgResultBgr = imgOriginal.ToImage<Bgr, byte>();
            // Padding of 400 pixels on every side, filled with gray 190, gives CropImage room for
            // its 200-pixel margin plus manual moves near the scan's edges.
            imgToSave = new Image<Bgr, byte>(imgOriginal.Width + 800, imgOriginal.Height + 800);
            imgToSave.SetValue(new Bgr(190, 190, 190));
            // The ROI limits CopyTo to the centre region, and the following line restores the full
            // padded area for later crops.
            imgToSave.ROI = new Rectangle(400, 400, imgOriginal.Width, imgOriginal.Height);
            using (var original = imgOriginal.ToImage<Bgr, byte>())
                original.CopyTo(imgToSave);
            imgToSave.ROI = new Rectangle(0, 0, imgOriginal.Width + 800, imgOriginal.Height + 800);

            foreach (CircleF circle in houghCircles)
            {
                imgResultBgr.Draw(circle, new Bgr(Color.Red), 2);
            }

            // Bubble sort on 10 * Y + X, so a row counts ten times as much as a column. For
            // example (300,100) scores 1300 and (50,120) scores 1250, so the second circle comes
            // first despite being lower.
            int length = houghCircles.Length;
            do
            {
                for (int i = 0; i < length - 1; i++)
                {
                    if (10 * houghCircles[i].Center.Y + houghCircles[i].Center.X > 10 * houghCircles[i + 1].Center.Y + houghCircles[i + 1].Center.X)
                    {
                        var temp = houghCircles[i];
                        houghCircles[i] = houghCircles[i + 1];
                        houghCircles[i + 1] = temp;
                    }
                }
                length--;
            } while (length > 1);

            // Must come after the sort, since CropImage(0) crops the circle at index 0 of the
            // sorted array.
            await Context.UpdateScan(imgResultBgr);

            CropImage(0);
        }

        /// <summary>
        /// In dialog mode the user picks the path, which must contain the collection folder path;
        /// the file is added to the list only when it lands directly in the currently selected
        /// catalog. Otherwise the image goes into the selected catalog under NameOfNewCap with the
        /// default extension, and an existing file is never overwritten.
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
                var result = dlg.ShowDialog();
                if (result == true)
                {
                    if (!dlg.FileName.Contains(Settings.Default.default_folder_with_collection))
                    {
                        MessageBox.Show("Kapsle musi być zapisany w folderze z kolekcją.");
                        return;
                    }

                    // The extension is split off and passed separately because SaveImage appends
                    // its own.
                    SaveImage(Path.Combine(Path.GetDirectoryName(dlg.FileName), Path.GetFileNameWithoutExtension(dlg.FileName)), Path.GetExtension(dlg.FileName));
                    var catalog = IsMainCatalogLoaded ? SelectedCatalogs[CurrentLevel] : null;
                    if (catalog != null && string.Equals(Path.GetFullPath(dlg.FileName), Path.GetFullPath(Path.Combine(Settings.Default.default_folder_with_collection, catalog.DirRelativePath, Path.GetFileName(dlg.FileName))), StringComparison.OrdinalIgnoreCase))
                        AddToViewListWithImages(dlg.FileName);
                    else
                        StatusInfoViewModel.SetNewMessage(Resources.SuccessfullySavedImage, new StatusLevelOk(), 5000);
                }
                else
                    StatusInfoViewModel.SetNewMessage(Resources.PhotoWasNotSaved, new StatusLevelNormal(), 5000);
            }
            else
            {
                if (IsMainCatalogLoaded && SelectedCatalogs[CurrentLevel] != null && SelectedCatalogs[CurrentLevel].ToString() != string.Empty && NameOfNewCap != string.Empty)
                {
                    var filename = Path.Combine(Settings.Default.default_folder_with_collection, SelectedCatalogs[CurrentLevel].DirRelativePath, NameOfNewCap);
                    if (!File.Exists(filename + "." + Settings.Default.default_extension))
                    {
                        SaveImage(filename, "." + Settings.Default.default_extension);

                        AddToViewListWithImages(filename + "." + Settings.Default.default_extension);
                        // Clearing the name also collapses the bottom preview through
                        // UpdateBottomCapsPreview.
                        NameOfNewCap = string.Empty;
                        SearchCapName = string.Empty;
                    }
                    else
                    {
                        MessageBox.Show(Resources.FileAlreadyExists);
                    }
                }
                else
                {
                    if (SelectedCatalogs[CurrentLevel] == null)
                        MessageBox.Show(Resources.ChooseCorrectFolderNameRight);
                    else if (NameOfNewCap == string.Empty)
                        MessageBox.Show(Resources.ChooseCorrectNameRight);
                }
            }
        }

        /// <summary>
        /// Looks up the JPEG encoder and saves with the given quality level; when no encoder
        /// matches, nothing is written.
        /// </summary>
        private void SaveJpeg(string path, Bitmap img, long quality)
        {
            var jgpEncoder = GetEncoderInfo("image/jpeg");

            if (jgpEncoder == null) return;

            var myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1)
            {
                Param =
                {
                    [0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality)
                }
            };

            img.Save(path, jgpEncoder, myEncoderParameters);
        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose MIME type matches exactly, or null.
        /// </summary>
        private System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            foreach (var encoder in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders())
            {
                if (encoder.MimeType == mimeType)
                    return encoder;
            }

            return null;
        }
        #endregion

        #region Catalog
        /// <summary>
        /// Loads the folder at sourcePath (or the collection root when empty) as level `level`.
        /// Level 0 resets both five-slot lists; deeper levels clear only the slots below them. The
        /// subfolders, each with its meta file deserialized, become LevelsCatalogs[level + 1],
        /// while the file list is refreshed in parallel.
        /// </summary>
        public async Task LoadCatalogsData(string sourcePath = "", int level = 0)
        {
            try
            {
                if (level == 0)
                {
                    LevelsCatalogs.Clear();
                    for (int i = 0; i < 5; i++)
                    {
                        LevelsCatalogs.Add(null);
                    }

                    SelectedCatalogs.Clear();
                    for (int i = 0; i < 5; i++)
                    {
                        SelectedCatalogs.Add(null);
                    }
                }

                // Slots below the chosen level are cleared so no subfolders of an earlier choice
                // stay visible.
                for (int i = level + 1; i < 5; i++)
                {
                    LevelsCatalogs[i] = null;
                    SelectedCatalogs[i] = null;
                }
                var usersMainCatalog = sourcePath == string.Empty ? Settings.Default.default_folder_with_collection : sourcePath;

                LevelsCatalogsSelectedCatalogModel = new DirectoryInfo(usersMainCatalog).LoadCatalogModel();

                var coll = new ObservableCollection<CatalogModel>();

                var loadInnerCatalogsTask = Task.Run(() =>
                {
                    Directory.GetDirectories(usersMainCatalog).ToList().ForEach(x =>
                    {
                        var catalogModel = new DirectoryInfo(x).LoadCatalogModel();
                        var pathToMetaFile = Path.Combine(x, Settings.Default.name_of_meta_file_in_every_catalog);
                        ExtensionMethods.Deserialize(ref catalogModel, pathToMetaFile);

                        // coll is filled on a worker thread but is published to LevelsCatalogs
                        // only after the task has finished.
                        coll.Add(catalogModel);
                    });
                });

                // Setting 0 first makes the second assignment raise a change notification even
                // when level equals the previous value, except when level is 0.
                CurrentLevel = 0;
                CurrentLevel = level;

                // Must happen before FillViewListWithImages starts, because that method reads the
                // token source when it builds its options.
                loadCatalogCancellationToken.Cancel();
                loadCatalogCancellationToken = new CancellationTokenSource();

                var loadImagesTask = Task.Run(async () => await FillViewListWithImages());

                await loadInnerCatalogsTask;
                // Slot index level + 1 only exists up to 4, so subfolders at the deepest level are
                // not shown.
                if (level < 4)
                {
                    LevelsCatalogs[level + 1] = coll;
                }
                await loadImagesTask;
                IsMainCatalogLoaded = true;
            }
            catch (DirectoryNotFoundException)
            {
                // Other exceptions propagate to the caller; this message stays for 80 seconds.
                StatusInfoViewModel.SetNewMessage(Resources.RecentlyEditedFolderDoesNotExist, new StatusLevelError(), 80000);
            }
        }

        /// <summary>
        /// Adds a newly created folder to the level list that matches its depth, keeps that list
        /// sorted and makes it the selected catalog at the current level.
        /// </summary>
        public void AddNewCatalog(string fullPath, string listType)
        {
            var newCatalog = new DirectoryInfo(fullPath).LoadCatalogModel();
            newCatalog.PropertyChanged += CatalogModelPropertyChanged;
            newCatalog.ListType = listType;

            // The depth is the number of backslash-separated parts of the relative path, so "A\\B"
            // goes into LevelsCatalogs[2].
            var currLevel = newCatalog.DirRelativePath.Split('\\').Length;
            if (currLevel < LevelsCatalogs.Count)
            {
                LevelsCatalogs[currLevel].Add(newCatalog);
                LevelsCatalogs[currLevel].Sort();
            }

            CatalogsInRightList.Sort();

            SelectedCatalogs[CurrentLevel] = newCatalog;
            // newCatalog was already subscribed above; removing before adding keeps exactly one
            // handler.
            SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;
        }

        private void FolderListSelectionChanged(object obj)
        {
            try
            {
                if (obj == null)
                    return;

                var model = (ImageDetailsModel)obj;
                SelectedCapInFolder = model.ImageModel;
            }
            catch (Exception e)
            {
                Logger.Error("#003", e);
            }
        }

        private async Task LevelsCatalogsSelectionChanged(object obj)
        {
            if (obj == null)
                return;

            var model = (CatalogModel)obj;

            // The depth of the relative path becomes the load level, so choosing "A\\B" loads it
            // at level 2 and shows its subfolders in slot 3.
            var currLevel = model.DirRelativePath.Split('\\').Length;
            SelectedCapInFolder = null;
            await LoadCatalogsData(Path.Combine(Settings.Default.default_folder_with_collection, model.DirRelativePath), currLevel);
        }

        private void SelectedCatalogForNewCapSelectionChanged(object obj)
        {
            if (obj == null)
                return;

            var model = (CatalogModel)obj;
            SelectedCapInFolder = null;
            // Becomes null when no folder at the current level has that DirName.
            SelectedCatalogs[CurrentLevel] = LevelsCatalogs[CurrentLevel].FirstOrDefault(x => x.DirName == model.DirName);
        }

        /// <summary>
        /// Updates the catalog entry and the displayed item after a file rename, so list and
        /// catalog stay matched by name.
        /// </summary>
        public void RenameCap(string oldValue, string newValue)
        {
            SelectedCatalogs[CurrentLevel].PropertyChanged -= CatalogModelPropertyChanged;
            SelectedCatalogs[CurrentLevel].PropertyChanged += CatalogModelPropertyChanged;

            var imageModel = SelectedCatalogs[CurrentLevel].CapsInFolder.ToList().Find(x => x.Name == oldValue);
            if (imageModel != null)
                imageModel.Name = newValue;

            var imageDetailsModel = _imagesInChosenCatalog.FirstOrDefault(x => x.FileName == oldValue);
            if (imageDetailsModel != null)
            {
                imageDetailsModel.FileName = newValue;
                imageDetailsModel.FileNameWithoutExtension = newValue.TrimEnd(Settings.Default.available_extensions.Split(',').ToList()).TrimEnd('.');
                // string.Replace changes every occurrence of oldValue in the stored path.
                imageDetailsModel.Path = imageDetailsModel.Path.Replace(oldValue, newValue);
            }
        }
        #endregion
    }
}
