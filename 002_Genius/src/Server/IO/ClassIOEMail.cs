/*
 * Keeps one SmtpClient built by IOInit from the parameters and reused by each IOSend. IODestroy
 * disposes it and sets it to null, after which IOSend answers null until IOInit runs again.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace Server.IO
{
    /// <summary>
    /// Output only: IOSend(subject, body lines...) sends one mail from From to To through the SMTP
    /// server at Host and Port, logging in with User and Password when they are given.
    /// </summary>
    public class ClassIOEMail : ClassIOBase
    {
        private SmtpClient _smtp = null;

        public static string getType()
        {
            return "EMail";
        }

        public override bool IOInit()
        {
            int port;
            // Port must parse as an int; User and Password are optional, so leaving them out does
            // not fail init.
            if (!_parameters.ContainsKey("Host") || !_parameters.ContainsKey("From") || !_parameters.ContainsKey("To")
                || !_parameters.ContainsKey("Port") || !int.TryParse(_parameters["Port"], out port))
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassIOEMail.IOInit " + _IOName + ": Host, Port, From and To are needed", 891, ConsoleColor.Red, true);
                return false;
            }
            _smtp = new SmtpClient(_parameters["Host"], port);
            if (_parameters.ContainsKey("User"))
            {
                // A User given without Password logs in with an empty password.
                _smtp.Credentials = new NetworkCredential(_parameters["User"], _parameters.ContainsKey("Password") ? _parameters["Password"] : "");
            }
            return true;
        }

        public override bool IODestroy()
        {
            _smtp?.Dispose();
            _smtp = null;
            return true;
        }

        public override string[] IOSend(string[] Params)
        {
            try
            {
                // No open client, or no subject in Params, sends nothing.
                if (_smtp == null || Params.Length == 0)
                {
                    return null;
                }
                // Params[0] is the subject and the rest are joined with CRLF into the body. For
                // example {"Alarm","a","b"} gives subject Alarm and body a CRLF b, and a subject
                // alone gives an empty body.
                using (MailMessage mail = new MailMessage(_parameters["From"], _parameters["To"], Params[0], String.Join("\r\n", Params, 1, Params.Length - 1)))
                {
                    _smtp.Send(mail);
                }
                return new string[0];
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassIOEMail.IOSend " + _IOName, 891, ConsoleColor.Red, ex, true);
                return null;
            }
        }
    }
}
