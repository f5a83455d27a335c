/*
 * Sends one HTML email over SMTP, built from values the caller sets on the public properties
 * before calling SendMail. While building the message it appends a readable trace to the caller's
 * log string, passed by ref, covering host, sender, SSL, port, subject, each recipient and the
 * body. A failure during Send is written into that trace and returns false. A failure while
 * preparing the message is instead appended to an error log file in the web application, only if
 * that file already exists, and also returns false.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Web;

namespace DALRETRO.DAL
{
    public class Email
    {
        public string _MailHost { get; set; }
        public string _Username { get; set; }
        public string _Password { get; set; }
        public Boolean IsSSLEnabled { get; set; }
        public short _ComPortNo { get; set; }
        public string _MailFrom { get; set; }
        /// <summary>
        /// Items are read through ToString; empty strings are skipped, and a null item throws and
        /// reaches the outer catch.
        /// </summary>
        public ArrayList _MailTo
        {
            get { return MailTo; }
            set { MailTo = value; }
        }
        public ArrayList _MailCC
        {
            get { return MailCC; }
            set { MailCC = value; }
        }
        public string _MailSubject { get; set; }
        public string _MailBody { get; set; }

        /// <summary>
        /// Filled and written only in the outer catch.
        /// </summary>
        private string LogText = string.Empty;
        private ArrayList MailTo = new ArrayList();
        private ArrayList MailCC = new ArrayList();

        public Boolean SendMail(ref string EmailLog)
        {
            try
            {
                SmtpClient objSMTPClient = new SmtpClient();
                MailMessage objMailMessage = new MailMessage();

                objSMTPClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                objSMTPClient.Host = _MailHost;
                // When no username is set, the sender address doubles as the login name.
                objSMTPClient.Credentials = new NetworkCredential(string.IsNullOrEmpty(_Username) ? _MailFrom : _Username, _Password);
                EmailLog = EmailLog + "Host :" + _MailHost + Environment.NewLine;
                EmailLog = EmailLog + "Mail From :" + _MailFrom + Environment.NewLine;
                // Writes a fixed mask into the trace instead of the password.
                EmailLog = EmailLog + "Password :" + "******" + Environment.NewLine;
                // With SSL the configured port is used; without it the port is always 25, whatever
                // _ComPortNo holds.
                if (IsSSLEnabled)
                {
                    objSMTPClient.EnableSsl = true;
                    EmailLog = EmailLog + "SSL Enabled :YES" + Environment.NewLine;
                    objSMTPClient.Port = _ComPortNo;
                    EmailLog = EmailLog + "Port No :" + _ComPortNo + Environment.NewLine;
                }
                else
                {
                    EmailLog = EmailLog + "SSL Enabled :NO" + Environment.NewLine;
                    objSMTPClient.Port = Convert.ToInt16(25);
                    EmailLog = EmailLog + "Port No :" + Convert.ToInt16(25) + Environment.NewLine;
                }
                objMailMessage.From = new MailAddress(_MailFrom, "Sales Tracker");
                EmailLog = EmailLog + "Email From :" + _MailFrom + Environment.NewLine;

                objMailMessage.Subject = _MailSubject;
                EmailLog = EmailLog + "Subject :" + _MailSubject + Environment.NewLine;

                for (int i = 0; i < _MailCC.Count; i++)
                {
                    if (!string.IsNullOrEmpty(_MailCC[i].ToString()))
                    {
                        objMailMessage.CC.Add(new MailAddress(_MailCC[i].ToString()));
                        EmailLog = EmailLog + "Mail CC  :" + _MailCC[i].ToString() + Environment.NewLine;
                    }
                }

                for (int i = 0; i < _MailTo.Count; i++)
                {
                    if (!string.IsNullOrEmpty(_MailTo[i].ToString()))
                    {
                        objMailMessage.To.Add(new MailAddress(_MailTo[i].ToString()));
                        EmailLog = EmailLog + "Mail To  :" + _MailTo[i].ToString() + Environment.NewLine;
                    }
                }
                // Newlines become <br/> because the body is sent as HTML; a null body throws here
                // and goes to the outer catch.
                objMailMessage.Body = _MailBody.Replace("\n", "<br/>");
                EmailLog = EmailLog + "Mail Body :" + _MailBody.Replace("\n", "<br/>") + Environment.NewLine;
                objMailMessage.IsBodyHtml = true;
                // This inner block catches only failures of Send, recording the message with an
                // India-time timestamp in 12-hour form.
                try
                {
                    objSMTPClient.Send(objMailMessage);
                    EmailLog = EmailLog + "Email Sent Successfully " + TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "India Standard Time").ToString("dd-MM-yyyy hh:mm tt") + Environment.NewLine;
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    EmailLog = EmailLog + "SOME PROBLEM OCCURED " + ex.Message + " " + TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "India Standard Time").ToString("dd-MM-yyyy hh:mm tt") + Environment.NewLine;
                    return false;
                }
                finally
                {
                    // Runs after either outcome of Send, so the message is disposed whether or not
                    // delivery succeeded.
                    objMailMessage.Dispose();
                }
            }
            catch (Exception ex)
            {
                #region LogFile

                // The header line stamps India time. The message text and stack trace follow it.
                LogText = "==================" + TimeZoneInfo.ConvertTimeBySystemTimeZoneId(System.DateTime.Now, "India Standard Time").ToString("dd-MM-yyyy HH:mm ss tt") + "==================" + Environment.NewLine;

                LogText = LogText + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine;

                // MapPath depends on HttpContext.Current, and the text is appended only when the
                // file already exists; otherwise nothing is recorded.
                var var = HttpContext.Current.Server.MapPath("/Upload/LogFiles/ErrorLog.txt");

                if (!string.IsNullOrEmpty(var))
                {
                    if (System.IO.File.Exists(var))
                    {
                        using (StreamWriter oStreamWriter = new StreamWriter(var, true))
                        {
                            oStreamWriter.Write(LogText);
                            oStreamWriter.Close();
                        }
                    }
                }

                #endregion LogFile

                return false;
            }
        }
    }
}
