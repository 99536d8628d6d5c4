/*
 * Builds the right-click menu for cards. The constructor adds items in a fixed order, sets each
 * item's enabled state from flags on the global CardCollection, the current project's database and
 * the current card, and attaches a Click handler or a WPF ApplicationCommand to each item. Most
 * handlers make a single Run call on WSSystem.GetSystem().GetCommand(), so the menu keeps no card
 * state of its own. The flags are read once, during construction, so the menu should be built
 * while the selection it describes is current; its items are not refreshed afterwards. When
 * WSSystem.GetSystem() returns null, the menu ends up with no items.
 */
using System.Windows.Controls;

using MiriVio;

using WSBSystem;

namespace WSAUtilityUI
{
    public class WSContextMenu : ContextMenu
    {
        /// <summary>
        /// m_bShowDuplicatedResult affects only the category item: when it is true,
        /// SetCategoryMenuItem is disabled even if IsSetCategory allows it. Every header is fetched
        /// with GetUIString from WSAUTILITYUI.mlg by numeric id, so the visible text depends on the
        /// loaded language table.
        /// </summary>
        public WSContextMenu(bool m_bShowDuplicatedResult = false)
        {
            // This is the only null check in the constructor. The objects reached through it
            // (GetGlobalObj, CardCollection, GetCurrProject, GetDB, GetProduct) are dereferenced
            // without further checks.
            if (WSSystem.GetSystem() != null)
            {
                System.Windows.Controls.MenuItem exportItem = new System.Windows.Controls.MenuItem();
                exportItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 14);
                exportItem.Click += ExportItem_Click;
                exportItem.Name = "ExportMenuItem";
                // The flag checks in this constructor only turn items off. An item whose flag
                // allows it keeps WPF's default enabled state.
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsExportCard == false) exportItem.IsEnabled = false;
                Items.Add(exportItem);

                System.Windows.Controls.MenuItem previewItem = new System.Windows.Controls.MenuItem();
                previewItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 158);
                previewItem.Click += PrintPreviewItem_Click;
                previewItem.Name = "PreviewMenuItem";
                Items.Add(previewItem);

