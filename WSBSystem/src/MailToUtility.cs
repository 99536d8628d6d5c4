using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WSBSystem
{
    /// <summary>
    /// Opens a new message in the user's default mail program through a mailto: URI.
    /// </summary>
    public static class MailToUtility
    {
        /// <summary>
        /// Builds the mailto: URI from the recipients, subject and body and hands it to the shell.
        /// </summary>
        /// <returns>Empty on success, else the error text.</returns>
        public static string SendMailToURI(List<string> to, List<string> cc, List<string> bcc, string subject, string body)
        {
            try
            {
                Process.Start(GetMailToURI(to, cc, bcc, subject, body));
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private static string GetMailToURI(List<string> to, List<string> cc, List<string> bcc, string subject, string body)
        {
            List<string> query = new List<string>();
            if (cc != null && cc.Count > 0)
                query.Add("cc=" + Uri.EscapeDataString(string.Join(",", cc)));
            if (bcc != null && bcc.Count > 0)
                query.Add("bcc=" + Uri.EscapeDataString(string.Join(",", bcc)));
            if (!string.IsNullOrEmpty(subject))
                query.Add("subject=" + Uri.EscapeDataString(subject));
            if (!string.IsNullOrEmpty(body))
                query.Add("body=" + Uri.EscapeDataString(body));

            string strUri = "mailto:" + (to == null ? "" : string.Join(",", to));
            if (query.Count > 0)
                strUri += "?" + string.Join("&", query);
            return strUri;
        }
    }
}
