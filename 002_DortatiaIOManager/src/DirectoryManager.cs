/*
 * Creates, checks, moves and deletes folders under the application or session root paths from
 * IOSettings, and reports each outcome as an IOMessage value. Create, Move and Delete first check
 * the target through IsValid or Validate. Validate tests whether the folder exists, then calls
 * HasPermissionOnDir, which reads the folder's access control list and hands it to
 * IOUtility.CheckPermission. Exceptions caught in the main methods are published to AppMonitor as
 * CErrorEvent records and turned into IOMessage codes. IOUtility.IsMessageRequired, or Move's
 * showErrorMessage flag, decides whether ShowErrorMessage tells the user.
 * DeleteUserSessionDirectory reads FILEMANAGER configuration and then either deletes the whole
 * session folder or prunes it, keeping listed files and folders.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;
using Dortatia.AppMonitoring;
using Dortatia.BaseUtilities;
using IconFinder.DatabaseReader;
using System.Reflection;


namespace Dortatia.IOManager
{
    public class DirectoryManager
    {
          /// <summary>
          /// validate if a given directory is valid or Create a directory with a given name
          /// </summary>
          /// <param name="folderName"></param>
          /// <param name="directoryType"></param>
          public static IOMessage  Create( IOFolderName folderName, DirectoryType directoryType = DirectoryType.User, IOOperationType enumOperationType = IOOperationType.CreateDirectory)
          {
               // The resolved full path is thrown away here; callers that need it use the overload
               // with an out parameter.
               string directoryName;
               return  Create(folderName.ToString(), out directoryName, directoryType, enumOperationType);
          }

           /// <summary>
          /// validate if a given directory is valid or Create a directory with a given name
          /// </summary>
          /// <param name="folderName"></param>
          /// <param name="directoryType"></param>
          public static IOMessage  Create(IOFolderName folderName, out string outputDirectory, DirectoryType directoryType = DirectoryType.User, IOOperationType enumOperationType = IOOperationType.CreateDirectory)
          {
                // The called overload assigns outputDirectory again, since an out argument must be
                // set by the callee.
                outputDirectory = string.Empty;
                return Create(folderName.ToString(), out outputDirectory,  directoryType, enumOperationType);
          }

          /// <summary>
          /// Create directory with a given name
          /// </summary>
          /// <param name="folderName">specify directory name/ folder name</param>
          /// <param name="directoryType"></param>
          public static IOMessage  Create(string folderName, DirectoryType directoryType = DirectoryType.User, IOOperationType enumOperationType = IOOperationType.CreateDirectory)
          {
            string directoryName = string.Empty;
            // Calling ToString on a string returns it unchanged; a null folderName throws here,
            // outside the try block of the main overload.
            return Create(folderName.ToString(), out directoryName, directoryType, enumOperationType);
          }

          /// <summary>
          /// Create directory with a given name under the user session folder or the application folder
          /// </summary>
          /// <param name="folderName">specify directory name/ folder name</param>
          /// <param name="outputDirectory">full path of the directory</param>
          /// <param name="directoryType"></param>
          /// <param name="enumOperationType"></param>
          public static IOMessage Create(string folderName, out string outputDirectory, DirectoryType directoryType, IOOperationType enumOperationType)
          {
              IOMessage message = IOMessage.None;
              outputDirectory = string.Empty;
              try
              {
                  // DirectoryType.Application selects IOSettings.ApplicationFolderPath; every
                  // other value, including the default User, selects the session folder.
                  string rootFolderPath = directoryType == DirectoryType.Application ? IOSettings.ApplicationFolderPath : IOSettings.SessionFolderPath;
                  // Example: folderName "Logs" with DirectoryType.Application gives
                  // ApplicationFolderPath\Logs. If folderName is an absolute path, Path.Combine
                  // returns it alone and the root is ignored.
                  outputDirectory = Path.Combine(rootFolderPath, folderName);

                  // An existing folder is checked for the right to add to it; a missing one is created.
                  message = Validate(outputDirectory, FileSystemRights.AppendData);
                  // Only a missing folder is created; DenyToCreateDirectories, UnauthorizedAccess
                  // or Exception from Validate is returned as is. Directory.CreateDirectory also
                  // creates missing parent folders, so "Reports\Daily" creates both levels.
                  if (message == IOMessage.DirectoryNotFound)
                  {
                      Directory.CreateDirectory(outputDirectory);
                      message = IOMessage.Success;
                  }
              }
              catch (UnauthorizedAccessException unAuthorizedEx)
              {
                  // Publishing the error and mapping it to an IOMessage keeps the exception from
                  // reaching the caller; the other catch blocks in this class follow the same
                  // pattern.
                  CErrorEvent error = new CErrorEvent();
                  error.Exception = unAuthorizedEx;
                  error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                  error.ErrorId = 800021;
                  error.ErrorType = ErrorTypes.Error;
                  error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                  AppMonitor.PublishError(error);
                  message = IOMessage.UnauthorizedAccess;
              }
              catch (Exception ex)
              {
                  CErrorEvent error = new CErrorEvent();
                  error.Exception = ex;
                  error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                  error.ErrorId = 800022;
                  error.ErrorType = ErrorTypes.Error;
                  error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                  AppMonitor.PublishError(error);
                  message = IOMessage.Exception;
              }

              // The display check runs after the try and catch blocks, so successes and caught
              // failures both pass through IOUtility.IsMessageRequired with the operation type.
              if (IOUtility.IsMessageRequired(enumOperationType, message))
                  IOUtility.ShowErrorMessage(message, outputDirectory);
              return message;
          }

          /// <summary>
          /// Move a directory to a destination
          /// </summary>
          /// <param name="source"></param>
          /// <param name="destination"></param>
          /// <param name="showErrorMessage"></param>
          public static IOMessage Move(string source, string destination, bool showErrorMessage = false)
          {
              // Only the folder that will hold the destination is checked before moving. If that
              // check returns anything other than Success, no move is attempted and the IsValid
              // result is returned unchanged.
              IOMessage message = IOMessage.None;
              // directory is the path passed to ShowErrorMessage in the catch blocks; when a move
              // is tried it names the source folder. For a root destination, Path.GetDirectoryName
              // returns null, Directory.Exists(null) is false, and Move returns DirectoryNotFound
              // without moving.
              string directory = source;
              //Validate the parent folder of the destination
              message = IsValid(Path.GetDirectoryName(destination), IOOperationType.CreateDirectory, FileSystemRights.Write);

              // Directory.Move moves the whole folder tree. A missing source raises
              // DirectoryNotFoundException, and an existing destination raises an IOException,
              // which the general catch maps to IOMessage.Exception.
              try
              {
                  // Directory.Move runs only when the destination's parent folder passed IsValid
                  // with Write rights.
                  if (message == IOMessage.Success)
                      Directory.Move(source, destination);
                  else
                      directory = destination;
              }

              catch (System.IO.DirectoryNotFoundException dirNtfEx)
              {
                  CErrorEvent error = new CErrorEvent();
                  error.Exception = dirNtfEx;
                  error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                  error.ErrorId = 800120;
                  error.ErrorType = ErrorTypes.Error;
                  error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                  AppMonitor.PublishError(error);
                  message = IOMessage.DirectoryNotFound;
                  // Move decides on showing errors only from its own flag, not through
                  // IOUtility.IsMessageRequired; a failed destination check is shown or not by
                  // IsValid for the CreateDirectory operation.
                  if (showErrorMessage)
                    IOUtility.ShowErrorMessage(message, directory);
              }
            
              catch (UnauthorizedAccessException unAuthorizedEx)
              {
                  CErrorEvent error = new CErrorEvent();
                  error.Exception = unAuthorizedEx;
                  error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                  error.ErrorId = 800121;
                  error.ErrorType = ErrorTypes.Error;
                  error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                  AppMonitor.PublishError(error);
                  message = IOMessage.UnauthorizedAccess;
                  if (showErrorMessage)
                    IOUtility.ShowErrorMessage(message, directory);
              }
              catch (Exception ex)
              {
                  CErrorEvent error = new CErrorEvent();
                  error.Exception = ex;
                  error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                  error.ErrorId = 800122;
                  error.ErrorType = ErrorTypes.Error;
                  error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                  AppMonitor.PublishError(error);
                  message = IOMessage.Exception;
                  if (showErrorMessage)
                     IOUtility.ShowErrorMessage(message, directory);
              }
              return message;
          }

          /// <summary>
          /// Validate if a directory is valid
          /// </summary>
          /// <param name="pathName">directory path</param>
          /// <param name="enumOperationType">operation used to decide whether an error message is shown</param>
          /// <param name="fileSystemRights">filesystem rights to check</param>
          public static IOMessage IsValid(string pathName, IOOperationType enumOperationType = IOOperationType.AllDirectoryOperations, FileSystemRights fileSystemRights = FileSystemRights.Write)
          {
            IOMessage message = IOMessage.None;
            try
            {
              // Validate reports existence and rights; this wrapper adds the optional user message
              // and turns any escaping exception into IOMessage.Exception.
              message = Validate(pathName, fileSystemRights);

              if (IOUtility.IsMessageRequired(enumOperationType, message))
                IOUtility.ShowErrorMessage(message, pathName);
            }
            catch (Exception ex)
            {
              CErrorEvent error = new CErrorEvent();
              error.Exception = ex;
              error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
              error.ErrorId = 800010;
              error.ErrorType = ErrorTypes.Error;
              error.MethodInfo = MethodBase.GetCurrentMethod().Name;
              AppMonitor.PublishError(error);
              message = IOMessage.Exception;
            }
            return message;
          }

          /// <summary>
          /// This overload has no optional parameters, so a call with only a path binds here under
          /// C# overload resolution; it passes the same Write and AllDirectoryOperations defaults.
          /// </summary>
          public static IOMessage IsValid(string pathName)
          {
              return IsValid(pathName, IOOperationType.AllDirectoryOperations, FileSystemRights.Write);
          }

          /// <summary>
          /// This method deletes a directory
          /// </summary>
          /// <param name="folderName"></param>
          /// <param name="enumOperationType"></param>
          public static IOMessage Delete(IOFolderName folderName, IOOperationType enumOperationType = IOOperationType.DeleteDirectory)
          {
              // Unlike Create, which can target the application folder, this overload resolves
              // folderName only under the session folder.
              string folderPath = Path.Combine(IOSettings.SessionFolderPath, folderName.ToString());
              return Delete(folderPath, enumOperationType);
          }

          /// <summary>
          /// Deleting User session folder. Save folder option need to be set to DELETE. 
          /// </summary>
          public static IOMessage DeleteUserSessionDirectory()
          {
              // FILELIST and DIRECTORYLIST hold comma-separated names to keep when keepFiles is 1;
              // both stay empty if the configuration does not supply them.
              string FILELIST = string.Empty;
              string DIRECTORYLIST = string.Empty;
              IList<ConfigValues> configValues = null;


              // Only the first configuration entry's keys are read, and keys are compared after
              // upper-casing, so their case does not matter. A missing or non-numeric keep flag
              // leaves keepFiles at 0, because int.TryParse sets it to 0 on failure.
              ConfigClient.GetValues("FILEMANAGER", "NA", out configValues);
              int keepFiles = 0;
              if (configValues != null && configValues.Count > 0)
              {
                  foreach (ConfigKeys key in configValues[0].Keys)
                  {
                      switch (key.ConfigKey.ToUpper())
                      {
                          case "KEEP FILES ON CLOSE":
                              int.TryParse(key.ConfigValue, out keepFiles);
                              break;
                          case "FILELIST":
                              FILELIST = key.ConfigValue;
                              break;
                          case "DIRECTORYLIST":
                              DIRECTORYLIST = key.ConfigValue;
                              break;
                      }
                  }
              }

              //Delete temp folder
              Delete(Utility.ReportTempPath);

              // The report temp folder has already been deleted above, whatever keepFiles holds,
              // and that result is not used. Any value other than 1 deletes the whole session
              // folder through Delete(string).
              if (keepFiles == 1)
              {
                  // Pruning needs Modify rights on the session folder; if this check fails,
                  // nothing inside the folder is touched.
                  IOMessage message = IsValid(IOSettings.SessionFolderPath, IOOperationType.DeleteDirectory, FileSystemRights.Modify);
                  if (message == IOMessage.Success)
                  {
                      try
                      {
                          List<string> fileNameList = new List<string>();
                          List<string> directoryNameList = new List<string>();

                          // Names are upper-cased here, and file and folder names are upper-cased
                          // before lookup, so matching ignores case. Split keeps spaces, so
                          // "a.txt, b.log" stores " B.LOG" with its leading space.
                          if (!string.IsNullOrWhiteSpace(FILELIST))
                              fileNameList.AddRange(FILELIST.ToUpper().Split(','));

                          if (!string.IsNullOrWhiteSpace(DIRECTORYLIST))
                              directoryNameList.AddRange(DIRECTORYLIST.ToUpper().Split(','));

                          // Only subfolders of the session folder are visited; files lying
                          // directly in the session folder itself are left in place.
                          string[] innerFolderPaths = Directory.GetDirectories(IOSettings.SessionFolderPath);

                          foreach (string innerFolderPath in innerFolderPaths)
                          {
                              // Directory.GetFiles lists only files directly inside this
                              // subfolder, so listed names in deeper folders are not checked.
                              string[] filePaths = Directory.GetFiles(innerFolderPath);

                              bool isFileExist = false;

                              foreach (string filePath in filePaths)
                              {
                                  // Example with FILELIST "A.TXT": in a subfolder holding a.txt
                                  // and c.csv, c.csv is deleted and a.txt is kept, which sets
                                  // isFileExist.
                                  if (!fileNameList.Contains(Path.GetFileName(filePath).ToUpper()))
                                      message = FileManager.Delete(filePath, IOOperationType.None);
                                  else
                                      isFileExist = true;
                              }

                              // A subfolder is deleted, with everything under it, only if its name
                              // is not in DIRECTORYLIST and none of its direct files was kept; the
                              // subfolder in the example above survives because a.txt remains.
                              if (!directoryNameList.Contains(Path.GetFileName(innerFolderPath).ToUpper()) && !isFileExist)
                                  message = Delete(innerFolderPath, IOOperationType.None);
                          }

                      }
                      catch (System.IO.DirectoryNotFoundException dirNotEx)
                      {
                          CErrorEvent error = new CErrorEvent();
                          error.Exception = dirNotEx;
                          error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                          error.ErrorId = 800030;
                          error.ErrorType = ErrorTypes.Error;
                          error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                          AppMonitor.PublishError(error);
                          message = IOMessage.DirectoryNotFound;
                      }
                      catch (UnauthorizedAccessException authError)
                      {
                          CErrorEvent error = new CErrorEvent();
                          error.Exception = authError;
                          error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                          error.ErrorId = 800031;
                          error.ErrorType = ErrorTypes.Error;
                          error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                          AppMonitor.PublishError(error);
                          message = IOMessage.UnauthorizedAccess;
                      }
                      catch (IOException ex)
                      {
                          // A sharing violation is recognised from the exception's message text
                          // and reported as DirectoryInUse without publishing an error.
                          if (ex.Message.Contains("used by another process"))
                          {
                              message = IOMessage.DirectoryInUse;
                          }
                          else
                          {
                              CErrorEvent error = new CErrorEvent();
                              error.Exception = ex;
                              error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                              error.ErrorId = 800032;
                              error.ErrorType = ErrorTypes.Error;
                              error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                              AppMonitor.PublishError(error);
                              message = IOMessage.Exception;
                          }
                      }
                      catch (Exception ex)
                      {
                          CErrorEvent error = new CErrorEvent();
                          error.Exception = ex;
                          error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                          error.ErrorId = 800032;
                          error.ErrorType = ErrorTypes.Error;
                          error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                          AppMonitor.PublishError(error);
                          message = IOMessage.Exception;
                      }
                  }
                  return IOMessage.Success;
              }
              else
                  return Delete(IOSettings.SessionFolderPath);

          }

           /// <summary>
          /// This method deletes a directory
          /// </summary>
          /// <param name="directoryName"></param>
          /// <param name="enumOperationType"></param>
          public static IOMessage Delete(string directoryName, IOOperationType enumOperationType = IOOperationType.DeleteDirectory)
          {
                // Modify rights are required before deleting; any other result from IsValid, such
                // as DirectoryNotFound, is returned without trying the delete.
                IOMessage message = IsValid(directoryName, enumOperationType, FileSystemRights.Modify);
                if (message == IOMessage.Success)
                {
                    try
                    {
                          // The true argument removes all files and subfolders along with the
                          // folder itself.
                          Directory.Delete(directoryName, true);

                          // A folder that still exists after the call is reported as
                          // DirectoryInUse rather than Success.
                          if (Directory.Exists(directoryName))
                            message = IOMessage.DirectoryInUse;
                    }
                    catch (System.IO.DirectoryNotFoundException dirNotEx)
                    {
                        CErrorEvent error = new CErrorEvent();
                        error.Exception = dirNotEx;
                        error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                        error.ErrorId = 800030;
                        error.ErrorType = ErrorTypes.Error;
                        error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                        AppMonitor.PublishError(error);
                        message=  IOMessage.DirectoryNotFound;
                    }
                    catch (UnauthorizedAccessException authError)
                    {
                        CErrorEvent error = new CErrorEvent();
                        error.Exception = authError;
                        error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                        error.ErrorId = 800031;
                        error.ErrorType = ErrorTypes.Error;
                        error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                        AppMonitor.PublishError(error);
                        message =  IOMessage.UnauthorizedAccess;
                    }
                     catch (IOException ex)
                    {
                        if (ex.Message.Contains("used by another process"))
                        {
                            message = IOMessage.DirectoryInUse;
                        }
                        else
                        {
                            CErrorEvent error = new CErrorEvent();
                            error.Exception = ex;
                            error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                            error.ErrorId = 800032;
                            error.ErrorType = ErrorTypes.Error;
                            error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                            AppMonitor.PublishError(error);
                            message = IOMessage.Exception;
                        }
                    }
                    catch (Exception ex)
                    {
                        CErrorEvent error = new CErrorEvent();
                        error.Exception = ex;
                        error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                        error.ErrorId = 800032;
                        error.ErrorType = ErrorTypes.Error;
                        error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                        AppMonitor.PublishError(error);
                        message=   IOMessage.Exception;
                    
                    }
                }
                  return message;
          }
          
          /// <summary>
          /// Validate directory existance and permission
          /// </summary>
          /// <param name="directoryName">directory path</param>
          /// <param name="permission">filesystem rights</param>
          internal static IOMessage Validate(string directoryName, FileSystemRights permission)
          {
              IOMessage result = IOMessage.None;

              // A missing folder is reported as DirectoryNotFound without any rights check; Create
              // relies on exactly this value to decide to create the folder.
              if (Directory.Exists(directoryName))
              {
                  bool haspermission = false;
                  try
                  {
                      // HasPermissionOnDir catches its own exceptions and returns false, so a
                      // failure to read the access rules shows up here as missing permission.
                      haspermission = HasPermissionOnDir(directoryName, permission);
                  }
                  catch (UnauthorizedAccessException ex)
                  {
                      CErrorEvent error = new CErrorEvent();
                      error.Exception = ex;
                      error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                      error.ErrorId = 800040;
                      error.ErrorType = ErrorTypes.Error;
                      error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                      AppMonitor.PublishError(error);
                  }
                  catch (Exception ex)
                  {
                      CErrorEvent error = new CErrorEvent();
                      error.Exception = ex;
                      error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                      error.ErrorId = 800041;
                      error.ErrorType = ErrorTypes.Error;
                      error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                      AppMonitor.PublishError(error);
                      result = IOMessage.Exception;
                  }

                  // The denial code depends on the requested right: AppendData, as Create uses,
                  // gives DenyToCreateDirectories; DeleteSubdirectoriesAndFiles gives
                  // DenyToDeleteDirectories; Write, Modify and any other right give
                  // UnauthorizedAccess.
                  if (haspermission)
                      result = IOMessage.Success;
                  else
                  {
                      if (permission == FileSystemRights.AppendData)
                          result = IOMessage.DenyToCreateDirectories;
                      else if (permission == FileSystemRights.DeleteSubdirectoriesAndFiles)
                          result = IOMessage.DenyToDeleteDirectories;
                      else
                          result = IOMessage.UnauthorizedAccess;
                  }
              }
              else
              {
                  result = IOMessage.DirectoryNotFound;
              }

              return result;
          }

          /// <summary>
          /// Check Directory Permission
          /// </summary>
          /// <param name="path"></param>
          /// <param name="permission"></param>
          private static bool HasPermissionOnDir(string path, FileSystemRights permission)
          {
              bool granted = false;
              try
              {
                  // Directory.GetAccessControl reads the folder's access control list;
                  // IOUtility.CheckPermission decides from it whether the requested right is
                  // granted.
                  DirectorySecurity dirSecurity = Directory.GetAccessControl(path);
                  if (dirSecurity == null)
                      return false;

                  granted = IOUtility.CheckPermission(dirSecurity, permission);
              }
              catch (Exception ex)
              {
                  // Any failure is published and leaves granted false, so callers see a lack of
                  // permission rather than an exception.
                  CErrorEvent error = new CErrorEvent();
                  error.Exception = ex;
                  error.ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;
                  error.ErrorId = 700030;
                  error.ErrorType = ErrorTypes.Error;
                  error.MethodInfo = MethodBase.GetCurrentMethod().Name;
                  AppMonitor.PublishError(error);
              }
              return granted;

          }
    }
}
