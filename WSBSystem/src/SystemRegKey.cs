/*
 * Reads and writes per-user settings under the registry key that the product root helper names: a
 * promotion flag tied to a date fetched over HTTP, a log level, and a most-recently-used list of
 * up to three projects kept as numbered name/path values plus a Count value. Every list change
 * follows one order: read the slots using the old Count, edit the list in memory, delete the old
 * slots, write the new ones from slot 1, then store the new Count. IsShowPromotion refreshes the
 * stored date first and passes on whether it changed, so a new server date turns the flag back to
 * show. The class also reads a font cache service's start type from HKLM and writes a DWORD under
 * a browser emulation feature-control key.
 */
using System;
using System.Net;
using System.IO;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Collections.Generic;
using WSBGlobal;
using WSBUtility;

namespace WSBSystem
{
    public class SystemRegKey
    {

        /// <summary>
        /// 判斷字體Cache是否開啟
        /// </summary>
        /// <param name="bIsManual">true : 表示 Manual mode</param>
        /// <returns>true: 表示正常; false:失敗</returns>
        [Obsolete]
        public static bool IsServiceStartStatusManual(ref bool bIsManual)
        {
            // Start from "not manual" and "failed" so that every early exit below reports a failed
            // read with bIsManual cleared.
            bIsManual = false;
            bool ret = false;
            string keypath = @"SYSTEM\CurrentControlSet\Services\WPFFontCache_v0400";

            // Opens HKLM in the registry view that matches the OS bitness, so a 32-bit process on
            // a 64-bit system still reads the native service keys rather than the redirected ones.
            RegistryKey regKey32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            RegistryKey subKey = String.IsNullOrEmpty(keypath) ? regKey32 : regKey32.OpenSubKey(keypath);

            if (subKey == null)
            {
                // Falls back to the second service name when the first key is absent; if neither
                // exists, subKey stays null and the method returns false.
                keypath = @"SYSTEM\CurrentControlSet\Services\FontCache";
                subKey = String.IsNullOrEmpty(keypath) ? regKey32 : regKey32.OpenSubKey(keypath);
            }


            if (subKey != null)
            {
                object oEntry = subKey.GetValue("Start");
                if (oEntry != null)
                {
                    // Only a REG_DWORD value counts as a successful read; a Start value stored as
                    // a string or any other kind leaves ret false.
                    if (oEntry.GetType() == typeof(Int32))
                    {
                        Int32 iValue = (Int32)(oEntry);
                        // In the Windows service Start convention, 3 is demand (manual) start;
                        // values such as 2 (automatic) or 4 (disabled) still return true but leave
                        // bIsManual false.
                        if (iValue == 3)
                        {
                            bIsManual = true;
                        }
                        ret = true;
                    }
                }
                subKey.Close();
            }
            return ret;
        }

        /// <summary>
        /// 寫入ShowPromotionKey
        /// </summary>
        /// <param name="key"></param>
        /// <param name="keyname"></param>
        /// <param name="bUpdatePromotionDate"></param>
        /// <returns>true:成功; false : 失敗,</returns>
        private static bool AddShowPromotionKey(RegistryKey key, string keyname, bool bUpdatePromotionDate)
        {
            // Defaults to true, so an exception or an unparsable string value still means "show".
            bool ret = true;
            try
            {
                object oEntry = key.GetValue(keyname);
                // The stored flag is honoured only while the promotion date is unchanged; a
                // missing value or a new date goes to the else branch, which writes true again.
                if (oEntry != null && !bUpdatePromotionDate)
                {
                    // A non-string value is deleted and ret stays true; the next call then finds
                    // no value and writes a fresh one.
                    if (oEntry.GetType() != typeof(String))
                        key.DeleteValue(keyname);
                    else
                    {
                        bool bValue;
                        // SetValue with a bool stores the text "True" or "False", which is the
                        // form bool.TryParse reads back here; any other text keeps the default
                        // true.
                        if (bool.TryParse((string)oEntry, out bValue))
                        {
                            ret = bValue;
                        }
                    }
                }
                else
                {
                    // Replaces the key parameter with a writable handle to the same per-user
                    // product root path, creating it if needed, before the flag is written.
                    key = Registry.CurrentUser.CreateSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (key != null)
                        key.SetValue(keyname, true);
                }
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("AddShowPromotionKey() error:{0}", e));
            }

