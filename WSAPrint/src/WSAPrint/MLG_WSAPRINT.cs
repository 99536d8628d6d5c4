using System;
using WSBSystem;
using WSBGlobal;
using MiriVio;

using System.Windows.Threading;

namespace WSAPrint
{
    public class MLG_WSAPRINT
    {
        public enum strID
        {
            PP_PRINT = 1,
            PP_ZOOMIN = 2,            //000180   放大 
            PP_ZOOMOUT = 3,            //000181   缩小 
            PP_PRINT_RANGE = 4,
            PP_SELECT_ALL = 6,           //999320   (全部资料)
            PP_SELECT_CATEGORY = 7,           //999159   (当前类别)
            PP_SELECT_CARD = 8,           //999158   (当前资料)

            PP_RECENT_USE = 9,           //最近使用模板
            PP_USER_DEFINED = 10,          //用户自定义
            PP_ADDRESS_BOOK = 11,          //通讯录
            PP_LABEL = 12,          //标签 
            PP_PHONE_BOOK = 13,          //电话簿
            PP_LETTER = 14,          //信件
            PP_CARD = 15,          //卡片

            PP_NEXT = 16,            //000182   &Q 下一页 
            PP_PREVIOUS = 17,          //000183   &Z 上一页 
            PP_EXIST = 18,           //002732   存在打印对话框,不允许再打开打印对...
            PP_PRINTERROR = 19,         //002733   打印错误
            PP_NO_DEFAULT_PRINTER = 20,         //No default printer was found, or there
            PP_PRINTCANCEL = 21,           //000220   取消
        }

        /// <summary>
        /// Indexers the specified string key.
        /// </summary>
        /// <param name="strKey">The string key.</param>
        /// <returns>System.String.</returns>
        public string this[string strKey]
        {
            get
            {
                strID strId = GetIDByString(strKey);
                if (WSSystem.GetSystem() != null)
                {
                    return WSSystem.GetSystem().GetUIString("WSAPRINT.MLG", (int)strId);
                }
                else return "";
            }
        }

        /// <summary>
        /// Gets the ID by string.
        /// </summary>
        /// <param name="oneStr">The one string.</param>
        /// <returns>strID.</returns>
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                strID en = (strID)System.Enum.Parse(typeof(strID), oneStr);
                return en;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
