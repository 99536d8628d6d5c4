using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using WSBUtility;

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
    /// A new message in the user's mail program, with subject, body, addressees and attached
    /// files, that the user completes and sends there. It goes through the system's simple mail
    /// interface (SimpleMapi), which hands it to whichever mail program the system has for mail
    /// (Notes too, when the user sends by Notes). Where no mail program answers, the user is told.
    /// </summary>
    public class MapiInter
    {
        private readonly string m_Subject;
        private readonly string m_Body;
        private readonly List<string> m_AttachFiles;
        private readonly List<MailRecipient> m_Recipients;
        private readonly Window m_Owner;

        public MapiInter(bool bSendByNotes, string strSubject, string strBody, List<string> vAttachFiles, List<MailRecipient> vRecipients, Window owner)
        {
            m_Subject = strSubject;
            m_Body = strBody;
            m_AttachFiles = vAttachFiles ?? new List<string>();
            m_Recipients = vRecipients ?? new List<MailRecipient>();
            m_Owner = owner;
        }

        /// <summary>
        /// Opens the message; false when the user cancels it or it fails, and a failure is told to
        /// the user.
        /// </summary>
        public bool ShowDialog()
        {
            string strError;
            try
            {
                int iResult = SimpleMapi.SendMail(m_Owner == null ? IntPtr.Zero : new WindowInteropHelper(m_Owner).Handle, m_Subject, m_Body, m_Recipients, m_AttachFiles);
                if (iResult == SimpleMapi.SUCCESS_SUCCESS || iResult == SimpleMapi.MAPI_USER_ABORT)
                    return iResult == SimpleMapi.SUCCESS_SUCCESS;
                strError = "MAPI error " + iResult;
            }
            catch (Exception ex)
            {
                // No MAPI32.DLL or no MAPISendMail in it: no mail program is installed.
                strError = ex.Message;
            }
            WSSystem.GetSystem().WriteLog("MapiInter", LOG_LEVEL.ERROR, "SendMail: " + strError);
            WSSystem.GetSystem().ShowMessageBox(WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_SENDMAIL_FAIL) + Environment.NewLine + strError,
                MessageBoxButton.OK, m_Owner, MessageBoxImage.Asterisk);
            return false;
        }
    }
}
