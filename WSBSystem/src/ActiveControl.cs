/*
 * Keeps a per-day counter in an encrypted file name inside a given directory. Initial reads
 * today's count from the first ".ser" file it finds, and on any failure writes a fresh marker file
 * instead. PlusCount, Uninitial and that fallback all go through GeneralDateTimeLimitFile, which
 * writes a new marker only when needed. The marker name is the hex form of encrypt's output, and
 * Initial reverses this with decrypt. Initial must run first, since it sets the directory path
 * that every later file operation uses.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using WSBUtility;
using System.Windows;

namespace WSBSystem
{
    public class ActiveControl
    {
        public bool IsActived
        {
            get { return m_bActived; }
            set { m_bActived = value; }
        }
        /// <summary>
        /// Starts as true; nothing in this class changes it except the IsActived setter.
        /// </summary>
        bool m_bActived = true;
        int m_DateCount = 0;
        string m_strActivePath;
        DateTime m_CurrDateTime;
       

        static int m_nMaxCount = 2;
        /// <summary>
        /// Compares only year, month and day, so any time of the current day counts as a match.
        /// </summary>
        bool IsCurrentDate()
        {
            if (m_CurrDateTime.Year == DateTime.Now.Year && m_CurrDateTime.Month == DateTime.Now.Month && m_CurrDateTime.Day == DateTime.Now.Day)
            {
                return true;
            }
            return false;
        }

       public void Initial(string strActivePath) 
        {
            try
            {
                m_strActivePath = strActivePath;

                // Reset before scanning, so a missing or stale file leaves the count at 0 and the
                // date at now.
                m_CurrDateTime = DateTime.Now; ;
                m_DateCount = 0;
                bool bParsed = false;

                string[] fileEntries = System.IO.Directory.GetFiles(strActivePath);
                foreach (string fileName in fileEntries)
                {
                    String strExt = System.IO.Path.GetExtension(fileName);
                    if (strExt == ".ser")
                    {
                        string file2 = System.IO.Path.GetFileNameWithoutExtension(fileName);
                        byte[] bytes2 = WSUtility.HexToByte(file2);
                        file2 = decrypt(bytes2);
                        // An empty string from a failed decrypt is shorter than ten characters, so
                        // it skips parsing and leads to a new marker file below. For a long enough
                        // name, the first eight characters are read as yyyyMMdd, the character at
                        // index 8 is skipped, and the rest is the count.
                        if (file2.Length >= 10)
                        {
                            string strDate = file2.Substring(0, 8);
                            DateTime dt = DateTime.ParseExact(strDate, "yyyyMMdd",null);
                            if (dt.Year == DateTime.Now.Year && dt.Month == DateTime.Now.Month && dt.Day == DateTime.Now.Day)
                            {
                                string strCount = file2.Substring(9, file2.Length - 9);
                                m_DateCount = int.Parse(strCount);
                                m_CurrDateTime = DateTime.Now;
                                bParsed = true;
                            }
                        }
                        // Only the first ".ser" entry is looked at, whether or not it decoded to
                        // today's date.
                        break;
                    }
                }

                if (!bParsed)
                    GeneralDateTimeLimitFile();
            }
            catch(Exception)
            {
                GeneralDateTimeLimitFile()  ;
            }
        }

        private void GeneralDateTimeLimitFile()
        {
            bool bParsed = false;

            string[] activeFiles = System.IO.Directory.GetFiles(m_strActivePath);
            foreach (string currFile in activeFiles)
            {
                string currFileDir = System.IO.Path.GetDirectoryName(currFile);
                string fileName = System.IO.Path.GetFileName(currFile);
                string capExt = System.IO.Path.GetExtension(fileName);
                if (capExt == ".ser")
                {
                     // A ".ser" file plus a remembered date of today means no new file is written,
                     // and the loop stops at that first ".ser" file.
                     if (m_CurrDateTime.Year == DateTime.Now.Year && m_CurrDateTime.Month == DateTime.Now.Month && m_CurrDateTime.Day == DateTime.Now.Day)
                     {
                         m_CurrDateTime = DateTime.Now;
                         bParsed = true;
                     }
                    
                    break;
                }
            }

            if (!bParsed)
            {

                if (System.IO.Directory.Exists(m_strActivePath))
                {
                    try
                    {

                        // With count 0, the plain name is 15 UTF-8 bytes, so the padded cipher
                        // text is one 16-byte block.
                        string file1 = "Page_" + DateTime.Now.ToString("yyyyMMdd");
                        file1 = file1 + "_" + m_DateCount.ToString();
                        byte[] cipherText = encrypt(file1);
                        file1 = WSUtility.ByteToHexString(cipherText);

                        // The path and name are joined with no separator, so m_strActivePath must
                        // end with one for the file to land inside the directory. Create
                        // overwrites a file of the same name and leaves other ".ser" files in
                        // place.
                        using (var file = System.IO.File.Open(m_strActivePath + file1 + ".ser", System.IO.FileMode.Create))
                        using (var writer = new System.IO.StreamWriter(file))
                            writer.Write("");
                    }
                    catch (Exception ex)
                    {
                        // Write errors are logged, not rethrown.
                        WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.ERROR, ex.Message);
                    }
                }
            }
        }

        public static string decrypt( byte[] byte_ciphertext)
        {
            // The AES key is the 16-byte MD5 hash of this UTF-8 string, and the same bytes serve
            // as the IV. encrypt builds the identical pair, so the two methods round-trip.
            byte[] byte_key = Encoding.UTF8.GetBytes("<encryption-key>");

            MD5CryptoServiceProvider md5Comp = new MD5CryptoServiceProvider();

            byte[] key = md5Comp.ComputeHash(byte_key);
            RijndaelManaged right = new RijndaelManaged();
            ICryptoTransform decryptor = right.CreateDecryptor(key, key);

            string out_Str = "";
            try
            {
                byte[] byte_plain = decryptor.TransformFinalBlock(byte_ciphertext, 0, byte_ciphertext.Length);

                out_Str = Encoding.UTF8.GetString(byte_plain);
            }
            catch (Exception)
            {
            }
            // Any decryption error, such as wrong padding or a length that is not a whole number
            // of blocks, is swallowed and returns "".
            return out_Str;
        }
        public static byte[] encrypt(string strWord)
        {
            if (strWord != null)
            {
                byte[] byte_plain = Encoding.UTF8.GetBytes(strWord);
                byte[] byte_key = Encoding.UTF8.GetBytes("<encryption-key>");

                MD5CryptoServiceProvider md5Comp = new MD5CryptoServiceProvider();
                byte[] key = md5Comp.ComputeHash(byte_key);
                RijndaelManaged right = new RijndaelManaged();
                ICryptoTransform encryptor = right.CreateEncryptor(key, key);
                byte[] byte_ciphertext = encryptor.TransformFinalBlock(byte_plain, 0, byte_plain.Length);

                return byte_ciphertext;
            }

            // A null input gives null rather than cipher text.
            return null; ;
        }

        public void PlusCount()
        {
            // The count is raised in memory first, so any marker written next carries the new
            // value.
            m_DateCount++;
            GeneralDateTimeLimitFile();
        }

       public void Uninitial()
        {
            GeneralDateTimeLimitFile();
        }
    }
}
