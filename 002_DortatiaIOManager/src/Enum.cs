using System;

namespace Dortatia.IOManager
{
    #region enumIOFolderName

    /// <summary>
    /// File directories enum for Dortatia.
    /// </summary>
    public enum IOFolderName
    {
        /// <summary>
        /// Inbox attachments.
        /// </summary>
        INBOX_ATTACHMENTS,

        /// <summary>
        /// Outbox
        /// </summary>
        OUTBOX_ATTACHMENTS,

        /// <summary>
        /// Provider
        /// </summary>
        PROVIDER,

        /// <summary>
        /// Patient
        /// </summary>
        PATIENT,

        /// <summary>
        /// gp2gp
        /// </summary>
        GP2GP,

        /// <summary>
        /// Addins
        /// </summary>
        ADDINS,

        /// <summary>
        /// Scannned Documents
        /// </summary>
        SCANNED_DOCUMENTS,

        /// <summary>
        /// Accident
        /// </summary>
        ACCIDENT,

        /// <summary>
        /// Consultation
        /// </summary>
        CONSULTATION,

        /// <summary>
        /// Audit Log
        /// </summary>
        AUDITLOG,

        /// <summary>
        /// TempDirectionName
        /// </summary>
        TEMPDOCS,

        /// <summary>
        /// UserBookmarks
        /// </summary>
        USER_BOOKMARKS,

        /// <summary>
        /// StatementDetails
        /// </summary>
        StatementDetails,

        /// <summary>
        /// SCANNED_DOCUMENTS_Temp
        /// </summary>
        SCANNED_DOCUMENTS_Temp
    }

    #endregion

    #region enumIOFileType

    /// <summary>
    /// IO File Type
    /// </summary>
    public enum IOFileType
    {
        /// <summary>
        /// PDF
        /// </summary>
        PDF,

        /// <summary>
        /// XML
        /// </summary>
        XML,

        /// <summary>
        /// TIF
        /// </summary>
        TIF,

        /// <summary>
        /// RTF
        /// </summary>
        RTF,

        /// <summary>
        /// HTML
        /// </summary>
        HTML,

        /// <summary>
        /// HL7
        /// </summary>
        HL7,

        /// <summary>
        /// JPEG
        /// </summary>
        JPEG,

        /// <summary>
        /// LOG
        /// </summary>
        LOG,

        /// <summary>
        /// DOC
        /// </summary>
        DOC,

        /// <summary>
        /// TXT
        /// </summary>
        TXT,

        /// <summary>
        /// JPG
        /// </summary>
        JPG,

        /// <summary>
        /// DOCX
        /// </summary>
        DOCX,

        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// XSL
        /// </summary>
        XSL
    }

    #endregion

    #region enumDirectoryType

    /// <summary>
    /// Diredtory Types.
    /// </summary>
    public enum DirectoryType
    {
        /// <summary>
        /// User
        /// </summary>
        User,

        /// <summary>
        /// Application
        /// </summary>
        Application,

        /// <summary>
        /// None
        /// </summary>
        None
    }

    #endregion

    /// <summary>
    /// Enum for IOMessage used in this Dll.
    /// </summary>
    public enum IOMessage
    {
        /// <summary>
        /// Values are explicit and not in declaration order. Keep each number fixed and pick unused
        /// ones, such as 9 or 16, for new members.
        /// </summary>
        Success = 0,
        FileNotFound = 1,
        EmptyInput = 2,
        DenyToWrite = 3,
        /// <summary>
        /// Exception has no text constant and no case in ShowErrorMessage, yet IsMessageRequired
        /// reports it for every operation.
        /// </summary>
        Exception = 4,
        FileInUse = 5,
        DirectoryInUse = 6,
        DenyToDeleteDirectories = 7,
        DenyToCreateDirectories = 11,
        DirectoryNotFound = 8,
        UnauthorizedAccess = 12,
        ReadOnlyAccess = 15,
        DiskDoesNotHaveEnoughSpace = 13,
        /// <summary>
        /// None and InvalidData are never displayed by ShowErrorMessage.
        /// </summary>
        None = 10,
        InvalidData = 14
    }

    /// <summary>
    /// Enum for IOOperationType used in this Dll.
    /// </summary>
    public enum IOOperationType
    {
        /// <summary>
        /// Values are implicit ordinals, so inserting a member renumbers everything after it.
        /// IsMessageRequired has no branch for None.
        /// </summary>
        CreateFile,
        CreateFileWithContent,
        DeleteFile,
        AppendFile,
        AllFileOperations,
        ReadFile,
        CreateDirectory,
        DeleteDirectory,
        AllDirectoryOperations,
        None
    }

}
