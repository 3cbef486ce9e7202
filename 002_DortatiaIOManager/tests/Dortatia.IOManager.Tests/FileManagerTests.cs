/*
 * Checks FileManager's create, read, delete, move, copy and conversion calls on a host where
 * File.GetAccessControl throws. Missing files give FileNotFound or empty reads. An existing file's
 * rights check ends in IOMessage.Exception, which the read and delete calls either return or turn
 * into an empty result. SessionFolderTest clears the file manager folders before each test, so
 * each folder created here is new.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Dortatia.IOManager.Tests
{
    public class FileManagerTests : SessionFolderTest
    {
        [Fact]
        public void Create_WritesNewFilesInTheSessionFolder()
        {
            string fileName;
            // The generated name sits in the folder named after the IOFolderName, starts with
            // Evolution_ and ends with the file type in upper case. The bytes are written as
            // given.
            Assert.Equal(IOMessage.Success, FileManager.Create(IOFolderName.INBOX_ATTACHMENTS, IOFileType.PDF, new byte[] { 1, 2, 3 }, out fileName, IOOperationType.None));
            Assert.StartsWith(Path.Combine(IOSettings.SessionFolderPath, "INBOX_ATTACHMENTS", "Evolution_"), fileName);
            Assert.EndsWith(".PDF", fileName);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(fileName));

            // The string overload writes the text as it is, with no added newline.
            Assert.Equal(IOMessage.Success, FileManager.Create(IOFolderName.OUTBOX_ATTACHMENTS, IOFileType.TXT, "text", out fileName));
            Assert.Equal("text", File.ReadAllText(fileName));

            // GenerateFile only reserves a name: it creates the folder but not the file.
            Assert.Equal(IOMessage.Success, FileManager.GenerateFile(IOFolderName.PROVIDER, IOFileType.XML, out fileName));
            Assert.EndsWith(".XML", fileName);
            Assert.True(Directory.Exists(Path.GetDirectoryName(fileName)));
            Assert.False(File.Exists(fileName));
        }

        [Fact]
        public void Create_RejectsMissingInput()
        {
            string fileName;
            // Null content gives InvalidData and sets the out name to an empty string, not null.
            Assert.Equal(IOMessage.InvalidData, FileManager.Create(IOFolderName.CONSULTATION, IOFileType.PDF, null, out fileName, IOOperationType.None));
            Assert.Equal(string.Empty, fileName);
            // The path overloads return EmptyInput for an empty or null path and for null content.
            Assert.Equal(IOMessage.EmptyInput, FileManager.Create("", new byte[1], IOOperationType.None));
            Assert.Equal(IOMessage.EmptyInput, FileManager.Create(Path.Combine(Path.GetTempPath(), "unused.txt"), (byte[])null, IOOperationType.None));
            Assert.Equal(IOMessage.EmptyInput, FileManager.Create(null, "text", IOOperationType.None));
        }

        [Fact]
        public void Reads_OfMissingFilesGiveNothing()
        {
            string missing = Path.Combine(IOSettings.SessionFolderPath, "missing.txt");
            Assert.Equal(IOMessage.FileNotFound, FileManager.IsValid(missing, IOOperationType.None));
            // A null path also gives FileNotFound when the last flag is true.
            Assert.Equal(IOMessage.FileNotFound, FileManager.IsValid(null, IOOperationType.None, true));
            // Reads of a missing file give empty text, or null for bytes and XML, instead of
            // throwing.
            Assert.Equal(string.Empty, FileManager.ReadAllText(missing));
            Assert.Null(FileManager.ReadByte(missing));
            Assert.Null(FileManager.ReadXML(missing));
        }

        [Fact]
        public void Validation_OfExistingFileEndsInExceptionOnThisHost()
        {
            // Mono throws PlatformNotSupportedException from File.GetAccessControl.
            string file = Path.GetTempFileName();
            // Both IsValid overloads catch the exception and return IOMessage.Exception.
            Assert.Equal(IOMessage.Exception, FileManager.IsValid(file, IOOperationType.None));
            Assert.Equal(IOMessage.Exception, FileManager.IsValid(file));
            // ReadAllText turns that exception into empty text, and Delete returns Exception and
            // leaves the file in place.
            Assert.Equal(string.Empty, FileManager.ReadAllText(file, IOOperationType.None));
            Assert.Equal(IOMessage.Exception, FileManager.Delete(file, IOOperationType.None));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void AppendText_CreatesAMissingFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // AppendText on a missing path creates the file and ends the text with a newline.
            Assert.Equal(IOMessage.Success, FileManager.AppendText(file, "line", IOOperationType.None));
            Assert.Equal("line" + System.Environment.NewLine, File.ReadAllText(file));
        }

        [Fact]
        public void DeleteMoveAndCopy_OfMissingSourceReportFileNotFound()
        {
            string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string target = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Each call with a missing source returns FileNotFound, and no target file is created.
            Assert.Equal(IOMessage.FileNotFound, FileManager.Delete(missing));
            Assert.Equal(IOMessage.FileNotFound, FileManager.Move(missing, target, IOOperationType.None));
            Assert.Equal(IOMessage.FileNotFound, FileManager.Copy(missing, target, true));
            Assert.False(File.Exists(target));
        }

        [Fact]
        public void Convertion_TurnsStreamsBytesAndNames()
        {
            // The stream is positioned at 2, yet all three bytes come back, so StreamIntoByteArray
            // reads from the start.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes("abc"));
            stream.Position = 2;
            Assert.Equal(Encoding.UTF8.GetBytes("abc"), FileManager.Convertion.StreamIntoByteArray(stream));
            // ByteArrayIntoStream gives a stream of the same length as the array; null in either
            // direction gives null.
            Assert.Equal(3, FileManager.Convertion.ByteArrayIntoStream(new byte[3]).Length);
            Assert.Null(FileManager.Convertion.StreamIntoByteArray(null));
            Assert.Null(FileManager.Convertion.ByteArrayIntoStream(null));

            // StringToEnum ignores case, and an unknown or null name maps to IOFileType.None.
            Assert.Equal(IOFileType.DOCX, FileManager.Convertion.StringToEnum("docx"));
            Assert.Equal(IOFileType.None, FileManager.Convertion.StringToEnum("exe"));
            Assert.Equal(IOFileType.None, FileManager.Convertion.StringToEnum(null));
        }

        [Fact]
        public void XmlIntoHTML_ReservesAnHtmlFile()
        {
            string xsl = Path.GetTempFileName();
            File.WriteAllText(xsl, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"/>");
            string html;

            // The stylesheet validates as Exception here (see above), so no transform runs.
            Assert.Equal(IOMessage.None, FileManager.Convertion.XmlIntoHTML(xsl, xsl, IOFolderName.AUDITLOG, out html));
            // Even though no transform ran, the out name is a reserved .HTML path under the
            // session folder's AUDITLOG folder.
            Assert.StartsWith(Path.Combine(IOSettings.SessionFolderPath, "AUDITLOG"), html);
            Assert.EndsWith(".HTML", html);
        }
    }
}
