/*
 * Edits one card field as a single line of text, with a combo box showing the field's category.
 * SetCurrentField loads a WSField into the text box, and On_TextChanged writes each later edit
 * back through SetValue. IME composition events detach that text handler while a composition is
 * open, so text changed during the composition is not written. Loaded subscribes to the global
 * font-size and clear-data events and Unloaded removes them; clear-data and unload both drop the
 * field, after which edits and focus changes touch no field. On focus, SetCanvasTip crops the card
 * image to the field's rectangle as a preview, and losing focus hides it.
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
    /// Interaction logic for WEditUintControl.xaml
    /// </summary>
    public partial class WEditUintControl : Grid
    {
        /// <summary>
        /// The field being edited. Null means nothing is bound: On_TextChanged then writes nothing
        /// and SetCanvasTip returns 0 without touching the preview.
        /// </summary>
        private WSField m_wsf = null;
        /// <summary>
        /// Set through SetCurrentShareGroup and read only by SetCurrentField, so it must be set
        /// before the field is loaded to affect which combo item is selected.
        /// </summary>
        private SHARE_GROUP m_CurrentSharGroup = SHARE_GROUP.SG_NONE;

        #region 输入法事件

        /* Function Description:
        *      IME事件handler,
        *      当OUT诗，若原状态不为Start则执行textchange事件，不然跳过
        */
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Composition text has been committed, so the setter reattaches On_TextChanged. If no
            // composition was open, the flag is already false and the setter does nothing.
            ImeFlag = false;
        }

        /* Function Description:
         *      IME事件handler,
         *      当Start时，设定textchange交由start-out处理
         */
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            // A composition has begun, so the setter detaches On_TextChanged and intermediate
            // composition text does not reach the field.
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
                // Returning on an unchanged value keeps add and remove paired. Without it, a
                // repeated false would attach On_TextChanged a second time and each edit would be
                // written twice.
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

        /// <summary>
        /// Interaction logic for WEditUintControl.xaml
        /// </summary>
        public WEditUintControl()
        {
            this.InitializeComponent();
        }

        /* Function Description:
         *      初始化，加载数据源
         */
        private void WEditUintControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange +=
                    new xEvent.EvenPassEditPanel(this.OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += WEditUintControl_OnMsgPassClearData;
            }
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    // The project setting is cast to int and applied only when it differs from the
                    // box's size. For example, a setting of 14 with the box at 12 calls
                    // SetFontSize(14), which resizes both the text box and the combo.
                    int iSetting = (int)WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                    if (this.theText.FontSize != iSetting)
                    {
                        SetFontSize(iSetting);
                    }
                }
            }

            /*----代码说明：添加对应该控件的IME输入法函数处理--*/
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputHandler(this.theText, OnPreviewTextInput);
            // The start, update and commit handlers drive ImeFlag together: start sets it, while
            // commit or an emptied composition clears it. Only compositions inside theText are
            // seen, because the handlers are attached to that element.
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputStartHandler(this.theText, OnPreviewTextInputStart);
            System.Windows.Input.TextCompositionManager.AddPreviewTextInputUpdateHandler(this.theText, OnPreviewTextInputUpdate);
        }

        /* Function Description:
         *      卸载
         */
        private void WEditUintControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the subscriptions made in Loaded, so the global event source stops calling
            // this control once it is unloaded.
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -=
                    this.OnTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= WEditUintControl_OnMsgPassClearData;
            }
            // Dropping the field turns later text and focus events into no-ops until
            // SetCurrentField binds a field again.
            m_wsf = null;
        }

        private void WEditUintControl_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            // The text box keeps its current text, but further edits reach no field.
            m_wsf = null;
        }

        /* Function Description:
         *      设置当前field,在此更新ui显示
         */
        public void SetCurrentField(ref WSField wsf, System.Windows.FlowDirection aFlowDirection = System.Windows.FlowDirection.LeftToRight, bool isPhone = false)
        {
            //这里强制统一为从左往右的文字，其他地方如果需要调整再改回来吧，这里令v卡乱码的问题的。
            aFlowDirection = System.Windows.FlowDirection.LeftToRight;
            // The field is stored before any text is assigned. If On_TextChanged is attached, the
            // TextChanged raised below writes the same text back into this field rather than into
            // the previous one.
            m_wsf = wsf;
            this.theText.IsUndoEnabled = false;//用于解决分类时按Ctrl+Z无法重载前一张名片的问题
            theText.FlowDirection = aFlowDirection;

            if (m_wsf != null)
            {
                // Comparing first avoids raising TextChanged, and with it a redundant SetValue,
                // when the text already matches.
                if (this.theText.Text != m_wsf.ToString())
                {
                    this.theText.Text = m_wsf.ToString();
                }
                // The combo item is found by the category's display name; a name missing from
                // Items makes IndexOf return -1, which clears the selection. For the image-file
                // share group, the first item is selected whatever the category is.
                if (m_CurrentSharGroup != SHARE_GROUP.SG_IMAGEFILE)
                    this.theCombo.SelectedIndex =
     this.theCombo.Items.IndexOf(WSSystem.GetSystem().GetDisplayCard().CateName(m_wsf.GetCateID()).ToString());
                else
                    this.theCombo.SelectedIndex = 0;
            }
            else
            {
                // TextChanged still fires for this reset, but On_TextChanged writes nothing
                // because m_wsf is null.
                this.theText.Text = "";
            }
            // Turning undo off above clears the undo stack. Once undo is re-enabled, Ctrl+Z starts
            // from the loaded text and cannot step back into the previous card's value.
            this.theText.IsUndoEnabled = true;
        }

        /* Function Description:
         *      输入过程中，更新名片内容
         */
        /*----代码说明：在text textChange中，处理普通的名片文字--*/
        private void On_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (m_wsf != null)
                {
                    // The global modify flag is raised only while IsUpdateDataFinish is true. The
                    // text itself is written to the field either way.
                    if (xGrobal.GetGlobal().IsUpdateDataFinish) xGrobal.GetGlobal().EnableTextModify(true);
                    m_wsf.SetValue(theText.Text);
                }
            }
            catch (Exception xe)
            {
                // A failure while writing is only reported to the console; the text box keeps the
                // edit, and the field may not hold it.
                Console.Write(xe.Message);
            }
            finally
            {

            }
        }

        private void theCombo_DropDownClosed(object sender, EventArgs e)
        {
            // Closing the drop-down raises the global modify flag whether or not the selection
            // changed.
            xGrobal.GetGlobal().EnableTextModify(true);
        }

        /* Function Description:
         *      按下edit text LostFocus更新CanvasTip
         */
        /*----代码说明：在该名片区域LostFocus的时候将预览图像隐藏--*/
        private void theText_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hides the global preview canvas that SetCanvasTip fills when this box gains focus.
            xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = System.Windows.Visibility.Hidden;
        }

        /* Function Description:
         *      按下edit text GotFocus更新CanvasTip
         */
        /*----代码说明：在该名片区域GotFocus的时候触发事件，显示预览图像--*/
        private void theText_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCanvasTip();
        }
        /// <summary>
        /// Returns -1 when the field's side has no source image, its preview is switched off, or
        /// the side is neither front nor back. In every other case it returns 0, including when
        /// there is no field, bin info or rectangle. It first announces the side through
        /// NotifyPassEventFieldToImageofEdit, then loads the full side image into ImageTip, crops
        /// it to the field's rectangle and puts the crop in its place.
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

                                // ImageTip.Source has already been switched to the full side
                                // image, even when the method returns here.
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

                        if (xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source != null)
                        {
                            int ileft = m_wsf.GetBinInfo().Rectangle.left;
                            int itop = m_wsf.GetBinInfo().Rectangle.top;
                            // Width and height are derived from the edges. For example, left 40,
                            // top 10, right 240 and bottom 60 give a 200 by 50 crop starting at
                            // (40, 10).
                            int iWidth = m_wsf.GetBinInfo().Rectangle.right - m_wsf.GetBinInfo().Rectangle.left;
                            int iHeight = m_wsf.GetBinInfo().Rectangle.bottom - m_wsf.GetBinInfo().Rectangle.top;

                            CroppedBitmap cbit = null;

                            // Cropping is attempted only when the source is a TransformedBitmap.
                            // Any other type leaves the full image in ImageTip, and no focus
                            // notification is sent.
                            if (xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source.GetType() == typeof(TransformedBitmap))
                            {
                                // Only the origin and the size are compared with the image. If the
                                // constructor still throws, the exception is logged, cbit stays
                                // null and the uncropped image stays in ImageTip.
                                if (ileft >= 0 && itop >= 0
                                    && iWidth <= ((TransformedBitmap)xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source).PixelWidth
                                    && iHeight <= ((TransformedBitmap)xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source).PixelHeight)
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
                                            LOG_LEVEL.WARNING, "GetxGrobalCanvasTip() 268: " + xe.Message);
                                    }
                                }
                            }

                            if (cbit != null)
                            {
                                // The crop is wrapped in a TransformedBitmap with no transform, so
                                // ImageTip.Source again holds that type.
                                TransformedBitmap _tbimg = new TransformedBitmap();
                                _tbimg.BeginInit();
                                _tbimg.Source = cbit;
                                _tbimg.EndInit();

                                xGrobalCanvasTip.GetxGrobalCanvasTip().ImageTip.Source = _tbimg;
                                // Sizes the preview to the crop's pixel width.
                                xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width = _tbimg.PixelWidth;

                                // Re-reads the show flag for the field's side and hands the result
                                // to NotifyUintTextFocusEvent.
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
                                    // The notification is queued at Loaded priority, so it runs
                                    // after this handler returns. It is queued only if theText was
                                    // visible at this point.
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                                        new Action(() =>
                                        {
                                            xGrobal.GetGlobal().GetEvent().NotifyUintTextFocusEvent(theText, bToShow);
                                        }));
                                }
                            }
                        }
                        return 0;
                    }
                }
            }
            return 0;
        }
        #region some theText areas'input command function
        //使摘要vc 控件支持delete命令
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute stays false unless text is selected and the global state is not
            // read-only, so Delete is disabled on an empty selection.
            if (this.theText.SelectionLength > 0)//选中了信息
            {
                if (!xGrobal.GetGlobal().IsReadOnly)
                    e.CanExecute = true;
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Delete is sent to whichever element holds keyboard focus, which need not be theText.
            EditingCommands.Delete.Execute(null, Keyboard.FocusedElement);
        }
        #endregion
        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            // The new size arrives in wParam and goes through SetFontSize, so the text box and the
            // combo stay the same size.
            int iFontSize = (int)e.wParam;

            SetFontSize(iFontSize);
        }

        private void SetFontSize(int iFontSize)
        {
            theText.FontSize = iFontSize;
            theCombo.FontSize = iFontSize;
        }

        public void SetCurrentShareGroup(SHARE_GROUP SharGroup)
        {
            m_CurrentSharGroup = SharGroup;
        }
    }
}
