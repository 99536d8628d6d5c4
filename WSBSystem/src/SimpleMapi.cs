using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace WSBSystem
{
    /// <summary>
    /// The system's simple mail interface (MAPISendMail in MAPI32.DLL): hands a message with its
    /// recipients and attached files to the mail program, which shows it for the user to send.
    /// It names no WPF type; MapiInter wraps it for the windows.
    /// </summary>
    internal static class SimpleMapi
    {
        public const int SUCCESS_SUCCESS = 0;
        public const int MAPI_USER_ABORT = 1;
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public int flFlags;
            public IntPtr lpOriginator;
            public int nRecipCount;
            public IntPtr lpRecips;
            public int nFileCount;
            public IntPtr lpFiles;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int ulReserved;
            public int ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public int ulEIDSize;
            public IntPtr lpEntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int ulReserved;
            public int flFlags;
            public int nPosition;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);

        /// <summary>
        /// Opens the message in the mail program, owned by the window hOwner (or none).
        /// </summary>
        /// <returns>MAPI's answer: SUCCESS_SUCCESS, MAPI_USER_ABORT, or the mail program's error.</returns>
        public static int SendMail(IntPtr hOwner, string strSubject, string strBody, List<MailRecipient> vRecipients, List<string> vFiles)
        {
            List<MapiRecipDesc> vRecips = vRecipients.ConvertAll(r => new MapiRecipDesc
            {
                ulRecipClass = (int)r._recipientType,
                lpszName = string.IsNullOrEmpty(r._displayName) ? r._address : r._displayName,
                lpszAddress = "SMTP:" + r._address
            });
            List<MapiFileDesc> vFileDescs = vFiles.ConvertAll(f => new MapiFileDesc { nPosition = -1, lpszPathName = f, lpszFileName = Path.GetFileName(f) });
            MapiMessage message = new MapiMessage
            {
                lpszSubject = strSubject,
                lpszNoteText = strBody,
                nRecipCount = vRecips.Count,
                lpRecips = ToNative(vRecips),
                nFileCount = vFileDescs.Count,
                lpFiles = ToNative(vFileDescs)
            };
            try
            {
                return MAPISendMail(IntPtr.Zero, hOwner, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                FreeNative<MapiRecipDesc>(message.lpRecips, vRecips.Count);
                FreeNative<MapiFileDesc>(message.lpFiles, vFileDescs.Count);
            }
        }

        private static IntPtr ToNative<T>(List<T> vItems)
        {
            if (vItems.Count == 0)
                return IntPtr.Zero;
            int iSize = Marshal.SizeOf(typeof(T));
            IntPtr p = Marshal.AllocHGlobal(iSize * vItems.Count);
            for (int i = 0; i < vItems.Count; i++)
                Marshal.StructureToPtr(vItems[i], p + i * iSize, false);
            return p;
        }

        private static void FreeNative<T>(IntPtr p, int iCount)
        {
            if (p == IntPtr.Zero)
                return;
            int iSize = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < iCount; i++)
                Marshal.DestroyStructure(p + i * iSize, typeof(T));
            Marshal.FreeHGlobal(p);
        }
    }
}
