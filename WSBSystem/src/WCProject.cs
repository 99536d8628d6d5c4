/*
 * Manages one project folder on disk. It maps folder IDs to paths under a project root, creates
 * that folder tree, and loads and saves the project's settings. OpenProject and NewProject both
 * set the root path first, because GetPath and every setting property build their file paths from
 * it. OpenProject then requires an existing project.setting file, reads its keys into a
 * WCProjectSetting and into the process-wide XGlobalStorage object, and creates any missing
 * folders. Most setting properties update the cached WCProjectSetting and write the same key back
 * to the MainSetting section of project.setting. The object overloads of GetSettingValue and
 * SetSettingValue store whole objects as XML in .SettingX files in the same settings folder.
 */
namespace WSBSystem
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Xml.Serialization;
    using WSBGlobal;
    using MiriVio;
    using WSBScan;
    using WSBUtility;
    using System.Windows.Controls;

    /// <summary>
    /// Holds the root path and cached settings of the currently open project. Project state is the
    /// pair m_WCP_FilePath plus m_ProjectSetting, and both are set or cleared together by the open,
    /// create and close methods.
    /// </summary>
    public class WCProject
    {

        /// <summary>
        /// Results returned by NewProject: success, a failure while creating the folder tree, or a
        /// failure while writing the initial settings keys.
        /// </summary>
        public enum CreateProjErrorID
        {
            WCP_ALREADY_EXISTS,
            WCP_CREATED_SUCCESS,
            WCP_CREATED_FAILED,
            WCP_WRITE_FAILED
        }

        /// <summary>
        /// Results returned by OpenProject: success, a missing project.setting file, or a failure
        /// while creating the folder tree after the settings were read.
        /// </summary>
        public enum OpenProjErrorID
        {
            WCP_OPENED_SUCCESS,
            WCP_LOAD_SETTING_FAIL,
            WCP_CREATED_FAILED
        }

        /// <summary>
        /// Keys passed to GetPath. Numbering starts at 1, so the enum's default value 0 matches no
        /// case in GetPath and produces an empty string.
        /// </summary>
        public enum ProjectFolderID
        {
            WCP_MAIN_PATH = 1,
            WCP_DATA,
            WCP_PIC,
            WCP_SETTING,
            WCP_LOG,
            WCP_DATABASE_FILE,
            WCP_TEMP,
            WCP_PIC_RELATIVE,
            WCP_PRINT_TEMPLATE,
            WCP_OFF_SCAN_TEMP,
            WCP_BACKUP,
            WCP_DB_PATH,
            WCP_DROPBOX_SETTING,
        }

        /// <summary>
        /// Environment object passed to every WSLog.WriteLog call in this class. It is set once in
        /// the constructor.
        /// </summary>
        private EnviObj m_EnviObj;

        /// <summary>
        /// Project root. Every path from GetPath except WCP_PIC_RELATIVE is this string followed by
        /// a suffix, with no separator added, so the root must already end in a backslash. A null
        /// value means no project is open. A new instance starts with an empty, non-null string.
        /// </summary>
        private string m_WCP_FilePath = "";

        /// <summary>
        /// Relative pieces that GetPath joins under the root's DBFile\ folder. Each ends in a
        /// backslash so that file or folder names can be appended directly.
        /// </summary>
        private static string m_WData_Path = "Data\\";

        private static string m_wPic_Path = "Data\\Pic\\";

        private static string m_WSetting_Path = "Setting\\";

        private static string m_WLog_Path = "Log\\";

        /// <summary>
        /// File name appended to the data folder to form the WCP_DATABASE_FILE path.
        /// </summary>
        private static string m_wDBFile = "Default.db";

        /// <summary>
        /// In-memory copy of the keys read from or written to project.setting. It is null until
        /// OpenProject or NewProject gets far enough, and null again after CloseProject or a failed
        /// open or create. While it is null, the property setters write nothing.
        /// </summary>
        private WCProjectSetting m_ProjectSetting;

        //the value for locking project
        private bool m_bReadonly;

        /**************** Project Setting ********************/
        public UI_TREEMODE UITreeMode
        {
            get
            {
                // The getter reads only the cached value, so it needs an open project: with
                // m_ProjectSetting null it dereferences null.
                return this.m_ProjectSetting.m_UITreeMode;
            }
            set
            {
                // Setter pattern shared by the setting properties: update the cached field first,
                // then persist the same value as text. A failed write is logged and swallowed, so
                // the cached value stays changed even when the file was not updated.
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        this.m_ProjectSetting.m_UITreeMode = value;
                        // The enum is stored by name through ToString. OpenProject reads it back
                        // with Enum.TryParse and falls back to UTM_MLayerSCate if the name does
                        // not parse.
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "UITreeMode", this.m_ProjectSetting.m_UITreeMode.ToString());
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }

        public string ProjectName
        {
            get
            {
                // Returns the cached name. OpenProject first fills it with the caller's name, then
                // replaces it with the name stored in the file when that key reads successfully.
                return this.m_ProjectSetting.ProjectName;
            }
            set
            {
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        this.m_ProjectSetting.ProjectName = value;
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "ProjectName", this.m_ProjectSetting.ProjectName);
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }

        public WCProjectSetting GetProjectSetting()
        {
            return this.m_ProjectSetting;
        }

        /// <summary>
        /// Unlike the other properties, this flag is not cached in WCProjectSetting. The getter
        /// reads project.setting on every call.
        /// </summary>
        public bool IsFirstTimeLaunchSkype
        {
            get
            {
                try
                {
                    string outstr;
                    WCSetting.GetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "bFirstTimeLaunchSkype", out outstr);
                    // A missing or empty key gives true, and any read or bool.Parse failure also
                    // gives true. The flag therefore counts as a first launch until a valid value
                    // is written.
                    if (!String.IsNullOrEmpty(outstr))
                    {
                        bool b = bool.Parse(outstr);
                        return b;
                    }
                    return true;
                }
                catch (Exception)
                {
                    return true;
                }
            }
            set
            {
                // The value is only persisted, never cached, and only while a project is open. A
                // closed project silently ignores the assignment.
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        bool IsFirstTimeLaunchSkypeX = value;
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "bFirstTimeLaunchSkype", IsFirstTimeLaunchSkypeX.ToString());
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }

        public WRECOG_CharSet ChineseOutput
        {
            get
            {
                return this.m_ProjectSetting.ChineseOutputCharset;
            }
            set
            {
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        // OpenProject assigns through this setter, so the value it reads from the
                        // file is also written back to the file.
                        this.m_ProjectSetting.ChineseOutputCharset = value;
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "ChineseOutputCharset", this.m_ProjectSetting.ChineseOutputCharset.ToString());
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }

        //FEATURE : For Generic Solution
        public bool IsFirstCaption
        {
            get
            {
                // Cached flag. OpenProject sets it through the setter, which means loading also
                // rewrites the key in project.setting.
                return this.m_ProjectSetting.IsFirstCaption;
            }
            set
            {
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        this.m_ProjectSetting.IsFirstCaption = value;
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "IsFirstCaption", this.m_ProjectSetting.IsFirstCaption.ToString());
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }

        //FEATURE : For Generic Solution
        public ScanSide ScanSide
        {
            get
            {
                // Cached scan side. OpenProject defaults it to SS_SINGLE before reading the stored
                // value.
                return this.m_ProjectSetting.ScanSide;
            }
            set
            {
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        this.m_ProjectSetting.ScanSide = value;
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "ScanSide", this.m_ProjectSetting.ScanSide.ToString());
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }

        //FEATURE : Backside charset
        public WRECOG_CharSet LangBack
        {
            get
            {
                // Cached charset for the back side. OpenProject defaults it to
                // PP_CHARSET_ENGLISH_AUTO when the key is absent or an earlier key in the same
                // block fails.
                return this.m_ProjectSetting.BackRecogCharset;
            }
            set
            {
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        this.m_ProjectSetting.BackRecogCharset = value;
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "BackRecogCharset", this.m_ProjectSetting.BackRecogCharset.ToString());
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }


        //FEATURE : auto/manual change languange
        public WRECOG_CharSet LangBackManual
        {
            get
            {
                // Resolves the AUTO Chinese charset to a concrete one using the current thread
                // culture's LCID. 3076 gives HK, 1028 gives Taiwan, and 2052 or any other LCID
                // gives PRC. For example, with LangBack set to AUTO and an LCID of 1033, the
                // result is PRC. Non-AUTO values pass through unchanged.
                if (this.LangBack == WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO)
                {
                    switch (Thread.CurrentThread.CurrentCulture.LCID)
                    {
                        case 3076: return WRECOG_CharSet.PP_CHARSET_CHINESE_HK;

                        case 1028: return WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN;

                        case 2052:
                        default: return WRECOG_CharSet.PP_CHARSET_CHINESE_PRC;
                    }
                }
                else return LangBack;
            }
        }
        //FEATURE : auto/manual change languange
        public WRECOG_CharSet LangFrontManual
        {
            get
            {
                // Applies the same LCID mapping as LangBackManual, but to the front charset. The
                // culture is read at each call, so the result follows the calling thread's
                // culture.
                if (this.LangFront == WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO)
                {
                    switch (Thread.CurrentThread.CurrentCulture.LCID)
                    {
                        case 3076: return WRECOG_CharSet.PP_CHARSET_CHINESE_HK;
                        
                        case 1028: return WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN;

                        case 2052:
                        default: return WRECOG_CharSet.PP_CHARSET_CHINESE_PRC;
                    }
                }
                else return LangFront;
            }
        }

        public WRECOG_CharSet LangFront
        {
            get
            {
                // Cached front charset. OpenProject seeds it from the product UI language through
                // WSKernel.UICharsetToRegCharset before reading the file.
                return this.m_ProjectSetting.FrontRecogCharset;
            }
            set
            {
                if (this.m_ProjectSetting != null)
                {
                    try
                    {
                        // PP_NULL is ignored, so this setter cannot clear the front charset. Both
                        // the stored value and the file keep their current contents.
                        if(value == WRECOG_CharSet.PP_NULL) return;

                        this.m_ProjectSetting.FrontRecogCharset = value;
                        WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "FrontRecogCharset", this.m_ProjectSetting.FrontRecogCharset.ToString());
                    }
                    catch (Exception ex)
                    {
                        WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
                    }
                }
            }
        }


        public Guid DBID { get; set; }


        //The lock property
        public bool IsReadOnly
        {
            get { return m_bReadonly; }

            set { m_bReadonly = value; }
        }

        /// <summary>
        /// Only stores the environment. No project is open until OpenProject or NewProject
        /// succeeds, and IsOpened returns false until then.
        /// </summary>
        public WCProject(EnviObj enviObj)
        {
            this.m_EnviObj = enviObj;
        }

        public bool IsOpened()
        {
            // A project counts as open only when both the cached settings and the root path are
            // set. A fresh instance has an empty, non-null path but no settings, so it reports
            // false.
            if ((this.m_ProjectSetting != null) && (this.m_WCP_FilePath != null)) return true;
            else return false;
        }

        public void CloseProject()
        {
            // Clears only the in-memory state and leaves the files untouched. Nothing needs
            // flushing because the setters already write through to project.setting.
            this.m_ProjectSetting = null;
            this.m_WCP_FilePath = null;
        }

        private WSSystem GetSystem()
        {
             return WSSystem.GetSystem();
        }

        /// <summary>
        /// Loads project.setting from the given root and applies its values. Each key falls back to
        /// a default when it is empty or fails to parse. Folder creation and the template copy run
        /// only after all the settings are read.
        /// </summary>
        public WCProject.OpenProjErrorID OpenProject(string strProjectPath, string strProjectName)
        {
            WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 1");        

            // The root must be set before GetPath is used to locate the settings file below.
            m_WCP_FilePath = strProjectPath;
            m_ProjectSetting = new WCProjectSetting(m_EnviObj);

            string strGet = "";
            WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 2");

            string strFile = this.GetPath(ProjectFolderID.WCP_SETTING) + "project.setting";
            // Only the settings file is required to exist. When it is missing, the root is
            // cleared; m_ProjectSetting keeps the new object, but IsOpened still reports false
            // because the path is null.
            if (!File.Exists(strFile))
            {
                m_WCP_FilePath = null;
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.ERROR, "Can't find setting file: " + strFile);
                return WCProject.OpenProjErrorID.WCP_LOAD_SETTING_FAIL;
            }

            // Defaults are assigned first. Any key that fails in the following try block therefore
            // leaves its default, and so does every key after the failing one in that block.
            m_ProjectSetting.FrontRecogCharset = WSKernel.UICharsetToRegCharset(GetSystem().GetProduct().UILanguage);
            m_ProjectSetting.BackRecogCharset = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
            m_ProjectSetting.ProjectName = strProjectName;
            m_ProjectSetting.ScanSide = ScanSide.SS_SINGLE;
            m_ProjectSetting.m_UITreeMode = UI_TREEMODE.UTM_MLayerSCate;

            // One try covers these five keys, so the first failing read or Enum.Parse skips the
            // rest. For example, an empty BackRecogCharset makes Enum.Parse throw, which leaves
            // ScanSide at SS_SINGLE, ProjectName at strProjectName and UITreeMode at its default.
            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 3");
                WCSetting.GetValue(strFile, "MainSetting", "FrontRecogCharset", out strGet);

                m_ProjectSetting.FrontRecogCharset = (WRECOG_CharSet)Enum.Parse(typeof(WRECOG_CharSet), strGet);

                WCSetting.GetValue(strFile, "MainSetting", "BackRecogCharset", out strGet);
                m_ProjectSetting.BackRecogCharset = (WRECOG_CharSet)Enum.Parse(typeof(WRECOG_CharSet), strGet);

                WCSetting.GetValue(strFile, "MainSetting", "ScanSide", out strGet);
                m_ProjectSetting.ScanSide = (ScanSide)Enum.Parse(typeof(ScanSide), strGet);

                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 4");

                WCSetting.GetValue(strFile, "MainSetting", "ProjectName", out strGet);
                m_ProjectSetting.ProjectName = strGet;

                WCSetting.GetValue(strFile, "MainSetting", "UITreeMode", out strGet);
                // TryParse writes directly into the field and stores default(UI_TREEMODE) when it
                // fails. That is why the field is reset to UTM_MLayerSCate explicitly.
                if (!Enum.TryParse<UI_TREEMODE>(strGet, out m_ProjectSetting.m_UITreeMode))
                    m_ProjectSetting.m_UITreeMode = UI_TREEMODE.UTM_MLayerSCate;

            }
            catch (Exception)
            {
            }

            // From here on each key has its own try, so one bad value only falls back for that
            // key. Several of these keys write into the process-wide XGlobalStorage object rather
            // than into this project's settings, so opening a project replaces those global
            // values.
            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 6");
                WCSetting.GetValue(strFile, "MainSetting", "AsiaFullNameArray", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    XGlobalStorage.GetGlobalX().AsiaFullNameArray = (XGlobalStorage.NAME_ARRAY)Enum.Parse(typeof(XGlobalStorage.NAME_ARRAY), strGet);
                }
                else
                {
                    // An empty value gives NA_LF for the Asian name order. The catch below applies
                    // the same default on a parse failure.
                    XGlobalStorage.GetGlobalX().AsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_LF;
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 7");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 8");
                XGlobalStorage.GetGlobalX().AsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_LF;
            }

            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 6a");
                WCSetting.GetValue(strFile, "MainSetting", "AddressDisplayRule", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // The value must be a member name of COUNTRY_IN_ADDRESS_DISPLAY. Anything else
                    // throws, and the catch falls back to CIAD_WITH_COUNTRY.
                    XGlobalStorage.GetGlobalX().AddressDisplay.Rule = (COUNTRY_IN_ADDRESS_DISPLAY)Enum.Parse(typeof(COUNTRY_IN_ADDRESS_DISPLAY), strGet);
                }
                else
                {
                    XGlobalStorage.GetGlobalX().AddressDisplay.Rule = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY;
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 7a");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 8a");
                XGlobalStorage.GetGlobalX().AddressDisplay.Rule = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY;
            }

            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 6b");
                WCSetting.GetValue(strFile, "MainSetting", "AddressDisplayCountryKey", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    XGlobalStorage.GetGlobalX().AddressDisplay.CountryKey = (MLG_COUNTRYCODE.strID)Enum.Parse(typeof(MLG_COUNTRYCODE.strID), strGet);
                }
                else
                {
                    // With no stored country key, the default is derived from the product UI
                    // language through XCountryCode. A parse failure in the catch uses the same
                    // default.
                    XGlobalStorage.GetGlobalX().AddressDisplay.CountryKey = XCountryCode.GetDefaultCountryCodeByUI(GetSystem().GetProduct().UILanguage);
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 7b");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 8b");
                XGlobalStorage.GetGlobalX().AddressDisplay.CountryKey = XCountryCode.GetDefaultCountryCodeByUI(GetSystem().GetProduct().UILanguage);
            }


            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 6c");
                WCSetting.GetValue(strFile, "MainSetting", "IsDisplayIndependZipCode", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // bool.Parse accepts only true or false, ignoring case. Any other text throws
                    // and falls back to false.
                    XGlobalStorage.GetGlobalX().IsDisplayIndependZipCode = bool.Parse(strGet);
                }
                else
                {
                    XGlobalStorage.GetGlobalX().IsDisplayIndependZipCode = false;
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 7c");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 8c");
                XGlobalStorage.GetGlobalX().IsDisplayIndependZipCode = false;
            }



            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 6D");
                WCSetting.GetValue(strFile, "MainSetting", "LayoutFontSize", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // double.Parse uses the current culture, so the stored text must match that
                    // culture's number format. An empty or unparsable value gives a font size of
                    // 14.
                    GetProjectSetting().LayoutFontSize = double.Parse(strGet);
                }
                else
                {
                    GetProjectSetting().LayoutFontSize = 14;
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 7D");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 8D");
                GetProjectSetting().LayoutFontSize = 14;
            }




            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 6D");
                WCSetting.GetValue(strFile, "MainSetting", "CurrentAddressSearchKernel", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // An empty or unknown name gives ASK_AUTO as the address search kernel.
                    GetProjectSetting().CurrentAddressSearchKernel = (XGlobalStorage.AddressSearchKernel)Enum.Parse(typeof(XGlobalStorage.AddressSearchKernel), strGet);
                }
                else
                {
                    GetProjectSetting().CurrentAddressSearchKernel = XGlobalStorage.AddressSearchKernel.ASK_AUTO;
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 7D");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 8D");
                GetProjectSetting().CurrentAddressSearchKernel = XGlobalStorage.AddressSearchKernel.ASK_AUTO;
            }



            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 9");
                WCSetting.GetValue(strFile, "MainSetting", "unAsiaFullNameArray", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // The non-Asian name order defaults to NA_FL, the opposite of the NA_LF
                    // default used for the Asian order above.
                    XGlobalStorage.GetGlobalX().unAsiaFullNameArray = (XGlobalStorage.NAME_ARRAY)Enum.Parse(typeof(XGlobalStorage.NAME_ARRAY), strGet);
                }
                else
                    XGlobalStorage.GetGlobalX().unAsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_FL;
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 10");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 11");
                XGlobalStorage.GetGlobalX().unAsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_FL;
            }

            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 12");
                WCSetting.GetValue(strFile, "MainSetting", "ChineseOutputCharset", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // This goes through the ChineseOutput setter, so the parsed value is written
                    // back to the file. An empty key leaves the cached value as WCProjectSetting
                    // initialised it.
                    ChineseOutput = (WRECOG_CharSet)Enum.Parse(typeof(WRECOG_CharSet), strGet);
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 13");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 14");
                // An unparsable value is replaced by PP_NULL, and that replacement is written back
                // to project.setting through the setter.
                ChineseOutput = WRECOG_CharSet.PP_NULL;
            }

            //FEATURE : For Generic Solution
            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 12a");
                WCSetting.GetValue(strFile, "MainSetting", "IndexMarkSign", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // An empty or unparsable IndexMarkSign leaves whatever WCProjectSetting
                    // initialised. Only the debug log records the failure.
                    GetProjectSetting().CurrentIndexMarkSign = (WSCard.IndexMarkSign)Enum.Parse(typeof(WSCard.IndexMarkSign), strGet);
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 13a");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 14a");
            }
            
            //FEATURE : For Generic Solution
            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 12a");
                WCSetting.GetValue(strFile, "MainSetting", "IndexFiledSettingType", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // Same rule as the previous key: only a valid member name of
                    // WSCard.IndexFiledSettingType replaces the initialised value.
                    GetProjectSetting().CurrentIndexFieldSettingType = (WSCard.IndexFiledSettingType)Enum.Parse(typeof(WSCard.IndexFiledSettingType), strGet);
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 13a");
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 14a");
            }
            

            //FEATURE : For Generic Solution

            try
            {
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 15");
                WCSetting.GetValue(strFile, "MainSetting", "IsFirstCaption", out strGet);
                if (!String.IsNullOrEmpty(strGet))
                {
                    // Only the exact text True sets the flag. Any other non-empty text, such as
                    // true in lower case, gives false. Each branch assigns through the setter and
                    // so rewrites the key. An empty key writes the current cached value back.
                    if (strGet == "True")
                        IsFirstCaption = true;
                    else
                        IsFirstCaption = false;
                }
                else
                {
                    IsFirstCaption = IsFirstCaption;
                }
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 16");
            }
            catch (Exception)
            {
                // A read failure falls back to true.
                IsFirstCaption = true;
            }
            WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 17");

            // Missing folders are created only after the settings have loaded. On failure the open
            // is undone by clearing both the settings and the root, so IsOpened reports false.
            if (this.CreateDefaultFolder() == false)
            {
                this.m_ProjectSetting = null;
                this.m_WCP_FilePath = null;
                WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "CreateDefaultFolder FAIL");
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 18");
                return WCProject.OpenProjErrorID.WCP_CREATED_FAILED;
            }
            else
            {

                try
                {
                    WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 19");
                    // When the key is empty or unparsable, the default depends on the UI language:
                    // this flag is on unless the UI is CHINESE_SC.
                    WCSetting.GetValue(strFile, "MainSetting", "IsUsingGoogleTranslate", out strGet);
                    if (!String.IsNullOrEmpty(strGet))
                    {
                        XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = bool.Parse(strGet);
                    }
                    else
                    {
                        if (GetSystem().GetProduct().UILanguage != WCUI_CharSet.CHINESE_SC)
                            XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = true;
                        else XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = false;
                    }
                    WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 20");
                }
                catch (Exception )
                {
                    WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 21");
                    if (GetSystem().GetProduct().UILanguage != WCUI_CharSet.CHINESE_SC)
                        XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = true;
                    else XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = false;
                }

                try
                {
                    WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 22");
                    // The companion flag uses the reverse rule and is on only when the UI is
                    // CHINESE_SC. With no stored values, exactly one of the two flags ends up on.
                    WCSetting.GetValue(strFile, "MainSetting", "IsUsingBaiduTranslate", out strGet);
                    if (!String.IsNullOrEmpty(strGet))
                    {
                        XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = bool.Parse(strGet);
                    }
                    else
                    {
                        if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                            XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = true;
                        else XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = false;
                    }
                    WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 23");
                }
                catch (Exception)
                {
                    WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 24");
                    if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                        XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = true;
                    else XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = false;
                }

                try
                {
                    // TryParse leaves false for a missing or invalid value, so this key defaults
                    // to false without needing the catch.
                    WCSetting.GetValue(strFile, "MainSetting", "IsWsortAsV", out strGet);
                    bool boo = false;
                    bool.TryParse(strGet, out boo);
                    XGlobalStorage.GetGlobalX().IsWsortAsV = boo;
                }
                catch (Exception)
                {
                    WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject 25");
                }

                // The template is copied only if the project does not already have one; see
                // CopyTemplateFile.
                this.CopyTemplateFile();
                WSLog.WriteLog(m_EnviObj, "Startup", LOG_LEVEL.DEBUG, "OpenProject Finish");
                return WCProject.OpenProjErrorID.WCP_OPENED_SUCCESS;
            }
        }

        /// <summary>
        /// Creates the folder tree under strProjectPath and writes the initial keys to
        /// project.setting. Existing folders are reused, and the keys written here overwrite any
        /// stored values.
        /// </summary>
        public WCProject.CreateProjErrorID NewProject(string strProjectPath, string strName, WRECOG_CharSet recogSetFront, WRECOG_CharSet recogSetBack, UI_TREEMODE uimode)
        {
           m_WCP_FilePath = strProjectPath;

          // When folder creation fails, only the root is cleared. m_ProjectSetting has not been
          // replaced at this point.
          if (this.CreateDefaultFolder() == false)
          {
              m_WCP_FilePath = null;
              WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "CreateDefaultFolder FAIL");
              return WCProject.CreateProjErrorID.WCP_CREATED_FAILED;
          }
          else
          {
              // The template is copied before m_ProjectSetting exists. The copy depends only on
              // the root path.
              this.CopyTemplateFile();
              m_ProjectSetting = new WCProjectSetting(m_EnviObj);

              try
              {
                  // Each key is written to the file before its cached field is set. A write
                  // failure therefore stops at that key: earlier keys stay on disk while the catch
                  // clears the in-memory state.
                  WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "FrontRecogCharset", recogSetFront.ToString()); 
                  m_ProjectSetting.FrontRecogCharset = recogSetFront;

                  WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "BackRecogCharset", recogSetBack.ToString());
                  m_ProjectSetting.BackRecogCharset = recogSetBack;

                  // this.ScanSide reads the value that the new WCProjectSetting was initialised
                  // with. That value is saved and then reassigned to itself.
                  WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "ScanSide", this.ScanSide.ToString());
                  m_ProjectSetting.ScanSide = this.ScanSide;

                  WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + "project.setting", "MainSetting", "ProjectName", strName);
                  m_ProjectSetting.ProjectName = strName;

                  // The setter both caches and persists the tree mode. Its own write errors are
                  // logged inside the setter and do not reach the catch below.
                  this.UITreeMode = uimode;

              }
              catch (Exception e)
              {
                  m_ProjectSetting = null;
                  m_WCP_FilePath = null;
                  WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "NewProject" + e.Message);
                  return WCProject.CreateProjErrorID.WCP_WRITE_FAILED;
              }

              return WCProject.CreateProjErrorID.WCP_CREATED_SUCCESS;
          }
        }

        /// <summary>
        /// Copies the product's CSVTemplate.SettingX into the project's settings folder. Overwrite
        /// is false, so an existing project copy is kept. That case, like any other copy error, is
        /// silently ignored.
        /// </summary>
        public void CopyTemplateFile()
        {
            string strFrom = this.GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_PRODUCT_SETTING) + "CSVTemplate.SettingX";
            string strTo = this.GetPath(ProjectFolderID.WCP_SETTING) + "CSVTemplate.SettingX";

            try
            {
                File.Copy(strFrom, strTo, false);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Creates the root and seven subfolders if they are missing: data, log, picture, setting,
        /// temp, print template and backup. Directory.CreateDirectory also creates intermediate
        /// folders such as DBFile\. Other IDs, such as WCP_OFF_SCAN_TEMP and WCP_DB_PATH, are not
        /// created here.
        /// </summary>
        private bool CreateDefaultFolder()
        {
            try
            {
                // A null root means no project path is set, so there is nothing to build under.
                if (this.m_WCP_FilePath == null)
                    return false;

                DirectoryInfo di = null;

                // Each folder is checked first so that existing projects are left as they are. The
                // order matters only for logging, because CreateDirectory builds parent folders on
                // its own.
                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH));

                    if (di == null)
                        return false;
                }

                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_DATA)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_DATA));

                    if (di == null)
                        return false;
                }

                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_LOG)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_LOG));

                    if (di == null)
                        return false;
                }

                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_PIC)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_PIC));

                    if (di == null)
                        return false;
                }

                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING));

                    if (di == null)
                        return false;
                }

                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_TEMP)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_TEMP));

                    if (di == null)
                        return false;
                }
                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_PRINT_TEMPLATE)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_PRINT_TEMPLATE));

                    if (di == null)
                        return false;
                }

                if (!Directory.Exists(this.GetPath(WCProject.ProjectFolderID.WCP_BACKUP)))
                {
                    di = Directory.CreateDirectory(this.GetPath(WCProject.ProjectFolderID.WCP_BACKUP));

                    if (di == null)
                        return false;
                }

            }
            catch (IOException e)
            {
                WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "CreateDefaultFolder IOException =" + e.ToString());
                return false;
            }
            catch (Exception e)
            {
                WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "CreateDefaultFolder exception =" + e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds paths by plain string concatenation onto m_WCP_FilePath; most of them live under
        /// DBFile\. For example, a root of X:\Proj\ gives X:\Proj\DBFile\Setting\ for WCP_SETTING
        /// and X:\Proj\DBFile\Data\Default.db for WCP_DATABASE_FILE. With a null root, each case
        /// yields just its suffix, and WCP_MAIN_PATH yields null.
        /// </summary>
        public string GetPath(ProjectFolderID iFolderID)
        {
            string szPath = "";

            string szExePath = Environment.CurrentDirectory;

            switch (iFolderID)
            {
                case WCProject.ProjectFolderID.WCP_MAIN_PATH:
                    {
                        szPath = this.m_WCP_FilePath;
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_BACKUP:
                    {
                        szPath = this.m_WCP_FilePath + "BackupFile\\";
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_DB_PATH:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\";
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_DATABASE_FILE:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\" + m_WData_Path + m_wDBFile;
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_DATA:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\" + m_WData_Path;
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_LOG:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\" + m_WLog_Path;
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_PIC:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\" + m_wPic_Path;
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_PIC_RELATIVE:
                    {
                        // The only relative result: the picture folder without the root, for
                        // example DBFile\Data\Pic\.
                        szPath = "DBFile\\" + m_wPic_Path;
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_SETTING:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\" + m_WSetting_Path;
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_DROPBOX_SETTING:
                    {
                        // A subfolder of the settings folder. CreateDefaultFolder does not create
                        // it.
                        szPath = this.m_WCP_FilePath + "DBFile\\" + m_WSetting_Path + "Dropbox\\";
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_TEMP:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\temp\\";
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_PRINT_TEMPLATE:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\PrintTemplate\\";
                    }
                    break;
                case WCProject.ProjectFolderID.WCP_OFF_SCAN_TEMP:
                    {
                        szPath = this.m_WCP_FilePath + "DBFile\\OffScanTemp\\";
                    }
                    break;
                // Unmatched IDs, including 0, return the empty string that szPath started with.
                default:
                    {
                    }
                    break;
            }

            return szPath;
        }

        /// <summary>
        /// Scanned images go to the picture folder, so this is GetPath(WCP_PIC) under another name.
        /// </summary>
        public string GetScanFolder()
        {
            string strScanFolder = null;

            strScanFolder = this.GetPath(ProjectFolderID.WCP_PIC);

            return strScanFolder;
        }

        /// <summary>
        /// Deletes the named file from the settings folder. Every exception is swallowed, so the
        /// caller cannot tell whether the delete happened.
        /// </summary>
        public void DeleteSettingFile(string stFileName)
        {
            try
            {
                File.Delete(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + stFileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes a single section and key through WCSetting into the named file in the settings
        /// folder. Failures are logged at INFO level and not reported to the caller.
        /// </summary>
        public void SetSettingValue(string stFileName, string strSection, string strKey, string strValue)
        {
            try
            {
                WCSetting.SetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + stFileName, strSection, strKey, strValue);
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.INFO, "SetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey + "value=" + strValue);
            }
        }
        
        /// <summary>
        /// Deserializes a whole object from the file name with its extension set to .SettingX. The
        /// serializer type comes from objValue's runtime type, so objValue must be non-null on
        /// entry. Returns false when the file is missing or reading fails, and objValue is then
        /// left as it was.
        /// </summary>
        public bool GetSettingValue<T>(string stFileName, ref T objValue)
        {
            string settingFile = this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + stFileName;
            // Any extension on the name is replaced: project.setting becomes project.SettingX, and
            // a name without an extension gains one.
            settingFile = Path.ChangeExtension(settingFile, ".SettingX");
            if (!File.Exists(settingFile))
                return false;

            try
            {
                XmlSerializer xml = new XmlSerializer(objValue.GetType());

                StreamReader reader = new StreamReader(settingFile);

                objValue = (T)xml.Deserialize(reader);

                reader.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates or overwrites the .SettingX file with the XML form of objValue, typed by its
        /// runtime type. Returns false on any failure, including a null objValue.
        /// </summary>
        public bool SetSettingValue<T>(string stFileName, T objValue) 
        {
            string settingFile = this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + stFileName;

            settingFile = Path.ChangeExtension(settingFile, ".SettingX");

            try
            {
                XmlSerializer xml = new XmlSerializer(objValue.GetType());
                StreamWriter writer = new StreamWriter(settingFile);

                xml.Serialize(writer, objValue);
                writer.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The same as the generic reader, but the deserialized object is returned as object. Its
        /// type still comes from the value passed in.
        /// </summary>
        public bool GetSettingValue(string stFileName, ref object objValue)
        {
            string settingFile = this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + stFileName;
            settingFile = Path.ChangeExtension(settingFile, ".SettingX");
            if (!File.Exists(settingFile))
                return false;

            try
            {
                XmlSerializer xml = new XmlSerializer(objValue.GetType());
                StreamReader reader = new StreamReader(settingFile);

                objValue = xml.Deserialize(reader);

                reader.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Non-generic counterpart of the generic writer, with the same extension rule and failure
        /// result.
        /// </summary>
        public bool SetSettingValue(string stFileName, object objValue) 
        {
            string settingFile = this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + stFileName;

            settingFile = Path.ChangeExtension(settingFile, ".SettingX");

            try
            {
                XmlSerializer xml = new XmlSerializer(objValue.GetType());
                StreamWriter writer = new StreamWriter(settingFile);

                xml.Serialize(writer, objValue);
                writer.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void GetSettingValue(string stFileName, string strSection, string strKey, ref object objValue)
        {
            // Serializes objValue to XML text using its runtime type, then sets that text as the
            // value of a new WSField created for WCFieldID.PersonInfo1.
            XmlSerializer xml = new XmlSerializer(objValue.GetType());
            
            StringWriter writer = new StringWriter();
            
            xml.Serialize(writer, objValue);
            
            string strDegree = writer.ToString();
            
            WSField field = new WSField(WCFieldID.PersonInfo1);
            
            field.SetValue(writer.ToString());
            writer.Close();
        }

        /// <summary>
        /// Reads one key through WCSetting. On failure it logs at INFO level and returns an empty
        /// string, so callers cannot tell a failure from an empty stored value.
        /// </summary>
        public void GetSettingValue(string stFileName, string strSection, string strKey, out string strValue)
        {
            try
            {
                WCSetting.GetValue(this.GetPath(WCProject.ProjectFolderID.WCP_SETTING) + stFileName, strSection, strKey, out strValue);
            }
            catch (Exception)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.INFO, "GetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey);
                strValue = "";
            }
        }
        
    }
}
