/*
 * Defines one AppSetting subclass per data-exchange target, each set up in its constructor. The
 * constructor fills the inherited m_supportfunc, m_EnableOpt and m_Confurule lists and adds the
 * system default label to m_supportTargetLabel as well as making it m_TargetLabel. It assigns
 * m_AppID before using it to fetch the full and short names from the display card. Where a
 * constructor adds SF_SYNC, it does so only in UTM_SLayerMCate mode, and category-import targets
 * fix the merge method to CMM_COMBINE in other modes. Office365Setting also picks a purchase link
 * from the UI language.
 */
using MiriVio;
using WSBUtility;

namespace WSBSystem
{
    //////////////////////////////////////////////////////////////////////////
    // Windows Contact
    public class WindowsContactSetting : AppSetting
    {
        /// <summary>
        /// Export and import are added in every mode. Sync and the clear-sync-map option are added
        /// on top only in UTM_SLayerMCate mode, and no conflict rules are set.
        /// </summary>
        public WindowsContactSetting(UI_TREEMODE uiTreeMode)
        {
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                m_supportfunc.Add(SNSupportFunc.SF_SYNC);
                m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
            }
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            // GetDefaultLabel is called a second time rather than reused. The current label
            // therefore matches the supported one only if both calls return the same value.
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.WindowsContact;
            // Duplicate checking is turned off for import on this target.
            IsCheckDuplicate = false;
            // m_AppID is assigned just above because both name lookups are keyed on it. Moving
            // these calls earlier would pass whatever m_AppID held before.
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);

