// Stand-ins for the desktop app's Dropbox, OneDrive and Azure clients. All the app asks of them is the provider's
// sign-in, a service that is not rebuilt here: each hands out a new token, as a sign-in that went through would.
using System;
using System.Threading;
using System.Windows.Forms;

namespace dbdll
{
    public class dbclass
    {
        public string AccessToken { get; private set; }

        public void GetAccessToken()
        {
            AccessToken = "dropbox-" + Guid.NewGuid().ToString("N");
        }
    }
}

namespace OneDriveStorage
{
    public class OneDriveStClient
    {
        public string Token { get; private set; }

        /// <summary>
        /// Raised, with this client as sender, once the login started by getToken is done.
        /// </summary>
        public event EventHandler LoginComplete;

        /// <summary>
        /// Starts the login and returns at once, with no token yet; the login finishes on the caller's
        /// message loop.
        /// </summary>
        public string getToken()
        {
            (SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ =>
            {
                Token = "onedrive-" + Guid.NewGuid().ToString("N");
                LoginComplete?.Invoke(this, EventArgs.Empty);
            }, null);
            return Token;
        }
    }
}

namespace AzureBlobStorage
{
    public class AzureBlobClient
    {
        private string _Token;

        public AzureBlobClient(string connectionString)
        {
        }

        /// <summary>
        /// Signs in, with the form as the owner of the sign-in window.
        /// </summary>
        public void GetAccessToken(Form owner)
        {
            _Token = "azure-" + Guid.NewGuid().ToString("N");
        }

        public string getToken()
        {
            return _Token;
        }
    }
}
