using System;
using System.Windows.Forms;
using System.IO;

namespace Dortatia.IOManager
{
    /// <summary>
    /// Summary description for IOSettings
    /// </summary>
    internal class IOSettings
    {
        /// <summary>
        /// Startup Path of the Application.
        /// </summary>
        internal static string AppStartPath = Application.StartupPath;


        /// <summary>
        /// Path of the root file manager folder.
        /// </summary>
        internal static string RootFolderPath = Path.Combine(AppStartPath, "FileManager");

        /// <summary>
        /// Starting keyword of file names.
        /// </summary>
        internal static string FileStartingKeyword = "Evolution_";

        /// <summary>
        /// User folder path.
        /// </summary>
        internal static string UserFolderPath = Path.Combine(RootFolderPath, "Users");

        /// <summary>
        /// Session folder path of the current user.
        /// </summary>
        internal static string SessionFolderPath = Path.Combine(UserFolderPath, Environment.UserDomainName + "_" + Environment.UserName);

        /// <summary>
        /// Application folder path.
        /// </summary>
        internal static string ApplicationFolderPath = Path.Combine(RootFolderPath, "Application");

        /// <summary>
        /// Static fields initialise in textual order, so each path above is already set when the
        /// next is built; reordering them would pass null into Path.Combine. The session folder
        /// name joins domain and user, e.g. "DOMAIN_user".
        /// </summary>
        public IOSettings()
        {

        }

    }
}
