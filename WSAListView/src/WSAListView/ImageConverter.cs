/*
 * Provides one-way WPF value converters for a card list, plus a small string collector.
 * ImageConverter picks a single- or double-sided icon from a WSCard's side type, and
 * BackgroundConverter colours a card by its position in the shared sorted card collection.
 * CategoryIDConverter turns a category field into the names of its categories. The last two read
 * shared state through WSSystem.GetSystem().GetGlobalObj().CardCollection, and every ConvertBack
 * throws NotSupportedException. StringVector gathers strings and joins them into one text with a
 * line break after each.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using MiriVio;
using WSBSystem;


namespace WSAListView
{
    /// <summary>
    /// WSCard 名片單雙面使用的 Converter
    /// </summary>
    public class ImageConverter : System.Windows.Data.IValueConverter
    {
        internal System.Windows.Media.Imaging.BitmapImage doGetImageSourceFromResource(string psAssemblyName, string psResourceName)
        {
            System.Uri loUri = new System.Uri("pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, System.UriKind.RelativeOrAbsolute);
            System.Windows.Media.Imaging.BitmapImage loBitImg = new System.Windows.Media.Imaging.BitmapImage(loUri);

            return loBitImg;
        }
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Media.Imaging.BitmapImage loBitImg = null;
            // Null or any value that is not a WSCard skips all work and yields null, so no icon is
            // shown.
            if (value is MiriVio.WSCard)
            {
                MiriVio.WSCard loWSCard = (MiriVio.WSCard)value;
                try
                {
                    if (loWSCard.CardSideType == MiriVio.CARD_SIDE_TYPE.CST_DOUBLE)
                    {
                        loBitImg = doGetImageSourceFromResource("WSAListView", "images/名片單雙面標示icon_雙.png");
                    }
                    else if(loWSCard.CardSideType == MiriVio.CARD_SIDE_TYPE.CST_SINGLE)
                    {
                        loBitImg = doGetImageSourceFromResource("WSAListView", "images/名片單雙面標示icon_單.png");
                    }
                    else
                    {
                        // Side types other than single and double get no icon.
                        loBitImg = null;
                    }
                }
                catch (System.Exception loEx)
                {
                    // On failure the error message is logged and loBitImg stays null, so the
                    // binding shows no image instead of throwing.
                    WSSystem.GetSystem().WriteLog("WSAListView", WSBUtility.LOG_LEVEL.ERROR, loEx.Message);
                }
            }
            return loBitImg;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings using this converter must be one-way, since converting back always throws.
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// 搜尋結果背景色 Converter
    /// </summary>
    public class BackgroundConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Black is the fallback whenever any check below fails.
            System.Windows.Media.Brush loRetBrush = System.Windows.Media.Brushes.Black;
            if (value is MiriVio.WSCard)
            {
                MiriVio.WSCard loCard = value as MiriVio.WSCard;
                // Colouring only applies while the collection reports duplicate comparison as on;
                // otherwise every card stays black.
                if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetGlobalObj().CardCollection.GetDuplicatedCompare())
                {
                    int loIndex = 0;
                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection != null &&
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection.Count > 0)
                    {
                        if (WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection != null)
                        {
                            // A linear search by CardID turns the card's position in the sorted
                            // list into a brush index. For example, the third card gives index 2
                            // and BrushCollection[2]. If the sorted list is null, the index stays
                            // 0.
                            foreach (WSCard loCa in WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection)
                            {
                                if (loCa.CardID == loCard.CardID)
                                {
                                    break;
                                }
                                loIndex++;
                            }
                        }
                        // A card missing from the sorted list ends with the index equal to that
                        // list's count. For example, with 5 sorted cards and 3 brushes the index
                        // is 5, so the card stays black.
                        if (loIndex < WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection.Count)
                        {
                            loRetBrush = WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection[loIndex];
                        }
                    }
                }
            }
            return loRetBrush;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// 搜尋列表客戶類別 Converter
    /// </summary>
    public class CategoryIDConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string lsRet = "";
            if (value is MiriVio.WSCateField)
            {
                MiriVio.WSCateField loWSCateField = value as MiriVio.WSCateField;
                if (loWSCateField != null)
                {
                    // The field is written to its database string and split back into an array of
                    // category IDs.
                    string[] lsArrCateID = MiriVio.WSCateField.UnFormatDBString(loWSCateField.ToDBString());
                    if (lsArrCateID != null)
                    {
                        foreach (string lsCateID in lsArrCateID)
                        {
                            // Each ID is matched against the local category list; IDs with no
                            // match add nothing.
                            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.vLocalCategory != null)
                            {
                                foreach (WCSQLDB.Category loCate in WSSystem.GetSystem().GetGlobalObj().CardCollection.vLocalCategory)
                                {
                                    if (loCate.CategoryID == lsCateID)
                                    {
                                        // Names are joined with ";" only between entries. For
                                        // example, IDs matching "X" then "Y" give "X;Y".
                                        if (!string.IsNullOrEmpty(lsRet))
                                        {
                                            lsRet += ";";
                                        }
                                        lsRet += loCate.CategoryName;
                                        // Only the first category with a matching ID is used.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Non-category values, null arrays or no matches all return an empty string.
            return lsRet;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// 存放字串的vector
    /// </summary>
    public class StringVector
    {
        /// <summary>
        /// Holds the entries in insertion order, and duplicates are kept.
        /// </summary>
        private List<string> m_Vstring;

        public StringVector()
        {
            m_Vstring = new List<string>();
        }

        /// <summary>
        /// add
        /// </summary>
        public void Add(string szKey)
        {
            m_Vstring.Add(szKey);
        }

        /// <summary>
        /// 清空所有項目
        /// </summary>
        public void Clear()
        {
            m_Vstring.Clear();
        }

        /// <summary>
        /// 轉換成字串
        /// </summary>
        /// <returns>
        /// 回傳 每個字串一行 的字串( ex. aa\r\nbbb\r\nccc\r\n )
        /// </returns>
        public override string ToString()
        {
            string szRet = "";
            foreach (string szStr in m_Vstring)
            {
                // Every entry, the last one included, is followed by "\r\n". An empty vector
                // returns "".
                szRet = szRet + szStr + "\r\n";
            }
            return szRet;
        }
    }
}
