/*
 * Mirrors the Win32 COPYDATASTRUCT layout: a tag value, a byte count and a data pointer.
 */
using System;

namespace WSAUtilityUI
{
    struct COPYDATASTRUCT
    {
        public UIntPtr dwData;
        public uint cbData;
        public IntPtr lpData;
    }

}
