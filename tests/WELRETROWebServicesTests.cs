/*
 * Tests the web service's helper methods: encryption, debug files, date formatting, XML reading
 * and input checks. It also holds the helper that other test classes use to change app settings at
 * run time. The assembly attribute runs every test one at a time, which these in-memory setting
 * changes, the shared database and the shared mail store depend on.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using VS_WebFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VS_Web_Framework.Tests
{
    public class WELRETROWebServicesTests
    {
        private WELRETROWebServices WebServices = new WELRETROWebServices();
        private static string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        // Changes an appSettings value in the configuration that Mono's ConfigurationManager holds; the tests run one at a time.
        internal static void SetAppSetting(string key, string value)
        {
            // Loads the appSettings section first, so that the configuration object read by
            // reflection below exists.
            ConfigurationManager.GetSection("appSettings");
            // configSystem and cfg are private fields of Mono's ConfigurationManager; if either is
            // absent, GetField returns null and this line throws.
            object configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Configuration config = (Configuration)configSystem.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(configSystem);
            // The change stays in memory. The key must already exist, since the indexer gives null
            // for an absent key.
            config.AppSettings.Settings[key].Value = value;
        }

        // The debug files are named BaseDirectory + "\\Debug\\..."; under Mono that is one file name.
        private static string ReadDebugFiles(string namePart)
        {
            string text = "";
            // BaseDirectory ends in a separator, so appending "x" and taking the directory name
            // gives the folder itself, and GetFileName returns namePart with its backslashes kept
            // as ordinary characters. For example, "\\Debug\\SQLCaller-" searches the base folder
            // for names that start with it, and "" makes the pattern "*", which matches every
            // file.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(BaseDirectory + "x"), Path.GetFileName(BaseDirectory + namePart) + "*"))
                text += File.ReadAllText(file);
            return text;
        }

        [Fact]
        public void EncryptStringAndBack()
        {
            // Pins the encoded form of a non-ASCII password and checks its round trip.
            Assert.Equal("cMOkc3N3b3Jk", WebServices.EncryptString("pässword"));
            Assert.Equal("pässword", WebServices.DecryptString("cMOkc3N3b3Jk"));
        }

        [Fact]
        public void DebugFilesWrittenWhenSwitchIsY()
        {
            string text = Guid.NewGuid().ToString();
            WebServices.CreateDebugFiles("in debug folder " + text);
            // With true, the file name starts "DebugFile " without the Debug part. The caller name
            // plus a hyphen starts the other file names, and the lowercase "y" still writes.
            WebServices.CreateDebugFiles("in root folder " + text, true);
            WebServices.CreateDebugFile("DebugCaller", "debug file " + text);
            WebServices.CreateDebugSQLFile("SQLCaller", "select 1 " + text);
            WebServices.CreateDebugSQLFile("SQLLogCaller", "select 2 " + text, "y");

            Assert.Contains("in debug folder " + text, ReadDebugFiles("\\Debug\\DebugFile "));
            Assert.Contains("in root folder " + text, ReadDebugFiles("DebugFile "));
            Assert.Contains("debug file " + text, ReadDebugFiles("\\Debug\\DebugCaller-"));
            Assert.Contains("select 1 " + text, ReadDebugFiles("\\Debug\\SQLCaller-"));
            Assert.Contains("select 2 " + text, ReadDebugFiles("\\Debug\\SQLLogCaller-"));
        }

        [Fact]
        public void DebugFilesNotWritten()
        {
            string text = Guid.NewGuid().ToString();
            WebServices.CreateDebugFiles("");
            WebServices.CreateDebugFile("", "empty caller " + text);
            WebServices.CreateDebugSQLFile("", "empty caller " + text);
            // "N" as the third argument writes nothing, checked by searching for any file name
            // that holds the caller name.
            WebServices.CreateDebugSQLFile("NoLogCaller", "no log " + text, "N");
            Assert.DoesNotContain(text, ReadDebugFiles(""));
            Assert.Empty(Directory.GetFiles(BaseDirectory, "*NoLogCaller*"));

            // With both switches at "N" no method writes; finally sets them back to "Y", the value
            // the other test needs.
            SetAppSetting("CreateDebugFiles", "N");
            SetAppSetting("CreateDebugSQLFiles", "N");
            try
            {
                WebServices.CreateDebugFiles("switch off " + text, true);
                WebServices.CreateDebugFile("SwitchOffCaller", "switch off " + text);
                WebServices.CreateDebugSQLFile("SwitchOffCaller", "switch off " + text);
            }
            finally
            {
                SetAppSetting("CreateDebugFiles", "Y");
                SetAppSetting("CreateDebugSQLFiles", "Y");
            }
            Assert.DoesNotContain(text, ReadDebugFiles(""));
        }

        [Fact]
        public void DateTimeCompatibletoISQL()
        {
            // The hour loses its leading zero while minutes and seconds keep theirs; an afternoon
            // hour stays in 24-hour form.
            Assert.Equal("2026-12-10 9:05:03", WebServices.GetDateTimeCompatibletoISQL("2026-12-10 09:05:03"));
            Assert.Equal("2026-12-10 21:05:03", WebServices.GetDateTimeCompatibletoISQL("2026-12-10 21:05:03"));
            DateTime before = DateTime.Now;
            string now = WebServices.GetDateTimeCompatibletoISQL();
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{1,2}:\d{2}:\d{2}$", now);
            // One second of slack below, because the result drops fractions of a second and can
            // parse earlier than the moment taken before the call.
            Assert.InRange(DateTime.Parse(now), before.AddSeconds(-1), DateTime.Now);
        }

        [Fact]
        public void XMLValueAndIsnull()
        {
            string xml = "<Email><Subject>Hello</Subject></Email>";
            Assert.Equal("Hello", WebServices.GetXMLValue("Subject", xml));
            // A missing element gives "" rather than null.
            Assert.Equal("", WebServices.GetXMLValue("Message", xml));
            Assert.Equal("", WebServices.Isnull(null));
            Assert.Equal("value", WebServices.Isnull("value"));
        }

        [Fact]
        public void InputChecks()
        {
            Assert.False(WebServices.HasSpecialChars("abc123"));
            // A space or a punctuation mark counts as special; letters and digits do not.
            Assert.True(WebServices.HasSpecialChars("abc 123!"));
            Assert.True(WebServices.HasLetter("123a"));
            Assert.False(WebServices.HasLetter("123"));
            Assert.True(WebServices.HasDigit("abc1"));
            Assert.False(WebServices.HasDigit("abc"));
            Assert.True(WebServices.ismail("jane.doe@example.com"));
            // An address whose domain has no dot is rejected.
            Assert.False(WebServices.ismail("jane.doe@example"));
        }

        [Fact]
        public void StaffComDSNFromConfig()
        {
            // GetStaffComDSN reads the same appSettings key that the database tests use.
            Assert.Equal(ConfigurationManager.AppSettings.Get("StaffComDSN"), new WELRETROSharedVariables().GetStaffComDSN());
        }
    }
}
