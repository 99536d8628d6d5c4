/*
 * Shows the active advanced search and a running count of the cards it finds, and lets the user
 * close that search. On load the bar subscribes to the system's search-started and card-returned
 * events and reads its texts from the localized string table. A search event records whether a
 * search is active and shows its condition. Card events for the current query ID are forwarded to
 * the UI thread, where UpdateSearch re-checks the query ID and updates the count shown in the
 * Count text block.
 */
namespace WSAUtilityUI
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;
    using MiriVio;
    using WSBSystem;
    using System.Runtime.InteropServices;
    using WCSQLDB;

	public partial class	AdvanceSearchResultBar : UserControl
	{
        /// <summary>
        /// Matches UpdateSearch so card events can be posted to the UI thread through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        delegate void			UpdateResult(Guid QueryID, WSCard aCard, SQLCommandState state);
        /// <summary>
        /// True while an advanced search is active; card events are ignored while it is false.
        /// </summary>
        bool                    m_bSearch			= false;
        /// <summary>
        /// Running number of cards found for the current query; reset to 0 by every search event.
        /// </summary>
        int                     m_count             = 0;
        String                  szResult            = null;
        String                  szSearching         = null;
        String                  m_szQueryCondiction = null;

        /// <summary>
        /// Only the Close button and Loaded are hooked here; system events wait for Loaded, when
        /// WSSystem may exist.
        /// </summary>
        public AdvanceSearchResultBar()
		{
			InitializeComponent();
            CloseBtn.Click						+= new System.Windows.RoutedEventHandler(CloseBtn_Click);
            Loaded								+= new System.Windows.RoutedEventHandler(AdvanceSearchResultBar_Loaded);
            Unloaded							+= new System.Windows.RoutedEventHandler(AdvanceSearchResultBar_Unloaded);
  		}
        private void	AdvanceSearchResultBar_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if	( WSSystem.GetSystem() != null )
            {
                WSSystem.GetSystem().GetEvent().OnSearchDB			-= new WSEvent.EventSearchDB(AdvanceSearchResultBar_OnSearchDB);
                WSSystem.GetSystem().GetEvent().OnGetCard           -= new WSEvent.EventGetCard(AdvanceSearchResultBar_OnGetCard);
            }
        }
        private void	AdvanceSearchResultBar_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Without a system object the bar stays unsubscribed and shows no texts.
            if	( WSSystem.GetSystem() != null )
            {
                WSSystem.GetSystem().GetEvent().OnSearchDB			-= new WSEvent.EventSearchDB(AdvanceSearchResultBar_OnSearchDB);
                WSSystem.GetSystem().GetEvent().OnGetCard           -= new WSEvent.EventGetCard(AdvanceSearchResultBar_OnGetCard);
                WSSystem.GetSystem().GetEvent().OnSearchDB			+= new WSEvent.EventSearchDB(AdvanceSearchResultBar_OnSearchDB);
                WSSystem.GetSystem().GetEvent().OnGetCard           += new WSEvent.EventGetCard(AdvanceSearchResultBar_OnGetCard);
                // szResult is used with String.Format and the count, so the text it holds carries
                // a {0} slot.
                szResult			= WSSystem.GetSystem().GetUIString("SEARCHRESULT.MLG", (int)MLG_SEARCHRESULT.strID.PP_SEARCH_RESULT);
                szSearching			= WSSystem.GetSystem().GetUIString("SEARCHRESULT.MLG", (int)MLG_SEARCHRESULT.strID.PP_SEARCHING);
                SetSearchCount(szSearching);

                String		szClose		= WSSystem.GetSystem().GetUIString("SEARCHRESULT.MLG", (int)MLG_SEARCHRESULT.strID.PP_CLOSE_BUTTON);
                CloseBtn.Content		= szClose;
            }
        }
		/// <summary>
		/// The query ID is read again here because the active query may have changed between
		/// posting and running. A card with BEGIN restarts the count at 1, and any other state with
		/// a card adds one. A null card only refreshes the text at COMMIT. Example: BEGIN with a
		/// card, then two more cards, then COMMIT with no card shows 3.
		/// </summary>
		void UpdateSearch(Guid QueryID, WSCard aCard, SQLCommandState state)
		{
			Guid CurQueryID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID();
            if (CurQueryID != Guid.Empty)
            {
                if (CurQueryID == QueryID)
                {
                    if (aCard != null)
                    {
                        if (state == SQLCommandState.SQLSTATE_BEGIN)
                        {
                            m_count = 1;
                        }
                        else if (state == SQLCommandState.SQLSTATE_COMMIT)
                        {
							m_count++;
                        }
                        else
                        {
                            m_count++;
                        }
                        String szCurr = String.Format(szResult, m_count.ToString());
                        SetSearchCount(szCurr);
                    }
                    else
                    {
                        if (state == SQLCommandState.SQLSTATE_COMMIT)
                        {
                            String szCurr = String.Format(szResult, m_count.ToString());
                            SetSearchCount(szCurr);
                        }
                    }
                }
            }
		}   

        void AdvanceSearchResultBar_OnGetCard(object sender, GetCardEventArgs e)
        {
            Guid guid = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID();
			// Only events for the collection's current query reach the UI, and only while a search
			// is active.
			if (e.CommandID == guid)
			{
				if (m_bSearch == true)
				{
					object[]	args		= new Object[] {e.CommandID, e.m_Card, e.state};
                    Dispatcher.BeginInvoke(new UpdateResult(UpdateSearch), args);
				}
			}
        }

 		void AdvanceSearchResultBar_OnSearchDB(object sender, SearchEventArgs e)
		{
			// Both branches end by zeroing m_count, so every new search starts counting from
			// nothing.
			if (e.bEnableSearch == true)
			{
				m_bSearch			= true;
                m_szQueryCondiction = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryCondiction();
                SetSearchCondiction();
                SetSearchCount(szSearching);
			}
			else
			{
				m_bSearch				= false;
                SearchCondiction aSearch = new SearchCondiction();
                aSearch.Init();
			}
            m_count	= 0;
		}

        private void	CloseBtn_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if ( WSSystem.GetSystem() !=null ) 
			{
                // Closes the search by issuing an empty quick search with the enable flag set to
                // false.
                WSSystem.GetSystem().QuickDBSearch(new Guid(), "", false);
                SearchCondiction aSearch = new SearchCondiction();
                aSearch.Init();
			}
		}

		public void SetSearchCondiction()
		{
            Condictions.Text = m_szQueryCondiction;
		}

		public void SetSearchCount(String szCount)
		{
			Count.Text		= szCount;
		}
	}
}
