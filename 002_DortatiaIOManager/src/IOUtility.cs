/*
 * Decides whether an IO result is worth reporting for a given kind of operation, shows the
 * matching warning or error dialog, and checks Windows access rules for the current user.
 * ShowErrorMessage does no filtering of its own beyond its switch, while IsMessageRequired gives
 * the per-operation filter that decides whether a message should reach it. CheckPermission is
 * separate: it reads a FileSystemSecurity's rules and tests them against the current Windows
 * identity. The class keeps no state; every method works only on its arguments and the current
 * process identity.
 */
using System;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using Dortatia.AppMonitoringEngine;

namespace Dortatia.IOManager
{
    /// <summary>
    /// Summary description for IOUtility.
    /// </summary>
    internal static class IOUtility
    {
        /// <summary>
        /// To Show the Error Messages
        /// </summary>
        /// <param name="message"></param>
        /// <param name="path"></param>
        public static void ShowErrorMessage(IOMessage message, string path)
        {
            // Each handled message is shown in one of two ways: through UserErrorDialogManager
            // with a fixed error code and the path, or as a Warning MessageBox whose text is the
            // IOMessageConstants template with the path put in place of {0}. Messages with no
            // case, such as Exception, InvalidData and None, show nothing.
            switch (message)
            {
                case IOMessage.Success: break;
                // DenyToWrite, FileNotFound and DirectoryNotFound go to the shared error dialog by
                // code, so their IOMessageConstants templates are not used here.
                case IOMessage.DenyToWrite:
                    UserErrorDialogManager.LaunchErrorDialog("EN110001", path);
                    break;
                case IOMessage.EmptyInput:
                    MessageBox.Show(string.Format(IOMessageConstants.EmptyInput, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case IOMessage.FileInUse:
                    MessageBox.Show(string.Format(IOMessageConstants.FileInUse, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case IOMessage.FileNotFound:
                    UserErrorDialogManager.LaunchErrorDialog("EN130002", path);
                    break;
                case IOMessage.DirectoryNotFound:
                    UserErrorDialogManager.LaunchErrorDialog("EN130003", path);
                    break;
                case IOMessage.DenyToCreateDirectories:
                    MessageBox.Show(string.Format(IOMessageConstants.DenyToCreateDirectories, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case IOMessage.DenyToDeleteDirectories:
                    MessageBox.Show(string.Format(IOMessageConstants.DenyToDeleteDirectories, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case IOMessage.UnauthorizedAccess:
                    MessageBox.Show(string.Format(IOMessageConstants.UnauthorizedAccess, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case IOMessage.ReadOnlyAccess:
                    MessageBox.Show(string.Format(IOMessageConstants.ReadOnlyAccess, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case IOMessage.DirectoryInUse:
                    MessageBox.Show(string.Format(IOMessageConstants.DirectoryInUse, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case IOMessage.DiskDoesNotHaveEnoughSpace:
                    MessageBox.Show(string.Format(IOMessageConstants.DiskDoesNotHaveEnoughSpace, path), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;

            }
        }

        /// <summary>
        /// Validating if to show any message or not after trying to
        /// complete specified action.
        /// </summary>
        /// <param name="enumOperationType"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsMessageRequired(IOOperationType enumOperationType, IOMessage message)
        {
            // showMsg starts false, and each block below sets it only for its own operation kind;
            // a true result returns at once, so later blocks never override it. Example:
            // AppendFile with FileNotFound passes the first three blocks with false and returns
            // true in the AppendFile block, while DeleteFile with FileNotFound gets false in its
            // block and ends with false.
            bool showMsg = false;

            // FileNotFound is not in this list, so deleting a file that is already gone is not
            // reported.
            if (enumOperationType == IOOperationType.DeleteFile)
            {
                if (!(message == IOMessage.Exception ||
                    message == IOMessage.FileInUse ||
                    message == IOMessage.UnauthorizedAccess ||
                    message == IOMessage.DirectoryNotFound))
                {
                    showMsg = false;
                }
                else
                    showMsg = true;
            }

            if (showMsg)
                return true;

            if (enumOperationType == IOOperationType.CreateFile)
            {
                // CreateFile reports the same messages as DeleteFile, plus DenyToWrite.
                if (!(message == IOMessage.Exception ||
                    message == IOMessage.FileInUse ||
                    message == IOMessage.DenyToWrite ||
                    message == IOMessage.UnauthorizedAccess ||
                    message == IOMessage.DirectoryNotFound))
                {
                    showMsg = false;
                }
                else
                    showMsg = true;
            }

            if (showMsg)
                return true;


            // Both create operations report the create results and EmptyInput; for CreateFile this
            // block is reached only when the first one did not match, so it adds only EmptyInput.
            if (enumOperationType == IOOperationType.CreateFile || enumOperationType == IOOperationType.CreateFileWithContent)
            {
                if (!(message == IOMessage.Exception ||
                    message == IOMessage.FileInUse ||
                    message == IOMessage.DenyToWrite ||
                    message == IOMessage.UnauthorizedAccess ||
                    message == IOMessage.DirectoryNotFound ||
                    message == IOMessage.EmptyInput))
                {
                    showMsg = false;
                }
                else
                    showMsg = true;
            }

            if (showMsg)
                return true;

            // AppendFile is the only file kind here that reports FileNotFound.
            if (enumOperationType == IOOperationType.AppendFile)
            {
                if (!(message == IOMessage.Exception ||
                    message == IOMessage.FileNotFound ||
                    message == IOMessage.FileInUse ||
                    message == IOMessage.DenyToWrite ||
                    message == IOMessage.UnauthorizedAccess ||
                    message == IOMessage.DirectoryNotFound))
                {
                    showMsg = false;
                }
                else
                    showMsg = true;
            }

            if (showMsg)
                return true;



            if (enumOperationType == IOOperationType.ReadFile)
            {
                // Reads report only these three messages; FileNotFound and FileInUse return false
                // for ReadFile.
                if (!(message == IOMessage.Exception ||
                    message == IOMessage.UnauthorizedAccess ||
                    message == IOMessage.DirectoryNotFound))
                {
                    showMsg = false;
                }
                else
                    showMsg = true;
            }

            if (showMsg)
                return true;


            // CreateDirectory reports DenyToCreateDirectories but not DirectoryNotFound.
            if (enumOperationType == IOOperationType.CreateDirectory)
            {
                if (!(message == IOMessage.Exception ||
                    message == IOMessage.UnauthorizedAccess ||
                    message == IOMessage.DenyToCreateDirectories))
                {
                    showMsg = false;
                }
                else
                    showMsg = true;
            }

            if (showMsg)
                return true;


            // DirectoryInUse is reported only for DeleteDirectory and the All kinds.
            if (enumOperationType == IOOperationType.DeleteDirectory)
            {
                if (!(message == IOMessage.Exception ||
                    message == IOMessage.UnauthorizedAccess ||
                    message == IOMessage.DirectoryInUse ||
                    message == IOMessage.DenyToDeleteDirectories))
                {
                    showMsg = false;
                }
                else
                    showMsg = true;
            }

            if (showMsg)
                return true;

            // The "All" operation kinds show every message, including Success and None, which
            // ShowErrorMessage ignores. IOOperationType.None matches no block and always returns
            // false.
            if (enumOperationType == IOOperationType.AllDirectoryOperations ||
                enumOperationType == IOOperationType.AllFileOperations)
                showMsg = true;

            return showMsg;
        }

        /// <summary>
        /// CheckPermission
        /// </summary>
        /// <param name="security"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        internal static bool CheckPermission(FileSystemSecurity security,
            FileSystemRights permission)
        {
            // bRetVal records that a matching allow rule was seen; a matching deny ends the method
            // with false, whatever bRetVal holds.
            bool bRetVal = false;
            // Both explicit and inherited rules are read, and each identity is translated to an
            // NTAccount name where the system can do so.
            AuthorizationRuleCollection rules =
                security.GetAccessRules(true, true, typeof(NTAccount));
            WindowsPrincipal user =
                new WindowsPrincipal(WindowsIdentity.GetCurrent());

            // The rights test is a bitwise overlap, so a rule matches when it shares any bit with
            // the requested permission. For example, a rule that grants only WriteData matches a
            // request for Write, because Write includes WriteData. A deny for any identity the
            // user belongs to ends the scan with false, even if an allow came earlier.
            foreach (FileSystemAccessRule rule in rules)
            {
                // If the permission is not flagged in this ACE...
                if (0 == (rule.FileSystemRights & permission))
                    continue;

                // An identity that could not be translated to an account name keeps its SID string
                // form, which starts with S-1-, so it is tested as a SecurityIdentifier rather
                // than by name.
                if (rule.IdentityReference.Value.StartsWith("S-1-"))
                {
                    SecurityIdentifier sid = new SecurityIdentifier(rule.IdentityReference.Value);
                    if (!user.IsInRole(sid))
                        continue;
                }
                else
                {
                    // Tests by name whether the current user is that account or belongs to that
                    // group; rules for other identities are skipped.
                    if (!user.IsInRole(rule.IdentityReference.Value))
                        continue;
                }

                // If we've found a deny ACE, just return false.
                if (rule.AccessControlType == AccessControlType.Deny)
                    return false;

                // If we've found an allow ACE, just remember it, and 
                // continue checking for deny ACE. Deny ACE's take  
                // precedence over allow ACE's.
                if (rule.AccessControlType == AccessControlType.Allow)
                    bRetVal = true;
            }
            // If no rule matches the user and the permission, the result is false, so an empty
            // rule collection also gives false.
            return bRetVal;
        }
    }
}
