/*
 * Holds session-wide state for the application: one card data package, the active control, UI
 * focus and editing references, flags for background jobs, and a queue of background recognition
 * requests. The recycle-bin and category properties compute their values on every read by walking
 * the system singleton down to the current project and category, so they follow project and
 * selection changes without caching. The image helpers read a file into memory and decode it. They
 * scale the image so its longer side fits a limit and can write the result back as JPEG.
 * Recognition requests go in through AddToRecoging, are read from the front with GetUnRecogParam,
 * and leave the queue only through FinishRecogParam.
 */
using System;
using System.Collections.Generic;
using MiriVio;
using WCSQLDB;
using WSBUtility;
using System.IO;

namespace WSBSystem
{
    public class WCGlobalObject
    {
        /// <summary>
        /// Card data exposed through CardCollection; it is created with the object and never
        /// replaced in this class, so callers can keep the reference.
        /// </summary>
        private WSDataPackage m_CardPackage = new WSDataPackage();
        
        private ActiveControl m_ActiveCtrl = new ActiveControl();
        /// <summary>
        /// Pending recognition requests in arrival order; index 0 is the one GetUnRecogParam hands
        /// out next.
        /// </summary>
        List<XRecogParam> RecogingList = new List<XRecogParam>();
        /// <summary>
        /// Requests that FinishRecogParam has moved out of the pending list; nothing in this class
        /// reads or removes from it.
        /// </summary>
        List<XRecogParam> RecogedList = new List<XRecogParam>();
        /// <summary>
        /// Writing m_bGoogleSyncing directly instead of IsGoogleSyncing keeps construction from
        /// firing a sync-done notification.
        /// </summary>
        public WCGlobalObject()
        {
            IsLockAutoScan = false;
            m_bGoogleSyncing = false;
            IsCompareSearching = false;
            this.UIFocusPanel = UI_Focus_Panel.UIFP_OTHER;
        }
        //设置文件大小，临时因内存分配不了
        private System.Windows.Media.Imaging.BitmapImage ResizeImg(byte[] bytes, int inewWidth, int inewHeight)
        {
            // A null buffer yields null rather than an exception.
            if (bytes == null)
                return null;
            System.Windows.Media.Imaging.BitmapImage picture  = new System.Windows.Media.Imaging.BitmapImage();
            picture.BeginInit();
            picture.StreamSource = new System.IO.MemoryStream(bytes);
            // With both decode sizes set, the decoder produces exactly that pixel size, so the
            // full-resolution image is never held in memory; the aspect ratio is kept only because
            // the callers pass proportional sizes.
            picture.DecodePixelWidth = inewWidth;
            picture.DecodePixelHeight = inewHeight;
            // OnLoad decodes everything during EndInit, so the MemoryStream is not needed after
            // this call.
            picture.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            picture.EndInit();
            return picture;
        }
        /// <summary>
        /// 文件读写操作失败,对文件大小进行，最大为maxLength的等比缩放
        /// </summary>
        /// <param name="ptSource">原始文件的长宽</param>
        public System.Windows.Media.Imaging.TransformedBitmap ConvertImgSize(string path, uint maxLength, ref System.Windows.Point ptSource, bool  bSave=false)
        {
            // Reads the image at path and scales it so its longer side is at most maxLength. It
            // reports the resulting pixel size through ptSource and returns the picture wrapped in
            // a TransformedBitmap; with bSave the scaled image also overwrites the source file as
            // JPEG. A null or empty path, an empty file or any exception gives null.
            System.Windows.Media.Imaging.BitmapImage  picture;
            if (string.IsNullOrEmpty(path)) return null;
            try
            {
                byte[] imgBytes;
                // The whole file is read into memory and the reader closed before decoding, so the
                // file is no longer open when bSave writes to the same path.
                BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
                FileInfo fileInfo = new FileInfo(path);
                imgBytes = reader.ReadBytes((int)fileInfo.Length);
                reader.Close();
                reader.Dispose();
                // An empty file is only noticed after the read; ReadBytes(0) just returns an empty
                // array.
                if (fileInfo.Length == 0)
                {
                    return null;
                }                
                fileInfo = null;
                reader = null;
                {
                    picture = new System.Windows.Media.Imaging.BitmapImage();
                    picture.BeginInit();
                    picture.CacheOption =System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    picture.StreamSource = new MemoryStream(imgBytes);
                    picture.EndInit();
                    // This first decode at full size only finds the dimensions; the picture is
                    // kept as is when it already fits.
                    double maxSize = Math.Max(picture.PixelWidth, picture.PixelHeight);
                    if (maxSize > maxLength)                    
                    {
                        // A uint divided by a double gives a double, so the ratio is not
                        // truncated. Example: 4000×3000 with maxLength 1000 gives maxSize 4000 and
                        // ratio 0.25, so the bytes are decoded again at 1000×750.
                        double scaleRatio = maxLength / maxSize;
                        picture = this.ResizeImg(imgBytes, Convert.ToInt32(picture.PixelWidth * scaleRatio), Convert.ToInt32(picture.PixelHeight * scaleRatio));

                    }
                    if (bSave)
                    {
                        System.Windows.Media.Imaging.JpegBitmapEncoder enc = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                        enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(picture));
                        // path + "" is the source path itself, so the original file is replaced by
                        // JPEG data whatever its extension.
                        using (var fs = new FileStream(path + "", FileMode.Create))
                        {
                            enc.Save(fs);
                        }
                    }
                    // ptSource receives the size after any scaling, not the file's original size.
                    ptSource.X = picture.PixelWidth;
                    ptSource.Y = picture.PixelHeight;
                    System.Windows.Media.Imaging.TransformedBitmap destBit = new System.Windows.Media.Imaging.TransformedBitmap();
                    destBit.BeginInit();
                    // No Transform is set, so the returned bitmap shows the cloned picture
                    // unchanged.
                    destBit.Source = picture.Clone();
                    destBit.EndInit();
                    picture.StreamSource = null;
                    picture = null;
                    return destBit;
                }
            }
            catch (Exception exp)
            {
                // Only the exception message is logged; the caller just sees null.
                WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.ERROR, exp.Message);
            }
            return null;
        }

        /// <summary>
        /// Works like ConvertImgSize, except that bSave leaves the source file alone and writes
        /// next to it under the same name prefixed with an underscore, then points path at that
        /// copy. For example, folder\a.png becomes folder\_a.png. Without bSave, path is not
        /// changed.
        /// </summary>
        public System.Windows.Media.Imaging.TransformedBitmap ConvertImgSize2(ref string path, uint maxLength, ref System.Windows.Point ptSource,bool bSave=false)
        {
            System.Windows.Media.Imaging.BitmapImage picture;
            if (string.IsNullOrEmpty(path)) return null;
            try
            {
                string newPath = "";
                byte[] imgBytes;
                BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
                FileInfo fileInfo = new FileInfo(path);

                // The target name is built while fileInfo is still set; it is only used when bSave
                // is true.
                newPath = fileInfo.DirectoryName + "\\_" + fileInfo.Name;

                imgBytes = reader.ReadBytes((int)fileInfo.Length);
                reader.Close();
                reader.Dispose();
                if (fileInfo.Length == 0)
                {
                    return null;
                }
                fileInfo = null;
                reader = null;

                {
                    picture = new System.Windows.Media.Imaging.BitmapImage();
                    picture.BeginInit();
                    picture.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    picture.StreamSource = new MemoryStream(imgBytes);
                    picture.EndInit();
                    double maxSize = Math.Max(picture.PixelWidth, picture.PixelHeight);
                    if (maxSize > maxLength)
                    {
                        double scaleRatio = maxLength / maxSize;
                        picture = this.ResizeImg(imgBytes, Convert.ToInt32(picture.PixelWidth * scaleRatio), Convert.ToInt32(picture.PixelHeight * scaleRatio));
                    }
                    if (bSave)
                    {
                       System.Windows.Media.Imaging. JpegBitmapEncoder enc = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                        enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(picture));
                        // FileMode.Create overwrites an underscore copy left by an earlier save.
                        using (var fs = new FileStream(newPath, FileMode.Create))
                        {
                            enc.Save(fs);
                        }
                        // path changes only after the encoder has finished; if saving throws, the
                        // catch returns null and the caller's path is unchanged.
                        path = newPath;
                    }
                    ptSource.X = picture.PixelWidth;
                    ptSource.Y = picture.PixelHeight;
                    System.Windows.Media.Imaging.TransformedBitmap destBit = new System.Windows.Media.Imaging.TransformedBitmap();
                    destBit.BeginInit();
                    destBit.Source = picture.Clone();
                    destBit.EndInit();
                    picture.StreamSource = null;
                    picture = null;
                    return destBit;
                }
            }
            catch (Exception exp)
            {
                WSSystem.GetSystem().WriteLog("System", LOG_LEVEL.ERROR, exp.Message);
            }
            return null;
        }
        /// <summary>
        /// Returns the same package instance on every read.
        /// </summary>
        public WSDataPackage CardCollection
        {
            get
            {
                return m_CardPackage;
            }
        }
        public ActiveControl GetActiveCtrol()
        {
            return m_ActiveCtrl;
        }
        public UI_Focus_Panel UIFocusPanel
        {
            get;
            set;
        }
        public WSCard TempEditCard
        {
            get;
            set;
        }
        public System.Windows.Window TempWindow
        {
            get;
            set;
        }
        /// <summary>
        /// True only when the system and a current project exist, the project is not read-only, and
        /// the collection's RecycleCount is above zero; the chain is re-evaluated on each read.
        /// </summary>
        public bool IsRestoreRecycleBin
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        if (!WSSystem.GetSystem().GetCurrProject().IsReadOnly)
                        {
                            if (WSSystem.GetSystem().GetGlobalObj() != null)
                            {
                                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.RecycleCount > 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Uses exactly the same test as IsRestoreRecycleBin, so both values always agree.
        /// </summary>
        public bool IsCleanRecycleBin
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        if (!WSSystem.GetSystem().GetCurrProject().IsReadOnly)
                        {
                            if (WSSystem.GetSystem().GetGlobalObj() != null)
                            {
                                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.RecycleCount > 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// In UTM_MLayerSCate tree mode, the result needs a writable project and a selected
        /// category that is not unfiled, recycle, unchecked or favorite; no selection or a
        /// read-only project gives false. In any other tree mode the result is simply whether the
        /// project is writable.
        /// </summary>
        public bool IsNewCategory
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        bool isNormal = !WSSystem.GetSystem().GetCurrProject().IsReadOnly;
                        if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate)
                        {
                            if (isNormal)
                            {
                                MiriVio.CateItem cateItem = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                                if (cateItem != null)
                                {
                                    if (WCSpecCategory.IsUnFiled(cateItem.ID) || WCSpecCategory.IsRecycle(cateItem.ID) || WCSpecCategory.IsUnCheck(cateItem.ID)  || WCSpecCategory.IsFavorite(cateItem.ID))
                                        return false;
                                    return true;
                                }
                                return false;
                            }
                        }
                        else
                            return isNormal;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True for a writable project whose selected category is neither a default category nor
        /// the one with the fixed name tested below; no system, no project, read-only, or no
        /// selection give false.
        /// </summary>
        public bool IsModifyCategory
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        if (!WSSystem.GetSystem().GetCurrProject().IsReadOnly)
                        {
                            if (WSSystem.GetSystem().GetGlobalObj() != null)
                            {
                                if (WSSystem.GetSystem().GetGlobalObj().CardCollection != null)
                                {
                                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                                    {
                                        bool bDefaultCategory = WCSpecCategory.IsDefaultCategory(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID);
                                        // The exact, case-sensitive name match makes that category
                                        // count as a default one.
                                        if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().Name == "Starred in Android")
                                            bDefaultCategory = true;
                                        return !bDefaultCategory;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same rule as IsModifyCategory, so both values always agree for the same selection.
        /// </summary>
        public bool IsDeleteCategory
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        if (!WSSystem.GetSystem().GetCurrProject().IsReadOnly)
                        {
                            if (WSSystem.GetSystem().GetGlobalObj() != null)
                            {
                                if (WSSystem.GetSystem().GetGlobalObj().CardCollection != null)
                                {
                                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                                    {
                                        bool bDefaultCategory = WCSpecCategory.IsDefaultCategory(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID);
                                        if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().Name == "Starred in Android")
                                            bDefaultCategory = true;
                                        return !bDefaultCategory;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        #region 后台执行OFFLINE RECOGNIZE
        /// <summary>
        /// These flags carry no logic; setting or clearing them has no effect inside this class.
        /// </summary>
        public bool IsOfflineRecoging
        {
            get;
            set;
        }
        public bool IsCancelOfflineRecoging
        {
            get;
            set;
        }
        #endregion
        #region 查找重复双面
        public bool IsFindDuplicateMerging
        {
            get;
            set;
        }
        public bool IsFindDuplicateDeleting
        {
            get;
            set;
        }
        public bool IsCompareSearching
        {
            get;
            set;
        }
        #endregion
        #region Google同步多个UI更新
        bool m_bGoogleSyncing;
        /// <summary>
        /// Every set, even to the current value, sends a notification through the system event
        /// object with this object as sender: true sends the start notification, false the done
        /// notification.
        /// </summary>
        public bool IsGoogleSyncing
        {
            get
            {
                return m_bGoogleSyncing;
            }
            set
            {
                m_bGoogleSyncing = value;
                if (m_bGoogleSyncing)
                {
                    WSSystem.GetSystem().GetEvent().NotifyGoogleSyncStart(this);
                }
                else
                {
                    WSSystem.GetSystem().GetEvent().NotifyGoogleSyncDone(this);
                }
            }
        }
        #endregion
        #region 数据库密码，用于内存中校验
        public string DBPassWord
        {
            get;
            set;
        }
        #endregion
        #region 锁住自动扫描按钮，双面模式下使用
        public bool IsLockAutoScan
        {
            get;
            set;
        }
        #endregion
        #region 在Form Recognize中使用Email按钮时，立即识别
        public bool IsEmailRecog
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// True on Win32NT for version 6.1 and above, or any major version above 6: 6.0 gives
        /// false, while 6.1 and 10.0 give true. Every other platform gives false.
        /// </summary>
        public bool IsWin7OrHigher()
        {
            OperatingSystem OSInfo = Environment.OSVersion;
            switch (OSInfo.Platform)
            {
                case PlatformID.Win32NT:
                    {
                        if ((OSInfo.Version.Major == 6 && OSInfo.Version.Minor >= 1) ||( OSInfo.Version.Major > 6 ))
                            return true;
                        return false;
                    }
            }
            return false;
        }
        /// <summary>
        /// Removes each of the nine characters \ / ? : | * &lt; &gt; " so the result can serve as a
        /// Windows file name; for example "a/b:c?" becomes "abc". All other characters are kept,
        /// and a null input throws.
        /// </summary>
        public string FilterInvalidChar(string input)
        {
            input = input.Replace("\\", "");
            input = input.Replace("/", "");
            input = input.Replace("?", "");
            input = input.Replace(":", "");
            input = input.Replace("|", "");
            input = input.Replace("*", "");
            input = input.Replace("<", "");
            input = input.Replace(">", "");
            input = input.Replace("\"", "");
            return input;
        }
        public WSCard IdentifyCard
        {
            get;
            set;
        }
        /// <summary>
        /// Appends without checking for a RecogID already in the list.
        /// </summary>
        public void AddToRecoging(XRecogParam aParam)
        {
            RecogingList.Add(aParam);
        }
        public int RecogingCount
        {
            get
            {
                return RecogingList.Count;
            }
        }
        /// <summary>
        /// Returns the front request without removing it, so it keeps returning the same request
        /// until FinishRecogParam takes it out; returns null when nothing is pending.
        /// </summary>
        public XRecogParam GetUnRecogParam()
        {
            if (RecogingList.Count > 0)
                return RecogingList[0];
            return null;
        }
        /// <summary>
        /// Moves the first pending request whose RecogID matches aParam to RecogedList, and deletes
        /// FilePath when it is not empty. The loop breaks right after Remove, because continuing a
        /// foreach over a list it just changed would throw. An unknown RecogID changes nothing and
        /// deletes no file; with duplicate IDs only the first request moves.
        /// </summary>
        public void FinishRecogParam(XRecogParam aParam, string FilePath = "")
        {
            foreach (XRecogParam item in RecogingList)
            {
                if (item.RecogID == aParam.RecogID)
                {
                    RecogingList.Remove(item);
                    RecogedList.Add(item);
                    if (FilePath != "")
                        System.IO.File.Delete(FilePath);
                    break;
                }
            }
        }
    }
    //用以代表一次后台识别的内容，记录之以便识别完毕后进行加工
    public class XRecogParam
    {
        public enum RecogAddRtn
        {
            RAR_SUCCESS,
            RAR_SUCCESS_UPDATE,
            RAR_FAIL_DUPLICATE,
            RAR_FAIL
        }
        public WSBScan.ScanSideLogo ScanSideLogo
        {
            get;
            set;
        }
        public string FrontFile
        {
            get;
            set;
        }
        public string BackFile
        {
            get;
            set;
        }
        public MiriVio.WRECOG_CharSet FrontCharset
        {
            get;
            set;
        }
        public MiriVio.WRECOG_CharSet BackCharset
        {
            get;
            set;
        }
        public string CateID
        {
            get;
            set;
        }
        public MiriVio.WCLabelID LabelID
        {
            get;
            set;
        }
        /// <summary>
        /// FinishRecogParam matches requests by this value; the constructor sets 0, so distinct
        /// requests need distinct values assigned for the match to pick the right one.
        /// </summary>
        public ulong RecogID
        {
            get;
            set;
        }
        public string CardID
        {
            get;
            set;
        }
        public bool Success
        {
            get;
            set;
        }
        public MiriVio.WSCard Card
        {
            get;
            set;
        }
        public RecogAddRtn RecogRtn
        {
            get;
            set;
        }
        public bool IsInsertToDB
        {
            get;
            set;
        }
        public bool IsAutoRecog
        {
            get;
            set;
        }
        public bool IsCheckDuplicate
        {
            get;
            set;
        }
        public bool IsDirectScan
        {
            get;
            set;
        }
        public string SourceName
        {
            get;
            set;
        }
        /// <summary>
        /// Sets the defaults: not successful, RecogID 0, IsInsertToDB and IsAutoRecog on,
        /// IsCheckDuplicate and IsDirectScan off, RecogRtn RAR_SUCCESS, and AddCardSource null.
        /// </summary>
        public XRecogParam()
        {
            Success = false;
            RecogID = 0;
            IsInsertToDB = true;
            IsAutoRecog = true;
            IsCheckDuplicate = false;
            RecogRtn = RecogAddRtn.RAR_SUCCESS;
            IsDirectScan = false;
            AddCardSource = null;
        }
        /// <summary>
        /// Nullable, so null can mean no source was given, apart from every enum value.
        /// </summary>
        public MatomoAnalytics.PADD_CARD_SOURCE? AddCardSource;
    }
}
