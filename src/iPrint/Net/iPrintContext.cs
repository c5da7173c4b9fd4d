/*
 * Holds one saved sign-in, which iPrintCommunicator attaches to requests for that server, and the
 * callback that receives upload percentages. SaveProfile and RemoveProfile set or clear all four
 * sign-in values together, so Authenticated is true exactly while a profile is saved.
 */
namespace iPrint.Net
{
    public delegate void ProgressNotifier(int percent);

    /// <summary>
    /// The sign-in that later server calls send, and the sink for upload progress.
    /// </summary>
    public class iPrintContext
    {
        public ProgressNotifier progressCallBack;

        public bool Authenticated { get; private set; }
        public string Server { get; private set; }
        public string UserName { get; private set; }
        internal string Password { get; private set; }

        public void SaveProfile(string server, string user, string password)
        {
            Server = server;
            UserName = user;
            Password = password;
            Authenticated = true;
        }

        public void RemoveProfile()
        {
            Server = null;
            UserName = null;
            Password = null;
            Authenticated = false;
        }
    }
}
