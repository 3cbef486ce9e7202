/*
 * Checks the create, validate, delete and move results of DirectoryManager on a host where folder
 * access rules cannot be read. SessionFolderTest removes the file manager folders before each
 * test, so a first Create meets a missing folder and succeeds. A second Create of the same folder
 * goes through the rights check and is denied.
 */
using System.IO;
using System.Security.AccessControl;
using Xunit;

namespace Dortatia.IOManager.Tests
{
    public class DirectoryManagerTests : SessionFolderTest
    {
        [Fact]
        public void Create_MakesMissingFoldersUnderSessionOrApplicationFolder()
        {
            // An IOFolderName goes under the session folder by default, and
            // DirectoryType.Application puts ADDINS under the application folder instead.
            Assert.Equal(IOMessage.Success, DirectoryManager.Create(IOFolderName.PATIENT));
            Assert.True(Directory.Exists(Path.Combine(IOSettings.SessionFolderPath, "PATIENT")));

            string outputDirectory;
            Assert.Equal(IOMessage.Success, DirectoryManager.Create(IOFolderName.ADDINS, out outputDirectory, DirectoryType.Application, IOOperationType.None));
            Assert.Equal(Path.Combine(IOSettings.ApplicationFolderPath, "ADDINS"), outputDirectory);
            Assert.True(Directory.Exists(outputDirectory));

            // A plain string name with DirectoryType.User also lands under the session folder.
            Assert.Equal(IOMessage.Success, DirectoryManager.Create("Reports", DirectoryType.User, IOOperationType.None));
            Assert.True(Directory.Exists(Path.Combine(IOSettings.SessionFolderPath, "Reports")));
        }

        [Fact]
        public void Create_ExistingFolderIsCheckedForTheRightToAdd()
        {
            string outputDirectory;
            // This first call creates the folder, so the next call meets an existing folder and
            // runs the rights check on it.
            DirectoryManager.Create("Reports", out outputDirectory, DirectoryType.User, IOOperationType.None);

            // Mono cannot read folder ACLs, so the check denies.
            Assert.Equal(IOMessage.DenyToCreateDirectories, DirectoryManager.Create("Reports", out outputDirectory, DirectoryType.User, IOOperationType.None));
        }

        [Fact]
        public void IsValidDeleteAndMove_ReportMissingFolders()
        {
            string missing = Path.Combine(IOSettings.SessionFolderPath, "Missing");
            // A missing folder gives DirectoryNotFound, whether it is given as a path or as an
            // IOFolderName that was never created.
            Assert.Equal(IOMessage.DirectoryNotFound, DirectoryManager.IsValid(missing, IOOperationType.None, FileSystemRights.Write));
            Assert.Equal(IOMessage.DirectoryNotFound, DirectoryManager.Delete(missing));
            Assert.Equal(IOMessage.DirectoryNotFound, DirectoryManager.Delete(IOFolderName.GP2GP));

            string source;
            DirectoryManager.Create(IOFolderName.TEMPDOCS, out source, DirectoryType.User, IOOperationType.None);
            // Moving into a folder whose parent is missing gives DirectoryNotFound and leaves the
            // source where it was.
            Assert.Equal(IOMessage.DirectoryNotFound, DirectoryManager.Move(source, Path.Combine(missing, "TEMPDOCS")));
            Assert.True(Directory.Exists(source));
        }

        [Fact]
        public void DeleteUserSessionDirectory_ReportsMissingSessionFolder()
        {
            // No FILEMANAGER settings can be read here, so the whole session folder is deleted.
            Assert.Equal(IOMessage.DirectoryNotFound, DirectoryManager.DeleteUserSessionDirectory());
        }
    }
}
