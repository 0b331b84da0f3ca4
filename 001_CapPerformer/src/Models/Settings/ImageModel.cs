/*
 * Holds one cap entry of a catalog meta-file: the photo's file name, a checksum fixed when the
 * entry is made, a comment and three yes/no flags. Setters raise PropertyChanged through
 * MvvmLight's Set only on a real change, and CatalogModel forwards those as edits of its caps.
 */
using System;
using GalaSoft.MvvmLight;

namespace CapPerformer.Models.Settings
{
    /// <summary>A cap of a catalog, as its meta-file describes it.</summary>
    public class ImageModel : ObservableObject, IComparable<ImageModel>
    {
        private string _name;
        private string _comment;
        private bool _isCork;
        private bool _isUnbottled;
        private bool _isLargerThanNormal;

        /// <summary>
        /// With no parameterless constructor, Json.NET builds caps read from a meta-file through
        /// this one, matching name and controlSum to the JSON properties and setting the others
        /// afterwards. The name goes straight to the field, so construction raises nothing.
        /// </summary>
        public ImageModel(string name, string controlSum)
        {
            _name = name;
            ControlSum = controlSum;
        }

        /// <summary>
        /// Get-only, so it is given only here; a photo that keeps its name keeps the checksum its
        /// entry first got.
        /// </summary>
        public string ControlSum { get; }

        public string Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }

        public string Comment
        {
            get => _comment;
            set => Set(() => Comment, ref _comment, value);
        }

        public bool IsCork
        {
            get => _isCork;
            set => Set(() => IsCork, ref _isCork, value);
        }

        public bool IsUnbottled
        {
            get => _isUnbottled;
            set => Set(() => IsUnbottled, ref _isUnbottled, value);
        }

        public bool IsLargerThanNormal
        {
            get => _isLargerThanNormal;
            set => Set(() => IsLargerThanNormal, ref _isLargerThanNormal, value);
        }

        /// <summary>
        /// Ordered by Name with case ignored under the current culture; a null other sorts first.
        /// </summary>
        public int CompareTo(ImageModel other) => string.Compare(Name, other?.Name, StringComparison.CurrentCultureIgnoreCase);
    }
}
