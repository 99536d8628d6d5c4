/*
 * Shows and edits the web entries of the global temporary card as a fixed pool of row controls,
 * one row per entry. InitialUIElements must build the pool first, because the other methods only
 * reuse existing children. Row i always shows TempCard.Web[i], and adding, deleting and refreshing
 * all keep that index pairing. Loaded and Unloaded attach and detach the global font and read-only
 * broadcasts, and CheckUIVisibility decides whether the title, border and add button are shown.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Data;
using System.Linq;
using System.Windows.Controls;

using WSBGlobal;
using MiriVio;


namespace WSAEdit
{
    /// <summary>
    /// WEdit_Web.xaml 的互動邏輯
    /// </summary>
    public partial class WEdit_Web  : StackPanel
    {
        /// <summary>
        /// Scratch reference used while building or finding a row; it is reset to null after each
        /// use, so it holds no row between calls.
        /// </summary>
        private WEditUintData_Normal m_WEditUintData_Normal = null;

        private MLG_WEDIT m_Mlg = new MLG_WEDIT();

        private void OnMsgPassTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            SetGrobalSize((int)e.wParam);
        }

        private void SetGrobalSize(int iFontSize = 0)
        {
            // The add button is kept two points smaller than the broadcast size; for example, 14
            // gives 12.
            BN_GroupAdder.FontSize = iFontSize - 2;
        }

        #region 初始/卸載

        public WEdit_Web()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Subscribes only when the global object exists, and takes the group title from the
        /// display card's web group name when one is available.
        /// </summary>
        private void WEdit_Web_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal()!= null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += OnMsgPassTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly += WEdit_Web_OnMsgPassCheckReadOnly; 
            }
            
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetDisplayCard() != null)
                {
                    GroupTitle.Content = WSBSystem.WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_WEB).ToString();
                }
            }
        }
        
        /// <summary>
        /// Detaches the same handlers so a removed panel stops reacting to broadcasts; after this,
        /// Text returns null because m_Mlg is cleared.
        /// </summary>
        private void WEdit_Web_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= OnMsgPassTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -= WEdit_Web_OnMsgPassCheckReadOnly;
            }

            m_WEditUintData_Normal = null;
            m_Mlg = null;
        }

        #endregion


        #region Public Method

        public MLG_WEDIT Text
        {
            get
            {
                return m_Mlg;
            }
        }

        private void ClearAdder()
        {
            
        }

        #endregion


        #region 資料相關
        /// <summary>
        /// With 3 web fields and a pool of 5 rows, rows 0 to 2 get the fields and are shown, and
        /// rows 3 and 4 are collapsed.
        /// </summary>
        public void UpdateUIData()
        {
            ClearAdder();

            if (xGrobal.GetGlobal() != null)
            {
                for (int i = 0; i < StackPanelData.Children.Count; i++)
                {
                    if (i < xGrobal.GetGlobal().TempCard.Web.Count)
                    {
                        WSField aField = xGrobal.GetGlobal().TempCard.Web[i];
                        
                        ((WEditUintData_Normal)StackPanelData.Children[i]).SetField(ref aField, GetFlowDirection(aField));
                        ((WEditUintData_Normal)StackPanelData.Children[i]).Visibility = Visibility.Visible;
                    }//if
                    else
                    {
                        ((WEditUintData_Normal)StackPanelData.Children[i]).Visibility = Visibility.Collapsed;
                    }//else
                }// for

                CheckUIVisibility();
            }//if
        }

        /// <summary>
        /// Right-to-left applies only when the field's own side is recognized with the Arabic
        /// charset; CS_NOLINK fields, which FieldAdd creates, match neither test and stay
        /// left-to-right.
        /// </summary>
        private FlowDirection GetFlowDirection(WSField aField)
        {
            if (aField != null && xGrobal.GetGlobal().TempCard != null)
            {
                if (xGrobal.GetGlobal().TempCard.FrontRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC && aField.Side == CARDSIDE.CS_FRONT)
                {
                    return FlowDirection.RightToLeft;
                }
                
                if (xGrobal.GetGlobal().TempCard.BackRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC && aField.Side == CARDSIDE.CS_BACK)
                {
                    return FlowDirection.RightToLeft;
                }
            }
            
            return FlowDirection.LeftToRight;
        }
        #endregion

        /// <summary>
        /// Creates SGMC_WEB rows, each wired to the delete handler; the pool never grows after
        /// this.
        /// </summary>
        public void InitialUIElements()
        {
            for( int i=0; i < (int)SHARE_GROUP_MAX_COUNT.SGMC_WEB; i++ )
            {
                m_WEditUintData_Normal = new WEditUintData_Normal();
                m_WEditUintData_Normal.DataDelete += UserControl_DataDelete;
                m_WEditUintData_Normal.SetCurrentShareGroup(SHARE_GROUP.SG_WEB);

                StackPanelData.Children.Add(m_WEditUintData_Normal);

                m_WEditUintData_Normal = null;
            }
        }


        #region CallBack

        private void BN_GroupAdder_Click(object sender, RoutedEventArgs e)
        {
            FieldAdd(true);
        }

        /// <summary>
        /// The field is appended to the card first, so the row to reveal is the new last index; for
        /// example, Web growing from 2 to 3 entries shows row 2.
        /// </summary>
        public void AddUintData(ref WSField wsField, bool bToFocus = false)
        {
            xGrobal.GetGlobal().TempCard.Web.Add(wsField);

            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                if (i == xGrobal.GetGlobal().TempCard.Web.Count - 1)
                {
                    m_WEditUintData_Normal = StackPanelData.Children[i] as WEditUintData_Normal;

                    m_WEditUintData_Normal.Visibility = Visibility.Visible;
                    m_WEditUintData_Normal.SetField(ref wsField);

                    break;
                }
            }


            if( bToFocus == true )
            {
                // Forces a layout pass so the row that was just made visible is arranged before
                // focus moves into its text box.
                StackPanelData.UpdateLayout();
                m_WEditUintData_Normal.DataElement.theText.Focus();
            }


            m_WEditUintData_Normal = null;

            // Runs again so the add button hides once the list reaches the pool size.
            CheckUIVisibility();

            ClearAdder();
        }

        private void FieldAdd(bool bFocus = false)
        {
            string strFieldText = "";
            // Takes the first category mapped to the web share group, and the card issues a new
            // field ID within that category.
            WCFieldCateID wFieldCateID = WSCard.GetCateIDbyShareGroup(SHARE_GROUP.SG_WEB)[0];
            WCFieldID wCateID = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(wFieldCateID);
            WSField aField = new WSField(wCateID, strFieldText);
            aField.Side = CARDSIDE.CS_NOLINK; //預設雙面，使用者可自行修改

            AddUintData(ref aField, bFocus);
        }

        /// <summary>
        /// Uses the sender's position to remove the same index from both the card list and the
        /// panel. It then appends a fresh collapsed row with the same wiring, so the pool keeps
        /// SGMC_WEB rows and later rows shift up with their fields.
        /// </summary>
        void UserControl_DataDelete(object sender, RoutedEventArgs e)
        {
            int nIndex = 0;

            foreach (WEditUintData_Normal u in StackPanelData.Children)
            {
                if (u == sender)
                {
                    xGrobal.GetGlobal().TempCard.Web.RemoveAt(nIndex);
                    StackPanelData.Children.RemoveAt(nIndex);

                    m_WEditUintData_Normal = new WEditUintData_Normal();
                    m_WEditUintData_Normal.DataDelete += UserControl_DataDelete;
                    m_WEditUintData_Normal.SetCurrentShareGroup(SHARE_GROUP.SG_WEB);
                    m_WEditUintData_Normal.Visibility = Visibility.Collapsed;

                    StackPanelData.Children.Add(m_WEditUintData_Normal);
                    m_WEditUintData_Normal = null;

                    // Deleting freed one slot, so the list is now below the maximum.
                    BN_GroupAdder.Visibility = Visibility.Visible;

                    // Leaving the loop here is required, because the children collection was just
                    // changed and continuing the foreach would throw.
                    break;
                }//if

                nIndex++;
            }//foreach
        }

        private void WEdit_Web_OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            CheckUIVisibility();
        }
        /// <summary>
        /// When editable, the title and border are always shown, and the add button only while the
        /// count is below SGMC_WEB. When read-only, the button is hidden and the group is shown
        /// only if it has at least one entry.
        /// </summary>
        private void CheckUIVisibility()
        {
            if (xGrobal.GetGlobal().IsReadOnly == false)
            {
                if (xGrobal.GetGlobal().TempCard != null)
                {
                    if (xGrobal.GetGlobal().TempCard.Web.Count < (int)SHARE_GROUP_MAX_COUNT.SGMC_WEB)
                    {
                        BN_GroupAdder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        BN_GroupAdder.Visibility = Visibility.Collapsed;
                    }
                }

                GroupTitle.Visibility = Visibility.Visible;
                BorderWeb.Visibility = Visibility.Visible;
            }
            else
            {
                #region //Readonly
                if (xGrobal.GetGlobal().TempCard.Web.Count > 0)
                {
                    GroupTitle.Visibility = Visibility.Visible;
                    BorderWeb.Visibility = Visibility.Visible;
                }
                else
                {
                    GroupTitle.Visibility = Visibility.Collapsed;
                    BorderWeb.Visibility = Visibility.Collapsed;
                }
                #endregion

                BN_GroupAdder.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
