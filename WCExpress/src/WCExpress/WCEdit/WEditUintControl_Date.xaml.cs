/*
 * Lets the user pick a date from three combo boxes for year, month and day, and writes each pick
 * as a zero-padded string into the global object's birthday or anniversary fields, chosen by the
 * field ID given to the constructor. Any other field ID updates only the local numbers and the
 * lists, not the global fields. On load it sets the UI strings, attaches a context menu with a
 * clean item and fills the three lists. Picking a year or month rebuilds the day list to that
 * month's length. Cleaning clears everything behind a flag that makes the selection handlers
 * ignore the events it raises.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// Interaction logic for WEditUintControl_Date.xaml
    /// </summary>
    public partial class WEditUintControl_Date : UserControl
    {
        /// <summary>
        /// Both objects are looked up in the application resources when the control is built; the
        /// date handlers write into g_GlobalObj.
        /// </summary>
        private GlobalObj.Global g_GlobalObj = (GlobalObj.Global)Application.Current.FindResource("Global");
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
        private MLG_WCEXPRESS langConvertion;

        /// <summary>
        /// Stays true only while itemClean_Click runs, so the SelectionChanged events raised by
        /// setting SelectedIndex to -1 do not write values back or re-select defaults.
        /// </summary>
        private bool bCleaning = false;
        private MiriVio.WCFieldID fieldID;

        /// <summary>
        /// Hold the current pick as numbers, with 0 meaning none; ChangeDayComboBox rebuilds the
        /// day list only when Year and Month are both non-zero.
        /// </summary>
        private int Year = 0;
        private int Month = 0;
        private int Day = 0;

        public WEditUintControl_Date(MiriVio.WCFieldID fieldID)
        {
            this.fieldID = fieldID;
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitialUI();
            AddPartitalSelectMenu();
            CreateYearComboBox();
            CreateMonthComboBox();
            CreateDayComboBox();
        }

        public void SetTextBlockContent(string text)
        {
            theTextBlock.Text = text;
        }

        private void YearComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!bCleaning)
            {
                int Date_Now_Year = DateTime.Now.Year;

                // The year list runs down from the current year, so index 0 is this year and index
                // 3 is three years earlier.
                Year = Date_Now_Year - YearComboBox.SelectedIndex;

                switch (fieldID)
                {
                    case MiriVio.WCFieldID.Birthday:
                        // Years from 1900 on already have four digits, so the padding leaves them
                        // unchanged.
                        g_GlobalObj.Birthday_Year = (Date_Now_Year - YearComboBox.SelectedIndex).ToString().PadLeft(4, '0');
                        break;
                    case MiriVio.WCFieldID.Anniversary1:
                        g_GlobalObj.Anniversary_Year = (Date_Now_Year - YearComboBox.SelectedIndex).ToString().PadLeft(4, '0');
                        break;
                }
                
                ChangeDayComboBox();

                // Once one part is picked, the others default to their first item so all three
                // global fields get filled. Setting SelectedIndex raises that box's handler in
                // turn. For example, picking a year while Month is 0 skips the rebuild, then month
                // index 0 runs the month handler, which sets Month to 1, rebuilds the day list and
                // selects day 1.
                if (MonthComboBox.SelectedIndex < 0)
                    MonthComboBox.SelectedIndex = 0;

                if (DayComboBox.SelectedIndex < 0)
                    DayComboBox.SelectedIndex = 0;
            }
        }

        private void MonthComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!bCleaning)
            {
                // Index 0 to 11 maps to months 1 to 12, stored as "01" to "12".
                Month = MonthComboBox.SelectedIndex + 1;

                switch (fieldID)
                {
                    case MiriVio.WCFieldID.Birthday:
                        g_GlobalObj.Birthday_Month = (MonthComboBox.SelectedIndex + 1).ToString().PadLeft(2, '0');
                        break;
                    case MiriVio.WCFieldID.Anniversary1:
                        g_GlobalObj.Anniversary_Month = (MonthComboBox.SelectedIndex + 1).ToString().PadLeft(2, '0');
                        break;
                }

                ChangeDayComboBox();

                if (YearComboBox.SelectedIndex < 0)
                    YearComboBox.SelectedIndex = 0;

                if (DayComboBox.SelectedIndex < 0)
                    DayComboBox.SelectedIndex = 0;
            }

        }

        private void DayComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!bCleaning)
            {
                // Only reads the choice; the day list is rebuilt by the year and month handlers
                // through ChangeDayComboBox.
                Day = DayComboBox.SelectedIndex + 1;

                switch (fieldID)
                {
                    case MiriVio.WCFieldID.Birthday:
                        g_GlobalObj.Birthday_Day = (DayComboBox.SelectedIndex + 1).ToString().PadLeft(2, '0');
                        break;
                    case MiriVio.WCFieldID.Anniversary1:
                        g_GlobalObj.Anniversary_Day = (DayComboBox.SelectedIndex + 1).ToString().PadLeft(2, '0');
                        break;
                }

                if (YearComboBox.SelectedIndex < 0)
                    YearComboBox.SelectedIndex = 0;

                if (MonthComboBox.SelectedIndex < 0)
                    MonthComboBox.SelectedIndex = 0;
            }
        }


        private void InitialUI()
        {
            langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);

            g_BindingObj.EDITDLG_TITLE_PERSONAL = langConvertion.GetStringByID("IDS_UI_EDITDLG_TITLE_PERSONAL");
            g_BindingObj.EDITDLG_ITEM_NICK_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_NICK_NAME");
            g_BindingObj.EDITDLG_ITEM_SPOUSE = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_SPOUSE");
            g_BindingObj.EDITDLG_ITEM_BIRTHDAY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_BIRTHDAY");
            g_BindingObj.EDITDLG_ITEM_ANNIVERSARY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ANNIVERSARY");

            g_BindingObj.EDITDLG_ITEM_DATE_YEAR = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DATE_YEAR");
            g_BindingObj.EDITDLG_ITEM_DATE_MONTH = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DATE_MONTH");
            g_BindingObj.EDITDLG_ITEM_DATE_DAY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DATE_DAY");
        }

        private void CreateYearComboBox()
        {
            DateTime dt_now = System.DateTime.Now;
            int iYear_now = dt_now.Year;

            YearComboBox.Items.Clear();
            // The list is built once per load, so its top entry is the year at load time, which
            // the year handler relies on for its index arithmetic.
            for (int year = iYear_now; year >= 1900; --year)
            {
                ComboBoxItem Item = new ComboBoxItem();
                Item.Content = year.ToString();
                YearComboBox.Items.Add(Item);
            }
        }

        private void CreateMonthComboBox()
        {
            MonthComboBox.Items.Clear();
            for (int month = 1; month <= 12; ++month)
            {
                ComboBoxItem Item = new ComboBoxItem();
                Item.Content = month.ToString();
                MonthComboBox.Items.Add(Item);
            }
        }

        private void CreateDayComboBox()
        {
            DayComboBox.Items.Clear();
            for (int day = 1; day <= 31; ++day)
            {
                ComboBoxItem Item = new ComboBoxItem();
                Item.Content = day.ToString();
                DayComboBox.Items.Add(Item);
            }
        }

        private void ChangeDayComboBox()
        {
            int day_num = 31;

            if (Year != 0 && Month != 0)
            {                
                // DaysInMonth takes leap years into account, so February of a non-leap year gives
                // 28 items.
                day_num = DateTime.DaysInMonth(Year, Month);

                // Day is read before Clear because clearing the items can drop the selection and
                // run DayComboBox_SelectionChanged, which would set Day to 0.
                int savedDay = Day;
                DayComboBox.Items.Clear();
                for (int day = 1; day <= day_num; ++day)
                {
                    ComboBoxItem Item = new ComboBoxItem();
                    Item.Content = day.ToString();
                    DayComboBox.Items.Add(Item);
                }

                if (savedDay > 0)
                {
                    // Selects the same day number again in the rebuilt list, by index.
                    DayComboBox.SelectedIndex = savedDay - 1;
                }
                else
                {
                    DayComboBox.SelectedIndex = 0;
                }
                // Re-syncs Day from the index the box actually ended up with.
                Day = DayComboBox.SelectedIndex + 1;
            }
        }

        private void borderTitle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the clean menu on a mouse-up of any button over the title border.
            borderTitle.ContextMenu.Visibility = Visibility.Visible;
            borderTitle.ContextMenu.IsOpen = true;
        }

        private void AddPartitalSelectMenu()
        {
            ContextMenu borderTitle_rbm = new ContextMenu();
            borderTitle_rbm.Items.Add(MenuAdd_Clean());           
            borderTitle.ContextMenu = borderTitle_rbm;
        }

        private MenuItem MenuAdd_Clean()
        {
            MenuItem PartialSelectMenu_Clean = new MenuItem();
            // The header text is read once, when the menu is built during load.
            PartialSelectMenu_Clean.Header = g_BindingObj.EDITDLG_MENU_CLEAN;
            PartialSelectMenu_Clean.Click += new RoutedEventHandler(itemClean_Click);
            return PartialSelectMenu_Clean;
        }




        private void itemClean_Click(object sender, RoutedEventArgs e)
        {
            // Clears the global fields for this field ID, then the local numbers and the boxes,
            // while the flag keeps the selection handlers silent.
            bCleaning = true;
            switch (fieldID)
            {
                case MiriVio.WCFieldID.Birthday:
                    g_GlobalObj.Birthday_Year = "";
                    g_GlobalObj.Birthday_Month = "";
                    g_GlobalObj.Birthday_Day = "";
                    break;
                case MiriVio.WCFieldID.Anniversary1:
                    g_GlobalObj.Anniversary_Year = "";
                    g_GlobalObj.Anniversary_Month = "";
                    g_GlobalObj.Anniversary_Day = "";
                    break;
            }

            Year = 0;
            Month = 0;
            Day = 0;

            // Setting SelectedIndex to -1 removes the selection, and clearing Text also blanks the
            // shown text. The day list keeps the length of the last month, so it goes back to 31
            // items only on the next load.
            YearComboBox.SelectedIndex = -1;
            YearComboBox.Text = "";
            MonthComboBox.SelectedIndex = -1;
            MonthComboBox.Text = "";
            DayComboBox.SelectedIndex = -1;
            DayComboBox.Text = "";
            bCleaning = false;

        }
    }
}
