using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using iPrint.Localization;

namespace iPrintLite
{
    /// <summary>
    /// Shows the progress of a print run, and lets the user close it once the run is complete.
    /// </summary>
    public partial class StatusDialog : Window
    {
        public StatusDialog()
        {
            InitializeComponent();
        }

        internal StatusDlgViewModel ViewModel { get; set; }

        /// <summary>
        /// Shows the dialog modally, and so returns when it is closed, while the work runs and
        /// reports its progress to it.
        /// </summary>
        public void DoWorkWithModal(Func<IProgress<object>, Task> work)
        {
            DataContext = ViewModel;
            IProgress<object> progress = new Progress<object>(ViewModel.Report);
            Loaded += async (sender, e) =>
            {
                try
                {
                    await work(progress);
                }
                finally
                {
                    ViewModel.Completed = true;
                }
            };
            ShowDialog();
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closing is refused until the run is complete.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = !ViewModel.Completed;
            base.OnClosing(e);
        }
    }

    internal class StatusDlgViewModel : BaseViewModel
    {
        private string _statusLine;
        private string _message;
        private bool _completed;

        internal StatusDlgViewModel(ApplicationController controller)
        {
            Controller = controller;
            Documents = new ObservableCollection<PrintDocument>();
        }

        public ObservableCollection<PrintDocument> Documents { get; private set; }

        public string StatusLine
        {
            get { return _statusLine; }
            set { _statusLine = value; OnPropertyChanged("StatusLine"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public bool Completed
        {
            get { return _completed; }
            set { _completed = value; OnPropertyChanged("Completed"); }
        }

        /// <summary>
        /// A string is the current step; a ProgressData is a finished document, or with completed
        /// set, the end of the run.
        /// </summary>
        internal void Report(object value)
        {
            ProgressData data = value as ProgressData;
            if (data == null)
            {
                StatusLine = value as string;
            }
            else if (!data.completed)
            {
                Documents.Add(data.data as PrintDocument);
            }
            else
            {
                StatusLine = "";
                Message = data.status.Status.GetLocaleMessage();
                Completed = true;
            }
        }
    }
}
