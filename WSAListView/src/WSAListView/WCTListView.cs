/*
 * Exposes the list's protected multi-select call so code can select a whole set of items.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;

using WSBSystem;
using MiriVio;
using WSBUtility;


namespace WSAListView
{
  public class WCTListView : ListView
  {
    public bool IsGetFocus
    {
      get { return IsKeyboardFocusWithin; }
    }

    #region Select Items
    public void SelectItems(IEnumerable items)
    {
      this.SetSelectedItems(items);
    }
    #endregion
  }
}
