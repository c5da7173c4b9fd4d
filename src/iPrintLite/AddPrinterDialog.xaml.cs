using System.Windows;

namespace iPrintLite
{
    /// <summary>
    /// Lists a server's printers to pick one. OK hands the chosen printer to the view model and
    /// saves its server list; Cancel leaves SelectedPrinter null.
    /// </summary>
    public partial class AddPrinterDialog : Window
    {
        private AddPrinterViewModel _viewModel;

        public AddPrinterDialog(AddPrinterViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private async void Load_Button_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            await _viewModel.LoadPrinterList();
            IsEnabled = true;
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SelectedPrinter = lvPrinters.SelectedItem as UIPrinter;
            _viewModel.Save();
            Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
