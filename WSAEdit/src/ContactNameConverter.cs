/*
 * Converts a WSCard to the text shown as its name: the card's Tag, or a localized placeholder when
 * the Tag is blank.
 */
using System;
using System.Windows.Data;
using MiriVio;
using System.Globalization;

namespace WSAEdit
{
    /// <summary>
    /// 联系人名称值转换
    /// </summary>
    public class ContactNameConverter : IValueConverter
    {
        /// <summary>
        /// 多语言信息
        /// </summary>
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();
        public MLG_WEDIT Text
        {
            get
            {
                return m_Mlg;
            }
        }
        /// <summary>
        /// One-way only: any value that is not a WSCard, including null, yields an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strTempName = "";
            if (value is WSCard)
            {
                WSCard objCard = value as WSCard;

                // A Tag made only of spaces counts as blank, so "   " shows the IDE_EMPTYTAG text
                // instead.
                if (!String.IsNullOrEmpty(objCard.Tag) && !String.IsNullOrWhiteSpace(objCard.Tag))
                    strTempName = objCard.Tag;
                else
                    strTempName = Text["IDE_EMPTYTAG"];
            }
            return strTempName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter must not write
            // back to the source.
            throw new NotImplementedException();
        }
    }
}
