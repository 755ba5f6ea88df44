/*
 * Shared helpers for the web services: Base64 round-tripping of strings, date-time text for SQL,
 * debug and SQL trace files under the application folder, character checks and e-mail sending. The
 * three SendEmail overloads take their fields either from an XML string through GetXMLValue or
 * from a SendEmailCriteria object. Some of them apply QA sender and recipient overrides from
 * appSettings, and all return an empty string on success or the exception message on failure.
 * FormatString and ValidateSupportedApp build SQL text, run it through LFIDBConnection.ExecuteSEL
 * and read the first row of the first table. Each debug writer acts only when its switch reads
 * "Y".
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.Data;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Net;
using System.Net.Mail;
using System.Web.Configuration;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Reflection;


namespace VS_WebFramework
{
    public class WELRETROWebServices
    {

        /// <summary>
        /// Returns the Base64 text of the string's UTF-8 bytes, e.g. "ab" gives "YWI=";
        /// DecryptString reverses it, and no key is involved.
        /// </summary>
        public string EncryptString(string DecryptString)
        {
            // Convert the input string on to a byte array        
            string ResultString = string.Empty;
            Byte[] toEncryptArray;
            toEncryptArray = System.Text.Encoding.UTF8.GetBytes(DecryptString);

            /* The  ToBase64String method converts an array of 8-bit unsigned integers
                to an equivalent String representation encoded with base 64 digits. */
            ResultString = Convert.ToBase64String(toEncryptArray);

            return ResultString;
        }

        /// <summary>
        /// Reverses EncryptString: Base64 text to bytes, then UTF-8 decoding. Text that is not
        /// valid Base64 makes Convert.FromBase64String throw a FormatException, which is not caught
        /// here.
        /// </summary>
        public string DecryptString(string EncryptString)
        {
            string ResultString = string.Empty;

            /*Preliminary Setup - Get an instance of UTFEncoder class.*/
            UTF8Encoding encoder = new UTF8Encoding();

            /*Preliminary Setup - Get an instance of the UTF8Encoder's decoder object
                The decoder object will help to transform 
                the decoded bytes to the UTF character set.*/
            Decoder utf8Decode = encoder.GetDecoder();

            //Compute the number of unicode characters
            byte[] todecode_byte = Convert.FromBase64String(EncryptString);
            // GetCharCount sizes the array exactly, so the resulting string has no trailing unused
            // characters.
            int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
            char[] decoded_char = new char[charCount];
            utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
            ResultString = new String(decoded_char);

            return ResultString;
        }

        /// <summary>
        /// Appends the text to one file per day, Debug\DebugFile Y-M-D.txt under the application
        /// base folder, only when CreateDebugFiles is "Y". Month and day are not zero-padded, so
        /// month 3, day 9 gives "-3-9".
        /// </summary>
        public void CreateDebugFiles(string sFileContent)
        {
            StreamWriter sw;

            // Null or empty content writes nothing.
            if (string.IsNullOrEmpty(sFileContent))
                return;
            // A line break is added only when the text holds none at all, and WriteLine adds
            // another. So "abc" is stored followed by an empty line, while text that already has
            // an inner break gets only the WriteLine break.
            if (sFileContent.LastIndexOf("\r\n") < 0)
                sFileContent = sFileContent + "\r\n";
            if (System.Configuration.ConfigurationManager.AppSettings.Get("CreateDebugFiles").ToString() == "Y")
            {
                string fileName = System.AppDomain.CurrentDomain.BaseDirectory + "\\Debug\\DebugFile ";
                fileName = fileName + System.DateTime.Now.Year.ToString() + "-";
                fileName = fileName + System.DateTime.Now.Month.ToString() + "-";
                fileName = fileName + System.DateTime.Now.Day.ToString() + ".txt";
                // AppendText creates the file when it is missing, but not the Debug folder, and
                // this overload does not create that folder.
                sw = File.AppendText(fileName);
                sw.WriteLine(sFileContent);
                sw.Close();
            }
        }

        /// <summary>
        /// Works like the one-argument overload but writes DebugFile Y-M-D.txt straight into the
        /// base folder; the flag's value is never read, it only selects this overload.
        /// </summary>
        public void CreateDebugFiles(string sFileContent, bool CreateinRootFolder)
        {
            StreamWriter sw;

            if (string.IsNullOrEmpty(sFileContent))
                return;
            if (sFileContent.LastIndexOf("\r\n") < 0)
                sFileContent = sFileContent + "\r\n";
            if (System.Configuration.ConfigurationManager.AppSettings.Get("CreateDebugFiles").ToString() == "Y")
            {
                string fileName = System.AppDomain.CurrentDomain.BaseDirectory + "DebugFile ";
                fileName = fileName + System.DateTime.Now.Year.ToString() + "-";
                fileName = fileName + System.DateTime.Now.Month.ToString() + "-";
                fileName = fileName + System.DateTime.Now.Day.ToString() + ".txt";
                sw = File.AppendText(fileName);
                sw.WriteLine(sFileContent);
                sw.Close();
            }
        }

        /// <summary>
        /// Writes one SQL statement to its own .sql file in the Debug folder when createLog is "Y"
        /// in any letter case, so the caller decides per call instead of through appSettings.
        /// </summary>
        public void CreateDebugSQLFile(string asCallerMethodName, string aSQLStatement, string createLog)
        {
            string as_filename = "";
            StreamWriter sw;

            if (asCallerMethodName.Length == 0)
                return;

            if (string.IsNullOrEmpty(createLog) || createLog.ToUpper() != "Y")
                return;
                      

            if (string.IsNullOrEmpty(asCallerMethodName))
                asCallerMethodName = "NoCallerMethod";
            as_filename = System.AppDomain.CurrentDomain.BaseDirectory + "\\Debug\\";

            if (aSQLStatement.LastIndexOf("\r\n") < 0)
                aSQLStatement = aSQLStatement + "\r\n";

            // A failure to create the folder is only written to the console; the later AppendText
            // then throws if the folder is still missing.
            try
            {
                // Determine whether the directory exists. 
                if (!Directory.Exists(as_filename))
                {
                    // Try to create the directory.
                    Directory.CreateDirectory(as_filename);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
            }

            // The name joins caller, date and time down to the millisecond without padding, e.g.
            // hour 14, minute 5, second 9, millisecond 42 ends in "14-5-9-42.sql". Repeated calls
            // therefore normally land in separate files, and two calls within the same millisecond
            // append to one file.
            as_filename = as_filename + asCallerMethodName + "-";
            as_filename = as_filename + System.DateTime.Now.Year.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Month.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Day.ToString() + " ";
            as_filename = as_filename + System.DateTime.Now.Hour.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Minute.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Second.ToString() + "-";
            as_filename += System.DateTime.Now.Millisecond.ToString();
            as_filename += ".sql";

            sw = File.AppendText(as_filename);
            sw.WriteLine(aSQLStatement);
            sw.Close();

        }

        /// <summary>
        /// Same as the three-argument overload, but switched by the CreateDebugSQLFiles setting,
        /// which must be exactly "Y" (case-sensitive); a missing key returns early.
        /// </summary>
        public void CreateDebugSQLFile(string asCallerMethodName, string aSQLStatement)
        {
            string as_filename = "", as_FilePattern="";
            StreamWriter sw;

            if (asCallerMethodName.Length == 0)
                return;

            if (System.Configuration.ConfigurationManager.AppSettings.Get("CreateDebugSQLFiles") == null)
                return;
            
            as_FilePattern = System.Configuration.ConfigurationManager.AppSettings.Get("CreateDebugSQLFiles");
            if (as_FilePattern != "Y")
                return;

            if (string.IsNullOrEmpty(asCallerMethodName))
                asCallerMethodName = "NoCallerMethod";
            as_filename = System.AppDomain.CurrentDomain.BaseDirectory + "\\Debug\\";

            if (aSQLStatement.LastIndexOf("\r\n") < 0)
                aSQLStatement = aSQLStatement + "\r\n";

            try
            {
                // Determine whether the directory exists. 
                if (!Directory.Exists(as_filename))
                {
                    // Try to create the directory.
                    Directory.CreateDirectory(as_filename);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
            }

            as_filename = as_filename + asCallerMethodName + "-";
            as_filename = as_filename + System.DateTime.Now.Year.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Month.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Day.ToString() + " ";
            as_filename = as_filename + System.DateTime.Now.Hour.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Minute.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Second.ToString() + "-";
            as_filename += System.DateTime.Now.Millisecond.ToString();
            as_filename += ".sql";

            sw = File.AppendText(as_filename);
            sw.WriteLine(aSQLStatement);
            sw.Close();

        }

        /// <summary>
        /// Writes the text to a timestamped .txt file in the Debug folder under the
        /// CreateDebugFiles switch. Unlike the SQL writers, it adds no line break of its own before
        /// WriteLine.
        /// </summary>
        public void CreateDebugFile(string asCallerMethodName, string aSQLStatement)
        {
            string as_filename = "", as_FilePattern = "";
            StreamWriter sw;

            if (asCallerMethodName.Length == 0)
                return;

            if (System.Configuration.ConfigurationManager.AppSettings.Get("CreateDebugFiles") == null)
                return;
            
            as_FilePattern = System.Configuration.ConfigurationManager.AppSettings.Get("CreateDebugFiles");
            if (as_FilePattern != "Y")
                return;

            if (string.IsNullOrEmpty(asCallerMethodName))
                asCallerMethodName = "NoCallerMethod";
            as_filename = System.AppDomain.CurrentDomain.BaseDirectory + "\\Debug\\";

            try
            {
                // Determine whether the directory exists. 
                if (!Directory.Exists(as_filename))
                {
                    // Try to create the directory.
                    Directory.CreateDirectory(as_filename);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
            }

            as_filename = as_filename + asCallerMethodName + "-";
            as_filename = as_filename + System.DateTime.Now.Year.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Month.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Day.ToString() + " ";
            as_filename = as_filename + System.DateTime.Now.Hour.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Minute.ToString() + "-";
            as_filename = as_filename + System.DateTime.Now.Second.ToString() + "-";
            as_filename += System.DateTime.Now.Millisecond.ToString();
            as_filename += ".txt";

            sw = File.AppendText(as_filename);
            sw.WriteLine(aSQLStatement);
            sw.Close();

        }

        /// <summary>
        /// Returns local time as yyyy-MM-dd H:mm:ss with a 24-hour, unpadded hour. The hh field at
        /// index 11-12 is cut out and DateTime.Now.Hour is put in its place, with ":mm:ss" taken
        /// from index 13. So 3:04:05 PM ends in " 15:04:05" and 9:04:05 AM ends in " 9:04:05".
        /// </summary>
        public string GetDateTimeCompatibletoISQL()
        {
            string sDateTime = "";
            sDateTime = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
            if (System.DateTime.Now.Hour < 12)
                sDateTime = sDateTime.Substring(0, 11) + System.DateTime.Now.Hour + sDateTime.Substring(13, 6);
            else
                sDateTime = sDateTime.Substring(0, 11) + System.DateTime.Now.Hour + sDateTime.Substring(13, 6);
            return sDateTime;

        }

        /// <summary>
        /// Parses the text with Convert.ToDateTime under the current culture and rebuilds it in the
        /// same 24-hour form, e.g. an input at 2:30 PM ends in " 14:30:00". Text that cannot be
        /// parsed throws a FormatException.
        /// </summary>
        public string GetDateTimeCompatibletoISQL(string datetime)
        {
            DateTime sourceDateTime = Convert.ToDateTime(datetime);
            datetime = sourceDateTime.ToString("yyyy-MM-dd hh:mm:ss");
            if (Convert.ToDateTime(datetime).Hour < 12)
                datetime = datetime.Substring(0, 11) + sourceDateTime.Hour + datetime.Substring(13, 6);
            else
                datetime = datetime.Substring(0, 11) + sourceDateTime.Hour + datetime.Substring(13, 6);
            return datetime;

        }

        /// <summary>
        /// Runs sf_convertstring on the text in the database named by aDSNName and returns the
        /// first row's convertedstring. Single quotes are doubled so the value stays one SQL
        /// literal, and a null input becomes an empty literal. When no table or no row comes back,
        /// the input is returned unchanged.
        /// </summary>
        public string FormatString(string aSourceString, string aDSNName)
        {
            //Select dummy.convert result
            string as_convertedstring;

            DataSet aData = new DataSet();
            LFIDBConnection aConnection = new LFIDBConnection();
            as_convertedstring = "Select sf_convertstring('" + (aSourceString ?? "").Replace("'", "''") + "', 'AN', ' ', '') as convertedstring from dummy";
            aConnection.ExecuteSEL(aData, as_convertedstring, aDSNName);

            if (aData == null || aData.Tables.Count == 0) return aSourceString;
            if (aData.Tables[0].Rows.Count == 0) return aSourceString;
            return aData.Tables[0].Rows[0]["convertedstring"].ToString();

        }
        /// <summary>
        /// Maps null to an empty string and returns every other value, including whitespace, as it
        /// is.
        /// </summary>
        public string Isnull(string as_value)
        {
            if (as_value == null) return "";
            return as_value;
        }

        /// <summary>
        /// Sends an HTML mail whose fields are elements of the XML string. SMTP host, port and
        /// login come from the system.net/mailSettings section of the running web application's
        /// configuration.
        /// </summary>
        public string SendEmail(string XMLString)
        {
            try
            {
                string SenderName = GetXMLValue("SenderName", XMLString);
                string SenderEmail = GetXMLValue("SenderEmail", XMLString);
                string RecipientEmail = GetXMLValue("RecipientEmail", XMLString);
                string RecipientName = GetXMLValue("RecipientName", XMLString);
                string Subject = GetXMLValue("Subject", XMLString);

                using (MailMessage mail = new MailMessage())
                {
                    // A non-empty QA_SenderEmail replaces the XML sender, and QA_RecipientEmail
                    // below replaces the recipient, so configuration can redirect all mail. Length
                    // on a missing key throws, and the catch returns that message.
                    if (System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderEmail").Length != 0)
                        mail.From = new MailAddress(System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderEmail"), System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderName"));
                    else
                        mail.From = new MailAddress(SenderEmail, SenderName);

                    mail.Subject = Subject;
                    mail.Body = GetXMLValue("Message", XMLString);
                    mail.IsBodyHtml = true;

                    if (System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientEmail").Length != 0)
                        mail.To.Add(new MailAddress(System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientEmail"), System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientName")));
                    else
                        mail.To.Add(new MailAddress(RecipientEmail, RecipientName));

                    SmtpClient client = new SmtpClient();
                    // Needs HttpContext.Current, so this overload works only while a request is
                    // being served; outside one the null context throws and the catch returns the
                    // message.
                    System.Configuration.Configuration configurationFile = WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
                    System.Net.Configuration.MailSettingsSectionGroup mailSettings = (System.Net.Configuration.MailSettingsSectionGroup)configurationFile.GetSectionGroup(
                                      "system.net/mailSettings"); 
                    // When the section group is missing, the client sends with the settings it was
                    // constructed with.
                    if (mailSettings != null)
                    {

                        int port = mailSettings.Smtp.Network.Port;
                        string host = mailSettings.Smtp.Network.Host;
                        string password = mailSettings.Smtp.Network.Password;
                        string userName = mailSettings.Smtp.Network.UserName;
                        System.Net.NetworkCredential networkCredential = new System.Net.NetworkCredential();

                        client.Host = host;
                        networkCredential.UserName = userName;
                        networkCredential.Password = password;
                        client.Port = port;
                        client.Credentials = networkCredential;

                    }

                    client.Send(mail);
                }
                return "";
            }
            catch (Exception ex)
            {
                // Callers detect failure by a non-empty return value, not by an exception.
                return ex.Message;
            }

        }

        /// <summary>
        /// Chooses between two ways of sending by the NetCredential element: any value other than
        /// "1" builds the body from a template file, and "1" sends a ready message.
        /// </summary>
        public string SendEmail(string XMLString, bool BodyisHTML, string message)
        {
            try
            {
                string SenderName = GetXMLValue("SenderName", XMLString);
                string SenderEmail = GetXMLValue("SenderEmail", XMLString);
                string RecipientEmail = GetXMLValue("RecipientEmail", XMLString);
                string Subject = GetXMLValue("Subject", XMLString);
                string RecipientName = GetXMLValue("RecipientName", XMLString);
                string Credentials = GetXMLValue("NetCredential", XMLString);
                string EnableSSL = GetXMLValue("EnableSSL", XMLString);
                using (MailMessage mail = new MailMessage())
                {
                    // Template branch: the Message element holds a file path. [br] becomes <br>,
                    // and each @-placeholder is replaced case-insensitively with an XML value,
                    // e.g. @OfficeName takes LocationName and @ExpiryDays takes LinkExpires.
                    if (Credentials != "1")
                    {

                        string sBodyMessage = GetXMLValue("Message", XMLString);
                        // A relative path is resolved against the process working directory,
                        // unlike the SendEmailCriteria overload, which prefixes the application
                        // root.
                        StreamReader reader = new StreamReader(sBodyMessage);
                        string readFile = reader.ReadToEnd();
                        readFile = readFile.Replace("[br]", "<br>");
                        readFile = Regex.Replace(readFile, "@FirstName", GetXMLValue("FirstName", XMLString).ToString(), RegexOptions.IgnoreCase);
                        readFile = Regex.Replace(readFile, "@LastName", GetXMLValue("LastName", XMLString).ToString(), RegexOptions.IgnoreCase);
                        readFile = Regex.Replace(readFile, "@OfficeName", GetXMLValue("LocationName", XMLString).ToString(), RegexOptions.IgnoreCase);
                        readFile = Regex.Replace(readFile, "@OfficePhone", GetXMLValue("LocationPhone", XMLString).ToString(), RegexOptions.IgnoreCase);
                        readFile = Regex.Replace(readFile, "@ExpiryDays", GetXMLValue("LinkExpires", XMLString).ToString(), RegexOptions.IgnoreCase);
                        readFile = Regex.Replace(readFile, "@ApplicantId", GetXMLValue("Applicantid", XMLString).ToString(), RegexOptions.IgnoreCase);
                        readFile = Regex.Replace(readFile, "@HEADERLOGO", GetXMLValue("EmailTemplateHdrImage", XMLString).ToString(), RegexOptions.IgnoreCase);
                        readFile = Regex.Replace(readFile, "@FOOTLOGO", GetXMLValue("EmailTemplateFtrImage", XMLString).ToString(), RegexOptions.IgnoreCase);

                        // QA overrides apply only in this branch; the "1" branch below always uses
                        // the XML sender and recipient.
                        if (System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderEmail").Length != 0)
                            mail.From = new MailAddress(System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderEmail"), System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderName"));
                        else
                            mail.From = new MailAddress(SenderEmail, SenderName);

                        mail.Subject = Subject;
                        mail.Body = readFile.ToString();
                        mail.IsBodyHtml = true;


                        if (System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientEmail").Length != 0)
                            mail.To.Add(new MailAddress(System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientEmail"), System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientName")));
                        else
                            mail.To.Add(new MailAddress(RecipientEmail, RecipientName));

                        SmtpClient client = new SmtpClient();
                        NetworkCredential networkCredential = new NetworkCredential();

                        // Port is parsed as a 16-bit number, so an empty Port element throws a
                        // FormatException and a value above 32767 an OverflowException, both
                        // ending in the catch.
                        client.Port = Convert.ToInt16(GetXMLValue("Port", XMLString));
                        client.Host = GetXMLValue("Host", XMLString);
                        networkCredential.UserName = GetXMLValue("Username", XMLString);
                        networkCredential.Password = GetXMLValue("Password", XMLString);
                        // Only the exact text "0" turns SSL off; an empty or missing EnableSSL
                        // element turns it on.
                        if (EnableSSL == "0")
                        {    
                            client.EnableSsl = false;
                         }
                        else
                           client.EnableSsl = true;

                        client.Credentials = networkCredential;

                        client.Send(mail);
                    }

                    else
                    {
                        // A non-empty message argument wins over the XML. The XML Message text
                        // gets the same [br] conversion but no placeholder replacement.
                        if (message.Length == 0)
                        {
                            message = GetXMLValue("Message", XMLString);
                            message = message.Replace("[br]", "<br>");
                        }

                        mail.From = new MailAddress(SenderEmail, SenderName);
                        mail.Subject = Subject;
                        mail.Body = message;
                        mail.IsBodyHtml = BodyisHTML;

                        mail.To.Add(new MailAddress(RecipientEmail, RecipientName));

                        SmtpClient client = new SmtpClient();
                        NetworkCredential networkCredential = new NetworkCredential();
                        // A non-empty Host element selects SMTP settings from the XML, where
                        // EnableSSL must read "true" or "false" for Convert.ToBoolean. Without it,
                        // host, port and login come from the mailSettings section and SSL stays
                        // off.
                        if (GetXMLValue("Host", XMLString).Length != 0)
                        {
                            client.Port = Convert.ToInt32(GetXMLValue("Port", XMLString));
                            client.Host = GetXMLValue("Host", XMLString);
                            networkCredential.UserName = GetXMLValue("Username", XMLString);
                            networkCredential.Password = GetXMLValue("Password", XMLString);
                            client.EnableSsl = Convert.ToBoolean(GetXMLValue("EnableSSL", XMLString));
                        }
                        else
                        {
                            // OpenExeConfiguration reads the executable's configuration file
                            // rather than the web application's, so this fallback reads a
                            // different file from the one-argument overload.
                            System.Configuration.Configuration Config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                            System.Net.Configuration.MailSettingsSectionGroup mailSettings = Config.GetSectionGroup("system.net/mailSettings") as System.Net.Configuration.MailSettingsSectionGroup;

                            if (mailSettings != null)
                            {
                                client.Port = Convert.ToInt32(mailSettings.Smtp.Network.Port);
                                client.Host = mailSettings.Smtp.Network.Host;
                                networkCredential.UserName = mailSettings.Smtp.Network.UserName;
                                networkCredential.Password = mailSettings.Smtp.Network.Password;
                                client.EnableSsl = false;
                            }
                        }

                        client.Credentials = networkCredential;

                        client.Send(mail);
                    }
                    }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends mail described by a SendEmailCriteria object. RawMessage is the body itself or,
        /// when IsMessageinFile is set, a path relative to the application root whose content has
        /// each keyword replaced.
        /// </summary>
        public string SendEmail(SendEmailCriteria EmailCriteriaValues)
        {
            try
            {
                using (MailMessage mail = new MailMessage())
                {
                    string sBodyMessage;

                    sBodyMessage = EmailCriteriaValues.RawMessage;

                    if (EmailCriteriaValues.IsMessageinFile)
                    {
                        
                        StreamReader reader = new StreamReader(HttpRuntime.AppDomainAppPath + EmailCriteriaValues.RawMessage);
                        sBodyMessage = reader.ReadToEnd();
                        // KeyWordName is used as a case-sensitive regular expression, so
                        // characters such as . or $ in a keyword name are read as pattern syntax.
                        foreach (EmailKeywords em in EmailCriteriaValues.emailkeywords)
                            sBodyMessage = Regex.Replace(sBodyMessage, em.KeyWordName, em.KeyWordValue);
                    }

                    if (System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderEmail").Length != 0)
                        mail.From = new MailAddress(System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderEmail"), System.Configuration.ConfigurationManager.AppSettings.Get("QA_SenderName"));
                    else
                        mail.From = new MailAddress(EmailCriteriaValues.SenderEmail, EmailCriteriaValues.SenderName);

                    mail.Subject = EmailCriteriaValues.Subject;
                    mail.Body = sBodyMessage.ToString();

                    if (System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientEmail").Length != 0)
                        mail.To.Add(new MailAddress(System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientEmail"), System.Configuration.ConfigurationManager.AppSettings.Get("QA_RecipientName")));
                    else
                        mail.To.Add(new MailAddress(EmailCriteriaValues.RecipientEmail, EmailCriteriaValues.RecipientName));

                    mail.IsBodyHtml = EmailCriteriaValues.IsBodyHtml;
                    
                    SmtpClient client = new SmtpClient();
                    NetworkCredential networkCredential = new NetworkCredential();

                    // Port must parse as a 16-bit number, as in the XML overload; SSL is on only
                    // for the exact value "Y".
                    client.Port = Convert.ToInt16(EmailCriteriaValues.Port);
                    client.Host = EmailCriteriaValues.Host;
                    networkCredential.UserName = EmailCriteriaValues.UserName;
                    networkCredential.Password = EmailCriteriaValues.Password;

                    if (EmailCriteriaValues.EnableSSL == "Y")
                        client.EnableSsl = true;
                    else
                        client.EnableSsl = false;
                    

                    client.Credentials = networkCredential;

                    client.Send(mail);
                }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        /// <summary>
        /// Parses the XML anew on each call and returns the text of the first element with that tag
        /// name at any depth, or an empty string when there is none. The name match is
        /// case-sensitive, and malformed XML throws an XmlException.
        /// </summary>
        public string GetXMLValue(string xmlNode, string xmlString)
        {
            XmlDocument x = new XmlDocument();
            // With no resolver, the parser does not fetch external resources referenced by the
            // document.
            x.XmlResolver = null;
            x.LoadXml(xmlString);

            XmlNodeList nds = x.GetElementsByTagName(xmlNode);

            if (nds.Count > 0)
                return nds[0].InnerText;
            return "";
        }

        /// <summary>
        /// True when any character is not a Unicode letter or digit, so a space or an underscore
        /// counts; an empty string gives false.
        /// </summary>
        public bool HasSpecialChars(string stringtocheck)
        {
            return stringtocheck.Any(ch => !Char.IsLetterOrDigit(ch));
        }

        /// <summary>
        /// Uses Unicode categories, so letters outside A-Z count too; empty input gives false.
        /// </summary>
        public bool HasLetter(string stringtocheck)
        {
            if (stringtocheck.Any(char.IsLetter))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// char.IsDigit is true for decimal digits of any script, e.g. Arabic-Indic digits, not
        /// only 0-9.
        /// </summary>
        public bool HasDigit(string stringtocheck)
        {
            if (stringtocheck.Any(char.IsDigit))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Accepts either a quoted local part or a dotted one without consecutive dots that ends in
        /// a letter or digit before @. The domain is either a bracketed IPv4 literal or dotted
        /// labels, where the last label has 2 to 24 characters.
        /// </summary>
        public bool ismail(string ismail)
        {
            return Regex.IsMatch(ismail, @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$");
        }

        /// <summary>
        /// Looks up an active supported_apps row by name in the database named by the
        /// WebServicesDSN setting. On success it returns an empty string and fills SupportedAppId
        /// and StaffcomAuthentication; otherwise it returns an error text.
        /// </summary>
        public string ValidateSupportedApp(string SupportedAppName, out string SupportedAppId, out string StaffcomAuthentication)
        {

            DataSet aSet = new DataSet();
            LFIDBConnection aConnection = new LFIDBConnection();

            String aWebServicesDSN = "";
            // The out values are set first, so every return path leaves them defined as "N" and an
            // empty id.
            StaffcomAuthentication = "N";
            SupportedAppId = "";
            if (System.Configuration.ConfigurationManager.AppSettings.Get("WebServicesDSN") == null)
                return "Empty Web Service DSN Name";
            aWebServicesDSN = System.Configuration.ConfigurationManager.AppSettings.Get("WebServicesDSN").ToString();
            // Quotes in the name are doubled. A null name becomes an empty literal, which normally
            // matches no row and leads to the blank-name message.
            string as_SupportedAppDetailsSQL = "select supported_app_id as SupportedAppId, Isnull(staffcom_authentication, 'N') as StaffComAuthentication from supported_apps where active_indicator = 'Y' and app_name = '" + (SupportedAppName ?? "").Replace("'", "''") + "'";
            aConnection.ExecuteSEL(aSet, as_SupportedAppDetailsSQL, aWebServicesDSN, System.Reflection.MethodBase.GetCurrentMethod().Name.ToString());

            // A missing result table is reported as a connection failure.
            if (aSet == null || aSet.Tables.Count == 0)
                return "Error in connecting to database " + System.Configuration.ConfigurationManager.AppSettings.Get("WebServicesDSN");
            if (aSet.Tables[0].Rows.Count == 0)
            {
                if (!string.IsNullOrEmpty(SupportedAppName))
                    return SupportedAppName.ToUpper() + " is not a valid application supported by WELRETRO hosted Webservices";
                else
                    return " Supported App name cannot be blank to authenticate the WELRETRO hosted Webservices";
            }
            // Only the first row is read if several active rows share the name; the SQL Isnull has
            // already turned a null staffcom_authentication into "N".
            SupportedAppId = aSet.Tables[0].Rows[0]["SupportedAppId"].ToString();
            StaffcomAuthentication = aSet.Tables[0].Rows[0]["StaffComAuthentication"].ToString();
            return "";
        }
    }
}
