/*
 * Plain data carriers for sending an email: sender, recipient, subject and body, a flag saying
 * whether the message comes from a file, mail-server connection settings, HTML mode, and a list of
 * name/value keyword pairs.
 */
using System.Collections.Generic;
using System.Web;

namespace VS_WebFramework
{
    public class EmailKeywords
    {
        public string KeyWordName { get; set; }
        public string KeyWordValue { get; set; }

        
    }

    public class SendEmailCriteria
    {
        public string SenderName { get; set; }
        public string SenderEmail { get; set; }
        public string RecipientEmail { get; set; }
        public string RecipientName { get; set; }
        public string Subject { get; set; }
        public bool IsMessageinFile { get; set; }
        public string RawMessage { get; set; }

        //for emails to Client
        public string EnableSSL { get; set; }
        public string Host { get; set; }
        /// <summary>
        /// Port and EnableSSL are held as strings, so any conversion to a number or a flag is left
        /// to whatever reads these values.
        /// </summary>
        public string Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsBodyHtml { get; set; }

        public List<EmailKeywords> emailkeywords { get; set; }
    }
}
