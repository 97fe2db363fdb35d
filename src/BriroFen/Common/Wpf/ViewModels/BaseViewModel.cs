/*
 * Base for view models that raises PropertyChanged when a setter stores a new value, and can also
 * raise an event asking for the user configuration to be saved. The SetProperty overloads compare
 * with object.Equals, assign, then notify, returning whether anything changed. Disposal follows
 * the standard pattern: subclasses implement Dispose(bool), which is called with true from Dispose
 * and with false from the finalizer.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BriroFen.Common.Wpf.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        protected abstract void Dispose(bool disposing);

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangedEventHandler UserConfigurationSaveNeeded;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnUserConfigurationSaveNeeded([CallerMemberName] string propertyName = null)
        {
            UserConfigurationSaveNeeded?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals treats two nulls as equal and otherwise uses the value's Equals, so
            // storing an equal value raises nothing and returns false.
            if (object.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            // onChanged runs after the field is assigned but before PropertyChanged, so listeners
            // already see any state it updates.
            if (onChanged != null)
                onChanged();
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, bool triggerOnUserChange,
            [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            // The save event follows PropertyChanged, only when triggerOnUserChange is true, and
            // carries the same property name.
            if (triggerOnUserChange)
            {
                this.OnUserConfigurationSaveNeeded(propertyName);
            }
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize keeps the finalizer from calling Dispose(false) after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose was never called; disposing is false here.
        /// </summary>
        ~BaseViewModel()
        {
            Dispose(false);
        }
    }
}