                System.Windows.Controls.MenuItem editItem = new System.Windows.Controls.MenuItem();
                editItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 15);
                editItem.Click += EditItem_Click;
                editItem.Name = "EditMenuItem";
                Items.Add(editItem);

                Items.Add(new System.Windows.Controls.Separator());

                System.Windows.Controls.MenuItem CutItem = new System.Windows.Controls.MenuItem();
                CutItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 82);
                // Cut, Copy, Paste, Select All and Delete have no Click handlers. They raise WPF
                // ApplicationCommands, which route to the element that handles them, and WPF can
                // also grey them out through that element's CanExecute.
                CutItem.Command = System.Windows.Input.ApplicationCommands.Cut;
                CutItem.Name = "CutMenuItem";
                Items.Add(CutItem);

                System.Windows.Controls.MenuItem CopyItem = new System.Windows.Controls.MenuItem();
                CopyItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 83);
                CopyItem.Command = System.Windows.Input.ApplicationCommands.Copy;
                CopyItem.Name = "CopyMenuItem";
                Items.Add(CopyItem);


                System.Windows.Controls.MenuItem PasteItem = new System.Windows.Controls.MenuItem();
                // Unlike its neighbours, the paste header id comes from a WCSAUTILITYUI enum
                // member cast to int rather than from a literal number.
                PasteItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", (int)WCSAUTILITYUI.WSCTRIGHTMENUIITEM_PASTE);
                PasteItem.Command = System.Windows.Input.ApplicationCommands.Paste;
                PasteItem.Name = "PasteMenuItem";
                Items.Add(PasteItem);

                System.Windows.Controls.MenuItem AllSelectItem = new System.Windows.Controls.MenuItem();
                AllSelectItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 85);
                AllSelectItem.Command = System.Windows.Input.ApplicationCommands.SelectAll;
                Items.Add(AllSelectItem);

                System.Windows.Controls.MenuItem deleteItem = new System.Windows.Controls.MenuItem();
                deleteItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 16);
                deleteItem.Command = System.Windows.Input.ApplicationCommands.Delete;
                deleteItem.Name = "DeleteMenuItem";
                Items.Add(deleteItem);

                System.Windows.Controls.MenuItem tagitem = new System.Windows.Controls.MenuItem();
                tagitem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 17);
                // The tag item runs RunMakeEdit through TagEditStatusItem_Click and is available
                // only while IsMakeEdit is true.
                tagitem.Click += TagEditStatusItem_Click;
                tagitem.Name = "TagEditMenuItem";
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsMakeEdit == false) tagitem.IsEnabled = false;
                Items.Add(tagitem);

                Items.Add(new System.Windows.Controls.Separator());

                //Right click menu item
                System.Windows.Controls.MenuItem CategoryItem = new System.Windows.Controls.MenuItem();
                CategoryItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 19);
                CategoryItem.Click += SetCategoryItem_Click;
                CategoryItem.Name = "SetCategoryMenuItem";
                // Either condition disables the item: IsSetCategory being false, or
                // m_bShowDuplicatedResult being true.
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSetCategory == false | m_bShowDuplicatedResult == true) CategoryItem.IsEnabled = false;
                Items.Add(CategoryItem);

                System.Windows.Controls.MenuItem MergeItem = new System.Windows.Controls.MenuItem();
                MergeItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 20);
                MergeItem.Click += MergeItem_Click;
                MergeItem.Name = "MergerMenuItem";
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsMergeCard == false) MergeItem.IsEnabled = false;
                Items.Add(MergeItem);

                System.Windows.Controls.MenuItem SeparateItem = new System.Windows.Controls.MenuItem();
                SeparateItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 21);
                SeparateItem.Click += SeparateItem_Click;
                SeparateItem.Name = "SeparateMenuItem";
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSeparateCard == false) SeparateItem.IsEnabled = false;
                Items.Add(SeparateItem);

                Items.Add(new System.Windows.Controls.Separator());

                System.Windows.Controls.MenuItem SendItem = new System.Windows.Controls.MenuItem();
                SendItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 22);
                SendItem.Click += SendMailItem_Click;
                // The send item is wired to SendMailItem_Click, which sends mailto for the
                // UIDR_Selected range. It is gated by IsSendMailToCCCBCC.
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSendMailToCCCBCC == false)
                {
                    SendItem.IsEnabled = false;
                }
                Items.Add(SendItem);

                System.Windows.Controls.MenuItem MapItem = new System.Windows.Controls.MenuItem();
                MapItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 28);
                MapItem.Click += MapItem_Click;

                // The map item needs at most one selected card and IsGoogleAddress true. For
                // example, two selected cards disable it, while one card (or zero, since 0 is not
                // > 1) leaves it enabled when the flag is true. GetSelectCards(false) is called
                // once per menu build just to read Count.
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false).Count > 1 ||
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.IsGoogleAddress == false)
                    MapItem.IsEnabled = false;
                Items.Add(MapItem);

                System.Windows.Controls.MenuItem PathPalnItem = new System.Windows.Controls.MenuItem();
                PathPalnItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 146);
                // The path-plan item and the four search sub-items assign their flag straight to
                // IsEnabled. The effect is the same as the "if false, disable" pattern used above.
                PathPalnItem.IsEnabled = WSSystem.GetSystem().GetGlobalObj().CardCollection.IsPathPlan;
                PathPalnItem.Click += PathPalnItem_Click;
                Items.Add(PathPalnItem);

                System.Windows.Controls.MenuItem SkypeItem = new System.Windows.Controls.MenuItem();
                SkypeItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 166);
                SkypeItem.Click += SkypeItem_Click;
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSkypeable == false) SkypeItem.IsEnabled = false;
                Items.Add(SkypeItem);

                System.Windows.Controls.MenuItem WebItem = new System.Windows.Controls.MenuItem();
                WebItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 27);
                WebItem.Click += WebItem_Click;
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.IsOpenWeb == false) WebItem.IsEnabled = false;
                Items.Add(WebItem);

                System.Windows.Controls.MenuItem SearchItem = new System.Windows.Controls.MenuItem();
                // SearchItem has no Click handler. It only serves as the parent of the four search
                // sub-items, and each sub-item passes a different SN_TYPE to
                // RunSearchSocialNetwork.
                SearchItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 137);

                //FB
                System.Windows.Controls.MenuItem FbItem = new System.Windows.Controls.MenuItem();
                FbItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 138);
                FbItem.IsEnabled = WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSocialNetWork;
                FbItem.Click += FindFBItem_Click;

                //twitter
                System.Windows.Controls.MenuItem TwItem = new System.Windows.Controls.MenuItem();
                TwItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 139);
                TwItem.IsEnabled = WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSocialNetWork;
                TwItem.Click += FindTwitterItem_Click;

                //linkedin
                System.Windows.Controls.MenuItem LkInItem = new System.Windows.Controls.MenuItem();
                LkInItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 140);
                LkInItem.IsEnabled = WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSocialNetWork;
                LkInItem.Click += FindLinkedInItem_Click;

                //SinaWeibo
                System.Windows.Controls.MenuItem SWeiboItem = new System.Windows.Controls.MenuItem();
                SWeiboItem.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 179);
                SWeiboItem.IsEnabled = WSSystem.GetSystem().GetGlobalObj().CardCollection.IsSocialNetWork;
                SWeiboItem.Click += FindSWeiboItem_Click;

                // Only the submenu order depends on the UI language. With CHINESE_SC, SWeiboItem
                // comes first; otherwise the order is FbItem, LkInItem, TwItem, SWeiboItem. The
                // same four items are added in both cases.
                if (WSSystem.GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                {
                    SearchItem.Items.Add(SWeiboItem);
                    SearchItem.Items.Add(FbItem);
                    SearchItem.Items.Add(LkInItem);
                    SearchItem.Items.Add(TwItem);
                }
                else
                {
                    SearchItem.Items.Add(FbItem);
                    SearchItem.Items.Add(LkInItem);
                    SearchItem.Items.Add(TwItem);
                    SearchItem.Items.Add(SWeiboItem);
                }

                Items.Add(SearchItem);

                // The read-only check runs after all flag-based enabling, so it overrides those
                // flags. For example, IsMergeCard being true on a read-only database still leaves
                // MergeItem disabled. Export, preview, edit, copy, select all, tag, send, map,
                // path plan, Skype, web and search keep the states set above.
                System.Guid m_dbid = WSSystem.GetSystem().GetCurrProject().DBID;

                // The result of GetDB(m_dbid) is used without a null check, so the current
                // project's DBID must resolve to a database entry.
                if (WSSystem.GetSystem().GetDB().GetDB(m_dbid).bReadOnly == true)
                {
                    deleteItem.IsEnabled = false;
                    CutItem.IsEnabled = false;
                    PasteItem.IsEnabled = false;

                    deleteItem.IsEnabled = false;

                    CategoryItem.IsEnabled = false;
                    MergeItem.IsEnabled = false;
                    SeparateItem.IsEnabled = false;
                }

                WSCard currentCard = null;
                // With no current card, the search submenu stays enabled. With a card, it is
                // disabled only when IsEnableSocialNetwork returns false. Disabling the parent
                // blocks every sub-item, whatever its IsSocialNetWork flag says.
                currentCard = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                if (currentCard != null)
                {
                    if (!IsEnableSocialNetwork(currentCard))
                    {
                        SearchItem.IsEnabled = false;
                    }
                }
            }

        }
        /// <summary>
        /// A parameterless delegate, so that MultiPathPaln can be passed to Dispatcher.Invoke.
        /// </summary>
        private delegate void MultiPathDelegate();
        /// <summary>
        /// Shows MultiPathWizard modally, owned by the window that Window.GetWindow finds for this
        /// menu. ShowDialog does not return until the wizard is closed.
        /// </summary>
        private void MultiPathPaln()
        {
            MultiPathWizard theWizPath = new MultiPathWizard();
            theWizPath.Owner = System.Windows.Window.GetWindow(this);
            theWizPath.ShowDialog();
        }
        private void PathPalnItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Dispatcher.Invoke runs MultiPathPaln synchronously on this menu's dispatcher thread,
            // so the click handler returns only after the wizard closes.
            Dispatcher.Invoke(new MultiPathDelegate(MultiPathPaln));
        }
        /// <summary>
        /// Returns false only when the card has zero Name entries and zero EMail entries. A card
        /// with no name but one e-mail entry returns true. Neither collection is checked for null
        /// before Count is read.
        /// </summary>
        private bool IsEnableSocialNetwork(WSCard wsCard)
        {
            if (wsCard.Name.Count == 0 && wsCard.EMail.Count == 0) return false;
            else return true;
        }

        private void SkypeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSkype();
        }
        /// <summary>
        /// Print preview and Edit both call RunSwitchViewMode with EC_CURRENT_CARD_EDIT. They
        /// differ only in the target view mode: VM_PRINT_PREVIEW here, VM_DETAIL in EditItem_Click.
        /// </summary>
        private void PrintPreviewItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_PRINT_PREVIEW, EditCmd.EC_CURRENT_CARD_EDIT);
        }

        /// <summary>
        /// Passes RPT_END to RunRoutePlan; SetSartPointItem_Click below passes RPT_START.
        /// </summary>
        private void SetEndPointItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunRoutePlan(RoutePlanType.RPT_END);
        }

        private void SetSartPointItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunRoutePlan(RoutePlanType.RPT_START);
        }
        /// <summary>
        /// The search handlers pass no card, only an SN_TYPE value, to RunSearchSocialNetwork.
        /// </summary>
        private void FindSWeiboItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_SWEIBO);
        }
        private void FindLinkedInItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_LINKEDIN);
        }

        private void FindTwitterItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_TWITER);
        }

        private void FindFBItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_FACEBOOK);
        }
        private void MoveItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunChangeLabel();
        }
        ~WSContextMenu()
        {
        }

        private void MapItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunOpenGoogleAddress();
        }

        private void WebItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunOpenWeb();
        }

        /// <summary>
        /// The four mail handlers differ only in SendMailType (mailattachment, mailbcc, mailcc,
        /// mailto). All four pass UI_DataRange.UIDR_Selected.
        /// </summary>
        private void AppendItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailattachment, UI_DataRange.UIDR_Selected);
        }

        private void ConfidentialItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailbcc, UI_DataRange.UIDR_Selected);
        }

        private void CCItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailcc, UI_DataRange.UIDR_Selected);
        }

        private void ToItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailto, UI_DataRange.UIDR_Selected);
        }

        private void SeparateItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSeparateCard();
        }

        private void MergeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunMergeCard();
        }

        private void SetCategoryItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSetCategory();
        }

        private void TagUnEditStatusItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunMakeUnEdit();
        }

        /// <summary>
        /// Paired with TagUnEditStatusItem_Click above: this handler calls RunMakeEdit, that one
        /// calls RunMakeUnEdit.
        /// </summary>
        private void TagEditStatusItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunMakeEdit();
        }

        private void EditItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_DETAIL, EditCmd.EC_CURRENT_CARD_EDIT);
        }

        private void ExportItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Export also works on the UIDR_Selected range, matching the mail handlers.
            WSSystem.GetSystem().GetCommand().RunExportCard(UI_DataRange.UIDR_Selected);
        }

        private void SendMailItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Makes the same call as ToItem_Click: mailto for the UIDR_Selected range.
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailto, UI_DataRange.UIDR_Selected);
        }
    }
}
