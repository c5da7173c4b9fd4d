/*
 * Holds the server, user name and password typed into the login dialog, and hands them to the
 * controller to log in.
 */
using System;
using System.Threading.Tasks;

namespace iPrintLite
{
    class LoginViewModel : BaseViewModel
    {
        internal LoginViewModel(ApplicationController controller)
        {
            Controller = controller;            
        }

        public String Server { get; set; }
        public String UserName { get; set; }
        public String Password { get; set; }
              
        /// <summary>
        /// Returns the controller's login result unchanged.
        /// </summary>
        internal async Task<bool> UserLogin()
        {
            return await Controller.UIUserLogin(Server, UserName, Password);
        }
    }
}
