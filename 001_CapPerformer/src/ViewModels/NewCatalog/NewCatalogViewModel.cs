/*
 * Backs a dialog for creating a new collection folder: the user types a folder name, checked on
 * every change, and picks a list type. The combined path under the collection root is then created
 * on disk and handed back to the view with that type. Aborting hands false back instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CapPerformer.Other;
using CapPerformer.Properties;
using CapPerformer.ViewModels.Common;
using CapPerformer.Views;
using GalaSoft.MvvmLight.CommandWpf;
using Resources = CapPerformer.Properties.Resources;
using Common.Utils;

namespace CapPerformer.ViewModels.NewCatalog
{
    using Settings = CapPerformer.Properties.Settings;

    public class NewCatalogViewModel : BaseViewModel
    {
        #region Fields

        private readonly NewCatalogView _currentView;
        private readonly string _path;

        private string _listType;
        private string _newFolderName;

        #endregion

        #region Constructors

        public NewCatalogViewModel(BottomStatusInformation statusInfoViewModel, NewCatalogView currentView, string path)
        {
            _currentView = currentView;
            StatusInfoViewModel = statusInfoViewModel;
            _path = path;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Recomputed on each read; for example root "C:\Caps", path "Beer" and name "Poland" give
        /// "C:\Caps\Beer\Poland".
        /// </summary>
        public string NewPath => Path.Combine(Settings.Default.default_folder_with_collection, _path, NewFolderName);

        public RelayCommand AbortCreatingNewFolderCommand { get; private set; }

        /// <summary>
        /// Split on commas without trimming, so a space after a comma stays part of the next type
        /// name; a new list is built on each read.
        /// </summary>
        public List<string> AvailableListTypes => Settings.Default.available_list_types.Split(',').ToList();

        public RelayCommand CreateNewFolderCommand { get; private set; }

        public string ListType
        {
            get => _listType;
            set => Set(() => ListType, ref _listType, value);
        }

        public string NewFolderName
        {
            get => _newFolderName ?? string.Empty;
            set
            {
                // An invalid name is rejected with a 5-second warning, and the previous name is
                // kept.
                if (!NameValidator.ValidateDirectoryName(value))
                {
                    StatusInfoViewModel.SetNewMessage(Resources.FolderOrFileNameMustConsistsOf, new StatusLevelWarning(), 5000);
                    return;
                }

                Set(ref _newFolderName, value);
                // NewPath is computed from the name, so its change is raised explicitly.
                RaisePropertyChanged(nameof(NewPath));
            }
        }
        #endregion

        #region Private Methods

        private void Abort()
        {
            _currentView.Return(false);
        }

        /// <summary>
        /// Creates the folder only if it does not exist yet, then returns the path and list type to
        /// the view; an existing folder shows an error naming it, and the dialog stays open.
        /// </summary>
        private void CreateNewFolder()
        {
            if (!Directory.Exists(NewPath))
            {
                Directory.CreateDirectory(NewPath);
                _currentView.Return(NewPath, ListType);
            }
            else
            {
                StatusInfoViewModel.SetNewMessage(string.Format(Resources.FolderAlreadyExists, NewFolderName), new StatusLevelError(), 5000);
            }
        }

        protected sealed override void PrepareCommands()
        {
            base.PrepareCommands();
            // Creation is enabled only once both a folder name and a list type are set.
            CreateNewFolderCommand = new RelayCommand(CreateNewFolder, () => !string.IsNullOrEmpty(NewFolderName) && !string.IsNullOrEmpty(ListType), false);
            AbortCreatingNewFolderCommand = new RelayCommand(Abort);
        }

        #endregion
    }
}
