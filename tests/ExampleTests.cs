/*
 * Runs the example host as a child mono process with a query string, compares the response it
 * prints, then looks in the SMTP server's Maildir for the notice it should have mailed. Each test
 * mails to a fresh address built from a Guid, so the mail lookup cannot match a message from an
 * earlier run. The database is reseeded first because the example looks up the application name in
 * it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace VS_Web_Framework.Tests
{
    // Runs the example's Example.ashx through its host, as ASP.NET runs a web service built on the library.
    public class ExampleTests
    {
        /// <summary>
        /// Found by climbing four levels from the test binaries' folder, so it depends on where the
        /// build writes them.
        /// </summary>
        private static string ExampleFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example"));

        public ExampleTests()
        {
            LFIDBConnectionTests.ResetStaffComData();
        }

        private static string RunExample(string query)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(ExampleFolder, "bin", "Host.exe") + "\" Example.ashx \"" + query + "\"");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            using (Process host = Process.Start(startInfo))
            {
                // All of standard output is read before WaitForExit, because waiting first could
                // block once the child fills the pipe buffer.
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void ExampleSendsNoticeThroughWebConfigMailSettings()
        {
            string email = "jane." + Guid.NewGuid().ToString("N") + "@example.com";
            string output = RunExample("app=ACTIVEAPP&user=jane&password=secret&email=" + email);
            Assert.Equal("App 1 is supported\nUser jane is valid\nNotice sent to " + email + "\n", output);
            string mail = SendEmailTests.ReceivedMail("X-RcptTo: " + email);
            Assert.Contains("Subject: WELRETRO sign-in notice", mail);
            Assert.Contains("You signed in to WELRETRO hosted Webservices.", mail);
        }

        [Fact]
        public void ExampleRefusesUnknownApp()
        {
            string email = "jane." + Guid.NewGuid().ToString("N") + "@example.com";
            // The message repeats the name upper-cased, and the absent mail shows that the check
            // ends the request before any notice is sent.
            Assert.Equal("NOSUCHAPP is not a valid application supported by WELRETRO hosted Webservices\n", RunExample("app=NoSuchApp&user=jane&password=secret&email=" + email));
            Assert.Null(SendEmailTests.ReceivedMail("X-RcptTo: " + email));
        }
    }
}
