using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DuplicateFinder.Core.Helpers
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when SetValue changes a field.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when the value equals the field.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(name);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
