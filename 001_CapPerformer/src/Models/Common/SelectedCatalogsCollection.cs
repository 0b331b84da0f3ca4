using System;
using System.Collections.ObjectModel;
using CapPerformer.Other;

namespace CapPerformer.Models.Common
{
    /// <summary>The catalog chosen at each level; setting one through the indexer tells which index changed.</summary>
    public class SelectedCatalogsCollection<T> : Collection<T>
    {
        public event EventHandler<SelectedCatalogChangedEventArgs> CollectionChanged;

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            CollectionChanged?.Invoke(this, new SelectedCatalogChangedEventArgs(index, item));
        }
    }
}
