/*
 * Wraps two functions exported by PPIni.dll that read and write one key of a named section in a
 * given profile file, passing strings as ANSI through unmanaged memory. GetProfileValue gives the
 * native reader a zeroed 1024-byte buffer and turns its contents back into a string.
 * SetProfileValue copies the value into unmanaged memory for the native writer. Both log and
 * swallow exceptions from the native call, free their buffers and return the native result.
 */
using System;
using System.Runtime.InteropServices;

namespace WCExpress
{
    public class PPIni
    {
        #region Windows Native API
        //PPIni.dll
        [DllImport("PPIni.dll", EntryPoint = "PPGetProfileValue")]
        static extern int PPGetProfileValue(
           [MarshalAs(UnmanagedType.LPStr)]
        string lpAppName,
        [MarshalAs(UnmanagedType.LPStr)]
        string keyName,
            ref uint dwType,
            IntPtr szbuf,
            ref uint nSize,
            [MarshalAs(UnmanagedType.LPStr)]
        string csFileName
           );

        [DllImport("PPIni.dll", EntryPoint = "PPSetProfileValue")]
        static extern int PPSetProfileValue(
            [MarshalAs(UnmanagedType.LPStr)]
        string lpAppName,
        [MarshalAs(UnmanagedType.LPStr)]
        string keyName,
            uint dwType,
            IntPtr szbuf,
            uint nSize,
            [MarshalAs(UnmanagedType.LPStr)]
        string csFileName
           );
        #endregion

        public PPIni()
        {
            // use default constructor
        }

        /// <summary>
        /// Returns the native result, but returns 0 whenever the native call leaves dwType
        /// non-zero; if the call throws, ret stays 0. strData is always overwritten.
        /// </summary>
        public int GetProfileValue(string strAppName, string strKey, ref string strData, string strFileName)
        {
            IntPtr pStr;
            uint numBytes, dwType;
            string strRtn;
            const int cch = 1024;

            pStr = Marshal.AllocHGlobal(cch);
            // Zero fill makes the buffer read as an empty string if the native call writes nothing
            // or throws.
            for (int i = 0; i < cch; i++)
                Marshal.WriteByte(pStr, i, 0x00);
            dwType = 0;
            numBytes = (uint)cch;
            int ret = 0;
            try
            {
                ret = PPGetProfileValue(strAppName, strKey, ref dwType, pStr, ref numBytes, strFileName);
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[PPIni]GetProfileValue, Error Msg: " + ex.Message);
            }

            strRtn = Marshal.PtrToStringAnsi(pStr);
            Marshal.FreeHGlobal(pStr);
            strData = strRtn;

            if (dwType != 0)
                return 0;

            return ret;
        }

        public int SetProfileValue(string strAppName, string strKey,
            string strData, string strFileName)
        {
            IntPtr p;
            uint dwType;
            uint numBytes;
            int err = 0;

            // The copy is freed after the call even if the call throws, because the exception is
            // caught.
            p = Marshal.StringToHGlobalAnsi(strData);
            dwType = 0;
            numBytes = 1024u;
            try
            {
                err = PPSetProfileValue(strAppName, strKey, dwType, p, numBytes, strFileName);
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[PPIni]SetProfileValue, Error Msg: " + ex.Message);
            }

            Marshal.FreeHGlobal(p);
            return err;
        }
    }
}
