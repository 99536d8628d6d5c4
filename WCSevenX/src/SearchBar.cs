/*
 * A search text box with a history drop-down that drives the current project's quick database
 * search. Each edit restarts a one-second DispatcherTimer, and only when it fires does
 * TexcChangeVertify pass the text to QuickDBSearch, and then only if the text differs from the
 * last search sent. Each edit also refilters the history list immediately, showing matching
 * entries in cbHistory; that list is shared with the project setting SearchHistory.setting.
 * Picking a history entry searches at once, and the clear button resets the search. System events
 * hooked at load add the current text to history, reset the bar and update the font size. While
 * IME composition is in progress, the TextChanged handler is detached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WSABaseUI;
using WSAUtilityUI;
using WSBGlobal;
using MiriVio;
using WSBSystem;
using WSBUtility;
using System.Linq;

namespace WCSevenX
{
    #region "Search Bar"
    public partial class SearchBar : UserControl
    {
        /// <summary>
        /// Registered without metadata, so its default is 0. The constructor assigns 14 before
        /// InitializeComponent runs, so the loaded markup starts from that size.
        /// </summary>
        static public readonly DependencyProperty AllFontSizeProperty =
            DependencyProperty.Register("AllFontSize", typeof(double), typeof(SearchBar));

        static public readonly DependencyProperty SearchWordVisibleProperty =
            DependencyProperty.Register("SearchWordVisible", typeof(Visibility), typeof(SearchBar));

        private delegate void TextChangedCallback();

        private VisualCollection controls;

        static private WSSystem GetSystem() { return WSSystem.GetSystem(); }

        /// <summary>
        /// The search history list is read in place from the project setting by
        /// OnEventProjectChange and MainWnd_IsEnabledChanged, and written back by AddKey. MatchCond
        /// filters it against m_strKey.
        /// </summary>
        List<String> m_rList = new List<String>();

        /// <summary>
        /// The current box text, used by MatchCond and MatchKey as a case-insensitive substring. It
        /// is set in tbSearch_TextChanged before FindAll runs, and only when the text is non-null.
        /// </summary>
        String m_strKey = null;
        /// <summary>
        /// The last text sent to QuickDBSearch, or null after a clear. TexcChangeVertify compares
        /// against it, so an unchanged box does not search again when the timer fires.
        /// </summary>
        String m_strLastSearch = null;
        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();

        /// <summary>
        /// Created on the first TextChanged and then reused. The one-second interval means a search
        /// runs only after typing pauses for a second.
        /// </summary>
        System.Windows.Threading.DispatcherTimer m_TimerCheckInput = null;


        public SearchBar()
        {
            AllFontSize = 14;
            controls = new VisualCollection(this);
            InitializeComponent();
        }

        public double AllFontSize
        {
            get
            {
                return (double)GetValue(AllFontSizeProperty);
            }
            set
            {
                SetValue(AllFontSizeProperty, value);
            }
        }

        private void OnEventProjectChange(object sender, ProjectChangeEventArgs e)
        {
            GetSystem().GetCurrProject().GetSettingValue<List<String>>("SearchHistory.setting", ref m_rList);
        }
        /// <summary>
        /// Acts only when the event disables searching. An event that comes from a category just
        /// clears the box. Other events do the full clear, which also resets the database search,
        /// except when the type is ST_SIMP.
        /// </summary>
        private void OnSearchDB(object sender, SearchEventArgs e)
        {
            if (!e.bEnableSearch)
            {
                if (e.bFromCategory)
                    this.ClearResult();
                else
                {
                    if (e.stType != Searchtype.ST_SIMP)
                        ClearBtn_Click(this, null);
                }

            }
        }

        public Visibility SearchWordVisible
        {
            get
            {
                return (Visibility)GetValue(SearchWordVisibleProperty);
            }
            set
            {
                SetValue(SearchWordVisibleProperty, value);

            }
        }

        public MLG_MAINDLG Text
        {
            get { return m_Mlg; }
        }

        public string GetString(MLG_MAINDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID);
            }
            else
                return "";
        }
        /// <summary>
        /// In UTM_SLayerMCate tree mode the search is reset with a null key and false; otherwise it
        /// is reset with an empty key and true. Nulling m_strLastSearch makes any non-empty text
        /// typed next count as new and get searched.
        /// </summary>
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            if (tbSearch.Text != null)
            {
                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    WSSystem.GetSystem().QuickDBSearch(WSSystem.GetSystem().GetCurrProject().DBID, null, false);
                else
                    WSSystem.GetSystem().QuickDBSearch(WSSystem.GetSystem().GetCurrProject().DBID, "", true);
                m_strLastSearch = null;
                ClearResult();
                GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Search);
            }
        }

        /// <summary>
        /// Only the UI is reset here. Emptying the box raises TextChanged, which restarts the
        /// debounce timer unless IME composition has detached the handler. The clear button and
        /// history are then hidden and laBackSearch is shown.
        /// </summary>
        private void ClearResult()
        {
            tbSearch.Text = "";
            ClearBtn.Visibility = Visibility.Hidden;
            cbHistory.Visibility = Visibility.Collapsed;
            cbHistory.IsDropDownOpen = false;
            laBackSearch.Visibility = Visibility.Visible;
        }

        private void AdvenBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchDlg sp = new SearchDlg(null);
            sp.Owner = Window.GetWindow(this);
            sp.ShowDialog();
        }

        /// <summary>
        /// Predicate for List.FindAll that tests for a case-insensitive substring. For example, key
        /// "ab" matches history entry "xABy", because both are upper-cased and IndexOf returns 2.
        /// </summary>
        bool MatchCond(string s)
        {
            s = s.ToUpper();
            String PrefixText = m_strKey.ToUpper();
            if (s.IndexOf(PrefixText) >= 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stopping first makes the timer fire only once per pause. The search uses the box's text
        /// at the moment the timer fires, not at the keystroke.
        /// </summary>
        private void m_TimerCheckInput_Tick(object sender, EventArgs e)
        {
            m_TimerCheckInput.Stop();
            TexcChangeVertify(tbSearch.Text);
        }

        /// <summary>
        /// Line breaks (CR LF) are stripped and the caret is moved to the end. Assigning the
        /// stripped text runs this handler again synchronously; that pass finds no CR LF and
        /// continues normally.
        /// </summary>
        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strAfter;
            bool bEnter = DeEnter(tbSearch.Text, out strAfter);
            if (bEnter)
            {
                tbSearch.Text = strAfter;
                tbSearch.CaretIndex = strAfter.Length;
            }
            if (m_TimerCheckInput == null)
            {
                m_TimerCheckInput = new DispatcherTimer();
                m_TimerCheckInput.Tick += new System.EventHandler(this.m_TimerCheckInput_Tick);
                m_TimerCheckInput.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            }

            //如果轉換器已經啟用，則將其停用
            m_TimerCheckInput.Stop();

            //再重新啟用轉換器
            m_TimerCheckInput.Start();

            // History items are rebuilt from scratch on each edit. A non-empty box lists only the
            // matching entries: the drop-down opens if any match and collapses if none do. A null
            // or empty box falls through to the reset at the end.
            cbHistory.Items.Clear();
            if (tbSearch != null)
            {
                if (tbSearch.Text != null)
                {
                    m_strKey = tbSearch.Text;
                    if (tbSearch.Text.Length > 0)
                    {
                        laBackSearch.Visibility = Visibility.Hidden;
                        cbHistory.Visibility = Visibility.Visible;
                        List<String> rFilters = m_rList.FindAll(MatchCond);
                        foreach (string s in rFilters)
                        {
                            ComboBoxItem item = new ComboBoxItem();
                            item.Content = s;
                            cbHistory.Items.Add(item);
                        }
                        if (cbHistory.Items.Count > 0)
                        {
                            if (!cbHistory.IsDropDownOpen)
                                cbHistory.IsDropDownOpen = true;
                        }
                        else
                        {
                            cbHistory.Visibility = Visibility.Collapsed;
                            cbHistory.IsDropDownOpen = false;
                        }
                        return;
                    }
                }
            }
            laBackSearch.Visibility = Visibility.Visible;
            cbHistory.Visibility = Visibility.Collapsed;
            cbHistory.IsDropDownOpen = false;

        }
        /// <summary>
        /// Runs when the debounce timer fires. If the text differs from m_strLastSearch and is not
        /// null or empty, it is searched, the clear button is shown and the text is remembered.
        /// Otherwise the search is reset with a null key. For example, if the last search was "abc"
        /// and the box is now "", QuickDBSearch(DBID, null, false) is called and m_strLastSearch
        /// becomes null.
        /// </summary>
        private void TexcChangeVertify(String strKey)
        {
            String strAfter;
            bool bChange = DeSpace(strKey, out strAfter);
            bool bSearch = false;

            if (strKey.CompareTo(m_strLastSearch) != 0)
                bSearch = true;


            if (bSearch)
            {
                if (!WSUtility.IsStringNullOrEmpty(strKey))
                {
                    ClearBtn.Visibility = Visibility.Visible;
                    WSSystem.GetSystem().QuickDBSearch(WSSystem.GetSystem().GetCurrProject().DBID, strKey, true);
                    m_strLastSearch = strKey;
                }
                else
                {
                    WSSystem.GetSystem().QuickDBSearch(WSSystem.GetSystem().GetCurrProject().DBID, null, false);
                    m_strLastSearch = null;
                }
            }

        }

        /// <summary>
        /// Returns true only when removing CR LF with WSUtility.ReplaceString changed the string,
        /// and passes the cleaned copy back through strDeenter. Null or empty input comes back
        /// unchanged with false.
        /// </summary>
        private bool DeEnter(String strStr, out String strDeenter)
        {
            strDeenter = strStr;

            if (String.IsNullOrEmpty(strStr))
                return false;

            int nBefore = strDeenter.Length;
            WSUtility.ReplaceString("\r\n", "", ref strDeenter);

            if (strStr.CompareTo(strDeenter) != 0)
                return true;

            return false;
        }
        /// <summary>
        /// Works the same way as DeEnter but removes spaces, so "a b" comes back as "ab" with true.
        /// </summary>
        private bool DeSpace(String strStr, out String strDespace)
        {
            strDespace = strStr;

            if (String.IsNullOrEmpty(strStr))
                return false;

            int nBefore = strDespace.Length;
            WSUtility.ReplaceString(" ", "", ref strDespace);

            if (strStr.CompareTo(strDespace) != 0)
                return true;

            return false;
        }

        private void tbSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void tbSearch_SelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        bool MatchKey(string s)
        {
            s = s.ToUpper();
            String PrefixText = m_strKey.ToUpper();
            if (s.IndexOf(PrefixText) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips the add when any entry equals the key ignoring case; for example, "Tokyo" is not
        /// added beside "TOKYO". Otherwise it appends the box's current text and writes the whole
        /// list back to the project setting.
        /// </summary>
        private void AddKey(String strKey)
        {
            String strUpper = strKey.ToUpper();
            foreach (String s in m_rList)
            {
                String strCompare = s.ToUpper();
                if (strCompare == strUpper)
                {
                    return;
                }
            }
            m_rList.Add(tbSearch.Text);
            GetSystem().GetCurrProject().SetSettingValue<List<String>>("SearchHistory.setting", m_rList);
        }
        /// <summary>
        /// Down moves focus into the history combo so its entries can be browsed with the arrow
        /// keys. Return and all other keys get no special handling.
        /// </summary>
        private void tbSearch_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Return:
                    break;
                case System.Windows.Input.Key.Down:
                    this.cbHistory.Focus();
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Choosing a history entry copies it into the box, places the caret at the end and
        /// searches at once without waiting for the timer. Copying the text also restarts the
        /// timer, but because m_strLastSearch is set here, the timer finds the text unchanged and
        /// does not search again.
        /// </summary>
        private void cbHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbHistory.SelectedItem != null)
            {
                int n = cbHistory.SelectedIndex;
                ComboBoxItem item = (ComboBoxItem)cbHistory.SelectedValue;
                tbSearch.Text = item.Content.ToString();

                tbSearch.Focus();
                if (!String.IsNullOrEmpty(tbSearch.Text))
                {
                    tbSearch.Select(tbSearch.Text.Length, 0);
                }

                if (!WSUtility.IsStringNullOrEmpty(tbSearch.Text))
                {
                    WSSystem.GetSystem().QuickDBSearch(WSSystem.GetSystem().GetCurrProject().DBID, tbSearch.Text, true);
                    m_strLastSearch = tbSearch.Text;
                    ClearBtn.Visibility = Visibility.Visible;
                }
            }
        }

        private void cbHistory_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Reloads history from the project setting each time the window becomes enabled; becoming
        /// disabled does nothing.
        /// </summary>
        private void MainWnd_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue)
            {
                GetSystem().GetCurrProject().GetSettingValue<List<String>>("SearchHistory.setting", ref m_rList);
            }
        }

        /// <summary>
        /// All system events and IME composition handlers are attached here, and only when the
        /// system object exists. The IME handlers are registered on tbSearch through
        /// TextCompositionManager.
        /// </summary>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetEvent().OnSearchDB += new WSBSystem.WSEvent.EventSearchDB(OnSearchDB);
                WSSystem.GetSystem().GetEvent().OnSearchHistoryInsert += new EventHandler(SearchBar_OnSearchHistoryInsert);
                WSSystem.GetSystem().GetEvent().OnGeneralOptionModify += new EventHandler(SearchBar_OnGeneralOptionModify);
                WSSystem.GetSystem().GetEvent().OnCurrProjectChange += new WSBSystem.WSEvent.EventProjectChange(SearchBar_OnCurrProjectChange);

                TextCompositionManager.AddPreviewTextInputHandler(tbSearch, OnPreviewTextInput);
                TextCompositionManager.AddPreviewTextInputStartHandler(tbSearch, OnPreviewTextInputStart);
                TextCompositionManager.AddPreviewTextInputUpdateHandler(tbSearch, OnPreviewTextInputUpdate);
            }
        }

        /// <summary>
        /// The font size is taken from the new project's layout setting. If the new project is
        /// null, the size is left unchanged.
        /// </summary>
        private void SearchBar_OnCurrProjectChange(object sender, ProjectChangeEventArgs e)
        {
            WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.INFO, "project change SearchBar_OnCurrProjectChanges");
            if (e.CurProject != null)
            {
                AllFontSize = e.CurProject.GetProjectSetting().LayoutFontSize;
            }

            WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.INFO, "project change SearchBar_OnCurrProjectChangee");
        }

        /// <summary>
        /// Assumes a current project exists, because its layout font size is read without a null
        /// check.
        /// </summary>
        private void SearchBar_OnGeneralOptionModify(object sender, EventArgs e)
        {
            AllFontSize = GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
        }

        /// <summary>
        /// On the system's history-insert event, adds the box's text to history and closes the
        /// drop-down. An empty box adds nothing.
        /// </summary>
        private void SearchBar_OnSearchHistoryInsert(object sender, EventArgs e)
        {
            if (tbSearch != null)
            {
                if (!String.IsNullOrEmpty(tbSearch.Text))
                {
                    #region Search History
                    AddKey(tbSearch.Text);
                    cbHistory.IsDropDownOpen = false;
                    #endregion
                }
                else
                {

                }
            }
        }

        /// <summary>
        /// Final text input ends composition, composition start begins it, and an update with empty
        /// composition text also ends it.
        /// </summary>
        private void OnPreviewTextInput(Object sender, TextCompositionEventArgs e)
        {
            ImeFlag = false;
        }

        private void OnPreviewTextInputStart(Object sender, TextCompositionEventArgs e)
        {
            ImeFlag = true;
        }

        private void OnPreviewTextInputUpdate(Object sender, TextCompositionEventArgs e)
        {
            if (e.TextComposition.CompositionText.Length == 0)
                ImeFlag = false;
        }

        /// <summary>
        /// Setting true detaches tbSearch_TextChanged, so intermediate composition text neither
        /// filters history nor restarts the timer, and hides laBackSearch. Setting false reattaches
        /// the handler. The equality check stops the handler being added or removed twice in a row.
        /// </summary>
        bool ImeFlag
        {
            get => _imeFlag;
            set
            {
                if (_imeFlag == value)
                    return;

                if (value)
                {
                    tbSearch.TextChanged -= tbSearch_TextChanged;
                    laBackSearch.Visibility = Visibility.Hidden;
                }
                else
                {
                    tbSearch.TextChanged += tbSearch_TextChanged;
                }

                _imeFlag = value;
            }
        }
        private bool _imeFlag = false;
    }
    #endregion "Search Bar"

}
