using System;

namespace Dortatia.IOManager
{
    /// <summary>
    /// Summary description for IOMessageConstants
    /// </summary>
    public class IOMessageConstants
    {
        /// <summary>
        /// Directory NotFoundException
        /// </summary>
        public const string DirectoryNotFound = "Directory cannot be found in the specified file path. - {0}";

        /// <summary>
        /// Required permissions to create the folder.
        /// </summary>
        public const string DenyToCreateDirectories = "You do not have permission to create directories in the specified file path. - {0}";

        /// <summary>
        /// Required permissions to delete the folder.
        /// </summary>
        public const string DenyToDeleteDirectories = "You do not have permission to delete directories in the specified file path. - {0}";

        /// <summary>
        /// UnauthorizedAccessException
        /// </summary>
        public const string UnauthorizedAccess = "You do not have permission to perform this action. - {0}";

        /// <summary>
        /// Other process is using this folders.
        /// </summary>
        public const string DirectoryInUse = "Requested action cannot be performed as the directory is currently being used by another process. - {0}";

        /// <summary>
        /// DenyToWrite
        /// </summary>
        public const string DenyToWrite = "You do not have access to write data into this file. - {0}";

        /// <summary>
        /// EmptyInput
        /// </summary>
        public const string EmptyInput = "The input file path cannot not be empty. - {0}";


        /// <summary>
        /// FileInUse
        /// </summary>
        public const string FileInUse = "Requested action cannot be performed as the document is currently open. Please close the document and try again. - {0}";

        /// <summary>
        /// FileNotFoundException
        /// </summary>
        public const string FileNotFound = "The input file cannot found. - {0}";

        /// <summary>
        /// DiskDoesNotHaveEnoughSpace
        /// </summary>
        public const string DiskDoesNotHaveEnoughSpace = "There is not enough space on the disk - {0}";

        /// <summary>
        /// ReadOnlyAccess
        /// </summary>
        public const string ReadOnlyAccess = "Unable to access the file {0}, as the file is readonly.";

    }
}
