using System;
using System.IO;
using Dortatia.BaseUtilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dortatia.IOManager.Tests
{
    /// <summary>
    /// Each test starts without the file manager folders and the report temp folder. On this host an
    /// existing folder validates as denied, and creating it again would show a message box.
    /// </summary>
    public abstract class SessionFolderTest : IDisposable
    {
        protected SessionFolderTest()
        {
            Dispose();
        }

        public void Dispose()
        {
            foreach (string folder in new[] { IOSettings.RootFolderPath, Utility.ReportTempPath })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }
    }
}
