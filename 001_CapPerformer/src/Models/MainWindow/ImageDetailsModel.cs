/*
 * Holds one photo file's entry in the list of the chosen catalog: its path, its name with and
 * without extension, a second name kept in BackupFileNameWithoutExtension, the extension, editing
 * and selection flags, and the ImageModel it maps to. Each setter goes through MvvmLight's Set,
 * which raises PropertyChanged only when the value differs, so bound views refresh on change
 * alone. CompareTo orders entries by file name, which is what AddSorted and Sort in
 * CollectionExtensions rely on to keep the list in name order.
 */
using System;
using CapPerformer.Models.Settings;
using GalaSoft.MvvmLight;

namespace CapPerformer.Models.MainWindow
{
    /// <summary>A photo in the list of the chosen catalog, with its state in the list.</summary>
    public class ImageDetailsModel : ObservableObject, IComparable<ImageDetailsModel>
    {
        private string _path;
        private string _fileName;
        private string _fileNameWithoutExtension;
        private string _backupFileNameWithoutExtension;
        private string _extension;
        private bool _isEditing;
        private bool _isSelected;
        private ImageModel _imageModel;

        public string Path
        {
            get => _path;
            set => Set(() => Path, ref _path, value);
        }

        public string FileName
        {
            get => _fileName;
            set => Set(() => FileName, ref _fileName, value);
        }

        public string FileNameWithoutExtension
        {
            get => _fileNameWithoutExtension;
            set => Set(() => FileNameWithoutExtension, ref _fileNameWithoutExtension, value);
        }

        public string BackupFileNameWithoutExtension
        {
            get => _backupFileNameWithoutExtension;
            set => Set(() => BackupFileNameWithoutExtension, ref _backupFileNameWithoutExtension, value);
        }

        public string Extension
        {
            get => _extension;
            set => Set(() => Extension, ref _extension, value);
        }

        public bool IsEditing
        {
            get => _isEditing;
            set => Set(() => IsEditing, ref _isEditing, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        public ImageModel ImageModel
        {
            get => _imageModel;
            set => Set(() => ImageModel, ref _imageModel, value);
        }

        /// <summary>
        /// Case is ignored under the current culture, so "b.jpg" and "B.JPG" compare as 0 and
        /// AddSorted puts the new one after the old. A null other counts as a null name, which
        /// sorts before any text, so a non-null FileName gives a positive result.
        /// </summary>
        public int CompareTo(ImageDetailsModel other) => string.Compare(FileName, other?.FileName, StringComparison.CurrentCultureIgnoreCase);
    }
}
