/*
 * Checks which IOMessage values IOUtility.IsMessageRequired reports as needing display for each
 * IOOperationType. For every member of the enum, the theory expects true exactly when that member
 * is in the row's list, so any member not listed must come back false. The combined
 * AllFileOperations and AllDirectoryOperations values must show every message.
 */
using System.Linq;
using Xunit;

namespace Dortatia.IOManager.Tests
{
    public class IOUtilityTests
    {
        /// <summary>
        /// No row lists Success, so no single operation shows it, and IOOperationType.None shows
        /// nothing at all.
        /// </summary>
        [Theory]
        [InlineData(IOOperationType.DeleteFile, new[] { IOMessage.Exception, IOMessage.FileInUse, IOMessage.UnauthorizedAccess, IOMessage.DirectoryNotFound })]
        [InlineData(IOOperationType.CreateFile, new[] { IOMessage.Exception, IOMessage.FileInUse, IOMessage.DenyToWrite, IOMessage.UnauthorizedAccess, IOMessage.DirectoryNotFound, IOMessage.EmptyInput })]
        [InlineData(IOOperationType.AppendFile, new[] { IOMessage.Exception, IOMessage.FileNotFound, IOMessage.FileInUse, IOMessage.DenyToWrite, IOMessage.UnauthorizedAccess, IOMessage.DirectoryNotFound })]
        [InlineData(IOOperationType.ReadFile, new[] { IOMessage.Exception, IOMessage.UnauthorizedAccess, IOMessage.DirectoryNotFound })]
        [InlineData(IOOperationType.CreateDirectory, new[] { IOMessage.Exception, IOMessage.UnauthorizedAccess, IOMessage.DenyToCreateDirectories })]
        [InlineData(IOOperationType.DeleteDirectory, new[] { IOMessage.Exception, IOMessage.UnauthorizedAccess, IOMessage.DirectoryInUse, IOMessage.DenyToDeleteDirectories })]
        [InlineData(IOOperationType.CreateFileWithContent, new[] { IOMessage.Exception, IOMessage.FileInUse, IOMessage.DenyToWrite, IOMessage.UnauthorizedAccess, IOMessage.DirectoryNotFound, IOMessage.EmptyInput })]
        [InlineData(IOOperationType.None, new IOMessage[0])]
        public void IsMessageRequired_ShowsOnlyTheOperationsResults(IOOperationType operation, IOMessage[] shown)
        {
            // Enum.GetValues walks every member, and the failure text names both the operation and
            // the message.
            foreach (IOMessage message in System.Enum.GetValues(typeof(IOMessage)))
                Assert.True(shown.Contains(message) == IOUtility.IsMessageRequired(operation, message), operation + " " + message);
        }

        [Fact]
        public void IsMessageRequired_AllOperationsShowEveryResult()
        {
            // Both combined operation values must return true for each member, including Success
            // and None.
            foreach (IOMessage message in System.Enum.GetValues(typeof(IOMessage)))
            {
                Assert.True(IOUtility.IsMessageRequired(IOOperationType.AllFileOperations, message));
                Assert.True(IOUtility.IsMessageRequired(IOOperationType.AllDirectoryOperations, message));
            }
        }
    }
}
