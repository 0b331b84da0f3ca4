/*
 * Event argument types: one marks a property change as computed, the other carries the index and
 * new value of a catalog selection change.
 */
using System.ComponentModel;

namespace CapPerformer.Other
{
    class CustomPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// isCalculated defaults to false, so plain notifications need only the property name.
        /// </summary>
        public CustomPropertyChangedEventArgs(string propertyName, bool isCalculated = false)
            : base(propertyName)
        {
            PropertyName = propertyName;
            IsCalculated = isCalculated;
        }

        public bool IsCalculated { get; }

        public override string PropertyName { get; }
    }

    public class SelectedCatalogChangedEventArgs : System.EventArgs
    {
        public SelectedCatalogChangedEventArgs(int indexOfChanged, object newValue)
        {
            IndexOfChanged = indexOfChanged;
            NewValue = newValue;
        }

        public int IndexOfChanged { get; }

        public object NewValue { get; }
    }
}
