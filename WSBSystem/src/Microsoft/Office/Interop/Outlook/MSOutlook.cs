/*
 * Declares a small part of the Outlook COM object model as embedded interop types: two enums and
 * interfaces for a recipient, a recipient collection and a mail item. TypeIdentifier turns on type
 * equivalence, so the runtime treats each type as the Outlook interop type with the same
 * identifier. The program can then use these types without shipping the interop assembly. Every
 * member is reached through COM. DispId gives each member's dispatch id, and InternalCall marks
 * members whose bodies the runtime supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// These values cross the COM boundary as plain integers, so they must match the numbers
    /// Outlook uses. The values 2 and 3 are not defined here.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlAttachmentType")]
    public enum OlAttachmentType : int
    {
        olByValue = 1,
        olByReference = 4,
        olEmbeddeditem = 5,
        olOLE = 6
    }

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType : int
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3,
        olJournalItem = 4,
        olNoteItem = 5,
        olPostItem = 6,
        olDistributionListItem = 7,
        /// <summary>
        /// Numbering jumps from 7 to 11, so these two members are not one more than the member
        /// before them.
        /// </summary>
        olMobileItemSMS = 11,
        olMobileItemMMS = 12
    }

    [Guid("00063045-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    public interface Recipient
    {
        /// <summary>
        /// Type is a plain int rather than an enum, so callers pass the numeric recipient kind
        /// directly.
        /// </summary>
        [DispId(3093)]
        int Type
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3093)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3093)]
            [param: In]
            set;
        }

        [DispId(113)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Resolve();
    }


    [DefaultMember("Item")]
    [TypeIdentifier]
    [Guid("0006303B-0000-0000-C000-000000000046")]
    [ComImport]
    public interface Recipients : IEnumerable
    {
        [DispId(111)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Recipient Add([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }

    [TypeIdentifier]
    [Guid("00063034-0000-0000-C000-000000000046")]
    [ComImport]
    public interface _MailItem
    {
        [DispId(63509)]
        Attachments Attachments { [DispId(63509)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(61502)]
        Inspector GetInspector { [DispId(61502)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(55)]
        string Subject
        {
            [DispId(55)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(55)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(61606)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Display([In, Optional, MarshalAs(UnmanagedType.Struct)] object Modal);

        [DispId(61512)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();

        [DispId(63508)]
        Recipients Recipients { [DispId(63508)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
