/*
 * Backs a start page with bindable flags for initializing, error and data states plus an error
 * message, raising PropertyChanged only when a value really changes. The constructor marks the
 * model as initializing and starts a repeating eight-second timer. The timer raises OnPulsate only
 * after initialization is cleared and data is present, so subscribers get a periodic signal once
 * loading has finished.
 */
using System;

using System.ComponentModel;
using Xamarin.Forms;

namespace CalreRo.PageModel
{
    public class StartPageModel : INotifyPropertyChanged
    {
       
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isInitializing;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _hasError;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _hasData;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _errorMessage;

        /// <summary>
        /// Takes no arguments and is raised only from the timer callback set up in the constructor.
        /// </summary>
        public event Action OnPulsate;

        public StartPageModel ()
        {
            IsInitializing = true;
            // Returning true keeps the timer repeating, and nothing here stops it, so the check
            // runs every eight seconds even before data arrives.
            Device.StartTimer(TimeSpan.FromSeconds(8), () =>
            {
                if (OnPulsate!=null && !IsInitializing && HasData)
                    OnPulsate.Invoke();
                return true;
            });
        }


        public bool IsInitializing
        {
            get { return _isInitializing; }
            set
            {
                if (_isInitializing != value)
                {
                    _isInitializing = value;
                    OnPropertyChanged("IsInitializing");
                }
            } 
        }

        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    OnPropertyChanged( "HasError" );
                }
            }
        }

        public bool HasData
        {
            get { return _hasData; }
            set
            {
                if (_hasData != value)
                {
                    _hasData = value;
                    OnPropertyChanged( "HasData" );
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // The comparison is ordinal, so a change in case alone counts as a change, and
                // null compared with null is equal, so setting null again raises nothing.
                if ( !string.Equals(_errorMessage,value, StringComparison.Ordinal) )
                {
                    _errorMessage = value;
                    OnPropertyChanged( "ErrorMessage" );
                }
            }
        }

        public virtual void OnPropertyChanged (string propertyName)
        {
            // The delegate is copied to a local first so that a handler removed between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler eh = this.PropertyChanged;
            if (eh != null)
            {
                eh( this, new PropertyChangedEventArgs (propertyName) );
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
