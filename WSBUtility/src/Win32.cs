using System;
using System.Runtime.InteropServices;

namespace WSBUtility
{
    public class Win32
    {
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int RegisterWindowMessage(string msgName);

        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key,
        string val, string filePath);

        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key,
        string def, System.Text.StringBuilder retVal, int size, string filePath);


        [DllImport("Kernel32.dll")]
        public static extern Int32 WideCharToMultiByte(UInt32 CodePage,
                                  UInt32 dwFlags,
                                  [MarshalAs(UnmanagedType.LPWStr)] string lpWideCharStr,
                                  Int32 cchWideChar,
                                  [MarshalAs(UnmanagedType.LPArray)] byte[] lpMultiByteStr,
                                  Int32 cbMultiByte,
                                  IntPtr lpDefaultChar,
                                  out bool lpUsedDefaultChar);

        [DllImport("Kernel32.dll")]
        public static extern Int32 MultiByteToWideChar(UInt32 CodePage,
                            UInt32 dwFlags,
                            [MarshalAs(UnmanagedType.LPArray)] byte[] lpMultiByteStr,
                            Int32 cbMultiByte,
                            [MarshalAs(UnmanagedType.LPArray), Out]byte[] lpWideCharStr,
                            Int32 cchWideChar);
    }
}
