using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IconFinder.Common;
using IconFinder.DatabaseReader;
using Microsoft.Win32;
using Xunit;

namespace IconFinder.Tests
{
    /// <summary>
    /// Runs against the SQL Server stand-in on 127.0.0.1:14333 with the sample data
    /// (bash stubs/standin.sh start), and runs the program under Mono.
    /// </summary>
    [Collection("ConfigClient")]
    public class ProgramTests
    {
        /// <summary>
        /// Resolved once for the whole test class by walking up from the test binary's folder.
        /// </summary>
        static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        static readonly string ProgramFolder = Path.Combine(Root, "001_IconFinder", "src", "FilesDetailsFinder", "bin", "Debug", "net48");

        /// <summary>
        /// Climbs one parent folder at a time until it reaches the folder holding IconFinder.slnx.
        /// TrimEnd('/') is needed because GetDirectoryName of a path ending in a slash returns that
        /// same folder, and the climb would not move up.
        /// </summary>
        static string FindRoot(string folder)
        {
            return File.Exists(Path.Combine(folder, "IconFinder.slnx")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));
        }

        /// <summary>
        /// The config values decrypted below are compared with this text, so both must match
        /// character for character.
        /// </summary>
        static string ConnectionString(string database)
        {
            return "Data Source=127.0.0.1,14333;Initial Catalog=" + database + ";User ID=sa;Password=StandIn#1";
        }

        /// <summary>
        /// Runs any SQL, including DELETE, through a SqlDataAdapter; a statement that returns no
        /// rows leaves the table empty.
        /// </summary>
        static DataTable Query(string database, string sql)
        {
            var table = new DataTable();
            using (var adapter = new SqlDataAdapter(sql, ConnectionString(database)))
                adapter.Fill(table);
            return table;
        }

