// Stand-in for the shared utilities library, which cannot be had here: the temp folder that
// reports are written to, under the system temp folder.
using System.IO;

namespace Dortatia.BaseUtilities
{
    public static class Utility
    {
        public static string ReportTempPath = Path.Combine(Path.GetTempPath(), "DortatiaReports");
    }
}
