using System;
using System.IO;

namespace Dortatia.IOManager.Example
{
    /// <summary>
    /// Calls Dortatia.IOManager as a caller would and prints each IOMessage and result. Every call
    /// passes IOOperationType.None, or takes a path that shows no message, so nothing waits on a dialog.
    /// </summary>
    static class Program
    {
        static void Print(string call, IOMessage message, object result = null)
        {
            Console.WriteLine("{0,-34} {1,-20} {2}", call, message, result);
        }

        static void Main()
        {
            // The library keeps its files in FileManager beside the program. The example starts without
            // it, since a session folder that already exists is checked for rights before it is used.
            string fileManagerFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileManager");
            if (Directory.Exists(fileManagerFolder))
                Directory.Delete(fileManagerFolder, true);

            string file;
            Print("FileManager.Create", FileManager.Create(IOFolderName.TEMPDOCS, IOFileType.TXT, "first line", out file), file);
            Print("FileManager.AppendText", FileManager.AppendText(file, "second line", IOOperationType.None), File.ReadAllText(file).Replace(Environment.NewLine, " | "));
            Print("FileManager.IsValid, ReadAllText", FileManager.IsValid(file, IOOperationType.None), "\"" + FileManager.ReadAllText(file, IOOperationType.None) + "\"");

            string copy = Path.Combine(Path.GetDirectoryName(file), "copy.txt");
            Print("FileManager.Copy", FileManager.Copy(file, copy, true, IOOperationType.None), File.Exists(copy) ? copy : "no copy");
            string moved = Path.Combine(Path.GetDirectoryName(file), "moved.txt");
            Print("FileManager.Move", FileManager.Move(file, moved, IOOperationType.None), File.Exists(moved) ? moved : "not moved");
            Print("FileManager.Delete", FileManager.Delete(file, IOOperationType.None), File.Exists(file) ? "still there" : "deleted");

            string xml = Path.Combine(fileManagerFolder, "icons.xml");
            string xsl = Path.Combine(fileManagerFolder, "icons.xsl");
            File.WriteAllText(xml, "<icons><icon>add</icon><icon>save</icon></icons>");
            File.WriteAllText(xsl, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:template match=\"/\"><html><body><xsl:for-each select=\"icons/icon\"><p><xsl:value-of select=\".\"/></p></xsl:for-each></body></html></xsl:template></xsl:stylesheet>");
            string html;
            Print("FileManager.Convertion.XmlIntoHTML", FileManager.Convertion.XmlIntoHTML(xsl, xml, IOFolderName.AUDITLOG, out html), File.Exists(html) ? File.ReadAllText(html) : html + " (not written)");
        }
    }
}
