using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


namespace WSBUtility
{
    public class WSUtility
    {
        #region Variables
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        private const int VER_NT_WORKSTATION = 1;
        private const int VER_NT_DOMAIN_CONTROLLER = 2;
        private const int VER_NT_SERVER = 3;
        private const int VER_SUITE_SMALLBUSINESS = 1;
        private const int VER_SUITE_ENTERPRISE = 2;
        private const int VER_SUITE_TERMINAL = 16;
        private const int VER_SUITE_DATACENTER = 128;
        private const int VER_SUITE_SINGLEUSERTS = 256;
        private const int VER_SUITE_PERSONAL = 512;
        private const int VER_SUITE_BLADE = 1024;
        private const int VER_SUITE_STORAGE_SERVER = 8192;
        private const int VER_SUITE_WH_SERVER = 32768;
        private const int SM_SERVERR2 = 89;
        private const string ERR = "取得失敗";
        #endregion

        [DllImport("kernel32.dll")]
        static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);
        [DllImport("user32.dll")]
        static extern int GetSystemMetrics(int nIndex);

        public static bool IsStringNullOrEmpty(string str)
        {
            if (String.IsNullOrEmpty(str))
                return true;

            bool isNotEmpty = false;

            foreach (char ch in str)
            {
                if (ch != ' ' && ch != '\n' && ch != '\r')
                {
                    isNotEmpty = true;
                    break;
                }

            }

            return isNotEmpty == false;
        }

