/*
 * Mirrors the meta-file of one catalog folder as an observable model. Every property change goes
 * through Set, which skips equal values and raises PropertyChanged with a
 * CustomPropertyChangedEventArgs carrying an IsCalculated flag: Id, DirName, DirRelativePath and
 * NumberTotal pass true, the rest false. CapsInFolder forwards both changes of the list and
 * changes inside any listed cap as a notification of CapsInFolder, so a listener sees an edited
 * cap as an edit of the catalog. CompareTo orders catalogs by folder name.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using CapPerformer.Other;

namespace CapPerformer.Models.Settings
{
    /// <summary>
    /// A catalog folder of the collection as its meta-file describes it. Every change is raised with
    /// <see cref="CustomPropertyChangedEventArgs"/>; what is computed from the disk is marked IsCalculated,
    /// what is edited (a cap of the catalog included) is not, so that the meta-file gets written.
    /// </summary>
    public class CatalogModel : INotifyPropertyChanged, IComparable<CatalogModel>
    {
        #region Fields

        private string _id;
        private string _dirName;
        private string _displayName;
        private string _dirRelativePath;
        private string _listType;
        private string _flag;
        private string _comment;
        private string _additionalAttribute1;
        private string _additionalAttribute2;
        private uint _numberInFolder;
        private uint _numberTotal;
        private ObservableCollection<ImageModel> _capsInFolder;

        #endregion

        public CatalogModel()
        {
            // Going through the property rather than the field hooks the collection and its caps
            // at once, so caps added later are followed too.
            CapsInFolder = new ObservableCollection<ImageModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public string Id { get => _id; set => Set(nameof(Id), ref _id, value, true); }

        public string DirName { get => _dirName; set => Set(nameof(DirName), ref _dirName, value, true); }

        public string DirRelativePath { get => _dirRelativePath; set => Set(nameof(DirRelativePath), ref _dirRelativePath, value, true); }

        public uint NumberTotal { get => _numberTotal; set => Set(nameof(NumberTotal), ref _numberTotal, value, true); }

        public string DisplayName { get => _displayName; set => Set(nameof(DisplayName), ref _displayName, value); }

        public string ListType { get => _listType; set => Set(nameof(ListType), ref _listType, value); }

        public string Flag { get => _flag; set => Set(nameof(Flag), ref _flag, value); }

        public string Comment { get => _comment; set => Set(nameof(Comment), ref _comment, value); }

        public string AdditionalAttribute1 { get => _additionalAttribute1; set => Set(nameof(AdditionalAttribute1), ref _additionalAttribute1, value); }

        public string AdditionalAttribute2 { get => _additionalAttribute2; set => Set(nameof(AdditionalAttribute2), ref _additionalAttribute2, value); }

        public uint NumberInFolder { get => _numberInFolder; set => Set(nameof(NumberInFolder), ref _numberInFolder, value); }

        public ObservableCollection<ImageModel> CapsInFolder
        {
            get => _capsInFolder;
            set
            {
                // Unhooks the old list and each of its caps first, so a list that has been
                // replaced stops forwarding its changes to this catalog.
                if (_capsInFolder != null)
                {
                    _capsInFolder.CollectionChanged -= CapsInFolderCollectionChanged;
                    foreach (var cap in _capsInFolder) cap.PropertyChanged -= CapPropertyChanged;
                }

                // A null value becomes an empty list, so CapsInFolder is not null after any set
                // and the loops below always have a list to walk.
                _capsInFolder = value ?? new ObservableCollection<ImageModel>();
                _capsInFolder.CollectionChanged += CapsInFolderCollectionChanged;
                foreach (var cap in _capsInFolder) cap.PropertyChanged += CapPropertyChanged;
                // Raised without an equality check and with IsCalculated false, so even assigning
                // a freshly computed list counts as an edit.
                RaisePropertyChanged(nameof(CapsInFolder));
            }
        }

        #endregion

        /// <summary>
        /// Ordered by DirName with case ignored under the current culture; a null other sorts
        /// first, giving a positive result for a named catalog.
        /// </summary>
        public int CompareTo(CatalogModel other) => string.Compare(DirName, other?.DirName, StringComparison.CurrentCultureIgnoreCase);

        /// <summary>
        /// DisplayName wins when it has text, else DirName, else an empty string: a catalog with
        /// DisplayName "" and DirName "Beer" shows "Beer".
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(DisplayName) ? DirName ?? string.Empty : DisplayName;

        #region Private Methods

        private void CapsInFolderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed caps are unhooked and added ones hooked, so replacing one cap in the list
            // moves the subscription from the old cap to the new one.
            if (e.OldItems != null)
                foreach (ImageModel cap in e.OldItems) cap.PropertyChanged -= CapPropertyChanged;
            if (e.NewItems != null)
                foreach (ImageModel cap in e.NewItems) cap.PropertyChanged += CapPropertyChanged;

            RaisePropertyChanged(nameof(CapsInFolder));
        }

        /// <summary>
        /// Any property of any cap, such as IsCork switched on, is reported as a change of
        /// CapsInFolder that is not calculated.
        /// </summary>
        private void CapPropertyChanged(object sender, PropertyChangedEventArgs e) => RaisePropertyChanged(nameof(CapsInFolder));

        private void RaisePropertyChanged(string propertyName, bool isCalculated = false)
        {
            PropertyChanged?.Invoke(this, new CustomPropertyChangedEventArgs(propertyName, isCalculated));
        }

        private void Set<T>(string propertyName, ref T field, T value, bool isCalculated = false)
        {
            // Equals uses the value's own equality, so strings compare by content: setting
            // NumberTotal to 5 twice raises the event once.
            if (Equals(field, value)) return;

            field = value;
            RaisePropertyChanged(propertyName, isCalculated);
        }

        #endregion
    }
}
