namespace IconFinder.DatabaseReader
{
    /// <summary>
    /// Every message ends with " - {0}" and is meant for string.Format with one argument, such as
    /// the path involved. UnauthorizedAccess and ReadOnlyAccess hold identical text, so the message
    /// alone cannot tell them apart. These are const, so callers in other assemblies keep the old
    /// text until they are recompiled.
    /// </summary>
    public class IOMessageConstants
    {
        /// <summary>
        /// Deny To Create Directory
        /// </summary>
        public const string DenyToCreateDirectories = "You do not have permission to create directories in the specified file path. - {0}";

        /// <summary>
        /// Deny To Delete Directory
        /// </summary>
        public const string DenyToDeleteDirectories = "You do not have permission to delete directories in the specified file path. - {0}";

        /// <summary>
        /// Deny To Write
        /// </summary>
        public const string DenyToWrite = "You do not have access to write data into this file. - {0}";

        /// <summary>
        /// Directory In Use
        /// </summary>
        public const string DirectoryInUse = "Requested action cannot be performed as the directory is currently being used by another process. - {0}";

        /// <summary>
        /// Directory Not Found
        /// </summary>
        public const string DirectoryNotFound = "Directory cannot be found in the specified file path. - {0}";

        /// <summary>
        /// Disk Does Not Have Enough Space
        /// </summary>
        public const string DiskDoesNotHaveEnoughSpace = "There is not enough space on the disk - {0}";

        /// <summary>
        /// Empty Input
        /// </summary>
        public const string EmptyInput = "The input file path cannot not be empty. - {0}";

        /// <summary>
        /// File In Use
        /// </summary>
        public const string FileInUse = "Requested action cannot be performed as the document is currently open. Please close the document and try again. - {0}";

        /// <summary>
        /// File Not Found
        /// </summary>
        public const string FileNotFound = "The input file cannot found. - {0}";

        /// <summary>
        /// Unauthorized Access
        /// </summary>
        public const string UnauthorizedAccess = "You do not have permission to perform this action. - {0}";

        /// <summary>
        /// Read Only Access
        /// </summary>
        public const string ReadOnlyAccess = "You do not have permission to perform this action. - {0}";

    }
}