        /// <summary>
        /// Gives a new empty folder under the temp folder, used either as an icon folder or as a
        /// main folder with no settings.
        /// </summary>
        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Points the machine-wide MAINDIR registry value at mainDir, then starts
        /// FilesDetailsFinder.exe under mono with the arguments joined by spaces. Output is read to
        /// the end before waiting so a full pipe cannot stall the child, and the test fails if the
        /// child has not exited within 120 seconds.
        /// </summary>
        static string RunProgram(string mainDir, params string[] arguments)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\NZEvolution"))
                key.SetValue("MAINDIR", mainDir);
            File.Delete(Path.Combine(ProgramFolder, "Dortatia.log"));
            var start = new ProcessStartInfo("mono", "FilesDetailsFinder.exe " + string.Join(" ", arguments))
            {
                WorkingDirectory = ProgramFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));
                return output;
            }
        }

        static string Log()
        {
            return File.ReadAllText(Path.Combine(ProgramFolder, "Dortatia.log"));
        }

        [Fact]
        public void IconFolder_BecomesGifIconsInEveryConfiguredDatabase()
        {
            // Makes four real 48×32 images in three formats, two of which share the key "save",
            // plus a text file and a .png file holding no image.
            string folder = NewFolder();
            using (var bitmap = new Bitmap(48, 32))
            {
                bitmap.Save(Path.Combine(folder, "add.png"), ImageFormat.Png);
                bitmap.Save(Path.Combine(folder, "delete.jpg"), ImageFormat.Jpeg);
                bitmap.Save(Path.Combine(folder, "save.small.png"), ImageFormat.Png);
                bitmap.Save(Path.Combine(folder, "save.large.bmp"), ImageFormat.Bmp);
            }
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "not an icon");
            File.WriteAllText(Path.Combine(folder, "broken.png"), "not an image");
            // Emptying mticons in both databases first means the rows and the "Already Exists"
            // counts come only from this run.
            Query("IconDb1", "DELETE FROM mticons");
            Query("IconDb2", "DELETE FROM mticons");

            string output = RunProgram(Path.Combine(Root, "stubs", "sample"), folder);

            Assert.Contains("Total Configured Databases: 2", output);
            Assert.DoesNotContain("readme.txt", output);
            // There are four images but three keys, so each of the two databases meets one repeat
            // of "save", which gives 2.
            Assert.Equal(2, Regex.Matches(output, "Already Exists").Count);
            Assert.Equal(2, Regex.Matches(Log(), "File Skipped").Count);
            foreach (string database in new[] { "IconDb1", "IconDb2" })
            {
                // Each database ends with one row per key, sorted. Every stored image is now a
                // 24×24 GIF, whatever its source size or format.
                DataTable icons = Query(database, "SELECT IconKey, IconImage FROM mticons ORDER BY IconKey");
                Assert.Equal(new[] { "add", "delete", "save" }, icons.Rows.Cast<DataRow>().Select(r => (string)r["IconKey"]));
                foreach (DataRow row in icons.Rows)
                    using (Image icon = Image.FromStream(new MemoryStream((byte[])row["IconImage"])))
                        Assert.Equal(new object[] { 24, 24, ImageFormat.Gif.Guid }, new object[] { icon.Width, icon.Height, icon.RawFormat.Guid });
            }

            // On a second run over the same folder, all four images exist in both databases, so 4
            // × 2 = 8, and no rows are added.
            output = RunProgram(Path.Combine(Root, "stubs", "sample"), folder);

            Assert.Equal(8, Regex.Matches(output, "Already Exists").Count);
            Assert.Equal(3, Query("IconDb1", "SELECT IconKey FROM mticons").Rows.Count);
        }

        [Fact]
        public void NoArgument_AsksForTheIconFolder()
        {
            // With no folder argument the program prints only this prompt.
            Assert.Equal("Please pass Icon Directory as Arguement", RunProgram(NewFolder()).Trim());
        }

        [Fact]
        public void MissingSettings_EndWithError()
        {
            // The main folder has no DBSettings.xml, so the program prints its error line and logs
            // the missing file.
            string output = RunProgram(NewFolder(), NewFolder());

            Assert.Contains("Application Terminated with Error", output);
            Assert.Contains("The DBSettings.xml file is not exists.", Log());
        }

        [Fact]
        public void GetValues_ReadsAndDecryptsTheDatabaseSettings()
        {
            // Reads config straight from the DortatiaConfig database for customer 1, without
            // running the program.
            GlobalVariables.ConnectionString = ConnectionString("DortatiaConfig");
            ServerContext.CustomerId = 1;
            IList<ConfigValues> configValues;

            // Lower-case module names work, and each returned ConfigValues holds one key. All
            // three keys are flagged as encrypted, yet the value comes back as plain connection
            // text.
            Assert.Equal(0, ConfigClient.GetValues("databases", "na", out configValues));
            var keys = configValues.Select(c => c.Keys.Single()).ToList();
            Assert.Equal(new[] { "ICONDB1", "ICONDB2", "INSTRUMENTATIONDATABASE" }, keys.Select(k => k.ConfigKey));
            Assert.Equal(ConnectionString("IconDb1"), keys[0].ConfigValue);
            Assert.Equal(new long[] { 1, 0, 0 }, keys.Select(k => k.ParentConfigKeyId));
            Assert.Equal(new[] { 1, 1, 1 }, keys.Select(k => k.IsEncrypted));

            List<DatabaseObject> databases;
            string message;
            // LoadDatabases leaves out INSTRUMENTATIONDATABASE and marks only ICONDB1 as primary.
            Assert.Equal(0, DBSettings.LoadDatabases(1, out databases, out message));
            Assert.Equal(new[] { "ICONDB1", "ICONDB2" }, databases.Select(d => d.ConfigKey));
            Assert.Equal(new[] { true, false }, databases.Select(d => d.Primary));

            // Clears the all-config cache entry so that GetValue cannot be answered from keys
            // another test stored there.
            Caching.RemoveCache(ConfigConstants.AllConfigCacheKey);
            string value;
            Assert.Equal(0, ConfigClient.GetValue("icondb2", out value, "databases", "na"));
            Assert.Equal(ConnectionString("IconDb2"), value);

            // A connection to a database that does not exist gives 832006 and an empty list rather
            // than null.
            GlobalVariables.ConnectionString = ConnectionString("NoSuchDatabase");
            Assert.Equal(832006, ConfigClient.GetValues("DATABASES", "NA", out configValues));
            Assert.Empty(configValues);
        }
    }
}
