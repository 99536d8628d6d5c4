/*
 * Tracks a per-day usage count and answers whether the program may still be used today, unless
 * IsActived marks the user as exempt. Initial reads the count from the first .ser file in a
 * folder, whose name is hex text that decrypt turns into a date plus a count. IsReachLimit
 * compares that count with m_nMaxCount and starts a new day's count when the clock has passed the
 * stored date, and PlusCount raises the count by one. Initial must run first so that
 * m_CurrDateTime and m_DateCount hold today's values before the other calls.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using WSBUtility;

namespace WSBGlobal
{
    public class ActiveControl
    {
        /// <summary>
        /// Daily allowance: with 2, counts 0 and 1 still pass IsReachLimit, and a count of 2 or
        /// more is the limit.
        /// </summary>
        static int m_nMaxCount = 2;

        string m_strActivePath;
        /// <summary>
        /// Day the count belongs to; only its year, month and day are ever compared, never the
        /// time.
        /// </summary>
        DateTime m_CurrDateTime;
        int m_DateCount;
        bool m_bActived;//由sp server認證過為佣有使用上限的會員，不受限制

        public bool IsActived
        {
            get
            {

                return m_bActived;
            }
            set
            {
                m_bActived = value;
            }
        }

        /// <summary>
        /// True only when m_CurrDateTime falls on the same calendar day as the PC clock, checked
        /// field by field as year, then month, then day.
        /// </summary>
        bool IsCurrentDate()
        {
            //如果是當天時所覆寫的值也是當天的yyymmdd，則使用
            if (m_CurrDateTime.Year == DateTime.Now.Year)
            {
                if (m_CurrDateTime.Month == DateTime.Now.Month)
                {
                    if (m_CurrDateTime.Day == DateTime.Now.Day)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resets the state to today with a zero count, then takes the count from a .ser file only
        /// when that file's decoded date is today; any exception along the way ends in the same
        /// fallback as a missing file.
        /// </summary>
        public void Initial(string strActivePath)
        {
            try
            {


                m_strActivePath = strActivePath;
                m_CurrDateTime = DateTime.Now;
                m_DateCount = 0;


                bool bIsInitial = false;

                string strFileName;
                string[] strFile = Directory.GetFiles(strActivePath);

                // Only the first .ser file is examined, because every path through the body ends
                // in break, whether that file is used or rejected.
                foreach (string file_Iterator in strFile)
                {
                    if (Path.GetExtension(file_Iterator) == ".ser")
                    {
                        // The name is read as hex and decrypted, and must give eight yyyyMMdd
                        // digits, one skipped character at index 8, then the count; for example,
                        // eight date digits, a separator and 3 give m_DateCount 3.
                        strFileName = Path.GetFileNameWithoutExtension(file_Iterator);

                        //不管串法都先轉成範例中原本的樣子
                        strFileName = decrypt(WSUtility.HexToByte(strFileName));

                        // decrypt returns an empty string on failure, so a name that cannot be
                        // decrypted stops here and the fallback below runs.
                        if (strFileName.Length < 10) break;

                        //先將日期檢查是否為當日
                        DateTime FileDateTime = DateTime.ParseExact(strFileName.Substring(0, 8), "yyyyMMdd", null);
                        if (FileDateTime.Year != DateTime.Now.Year)
                        {
                            break;
                        }
                        else if (FileDateTime.Month != DateTime.Now.Month)
                        {
                            break;
                        }
                        else if (FileDateTime.Day != DateTime.Now.Day)
                        {
                            break;
                        }



                        // A non-numeric tail makes Int32.Parse throw, which lands in the catch
                        // below instead of leaving a partial count.
                        string strSubStr = (strFileName.Substring(9, strFileName.Length - 9));
                        m_DateCount = Int32.Parse(strSubStr);
                        m_CurrDateTime = DateTime.Now;
                        bIsInitial = true;
                        break;


                    }
                }

                //如果沒有此初始資料檔
                if (!bIsInitial)
                {
                    GeneralDateTimeLimitFile();
                }
            }
            catch (System.Exception)
            {
                //有時回遇到first change date, second change now
                GeneralDateTimeLimitFile();
            }

        }


        //判斷是否還能讓程式使用
        public bool IsReachLimit()
        {
            //如果是認證為會員不受此限
            if (IsActived) return false;

            //如果是當天時，檢查已執行過幾次
            if (IsCurrentDate())
            {
                // Same day: with m_nMaxCount 2, a count of 2 returns true and a count of 1 returns
                // false.
                if (m_DateCount >= m_nMaxCount)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                //如果PC時間大於已寫入檔案中的日期，
                //則表示日期過了明天，因此將原本的計數歸零
                if (DateTime.Now > m_CurrDateTime)
                {
                    // The clock has moved past the stored day, so the day and count restart; the
                    // check below then compares 0 with m_nMaxCount and returns false while that is
                    // above zero.
                    m_CurrDateTime = DateTime.Now;
                    m_DateCount = 0;
                    GeneralDateTimeLimitFile();
                    if (m_DateCount >= m_nMaxCount)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Reached when the stored day is later than now, as after the clock is set back:
                // the old count is kept and checked as it is.
                if (m_DateCount >= m_nMaxCount)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void GeneralDateTimeLimitFile()
        {
        }

        #region 加密與解密
        /// <summary>
        /// Reverses encrypt with a key and IV that are both the MD5 hash of the same fixed text (16
        /// bytes, so 128-bit Rijndael) in the default mode and padding. Any failure, such as a
        /// wrong length, bad padding or a null array, is caught inside the try and yields an empty
        /// string.
        /// </summary>
        public static string decrypt(byte[] byte_ciphertext)
        {
            // Create a byte array representing the key

            byte[] byte_key = Encoding.UTF8.GetBytes("Hello");

            // Create an MD5 hash object

            MD5CryptoServiceProvider MD5Hash = new MD5CryptoServiceProvider();

            // Create a byte array representing the Initialization Vector

            byte[] byte_iv = MD5Hash.ComputeHash(byte_key);

            // Create an AES Encryptor object
            ICryptoTransform decTrans = new RijndaelManaged().CreateDecryptor(byte_iv, byte_iv);

            // Create an output string
            string strWord = "";

            try
            {

                byte[] byte_plaintext = decTrans.TransformFinalBlock(byte_ciphertext, 0, byte_ciphertext.Length);

                strWord = Encoding.UTF8.GetString(byte_plaintext);

            }
            catch (Exception)
            {
            }
            return strWord;
        }


        /// <summary>
        /// Uses the same key and IV as decrypt, so its output round-trips through decrypt; a null
        /// string returns null, and transform errors are not caught here.
        /// </summary>
        public static byte[] encrypt(string strWord)
        {
            if (strWord != null)
            {
                byte[] byte_plaintext = Encoding.UTF8.GetBytes(strWord);
                // Create a byte array representing the key

                byte[] byte_key = Encoding.UTF8.GetBytes("Hello");

                // Create an MD5 hash object

                MD5CryptoServiceProvider MD5Hash = new MD5CryptoServiceProvider();

                // Create a byte array representing the Initialization Vector

                byte[] byte_iv = MD5Hash.ComputeHash(byte_key);

                // Create an AES Encryptor object
                ICryptoTransform encTrans = new RijndaelManaged().CreateEncryptor(byte_iv, byte_iv);

                byte[] byte_ciphertext = encTrans.TransformFinalBlock(byte_plaintext, 0, byte_plaintext.Length);
                return byte_ciphertext;
            }
            else
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Adds one use for the current day without checking the limit, so m_nMaxCount is enforced
        /// only where IsReachLimit is called.
        /// </summary>
        public void PlusCount()
        {
            m_DateCount++;
            GeneralDateTimeLimitFile();
        }

        public void Uninitial()
        {
            GeneralDateTimeLimitFile();
        }
    }
}
