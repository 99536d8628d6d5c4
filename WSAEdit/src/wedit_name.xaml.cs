/*
 * Edits one name group of a card: it binds the first, middle, last, prefix and suffix fields of a
 * WSNameGroup, plus the first and last phonetic fields when the product shows Japanese or Korean
 * readings, to child field controls, and rebuilds the read-only full name and phonetic full name
 * whenever a part changes. InitialUIElement lays out the rows and attaches the TextChanged2
 * handlers, and SetGroup then binds the fields, creating any missing ones through the global
 * TempCard. Loaded subscribes to the global font, clear-data, read-only and option messages, and
 * Unloaded removes those subscriptions and drops the field references. The cached WSField
 * variables are passed by ref both to the group's SetField and to the children's SetCurrentField.
 * Buttons and animations report to the container only through bubbling routed events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MiriVio;
using xMessage = WSAEdit.xEvent;
using WSBSystem;

namespace WSAEdit
{
    /// <summary>
    /// Interaction logic for WEdit_Name.xaml
    /// </summary>
    public partial class WEdit_Name : StackPanel
    {
        /// <summary>
        /// InitializeComponent creates the XAML children (First, Middle, Last, Full, Prefix,
        /// Suffix, the Pronu_ rows, the group buttons, BorderGroup and ttPosition) that the other
        /// members use, so it must run before any of them.
        /// </summary>
        public WEdit_Name()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the MLG_WEDIT instance created with this control; after Unloaded sets m_Mlg to
        /// null this returns null.
        /// </summary>
        public MLG_WEDIT Text { get { return m_Mlg; } }

        /// <summary>
        /// The owner type given is WEditPanel, not this class; with the Bubble strategy any
        /// ancestor can handle it. BN_DeleteName_Click raises it after turning on the global
        /// text-modify flag.
        /// </summary>
        public static readonly RoutedEvent Name_DeleteEvent = EventManager.RegisterRoutedEvent(
            "Name_Delete", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditPanel));
        // Provide CLR accessors for assigning an event handler.
        public event RoutedEventHandler Name_Delete
        {
            add { AddHandler(Name_DeleteEvent, value); }
            remove { RemoveHandler(Name_DeleteEvent, value); }
        }

        /// <summary>
        /// BN_NameGroupAdder_Click raises this and does nothing else, unlike delete and move, which
        /// set the text-modify flag first.
        /// </summary>
        public static readonly RoutedEvent Name_AddGroupEvent = EventManager.RegisterRoutedEvent(
            "Name_AddGroup", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditPanel));
        // Provide CLR accessors for assigning an event handler.
        public event RoutedEventHandler Name_AddGroup
        {
            add { AddHandler(Name_AddGroupEvent, value); }
            remove { RemoveHandler(Name_AddGroupEvent, value); }
        }

        /// <summary>
        /// BN_GroupMovePre_Click raises this after enabling text modify; Group_MouseEnter decides
        /// whether that button is visible.
        /// </summary>
        public static readonly RoutedEvent Name_MovePreEvent = EventManager.RegisterRoutedEvent(
            "Name_MovePre", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditPanel));
        // Provide CLR accessors for assigning an event handler.
        public event RoutedEventHandler Name_MovePre
        {
            add { AddHandler(Name_MovePreEvent, value); }
            remove { RemoveHandler(Name_MovePreEvent, value); }
        }

        /// <summary>
        /// BN_GroupMoveNext_Click raises this after enabling text modify; the button is shown only
        /// when this group is not the last visible sibling.
        /// </summary>
        public static readonly RoutedEvent Name_MoveNextEvent = EventManager.RegisterRoutedEvent(
            "Name_MoveNext", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditPanel));
        // Provide CLR accessors for assigning an event handler.
        public event RoutedEventHandler Name_MoveNext
        {
            add { AddHandler(Name_MoveNextEvent, value); }
            remove { RemoveHandler(Name_MoveNextEvent, value); }
        }

        /// <summary>
        /// Raised from daY_Completed once the vertical slide in RunAnimationMove ends, so a handler
        /// can wait for the 300 ms move to finish before acting.
        /// </summary>
        public static readonly RoutedEvent Name_GroupAnnCompleteEvent = EventManager.RegisterRoutedEvent(
            "Name_GroupAnnComplete", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditPanel));
        // Provide CLR accessors for assigning an event handler.
        public event RoutedEventHandler Name_GroupAnnComplete
        {
            add { AddHandler(Name_GroupAnnCompleteEvent, value); }
            remove { RemoveHandler(Name_GroupAnnCompleteEvent, value); }
        }

        /// <summary>
        /// Reads the phonetic mode again on every access, so a change in the product flags shows up
        /// immediately. Japanese wins when both flags are set, and a missing system or product
        /// gives PRONU_NONE.
        /// </summary>
        private xGrobal.Phonetic ThePhonetic
        {
            get
            {
                if (GetSystem() != null)
                    if (GetSystem().GetProduct() != null)
                    {
                        if (GetSystem().GetProduct().IsDisplayJapanPhonetic)
                        {
                            return xGrobal.Phonetic.PRONU_JP;
                        }
                        else if (GetSystem().GetProduct().IsDisplayKoreanPhonetic)
                        {
                            return xGrobal.Phonetic.PRONU_KO;
                        }
                    }
                return xGrobal.Phonetic.PRONU_NONE;
            }
        }

        #region layout
        /// <summary>
        /// Last real selection in each phonetic candidate combo. Only the Japanese-mode
        /// SelectionChanged handlers write these, and EditPronu restores them after it refills the
        /// lists. Both start at 0, so the first candidate is chosen by default.
        /// </summary>
        private int m_iFirstPhonetic_SelectIndex = 0;
        private int m_iLastPhonetic_SelectIndex = 0;

        /// <summary>
        /// Zero-pixel width used to collapse the phonetic column of the FullName, FirstName and
        /// LastName grids when no phonetic mode is active.
        /// </summary>
        GridLength gl_0 = new GridLength(0, GridUnitType.Pixel);
        #endregion

        /// <summary>
        /// Wraps WSSystem.GetSystem() and gives null when there is no system. InitialUIElement
        /// dereferences the result without a check, so it needs a live system and product.
        /// </summary>
        WSBSystem.WSSystem GetSystem()
        {
            if (null != WSSystem.GetSystem())         return WSSystem.GetSystem();
            return null;
        }
        /// <summary>
        /// Returns the group bound by SetGroup. It is null before SetGroup runs, after a clear-data
        /// message, after Unloaded, or when SetGroup was given null.
        /// </summary>
        public WSNameGroup GetGroup()
        {
            return m_CurrentNameGroup;
        }

        #region OnLoaded/Closing
        /// <summary>
        /// The bound group and the part fields read from it. SetGroup fills them and
        /// AllocNullField_Name replaces any null ones with new fields, so while a group is bound
        /// all five part fields are non-null.
        /// </summary>
        WSNameGroup m_CurrentNameGroup = null;
        WSField m_FirtstField = null;
        WSField m_MiddleField = null;
        WSField m_LastField = null;
        WSField m_PrefixField = null;
        WSField m_SuffixField = null;
        /// <summary>
        /// Phonetic fields, assigned only in SetGroup and only in Japanese or Korean mode. The
        /// clear-data handler and Unloaded leave them as they are.
        /// </summary>
        WSField m_Pronu_First_Name = null;
        WSField m_Pronu_Last_Name = null;
        MLG_WEDIT m_Mlg = new MLG_WEDIT();

        /// <summary>
        /// Global subscriptions are made here rather than in the constructor so that Unloaded can
        /// undo them. Only Japanese mode hooks the candidate SelectionChanged handlers, because
        /// only that mode restores a saved index in EditPronu.
        /// </summary>
        private void WEdit_Name_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                // A general option change re-runs EditFullName, so Full shows whatever SetFullName
                // now builds from the parts.
                GetSystem().GetEvent().OnGeneralOptionModify +=
                    new EventHandler(OnGeneralOptionModify_NameSpellChange);
            }

            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange +=
                    new xMessage.EvenPassEditPanel(OnTextFontChange);

                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += new xMessage.EvenPassEditPanel(WEdit_Name_OnMsgPassClearData);

                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly += new xMessage.EvenPassEditPanel(WEdit_Name_OnMsgPassCheckReadOnly);
            }

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP)
                {
                    Pronu_First.theCombo_Phonetic.SelectionChanged += new SelectionChangedEventHandler(theCombo_Phonetic_First_SelectionChanged);
                    Pronu_Last.theCombo_Phonetic.SelectionChanged += new SelectionChangedEventHandler(theCombo_Phonetic_Last_SelectionChanged);
                }
            }

            // Besides TextChanged2, an edit on the First control raises Name_Edited, which also
            // rebuilds the full name.
            First.Name_Edited += new RoutedEventHandler(First_Name_Edited);
        }

        /// <summary>
        /// Removing a handler with a new delegate works because C# delegates compare equal by
        /// target and method. After this the field references are null until SetGroup is called
        /// again, and m_Mlg stays null even if the control is loaded again.
        /// </summary>
        private void WEdit_Name_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                GetSystem().GetEvent().OnGeneralOptionModify -=
                new EventHandler(OnGeneralOptionModify_NameSpellChange);
            }
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -= new xMessage.EvenPassEditPanel(WEdit_Name_OnMsgPassCheckReadOnly);
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new
                    xMessage.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= new xMessage.EvenPassEditPanel(WEdit_Name_OnMsgPassClearData);
            }

            First.Name_Edited -= new RoutedEventHandler(First_Name_Edited);

            m_CurrentNameGroup = null;
            m_FirtstField = null;
            m_MiddleField = null;
            m_LastField = null;
            m_PrefixField = null;
            m_SuffixField = null;
            m_Mlg = null;
        }
        /// <summary>
        /// One-time setup of visibility, widths, labels and handlers. It assumes the system,
        /// product, display card and xGrobal global all exist. Each call adds the TextChanged2
        /// handlers and the phonetic combo items again, so calling it twice doubles them.
        /// </summary>
        public void InitialUIElement()
        {
            // The delete and move buttons start hidden; Group_MouseEnter shows them and
            // Group_MouseLeave hides them again.
            BN_GroupDelete.Visibility = Visibility.Hidden;
            BN_GroupMovePre.Visibility = Visibility.Hidden;
            BN_GroupMoveNext.Visibility = Visibility.Hidden;
            // Middle shows only when the product allows middle names and the display card gives
            // Middle_Name1 a non-empty field name. For example, with the flag on and an empty
            // name, the row stays hidden.
            if (!GetSystem().GetProduct().IsDisplayMiddleName)
                Middle.Visibility = Visibility.Hidden;
            else
            {
                if (WSSystem.GetSystem().GetDisplayCard().FieldName(WCFieldID.Middle_Name1, true).ToString() == "")
                    Middle.Visibility = Visibility.Hidden;
                else
                    Middle.Visibility = Visibility.Visible;
            }

            // Full is derived text only: it has a gray background and is made read-only a few
            // lines below, and EditFullName is the only thing that writes it.
            Full.theText.Background = new SolidColorBrush(Colors.LightGray);
            // Suffix and the phonetic rows take GL_RightFieldCate while the other rows take
            // GL_LeftFieldCate; SetTextFont applies the same split again when the font changes.
            First.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            Middle.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            Last.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            Full.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            Prefix.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            Suffix.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                Pronu_Full.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
                Pronu_First.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
                Pronu_Last.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
                Pronu_First.theCombo.IsReadOnly = true; //表格拉閉造成 combobox 是 拿不到 舊資料
                Pronu_Last.theCombo.IsReadOnly = true;
                // Pronu_Full's label is disabled and its text is read-only because
                // EditPronuFullName fills it from the group's NamePhonetic.
                Pronu_Full.theTextBlock.IsEnabled = false;
                Pronu_Full.theText.IsReadOnly = true;
                Pronu_Full.Visibility = Visibility.Visible;
            }
            else
            {
                // With no phonetic mode, the second column of each name grid is set to zero width,
                // so the phonetic rows take no space, and Pronu_Full is collapsed.
                FullName.ColumnDefinitions[1].Width = gl_0;
                FirstName.ColumnDefinitions[1].Width = gl_0;
                LastName.ColumnDefinitions[1].Width = gl_0;
                Pronu_First.theCombo.IsReadOnly = true; //表格拉閉造成 combobox 是 拿不到 舊資料
                Pronu_Last.theCombo.IsReadOnly = true;
                Pronu_Full.theText.IsReadOnly = true;
                Pronu_Full.Visibility = Visibility.Collapsed;
            }
            // These labels are disabled, but First's label is left as it is.
            Full.theTextBlock.IsEnabled = false;
            Middle.theTextBlock.IsEnabled = false;
            Last.theTextBlock.IsEnabled = false;
            Prefix.theTextBlock.IsEnabled = false;
            Suffix.theTextBlock.IsEnabled = false;
            Full.theText.IsReadOnly = true;

            // Every part change rebuilds the full name; the First and Last handlers also refresh
            // their phonetic row.
            First.TextChanged2 += new System.Windows.Controls.TextChangedEventHandler(theText_TextChanged_First);
            Middle.TextChanged2 += new System.Windows.Controls.TextChangedEventHandler(theText_TextChanged_Middle);
            Last.TextChanged2 += new System.Windows.Controls.TextChangedEventHandler(theText_TextChanged_Last);
            Prefix.TextChanged2 += new System.Windows.Controls.TextChangedEventHandler(theText_TextChanged_Prefix);
            Suffix.TextChanged2 += new System.Windows.Controls.TextChangedEventHandler(theText_TextChanged_Suffix);

            // Row labels come from the display card's category names, so they follow the card's
            // naming rather than fixed text.
            Full.theTextBlock.Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Name).ToString();
            First.theTextBlock.Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.First_Name).ToString();
            Middle.theTextBlock.Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Middle_Name).ToString();
            Last.theTextBlock.Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Last_Name).ToString();
            Prefix.theTextBlock.Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Prefix).ToString();
            Suffix.theTextBlock.Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Suffix).ToString();

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                Pronu_Full.theTextBlock.Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_Name).ToString();
                // On each phonetic row, theCombo holds just one item, the category name, and
                // selects it. The reading candidates live in theCombo_Phonetic, which
                // SetInitalPronuFullName and EditPronu fill.
                Pronu_First.theCombo.Items.Add(GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_First_Name).ToString());
                Pronu_First.theCombo.SelectedIndex = 0;
                Pronu_Last.theCombo.Items.Add(GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_Last_Name).ToString());
                Pronu_Last.theCombo.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Only the group and part references are dropped here; the UI keeps its text. After this,
        /// EditFullName and EditPronu do nothing, because both check for a bound group.
        /// </summary>
        private void WEdit_Name_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            m_CurrentNameGroup = null;
            m_FirtstField = null;
            m_MiddleField = null;
            m_LastField = null;
            m_PrefixField = null;
            m_SuffixField = null;
        }

        /// <summary>
        /// e.wParam must be a boxed bool, or the cast throws. False makes the parts and phonetic
        /// combos editable with normal weight and shows the add button. True makes them read-only
        /// and bold and hides the add and move buttons.
        /// </summary>
        private void WEdit_Name_OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            if (!(bool)e.wParam)
            {
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    Pronu_First.theCombo_Phonetic.IsReadOnly = false;
                    Pronu_Last.theCombo_Phonetic.IsReadOnly = false;
                    Pronu_First.theCombo_Phonetic.IsEditable = true;
                    Pronu_Last.theCombo_Phonetic.IsEditable = true;

                    if (ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                    {
                        // The "TextBoxLike" tag is set only in Korean mode while editable and is
                        // reset to an empty string when read-only.
                        Pronu_First.theCombo_Phonetic.Tag = "TextBoxLike";
                        Pronu_Last.theCombo_Phonetic.Tag = "TextBoxLike";
                    }

                    // Pronu_Full turns gray while editing and white when read-only, whereas Full
                    // stays gray in both states.
                    Pronu_Full.theText.Background = new SolidColorBrush(Colors.LightGray);
                }

                BN_GroupAdder.Visibility = Visibility.Visible;
                Full.theText.Background = new SolidColorBrush(Colors.LightGray);
                Full.theText.FontWeight = FontWeights.Normal;
                First.theText.FontWeight = FontWeights.Normal;
                Middle.theText.FontWeight = FontWeights.Normal;
                Last.theText.FontWeight = FontWeights.Normal;
                Prefix.theText.FontWeight = FontWeights.Normal;
                Suffix.theText.FontWeight = FontWeights.Normal;
                First.theText.IsReadOnly = false;
                Middle.theText.IsReadOnly = false;
                Last.theText.IsReadOnly = false;
                Prefix.theText.IsReadOnly = false;
                Suffix.theText.IsReadOnly = false;
            }
            else
            {
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    Pronu_First.theCombo_Phonetic.IsReadOnly = true;
                    Pronu_Last.theCombo_Phonetic.IsReadOnly = true;
                    Pronu_First.theCombo_Phonetic.IsEditable = false;
                    Pronu_Last.theCombo_Phonetic.IsEditable = false;

                    if (ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                    {
                        Pronu_First.theCombo_Phonetic.Tag = "";
                        Pronu_Last.theCombo_Phonetic.Tag = "";
                    }

                    Pronu_Full.theText.Background = new SolidColorBrush(Colors.White);
                }

                // The delete button is not hidden here; Group_MouseEnter checks IsReadOnly before
                // it shows it.
                BN_GroupAdder.Visibility = Visibility.Hidden;
                BN_GroupMovePre.Visibility = Visibility.Hidden;
                BN_GroupMoveNext.Visibility = Visibility.Hidden;
                Full.theText.Background = new SolidColorBrush(Colors.LightGray);
                Full.theText.FontWeight = FontWeights.Bold;
                First.theText.FontWeight = FontWeights.Bold;
                Middle.theText.FontWeight = FontWeights.Bold;
                Last.theText.FontWeight = FontWeights.Bold;
                Prefix.theText.FontWeight = FontWeights.Bold;
                Suffix.theText.FontWeight = FontWeights.Bold;
                First.theText.IsReadOnly = true;
                Middle.theText.IsReadOnly = true;
                Last.theText.IsReadOnly = true;
                Prefix.theText.IsReadOnly = true;
                Suffix.theText.IsReadOnly = true;
            }
        }

        /// <summary>
        /// For each part the group lacks, this asks TempCard for a new field ID in that category,
        /// creates the field, and stores it in the group by ref. It needs a bound group and a
        /// global TempCard; SetGroup calls it only after a non-null check.
        /// </summary>
        private void AllocNullField_Name()
        {
            if (m_FirtstField == null)
            {
                WCFieldID ifd = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.First_Name);
                m_FirtstField = new WSField(ifd);
                m_CurrentNameGroup.SetField(WCFieldCateID.First_Name, ref m_FirtstField);
            }
            if (m_MiddleField == null)
            {
                WCFieldID ifd = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Middle_Name);
                m_MiddleField = new WSField(ifd);
                m_CurrentNameGroup.SetField(WCFieldCateID.Middle_Name, ref m_MiddleField);
            }
            if (m_LastField == null)
            {
                WCFieldID ifd = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Last_Name);
                m_LastField = new WSField(ifd);
                m_CurrentNameGroup.SetField(WCFieldCateID.Last_Name, ref m_LastField);
            }
            if (m_PrefixField == null)
            {
                WCFieldID ifd = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Prefix);
                m_PrefixField = new WSField(ifd);
                m_CurrentNameGroup.SetField(WCFieldCateID.Prefix, ref m_PrefixField);
            }
            if (m_SuffixField == null)
            {
                WCFieldID ifd = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Suffix);
                m_SuffixField = new WSField(ifd);
                m_CurrentNameGroup.SetField(WCFieldCateID.Suffix, ref m_SuffixField);
            }
        }
        /// <summary>
        /// Phonetic counterpart of AllocNullField_Name; outside Japanese or Korean mode it does
        /// nothing.
        /// </summary>
        private void AllocNullField_NamePhonetic()
        {
            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                if (m_Pronu_First_Name == null)
                {
                    WCFieldID ifd = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Pronu_First_Name);
                    m_Pronu_First_Name = new WSField(ifd);
                    m_CurrentNameGroup.SetField(WCFieldCateID.Pronu_First_Name, ref m_Pronu_First_Name);
                }
                if (m_Pronu_Last_Name == null)
                {
                    WCFieldID ifd = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Pronu_Last_Name);
                    m_Pronu_Last_Name = new WSField(ifd);
                    m_CurrentNameGroup.SetField(WCFieldCateID.Pronu_Last_Name, ref m_Pronu_Last_Name);
                }
            }
        }
        /// <summary>
        /// Binds a group or clears the binding, then hands every cached field to its child control.
        /// Phonetic setup runs before AllocNullField_Name. So if the group has no First_Name,
        /// m_FirtstField is still null when SetInitalPronuFullName runs, and the first-name
        /// candidate list is cleared and left empty.
        /// </summary>
        public void SetGroup(ref WSNameGroup wsGroup)
        {
            m_CurrentNameGroup = wsGroup;
            if (m_CurrentNameGroup != null)
            {
                m_FirtstField = m_CurrentNameGroup[WCFieldCateID.First_Name];
                m_MiddleField = m_CurrentNameGroup[WCFieldCateID.Middle_Name];
                m_LastField = m_CurrentNameGroup[WCFieldCateID.Last_Name];
                m_PrefixField = m_CurrentNameGroup[WCFieldCateID.Prefix];
                m_SuffixField = m_CurrentNameGroup[WCFieldCateID.Suffix];
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    m_Pronu_First_Name = m_CurrentNameGroup[WCFieldCateID.Pronu_First_Name];
                    m_Pronu_Last_Name = m_CurrentNameGroup[WCFieldCateID.Pronu_Last_Name];
                    AllocNullField_NamePhonetic();
                    SetInitalPronuFullName();
                }

                AllocNullField_Name();
            }
            else
            {
                // With a null group, all references are cleared and Full is emptied, so the child
                // controls below receive null fields.
                m_FirtstField = null;
                m_MiddleField = null;
                m_LastField = null;
                m_PrefixField = null;
                m_SuffixField = null;
                Full.theText.Text = "";
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    m_Pronu_First_Name = null;
                    m_Pronu_Last_Name = null;
                }
            }

            FlowDirection fd = FlowDirection.LeftToRight;
            if (wsGroup != null)
                fd = wsGroup.FlowDirections;
            fd = FlowDirection.LeftToRight;

            // Full gets a null field because its text is derived; EditFullName and the null branch
            // above are what set it.
            WSField wsf = null;
            Full.SetCurrentField(ref wsf, fd);
            First.SetCurrentField(ref m_FirtstField, fd);
            Middle.SetCurrentField(ref m_MiddleField, fd);
            Last.SetCurrentField(ref m_LastField, fd);
            Prefix.SetCurrentField(ref m_PrefixField, fd);
            Suffix.SetCurrentField(ref m_SuffixField, fd);
            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                // The phonetic rows use the single-argument SetCurrentField, without a flow
                // direction.
                Pronu_First.SetCurrentField(ref m_Pronu_First_Name);
                Pronu_Last.SetCurrentField(ref m_Pronu_Last_Name);
            }
        }

        /// <summary>
        /// For each phonetic row, this clears theCombo_Phonetic and converts the matching part's
        /// text into reading candidates in the current language. It adds every candidate, and it
        /// writes the first one into the phonetic field only when that field is empty. At the end,
        /// Pronu_Full shows the group's NamePhonetic. It needs a bound group, which it dereferences
        /// at the end.
        /// </summary>
        private void SetInitalPronuFullName()
        {
            #region init pronu first
            if (m_Pronu_First_Name != null)
            {
                Pronu_First.theCombo_Phonetic.Items.Clear();
                if (m_FirtstField != null)
                {
                    List<string> liPronu = new List<string>();
                    // The switch has no default, so outside Japanese or Korean mode the list stays
                    // empty and nothing is added; SetGroup calls this only in those modes.
                    switch (ThePhonetic)
                    {
                        case xGrobal.Phonetic.PRONU_JP:
                            liPronu = MiriVio.Phonetic.ConvertToPhonetic(m_FirtstField.ToString(), MiriVio.Phonetic.Phonetic_Lang.Japan, false);
                            break;
                        case xGrobal.Phonetic.PRONU_KO:
                            liPronu = MiriVio.Phonetic.ConvertToPhonetic(m_FirtstField.ToString(), MiriVio.Phonetic.Phonetic_Lang.Korean, false);
                            break;
                    }
                    if (liPronu.Count > 0)
                    {
                        for (int i = 0; i < liPronu.Count; i++)
                        {
                            Pronu_First.theCombo_Phonetic.Items.Add(liPronu[i]);
                        }

                        // 如果目前 無Phonetic 自動帶出已有的ConvertToPhonetic
                        if (m_Pronu_First_Name.ToString() == "")
                        {
                            // A stored reading is never overwritten here. For example, candidates
                            // [A, B] with an empty field store A and set the global
                            // pre-phonetic-modify flag; a field that already holds B keeps B.
                            m_Pronu_First_Name.SetValue(liPronu[0]);
                            xGrobal.GetGlobal().EnablePrePhoneticModify(true);
                        }
                    }
                }
            }
            #endregion
            #region init pronu last
            if (m_Pronu_Last_Name != null)
            {
                Pronu_Last.theCombo_Phonetic.Items.Clear();
                if (m_LastField != null)
                {
                    List<string> liPronu = new List<string>();
                    switch (ThePhonetic)
                    {
                        case xGrobal.Phonetic.PRONU_JP:
                            liPronu = MiriVio.Phonetic.ConvertToPhonetic(m_LastField.ToString(), MiriVio.Phonetic.Phonetic_Lang.Japan, false);
                            break;
                        case xGrobal.Phonetic.PRONU_KO:
                            liPronu = MiriVio.Phonetic.ConvertToPhonetic(m_LastField.ToString(), MiriVio.Phonetic.Phonetic_Lang.Korean, false);
                            break;
                    }
                    if (liPronu.Count > 0)
                    {
                        for (int i = 0; i < liPronu.Count; i++)
                        {
                            Pronu_Last.theCombo_Phonetic.Items.Add(liPronu[i]);
                        }

                        // 如果目前 無Phonetic 自動帶出已有的ConvertToPhonetic
                        if (m_Pronu_Last_Name.ToString() == "")
                        {
                            m_Pronu_Last_Name.SetValue(liPronu[0]);
                            xGrobal.GetGlobal().EnablePrePhoneticModify(true);
                        }
                    }
                }
            }
            #endregion
            // The full reading comes from the group, not from the combos, so it reflects whatever
            // the group holds after the defaults above.
            Pronu_Full.theText.Text = m_CurrentNameGroup.NamePhonetic;
        }
        #endregion

        #region nameCombine
        /// <summary>
        /// Name_Edited from the First control does the same as a text change, minus the phonetic
        /// refresh.
        /// </summary>
        void First_Name_Edited(object sender, RoutedEventArgs e)
        {
            EditFullName();
        }
        private void OnGeneralOptionModify_NameSpellChange(object sender, EventArgs e)
        {
            EditFullName();
        }
        /// <summary>
        /// Rebuilds the full name and then the first-name reading. The nested try/catch sends any
        /// exception message to the console, so an error does not reach WPF's event dispatch. The
        /// empty finally has no effect.
        /// </summary>
        private void theText_TextChanged_First(object sender, TextChangedEventArgs e)
        {
            try
            {
                try
                {
                    EditFullName();

                    if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                    {
                        if (m_Pronu_First_Name != null)
                            EditPronu(m_Pronu_First_Name);
                    }
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// Middle has no phonetic counterpart, so only the full name is rebuilt.
        /// </summary>
        private void theText_TextChanged_Middle(object sender, TextChangedEventArgs e)
        {
            try
            {
                try
                {
                    EditFullName();
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// Same as the First handler, for the last name and its reading row.
        /// </summary>
        private void theText_TextChanged_Last(object sender, TextChangedEventArgs e)
        {
            try
            {
                try
                {
                    EditFullName();

                    if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                    {
                        if (m_Pronu_Last_Name != null)
                            EditPronu(m_Pronu_Last_Name);
                    }
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// Prefix changes only affect the full name.
        /// </summary>
        private void theText_TextChanged_Prefix(object sender, TextChangedEventArgs e)
        {
            try
            {
                try
                {
                    EditFullName();
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// Suffix changes only affect the full name.
        /// </summary>
        private void theText_TextChanged_Suffix(object sender, TextChangedEventArgs e)
        {
            try
            {
                try
                {
                    EditFullName();
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// Has the group rebuild its Name with SetFullName and copies the result into the read-only
        /// Full box. Without a group it does nothing, and exceptions go to the console.
        /// </summary>
        public void EditFullName()
        {
            try
            {
                try
                {
                    if (m_CurrentNameGroup != null)
                    {
                        m_CurrentNameGroup.SetFullName();
                        Full.theText.Text = m_CurrentNameGroup.Name;
                    }
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
            }
            finally
            {

            }
        }
        #endregion

        #region nameCombinePronu
        /// <summary>
        /// Clearing the items in EditPronu drops the selection to -1 and raises SelectionChanged,
        /// so -1 is ignored to keep the user's last real choice. Example: pick index 2, the list is
        /// cleared (-1 ignored), and after the refill SelectedIndex is set back to 2.
        /// </summary>
        void theCombo_Phonetic_First_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Pronu_First.theCombo_Phonetic.SelectedIndex != -1)
                m_iFirstPhonetic_SelectIndex = Pronu_First.theCombo_Phonetic.SelectedIndex;
        }
        void theCombo_Phonetic_Last_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Pronu_Last.theCombo_Phonetic.SelectedIndex != -1)
                m_iLastPhonetic_SelectIndex = Pronu_Last.theCombo_Phonetic.SelectedIndex;
        }

        /// <summary>
        /// Rebuilds the phonetic full name on a reading edit; failures are written to the console.
        /// </summary>
        private void Phonetic_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                try
                {
                    EditPronuFullName();
                }
                catch (Exception exp)
                {
                    Console.Write(exp.Message);
                }
            }
            finally
            {

            }
        }

        /// <summary>
        /// Copies the group's NamePhonetic into Pronu_Full, only when a group is bound and a
        /// phonetic mode is active.
        /// </summary>
        public void EditPronuFullName()
        {
            if (m_CurrentNameGroup != null)
            {
                if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
                {
                    Pronu_Full.theText.Text = m_CurrentNameGroup.NamePhonetic;
                }
            }
        }
        /// <summary>
        /// wsf's CateID picks the row to refresh from its base part, which SetGroup guarantees is
        /// non-null. In Japanese mode the candidate list is rebuilt and the saved index is
        /// restored. In Korean mode there is no list, and the first candidate is written straight
        /// into the combo text. Either way the phonetic full name is rebuilt at the end.
        /// </summary>
        private void EditPronu(WSField wsf)
        {
            if (m_CurrentNameGroup != null)
            {
                string strName = "";
                List<string> contentList = new List<string>();
                switch (ThePhonetic)
                {
                    case xGrobal.Phonetic.PRONU_JP:
                        switch (wsf.CateID)
                        {
                            case WCFieldCateID.Pronu_First_Name:
                                strName = m_FirtstField.ToString();
                                if (m_iFirstPhonetic_SelectIndex >= 0)
                                {
                                    // The candidate list is refilled even while data is still
                                    // loading; only setting the selection or text waits for
                                    // IsUpdateDataFinish, so during loading the combo's current
                                    // text stays as it was.
                                    contentList = MiriVio.Phonetic.ConvertToPhonetic(strName, MiriVio.Phonetic.Phonetic_Lang.Japan, false);
                                    Pronu_First.theCombo_Phonetic.Items.Clear();
                                    if (contentList.Count > 0)
                                    {
                                        for (int i = 0; i < contentList.Count; i++)
                                        {
                                            Pronu_First.theCombo_Phonetic.Items.Add(contentList[i]);
                                        }
                                        // 需要在 帳卡讀取 完 才能 lock 住
                                        if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                            Pronu_First.theCombo_Phonetic.SelectedIndex = m_iFirstPhonetic_SelectIndex;
                                    }
                                    else
                                    {
                                        // 需要在 帳卡讀取 完 才能 lock 住
                                        if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                            Pronu_First.theCombo_Phonetic.Text = "";
                                    }
                                }
                                break;
                            case WCFieldCateID.Pronu_Last_Name:
                                strName = m_LastField.ToString();
                                if (m_iLastPhonetic_SelectIndex >= 0)
                                {
                                    contentList = MiriVio.Phonetic.ConvertToPhonetic(strName, MiriVio.Phonetic.Phonetic_Lang.Japan, false);
                                    Pronu_Last.theCombo_Phonetic.Items.Clear();
                                    if (contentList.Count > 0)
                                    {
                                        for (int i = 0; i < contentList.Count; i++)
                                        {
                                            Pronu_Last.theCombo_Phonetic.Items.Add(contentList[i]);
                                        }
                                        // 需要在 帳卡讀取 完 才能 lock 住
                                        if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                            Pronu_Last.theCombo_Phonetic.SelectedIndex = m_iLastPhonetic_SelectIndex;
                                    }
                                    else
                                    {
                                        // 需要在 帳卡讀取 完 才能 lock 住
                                        if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                            Pronu_Last.theCombo_Phonetic.Text = "";
                                    }
                                }
                                break;
                        }
                        break;
                    // Korean mode keeps no candidate list. Each edit of the base part, once
                    // loading is done, replaces the combo text with the first candidate, or with
                    // an empty string when there is none.
                    case xGrobal.Phonetic.PRONU_KO:
                        switch (wsf.CateID)
                        {
                            case WCFieldCateID.Pronu_First_Name:
                                strName = m_FirtstField.ToString();
                                contentList = MiriVio.Phonetic.ConvertToPhonetic(strName, MiriVio.Phonetic.Phonetic_Lang.Korean, false);
                                if (contentList.Count > 0)
                                {
                                    // 需要在 帳卡讀取 完 才能 lock 住
                                    if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                        Pronu_First.theCombo_Phonetic.Text = contentList[0];
                                }
                                else
                                {
                                    // 需要在 帳卡讀取 完 才能 lock 住
                                    if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                        Pronu_First.theCombo_Phonetic.Text = "";
                                }
                                break;
                            case WCFieldCateID.Pronu_Last_Name:
                                strName = m_LastField.ToString();
                                contentList = MiriVio.Phonetic.ConvertToPhonetic(strName, MiriVio.Phonetic.Phonetic_Lang.Korean, false);
                                if (contentList.Count > 0)
                                {
                                    // 需要在 帳卡讀取 完 才能 lock 住
                                    if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                        Pronu_Last.theCombo_Phonetic.Text = contentList[0];
                                }
                                else
                                {
                                    // 需要在 帳卡讀取 完 才能 lock 住
                                    if (xGrobal.GetGlobal().IsUpdateDataFinish)
                                        Pronu_Last.theCombo_Phonetic.Text = "";
                                }
                                break;
                        }
                        break;
                }

                // Runs for every category after the switch, including ones that matched no case,
                // so Pronu_Full is always re-read from the group.
                EditPronuFullName();
            }
        }
        #endregion

        #region name addMinusGroom
        /// <summary>
        /// The global text-modify flag is set before the event is raised, so it is already on when
        /// the container handles the delete.
        /// </summary>
        private void BN_DeleteName_Click(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
                xGrobal.GetGlobal().EnableTextModify(true);

            RaiseEvent(new RoutedEventArgs(Name_DeleteEvent));
        }
        private void BN_NameGroupAdder_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(Name_AddGroupEvent));
        }
        private void BN_GroupMovePre_Click(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
                xGrobal.GetGlobal().EnableTextModify(true);

            RaiseEvent(new RoutedEventArgs(Name_MovePreEvent));
        }
        private void BN_GroupMoveNext_Click(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
                xGrobal.GetGlobal().EnableTextModify(true);

            RaiseEvent(new RoutedEventArgs(Name_MoveNextEvent));
        }
        #endregion

        /// <summary>
        /// bDropIn true fades opacity from 0 to 1 and slides in from 80 (bDownToUp) or -80 to 0.
        /// False fades from 1 to 0 and slides from 0 to -80 (bDownToUp) or 80. For example, (true,
        /// false) moves the group up and out. Both animations run for 300 ms and, by WPF's default
        /// HoldEnd fill, keep their final values afterwards.
        /// </summary>
        public void RunAnimationMove(bool bDownToUp, bool bDropIn)
        {
            DoubleAnimation TY = new DoubleAnimation();
            DoubleAnimation fadeIn = new DoubleAnimation();

            if (bDropIn)
            {
                fadeIn.From = 0;
                fadeIn.To = 1;

                if (bDownToUp)
                {
                    TY.From = 80; // 起始位置：相對座標，中心點，加上 RenderTransform 之後的位置 
                }
                else
                {
                    TY.From = -80;
                }
                TY.To = 0; // 終止位置：相對座標，中心點，加上 RenderTransform 之後的位置 
            }
            else
            {
                fadeIn.From = 1;
                fadeIn.To = 0;

                TY.From = 0;
                if (bDownToUp)
                {
                    TY.To = -80;
                }
                else
                {
                    TY.To = 80;
                }
            }

            // Only the slide reports completion; each call hooks a fresh animation, so
            // Name_GroupAnnComplete fires once per call.
            TY.Completed += new EventHandler(daY_Completed);

            Duration span = new System.Windows.Duration(TimeSpan.FromMilliseconds(300));
            TY.Duration = span;
            fadeIn.Duration = span;
            // The slide runs directly on the translate transform, while the fade goes through a
            // storyboard that targets BorderGroup by name.
            ttPosition.BeginAnimation(TranslateTransform.YProperty, TY);
            Storyboard storyboardIn = new Storyboard();

            // The target is resolved by name inside the namescope of the element passed to Begin
            // (this), so BorderGroup must have a registered name there.
            Storyboard.SetTargetName(fadeIn, BorderGroup.Name);
            Storyboard.SetTargetProperty(fadeIn, new PropertyPath("Opacity"));
            storyboardIn.Children.Add(fadeIn);

            storyboardIn.Begin(this);
        }

        void daY_Completed(object sender, EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(Name_GroupAnnCompleteEvent));
        }

        #region mouseEvent
        /// <summary>
        /// Leaving the group hides all three hover buttons; Group_MouseEnter shows them again as
        /// needed.
        /// </summary>
        private void Group_MouseLeave(object sender, MouseEventArgs e)
        {
            BN_GroupDelete.Visibility = Visibility.Hidden;
            BN_GroupMovePre.Visibility = Visibility.Hidden;
            BN_GroupMoveNext.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Decides which hover buttons to show. The parent must be exactly a StackPanel (a
        /// type-equality check, so subclasses are skipped). In the top panel the move-up button is
        /// hidden, and move-down shows only when TempCard holds more than one name. Other panels
        /// compare this group's position with the count of visible WEdit_Name siblings.
        /// </summary>
        private void Group_MouseEnter(object sender, MouseEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                if (xGrobal.GetGlobal().TempCard != null)
                {
                    object o = this.Parent;
                    if (o.GetType() == typeof(StackPanel))
                    {
                        StackPanel panel = o as StackPanel;
                        if (panel.Name == "StackPanel_Name_Up")//這是最上層的Name group
                        {
                            BN_GroupMovePre.Visibility = Visibility.Hidden;
                            if (xGrobal.GetGlobal().TempCard.Name.Count > 1)
                            {
                                BN_GroupMoveNext.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                BN_GroupMoveNext.Visibility = Visibility.Hidden;
                            }
                        }
                        else
                        {
                            #region count visible
                            // Counts visible sibling name groups. For example, with three visible
                            // groups and this one at index 1, 1 < 2 shows move-down; at index 2 it
                            // stays hidden.
                            int iCountVisible = 0;
                            for (int i = 0; i < panel.Children.Count; i++)
                            {
                                if (panel.Children[i].GetType() == typeof(WEdit_Name))
                                {
                                    if (((WEdit_Name)panel.Children[i]).Visibility == Visibility.Visible)
                                    {
                                        iCountVisible++;
                                    }
                                }
                            }
                            #endregion
                            #region
                            // The index i counts every child of the panel, not only name groups.
                            // The scan stops early at a collapsed sibling that comes before this
                            // one, which leaves both move buttons as they were.
                            for (int i = 0; i < panel.Children.Count; i++)
                            {
                                if (panel.Children[i].GetType() == typeof(WEdit_Name))
                                {
                                    if (((WEdit_Name)panel.Children[i]) == this)
                                    {
                                        BN_GroupMovePre.Visibility = Visibility.Visible;
                                        if (i < iCountVisible - 1)
                                        {
                                            BN_GroupMoveNext.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            BN_GroupMoveNext.Visibility = Visibility.Hidden;
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        if (((WEdit_Name)panel.Children[i]).Visibility == Visibility.Collapsed)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }

                    // With exactly one name on TempCard, delete is hidden. Otherwise it shows only
                    // when not read-only; in read-only mode it keeps its current state, which
                    // MouseLeave has already hidden.
                    if (xGrobal.GetGlobal().TempCard.Name.Count == 1)
                    {
                        BN_GroupDelete.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        if (!xGrobal.GetGlobal().IsReadOnly)
                        {
                            BN_GroupDelete.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // Without a TempCard, the name count is unknown and only read-only mode blocks
                    // the delete button.
                    if (!xGrobal.GetGlobal().IsReadOnly)
                        BN_GroupDelete.Visibility = Visibility.Visible;
                }

            }
        }
        #endregion

        /// <summary>
        /// e.wParam must be a boxed int holding the new font size.
        /// </summary>
        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            SetTextFont((int)e.wParam);
        }

        /// <summary>
        /// Sets the add button to two points below the size (14 gives 12) and reapplies the global
        /// label widths. A column whose width is currently 0 is left at 0, so a hidden label column
        /// stays hidden. The phonetic widths are reset whenever a phonetic mode is active.
        /// </summary>
        public void SetTextFont(int iFontSize)
        {
            #region Set On Button
            BN_GroupAdder.FontSize = iFontSize - 2;
            #endregion
            #region Set Column
            if (Full.Grid_DataFrame.ColumnDefinitions[0].Width.Value != 0)
            {
                Full.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
                First.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
                Middle.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
                Last.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
                Prefix.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            }
            if (Suffix.Grid_DataFrame.ColumnDefinitions[0].Width.Value != 0)
            {
                Suffix.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
            }

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP || ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                Pronu_Full.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
                Pronu_First.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
                Pronu_Last.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
            }
            #endregion
        }
    }
}
