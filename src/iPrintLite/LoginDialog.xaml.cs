/*
 * Login window bound to a LoginViewModel. The user enters a server, user name and password.
 * Pressing Login or Enter disables the form and awaits the view model's login. On success the
 * window closes. On failure the form is re-enabled and a message chosen from the controller's last
 * status is shown.
 */
using iPrint.Net;
using System;
using System.Windows;
using System.Windows.Input;

namespace iPrintLite
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        private LoginViewModel _viewModel;

        /// <summary>
        /// The view model is kept for pushing the password and starting the login; as DataContext
        /// it also feeds the XAML bindings.
        /// </summary>
        internal LoginDialog(LoginViewModel viewmodel)
        {
            InitializeComponent();

            _viewModel = viewmodel;
            DataContext = viewmodel;  
        }

        /// <summary>
        /// Puts the cursor in the server box with its text selected, so a typed value replaces it.
        /// </summary>
        private void Body_Grid_Loaded(object sender, RoutedEventArgs e)
        {
            tbxServer.Focus();
            tbxServer.SelectAll();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disabling the whole grid blocks a second submit while the login is awaited.
        /// </summary>
        private async void Login_Button_Click(object sender, RoutedEventArgs e)
        {
            tbLoginStatus.Visibility = Visibility.Hidden;
            Layout_Grid.IsEnabled = false;
            
            if ( await _viewModel.UserLogin() )
            {
                tbLoginStatus.Visibility = Visibility.Hidden;
                Close();
            }
            else
            {
                Layout_Grid.IsEnabled = true;

                // Web service, invalid server and unreachable statuses all show the invalid server
                // text; any other failure shows the generic login failed text.
                if ( (_viewModel.Controller.LastStatus.Status == iStatus.WEBSERVICEEXCEPTION)  ||
                     (_viewModel.Controller.LastStatus.Status == iStatus.INVALIDSERVER)        ||
                     (_viewModel.Controller.LastStatus.Status == iStatus.UNREACHABLE) )
                {
                    tbLoginStatus.Text = iPrint.Localization.Resources.STR_MSG_INVALID_SERVER;                    
                }
                else
                {
                    tbLoginStatus.Text = iPrint.Localization.Resources.STR_LOGIN_STATUS_LOGIN_FAILED;                    
                }
                tbLoginStatus.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property, so it is copied into the view model
        /// on each change instead of through a binding.
        /// </summary>
        private void tbxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = tbxPassword.Password;
        }

        private void LoginDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void LoginDlg_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Preview handling catches Return before the focused control does; the IsEnabled check
            // keeps Enter from logging in when the button is disabled.
            if (e.Key == Key.Return && Login_Button.IsEnabled)
            {
                Login_Button_Click(sender, e);
            }
        }
    }
}
