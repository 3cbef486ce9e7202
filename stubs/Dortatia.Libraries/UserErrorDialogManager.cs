// Stand-in for the monitoring engine's error dialog, which cannot be had here: a plain message
// box with the error code as its caption and the detail as its text.
using System.Windows.Forms;

namespace Dortatia.AppMonitoringEngine
{
    public static class UserErrorDialogManager
    {
        public static void LaunchErrorDialog(string errorCode, string detail)
        {
            MessageBox.Show(detail, errorCode, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
