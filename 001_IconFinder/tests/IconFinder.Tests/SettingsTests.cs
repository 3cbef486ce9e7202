/*
 * Checks that EncrypDecrypt round-trips text, which message DBSettings.ValidateDBSetting gives for
 * each kind of faulty DBSettings.xml, and what LoadDatabases returns for an unknown customer code.
 * It joins the ConfigClient collection so it does not run in parallel with the other tests that
 * set the same static settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IconFinder.DatabaseReader;
using Xunit;

namespace IconFinder.Tests
{
    [Collection("ConfigClient")]
    public class SettingsTests
    {
        [Fact]
        public void EncryptAndDecrypt_RoundTrip()
        {
            // The characters é, =, ; and @ make the round trip cover non-ASCII text and
            // punctuation.
            string secret = "Data Source=server;Initial Catalog=Icons;Password=p@ss é";
            string encrypted = EncrypDecrypt.Encrypt(secret, true);

            Assert.NotEqual(secret, encrypted);
            Assert.Equal(secret, EncrypDecrypt.Decrypt(encrypted, true));
            // Decrypt expects Base64 text; anything else throws FormatException instead of
            // returning a code.
            Assert.Throws<FormatException>(() => EncrypDecrypt.Decrypt("not base64!", true));
        }

        /// <summary>
        /// The root element must be Databases, must carry PracticeCode and must hold a non-blank
        /// Connectionstring. Malformed XML gets the same message as a wrong root, and a blank
        /// connection string counts as missing.
        /// </summary>
        [Theory]
        [InlineData("<Databases PracticeCode=\"abc\"><Connectionstring>xyz</Connectionstring></Databases>", true, "")]
        [InlineData("<Settings PracticeCode=\"abc\"><Connectionstring>xyz</Connectionstring></Settings>", false, "The database configuration in DBSettings.xml file is not correct. Please contact System Administrator.")]
        [InlineData("<Databases PracticeCode=\"abc\"><Connectionstring> </Connectionstring></Databases>", false, "The connection string does not exists in DBSettings.xml file . Please contact System Administrator.")]
        [InlineData("<Databases PracticeCode=\"abc\">", false, "The database configuration in DBSettings.xml file is not correct. Please contact System Administrator.")]
        [InlineData("<Databases><Connectionstring>xyz</Connectionstring></Databases>", false, "The practice code does not exists in DBSettings.xml file . Please contact System Administrator.")]
        public void ValidateDBSetting_NamesWhatIsMissing(string xml, bool valid, string expectedMessage)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            string message;

            // The bool return and the message are checked together; a valid file leaves the
            // message empty.
            Assert.Equal(valid, DBSettings.ValidateDBSetting(true, path, out message));
            Assert.Equal(expectedMessage, message);
            File.Delete(path);
        }

        [Fact]
        public void LoadDatabases_OfUnknownCustomerReturnsOne()
        {
            List<DatabaseObject> databases;
            string message;
            ApplicationContexts.CustomerCode = "NOBODY";

            // An unknown code returns 1, an empty list rather than null, and a message that names
            // the code.
            Assert.Equal(1, DBSettings.LoadDatabases(0, out databases, out message));
            Assert.Empty(databases);
            Assert.Equal("Practice does not exists with code as NOBODY", message);
        }
    }
}
