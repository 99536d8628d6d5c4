/*
 * Supplies WPF value converters and a comparer for the card list. One converter turns a label-ID
 * field into the display card's label name, one turns a card's status into a font weight, and the
 * comparer orders cards by their own CompareTo in either direction. The only state kept is the
 * sort direction, fixed when the comparer is built.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

using System.ComponentModel;



using MiriVio;
using WSBUtility;
using WSBScan;
using WSBGlobal;
using WSBSystem;

using WCSQLDB;




namespace WSAUtilityUI
{
    public class LabelIDConverter : IValueConverter
    {
        /// <summary>
        /// Only the POBOX and ADDRESS label IDs get a name, read from the system's display card.
        /// Any other ID, or a value that is not a WSField, yields an empty string, so the bound
        /// text is blank.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String strResult = "";
            if (value is WSField)
            {
                WSField wsField = value as WSField;
                if(wsField.ToValue() == (uint)WCLabelID.POBOX)
                {
                    strResult = WSSystem.GetSystem().GetDisplayCard().LabelName(WCLabelID.POBOX);
                }
                else if (wsField.ToValue() == (uint)WCLabelID.ADDRESS)
                {
                    strResult = WSSystem.GetSystem().GetDisplayCard().LabelName(WCLabelID.ADDRESS);
                }
            }
            return strResult;
            
        }

        /// <summary>
        /// Conversion runs one way only; a two-way binding on this converter would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class FontStyleConverter : IValueConverter
    {
        /// <summary>
        /// Cards still marked CC_NEW show bold; every other card, and any value that is not a
        /// WSCard, shows at normal weight.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is WSCard)
            {
                WSCard wsCard = (WSCard)value;
                if (wsCard.CardStauts == CARD_STATUS.CC_NEW)
                    return FontWeights.Bold;
                else
                    return FontWeights.Normal;

            }
            else
                return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    internal class WSCardSort : System.Collections.IComparer
    {
        private ListSortDirection m_direction;

        public WSCardSort(ListSortDirection direction)
        {
            m_direction = direction;
        }
        public int Compare(object x, object y)
        {
            if (!(x is WSCard || y as WSCard != null))
            {

                throw new ArgumentException("SortCreatures can only sort WSCard objects.");
            }

            // Descending order negates CompareTo, so a result of 1 for x after y becomes -1 and x
            // sorts first.
            if (m_direction == ListSortDirection.Ascending)
                return ((WSCard)x).CompareTo((WSCard)y);

            else
                return -1 * ((WSCard)x).CompareTo((WSCard)y);
        }

    }
}
