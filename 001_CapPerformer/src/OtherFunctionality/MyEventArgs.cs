using System.ComponentModel;

namespace CapPerformer.Other
{
    class CustomPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public CustomPropertyChangedEventArgs(string propertyName, bool isCalculated = false)
            : base(propertyName)
        {
            PropertyName = propertyName;
            IsCalculated = isCalculated;
        }

        public bool IsCalculated { get; }

        public override string PropertyName { get; }
    }
}
