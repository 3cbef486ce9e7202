/*
 * Moves image files from the configured icon directory into the database as 24 by 24 GIF icons.
 * MigrateIconsToDB lists the directory through ReadFiles and filters the files by extension. It
 * loads each remaining file through FromFile and ConvertToImage, shrinks it to a thumbnail,
 * encodes it to bytes and hands the bytes to UploadIconToDB, optionally checking for an existing
 * key first. GlobalVariables.ImgDirectory is read when an IconReader is constructed, so it must be
 * set before then. Progress and failures go to the console and to GlobalVariables.logManager.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using IconFinder.DAL;
using System;
using IconFinder.Common;

namespace IconFinder.BAL
{
    public class IconReader
    {
        // To Upload Icons To DB
        UploadIconToDB objUpload = new UploadIconToDB();
        // Directory holding the icons to migrate
        DirectoryInfo objDirectory = new DirectoryInfo(GlobalVariables.ImgDirectory);
        /// <summary>
        /// Method to Read Files from Defined Directory
        /// </summary>
        /// <returns></returns>
        public System.IO.FileInfo[] ReadFiles()
        {
          
               //Read Icons From Glyph Directory
                System.IO.FileInfo[] FilesinDirectory = objDirectory.GetFiles();
           // GetFiles without a pattern returns the files at the top level of the directory only;
           // subfolders are not searched.
           return FilesinDirectory;
                
            
        }

        /// <summary>
        /// Convert Icons from Glyph library to specific image
        /// </summary>
        /// <returns></returns>
        public long ConvertToImage(string path, out Image outImage)
        {
            outImage = null;
            // The whole file is copied into a byte array and the image is built on a separate
            // MemoryStream, so the file handle is released when the using block ends while the
            // image keeps a stream of its own.
            FileStream objFilestream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);

            byte[] FileinBytes;
            using (objFilestream)
            {
                FileinBytes = new byte[objFilestream.Length];
                objFilestream.Read(FileinBytes, 0, FileinBytes.Length);
                outImage = Image.FromStream(new System.IO.MemoryStream(FileinBytes));
            }
            // The result is 0 in every case; failures surface as exceptions instead, for example
            // from a missing file or from Image.FromStream on bytes that are not an image.
            return 0;
        }





        /// <summary>
        /// Abort callback used while creating thumbnails
        /// </summary>
        /// <returns></returns>
        private bool ThumbnailCallback()
        {

            // GetThumbnailImage requires this delegate, and returning false means thumbnail
            // creation is never aborted.
            return false;
        }
        /// <summary>
        /// Method to convert Stream to Image
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Image FromFile(string fileName)
        {
            Image givenImage;
            // Any exception from ConvertToImage reaches the caller, and the status ConvertToImage
            // returns is not checked.
            ConvertToImage(fileName, out givenImage);
            return givenImage;
        }


        /// <summary>
        /// Main Method to Migrates to DB
        /// </summary>
        /// <param name="ConnectionString"></param>
        public void MigrateIconsToDB(string ConnectionString)
        {
            // Read Directory
            System.IO.FileInfo[] FilesinDirectory = ReadFiles();
            Image objImage;
            System.IO.MemoryStream stream;

            Image.GetThumbnailImageAbort myCallback;
            foreach (FileInfo objFile in FilesinDirectory)
            {

                // Only files whose extension is in this fixed list are processed, and the
                // comparison ignores case, so ICON.PNG counts. Other files are passed over without
                // any log entry.
                if (objFile.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || objFile.Extension.Equals(".png", StringComparison.OrdinalIgnoreCase) || objFile.Extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase) || objFile.Extension.Equals(".bmp", StringComparison.OrdinalIgnoreCase) || objFile.Extension.Equals(".ico", StringComparison.OrdinalIgnoreCase) || objFile.Extension.Equals(".tif", StringComparison.OrdinalIgnoreCase) || objFile.Extension.Equals(".gif", StringComparison.OrdinalIgnoreCase) || objFile.Extension.Equals(".bpg", StringComparison.OrdinalIgnoreCase))
                {
                    // An exception from loading, resizing, encoding or either database call is
                    // logged as an error and the loop moves on to the next file, so one bad file
                    // does not stop the run.
                    try
                    {
                        objImage = FromFile(objFile.FullName);
                        stream = new MemoryStream();
                        //Resize Icon to 24 * 24
                        myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                        // The using block disposes the full-size image once the thumbnail exists,
                        // and objImage then refers to the 24 by 24 copy. The size is fixed
                        // whatever the source aspect ratio, so a 48x32 image also becomes 24x24.
                        using (Image sourceImage = objImage)
                            objImage = sourceImage.GetThumbnailImage(24, 24, myCallback, IntPtr.Zero);
                        // Every icon is stored as GIF bytes, whatever its source format.
                        objImage.Save(stream, ImageFormat.Gif);
                        byte[] ImagetoBytes = stream.ToArray();
                        objImage.Dispose();
                        stream.Dispose();

                        //Insert into DB
                        //Logging
                        Console.WriteLine(string.Format("Processing {0}", objFile.Name));
                        GlobalVariables.logManager.LogMessage(string.Format("Processing {0}", objFile.Name), null);
                        //checking Duplicates
                        if (!Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsDuplicateRecordNeedToInsert"]))
                        {
                            // The key is the file name up to its first dot, so arrow.left.png is
                            // checked and stored as arrow. Files that differ only after the first
                            // dot therefore share one key.
                            if (!objUpload.CheckIsAlreadyExists(ConnectionString, objFile.Name.Split('.')[0]))
                                objUpload.InsertIconsToDB(ConnectionString, objFile.Name.Split('.')[0], ImagetoBytes);
                            else
                            {
                                Console.WriteLine(string.Format("{0}-Already Exists", objFile.Name));
                                GlobalVariables.logManager.LogMessage(string.Format("{0}-Already Exists", objFile.Name), null);
                            }
                        }
                        else
                            objUpload.InsertIconsToDB(ConnectionString, objFile.Name.Split('.')[0], ImagetoBytes);
                        //Logging
                        Console.WriteLine(string.Format("Processed {0}", objFile.Name));
                        GlobalVariables.logManager.LogMessage(string.Format("Processed {0}", objFile.Name), null);
                    }
                    catch (Exception ex)
                    {
                        //Logging
                        GlobalVariables.logManager.LogMessage("File Skipped(Error in Processing) :" + ex.Message, ex, Dortatia.Global.LogManager.LogType.Error);
                    }
                }
            }

        }




    }


}
