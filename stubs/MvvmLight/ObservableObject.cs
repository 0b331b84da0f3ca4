// Stand-in for MvvmLightLibs' GalaSoft.MvvmLight.ObservableObject and ViewModelBase, written from the
// program's calls: change notification and the Set helpers that raise it only when the value changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(GetPropertyName(propertyExpression));
        }

        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Unlike MvvmLight, which raises PropertyChanging before assigning the field, this
            // stub raises only PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            return Set(ref field, newValue, GetPropertyName(propertyExpression));
        }

        private static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return ((MemberExpression)propertyExpression.Body).Member.Name;
        }
    }

    /// <summary>
    /// This stub's body is empty, whereas MvvmLight's ViewModelBase adds design-mode detection, a
    /// messenger instance and Cleanup.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject
    {
    }
}
