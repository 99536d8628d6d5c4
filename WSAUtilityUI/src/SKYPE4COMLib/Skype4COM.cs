/*
 * Declares a small part of the Skype4COM type library as embedded interop types. With ComImport
 * and TypeIdentifier, the runtime matches these local declarations to the COM types by GUID and
 * name. The client interface can start the client and open the add-contact dialog, and calls reach
 * the COM object by DispId. The enums hold status and message-type values, and the delegates give
 * the handler signatures for user-status and online-status events.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SKYPE4COMLib
{
    [Guid("838731B0-88E7-4BED-81DC-B35CA8433341")]
    [TypeIdentifier]
    [ComImport]
    public interface IClient
    {
        /// <summary>
        /// DispId 1 is the dispatch number the COM object expects, and InternalCall means the
        /// method has no managed body.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Start([In] bool Minimized = false, [In] bool Nosplash = false);

        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OpenAddContactDialog([In] [MarshalAs(UnmanagedType.BStr)] string
            Username = "");
    }

    [Guid("93F10C8A-D3E5-4E62-9315-1A5D21C9DBC3")]
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TOnlineStatus")]
    public enum TOnlineStatus
    {
        /// <summary>
        /// Because -1 marks an unknown status, olsOffline is 0 and the rest count up to olsSkypeMe
        /// at 6.
        /// </summary>
        olsUnknown = -1,
        olsOffline,
        olsOnline,
        olsAway,
        olsNotAvailable,
        olsDoNotDisturb,
        olsSkypeOut,
        olsSkypeMe,
    }

    [Guid("FBAB58DC-9C60-4EE6-9826-26EE2335DD0A")]
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TUserStatus")]
    public enum TUserStatus
    {
        /// <summary>
        /// Counting from -1 here, cusOffline is 0 and cusSkypeMe ends at 7.
        /// </summary>
        cusUnknown = -1,
        cusOffline,
        cusOnline,
        cusAway,
        cusNotAvailable,
        cusDoNotDisturb,
        cusInvisible,
        cusLoggedOut,
        cusSkypeMe,
    }

    [Guid("48A2B076-BA6A-433B-8065-314987C89CC1")]
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TSmsMessageType")]
    public enum TSmsMessageType
    {
        smsMessageTypeUnknown = -1,
        smsMessageTypeIncoming,
        smsMessageTypeOutgoing,
        smsMessageTypeCCRequest,
        smsMessageTypeCCSubmit,
    }

    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_UserStatusEventHandler")]
    public delegate void _ISkypeEvents_UserStatusEventHandler([In] TUserStatus Status);

    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_OnlineStatusEventHandler")]
    public delegate void _ISkypeEvents_OnlineStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] User pUser, [In] TOnlineStatus Status);
}
