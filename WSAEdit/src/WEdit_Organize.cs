namespace WSAEdit
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Diagnostics;
    using MiriVio;
    using WSBScan;
    using WSBUtility;
    using System.Reflection;
    using WSBGlobal;
    using WSBSystem;
    using System.Windows.Threading;


    public class WEdit_Organize : StackPanel , System.Windows.Markup.IComponentConnector
	{
        #region Private member

        internal WEdit_Organize OrganizationGroup;

        internal Border BorderGroup;

        internal System.Windows.Media.TranslateTransform ttPosition;

        internal StackPanel SP_BNGroup;

        internal Button BN_GroupMovePre;

        internal Button BN_GroupMoveNext;

        internal Button BN_GroupDelete;

        internal Grid CompanyElement;

        internal WEditUintControl_TextBlock Company;

        internal WEditUintControl_Phonetic Pronu_Company;

        internal WEditUintControl_TextBlock Department;

        internal WEditUintControl_TextBlock Position;

        internal Button BN_GroupAdder;

        private bool _contentLoaded;

        private WSBSystem.WSSystem GetSystem() {
            if( WSBSystem.WSSystem.GetSystem() != null )
                return WSBSystem.WSSystem.GetSystem();            
            return null;
        }
        #endregion

        #region Public interface
     
        public MLG_WEDIT Text
        {
            get
            {
                return this.m_Mlg; 
            }
        }

        public WSGroup GetGroup()
        {
            return this.m_CurrentOrganizationGroup as WSGroup;
        }
       
        private xGrobal.Phonetic ThePhonetic
        {
            get
            {
                #region
                if (GetSystem() != null)
                {
                    if (GetSystem().GetProduct() != null)
                    {
                        if (GetSystem().GetProduct().IsDisplayJapanPhonetic)
                            return xGrobal.Phonetic.PRONU_JP;

                        if (GetSystem().GetProduct().IsDisplayKoreanPhonetic)
                            return xGrobal.Phonetic.PRONU_KO;
                    }
                }
                #endregion
                return xGrobal.Phonetic.PRONU_NONE;
            }
        }

        int m_iCompanyPhonetic_SelectIndex = 0;

        GridLength gl_0 = new GridLength(0, GridUnitType.Pixel);

        WSOrgianGroup m_CurrentOrganizationGroup = null;

        WSField m_PronuCompanyField = null;

        WSField m_CompanyField = null;
        
        WSField m_DepartmentField = null;

        WSField m_PositionField = null;

	    MLG_WEDIT m_Mlg = new MLG_WEDIT();

        public WEdit_Organize ()
        {
            this.InitializeComponent();
        }

        private void WEdit_Organize_Loaded( object sender , RoutedEventArgs e )
        {
            #region
            if( xGrobal.GetGlobal() != null )
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(this.OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += new xEvent.EvenPassEditPanel( this.WEdit_Organize_OnMsgPassClearData );
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly +=new xEvent.EvenPassEditPanel( this.WEdit_Organize_OnMsgPassCheckReadOnly );
            }
            #endregion
        }

        private void WEdit_Organize_UnLoaded( object sender , RoutedEventArgs e )
        {
            #region
            if( xGrobal.GetGlobal() != null )
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(this.OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= new xEvent.EvenPassEditPanel( this.WEdit_Organize_OnMsgPassClearData );
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -=new xEvent.EvenPassEditPanel( this.WEdit_Organize_OnMsgPassCheckReadOnly );
            }
            
            m_CurrentOrganizationGroup = null;

            m_CompanyField = null;
            m_DepartmentField = null;
            m_PositionField = null;

            m_Mlg = null;
            #endregion
        }

        private void WEdit_Organize_OnMsgPassCheckReadOnly( object sender , EditViewInnerPassingEventArgs e )
        {
            #region
            if (!(bool)e.wParam)
            {
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    this.Pronu_Company.theCombo_Phonetic.IsEditable = true;
                    this.Pronu_Company.theCombo_Phonetic.IsReadOnly = false;
                    this.Pronu_Company.theCombo.IsReadOnly = true;

                    this.Pronu_Company.theCombo_Phonetic.FontWeight = FontWeights.Normal;

                    if (ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                    {
                        this.Pronu_Company.theCombo_Phonetic.Tag = "TextBoxLike";
                    }
                }

                this.Company.theTextBlock.IsEnabled = false;
                this.Department.theTextBlock.IsEnabled = false;
                this.Position.theTextBlock.IsEnabled = false;
                this.BN_GroupAdder.Visibility = Visibility.Visible ;

                this.Company.theText.FontWeight = FontWeights.Normal ;
                this.Department.theText.FontWeight = FontWeights.Normal ;
                this.Position.theText.FontWeight = FontWeights.Normal ;
                
                this.Company.theText.IsReadOnly = false ;
                this.Department.theText.IsReadOnly = false ;
                this.Position.theText.IsReadOnly = false ;
            }
            else
            {
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    this.Pronu_Company.theCombo_Phonetic.IsEditable = false;
                    this.Pronu_Company.theCombo_Phonetic.IsReadOnly = true;
                    this.Pronu_Company.theCombo_Phonetic.FontWeight = FontWeights.Bold ;
                    this.Pronu_Company.theCombo_Phonetic.Background  = new SolidColorBrush(Colors.White) ;
                    
                    if (ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                    {
                        this.Pronu_Company.theCombo_Phonetic.Tag = "";
                    }
                }

                this.BN_GroupMovePre.Visibility = Visibility.Hidden ;
                this.BN_GroupMoveNext.Visibility = Visibility.Hidden;
                this.BN_GroupAdder.Visibility = Visibility.Hidden ;
                this.Company.theText.FontWeight = FontWeights.Bold ;
                this.Department.theText.FontWeight = FontWeights.Bold ;
                this.Position.theText.FontWeight = FontWeights.Bold ;
                
                this.Company.theText.IsReadOnly = true ;
                this.Department.theText.IsReadOnly = true ;
                this.Position.theText.IsReadOnly = true ;
            }
            #endregion
        }

        private void WEdit_Organize_OnMsgPassClearData( object sender , EditViewInnerPassingEventArgs e )
        {
            #region
            this.m_CurrentOrganizationGroup = null;

            m_CompanyField = null;
            m_DepartmentField = null;
            m_PositionField = null;
            #endregion
        }

        void AllocNullField_Organization()
        {
            #region
            if (m_CompanyField == null)
            {
                WCFieldID newID = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Company);
                m_CompanyField = new MiriVio.WSField(newID);
                m_CurrentOrganizationGroup.SetField(WCFieldCateID.Company, ref m_CompanyField);
            }

            if (m_DepartmentField == null)
            {
                WCFieldID newID = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Department);
                m_DepartmentField = new MiriVio.WSField(newID);
                m_CurrentOrganizationGroup.SetField(WCFieldCateID.Department, ref m_DepartmentField);
            }

            if (m_PositionField == null)
            {
                WCFieldID newID = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Position);
                m_PositionField = new MiriVio.WSField(newID);
                m_CurrentOrganizationGroup.SetField(WCFieldCateID.Position, ref m_PositionField);
            }
            #endregion
        }

        void AllocNullField_OrganizationPhonetic()
        {
            #region
            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                if (m_PronuCompanyField == null)
                {
                    WCFieldID newID = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Pronu_Company);
                    m_PronuCompanyField = new MiriVio.WSField(newID);
                    m_CurrentOrganizationGroup.SetField(WCFieldCateID.Pronu_Company, ref m_PronuCompanyField);
                }
            }
            #endregion
        }

        public void SetGroup(ref WSGroup wsGroup, WSField wsf = null)
        {
            #region
            this.m_CurrentOrganizationGroup = wsGroup as WSOrgianGroup;
            this.m_PronuCompanyField = null;

            if (this.m_CurrentOrganizationGroup != null)
            {
                this.m_CompanyField = this.m_CurrentOrganizationGroup[WCFieldCateID.Company];
                this.m_DepartmentField = this.m_CurrentOrganizationGroup[WCFieldCateID.Department];
                this.m_PositionField = this.m_CurrentOrganizationGroup[WCFieldCateID.Position];

                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    this.m_PronuCompanyField = this.m_CurrentOrganizationGroup[WCFieldCateID.Pronu_Company];

                    AllocNullField_OrganizationPhonetic();
                    SetInitalPronuCompany();
                }
                AllocNullField_Organization();
            }
            else
            {
                this.m_CompanyField = null;
                this.m_DepartmentField = null;
                this.m_PositionField = null;

                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    this.m_PronuCompanyField = null;
                }
            }

            FlowDirection fd = FlowDirection.LeftToRight;
            if (wsGroup != null)
                fd = wsGroup.FlowDirections;
            
            fd = FlowDirection.LeftToRight;

            if (fd == FlowDirection.RightToLeft)
            {
                this.SP_BNGroup.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                this.SP_BNGroup.HorizontalAlignment = HorizontalAlignment.Right;
            }

            this.Company.SetCurrentField(ref this.m_CompanyField, fd);
            this.Department.SetCurrentField(ref this.m_DepartmentField, fd);
            this.Position.SetCurrentField(ref this.m_PositionField, fd);

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                this.Pronu_Company.SetCurrentField(ref this.m_PronuCompanyField);
            }

            if (wsf != null)
            {
                switch (wsf.GetCateID())
                {
                    case WCFieldCateID.Company:
                        this.Company.SetCurrentField(ref wsf, fd);
                        this.Company.theText.Focus();
                        break;
                    case WCFieldCateID.Department:
                        this.Department.SetCurrentField(ref wsf, fd);
                        this.Department.theText.Focus();
                        break;
                    case WCFieldCateID.Position:
                        this.Position.SetCurrentField(ref wsf, fd);
                        this.Position.theText.Focus();
                        break;
                }
            }
            #endregion
        }

        void SetInitalPronuCompany()
        {
            #region
            if (this.m_PronuCompanyField != null)
            {
                this.Pronu_Company.theCombo_Phonetic.Items.Clear();
                if (this.m_CompanyField != null)
                {
                    List<String> ls_CompanyPhonetic = new List<string>();
                    
                    if (ThePhonetic == xGrobal.Phonetic.PRONU_JP)
                        ls_CompanyPhonetic = MiriVio.Phonetic.ConvertToPhonetic(this.m_CompanyField.ToString(), MiriVio.Phonetic.Phonetic_Lang.Japan, true);
                    else if (ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                        ls_CompanyPhonetic = MiriVio.Phonetic.ConvertToPhonetic(this.m_CompanyField.ToString(), MiriVio.Phonetic.Phonetic_Lang.Korean, true);
                            
                    if (ls_CompanyPhonetic.Count > 0)
                    {
                        for (int i = 0; i < ls_CompanyPhonetic.Count; i++)
                        {
                            this.Pronu_Company.theCombo_Phonetic.Items.Add(ls_CompanyPhonetic[i]);
                        }

                        if (this.m_PronuCompanyField.ToString() == "")
                        {
                            this.m_PronuCompanyField.SetValue(ls_CompanyPhonetic[0]);
                            xGrobal.GetGlobal().EnablePrePhoneticModify(true);
                        }
                    }
                }
            }
            #endregion
        }

        private void OnTextFontChange( object sender , EditViewInnerPassingEventArgs e )
        {
            #region
            this.SetTextFont((int)e.wParam);
            #endregion
        }

        public void SetTextFont(int iFontSize)
        {
            #region
            this.BN_GroupAdder.FontSize = iFontSize - 2;

            if (Company.Grid_DataFrame.ColumnDefinitions[0].Width.Value == 0 ) 
                return;

            this.Company.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            this.Department.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            this.Position.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            
            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                this.Pronu_Company.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
                }
            #endregion
        }

        public void InitialUIElement()
        {
            #region
            this.BN_GroupDelete.Visibility = Visibility.Hidden;
            this.BN_GroupMovePre.Visibility = Visibility.Hidden;
            this.BN_GroupMoveNext.Visibility = Visibility.Hidden;
            
            this.Company.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            this.Department.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            this.Position.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                this.Pronu_Company.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
                this.Company.TextChanged2 += new TextChangedEventHandler(this.theText_TextChanged);
                this.Pronu_Company.theCombo_Phonetic.SelectionChanged += new SelectionChangedEventHandler(this.theCombo_Phonetic_SelectionChanged);
            }
            else
            {
                this.CompanyElement.ColumnDefinitions[1].Width = this.gl_0;
            }

            this.Company.theTextBlock.Text = this.GetSystem().GetDisplayCard().CateName( WCFieldCateID.Company ).ToString();
            this.Department.theTextBlock.Text = this.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Department).ToString();
            this.Position.theTextBlock.Text = this.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Position).ToString();

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                this.Pronu_Company.theCombo.Items.Add(WSSystem.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_Company).ToString());
                this.Pronu_Company.theCombo.SelectedIndex = 0;
            }
            #endregion
        }

        private void theCombo_Phonetic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region
            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                if (this.Pronu_Company.theCombo_Phonetic.SelectedIndex != -1)
                    m_iCompanyPhonetic_SelectIndex = this.Pronu_Company.theCombo_Phonetic.SelectedIndex;
            }
            #endregion
        }

        private void theText_TextChanged(object sender, TextChangedEventArgs e)
        {
            #region
            try
            {
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    if (this.m_PronuCompanyField != null)
                        this.EditPronuCompany(this.m_PronuCompanyField);
                }
            }
            catch (Exception ex) { Console.Write(ex.Message); }
            finally { }
            #endregion
        }

        private void EditPronuCompany(WSField wsf)
        {
            #region
            try
            {
                if (this.m_CurrentOrganizationGroup != null)
                {
                    string str = "";
                    List<string> ls_names = new List<string>();
                    switch (wsf.CateID)
                    {
                        case WCFieldCateID.Pronu_Company:
                            str = this.m_CompanyField.ToString();
                            if (m_iCompanyPhonetic_SelectIndex >= 0)
                            {
                                try
                                {
                                    if (ThePhonetic == xGrobal.Phonetic.PRONU_JP)
                                        ls_names = MiriVio.Phonetic.ConvertToPhonetic(str, MiriVio.Phonetic.Phonetic_Lang.Japan, true);
                                    else
                                        ls_names = MiriVio.Phonetic.ConvertToPhonetic(str, MiriVio.Phonetic.Phonetic_Lang.Korean, true);
                                }
                                catch (Exception ex)
                                {
                                    WSSystem.GetSystem().WriteLog("WEdit.log", WSBUtility.LOG_LEVEL.ERROR, "ConvertToPhonetic() 436: " + ex.Message);
                                }
                                    
                                this.Pronu_Company.theCombo_Phonetic.Items.Clear();
                                if (ls_names.Count > 0)
                                {
                                    for (int i = 0; i < ls_names.Count; i++)
                                    {
                                        this.Pronu_Company.theCombo_Phonetic.Items.Add(ls_names[i]);
                                    }

                                    if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                        this.Pronu_Company.theCombo_Phonetic.SelectedIndex = m_iCompanyPhonetic_SelectIndex;
                                }
                            }

                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex) { Console.Write(ex.Message); }
            finally { }
            #endregion
        }

        private void BN_OrganizationGroupAdder_Click( object sender , RoutedEventArgs e )
        {
            #region
            this.RaiseEvent( new RoutedEventArgs(WEdit_Organize.AddGroupEvent_Organization));
            #endregion
        }

        public static readonly RoutedEvent AddGroupEvent_Organization = EventManager.RegisterRoutedEvent("AddGroup_Organization" , RoutingStrategy.Bubble , typeof( RoutedEventHandler ) , typeof( WEditPanel));

        public event RoutedEventHandler AddGroup_Organization
        {
            add
            {
                this.AddHandler(WEdit_Organize.AddGroupEvent_Organization , value);
            }
            remove
            {
                this.RemoveHandler(WEdit_Organize.AddGroupEvent_Organization , value);
            }
        }
        
        private void BN_Delete_Click( object sender , RoutedEventArgs e )
        {
            #region
            if( xGrobal.GetGlobal() != null )
            xGrobal.GetGlobal().EnableTextModify(true);
            
            this.RaiseEvent( new RoutedEventArgs(WEdit_Organize.Company_DeleteEvent ));
            #endregion
        }

        public static readonly RoutedEvent Company_DeleteEvent = EventManager.RegisterRoutedEvent("Company_Delete" , RoutingStrategy.Bubble , typeof( RoutedEventHandler ) , typeof( WEditPanel));

        public event RoutedEventHandler Company_Delete
        {
            add
            {
                this.AddHandler(WEdit_Organize.Company_DeleteEvent , value);
            }
            remove
            {
                this.RemoveHandler(WEdit_Organize.Company_DeleteEvent , value);
            }
        }
        
        private void BN_GroupMovePre_Click( object sender , RoutedEventArgs e )
        {
            #region
            if( xGrobal.GetGlobal() != null )
            xGrobal.GetGlobal().EnableTextModify(true);
            
            this.RaiseEvent( new RoutedEventArgs(WEdit_Organize.Orgainize_MovePreEvent ));
            #endregion
        }

        public static readonly RoutedEvent Orgainize_MovePreEvent = EventManager.RegisterRoutedEvent("Orgainize_MovePre" , RoutingStrategy.Bubble , typeof( RoutedEventHandler ) , typeof( WEditPanel));

        public event RoutedEventHandler Orgainize_MovePre
        {
            add
            {
                this.AddHandler(WEdit_Organize.Orgainize_MovePreEvent , value);
            }
            remove
            {
                this.RemoveHandler(WEdit_Organize.Orgainize_MovePreEvent , value);
            }
        }
        
        private void BN_GroupMoveNext_Click( object sender , RoutedEventArgs e )
        {
            #region
            if( xGrobal.GetGlobal() != null )
            xGrobal.GetGlobal().EnableTextModify(true);
            
            this.RaiseEvent( new RoutedEventArgs(WEdit_Organize.Orgainize_MoveNextEvent ));
            #endregion
        }

        public static readonly RoutedEvent Orgainize_MoveNextEvent = EventManager.RegisterRoutedEvent("Orgainize_MoveNext" , RoutingStrategy.Bubble , typeof( RoutedEventHandler ) , typeof( WEditPanel));

        public event RoutedEventHandler Orgainize_MoveNext
        {
            add
            {
                this.AddHandler(WEdit_Organize.Orgainize_MoveNextEvent , value);
            }
            remove
            {
                this.RemoveHandler(WEdit_Organize.Orgainize_MoveNextEvent , value);
            }
        }

        public void RunAnimationMove(bool bDownToUp, bool bDropIn)
        {
            #region
            DoubleAnimation TYAnim = new DoubleAnimation();
            DoubleAnimation TYOpacityAnim = new DoubleAnimation();

            if (bDropIn == true)
            {
                TYOpacityAnim.From = 0;
                TYOpacityAnim.To = 1;

                if (bDownToUp == true)
                {
                    TYAnim.From = 80;
                }
                else
                {
                    TYAnim.From = -80;
                }

                TYAnim.To = 0;
            }
            else
            {
                TYOpacityAnim.From = 1;
                TYOpacityAnim.To = 0;

                TYAnim.From = 0;
                if (bDownToUp == true)
                {
                    TYAnim.To = -80;
                }
                else
                {
                    TYAnim.To = 80;
                }
            }

            TYAnim.Completed += this.daY_Completed;

            Duration d = new Duration(TimeSpan.FromMilliseconds(300));
            TYAnim.Duration = d;
            TYOpacityAnim.Duration = d;

            this.ttPosition.BeginAnimation(TranslateTransform.YProperty, TYAnim);

            Storyboard storyBoard = new Storyboard();
            Storyboard.SetTargetName(TYOpacityAnim, this.BorderGroup.Name);
            Storyboard.SetTargetProperty(TYOpacityAnim, new PropertyPath("Opacity", new object[] { 0 }));
            storyBoard.Children.Add(TYOpacityAnim);
            storyBoard.Begin(this);
            #endregion
        }

        private void daY_Completed( object sender , EventArgs e )
        {
            #region
            this.RaiseEvent( new RoutedEventArgs(WEdit_Organize.Organize_GroupAnnCompleteEvent));
            #endregion
        }

        public static readonly RoutedEvent Organize_GroupAnnCompleteEvent = EventManager.RegisterRoutedEvent("Organize_GroupAnnComplete" , RoutingStrategy.Bubble , typeof( RoutedEventHandler ) , typeof( WEditPanel));

        public event RoutedEventHandler Organize_GroupAnnComplete
        {
            add
            {
                this.AddHandler(WEdit_Organize.Organize_GroupAnnCompleteEvent , value);
            }
            remove
            {
                this.RemoveHandler(WEdit_Organize.Organize_GroupAnnCompleteEvent , value);
            }
        }

        private void Group_MouseLeave( object sender , System.Windows.Input.MouseEventArgs e )
        {
            #region
            this.BN_GroupDelete.Visibility = Visibility.Hidden;
            this.BN_GroupMovePre.Visibility = Visibility.Hidden;
            this.BN_GroupMoveNext.Visibility = Visibility.Hidden;

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP)
            {
                this.Pronu_Company.Margin = new Thickness(0, 0, 0, 0);
            }
            #endregion
        }

        private void Group_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            #region
            if (xGrobal.GetGlobal() != null)
            {
                if (xGrobal.GetGlobal().TempCard != null)
                {
                    object obj = this.Parent;
                    if (obj.GetType() == typeof(StackPanel))
                    {
                        StackPanel panel = obj as StackPanel;
                        int iVisibleCount = 0;

                        for (int i = 0; i < panel.Children.Count; i++)
                        {
                            if (panel.Children[i].GetType() == typeof(WEdit_Organize))
                            {
                                if ((panel.Children[i] as WEdit_Organize).Visibility == Visibility.Visible)
                                {
                                    iVisibleCount++;
                                }
                            }
                        }

                        for (int i = 0; i < panel.Children.Count; i++)
                        {
                            if (panel.Children[i].GetType() == typeof(WEdit_Organize))
                            {
                                if ((panel.Children[i] as WEdit_Organize) == this)
                                {
                                    this.BN_GroupMovePre.Visibility = Visibility.Visible;
                                    if (i > 0)
                                    {
                                        this.BN_GroupMovePre.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        this.BN_GroupMovePre.Visibility = Visibility.Hidden;
                                    }

                                    if (i < iVisibleCount - 1)
                                    {
                                        this.BN_GroupMoveNext.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        this.BN_GroupMoveNext.Visibility = Visibility.Hidden;
                                    }

                                    break;
                                }
                                else if ((panel.Children[i] as WEdit_Organize).Visibility == Visibility.Collapsed)
                                    break;
                            }
                        }
                    }

                    if( xGrobal.GetGlobal().TempCard.Organization.Count == 1 )
                    this.BN_GroupDelete.Visibility = System.Windows.Visibility.Hidden ;
                    else
                    {
                        if( xGrobal.GetGlobal().IsReadOnly == false )
                        {
                            this.BN_GroupDelete.Visibility = System.Windows.Visibility.Visible ;

                            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP)
                            {
                                int rightm = 15;
                                if (this.BN_GroupMoveNext.Visibility == Visibility.Visible)
                                    rightm += 18;
                                if (this.BN_GroupMovePre.Visibility == Visibility.Visible)
                                    rightm += 18;

                                this.Pronu_Company.Margin = new Thickness(0, 0, rightm, 0);
                            }
                        }
                    }
                }
                else
                {
                    if (xGrobal.GetGlobal().IsReadOnly == false)
                    {
                        this.BN_GroupDelete.Visibility = System.Windows.Visibility.Visible;

                        if (ThePhonetic == xGrobal.Phonetic.PRONU_JP)
                        {
                            this.Pronu_Company.Margin = new Thickness(0, 0, 15, 0);
                        }
                    }
                }
             }
            #endregion
        }

        #endregion

        #region needed for wpf
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            #region
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/WSAEdit;component/wedit_organize.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
            #endregion
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
            this.OrganizationGroup = ((WSAEdit.WEdit_Organize)(target));
            
            #line 145 "..\..\WEdit_Organize.xaml"
            this.OrganizationGroup.Loaded += new System.Windows.RoutedEventHandler(this.WEdit_Organize_Loaded);
            
            #line default
            #line hidden
            
            #line 145 "..\..\WEdit_Organize.xaml"
            this.OrganizationGroup.Unloaded += new System.Windows.RoutedEventHandler(this.WEdit_Organize_UnLoaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.BorderGroup = ((System.Windows.Controls.Border)(target));
            
            #line 179 "..\..\WEdit_Organize.xaml"
            this.BorderGroup.MouseLeave += new System.Windows.Input.MouseEventHandler(this.Group_MouseLeave);
            
            #line default
            #line hidden
            
            #line 179 "..\..\WEdit_Organize.xaml"
            this.BorderGroup.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Group_MouseEnter);
            
            #line default
            #line hidden
            return;
            case 3:
            this.ttPosition = ((System.Windows.Media.TranslateTransform)(target));
            return;
            case 4:
            this.SP_BNGroup = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 5:
            this.BN_GroupMovePre = ((System.Windows.Controls.Button)(target));
            
            #line 201 "..\..\WEdit_Organize.xaml"
            this.BN_GroupMovePre.Click += new System.Windows.RoutedEventHandler(this.BN_GroupMovePre_Click);
            
            #line default
            #line hidden
            return;
            case 6:
            this.BN_GroupMoveNext = ((System.Windows.Controls.Button)(target));
            
            #line 207 "..\..\WEdit_Organize.xaml"
            this.BN_GroupMoveNext.Click += new System.Windows.RoutedEventHandler(this.BN_GroupMoveNext_Click);
            
            #line default
            #line hidden
            return;
            case 7:
            this.BN_GroupDelete = ((System.Windows.Controls.Button)(target));
            
            #line 214 "..\..\WEdit_Organize.xaml"
            this.BN_GroupDelete.Click += new System.Windows.RoutedEventHandler(this.BN_Delete_Click);
            
            #line default
            #line hidden
            return;
            case 8:
            this.CompanyElement = ((System.Windows.Controls.Grid)(target));
            return;
            case 9:
            this.Company = ((WSAEdit.WEditUintControl_TextBlock)(target));
            return;
            case 10:
            this.Pronu_Company = ((WSAEdit.WEditUintControl_Phonetic)(target));
            return;
            case 11:
            this.Department = ((WSAEdit.WEditUintControl_TextBlock)(target));
            return;
            case 12:
            this.Position = ((WSAEdit.WEditUintControl_TextBlock)(target));
            return;
            case 13:
            this.BN_GroupAdder = ((System.Windows.Controls.Button)(target));
            
            #line 317 "..\..\WEdit_Organize.xaml"
            this.BN_GroupAdder.Click += new System.Windows.RoutedEventHandler(this.BN_OrganizationGroupAdder_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        #endregion
    }
}
