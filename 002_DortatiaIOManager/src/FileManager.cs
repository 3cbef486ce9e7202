/*
 * Static helpers that check a file before reading, writing, appending, deleting, moving or copying
 * it, and report each outcome as an IOMessage instead of throwing. Validate is the shared gate: it
 * checks that the file exists, tests its access rules through IOUtility.CheckPermission, checks
 * the read-only flag and probes for a lock. Most public methods call IsValid first and run the
 * file operation only on an accepted result. They turn caught exceptions into IOMessage values,
 * publish a CErrorEvent to AppMonitor, and then let IOUtility.IsMessageRequired decide whether
 * IOUtility.ShowErrorMessage shows the result. Generated files go into a folder under
 * IOSettings.SessionFolderPath that DirectoryManager.Create makes first, and the nested Convertion
 * class adds stream, XSL and enum conversions.
 */
namespace Dortatia.IOManager
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using Dortatia.AppMonitoring;

    /// <summary>
    /// Every method shown here is static, so the class keeps no state between calls, and callers
    /// must check the returned IOMessage, null or empty result themselves.
    /// </summary>
    public class FileManager
    {
        #region Public Method

        /// <summary>
        /// Validates a file and shows the outcome unless the operation type is None. Delete, create
        /// and append operation types get the write check; every other type gets the read check.
        /// For example, IsValid(path, IOOperationType.ReadFile) on a file held open for writing
        /// elsewhere runs Validate(path, false), and the read probe in IsFileInUse returns
        /// FileInUse.
        /// </summary>
        public static IOMessage IsValid(string fileName, IOOperationType enumOperationType)
        {
            IOMessage message;

            // This list decides the strictness of the check: only these three operation types ask
            // Validate for FullControl, the read-only test and a read-write lock probe.
            if (enumOperationType == IOOperationType.DeleteFile || enumOperationType == IOOperationType.CreateFile || enumOperationType == IOOperationType.AppendFile)
            {
                message = Validate(fileName, true);
            }
            else
            {
                message = Validate(fileName, false);
            }

            // IOOperationType.None is the silent mode: Move and AppendText use it to probe a path
            // without putting a message in front of the user.
            if (enumOperationType != IOOperationType.None)
            {
                // Whether a given result is worth showing for this operation type is left entirely
                // to IOUtility.IsMessageRequired, so Success can pass through here without a
                // message.
                if (IOUtility.IsMessageRequired(enumOperationType, message))
                    IOUtility.ShowErrorMessage(message, fileName);
            }

            return message;
        }

        /// <summary>
        /// Lets the caller choose the write check directly, whatever the operation type. Delete,
        /// the path-based Create overloads, Copy and AppendText use it with true, so that a
        /// read-only or locked target is caught before they write.
        /// </summary>
        public static IOMessage IsValid(string fileName, IOOperationType enumOperationType, bool bFileWriteCheck)
        {
            var message = Validate(fileName, bFileWriteCheck);

            if (enumOperationType != IOOperationType.None)
            {
                if (IOUtility.IsMessageRequired(enumOperationType, message))
                    IOUtility.ShowErrorMessage(message, fileName);
            }

            return message;
        }

        /// <summary>
        /// AllFileOperations is not one of the three write types in the first overload, so this
        /// shorthand runs the read check and shows any message that IsMessageRequired allows.
        /// </summary>
        public static IOMessage IsValid(string fileName)
        {
            return IsValid(fileName, IOOperationType.AllFileOperations);
        }

        /// <summary>
        /// Returns the whole file as a string, or an empty string on any failure, so an empty file
        /// and a failed read give the same result and only the shown message tells them apart. A
        /// FileInUse result does not stop the read.
        /// </summary>
        public static string ReadAllText(string filePath, IOOperationType enumOperationType = IOOperationType.ReadFile)
        {
            var result = string.Empty;

            var message = IsValid(filePath, enumOperationType);

            // FileInUse is accepted because the stream below opens with FileShare.ReadWrite, which
            // can often read a file that another process has open. Any other validation result
            // skips the read, and IsValid has already shown that result.
            if (message == IOMessage.Success || message == IOMessage.FileInUse)
            {
                try
                {
                    // FileShare.ReadWrite lets other handles keep reading and writing while this
                    // read runs, so the text may reflect a file that is still changing.
                    using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (var reader = new StreamReader(fileStream))
                        {
                            result = reader.ReadToEnd();
                        }
                    }

                    // The FileInUse status from validation is replaced here, so the display check
                    // below sees Success after a read that worked despite the lock.
                    message = IOMessage.Success;
                }
                catch (DirectoryNotFoundException directoryException)
                {
                    // Each catch in this class follows the same pattern: it builds a CErrorEvent
                    // from the exception and the class and method names found by reflection,
                    // publishes it to AppMonitor, and then maps the failure to an IOMessage.
                    // GetCurrentMethod runs inside this method, so it names this method.
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = directoryException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700210;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.DirectoryNotFound;
                }
                catch (UnauthorizedAccessException unAuthorizedException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = unAuthorizedException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700211;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.UnauthorizedAccess;
                }
                catch (Exception exception)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = exception;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700212;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.Exception;
                }

                // This display sits inside the validated branch because a failed validation has
                // already been shown by IsValid, so showing it here would repeat it.
                if (IOUtility.IsMessageRequired(enumOperationType, message))
                    IOUtility.ShowErrorMessage(message, filePath);
            }

            return result;
        }

        /// <summary>
        /// Returns the file's bytes, or null on any failure. Unlike ReadAllText, only Success goes
        /// ahead here, so a file locked by another process gives null even when it could be read.
        /// </summary>
        public static byte[] ReadByte(string filePath, IOOperationType enumOperationType = IOOperationType.ReadFile)
        {
            byte[] result = null;

            var message = IsValid(filePath, enumOperationType);

            if (message == IOMessage.Success)
            {
                try
                {
                    // File.ReadAllBytes reads the whole file into memory in one array, so very
                    // large files cost their full size in memory.
                    result = File.ReadAllBytes(filePath);
                }
                catch (DirectoryNotFoundException directoryException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = directoryException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700110;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.DirectoryNotFound;
                }
                catch (UnauthorizedAccessException unAuthorizedException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = unAuthorizedException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700111;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.UnauthorizedAccess;
                }
                catch (Exception exception)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = exception;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700112;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.Exception;
                }

                if (IOUtility.IsMessageRequired(enumOperationType, message))
                    IOUtility.ShowErrorMessage(message, filePath);
            }

            return result;
        }

        /// <summary>
        /// Opens the file and returns an XmlTextReader over it, or null when validation fails or
        /// opening throws. The caller owns the returned reader and must dispose it, as XmlIntoHTML
        /// does with a using block.
        /// </summary>
        public static XmlReader ReadXML(string xmlFileName, IOOperationType enumOperationType = IOOperationType.ReadFile)
        {
            XmlReader xmlReader = null;

            var message = IsValid(xmlFileName, enumOperationType);

            if (message == IOMessage.Success)
            {
                try
                {
                    // The stream stays open after this method returns, because the returned reader
                    // reads from it. FileShare.ReadWrite lets other processes keep writing to the
                    // file while it is read.
                    var stream = File.Open(xmlFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    stream.Position = 0;
                    // With XmlResolver set to null, the reader does not fetch external resources
                    // such as an external DTD or entity files named by the document.
                    xmlReader = new XmlTextReader(stream) { XmlResolver = null };
                }
                catch (DirectoryNotFoundException directoryException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = directoryException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700310;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.DirectoryNotFound;
                }
                catch (UnauthorizedAccessException unAuthorizedException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = unAuthorizedException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700311;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.UnauthorizedAccess;
                }
                catch (Exception exception)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = exception;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700312;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);
                    
                    message = IOMessage.Exception;
                }

                if (IOUtility.IsMessageRequired(enumOperationType, message))
                    IOUtility.ShowErrorMessage(message, xmlFileName);
            }

            return xmlReader;
        }

        /// <summary>
        /// Deletes a file after a write-level check, so a missing, read-only, locked or denied file
        /// is reported and left in place. Only File.Delete sits in the try, and the final display
        /// runs for every result, including validation failures.
        /// </summary>
        public static IOMessage Delete(string filePath, IOOperationType enumOperationType = IOOperationType.DeleteFile)
        {
            IOMessage message = IsValid(filePath, enumOperationType, true);

            try
            {
                // The delete runs only on Success, so a FileNotFound from validation comes back
                // unchanged and nothing is deleted.
                if (message == IOMessage.Success)
                {
                    File.Delete(filePath);
                }
            }
            catch (DirectoryNotFoundException directoryException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = directoryException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700010;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.DirectoryNotFound;
            }
            catch (UnauthorizedAccessException unAuthorizedException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = unAuthorizedException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700011;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.UnauthorizedAccess;
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700012;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }

            if (IOUtility.IsMessageRequired(enumOperationType, message))
                IOUtility.ShowErrorMessage(message, filePath);

            return message;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Decides whether a file may be used, in this order: a null, empty or missing name gives
        /// FileNotFound; failing the access check gives DenyToWrite, even for reads; a write check
        /// on a read-only file gives ReadOnlyAccess; a failed lock probe gives FileInUse; anything
        /// else gives Success. The caller's operation type is never consulted here.
        /// </summary>
        private static IOMessage Validate(string fileName, bool bFileWriteCheck)
        {
            IOMessage message = IOMessage.None;
            try
            {
                // A null or empty name is treated exactly like a file that does not exist, so
                // callers that accept FileNotFound, such as Create and AppendText, go on to create
                // the file.
                if (string.IsNullOrEmpty(fileName) == false && File.Exists(fileName))
                {
                    // The file's access rules are read here. An UnauthorizedAccessException raised
                    // here or in the lock probe falls to the first catch below and is returned
                    // without being published.
                    var accessControl = File.GetAccessControl(fileName);

                    // Writes are judged against FullControl and reads against Read, as judged by
                    // IOUtility.CheckPermission; a failed check yields DenyToWrite.
                    if (HasPermissionOnFile(accessControl, bFileWriteCheck ? FileSystemRights.FullControl : FileSystemRights.Read))
                    {
                        var file = new FileInfo(fileName);

                        // The read-only flag only matters for write checks. A read check on a
                        // read-only file goes on to the lock probe and can still succeed.
                        if (bFileWriteCheck && file.IsReadOnly)
                        {
                            message = IOMessage.ReadOnlyAccess;
                            // This result is shown at once and unconditionally, because Validate
                            // has no operation type to pass to IsMessageRequired. Even silent
                            // IOOperationType.None callers therefore see a read-only message.
                            IOUtility.ShowErrorMessage(message, file.FullName);
                        }
                        else if (IsFileInUse(fileName, bFileWriteCheck))
                        {
                            message = IOMessage.FileInUse;
                        }
                        else
                        {
                            message = IOMessage.Success;
                        }
                    }
                    else
                    {
                        message = IOMessage.DenyToWrite;
                    }
                }
                else
                {
                    message = IOMessage.FileNotFound;
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access denied while reading the access rules or probing the file is expected
                // often enough that it is reported without publishing an error event.
                message = IOMessage.UnauthorizedAccess;
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700020;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }

            return message;
        }

        /// <summary>
        /// Asks IOUtility.CheckPermission whether the given rights are granted. Any exception from
        /// that check is published and read as no permission, which Validate then turns into
        /// DenyToWrite. The method is internal, so the rest of the assembly can use it too.
        /// </summary>
        internal static bool HasPermissionOnFile(FileSystemSecurity security, FileSystemRights permission)
        {
            bool hasPermissionOnFile = false;
            try
            {
                hasPermissionOnFile = IOUtility.CheckPermission(security, permission);
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700030;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);
            }

            return hasPermissionOnFile;
        }

        /// <summary>
        /// Detects a lock by briefly opening the file and closing it at once. Only an IOException
        /// counts as in use. Because FileNotFoundException derives from IOException, a file removed
        /// between File.Exists and this probe is also reported as in use.
        /// UnauthorizedAccessException is not caught here and reaches Validate.
        /// </summary>
        private static bool IsFileInUse(string path, bool bFileWriteCheck)
        {

            try
            {
                if (bFileWriteCheck)
                {
                    // The write probe asks for read and write access with the default sharing, so
                    // it fails whenever another handle does not allow a writer alongside it.
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite)) { };
                }
                else
                {
                    // The read probe asks only for read access, so a file that others have open
                    // with read sharing passes this check.
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) { };
                }
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }

        #endregion  Private Method

        #region Common File Create Methods
        /// <summary>
        /// Makes sure the user folder for folderName exists, then returns a fresh unique path
        /// inside it without creating the file. If the directory step does not return Success,
        /// fileName stays empty and that message comes back.
        /// </summary>
        public static IOMessage GenerateFile(IOFolderName folderName, IOFileType fileType, out string fileName)
        {
            fileName = string.Empty;
            var message = IOMessage.None;

            try
            {
                message = DirectoryManager.Create(folderName, DirectoryType.User, IOOperationType.CreateDirectory);

                if (message == IOMessage.Success)
                {
                    fileName = GetFilePath(folderName, fileType);
                }
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700050;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }

            return message;
        }

        /// <summary>
        /// Builds the configured starting keyword, a new GUID and the enum name of fileType as the
        /// extension. The result is joined under SessionFolderPath and the folder's enum name. For
        /// IOFileType.HTML the name ends in a 36-character hyphenated GUID followed by ".HTML", so
        /// collisions with existing files are not expected.
        /// </summary>
        private static string GetFilePath(IOFolderName folderName, IOFileType fileType)
        {
            var fileName = IOSettings.FileStartingKeyword + Guid.NewGuid().ToString() + "." + fileType;
            fileName = Path.Combine(IOSettings.SessionFolderPath, folderName.ToString(), fileName);
            return fileName;
        }

        #endregion

        #region Create Files

        /// <summary>
        /// Writes bytes to a newly named file in the user folder. The out name is assigned only
        /// just before the write, so it is empty when the folder step fails or data is null, and it
        /// names a possibly incomplete file when the write itself throws.
        /// </summary>
        public static IOMessage Create(IOFolderName folderName, IOFileType fileType, byte[] data, out string fileName, IOOperationType enumOperationType = IOOperationType.CreateFile)
        {
            fileName = string.Empty;
            var message = IOMessage.None;

            try
            {
                message = DirectoryManager.Create(folderName, DirectoryType.User, IOOperationType.CreateDirectory);

                if (message == IOMessage.Success)
                {
                    // Only null is rejected here; an empty array passes and produces a zero-length
                    // file.
                    if (data != null)
                    {
                        fileName = GetFilePath(folderName, fileType);
                        File.WriteAllBytes(fileName, data);
                    }
                    else
                    {
                        message = IOMessage.InvalidData;
                    }
                }
            }
            catch (DirectoryNotFoundException directoryException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = directoryException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700060;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.DirectoryNotFound;
            }
            catch (UnauthorizedAccessException unAuthorizedException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = unAuthorizedException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700061;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.UnauthorizedAccess;
            }
            catch (IOException ioException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = ioException;
                // The target name is attached to the error event so the failing path appears in
                // monitoring. It may still be empty if the exception happened before the name was
                // built.
                appError.CustomNotes = fileName;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700063;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                // A full disk is told apart from other IO failures only by this text inside the
                // exception message, and any IOException whose message lacks it becomes Exception.
                if (ioException.Message.Contains("There is not enough space on the disk"))
                    message = IOMessage.DiskDoesNotHaveEnoughSpace;
                else
                {
                    message = IOMessage.Exception;
                }
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.CustomNotes = fileName;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700062;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }

            if (IOUtility.IsMessageRequired(enumOperationType, message))
                IOUtility.ShowErrorMessage(message, fileName);

            return message;
        }

        /// <summary>
        /// Writes bytes to a caller-chosen path, replacing any existing file. It checks its inputs,
        /// then write permission on the containing folder, then the file itself with the write
        /// check. The early returns skip the display at the end; a validation failure there has
        /// already been shown by IsValid.
        /// </summary>
        public static IOMessage Create(string filePath, byte[] data, IOOperationType enumOperationType = IOOperationType.CreateFile)
        {
            IOMessage message = IOMessage.None;

            try
            {
                // A null or empty path and null data both give EmptyInput, and neither reaches the
                // file system.
                if (string.IsNullOrEmpty(filePath))
                {
                    message = IOMessage.EmptyInput;
                    if (IOUtility.IsMessageRequired(enumOperationType, message))
                        IOUtility.ShowErrorMessage(message, filePath);
                    return message;
                }
                else if (data == null)
                {
                    message = IOMessage.EmptyInput;
                    if (IOUtility.IsMessageRequired(enumOperationType, message))
                        IOUtility.ShowErrorMessage(message, string.Empty);
                    return message;
                }

                var file = new FileInfo(filePath);
                // FileInfo resolves a relative path against the current directory, so
                // DirectoryName is the folder the write will really go to. A path with invalid
                // characters throws here and ends in the general catch as Exception.
                message = DirectoryManager.IsValid(file.DirectoryName, IOOperationType.AllDirectoryOperations, FileSystemRights.Write);

                if (message == IOMessage.Success)
                {
                    var validateMessage = IsValid(filePath, enumOperationType, true);
                    // FileNotFound is accepted because this overload also creates new files. For
                    // example, an existing read-only target returns ReadOnlyAccess here, and the
                    // file is left unwritten.
                    if (validateMessage != IOMessage.Success && validateMessage != IOMessage.FileNotFound) return validateMessage;

                    // WriteAllBytes creates the file or truncates and replaces an existing one, so
                    // earlier contents are not kept.
                    File.WriteAllBytes(filePath, data);
                }
            }
            catch (UnauthorizedAccessException unAuthorizedException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = unAuthorizedException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700092;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.UnauthorizedAccess;
            }
            catch (DirectoryNotFoundException directoryException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = directoryException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700100;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.DirectoryNotFound;
            }
            catch (IOException ioException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = ioException;
                appError.CustomNotes = filePath;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700102;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                if (ioException.Message.Contains("There is not enough space on the disk"))
                    message = IOMessage.DiskDoesNotHaveEnoughSpace;
                else
                {
                    message = IOMessage.Exception;
                }
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700101;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }

            if (IOUtility.IsMessageRequired(enumOperationType, message))
                IOUtility.ShowErrorMessage(message, filePath);

            return message;
        }

        /// <summary>
        /// Writes text to a caller-chosen path with the same checks as the byte overload, replacing
        /// any existing file. This overload never shows a message for a failed write: only the
        /// early returns and the IsValid call display anything. An UnauthorizedAccessException has
        /// no separate catch and comes back as Exception.
        /// </summary>
        public static IOMessage Create(string filePath, string data, IOOperationType enumOperationType = IOOperationType.CreateFile)
        {
            IOMessage message = IOMessage.None;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    message = IOMessage.EmptyInput;
                    if (IOUtility.IsMessageRequired(enumOperationType, message))
                        IOUtility.ShowErrorMessage(message, filePath);
                    return message;
                }
                else if (data == null)
                {
                    message = IOMessage.EmptyInput;
                    if (IOUtility.IsMessageRequired(enumOperationType, message))
                        IOUtility.ShowErrorMessage(message, filePath);
                    return message;
                }

                var file = new FileInfo(filePath);
                message = DirectoryManager.IsValid(file.DirectoryName, IOOperationType.AllDirectoryOperations, FileSystemRights.Write);

                if (message == IOMessage.Success)
                {
                    var validateMessage = IsValid(filePath, enumOperationType, true);
                    if (validateMessage != IOMessage.Success && validateMessage != IOMessage.FileNotFound) return validateMessage;

                    // The false argument truncates an existing file instead of appending.
                    // StreamWriter uses its default UTF-8 encoding here.
                    using (var writer = new StreamWriter(filePath, false))
                    {
                        writer.Write(data);
                    }
                }
            }
            catch (DirectoryNotFoundException directoryException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = directoryException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700100;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.DirectoryNotFound;
            }
            catch (IOException ioException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = ioException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700102;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                if (ioException.Message.Contains("There is not enough space on the disk"))
                    message = IOMessage.DiskDoesNotHaveEnoughSpace;
                else
                    message = IOMessage.Exception;
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700101;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }

            return message;
        }

        /// <summary>
        /// Writes text into a newly named file in the user folder. It neither checks data nor shows
        /// any message. A null string writes nothing, so null data leaves an empty file and still
        /// returns Success. An UnauthorizedAccessException has no separate catch and comes back as
        /// Exception.
        /// </summary>
        public static IOMessage Create(IOFolderName folderName, IOFileType fileType, string data, out string fileName)
        {
            fileName = string.Empty;
            var message = IOMessage.None;

            try
            {
                message = DirectoryManager.Create(folderName, DirectoryType.User, IOOperationType.CreateDirectory);
                if (message == IOMessage.Success)
                {
                    fileName = GetFilePath(folderName, fileType);
                    // The new name comes from a fresh GUID, so the truncate flag has no existing
                    // content to replace in practice.
                    using (var writer = new StreamWriter(fileName, false))
                    {
                        writer.Write(data);
                    }
                }
            }
            catch (DirectoryNotFoundException directoryException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = directoryException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700070;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.DirectoryNotFound;
            }
            catch (IOException ioException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = ioException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700072;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                if (ioException.Message.Contains("There is not enough space on the disk"))
                    message = IOMessage.DiskDoesNotHaveEnoughSpace;
                else
                    message = IOMessage.Exception;
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700071;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }

            return message;
        }

        #endregion

        #region Append File

        /// <summary>
        /// Adds data as one line at the end of a file, creating the file when it does not exist.
        /// Results other than Success and FileNotFound return unchanged with no write. Null data
        /// writes an empty line, so a newline is still added.
        /// </summary>
        public static IOMessage AppendText(string fileName, string data, IOOperationType enumOperationType = IOOperationType.AppendFile)
        {
            StreamWriter streamWriter = null;
            IOMessage message = IOMessage.None;
            try
            {
                // Validated silently for writing, so read-only or locked files are left untouched;
                // the result is shown once, below.
                message = IsValid(fileName, IOOperationType.None, true);

                if(message == IOMessage.Success)
                {
                    streamWriter = File.AppendText(fileName);
                    // WriteLine puts a line break after the data, so each call leaves the file
                    // ending in a newline.
                    streamWriter.WriteLine(data != null ? data : string.Empty);
                }
                else if(message == IOMessage.FileNotFound)
                {
                    // CreateText needs the parent folder to exist; a missing folder throws and is
                    // caught below as DirectoryNotFound.
                    streamWriter = File.CreateText(fileName);
                    streamWriter.WriteLine(data != null ? data : string.Empty);
                    // FileNotFound is overwritten with Success here, so callers cannot tell a new
                    // file from an appended one.
                    message = IOMessage.Success;
                }               
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = fileNotFoundException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700083;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);
                
                message = IOMessage.FileNotFound;
            }
            catch (DirectoryNotFoundException directoryException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = directoryException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700082;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);
                
                message = IOMessage.DirectoryNotFound;
            }
            catch (UnauthorizedAccessException unAuthorizedException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = unAuthorizedException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700081;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);
                
                message = IOMessage.UnauthorizedAccess;
            }
            catch (IOException ioException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = ioException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700084;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                if (ioException.Message.Contains("There is not enough space on the disk"))
                    message = IOMessage.DiskDoesNotHaveEnoughSpace;
                else
                    message = IOMessage.Exception;
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700080;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }
            finally
            {
                // The writer is closed in finally so the file handle is released, and buffered
                // text flushed, even when writing throws.
                if (streamWriter != null)
                    streamWriter.Close();
            }

            if (IOUtility.IsMessageRequired(enumOperationType, message))
                IOUtility.ShowErrorMessage(message, fileName);

            return message;
        }

        #endregion
       
       #region Move / Copy Files

        /// <summary>
        /// Moves source to target and returns the outcome. The given operation type validates the
        /// source; the default CreateFile is a write type, so a read-only or locked source stops
        /// the move. Validation failures are shown by IsValid, and later results are shown with the
        /// target path.
        /// </summary>
        public static IOMessage Move(string source, string target, IOOperationType enumOperationType = IOOperationType.CreateFile)
        {
            IOMessage message = IOMessage.None;
            string path = source;
            message = IsValid(source, enumOperationType);

            if (message == IOMessage.Success)
            {
                // Any message shown after this point names the target, because all later failures
                // concern the destination.
                path = target;

                try
                {
                    // An existing, unlocked target other than the source is deleted first, because
                    // File.Move fails when the destination already exists. The silent check avoids a
                    // message when the target is simply missing.
                    if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase) && IsValid(target, IOOperationType.None) == IOMessage.Success) Delete(target, IOOperationType.DeleteFile);

                    var file = new FileInfo(target);
                    // Moving needs write access to the target's folder. Any other result from
                    // DirectoryManager.IsValid is returned, and the source stays where it is.
                    message = DirectoryManager.IsValid(file.DirectoryName, IOOperationType.AllDirectoryOperations, FileSystemRights.Write);

                    if (message == IOMessage.Success) File.Move(source, target);
                }
                catch (DirectoryNotFoundException directoryException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = directoryException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700202;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.DirectoryNotFound;
                }
                catch (UnauthorizedAccessException unAuthorizedException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = unAuthorizedException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700201;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.UnauthorizedAccess;
                }
                catch (IOException ioException)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = ioException;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700203;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    if (ioException.Message.Contains("There is not enough space on the disk"))
                        message = IOMessage.DiskDoesNotHaveEnoughSpace;
                    else
                        message = IOMessage.Exception;
                }
                catch (Exception exception)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = exception;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700200;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.Exception;
                }

                if (IOUtility.IsMessageRequired(enumOperationType, message))
                    IOUtility.ShowErrorMessage(message, path);
            }

            return message;
        }

        /// <summary>
        /// Copies source to target after a read check on the source, a check on the target's folder
        /// and a write check on the target. FileNotFound on the target is accepted as a new file.
        /// Copy shows nothing itself; only the IsValid calls may display messages.
        /// </summary>
        public static IOMessage Copy(string source, string target, bool overwriteIfExists, IOOperationType enumOperationType = IOOperationType.CreateFile)
        {
            IOMessage message = IOMessage.None;

            try
            {
                // ReadFile is not a write type, so the source only needs read rights and no
                // read-write lock; a file that others have open for reading can still be copied.
                message = IsValid(source, IOOperationType.ReadFile);

                if (message == IOMessage.Success)
                {
                    var file = new FileInfo(target);
                    message = DirectoryManager.IsValid(file.DirectoryName);

                    if (message == IOMessage.Success)
                    {
                        var validateMessage = IsValid(target, enumOperationType, true);
                        // An existing read-only, locked or denied target returns here before
                        // File.Copy runs. An existing, writable target passes, and then
                        // overwriteIfExists decides.
                        if (validateMessage != IOMessage.Success && validateMessage != IOMessage.FileNotFound) return validateMessage;

                        // When the target exists and overwriteIfExists is false, File.Copy throws
                        // an IOException, which the IOException catch below turns into Exception.
                        File.Copy(source, target, overwriteIfExists);
                    }
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = fileNotFoundException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700090;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.FileNotFound;
            }
            catch (DirectoryNotFoundException directoryException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = directoryException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700091;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.DirectoryNotFound;
            }
            catch (UnauthorizedAccessException unAuthorizedException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = unAuthorizedException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700092;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.UnauthorizedAccess;
            }
            catch (IOException ioException)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = ioException;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700094;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                if (ioException.Message.Contains("There is not enough space on the disk"))
                    message = IOMessage.DiskDoesNotHaveEnoughSpace;
                else
                    message = IOMessage.Exception;
            }
            catch (Exception exception)
            {
                CErrorEvent appError = new CErrorEvent();
                appError.Exception = exception;
                appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                appError.ErrorId = 700093;
                appError.ErrorType = ErrorTypes.None;
                appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                AppMonitor.PublishError(appError);

                message = IOMessage.Exception;
            }
            return message;
        }

        #endregion

        /// <summary>
        /// Conversion helpers for streams, byte arrays, XSL output and file type names. Each method
        /// returns null, None or an IOMessage instead of throwing.
        /// </summary>
        public class Convertion
        {
            #region Streams

            /// <summary>
            /// Copies the whole stream into a new byte array, or returns null for a null stream or
            /// any failure. The stream is rewound to position 0 first, so content before the
            /// current position is included. A stream that cannot seek throws there and yields
            /// null. The caller keeps ownership of the stream.
            /// </summary>
            public static byte[] StreamIntoByteArray(Stream stream)
            {
                byte[] content = null;

                if (stream != null)
                {
                    try
                    {
                        // Setting Position moves the caller's stream, and after the copy it is
                        // left at its end.
                        stream.Position = 0;
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            stream.CopyTo(memoryStream);
                            content = memoryStream.ToArray();
                        }
                    }
                    catch (Exception exception)
                    {
                        CErrorEvent appError = new CErrorEvent();
                        appError.Exception = exception;
                        appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                        appError.ErrorId = 700100;
                        appError.ErrorType = ErrorTypes.None;
                        appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                        AppMonitor.PublishError(appError);
                    }
                }

                return content;
            }

            /// <summary>
            /// Wraps the array in a MemoryStream, or returns null for null input.
            /// MemoryStream(byte[]) uses the given array as its buffer without copying, so later
            /// changes to the array show through the stream, and the stream cannot grow beyond the
            /// array's length.
            /// </summary>
            public static Stream ByteArrayIntoStream(byte[] content)
            {
                Stream stream = null;

                if (content != null)
                {
                    try
                    {
                        stream = new MemoryStream(content);
                    }
                    catch (Exception exception)
                    {
                        CErrorEvent appError = new CErrorEvent();
                        appError.Exception = exception;
                        appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                        appError.ErrorId = 700110;
                        appError.ErrorType = ErrorTypes.None;
                        appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                        AppMonitor.PublishError(appError);
                    }
                }

                return stream;
            }
            #endregion

            #region Xml <==> HTML

            /// <summary>
            /// Applies the XSL file to the XML file and writes the result to a newly named HTML
            /// file in the user folder. Success comes back only when every step finishes. If
            /// GenerateFile fails, None comes back rather than its message. If the stylesheet
            /// cannot be opened, None comes back while outHtmlFileName still holds the generated,
            /// unwritten path.
            /// </summary>
            public static IOMessage XmlIntoHTML(string xslFile, string xmlFile, IOFolderName folderName, out string outHtmlFileName)
            {
                IOMessage message = IOMessage.None;
                outHtmlFileName = string.Empty;

                try
                {
                    var generateMessage = FileManager.GenerateFile(folderName, IOFileType.HTML, out outHtmlFileName);

                    if (generateMessage == IOMessage.Success)
                    {
                        XslTransform myXslTransform = new XslTransform();
                        // ReadXML validates the stylesheet path and may show its own message for a
                        // missing or locked file; a null reader then skips the transform.
                        using (XmlReader styleSheetReader = FileManager.ReadXML(xslFile))
                        {
                            if (styleSheetReader != null)
                            {
                                // The XmlUrlResolver given to Load is what resolves xsl:import and
                                // xsl:include references in the stylesheet.
                                myXslTransform.Load(styleSheetReader, new XmlUrlResolver());

                                // DTDs in the input document are parsed, but with no resolver no
                                // external DTD or entity file is fetched.
                                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                                XPathDocument inputDocument;
                                // The input file is opened without going through IsValid, so a
                                // missing or locked input throws here and ends as Exception.
                                // FileShare.Read makes the open fail if another process is writing
                                // to it.
                                using (var inputStream = new FileStream(xmlFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                                using (XmlReader inputReader = XmlReader.Create(inputStream, readerSettings))
                                {
                                    // XPathDocument loads the whole input into memory, which lets
                                    // the input file be closed before the transform begins.
                                    inputDocument = new XPathDocument(inputReader);
                                }

                                // FileMode.Create creates the output file or truncates an existing
                                // one.
                                using (var outputStream = new FileStream(outHtmlFileName, FileMode.Create, FileAccess.Write))
                                {
                                    // No stylesheet arguments are passed, and the resolver serves
                                    // any document() calls the stylesheet makes while
                                    // transforming.
                                    myXslTransform.Transform(inputDocument, null, outputStream, new XmlUrlResolver());
                                }
                                message = IOMessage.Success;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    CErrorEvent appError = new CErrorEvent();
                    appError.Exception = exception;
                    appError.ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
                    appError.ErrorId = 700000;
                    appError.ErrorType = ErrorTypes.None;
                    appError.MethodInfo = MethodInfo.GetCurrentMethod().Name;

                    AppMonitor.PublishError(appError);

                    message = IOMessage.Exception;
                }

                return message;
            }

            /// <summary>
            /// Parses a file type name without regard to case, so "html" gives IOFileType.HTML. A
            /// null, empty or unknown name gives IOFileType.None. Enum.Parse also accepts a numeric
            /// string, so "3" gives the value 3 cast to IOFileType whether or not a member has that
            /// value.
            /// </summary>
            public static IOFileType StringToEnum(string type)
            {
                IOFileType enumValue = IOFileType.None;
                try
                {
                    enumValue = (IOFileType)Enum.Parse(typeof(IOFileType), type, true);
                }
                catch (Exception)
                {
                }
                return enumValue;
            }

            #endregion
        }
    }
}
