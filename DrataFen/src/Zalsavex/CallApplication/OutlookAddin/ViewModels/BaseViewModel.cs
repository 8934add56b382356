/*
 * Base for view models that bind loading and error state. Each setter stores the value and then
 * raises PropertyChanged with the property name, so bound views refresh.
 */
using System.ComponentModel;

namespace Zalsavex.CallApplication.OutlookAddin.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isLoading;
        private string errorMessage;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                // The event fires even when the new value equals the old one.
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so subclasses can extend notification. The null-conditional call raises nothing
        /// when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
