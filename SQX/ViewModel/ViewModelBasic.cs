using System;
using System.ComponentModel;

namespace SQX.ViewModel
{
    /// <summary>
    /// Base of every view model: change notification, the deferred hint refresh and disposal.
    /// </summary>
    public abstract class ViewModelBasic : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The hint list's refresh, created on the first keystroke that needs it.
        /// </summary>
        public DeferredAction DeferredAct { get; set; }

        public virtual void Dispose()
        {
            if (DeferredAct != null)
                DeferredAct.Dispose();
        }
    }
}
