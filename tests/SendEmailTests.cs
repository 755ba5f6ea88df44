/*
 * Sends mail through the library's SendEmail overloads to a local SMTP server, then reads what the
 * server stored, matching each message by a Guid-based subject. One overload takes an XML document
 * plus a flag that chooses between the XML's Message and a given body. The other takes a criteria
 * object holding an inline body or a template file name. Relative template names are sent from
 * inside an ASP.NET application domain, and QA app settings are switched on and restored around
 * the test that needs them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;
using VS_WebFramework;
using Xunit;

namespace VS_Web_Framework.Tests
{
    // Runs in an ASP.NET application domain on the test folder (its Web.config and bin/), as a web service calls the library:
    // there HttpRuntime.AppDomainAppPath is that folder. Under Mono, HttpRuntime outside such a domain swaps the test's config for a web one.
    public class AspNetApplication : MarshalByRefObject
    {
        /// <summary>
        /// Runs inside the ASP.NET domain, where the relative file name in RawMessage is looked up;
        /// each keyword's value replaces its @ token in the file text.
        /// </summary>
        public string SendEmailFromFile(string subject, string fileName)
        {
            SendEmailCriteria criteria = SendEmailTests.Criteria(subject);
            criteria.IsMessageinFile = true;
            criteria.RawMessage = fileName;
            criteria.emailkeywords = new List<EmailKeywords> { new EmailKeywords { KeyWordName = "@NAME", KeyWordValue = "Jane" }, new EmailKeywords { KeyWordName = "@CODE", KeyWordValue = "1234" } };
            return new WELRETROWebServices().SendEmail(criteria);
        }
    }

    // Sends through the SMTP server that .ci/run starts: aiosmtpd on localhost:2525, storing each message in the Maildir below.
    public class SendEmailTests
    {
        /// <summary>
        /// Only messages under its "new" subfolder are read.
        /// </summary>
        public const string Maildir = "/tmp/vs_web_framework_mail";
        private WELRETROWebServices WebServices = new WELRETROWebServices();
        /// <summary>
        /// A fresh Guid for each test instance; tests that send twice assign a new one before the
        /// second message.
        /// </summary>
        private string Subject = "Notice " + Guid.NewGuid();

        // The stored message that holds the given header line, as the server wrote it.
        internal static string ReceivedMail(string header)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(Maildir, "new")))
            {
                string mail = File.ReadAllText(file);
                // The trailing newline means the header must end the line, so an address that
                // merely begins with the given one does not match. The first match in
                // Directory.GetFiles order is returned, or null when no file holds the header.
                if (mail.Contains(header + "\n"))
                    return mail;
            }
            return null;
        }

        internal static SendEmailCriteria Criteria(string subject)
        {
            // Port is a string here, EnableSSL is "N" and the credentials are empty.
            return new SendEmailCriteria { SenderName = "Office", SenderEmail = "office@example.com", RecipientName = "Jane Doe", RecipientEmail = "jane@example.com",
                Subject = subject, RawMessage = "Inline body", Host = "localhost", Port = "2525", UserName = "", Password = "", EnableSSL = "N" };
        }

        private string EmailXML(string fields)
        {
            // Sender, recipient and the current Subject are fixed; the caller's fields are
            // appended verbatim before the closing tag.
            return "<Email><SenderName>Office</SenderName><SenderEmail>office@example.com</SenderEmail><RecipientName>Jane Doe</RecipientName>" +
                "<RecipientEmail>jane@example.com</RecipientEmail><Subject>" + Subject + "</Subject>" + fields + "</Email>";
        }

        [Fact]
        public void SendEmailWithGivenOrXMLMessage()
        {
            string fields = "<NetCredential>1</NetCredential><Host>localhost</Host><Port>2525</Port><EnableSSL>false</EnableSSL><Message>Line one[br]Line two</Message>";
            // With the flag false, the third argument is used as the body.
            Assert.Equal("", WebServices.SendEmail(EmailXML(fields), false, "The given message"));
            string mail = ReceivedMail("Subject: " + Subject);
            // X-RcptTo and X-MailFrom are added by the server from the SMTP envelope, so they show
            // the addresses actually used.
            Assert.Contains("X-RcptTo: jane@example.com", mail);
            Assert.Contains("X-MailFrom: office@example.com", mail);
            Assert.Contains("The given message", mail);

            Subject = "Notice " + Guid.NewGuid();
            // With the flag true, the body is the XML's Message, with each [br] turned into <br>.
            Assert.Equal("", WebServices.SendEmail(EmailXML(fields), true, ""));
            Assert.Contains("Line one<br>Line two", ReceivedMail("Subject: " + Subject));
        }

        [Fact]
        public void SendEmailThroughConfigMailSettings()
        {
            // The XML has no Host or Port, so the server comes from the mail settings in the
            // config.
            Assert.Equal("", WebServices.SendEmail(EmailXML("<NetCredential>1</NetCredential><Message>From the config</Message>"), true, ""));
            Assert.Contains("From the config", ReceivedMail("Subject: " + Subject));
        }

        [Fact]
        public void SendEmailFromTemplateFile()
        {
            string template = Path.GetTempFileName();
            // Mapping read off the expected text: LocationName fills @OfficeName, LocationPhone
            // fills @OfficePhone, Applicantid fills @ApplicantId and LinkExpires fills
            // @ExpiryDays. "0" for EnableSSL is accepted like "false".
            File.WriteAllText(template, "Dear @FirstName @LASTNAME,[br]welcome to @OfficeName (@OfficePhone), applicant @ApplicantId, link expires in @ExpiryDays days.");
            string xml = EmailXML("<Host>localhost</Host><Port>2525</Port><EnableSSL>0</EnableSSL><Message>" + template + "</Message><FirstName>Jane</FirstName><LastName>Doe</LastName>" +
                "<LocationName>Main Office</LocationName><LocationPhone>555-0100</LocationPhone><Applicantid>42</Applicantid><LinkExpires>7</LinkExpires>");
            // Here the Message element holds the template's full path.
            Assert.Equal("", WebServices.SendEmail(xml, true, ""));
            Assert.Contains("Dear Jane Doe,<br>welcome to Main Office (555-0100), applicant 42, link expires in 7 days.", ReceivedMail("Subject: " + Subject));
            File.Delete(template);
        }

        [Fact]
        public void SendEmailCriteriaInlineAndFromFile()
        {
            Assert.Equal("", WebServices.SendEmail(Criteria(Subject)));
            Assert.Contains("Inline body", ReceivedMail("Subject: " + Subject));
            Assert.Contains("X-RcptTo: jane@example.com", ReceivedMail("Subject: " + Subject));

            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The template is written to the base directory, the folder the ASP.NET domain is
            // created on, so the relative name passed below finds it.
            File.WriteAllText(Path.Combine(baseDirectory, "EmailTemplate.txt"), "Hello @NAME, your code is @CODE.");
            // CreateApplicationHost returns a proxy to an object in the new domain, so the call
            // below runs there.
            AspNetApplication application = (AspNetApplication)ApplicationHost.CreateApplicationHost(typeof(AspNetApplication), "/", baseDirectory);
            Subject = "Notice " + Guid.NewGuid();
            Assert.Equal("", application.SendEmailFromFile(Subject, "EmailTemplate.txt"));
            Assert.Contains("Hello Jane, your code is 1234.", ReceivedMail("Subject: " + Subject));
        }

        [Fact]
        public void QASettingsReplaceSenderAndRecipient()
        {
            // Both keys must already exist in the config, since SetAppSetting only changes
            // existing entries.
            WELRETROWebServicesTests.SetAppSetting("QA_SenderEmail", "qa.sender@example.com");
            WELRETROWebServicesTests.SetAppSetting("QA_RecipientEmail", "qa.recipient@example.com");
            try
            {
                // Sends made from criteria take the QA addresses as both envelope sender and
                // recipient.
                Assert.Equal("", WebServices.SendEmail(Criteria(Subject)));
                Assert.Contains("X-RcptTo: qa.recipient@example.com", ReceivedMail("Subject: " + Subject));
                Assert.Contains("X-MailFrom: qa.sender@example.com", ReceivedMail("Subject: " + Subject));

                // With NetCredential 1 the XML's sender and recipient stand.
                Subject = "Notice " + Guid.NewGuid();
                Assert.Equal("", WebServices.SendEmail(EmailXML("<NetCredential>1</NetCredential><Host>localhost</Host><Port>2525</Port><EnableSSL>false</EnableSSL>"), true, "Body"));
                Assert.Contains("X-RcptTo: jane@example.com", ReceivedMail("Subject: " + Subject));
            }
            finally
            {
                // Set back to empty, the value the other tests run with.
                WELRETROWebServicesTests.SetAppSetting("QA_SenderEmail", "");
                WELRETROWebServicesTests.SetAppSetting("QA_RecipientEmail", "");
            }
        }

        [Fact]
        public void SendEmailErrorsReturnTheirMessage()
        {
            SendEmailCriteria criteria = Criteria(Subject);
            criteria.EnableSSL = "Y";
            // A failed send returns a non-empty error text instead of throwing; SSL against this
            // server fails, and so does port 1.
            Assert.NotEqual("", WebServices.SendEmail(criteria));
            Assert.NotEqual("", WebServices.SendEmail(EmailXML("<NetCredential>1</NetCredential><Host>localhost</Host><Port>1</Port><EnableSSL>false</EnableSSL>"), true, "Body"));
            // Neither failed attempt left a stored message under this subject.
            Assert.Null(ReceivedMail("Subject: " + Subject));
        }
    }
}
