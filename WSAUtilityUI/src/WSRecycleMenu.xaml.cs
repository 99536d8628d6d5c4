/*
 * Builds a context menu with captions from WSAUTILITYUI.mlg and three items wired to the standard
 * routed commands SelectAll, Delete and Undo. It also offers a handler that restores the selected
 * cards from the trash through the database.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data.Common;
using MiriVio;
using System.Windows.Automation;
using WCSQLDB;
using WSBSystem;
using WSBGlobal;
using WSBUtility;


namespace WSAUtilityUI
{
    public class WSRecycleMenu : ContextMenu
    {
        /// <summary>
        /// The items carry only routed commands, so what they do depends on the command bindings
        /// along the target's route. With no system, the menu stays empty.
        /// </summary>
        public WSRecycleMenu()
        {
            if (WSSystem.GetSystem() != null)
            {
                MenuItem menuitem = new MenuItem();
                menuitem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 85);
                menuitem.Command = ApplicationCommands.SelectAll;
                this.Items.Add(menuitem);


                MenuItem RemoveItem = new MenuItem();
                RemoveItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 16);
                RemoveItem.Command = ApplicationCommands.Delete;
                this.Items.Add(RemoveItem);

                MenuItem RestoreItem = new MenuItem();
                RestoreItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 55);
                RestoreItem.Command = ApplicationCommands.Undo;
                this.Items.Add(RestoreItem);
            }
        }

        /// <summary>
        /// Each selected card is restored on its own, and it is removed from CardCollection only if
        /// its restore succeeds. Failed cards are left in place without a message, and the category
        /// counts are refreshed once, after the loop.
        /// </summary>
        public void RestoreItem_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem().GetDB() != null)
            {
                List<WSCard> cardlist = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);//Trash_Category中所有被Check的卡片
                Guid guidDBID = WSSystem.GetSystem().GetCurrProject().DBID;
                foreach (WSCard card in cardlist)
                {
                    WSResult res = WSSystem.GetSystem().GetDB().RestoreCard(guidDBID, card);
                    if (res.Success)
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete(card);//CardCollection中刪除掉這些卡片
                }
                //更新所有Category的計數
                WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(sender, e);
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WSRecycleMenu", LOG_LEVEL.DEBUG, "GETDB() null");
            }
        }
    }
}
