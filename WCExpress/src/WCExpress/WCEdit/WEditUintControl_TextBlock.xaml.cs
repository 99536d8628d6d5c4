/*
 * Provides one labelled edit row for a single recognized business-card field, chosen by the
 * WCFieldID passed to the constructor. The constructor copies that field's card side and bounding
 * rectangle from the recognized card, and every text change is mirrored into a property of the
 * shared Global resource, so other code reads the Global value, not the control. When the row's
 * grid loads, localized captions are written into the shared BindingObject and a context menu is
 * built from them, offering clean, capitalize, set-first, address-edit and exchange actions by
 * field kind. Exchange swaps text, card side, rectangle and character set with a primary-slot row
 * fetched through WCEditOutlookData. Focusing the box crops the field's region out of the card
 * picture into a shared image tip.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MiriVio;
using WMSystem;
namespace WCExpress.WCEdit
{
	public partial class WEditUintControl_TextBlock : UserControl
	{
		/// <summary>
		/// Shared application resource that holds the localized captions; InitUI writes into it and
		/// every menu builder reads its header from it, so every row sees the same strings and the
		/// last row loaded rewrites them.
		/// </summary>
		private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
		/// <summary>
		/// Shared application-wide value store; text changes, clean, double-click and address
		/// exchange write field values here, keyed by property name rather than by control, so two
		/// rows with the same fieldID would write the same property.
		/// </summary>
		private GlobalObj.Global g_GlobalObj = (GlobalObj.Global)Application.Current.FindResource("Global");
		/// <summary>
		/// Which card side the field was recognized on; CS_NOLINK means no image region is linked,
		/// so focus changes skip the image tip for this row.
		/// </summary>
		private CARDSIDE m_CardSide = CARDSIDE.CS_NOLINK;
		/// <summary>
		/// Fixed at construction and drives every switch in the class: which recognized-card group
		/// is read, which Global property is mirrored or cleared, and which menu items are offered.
		/// </summary>
		private WCFieldID fieldID;
		/// <summary>
		/// True for rows in the primary set; such rows get no exchange submenu, and their image tip
		/// goes through the WCEditOutlookData canvas and the primary focus event instead of the
		/// WCEditNotUseData ones.
		/// </summary>
		private bool isOutlookData;
		private MLG_WCEXPRESS langConvertion;
		/// <summary>
		/// Raised by the set-first menu item with the slot-one id and this row's id; handlers are
		/// only added through AddSetFirstItemDelegate.
		/// </summary>
		private event SetFirstItemDelegate setFirstItem;
		/// <summary>
		/// Recognition character set of the side the field came from; it is cast to WCUI_CharSet
		/// when copied into Global address entries and mapped to a language string when the box
		/// gets focus.
		/// </summary>
		private WRECOG_CharSet m_CharSet;
		/// <summary>
		/// Field bounding box on the card picture in pixels; null turns off the cropped image tip,
		/// and clean sets it to null.
		/// </summary>
		private WSRect m_Rect;
		public WRECOG_CharSet charSet
		{
			get
			{
				return this.m_CharSet;
			}
			set
			{
				this.m_CharSet = value;
			}
		}
		public WSRect rect
		{
			get
			{
				return this.m_Rect;
			}
			set
			{
				this.m_Rect = value;
			}
		}
		public CARDSIDE cardSide
		{
			get
			{
				return this.m_CardSide;
			}
			set
			{
				this.m_CardSide = value;
			}
		}
		/// <summary>
		/// Street, city, state, zip and country hold address parts locally for the rows whose parts
		/// are not kept in Global (Office_Address3, Home_Address2, Other_Address2); double-click,
		/// clean and ExchangeAddress read and replace them.
		/// </summary>
		public string street
		{
			get;
			set;
		}
		public string city
		{
			get;
			set;
		}
		public string state
		{
			get;
			set;
		}
		public string zip
		{
			get;
			set;
		}
		public string country
		{
			get;
			set;
		}
		/// <summary>
		/// The event is multicast, so each call adds one more handler; registering the same
		/// delegate twice makes one click invoke it twice.
		/// </summary>
		public void AddSetFirstItemDelegate(SetFirstItemDelegate delegation)
		{
			this.setFirstItem += delegation;
		}
		/// <summary>
		/// Looks up the recognized field in the card group matching the id and copies its side and
		/// rectangle when the card has it; when GetField returns null both keep their defaults,
		/// CS_NOLINK and null. Address ids other than the four listed, and ids in no group, reach
		/// the default and stay unlinked; Other_Address3 changes nothing, which leaves the same
		/// CS_NOLINK from the field initializer.
		/// </summary>
		public WEditUintControl_TextBlock(bool isOutlookData, WCFieldID fieldID)
		{
			this.fieldID = fieldID;
			this.isOutlookData = isOutlookData;
			switch (fieldID)
			{
			case WCFieldID.Name1:
			case WCFieldID.Name2:
			case WCFieldID.Name3:
			case WCFieldID.Name4:
			case WCFieldID.First_Name1:
			case WCFieldID.First_Name2:
			case WCFieldID.First_Name3:
			case WCFieldID.First_Name4:
			case WCFieldID.Last_Name1:
			case WCFieldID.Last_Name2:
			case WCFieldID.Last_Name3:
			case WCFieldID.Last_Name4:
				// GetField is called again for each property read; a field missing from the card
				// leaves the row unlinked rather than throwing.
				if (WSystem.GetSystem().RecogedCard.Name.GetField(fieldID) != null)
				{
					this.cardSide = WSystem.GetSystem().RecogedCard.Name.GetField(fieldID).GetBinInfo().Side;
					this.rect = WSystem.GetSystem().RecogedCard.Name.GetField(fieldID).GetBinInfo().Rectangle;
				}
				break;
			case WCFieldID.Company1:
			case WCFieldID.Company2:
			case WCFieldID.Company3:
			case WCFieldID.Company4:
			case WCFieldID.Company5:
			case WCFieldID.Company6:
			case WCFieldID.Position1:
			case WCFieldID.Position2:
			case WCFieldID.Position3:
			case WCFieldID.Position4:
			case WCFieldID.Position5:
			case WCFieldID.Position6:
			case WCFieldID.Department1:
			case WCFieldID.Department2:
			case WCFieldID.Department3:
			case WCFieldID.Department4:
			case WCFieldID.Department5:
			case WCFieldID.Department6:
				if (WSystem.GetSystem().RecogedCard.Organization.GetField(fieldID) != null)
				{
					this.cardSide = WSystem.GetSystem().RecogedCard.Organization.GetField(fieldID).GetBinInfo().Side;
					this.rect = WSystem.GetSystem().RecogedCard.Organization.GetField(fieldID).GetBinInfo().Rectangle;
				}
				break;
			case WCFieldID.Office_TEL1:
			case WCFieldID.Office_TEL2:
			case WCFieldID.Home_TEL1:
			case WCFieldID.Home_TEL2:
			case WCFieldID.Company_Main_TEL1:
			case WCFieldID.Primary_TEL1:
			case WCFieldID.Office_FAX1:
			case WCFieldID.Office_FAX2:
			case WCFieldID.Home_FAX1:
			case WCFieldID.Other_FAX1:
			case WCFieldID.Mobile1:
			case WCFieldID.Mobile2:
			case WCFieldID.Pager1:
			case WCFieldID.Pager2:
			case WCFieldID.Other_TEL1:
				if (WSystem.GetSystem().RecogedCard.Phone.GetField(fieldID) != null)
				{
					this.cardSide = WSystem.GetSystem().RecogedCard.Phone.GetField(fieldID).GetBinInfo().Side;
					this.rect = WSystem.GetSystem().RecogedCard.Phone.GetField(fieldID).GetBinInfo().Rectangle;
				}
				break;
			case WCFieldID.Office_Address1:
			case WCFieldID.Office_Address2:
			case WCFieldID.Home_Address1:
			case WCFieldID.Other_Address1:
				if (WSystem.GetSystem().RecogedCard.Address.GetField(fieldID) != null)
				{
					this.cardSide = WSystem.GetSystem().RecogedCard.Address.GetField(fieldID).GetBinInfo().Side;
					this.rect = WSystem.GetSystem().RecogedCard.Address.GetField(fieldID).GetBinInfo().Rectangle;
				}
				break;
			case WCFieldID.Office_Email1:
			case WCFieldID.Office_Email2:
			case WCFieldID.Office_Email3:
				if (WSystem.GetSystem().RecogedCard.EMail.GetField(fieldID) != null)
				{
					this.cardSide = WSystem.GetSystem().RecogedCard.EMail.GetField(fieldID).GetBinInfo().Side;
					this.rect = WSystem.GetSystem().RecogedCard.EMail.GetField(fieldID).GetBinInfo().Rectangle;
				}
				break;
			case WCFieldID.Office_Web1:
			case WCFieldID.Office_Web2:
				if (WSystem.GetSystem().RecogedCard.Web.GetField(fieldID) != null)
				{
					this.cardSide = WSystem.GetSystem().RecogedCard.Web.GetField(fieldID).GetBinInfo().Side;
					this.rect = WSystem.GetSystem().RecogedCard.Web.GetField(fieldID).GetBinInfo().Rectangle;
				}
				break;
			case WCFieldID.Other_Address3:
				break;
			default:
				this.cardSide = CARDSIDE.CS_NOLINK;
				break;
			}
			// Front and back keep separate recognized character sets, so the set follows the side;
			// an unlinked row keeps the enum default.
			if (this.cardSide == CARDSIDE.CS_FRONT)
			{
				this.charSet = WSystem.GetSystem().RecogedCard.FrontRecogCharSet;
			}
			if (this.cardSide == CARDSIDE.CS_BACK)
			{
				this.charSet = WSystem.GetSystem().RecogedCard.BackRecogCharSet;
			}
			// Named parts such as theTextBox and borderTitle exist only after this call; nothing
			// above touches them, only the fields they later depend on.
			this.InitializeComponent();
		}
		/// <summary>
		/// define AddressEdit 
		/// </summary>
		public void SetAddressTextReadOnly()
		{
			// The value can then only change through the AddressEdit dialog; each call subscribes
			// the double-click handler once more.
			this.theTextBox.IsReadOnly = true;
			this.theTextBox.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.theTextBox_DoubleClick);
		}
		public void SetTextBlockContent(string text)
		{
			// Sets the caption label only; unlike SetTextBoxContent it neither changes the value
			// nor reaches Global.
			this.theTextBlock.Text = text;
		}
		public void SetTextBoxContent(string text)
		{
			// Assigning Text raises TextChanged when the value differs, so this also stores the
			// text in the Global property mapped to fieldID.
			this.theTextBox.Text = text;
		}
		public string GetTextBoxContent()
		{
			return this.theTextBox.Text;
		}
		private void borderTitle_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Opens the menu built by AddPartitalSelectMenu on any mouse-up over the title, so a
			// left click opens it as well.
			this.borderTitle.ContextMenu.Visibility = Visibility.Visible;
			this.borderTitle.ContextMenu.IsOpen = true;
		}
		/// <summary>
		/// Creates a converter for the current UI language and stores each caption in
		/// BindingObject. Composite labels are joined with no separator, e.g. the office-type
		/// string, the telephone string and "1" together give the label of the first office phone,
		/// so the result reads exactly as the pieces are stored.
		/// </summary>
		private void InitUI()
		{
			this.langConvertion = new MLG_WCEXPRESS(WSystem.GetSystem().UILang);
			this.g_BindingObj.EDITDLG_MENU_CLEAN = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_CLEAN");
			this.g_BindingObj.EDITDLG_MENU_CAPITAL = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_CAPITAL");
			this.g_BindingObj.EDITDLG_MENU_SET_FIRST = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_SET_FIRST");
			this.g_BindingObj.EDITDLG_MENU_EXCHANGE = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_EXCHANGE");
			this.g_BindingObj.EDITDLG_ADDRESS_TITLE = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_TITLE");
			this.g_BindingObj.EDITDLG_TITLE_OUTLOOK = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_TITLE_OUTLOOK");
			this.g_BindingObj.EDITDLG_ITEM_FULL_NAME = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FULL_NAME");
			this.g_BindingObj.EDITDLG_ITEM_FIRST_NAME = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FIRST_NAME");
			this.g_BindingObj.EDITDLG_ITEM_LAST_NAME = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_LAST_NAME");
			this.g_BindingObj.EDITDLG_ITEM_POSITION = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_POSITION");
			this.g_BindingObj.EDITDLG_ITEM_COMPANY = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_COMPANY");
			this.g_BindingObj.EDITDLG_ITEM_DEPARTMENT = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DEPARTMENT");
			this.g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE1 = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "1";
			this.g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE2 = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "2";
			this.g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME1 = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "1";
			this.g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME2 = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "2";
			this.g_BindingObj.EDITDLG_ITEM_TELEPHONE_OTHER = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OTHER") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE");
			this.g_BindingObj.EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_COMPANY_MAIN") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE");
			this.g_BindingObj.EDITDLG_ITEM_TELEPHONE_PRIMARY = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_PRIMARY") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE");
			this.g_BindingObj.EDITDLG_ITEM_FAX_OFFICE = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FAX");
			this.g_BindingObj.EDITDLG_ITEM_FAX_HOME = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FAX");
			this.g_BindingObj.EDITDLG_ITEM_FAX_OTHER = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OTHER") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FAX");
			this.g_BindingObj.EDITDLG_ITEM_MOBILE = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_MOBILE");
			this.g_BindingObj.EDITDLG_ITEM_PAGER = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_PAGER");
			this.g_BindingObj.EDITDLG_ITEM_ADDRESS_OFFICE = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ADDRESS");
			this.g_BindingObj.EDITDLG_ITEM_ADDRESS_HOME = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ADDRESS");
			this.g_BindingObj.EDITDLG_ITEM_ADDRESS_OTHER = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OTHER") + this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ADDRESS");
			this.g_BindingObj.EDITDLG_ITEM_EMAIL1 = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "1";
			this.g_BindingObj.EDITDLG_ITEM_EMAIL2 = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "2";
			this.g_BindingObj.EDITDLG_ITEM_EMAIL3 = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "3";
			this.g_BindingObj.EDITDLG_ITEM_WEB = this.langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_WEB");
		}
		private void Grid_DataFrame_Loaded(object sender, RoutedEventArgs e)
		{
			// InitUI must run before the menu is built: each MenuItem copies its header from
			// BindingObject when created, so building first would capture captions not yet set for
			// this language.
			this.InitUI();
			this.AddPartitalSelectMenu();
		}
		/// <summary>
		/// Copies the box text into the one Global property mapped to fieldID on each keystroke or
		/// programmatic change. Slot-one ids map to Outlook-prefixed properties and later slots to
		/// NotUse-prefixed ones numbered one lower, e.g. Company3 writes NotUseCompany2. Ids with
		/// no case, such as the address rows, Mobile2, Pager2, Office_FAX2 and Office_Web2, store
		/// nothing here.
		/// </summary>
		private void theTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			switch (this.fieldID)
			{
			case WCFieldID.Name1:
				this.g_GlobalObj.OutlookFullName = this.theTextBox.Text;
				return;
			case WCFieldID.Name2:
				this.g_GlobalObj.NotUseFullName1 = this.theTextBox.Text;
				return;
			case WCFieldID.Name3:
				this.g_GlobalObj.NotUseFullName2 = this.theTextBox.Text;
				return;
			case WCFieldID.Name4:
				this.g_GlobalObj.NotUseFullName3 = this.theTextBox.Text;
				return;
			case WCFieldID.First_Name1:
				this.g_GlobalObj.OutlookFirstName = this.theTextBox.Text;
				return;
			case WCFieldID.First_Name2:
				this.g_GlobalObj.NotUseFirstName1 = this.theTextBox.Text;
				return;
			case WCFieldID.First_Name3:
				this.g_GlobalObj.NotUseFirstName2 = this.theTextBox.Text;
				return;
			case WCFieldID.First_Name4:
				this.g_GlobalObj.NotUseFirstName3 = this.theTextBox.Text;
				return;
			case WCFieldID.Last_Name1:
				this.g_GlobalObj.OutlookLastName = this.theTextBox.Text;
				return;
			case WCFieldID.Last_Name2:
				this.g_GlobalObj.NotUseLastName1 = this.theTextBox.Text;
				return;
			case WCFieldID.Last_Name3:
				this.g_GlobalObj.NotUseLastName2 = this.theTextBox.Text;
				return;
			case WCFieldID.Last_Name4:
				this.g_GlobalObj.NotUseLastName3 = this.theTextBox.Text;
				// break has the same effect as return here, since nothing follows the outer
				// switch.
				break;
			case WCFieldID.Position1:
				this.g_GlobalObj.OutlookPosition = this.theTextBox.Text;
				return;
			case WCFieldID.Position2:
				this.g_GlobalObj.NotUsePosition1 = this.theTextBox.Text;
				return;
			case WCFieldID.Position3:
				this.g_GlobalObj.NotUsePosition2 = this.theTextBox.Text;
				return;
			case WCFieldID.Position4:
				this.g_GlobalObj.NotUsePosition3 = this.theTextBox.Text;
				return;
			case WCFieldID.Position5:
				this.g_GlobalObj.NotUsePosition4 = this.theTextBox.Text;
				return;
			case WCFieldID.Position6:
				this.g_GlobalObj.NotUsePosition5 = this.theTextBox.Text;
				break;
			case WCFieldID.Company1:
				this.g_GlobalObj.OutlookCompany = this.theTextBox.Text;
				return;
			case WCFieldID.Company2:
				this.g_GlobalObj.NotUseCompany1 = this.theTextBox.Text;
				return;
			case WCFieldID.Company3:
				this.g_GlobalObj.NotUseCompany2 = this.theTextBox.Text;
				return;
			case WCFieldID.Company4:
				this.g_GlobalObj.NotUseCompany3 = this.theTextBox.Text;
				return;
			case WCFieldID.Company5:
				this.g_GlobalObj.NotUseCompany4 = this.theTextBox.Text;
				return;
			case WCFieldID.Company6:
				this.g_GlobalObj.NotUseCompany5 = this.theTextBox.Text;
				break;
			case WCFieldID.Department1:
				this.g_GlobalObj.OutlookDepartment = this.theTextBox.Text;
				return;
			case WCFieldID.Department2:
				this.g_GlobalObj.NotUseDepartment1 = this.theTextBox.Text;
				return;
			case WCFieldID.Department3:
				this.g_GlobalObj.NotUseDepartment2 = this.theTextBox.Text;
				return;
			case WCFieldID.Department4:
				this.g_GlobalObj.NotUseDepartment3 = this.theTextBox.Text;
				return;
			case WCFieldID.Department5:
				this.g_GlobalObj.NotUseDepartment4 = this.theTextBox.Text;
				return;
			case WCFieldID.Department6:
				this.g_GlobalObj.NotUseDepartment5 = this.theTextBox.Text;
				return;
			default:
				// The inner switch tests the same id again; its cases simply continue the outer
				// one for phone, email, web and the unnumbered fields.
				switch (this.fieldID)
				{
				case WCFieldID.Office_TEL1:
					this.g_GlobalObj.OutlookOffice_TEL1 = this.theTextBox.Text;
					return;
				case WCFieldID.Office_TEL2:
					this.g_GlobalObj.OutlookOffice_TEL2 = this.theTextBox.Text;
					return;
				case WCFieldID.Home_TEL1:
					this.g_GlobalObj.OutlookHome_TEL1 = this.theTextBox.Text;
					return;
				case WCFieldID.Home_TEL2:
					this.g_GlobalObj.OutlookHome_TEL2 = this.theTextBox.Text;
					return;
				case WCFieldID.Company_Main_TEL1:
					this.g_GlobalObj.OutlookCompany_Main_TEL = this.theTextBox.Text;
					return;
				case WCFieldID.Other_TEL1:
					this.g_GlobalObj.OutlookOther_TEL = this.theTextBox.Text;
					return;
				case WCFieldID.Primary_TEL1:
					this.g_GlobalObj.OutlookPrimary_TEL = this.theTextBox.Text;
					break;
				case WCFieldID.Office_FAX1:
					this.g_GlobalObj.OutlookOffice_FAX = this.theTextBox.Text;
					return;
				case WCFieldID.Home_FAX1:
					this.g_GlobalObj.OutlookHome_FAX = this.theTextBox.Text;
					return;
				case WCFieldID.Other_FAX1:
					this.g_GlobalObj.OutlookOther_FAX = this.theTextBox.Text;
					return;
				case WCFieldID.Mobile1:
					this.g_GlobalObj.OutlookMobile = this.theTextBox.Text;
					return;
				case WCFieldID.Pager1:
					this.g_GlobalObj.OutlookPager = this.theTextBox.Text;
					break;
				case WCFieldID.Office_Email1:
					this.g_GlobalObj.OutlookOffice_Email1 = this.theTextBox.Text;
					return;
				case WCFieldID.Office_Email2:
					this.g_GlobalObj.OutlookOffice_Email2 = this.theTextBox.Text;
					return;
				case WCFieldID.Office_Email3:
					this.g_GlobalObj.OutlookOffice_Email3 = this.theTextBox.Text;
					return;
				case WCFieldID.Office_Web1:
					this.g_GlobalObj.OutlookOffice_Web = this.theTextBox.Text;
					return;
				case WCFieldID.Nick_Name:
					this.g_GlobalObj.NickName = this.theTextBox.Text;
					break;
				case WCFieldID.Spouse:
					this.g_GlobalObj.Spouse = this.theTextBox.Text;
					break;
				}
				return;
			}
		}
		/// <summary>
		/// MenuItem
		/// </summary>
		private void AddPartitalSelectMenu()
		{
			ContextMenu contextMenu = new ContextMenu();
			contextMenu.Items.Add(this.MenuAdd_Clean());
			switch (this.fieldID)
			{
			case WCFieldID.Name1:
			case WCFieldID.Name2:
			case WCFieldID.Name3:
			case WCFieldID.Name4:
			case WCFieldID.First_Name1:
			case WCFieldID.First_Name2:
			case WCFieldID.First_Name3:
			case WCFieldID.First_Name4:
			case WCFieldID.Last_Name1:
			case WCFieldID.Last_Name2:
			case WCFieldID.Last_Name3:
			case WCFieldID.Last_Name4:
			case WCFieldID.Company1:
			case WCFieldID.Company2:
			case WCFieldID.Company3:
			case WCFieldID.Company4:
			case WCFieldID.Company5:
			case WCFieldID.Company6:
			case WCFieldID.Position1:
			case WCFieldID.Position2:
			case WCFieldID.Position3:
			case WCFieldID.Position4:
			case WCFieldID.Position5:
			case WCFieldID.Position6:
			case WCFieldID.Department1:
			case WCFieldID.Department2:
			case WCFieldID.Department3:
			case WCFieldID.Department4:
			case WCFieldID.Department5:
			case WCFieldID.Department6:
			case WCFieldID.Office_TEL1:
			case WCFieldID.Home_TEL1:
			case WCFieldID.Company_Main_TEL1:
			case WCFieldID.Primary_TEL1:
			case WCFieldID.Office_FAX1:
			case WCFieldID.Home_FAX1:
			case WCFieldID.Other_FAX1:
			case WCFieldID.Mobile1:
			case WCFieldID.Pager1:
			case WCFieldID.Nick_Name:
			case WCFieldID.Spouse:
			case WCFieldID.Other_TEL1:
				contextMenu.Items.Add(this.MenuAdd_Capital());
				break;
			case WCFieldID.Office_Address1:
			case WCFieldID.Office_Address2:
			case WCFieldID.Home_Address1:
			case WCFieldID.Home_Address2:
			case WCFieldID.Other_Address1:
			case WCFieldID.Other_Address2:
				contextMenu.Items.Add(this.MenuAdd_AddressEdit());
				break;
			// Only second and third slots get set-first, matching the four cases that
			// itemFirstItem_Click handles.
			case WCFieldID.Office_TEL2:
			case WCFieldID.Home_TEL2:
			case WCFieldID.Office_Email2:
			case WCFieldID.Office_Email3:
				contextMenu.Items.Add(this.MenuAdd_SetFirst());
				break;
			}
			// Rows outside the primary set can swap their value with a primary slot; primary rows
			// never offer this.
			if (!this.isOutlookData)
			{
				contextMenu.Items.Add(this.MenuAdd_ExchangeMenu());
			}
			// Replaces any menu from an earlier load, so a reloaded row does not pile up duplicate
			// items.
			this.borderTitle.ContextMenu = contextMenu;
		}
		/// <summary>
		/// For the three address rows that keep parts locally, stages those parts and the character
		/// set into the Global NotUse_ entries, then opens the AddressEdit dialog for this id
		/// modally. The entries are blanked first and then overwritten, so a null local part ends
		/// up as null, not as an empty string.
		/// </summary>
		private void theTextBox_DoubleClick(object sender, RoutedEventArgs e)
		{
			if (this.fieldID == WCFieldID.Office_Address3 || this.fieldID == WCFieldID.Home_Address2 || this.fieldID == WCFieldID.Other_Address2)
			{
				this.g_GlobalObj.NotUse_Street = "";
				this.g_GlobalObj.NotUse_City = "";
				this.g_GlobalObj.NotUse_State = "";
				this.g_GlobalObj.NotUse_Zip = "";
				this.g_GlobalObj.NotUse_Country = "";
				this.g_GlobalObj.NotUse_CharSet = WCUI_CharSet.None;
				this.g_GlobalObj.NotUse_Street = this.street;
				this.g_GlobalObj.NotUse_City = this.city;
				this.g_GlobalObj.NotUse_State = this.state;
				this.g_GlobalObj.NotUse_Zip = this.zip;
				this.g_GlobalObj.NotUse_Country = this.country;
				// The cast keeps the underlying number, so the WCUI_CharSet member stored is the
				// one with the same value as the recognition set.
				this.g_GlobalObj.NotUse_CharSet = (WCUI_CharSet)this.charSet;
			}
			WCExpress.Dialog.AddressEdit addressEdit = new WCExpress.Dialog.AddressEdit(this.fieldID);
			Window window = null;
			// Takes the first open window whose Name is WCEditDialog as the dialog's owner, so the
			// dialog stays above it; with no such window it opens without an owner.
			foreach (Window openWindow in Application.Current.Windows)
			{
				if (openWindow.Name == "WCEditDialog")
				{
					window = openWindow;
					break;
				}
			}
			if (window != null)
			{
				addressEdit.Owner = window;
			}
			// ShowDialog blocks until the dialog closes, so the handler returns only after editing
			// ends.
			addressEdit.ShowDialog();
		}
		/// <summary>
		/// Each menu builder creates a new item per call and copies its header from BindingObject
		/// at that moment; later caption changes do not update items already built.
		/// </summary>
		private MenuItem MenuAdd_Clean()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_MENU_CLEAN
			};
			menuItem.Click += new RoutedEventHandler(this.itemClean_Click);
			return menuItem;
		}
		private MenuItem MenuAdd_Capital()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_MENU_CAPITAL
			};
			menuItem.Click += new RoutedEventHandler(this.itemCapital_Click);
			return menuItem;
		}
		private MenuItem MenuAdd_SetFirst()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_MENU_SET_FIRST
			};
			menuItem.Click += new RoutedEventHandler(this.itemFirstItem_Click);
			return menuItem;
		}
		private MenuItem MenuAdd_AddressEdit()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_ADDRESS_TITLE
			};
			menuItem.Click += new RoutedEventHandler(this.itemAddressEdit_Click);
			return menuItem;
		}
		/// <summary>
		/// Empties the row and unlinks it from the card picture. Setting Text to empty raises
		/// TextChanged, which already writes empty to the mapped Global property for ids it knows;
		/// the switch then clears that property explicitly and also the address parts that
		/// TextChanged never touches.
		/// </summary>
		private void itemClean_Click(object sender, RoutedEventArgs e)
		{
			this.theTextBox.Text = "";
			// With rect null and side CS_NOLINK, later focus changes show and hide no image tip
			// for this row.
			this.rect = null;
			this.charSet = WRECOG_CharSet.PP_NULL;
			this.cardSide = CARDSIDE.CS_NOLINK;
			switch (this.fieldID)
			{
			case WCFieldID.Name1:
				this.g_GlobalObj.OutlookFullName = "";
				return;
			case WCFieldID.Name2:
				this.g_GlobalObj.NotUseFullName1 = "";
				return;
			case WCFieldID.Name3:
				this.g_GlobalObj.NotUseFullName2 = "";
				return;
			case WCFieldID.Name4:
				this.g_GlobalObj.NotUseFullName3 = "";
				return;
			case WCFieldID.First_Name1:
				this.g_GlobalObj.OutlookFirstName = "";
				return;
			case WCFieldID.First_Name2:
				this.g_GlobalObj.NotUseFirstName1 = "";
				return;
			case WCFieldID.First_Name3:
				this.g_GlobalObj.NotUseFirstName2 = "";
				return;
			case WCFieldID.First_Name4:
				this.g_GlobalObj.NotUseFirstName3 = "";
				return;
			case WCFieldID.Last_Name1:
				this.g_GlobalObj.OutlookLastName = "";
				return;
			case WCFieldID.Last_Name2:
				this.g_GlobalObj.NotUseLastName1 = "";
				return;
			case WCFieldID.Last_Name3:
				this.g_GlobalObj.NotUseLastName2 = "";
				return;
			case WCFieldID.Last_Name4:
				this.g_GlobalObj.NotUseLastName3 = "";
				return;
			case WCFieldID.Position1:
				this.g_GlobalObj.OutlookPosition = "";
				return;
			case WCFieldID.Position2:
				this.g_GlobalObj.NotUsePosition1 = "";
				return;
			case WCFieldID.Position3:
				this.g_GlobalObj.NotUsePosition2 = "";
				return;
			case WCFieldID.Position4:
				this.g_GlobalObj.NotUsePosition3 = "";
				return;
			case WCFieldID.Position5:
				this.g_GlobalObj.NotUsePosition4 = "";
				return;
			case WCFieldID.Position6:
				this.g_GlobalObj.NotUsePosition5 = "";
				return;
			case WCFieldID.Company1:
				this.g_GlobalObj.OutlookCompany = "";
				return;
			case WCFieldID.Company2:
				this.g_GlobalObj.NotUseCompany1 = "";
				return;
			case WCFieldID.Company3:
				this.g_GlobalObj.NotUseCompany2 = "";
				return;
			case WCFieldID.Company4:
				this.g_GlobalObj.NotUseCompany3 = "";
				return;
			case WCFieldID.Company5:
				this.g_GlobalObj.NotUseCompany4 = "";
				return;
			case WCFieldID.Company6:
				this.g_GlobalObj.NotUseCompany5 = "";
				return;
			case WCFieldID.Department1:
				this.g_GlobalObj.OutlookDepartment = "";
				return;
			case WCFieldID.Department2:
				this.g_GlobalObj.NotUseDepartment1 = "";
				return;
			case WCFieldID.Department3:
				this.g_GlobalObj.NotUseDepartment2 = "";
				return;
			case WCFieldID.Department4:
				this.g_GlobalObj.NotUseDepartment3 = "";
				return;
			case WCFieldID.Department5:
				this.g_GlobalObj.NotUseDepartment4 = "";
				return;
			case WCFieldID.Department6:
				this.g_GlobalObj.NotUseDepartment5 = "";
				return;
			default:
				switch (this.fieldID)
				{
				case WCFieldID.Office_TEL1:
					this.g_GlobalObj.OutlookOffice_TEL1 = "";
					return;
				case WCFieldID.Office_TEL2:
					this.g_GlobalObj.OutlookOffice_TEL2 = "";
					return;
				// Primary and Office_Address2 slots keep their address in Global, so the combined
				// string and all five parts are cleared there.
				case WCFieldID.Office_Address1:
					this.g_GlobalObj.OutlookOffice_Address = "";
					this.g_GlobalObj.OutlookOffice_Address_City = "";
					this.g_GlobalObj.OutlookOffice_Address_Country = "";
					this.g_GlobalObj.OutlookOffice_Address_State = "";
					this.g_GlobalObj.OutlookOffice_Address_Street = "";
					this.g_GlobalObj.OutlookOffice_Address_Zip = "";
					return;
				case WCFieldID.Office_Address2:
					this.g_GlobalObj.NotUseOffice_Address = "";
					this.g_GlobalObj.NotUseOffice_Address_City = "";
					this.g_GlobalObj.NotUseOffice_Address_Country = "";
					this.g_GlobalObj.NotUseOffice_Address_State = "";
					this.g_GlobalObj.NotUseOffice_Address_Street = "";
					this.g_GlobalObj.NotUseOffice_Address_Zip = "";
					return;
				// These rows keep their parts in local properties, so clearing them here empties
				// what double-click staging and ExchangeAddress later read.
				case WCFieldID.Office_Address3:
					this.street = "";
					this.state = "";
					this.city = "";
					this.country = "";
					this.zip = "";
					this.cardSide = CARDSIDE.CS_NOLINK;
					this.charSet = WRECOG_CharSet.PP_NULL;
					return;
				case WCFieldID.Home_Address1:
					this.g_GlobalObj.OutlookHome_Address = "";
					this.g_GlobalObj.OutlookHome_Address_City = "";
					this.g_GlobalObj.OutlookHome_Address_Country = "";
					this.g_GlobalObj.OutlookHome_Address_State = "";
					this.g_GlobalObj.OutlookHome_Address_Street = "";
					this.g_GlobalObj.OutlookHome_Address_Zip = "";
					return;
				case WCFieldID.Home_Address2:
					this.street = "";
					this.state = "";
					this.city = "";
					this.country = "";
					this.zip = "";
					this.cardSide = CARDSIDE.CS_NOLINK;
					this.charSet = WRECOG_CharSet.PP_NULL;
					return;
				case WCFieldID.Other_Address1:
					this.g_GlobalObj.OutlookOther_Address = "";
					this.g_GlobalObj.OutlookOther_Address_City = "";
					this.g_GlobalObj.OutlookOther_Address_Country = "";
					this.g_GlobalObj.OutlookOther_Address_State = "";
					this.g_GlobalObj.OutlookOther_Address_Street = "";
					this.g_GlobalObj.OutlookOther_Address_Zip = "";
					return;
				case WCFieldID.Other_Address2:
					this.street = "";
					this.state = "";
					this.city = "";
					this.country = "";
					this.zip = "";
					this.cardSide = CARDSIDE.CS_NOLINK;
					this.charSet = WRECOG_CharSet.PP_NULL;
					return;
				case WCFieldID.Home_TEL1:
					this.g_GlobalObj.OutlookHome_TEL1 = "";
					return;
				case WCFieldID.Home_TEL2:
					this.g_GlobalObj.OutlookHome_TEL2 = "";
					return;
				case WCFieldID.Other_TEL1:
					this.g_GlobalObj.OutlookOther_TEL = "";
					return;
				case WCFieldID.Company_Main_TEL1:
					this.g_GlobalObj.OutlookCompany_Main_TEL = "";
					return;
				case WCFieldID.Primary_TEL1:
					this.g_GlobalObj.OutlookPrimary_TEL = "";
					return;
				case WCFieldID.Office_FAX1:
					this.g_GlobalObj.OutlookOffice_FAX = "";
					return;
				case WCFieldID.Home_FAX1:
					this.g_GlobalObj.OutlookHome_FAX = "";
					return;
				case WCFieldID.Other_FAX1:
					this.g_GlobalObj.OutlookOther_FAX = "";
					return;
				case WCFieldID.Mobile1:
					this.g_GlobalObj.OutlookMobile = "";
					return;
				case WCFieldID.Pager1:
					this.g_GlobalObj.OutlookPager = "";
					return;
				case WCFieldID.Office_Email1:
					this.g_GlobalObj.OutlookOffice_Email1 = "";
					return;
				case WCFieldID.Office_Email2:
					this.g_GlobalObj.OutlookOffice_Email2 = "";
					return;
				case WCFieldID.Office_Email3:
					this.g_GlobalObj.OutlookOffice_Email3 = "";
					return;
				case WCFieldID.Office_Web1:
					this.g_GlobalObj.OutlookOffice_Web = "";
					return;
				// Ids without a stored value, e.g. Mobile2 or Office_Web2, only lose the text and
				// the image link.
				default:
					return;
				}
			}
		}
		/// <summary>
		/// Uppercases only the first character and only when it is an ASCII letter a to z: "smith"
		/// becomes "Smith", while "Élan", "1st" and an empty box stay unchanged; the rest of the
		/// text keeps its case, and the new Text reaches Global through TextChanged.
		/// </summary>
		private void itemCapital_Click(object sender, RoutedEventArgs e)
		{
			if (this.theTextBox.Text.Length > 0)
			{
				string input = this.theTextBox.Text.Substring(0, 1);
				// The pattern is tested against a one-character string, so ^[a-z]+$ amounts to a
				// single lowercase ASCII letter test.
				Regex regex = new Regex("^[a-z]+$");
				if (regex.IsMatch(input))
				{
					this.theTextBox.Text = input.ToUpper() + this.theTextBox.Text.Substring(1);
				}
			}
		}
		/// <summary>
		/// Passes the slot-one id first and this row's id second to the registered handlers, e.g.
		/// Office_Email3 passes Office_Email1 then Office_Email3. Ids other than the four listed do
		/// nothing.
		/// </summary>
		private void itemFirstItem_Click(object sender, RoutedEventArgs e)
		{
			switch (this.fieldID)
			{
			case WCFieldID.Office_TEL2:
				this.setFirstItem(WCFieldID.Office_TEL1, WCFieldID.Office_TEL2);
				return;
			case WCFieldID.Home_TEL2:
				this.setFirstItem(WCFieldID.Home_TEL1, WCFieldID.Home_TEL2);
				return;
			case WCFieldID.Office_Email2:
				this.setFirstItem(WCFieldID.Office_Email1, WCFieldID.Office_Email2);
				return;
			case WCFieldID.Office_Email3:
				this.setFirstItem(WCFieldID.Office_Email1, WCFieldID.Office_Email3);
				return;
			default:
				return;
			}
		}
		/// <summary>
		/// Opens AddressEdit for this id modally, with the same owner lookup as the double-click
		/// path, but stages no local parts into Global first.
		/// </summary>
		private void itemAddressEdit_Click(object sender, RoutedEventArgs e)
		{
			WCExpress.Dialog.AddressEdit addressEdit = new WCExpress.Dialog.AddressEdit(this.fieldID);
			Window window = null;
			foreach (Window openWindow in Application.Current.Windows)
			{
				if (openWindow.Name == "WCEditDialog")
				{
					window = openWindow;
					break;
				}
			}
			if (window != null)
			{
				addressEdit.Owner = window;
			}
			addressEdit.ShowDialog();
		}
		/// <summary>
		/// Address rows from slot 2 to 6 get only the address submenu; every other id gets the full
		/// list of non-address targets. Each target item swaps this row with the slot-one row, or
		/// the chosen numbered slot, of that kind.
		/// </summary>
		private MenuItem MenuAdd_ExchangeMenu()
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Header = this.g_BindingObj.EDITDLG_MENU_EXCHANGE;
			if (this.fieldID == WCFieldID.Office_Address2 || this.fieldID == WCFieldID.Home_Address2 || this.fieldID == WCFieldID.Other_Address2 || this.fieldID == WCFieldID.Office_Address3 || this.fieldID == WCFieldID.Home_Address3 || this.fieldID == WCFieldID.Other_Address3 || this.fieldID == WCFieldID.Office_Address4 || this.fieldID == WCFieldID.Home_Address4 || this.fieldID == WCFieldID.Other_Address4 || this.fieldID == WCFieldID.Office_Address5 || this.fieldID == WCFieldID.Home_Address5 || this.fieldID == WCFieldID.Other_Address5 || this.fieldID == WCFieldID.Office_Address6 || this.fieldID == WCFieldID.Home_Address6 || this.fieldID == WCFieldID.Other_Address6)
			{
				menuItem.Items.Add(this.MenuAdd_Address());
			}
			else
			{
				menuItem.Items.Add(this.MenuAdd_Name());
				menuItem.Items.Add(this.MenuAdd_Position());
				menuItem.Items.Add(this.MenuAdd_Company());
				menuItem.Items.Add(this.MenuAdd_Department());
				menuItem.Items.Add(this.MenuAdd_Phone());
				menuItem.Items.Add(this.MenuAdd_Fax());
				menuItem.Items.Add(this.MenuAdd_Mobile());
				menuItem.Items.Add(this.MenuAdd_Pager());
				menuItem.Items.Add(this.MenuAdd_Email());
				menuItem.Items.Add(this.MenuAdd_Web());
			}
			return menuItem;
		}
		/// <summary>
		/// The parent and the full-name child share the same caption; each child swaps with the
		/// slot-one full, first or last name row.
		/// </summary>
		private MenuItem MenuAdd_Name()
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Header = this.g_BindingObj.EDITDLG_ITEM_FULL_NAME;
			MenuItem fullNameItem = new MenuItem();
			fullNameItem.Header = this.g_BindingObj.EDITDLG_ITEM_FULL_NAME;
			fullNameItem.Click += new RoutedEventHandler(this.itemName_Full_Click);
			menuItem.Items.Add(fullNameItem);
			MenuItem firstNameItem = new MenuItem();
			firstNameItem.Header = this.g_BindingObj.EDITDLG_ITEM_FIRST_NAME;
			firstNameItem.Click += new RoutedEventHandler(this.itemName_First_Click);
			menuItem.Items.Add(firstNameItem);
			MenuItem lastNameItem = new MenuItem();
			lastNameItem.Header = this.g_BindingObj.EDITDLG_ITEM_LAST_NAME;
			lastNameItem.Click += new RoutedEventHandler(this.itemName_Last_Click);
			menuItem.Items.Add(lastNameItem);
			return menuItem;
		}
		private MenuItem MenuAdd_Position()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_ITEM_POSITION
			};
			menuItem.Click += new RoutedEventHandler(this.itemPosition_Click);
			return menuItem;
		}
		private MenuItem MenuAdd_Company()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_ITEM_COMPANY
			};
			menuItem.Click += new RoutedEventHandler(this.itemCompany_Click);
			return menuItem;
		}
		private MenuItem MenuAdd_Department()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_ITEM_DEPARTMENT
			};
			menuItem.Click += new RoutedEventHandler(this.itemDepartment_Click);
			return menuItem;
		}
		/// <summary>
		/// Office and home open a second level with slots 1 and 2, whose headers are literal digits
		/// and not localized; company main, other and primary swap directly with their single slot.
		/// </summary>
		private MenuItem MenuAdd_Phone()
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Header = this.g_BindingObj.EDITDLG_ITEM_TELEPHONE;
			MenuItem officeItem = new MenuItem();
			officeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OFFICE;
			MenuItem office1Item = new MenuItem();
			office1Item.Header = "1";
			office1Item.Click += new RoutedEventHandler(this.itemPhone_Office1_Click);
			officeItem.Items.Add(office1Item);
			MenuItem office2Item = new MenuItem();
			office2Item.Header = "2";
			office2Item.Click += new RoutedEventHandler(this.itemPhone_Office2_Click);
			officeItem.Items.Add(office2Item);
			menuItem.Items.Add(officeItem);
			MenuItem homeItem = new MenuItem();
			homeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_HOME;
			MenuItem home1Item = new MenuItem();
			home1Item.Header = "1";
			home1Item.Click += new RoutedEventHandler(this.itemPhone_Home1_Click);
			homeItem.Items.Add(home1Item);
			MenuItem home2Item = new MenuItem();
			home2Item.Header = "2";
			home2Item.Click += new RoutedEventHandler(this.itemPhone_Home2_Click);
			homeItem.Items.Add(home2Item);
			menuItem.Items.Add(homeItem);
			MenuItem companyMainItem = new MenuItem();
			companyMainItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_COMPANY_MAIN;
			companyMainItem.Click += new RoutedEventHandler(this.itemPhone_Company_Main_Click);
			menuItem.Items.Add(companyMainItem);
			MenuItem otherItem = new MenuItem();
			otherItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OTHER;
			otherItem.Click += new RoutedEventHandler(this.itemPhone_Other_Click);
			menuItem.Items.Add(otherItem);
			MenuItem primaryItem = new MenuItem();
			primaryItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_PRIMARY;
			primaryItem.Click += new RoutedEventHandler(this.itemPhone_Primary_Click);
			menuItem.Items.Add(primaryItem);
			return menuItem;
		}
		/// <summary>
		/// Every fax type targets its slot-one row; there is no second level for fax.
		/// </summary>
		private MenuItem MenuAdd_Fax()
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Header = this.g_BindingObj.EDITDLG_ITEM_FAX;
			MenuItem officeItem = new MenuItem();
			officeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OFFICE;
			officeItem.Click += new RoutedEventHandler(this.itemFax_Office_Click);
			menuItem.Items.Add(officeItem);
			MenuItem homeItem = new MenuItem();
			homeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_HOME;
			homeItem.Click += new RoutedEventHandler(this.itemFax_Home_Click);
			menuItem.Items.Add(homeItem);
			MenuItem otherItem = new MenuItem();
			otherItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OTHER;
			otherItem.Click += new RoutedEventHandler(this.itemFax_Other_Click);
			menuItem.Items.Add(otherItem);
			return menuItem;
		}
		private MenuItem MenuAdd_Mobile()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_ITEM_MOBILE
			};
			menuItem.Click += new RoutedEventHandler(this.itemMobile_Click);
			return menuItem;
		}
		private MenuItem MenuAdd_Pager()
		{
			MenuItem menuItem = new MenuItem
			{
				Header = this.g_BindingObj.EDITDLG_ITEM_PAGER
			};
			menuItem.Click += new RoutedEventHandler(this.itemPager_Click);
			return menuItem;
		}
		/// <summary>
		/// Each target swaps with the slot-one address row of that type, and its handler also swaps
		/// the structured parts through ExchangeAddress.
		/// </summary>
		private MenuItem MenuAdd_Address()
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Header = this.g_BindingObj.EDITDLG_ITEM_ADDRESS;
			MenuItem officeItem = new MenuItem();
			officeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OFFICE;
			officeItem.Click += new RoutedEventHandler(this.itemAddress_Office_Click);
			menuItem.Items.Add(officeItem);
			MenuItem homeItem = new MenuItem();
			homeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_HOME;
			homeItem.Click += new RoutedEventHandler(this.itemAddress_Home_Click);
			menuItem.Items.Add(homeItem);
			MenuItem otherItem = new MenuItem();
			otherItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OTHER;
			otherItem.Click += new RoutedEventHandler(this.itemAddress_Other_Click);
			menuItem.Items.Add(otherItem);
			return menuItem;
		}
		/// <summary>
		/// Email offers only the office type, with literal headers for slots 1 to 3.
		/// </summary>
		private MenuItem MenuAdd_Email()
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Header = this.g_BindingObj.EDITDLG_ITEM_EMAIL;
			MenuItem officeItem = new MenuItem();
			officeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OFFICE;
			MenuItem office1Item = new MenuItem();
			office1Item.Header = "1";
			office1Item.Click += new RoutedEventHandler(this.itemEmail_Office1_Click);
			officeItem.Items.Add(office1Item);
			MenuItem office2Item = new MenuItem();
			office2Item.Header = "2";
			office2Item.Click += new RoutedEventHandler(this.itemEmail_Office2_Click);
			officeItem.Items.Add(office2Item);
			MenuItem office3Item = new MenuItem();
			office3Item.Header = "3";
			office3Item.Click += new RoutedEventHandler(this.itemEmail_Office3_Click);
			officeItem.Items.Add(office3Item);
			menuItem.Items.Add(officeItem);
			return menuItem;
		}
		/// <summary>
		/// Web has a single office target, always Office_Web1.
		/// </summary>
		private MenuItem MenuAdd_Web()
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Header = this.g_BindingObj.EDITDLG_ITEM_WEB;
			MenuItem officeItem = new MenuItem();
			officeItem.Header = this.g_BindingObj.EDITDLG_ITEM_TYPE_OFFICE;
			officeItem.Click += new RoutedEventHandler(this.itemWeb_Click);
			menuItem.Items.Add(officeItem);
			return menuItem;
		}
		/// <summary>
		/// Every exchange handler has this shape: look up the primary row for the target id and
		/// swap with it. The hard cast throws InvalidCastException if the lookup returns a control
		/// of another type.
		/// </summary>
		private void itemName_Full_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Name1), this);
		}
		private void itemName_First_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.First_Name1), this);
		}
		private void itemName_Last_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Last_Name1), this);
		}
		private void itemPosition_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Position1), this);
		}
		private void itemCompany_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Company1), this);
		}
		private void itemDepartment_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Department1), this);
		}
		private void itemPhone_Office1_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_TEL1), this);
		}
		private void itemPhone_Office2_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_TEL2), this);
		}
		private void itemPhone_Home1_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Home_TEL1), this);
		}
		private void itemPhone_Home2_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Home_TEL2), this);
		}
		private void itemPhone_Company_Main_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Company_Main_TEL1), this);
		}
		private void itemPhone_Other_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Other_TEL1), this);
		}
		private void itemPhone_Primary_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Primary_TEL1), this);
		}
		private void itemFax_Office_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_FAX1), this);
		}
		private void itemFax_Home_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Home_FAX1), this);
		}
		private void itemFax_Other_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Other_FAX1), this);
		}
		private void itemMobile_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Mobile1), this);
		}
		private void itemPager_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Pager1), this);
		}
		/// <summary>
		/// Exchange must run first: it moves this row's charSet into the primary row, and
		/// ExchangeAddress then reads that primary row's charSet as the source set for local rows.
		/// </summary>
		private void itemAddress_Office_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_Address1), this);
			this.ExchangeAddress(WCFieldID.Office_Address1);
		}
		private void itemAddress_Home_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Home_Address1), this);
			this.ExchangeAddress(WCFieldID.Home_Address1);
		}
		private void itemAddress_Other_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Other_Address1), this);
			this.ExchangeAddress(WCFieldID.Other_Address1);
		}
		private void itemEmail_Office1_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_Email1), this);
		}
		private void itemEmail_Office2_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_Email2), this);
		}
		private void itemEmail_Office3_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_Email3), this);
		}
		private void itemWeb_Click(object sender, RoutedEventArgs e)
		{
			this.Exchange((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_Web1), this);
		}
		/// <summary>
		/// Swaps four linked values between two rows through temporaries: text, card side,
		/// rectangle and character set. Text goes through SetTextBoxContent, so each row's
		/// TextChanged stores its new text in its own Global property. Passing the same row twice
		/// leaves it unchanged.
		/// </summary>
		private void Exchange(WEditUintControl_TextBlock destCtrl, WEditUintControl_TextBlock srcCtrl)
		{
			// The source text is saved first because the next line overwrites it.
			string textBoxContent = srcCtrl.GetTextBoxContent();
			srcCtrl.SetTextBoxContent(destCtrl.GetTextBoxContent());
			destCtrl.SetTextBoxContent(textBoxContent);
			CARDSIDE cardSide = srcCtrl.cardSide;
			srcCtrl.cardSide = destCtrl.cardSide;
			destCtrl.cardSide = cardSide;
			WSRect rect = srcCtrl.rect;
			srcCtrl.rect = destCtrl.rect;
			destCtrl.rect = rect;
			WRECOG_CharSet charSet = srcCtrl.charSet;
			srcCtrl.charSet = destCtrl.charSet;
			destCtrl.charSet = charSet;
		}
		/// <summary>
		/// Address(outlook)
		/// </summary>
		private void ExchangeAddress(WCFieldID fieldID)
		{
			string oldStreet;
			string oldCity;
			string oldState;
			string oldZip;
			string oldCountry;
			WCUI_CharSet oldCharSet;
			bool bFromNotUse = this.fieldID == WCFieldID.Office_Address2;
			string srcStreet = bFromNotUse ? this.g_GlobalObj.NotUseOffice_Address_Street : this.street;
			string srcCity = bFromNotUse ? this.g_GlobalObj.NotUseOffice_Address_City : this.city;
			string srcState = bFromNotUse ? this.g_GlobalObj.NotUseOffice_Address_State : this.state;
			string srcZip = bFromNotUse ? this.g_GlobalObj.NotUseOffice_Address_Zip : this.zip;
			string srcCountry = bFromNotUse ? this.g_GlobalObj.NotUseOffice_Address_Country : this.country;
			// For local rows the set is read from the primary row, which the preceding Exchange
			// has just given this row's former set.
			WCUI_CharSet srcCharSet = bFromNotUse ? this.g_GlobalObj.NotUseOffice_Address_CharSet : (WCUI_CharSet)((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(fieldID)).charSet;
			switch (fieldID)
			{
			case WCFieldID.Office_Address1:
				oldStreet = this.g_GlobalObj.OutlookOffice_Address_Street;
				oldCity = this.g_GlobalObj.OutlookOffice_Address_City;
				oldState = this.g_GlobalObj.OutlookOffice_Address_State;
				oldZip = this.g_GlobalObj.OutlookOffice_Address_Zip;
				oldCountry = this.g_GlobalObj.OutlookOffice_Address_Country;
				oldCharSet = this.g_GlobalObj.OutlookOffice_Address_CharSet;
				this.g_GlobalObj.OutlookOffice_Address_Street = srcStreet;
				this.g_GlobalObj.OutlookOffice_Address_City = srcCity;
				this.g_GlobalObj.OutlookOffice_Address_State = srcState;
				this.g_GlobalObj.OutlookOffice_Address_Zip = srcZip;
				this.g_GlobalObj.OutlookOffice_Address_Country = srcCountry;
				this.g_GlobalObj.OutlookOffice_Address_CharSet = srcCharSet;
				break;
			case WCFieldID.Home_Address1:
				oldStreet = this.g_GlobalObj.OutlookHome_Address_Street;
				oldCity = this.g_GlobalObj.OutlookHome_Address_City;
				oldState = this.g_GlobalObj.OutlookHome_Address_State;
				oldZip = this.g_GlobalObj.OutlookHome_Address_Zip;
				oldCountry = this.g_GlobalObj.OutlookHome_Address_Country;
				oldCharSet = this.g_GlobalObj.OutlookHome_Address_CharSet;
				this.g_GlobalObj.OutlookHome_Address_Street = srcStreet;
				this.g_GlobalObj.OutlookHome_Address_City = srcCity;
				this.g_GlobalObj.OutlookHome_Address_State = srcState;
				this.g_GlobalObj.OutlookHome_Address_Zip = srcZip;
				this.g_GlobalObj.OutlookHome_Address_Country = srcCountry;
				this.g_GlobalObj.OutlookHome_Address_CharSet = srcCharSet;
				break;
			case WCFieldID.Other_Address1:
				oldStreet = this.g_GlobalObj.OutlookOther_Address_Street;
				oldCity = this.g_GlobalObj.OutlookOther_Address_City;
				oldState = this.g_GlobalObj.OutlookOther_Address_State;
				oldZip = this.g_GlobalObj.OutlookOther_Address_Zip;
				oldCountry = this.g_GlobalObj.OutlookOther_Address_Country;
				oldCharSet = this.g_GlobalObj.OutlookOther_Address_CharSet;
				this.g_GlobalObj.OutlookOther_Address_Street = srcStreet;
				this.g_GlobalObj.OutlookOther_Address_City = srcCity;
				this.g_GlobalObj.OutlookOther_Address_State = srcState;
				this.g_GlobalObj.OutlookOther_Address_Zip = srcZip;
				this.g_GlobalObj.OutlookOther_Address_Country = srcCountry;
				this.g_GlobalObj.OutlookOther_Address_CharSet = srcCharSet;
				break;
			// Any target other than the three primary address slots writes nothing to Global and
			// hands back empty parts, which then overwrite the source parts below.
			default:
				oldStreet = "";
				oldCity = "";
				oldState = "";
				oldZip = "";
				oldCountry = "";
				oldCharSet = WCUI_CharSet.None;
				break;
			}
			// Local rows get the old parts back but no character set; their charSet already came
			// over from the primary row during Exchange.
			if (!bFromNotUse)
			{
				this.street = oldStreet;
				this.city = oldCity;
				this.state = oldState;
				this.zip = oldZip;
				this.country = oldCountry;
				return;
			}
			// An Office_Address2 row receives the old primary parts, character set included, in
			// the Global NotUseOffice entries.
			this.g_GlobalObj.NotUseOffice_Address_Street = oldStreet;
			this.g_GlobalObj.NotUseOffice_Address_City = oldCity;
			this.g_GlobalObj.NotUseOffice_Address_State = oldState;
			this.g_GlobalObj.NotUseOffice_Address_Zip = oldZip;
			this.g_GlobalObj.NotUseOffice_Address_Country = oldCountry;
			this.g_GlobalObj.NotUseOffice_Address_CharSet = oldCharSet;
		}
		/// <summary>
		/// image
		/// </summary>
		private int SetCanvasTip()
		{
			if (this.rect != null)
			{
				TransformedBitmap transformedBitmap = new TransformedBitmap();
				transformedBitmap.BeginInit();
				if (this.cardSide == CARDSIDE.CS_FRONT)
				{
					BitmapSource bitmapSource = new BitmapImage(new System.Uri(WSystem.GetSystem().RecogedCard.Front_Pic));
					transformedBitmap.Source = bitmapSource.Clone();
					// The full picture is put into the shared tip first and is replaced below only
					// when the crop succeeds.
					xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source = bitmapSource.Clone();
				}
				else if (this.cardSide == CARDSIDE.CS_BACK)
				{
					BitmapSource bitmapSource2 = new BitmapImage(new System.Uri(WSystem.GetSystem().RecogedCard.Back_Pic));
					transformedBitmap.Source = bitmapSource2.Clone();
					xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source = bitmapSource2.Clone();
				}
				transformedBitmap.EndInit();
				if (xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source != null)
				{
					int left = this.rect.left;
					int top = this.rect.top;
					// Width and height are the edge differences, e.g. left 10, top 20, right 110,
					// bottom 60 give a 100 by 40 crop starting at 10,20.
					int width = this.rect.right - this.rect.left;
					int height = this.rect.bottom - this.rect.top;
					CroppedBitmap croppedBitmap = null;
					// Negative origins and crops wider or taller than the picture are skipped; any
					// exception from CroppedBitmap is swallowed and leaves croppedBitmap null, so
					// no tip is published.
					if (left >= 0 && top >= 0 && width <= transformedBitmap.PixelWidth && height <= transformedBitmap.PixelHeight)
					{
						try
						{
							croppedBitmap = new CroppedBitmap(transformedBitmap, new System.Windows.Int32Rect(left, top, width, height));
						}
						catch (Exception)
						{
						}
					}
					if (croppedBitmap != null)
					{
						TransformedBitmap transformedBitmap2 = new TransformedBitmap();
						transformedBitmap2.BeginInit();
						transformedBitmap2.Source = croppedBitmap;
						transformedBitmap2.EndInit();
						xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source = transformedBitmap2;
						// The tip is sized to the crop's pixel width so the image is not stretched
						// to a previous crop's width.
						xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width = transformedBitmap2.PixelWidth;
						// bToShow reports whether display of this side is switched on; it is
						// captured by the queued delegate below.
						bool bToShow = false;
						if (this.cardSide == CARDSIDE.CS_FRONT && xGrobalCanvasTip.GetxGrobalCanvasTip().IsShowFront)
						{
							bToShow = true;
						}
						else if (this.cardSide == CARDSIDE.CS_BACK && xGrobalCanvasTip.GetxGrobalCanvasTip().IsShowBack)
						{
							bToShow = true;
						}
						// Only a visible box publishes the tip: primary rows use the
						// WCEditOutlookData canvas and the primary focus event, other rows the
						// WCEditNotUseData canvas and the unmatched event.
						if (this.theTextBox.IsVisible)
						{
							if (this.isOutlookData)
							{
								xGrobalCanvasTip canvasTip = WCEditOutlookData.GetWCEditOutlookData().GetCanvasTip();
								canvasTip.ImageTip.Source = transformedBitmap2;
								canvasTip.ImageTip.Width = transformedBitmap2.PixelWidth;
								xGrobalCanvasTip.SetxGrobalCanvasTip(ref canvasTip);
								// The notification is queued at Loaded priority instead of raised
								// here, so it runs after pending layout and render work of higher
								// priority on this dispatcher.
								base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new System.Action(delegate
								{
									xGrobal.GetGlobal().GetEvent().NotifyUintTextFocusEvent(this.theTextBox, bToShow, null);
								}), new object[0]);
							}
							else
							{
								xGrobalCanvasTip canvasTip2 = WCEditNotUseData.GetWCEditNotUseData().GetCanvasTip();
								canvasTip2.ImageTip.Source = transformedBitmap2;
								canvasTip2.ImageTip.Width = transformedBitmap2.PixelWidth;
								xGrobalCanvasTip.SetxGrobalCanvasTip(ref canvasTip2);
								base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new System.Action(delegate
								{
									xGrobal.GetGlobal().GetEvent().NotifyUnMatchUintTextFocusEvent(this.theTextBox, bToShow, null);
								}), new object[0]);
							}
						}
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// Publishes the recognition language for this row's charSet to Global, then shows the
		/// cropped tip for linked rows unless IsDeframe reports true for that side, with true
		/// passed for front and false for back. Unlinked rows only update the language.
		/// </summary>
		private void theTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			DebugWriter.WriteLog("[WEditUintControl_TextBlock]theTextBox_GotFocus()...");
			PPRecogLang pPRecogLang = new PPRecogLang();
			pPRecogLang.SetLang();
			// The charSet is turned into a selection index and then into a language string, after
			// SetLang has prepared the language table.
			this.g_GlobalObj.WCEdit_Field_Lang = pPRecogLang.GetRecogLangString((PPRecogLang.RecogLangStr)pPRecogLang.GetSelectionIndexByCharSet(this.charSet));
			if (this.cardSide == CARDSIDE.CS_FRONT)
			{
				if (!WCEditImageEdit.GetWCEditImageEdit().IsDeframe(true))
				{
					this.SetCanvasTip();
				}
			}
			else if (this.cardSide == CARDSIDE.CS_BACK && !WCEditImageEdit.GetWCEditImageEdit().IsDeframe(false))
			{
				this.SetCanvasTip();
			}
			DebugWriter.WriteLog("[WEditUintControl_TextBlock]theTextBox_GotFocus()...done");
		}
		/// <summary>
		/// Hides the shared tip under the same side and IsDeframe conditions that let GotFocus show
		/// it; unlinked rows and deframed sides leave the tip as it is.
		/// </summary>
		private void theTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			if (this.cardSide == CARDSIDE.CS_FRONT)
			{
				if (!WCEditImageEdit.GetWCEditImageEdit().IsDeframe(true))
				{
					xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Hidden;
					return;
				}
			}
			else if (this.cardSide == CARDSIDE.CS_BACK && !WCEditImageEdit.GetWCEditImageEdit().IsDeframe(false))
			{
				xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Hidden;
			}
		}
		/// <summary>
		/// Same effect as assigning the charSet property, which Exchange and clean use directly.
		/// </summary>
		public void SetCharSet(WRECOG_CharSet charSet)
		{
			this.charSet = charSet;
		}
		/// <summary>
		/// Same effect as assigning the cardSide property; CS_NOLINK makes later focus changes skip
		/// the image tip.
		/// </summary>
		public void SetCardSide(CARDSIDE cardSide)
		{
			this.cardSide = cardSide;
		}
	}
}
