/*
 * Edits one address part of a card field, chosen by a display-name string given to SetCurrentBin,
 * with a label naming that part. SetCurrentField compares the stored name with the display card's
 * street, country, city, state and zip names and loads the matching part of the field's bin info.
 * On_TextChanged raises TextChanged2 and then writes the text back into the same part, so
 * SetCurrentBin must be called before SetCurrentField. IME composition events detach the text
 * handler while a composition is open. Global font and clear-data events are subscribed on load
 * and removed on unload, and focus shows or hides a cropped card-image preview.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

using WSBUtility;
using MiriVio;
using WSBSystem;
using System.Windows.Threading;
using System.Windows.Documents;

namespace WSAEdit
{
    /// <summary>
    /// Interaction logic for WEditUintControl_Bin.xaml
    /// </summary>
    public partial class WEditUintControl_Bin : Grid
    {
        #region 输入法事件
        /// <summary>
        /// The field whose bin info is edited. While it is null, On_TextChanged only raises
        /// TextChanged2 and SetCanvasTip leaves the preview alone.
        /// </summary>
        private WSField m_wsf = null;
        /// <summary>
        /// Display name of the address part being edited, matched by string equality against the
        /// AddrName results. A value equal to none of the five names loads nothing and writes
        /// nothing.
        /// </summary>
        private string m_strCurrent_FieldBin = null;

        #region 输入法事件

        /* Function Description:
        *      IME事件handler,
        *      当OUT诗，若原状态不为Start则执行textchange事件，不然跳过
        */
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Committed composition text reattaches On_TextChanged through the setter. The call is
            // a no-op when no composition was open.
            ImeFlag = false;
        }

        /* Function Description:
         *      IME事件handler,
         *      当Start时，设定textchange交由start-out处理
         */
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            // Detaches On_TextChanged for the length of the composition, so intermediate text
            // neither reaches the bin info nor raises TextChanged2.
            ImeFlag = true;
        }

        /* Function Description:
         *      IME事件handler,
         *      当update时将会把事件添加
         */
        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            //set Ime flag to false when aCompositionText is empty under Composing 
            if (e.TextComposition.CompositionText.Length == 0) ImeFlag = false;
        }

        /// <summary>
        /// Starts false, the no-composition state.
        /// </summary>
        private bool _imeFlag = false;

        /* Function Description:
         *      过滤此时的text change 事件，确定此时是否为input 输入法，若在输入法阶段则跳过 ， 完成后再执行。
         */
        private bool ImeFlag
        {
            get
            {
                return _imeFlag;
            }
            set
            {
                // The early return keeps each add matched by a remove. A second false would
                // otherwise attach the handler twice, and every edit would be written and
                // forwarded twice.
                if (_imeFlag == value) return;

                if (value == true)
                {
                    this.theText.TextChanged -= new TextChangedEventHandler(this.On_TextChanged);
                }
                else
                {
                    this.theText.TextChanged += new TextChangedEventHandler(this.On_TextChanged);
                }

                _imeFlag = value;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Interaction logic for WEditUintControl_Bin.xaml
        /// </summary>
        public WEditUintControl_Bin()
        {
            this.InitializeComponent();
        }

        /* Function Description:
         *      初始化，加载数据源
         */
        private void WEditUintControl_Bin_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange +=
                    new xEvent.EvenPassEditPanel(this.OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += WEditUintControl_Bin_OnMsgPassClearData;
            }
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    int iSetting = (int)WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                    // The project font size, cast to int, is applied only when it differs. For
                    // example, a setting of 16 with the box at 12 calls SetFontSize(16), which
                    // also hides the preview and resets the first grid column.
                    if (this.theText.FontSize != iSetting)
                    {
                        SetFontSize(iSetting);
                    }
                }
            }
           

            /*----代码说明：添加对应该控件的IME输入法函数处理--*/
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputHandler(this.theText, OnPreviewTextInput);
            // The three IME handlers are bound to theText only: start sets ImeFlag, while commit
            // or an emptied composition clears it.
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputStartHandler(this.theText, OnPreviewTextInputStart);
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputUpdateHandler(this.theText, OnPreviewTextInputUpdate);
        }

        /* Function Description:
         *      卸载
         */
        private void WEditUintControl_Bin_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Undoes the Loaded subscriptions, so the global event source stops calling this
            // control after it is unloaded.
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -=
                    this.OnTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= WEditUintControl_Bin_OnMsgPassClearData;
            }
            m_wsf = null;
            // Both the field and the selected part are cleared, so SetCurrentBin and
            // SetCurrentField must both be called again after the control reloads.
            m_strCurrent_FieldBin = null;
        }

        public void SetCurrentGroup(SHARE_GROUP shareGroup)
        {
            m_CurrentShareGroup = shareGroup;
        }

        /// <summary>
        /// Only records the name. The text box and label change on the next SetCurrentField.
        /// </summary>
        public void SetCurrentBin(string strCurrentBin)
        {
            m_strCurrent_FieldBin = strCurrentBin;
        }
        private void WEditUintControl_Bin_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            // Only the field is dropped. The part name is kept, so a later SetCurrentField reloads
            // the same part.
            m_wsf = null;
        }

        /* Function Description:
         *      设置当前field,在此更新ui显示
         */
        public void SetCurrentField(ref WSField wsf, System.Windows.FlowDirection aFlowDirection = System.Windows.FlowDirection.LeftToRight)
        {
            //这里强制统一为从左往右的文字，其他地方如果需要调整再改回来吧，这里令v卡乱码的问题的。
            aFlowDirection = System.Windows.FlowDirection.LeftToRight;
            this.theText.IsUndoEnabled = false;//用于解决分类时按Ctrl+Z无法重载前一张名片的问题
            // The field is stored before any text is assigned. TextChanged raised by the
            // assignments below then writes the loaded value back into this field's bin info.
            m_wsf = wsf;
            if (m_wsf != null)
            {
                // The label first shows the field's category name, and a matching address part
                // below replaces it with that part's name.
                this.theLabel.Content = WSSystem.GetSystem().GetDisplayCard().CateName(m_wsf.GetCateID()).ToString();

                // Applied only when a field is present. The value is always left to right, because
                // the parameter is overwritten above.
                theText.FlowDirection = aFlowDirection;

                // Each branch looks up the display name again and compares strings. For example,
                // with the bin set to the city name, theText gets GetBinInfo().city and the label
                // becomes the city name. If no branch matches, theText keeps its previous
                // contents.
                if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STREET).ToString())
                {
                    this.theText.Text = m_wsf.GetBinInfo().Street.ToString();
                    this.theLabel.Content = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STREET).ToString();
                }
                else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString())
                {
                    this.theText.Text = m_wsf.GetBinInfo().country;
                    this.theLabel.Content = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString();
                }
                else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_CITY).ToString())
                {
                    this.theText.Text = m_wsf.GetBinInfo().city.ToString();
                    this.theLabel.Content = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_CITY).ToString();
                }
                else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STATE).ToString())
                {
                    this.theText.Text = m_wsf.GetBinInfo().state.ToString();

                    this.theLabel.Content = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STATE).ToString();
                }
                else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_ZIP).ToString())
                {
                    this.theText.Text = m_wsf.GetBinInfo().zip.ToString();

                    this.theLabel.Content = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_ZIP).ToString();
                }
            }
            else
            {
                // The reset still raises TextChanged2 for listeners, but nothing is written
                // because m_wsf is null.
                this.theText.Text = "";
            }
            // Turning undo off above cleared the undo stack, so the history starts at the loaded
            // value.
            this.theText.IsUndoEnabled = true;//for ctrtl+z
        }

        /* Function Description:
         *      输入过程中，更新名片内容
         */
        public event TextChangedEventHandler TextChanged2;
        /// <summary>
        /// Subscribers to TextChanged2 are notified first, on every change that reaches this
        /// handler. This happens even with no field bound and before the write, so a later failure
        /// does not stop the notification.
        /// </summary>
        private void On_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextChanged2 != null)
            {
                TextChanged2(sender, e);
            }
            try
            {
                if (m_wsf != null)
                {
                    // Uses the same name comparison as SetCurrentField to pick the part, so a
                    // given bin name loads from and saves to the same property.
                    if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STREET).ToString())
                    {
                        m_wsf.GetBinInfo().Street = this.theText.Text;
                    }
                    else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString())
                    {
                        m_wsf.GetBinInfo().country = this.theText.Text;
                    }
                    else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_CITY).ToString())
                    {
                        m_wsf.GetBinInfo().city = this.theText.Text;
                    }
                    else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STATE).ToString())
                    {
                        m_wsf.GetBinInfo().state = this.theText.Text;
                    }
                    else if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_ZIP).ToString())
                    {
                        m_wsf.GetBinInfo().zip = this.theText.Text;
                    }

                    // Runs after the write and only while IsUpdateDataFinish is true. An unmatched
                    // bin name writes nothing but still raises the modify flag.
                    if (xGrobal.GetGlobal().IsUpdateDataFinish) xGrobal.GetGlobal().EnableTextModify(true);
                }
            }
            catch (Exception xe)
            {
                // Failures are only printed to the console; the edit stays in the text box.
                Console.Write(xe.Message);
            }
            finally
            {
            }
        }
        /* Function Description:
         *      按下edit text LostFocus更新CanvasTip
         */
        private void theText_LostFocus(object sender, System.EventArgs e)
        {
            // Hides the global preview canvas that SetCanvasTip fills on focus.
            xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = System.Windows.Visibility.Hidden;
        }


        /* Function Description:
         *      按下edit text GotFocus更新CanvasTip
         */
        private void theText_GotFocus(object sender, System.EventArgs e)
        {
            SetCanvasTip();
        }

        private SHARE_GROUP m_CurrentShareGroup;

        /// <summary>
        /// Returns -1 when the side has no source image, its preview is off, or the side is neither
        /// front nor back. In every other case it returns 0, including when there is no field, bin
        /// info or rectangle. The rectangle is not checked against the image size before cropping;
        /// if the crop constructor throws, the exception is logged and the full side image stays in
        /// ImageTip.
        /// </summary>
        private int SetCanvasTip()
        {
            WSRect rect;
            if (m_wsf != null)
            {
                if (m_wsf.GetBinInfo() != null)
                {
                    rect = m_wsf.GetBinInfo().Rectangle;
                    if (rect != null)
                    {
                        WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToImageofEdit(this,
                                xGrobal.wParamMem.SetImageSide,
                                m_wsf.GetBinInfo().Side);

                        if (m_wsf.GetBinInfo().Side == CARDSIDE.CS_FRONT)
                        {
                            if (xGrobalCanvasTip.GetxGrobalCanvasTip().GetSourceImageFront() != null)
                            {
                                xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source =
                                    xGrobalCanvasTip.GetxGrobalCanvasTip().GetSourceImageFront();

                                // ImageTip already holds the full side image at this return.
                                if (!xGrobalCanvasTip.GetxGrobalCanvasTip().IsShowFront) return -1;
                            }
                            else return -1;
                        }
                        else if (m_wsf.GetBinInfo().Side == CARDSIDE.CS_BACK)
                        {
                            if (xGrobalCanvasTip.GetxGrobalCanvasTip().GetSourceImageBack() != null)
                            {
                                xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source =
                                    xGrobalCanvasTip.GetxGrobalCanvasTip().GetSourceImageBack();

                                if (!xGrobalCanvasTip.GetxGrobalCanvasTip().IsShowBack) return -1;
                            }
                            else return -1;
                        }
                        else return -1;
                        int ileft = m_wsf.GetBinInfo().Rectangle.left;
                        int itop = m_wsf.GetBinInfo().Rectangle.top;
                        int iWidth = m_wsf.GetBinInfo().Rectangle.right - m_wsf.GetBinInfo().Rectangle.left;
                        // For example, left 30, top 100, right 330 and bottom 140 give
                        // Int32Rect(30, 100, 300, 40).
                        int iHeight = m_wsf.GetBinInfo().Rectangle.bottom - m_wsf.GetBinInfo().Rectangle.top;

                        CroppedBitmap cbit = null;

                        // Only a TransformedBitmap source is cropped. Any other type keeps the
                        // full image, and no focus notification is queued.
                        if (xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source.GetType() == typeof(TransformedBitmap))
                        {
                            try
                            {
                                cbit = new CroppedBitmap((TransformedBitmap)xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source, new System.Windows.Int32Rect(ileft,
                                                                        itop,
                                                                        iWidth,
                                                                        iHeight));
                            }
                            catch (Exception xe)
                            {
                                WSSystem.GetSystem().WriteLog("WEdit.log",
                                    LOG_LEVEL.WARNING, "GetxGrobalCanvasTip() 249: " + xe.Message);
                            }
                        }

                        if (cbit != null)
                        {
                            // Wraps the crop in a TransformedBitmap without a transform, so
                            // ImageTip.Source keeps that type.
                            TransformedBitmap _tbimg = new TransformedBitmap();
                            _tbimg.BeginInit();
                            _tbimg.Source = cbit;
                            _tbimg.EndInit();

                            xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source = _tbimg;
                            // The preview width follows the crop's pixel width.
                            xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width = _tbimg.PixelWidth;

                            // Re-reads the show flag of the field's side and passes the result
                            // along with the focus notification.
                            bool bToShow = false;

                            if (m_wsf.GetBinInfo().Side == CARDSIDE.CS_FRONT
                                && xGrobalCanvasTip.GetxGrobalCanvasTip().IsShowFront)
                            {
                                bToShow = true;
                            }
                            else if (m_wsf.GetBinInfo().Side == CARDSIDE.CS_BACK
                                && xGrobalCanvasTip.GetxGrobalCanvasTip().IsShowBack)
                            {
                                bToShow = true;
                            }
                            if (theText.IsVisible)
                            {
                                // The notification is queued at Loaded priority, so it runs after
                                // this method returns, and only if theText was visible when
                                // queued.
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                                    new Action(() =>
                                    {
                                        xGrobal.GetGlobal().GetEvent().NotifyUintTextFocusEvent(theText, bToShow);
                                    }));
                            }
                        }
                        return 0;
                    }
                }
            }
            return 0;
        }

        #region command functions about input IME changes
        //使vc screen 控件支持delete命令
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only when theText exists, holds a non-empty selection and the
            // global state is not read-only; in any other case CanExecute stays false.
            if (this.theText != null)
            {
                if (this.theText.SelectionLength > 0)//选中了信息
                {
                    if (!xGrobal.GetGlobal().IsReadOnly)
                        e.CanExecute = true;
                }
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Executes Delete on the element with keyboard focus, which is not necessarily
            // theText.
            EditingCommands.Delete.Execute(null, Keyboard.FocusedElement);
        }
        #endregion

        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            // The new size comes in wParam and is applied through SetFontSize, which resizes the
            // text box and the label together.
            int iFontSize = (int)e.wParam;

            SetFontSize(iFontSize);
        }

        private void SetFontSize(int iFontSize)
        {
            // Each font change hides the preview. It returns only when the next focus runs
            // SetCanvasTip.
            xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Hidden;
            theText.FontSize = iFontSize;
            theLabel.FontSize = iFontSize;
            // The first column of Grid_DataFrame is reset to the global GL_LeftFieldCate width on
            // each call, so its width follows that global value rather than the new font size.
            Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
        }


    }
}