            // general setting
            IsOptionable = true; // support additional settings
        }
    }


    ////////////////////////////////////////////////////////////////////////
    // ACT
    public class ACTSetting : AppSetting
    {
        /// <summary>
        /// Sync, the conflict option and three conflict rules come only in UTM_SLayerMCate mode.
        /// Export, import, ID, password, database path, export-image and keep-login options are
        /// added in every mode.
        /// </summary>
        public ACTSetting(UI_TREEMODE uiTreeMode)
        {
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                m_supportfunc.Add(SNSupportFunc.SF_SYNC);
                m_EnableOpt.Add(SNOpt.OP_CONFILTE);
                m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
                // The three rules CR_APPWIN, CR_WCWIN and CR_BYDATE are added together with
                // OP_CONFILTE. No class in this file adds these rules without that option.
                m_Confurule.Add(SNConfilteRule.CR_APPWIN);
                m_Confurule.Add(SNConfilteRule.CR_WCWIN);
                m_Confurule.Add(SNConfilteRule.CR_BYDATE);
            }
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // These options are enabled whatever the tree mode, not only when sync is supported.
            m_EnableOpt.Add(SNOpt.OP_ID);
            m_EnableOpt.Add(SNOpt.OP_PW);
            m_EnableOpt.Add(SNOpt.OP_DBPATH);
            m_EnableOpt.Add(SNOpt.OP_EXPORT_IMAGE);
            m_EnableOpt.Add(SNOpt.OP_ISKEEPLOGIN);

            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.ACT;
            // Duplicate checking is off here even though import is supported.
            IsCheckDuplicate = false;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            // Marked optionable in every tree mode, unlike GoogleSetting, which is optionable only
            // in UTM_SLayerMCate mode.
            IsOptionable = true;
        }
    }


    ////////////////////////////////////////////////////////////////////////
    // Lotus Notes
    public class LotusNoteSetting : AppSetting
    {
        /// <summary>
        /// Adds the database path option in every mode, and sync with clear-sync-map only in
        /// UTM_SLayerMCate mode. No conflict rules are set.
        /// </summary>
        public LotusNoteSetting(UI_TREEMODE uiTreeMode)
        {
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                m_supportfunc.Add(SNSupportFunc.SF_SYNC);
                m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
            }
            m_EnableOpt.Add(SNOpt.OP_DBPATH);
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.LotusNote;
            IsCheckDuplicate = false;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);

            // general setting
            IsOptionable = true; // support additional settings
        }
    }


    ////////////////////////////////////////////////////////////////////////
    // Excel
    public class ExcelSetting : AppSetting
    {
        /// <summary>
        /// Export-only target with an export field setting option. It takes no tree mode, so its
        /// capability set is fixed.
        /// </summary>
        public ExcelSetting()
        {
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_EnableOpt.Add(SNOpt.OP_EXPORTFIELDSETTING);
            // app info
            m_AppID = APPID.Excel;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);

            IsOptionable = true;
        }
    }

    ////////////////////////////////////////////////////////////////////////
    // Access
    public class AccessSetting : AppSetting
    {
        /// <summary>
        /// Same capability set as ExcelSetting. Only m_AppID differs, along with the display names
        /// looked up from it.
        /// </summary>
        public AccessSetting()
        {
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_EnableOpt.Add(SNOpt.OP_EXPORTFIELDSETTING);
            // app info
            m_AppID = APPID.Access;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);

            IsOptionable = true;
        }
    }


    //////////////////////////////////////////////////////////////////////
    // CSV
    public class CSVSetting : AppSetting
    {
        /// <summary>
        /// Like ExcelSetting, but it also supports import. The export field setting option is still
        /// its only option.
        /// </summary>
        public CSVSetting()
        {
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_EnableOpt.Add(SNOpt.OP_EXPORTFIELDSETTING);

            // app info
            m_AppID = APPID.CSV;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = true;
        }
    }


    ////////////////////////////////////////
    // V-card
    public class VCardSetting : AppSetting
    {
        /// <summary>
        /// Adds only export and import. It leaves m_EnableOpt, IsOptionable and IsCheckDuplicate
        /// untouched, so they keep whatever values AppSetting gives them.
        /// </summary>
        public VCardSetting()
        {
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();

            // app info
            m_AppID = APPID.VCard;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
        }
    }


    ///////////////////////////////////////////////////////////////////
    // SaleForce.com
    public class SaleForceSetting : AppSetting
    {
        /// <summary>
        /// Sync gating matches ACTSetting in UTM_SLayerMCate mode: sync, the conflict option,
        /// clear-sync-map and three conflict rules. The ID, password and clear-ID/password options
        /// are added in every mode.
        /// </summary>
        public SaleForceSetting(UI_TREEMODE uiTreeMode)
        {
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                m_supportfunc.Add(SNSupportFunc.SF_SYNC);
                m_EnableOpt.Add(SNOpt.OP_CONFILTE);
                m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
                m_Confurule.Add(SNConfilteRule.CR_APPWIN);
                m_Confurule.Add(SNConfilteRule.CR_WCWIN);
                m_Confurule.Add(SNConfilteRule.CR_BYDATE);
            }

            m_EnableOpt.Add(SNOpt.OP_ID);
            m_EnableOpt.Add(SNOpt.OP_PW);
            m_EnableOpt.Add(SNOpt.OP_CLEARIDPW);

            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_AppID = APPID.SaleForce;
            // Import is supported, but duplicate checking is off.
            IsCheckDuplicate = false;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = true;
        }

    }

    ///////////////////////////////////////////////////////////////////
    // SaleForce.Lead
    public class SaleForceLeadSetting : AppSetting
    {
        /// <summary>
        /// Export-only target. The conflict, clear-sync-map, ID, password, OP_SECTORKEN and
        /// keep-login options are added regardless of tree mode, and IsOptionable is set false.
        /// </summary>
        public SaleForceLeadSetting(UI_TREEMODE uiTreeMode)
        {
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
            }

            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_EnableOpt.Add(SNOpt.OP_CONFILTE);
            m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
            m_EnableOpt.Add(SNOpt.OP_ID);
            m_EnableOpt.Add(SNOpt.OP_PW);
            m_EnableOpt.Add(SNOpt.OP_SECTORKEN); 
            m_EnableOpt.Add(SNOpt.OP_ISKEEPLOGIN);

            m_AppID = APPID.SaleForceLead;
            IsCheckDuplicate = false;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = false;
        }

    }

    //////////////////////////////////////////////////////////////////////
    // WCE File Format
    public class WCFSetting : AppSetting
    {
        /// <summary>
        /// Import-only target with category import info. In UTM_SLayerMCate mode the category
        /// import method is enabled as an option; in other modes it is fixed to CMM_COMBINE.
        /// </summary>
        public WCFSetting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            m_EnableOpt.Add(SNOpt.OP_ISIMPORTCATEINFO);
            // The branches are exclusive: either OP_SHOW_CATEGORY_IMP_METHOD is enabled or
            // CategoryMergeMetohd is fixed, never both.
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
                m_EnableOpt.Add(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD);
            else
                CategoryMergeMetohd = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE; // default
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.WCF;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);

            IsOptionable = true;
        }
    }

    ////////////////////////////////////////
    // DBank
    public class DbankSetting : AppSetting
    {
        /// <summary>
        /// Same import/export, duplicate-check and category setup as WCXFSetting, except that
        /// IsOptionable ends false.
        /// </summary>
        public DbankSetting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_EnableOpt.Add(SNOpt.OP_ISCHKDUPLICATE);
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
                m_EnableOpt.Add(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD);
            else
                CategoryMergeMetohd = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE; // default
            m_EnableOpt.Add(SNOpt.OP_ISIMPORTCATEINFO);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.Dbank;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = false;
        }
    }
    ////////////////////////////////////////////////////////////////////////
    // Dropbox
    public class DropboxSetting : AppSetting
    {
        /// <summary>
        /// Import-only version of the DbankSetting setup, marked optionable.
        /// </summary>
        public DropboxSetting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            m_EnableOpt.Add(SNOpt.OP_ISCHKDUPLICATE);
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
                m_EnableOpt.Add(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD);
            else
                CategoryMergeMetohd = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE; // default
            m_EnableOpt.Add(SNOpt.OP_ISIMPORTCATEINFO);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.Dropbox;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = true;
        }
    }

    // Office365 / Outlook.com
    public class Office365Setting : AppSetting
    {
        /// <summary>
        /// Adds only export as a function. It also enables the category import info and category
        /// method options, plus the ID, password and clear-ID/password options. The category merge
        /// method follows the same tree-mode rule as the import targets.
        /// </summary>
        public Office365Setting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
                m_EnableOpt.Add(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD);
            else
                CategoryMergeMetohd = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE; // default
            m_EnableOpt.Add(SNOpt.OP_ISIMPORTCATEINFO);
            m_EnableOpt.Add(SNOpt.OP_ID);
            m_EnableOpt.Add(SNOpt.OP_PW);
            m_EnableOpt.Add(SNOpt.OP_CLEARIDPW);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();

            // app info
            m_AppID = APPID.Office365;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = true;
        }

        /// <summary>
        /// Chooses a purchase link from the product's UI language. Traditional and simplified
        /// Chinese each get their own page, and any other language falls through to the default
        /// page.
        /// </summary>
        public string GetbuyUrl()
        {
            string buyUrl = "";
            // Wraps the system and product lookups. If either throws, the message is logged at
            // INFO level under "WMSync" and the empty initial value is returned instead of a link.
            try
            {
                switch (WSSystem.GetSystem().GetProduct().UILanguage)
                {

                    case WCUI_CharSet.CHINESE_TC:
                        // Buy Url
                        buyUrl = "https://store.example/tch/buy.asp";
                        break;
                    case WCUI_CharSet.CHINESE_SC:
                        // Buy url
                        buyUrl = "https://store.example/sch/buy.asp";
                        break;
                    default:
                        // Buy Url
                        buyUrl = "https://store.example/buy.asp";
                        break;
                }
            }
            catch (System.Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "GetbuyUrl failed: " + ex.Message);
            }
            return buyUrl;
        }
    }


    ////////////////////////////////////////////////////////////////////////
    // OneDrive
    public class OneDriveSetting : AppSetting
    {
        /// <summary>
        /// Set up the same way as DropboxSetting apart from m_AppID and the display names looked up
        /// from it.
        /// </summary>
        public OneDriveSetting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            m_EnableOpt.Add(SNOpt.OP_ISCHKDUPLICATE);
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
                m_EnableOpt.Add(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD);
            else
                CategoryMergeMetohd = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE; // default
            m_EnableOpt.Add(SNOpt.OP_ISIMPORTCATEINFO);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.OneDrive;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = true;
        }
    }


    ////////////////////////////////////////////////////////////////////////
    // GoogleDrive
    public class GoogleDriveSetting : AppSetting
    {
        /// <summary>
        /// Set up the same way as DropboxSetting and OneDriveSetting apart from m_AppID and the
        /// display names looked up from it.
        /// </summary>
        public GoogleDriveSetting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            m_EnableOpt.Add(SNOpt.OP_ISCHKDUPLICATE);
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
                m_EnableOpt.Add(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD);
            else
                CategoryMergeMetohd = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE; // default
            m_EnableOpt.Add(SNOpt.OP_ISIMPORTCATEINFO);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();

            // app info
            m_AppID = APPID.GoogleDrive;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            IsOptionable = true;
        }
    }
}
