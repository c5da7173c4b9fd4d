/*
 * Base for the view models: raises PropertyChanged for a named property and exposes the status of
 * the controller's last call, so Controller must be set before LastStatus is read or the getter
 * throws.
 */
using System.ComponentModel;
using iPrint.Net;

namespace iPrintLite
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ApplicationController Controller { get; set; }

        /// <summary>
        /// The controller's result of its last call.
        /// </summary>
        public iReturnStatus LastStatus
        {
            get { return Controller.LastStatus; }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
