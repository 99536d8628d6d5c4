/*
 * Provides a mail text box that suggests e-mailable contacts while the user types. Each key press
 * restarts a timer, so one search runs after typing pauses, on the UI thread. QuickDBSearch ORs
 * prefix conditions over name and e-mail fields and starts an asynchronous database search with
 * QueryReturn as the callback. QueryReturn collects e-mailable cards for the latest query ID and,
 * at commit, posts UpdateListUI. UpdateListUI fills a combo box drawn under the text box and opens
 * its drop-down. Picking an item writes "Name <mail>" into the text box without starting a new
 * search and raises SelectedComboBoxFinish with the chosen card.
 */
namespace WSAUtilityUI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
    using System.Timers;
    using WSBSystem;
    using MiriVio;
    using WSBUtility;
    using WCSQLDB;

	public partial class AutoCompleteTextBox : UserControl
	{
        /// <summary>
        /// Raised with the card behind the suggestion the user picked.
        /// </summary>
        public delegate void EventSelectedComboBoxFinish(object sender, WSCard card);

        /// <summary>
        /// Pairs one e-mail address with its card. The display text and the matching text are built
        /// once from the card's first name entry and the address.
        /// </summary>
        public class CardMail
        {
            public string mMail = "";
            public WSCard mCard = null;
            private string mName = "";
            private string mCompString = "";

            public CardMail( string mail, WSCard card )
            {
                mMail = mail;
                mCard = card;
                // When the first name entry is null, mName stays empty, so the text reads "
                // <mail>".
                if ( mCard.Name[0] !=null )
                    mName = mCard.Name[0].Name;
                mCompString = mName + mMail;
            }

            public bool Contains( string str )
            {
                return mCompString.Contains(str);
            }

            public override string ToString()
            {
                return mName + " <" + mMail + ">";
            }
        }

		/// <summary>
		/// Holds the two controls created in code, since the XAML gives the control no content. Its
		/// order sets drawing order.
		/// </summary>
		System.Windows.Media.VisualCollection controls;

		System.Windows.Controls.TextBox textBox;
		System.Windows.Controls.ComboBox comboBox;
		
        /// <summary>
        /// Exposes the inner text box so callers can reach it directly.
        /// </summary>
        public System.Windows.Controls.TextBox MailBox = null;        
		
        private List<CardMail> autoCompletionList;
		private System.Timers.Timer keypressTimer;
		/// <summary>
		/// Set just before the code itself changes the text, so the next TextChanged is skipped and
		/// starts no search.
		/// </summary>
		private bool insertText;
		private int searchThreshold;
        /// <summary>
        /// Filled by AdvanceSearch; callbacks for any other ID are dropped, so results of an older
        /// search never reach the list.
        /// </summary>
        private Guid m_QueryID;
        private bool mIsABort = false;
        /// <summary>
        /// Milliseconds of typing pause before a search runs; 0 or less searches on every change.
        /// </summary>
        private int delayTime = 800;
        public EventSelectedComboBoxFinish SelectedComboBoxFinish = null;
        /// <summary>
        /// ID of the last query already shown, so a commit is applied to the combo box only once.
        /// </summary>
        Guid m_PrevQueryID = Guid.Empty;
        private List<WSCard> mSearchCards = new List<WSCard>();
        private List<WSCard> mCommittedCards = new List<WSCard>();
        private Guid mCommittedQueryID = Guid.Empty;
        private readonly object mSearchLock = new object();
        private string mInputTip = "";
		public AutoCompleteTextBox()
		{
            
			this.controls							= new VisualCollection(this);
            InitializeComponent();
            autoCompletionList                      = new List<CardMail>();

            searchThreshold                         = 2;

			this.keypressTimer						= new System.Timers.Timer();
			this.keypressTimer.Elapsed				+= new ElapsedEventHandler(this.OnTimedEvent);
            this.comboBox                           = new System.Windows.Controls.ComboBox();
            comboBox.IsSynchronizedWithCurrentItem  = true;
            comboBox.IsTabStop                      = false;
			this.comboBox.SelectionChanged			+= new System.Windows.Controls.SelectionChangedEventHandler(this.comboBox_SelectionChanged);
            this.textBox                            = new System.Windows.Controls.TextBox();
            this.textBox.TextChanged				+= new System.Windows.Controls.TextChangedEventHandler(this.textBox_TextChanged);
			this.textBox.VerticalContentAlignment	= System.Windows.VerticalAlignment.Center;
	
            // The combo box is added first and the text box second, so the text box is drawn over
            // it.
            this.controls.Add(comboBox);
            this.controls.Add(textBox);

            MailBox = textBox;
		}
        

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public String Text
		{
			get { return this.textBox.Text; }
			// The flag is raised before the assignment so setting Text from code does not trigger
			// a search.
			set { this.insertText = true; this.textBox.Text = value; }
		}

        public int DelayTime
        {
			get { return this.delayTime; }
			set 
            { 
                delayTime = value; 
            }
        }
		/// <summary>
		/// Gets or sets the threshold.
		/// </summary>
		/// <value>The threshold.</value>
		public int Threshold
		{
			get { return this.searchThreshold; }
			set { this.searchThreshold = value; }
		}
        public void AddItem(string mail, WSCard card)
        {
            autoCompletionList.Add(new CardMail(mail, card));
        }
		/// <summary>
		/// Handles the SelectionChanged event of the comboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void comboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (this.comboBox.SelectedItem!=null)
			{
				this.insertText			= true;
                ComboBoxItem comboitem  = (ComboBoxItem)this.comboBox.SelectedItem;
                // insertText, set just above, makes this text change skip the search. Content is a
                // CardMail, so the text becomes "Name <mail>".
                this.textBox.Text       = comboitem.Content.ToString();
                this.insertText         = false;
                if (this.SelectedComboBoxFinish != null)
                {
                    CardMail cardmali       = (CardMail)comboitem.Content;
                    SelectedComboBoxFinish(this, cardmali.mCard);
                }
			}
		}

        private delegate void TextChangedCallback();

		///<summary>
		/// 
		/// </summary>
		/// <param name="DBid"></param>
		/// <param name="szKey"></param>
		/// <param name="Page"></param>
		/// <returns></returns>
		private bool QuickDBSearch(Guid DBid, string szKey, int Page = 1)
        {
            bool bSuccess = false;
            if (!string.IsNullOrEmpty(szKey))
            {

                WSResult aResult = new WSResult();
                aResult.Success = false;
                QueryCondiction aSearch1 = null;
                List<QueryCondiction> aQueryList = new List<QueryCondiction>();

                QueryCondiction Div1_Aihead_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Last_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                QueryCondiction Div1_Ormid_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                QueryCondiction Div1_Comhead_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.First_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                QueryCondiction Div1_Gre_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Nick_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                QueryCondiction Div1_Neg_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Nick_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                QueryCondiction Div1_OB_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Company, szKey, Compare_Condiction.SC_LIKE_HEAD);

                aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(Div1_Aihead_Condic, Div1_Ormid_Condic, Binding_Method.Binding_OR);
                aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_Comhead_Condic, Binding_Method.Binding_OR);
                aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_Gre_Condic, Binding_Method.Binding_OR);
                aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_Neg_Condic, Binding_Method.Binding_OR);
                aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_OB_Condic, Binding_Method.Binding_OR);

                // Middle-name and phonetic name fields are searched only when the product shows
                // them.
                if (WSSystem.GetSystem().GetProduct().IsDisplayMiddleName == true)
                {
                    QueryCondiction Div1_Aimid_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Middle_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                    aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_Aimid_Condic, Binding_Method.Binding_OR);
                }
                if (WSSystem.GetSystem().GetProduct().IsDisplayJapanPhonetic == true ||
                    WSSystem.GetSystem().GetProduct().IsDisplayKoreanPhonetic == true)
                {
                    QueryCondiction Div1_Ruby_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                    QueryCondiction Div1_Kana_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_First_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                    QueryCondiction Div1_Symbol_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Last_Name, szKey, Compare_Condiction.SC_LIKE_HEAD);
                    aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_Ruby_Condic, Binding_Method.Binding_OR);
                    aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_Kana_Condic, Binding_Method.Binding_OR);
                    aSearch1 = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aSearch1, Div1_Symbol_Condic, Binding_Method.Binding_OR);
                }

                QueryCondiction Div2_MailAddress_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Email, szKey, Compare_Condiction.SC_LIKE_HEAD);
                QueryCondiction Div2_MailCC_Condic = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Email, szKey, Compare_Condiction.SC_LIKE_HEAD);

                // The e-mail conditions form one group, and the name conditions built above form
                // the other.
                QueryCondiction Div2_BindMail_Condic = WSSystem.GetSystem().GetDB().QueryCondictionBinding(Div2_MailAddress_Condic, Div2_MailCC_Condic, Binding_Method.Binding_OR);

                aQueryList.Add(Div2_BindMail_Condic);
                aQueryList.Add(aSearch1);
                // The search answers through QueryReturn, and m_QueryID is replaced by the new
                // query's ID before any result can be matched against it.
                aResult = GetDB().AdvanceSearch(DBid, aQueryList, out m_QueryID, Binding_Method.Binding_OR, new DBLayer.ReturnGetCard(QueryReturn));
                bSuccess = aResult.Success;
            }
            return bSuccess;
        }

        private DBLayer GetDB()
        {
            return	WSSystem.GetSystem().GetDB();
        }
        
        /// <summary>
        /// Builds up results for the current query only. BEGIN empties the buffer, each e-mailable
        /// card is added, and COMMIT posts UpdateListUI to the UI thread. A card that cannot be
        /// mailed is never listed.
        /// </summary>
        void QueryReturn(Guid CommandID, ref WSCard aCard, SQLCommandState state, bool bUpdate)
        {       
            if (CommandID == m_QueryID)
            {
                lock (mSearchLock)
                {
                    if (state == SQLCommandState.SQLSTATE_BEGIN)
                    {
                        mSearchCards.Clear();
                    }
                    if (aCard != null)
                    {
                        if(aCard.IsEmailable)
                            mSearchCards.Add(aCard);                    
                    }
                    if (state == SQLCommandState.SQLSTATE_COMMIT)
                    {
                        mCommittedCards = mSearchCards;
                        mCommittedQueryID = CommandID;
                        mSearchCards = new List<WSCard>();
                        Dispatcher.BeginInvoke(new UpdateListUIDelegate(UpdateListUI));
                    }
                }
            }
        }

        private delegate void UpdateListUIDelegate();
        private void UpdateListUI()
        {
            List<WSCard> cards;
            Guid queryID;
            lock (mSearchLock)
            {
                cards = mCommittedCards;
                queryID = mCommittedQueryID;
            }
            // A second commit for the same query does nothing once the list has been built.
            if (m_PrevQueryID != queryID)
            {
                comboBox.Items.Clear();

                foreach (WSCard acard in cards)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    // Each card gets one suggestion built from its first e-mail address.
                    CardMail cardmail = new CardMail(acard.EMail[0].ToString(), acard);
                    item.Content = cardmail;
                    comboBox.Items.Add(item);
                }
                // The drop-down opens only when at least one suggestion exists, and closes
                // otherwise.
                comboBox.IsDropDownOpen = comboBox.HasItems;
                m_PrevQueryID = queryID;
                cards.Clear();
            }
        }
		/// <summary>
		/// Handles the Timer.Elapsed event of the keypressTimer control.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
		private void OnTimedEvent(Object source, ElapsedEventArgs e)
		{
			// Stopping first makes the timer fire once per pause. Elapsed runs on a pool thread,
			// so the work is posted to the dispatcher.
			keypressTimer.Stop();
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new TextChangedCallback(this.TextChanged));
		}

		/// <summary>
		/// Searches the cards for the text typed so far once it reaches the threshold; shorter text
		/// closes the suggestions.
		/// </summary>
		private void TextChanged()
		{
			mIsABort = false;
			if (this.textBox.Text.Length >= searchThreshold && GetDB() != null)
				QuickDBSearch(WSSystem.GetSystem().GetCurrProject().DBID, this.textBox.Text);
			else
				comboBox.IsDropDownOpen = false;
		}

		/// <summary>
		/// Handles the TextChanged event of the textBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs"/> instance containing the event data.</param>
		void textBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			try
			{
				// The flag is reset as soon as it is used, so only one change is ignored for each
				// time it is set.
				if (this.insertText == true)
					this.insertText = false;
				else
				{
                    mIsABort = true;
                    if (delayTime > 0 )
                    {
                        // Setting Interval on a running System.Timers.Timer resets its count, so
                        // each key press pushes the search back by the full delay.
                        this.keypressTimer.Interval = delayTime;
                        this.keypressTimer.Start();
                    }
                    else 
                        TextChanged();
				}
			}
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
			finally
			{				
			}
		}

		/// <summary>
		/// Both children get the full area. The text box, drawn on top, is what the user sees,
		/// while the combo box supplies the drop-down.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeSize)
		{
			this.textBox.Arrange(new Rect(arrangeSize));
			this.comboBox.Arrange(new Rect(arrangeSize));
			return base.ArrangeOverride(arrangeSize);
		}

		/// <summary>
		/// Returns the code-created controls as the visual tree, with index 0 for the combo box and
		/// 1 for the text box.
		/// </summary>
		protected override System.Windows.Media.Visual GetVisualChild(int index)
		{
			return controls[index];
		}

		protected override int VisualChildrenCount
		{
			get
			{
				return this.controls.Count;
			}
		}

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            mInputTip = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 183);
        }
	}
}
