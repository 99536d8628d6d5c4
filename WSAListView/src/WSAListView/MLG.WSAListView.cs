/*
 * Looks up localized interface text: a key name becomes a numeric ID, which is resolved from a
 * fixed string table, or empty text when there is no system.
 */
using System;
using System.Windows;

using WSBUtility;
using WSBSystem;

namespace WSAListView
{
    public class MLG_WSALISTVIEW
    {

		public enum strID
		{
			PP_LISTVIEW_LABELID_COL = 1,
			PP_SELECT_NUMBER = 2
		};
		public static strID GetIDByString(string oneStr)
		{
			try
			{
				return (strID)Enum.Parse(typeof(strID), oneStr);
			}
			catch
			{
				// Unknown names give ID 0, which matches no listed entry.
				return default(strID);
			}
		}

		public string this[string strKey]
        {
			get
			{
				strID ID = GetIDByString(strKey);
				if (WSSystem.GetSystem() != null)
					return WSSystem.GetSystem().GetUIString("WSALISTVIEW.MLG", (int)ID);
				else
					return "";
			}
		}

	}
}