            return ret;
        }

        private static bool AddPromotionDate(RegistryKey key, string keyname)
        {
            // Returns true when the stored date was written or replaced, or when nothing could be
            // compared (server failure, wrong value kind, exception); returns false only when the
            // server date equals the stored one.
            bool ret = true;
            try
            {
                object oEntry = key.GetValue(keyname);
                if (oEntry != null)  // 註冊表存在
                {
                    // A non-string date is removed without contacting the server, and the true
                    // result makes the caller reset the show flag.
                    if (oEntry.GetType() != typeof(String))
                        key.DeleteValue(keyname);
                    else
                    {
                        WebApiResult result = getPromotionADDate(); // 取得 server 註冊表保存的資料
                        if (result.Success)
                        {
                            // Trims the response body before it is compared and stored, so
                            // surrounding whitespace in the body does not count as a changed date.
                            string strDate = result.RowData.Replace("/r/n", "").Trim();
                            // Example: stored "A" and server "B" write "B" and return true; stored
                            // "B" and server "B" return false, so the caller keeps the user's
                            // ShowPromotion choice.
                            if (strDate != (string)oEntry)
                            {
                                key.SetValue(keyname, strDate); // server 的日期與註冊表文件不同,則寫入 server 的日期
                                ret = true;
                            }
                            else
                                ret = false;
                        }
                    }
                }
                else // 註冊表不存在
                {
                    // First run: no date value exists yet, so the date is stored when the fetch
                    // succeeds, and true is returned either way, which makes the caller write
                    // ShowPromotion = true.
                    key = Registry.CurrentUser.CreateSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (key != null)
                    {
                        WebApiResult result = getPromotionADDate();  // 取得 server 註冊表保存的資料
                        if (result.Success) // 取得成功 , 則寫入日期
                        {
                            key.SetValue(keyname, result.RowData.Replace("/r/n", "").Trim());
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // This catch also covers non-WebException errors thrown inside getPromotionADDate,
                // which only catches WebException itself.
                WSBSystem.WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("AddPromotionDate() error:{0}", e));
            }
            return ret;

        }

        /// <summary>
        /// 是否不顯示推廣
        /// </summary>
        /// <returns>true:顯示推廣; false : 不顯示推廣.</returns>
        public static bool IsShowPromotion()
        {
            // 如果是 NULL , 則為顯示推廣
            bool ret = true;
            // When the product key does not exist, neither helper runs and the method returns
            // true, so the promotion is shown by default.
            bool ret2 = true;

            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
            if (hkcuKey != null)
            {
                // The date must be refreshed before the flag is read, because its result decides
                // whether the stored flag is kept or reset.
                ret2 = AddPromotionDate(hkcuKey, "UpdatePromotionDate");
                ret = AddShowPromotionKey(hkcuKey, "ShowPromotion", ret2);
            }
            return ret;

        }

        /// <summary>
        /// 取得 server 上的推廣日期
        /// </summary>
        /// <returns></returns>
        private static WebApiResult getPromotionADDate()
        {
            // Success stays false unless a response body is read in full, so callers can rely on
            // RowData only when Success is true.
            WebApiResult ApiWorkResult = new WebApiResult();
            ApiWorkResult.Success = false;
            try
            {

                string strWebUrl = @"http://mobile.promo.example/addate.asp";
                var request = WebRequest.Create(strWebUrl);
                request.ContentType = "application/x-www-form-urlencoded";
                request.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                request.Method = "GET";
                // GlobalSetting.TimeOutMilliSecond is 30000, so the request waits up to 30
                // seconds, blocking the calling thread.
                request.Timeout = GlobalSetting.TimeOutMilliSecond;

                // GetResponse throws WebException on connection failures, timeouts and HTTP error
                // status codes; those land in the catch below and leave Success false.
                var response = request.GetResponse();
                if (response != null)
                {
                    var stream = new StreamReader(response.GetResponseStream());

                    if (stream != null)
                    {
                        // The whole body is kept as RowData without parsing; AddPromotionDate
                        // treats it as the date text.
                        string JsonResult = stream.ReadToEnd();

                        ApiWorkResult.Success = true;
                        ApiWorkResult.RowData = JsonResult;
                    }
                }
            }
            catch (WebException e)
            {
                // Logged at DEBUG only, so a failed fetch is silent at higher log levels.
                WSBSystem.WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.DEBUG, "getPromotionADDate error msg : " + e.ToString());
            }
            return ApiWorkResult;
        }

        /// <summary>
        /// 設定ShowPromotion值
        /// </summary>
        /// <param name="bShow">true:顯示推廣; false : 不顯示推廣.</param>
        public static void SetShowPromotion(bool bShow)
        {
            // Opens the key writable; SetValue with a bool stores the string "True" or "False",
            // which IsShowPromotion later parses with bool.TryParse.
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
            if (hkcuKey != null)
            {
                hkcuKey.SetValue("ShowPromotion", bShow);
                hkcuKey.Close();
            }
            else
            {
                // When the product root does not exist yet, it is created so the choice is kept
                // even on first use.
                hkcuKey = Registry.CurrentUser.CreateSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (hkcuKey != null)
                    hkcuKey.SetValue("ShowPromotion", bShow);
            }
        }

        /// <summary>
        /// 取得 log 等級
        /// </summary>
        /// <returns>log 等級</returns>
        public static ulong GetLogLevel()
        {
            // Zero is returned when the key or the value is missing, or when the value has the
            // wrong kind.
            ulong value = 0;
            // Opened writable because a value of the wrong kind is deleted here.
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
            if (hkcuKey != null)
            {
                object oEntry = hkcuKey.GetValue("LogLevel");
                if (oEntry != null)
                {
                    if (oEntry.GetType() != typeof(String))
                    {
                        // A non-string LogLevel is removed so that the next WriteLevel stores it
                        // again as text.
                        hkcuKey.DeleteValue("LogLevel");
                        value = 0;
                    }
                    else
                    {
                        // UInt64.Parse throws FormatException or OverflowException for text that
                        // is not a valid unsigned 64-bit number; nothing here catches it.
                        value = UInt64.Parse((string)oEntry);
                    }
                }
                else
                    value = 0;
                hkcuKey.Close();
            }
            return value;
        }

        /// <summary>
        /// Write LogLevel to registry
        /// </summary>
        /// <param name="llValue">LogLevel</param>
        /// <returns>是否寫入成功</returns>
        public static bool WriteLevel(ulong llValue)
        {
            // Stores the level as text, matching GetLogLevel, which accepts only string values.
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
            if (hkcuKey != null)
            {
                try
                {
                    // An exception here is logged and the method still returns true.
                    hkcuKey.SetValue("LogLevel", llValue.ToString());
                    hkcuKey.Close();
                }
                catch (Exception e)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("WriteLevel() error 1:{0}", e));
                }
            }// Fix error: CreateSubKey() get NULL result with WCIsv.exe / WScan /x86 in XP/7 environments.
            else
            {
                try
                {
                    // In this branch a ulong is passed to SetValue; it is not an Int32, so the
                    // registry stores it as a string, which GetLogLevel can still parse.
                    hkcuKey = Registry.CurrentUser.CreateSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (hkcuKey != null)
                        hkcuKey.SetValue("LogLevel", llValue);
                    else
                        return false;
                }
                catch (Exception e)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("WriteLevel() error 2:{0}", e));
                }
            }
            // False is returned only when the key can neither be opened nor created; write
            // exceptions are logged and still report true.
            return true;
        }


        ///////////////////////////////////////
        /// project 相關設定
        ///////////////////////////////////////
        /// <summary>
        /// 取得最後一個 project V2的路徑與名稱
        /// </summary>
        /// <returns>Project V2的路徑與名稱</returns>
        public static string GetLastProjectV2()
        {
            // Opened read-only; the "as String" cast yields null when ProjectNameV2 is missing or
            // is not a string.
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), false);
            if (hkcuKey != null)
            {
                string strResult = hkcuKey.GetValue("ProjectNameV2") as String;
                hkcuKey.Close();
                return strResult;
            }
            return null;
        }

        /// <summary>
        /// Stores the number of filled project slots; GetProjectCountR reads it back with an int
        /// cast.
        /// </summary>
        private static void SetProjectCount(int nCount)
        {
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
            if (hkcuKey != null)
            {
                try
                {
                    // An int is stored as REG_DWORD, which is the kind the (int) unboxing in
                    // GetProjectCountR expects.
                    hkcuKey.SetValue("Count", nCount);
                    hkcuKey.Close();
                }
                catch (Exception e)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("SetProjectCount({0}) error 1:{1}", nCount, e));
                }
            }// Fix error: CreateSubKey() get NULL result with WCIsv.exe / WScan /x86 in XP/7 environments.
            else
            {
                try
                {
                    hkcuKey = Registry.CurrentUser.CreateSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (hkcuKey != null)
                    {
                        hkcuKey.SetValue("Count", nCount);
                        hkcuKey.Close();
                    }
                }
                catch (Exception e)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("SetProjectCount({0}) error 2:{1}", nCount, e));
                }
            }
        }

        /// <summary>
        /// 更新目前最前面的專案路名稱
        /// </summary>
        /// <param name="strName"> 新設定的 Project 名稱 </param>
        public static void UpdateCurrentProjectName(string strName)
        {
            // Reads slot 1, the most recent project; when that slot is empty or fails validation,
            // only a warning is logged.
            ProjectReg pr = GetLastProjectR();
            if (pr != null)
            {
                pr.Name = strName;
                // Rewrites the front entry under its existing path with the new name;
                // WriteLastProjectR keeps it at the front.
                WriteLastProjectR(pr.Path, strName);
            }
            else
                WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("UpdateCurrentProjectName() last project is null!"));
        }

        /// <summary>
        /// Writes one project into its numbered pair of values; index nSeq maps to suffix nSeq + 1
        /// written in hex, so index 0 is "ProjectName_1" and index 9 would be "ProjectName_A".
        /// </summary>
        private static bool SetProjectObj(RegistryKey key, int nSeq, ProjectReg obj)
        {
            if (key != null && obj != null)
            {
                string strName = string.Format("ProjectName_{0:X}", nSeq + 1);
                try
                {
                    // If the name write fails, false is returned before the path is written; if
                    // the path write fails, the name written here stays behind.
                    key.SetValue(strName, obj.Name);
                }
                catch (Exception e)
                {
                    WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.DEBUG, string.Format("SetProjectObj() cannot write name key:{0}, error:{1}", strName, e));
                    return false;
                }
                strName = string.Format("ProjectPath_{0:X}", nSeq + 1);
                try
                {
                    key.SetValue(strName, obj.Path);
                }
                catch (Exception e)
                {
                    WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("SetProjectObj() cannot write path key:{0}, error:{1}", strName, e));
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the first nCount name/path pairs using the same hex suffixes as SetProjectObj,
        /// and must be given the Count stored before the list is rewritten.
        /// </summary>
        private static void DeleteAllProjectObj(RegistryKey key, int nCount)
        {
            try
            {
                if (key != null)
                {
                    for (int i = 0; i < nCount; i++)
                    {
                        string strName = string.Format("ProjectName_{0:X}", i + 1);
                        // DeleteValue with only a name throws when the value is absent, so a
                        // missing slot ends the loop; the exception is logged here and not passed
                        // on.
                        key.DeleteValue(strName);
                        strName = string.Format("ProjectPath_{0:X}", i + 1);
                        key.DeleteValue(strName);
                    }
                }
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.WARNING, string.Format("DeleteAllProjectObj error:{0}", e));
            }
        }

        /// <summary>
        /// Returns null when the key is null or when IsValidate rejects the pair, for example when
        /// either value is missing or is not a string.
        /// </summary>
        private static ProjectReg GetProjectObj(RegistryKey key, int nSeq)
        {
            ProjectReg prResult = new ProjectReg();
            if (key != null)
            {
                string strName = string.Format("ProjectName_{0:X}", nSeq + 1);
                prResult.Name = key.GetValue(strName) as String;
                strName = string.Format("ProjectPath_{0:X}", nSeq + 1);
                prResult.Path = key.GetValue(strName) as String;
                if (prResult.IsValidate())
                    return prResult;
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// 取得專案紀錄數目
        /// </summary>
        /// <returns>>=0:資料數</returns>
        public static int GetProjectCountR()
        {
            // Opened read-only; the key is closed before the value is unboxed.
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), false);
            if (hkcuKey != null)
            {
                object oCount = hkcuKey.GetValue("Count");
                hkcuKey.Close();
                // The (int) unboxing needs a REG_DWORD value; a value of any other kind throws
                // InvalidCastException.
                if (oCount != null)
                    return (int)oCount;
                else
                    return 0;
            }
            else
                return 0;
        }

        /// <summary>
        /// 取得最前面的 ProjectReg
        /// </summary>
        /// <returns>ProjectRef</returns>
        public static ProjectReg GetLastProjectR()
        {
            // Slot index 0 holds the most recent project because every write inserts the new entry
            // at the front of the list.
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), false);
            if (hkcuKey != null)
            {
                ProjectReg prResult = GetProjectObj(hkcuKey, 0);
                hkcuKey.Close();
                return prResult;
            }
            return null;
        }

        /// <summary>
        /// 由路徑設定最前面的專案路徑與檔名
        /// </summary>
        /// <param name="strPath">新專案的路徑</param>
        /// <returns> true : 成功; false : 失敗 </returns>
        public static bool WriteLastProjectR(string strPath)
        {
            // Derives the name from the last path segment; when no name comes out, nothing is
            // written and true is still returned.
            string strName = GetProjectNameByPath(strPath);
            if (!string.IsNullOrEmpty(strName))
            {
                return WriteLastProjectR(strPath, strName);
            }
            return true;
        }

        /// <summary>
        /// 移除專案
        /// </summary>
        /// <param name="strPath">專案路徑</param>
        public static void RemoveProjectR(string strPath)
        {
            // Works on the list as read from the slots, so entries that fail validation are
            // dropped when the list is written back.
            List<ProjectReg> pl = GetProjectList();
            bool bChanged = false;

            foreach (ProjectReg obj1 in pl)
            {
                // Compares paths exactly as stored; WriteLastProjectR stores them with a trailing
                // backslash, so a path given without one does not match.
                if (obj1.Path == strPath)
                {
                    pl.Remove(obj1);
                    bChanged = true;
                    // Leaving the loop at once is required: removing an item while the foreach
                    // goes on would throw InvalidOperationException.
                    break;
                }
            }
            if (bChanged)
            {
                // The old count is read before any change, so DeleteAllProjectObj clears every
                // slot the previous list used before the shorter list is written.
                int nCount = GetProjectCountR();
                RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
                if (hkcuKey != null)
                {
                    DeleteAllProjectObj(hkcuKey, nCount);
                    SetProjectListR(hkcuKey, pl);
                    hkcuKey.Close();
                    SetProjectCount(pl.Count);
                }
            }
        }

        /// <summary>
        /// 由路徑抓取 project 的名稱
        /// </summary>
        /// <param name="strPath">路徑</param>
        /// <returns>Project 的檔名(不含路徑)</returns>
        public static string GetProjectNameByPath(string strPath)
        {
            // Examples: "C:\Work\Alpha" gives "Alpha"; "C:\Work\Alpha\" splits into a trailing
            // empty piece, so the one before it, "Alpha", is used; "" gives "Default". A null path
            // throws NullReferenceException.
            string[] sa = strPath.Split('\\');
            if (sa.Length == 0)
                return "Default";
            else
            {
                string ret = sa[sa.Length - 1];
                if (string.IsNullOrEmpty(ret))
                {
                    if (sa.Length >= 2)
                        ret = sa[sa.Length - 2];
                    else
                        ret = "Default";
                }
                return ret;
            }
        }

        /// <summary>
        /// 由路徑設定最前面的專案路徑與檔名
        /// </summary>
        /// <param name="strPath">新專案的路徑</param>
        /// <param name="strName">strPath 路徑下的專案檔名(不含路徑)</param>
        /// <returns> true : 成功; false : 失敗 </returns>
        public static bool WriteLastProjectR(string strPath, ref string strName)
        {
            // The derived name is returned to the caller through ref so it can show the name that
            // was stored.
            strName = GetProjectNameByPath(strPath);
            return WriteLastProjectR(strPath, strName);
        }

        /// <summary>
        /// 由路徑與名稱設定最前面的專案路徑與檔名
        /// </summary>
        /// <param name="strPath"> 新專案的路徑</param>
        /// <param name="strName"> strPatn下的專案檔名</param>
        /// <returns> true : 成功; false : 失敗 </returns>
        public static bool WriteLastProjectR(string strPath, string strName)
        {
            // Empty path or name writes nothing and returns false, before any registry access.
            if (string.IsNullOrEmpty(strPath))
                return false;
            if (string.IsNullOrEmpty(strName))
                return false;

            // 建立臨時的專案登錄檔
            ProjectReg prNew = new ProjectReg();
            prNew.Path = strPath;
            prNew.Name = strName;
            // Adds a trailing backslash so "C:\A" and "C:\A\" are stored in one form before
            // comparing against the existing entries.
            if (prNew.Path[prNew.Path.Length - 1].CompareTo(@"\"[0]) != 0)
                prNew.Path += @"\";

            // 取得現有的專案登錄檔
            List<ProjectReg> pl = GetProjectList();

            // 把現有專案登錄檔中含有目前路徑的專案移除
            foreach (ProjectReg obj1 in pl)
            {
                // Removes at most one matching entry, and the break avoids changing the list while
                // foreach is still running.
                if (obj1.IsEqual(prNew))
                {
                    pl.Remove(obj1);
                    break;
                }
            }

            // 把新增的專案放進去最前面
            pl.Insert(0, prNew);

            // 把專案數超過 3 個的移除
            if (pl.Count > 3)
            {
                // Keeps the three most recent. Example: [A,B,C] plus new D gives [D,A,B,C] and is
                // cut to [D,A,B]; adding B again to [A,B,C] gives [B,A,C].
                pl.RemoveRange(3, pl.Count - 3);
            }

            // 將專案登錄檔寫回去
            int nCount = GetProjectCountR();
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
            if (hkcuKey != null)
            {
                DeleteAllProjectObj(hkcuKey, nCount);
                SetProjectListR(hkcuKey, pl);
                hkcuKey.Close();
                // The count is written last, in a separate open of the key, after the slots it
                // describes are in place.
                SetProjectCount(pl.Count);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 設定專案登錄檔
        /// </summary>
        /// <param name="pl">專案登錄檔</param>
        /// <returns>true:成功; false : 失敗</returns>
        public static bool SetProjectListR(RegistryKey key, List<ProjectReg> pl)
        {
            // A null list returns false at once; an empty list writes nothing and returns true
            // when the key is present.
            if (pl == null)
                return false;

            if (key != null)
            {
                for (int i = 0; i < pl.Count; i++)
                {
                    // The result of each slot write is ignored, so one failed slot does not stop
                    // the others or change the returned value.
                    SetProjectObj(key, i, pl[i]);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取得最前面的 project 名稱與路徑
        /// </summary>
        /// <returns>List of project </returns>
        public static List<ProjectReg> GetProjectList()
        {
            // Entries are read in slot order, most recent first; null slots are skipped, so the
            // result may be shorter than the stored Count.
            List<ProjectReg> plResult = new List<ProjectReg>();
            int nCount = GetProjectCountR();

            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), false);
            if (hkcuKey != null)
            {
                for (int i = 0; i < nCount; i++)
                {
                    ProjectReg obj = GetProjectObj(hkcuKey, i);
                    if (obj != null)
                        plResult.Add(obj);
                }
                hkcuKey.Close();
            }
            return plResult;
        }

        /// <summary>
        /// 取得最後一個 project 的路徑與名稱(已淘汰)
        /// </summary>
        /// <returns>Project 的路徑與名稱</returns>
        public static string GetLastProject()
        {
            string strResult = null;
            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), false);
            if (hkcuKey != null)
            {
                // Reads the older single-value entry, which WriteLastProject writes; the numbered
                // project slots are separate and are not read here.
                strResult = hkcuKey.GetValue("ProjectName") as String;
                hkcuKey.Close();
                return strResult;
            }
            return null;
        }

        /// <summary>
        /// 設定最後一個 project 的路徑
        /// </summary>
        /// <param name="strPath">Project 的路徑</param>
        /// <returns>true:成功; false:失敗.</returns>
        public static bool WriteLastProject(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                return false;

            // Same trailing-backslash form as WriteLastProjectR, so paths read back always end
            // with a separator.
            if (strPath[strPath.Length - 1].CompareTo(@"\"[0]) != 0)
                strPath += @"\";

            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), true);
            if (hkcuKey != null)
            {
                hkcuKey.SetValue("ProjectName", strPath);
                hkcuKey.Close();
            }// Fix error: CreateSubKey() get NULL result with WCIsv.exe / WScan /x86 in XP/7 environments.
            else
            {
                hkcuKey = Registry.CurrentUser.CreateSubKey(WSBGlobal.WSProduct.GetProductRegisterRoot(false), RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (hkcuKey != null)
                {
                    hkcuKey.SetValue("ProjectName", strPath);
                    hkcuKey.Close();
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 更新GoogleSync核心值
        /// </summary>
        /// <returns>true:成功; false:失敗.</returns>
        public static bool WriteGoogleSync(bool Isx64)
        {
            // The hexadecimal text is parsed below with base 16 and written as a REG_DWORD; the
            // IsNullOrEmpty check on this constant never fails.
            string Name = "2af9";//custom Name
            if (string.IsNullOrEmpty(Name))
                return false;

            // Writes under HKLM, which normally needs elevated rights; a failed open falls through
            // to CreateSubKey.
            RegistryKey hkcuKey = Registry.LocalMachine.OpenSubKey(GetgoogleSyncRegedit(Isx64), RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (hkcuKey != null)
            {
                // RegistryValueKind.DWord stores the parsed number as a 32-bit value, the kind
                // this feature-control key uses for each executable entry.
                hkcuKey.SetValue("WorldCard.exe", Convert.ToInt32(Name, 16), RegistryValueKind.DWord);
                hkcuKey.Close();
            }// Fix error: CreateSubKey() get NULL result with WCIsv.exe / WScan /x86 in XP/7 environments.
            else
            {
                hkcuKey = Registry.LocalMachine.CreateSubKey(GetgoogleSyncRegedit(Isx64), RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (hkcuKey != null)
                {
                    hkcuKey.SetValue("WorldCard.exe", Convert.ToInt32(Name, 16), RegistryValueKind.DWord);
                    hkcuKey.Close();
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True selects the Wow6432Node path, the location that 32-bit processes see on a 64-bit
        /// system; false selects the native path.
        /// </summary>
        private static string GetgoogleSyncRegedit(bool Isx64)
        {
            if (Isx64)
                return @"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";
            else
                return @"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";
        }

        #region class WebApiResult
        /// <summary>
        /// Result holder for the HTTP fetch; Success defaults to false and RowData to null until a
        /// body is read.
        /// </summary>
        class WebApiResult
        {
            #region Fields

            /// <summary>
            /// 存取 WebApi 結果
            /// </summary>
            private bool m_Success;
            /// <summary>
            /// RetCode and RetMsg keep their default values (0 and null) unless something assigns
            /// them.
            /// </summary>
            private int m_RetCode;
            private string m_RetMsg;
            private string m_RowData;
            #endregion

            #region Properties
            public bool Success
            {
                get { return m_Success; }
                set { m_Success = value; }
            }

            public int RetCode
            {
                get { return m_RetCode; }
                set { m_RetCode = value; }
            }
            public string RetMsg
            {
                get { return m_RetMsg; }
                set { m_RetMsg = value; }
            }

            public string RowData
            {
                get { return m_RowData; }
                set { m_RowData = value; }
            }
            #endregion

        }
        #endregion


        /// <summary>
        /// Process-wide timeout and retry settings in milliseconds; the fields are public, static
        /// and writable, so any code in this class can change them for later requests.
        /// </summary>
        class GlobalSetting
        {
            public static int NonRetry = 0;
            public static int RetryCnt = 10;
            /// <summary>
            /// 30000 ms, that is 30 seconds, used as the web request timeout in getPromotionADDate.
            /// </summary>
            public static int TimeOutMilliSecond = 30000;
            public static int TimeOut2Login = 30000;
            /// <summary>
            /// 60000 ms, that is 60 seconds, twice the standard timeout.
            /// </summary>
            public static int SpecilTimeOutMilliSecond = 60000;
        }
    }
}
