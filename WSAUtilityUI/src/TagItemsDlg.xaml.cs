/*
 * Dialog that lists every card of the global collection in sorted order, with a converter that
 * shows each card by its name field.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// TagItemsDlg.xaml 的互動邏輯
    /// </summary>
    public partial class TagItemsDlg : Window
    {
        /// <summary>
        /// Reads the live sorted collection on every access, so the dialog lists whatever the
        /// global collection holds at that moment.
        /// </summary>
        public ItemCollection CardCollection { get { return WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection; } }

        public TagItemsDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(TagItemsDlg_Loaded);
        }

        void TagItemsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // ItemsSource is bound only when the system object exists; otherwise the list stays
            // empty.
            if (WSSystem.GetSystem() != null)
                DlgItmes.ItemsSource = CardCollection;
        }
    }

    public class ContactNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string resutl = "";
            if (value is WSCard)
            {
                WSCard wscard = value as WSCard;
                // A card with no names, or without a Name1 field, displays as an empty string.
                if (wscard.Name.Count > 0)
                {
                    if (wscard.Name.GetField(WCFieldID.Name1) != null)
                        resutl = wscard.Name.GetField(WCFieldID.Name1).ToString();
                }
            }
            return resutl;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
