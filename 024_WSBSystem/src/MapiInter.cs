using System;
using System.Collections.Generic;
using System.Windows;

namespace WSBSystem
{
    /// <summary>
    /// One addressee of a message that MapiInter opens.
    /// </summary>
    public class MailRecipient
    {
        public enum MailRecipientType
        {
            RECIPIENT_TO = 1,
            RECIPIENT_CC,
            RECIPIENT_BCC,
            RECIPIENT_FORWARD
        }

        public string _address;
        public string _displayName;
        public MailRecipientType _recipientType;

        public MailRecipient(string address, string displayName, MailRecipientType recipientType)
        {
            _address = address;
            _displayName = displayName;
            _recipientType = recipientType;
        }
    }

    /// <summary>
    /// A new message in the user's mail program, with subject, body and addressees, that the user
    /// completes and sends there. It opens through a mailto: URI, so whichever mail program the
    /// system has for mail (Notes too, when the user sends by Notes) receives it. Such a URI carries
    /// no attachment, so files to attach are left to the user.
    /// </summary>
    public class MapiInter
    {
        private readonly string m_Subject;
        private readonly string m_Body;
        private readonly List<MailRecipient> m_Recipients;
        private readonly Window m_Owner;

        public MapiInter(bool bSendByNotes, string strSubject, string strBody, List<string> vAttachFiles, List<MailRecipient> vRecipients, Window owner)
        {
            m_Subject = strSubject;
            m_Body = strBody;
            m_Recipients = vRecipients ?? new List<MailRecipient>();
            m_Owner = owner;
        }

        /// <summary>
        /// Opens the message; a failure is told to the user.
        /// </summary>
        public bool ShowDialog()
        {
            List<string> to = new List<string>(), cc = new List<string>(), bcc = new List<string>();
            foreach (MailRecipient recipient in m_Recipients)
            {
                if (recipient._recipientType == MailRecipient.MailRecipientType.RECIPIENT_CC)
                    cc.Add(recipient._address);
                else if (recipient._recipientType == MailRecipient.MailRecipientType.RECIPIENT_BCC)
                    bcc.Add(recipient._address);
                else
                    to.Add(recipient._address);
            }
            string strError = MailToUtility.SendMailToURI(to, cc, bcc, m_Subject, m_Body);
            if (string.IsNullOrEmpty(strError))
                return true;
            WSSystem.GetSystem().ShowMessageBox(WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_SENDMAIL_FAIL) + Environment.NewLine + strError,
                MessageBoxButton.OK, m_Owner, MessageBoxImage.Asterisk);
            return false;
        }
    }
}