        public static string ByteToHexString(byte[] bytes)
        {
            string retString = string.Empty;
            if (bytes != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int iIndex = 0; iIndex < bytes.Length; ++iIndex)
                {
                    sb.Append(bytes[iIndex].ToString("X2"));
                }
                retString = sb.ToString();
            }
            return retString;
        }

        public static byte[] HexToByte(string hexString)
        {
            try
            {
                byte[] returnBytes = new byte[hexString.Length / 2];
                for (int i = 0; i < returnBytes.Length; i++)
                {
                    returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
                }
                return returnBytes;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return null;
            }
        }

        public static string DeCrypt(string strWord, string strKey)
        {
            return decrypt(HexToByte(strWord), strKey);
        }
        public static string Encrypt(string strWord, string strKey)
        {
            return ByteToHexString(encrypt(strWord, strKey));
        }

        private static string decrypt(byte[] byte_ciphertext, string serKey)
        {
            string plaintext = "";
            var cipherbytes = byte_ciphertext;
            var keybytes = Encoding.UTF8.GetBytes(serKey);

            var hash = new MD5CryptoServiceProvider();
            var md5bytes = hash.ComputeHash(keybytes);
            var rgd = new RijndaelManaged();
            var decryptor = rgd.CreateDecryptor(md5bytes, md5bytes);
            try
            {
                var plain_data = decryptor.
                    TransformFinalBlock(cipherbytes, 0, cipherbytes.Length);
                plaintext = Encoding.UTF8.GetString(plain_data);
            }
            catch (System.Exception)
            {

            }
            return plaintext;
        }
        private static byte[] encrypt(string strWord, string serKey)
        {
            if (strWord != null)
            {
                var plainbytes = Encoding.UTF8.GetBytes(strWord);
                var keybytes = Encoding.UTF8.GetBytes(serKey);

                var hash = new MD5CryptoServiceProvider();
                var md5bytes = hash.ComputeHash(keybytes);

                var rgd = new RijndaelManaged();
                var encryptor = rgd.CreateEncryptor(md5bytes, md5bytes);
                return encryptor.TransformFinalBlock(plainbytes, 0, plainbytes.Length);
            }
            return null;
        }

        /// <summary>
        /// 將unicode 轉換為ansi
        /// </summary>
        /// <param name="stUnis"></param>
        /// <returns></returns>
        public static char[] UniStrToAnsiChar(string stUnis)
        {
            Encoding ascii = Encoding.ASCII;
            Encoding unicode = Encoding.Unicode;
            byte[] unicodeBytes = unicode.GetBytes(stUnis);
            //Perform the conversion from one encoding to the other.
            byte[] asciiBytes = Encoding.Convert(unicode, ascii, unicodeBytes);
            char[] asciiChars = new char[ascii.GetCharCount(asciiBytes, 0, asciiBytes.Length)];

            ascii.GetChars(asciiBytes, 0, asciiBytes.Length, asciiChars, 0);

            return asciiChars;
        }

        /// <summary>
        /// 驗證email是否合法
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool IsValidEmail(string email)
        {
            Regex emailChecker = new Regex(@"(?<email>[\da-zA-Z_]+@([-\dA-Za-z]+\.)+[a-zA-Z]{2,})");
            return emailChecker.IsMatch(email);
        }

        /// <summary>
        /// http請求URL轉碼
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        public static string GetUTF8(string strSource)
        {
            string strOut = "";
            if (strSource == null)
                return null;

            byte[] bytes = Encoding.UTF8.GetBytes(strSource);

            for (int i = 0; i < bytes.Length; i++)
            {
                string c = String.Format("{0}", "%" + bytes[i].ToString("X").PadLeft(2, '0'));
                strOut += c;
            }
            return strOut;
        }


        /// <summary>
        /// 檢驗路徑字串格式是否有效
        /// </summary>
        /// <param name="strPath"></param>
        public static void CheckPathValidate(ref string strPath)
        {
            if (!String.IsNullOrEmpty(strPath))
            {
                if (strPath.Substring(strPath.Length - 1, 1) == "\\")
                    return;
                else
                    strPath += "\\";

                if (strPath.Length >= 2 && strPath.Substring(strPath.Length - 2, 1) == "\\")
                    strPath.Remove(strPath.Length - 2, 1);

            }
        }

        /// <summary>
        /// 是否為asia地區語套系
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsBelongAsia(string str)
        {
            if (str == null)
                return false;
            foreach (char c in str)
            {
                if (c >= 0x2E80 && c <= 0x9FA5)
                    return true;

                if (c >= 0xAC00 && c <= 0xD7A3)
                    return true;
            }
            return false;
        }

        public static string GetFlashPlayerVersionString()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayer");
            if (key != null)
            {
                String[] arr = Convert.ToString(key.GetValue("CurrentVersion")).Split(','); ;
                if (arr.Length == 4) // ex:"11,1,102,64"
                {
                    String first = arr[0];
                    String second = arr[1];
                    String build = arr[2];
                    return first + "." + second + "%20r" + build;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Deep clone any C# object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Source"></param>
        /// <returns></returns>
        public static T Clone<T>(T Source)
        {
            if (typeof(T).IsSerializable)
            {
                IFormatter formatter = new BinaryFormatter();
                Stream stream = new MemoryStream();
                using (stream)
                {
                    formatter.Serialize(stream, Source);
                    stream.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        T obj = (T)formatter.Deserialize(stream);
                        stream.Close();
                        return obj;

                    }
                    catch (Exception ex)
                    {
                        ex.Message.ToString();
                        return default(T);
                    }
                }
            }
            return default(T);

        }

        /// <summary>
        /// New ID for a card, category or map entry: a GUID string, also used in file names
        /// </summary>
        public static string GetWCID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Replaces every occurrence of strOld in strSource by strNew
        /// </summary>
        public static void ReplaceString(string strOld, string strNew, ref string strSource)
        {
            if (!String.IsNullOrEmpty(strSource) && !String.IsNullOrEmpty(strOld))
                strSource = strSource.Replace(strOld, strNew);
        }

        /// <summary>
        /// Replaces strOld by strNew until strSource holds no strOld any more
        /// </summary>
        public static void ReplaceAllString(string strOld, string strNew, ref string strSource)
        {
            do
                ReplaceString(strOld, strNew, ref strSource);
            while (!String.IsNullOrEmpty(strSource) && !String.IsNullOrEmpty(strOld) && strSource.Contains(strOld)
                   && (strNew == null || !strNew.Contains(strOld)));
        }

        /// <summary>
        /// Time from tStart to tEnd
        /// </summary>
        public static TimeSpan GetTimeDef(DateTime tStart, DateTime tEnd)
        {
            return tEnd - tStart;
        }

        /// <summary>
        /// Keeps only what a phone call accepts: a leading '+', digits, and the extension part after the number
        /// (from the first letter, '#' or ','); drops spaces, dashes, dots and brackets.
        /// </summary>
        /// <returns>true when the number was changed</returns>
        public static bool FixPhoneBeforeSkypout(ref string strPhone)
        {
            if (String.IsNullOrEmpty(strPhone))
                return false;

            StringBuilder sb = new StringBuilder();
            string strTrim = strPhone.Trim();
            int i = 0;
            for (; i < strTrim.Length; i++)
            {
                char c = strTrim[i];
                if (Char.IsDigit(c) || (c == '+' && sb.Length == 0))
                    sb.Append(c);
                else if (Char.IsLetter(c) || c == '#' || c == ',')
                    break;
            }
            if (i < strTrim.Length)
                sb.Append(strTrim.Substring(i));

            string strFixed = sb.ToString();
            bool bFix = strFixed != strPhone;
            strPhone = strFixed;
            return bFix;
        }
    }
}
